/*
 * Shows the row Sintral function call table as a tool window and lets callers select rows, either
 * one given item or all rows matching a set of keys.
 */
using Phx.Components.Base.Tools.Guid;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowRowSintralFunctionCallViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableRowSintralFunctionCallControlViewModel> viewModel) : ToolWindowViewModelBase<TableRowSintralFunctionCallControlViewModel>(mainWindowViewModel, ToolWindowType.RowSintralFunctionCall, viewModel),
    IToolWindowRowSintralFunctionCallViewModel
{
    /// <summary>
    /// Passes the single item straight to the table content without opening the window first.
    /// </summary>
    public void ScrollAndSelectedItem(ITableItemRowSintralFunctionCallViewModel tableItem)
    {
        this.ToolWindowContentViewModel.ScrollAndSelectedItem(tableItem);
    }

    public void Show(Data.Key16[] rowSintralFunctionKeys)
    {
        this.Show();
        // Show is called before the items are read; rows whose key is in the array are picked,
        // unknown keys are skipped, and an empty array passes an empty list on.
        var selectedItems = ToolWindowContentViewModel.InternalItems.Where(itm => rowSintralFunctionKeys.Contains(itm.ItemViewModel.Key)).ToList();
        ToolWindowContentViewModel.ScrollAndSelectedItem(selectedItems.ToList());
    }
}
