using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.Service;

/// <summary>
/// Service to support all technic processes and it's interaction with document windows.
/// So set views inactive before technic process. Reopen or activate the document windows after 
/// technic process finished and handle all cases which might be occur in the success, exception and cancellation cases.
/// </summary>
public class TechnicProcessDocumentService
{
    /// <summary>
    /// Initializes a new instance of <see cref="TechnicProcessDocumentService"/> class
    /// by passing dependencies.
    /// </summary>
    /// <param name="viewManagerService">View manager service.</param>
    public TechnicProcessDocumentService(ViewManagerService viewManagerService)
    {
        ViewManagerService = viewManagerService;
    }

    /// <summary>
    /// Gets the view manager service.
    /// </summary>
    public ViewManagerService ViewManagerService { get; }

    /// <summary>
    /// Sets all views inactive with the help the <see cref="IExpandedStateData"/>,
    /// when the processing has started.
    /// </summary>
    /// <param name="expandedStateData">Expanded state data.</param>
    public void SetViewsInactive(IExpandedStateData expandedStateData)
    {
        // Only the expanded views that the view manager finds for this state data are deactivated.
        // Technic views stay untouched.
        foreach (DocumentWindowExpandedViewViewModel itm in ViewManagerService.GetViews<DocumentWindowExpandedViewViewModel>(expandedStateData))
        {
            // Content is released while processing runs. The matching reactivation methods
            // recreate it.
            itm.SetInactiveAndCleanContent();
        }
    }

    /// <summary>
    /// Reuses an open expanded view of the same pattern, or opens a new one.
    /// </summary>
    public void OpenOrActivateExpandedView(OpenRasterViewSinglePatternExpandedViewParameter openRasterViewSinglePatternExpandedViewParameter)
    {
        OpenOrActivateView<DocumentWindowExpandedViewViewModel>(openRasterViewSinglePatternExpandedViewParameter);
    }

    public void OpenOrActivatePartlyExpandedView(OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewSinglePatternPartlyExpandedViewParameter)
    {
        OpenOrActivateView<DocumentWindowPartlyExpandedViewViewModel>(openRasterViewSinglePatternPartlyExpandedViewParameter);
    }

    /// <summary>
    /// This overload takes a technic parameter, but it activates technic views and then the
    /// pattern's expanded views.
    /// </summary>
    public void OpenOrActivateExpandedView(OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternTechnicViewParameter)
    {
        // The technic view may be reused or newly opened. The expanded views for the same pattern
        // are reactivated afterwards either way.
        OpenOrActivateView<DocumentWindowTechnicViewViewModel>(openRasterViewSinglePatternTechnicViewParameter);

        // as the technicView could be open or not, we need to activate the expanded views in all cases
        foreach (DocumentWindowExpandedViewViewModel itm in ViewManagerService
                     .MainWindowViewModel
                     .GetOpenDocumentWindowViewModels()
                     .OfType<DocumentWindowExpandedViewViewModel>()
                     .Where(itm => itm.SinglePatternDataViewModel == openRasterViewSinglePatternTechnicViewParameter.SinglePatternDataViewModel)
                     .ToList())
        {
            itm.SetActiveAndCreateContent();
        }
    }

    /// <summary>
    /// Open the yc view after a technic process, in the success as well in the failure/cancellation case.
    /// We only open the yc view if the yc view IsYcViewOpen-property hasn't been set. This is the indicator to
    /// handle it manual in case of an exception.
    /// </summary>
    public void OpenYcViewAfterTechnicProcess(ISinglePatternData singlePatternData)
    {
        // open the yc view, if no yc view is opened, yet
        if (ViewManagerService.MainWindowViewModel is MainWindowPatternViewModel mainWindowViewModel)
        {
            // Looks up the pattern's view model to read its IsYcViewOpen state.
            ISinglePatternDataViewModel singlePatternViewModel = mainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
               .GetSinglePatternViewModel(singlePatternData);

            // IsYcViewOpen marks the case where the yc view is already open or handled elsewhere.
            // Executing the command again would open a second yc view.
            if (!singlePatternViewModel.OrderDataViewModel.IsYcViewOpen)
            {
                // The ribbon command acts on the selected pattern, so the selection must be set
                // before Execute.
                mainWindowViewModel.RibbonViewModel.SelectedSinglePatternDataViewModel = singlePatternViewModel;
                mainWindowViewModel.RibbonViewModel.ShowYcViewCommand.Execute();
            }
        }
    }

