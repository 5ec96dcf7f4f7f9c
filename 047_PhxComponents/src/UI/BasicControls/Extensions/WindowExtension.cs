/*
 * Saves and restores a window's bounds and state as one comma-separated string.
 * GetPositionSizeAndWindowsState writes the string, and SetPositionSizeAndWindowsState parses it
 * back and clamps the position onto a screen. It applies the bounds in the Normal state and then
 * reapplies the saved state. When the window has not loaded yet, Minimized or Maximized is
 * deferred to a one-shot Loaded handler.
 */
namespace Phx.Components.UI.BasicControls.Extensions;

using System;
using System.Windows;

public static class WindowExtension
{
    /// <summary>
    /// Coordinates are truncated to integers, so Left 100.7, Top 50, Width 800 and Height 600 give
    /// "100,50,800,600,Maximized".
    /// </summary>
    public static string GetPositionSizeAndWindowsState(this Window window) => $"{(int)window.Left},{(int)window.Top},{(int)window.Width},{(int)window.Height}," +
                                                                               $"{window.WindowState}";

    public static void SetPositionSizeAndWindowsState(this Window window, string sizePositionAndWindowsState)
    {
        if (string.IsNullOrEmpty(sizePositionAndWindowsState))
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return;
        }

        string[] tempSplittedResult = sizePositionAndWindowsState.Split(',');
        // A string with anything other than five fields leaves the window untouched, and the
        // startup location is not set either.
        if (tempSplittedResult.Length != 5)
        {
            return;
        }

        // Each number that fails to parse or lies outside -10000..10000 falls back to 0. Width and
        // height get no further check.
        if (!double.TryParse(tempSplittedResult[0], out double posX) ||
            posX < -10000 || posX > 10000)
        {
            posX = 0;
        }

        if (!double.TryParse(tempSplittedResult[1], out double posY) ||
            posY < -10000 || posY > 10000)
        {
            posY = 0;
        }

        if (!double.TryParse(tempSplittedResult[2], out double width) ||
            width < -10000 || width > 10000)
        {
            width = 0;
        }

        if (!double.TryParse(tempSplittedResult[3], out double height) ||
            height < -10000 || height > 10000)
        {
            height = 0;
        }

        if (!Enum.TryParse(tempSplittedResult[4], out WindowState windowState))
        {
            windowState = WindowState.Normal;
        }

        // Verify if window is inside the display area (means also inside a screen)
        // otherwise reset values.
        System.Windows.Forms.Screen[] tempAllScreens = System.Windows.Forms.Screen.AllScreens;
        // If no screen contains the point, screen 0 is used for clamping.
        int screenIndex = 0;

        for (int i = 0; i < tempAllScreens.Length; i++)
        {
            if (posX >= tempAllScreens[i].Bounds.Left &&
                posX < tempAllScreens[i].Bounds.Right &&
                posY >= tempAllScreens[i].Bounds.Top &&
                posY <= tempAllScreens[i].Bounds.Bottom)
            {
                screenIndex = i;
                break;
            }
        }

        // A position outside the chosen screen is moved to that screen's left or top edge; on a
        // screen spanning 0..1920, posX 2500 becomes 0. A Y lying exactly on the bottom edge is
        // also moved to the top.
        if (tempAllScreens[screenIndex].Bounds.Right <= posX)
        {
            posX = tempAllScreens[screenIndex].Bounds.Left;
        }

        if (tempAllScreens[screenIndex].Bounds.Left >= posX)
        {
            posX = tempAllScreens[screenIndex].Bounds.Left;
        }

        if (tempAllScreens[screenIndex].Bounds.Top >= posY)
        {
            posY = tempAllScreens[screenIndex].Bounds.Top;
        }

        if (tempAllScreens[screenIndex].Bounds.Bottom <= posY)
        {
            posY = tempAllScreens[screenIndex].Bounds.Top;
        }

        window.WindowStartupLocation = WindowStartupLocation.Manual;
        // The window is put in Normal before the bounds are set, so the saved position and size
        // apply to the normal window.
        window.WindowState = WindowState.Normal;
        window.Left = posX;
        window.Top = posY;
        window.Width = width;
        window.Height = height;

        if (window.IsLoaded)
        {
            window.WindowState = windowState;
        }
        else
        {
            // Before loading, the state stays Normal, and the handler attached below sets
            // Minimized or Maximized once Loaded fires.
            window.WindowState = WindowState.Normal;
            switch (windowState)
            {
                case WindowState.Minimized:
                    window.Loaded += OnWindowLoadedAndMinimize;
                    break;

                // ReSharper disable once RedundantCaseLabel
                case WindowState.Maximized:
                    window.Loaded += OnWindowLoadedAndMaximize;
                    break;
            }
        }
    }

    /// <summary>
    /// The handler removes itself after its first run, so later Loaded events do not change the
    /// state again.
    /// </summary>
    private static void OnWindowLoadedAndMaximize(object sender, RoutedEventArgs e)
    {
        if (sender is Window window)
        {
            window.WindowState = WindowState.Maximized;
            window.Loaded -= OnWindowLoadedAndMaximize;
        }
    }

    private static void OnWindowLoadedAndMinimize(object sender, RoutedEventArgs e)
    {
        if (sender is Window window)
        {
            window.WindowState = WindowState.Minimized;
            window.Loaded -= OnWindowLoadedAndMinimize;
        }
    }
}
