/*
 * Holds the work-mode logic of the search-and-replace view model. It maps drawing attribute kinds
 * to icon resource names, falling back to "Dummy16" for kinds without an entry. It handles
 * transaction events: the start handler empties the stateDataChanges list, and the close handler
 * passes the recorded changes to the search-and-replace business, then refreshes result counts and
 * used flags. A further group of checks compares the key constraints on the search side with those
 * on the replace or exchange side. They set SearchAndReplaceKnittingElementMode,
 * CanReplaceMultiple and CanReplaceStepByStep. SetWorkMode picks the result display mode from the
 * selected tab, and GenerateCategories builds indexed category view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PeripheryData;
using Phx.Components.Data.SystemSettings;
using Phx.Components.Data.SystemSettings.Configurations.ContextSensitive;
using Phx.Components.Data.SystemSettings.Configurations.ContextSensitive.MenuItems;
using Phx.Components.Data.Vision;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Input;
using Phx.Components.Language.Reader;
using Phx.Components.Model;
using Phx.Components.Presentation.ControlsWithView.ExchangeProvider;
using Phx.Components.Presentation.ControlsWithView.ExchangeProvider.ExchangedArgs.SearchAndExchange;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.DialogService;
using Phx.Components.UI.BasicControls.DialogService.MessageBox;
using Phx.Components.UI.BasicControls.Services.TranslationService;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Const;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Languages;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Models;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Generic.RowRangeControl.ViewModel;
using Phx.Components.UI.VmControls.Graphic.Patterns.P2DDrawing.ControlData;
using Phx.Components.UI.VmControls.Vision.Shared.ViewModels;
using Phx.Components.Vision;
using Phx.Components.Vision.Recognition.Action.RuleSetAction;
using Phx.Components.Vision.Recognition.Pattern.RuleSetPatternRecognition;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
{
    /// <summary>
    /// Gets the icon resource string for the specified drawing attribute.
    /// </summary>
    /// <param name="drawingAttributeKind">The drawing attribute.</param>
    /// <returns>The resource.</returns>
    internal static string GetIconResourceString(DrawingAttributeKind drawingAttributeKind) =>
        (drawingAttributeKind) switch
        {
            // other version: DrawingAttributeKind.CursorPosition => "DrawingSelection16_Yellow",
            // other version: DrawingAttributeKind.Direction => "CaCdSubContextRowBar16",
            DrawingAttributeKind.CarriageDirection => "CarriageDirection16",
            // other version: DrawingAttributeKind.Speed => "CarriageSpeed16",
            // other version: DrawingAttributeKind.CollectingAreaArea => "CollectingAreaMonitoring16",
            // other version: DrawingAttributeKind.LastCarriageStop => "TakeDownComb16",
            // other version: DrawingAttributeKind.CarriageCycle => "Cycle16",
            // other version: DrawingAttributeKind.ColumnCarriageCycle => "ColumnCycles16",
            // other version: DrawingAttributeKind.DelayCarriageFront => "HoldingDownFrontCdSubContextRowBar16",
            // other version: DrawingAttributeKind.DelayCarriageRear => "HoldingDownRearCdSubContextRowBar16",
            // other version: DrawingAttributeKind.FunctionState => "SystemFunction16",
            // other version: DrawingAttributeKind.IntarsiaBind => "IntarsiaBindCdSubContextRowBar16",
            // other version: DrawingAttributeKind.VJA => "KnittingInRackingVJA16",
            // other version: DrawingAttributeKind.OperatingKind => "KnitOutCdSubContextRowBar16",
            // other version: DrawingAttributeKind.OperatingSystem => "SystemCarriage16",
            // other version: DrawingAttributeKind.Layer => "LayerCdSubContextRowBar16",
            // other version: DrawingAttributeKind.RePARTDistribution => "ReArrangeTransferCdSubContextRowBar16",
            // other version: DrawingAttributeKind.LongKA => "KaCdSubContextRowBar16",
            // other version: DrawingAttributeKind.DelaySoftKnitting => "MachineSlowSubCdContextRowBar16",
            // other version: DrawingAttributeKind.MaschineStop => "MachineStopCdSubContextRowBar16",
            // other version: DrawingAttributeKind.PresserState => "PresserCdSubContextRowBar16",
            // other version: DrawingAttributeKind.RackingAdditionalFront => "RackingAdditionalFrontValueCdSubContextRowBar16",
            // other version: DrawingAttributeKind.RackingAdditionalRear => "RackingAdditionalRearValueCdSubContextRowBar16",
            DrawingAttributeKind.RackingCorrection => "RackingCorrection16",
            DrawingAttributeKind.RackingRearType => "RackingRearTypeCdSubContextRowBar16",
            // other version: DrawingAttributeKind.RackingRear => "RackingRearValue16",
            // other version: DrawingAttributeKind.BeatUpFront => "ReclaimingFront16",
            // other version: DrawingAttributeKind.BeatUpRear => "ReclaimingRear16",
            // other version: DrawingAttributeKind.FreeStitch => "PatternRowCdSubContextRowBar16",
            // other version: DrawingAttributeKind.Partitioning => "StitchSeparateTransfer16",
            // other version: DrawingAttributeKind.StitchList => "SintralPrint16",
            DrawingAttributeKind.StitchLengthFront => "StitchLengthFront16",
            DrawingAttributeKind.StitchLengthRear => "StitchLengthRear16",
            DrawingAttributeKind.StitchLengthSecondFront => "StitchLengthSecondFront16",
            DrawingAttributeKind.StitchLengthSecondRear => "StitchLengthSecondRear16",
            // other version: DrawingAttributeKind.StrokeWidth => "StrokeCdSubContextRowBar16",
            // other version: DrawingAttributeKind.StrokesOption => "StrokeNumber16",
            // other version: DrawingAttributeKind.TakeDownAroundKnittingElements => "AuxTakeDown16",
            // other version: DrawingAttributeKind.TensionPod => "FabricSensor16",
            // other version: DrawingAttributeKind.TakeDown => "MainTakeDown16",
            DrawingAttributeKind.PresserFootCorrection => "PresserFootCorrection16",
            // other version: DrawingAttributeKind.OpenTakeDown => "OpenMainTakeDown16",
            // other version: DrawingAttributeKind.CombineCastOffTransfer => "CombineCastOffTransferCdSubContextRowBar16",
            DrawingAttributeKind.TransferMultiSystem => "TransferMultiSystemCdSubContextRowBar16",
            // other version: DrawingAttributeKind.FrDoubleButTransfer => "KwTransferCdSubContextRowBar16",
            // other version: DrawingAttributeKind.TransferSurround => "TransferSurroundCdSubContextRowBar16",
            // other version: DrawingAttributeKind.YarnCarrierCorrection => "YarnCarrierCorrectionYCI16",
            // other version: DrawingAttributeKind.YarnCarrierKind => "YarnCarrierCdSubContextRowBar16",
            // other version: DrawingAttributeKind.YarnCarrierStaggering => "YarnCarrierStaggeringYDI16",
            // other version: DrawingAttributeKind.YarnCarrierPlating => "YarnCarrierPlatingYPI16",
            // other version: DrawingAttributeKind.YarnColor => "YarnColors16",
            // other version: DrawingAttributeKind.GripperForwardEnabled => "FrontStitchToolwinButton16",
            // other version: DrawingAttributeKind.AuxilarySymbol => "AuxilarySymbols16",
            // other version: DrawingAttributeKind.Border => "Rectangle16",
            // other version: DrawingAttributeKind.DrawingModule => "DrawingModule16",
            DrawingAttributeKind.PatternElement => "PatternElement16",
            // other version: DrawingAttributeKind.Shape => "Shape16",
            // other version: DrawingAttributeKind.ReferencePoint => "Dummy16",
            // other version: DrawingAttributeKind.Yarn => "YarnCarrierPresetting16",
            // other version: DrawingAttributeKind.JacNumber => "JacNumberCdSubContextRowBar16",
            // other version: DrawingAttributeKind.RowRange => "RowRangeMark16",
            // other version: DrawingAttributeKind.YarnQuality => "FournisseurLinks16",
            // other version: DrawingAttributeKind.Scaling => "Dummy16",
            DrawingAttributeKind.FormBorderColor => "FormBorderColors16",
            // other version: DrawingAttributeKind.ShapeMarkings => "ShapeMarkings16",
            _ => "Dummy16",
        };

    /// <summary>
    /// When the transaction was closed, we refresh the output screen.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The event data.</param>
    private void OnTransactionClosed(object? sender, System.EventArgs<TransactionId> e)
    {
        // A reference check, not an equality check. If the view model now points at a different
        // source state object than the business holds, the business is switched to it first.
        // Counts are then refreshed and used flags are recomputed with null rather than a single
        // change. The method returns at that point, so any changes recorded during this
        // transaction are not processed separately.
        if (!ReferenceEquals(SearchSourceStateData, this.SearchAndReplaceBusiness.SearchSourceStateData))
        {
            this.SearchAndReplaceBusiness.ChangeSourceState(SearchSourceStateData);
            this.UpdateSearchResultCount();
            this.UpdateExchangeResultCount();
            this.UpdateUsedFlags(null);
            return;
        }

        // stateDataChanges holds only the changes recorded since the last transaction start,
        // because OnTransactionStarted clears it. If nothing was recorded, closing the transaction
        // does no work.
        if (stateDataChanges.Any())
        {
            // The business update and both count refreshes are marshalled to the UI thread. The
            // used-flag loop below runs on the thread that raised the event.
            ThreadingHelper.SyncToUiThread(() =>
            {
                this.SearchAndReplaceBusiness.UpdateAfterTransactionClose(stateDataChanges);
                this.UpdateSearchResultCount();
                this.UpdateExchangeResultCount();
            });

            // ToList enumerates a new list built from stateDataChanges. Changes added to the field
            // while the loop runs therefore cannot break the enumeration.
            foreach (var stateDataChange in stateDataChanges.ToList())
            {
                // Used flags are updated once for each recorded change, in the order the changes
                // were recorded.
                this.UpdateUsedFlags(stateDataChange);

                // All three pattern-element option view models lose the ability to create a new
                // pattern element from the selection for every change processed.
                // CheckIfSelectionIsPresent is the method in this file that sets these flags back
                // to true.
                this.SearchPatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = false;
                this.ReplacePatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = false;
                this.ExchangePatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = false;

                if (false /* other version: stateDataChange.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SelectionChanged) */ ||
                    false /* other version: stateDataChange.Kind.HasFlag(StateDataChangedMessage.ChangeKind.RowContentChanged) */)
                {
                    var rows = this.SearchTargetStateData.Rows.ToArray();

                    for (var i = 0; i < this.SearchTargetStateData.NrOfRows; i++)
                    {
                        var sel = rows[i].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).ToArray();

                        for (var j = 0; j < this.SearchTargetStateData.NrOfNeedles; j++)
                        {
                            if (!sel[j].HasFlag(SelectionKind.Selection))
                                continue;

                            this.SearchPatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = true;
                            this.ReplacePatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = true;
                            this.ExchangePatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = true;
                            break;
                        }

                        if (this.SearchPatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection)
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// When the transaction is started, we clear the state data change list.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The event data.</param>
    private void OnTransactionStarted(object? sender, System.EventArgs<TransactionId> e) => this.stateDataChanges.Clear();

    /// <summary>
    /// Checks the knitting element offset.
    /// </summary>
    private void CheckKnittingElementOffset()
    {
        // Only constraints that have both a chosen category and a chosen item count. Half-filled
        // rows in the result options are ignored.
        var responseElements = this.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();

        // The offset rule applies only when a key constraint is part of the result. Without one,
        // step-by-step replacement is allowed unconditionally.
        if (responseElements.Any(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey))
        {
            var firstOrDefault = responseElements.FirstOrDefault(itm => itm.SelectedCategoryViewModel.IsKnittingElement);
            // The lifted comparisons yield false when no knitting-element constraint exists, since
            // null == 0 is false. Example: offsets X=0, Y=0 give true; X=0, Y=1 give false; no
            // knitting element at all also gives false.
            this.CanReplaceStepByStep = (firstOrDefault?.KnittingElementOffsetY == 0 && firstOrDefault?.KnittingElementOffsetX == 0);
        }
        else
        {
            this.CanReplaceStepByStep = true;
        }
    }

    /// <summary>
    /// Checks if the target is selected.
    /// </summary>
    private void CheckIfSelectionIsPresent()
    {
        // This check can only enable the three flags; when nothing is selected it returns and
        // leaves them as they are.
        if (!this.SearchTargetStateData.IsSelected)
            return;

        this.SearchPatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = true;
        this.ReplacePatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = true;
        this.ExchangePatternElementOptionViewModel.CanExecuteNewPatternElementOutOfSelection = true;
    }

    /// <summary>
    /// Checks if the knitting element search and replace mode. 
    /// </summary>
    private void CheckKnittingElementSearchAndReplaceMode()
    {
        // Exactly one of this method and CheckKnittingElementSearchAndExchangeMode does work,
        // chosen by IsExchangeMode; this one handles the replace side only.
        if (this.IsExchangeMode)
        {
            return;
        }

        // Both lists use the same filter, so each list holds only the constraints that have a
        // chosen category and a chosen item.
        var searchConstraints = this.SearchOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();
        var replaceConstraints = this.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();

        // Size comparison needs a key constraint on both sides and no control-data constraint
        // selected on either side. Any other combination falls to the final else branch.
        if (searchConstraints.Any(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey)
            && replaceConstraints.Any(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey)
            && this.SearchOptionViewModel.ControlDataConstraints.All(itm => itm.SelectedItem == null)
            && this.ResultOptionViewModel.ControlDataConstraints.All(itm => itm.SelectedItem == null))
        {
            // The first knitting-element constraint on each side is used. Either may be null, and
            // any further knitting-element constraints are ignored.
            var searchElement = searchConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel!.IsKnittingElement);
            var replaceElement = replaceConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel!.IsKnittingElement);

            var searchSize = GetKnittingElementSize(searchElement);
            var replaceSize = GetKnittingElementSize(replaceElement);

            // The comparison needs a non-empty size on both sides. Otherwise the knitting element
            // mode is switched off, and CanReplaceMultiple is left unchanged.
            if (!searchSize.IsEmpty && !replaceSize.IsEmpty)
            {
                // The mode is switched on when the search element is larger than the replacement
                // element. That means taller with the same width, wider with the same height, or
                // both taller and wider. Widths and heights are truncated to int only for the
                // equality tests. Example: search 2x4 against replace 2x2 (width x height) matches
                // the first clause, so the mode is on.
                if ((searchSize.Height > replaceSize.Height && (int)searchSize.Width == (int)replaceSize.Width)
                    || (searchSize.Width > replaceSize.Width && (int)searchSize.Height == (int)replaceSize.Height)
                    || (searchSize.Height > replaceSize.Height && searchSize.Width > replaceSize.Width))
                {
                    this.SearchAndReplaceKnittingElementMode = true;
                }
                else if (searchSize == replaceSize)
                {
                    // Equal sizes mean each match maps onto one replacement of the same footprint,
                    // so multiple replacement is turned off.
                    this.SearchAndReplaceKnittingElementMode = false;

                    // When no replacement element exists, the method leaves after clearing the
                    // mode and changes no constraint.
                    if (replaceElement == null)
                        return;

                    replaceElement.CanReplaceMultiple = false;
                }
                else
                {
                    // The replacement is larger in some dimension, or the sizes cross. Example:
                    // search 3x1 against replace 1x3 matches none of the clauses and is not equal,
                    // so it lands here and multiple replacement is allowed.
                    this.SearchAndReplaceKnittingElementMode = false;

                    if (replaceElement == null)
                        return;

                    replaceElement.CanReplaceMultiple = true;
                }
            }
            else
            {
                this.SearchAndReplaceKnittingElementMode = false;
            }
        }
        else
        {
            // The knitting element mode is turned off, and the first key constraint on the replace
            // side gets multiple replacement back. This undoes a false set in an earlier call.
            this.SearchAndReplaceKnittingElementMode = false;
            var found = replaceConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey);

            if (found != null)
            {
                found.CanReplaceMultiple = true;
            }
        }
    }

    /// <summary>
    /// Checks if the knitting element search and exchange mode. 
    /// </summary>
    private void CheckKnittingElementSearchAndExchangeMode()
    {
        // Mirror of CheckKnittingElementSearchAndReplaceMode, applied to ExchangeOptionViewModel
        // and run only while exchange mode is active. Both methods write to the same
        // SearchAndReplaceKnittingElementMode property.
        if (!this.IsExchangeMode)
        {
            return;
        }

        var searchConstraints = this.SearchOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();
        var exchangeConstraints = this.ExchangeOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();

        // Same gate as the replace variant. Key constraints must be present on both the search and
        // exchange sides, with no control-data constraint selected on either side.
        if (searchConstraints.Any(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey)
            && exchangeConstraints.Any(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey)
            && this.SearchOptionViewModel.ControlDataConstraints.All(itm => itm.SelectedItem == null)
            && this.ExchangeOptionViewModel.ControlDataConstraints.All(itm => itm.SelectedItem == null))
        {
            var searchElement = searchConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel!.IsKnittingElement);
            var exchangeElement = exchangeConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel!.IsKnittingElement);

            var searchSize = GetKnittingElementSize(searchElement);
            var exchangeSize = GetKnittingElementSize(exchangeElement);

            if (!searchSize.IsEmpty && !exchangeSize.IsEmpty)
            {
                // Same three larger-than clauses as the replace variant, with the exchange element
                // taking the place of the replacement element.
                if ((searchSize.Height > exchangeSize.Height && (int)searchSize.Width == (int)exchangeSize.Width)
                    || (searchSize.Width > exchangeSize.Width && (int)searchSize.Height == (int)exchangeSize.Height)
                    || (searchSize.Height > exchangeSize.Height && searchSize.Width > exchangeSize.Width))
                {
                    this.SearchAndReplaceKnittingElementMode = true;
                }
                else if (searchSize == exchangeSize)
                {
                    this.SearchAndReplaceKnittingElementMode = false;

                    if (exchangeElement == null)
                        return;

                    // Equal footprints disable multiple exchange on the exchange constraint.
                    exchangeElement.CanReplaceMultiple = false;
                }
                else
                {
                    this.SearchAndReplaceKnittingElementMode = false;

                    if (exchangeElement == null)
                        return;

                    exchangeElement.CanReplaceMultiple = true;
                }
            }
            else
            {
                this.SearchAndReplaceKnittingElementMode = false;
            }
        }
        else
        {
            this.SearchAndReplaceKnittingElementMode = false;
            // In the fallback, the first key constraint on the exchange side has multiple exchange
            // re-enabled.
            var found = exchangeConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel!.NeedleDataKind == NeedleDataKind.KeKey);

            if (found != null)
            {
                found.CanReplaceMultiple = true;
            }
        }
    }

    /// <summary>
    /// Applies the working mode for controlling the output screens.
    /// </summary>
    private void SetWorkMode()
    {
        // Either exchange tab selects exchange result display. Only this branch refreshes the
        // exchange result count and the exchange constraint; the replace branch just switches the
        // mode.
        if (this.IsExchangeTabSelected || this.IsExchangePatternElementTabSelected)
        {
            this.ResultMode = WorkingMode.DisplayResultSearchExchange;
            this.UpdateExchangeResultCount();

            this.UpdateExchangeConstraint();
        }
        else
        {
            this.ResultMode = WorkingMode.DisplayResultSearchReplace;
        }
    }

    /// <summary>
    /// Generates the categories.
    /// </summary>
    /// <param name="isSearchOption">if set to <c>true</c> [is search option].</param>
    /// <param name="searchAbleDrawingAttributes">The search able drawing attributes.</param>
    /// <returns>A list of SearchOrReplaceCategoryViewModel objects.</returns>
    private List<SearchOrReplaceCategoryViewModel> GenerateCategories(bool isSearchOption, List<DrawingAttributeKind> searchAbleDrawingAttributes)
    {
        // counter supplies each category's Index, so Index follows the order of
        // searchAbleDrawingAttributes.
        var results = new List<SearchOrReplaceCategoryViewModel>();
        var counter = 0;

        foreach (var drawingAttributeKind in searchAbleDrawingAttributes)
        {
            // The criteria type is resolved once per attribute kind and passed to the category
            // constructor.
            var criteriaType = GetCriteriaType(drawingAttributeKind);

            if (false /* other version: drawingAttributeKind == DrawingAttributeKind.Yarn */)
            {
                if (SearchTargetStateData is ITechnicStateData && !isSearchOption)
                {
                    continue;
                }

                var trueCategory = new SearchOrReplaceCategoryViewModel(this, drawingAttributeKind, criteriaType, isSearchOption) { Index = counter };
                results.Add(trueCategory);
            }
            else
            {
                // Each kind gets the current counter as its Index, and the counter then advances.
                // Example: three kinds give Index values 0, 1 and 2 in input order. An empty input
                // list returns an empty list.
                var category = new SearchOrReplaceCategoryViewModel(this, drawingAttributeKind, criteriaType, isSearchOption) { Index = counter };
                counter++;
                results.Add(category);
            }
        }

        return results;
    }
}