    /// <summary>
    /// Restores the windows after a failed or cancelled run. The yc view opens only when openYcView
    /// is true. Otherwise the technic view is reopened unless a current yc process would be
    /// disturbed.
    /// </summary>
    public void HandleTechnicProcessFailure(ISinglePatternData singlePatternData, bool openYcView)
    {
        // The yc view is handled first. Its open state then decides whether the technic view below
        // is skipped.
        if (openYcView)
        {
            OpenYcViewAfterTechnicProcess(singlePatternData);
        } 
        
        // This list is captured once, before the activation steps. It decides later whether any
        // technic view was already open.
        List<DocumentWindowTechnicViewViewModel> documentWindowTechnicViewViewModels=
            ViewManagerService
                .MainWindowViewModel
                .GetOpenDocumentWindowViewModels()
                .OfType<DocumentWindowTechnicViewViewModel>()
                .Where(itm => itm.SinglePatternDataViewModel.SinglePattern == singlePatternData)
                .ToList();

        foreach (DocumentWindowTechnicViewViewModel itm in documentWindowTechnicViewViewModels)
        {
            itm.SetActiveAndCreateContent();
        }

        // as the expanded view could not be open, we need to activate the expanded views in all cases
        foreach (DocumentWindowExpandedViewViewModel itm in ViewManagerService
                     .MainWindowViewModel
                     .GetOpenDocumentWindowViewModels()
                     .OfType<DocumentWindowExpandedViewViewModel>()
                     .Where(itm => itm.SinglePatternDataViewModel.SinglePattern == singlePatternData)
                     .ToList())
        {
            itm.SetActiveAndCreateContent();
        }

        // Open the technic view, if no yc view should be opened
        
        if (!documentWindowTechnicViewViewModels.Any() && !openYcView || documentWindowTechnicViewViewModels.Any() && !openYcView)
        {
            ISinglePatternDataViewModel singlePatternViewModel =
                ViewManagerService.MainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                                  .GetSinglePatternViewModel(singlePatternData);

            // skip opening the technic view, if the yc view is already open and its recolor slim state is not out of date
            // this prevents an ongoing yc-process to be influenced by opening the technic view and setting an inactive expanded view
            if (singlePatternViewModel.OrderDataViewModel.IsYcViewOpen && singlePatternViewModel.OrderDataViewModel.RecolorSlimStateViewModel is not null &&
                !singlePatternViewModel.OrderDataViewModel.RecolorSlimStateViewModel.IsOutOfDate)
            {
                return;
            }

            ViewManagerService.OpenView(new OpenRasterViewSinglePatternTechnicViewParameter
            {
                SinglePatternDataViewModel = singlePatternViewModel, StateData = singlePatternViewModel.TechnicState
            });
        } 
    }

    /// <summary>
    /// Reactivate all expanded views for the given <paramref name="singlePatternData"/>.
    /// </summary>
    /// <param name="singlePatternData">Single pattern.</param>
    public void ReactivateExpandedViews(ISinglePatternData singlePatternData)
    {
        foreach (DocumentWindowExpandedViewViewModel itm in ViewManagerService
                     .MainWindowViewModel
                     .GetOpenDocumentWindowViewModels()
                     .OfType<DocumentWindowExpandedViewViewModel>()
                     .ToList())
        {
            // Windows of other patterns stay inactive.
            if (itm.SinglePatternDataViewModel.SinglePattern == singlePatternData)
            {
                itm.SetActiveAndCreateContent();
            }
        }
    }

    /// <summary>
    /// Reactivate all technic views for the given <paramref name="singlePatternData"/>.
    /// </summary>
    /// <param name="singlePatternData">Single pattern.</param>
    public void ReactivateTechnicViews(ISinglePatternData singlePatternData)
    {
        foreach (DocumentWindowTechnicViewViewModel itm in ViewManagerService
                     .MainWindowViewModel
                     .GetOpenDocumentWindowViewModels()
                     .OfType<DocumentWindowTechnicViewViewModel>()
                     .ToList())
        {
            // Windows of other patterns stay inactive.
            if (itm.SinglePatternDataViewModel.SinglePattern == singlePatternData)
            {
                itm.SetActiveAndCreateContent();
            }
        }
    }

    /// <summary>
    /// Opens or activates an existing raster view window and pans it to the corresponding offset.
    /// Only raster views which shows the same DocumentWindowType and 
    ///  belongs to the same single pattern will be considered.
    /// </summary>
    /// <param name="openViewParameter"> Need the DocumentWindowType and SinglePattern to identify the right view, and the Offset to pass to the final raster view window.</param>
    private void OpenOrActivateView<T>(OpenRasterViewSinglePatternViewParameterBase openViewParameter) where T:DocumentWindowPatternViewViewModel
    {
        List<T> openDocumentWindowViewModels = ViewManagerService.MainWindowViewModel.GetOpenDocumentWindowViewModels()
                                                                 .OfType<T>()
                                                                 .Where(itm => ((DocumentWindowPatternViewViewModel) itm).SinglePatternDataViewModel == openViewParameter.SinglePatternDataViewModel)
                                                                 .ToList();

        if (openDocumentWindowViewModels.Any())
        {
            foreach (T itm in openDocumentWindowViewModels)
            {
                // The content is recreated before centring, so CenterView works on the new content
                // rather than the cleaned one.
                itm.SetActiveAndCreateContent();

                if (openViewParameter.Offset.HasValue)
                {
                    // The offset is truncated toward zero, not rounded, so 12.9 becomes 12 and
                    // -3.7 becomes -3.
                    Phx.Components.Data.Position<int> pos = new ((int)openViewParameter.Offset.Value.X, (int)openViewParameter.Offset.Value.Y);
                    itm.CenterView(pos);
                }
                
                // Every matching window is set active and selected in turn. With several windows,
                // the last one in the list is the last one selected.
                itm.IsActive = true;
                itm.IsSelected = true;
            }
        }
        else
        {
            // A new view is opened only when no window of type T shows this pattern view model.
            // The parameter then carries the offset to the new view.
            ViewManagerService.OpenView(openViewParameter);
        }
    }
}
