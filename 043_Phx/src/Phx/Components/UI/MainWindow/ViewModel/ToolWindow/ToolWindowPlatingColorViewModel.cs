/*
 * Shows the plating colour table as a tool window and can open it with the rows for given keys
 * selected and scrolled into view.
 */
using Phx.Components.Base.Tools.Guid;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.PlatingColor;
using Phx.Components.ViewModelFactory.PatternProject.ColorRepository;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowPlatingColorViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TablePlatingColorControlViewModel> viewModel) : ToolWindowViewModelBase<TablePlatingColorControlViewModel>(mainWindowViewModel, ToolWindowType.PlatingColor, viewModel),
    IToolWindowPlatingColorViewModel
{
    public void Show(Data.Key16[] platingColorKeys)
    {
        Show();
        // Show is called first; rows whose key is in the array are picked, unknown keys are
        // skipped, and an empty array passes an empty list on.
        var selectedItems = ToolWindowContentViewModel.InternalItems.Where(itm => platingColorKeys.Contains(itm.ItemViewModel.Key)).ToList();
        ToolWindowContentViewModel.ScrollAndSelectedItem(selectedItems.ToList());
    }
}
