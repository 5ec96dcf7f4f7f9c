namespace Phx.Components.UI.ApplicationService.Services;

public enum ToolItemState
{
   Docked,
   /// <summary>
   /// Document means the tool window is shown as a document tab instead of being docked.
   /// </summary>
   Document,
   AutoHide
}
