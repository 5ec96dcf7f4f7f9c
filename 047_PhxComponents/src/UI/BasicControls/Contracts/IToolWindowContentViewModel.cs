/*
 * Tool window content: hot key handling plus language change and activation callbacks.
 */
namespace Phx.Components.UI.BasicControls.Contracts;

public interface IToolWindowContentViewModel : IHotKeyClient
{
   void OnLanguageChanged();
   void OnActivated();
   void OnDeactivated();

}
