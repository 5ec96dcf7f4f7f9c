/*
 * Builds and positions the region labels of a raster view. UpdateRegionLabels first rebuilds the
 * label list from the view's visible rows, then RepositionRegionLabels turns each label's start
 * and end row into a Y position from the execution area height, zoom and row separator height.
 * Labels come from module views, and from knit explorer previews and full-size raster views whose
 * state data is module state data; any other view ends with an empty list. The bound collection is
 * cleared and refilled in place, never replaced, by these methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.ControlData;
using System.Collections.ObjectModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.ViewModels.Additionals;

public class RegionLabellingViewModel : ViewModelBase
{
    private ObservableCollection<RegionLabelViewModel> regionLabelViewModels = new ObservableCollection<RegionLabelViewModel>();

    public ObservableCollection<RegionLabelViewModel> RegionLabelViewModels
    {
        get => regionLabelViewModels;
        set
        {
            if (regionLabelViewModels == value)
            {
                return;
            }

            regionLabelViewModels = value;
            OnAutoPropertyChanged();
        }
        
    }

    /// <summary>
    /// Cleans each label, empties the list in place, then runs the base cleanup.
    /// </summary>
    public override void Cleanup()
    {
        foreach (var regionLabelViewModel in RegionLabelViewModels)
        {
            regionLabelViewModel.Cleanup();
        }
        RegionLabelViewModels.Clear();
        base.Cleanup();
    }

    /// <summary>
    /// Row 0 maps to the full panel height, and each further row lowers the value by ZoomValue plus
    /// RowSeparatorHeight. With height 500, zoom 10 and separator 2, a label from row 3 to row 5
    /// gets StartRowNumberYPos 500 - 3*12 = 464 and EndRowNumberYPos 500 - 5*12 = 440. A null view
    /// leaves every position unchanged.
    /// </summary>
    protected internal void RepositionRegionLabels(RasterViewViewModel rasterViewViewModel)
    {
        if (rasterViewViewModel == null)
        {
            return;
        }

        foreach (var label in RegionLabelViewModels)
        {
            label.StartRowNumberYPos = rasterViewViewModel.VirtualPanelSizeOfNdExecutionArea.Height -
                                        label.StartRowNumber * (rasterViewViewModel.ZoomValue + rasterViewViewModel.RowSeparatorHeight);
            label.EndRowNumberYPos = rasterViewViewModel.VirtualPanelSizeOfNdExecutionArea.Height -
                                      label.EndRowNumber * (rasterViewViewModel.ZoomValue + rasterViewViewModel.RowSeparatorHeight);
        }
    }

    /// <summary>
    /// Rebuilding must come first, because new labels keep both Y positions at 0 until they are
    /// repositioned.
    /// </summary>
    protected internal void UpdateRegionLabels(RasterViewViewModel rasterViewViewModel)
    {
        CreateRegionLabels(rasterViewViewModel);
        RepositionRegionLabels(rasterViewViewModel);
    }

    /// <summary>
    /// Old labels are cleaned and removed before any check, so a null view, an unsupported view
    /// type or state data that is not module state data all leave an empty list.
    /// </summary>
    private void CreateRegionLabels(RasterViewViewModel rasterViewViewModel)
    {
        // clear existing
        foreach (var regionLabelViewModel in RegionLabelViewModels)
        {
            regionLabelViewModel.Cleanup();
        }
        RegionLabelViewModels.Clear();

        // stop if nothing to create
        if (rasterViewViewModel == null)
        {
            return;
        }

        IList<RegionLabelViewModel> regionLabelViewModels = null;
        var st = new Stopwatch();
        // create new
        if (rasterViewViewModel is ModuleViewViewModel moduleViewViewModel)
        {
            regionLabelViewModels = CreateModuleRegionLabels(moduleViewViewModel, moduleViewViewModel.ModuleStateData);
        }
        if (rasterViewViewModel is KnitExplorerPreviewViewModel knitExplorerPreview)
        {
            if (knitExplorerPreview.StateData is IModuleStateData moduleData)
            {
                regionLabelViewModels = CreateModuleRegionLabels(knitExplorerPreview, moduleData);
            }
        }
        if (rasterViewViewModel is FullSizeRasterViewViewModel fullSizeRasterViewViewModel)
        {
            if (fullSizeRasterViewViewModel.StateData is IModuleStateData moduleData)
            {
                 regionLabelViewModels = CreateModuleRegionLabels(fullSizeRasterViewViewModel, moduleData);
            }
        }
        st.Stop();
        // Labels are added only when a supported view produced a list, and the property change for
        // the whole collection follows the per-item add notifications.
        if (regionLabelViewModels != null)
        {
            foreach (var regionLabel in regionLabelViewModels)
            {
                RegionLabelViewModels.Add(regionLabel);
            }
            OnPropertyChanged(() => RegionLabelViewModels);
        }
    }

    /// <summary>
    /// Walks the visible rows in order, numbering them from 0, and opens a label wherever a row's
    /// region-or-pattern key differs from the previous row's. EndRowNumber is the number of the
    /// first row after the label, so keys A, A, B, B, B give A rows 0 to 2 and B rows 2 to 5. A
    /// label is added only when the module state has a region with a matching key; otherwise that
    /// stretch gets none, though the previous label still ends at the change.
    /// </summary>
    private IList<RegionLabelViewModel> CreateModuleRegionLabels(RasterViewViewModel moduleViewViewModel, IModuleStateData moduleState)
    {
        List<RegionLabelViewModel> regionLabelViewModels = new List<RegionLabelViewModel>();
        int runningRowNumber = 0;
        Key16 runningSinglePatternKey16 = default(Key16);
        foreach (var visibleRow in moduleViewViewModel.VisibleRowsInExecutionArea)
        {
            if (!runningSinglePatternKey16.Equals(visibleRow.RegionOrSinglePatternKey))
            {
                runningSinglePatternKey16 = visibleRow.RegionOrSinglePatternKey;
                if (regionLabelViewModels.LastOrDefault() != null)
                {
                    regionLabelViewModels.Last().EndRowNumber = runningRowNumber;
                }
                // Here the changed regionKey is found --> create the label....
                var module = moduleState.Regions.FirstOrDefault(d => d.Key.Key == runningSinglePatternKey16.Key);
                if (module != null)
                {
                    var regionKey = String.Empty;
                    switch (module.RegionKind)
                    {
                        // case ModuleRegionKind.AllNeedle: (other version)
                            // regionKey = Translation["AllNeedle_ToolwinKe"].ToString();
                            // break;
                        // case ModuleRegionKind.AllNeedleMirrored: (other version)
                            // regionKey = Translation["AllNeedleKeMirror_ToolwinKe"].ToString();
                            // break;
                        // case ModuleRegionKind.OneByOneLeft: (other version)
                            // regionKey = Translation["OneByOneLeftKeMirror_ToolwinKe"].ToString();
                            // break;
                        // case ModuleRegionKind.OneByOneRight: (other version)
                            // regionKey = Translation["OneByOneRightKeMirror_ToolwinKe"].ToString();
                            // break;
                        // case ModuleRegionKind.L0: (other version)
                            // regionKey = "L0";
                            // break;
                        // case ModuleRegionKind.L0_Mirrored: (other version)
                            // regionKey = $"L0 - {Translation["KnittingElementVariant_Mirrored"]}";
                            // break;
                        // case ModuleRegionKind.L1: (other version)
                            // regionKey = "L1";
                            // break;
                        // case ModuleRegionKind.L1_Mirrored: (other version)
                            // regionKey = $"L1 - {Translation["KnittingElementVariant_Mirrored"]}";
                            // break;
                    }
                    // The new label starts at the row where the key changed, and its end is filled
                    // in at the next change or after the loop.
                    regionLabelViewModels.Add(new RegionLabelViewModel(runningRowNumber, regionKey));
                } 
            }
            runningRowNumber++;
        }

        // The last label ends at the total number of visible rows. No rows, or no matching region,
        // leaves the list empty.
        if (regionLabelViewModels.Any())
        {
            regionLabelViewModels.Last().EndRowNumber = runningRowNumber;
        }

        return regionLabelViewModels;
    }
}
