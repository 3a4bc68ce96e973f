/*
 * The console viewer window: starts a light game caster of its own (XSplitGameCasterEx, simplify),
 * routes the capture card to the config's Input and has the caster draw the config's Device into the
 * view port, with the loading animation until the device gives a picture; the component captures the
 * view port as the game. It talks to the component (window handle IxtelinCortexIntptr) by WM_COPYDATA
 * messages through the component's WindowMessageHelper: it hands over its handles
 * (SetConsoleViewerHandle), its options (SetConsoleViewerConfig, SendAudioToStreamOnly), and its size
 * and closing (SetConsoleViewerConfig, CloseConsoleViewer); it follows the component's Close,
 * ActivateWindow, ChangeTitle, Lang and IxtelinAudioInstalled messages.
 */
namespace Ixtelin.Component.FPSService.ConsoleViewer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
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

        /// <summary>The capture device's picture size, once it gives a picture.</summary>
        private FPSServiceEx.Models.Size deviceSize;

        /// <summary>Set once the component has the closing messages, so the window may go.</summary>
        private bool closeSent;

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
                KeepAspectRatioBox.IsChecked = Config.KeepAspectRatio;
                ConsoleAudioBox.IsChecked = Config.AudioType != 0;
                SendAudioToStreamBox.IsChecked = Config.SendAudioToStreamOnly;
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

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            messageHelper.SetHandle(this);
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var handle = new WindowInteropHelper(this).Handle.ToString();
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SetConsoleViewerHandle", new
            {
                WindowHandle = handle,
                OutputWnd = handle,
                ViewPortWnd = ViewPort.Handle.ToString(),
                Pid = Process.GetCurrentProcess().Id
            });
            await ShowCaptureDeviceAsync();
        }

        /// <summary>
        /// Shows the config's capture device in the view port and hides the loading animation once
        /// it gives a picture; with no device ("dummy") the box is disconnected, with no picture the
        /// stream has an error.
        /// </summary>
        private async Task ShowCaptureDeviceAsync()
        {
            if (Config == null || string.IsNullOrEmpty(Config.Device) || Config.Device == "dummy")
            {
                ShowNotice(VideoBoxDisconnectedText);
                return;
            }
            var caster = XSplitGameCasterEx.Instance;
            try
            {
                await caster.InitializeAsync(true, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConsoleViewerCaster.log"));
                await Task.Run(() => caster.SelectVideoCardInputType(Config.Input));
                await caster.SendAudioToStreamOnlyConsoleAsync(Config.SendAudioToStreamOnly);
                await caster.SetWebcamAsync(Config.Device);
                await caster.SetGamecasterProperty("camera\\preview-fps", "30");
                await caster.SetGamecasterProperty("camera\\preview-wnd", ViewPort.Handle.ToString());
                for (int i = 0; i < 20 && deviceSize == null; i++)
                {
                    deviceSize = await caster.GetCaptureDeviceResolution();
                    if (deviceSize == null)
                        await Task.Delay(500);
                }
            }
            catch (Exception ex)
            {
                PrintLog("ShowCaptureDevice " + ex);
            }
            if (deviceSize == null)
            {
                ShowNotice(StreamError);
                return;
            }
            Loading.Visibility = Visibility.Collapsed;
            ViewPortHost.Visibility = Visibility.Visible;
            FitViewPort();
        }

        private void ShowNotice(FrameworkElement notice)
        {
            Loading.Visibility = Visibility.Collapsed;
            notice.Visibility = Visibility.Visible;
        }

        /// <summary>Fills the view area, or keeps the device's aspect ratio when the config asks.</summary>
        private void FitViewPort()
        {
            if (Config != null && Config.KeepAspectRatio && deviceSize != null && deviceSize.Width > 0 && deviceSize.Height > 0)
            {
                var scale = Math.Min(ViewArea.ActualWidth / deviceSize.Width, ViewArea.ActualHeight / deviceSize.Height);
                ViewPortHost.Width = deviceSize.Width * scale;
                ViewPortHost.Height = deviceSize.Height * scale;
            }
            else
            {
                ViewPortHost.Width = ViewArea.ActualWidth;
                ViewPortHost.Height = ViewArea.ActualHeight;
            }
        }

        private void ViewArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FitViewPort();
        }

        private async void KeepAspectRatio_Click(object sender, RoutedEventArgs e)
        {
            if (Config == null)
                return;
            Config.KeepAspectRatio = KeepAspectRatioBox.IsChecked == true;
            FitViewPort();
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SetConsoleViewerConfig", Config);
        }

        private async void ConsoleAudio_Click(object sender, RoutedEventArgs e)
        {
            if (Config == null)
                return;
            Config.AudioType = ConsoleAudioBox.IsChecked == true ? 1 : 0;
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SetConsoleViewerConfig", Config);
        }

        private async void SendAudioToStream_Click(object sender, RoutedEventArgs e)
        {
            if (Config == null)
                return;
            Config.SendAudioToStreamOnly = SendAudioToStreamBox.IsChecked == true;
            await XSplitGameCasterEx.Instance.SendAudioToStreamOnlyConsoleAsync(Config.SendAudioToStreamOnly);
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SendAudioToStreamOnly", Config.SendAudioToStreamOnly);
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
                    case "Lang":
                        var texts = JsonHelper.JsonDeserialize<Dictionary<string, string>>(e.DataInfo) ?? new Dictionary<string, string>();
                        foreach (var text in new[] { AspectRatioText, ConsoleAudioText, SendAudioToStreamText, StreamErrorText, StreamErrorInfoText, VideoBoxDisconnectedText })
                        {
                            if (texts.TryGetValue((string)text.Tag, out var value) && value != null)
                                text.Text = value;
                        }
                        break;
                    case "IxtelinAudioInstalled":
                        // the stream-only audio renderer now exists: the console side follows the option
                        _ = XSplitGameCasterEx.Instance.SendAudioToStreamOnlyConsoleAsync(Config?.SendAudioToStreamOnly == true);
                        break;
                }
            });
        }

        private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeSent)
                return;
            // the window stays until the component has both messages, then closes for good
            e.Cancel = true;
            if (Config != null)
            {
                Config.WindowWidth = ActualWidth;
                Config.WindowHeight = ActualHeight;
                Config.WindowState = (int)WindowState;
                await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "SetConsoleViewerConfig", Config);
            }
            await messageHelper.SendMessageAsync(IxtelinCortexIntptr, "CloseConsoleViewer", null);
            messageHelper.Cleanup();
            closeSent = true;
            Close();
        }
    }
}
