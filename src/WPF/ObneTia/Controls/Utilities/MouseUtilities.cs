using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace WPF.ObneTia.Controls.Utilities
{
    /// <summary>
    /// Miscellaneous utility methods for dealing with the mouse.
    /// </summary>
    public class MouseUtilities
    {
        /// <summary>
        /// Returns the position of the mouse relative to a specified Visual.
        /// </summary>
        /// <param name="relativeTo">A UIElement.</param>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = default(Win32Point);
            GetCursorPos(ref mouse);

            // Using PointFromScreen to account for high DPI devices.
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }


        #region WIN32

        /// <summary>
        /// Sequential layout keeps X then Y as two 32-bit ints in order, matching the native POINT
        /// structure that GetCursorPos fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            /// <summary>
            /// Readonly only limits C# code; the native call still writes these fields through the
            /// ref argument.
            /// </summary>
            public readonly int X;
            public readonly int Y;
        };

        [DllImport("user32.dll")]
        static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        #endregion
    }
}
