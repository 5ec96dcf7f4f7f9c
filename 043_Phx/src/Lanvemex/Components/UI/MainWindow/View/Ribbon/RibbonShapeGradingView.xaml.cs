namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// The ribbon view of the grading shape main window (declared nowhere: its main window page names
/// it and the main window view maps the grading shape window to it); the plainest ribbon page, as
/// its siblings (the ribbon base view with its backstage).
/// </summary>
public partial class RibbonShapeGradingView
{
    /// <summary>
    /// Initialize a <see cref="RibbonShapeGradingView"/> instance.
    /// </summary>
    public RibbonShapeGradingView()
    {
        InitializeComponent();
    }
}
