namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Tool window that shows the report of a file import.
/// </summary>
public interface IToolWindowFileReportViewModel : IToolWindowViewModel
{
}
