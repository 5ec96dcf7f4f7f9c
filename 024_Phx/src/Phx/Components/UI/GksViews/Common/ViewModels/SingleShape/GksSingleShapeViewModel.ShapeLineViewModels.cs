/*
 * Rebuilds the view models that hang off a single shape's main shape lines and shape marks, and
 * re-links them to the global selection state. CreateMainShapeLineDependentViewModels is the entry
 * point and runs the steps in order: main lines first, then their points, then the body, grading
 * and extent models built from them. Each rebuild cleans up the old view models before it replaces
 * the collection. CreateShapeMarkTableDependantViewModels is a separate path for the shape mark
 * table. The vertical control dimension command reads the point list and origin marks built here.
 */
using Phx.Components.Business.Wrapper;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure.Providers;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.GradingPoint;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts.ControlDimensions;
using Phx.Components.UI.GksViews.MatrixView.AttributesPopups;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeStitch;
using Phx.Core.Collections.Extensions;
using Phx.Core.Messenger;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data.CommonPatternData;
using Phx.Components.Data.PatternData.MatrixGrading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.ShapeStitches;
using Phx.Components.Data.PatternData.SpecialPoints.AreaPoints.LineAreaPoints;
using Phx.Components.Data.PatternData.SpecialPoints.AreaPoints.LineAreaPoints.Param;
using Phx.Components.Data.PatternData.SpecialPoints.ElementPoints.OrientationPoints;
using Phx.Components.Data.PatternData.SpecialPoints.ElementPoints.ShapePatternPoints.Param;
using Phx.Components.Data.ToolData.Attributes.LineAreaAttributes.AddAreaStitches;
using Phx.Components.Data.ToolData.Attributes.ShapeStitches.MainShapeStitchBodies;
using Phx.Components.Data.ToolData.Attributes.ShapeStitches.MainShapeStitchFills;
using Phx.Components.Data.ToolData.StitchDefinition.AutomaticTapering;
using Phx.Components.Data.ToolData.StitchDefinition.ShapedTapering;
using Phx.Components.Data.ToolData.StitchDefinition.StandardFills;
using Phx.Components.UI.BasicControls.Adapters;
using Phx.Components.UI.GksViews.Common.ViewModels.CommandData;
using Phx.Components.UI.GksViews.Common.ViewModels.GlobalShapeLineTableTable;
using Phx.Components.UI.GksViews.Common.ViewModels.StitchDensitySizeSchedule.ListEntry;
using Phx.Components.Utilities.Helpers;
using Phx.Components.Utilities.Helpers.ModelToModelMapping;
using Phx.Components.Utilities.Helpers.Validator;
using Phx.Components.ViewModeling.Commands;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.Param;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.Param;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeStitch.Param;
using Phx.Core.Commands;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.UI.GksViews.Common.ViewModels.History;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts.SpecialPoints;
using Phx.Components.Utilities.Helpers.Mapping;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
{
    private void CreateMainShapeLineDependentViewModels()
    {
        // Point view models are built from MainShapeLineViewModelsOfAllShapeElements, so the lines
        // must be replaced before the points are created.
        CreateMainShapeLineViewModels();
        CreateShapeLinePointViewModels();

        // When the shape is not for the active size, the startup and body line lists are set to
        // empty rather than null, so later ForEach or LINQ calls on them still work.
        MainShapeLineViewModelsOfStartup = IsSingleShapeForActiveSize
            ? SingleShapeHelper.GetStartupMainLineViewModels(MainShapeLineViewModelsOfAllShapeElements).ToList()
            : [];

        MainShapeLineViewModelsOfBody = IsSingleShapeForActiveSize
            ? SingleShapeHelper.GetBodyMainLineViewModels(MainShapeLineViewModelsOfAllShapeElements).ToList()
            : [];

        if (IsSingleShapeForActiveSize)
        {
            // Body geometry and raster contours are only built for the active size, and they need
            // the body line list assigned just above.
            CreateBodyGeometry();
            CreateStitchRasterContoursForBody();
        }

        CreateStartupContourBackgroundBrush();

        CreateAdditionalShapeElementViewModels();
        CreateGradingPointGroupViewModels();

        // Old anchors are cleaned up and the list is emptied here; nothing in this method fills it
        // again.
        AnchorViewModels.ForEach(x => x.Cleanup());
        AnchorViewModels = [];

        CreateStartViewModel();
        StitchDensityTransitionViewModels = IsSingleShapeForActiveSize
            ? SingleShapeHelper.CreateStitchDensityTransitionViewModels(this).ToList()
            : [];

        CreateVerticalReferencePointViewModel();

        OriginPointSymmetryAxisViewModel = IsSingleShapeForActiveSize
            ? SingleShapeHelper.CreateOriginSymmetryAxisViewModel(this)
            : null;

        UpdateAllSteppingInfoViewModels();

        // The extents are taken from every main shape line point, whether or not the shape is for
        // the active size.
        MinShapeLinePointPositionInCm = SingleShapeHelper.GetLeftTopmostPositionOfMainShapeLinePoint(MainShapeLinePointViewModelsOfAllShapeElements);
        MaxShapeLinePointPositionInCm = SingleShapeHelper.GetRightLowestPositionOfMainShapeLinePoint(MainShapeLinePointViewModelsOfAllShapeElements);

        // The sync calls run last, so that global selection is applied to the newly created
        // instances and not to the ones that were just cleaned up.
        SyncSelectionBetweenGlobalStatusAndShapeLines();
        SyncSelectionBetweenGlobalStatusAndShapeLinePoints();
        SyncSelectionBetweenGlobalStatusAndShapeMarkPointOfLines();
        SyncSelectionBetweenGlobalStatusAndAdditionalShapeElements();
        SyncSelectionBetweenGlobalStatusAndGradingPointsGroups();
    }

    /// <summary>
    /// Within each shape element, main lines are ordered with left-half lines by ascending
    /// SortIndex, then right-half lines by descending SortIndex. For example, left 1,2,3 and right
    /// 1,2 give L1,L2,L3,R2,R1. Main lines with any other LineLocation are left out, and elements
    /// follow ShapeElementCollection order.
    /// </summary>
    private void CreateMainShapeLineViewModels()
    {
        // Old line view models are cleaned up before the list is replaced, so they stop acting on
        // the shared parent.
        MainShapeLineViewModelsOfAllShapeElements.ForEach(m => m.Cleanup());

        var basicAndAdditionalMainShapeLines = new List<MainShapeLineViewModel>();
        foreach (var shapeElement in SingleShapeDataViewModel.ShapeElementCollection)
        {
            var mainShapeTableItems = shapeElement.TableItemShapeLineCollection
                .Where(m => m.IsMainLine)
                .ToList();
            var leftHalfMainShapeTableItems = mainShapeTableItems
                .Where(item => item.LineLocationForMainLine == LineLocation.LeftHalf)
                .OrderBy(m => m.SortIndex);
            var rightHalfMainShapeTableItems = mainShapeTableItems
                .Where(item => item.LineLocationForMainLine == LineLocation.RightHalf)
                .OrderBy(m => m.SortIndex)
                .Reverse();

            var shapeLineViewModels = leftHalfMainShapeTableItems
                .Concat(rightHalfMainShapeTableItems)
                .ToList()
                .Select(tableItem => new MainShapeLineViewModel(this, tableItem))
                .ToList();

            basicAndAdditionalMainShapeLines.AddRange(shapeLineViewModels);

        }
        MainShapeLineViewModelsOfAllShapeElements = basicAndAdditionalMainShapeLines;
    }

    /// <summary>
    /// Builds origin marks with the base element's mark first, if there is one, and then one mark
    /// per non-base element.
    /// </summary>
    private void CreateOriginShapeMarkViewModels()
    {
        OriginShapeMarkViewModels.ForEach(x => x.Cleanup());

        var originViewModels = new List<OriginShapeMarkViewModelBase>();

        // Only the first base element gets a base origin mark. Because it is added first,
        // OriginShapeMarkViewModels.FirstOrDefault() returns it whenever a base element exists.
        var baseShapeElement = SingleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(m => m.ShapeElementType.Equals(ShapeElementType.Base));
        if (baseShapeElement != null)
        {
            originViewModels.Add(new OriginShapeMarkViewModelOfBaseShapeElement(this, baseShapeElement));
        }

        foreach (var shapeElement in SingleShapeDataViewModel.ShapeElementCollection.Where(m => !m.ShapeElementType.Equals(ShapeElementType.Base)))
        {
            // With grading shaping business, a non-base element is skipped unless its table items
            // include at least one left-half and one right-half entry. Under any other business,
            // every non-base element gets a mark.
            if (GksViewViewModelBase.ShapingBusiness is IShapingGrading)
            {
                var hasLeftHalfLine = shapeElement.TableItemShapeLineCollection.Any(m => m.LineLocationForMainLine == LineLocation.LeftHalf);
                var hasRightHalfLine = shapeElement.TableItemShapeLineCollection.Any(m => m.LineLocationForMainLine == LineLocation.RightHalf);

                if (!hasLeftHalfLine || !hasRightHalfLine)
                {
                    continue;
                }
            }

            originViewModels.Add(new OriginShapeMarkViewModelOfAdditionalShapeElement(this, shapeElement));
        }

        OriginShapeMarkViewModels = originViewModels;
    }

    /// <summary>
    /// Creates one point per main line, in the same order, and links each point to its neighbouring
    /// line in the same shape element.
    /// </summary>
    private void CreateShapeLinePointViewModels()
    {
        MainShapeLinePointViewModelsOfAllShapeElements.ForEach(m => m.Cleanup());

        var shapePointViewModels = MainShapeLineViewModelsOfAllShapeElements
            .Select(mainShapeLineViewModel => new MainShapeLinePointViewModel(this, mainShapeLineViewModel)).ToList();

        foreach (var shapePointViewModel in shapePointViewModels)
        {
            var lastBasePointIndex = shapePointViewModels.IndexOf(shapePointViewModel);

            // A left-half point looks forward one entry and a right-half point looks back one.
            // With L1,L2,L3,R2,R1 at indices 0–4: L1→L2, L3→R2, R2→L3, R1→R2.
            var basePointIndex = shapePointViewModel.MainShapeLineViewModel.IsLineLocationLeftHalf
                ? lastBasePointIndex + 1
                : lastBasePointIndex - 1;

            // ElementAtOrDefault returns null for index −1 or past the end, so the first and last
            // entries fall through to the null branch.
            var nextShapePoint = shapePointViewModels.ElementAtOrDefault(basePointIndex);

            // A neighbour from a different shape element is not linked, which keeps each element's
            // chain separate even though the list spans all elements.
            if (nextShapePoint != null && nextShapePoint.ShapeElementDataViewModel == shapePointViewModel.ShapeElementDataViewModel)
            {
                shapePointViewModel.NextMainShapeLineViewModel = nextShapePoint.MainShapeLineViewModel;
            }
            else
            {
                shapePointViewModel.NextMainShapeLineViewModel = null;
            }
        }

        MainShapeLinePointViewModelsOfAllShapeElements = shapePointViewModels;
    }

    /// <summary>
    /// Free and line-dependent marks are built before the origin marks, and selection sync runs
    /// once all mark collections are replaced.
    /// </summary>
    private void CreateShapeMarkTableDependantViewModels()
    {
        CreateFreeShapeMarkViewModels();
        CreateLineDependentShapeMarkViewModels();
        CreateOriginShapeMarkViewModels();
        SyncSelectionBetweenGlobalStatusAndOriginOrFreeShapeMarks();
        SyncSelectionBetweenGlobalStatusAndShapeMarkPointOfLines();
    }

    private void CreateVerticalControlDimensionsOfShapeElement_Executed()
    {
        // For a mirrored base element, only left-half base points are used, which stops the
        // mirrored half from being counted twice. Otherwise every base point is used, and
        // additional elements are always left out.
        var mainShapeLinePoints = SingleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.Mirrored
            ? MainShapeLinePointViewModelsOfAllShapeElements
                .Where(m => m.IsCurrentPointLocationLeftHalf && m.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base)).ToList()
            : MainShapeLinePointViewModelsOfAllShapeElements
                .Where(m => m.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base)).ToList();

        // The first origin mark is the base element's mark when a base exists; if there are no
        // origin marks, null is passed.
        CreateVerticalControlDimensionsOfShapeElement(mainShapeLinePoints, OriginShapeMarkViewModels.FirstOrDefault()?.TableItemGradingPointViewModel);
    }
}
