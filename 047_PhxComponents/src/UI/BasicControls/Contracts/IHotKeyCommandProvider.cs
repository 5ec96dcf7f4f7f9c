/*
 * Implementers expose one read-only Hotkey property and nothing else.
 */
namespace Phx.Components.UI.BasicControls.Contracts;


public interface IHotKeyCommandProvider
{
   Hotkey HotKey { get; }
}
