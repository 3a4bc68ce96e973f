/*
 * Spins the Path for as long as this control is both visible and loaded, and stops it when the
 * control is hidden. Three handlers (visibility change, control Loaded and Path Loaded) each check
 * the conditions the others track. Whichever event arrives last therefore starts the animation, in
 * any order. StartAnimation builds a one-stage script and runs it through the Path's sprite, and
 * StopAnimation asks that same sprite to stop.
 */
namespace Ixtelin.Component.FPSService.ConsoleViewer
{
    using ElementSprite;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadingAnimation"/> class.
        /// </summary>
        public LoadingAnimation()
        {
            // Must run first: it attaches the three handlers and assigns AnimationElement, which
            // every handler below reads.
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Visible for AnimationPath.
            if (this.IsVisible)
            {
                // IMPORTANT: Animation should never be expected to start without having verified that the element they animate is loaded.
                if (this.AnimationElement.IsLoaded && this.IsLoaded)
                {
                    // If either element is not loaded yet, nothing happens here; the matching
                    // Loaded handler starts the animation later, because it also checks IsVisible.
                    this.StartAnimation();
                }
            }
            else // If hidden, end animation.
            {
                // Runs on every hide, even when no animation was started; StopAnimation discards
                // any resulting exception.
                this.StopAnimation();
            }
        }

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        /// <remarks> AnimationElement_Loaded may not be called (or/and called after UserControl_Loaded) while it is within a ContentControl. </remarks>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // IMPORTANT: Animation should never be expected to start without having verified that the element they animate is loaded.
            if (this.IsVisible && this.AnimationElement.IsLoaded)
            {
                // Covers the case where the Path loaded before this control, or where the Path's
                // Loaded event never fires.
                this.StartAnimation();
            }
        }

        /// <summary>
        /// Handles the Loaded event of the AnimationElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AnimationElement_Loaded(object sender, RoutedEventArgs e)
        {
            // Only if attached.
            if (this.IsVisible && this.IsLoaded)
            {
                // IMPORTANT: Animation should never be expected to start without having verified that the element they animate is loaded.
                this.StartAnimation();
            }
        }

        /// <summary>
        /// Starts the animation.
        /// </summary>
        private async void StartAnimation()
        {
            // Use the new Sprite System to animate a Stoyboard-like animation.
            Script script = new Script();

            // A Stage contains a frame of specified duration (in seconds) that can include multiple animations.
            ScriptStage stage = script.NextStage();
            // One stage that sets the rotation to 0 and turns it to 360 over a duration of 1,
            // repeating without end until StopAnimation is called.
            stage.Rotate.Set(0).To(360, 1).Repeat();

            // StartAnimation is async void, so an exception from ExecuteAsync would otherwise
            // reach the dispatcher's unhandled-exception handler; the empty catch discards it
            // instead.
            try
            {
                // Use the sprite system to run the script, which starts the animation.
                await this.AnimationElement.Sprite().ExecuteAsync(script);
            }
            catch { }
        }

        /// <summary>
        /// Stops the animation.
        /// </summary>
        private void StopAnimation()
        {
            try
            {
                // Stops whatever runs on the sprite of the same element that StartAnimation used.
                this.AnimationElement.Sprite().Stop();
            }
            catch { }
        }
    }
}
