/*
 * Shows the row range mark table as a tool window and lets callers scroll to and select one of its
 * rows.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.RowRangeMark;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowRowRangeMarkViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableRowRangeMarkControlViewModel> viewModel) : ToolWindowViewModelBase<TableRowRangeMarkControlViewModel>(mainWindowViewModel, ToolWindowType.RowRangeMark, viewModel), IToolWindowRowRangeMarkViewModel
{
    /// <summary>
    /// Passes the single item straight to the table content, which does the scrolling and
    /// selecting.
    /// </summary>
    public void ScrollAndSelectedItem(ITableItemRowRangeMarkViewModel tableItem)
    {
        this.ToolWindowContentViewModel.ScrollAndSelectedItem(tableItem);
    }
}
