namespace Phx.Components.UI;

/// <summary>
/// Marks the view models whose hotkeys stand under this name in the hotkey configuration
/// (HotkeyConfiguration matches a hotkey's window type against the interfaces of the sender).
/// </summary>
public interface IHotkeyConfigurationViewModelBase
{
}
