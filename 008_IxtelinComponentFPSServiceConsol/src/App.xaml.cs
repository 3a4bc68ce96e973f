/*
 * Loads native dependencies, copies the host's arguments into static fields on MainWindow, and
 * then lets WPF open MainWindow through StartupUri. The first argument is parsed as the window
 * handle. The second is URL-decoded and deserialized as JSON into ConsoleViewerConfig. Both
 * unhandled-exception handlers only log through MainWindow.PrintLog. OnExit releases the native
 * dependencies.
 */
namespace Ixtelin.Component.FPSService.ConsoleViewer
{
    using Ixtelin.Component.FPSServiceEx;
    using Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer;
    using RigManagedInit;
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// On Startup
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before any argument handling and before any window is created, so native code
            // is ready when MainWindow starts.
            Rig.Managed_IGL_LoadDependencies();
            if (e.Args != null && e.Args.Length > 0)
            {
                // int.Parse expects a decimal string, for example "133090" becomes IntPtr 133090;
                // a non-numeric value throws here, before the exception handlers are attached.
                Ixtelin.Component.FPSService.ConsoleViewer.MainWindow.IxtelinCortexIntptr = new IntPtr(int.Parse(e.Args[0]));
                // For example, "%7B%22a%22%3A1%7D" unescapes to {"a":1} before deserialization.
                // Both statics are set before base.OnStartup, so MainWindow can read them when it
                // is built.
                Ixtelin.Component.FPSService.ConsoleViewer.MainWindow.Config = JsonHelper.JsonDeserialize<ConsoleViewerConfig>(Uri.UnescapeDataString(e.Args[1]));
            }

            base.OnStartup(e);
            // These handlers are attached after base.OnStartup, so they do not log exceptions
            // thrown earlier in this method.
            this.DispatcherUnhandledException += this.App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// On Exit
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnExit(ExitEventArgs e)
        {
            // Unloads before base.OnExit, the reverse of the startup order.
            Rig.Managed_IGL_UnloadDependencies();
            base.OnExit(e);
        }

        /// <summary>
        /// Handles the UnhandledException event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.
        /// </param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs; this event does not keep the process from terminating.
            Ixtelin.Component.FPSService.ConsoleViewer.MainWindow.PrintLog($"CurrentDomain_UnhandledException {e} {e?.ExceptionObject}");
        }

        /// <summary>
        /// Handles the DispatcherUnhandledException event of the App control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.
        /// </param>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled is left unset, so after logging the exception still proceeds as unhandled.
            Ixtelin.Component.FPSService.ConsoleViewer.MainWindow.PrintLog($"App_DispatcherUnhandledException {e} {e?.Exception?.Message}");
        }
    }
}
