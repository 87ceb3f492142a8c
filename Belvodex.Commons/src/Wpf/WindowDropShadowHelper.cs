/*
 * Makes the desktop window manager (DWM) draw its system shadow around a borderless WPF window by
 * enabling non-client rendering and extending the frame one pixel into the client area on each
 * side. DropShadowToWindow tries once at once and, when that fails, tries again once when
 * SourceInitialized fires.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Belvodex.Commons.Wpf
{
    /// <summary>
    /// Gives a borderless window the system drop shadow through the desktop window manager (DWM).
    /// </summary>
    public static class WindowDropShadowHelper
    {
        private const int DWMWA_NCRENDERING_POLICY = 2;
        private const int DWMNCRP_ENABLED = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct Margins
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins margins);

        /// <summary>
        /// Adds the shadow now, or once the window has a handle; without DWM the window stays as it is.
        /// </summary>
        public static void DropShadowToWindow(this Window window)
        {
            // A false result covers both a window with no handle yet and a DWM call that failed;
            // either way one handler is added, and its own result is ignored.
            if (!DropShadow(window))
            {
                window.SourceInitialized += (sender, e) => DropShadow(window);
            }
        }

        private static bool DropShadow(Window window)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                if (hwnd == IntPtr.Zero)
                {
                    return false;
                }

                int policy = DWMNCRP_ENABLED;
                // DWM functions return an HRESULT where 0 means success; any other value stops
                // before the frame is extended, so the window keeps its plain look.
                if (DwmSetWindowAttribute(hwnd, DWMWA_NCRENDERING_POLICY, ref policy, sizeof(int)) != 0)
                {
                    return false;
                }

                // One pixel per side is enough for DWM to treat the window as framed and draw the
                // shadow, while leaving almost all of the client area to WPF.
                var margins = new Margins { Left = 1, Right = 1, Top = 1, Bottom = 1 };
                return DwmExtendFrameIntoClientArea(hwnd, ref margins) == 0;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }
    }
}
