// Stand-in for CefSharp.Wpf's ChromiumWebBrowser, the embedded Chromium browser control: a browser
// engine is not rebuilt here. It shows nothing; setting Address starts a "load" of that address,
// reported as FrameLoadStart, which is what the login controls follow.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).FrameLoadStart?.Invoke(d, new FrameLoadStartEventArgs((string)e.NewValue))));

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        /// <summary>The loaded page's title: its address, as no page is rendered.</summary>
        public string Title => Address;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
    }
}
