namespace Phx.Components.UI.ApplicationService.Services;
/// <summary>
/// Defination to operate item selection inside a table view.
/// </summary>
public interface ITableSelectionService
{
    /// <summary>
    /// Sets the rows properties in table that are relevant for highlighting and navigation through the table.
    /// </summary>
    void HighlightRow();
}
