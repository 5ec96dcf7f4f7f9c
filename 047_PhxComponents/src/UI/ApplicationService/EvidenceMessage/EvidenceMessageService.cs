/*
 * Highlights what an evidence message refers to. It selects the matching needles and control data
 * in the message's state, shows the referenced table in its tool window, and can centre the
 * drawing views of that state on the result. HighlightMessage and HighlightMessages store their
 * two flags in properties, which the clearing step and SelectState then read, so each call resets
 * this shared state. For each message, the old state selection is cleared first if requested, then
 * SelectState runs, then SelectTables, all inside one StateData_Modified transaction.
 */
using System.Collections;
using System.Windows;

using ActiproSoftware.Windows.Controls.Docking;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Extensions;

namespace Phx.Components.UI.ApplicationService.EvidenceMessage;

internal class EvidenceMessageService(ApplicationService applicationService) : IEvidenceMessageService
{
    private readonly ApplicationService applicationService = applicationService;

    /// <summary>
    /// Set by each public call and read by SelectState to decide whether the views are centred on
    /// the found area.
    /// </summary>
    private bool DoCenterSelectionInView { get; set; }

    /// <summary>
    /// Set by each public call. HighlightMessages turns it off after the first message, and it
    /// keeps that value until the next call sets it again.
    /// </summary>
    private bool DoClearOldSelectionInState { get; set; }

    /// <summary>
    /// Resolved once at construction. It is used both to clear the old state selection and to
    /// select needles and control data.
    /// </summary>
    readonly IStateSelection businessSelection = DependencyInjectionFactory.GetInstance<IStateSelection>();

    public void HighlightMessage(IEvidenceMessageData evidenceMessageData, bool clearOldSelectionInState = true, bool centerSelectionInView = false)
    {
        // Store arguments
        this.DoClearOldSelectionInState = clearOldSelectionInState;
        this.DoCenterSelectionInView = centerSelectionInView;

        // Apply marks
        using (new TransactionUnit(TransactionId.StateData_Modified))
        {
            // Clearing runs before SelectState so the new marks are not wiped. With StateData null
            // there is nothing to clear, and SelectState returns early as well.
            if (DoClearOldSelectionInState && evidenceMessageData.StateData != null)
            {
                IRowData[] rows = evidenceMessageData.StateData.Rows.ToArray();
                this.businessSelection.ClearSelection(rows, false, Guid.Empty);
            }

            this.SelectState(evidenceMessageData);
            this.SelectTables(evidenceMessageData);
        }
    }

    /// <summary>
    /// Unlike HighlightMessage, this does nothing at all while a transaction is already open,
    /// although the two flags are still stored first. An empty list opens and closes an empty
    /// transaction.
    /// </summary>
    public void HighlightMessages(IReadOnlyList<IEvidenceMessageData> evidenceMessageDatas, bool clearOldSelectionInState = true, bool centerSelectionInView = false)
    {
        // Store arguments
        this.DoClearOldSelectionInState = clearOldSelectionInState;
        this.DoCenterSelectionInView = centerSelectionInView;

        ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        if (transactionManager.IsTransactionOpened)
        {
            return;
        }

        // Apply marks
        using (new TransactionUnit(TransactionId.StateData_Modified))
        {
            // With clearing requested and three messages, only the first clears its state's rows;
            // the second and third add to that selection. This holds even when later messages
            // belong to a different state, whose old selection then stays.
            foreach (IEvidenceMessageData e in evidenceMessageDatas)
            {
                if (DoClearOldSelectionInState && e.StateData != null)
                {
                    IRowData[] rows = e.StateData.Rows.ToArray();
                    this.businessSelection.ClearSelection(rows, false, Guid.Empty);
                }

                this.SelectState(e);
                this.SelectTables(e);

                // Ensure that the first table remains selected
                DoClearOldSelectionInState = false;
            }
        }
    }

