/*
 * Ties observation in the color parameter table to whether its tool window is open. Observation
 * starts when the content is created and whenever the window opens. It stops when the window
 * closes, and the undo tasks of the content's undo group are removed at the same time. A recolor
 * slim-state service can be supplied at any time: it is stored, then handed to the content at once
 * or as soon as the content is created.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter;
using System;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowColorParameterViewModel : ToolWindowViewModelBase<TableColorParameterControlViewModel>, IToolWindowColorParameterViewModel
{
    private IUpdateRecolorSlimStateService updateRecolorSlimStateService;

    public ToolWindowColorParameterViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableColorParameterControlViewModel> viewModel) : base(mainWindowViewModel, ToolWindowType.ColorParameter, viewModel)
    {
    }

    protected override void ViewModelInitialized()
    {
        base.ViewModelInitialized();
        // Re-applies a service that was set before the content existed, because until then
        // SetUpdateRecolorSlimStateService only stores it.
        SetUpdateRecolorSlimStateService(updateRecolorSlimStateService);
        ToolWindowContentViewModel.StartObserve();
    }

    public override bool IsOpen
    {
        get
        {
            return base.IsOpen;
        }
        set
        {
            if (IsOpen != value)
            {
                // This check avoids creating the content just to start or stop observing. Content
                // created later starts observing in ViewModelInitialized.
                if (IsViewModelInitialized)
                {
                    if (value)
                    {
                        ToolWindowContentViewModel.StartObserve();
                    }
                    else
                    {
                        ToolWindowContentViewModel.StopObserve();
                        TransactionManagerInstance.RemoveTaskOfGroup(ToolWindowContentViewModel.UndoGroupId);
                    }
                }

                base.IsOpen = value;
            }
        }
    }

    public void SetUpdateRecolorSlimStateService(IUpdateRecolorSlimStateService business)
    {
        updateRecolorSlimStateService = business;
        if (IsViewModelInitialized)
        {
            ToolWindowContentViewModel.UpdateRecolorSlimStateService = updateRecolorSlimStateService;
        }
    }
}
