/*
 * Takes a stream key typed into the text box, asks FPSService for an Azubu auth code, and raises
 * LoginSuccess with the code or shows the failure tip. Cancel normally just raises Cancel. If the
 * box holds the literal "broadcaster-debug-wnd", it first opens, once per process, a window that
 * refuses to close and passes that window's native handle to SetGamecasterProperty.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Model.FPS;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// AzubuLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class AzubuLoginControl : UserControl
    {
        public event EventHandler Cancel;
        public event EventHandler<string> LoginSuccess;

        /// <summary>
        /// Static, so the debug window is opened at most once across every instance of this
        /// control.
        /// </summary>
        private static bool isOpenedDebugWindow = false;
        public AzubuLoginControl()
        {
            InitializeComponent();
        }

        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Kept disabled across the await so a second click cannot start a parallel request.
            btn.IsEnabled = false;
            var code = txtBox.Text;
            var authResult = await FPSService.Instance.GetAuthCodeAsync(StreamingPlatform.Azubu, new StreamingLoginParameter { Key=code } );
            // A result whose Code is null counts as a failure, the same as no result at all.
            if (authResult != null && authResult.Code != null)
            {
                LoginSuccess?.Invoke(this, authResult.Code);
            }
            else
            {
                tips.Visibility = Visibility.Visible;
            }
            btn.IsEnabled = true;
        }

        private async void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var handle = Cancel;
            if(txtBox.Text == "broadcaster-debug-wnd")
            {
                if (!isOpenedDebugWindow)
                {
                    var window = new Window();
                    window.Closing += window_Closing;
                    window.Show();
                    var wndHandle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
                    isOpenedDebugWindow = true;
                    // The handle is read after Show, so the window already has a native handle,
                    // and it is sent as a decimal string.
                    try
                    {
                        await XSplitGameCasterEx.Instance.SetGamecasterProperty("custom\\broadcaster-debug-wnd", wndHandle.ToString());
                    }
                    catch (Exception ex)
                    {
                        FPSService.Instance.PrintLog("broadcaster-debug-wnd Ex:" + ex);
                    }
                }

                handle?.Invoke(this, new EventArgs());
            }
            else
            {
                Cancel?.Invoke(this, new EventArgs());
            }
        }

        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every close request keeps the debug window alive, so the handle passed on
            // above stays valid.
            e.Cancel = true; ;
        }
    }
}
