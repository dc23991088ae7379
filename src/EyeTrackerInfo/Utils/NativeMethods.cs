/*
 * Kernel32 module loading; SetLastError lets Marshal.GetLastWin32Error report why LoadLibrary
 * returned zero or FreeLibrary returned false.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.EyeTrackerInfo.Utils
{
    internal static class NativeMethods
    {
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr module);
    }
}
