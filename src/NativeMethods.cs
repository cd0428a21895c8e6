/*
 * Win32 interop for signalling a running instance: two window messages registered by name, plus
 * PostMessage and FindWindow from user32.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartReports
{
    class NativeMethods
    {

        public const int HWND_BROADCAST = 0xFFFF;
        /// <summary>
        /// RegisterWindowMessage gives the same id in every process for the same string, so
        /// separate instances agree on it.
        /// </summary>
        public static readonly int WM_SHOWME =
            NativeMethods.RegisterWindowMessage("WM_SHOWME");
        public static readonly int WM_CREATEREPORT =
            NativeMethods.RegisterWindowMessage("WM_CREATEREPORT");


        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);


        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

    }
}
