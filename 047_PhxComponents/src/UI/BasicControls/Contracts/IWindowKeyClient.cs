/*
 * Handles only preview key up, returning a bool where IHotKeyClient's version returns void.
 */
namespace Phx.Components.UI.BasicControls.Contracts;

using System.Windows.Input;


public interface IWindowKeyClient
   {
   bool HandlePreviewKeyUp(KeyEventArgs e);

   }
