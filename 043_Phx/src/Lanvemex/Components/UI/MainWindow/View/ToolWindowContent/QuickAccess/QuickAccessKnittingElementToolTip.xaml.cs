/*
 * Shows a full-size raster preview of a quick-access knitting element inside its tooltip. On open,
 * the element type decides whether a preview is allowed and which data feeds it. Color
 * arrangements, module arrangements, modules and pattern elements each supply state data, after
 * loading project templates where needed. A temporary pattern project view model is obtained for
 * the element's project while the preview is open. On close, the raster view and its view model
 * are released, and the temporary project view model is removed from the factory.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.QuickAccess;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.QuickAccess;

public partial class QuickAccessKnittingElementToolTip
{
    /// <summary>
    /// At most one temporary project view model is held; ManageTemporarayPatternProjectViewModel
    /// replaces it and OnClosed releases it.
    /// </summary>
    private IPatternProjectDataViewModel? currentTempPatternProjectViewModel;
    private FullSizeRasterView? fullSizeRasterView;
    private FullSizeRasterViewViewModel? fullSizeRasterViewViewModel;

    public QuickAccessKnittingElementToolTip()
    {
        InitializeComponent();
    }

    protected override void OnClosed(RoutedEventArgs e)
    {
        RasterViewContentPresenter.Content = null;

        if (fullSizeRasterView != null)
        {
            fullSizeRasterView.DataContext = null;
            fullSizeRasterView = null;
        }

        if (fullSizeRasterViewViewModel != null)
        {
            fullSizeRasterViewViewModel.Cleanup();
            fullSizeRasterViewViewModel = null;
        }

        // Passing null only removes the held temporary project view model.
        ManageTemporarayPatternProjectViewModel(null);

        base.OnClosed(e);
    }

    protected override void OnOpened(RoutedEventArgs e)
    {
        var model = DataContext as QuickAccessKnittingActionItemViewModel;

        if (model == null)
        {
            base.OnOpened(e);
            return;
        }

        var showTooltipPreview = model.ParentViewModel.ShowTooltipPreview;

        if (false /* other version: model.ParentViewModel.PatternProjectDataViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.StitchFileSets (no such project kind here) */)
        {
            //Do not display tooltip preview in a stitchFileSet
            showTooltipPreview = false;
        }

        // Color arrangements skip these checks. For a module, invalid metadata or a fabric
        // thumbnail tooltip turns the preview off.
        var temp = model.KnittingElementBaseItemViewModelBase;
        if (temp is not IColorArrangementViewModelBase)
        {
            if (temp is IModuleViewModelBase temp1)
            {
                if (temp1.ModuleData is null)
                {
                    // A module without data ends the method at once, before the base call.
                    return;
                }

                var metadata = temp1.MetaDataViewModel;
                if (metadata != null && metadata.IsValid == false)
                {
                    showTooltipPreview = false;
                }

                if (false /* other version: temp1.ModuleType == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.RawModule (no such module type here) */)
                {
                    showTooltipPreview = false;
                }

                if (model.ShowFabricThumbnailToolTip)
                {
                    showTooltipPreview = false;
                }
            }
        }

        if (showTooltipPreview)
        {
            fullSizeRasterView = new FullSizeRasterView();

            // The data source is chosen by the first matching interface, in this order: color
            // arrangement, module arrangement, module, pattern element. A missing data object ends
            // the method early, with the new raster view not yet placed.
            temp = model.KnittingElementBaseItemViewModelBase;
            if (temp is IColorArrangementViewModelBase temp1)
            {
                if (temp1.ColorArrangementData is null)
                {
                    return;
                }

                // Templates are loaded for the project only once, before the raster view model
                // reads the state.
                if (!temp1.ColorArrangementData.PatternProject.AreTemplatesLoaded)
                {
                    var templateManager = DependencyInjectionFactory.GetInstance<Data.ITemplateManager>();
                    templateManager.LoadTemplates(temp1.ColorArrangementData);
                }

                // An empty row range mark collection is handed to LoadSpezificTemplate; the module
                // arrangement branch below has no such step.
                if (temp1.ColorArrangementData.TableRowRangeMark.Count == 0)
                {
                    var templateManager = DependencyInjectionFactory.GetInstance<Data.ITemplateManager>();
                    templateManager.LoadSpezificTemplate(temp1.ColorArrangementData.TableRowRangeMark);
                }

                // The temporary project view model is created for this element's project,
                // replacing any earlier one.
                ManageTemporarayPatternProjectViewModel(temp1.ColorArrangementData.PatternProject);

                fullSizeRasterViewViewModel =
                    new FullSizeRasterViewViewModel(temp1.ColorArrangementData.StateData, 9);
            }
            else if (temp is IModuleArrangementViewModelBase temp2)
            {
                if (temp2.ModuleArrangementData is null)
                {
                    return;
                }
                
                if (!temp2.ModuleArrangementData.PatternProject.AreTemplatesLoaded)
                {
                    var templateManager = DependencyInjectionFactory.GetInstance<Data.ITemplateManager>();
                    templateManager.LoadTemplates(temp2.ModuleArrangementData);
                }
                
                ManageTemporarayPatternProjectViewModel(temp2.ModuleArrangementData.PatternProject);

                fullSizeRasterViewViewModel =
                    new FullSizeRasterViewViewModel(temp2.ModuleArrangementData.StateData, 9);
            }
            else if (temp is IModuleViewModelBase temp3)
            {
                if (temp3.ModuleData is null)
                {
                    return;
                }

                if (!temp3.ModuleData.PatternProject.AreTemplatesLoaded)
                {
                    var templateManager = DependencyInjectionFactory.GetInstance<Data.ITemplateManager>();
                    templateManager.LoadTemplates(temp3.ModuleData);
                }

                if (temp3.ModuleData.TableRowRangeMark.Count == 0)
                {
                    var templateManager = DependencyInjectionFactory.GetInstance<Data.ITemplateManager>();
                    templateManager.LoadSpezificTemplate(temp3.ModuleData.TableRowRangeMark);
                }

                ManageTemporarayPatternProjectViewModel(temp3.ModuleData.PatternProject);

                fullSizeRasterViewViewModel =
                    new FullSizeRasterViewViewModel(temp3.ModuleData.StateData, 9);
            }
            else if (temp is IPatternElementViewModelBase temp4)
            {
                if (temp4.PatternElementData is null)
                {
                    return;
                }

                ManageTemporarayPatternProjectViewModel(temp4.PatternElementData.PatternProject);
                // Pattern elements load no templates, and their state comes from the view model
                // itself rather than from PatternElementData.
                fullSizeRasterViewViewModel = new FullSizeRasterViewViewModel(temp4.StateData, 9);
            }

            fullSizeRasterView.DataContext = fullSizeRasterViewViewModel;
            RasterViewContentPresenter.Content = fullSizeRasterView;
        }

        base.OnOpened(e);
    }

    /// <summary>
    /// Removes any held temporary project view model from the factory before creating a new one for
    /// the given project, so repeated opens do not accumulate them; null only releases.
    /// </summary>
    private void ManageTemporarayPatternProjectViewModel(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData? patternProjectData)
    {
        if (currentTempPatternProjectViewModel != null)
        {
            Factory.RemoveViewModel(currentTempPatternProjectViewModel);
            currentTempPatternProjectViewModel = null;
        }

        if (patternProjectData != null)
        {
            currentTempPatternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(patternProjectData);
        }

        return;
    }
}
