/*
 * Opens a titled embedded-browser window at a given address after passing all global cookies to a
 * visitor, and closes when the close button is clicked.
 */
using Ixtelin.Component.FPSServiceEx.Controls;
using System.Windows;
using System.Windows.Controls;
using CefSharp;

namespace Ixtelin.Component.FPSServiceEx.Windows
{
	public partial class WebBrowserWindow : Window
	{
		public WebBrowserWindow(string uri, string title)
		{
			InitializeComponent();
			DeleteCookie();
			this.lbHeader.TextParameter0 = title;
			this.webBrowser.Address = uri;
		}

		private void DeleteCookie()
		{
			ICookieManager cookieManager = CefSharp.Cef.GetGlobalCookieManager();
			// Without a cookie manager, visiting is skipped and the page still loads.
			if (cookieManager != null)
			{
				cookieManager.VisitAllCookies(new CefCookieVisitorImp());
			}
		}

		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			base.Close();
		}
	}
}
