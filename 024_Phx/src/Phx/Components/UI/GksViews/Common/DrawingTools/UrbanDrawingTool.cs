using Phx.Components.UI.GksViews.Common.ViewModels;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

/// <summary>
/// The tool of DrawingToolKind.Urban, which DrawingToolsController creates and no command selects.
/// What it does shows nowhere: like the pointer it highlights any visual under the mouse
/// (DrawingToolBase lets both highlight non-targets), and a click does nothing.
/// </summary>
internal class UrbanDrawingTool : DrawingToolBase
{
    public UrbanDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase)
    { }
}
