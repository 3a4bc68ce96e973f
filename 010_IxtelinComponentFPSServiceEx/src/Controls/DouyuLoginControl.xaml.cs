/*
 * A form for a Douyu RTMP target whose two text boxes are bound to the RtmpURL and StreamKey
 * dependency properties, which update on each keystroke. Save raises LoginSuccess with those
 * values only if neither box has a validation error and the key is not empty; otherwise it shows
 * the tip. The help button opens a guide page in a modal window.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Windows;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// DouyuLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class DouyuLoginControl : UserControl
    {
        public event EventHandler Cancel;
        public event EventHandler<CustomRTMPParameter> LoginSuccess;

        public DouyuLoginControl()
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

            // Only StreamKey is tested for emptiness. RtmpURL starts with a prefilled default and
            // passes as long as its box reports no validation error.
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
            var window = new WebBrowserWindow("http://guide.example/streamGuide/douyu.html", "Douyu.com");
            // Parent is null unless the control sits directly in a Window, and in that case the
            // guide opens with no owner.
            window.Owner = Parent as Window;
            window.ShowDialog();
        }

        /// <summary>
        /// The defaults prefill the URL box and leave the key empty, so a fresh form fails Save
        /// until a key is typed.
        /// </summary>
        public static readonly DependencyProperty RtmpURLProperty = DependencyProperty.Register(
          "RtmpURL", typeof(string), typeof(DouyuLoginControl), new PropertyMetadata("rtmp://send1.douyu.com/live"));
        public static readonly DependencyProperty StreamKeyProperty = DependencyProperty.Register(
          "StreamKey", typeof(string), typeof(DouyuLoginControl), new PropertyMetadata(""));

    }
}
