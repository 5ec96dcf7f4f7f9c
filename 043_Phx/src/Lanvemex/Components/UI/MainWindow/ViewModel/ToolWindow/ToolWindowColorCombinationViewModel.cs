/*
 * Refreshes the color combination detail view each time the tool window is opened, except the very
 * first time.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.ColorCombination;
using System;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowColorCombinationViewModel : ToolWindowViewModelBase<ColorCombinationControlViewModel>, IToolWindowColorCombinationViewModel
{
    private bool isFirstStart = true;
    public ToolWindowColorCombinationViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ColorCombinationControlViewModel> viewModel) : base(mainWindowViewModel, ToolWindowType.ColorCombination, viewModel)
    {
    }

    public override void OnOpened()
    {
        // Only the first open skips UpdateViewModel. Every later open calls it before the base
        // handler runs. Reading ToolWindowContentViewModel there creates the content if it does
        // not exist yet.
        if (isFirstStart) { isFirstStart = false; }
        else
        {
            ToolWindowContentViewModel.ColorCombinationDetailControlViewModel.UpdateViewModel();
        }

        base.OnOpened();
    }
}
