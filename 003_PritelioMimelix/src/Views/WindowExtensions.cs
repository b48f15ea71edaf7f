/*
 * Changes native title-bar features of a WPF window through its window handle: it adds the dialog
 * modal frame extended style, clears the minimize and optionally the maximize box style bits, or
 * greys out Close in the system menu. The two sizing helpers share one private routine that reads,
 * masks and writes back GWL_STYLE.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace Pritelio.Mimelix.Views
{
    public static class WindowExtensions
    {
        public static void RemoveTitleBarIcon(this Window window)
        {
            // Handle is zero until the native window exists, so call this after creation, unlike
            // DisableCloseButton which uses EnsureHandle.
            var handle = new WindowInteropHelper(window).Handle;
            int extendedStyle = TL.NativeMethods.GetWindowLong(handle, TL.NativeMethods.GWL_EXSTYLE);
            TL.NativeMethods.SetWindowLong(handle, TL.NativeMethods.GWL_EXSTYLE, extendedStyle | TL.NativeMethods.WS_EX_DLGMODALFRAME);
        }

        // This method gets rid of the greyed out minimize and maximize buttons
        public static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            TurnOffTitleBarSizingButtons(window, false);
        }

        public static void DisableMinimizeButton(this Window window)
        {
            TurnOffTitleBarSizingButtons(window, true);
        }

        public static void DisableCloseButton(this Window window)
        {
            // EnsureHandle creates the native window if needed, so this works before the window is
            // shown.
            var handle = new WindowInteropHelper(window).EnsureHandle();
            IntPtr systemMenu = TL.NativeMethods.GetSystemMenu(handle, false);
            const uint MfGrayed = 1;
            const uint scClose = TL.NativeMethods.SC_CLOSE;
            var checkResult = TL.NativeMethods.EnableMenuItem(systemMenu, scClose, MfGrayed);
            // EnableMenuItem yields -1 when the system menu has no Close item.
            if (checkResult == -1)
            {
                throw new Win32Exception("Unable to disable SystemMenuClose");
            }
        }

        private static void TurnOffTitleBarSizingButtons(Window window, bool minimizeOnly)
        {
            var handle = new WindowInteropHelper(window).Handle;
            // The minimize box is always cleared; e.g. minimizeOnly true keeps the maximize box
            // bit set.
            var windowStyles = TL.NativeMethods.GetWindowLong(handle, TL.NativeMethods.GWL_STYLE) & ~TL.NativeMethods.WS_MINIMIZEBOX;
            if (!minimizeOnly)
            {
                windowStyles &= ~TL.NativeMethods.WS_MAXIMIZEBOX;
            }

            TL.NativeMethods.SetWindowLong(handle, TL.NativeMethods.GWL_STYLE, (int)windowStyles);
        }
    }
}
