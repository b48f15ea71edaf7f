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

        var wih = new WindowInteropHelper(window);
        var handle = wih.Handle;
        const int gwlExstyle = -20;
        const int wsExDlgmodalframe = 0x0001;

        var exStyle = GetWindowLong(handle, gwlExstyle);
        SetWindowLong(handle, gwlExstyle, exStyle | wsExDlgmodalframe);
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
        var wih = new WindowInteropHelper(window);
        var handle = wih.Handle;
        const int gwl_style = -16;
        const int ws_minimizebox = 0x00020000;
        const int ws_maximizebox = 0x00010000;

        // Get the window style we need to use.
        var intPtr = GetWindowLong(handle, gwl_style);
        var style = intPtr;

        // Turn off the sizing boxes ( Min Max, Restore )
        style = style & ~ws_minimizebox;

        if (!minimizeOnly)
        {
            style = style & ~ws_maximizebox;
        }

        // Apply the new style to the window
        SetWindowLong(handle, gwl_style, (int)style);
    }
}
