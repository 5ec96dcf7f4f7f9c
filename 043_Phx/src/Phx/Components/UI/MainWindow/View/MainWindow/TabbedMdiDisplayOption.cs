namespace Phx.Components.UI.MainWindow.View.MainWindow;

/// <summary>
/// Where the document views of knitting elements open: as tabs of the main window's document host
/// or floating. InterProcessData keeps the option by its name.
/// </summary>
public enum TabbedMdiDisplayOption
{
    Main,
    Float,
}
