/*
 * Receives key events via DelegateHotKey, which returns nothing, unlike the bool handlers.
 */
namespace Phx.Components.UI.BasicControls.Contracts;

using System.Windows.Input;

public interface IHotKeyReceiver
{
   void DelegateHotKey(KeyEventArgs e);
}
