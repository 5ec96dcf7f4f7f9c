/*
 * Shows the multi-system colour table as a tool window and can open it with the rows for given
 * keys selected and scrolled into view.
 */
using Phx.Components.Base.Tools.Guid;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;
using Phx.Components.ViewModelFactory.PatternProject.ColorRepository;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowMultiSystemColorViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableMultiSystemColorControlViewModel> viewModel) : ToolWindowViewModelBase<TableMultiSystemColorControlViewModel>(mainWindowViewModel, ToolWindowType.MultiSystemColor, viewModel),
    IToolWindowMultiSystemColorViewModel
{
    public void Show(Data.Key16[] multiSystemColorKeys)
    {
        Show();
        // Show is called before the items are read; each row whose key is in the array is picked,
        // keys without a row are ignored, and an empty array passes an empty list on.
        var selectedItems = ToolWindowContentViewModel.InternalItems.Where(itm => multiSystemColorKeys.Contains(itm.ItemViewModel.Key)).ToList();
        ToolWindowContentViewModel.ScrollAndSelectedItem(selectedItems.ToList());
    }
}
