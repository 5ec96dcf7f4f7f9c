/*
 * Creates and removes the helper parts of one single shape in the GKS view: horizontal and
 * vertical control dimensions along a shape element's main line points, line-dependent shape
 * marks, the background image, new symmetrical and asymmetrical shape elements, and the anchors
 * that result from splitting a combined anchor. Data changes go through the shaping business's
 * FabricPieceBusiness, inside TransactionUnit scopes. View model collections are replaced as a
 * whole, and the old items are cleaned up first. Placement reads the last mouse-action position
 * from the shared DrawingToolsController. Visibility flags on GksViewViewModelBase are switched on
 * once a creation has run.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ExternalLibraries.Vision.Model;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ToolTips;
using Phx.Components.UI.BasicResources.Icons.Shared;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.ObservedGlobalStatus;
using Phx.Components.UI.GksViews.Common.ControlDimensions;
using Phx.Components.UI.GksViews.Common.Contours;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.Messengers.KnittingSimulator.OpenKnittingSimulatorMessenger;
using Phx.Components.UI.ShapingProject.ObservedGlobalStatuses;
using Phx.Components.UI.ShapingProject.ObservedGlobalStatuses.GksViews;
using Phx.Components.UI.ShapingProject.ShapingViewManager;
using Phx.Components.UI.ShapingProject.ShapingViews.Common.Interfaces;
using Phx.Components.UI.ShapingProject.Stitch;
using Phx.Components.UI.ShapingProject.Wrappers;
using Phx.Components.UI.TabPages.ShapingDesigner.ShapingInterface.RibbonInterface.GKS;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
{
    /// <summary>
    /// Adds horizontal control dimensions for a shape element. First it adds one from the origin
    /// point to the first main line point. Then it adds one from each point to the grading point of
    /// its next main line. A dimension is skipped when a horizontal one already joins the same two
    /// grading points in either direction, so calling this twice creates nothing new.
    /// </summary>
    internal void CreateHorizontalControlDimensionsOfShapeElement(List<MainShapeLinePointViewModel> mainShapeLinePoints, ITableItemGradingPointViewModel originPointViewModel)
    {
        // The business object comes from the DI container here, while the New*ShapeElement methods
        // cast GksViewViewModelBase.ShapingBusiness.
        IShapingLineShape shaping = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        // Every dimension created by one call is made inside this single transaction scope.
        using (new TransactionUnit(TransactionId.CreateSingleShapeControlDimensions))
        {
            // A null origin skips only the origin dimension. The per-point loop below still runs.
            if (originPointViewModel != null)
            {
                MainShapeLinePointViewModel originShapeLineViewModel;
                originShapeLineViewModel = mainShapeLinePoints.FirstOrDefault();

                // The origin dimension needs the first line's X size to be strictly positive, so a
                // width of -3 stitches skips it. The loop below accepts any nonzero width.
                if (originShapeLineViewModel != null && originShapeLineViewModel.TableItemShapeLineViewModel.LineSizeXInStitches > 0)
                {
                    ITableItemGradingPointViewModel startGradingPoint = originPointViewModel;
                    ITableItemGradingPointViewModel endGradingPoint = originShapeLineViewModel.TableItemGradingPointViewModel;

                    // If no horizontal control dimension with the same dimension exists.
                    if (ControlDimensionViewModels.Any(
                            controlDimensionViewModel =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.IsHorizontal) == false &&
                        ControlDimensionViewModels.Any(
                            controlDimensionViewModel =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.IsHorizontal) == false)
                    {
                        // The true flag marks the dimension as horizontal, which matches the
                        // IsHorizontal filter in the duplicate check above.
                        shaping.FabricPieceBusiness.SetControlDimensioning(SingleShapeDataViewModel, originPointViewModel, originShapeLineViewModel.TableItemGradingPointViewModel, true, 0);
                    }
                }
            }

            // Example: for points P1 and P2, where P1's next main line ends at grading point G2
            // and has a width of 5 stitches, a dimension P1→G2 is added. A point whose own line is
            // the completion line, or whose next line is missing or has zero width, is skipped.
            foreach (var mainShapeLinePointViewModel in mainShapeLinePoints)
            {
                var nextMainShapeLineViewModel = mainShapeLinePointViewModel.NextMainShapeLineViewModel?.TableItemShapeLineViewModel;
                if (!mainShapeLinePointViewModel.TableItemShapeLineViewModel.IsCompletionLine && nextMainShapeLineViewModel != null && nextMainShapeLineViewModel.LineSizeXInStitches != 0)
                {
                    ITableItemGradingPointViewModel? startGradingPoint = mainShapeLinePointViewModel.TableItemGradingPointViewModel;
                    ITableItemGradingPointViewModel? endGradingPoint = nextMainShapeLineViewModel.TableItemGradingPointViewModel;

                    // If no horizontal control dimension with the same dimension exists.
                    if (!ControlDimensionViewModels.Any(
                            (ControlDimensionViewModel controlDimensionViewModel) =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.IsHorizontal) &&
                        !ControlDimensionViewModels.Any(
                            (ControlDimensionViewModel controlDimensionViewModel) =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.IsHorizontal))
                        shaping.FabricPieceBusiness.SetControlDimensioning(SingleShapeDataViewModel, startGradingPoint, endGradingPoint, true, 0);
                }
            }
        }

        // The flag is set even when no dimension was created, so the dimension layer is shown
        // after every call.
        GksViewViewModelBase.IsControlDimensionVisible = true;
    }

    /// <summary>
    /// Rebuilds the mark view models attached to main lines. There is one view model for each shape
    /// mark of each main line, taken across all shape elements of this single shape.
    /// </summary>
    internal void CreateLineDependentShapeMarkViewModels()
    {
        // The old view models are cleaned up before either branch replaces the collection.
        LineDependentShapeMarkViewModels.ForEach((LineDependentShapeMarkViewModel item) => item.Cleanup());
        if (!IsSingleShapeForActiveSize)
        {
            // A single shape that is not for the active size shows no line-dependent marks.
            LineDependentShapeMarkViewModels = Array.Empty<LineDependentShapeMarkViewModel>();
            return;
        }

        LineDependentShapeMarkViewModels = SingleShapeDataViewModel
                                           .ShapeElementCollection.SelectMany(
                                               m => m.TableItemShapeLineCollection
                                                     .Where(tableItem => tableItem.IsMainLine))
                                           .SelectMany(m => m.TableItemShapeMarkCollection)
                                           .Select(m => new LineDependentShapeMarkViewModel(this, m))
                                           .ToList();
    }

    /// <summary>
    /// Vertical counterpart of the horizontal method. It uses LineSizeYInStitches, and the
    /// duplicate check only matches dimensions whose IsHorizontal is false.
    /// </summary>
    internal void CreateVerticalControlDimensionsOfShapeElement(List<MainShapeLinePointViewModel> mainShapeLinePoints, ITableItemGradingPointViewModel originPointViewModel)
    {
        IShapingLineShape shaping = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

        using (new TransactionUnit(TransactionId.CreateSingleShapeControlDimensions))
        {
            if (originPointViewModel != null)
            {
                MainShapeLinePointViewModel originShapeLineViewModel;
                originShapeLineViewModel = mainShapeLinePoints.FirstOrDefault();

                // Unlike the horizontal variant, any nonzero height qualifies here, so a height of
                // -4 stitches still gets an origin dimension.
                if (originShapeLineViewModel != null && originShapeLineViewModel.TableItemShapeLineViewModel.LineSizeYInStitches != 0)
                {
                    ITableItemGradingPointViewModel startGradingPoint = originPointViewModel;
                    ITableItemGradingPointViewModel endGradingPoint = originShapeLineViewModel.TableItemGradingPointViewModel;

                    // If no vertical control dimension with the same dimension exists.
                    if (ControlDimensionViewModels.Any(
                            controlDimensionViewModel =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.IsHorizontal == false) == false &&
                        ControlDimensionViewModels.Any(
                            controlDimensionViewModel =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.IsHorizontal == false) == false)
                    {
                        // The false flag creates a vertical dimension, which matches the
                        // IsHorizontal == false filter.
                        shaping.FabricPieceBusiness.SetControlDimensioning(SingleShapeDataViewModel, originPointViewModel, originShapeLineViewModel.TableItemGradingPointViewModel, false, 0);
                    }
                }
            }

            foreach (var mainShapeLinePointViewModel in mainShapeLinePoints)
            {
                var nextMainShapeLineViewModel = mainShapeLinePointViewModel.NextMainShapeLineViewModel?.TableItemShapeLineViewModel;
                // The same skip rules as the horizontal loop apply: a completion line, a missing
                // next line or a zero next-line height produces no dimension.
                if (!mainShapeLinePointViewModel.TableItemShapeLineViewModel.IsCompletionLine && nextMainShapeLineViewModel != null && nextMainShapeLineViewModel.LineSizeYInStitches != 0)
                {
                    ITableItemGradingPointViewModel? startGradingPoint = mainShapeLinePointViewModel.TableItemGradingPointViewModel;
                    ITableItemGradingPointViewModel? endGradingPoint = nextMainShapeLineViewModel.TableItemGradingPointViewModel;

                    // If no vertical control dimension with the same dimension exists.
                    if (!ControlDimensionViewModels.Any(
                            (ControlDimensionViewModel controlDimensionViewModel) =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.IsHorizontal == false) &&
                        !ControlDimensionViewModels.Any(
                            (ControlDimensionViewModel controlDimensionViewModel) =>
                                controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel == endGradingPoint &&
                                controlDimensionViewModel.EndGradingPoint.TableItemGradingPointViewModel == startGradingPoint &&
                                controlDimensionViewModel.IsHorizontal == false))
                        shaping.FabricPieceBusiness.SetControlDimensioning(SingleShapeDataViewModel, startGradingPoint, endGradingPoint, false, 0);
                }
            }
        }

        // Shown after every call, whether or not anything was added.
        GksViewViewModelBase.IsControlDimensionVisible = true;
    }

    internal void DeleteAllControlDimensionsOfThisShapeElement_Executed()
    {
        // Passes every control dimension view model of this single shape to the shared deletion
        // helper.
        ViewModelCommandHelper.DeleteSingleShapeParts(ControlDimensionViewModels);
    }

    internal void DeleteAllDimensions_Executed()
    {
        // With no grading dimensions, the method returns before the deletion helper is called.
        if (GradingDimensionViewModels.Any() == false)
            return;

        ViewModelCommandHelper.DeleteSingleShapeParts(GradingDimensionViewModels);
    }

    /// <summary>
    /// Builds the part view models that are not recreated during editing. The selection sync runs
    /// last, after the control dimension view models have been rebuilt.
    /// </summary>
    internal void InitStaticSingleShapePartViewModels()
    {
        CreateGradingDimensionViewModels();
        CreateControlDimensionViewModels();
        CreateStartupContourBackgroundBrush();
        CreateKnittingRangePlacementViewModels();
        CreateBackgroundImageViewModel();
        SyncSelectionBetweenGlobalStatusAndControlDimensions();
    }

    internal void LoadBackgroundImageCommand_Executed()
    {
        // The image is added to this pool, but the old image is removed through
        // GksViewViewModelBase.ShapeCollection.ImagePool further down.
        var imagePool = SingleShape.ShapeCollection.ImagePool;
        {
            if (BackgroundImageViewModel != null)
            {
                // Replacing an existing image needs confirmation, and answering No leaves
                // everything unchanged. The null-coalescing keeps a null translation from reaching
                // the message box.
                if (PhxMessageBox.Show(TranslationManager.Translation["SingleShapeTypeViewModel_ReplaceBackgroundImage_MessageBox"].ToString() ?? "", "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    return;
            }

            // A cancelled file dialog returns before any data is touched.
            if (!GksViewViewModelBase.LoadImageFileDialog(out string imageFileName))
                return;

            using (new TransactionUnit(TransactionId.InsertObject))
            {
                // The old image is removed from both the image pool and the background image table
                // before the new one is added, so each single shape keeps at most one table entry
                // from this command.
                if (BackgroundImageViewModel != null)
                {
                    GksViewViewModelBase.ShapeCollection.ImagePool.RemoveImage(BackgroundImageViewModel.TableItemBackgroundImageViewModel.ImageKey);
                    GksViewViewModelBase.CurrentSelectedShapeSizeDataViewModel.TableBackgroundImageViewModel.RemoveItem(BackgroundImageViewModel.TableItemBackgroundImageViewModel);
                }

                // If the pool rejects the file, the method returns here and the visibility flag
                // below is not set.
                if (!imagePool.AddImage(imageFileName, out Key16 imageKey))
                    return;

                var shapeSizeViewModel = SingleShapeDataViewModel.ShapeSizeDataViewModel;
                var tableItemBgImageViewModel = shapeSizeViewModel.TableBackgroundImageViewModel.CreateItem();
                // The new row takes the next free main key of the background image table before it
                // is added to that table.
                tableItemBgImageViewModel.Key = shapeSizeViewModel.TableBackgroundImageViewModel.DataTable.GetNextFreeMainKey();
                tableItemBgImageViewModel.ImageKey = imageKey;
                // The image is anchored at the position where the mouse action that opened the
                // command took place.
                tableItemBgImageViewModel.Position = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned.ToPosition();
                tableItemBgImageViewModel.SingleShapeKey = SingleShapeDataViewModel.Key;

                shapeSizeViewModel.TableBackgroundImageViewModel.DataTable.Add(tableItemBgImageViewModel);
            }

            // Reached only when the new image row was added.
            GksViewViewModelBase.IsBackgroundImageVisible = true;
        }
    }

    /// <summary>
    /// Creates an asymmetrical shape element at the last mouse-action position, keeping the
    /// position as doubles. Only a business that implements IShapingGrading is supported.
    /// </summary>
    internal void NewAsymmetricalShapeElement_Executed(ShapeElementType shapeElementType)
    {
        var point = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;

        // The as cast yields null for any other business type, and the method then returns without
        // creating anything.
        var shaping = GksViewViewModelBase.ShapingBusiness as IShapingGrading;

        using (new TransactionUnit(TransactionId.XShapingNew_NoUndoToolsActions))
        {
            if (shaping == null)
                return;

            shaping.FabricPieceBusiness.CreateAsymmetricalShapeElement(SingleShapeDataViewModel.FabricPieceViewModel, new Position<double>(point.X, point.Y), shapeElementType);
        }
    }

    /// <summary>
    /// Line-shape variant. It needs IShapingLineShape and integer positions.
    /// </summary>
    internal void NewAsymmetricalShapeElement_NLS_Executed(ShapeElementType shapeElementType)
    {
        var point = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;

        using (new TransactionUnit(TransactionId.XShapingNew_NoUndoToolsActions))
        {
            var shaping = GksViewViewModelBase.ShapingBusiness as IShapingLineShape;
            if (shaping == null)
                return;

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes 2
            // and 3.5 becomes 4.
            shaping.FabricPieceBusiness.CreateAsymmetricalShapeElement(
                SingleShapeDataViewModel.FabricPieceViewModel,
                new Position<int>(Convert.ToInt32(point.X), Convert.ToInt32(point.Y)),
                shapeElementType);
        }
    }

    /// <summary>
    /// Symmetrical counterpart of NewAsymmetricalShapeElement_Executed, with the same
    /// IShapingGrading requirement and double position.
    /// </summary>
    internal void NewSymmetricalShapeElement_Executed(ShapeElementType shapeElementType)
    {
        var point = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;

        var shaping = GksViewViewModelBase.ShapingBusiness as IShapingGrading;

        using (new TransactionUnit(TransactionId.XShapingNew_NoUndoToolsActions))
        {
            if (shaping == null)
                return;

            shaping.FabricPieceBusiness.CreateSymmetricalShapeElement(SingleShapeDataViewModel.FabricPieceViewModel, new Position<double>(point.X, point.Y), shapeElementType);
        }
    }

    /// <summary>
    /// Symmetrical line-shape variant. The point is rounded to integers the same way as in the
    /// asymmetrical NLS method.
    /// </summary>
    internal void NewSymmetricalShapeElement_NLS_Executed(ShapeElementType shapeElementType)
    {
        var point = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;

        var shaping = GksViewViewModelBase.ShapingBusiness as IShapingLineShape;

        using (new TransactionUnit(TransactionId.XShapingNew_NoUndoToolsActions))
        {
            if (shaping == null)
                return;
            shaping.FabricPieceBusiness.CreateSymmetricalShapeElement(
                SingleShapeDataViewModel.FabricPieceViewModel,
                new Position<int>(Convert.ToInt32(point.X), Convert.ToInt32(point.Y)),
                shapeElementType);
        }
    }

    /// <summary>
    /// Replaces a combined anchor with the separate anchors of its additional shape element and
    /// keeps all other anchors.
    /// </summary>
    internal void SplitCombinedAnchorViewModel(AnchorViewModelCombined anchorViewModelCombined)
    {
        // Except uses set semantics: it removes the combined anchor and also collapses any
        // duplicate references among the remaining anchors.
        var preSplitAnchorViewModels = AnchorViewModels
                                       .ToList()
                                       .Except(AnchorViewModels.ToList().Where(m => m == anchorViewModelCombined))
                                       .ToList();

        // The anchors for the additional shape element are appended after the existing ones.
        preSplitAnchorViewModels.AddRange(
            SingleShapeHelper.CreateAnchorViewModelsOfAdditionalShapeElement(
                this,
                anchorViewModelCombined.AdditionalShapeElementViewModel,
                false));

        // The combined anchor is cleaned up before the new list is assigned, so it is not left
        // active once it is no longer in AnchorViewModels.
        anchorViewModelCombined.Cleanup();
        AnchorViewModels = preSplitAnchorViewModels;
    }
}
