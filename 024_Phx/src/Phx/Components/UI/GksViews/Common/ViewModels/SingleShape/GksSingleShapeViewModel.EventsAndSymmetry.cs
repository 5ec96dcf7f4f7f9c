/*
 * Unhooks event handlers, turns change notifications into a deferred rebuild, and runs the shape
 * mark, paste, startup mapping and grading point symmetry commands of the single shape view model.
 * Table, collection and grading handlers only OR bits into UpdateKindAfterTransaction.
 * OnTransactionStarted clears those bits, and OnTransactionClosed rebuilds each group of child
 * view models whose bit is set. It then recalculates offsets, selections and drawing targets once
 * and clears the bits again. Commands that change data open a TransactionUnit, so their changes
 * reach the view through that close-time rebuild. DetachEvents removes every handler from the
 * aggregator, tables, grading data, transaction manager and selection service, so a handler added
 * to any of these must also be removed there.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Phx;
using Phx.Components.Business;
using Phx.Components.Business.Grading;
using Phx.Components.Business.Scalings;
using Phx.Components.Business.SelectionService;
using Phx.Components.Data;
using Phx.Components.Data.Parameters;
using Phx.Components.Data.PatternData.FabricPiece;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Parameters;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.BackgroundImageHandling;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogues;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;
using Phx.Components.UI.IGksViews;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.UI.IGksViews.HelperClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.PointScaling;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

/// <summary>
///     Display a single shape in designer and all its features like...
///     <list type="bullet">
///         <item>
///             Single shape lines
///             <list type="bullet">
///                 <item>Main shape line</item>
///                 <item>A physical shape line</item>
///                 <item>A sub-shape line</item>
///             </list>
///         </item>
///         <item>Single shape marks</item>
///         <item>
///             Single shape elements
///             <list type="bullet">
///                 <item>Shape line points</item>
///                 <item>Shape mark points</item>
///             </list>
///         </item>
///     </list>
/// </summary>
public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
{
    #region private methods

    /// <summary>
    ///     Detach events
    /// </summary>
    private void DetachEvents()
    {
        // Removing this instance from the event aggregator comes first, so no aggregated message
        // reaches it while the other handlers are being removed.
        EventAggregator.Unsubscribe(this);

        // These table handlers only set the ShapeLines and ShapeMarks bits, so once they are
        // removed, a detached view model is no longer marked for rebuilding.
        SingleShape.TableShapeLine.TableCollectionChanged -= OnShapeLineTableCollectionChanged;
        SingleShape.TableShapeMark.TableCollectionChanged -= OnShapeMarkTableCollectionChanged;

        // The grading data view model is reached through the shape collection; the control
        // dimension handler removed below is the one that sets the ControlDimensions bit.
        IGradingDataViewModel gradingDataViewModel = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel;
        gradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged -= GradingPropertiesDataViewModelOnItemChanged;
        gradingDataViewModel.TableControlDimensioningViewModel.Items.RemoveCollectionChanged(OnControlDimensionTableCollectionChanged);
        gradingDataViewModel.TableKnittingRangeViewModel.KnittingRangePlacementCollectionChanged -= TableKnittingRangeViewModelOnKnittingRangePlacementCollectionChanged;

        // FabricPieceViewModel may be null here, so the start data handler is removed only when a
        // fabric piece view model exists.
        if (SingleShapeDataViewModel.FabricPieceViewModel != null)
        {
            SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.ItemChanged -= StartDataRefViewModelOnItemChanged;
        }

        SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection.CollectionChanged -= PatternElementViewModelOnItemCollectionChanged;

        // The transaction manager comes from the dependency injection factory; without both
        // handlers this instance stops clearing and applying its update bits around transactions.
        ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        transactionManager.TransactionStarted -= OnTransactionStarted;
        transactionManager.TransactionClosed -= OnTransactionClosed;

        IEnumerable<ITableItemDimensioningViewModel> tableItemDimensioningViewModels = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items;
        // The handler is removed from the collection reached back through each concrete
        // dimension's TableItemDimensioningViewModel, so a dimensioning item with three concrete
        // dimensions leads to three removal calls and an item with none leads to none.
        tableItemDimensioningViewModels.SelectMany(dimensioningViewModel => dimensioningViewModel.ConcreteDimensioningCollection).ForEach(concreteDimension => concreteDimension.TableItemDimensioningViewModel.ConcreteDimensioningCollection.RemoveCollectionChanged(ConcreteDimensionItemCollectionChanged));


        // Selection handlers for shape lines, sub-lines, line points, origin or free marks,
        // line-dependent marks and shape elements.
        GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -= SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItemsChanged -= SelectedTableItemShapeSubLineViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItemsChanged -= SelectedTableItemShapeLinePointViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged -= SelectedShapeMarkViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedLineDependentShapeMarkViewModels.SelectedItemsChanged -= SelectedLineDependentShapeMarkViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItemsChanged -= SelectedShapeElementViewModelsOnSelectedItemsChanged;

        // Selection handlers for concrete dimensions, control dimensions and knitting range
        // placements.
        GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItemsChanged -= SelectedItemConcreteDimensioningViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedControlDimensioningViewModels.SelectedItemsChanged -= SelectedTableItemControlDimensionViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItemsChanged -= SelectedKnittingRangeViewModelsOnSelectedItemsChanged;

        // Selection handlers for element anchors and grading point groups.
        GlobalStatus.SelectionService.SelectedShapeElementAnchorViewModels.SelectedItemsChanged -= SelectedShapeAnchorViewModelsOnSelectedItemsChanged;
        GlobalStatus.SelectionService.SelectedGradingPointsGroupsViewModels.SelectedItemsChanged -= SelectedGradingPointsGroupsViewModelsOnSelectedItemsChanged;
    }

    /// <summary>
    ///     Finds the shape lines at which the stitch density changes compared to the preceding shape line.
    /// </summary>
    /// <param name="leftSideSubTableItems">left side of the main shape line.</param>
    /// <returns>For each transition the table item key of the shape line and its new stitch density key</returns>
    private static IList<Tuple<Key16, Key16>> GetStitchDensityTransitionTableItemKeys(IEnumerable<ITableItemShapeLineViewModel> leftSideSubTableItems)
    {
        IList<Tuple<Key16, Key16>> result = new List<Tuple<Key16, Key16>>();

        // An array input is reused as it is; any other sequence is copied once, because it is read
        // twice, by Any and First and then by the foreach.
        ITableItemShapeLineViewModel[] shapeLines = leftSideSubTableItems as ITableItemShapeLineViewModel[] ?? leftSideSubTableItems.ToArray();

        // An empty input skips the scan and returns an empty list.
        if (shapeLines.Any())
        {
            // Seeding with the first line's density means the first line itself is never reported
            // as a transition.
            Key16 stitchDensityKey = shapeLines.First().StitchDensityKey;

            foreach (ITableItemShapeLineViewModel shapeLine in shapeLines)
            {
                // Example: lines L1 to L5 with densities A, A, B, B, A yield (L3, B) and (L5, A);
                // the second B on L4 matches the tracked key and is skipped.
                if (!shapeLine.StitchDensityKey.Equals(stitchDensityKey))
                {
                    result.Add(new Tuple<Key16, Key16>(shapeLine.Key, shapeLine.StitchDensityKey));
                    // Tracking the new key makes a run of lines with the same density report only
                    // its first line.
                    stitchDensityKey = shapeLine.StitchDensityKey;
                }
            }
        }

        return result;
    }

    /// <summary>
    ///     Event handler for changes in grading properties
    ///     When grading is enabled or disabled, we need to refresh /hide appropriate dimensioning
    /// </summary>
    /// <param name="sender">GradingPropertiesDataViewModel</param>
    /// <param name="e"></param>
    private void GradingPropertiesDataViewModelOnItemChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
    {
        switch (e.Argument)
        {
            // case GradingPropertiesDataProperties.EnableGrading: (other version: GradingPropertiesDataProperties holds no EnableGrading, UseCommonDimensioningRuleSet)
            // case GradingPropertiesDataProperties.UseCommonDimensioningRuleSet:
                // // Switching grading on or off, or switching the common dimensioning rule set,
                // // changes which dimensions are shown, so both kinds are rebuilt when the
                // // transaction closes.
                // UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingDimensions;
                // UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
                // break;
        }
    }

    /// <summary>
    ///     User selects menu item 'New Point (NLS)/Symmetrical'
    ///     Grading should work
    /// </summary>
    /// <param name="isSymmetrical"><c>true</c> creates a new symmetrical grading point, otherwise <c>false</c></param>
    private void NewShapeMarkPoint_Executed(bool isSymmetrical)
    {
        // The tool is always requested with the NewAsymmetricalShapeMarkPoint kind; symmetry is
        // chosen afterwards through IsSymmetrical. If the returned tool is not a
        // NewShapeMarkPointDrawingTool, the cast yields null.
        NewShapeMarkPointDrawingTool? drawingTool = GksViewViewModelBase.DrawingToolsController.SetDrawingTool(DrawingToolKind.NewAsymmetricalShapeMarkPoint) as NewShapeMarkPointDrawingTool;

        if (drawingTool == null)
        {
            return;
        }

        // IsSymmetrical is set before NewShapeMarkPointAction runs, so the action already sees the
        // chosen mode.
        drawingTool.IsSymmetrical = isSymmetrical;
        drawingTool.NewShapeMarkPointAction(this);
    }

    /// <summary>
    /// Creates the grading point directly inside a transaction, at the mouse position relative to
    /// the active shape's origin point, with no drawing tool in between.
    /// </summary>
    private void NewShapeMarkPoint_NLS_Executed(bool isSymmetrical)
    {
        using TransactionUnit _ = new TransactionUnit(TransactionId.NEW_SHAPE_MARK_POINT_NLS, true);

        // The int casts truncate toward zero, so a mouse offset of (12.7, -3.6) places the point
        // at (12, -3).
        DependencyInjectionFactory.GetInstance<IShapingLineShape>().SingleShapeBusiness.CreateGradingPointForShapeMarkForLineShape(SingleShapeDataViewModel, (int)GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.X, (int)GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.Y, isSymmetrical, MarkContentKind.New /* as the grading view's new shape mark point tool */);
    }

    /// <summary>
    ///     If control dimension items are added or removed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnControlDimensionTableCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // The rebuild of control dimension view models is deferred to OnTransactionClosed, so
        // several item changes in one transaction cause a single rebuild.
        UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
    }

    /// <summary>
    ///     Mirror all piece parts vertical.
    /// </summary>
    private void OnMirrorSingleShapeVerticallyExecute()
    {
        using TransactionUnit _ = new TransactionUnit(TransactionId.FABRIC_PIECE_MIRROR_SHAPELINES_ON_VERTICAL_ORIGIN_AXIS, true);
        // The mirroring runs inside the transaction, so the table handlers only set bits and the
        // shape is rebuilt once when the transaction closes.
        DependencyInjectionFactory.GetInstance<IShapingLineShape>().FabricPieceBusiness.MirrorShapeVertikalForLineShape(SingleShapeDataViewModel);
    }

    /// <summary>
    ///     If an item changed in the shape line table
    /// </summary>
    private void OnShapeLineTableCollectionChanged(object? sender, EventArgs<Enum, ITableItemRefBase> eventArgs)
    {
        // Only marks the shape lines for rebuild; OnTransactionClosed does the work.
        UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
    }

    /// <summary>
    ///     If an item changed in the shape mark table
    /// </summary>
    private void OnShapeMarkTableCollectionChanged(object? sender, EventArgs<Enum, ITableItemRefBase> e)
    {
        // Only marks the shape marks for rebuild; OnTransactionClosed does the work.
        UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
    }

    private void OnTransactionClosed(object? sender, EventArgs<TransactionId> eventArgs)
    {
        // The ShapeElements bit rebuilds both the main shape line dependents and the origin marks.
        // If the ShapeLines bit is also set, CreateMainShapeLineDependentViewModels runs twice.
        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.ShapeElements))
        {
            CreateMainShapeLineDependentViewModels();
            CreateOriginShapeMarkViewModels();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.ShapeLines))
        {
            CreateMainShapeLineDependentViewModels();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.ShapeMarks))
        {
            CreateShapeMarkTableDependantViewModels();
        }

        // Each remaining bit is checked on its own, so any combination of bits rebuilds exactly
        // the matching groups, in this fixed order.
        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.GradingPointsGroups))
        {
            CreateGradingPointGroupViewModels();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.GradingDimensions))
        {
            CreateGradingDimensionViewModels();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.ControlDimensions))
        {
            CreateControlDimensionViewModels();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.KnittingRangePlacement))
        {
            CreateKnittingRangePlacementViewModels();

            // The knitting range stepping info is refreshed only when the shaping business is a
            // grading business; a line shape business rebuilds just the placements.
            if (GksViewViewModelBase.ShapingBusiness is IShapingGrading)
            {
                SteppingInfoKnittingRangePlacementsViewModel.Refresh();
            }
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.SteppingInfoSummary))
        {
            // The null-conditional call skips the refresh when no stepping info summary view model
            // exists.
            SteppingInfoSummaryViewModel?.Refresh();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.StartData))
        {
            CreateStartViewModel();
        }

        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.BackgroundImages))
        {
            CreateBackgroundImageViewModel();
        }

        // Offsets, selections and drawing targets are recomputed once, after all the rebuilds, and
        // only when the bits compare above Ignore as enum values.
        if (UpdateKindAfterTransaction > UpdateKindAfterTransaction.Ignore)
        {
            GksViewViewModelBase?.CalculateOffsetsAndSizes(this);

            // Selections are refreshed after the rebuild, and the drawing tool's targets after
            // that, so both work on the newly created child view models.
            RefreshSelections();
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingTool.RefreshDrawingTargets();
        }

 
        // Clearing the bits here means the next transaction starts with nothing pending.
        UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
    }

    private void OnTransactionStarted(object? sender, EventArgs<TransactionId> eventArgs)
    {
        // Bits set by changes made outside a transaction are dropped here, so only changes made
        // within this transaction drive the rebuild at close.
        UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
    }

    /// <summary>
    ///     Determines whether [paste shape element can execute]. Availability of clipboard data is checked.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>
    ///     <c>true</c> if [paste shape element can execute]; otherwise <c>false</c>.
    /// </returns>
    private bool PasteShapeElement_CanExecute(object obj)
    {
        // The clipboard format is identified by the full type name of ClipboardDataShapeElement;
        // PasteShapeElement_Executed looks it up with the same identifier.
        IDataObject dataObject = Clipboard.GetDataObject();
        string formatIdentifier = typeof(ClipboardDataShapeElement).FullName;

        // An empty clipboard returns null from GetDataObject, which disables the command instead
        // of throwing.
        return dataObject != null && dataObject.GetDataPresent(formatIdentifier);
    }

    /// <summary>
    ///     Pastes shape element. It needs clipboard data.
    /// </summary>
    private void PasteShapeElement_Executed()
    {
        ClipboardDataShapeElement? clipboardDataShapeElement = null;

        IDataObject dataObject = Clipboard.GetDataObject();
        string formatIdentifier = typeof(ClipboardDataShapeElement).FullName;

        if (dataObject != null && dataObject.GetDataPresent(formatIdentifier))
        {
            try
            {
                // If GetData throws, the exception is swallowed and the variable stays null, so
                // the null check below ends the paste without any change.
                clipboardDataShapeElement = dataObject.GetData(formatIdentifier) as ClipboardDataShapeElement;
            }
            catch (Exception)
            {
                // ignored
            }

            if (clipboardDataShapeElement == null)
            {
                return;
            }

            // The copied element is looked up by fabric piece key and then by element key across
            // all single shapes; the copy is placed into this view model's fabric piece at the
            // current mouse position.
            foreach (ISingleShapeDataViewModel singleShapeDataViewModel in GksViewViewModelBase.ShapeCollectionViewModel.GetAllSingleShapeViewModels())
            {
                if (singleShapeDataViewModel.FabricPieceKey.Equals(clipboardDataShapeElement.FabricPieceKey))
                {
                    foreach (IShapeElementDataViewModel shapeElementDataViewModel in singleShapeDataViewModel.ShapeElementCollection)
                    {
                        if (shapeElementDataViewModel.Key.Equals(clipboardDataShapeElement.ShapeElementKey))
                        {
                            using TransactionUnit _ = new TransactionUnit(TransactionId.FABRIC_PIECE_DUPLICATE_SHAPEELEMENT, true);

                            // A grading business gets the position from ToPosition and returns at
                            // once. A line shape business gets it from ToPositionInt. If neither
                            // matches, the transaction opens and closes without a call.
                            if (GksViewViewModelBase.ShapingBusiness is IShapingGrading grading)
                            {
                                grading.FabricPieceBusiness.DuplicateShapeElement(shapeElementDataViewModel, GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.ToPosition(), SingleShapeDataViewModel.FabricPieceViewModel);
                                return;
                            }

                            if (GksViewViewModelBase.ShapingBusiness is IShapingLineShape lineShape)
                            {
                                lineShape.FabricPieceBusiness.DuplicateShapeElement(shapeElementDataViewModel, GksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint.ToPositionInt(), SingleShapeDataViewModel.FabricPieceViewModel);
                            }

                            // The break leaves only the inner loop; the outer loop goes on with
                            // the remaining single shapes.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Pattern element view model on item collection changed
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs"></param>
    private void PatternElementViewModelOnItemCollectionChanged(object? sender, EventArgs<PatternElementsCollectionChangeType, IPatternElementData> eventArgs)
    {
        if (false /* other version: eventArgs.FirstArgument.Equals(PatternElementsCollectionChangeType.PatternElementChanged) (PatternElementsCollectionChangeType holds no PatternElementChanged) */)
        {
            UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeMarks;
        }
    }

    private void RemoveSingleShapeStartupMapping_Executed()
    {
        // Clearing IsStartForMainLine and IsStartGeometry on every startup main line removes the
        // startup mapping in one transaction, so it can be undone as a whole.
        using (TransactionUnit _ = new TransactionUnit(TransactionId.REMOVE_SHAPELINESTARTUPMAPPING, true))
        {
            foreach (MainShapeLineViewModel mainShapeLineViewModel in MainShapeLineViewModelsOfStartup)
            {
                ITableItemShapeLineViewModel itemShapeLineViewModel = mainShapeLineViewModel.TableItemShapeLineViewModel;
                itemShapeLineViewModel.IsStartForMainLine = false;
                itemShapeLineViewModel.IsStartGeometry = false;
            }
        }

        // The main shape line dependents are rebuilt explicitly after the transaction has been
        // disposed, rather than through the bits set by the table handlers.
        CreateMainShapeLineDependentViewModels();
    }

    /// <summary>
    ///     Determines whether remove alls the symmetry of all mark points execute is available.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns></returns>
    private bool RemoveSymmetryForAllMarkPoints_CanExecuted(object obj)
    {
        // Without free shape mark view models there is nothing to reset, so the command is
        // disabled.
        IEnumerable<FreeShapeMarkViewModel>? freeShapeMarkViewModels = FreeShapeMarkViewModels;

        if (freeShapeMarkViewModels == null)
        {
            return false;
        }

        // Enabled as soon as at least one free shape mark is mirrored on the vertical origin axis.
        return freeShapeMarkViewModels.ToList().Where(gradingPoint => true /* other version: gradingPoint.TableItemShapeMarkViewModel.OriginPointAllSizes != OriginKind.Manual (OriginKind holds no Manual) */ && gradingPoint.IsMirroredOnVerticalOriginAxis).ToList().Any();
    }

    /// <summary>
    ///     Resets the symmetry of all mark points
    /// </summary>
    private void RemoveSymmetryForAllMarkPoints_Executed()
    {
        using TransactionUnit _ = new TransactionUnit(TransactionId.FABRICPIECE_RESETALLMARKGRADINGPOINTMIRRORING, true);

        // The transaction opens before the type check, so a business that is not a grading
        // business just opens and closes an empty transaction.
        if (GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
        {
            return;
        }

        // The flag is true here for mark points, and false in
        // RemoveSymmetryForAllShapeLinePoints_Executed for shape line points; both use the same
        // fabric piece view model.
        shapingGrading.FabricPieceBusiness.ResetGradingPointsSymmetry(SingleShapeDataViewModel.FabricPieceViewModel, true);
    }

    /// <summary>
    ///     Determines whether [can remove symmetry for all shape line points].
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns></returns>
    private bool RemoveSymmetryForAllShapeLinePoints_CanExecute(object obj)
    {
        // Enabled when any grading point of the fabric piece is mirrored on the vertical origin
        // axis.
        return SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints().ToList().Where(m => true /* other version: m.OriginKind != OriginKind.Manual (OriginKind holds no Manual) */ && m.IsMirroredOnVerticalOriginAxis).ToList().Any();
    }

    /// <summary>
    ///     Resets the symmerty of all shape line grading points
    /// </summary>
    private void RemoveSymmetryForAllShapeLinePoints_Executed()
    {
        using TransactionUnit _ = new TransactionUnit(TransactionId.FABRICPIECE_RESETALLSHAPEGRADINGPOINTMIRRORING, true);

        if (GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGrading)
        {
            return;
        }

        // Passes false, where the mark point reset passes true, to reset the shape line grading
        // points.
        shapingGrading.FabricPieceBusiness.ResetGradingPointsSymmetry(SingleShapeDataViewModel.FabricPieceViewModel, false);
    }

    private bool RestoreSymmetryOfAllMarkPointsFromLeftToRight_CanExecute(object obj)
    {
        // Enabled only for a grading business, and only when that business reports that mark point
        // symmetry can be set from the left half.
        return GksViewViewModelBase.ShapingBusiness is IShapingGrading grading
               && grading.FabricPieceBusiness.CanSetGradingpointSymmetry(SingleShapeDataViewModel.FabricPieceViewModel, onLeftHalf: true, forShapeLines: false);
    }

    private void RestoreSymmetryOfAllMarkPointsFromLeftToRight_Executed()
    {
        using TransactionUnit _ = new TransactionUnit(TransactionId.FABRICPIECE_RESETEACHMARKGRADINGPOINTMIRRORING, true);

        // Here the type check is on FabricPieceBusiness rather than on ShapingBusiness; a business
        // that is not a grading business again leaves the transaction empty.
        if (GksViewViewModelBase.ShapingBusiness.FabricPieceBusiness is not IFabricPieceBusinessForGrading gradingFabricPieceBusiness)
        {
            return;
        }

        // The true argument goes with left-to-right, just as the matching CanExecute passes
        // onLeftHalf: true.
        gradingFabricPieceBusiness.SetMarkPointsSymmetry(SingleShapeDataViewModel.FabricPieceViewModel, true);
    }

    private bool RestoreSymmetryOfAllMarkPointsFromRightToLeft_CanExecute(object obj)
    {
        // Same check as the left-to-right variant but with onLeftHalf: false, so the command's
        // availability depends on the right half of the mark points.
        return GksViewViewModelBase.ShapingBusiness is IShapingGrading grading
               && grading.FabricPieceBusiness.CanSetGradingpointSymmetry(SingleShapeDataViewModel.FabricPieceViewModel, onLeftHalf: false, forShapeLines: false);
    }
    #endregion
}
