/*
 * Models one main shape line of a single shape for the raster view, wrapping the line's table item
 * view model and the shared SingleShapeViewModel. On construction it turns the line's stored end
 * position and per-sub-line steppings into a list of absolute stitch positions, and subscribes to
 * ItemChanged on the line and its rasterize, narrowing, fade-out, bind-off and widening view
 * models. Those handlers never redraw directly; they OR flags into
 * SingleShapeViewModel.UpdateKindAfterTransaction, which is read after the surrounding
 * transaction. Cleanup mirrors AttachEvents and must be called before the model is dropped, or the
 * view models keep it alive through their event delegates. The ribbon commands it yields forward
 * to SingleShapeViewModel, its business layer or application tool windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Extensions.UI;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.RasterViews.Element.Event;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Layer;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Components.Business;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;

/// <summary>
/// Per-line part model; one instance holds one ITableItemShapeLineViewModel and reports its edits
/// back to the owning SingleShapeViewModel through update flags.
/// </summary>
public class MainShapeLineModel : SingleShapePartModel
{
    public MainShapeLineModel(
        SingleShapeViewModel singleShapeViewModel, 
        ITableItemShapeLineViewModel tableItemShapeLineViewModel)
        : base(singleShapeViewModel)
    {
        // Must be assigned first, because both calls below dereference this property.
        TableItemShapeLineViewModel = tableItemShapeLineViewModel;
        // Computed only here; the shown change handlers set update flags but never recompute this
        // list.
        RasterizedInfos = ConvertZeroBasedToAbsolutePositionInStitches();
        AttachEvents();
    }
    
    public ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; }

    /// <summary>
    /// A null line view model also counts as an error, since null compared with None is unequal.
    /// </summary>
    internal bool IsLineError => TableItemShapeLineViewModel?.ErrorState != ShapeLineErrorState.None;

    internal bool IsLineLocationLeftHalf => false /* TableItemShapeLineViewModel.LineLocationForMainLine == LineLocation.FirstHalf (other version) */;
    internal bool IsLineLocationRightHalf => false /* TableItemShapeLineViewModel.LineLocationForMainLine == LineLocation.SecondHalf (other version) */;
    /// <summary>
    /// Ordered from the line's first sub-line to its end point, with one more entry than there are
    /// steppings.
    /// </summary>
    internal IEnumerable<SubLineRasterizedInfo> RasterizedInfos { get; set; }

    /// <summary>
    /// Detaches exactly the eight handlers AttachEvents adds, in the same order. The
    /// MultiStepWideningViewModel subscription resolves to the MultiStepWideningRefProperties
    /// overload of WideningViewModelOnItemChanged.
    /// </summary>
    public void Cleanup()
    {
        this.TableItemShapeLineViewModel.ItemChanged -= this.TableItemShapeLineViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.RasterizeInformationViewModel.ItemChanged -= this.RasterizeInformationViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.NarrowingViewModel.ItemChanged -= this.NarrowingViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.MultiStepNarrowingViewModel.ItemChanged -= this.MultiStepNarrowingViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.FadeOutViewModel.ItemChanged -= this.FadeOutViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.BindOffViewModel.ItemChanged -= this.BindOffViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.WideningViewModel.ItemChanged -= this.WideningViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.MultiStepWideningViewModel.ItemChanged -= this.WideningViewModelOnItemChanged;
    }

    /// <summary>
    /// Iterator, so each enumeration builds fresh command objects. Consumers receive null entries
    /// between command groups and must handle them.
    /// </summary>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
    {
        // Disabled for completion lines, as are insert and delete below.
        var cc = new ActionRibbonCommand(OpenShapeLineCurveParameterPopupCommand_Executed, _ => !TableItemShapeLineViewModel.IsCompletionLine, true);
        ActionRibbonCommandInitializer.InitAsLineShapeCurveParameterPopupCommand(cc);
        yield return cc;
        yield return null;

        var np2 = new ActionRibbonCommand(NewGradingPointForShapeLineLis_Executed, NewGradingPointForShapeLineLis_CanExecute);
        ActionRibbonCommandInitializer.InitAsNewEndPointAsymmetricalCommand(np2);
        yield return np2;

        var sl = new ActionRibbonCommand(InsertShapeLine_Executed, _ => !TableItemShapeLineViewModel.IsCompletionLine);
        ActionRibbonCommandInitializer.InitAsInsertShapeLineCommand(sl);
        yield return sl;

        if (true /* this.SingleShapeViewModel.SingleShapeDataViewModel.ShapeInputType != ShapeInputType.Matching (other version) */)
        {
            sl = new(CombineShapeLines_Executed, CombineShapeLines_CanExecute);
            ActionRibbonCommandInitializer.InitAsCombineShapeLinesCommand(sl);
            yield return sl;
        }

        yield return null;

        sl = new ActionRibbonCommand(DeleteLine_Executed, _ => !TableItemShapeLineViewModel.IsCompletionLine);
        ActionRibbonCommandInitializer.InitAsDeleteLineCommand(sl);
        yield return sl;
        yield return null;
        sl = new ActionRibbonCommand(OpenShapeLineAttributesCommand_Executed, OpenShapeLineAttributesCommand_CanExecute, true);
        ActionRibbonCommandInitializer.InitAsLineShapeEnironmentShapeLineAttributesCommand(sl);
        yield return sl;
    }

    /// <summary>
    /// Called once from the constructor; calling it again would double-subscribe, and Cleanup
    /// removes only one subscription per handler.
    /// </summary>
    private void AttachEvents()
    {
        this.TableItemShapeLineViewModel.ItemChanged += this.TableItemShapeLineViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.RasterizeInformationViewModel.ItemChanged += this.RasterizeInformationViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.NarrowingViewModel.ItemChanged += this.NarrowingViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.MultiStepNarrowingViewModel.ItemChanged += this.MultiStepNarrowingViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.FadeOutViewModel.ItemChanged += this.FadeOutViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.BindOffViewModel.ItemChanged += this.BindOffViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.WideningViewModel.ItemChanged += this.WideningViewModelOnItemChanged;
        this.TableItemShapeLineViewModel.MultiStepWideningViewModel.ItemChanged += this.WideningViewModelOnItemChanged;
    }

    private void BindOffViewModelOnItemChanged(
        object? sender, 
        EventArgs<BindOffRefProperties> e)
    {
        // Uses |= so flags set by other handlers in the same transaction are kept rather than
        // overwritten.
        this.SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SetShapeLayerVisible;
    }

    
    /// <summary>
    /// Relative to the rasterization areas original (0, 0) in the stitches coordinate system as absolute position 
    /// i.e. in absolute p = zero-based position + origin
    /// </summary>
    private IEnumerable<SubLineRasterizedInfo> ConvertZeroBasedToAbsolutePositionInStitches()
    {
        
        // x stitches means x loops/2 in half-gauge
        var xFactor = false /* this.SingleShapeViewModel.DesignViewViewModel.SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.HalfGauge (other version) */ ? 2 : 1;
        // The end position is the anchor from which every earlier sub-line start is found by
        // subtracting steppings backwards.
        var position = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.EndPosInStitches.ToPoint();
        // x stitches means x loops/2 in half-gauge
        position.X *= xFactor;

        var keys = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.ShapeLineKeys;
        var zeroBasedSteppings = this.TableItemShapeLineViewModel.DataItem.RasterizeInformation.SteppingsInStitches;

        // A line without rasterize data yields no entries instead of a partial list.
        if (keys == null || zeroBasedSteppings == null)
        {
            return Enumerable.Empty<SubLineRasterizedInfo>();
        }
        // Seeds the list with the end point, tagged with the last key. The result therefore holds
        // steppings + 1 entries.
        var temp = new List<SubLineRasterizedInfo>
        {
            new()
            {
                Position = position,
                TableItemShapeLineKey = keys.LastOrDefault()
            }
        };

        // in reverse order because the lastLine is in the first half and the first line is in the second one
        for (var i = zeroBasedSteppings.Length - 1; i >= 0; i--)
        {
            // Walks back one stepping to get this sub-line's start. System.Windows.Point is a
            // struct, so every entry keeps its own copy and later subtraction does not change it.
            // keys[i] assumes keys has at least as many entries as zeroBasedSteppings, otherwise
            // it throws IndexOutOfRangeException.
            position.X -= xFactor * zeroBasedSteppings[i].X;
            position.Y -= zeroBasedSteppings[i].Y;
            var zeroBasedPoint = new SubLineRasterizedInfo
            {
                Position = position,
                TableItemShapeLineKey = keys[i]
            };
            temp.Add(zeroBasedPoint);
        }

        // The explicit type argument selects LINQ's Enumerable.Reverse, not the void
        // List<T>.Reverse. Example with end (10,20), steppings [(3,4),(2,5)], keys [k0,k1] and
        // xFactor 1: the built list is (10,20,k1), (8,15,k1), (5,11,k0), and reversing gives
        // (5,11,k0), (8,15,k1), (10,20,k1).
        return temp.Reverse<SubLineRasterizedInfo>();
    }

    private void DeleteLine_Executed()
    {
        // Deletes whatever is selected in the shape, not only this line.
        SingleShapeViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(this.SingleShapeViewModel);
    }

    private void FadeOutViewModelOnItemChanged(
        object? sender, 
        EventArgs<FadeOutRefProperties> e)
    {
        this.SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SetShapeLayerVisible;
    }

    private void InsertShapeLine_Executed()
    {
        SingleShapeViewModel.InsertShapeLine(TableItemShapeLineViewModel);
    }

    private void CombineShapeLines_Executed()
    {
        // Passes the full current selection; the filtering and validation happen in
        // CombineShapeLines_CanExecute.
        SingleShapeViewModel.CombineShapeLines(SingleShapeViewModel.GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems);
    }

    private bool CombineShapeLines_CanExecute(object obj)
    {
        // Lines that are not main lines are ignored, so they neither block nor take part in
        // combining.
        var selectedMainLines = SingleShapeViewModel
            .GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems
            .Where(x => x.IsMainLine).ToList();
        // All selected main lines must share one line location.
        if (selectedMainLines.DistinctBy(x => x.LineLocationForMainLine).Count() > 1)
        {
            return false;
        }

        // They must also belong to the same shape element, so that the element's collection used
        // below covers them all.
        if (selectedMainLines.DistinctBy(e => e.ShapeElementDataViewModel).Count() > 1)
        {
            return false;
        }

        // Placed before First(), so an empty selection returns false instead of throwing.
        if (selectedMainLines.Count < 2)
        {
            return false;
        }

        // Every main line of that element, in SortIndex order, used to test that the selection has
        // no gaps.
        var orderedML =  selectedMainLines.First().ShapeElementDataViewModel.TableItemShapeLineCollection
            .Where(ml => ml.IsMainLine).OrderBy(l => l.SortIndex).ToList();

        // check continuous
        if (orderedML
                .Where(ml => 
                    ml.SortIndex >= selectedMainLines.Min(min => min.SortIndex) &&
                    ml.SortIndex <= selectedMainLines.Max(max => max.SortIndex)).ToList().Count !=
            selectedMainLines.Count)
        {
            // Example: main lines with SortIndex 1 to 5. Selecting 2, 3 and 4 gives 3 lines in
            // range [2,4], equal to the 3 selected, so combining is allowed. Selecting 2 and 4
            // also gives 3 lines in range, not 2, so it is rejected.
            return false;
        }

        return true;
    }

    private void MultiStepNarrowingViewModelOnItemChanged(
        object? sender, 
        EventArgs<MultiStepNarrowingRefProperties> e)
    {
        SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SetShapeLayerVisible;
    }

    private void NarrowingViewModelOnItemChanged(
        object? sender, 
        EventArgs<NarrowingRefProperties> e)
    {
        SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SetShapeLayerVisible;
    }

    private bool NewGradingPointForShapeLineLis_CanExecute(object obj)
    {
        return false /* SingleShapeViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.FreeForm) (other version) */ && true /* TableItemShapeLineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.DpWingedShirtY (other version) */;
    }

    private void NewGradingPointForShapeLineLis_Executed()
    {
        // Needs the line-shape business object; other shaping bases make the command do nothing.
        if (SingleShapeViewModel.ShapingBase is not IShapingLineShape { } shapingLineShape)
        {
            return;
        }

        // x stitches means x loops/2 in half-gauge
        var xFactor = false /* SingleShapeViewModel.DesignViewViewModel.SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.HalfGauge (other version) */ ? 0.5 : 1;
        // Converts the validated mouse column into stitches relative to the pending form anchor.
        // The anchor X is truncated to int before subtracting. Example: mouse 30, anchor 10, line
        // start 5 gives 20, then 15, then 16 after the increment.
        var posX = (int)((SingleShapeViewModel.DesignViewViewModel.CurrentActionedMousePositionInStateRowColumIndex_Validated.X - (int)SingleShapeViewModel.PendingFormAnchorModel.AnchorPointInStitches.X) * xFactor);
        //minus abs startpoint of the lineSullLine
        posX -= TableItemShapeLineViewModel.AbsolutePositionXInStitches;
        //because line is +1 longe than linestepping
        posX++;
        // Y follows the same steps as X without the factor: relative to the anchor, then to the
        // line's start row, then +1.
        var posY = SingleShapeViewModel.DesignViewViewModel.CurrentActionedMousePositionInStateRowColumIndex_Validated.Y - (int)SingleShapeViewModel.PendingFormAnchorModel.AnchorPointInStitches.Y;
        posY -= TableItemShapeLineViewModel.AbsolutePositionYInStitches;
        posY++;//because line is +1 longer than linestepping
        using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.NewGradingPoint);
        // Runs while the TransactionUnit is alive; the using declaration disposes it when the
        // method returns.
        shapingLineShape.SingleShapeBusiness.CreateGradingPointForShapeLineLis(this.TableItemShapeLineViewModel, posX, posY);
    }

    private bool OpenShapeLineAttributesCommand_CanExecute(object obj)
    {
        if (obj is ICheckableCommandParameter checkableCommandParameter)
        {
            // Mirrors whether the tool window is open onto the checkable ribbon button, so the
            // toggle state follows the window.
            checkableCommandParameter.IsChecked =
                DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService
                    .ToolWindowShapeLineAttributesViewModel.IsOpen;
            checkableCommandParameter.Handled = true;
        }

        // Always executable; the parameter is only used to report checked state.
        return true;
    }

    private void OpenShapeLineAttributesCommand_Executed()
    {
        DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowShapeLineAttributesViewModel.Show();
    }

    private void OpenShapeLineCurveParameterPopupCommand_Executed()
    {
        // Opens the curve parameter popup bound to this line's view model.
        CurveParameterPopupController.Show(this.TableItemShapeLineViewModel);
    }

    private void RasterizeInformationViewModelOnItemChanged(
        object? sender,
        EventArgs<RasterizeInformationProperties> e)
    {
        // Only a change to the steppings asks for the shape lines to be redrawn; other rasterize
        // properties are ignored here.
        if (e.Argument == RasterizeInformationProperties.SteppingsInStitches)
        {
            SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
        }
    }

    private void TableItemShapeLineViewModelOnItemChanged(
        object? sender,
        EventArgs<TableItemShapeLineViewModelProperties> e)
    {
        switch (e.Argument)
        {
            // Changing the line step also shifts the knitting range and changes the control
            // dimensions, not only the drawn lines.
            // case TableItemShapeLineViewModelProperties.Linestep: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeLines;
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.KnittingRangePlacement;
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ControlDimensions;
                // break;
            // case TableItemShapeLineViewModelProperties.ShapeCurveType: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ShapeLines;
                // break;
            // case TableItemShapeLineViewModelProperties.LinesparkWidth: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ShapeLines;
                // break;
            // case TableItemShapeLineViewModelProperties.LinesparkHeight: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ShapeLines;
                // break;
            // case TableItemShapeLineViewModelProperties.WaveAmplitudeWidthFactor: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ShapeLines;
                // break;
            // case TableItemShapeLineViewModelProperties.WaveAmplitudeHeightFactor: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ShapeLines;
                // break;
            // case TableItemShapeLineViewModelProperties.SymmetricalShapeLineId: (other version)
                // SingleShapeViewModel.UpdateKindAfterTransaction |=
                    // UpdateKindAfterTransaction.ShapeLines;
                // break;
            // Any property not listed only makes the shape layer visible again without
            // recalculating lines.
            default:
                // Every argument reaches this default branch, so any line property change only
                // requests SetShapeLayerVisible.
                SingleShapeViewModel.UpdateKindAfterTransaction |=
                    UpdateKindAfterTransaction.SetShapeLayerVisible;
                break;
        }
    }

    /// <summary>
    /// Handles the multi-step widening view model; the overload below handles single widening. Both
    /// request the same flag.
    /// </summary>
    private void WideningViewModelOnItemChanged(
        object? sender,
        EventArgs<MultiStepWideningRefProperties> e)
    {
        SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SetShapeLayerVisible;
    }

    private void WideningViewModelOnItemChanged(
        object? sender,
        EventArgs<WideningRefProperties> e)
    {
        SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SetShapeLayerVisible;
    }

    /// <summary>
    /// Pairs one absolute sub-line position in stitches with the key of the shape line it belongs
    /// to.
    /// </summary>
    internal class SubLineRasterizedInfo
    {
        public Point Position { get; set; }

        public Key16 TableItemShapeLineKey { get; set; }
    }
}
