namespace Phx.Components.UI.ApplicationService.Services;

public enum ToolItemState
{
   Docked,
   /// <summary>
   /// Document means the tool window is shown as a document tab instead of being docked.
   /// </summary>
   Document,
   AutoHide,
   /// <summary>
   /// The tool window has nothing to show yet and stays closed (the knit explorer's detail pane
   /// before an item is chosen); docking shows it as a document, as any state but Docked and AutoHide.
   /// </summary>
   Unavailable
}
