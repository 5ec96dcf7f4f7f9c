/*
 * Routes key events to registered panels in registration order; the first panel that handles one
 * stops the search and reports success.
 */
using System.Windows.Input;
namespace Phx.Components.UI;

internal static class KeyboardTunnelHelper
{
    /// <summary>
    /// Static and shared by all callers; panels stay until Clear, and Register does not reject a
    /// panel added twice.
    /// </summary>
    private static readonly List<OutlinesOrderingPanel> keyboardReceivers = new();

    internal static bool Raise(KeyEventArgs e)
    {
        foreach (var panel in keyboardReceivers)
        {
            if (panel.HandleKeyboardEvent(e))
            {
                return true;
            }
        }

        return false;
    }

    internal static void Clear()
    {
        keyboardReceivers.Clear();
    }

    internal static void Register(OutlinesOrderingPanel panel)
    {
        keyboardReceivers.Add(panel);
    }
}
