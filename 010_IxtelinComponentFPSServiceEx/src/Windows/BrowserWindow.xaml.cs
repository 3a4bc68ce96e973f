/*
 * Picks one sign-in control according to the streaming platform, hosts it as the window's content,
 * and turns that control's success, cancel or failure events into a DialogResult, keeping any
 * success payload in Result. The constructor that takes a platform creates the control, subscribes
 * to its events and sizes the window. The handlers end the dialog by setting DialogResult, so the
 * window has to be opened with ShowDialog. OnClosed detaches the handlers from whichever control
 * was created, and the embedded browser's navigation text is copied into Title.
 */
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Component.FPSServiceEx.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Windows
{
    /// <summary>
    /// Interaction logic for BrowserWindow.xaml
    /// </summary>
    public partial class BrowserWindow : Window
    {
        StreamingPlatform _platform;
        /// <summary>
        /// The window template's title-bar Grid binds to this property through TemplatedParent. It
        /// defaults to Visible, so the title text and the close button show unless a platform case
        /// collapses them.
        /// </summary>
        public static readonly DependencyProperty TitleVisibilityProperty = DependencyProperty.Register("TitleVisibility", typeof(Visibility), typeof(BrowserWindow), new PropertyMetadata(Visibility.Visible));

        public BrowserWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the field for the chosen platform is assigned and the others stay null, which is
        /// what the null checks in OnClosed depend on.
        /// </summary>
        AzubuLoginControl azubuLoginControl;
        CustomRTMPControl customRTMPControl;
        DouyuLoginControl douyuLoginControl;
        PandatvLoginControl pandatvLoginControl;
        BrowserControl browserControl;
        HitboxLoginControl hitboxLoginControl;

        public Visibility TitleVisibility
        {
            get { return (Visibility) GetValue(TitleVisibilityProperty); }
            set { SetValue(TitleVisibilityProperty, value); }
        }

        /// <summary>
        /// Holds a string from the Azubu, browser or YouTube controls, or a CustomRTMPParameter
        /// from the Douyu, Pandatv and custom RTMP controls, so callers must check its type. It
        /// stays null when the dialog ends by cancel, failure or the close button.
        /// </summary>
        public object Result { get; private set; }
        public BrowserWindow(StreamingPlatform platform)
            :this()
        {
            _platform = platform;
            // A platform with no matching case leaves Content empty, so the window shows only its
            // title bar.
            switch(platform)
            {
                case StreamingPlatform.Azubu:
                    // Form-style controls fix the window width to the control's Width, let
                    // SizeToContent.Height fit the height, and turn resizing off.
                    azubuLoginControl = new AzubuLoginControl();
                    azubuLoginControl.LoginSuccess += AzubuLoginControl_LoginSuccess;
                    azubuLoginControl.Cancel += AzubuLoginControl_Cancel;
                    Content = azubuLoginControl;
                    Width = azubuLoginControl.Width;
                    SizeToContent = SizeToContent.Height;
                    ResizeMode = ResizeMode.NoResize;
                    break;
                case StreamingPlatform.Hitbox:
                case StreamingPlatform.Twitch:
                    // Hitbox and Twitch share the embedded browser. SizeToContent is Manual so
                    // that the explicit Width and Height, taken from the control's minimums, are
                    // kept and the user can resize the window.
                    browserControl = new BrowserControl(platform);
                    browserControl.LoginSuccess += BrowserControl_LoginSuccess;
                    browserControl.LoginFailed += browserControl_LoginFailed;
                    browserControl.WebBrowserNavigated += BrowserControl_WebBrowserNavigated;
                    Content = browserControl;
                    SizeToContent = SizeToContent.Manual;
                    this.Width = browserControl.MinWidth;
                    this.Height = browserControl.MinHeight;
                    break;
                case StreamingPlatform.Douyu:
                    douyuLoginControl = new DouyuLoginControl();
                    douyuLoginControl.LoginSuccess += CustomRTMPControl_LoginSuccess;
                    douyuLoginControl.Cancel += CustomRTMPControl_Cancel;
                    Content = douyuLoginControl;
                    // Collapsing the title bar also hides the close button, so this form's own
                    // Cancel event is the on-screen way to dismiss it.
                    this.TitleVisibility = Visibility.Collapsed;
                    this.Width = douyuLoginControl.Width;
                    SizeToContent = SizeToContent.Height;
                    ResizeMode = ResizeMode.NoResize;

                    break;
                case StreamingPlatform.Pandatv:
                    pandatvLoginControl = new PandatvLoginControl();
                    pandatvLoginControl.LoginSuccess += CustomRTMPControl_LoginSuccess;
                    pandatvLoginControl.Cancel += CustomRTMPControl_Cancel;
                    this.TitleVisibility = Visibility.Collapsed;
                    Content = pandatvLoginControl;
                    this.Width = pandatvLoginControl.Width;
                    SizeToContent = SizeToContent.Height;
                    ResizeMode = ResizeMode.NoResize;

                    break;
                case StreamingPlatform.CustomRTMP:
                    customRTMPControl = new CustomRTMPControl();
                    customRTMPControl.LoginSuccess += CustomRTMPControl_LoginSuccess;
                    customRTMPControl.Cancel += CustomRTMPControl_Cancel;
                    Content = customRTMPControl;
                    this.Width = customRTMPControl.Width;
                    SizeToContent = SizeToContent.Height;
                    ResizeMode = ResizeMode.NoResize;
                    break;
                case StreamingPlatform.YouTube:
                    // The YouTube case uses HitboxLoginControl with its own pair of handlers, and
                    // its payload is a string.
                    hitboxLoginControl = new HitboxLoginControl();
                    hitboxLoginControl.LoginSuccess += HitboxLoginControl_LoginSuccess;
                    hitboxLoginControl.Cancel += HitboxLoginControl_Cancel;
                    Content = hitboxLoginControl;
                    this.Width = hitboxLoginControl.Width;
                    SizeToContent = SizeToContent.Height;
                    ResizeMode = ResizeMode.NoResize;
                    break;
            }
        }

        private void HitboxLoginControl_Cancel(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return false.
            this.DialogResult = false;
        }

        private void HitboxLoginControl_LoginSuccess(object sender, string e)
        {
            Result = e;
            DialogResult = true;
        }

        private void CustomRTMPControl_Cancel(object sender, EventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The custom RTMP, Douyu and Pandatv controls all share this handler, and the parameter
        /// object is handed to the caller as Result.
        /// </summary>
        private void CustomRTMPControl_LoginSuccess(object sender, CustomRTMPParameter e)
        {
            Result = e;
            DialogResult = true;
        }

        void browserControl_LoginFailed(object sender, EventArgs e)
        {
            DialogResult = false;
        }

        void AzubuLoginControl_Cancel(object sender, EventArgs e)
        {
            DialogResult = false;
        }

        void AzubuLoginControl_LoginSuccess(object sender, string e)
        {
            Result = e;
            DialogResult = true;
        }

        void BrowserControl_WebBrowserNavigated(object sender, string e)
        {
            // A null address is turned into an empty string before it is assigned to Title.
            if (e == null)
                e = "";
            Title = e;
        }

        void BrowserControl_LoginSuccess(object sender, string e)
        {
            Result = e;
            DialogResult = true;
        }
        /// <summary>
        /// Unsubscribes the handlers that the constructor attached. The null checks skip every
        /// control that was not created for this platform.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (azubuLoginControl != null)
            {
                azubuLoginControl.LoginSuccess -= AzubuLoginControl_LoginSuccess;
                azubuLoginControl.Cancel -= AzubuLoginControl_Cancel;
            }
            if (customRTMPControl != null)
            {
                customRTMPControl.LoginSuccess -= CustomRTMPControl_LoginSuccess;
                customRTMPControl.Cancel -= CustomRTMPControl_Cancel;
            }
            if (douyuLoginControl != null)
            {
                douyuLoginControl.LoginSuccess -= CustomRTMPControl_LoginSuccess;
                douyuLoginControl.Cancel -= CustomRTMPControl_Cancel;
            }
            if (pandatvLoginControl != null)
            {
                pandatvLoginControl.LoginSuccess -= CustomRTMPControl_LoginSuccess;
                pandatvLoginControl.Cancel -= CustomRTMPControl_Cancel;
            }
            if (browserControl != null)
            {
                browserControl.LoginSuccess -= BrowserControl_LoginSuccess;
                browserControl.LoginFailed -= browserControl_LoginFailed;
                browserControl.WebBrowserNavigated -= BrowserControl_WebBrowserNavigated;
            }
            base.OnClosed(e);
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false and leaves Result
            // null.
            Close();
        }
    }
}
