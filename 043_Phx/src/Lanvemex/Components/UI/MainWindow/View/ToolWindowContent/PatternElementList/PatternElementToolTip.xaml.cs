/*
 * Shows a full-size raster preview of a pattern element inside its tooltip. On open it fires the
 * item's fabric-thumbnail notification, then builds a raster view from the element's state unless
 * a fabric thumbnail is shown or the parent disables previews. On close, the view is detached, its
 * view model cleaned up and both fields cleared.
 */
using System.Windows;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.PatternElementList;

public partial class PatternElementToolTip
{
    private FullSizeRasterView? fullSizeRasterView;
    private FullSizeRasterViewViewModel? fullSizeRasterViewViewModel;

    public PatternElementToolTip()
    {
        InitializeComponent();
    }

    protected override void OnOpened(RoutedEventArgs e)
    {
        var model = DataContext as PatternElementItemWrapperViewModel;

        // With any other DataContext the tooltip opens without a preview.
        if (model == null)
        {
            base.OnOpened(e);
            return;
        }

        model.FireShowFabricThumbnailToolTip();
        var showTooltipPreview = model.ParentViewModel.ShowTooltipPreview;

        if (false /* other version: model.ParentViewModel.PatternProjectDataViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.StitchFileSets (no such project kind here) */)
        {
            //Do not display tooltip preview in a stitchFileSet
            showTooltipPreview = false;
        }

        if (model.ShowFabricThumbnailToolTip)
        {
            showTooltipPreview = false;
        }

        // A preview needs both the parent's setting and no fabric thumbnail tooltip on the item.
        if (showTooltipPreview && model.ParentViewModel.ShowTooltipPreview)
        {
            fullSizeRasterView = new FullSizeRasterView();

            fullSizeRasterViewViewModel =
                new FullSizeRasterViewViewModel(model.PatternElementLocalViewModel.State, 9);
            fullSizeRasterView.DataContext = fullSizeRasterViewViewModel;
            RasterViewContentPresenter.Content = fullSizeRasterView;
        }

        base.OnOpened(e);
    }

    protected override void OnClosed(RoutedEventArgs e)
    {
        // The presenter is emptied first, so no stale preview remains, and the fields are nulled
        // so the next open builds fresh objects.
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

        base.OnClosed(e);
    }
}
