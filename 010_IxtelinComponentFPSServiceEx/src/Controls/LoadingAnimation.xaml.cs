/*
 * Spins its arc shape continuously while the control is both loaded and visible, and stops it when
 * the control is hidden. The control's Loaded event, the shape's Loaded event and IsVisibleChanged
 * can arrive in any order. Each handler therefore starts the animation only once the other two
 * conditions already hold.
 */
using ElementSprite;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// LoadingAnimation.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (AnimationElement.IsLoaded && this.IsLoaded)
                    StartAnimation();
            }
            else
                StopAnimation();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible && AnimationElement.IsLoaded)
                StartAnimation();
        }

        private void AnimationElement_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible && this.IsLoaded)
                StartAnimation();
        }

        private async void StartAnimation()
        {
            var script = new Script();
            // A single stage sets the rotation to 0 and animates it to 360, repeating without end;
            // RenderTransformOrigin in the markup makes the shape turn about its centre.
            script.NextStage().Rotate.Set(0d).To(360d, 1d).Repeat();
            try
            {
                await AnimationElement.Sprite().ExecuteAsync(script);
            }
            catch { }
        }
        private void StopAnimation()
        {
            try
            {
                // Any exception from stopping is swallowed, the same as when starting.
                AnimationElement.Sprite().Stop();
            }
            catch { }
        }
    }
}
