using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Component.FPSServiceEx.Native.NativeWrapper
{
    /// <summary>The Windows kernel calls the game caster's log redirection and snapshots use.</summary>
    public static class Kernel32
    {
        public enum StandardDevice
        {
            Input = -10,
            Output = -11,
            Error = -12,
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetStdHandle(StandardDevice device, IntPtr handle);

        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();
    }

    public static class GDI32
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr handle);
    }
}
