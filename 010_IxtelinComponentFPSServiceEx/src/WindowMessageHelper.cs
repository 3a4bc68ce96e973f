/*
 * Passes typed messages between processes through the Win32 WM_COPYDATA message. A sender
 * serializes the data to JSON, percent-escapes it, joins it to a type tag with constSeparator and
 * sends the ANSI string to a window found by handle, title or process name. A receiver calls
 * SetHandle on a WPF visual so WndProc sees that window's messages, splits each string back into
 * type and payload, unescapes the payload and raises MessageReceived. SetHandle calls Cleanup
 * before hooking a new window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Media;

namespace Ixtelin.Component.FPSServiceEx
{
    public class WindowMessageHelper
    {
        private HwndSource _hwndSource;
        private HwndSourceHook _hook;


        /// <summary>
        /// Joins the type tag to the escaped payload; the receiver splits on it, so the tag itself
        /// must not contain this sequence.
        /// </summary>
        private const string constSeparator = ")(*&^%$#";

        #region Old
        public const int WM_COPYDATA = 0x004A;
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            /// <summary>
            /// lpData is marshalled as a null-terminated ANSI string, which is why cbData counts
            /// Encoding.Default bytes plus one.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(
            IntPtr hWnd,
            int Msg,
            int wParam,
            ref CopyDataStruct lParam);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        public event EventHandler<PipeData> MessageReceived;

        private void RaiseMessageReceived(PipeData msg)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            EventHandler<PipeData> handler = MessageReceived;
            if (handler != null) handler(this, msg);
        }
        #endregion


        public IntPtr SetHandle(Visual visual)
        {
            // The visual must already be in a window, or FromVisual returns null and AddHook
            // throws; the delegate is kept in _hook so RemoveHook can later match it.
            if (_hwndSource != null) Cleanup();
            _hook = WndProc;
            _hwndSource = (HwndSource.FromVisual(visual)) as HwndSource;
            _hwndSource.AddHook(_hook);
            return _hwndSource.Handle;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
#region Old

            if (msg == WM_COPYDATA)
            {
                CopyDataStruct cds = new CopyDataStruct();

                try
                {
                    cds = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                    var cdMsg = cds.lpData;

                    // RemoveEmptyEntries means an empty type tag shifts the payload into Type, and
                    // a message with no separator becomes a Type with null DataInfo.
                    var arrMsg = cdMsg.Split(new string[] { constSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrMsg != null && arrMsg.Length >= 1)
                    {
                        PipeData data = new PipeData
                        {
                            Type = arrMsg[0],
                            DataInfo = arrMsg.Length > 1 ? arrMsg[1] : null,
                        };
                        if (data.DataInfo != null) data.DataInfo = Uri.UnescapeDataString(data.DataInfo);
                        RaiseMessageReceived(data);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("window message helper WndProc {0} Ex:{1}", cds.lpData, ex));
                }

            }
#endregion

            return hwnd;
        }

        public void Cleanup()
        {
            if (_hwndSource == null || _hook == null) return;
            _hwndSource.RemoveHook(_hook);
            _hwndSource = null;
            _hook = null;
        }


        //新的发送数据的方法。
        public Task SendMessageAsync(string windowName, string type, object data)
        {
            // Win32 SendMessage blocks until the target window has handled the message, so the
            // send runs on a pool thread.
            return Task.Run(() =>
            {
                string jsd = JsonHelper.JsonSerialize(data);
                jsd = Uri.EscapeDataString(jsd);
                string msg = string.Format("{0}{1}{2}", type, constSeparator, jsd);

                SendMessage(windowName, msg);
            });
        }


        //新的发送数据的方法。
        public Task SendMessageByProcessAsync(string processName, string type, object data = null)
        {
            return Task.Run(() =>
            {
                // With the default null data, the payload sent is the JSON text null.
                string jsd = JsonHelper.JsonSerialize(data);
                jsd = Uri.EscapeDataString(jsd);
                string msg = string.Format("{0}{1}{2}", type, constSeparator, jsd);

                SendMessageByProcess(processName, msg);
            });
        }


        public Task SendMessageAsync(IntPtr hwnd, string type, object data)
        {
            return Task.Run(() =>
            {
                var jsd = JsonHelper.JsonSerialize(data);
                jsd = Uri.EscapeDataString(jsd);
                string msg = string.Format("{0}{1}{2}", type, constSeparator, jsd);

                SendMessage(hwnd, msg);
            });
        }

        private void SendMessage(string windowName, string strMsg)
        {
            if (strMsg == null) return;

            // FindWindow matches by window title only, since the class name is null; no match
            // gives a zero handle, which SendMessage skips.
            IntPtr hwnd = FindWindow(null, windowName);
            SendMessage(hwnd, strMsg);
        }

        private void SendMessageByProcess(string processName, string strMsg)
        {
            if (strMsg == null) return;

            // Only the first process with that name is used, and a process without a main window
            // has a zero handle and receives nothing.
            var currProcess = System.Diagnostics.Process.GetProcessesByName(processName);
            if (currProcess.FirstOrDefault() == null) return;

            IntPtr hwnd = currProcess.FirstOrDefault().MainWindowHandle;
            foreach (var process in currProcess) process.Dispose();
            SendMessage(hwnd, strMsg);
        }

        private void SendMessage(IntPtr hwnd, string msg)
        {
            if (hwnd == IntPtr.Zero) return;
            CopyDataStruct cds;
            cds.dwData = IntPtr.Zero;
            cds.lpData = msg;
            // For msg "ab" in a single-byte code page this is 2 + 1 = 3, the extra byte covering
            // the terminating null.
            cds.cbData = Encoding.Default.GetBytes(msg).Length + 1;
            int tmpRes = 0;
            SendMessage(hwnd, WM_COPYDATA, tmpRes, ref cds);
        }
    }
}
