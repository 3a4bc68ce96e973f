/*
 * The Panda.tv version of the Douyu form. RtmpURL and StreamKey are dependency properties bound to
 * the two boxes and refreshed as the user types. Save checks both boxes for validation errors and
 * requires a non-empty key, showing the tip and stopping if any test fails; otherwise it raises
 * LoginSuccess with the pair. The help button shows the Panda.tv guide as a modal window.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Windows;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// PandatvLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class PandatvLoginControl : UserControl
    {
        public event EventHandler Cancel;
        public event EventHandler<CustomRTMPParameter> LoginSuccess;

        public PandatvLoginControl()
        {
            InitializeComponent();
        }

        private void RaiseLoginSuccess(CustomRTMPParameter parameter)
        {
            LoginSuccess?.Invoke(this, parameter);
        }

        private void RaiseCancel()
        {
            Cancel?.Invoke(this, new EventArgs());
        }



        public string RtmpURL
        {
            get { return (string)GetValue(RtmpURLProperty); }
            set { SetValue(RtmpURLProperty, value); }
        }

        public string StreamKey
        {
            get { return (string)GetValue(StreamKeyProperty); }
            set { SetValue(StreamKeyProperty, value); }
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // For example, the default URL with an empty key sets isError, so the tip appears and
            // no event fires.
            var isError = Validation.GetHasError(txtRTMP) || Validation.GetHasError(txtKey) || string.IsNullOrEmpty(StreamKey);
            tip.Visibility = isError ? Visibility.Visible : Visibility.Collapsed;
            if (isError) return;
            RaiseLoginSuccess(new CustomRTMPParameter { RtmpURL = RtmpURL, StreamKey = StreamKey });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RaiseCancel();
        }

        private void btnTips_Click(object sender, RoutedEventArgs e)
        {
            var window = new WebBrowserWindow("http://guide.example/streamGuide/panda.html", "Panda.tv");
            // The owner is null when the direct parent is not a Window.
            window.Owner = Parent as Window;
            window.ShowDialog();
        }

        /// <summary>
        /// The default URL reaches its box through the binding, and the key defaults to an empty
        /// string.
        /// </summary>
        public static readonly DependencyProperty RtmpURLProperty = DependencyProperty.Register(
    "RtmpURL", typeof(string), typeof(PandatvLoginControl), new PropertyMetadata("rtmp://ps3.live.panda.tv/live_panda/"));
        public static readonly DependencyProperty StreamKeyProperty = DependencyProperty.Register(
          "StreamKey", typeof(string), typeof(PandatvLoginControl), new PropertyMetadata(""));
  
    }
}
