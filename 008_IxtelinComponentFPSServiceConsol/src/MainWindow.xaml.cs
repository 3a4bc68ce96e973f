/*
 * The console viewer window: shows the capture device's picture, which the component's game caster
 * draws into this window, with the loading animation until the component answers. It talks to the
 * component (window handle IxtelinCortexIntptr) by WM_COPYDATA messages through the component's
 * WindowMessageHelper: it hands over its handles (SetConsoleViewerHandle), keeps its size in the
 * config (SetConsoleViewerConfig) and says when it closes (CloseConsoleViewer); it follows the
 * component's Close, ActivateWindow and ChangeTitle messages.
 */
namespace Ixtelin.Component.FPSService.ConsoleViewer
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Interop;
    using Ixtelin.Component.FPSServiceEx;
    using Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer;

    public partial class MainWindow : Window
    {
        /// <summary>The component's window, given as the first argument.</summary>
        public static IntPtr IxtelinCortexIntptr;

        /// <summary>The viewer's config, given as the second argument.</summary>
        public static ConsoleViewerConfig Config;

        private readonly WindowMessageHelper messageHelper = new WindowMessageHelper();

        public MainWindow()
        {
            InitializeComponent();
            if (Config != null)
            {
                if (Config.WindowWidth > 0 && Config.WindowHeight > 0)
                {
                    Width = Config.WindowWidth;
                    Height = Config.WindowHeight;
                }
                WindowState = (WindowState)Config.WindowState;
                Title = string.IsNullOrEmpty(Config.DeviceDescription) ? Title : Config.DeviceDescription;
            }
            messageHelper.MessageReceived += MessageHelper_MessageReceived;
        }

        /// <summary>Appends a line to ConsoleViewer.log beside the program.</summary>
        public static void PrintLog(string log)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConsoleViewer.log"), DateTime.Now.ToString("s") + " " + log + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        private async void Window_SourceInitialized(object sender, EventArgs e)
        {
            var handle = messageHelper.SetHandle(this);
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SetConsoleViewerHandle", new
            {
                WindowHandle = handle.ToString(),
                OutputWnd = handle.ToString(),
                ViewPortWnd = handle.ToString(),
                Pid = Process.GetCurrentProcess().Id
            });
        }

        private void MessageHelper_MessageReceived(object sender, PipeData e)
        {
            PrintLog("received " + e.Type + " " + e.DataInfo);
            Dispatcher.Invoke(() =>
            {
                switch (e.Type)
                {
                    case "Close":
                        Close();
                        break;
                    case "ActivateWindow":
                        Activate();
                        break;
                    case "ChangeTitle":
                        Title = JsonHelper.JsonDeserialize<string>(e.DataInfo) ?? Title;
                        break;
                    case "ResponseApiResult":
                        Loading.Visibility = Visibility.Collapsed;
                        break;
                }
            });
        }

        private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Config != null)
            {
                Config.WindowWidth = ActualWidth;
                Config.WindowHeight = ActualHeight;
                Config.WindowState = (int)WindowState;
                await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SetConsoleViewerConfig", Config);
            }
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "CloseConsoleViewer", null);
            messageHelper.Cleanup();
        }
    }
}