    /// <summary>
    ///     Method to update the current selection in Table Viewer
    /// </summary>
    /// <param name="evidenceMessageData">Data containing the current selection</param>
    private void SelectTables(IEvidenceMessageData evidenceMessageData)
    {
        IToolWindowManagerService toolWindowManagerService = this.applicationService.ToolWindowManagerService;

        // The keys decide the mode. With keys, the tool window is asked to show those entries;
        // with none, the whole table window is shown.
        Key16[] keys = evidenceMessageData.BackReferenceTable.Keys;

        if (evidenceMessageData.BackReferenceTable.Keys.Any())
        {
            switch (evidenceMessageData.BackReferenceTable.TableKind)
            {
                case Data.PatternData.Tables.TableKind.CarriageSpeed:
                    toolWindowManagerService.ShowCarriageSpeedMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.Cycle:
                    toolWindowManagerService.ShowCycleMainItems(keys);
                    break;
                // PlatingColor is matched, but nothing is shown in either branch.
                case Data.PatternData.Tables.TableKind.PlatingColor:
                    // other version (no plating colour tool window here; its table is another version's): toolWindowManagerService.ToolWindowPlatingColorViewModel.Show(keys);
                    break;
                case Data.PatternData.Tables.TableKind.RackingCorrection:
                    toolWindowManagerService.ShowRackingCorrectionMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.Reclaiming:
                    toolWindowManagerService.ShowReclaimingMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.StitchLength:
                    toolWindowManagerService.ShowStitchLengthMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.StitchLengthSecond:
                    toolWindowManagerService.ShowStitchLengthSecondMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.TakeDownAuxiliary:
                    toolWindowManagerService.ShowTakeDownAuxiliaryMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.TakeDownMain:
                    toolWindowManagerService.ShowTakeDownMainMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.Yci:
                    toolWindowManagerService.ShowYciMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.Ydi:
                    toolWindowManagerService.ShowYdiMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.Ypi:
                    toolWindowManagerService.ShowYpiMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.StitchLengthGroup:
                    toolWindowManagerService.ShowStitchLengthGroupMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.PresserFootCorrection:
                    toolWindowManagerService.ShowPresserFootCorrectionMainItems(keys);
                    break;
                case Data.PatternData.Tables.TableKind.SintralPrint:
                    toolWindowManagerService.ShowSintralPrint(keys);
                    break;
                case Data.PatternData.Tables.TableKind.RowSintralFunctionCall:
                    toolWindowManagerService.ShowRowSintralFunctionCall(keys);
                    break;
                // ColumnCycle is handled only when keys are present. Without keys it reaches the
                // default of the other switch, and nothing is shown.
                case Data.PatternData.Tables.TableKind.ColumnCycle:
                    toolWindowManagerService.ShowColumnCycleMainItems(keys);
                    break;
                // Jacquard and MultiSystemColor are shown through their tool window view models
                // rather than through a Show method of the service.
                case Data.PatternData.Tables.TableKind.Jacquard:
                    toolWindowManagerService.ToolWindowJacquardViewModel.Show(keys);
                    break;
                case Data.PatternData.Tables.TableKind.MultiSystemColor:
                    toolWindowManagerService.ToolWindowMultiSystemColorViewModel.Show(keys);
                    break;
            }
        }
        else
        {
            // Any table kind without a case here, including ColumnCycle, shows nothing.
            switch (evidenceMessageData.BackReferenceTable.TableKind)
            {
                case Data.PatternData.Tables.TableKind.CarriageSpeed:
                    toolWindowManagerService.ShowCarriageSpeed();
                    break;
                case Data.PatternData.Tables.TableKind.Cycle:
                    toolWindowManagerService.ShowCycle();
                    break;
                case Data.PatternData.Tables.TableKind.RackingCorrection:
                    toolWindowManagerService.ShowRackingCorrection();
                    break;
                case Data.PatternData.Tables.TableKind.Reclaiming:
                    toolWindowManagerService.ShowReclaiming();
                    break;
                case Data.PatternData.Tables.TableKind.StitchLength:
                    toolWindowManagerService.ShowStitchLength();
                    break;
                case Data.PatternData.Tables.TableKind.StitchLengthSecond:
                    toolWindowManagerService.ShowStitchLengthSecond();
                    break;
                case Data.PatternData.Tables.TableKind.TakeDownAuxiliary:
                    toolWindowManagerService.ShowTakeDownAuxiliary();
                    break;
                case Data.PatternData.Tables.TableKind.TakeDownMain:
                    toolWindowManagerService.ShowTakeDownMain();
                    break;
                case Data.PatternData.Tables.TableKind.Yci:
                    toolWindowManagerService.ShowYci();
                    break;
                case Data.PatternData.Tables.TableKind.Ydi:
                    toolWindowManagerService.ShowYdi();
                    break;
                case Data.PatternData.Tables.TableKind.Ypi:
                    toolWindowManagerService.ShowYpi();
                    break;
                case Data.PatternData.Tables.TableKind.StitchLengthGroup:
                    toolWindowManagerService.ShowStitchLengthGroup();
                    break;
                case Data.PatternData.Tables.TableKind.PresserFootCorrection:
                    toolWindowManagerService.ShowPresserFootCorrection();
                    break;
                case Data.PatternData.Tables.TableKind.SintralPrint:
                    toolWindowManagerService.ShowSintralPrint();
                    break;
                case Data.PatternData.Tables.TableKind.RowSintralFunctionCall:
                    toolWindowManagerService.ShowRowSintralFunctionCall();
                    break;
                case Data.PatternData.Tables.TableKind.Jacquard:
                    toolWindowManagerService.ToolWindowJacquardViewModel.Show();
                    break;
                case Data.PatternData.Tables.TableKind.MultiSystemColor:
                    toolWindowManagerService.ToolWindowMultiSystemColorViewModel.Show();
                    break;
                case Data.PatternData.Tables.TableKind.PlatingColor:
                    // other version (no plating colour tool window here; its table is another version's): toolWindowManagerService.ToolWindowPlatingColorViewModel.Show();
                    break;
                // case Data.PatternData.Tables.TableKind.UnNamed: (other version)
                // case Data.PatternData.Tables.TableKind.BarSetting: (other version)
                // case Data.PatternData.Tables.TableKind.FabricReversing: (other version)
                // case Data.PatternData.Tables.TableKind.FlagCount: (other version)
                // case Data.PatternData.Tables.TableKind.MainFunctionCall: (other version)
                // case Data.PatternData.Tables.TableKind.MicroPunching: (other version)
                // case Data.PatternData.Tables.TableKind.RapportParameter: (other version)
                // case Data.PatternData.Tables.TableKind.RepeatShapingCounter: (other version)
                // case Data.PatternData.Tables.TableKind.StitchLengthRatio: (other version)
                // case Data.PatternData.Tables.TableKind.TensionDisc: (other version)
                default:
                    break;
            }
        }
    }

