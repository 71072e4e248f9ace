using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Norrelix.Mvvm.Platforms.Wpf.Extensions
{
    public static class WindowExtensions
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out NativeRect rect);

        /// <summary>
        /// The window's rectangle on the screen as it is shown (for a maximized window the screen
        /// area, not its restored bounds), in device-independent units.
        /// </summary>
        public static Rect GetWindowRectangle(this Window window)
        {
            GetWindowRect(new WindowInteropHelper(window).Handle, out var rect);
            var fromDevice = PresentationSource.FromVisual(window)?.CompositionTarget?.TransformFromDevice ?? System.Windows.Media.Matrix.Identity;
            return new Rect(fromDevice.Transform(new Point(rect.Left, rect.Top)), fromDevice.Transform(new Point(rect.Right, rect.Bottom)));
        }
    }
}
