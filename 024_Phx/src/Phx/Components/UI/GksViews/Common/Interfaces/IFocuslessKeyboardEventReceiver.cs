/*
 * Lets an implementer handle a key event passed in with its sender.
 */
using System.Windows.Input;

namespace Phx.Components.UI.GksViews.Common.Interfaces;

internal interface IFocuslessKeyboardEventReceiver
{
    void HandleKeyboardEvent(object sender, KeyEventArgs keyEventArgs);
}
