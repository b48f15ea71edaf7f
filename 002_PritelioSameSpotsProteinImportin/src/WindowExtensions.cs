using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

/// <summary>
/// I discovered these options http://www.codeproject.com/Articles/34316/A-Threading-Window
/// </summary>
public static class WindowExtensions
{
    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    public static void RemoveTitleBarIcon(this Window window)
    {
        // turns off the icon in the upper left... no title bar

        var handle = new WindowInteropHelper(window).Handle;
        const int gwlExStyle = -20;
        const int wsExDlgModalFrame = 0x0001;

        var exStyle = GetWindowLong(handle, gwlExStyle);
        SetWindowLong(handle, gwlExStyle, exStyle | wsExDlgModalFrame);
    }

    public static void HideMinimizeAndMaximizeButtons(this Window window)
    {
        TurnOffTitleBarSizingButtons(window, false);
    }

    public static void DisableMinimizeButton(this Window window)
    {
        TurnOffTitleBarSizingButtons(window, true);
    }

    private static void TurnOffTitleBarSizingButtons(Window window, bool minimizeOnly)
    {
        // turns off min/max/restore buttons on the upper right
        var handle = new WindowInteropHelper(window).Handle;
        const int gwlStyle = -16;
        const int wsMinimizeBox = 0x00020000;
        const int wsMaximizeBox = 0x00010000;

        // Get the window style we need to use.
        var style = GetWindowLong(handle, gwlStyle);

        // Turn off the sizing boxes ( Min Max, Restore )
        style = style & ~wsMinimizeBox;

        if (!minimizeOnly)
        {
            style = style & ~wsMaximizeBox;
        }

        // Apply the new style to the window
        SetWindowLong(handle, gwlStyle, style);
    }
}
