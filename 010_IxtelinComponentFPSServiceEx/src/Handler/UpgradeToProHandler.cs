/*
 * Handles UpgradeToPro. The FPS service first switches to the desktop, then the WPF main window is
 * shown with the upgrade view and activated again at one-second intervals, with all window work
 * done on the UI dispatcher. The handler returns a null result.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class UpgradeToProHandler : BaseHandler
    {
        public override string Command
        {
            get { return "UpgradeToPro"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;

            // GotoDesktop is awaited outside the try block, so an exception from it is not caught
            // here.
            await FPSService.Instance.GotoDesktop();
            // Failures while showing the window are only written to debug output, and the handler
            // still returns its null result.
            try
            {
                await UpgradeToPro();
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"UpgradeToPro Ex: {ex}");
            }
            
            return result;
        }

        private async Task UpgradeToPro()
        {
            Action showMainWindow = () =>
            {
                AppCommands.Show.Execute(null, Application.Current.MainWindow);
                FPSService.Instance.ShowUpgradeToPro();
                Application.Current.MainWindow.Activate();
            };

            // Dispatcher.Invoke runs the window work synchronously on the UI thread, the only
            // thread that may touch WPF windows.
            Application.Current.Dispatcher.Invoke(showMainWindow);

            Action activateMainWindow = () =>
            {
                AppCommands.Show.Execute(null, Application.Current.MainWindow);                
                Application.Current.MainWindow.Activate();
            };

            // The follow-up activations run about one second and two seconds after the first show,
            // and they do not call ShowUpgradeToPro again.
            await Task.Delay(1000);
            Application.Current.Dispatcher.Invoke(activateMainWindow);

            await Task.Delay(1000);
            Application.Current.Dispatcher.Invoke(activateMainWindow);
        }
    }
}