    /// <summary>
    ///     Method to update the current selection in State Viewer
    /// </summary>
    /// <param name="evidenceMessageData">Data containing the current selection</param>
    private void SelectState(IEvidenceMessageData evidenceMessageData)
    {
        if (evidenceMessageData.StateData == null)
        {
            return;
        }

        // With no selection queries the state is left untouched: no control data kinds are made
        // visible, no view is centred, and the transaction client is not updated.
        if (evidenceMessageData.BackReferenceStateSelections.SelectionQueries.Count > 0)
        {
            IRowData[] allStateRows = evidenceMessageData.StateData.Rows.ToArray();

            // Collects every control data kind matched by any query, so the views can be told to
            // show them afterwards.
            HashSet<ControlDataKind> controlDataKinds = new HashSet<ControlDataKind>();
            // Starts empty and grows through Union with points whose x is a needle index and whose
            // y is a row index, so it ends as the bounding box of everything found.
            Rect needleAreaToPreview = Rect.Empty;

            // Stays null until a query has produced a needle result. It then holds that first
            // result and receives the OR of every later one.
            BitArray[] combinedResultNeedleArea = null;

            // This unit nests inside the caller's StateData_Modified unit.
            using (new TransactionUnit(TransactionId.UnNamed))
            {
                bool anythingFound = false;

                foreach (string selectionQuery in evidenceMessageData.BackReferenceStateSelections.SelectionQueries)
                {
                    // Null or empty queries are skipped and never reach the parser.
                    if (string.IsNullOrEmpty(selectionQuery))
                    {
                        continue;
                    }

                    // A parser is resolved for each query and given all state rows as its source
                    // before Search. ResultNeedleArea and ResultControlData are read only after
                    // Search.
                    ISearchQueryParser _activeSearchQueryParser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();
                    _activeSearchQueryParser.SourceRows = allStateRows;
                    _activeSearchQueryParser.Search(selectionQuery);
                    BitArray[] bits = _activeSearchQueryParser.ResultNeedleArea;
                    HashSet<ControlDataKind>[] ctrl = _activeSearchQueryParser.ResultControlData;

                    // The first query's array becomes the accumulator, and later results are ORed
                    // into it row by row.
                    if (combinedResultNeedleArea == null)
                    {
                        combinedResultNeedleArea = bits;
                    }

                    // True only when the control data result exists and at least one of its sets
                    // is non-empty.
                    bool isAnyContent = ctrl?.Any(itm => itm.Any()) ?? false;

                    // Only update combinedResultNeedleArea and anythingFound if any NeedleArea is set
                    if (IsBitSetInBitArrays(bits))
                    {
                        // BitArray.Or throws unless both rows have the same length, and the
                        // accumulator needs at least as many rows as bits. Both conditions hold
                        // when every query runs over the same source rows.
                        for (int i = 0; i < bits.Length; i++)
                        {
                            combinedResultNeedleArea[i].Or(bits[i]);
                        }

                        anythingFound = true;
                    }

                    // SelectControlData marks the matched control data in the rows. Its RowIndex
                    // is added as the point (0, row), which stretches the preview area to needle 0
                    // at that row.
                    if (isAnyContent)
                    {
                        // Select the corresponding control data
                        uint heightForControlData = businessSelection.SelectControlData(_activeSearchQueryParser.SourceRows, ctrl).RowIndex;

                        // Control knitting area of single results into the view preview area
                        needleAreaToPreview.Union(new Point(0, heightForControlData));

                        // Collect all content types, that are used for a following highlighting step
                        HashSet<ControlDataKind> matchedKinds = ctrl.SelectMany(itm => itm).ToHashSet();
                        controlDataKinds.UnionWith(matchedKinds);
                    }
                }

                // The needle selection is applied once, for the combined result of all queries.
                if (anythingFound)
                {
                    // Highlight the matched needles within the state
                    businessSelection.Select(allStateRows, combinedResultNeedleArea, false, Guid.Empty);

                    // Document result area of combined results into the view preview area
                    int minRelevantNeedleIndex = int.MaxValue;
                    // These sentinels are replaced by the first set bit. anythingFound is true
                    // only when some bit is set in the accumulator, so they never reach the Union
                    // calls unchanged.
                    int maxRelevantNeedleIndex = int.MinValue;
                    int minKnittingIndex = int.MaxValue;
                    int maxKnittingIndex = int.MinValue;

                    // Iter over each row in Shape-Height-Direction
                    for (int rowIndex = 0; rowIndex < combinedResultNeedleArea.Length; rowIndex++)
                    {
                        // Iter over each Needle in Shape-Width-Direction
                        for (int needleIndex = 0; needleIndex < combinedResultNeedleArea[rowIndex].Length; needleIndex++)
                        {
                            // Example: with set bits at row 2 needle 5 and at row 4 needle 9, the
                            // box runs from needle 5 to 9 and from row 2 to 4.
                            if (combinedResultNeedleArea[rowIndex][needleIndex])
                            {
                                // Needle is "set"
                                minRelevantNeedleIndex = Math.Min(minRelevantNeedleIndex, needleIndex);
                                minKnittingIndex = Math.Min(minKnittingIndex, rowIndex);
                                maxRelevantNeedleIndex = Math.Max(maxRelevantNeedleIndex, needleIndex);
                                maxKnittingIndex = Math.Max(maxKnittingIndex, rowIndex);
                            }
                        }
                    }

                    // Create an area based on the found needles and their knitting index
                    needleAreaToPreview.Union(new Point(minRelevantNeedleIndex, minKnittingIndex));
                    // The two corner points form the rectangle. With a single set bit it has zero
                    // width and height but is not IsEmpty, so centring still happens.
                    needleAreaToPreview.Union(new Point(maxRelevantNeedleIndex, maxKnittingIndex));
                }
            }

            IEnumerable<IDocumentWindowDrawingViewViewModelBase> viewModelBases =
                this.applicationService.ViewManagerService.GetAllViews().OfType<IDocumentWindowDrawingViewViewModelBase>();
            // Only views showing this exact state instance are affected; a view of an equal but
            // different state object is left alone.
            IDocumentWindowDrawingViewViewModelBase[] viewsOfState = viewModelBases.Where(itm => ReferenceEquals(itm.StateData, evidenceMessageData.StateData)).ToArray();

            // All contols data kinds, that should be visible to see the highlighted items
            controlDataKinds.ForEach(cdk => viewsOfState.ForEach(view => view.SetVisibilityOfControlDataKind(cdk, true)));

            // View the area of interest if told so
            if (DoCenterSelectionInView && !needleAreaToPreview.IsEmpty)
            {
                // Find middle of "necessary" area
                int centerX = Convert.ToInt32((needleAreaToPreview.BottomLeft.X + needleAreaToPreview.TopRight.X) / 2);
                // BottomLeft and TopRight give the left/right and bottom/top edges, so with the
                // box above x = (5 + 9) / 2 = 7 and y = (2 + 4) / 2 = 3. Convert.ToInt32 rounds
                // halves to even, so 7.5 becomes 8 and 6.5 becomes 6.
                int centerY = Convert.ToInt32((needleAreaToPreview.BottomLeft.Y + needleAreaToPreview.TopRight.Y) / 2);

                viewsOfState.ForEach(view => view.CenterView(new Position<int>(centerX, centerY)));
            }

            // The state's transaction client is updated only when no transaction is open at this
            // point.
            if (!DependencyInjectionFactory.GetInstance<ITransactionManager>().IsTransactionOpened)
            {
                evidenceMessageData.StateData.UpdateTransactionClient();
            }
        }
        return;

        // Returns false for null or when every bit of every row is clear, and stops at the first
        // set bit.
        bool IsBitSetInBitArrays(BitArray[] bitArrays)
        {
            if (bitArrays != null)
            {
                foreach (BitArray bits in bitArrays)
                {
                    for (int i = 0; i < bits.Length; i++)
                    {
                        if (bits[i])
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
