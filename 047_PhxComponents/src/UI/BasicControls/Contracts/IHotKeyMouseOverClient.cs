/*
 * Offers only the bool hot key handler of IHotKeyClient, without preview hooks.
 */
namespace Phx.Components.UI.BasicControls.Contracts;

using System.Windows.Input;
public interface IHotKeyMouseOverClient
   {
   bool HandleHotKey (KeyEventArgs e);
   }
