namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Docking side a tool window uses by default.
/// </summary>
public enum ToolItemDockSide
{
   Left,
   Top,
   Right,
   Bottom,
   /// <summary>
   /// In the document area rather than at a side (the knit explorer's element and navigation
   /// panes); docking places it at the bottom, as any side but Left, Top and Right.
   /// </summary>
   Documents
}
