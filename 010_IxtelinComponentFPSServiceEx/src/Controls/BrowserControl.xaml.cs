/*
 * Hosts a Chromium browser that walks the user through a platform's web login. The platform
 * constructor hooks FrameLoadStart, runs a visitor over the global cookies and opens the wrapper's
 * login URL. Each frame load is handed to the UI thread, where Handle reports the page title and
 * asks FPSService whether the URL and title finish the login. A complete result with a code raises
 * LoginSuccess, and a complete result without one raises LoginFailed. An incomplete result waits
 * for the next navigation.
 */
using CefSharp;
using CefSharp.Wpf;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// BrowserControl.xaml 的交互逻辑
    /// </summary>
    public partial class BrowserControl : UserControl
    {
        /// <summary>
        /// Used on its own, this constructor attaches no handler and sets no address, so the
        /// browser stays idle.
        /// </summary>
        public BrowserControl()
        {
            InitializeComponent();
        }

        private StreamingPlatform _platform;
        public BrowserControl(StreamingPlatform platform):this()
        {
            _platform = platform;
            webBrowser.FrameLoadStart += WebBrowser_FrameLoadStart;
            // The cookie pass is started before the address is set, so it is issued ahead of
            // loading the login page.
            DeleteCookie();
            var wrapper = FPSService.Instance.GetStreamingWrapper(_platform);
            var url = wrapper.GetLoginUrl();
            // When the wrapper returns no login URL, the browser is left without an address.
            if (!string.IsNullOrEmpty(url))
            {
                this.webBrowser.Address = url;
            }
        }

        private void DeleteCookie()
        {
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager != null)
            {
                cookieManager.VisitAllCookies(new CefCookieVisitorImp());
            }
        }

        public event EventHandler<string> WebBrowserNavigated;
        public event EventHandler<string> LoginSuccess;
        public event EventHandler LoginFailed;
        public string Code { get; private set; }

        private void WebBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            try
            {
                // FrameLoadStart is raised off the WPF dispatcher thread, and Handle reads
                // webBrowser.Title, so the work is queued onto the UI thread.
                DispatcherHelper.CheckBeginInvokeAsyncOnUI(() =>
                {
                    Handle(e);
                });

            }
            catch (Exception )
            {
            }
        }

        private async void Handle(FrameLoadStartEventArgs e)
        {
            var title = webBrowser.Title;
            RaiseWebBrowserNavigated(title);
            var wrapper = FPSService.Instance.GetStreamingWrapper(_platform);

            bool isComplete = false;
            string code = null;
            // Runs for every frame load start, so a page with several frames queries the service
            // once per frame.
            var result = await FPSService.Instance.GetAuthCodeAsync(_platform, new StreamingLoginParameter { Url = e.Url, Title = title });
            if (result != null)
            {
                isComplete = result.IsComplete;
                code = result.Code;
            }
            if (isComplete)
            {
                if (!string.IsNullOrEmpty(code))
                {
                    // Code is stored before the event fires so handlers can read it back from the
                    // control.
                    Code = code;
                    RaiseLoginSuccess(code);
                }
                else
                {
                    LoginFailed?.Invoke(this, new EventArgs());
                }
            }
        }

        private void RaiseWebBrowserNavigated(string title)
        {
            WebBrowserNavigated?.Invoke(this, title);
        }


        private void RaiseLoginSuccess(string code)
        {
            LoginSuccess?.Invoke(this, code);
        }


    }
}
