/*
 * Turns raster-view commands into edits on a drawing view model's StateData: duplicating or
 * inserting columns and kw needle pairs, inserting or duplicating rows, and grouping or ungrouping
 * rows by their VisualRowNumber. The command methods read the current actioned mouse position and
 * fill an InsertNeedleParameter or InsertRowParameter. They then hand it to a shared worker that
 * opens a transaction, inserts into the state, moves finishing-state data to match, deselects the
 * new cells and may refill them through InsertDrawingAttributesManually. The worker then refreshes
 * jacquard and column or design-symbol data. Selection-wide operations go to IStateSelection,
 * resolved through DependencyInjectionFactory. RearrangeVisualRows validates the row selection
 * before GroupingRows renumbers rows.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Interfaces;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    /// <summary>
    /// The state data business helper.
    /// </summary>
    internal class StateDataBusinessHelper
    {
        #region methods

        #region duplicate

        /// <summary>
        /// Duplicates the column under the current actioned position by inserting one copy to its
        /// right through InsertNeedleWithParameter, so the racking check, finishing-state shift and
        /// jacquard refresh all apply to it as well.
        /// </summary>
        internal static void DuplicateNeedle(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // A snapshot of the columns is taken so the selection scan below can index them by
            // position without touching StateData again.
            var columns = drawingViewViewModelBase.StateData.Columns.ToArray();

            // The validated position is used, so X is taken as an index that is already within the
            // state's columns.
            var firstColumnIndex = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_Validated.X;
            // lastColumnIndex ends one past the run of selected columns that starts at the clicked
            // column, or equal to it when the clicked column is not selected. The scan stops at
            // columns.Length, so it cannot run past the array.
            var lastColumnIndex = firstColumnIndex;
            while (lastColumnIndex < columns.Length && columns[lastColumnIndex].IsColumnSelected)
            {
                lastColumnIndex++;
            }

            // Inserts exactly one column to the right of firstColumnIndex. The global drawing
            // attributes are passed through, so the worker decides from the parameter whether they
            // are used.
            var insertNeedleParam = new InsertNeedleParameter
            {
                InsertMode = InsertModeKind.Duplicate,
                CopyMode = CopyModeKind.NeedleData,
                InsertCount = 1,
                InsertDirection = InsertDirectionHorizontalKind.Right,
                InsertNeedle = firstColumnIndex,
                DeselectNewNeedles = firstColumnIndex == lastColumnIndex - 1,
                DrawingAttributes = drawingViewViewModelBase.GlobalStatus.DrawingAttributes
            };

            StateDataBusinessHelper.InsertNeedleWithParameter(drawingViewViewModelBase, insertNeedleParam);
        }

        /// <summary>
        /// Duplicates a kw needle pair
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static void DuplicateKwNeedlePair(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            var columns = drawingViewViewModelBase.StateData.Columns.ToArray();
            var insertNeedle = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_Validated.X;
            if (drawingViewViewModelBase.StateData is IDesignStateData designStateData
                && designStateData.DesignFilterState != null)
            {
                switch (designStateData.DesignFilterState.DesignFilterStateKind /* & ~IsFilterActive: other version, never set here */)
                {
                    // case DesignFilterStateKind.NrOfKwNeedlesReduced: (other version)
                        // // This maps the view column to a state column. Under NrOfKwNeedlesReduced,
                        // // view column 3 becomes state column 7. Under DuplicateKwNeedles, view
                        // // column 3 becomes state column 6.
                        // insertNeedle = insertNeedle * 2 + 1;
                        // break;
                    // case DesignFilterStateKind.DuplicateKwNeedles: (other version)
                        // insertNeedle = insertNeedle * 2;
                        // break;
                }
            }

            // The KwLayer control data of the clicked column tells whether that column belongs to
            // a kw pair and on which side. InsertKwNeedlePairWithParameter labels the left column
            // of a new pair L0 and the right column L1.
            var kwLayer = columns[insertNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer);

            // A column without a knitting layer is not part of a pair, so it is duplicated as a
            // single column and the pair logic is skipped entirely.
            if (kwLayer.KnittingLayer == null || false /* kwLayer.KnittingLayer is KwLayer.Length (other version) */)
            {
                // DuplicateNeedle bzw. InsertNeedle soll auch auf Steh-Nadel gehen.
                DuplicateNeedle(drawingViewViewModelBase);
                return;
            }
            // Clicking the right column (L1) of a pair moves the index one to the left, so
            // insertNeedle always points at the pair's L0 column. Example: pair at 6 and 7, click
            // on 7, and insertNeedle becomes 6.
            if (kwLayer.KnittingLayer is KwLayer.L1)
            {
                insertNeedle -= 1;
            }
            // This can only happen when column 0 is labelled L1, because that has no left partner
            // and the decrement yields -1.
            if (insertNeedle < 0)
            {
                // Doppeln von KW-Nadeln ist nicht erlaubt, falls es keine Nadelpaare gibt
                return;
            }

            // This is the same selection-run scan as in DuplicateNeedle, but it starts at the
            // pair's left column rather than at the clicked column.
            var lastColumnIndex = insertNeedle;
            while (lastColumnIndex < columns.Length && columns[lastColumnIndex].IsColumnSelected)
            {
                lastColumnIndex++;
            }

            var insertNeedleParam = new InsertNeedleParameter
            {
                InsertMode = InsertModeKind.Duplicate,
                CopyMode = CopyModeKind.NeedleData,
                InsertCount = 1,
                InsertDirection = InsertDirectionHorizontalKind.Right,
                InsertNeedle = insertNeedle,
                DeselectNewNeedles = insertNeedle == lastColumnIndex - 1,
                DrawingAttributes = drawingViewViewModelBase.GlobalStatus.DrawingAttributes
            };

            // The pair worker rejects a duplicate whose start is NrOfNeedles - 1 or more, because
            // both columns of the pair must exist. Example: with 10 needles, start 8 is accepted
            // and start 9 is not.
            StateDataBusinessHelper.InsertKwNeedlePairWithParameter(drawingViewViewModelBase, insertNeedleParam);
        }

        /// <summary>
        /// Duplicates the needle selection.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static void DuplicateNeedleSelection(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // IStateSelection duplicates every selected column once inside the view's transaction
            // group, honouring the racking display setting. A false result is reported with the
            // same racking-area message that InsertNeedleWithParameter uses. A true result clears
            // any message left over from an earlier attempt.
            if (!DependencyInjectionFactory.GetInstance<IStateSelection>().DuplicateNeedleSelection(drawingViewViewModelBase.VisibleRowsInExecutionArea, true, drawingViewViewModelBase.TransactionGroupId, true, drawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel.ShowRacking, 1, true))
            {
                drawingViewViewModelBase.ErrorMessage = "Es können keine Spalten im Versatzbereich eingefügt werden.";
                return;
            }

            drawingViewViewModelBase.ClearErrorMessage();
        }

        /// <summary>
        /// Extends selection of kw needle pairs
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static bool ExtendColumnSelectionsForKwNeedlePairs(DrawingViewViewModelBase drawingViewViewModelBase)
            => DependencyInjectionFactory.GetInstance<IStateSelection>().ExtendColumnSelectionsForKwNeedlePairs(drawingViewViewModelBase.StateData, drawingViewViewModelBase.TransactionGroupId);

        /// <summary>
        /// Checks the selection for complete kw needle pairs.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static bool CheckSelectionForCompleteKwNeedlePairs(DrawingViewViewModelBase drawingViewViewModelBase)
            => DependencyInjectionFactory.GetInstance<IStateSelection>().CheckSelectionForCompleteKwNeedlePairs(drawingViewViewModelBase.StateData);

        #endregion duplicate

        #region insert

        #region column

        /// <summary>
        /// Inserts one empty, deselected column left or right of the clicked column and copies no
        /// data into it.
        /// </summary>
        internal static void InsertEmptyNeedleTo(DrawingViewViewModelBase drawingViewViewModelBase, bool toLeft)
        {
            // The position here is not validated, so X may lie outside the state. The explicit
            // range check below silently ignores clicks such as -1 or NrOfNeedles.
            var insertNeedle = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;
            if (insertNeedle < 0 || insertNeedle >= drawingViewViewModelBase.StateData.NrOfNeedles)
            {
                return;
            }
            var insertNeedleParam = new InsertNeedleParameter
            {
                CopyMode = CopyModeKind.None,
                DeselectNewNeedles = true,
                InsertCount = 1,
                InsertDirection = toLeft ? InsertDirectionHorizontalKind.Left : InsertDirectionHorizontalKind.Right,
                InsertMode = InsertModeKind.Empty,
                InsertNeedle = insertNeedle
            };

            StateDataBusinessHelper.InsertNeedleWithParameter(drawingViewViewModelBase, insertNeedleParam);
        }

        /// <summary>
        /// Insert empty kw needle to left or right relating to on given column index
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        /// <param name="toLeft">
        /// A value indicating whether the pair is inserted to the left.
        /// </param>
        internal static void InsertEmptyKwNeedlePairTo(DrawingViewViewModelBase drawingViewViewModelBase, bool toLeft)
        {
            // Inserts one empty kw pair beside the pair that contains the clicked column, so an
            // existing pair is never split. A click on a column without a knitting layer does
            // nothing.
            var columns = drawingViewViewModelBase.StateData.Columns.ToArray();
            // The position is not validated, so the index is range-checked before it is used to
            // index columns.
            var insertNeedle = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;

            if (insertNeedle < 0 || insertNeedle >= drawingViewViewModelBase.StateData.NrOfNeedles)
            {
                return;
            }

            if (drawingViewViewModelBase.StateData is IDesignStateData designStateData
                && designStateData.DesignFilterState != null)
            {
                switch (designStateData.DesignFilterState.DesignFilterStateKind /* & ~IsFilterActive: other version, never set here */)
                {
                    // case DesignFilterStateKind.NrOfKwNeedlesReduced: (other version)
                        // // This uses the same view-to-state column mapping as
                        // // DuplicateKwNeedlePair, for example 3 becomes 7 under
                        // // NrOfKwNeedlesReduced.
                        // insertNeedle = insertNeedle * 2 + 1;
                        // break;
                    // case DesignFilterStateKind.DuplicateKwNeedles: (other version)
                        // insertNeedle = insertNeedle * 2;
                        // break;
                }
            }

            if (insertNeedle < 0 || insertNeedle >= drawingViewViewModelBase.StateData.NrOfNeedles)
            {
                return;
            }

            // If the clicked column has no knitting layer, no pair is inserted. Unlike
            // DuplicateKwNeedlePair, this method has no single-column fallback.
            var knittingLayer = columns[insertNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
            if (knittingLayer == null)
            {
                return;
            }
            // The index is moved to the outer column of the pair on the side of insertion, so the
            // new pair lands outside it. Example: pair at 4 (L0) and 5 (L1). Clicking 4 and
            // inserting right moves to 5, so the new pair takes 6 and 7. Clicking 5 and inserting
            // left moves to 4, so the new pair takes 4 and 5 and the old pair shifts to 6 and 7.
            if (toLeft)
            {
                if (knittingLayer is KwLayer.L1)
                {
                    insertNeedle--;
                }
            }
            else
            {
                if (knittingLayer is KwLayer.L0)
                {
                    insertNeedle++;
                }
            }

            // The decrement yields -1 only for an L1 column at index 0. An L0 column in the last
            // position pushes the index to NrOfNeedles, which InsertKwNeedlePairWithParameter then
            // rejects through its own range check.
            if (insertNeedle < 0)
            {
                return;
            }

            var insertNeedleParam = new InsertNeedleParameter
            {
                CopyMode = CopyModeKind.None,
                DeselectNewNeedles = true,
                InsertCount = 1,
                InsertDirection = toLeft ? InsertDirectionHorizontalKind.Left : InsertDirectionHorizontalKind.Right,
                InsertMode = InsertModeKind.Empty,
                InsertNeedle = insertNeedle
            };

            StateDataBusinessHelper.InsertKwNeedlePairWithParameter(drawingViewViewModelBase, insertNeedleParam);
        }

        /// <summary>
        /// The insert needle with parameter.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing view view model base.
        /// </param>
        /// <param name="insertNeedleParam">
        /// The insert needle param.
        /// </param>
        internal static void InsertNeedleWithParameter(DrawingViewViewModelBase drawingViewViewModelBase, InsertNeedleParameter insertNeedleParam)
        {
            var state = drawingViewViewModelBase.StateData;
            if (state == null)
            {
                return;
            }

            // In a color arrangement view, column 0 can only serve as the anchor when inserting to
            // its right in drawing-attributes mode. Both a left insert at 0 and any other right
            // insert at 0 are dropped without a message.
            if (drawingViewViewModelBase is CaViewViewModel)
            {
                if (insertNeedleParam.InsertDirection == InsertDirectionHorizontalKind.Left && insertNeedleParam.InsertNeedle == 0)
                {
                    // insert of needles on the left edge is not valid for color arrangement
                    return;
                }
                if (insertNeedleParam.InsertDirection == InsertDirectionHorizontalKind.Right && !insertNeedleParam.IsInsertModeDrawingAttributes && insertNeedleParam.InsertNeedle == 0)
                {
                    // insert of needles on the left edge is not valid for color arrangement
                    return;
                }
            }

            // All changes below share one TransactionUnit in the view's transaction group. The
            // using block also disposes it when the racking check returns early.
            using (new TransactionUnit(TransactionId.InsertColumnOrRow, true, drawingViewViewModelBase.TransactionGroupId))
            {
                var insertNeedle = insertNeedleParam.InsertNeedle;
                var insertRight = insertNeedleParam.IsInsertRight;
                var insertLeft = insertNeedleParam.IsInsertLeft;
                var insertCount = insertNeedleParam.InsertCount;
                var doCopyNeedleData = insertNeedleParam.DoCopyNeedleData;
                var drawingAttributes = insertNeedleParam.DrawingAttributes;
                var deselectNewNeedles = insertNeedleParam.DeselectNewNeedles;
                // Drawing attributes are applied only when the parameter asks for them and a
                // dictionary was actually supplied. A null dictionary makes the call behave like a
                // plain insert of the given mode.
                var copyDrawingAttributes = insertNeedleParam.IsInsertModeDrawingAttributes && drawingAttributes != null;
                var insertEmptyNeedles = insertNeedleParam.InsertMode == InsertModeKind.Empty;

                // In drawing-attribute mode, InsertCount counts copies of an element, so it is
                // multiplied by that element's width. A pattern element is checked before a
                // knitting element. Example: InsertCount 2 and a pattern element of 12 needles
                // insert 24 columns. If the knitting element has no active regionized module, the
                // count becomes 0.
                if (copyDrawingAttributes)
                {
                    drawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var sourceObject);
                    drawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out var destObject);

                    if (destObject is IDrawingAttribute.IDrawingAttributePatternElement destPattern)
                    {
                        insertCount *= destPattern.SourcePatternElementData.StateData.NrOfNeedles;
                    }
                    else if (sourceObject is IDrawingAttribute.IDrawingAttributeKnittingElement sourceKe)
                    {
                        insertCount *= sourceKe.ModuleRegionHost.GetActiveRegionizedModule()?.StateData.NrOfNeedles ?? 0;
                    }

                    // Needle data is not copied in this mode, because the new columns are filled
                    // from the drawing attributes further down.
                    doCopyNeedleData = false;
                }

                // The pre-insert column objects are kept so the columns added by InsertNeedles can
                // be told apart from the existing ones.
                var columns = state.Columns.ToArray();
                var showRacking = drawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel.ShowRacking;

                // While racking is shown, each row with a RackingRearValue forbids inserts inside
                // its racked area, and the first offending row ends the scan. Rows whose rear
                // value is null or 0 match neither pattern and impose no limit.
                if (showRacking)
                {
                    var hasError = false;
                    var newIndex = insertNeedle;

                    foreach (var row in state.Rows)
                    {
                        var rearValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
                        // Positive rear value v: a left insert fails when the index is below v, as
                        // does a right insert that copies needle data. An empty right insert fails
                        // only below v - 1. Example with v = 3: a left insert at 2 fails, while an
                        // empty right insert at 2 passes and its new column lands at 3.
                        if (rearValue is > 0)
                        {
                            if (!insertRight)
                            {
                                if (newIndex < rearValue)
                                {
                                    hasError = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (doCopyNeedleData)
                                {
                                    if (newIndex < rearValue)
                                    {
                                        hasError = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (newIndex < rearValue - 1)
                                    {
                                        hasError = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (rearValue is < 0)
                        {
                            if (insertRight)
                            {
                                if (newIndex >= state.NrOfNeedles + (int)(rearValue + 0))
                                {
                                    hasError = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (newIndex > state.NrOfNeedles + (int)(rearValue + 0))
                                {
                                    hasError = true;
                                    break;
                                }
                            }
                        }
                    }

                    // On error the state is not touched, because the return comes before
                    // InsertNeedles. The error message is assigned instead of raising an
                    // exception.
                    if (hasError)
                    {
                        drawingViewViewModelBase.ErrorMessage = "Es können keine Spalten im Versatzbereich eingefügt werden.";
                        return;
                    }

                    drawingViewViewModelBase.ClearErrorMessage();
                }


                // The arguments are the anchor index, the possibly scaled count, the direction,
                // the copy flag and the racking display flag. After this call every column right
                // of the insertion point has moved by insertCount.
                state.InsertNeedles(insertNeedle, insertCount, insertRight, doCopyNeedleData, showRacking);
                var newCols = state.Columns.ToArray();

                if (insertEmptyNeedles)
                {
                    // Alle neu eingefügten Spalten explizit löschen, da beim Einfügen von InsertNeedles kein Flag bzw. Wert kopiert wird
                    var clearedColumns = newCols.Except(columns).ToArray();
                    for (var i = 0; i < clearedColumns.Length; i++)
                    {
                        // clearedColumns[i].Set(ControlDataKind.WaleDistribution, null); (other version: no wale distribution column data here)
                    }
                }
                // needleIndex is the first column of the inserted block. It is the position from
                // which finishing-state needle data is moved.
                var needleIndex = insertRight ? insertNeedle + 1 : insertNeedle;

                // doFullUpdateOfFinishingState is always false, so updateFinishingState is always
                // true. The finishing state is therefore shifted whenever the state is
                // IDesignStateData with a non-null FinishingState.
                var doFullUpdateOfFinishingState = false;
                // Considering need of complete recalculation of finishing state
                var updateFinishingState = copyDrawingAttributes || insertEmptyNeedles || !doFullUpdateOfFinishingState;
                if (state is IDesignStateData designStateData && designStateData.FinishingState != null && updateFinishingState)
                {
                    // The finishing state's needle data is moved by insertCount from needleIndex
                    // on, so it stays aligned with the columns that moved right.
                    DependencyInjectionFactory.GetInstance<IFinishingStateBusiness>()
                        .MoveNeedleDataInFinishingStateAfterInsertOfNeedles(designStateData.FinishingState, needleIndex, insertCount);
                }

                // These are the zero-based bounds of the inserted block. Example: a right insert
                // at 5 with count 3 covers 6 to 8, and a left insert at 5 with count 3 covers 5 to
                // 7.
                var firstNewColumnIndex = insertLeft ? insertNeedle : insertNeedle + 1;
                var lastNewColumnIndex = firstNewColumnIndex + insertCount - 1;

                if (deselectNewNeedles)
                {
                    // The index is compared with ColumnNumber - 1, so ColumnNumber is treated as
                    // one-based here. Only columns inside the new block are deselected.
                    state.Columns.Where(d => d.ColumnNumber - 1 >= firstNewColumnIndex && d.ColumnNumber - 1 <= lastNewColumnIndex).ForEach(d => d.IsColumnSelected = false);
                }

                if (copyDrawingAttributes)
                {
                    // An empty attribute dictionary inserts the columns without drawing into them.
                    // For color arrangement states it is handled below like an empty insert.
                    if (drawingAttributes.Any())
                    {
                        // The search covers the new columns over all rows of the state. The
                        // resulting per-row bit masks become the filling area, with the grasper
                        // placed at the block's first column in row 0.
                        var searchTerm = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleByIndex(firstNewColumnIndex, 0, lastNewColumnIndex, state.Rows.Count());
                        var parser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();
                        parser.SourceRows = state.Rows.ToArray();
                        var position = new Position<int>(firstNewColumnIndex, 0);
                        var searchResult = parser.SearchNd(searchTerm);

                        InsertDrawingAttributesManually(drawingViewViewModelBase, position, searchResult);
                    }
                }
                else if (false /* state.PatternProject.ProjectKind == PatternProjectKind.JacquardEditor (other version) */)
                {
                    foreach (var row in state.Rows)
                    {
                        var colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                        var colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                        var symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

                        for (var i = firstNewColumnIndex; i <= lastNewColumnIndex; i++)
                        {
                            colorFront[i] = state.DefaultNeedleData.DefaultColorIndexFrontValue;
                            colorRear[i] = state.DefaultNeedleData.DefaultColorIndexRearValue;
                            symbolId[i] = state.DefaultNeedleData.DefaultSymbolIdValue;
                        }

                        if (colorFront.IsModified)
                        {
                            row.Set(NeedleDataKind.ColorIndexFront, colorFront);
                        }
                        if (colorRear.IsModified)
                        {
                            row.Set(NeedleDataKind.ColorIndexRear, colorRear);
                        }
                        if (symbolId.IsModified)
                        {
                            row.Set(NeedleDataKind.SymbolId, symbolId);
                        }
                    }
                }

                if (false /* state.StateKind == StateKind.Ari (other version) */)
                {
                    if (insertEmptyNeedles || (copyDrawingAttributes && !drawingAttributes.Any()))
                    {
                        foreach (var row in state.Rows)
                        {
                            var knockUpFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var knockUpRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                            for (var i = firstNewColumnIndex; i <= lastNewColumnIndex; i++)
                            {
                                knockUpFront[i] = NeedleActionId.DontCare;
                                knockUpRear[i] = NeedleActionId.DontCare;
                            }

                            row.Set(NeedleDataKind.NeedleActionFront, knockUpFront);
                            row.Set(NeedleDataKind.NeedleActionRear, knockUpRear);
                        }
                    }
                }

                // Color arrangement states need symbols in any new column that carries no copied
                // data. That applies to empty inserts and to drawing-attribute inserts with no
                // attributes.
                if (state is IColorArrangementStateData colorArrangementStateData)
                {
                    if (insertEmptyNeedles || (copyDrawingAttributes && !drawingAttributes.Any()))
                    {
                        var segment = DependencyInjectionFactory.GetInstance<ICASegments>();
                        segment.Init(colorArrangementStateData.ColorArrangement);

                        // The segment helper is initialised from the color arrangement and
                        // supplies the reference and shape column indexes that decide which symbol
                        // the new cells get.
                        var refColIndexes = segment.GetReferenceColumnIndexes();
                        var shapeColIndexes = segment.GetShapeColumnIndexes();

                        // Each array is scanned from its end, and the first entry below
                        // needleIndex is taken as the nearest column to the left of the insertion.
                        // It stays -1 when no entry qualifies.
                        var leftRefColumnIndex = -1;
                        for (var i = refColIndexes.Length - 1; i >= 0; i--)
                        {
                            if (refColIndexes[i] < needleIndex)
                            {
                                leftRefColumnIndex = refColIndexes[i];
                                break;
                            }
                        }

                        var leftShapeColumnIndex = -1;
                        for (var i = shapeColIndexes.Length - 1; i >= 0; i--)
                        {
                            if (shapeColIndexes[i] < needleIndex)
                            {
                                leftShapeColumnIndex = shapeColIndexes[i];
                                break;
                            }
                        }

                        // A shape column that lies between the reference column and the insertion
                        // point cancels that reference. Example: reference 2, shape 5 and
                        // needleIndex 8 give leftRefColumnIndex -1, so no row can take AddedExtra.
                        if (leftRefColumnIndex >= 0 && leftShapeColumnIndex >= 0 && leftShapeColumnIndex > leftRefColumnIndex)
                        {
                            leftRefColumnIndex = -1;
                        }

                        foreach (var row in colorArrangementStateData.Rows)
                        {
                            var knockUpFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var knockUpRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            var symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

                            // This is evaluated per row. Example: if the reference column is 3 and
                            // this row's symbol at 3 is ReferenceSymbol, the flag is false, so an
                            // ordinary row gets AddedExtra. A row with another symbol there, or
                            // any row when there is no reference column, gets NoInformation.
                            var checkForReferenceSymbol = leftRefColumnIndex < 0 || !(symbolId[leftRefColumnIndex] is SymbolId.ReferenceSymbol);
                            // Search, repeat and alternative excess-width rows always get
                            // reference symbols in the new columns (their NoTransfer knock-up is
                            // another version's).
                            if (row.IsSearchRow() || row.IsRepeatRow() || row.IsAlternativeExcessWidthRow())
                            {
                                for (var i = firstNewColumnIndex; i <= lastNewColumnIndex; i++)
                                {
                                    // other version: knockUpFront[i] = NeedleActionId.NoTransfer; (no such action here)
                                    // other version: knockUpRear[i] = NeedleActionId.NoTransfer; (no such action here)
                                    symbolId[i] = SymbolId.ReferenceSymbol;
                                }
                            }
                            else if (checkForReferenceSymbol)
                            {
                                // Other rows get NoInformation, unless the nearest reference
                                // column holds a reference symbol. In that case the cells are
                                // marked AddedExtra (the Transfer/NoTransfer knock-ups are
                                // another version's).
                                for (var i = firstNewColumnIndex; i <= lastNewColumnIndex; i++)
                                {
                                    // other version: knockUpFront[i] = NeedleActionId.Transfer; (no such action here)
                                    // other version: knockUpRear[i] = NeedleActionId.Transfer; (no such action here)
                                    symbolId[i] = SymbolId.NoInformation;
                                }
                            }
                            else
                            {
                                for (var i = firstNewColumnIndex; i <= lastNewColumnIndex; i++)
                                {
                                    // other version: knockUpFront[i] = NeedleActionId.NoTransfer; (no such action here)
                                    // other version: knockUpRear[i] = NeedleActionId.NoTransfer; (no such action here)
                                    symbolId[i] = SymbolId.AddedExtra;
                                }
                            }

                            // All three arrays are written back for every row, whether or not
                            // anything in them changed.
                            row.Set(NeedleDataKind.NeedleActionFront, knockUpFront);
                            row.Set(NeedleDataKind.NeedleActionRear, knockUpRear);
                            row.Set(NeedleDataKind.SymbolId, symbolId);
                        }
                    }
                }

                // After any column insert, net and stripe twill jacquards in the state are checked
                // and refreshed and the column cycles are recomputed, still inside the same
                // transaction.
                DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(state, true);
                DependencyInjectionFactory.GetInstance<IHitPointApply>().UpdateColumnCycles(state);
            }
        }

        /// <summary>
        /// Inserts a kw needle pair
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing view view model base.
        /// </param>
        /// <param name="insertNeedleParam">
        /// The insert needle param.
        /// </param>
        internal static void InsertKwNeedlePairWithParameter(DrawingViewViewModelBase drawingViewViewModelBase, InsertNeedleParameter insertNeedleParam)
        {
            var state = drawingViewViewModelBase.StateData;
            if (state == null)
            {
                return;
            }

            // This range check runs here as well as in the callers, because callers can pass an
            // index pushed to NrOfNeedles by the L0 adjustment.
            if (insertNeedleParam.InsertNeedle < 0 || insertNeedleParam.InsertNeedle >= state.NrOfNeedles)
            {
                return;
            }

            // Duplicating needs the pair's second column at insertNeedle + 1, so the start must be
            // below NrOfNeedles - 1.
            if (insertNeedleParam.InsertMode == InsertModeKind.Duplicate)
            {
                if (insertNeedleParam.InsertNeedle < 0 || insertNeedleParam.InsertNeedle >= state.NrOfNeedles - 1)
                {
                    return;
                }
            }

            using (new TransactionUnit(TransactionId.InsertColumnOrRow, true, drawingViewViewModelBase.TransactionGroupId))
            {
                var insertNeedle = insertNeedleParam.InsertNeedle;
                var insertRight = insertNeedleParam.IsInsertRight;
                var insertLeft = insertNeedleParam.IsInsertLeft;
                var insertCount = insertNeedleParam.InsertCount;
                var doCopyNeedleData = insertNeedleParam.DoCopyNeedleData;
                var drawingAttributes = insertNeedleParam.DrawingAttributes;
                var deselectNewNeedles = insertNeedleParam.DeselectNewNeedles;
                var copyDrawingAttributes = insertNeedleParam.IsInsertModeDrawingAttributes && drawingAttributes != null;
                var insertEmptyNeedles = insertNeedleParam.InsertMode == InsertModeKind.Empty;

                // As in the single-column worker, the count is scaled by the width of the pattern
                // element or of the active module, and needle data copying is turned off.
                if (copyDrawingAttributes)
                {
                    drawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var sourceObject);
                    drawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out var destObject);

                    if (destObject is IDrawingAttribute.IDrawingAttributePatternElement destPattern)
                    {
                        insertCount *= destPattern.SourcePatternElementData.StateData.NrOfNeedles;
                    }
                    else if (sourceObject is IDrawingAttribute.IDrawingAttributeKnittingElement sourceKe)
                    {
                        insertCount *= sourceKe.ModuleRegionHost.GetActiveRegionizedModule()?.StateData.NrOfNeedles ?? 0;
                    }

                    doCopyNeedleData = false;
                }

                var showRacking = drawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel.ShowRacking;

                // DuplicateNeedles receives the pair's first column, a width of 2 and the column
                // right after the pair as its target, along with the count and the racking flag.
                if (doCopyNeedleData)
                {
                    state.DuplicateNeedles(insertNeedle, 2, insertNeedle + 2, insertCount, true, showRacking);
                }
                else
                {
                    // Each pair is two columns, so the count doubles before the empty insert.
                    // Example: one pair inserted right of 5 adds columns 6 and 7.
                    insertCount *= 2;
                    state.InsertNeedles(insertNeedle, insertCount, insertRight, false, showRacking);
                    var leftIndex = -1;
                    var rightIndex = -1;
                    // For a right insert the new columns start at insertNeedle + 1, and for a left
                    // insert they start at insertNeedle itself. The first two new columns are
                    // marked as a pair.
                    if (insertRight)
                    {
                        leftIndex = insertNeedle + 1;
                        rightIndex = insertNeedle + 2;
                    }
                    else
                    {
                        leftIndex = insertNeedle;
                        rightIndex = insertNeedle + 1;
                    }
                    var kwLayerColumn1 = state.Columns[leftIndex].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                    var kwLayerColumn2 = state.Columns[rightIndex].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                    // The left new column is labelled L0 and the right one L1. The edited layer
                    // objects are then stored back into the columns with Set.
                    kwLayerColumn1.SetKnittingLayer(KwLayer.L0);
                    kwLayerColumn2.SetKnittingLayer(KwLayer.L1);
                    state.Columns[leftIndex].Set(ControlDataKind.KwLayer, kwLayerColumn1);
                    state.Columns[rightIndex].Set(ControlDataKind.KwLayer, kwLayerColumn2);
                }

                var needleIndex = insertRight ? insertNeedle + 1 : insertNeedle;

                var doFullUpdateOfFinishingState = false;
                // Considering need of complete recalculation of finishing state
                var updateFinishingState = copyDrawingAttributes || insertEmptyNeedles || !doFullUpdateOfFinishingState;

                if (state is IDesignStateData designStateData && designStateData.FinishingState != null && updateFinishingState)
                {
                    DependencyInjectionFactory.GetInstance<IFinishingStateBusiness>()
                        .MoveNeedleDataInFinishingStateAfterInsertOfNeedles(designStateData.FinishingState, needleIndex, insertCount);
                }

                // For an empty insert, insertCount is already doubled, so the block covers both
                // columns of every new pair. Example: right of 5 covers 6 to 7.
                var firstNewColumnIndex = insertLeft ? insertNeedle : insertNeedle + 1;
                var lastNewColumnIndex = firstNewColumnIndex + insertCount - 1;

                if (deselectNewNeedles)
                {
                    state.Columns.Where(d => d.ColumnNumber - 1 >= firstNewColumnIndex && d.ColumnNumber - 1 <= lastNewColumnIndex).ForEach(d => d.IsColumnSelected = false);
                }

                if (copyDrawingAttributes)
                {
                    if (drawingAttributes.Any())
                    {
                        var searchTerm = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleByIndex(firstNewColumnIndex, 0, lastNewColumnIndex, state.Rows.Count());
                        var parser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();
                        parser.SourceRows = state.Rows.ToArray();
                        var position = new Position<int>(firstNewColumnIndex, 0);
                        var searchResult = parser.SearchNd(searchTerm);

                        InsertDrawingAttributesManually(drawingViewViewModelBase, position, searchResult);
                    }
                }

                DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(state, true);
                DependencyInjectionFactory.GetInstance<IHitPointApply>().UpdateColumnCycles(state);
            }
        }

        /// <summary>
        /// Reads the column from VisualWorkingState, not from StateData, so the index must be valid
        /// for that state.
        /// </summary>
        internal static IColumnData GetColumnByIndexOfTopmostState(DrawingViewViewModelBase drawingViewViewModelBase, int columnIndex)
            => drawingViewViewModelBase.VisualWorkingState.GetColumnByIndex(columnIndex);

        /// <summary>
        /// The shared manual-filling drawing is driven with a mask of cells. The active area view
        /// model and the search-and-replace state are swapped in for the call and restored
        /// afterwards. Callers pass the search result of the inserted block, and a null mask falls
        /// back to a single cell at the grasper.
        /// </summary>
        internal static void InsertDrawingAttributesManually(DrawingViewViewModelBase drawingViewViewModelBase, Position<int>? startPosition, BitArray[] array)
        {
            var oldViewModel = drawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel;
            // The manual-filling view model from the drawing business repository becomes active,
            // so its Drawing is the one the attributes are applied through.
            drawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel = ViewModelFactory.ViewModel
                .Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingManualViewModel;
            // The drawing works on the current StateData as its search-and-replace state. It is
            // reset to null at the end so later searches do not reuse it.
            drawingViewViewModelBase.GlobalStatus.CurrentDrawingStateForSearchAndReplace = drawingViewViewModelBase.StateData;

            // The explicit cast expects the active drawing to be IDrawing2FillingManual. A null
            // Drawing skips the filling, but the previous view model is still restored.
            var drawing = (IDrawing2FillingManual)drawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing;
            if (drawing != null)
            {
                // Any earlier graspers are cleared so only the grasper added next defines where
                // the fill is placed.
                if (drawing.Graspers.Any())
                {
                    drawing.ResetAllGraspers();
                }
                // Without a start position, Position<int>.Empty is used. The position goes by ref,
                // and the value after AddGrasper is what the fallback mask below uses.
                var position = startPosition ?? Position<int>.Empty;
                drawing.AddGrasper(ref position);

                var actTopmostState = drawingViewViewModelBase.StateData;
                var maxRowIndex = actTopmostState.NrOfRows;

                // A null mask is replaced by one of NrOfRows rows, each NrOfNeedles bits wide and
                // all false. Only the grasper cell is then set, indexed as [row][column], and only
                // when it lies inside the mask.
                if (array == null)
                {
                    array = new BitArray[maxRowIndex];
                    for (var rId = 0; rId < maxRowIndex; rId++)
                    {
                        array[rId] = new BitArray(actTopmostState.NrOfNeedles, false);
                    }
                    if (position.Y >= 0 && position.Y < array.Length
                        && position.X >= 0 && position.X < array[position.Y].Length)
                    {
                        array[position.Y][position.X] = true;
                    }
                }
                // Assigning FillingArea hands the mask to the drawing while the manual-filling
                // view model is still active.
                drawing.FillingArea = array;
            }
            // The swapped values are restored so the rest of the view sees the previous area view
            // model again and no stale search state remains.
            drawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel = oldViewModel;
            drawingViewViewModelBase.GlobalStatus.CurrentDrawingStateForSearchAndReplace = null;
        }

        #endregion column

        #region row

        /// <summary>
        /// The grouping rows.
        /// </summary>
        /// <param name="isGroup">
        /// The is group.
        /// </param>
        /// <param name="firstRowIndex">
        /// The first row index.
        /// </param>
        /// <param name="lastRowIndex">
        /// The last row index.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <param name="determineControlData">
        /// The determineControlData.
        /// </param>
        public static bool GroupingRows(bool isGroup, int firstRowIndex, int lastRowIndex, IStateDataBase state, bool determineControlData)
        {
            if (firstRowIndex > lastRowIndex || firstRowIndex < 0 || lastRowIndex >= state.NrOfRows)
            {
                return false;
            }

            // Numbering continues from the row just above the range, or starts at 1 when the range
            // begins at row 0.
            var visualRowNumber = 1;
            var prevVisualRowNumber = 65535;

            if (firstRowIndex > 0)
            {
                visualRowNumber = state.GetRowByIndex(firstRowIndex - 1).VisualRowNumber + 1;
            }

            // Grouping gives every row of the range the same number. It then removes every design
            // row in the range except the first row, walking downwards so removals never shift
            // rows that are still to be visited.
            if (isGroup)
            {
                for (var i = firstRowIndex; i <= lastRowIndex; i++)
                {
                    var rowToGroup = state.GetRowByIndex(i);
                    rowToGroup.VisualRowNumber = visualRowNumber;
                }

                for (var i = lastRowIndex; i > firstRowIndex; i--)
                {
                    var rowToDelete = state.GetRowByIndex(i);

                    if (rowToDelete.IsDesignRow)
                    {
                        state.RemoveRow(rowToDelete);
                        // lastRowIndex shrinks with each removal so that it keeps pointing at the
                        // last row of the range.
                        lastRowIndex--;
                    }
                }
            }
            else
            {
                // When ungrouping, a leading design row is excluded from removal and renumbering
                // and keeps its current number. Later design rows in the range are removed.
                if (state.GetRowByIndex(firstRowIndex).IsDesignRow)
                {
                    firstRowIndex++;
                }

                for (var i = lastRowIndex; i > firstRowIndex; i--)
                {
                    var rowToDelete = state.GetRowByIndex(i);

                    if (rowToDelete.IsDesignRow)
                    {
                        state.RemoveRow(rowToDelete);
                        lastRowIndex--;
                    }
                }

                // The remaining rows get consecutive numbers from visualRowNumber. Example: a
                // previous row numbered 2 and three remaining rows give 3, 4 and 5.
                for (var i = firstRowIndex; i <= lastRowIndex; i++)
                {
                    var rowToUngroup = state.GetRowByIndex(i);
                    rowToUngroup.VisualRowNumber = visualRowNumber++;
                }
                // The counter is stepped back so it holds the last number assigned, ready for the
                // following rows.
                visualRowNumber--;
            }

            // Each following row that starts a new original VisualRowNumber advances the counter
            // by one, while rows that shared a number keep sharing it. Example: a group numbered 5
            // followed by rows numbered 7, 7 and 8 gives 6, 6 and 7. The first following row
            // always advances unless its number equals the starting value of prevVisualRowNumber.
            for (var i = lastRowIndex + 1; i < state.NrOfRows; i++)
            {
                var row = state.GetRowByIndex(i);

                if (prevVisualRowNumber != row.VisualRowNumber)
                {
                    prevVisualRowNumber = row.VisualRowNumber;
                    visualRowNumber++;
                }
                row.VisualRowNumber = visualRowNumber;
            }

            // Determine ControlData
            if (state is IModuleStateData moduleState)
            {
                var determinator = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
                determinator.Module = moduleState.Module;
                determinator.Determine(false, determineControlData);
            }

            return true;
        }

        /// <summary>
        /// Duplicate the row with the current actioned index or duplicates the rows of them they are selected
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static void DuplicateRow(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // Duplicates the row under the validated position by inserting one copy above it. The
            // copy carries both needle and control data.
            var currPos = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_Validated;

            if (currPos.Y < 0 || currPos.Y >= drawingViewViewModelBase.StateData.NrOfRows)
            {
                return;
            }

            var duplicateRowIndex = currPos.Y;
            var duplicateRow = drawingViewViewModelBase.StateData.GetRowByIndex(duplicateRowIndex);

            // The scan starts at the Y of the virtual position and advances while the StateData
            // row at that index is selected. It is bounded by the number of visible rows in the
            // execution area.
            var lastIndex = drawingViewViewModelBase.CurrentActionedMousePositionInVirtualRowColumIndex_Validated.Y;
            while (lastIndex < drawingViewViewModelBase.VisibleRowsInExecutionArea.Count && drawingViewViewModelBase.StateData.GetRowByIndex(lastIndex).IsRowSelected)
            {
                lastIndex++;
            }

            var insertRowParam = new InsertRowParameter
            {
                InsertMode = InsertModeKind.Duplicate,
                // DrawingAttributes (other version): the row with its needle and control data, as
                // the selection's row duplicate below copies it.
                CopyMode = CopyModeKind.NeedleData | CopyModeKind.ControlData,
                InsertCount = 1,
                InsertDirection = InsertDirectionVerticalKind.Above,
                DeselectNewRows = duplicateRowIndex + 1 == lastIndex,
                TargetRow = duplicateRow,
                DrawingAttributes = drawingViewViewModelBase.GlobalStatus.DrawingAttributes
            };

            StateDataBusinessHelper.InsertRowWithParameter(drawingViewViewModelBase, insertRowParam);
        }

        /// <summary>
        /// The duplicate selected row.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing view view model.
        /// </param>
        internal static void DuplicateRowSelectionCommandExecute(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // In a module view with technic rows hidden, nothing is duplicated. The error message
            // is set and the technic rows are made visible, so the command has to be issued again.
            if (drawingViewViewModelBase is ModuleViewViewModel moduleViewModel)
            {
                if (!moduleViewModel.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows)
                {
                    moduleViewModel.ErrorMessage = TranslationManager.Translation["RasterView_ErrorMessage_InsertRowOnlyAtVisibleTechicRows"].ToString();
                    moduleViewModel.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = true;
                    return;
                }
            }

            // IStateSelection duplicates the selected visible rows once inside the view's
            // transaction group.
            DependencyInjectionFactory.GetInstance<IStateSelection>().DuplicateRowSelection(
                drawingViewViewModelBase.VisibleRowsInExecutionArea, true, drawingViewViewModelBase.TransactionGroupId, true, true, 1, true);
        }

        /// <summary>
        /// Reads the row from VisualWorkingState rather than StateData, so the index must be valid
        /// for that state.
        /// </summary>
        internal static IRowData GetRowByIndexOfTopmostState(DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex)
            => drawingViewViewModelBase.VisualWorkingState.GetRowByIndex(rowIndex);

        /// <summary>
        /// Inserts an empty row above the selected row
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static void InsertEmptyRowAbove(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // The validated position is range-checked again before GetRowByIndex, so a click
            // outside the rows does nothing.
            var currPos = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_Validated;

            if (currPos.Y < 0 || currPos.Y >= drawingViewViewModelBase.StateData.NrOfRows)
            {
                return;
            }

            var duplicateRowIndex = currPos.Y;
            var duplicateRow = drawingViewViewModelBase.StateData.GetRowByIndex(duplicateRowIndex);

            // One empty row is inserted above the target row, deselected and without copied data.
            var insertRowParam = new InsertRowParameter
            {
                CopyMode = CopyModeKind.None,
                DeselectNewRows = true,
                InsertCount = 1,
                InsertDirection = InsertDirectionVerticalKind.Above,
                InsertMode = InsertModeKind.Empty,
                TargetRow = duplicateRow
            };

            StateDataBusinessHelper.InsertRowWithParameter(drawingViewViewModelBase, insertRowParam);
        }

        /// <summary>
        /// Inserts an empty row below the selected row
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing View View Model Base.
        /// </param>
        internal static void InsertEmptyRowBelow(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            var currPos = drawingViewViewModelBase.CurrentActionedMousePositionInStateRowColumIndex_Validated;

            if (currPos.Y < 0 || currPos.Y >= drawingViewViewModelBase.StateData.NrOfRows)
            {
                return;
            }

            var duplicateRowIndex = currPos.Y;
            var duplicateRow = drawingViewViewModelBase.StateData.GetRowByIndex(duplicateRowIndex);

            // Mirrors InsertEmptyRowAbove except for the direction: the empty row goes below the
            // target row.
            var insertRowParam = new InsertRowParameter
            {
                CopyMode = CopyModeKind.None,
                DeselectNewRows = true,
                InsertCount = 1,
                InsertDirection = InsertDirectionVerticalKind.Below,
                InsertMode = InsertModeKind.Empty,
                TargetRow = duplicateRow
            };

            StateDataBusinessHelper.InsertRowWithParameter(drawingViewViewModelBase, insertRowParam);
        }

        /// <summary>
        /// The rearrange visual rows.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing view view model base.
        /// </param>
        /// <param name="group">
        /// The group.
        /// </param>
        internal static void RearrangeVisualRows(DrawingViewViewModelBase drawingViewViewModelBase, bool group)
        {
            var state = drawingViewViewModelBase.StateData;
            switch (state.StateKind)
            {
                case StateKind.ColorArrangement:
                // case StateKind.JacquardEditor: (other version)
                // case StateKind.Jacquard: (other version)
                    return;
            }

            // Without any selected row there is no range, so nothing happens.
            if (!state.Rows.Any(d => d.IsRowSelected))
            {
                return;
            }

            var firstRow = state.Rows.FirstOrDefault(d => d.IsRowSelected);
            var lastRow = state.Rows.LastOrDefault(d => d.IsRowSelected);

            if (lastRow == null || firstRow == null)
            {
                return;
            }

            // The range runs from the first to the last selected row by RowIndex. Unselected rows
            // in between are included.
            var firstRowIndex = firstRow.RowIndex;
            var lastRowIndex = lastRow.RowIndex;

            // to group we need to group with the first Design row before it, in case it belongs to a group
            if (firstRowIndex > 0 && state.GetRowByIndex(firstRowIndex).VisualRowNumber == state.GetRowByIndex(firstRowIndex - 1).VisualRowNumber)
            {
                if (state.GetRowByIndex(firstRowIndex - 1).IsDesignRow)
                {
                    firstRowIndex--;
                }
            }

            if (drawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel is IVmfKnittingElementViewOptionsViewModel vmfRasterViewOptionsBaseViewModel)
            {
                if (vmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive)
                {
                    // With an active filter, selected rows whose visual numbers jump by more than
                    // 1 have hidden rows between them. Example: selected rows numbered 3, 4 and 6
                    // show a gap of 2, so a message box appears and nothing is grouped.
                    var prevVisualRowNumber = state.GetRowByIndex(firstRowIndex).VisualRowNumber;
                    var hasGap = false;
                    for (var i = firstRowIndex; i <= lastRowIndex; i++)
                    {
                        var row = state.GetRowByIndex(i);
                        if (row.IsRowSelected)
                        {
                            if (row.VisualRowNumber - prevVisualRowNumber > 1)
                            {
                                hasGap = true;
                                break;
                            }
                            else
                            {
                                prevVisualRowNumber = row.VisualRowNumber;
                            }
                        }
                    }

                    if (hasGap)
                    {
                        // Reihen, die durch Expanded/Collapsed/Smoothed/Hidden rows nicht sichtbar sind, dürfen beim Gruppieren nicht berücksichtigt werden.
                        PhxMessageBox.Show(TranslationManager.Translation["GroupingRows_Message_WithActiveFilterOnlyRelatedVisualRowsCanBeGrouped"].ToString());
                        return;
                    }
                }
            }

            // This range check guards the GroupingRows call after the adjustments above.
            if (firstRowIndex > lastRowIndex || firstRowIndex < 0 || lastRowIndex >= state.NrOfRows)
            {
                return;
            }

            // Grouping and ungrouping each run in a WeakTransactionUnit with their own transaction
            // id in the view's group.
            using (new WeakTransactionUnit(group ? TransactionId.GroupRow : TransactionId.UngroupRow, drawingViewViewModelBase.TransactionGroupId))
            {
                // Only module views can ask for control data to be determined. Every other view
                // passes false.
                var determineControlData = (drawingViewViewModelBase as ModuleViewViewModel)?.IsDetermineControlDataToDesignRow ?? false;
                GroupingRows(group, firstRowIndex, lastRowIndex, state, determineControlData);
            }
        }

        /// <summary>
        /// Inserts rows relative to the target row of the given parameter.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The drawing view view model base.
        /// </param>
        /// <param name="insertRowParam">
        /// The insert row param.
        /// </param>
        private static void InsertRowWithParameter(DrawingViewViewModelBase drawingViewViewModelBase, InsertRowParameter insertRowParam)
        {
            if (drawingViewViewModelBase is ModuleViewViewModel moduleViewModel)
            {
                // The same technic-row guard as in DuplicateRowSelectionCommandExecute: the
                // message is set, the rows are shown, and nothing is inserted.
                if (!moduleViewModel.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows)
                {
                    moduleViewModel.ErrorMessage = TranslationManager.Translation["RasterView_ErrorMessage_InsertRowOnlyAtVisibleTechicRows"].ToString();
                    moduleViewModel.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = true;
                    return;
                }
            }

            var state = drawingViewViewModelBase.StateData;
            // The visible rows are captured first, because the drawing-attribute start index is
            // taken from the target row's position among them.
            var rows = drawingViewViewModelBase.VisibleRowsInExecutionArea.ToArray();

            using (new TransactionUnit(TransactionId.InsertRow, true, drawingViewViewModelBase.TransactionGroupId))
            {
                var targetRow = insertRowParam.TargetRow;
                var insertCount = insertRowParam.InsertCount;
                var insertAbove = insertRowParam.IsInsertAbove;
                var insertBelow = insertRowParam.IsInsertBelow;
                var deselectNewRows = insertRowParam.DeselectNewRows;
                var doCopyNeedleData = insertRowParam.DoCopyNeedleData;
                var doCopyControlData = insertRowParam.DoCopyControlData;
                var drawingAttributes = insertRowParam.DrawingAttributes;
                var copyDrawingAttributes = insertRowParam.IsInsertModeDrawingAttributes && drawingAttributes != null;
                var insertEmptyRows = insertRowParam.InsertMode == InsertModeKind.Empty;

                // In drawing-attribute mode the count is multiplied by the element's height:
                // NrOfRows of a pattern element, or NrOfDesignRows of the active module, or 0 when
                // there is none. Copying of both needle and control data is turned off.
                if (copyDrawingAttributes)
                {
                    drawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var sourceObject);
                    drawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out var destObject);

                    if (destObject is IDrawingAttribute.IDrawingAttributePatternElement destPattern)
                    {
                        insertCount *= destPattern.SourcePatternElementData.StateData.NrOfRows;
                    }
                    else if (sourceObject is IDrawingAttribute.IDrawingAttributeKnittingElement sourceKe)
                    {
                        insertCount *= sourceKe.ModuleRegionHost.GetActiveRegionizedModule()?.StateData.NrOfDesignRows ?? 0;
                    }

                    doCopyNeedleData = false;
                    doCopyControlData = false;
                }

                // index is the target row's position among the visible rows, or -1 when it is not
                // visible. It is used only to place the drawing attributes.
                var index = Array.IndexOf(rows, targetRow);
                var targetRowIndex = targetRow.RowIndex;

                // InsertRows returns the rows it created, and the flag and selection updates below
                // act on exactly those rows.
                var insertedRows = state.InsertRows(targetRowIndex, insertCount, insertAbove, doCopyNeedleData, doCopyControlData);

                if (false /* state.StateKind == StateKind.DesignInformation (other version) */)
                {
                    if (insertRowParam.InsertMode != InsertModeKind.Duplicate)
                    {
                        insertedRows.ForEach(d => d.IsDesignRow = false);
                    }
                    else
                    {
                        insertedRows.ForEach(d => d.IsDesignRow = targetRow.IsDesignRow);
                    }
                }
                else
                {
                    // New rows take the target row's design-row flag, so an insert next to a
                    // design row creates design rows.
                    insertedRows.ForEach(d => d.IsDesignRow = targetRow.IsDesignRow);
                }

                var finishingStateBase = (state as IDesignStateData)?.FinishingState;
                if (finishingStateBase != null)
                {
                    // Finishing-state rows are moved to match the inserted rows, using the same
                    // target index, count and direction as the insert.
                    DependencyInjectionFactory.GetInstance<IFinishingStateBusiness>().MoveRowsInFinishingStateAfterInsertOfRows(finishingStateBase, targetRowIndex, insertCount, insertAbove);
                }

                if (deselectNewRows)
                {
                    insertedRows.ForEach(d => d.IsRowSelected = false);
                }

                if (copyDrawingAttributes)
                {
                    var regionHeight = insertedRows.Length;

                    if (drawingAttributes.Any())
                    {
                        // The start of the search window depends on the direction. Example: target
                        // at visible index 4 with 3 new rows gives 5 to 7 for an insert above and
                        // 4 to 6 for an insert below.
                        var rowStartIndex = 0;

                        if (insertAbove)
                        {
                            rowStartIndex = index + 1;
                        }
                        else if (insertBelow)
                        {
                            rowStartIndex = index;
                        }

                        var rowEndIndex = rowStartIndex + regionHeight - 1;

                        var searchTerm = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRowsByIndex(rowStartIndex, rowEndIndex);
                        var parser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();
                        parser.SourceRows = state.Rows.ToArray();
                        // The grasper sits at column 0 of the first row in the window, and the
                        // search result masks exactly those rows.
                        var position = new Position<int>(0, rowStartIndex);
                        var searchResult = parser.SearchNd(searchTerm);

                        InsertDrawingAttributesManually(drawingViewViewModelBase, position, searchResult);
                    }
                }
                else if (false /* state.StateKind == StateKind.Ari (other version) */)
                {
                    insertedRows.ForEach(d => SetDontCare(d, 0, d.State.NrOfNeedles));
                }

                if (state is IColorArrangementStateData colorArrangementStateData)
                {
                    // Color arrangement rows that carry no copied data get their symbols here,
                    // which applies to empty inserts and to drawing-attribute inserts without
                    // attributes.
                    if (insertEmptyRows || (copyDrawingAttributes && !drawingAttributes.Any()))
                    {
                        var segment = DependencyInjectionFactory.GetInstance<ICASegments>();
                        segment.Init(colorArrangementStateData.ColorArrangement);

                        var completeColorColumns = segment.GetCompleteColorColumnInfos();

                        foreach (var row in insertedRows)
                        {
                            var knockUpFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var knockUpRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            var symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                            for (var i = 0; i < colorArrangementStateData.NrOfNeedles; i++)
                            {
                                // In color arrangement states, column 0 and the complete color
                                // columns get AddedExtra, and all other columns get the reference
                                // symbol (the NoTransfer knock-up is another version's).
                                if (i == 0 || completeColorColumns[i])
                                {
                                    // other version: knockUpFront[i] = NeedleActionId.NoTransfer; (no such action here)
                                    // other version: knockUpRear[i] = NeedleActionId.NoTransfer; (no such action here)
                                    symbolId[i] = SymbolId.AddedExtra;
                                }
                                else
                                {
                                    // other version: knockUpFront[i] = NeedleActionId.NoTransfer; (no such action here)
                                    // other version: knockUpRear[i] = NeedleActionId.NoTransfer; (no such action here)
                                    symbolId[i] = SymbolId.ReferenceSymbol;
                                }
                            }

                            // Only arrays whose IsModified flag is set are written back to the
                            // row.
                            if (knockUpFront.IsModified)
                            {
                                row.Set(NeedleDataKind.NeedleActionFront, knockUpFront);
                            }
                            if (knockUpRear.IsModified)
                            {
                                row.Set(NeedleDataKind.NeedleActionRear, knockUpRear);
                            }
                            if (symbolId.IsModified)
                            {
                                row.Set(NeedleDataKind.SymbolId, symbolId);
                            }
                        }
                    }
                }

                // Net and stripe twill jacquards are rechecked after every row insert.
                DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(state, true);

                // Module views re-determine their design symbols after the insert. The view's own
                // flag decides whether control data is determined as well.
                if (drawingViewViewModelBase is ModuleViewViewModel moduleViewViewModel)
                {
                    var determinator = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();

                    if (state is IModuleStateData moduleState)
                    {
                        determinator.Module = moduleState.Module;
                        determinator.Determine(false, moduleViewViewModel.IsDetermineControlDataToDesignRow);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the front and rear needle actions to DontCare for count columns from startIndex,
        /// and writes both arrays back to the row.
        /// </summary>
        private static void SetDontCare(IRowData row, int startIndex, int count)
        {
            var knockUpFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var knockUpRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            for (var i = startIndex; i < startIndex + count; i++)
            {
                knockUpFront[i] = NeedleActionId.DontCare;
                knockUpRear[i] = NeedleActionId.DontCare;
            }

            row.Set(NeedleDataKind.NeedleActionFront, knockUpFront);
            row.Set(NeedleDataKind.NeedleActionRear, knockUpRear);
        }

        /// <summary>
        /// Splits the selected rows into runs in which the RowNumber rises by exactly 1 between
        /// neighbours in array order. Example: selected numbers 2, 3, 4, 7 and 8 give [[2, 3, 4],
        /// [7, 8]]. A null array or one without a selection gives an empty result, and descending
        /// input yields one-row runs.
        /// </summary>
        internal static IRowData[][] GetSelectedRowRanges(IRowData[] rows)
        {
            if (rows == null || !rows.Any(d => d.IsRowSelected))
            {
                return new IRowData[0][];
            }

            var selectedRows = rows.Where(d => d.IsRowSelected).ToArray();
            var rowRanges = new List<IRowData>() { selectedRows[0] };
            var allRowRanges = new List<IRowData[]>();
            for (var i = 1; i < selectedRows.Length; i++)
            {
                if (selectedRows[i - 1].RowNumber == selectedRows[i].RowNumber - 1)
                {
                    rowRanges.Add(selectedRows[i]);
                }
                else
                {
                    // A break in the numbering closes the current run and starts a new one with
                    // the current row.
                    allRowRanges.Add(rowRanges.ToArray());
                    rowRanges = new List<IRowData> { selectedRows[i] };
                }
            }

            // The last open run is added after the loop, because the loop only closes a run when
            // it finds a break.
            allRowRanges.Add(rowRanges.ToArray());
            return allRowRanges.ToArray();
        }

        /// <summary>
        /// Works like GetSelectedRowRanges but on ColumnNumber. Example: selected columns 1, 2 and
        /// 5 give [[1, 2], [5]]. A null array or one without a selection returns an empty jagged
        /// array.
        /// </summary>
        internal static IColumnData[][] GetSelectedColumnRanges(IColumnData[] columns)
        {
            if (columns == null || !columns.Any(d => d.IsColumnSelected))
            {
                return new IColumnData[0][];
            }

            var selectedColumns = columns.Where(d => d.IsColumnSelected).ToArray();
            var columnRanges = new List<IColumnData>() { selectedColumns[0] };
            var allColumnRanges = new List<IColumnData[]>();
            for (var i = 1; i < selectedColumns.Length; i++)
            {
                if (selectedColumns[i - 1].ColumnNumber == selectedColumns[i].ColumnNumber - 1)
                {
                    columnRanges.Add(selectedColumns[i]);
                }
                else
                {
                    allColumnRanges.Add(columnRanges.ToArray());
                    columnRanges = new List<IColumnData> { selectedColumns[i] };
                }
            }

            // The last open column run is added here, because the loop only closes a run when it
            // finds a break.
            allColumnRanges.Add(columnRanges.ToArray());
            return allColumnRanges.ToArray();
        }
        #endregion row

        #endregion insert

        #endregion methods
    }
}
