// Stand-in for the native helpers of ControlzEx that DalnonexWindow calls: user32's ReleaseCapture
// and SendMessage, the message and hit-test codes, and the system menu of a borderless window.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace ControlzEx.Native
{
    public static class UnsafeNativeMethods
    {
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ReleaseCapture();
    }
}

namespace ControlzEx.Standard
{
    public enum WM
    {
        NCLBUTTONDOWN = 0x00A1
    }

    public enum HT
    {
        CAPTION = 2
    }

    public static class NativeMethods
    {
        internal const int GWL_STYLE = -16;
        internal const int WS_MAXIMIZEBOX = 0x10000;
        internal const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        internal static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        internal static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        public static IntPtr SendMessage(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessageW(hWnd, (int)msg, wParam, lParam);
        }
    }
}

namespace ControlzEx.Windows.Shell
{
    public static class SystemCommands
    {
        /// <summary>
        /// Opens the window's system menu where the mouse was released.
        /// </summary>
        public static void ShowSystemMenu(Window window, MouseButtonEventArgs e)
        {
            var position = window.PointToScreen(e.GetPosition(window));
            position = PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice.Transform(position);
            System.Windows.SystemCommands.ShowSystemMenu(window, position);
            e.Handled = true;
        }
    }
}
