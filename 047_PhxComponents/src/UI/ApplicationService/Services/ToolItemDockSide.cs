namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Docking side a tool window uses by default.
/// </summary>
public enum ToolItemDockSide
{
   Left,
   Top,
   Right,
   Bottom
}
