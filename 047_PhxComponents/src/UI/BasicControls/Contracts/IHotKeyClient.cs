/*
 * Hot key handling that returns a bool, plus preview key up and down hooks.
 */
namespace Phx.Components.UI.BasicControls.Contracts;

using System.Windows.Input;

public interface IHotKeyClient
   {
   bool HandleHotKey(KeyEventArgs e);

   void HandlePreviewKeyUp(KeyEventArgs e);

   void HandlePreviewKeyDown(KeyEventArgs e);
   }
