/*
 * Exposes four commands that change an object's stacking order, plus a hotkey handler.
 */
using System.Windows.Input;

namespace Phx.Components.UI.ApplicationService.Services;

public interface IRearrangeTools
{
    public ICommand ArrangeObjectBringForwardCommand { get; }

    public ICommand ArrangeObjectBringToFrontCommand { get; }

    public ICommand ArrangeObjectSendBackwardCommand { get; }

    public ICommand ArrangeObjectSendToBackCommand { get; }

    /// <summary>
    /// Receives the raw WPF key event and returns its outcome as a bool.
    /// </summary>
    bool HandleHotKey(KeyEventArgs keyEventArgs);
}
