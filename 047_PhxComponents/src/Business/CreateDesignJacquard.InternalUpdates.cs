/*
 * Redraws a jacquard after one of its table items changes, merges messages into the state,
 * refreshes shaping data that refers to the current pattern element, renumbers the jacquard table
 * and analyses working-area rows into colour ranges. The class fields boundingRect, workingArea,
 * tableJacquard, isUpdated, messages, jacInfoOfRow and jacInfoAll carry state between these
 * methods. CreateJacquardSuited runs ComputeColorChangePos on every row of boundingRect, so
 * jacInfoAll holds the valid entries of all rows before CreateSuitedJacquardOfRanges is called.
 * UpdateJacquardInternal snapshots the user's selection and jacquard key data, redraws, and then
 * writes that snapshot back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Extensions;

namespace Phx.Components.Business
{
    #region Internal types

    internal partial class CreateDesignJacquard : ICreateDesignJacquard
    {
        #region Public methods
        /// <summary>
        /// Rebuilds the jacquard area from every sub key of changedItem below the next free one and
        /// redraws it, keeping the user's selection and the per-row jacquard key data as they were
        /// before the redraw.
        /// </summary>
        private void UpdateJacquardInternal(ITableItemRefJacquard changedItem,
            JacquardUseColors? newColorUsage = null)
        {
            // isUpdated stays set while the area is rebuilt and drawn and is cleared at the end of
            // the normal path.
            isUpdated = true;
            // When ComputeOffset fails, nothing is drawn and selection and needle data are left
            // untouched.
            if (!ComputeOffset())
            {
                return;
            }

            if (newColorUsage != null)
            {
                if (false /* other version: newColorUsage.Value == JacquardUseColors.AllActive */)
                {
                    isUpdated = false;
                }
                if (false /* other version: newColorUsage.Value == JacquardUseColors.AllPaletteColors */)
                {
                    isUpdated = false;
                }
            }

            var selectedColumns = new List<int>();
            var selectedRows = new List<int>();
            var selectedJacEntries = new List<(int row, INeedleDataBaseRw jac)>();
            // When nothing is selected, the three lists stay empty.
            var hasSelection = State.IsSelected;
            if (hasSelection)  // über den ganzen Datenbereich
            {
                // ColumnNumber is one higher than the index that GetColumnByIndex takes, so one is
                // subtracted here so the flags can be restored later.
                selectedColumns = State.Columns
                    .Where(col => col.IsColumnSelected).Select(col => col.ColumnNumber - 1).ToList();
                selectedRows = State.Rows
                    .Where(row => row.IsRowSelected).Select(row => row.RowIndex).ToList();
                // The jacquard key data is taken from every row that has it, not only from
                // selected rows, because the redraw below can change it in any row.
                selectedJacEntries =
                    State.Rows
                    .Where(row => row.UsedNeedleData.Contains(NeedleDataKind.JacquardKey))
                    .Select(row2 => (row2.RowIndex, row2.GetOrDefault(NeedleDataKind.JacquardKey).GetWriteable())).ToList();
            }

            var newKeys = new HashSet<Key16>();
            // The next free sub key is split into its main number and sub index. For example, a
            // sub index of 3 yields keys with sub indices 0, 1 and 2, which are all the sub keys
            // already in use under this main number.
            JacquardTableKeyExtension.GetJacquardMainAndSubNumber(
                tableJacquard.GetNextFreeSubKey(changedItem.Key),
                out var mainNumber,
                out var subSortIndex);
            for (ushort i = 0; i < subSortIndex; i++)
            {
                newKeys.Add(JacquardTableKeyExtension.CreateJacquardKey(changedItem.Key, mainNumber, i));
            }
            SetJacquardAreaFromJacquards(newKeys);

            DrawJacquardToWorkingAreaInternal(changedItem, false);

            isUpdated = false;

            if (hasSelection)
            {
                // All flags are cleared first so that the selection ends up exactly matching the
                // snapshot, whatever the redraw selected.
                State.Rows.ForEach(row => { row.IsRowSelected = false; });
                selectedRows.ForEach(
                    row => { State.GetRowByIndex(row).IsRowSelected = true; });
                State.Columns.ForEach(col => { col.IsColumnSelected = false; });
                selectedColumns.ForEach(
                    col => { State.GetColumnByIndex(col).IsColumnSelected = true; });
                var nrOfNeedles = State.NrOfNeedles;
                // Rows that had no jacquard key data before the redraw get that data cleared
                // across all needles, so the redraw leaves no new keys in them.
                var restRows = State.Rows
                    .Select(row => row.RowIndex)
                    .Except(selectedJacEntries.Select(row => row.row)).ToList();
                restRows.ForEach(
                    rowIndex => State.GetRowByIndex(rowIndex).ClearNeedles(0, nrOfNeedles, false, new[] { NeedleDataKind.JacquardKey }));

                // Rows that had jacquard key data get their snapshot written back over whatever
                // the redraw put there.
                selectedJacEntries.ForEach(tuple => State.GetRowByIndex(tuple.row).Set(NeedleDataKind.JacquardKey, tuple.jac));
            }
            else
            {
                State.ClearSelection();
            }
        }

        /// <summary>
        /// Appends the Data of every pending entry in messages to the state's evidence messages,
        /// and writes the array back only when it changed.
        /// </summary>
        private void UpdateMessages(IStateDataBase state)
        {
            var messageData = state.EvidenceMessages.Where(msg => true /* other version: msg.ShortSign != MessageSign.JacLastNeedle */).ToList();
            bool hasChange = state.EvidenceMessages.Length != messageData.Count;
            // Any pending message counts as a change, so the array is replaced whenever messages
            // is not empty.
            if (messages.Any())
            {
                messageData.AddRange(messages.Select(msg => msg.Data));
                hasChange = true;
            }
            if (hasChange)
            {
                state.EvidenceMessages = messageData.ToArray();
            }
        }

        /// <summary>
        /// Runs only when the project has a shape collection. It updates knitting ranges filled by
        /// the current pattern element and re-announces the element on every shape mark that refers
        /// to it.
        /// </summary>
        private void UpdatePatternElementDependentSingleShape(IPatternElementStateData state)
        {
            if (state.PatternProject.ShapeCollection != null)
            {
                var shapeService = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                var vM = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData);
                var tableKnittingRangeViewModel = vM.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
                // The comparison key comes from patternElementData, not from the state argument.
                var idKeyOrId = new UnionKeyOrId(patternElementData.Key);
                foreach (var itemKnittingRange in tableKnittingRangeViewModel.Items)
                {
                    if (itemKnittingRange.FillPatternElementKeyOrId.Equals(idKeyOrId))
                    {
                        // Only the FillPatternElementKeyOrId property is passed, so the business
                        // layer recomputes only what depends on the fill element.
                        shapeService.KnittingRangeBusiness.UpdateKnittingRange(itemKnittingRange, TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId);
                    }
                }

                var shapes = vM.ShapeCollectionViewModel.GetAllSingleShapeViewModels();
                foreach (var singleShapeDataViewModel in shapes)
                {
                    foreach (var item in singleShapeDataViewModel.TableShapeMarkViewModel.Items)
                    {
                        if (item.PatternElement.Equals(idKeyOrId))
                        {
                            // Assigning Guid.Empty first makes the next assignment a real change
                            // of value, even though the mark ends up with the same reference.
                            item.PatternElement = new UnionKeyOrId(Guid.Empty);
                            item.PatternElement = idKeyOrId;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers SortIndex from 1 upward in the current order, keeping gaps out. For example,
        /// 2, 5, 9 become 1, 2, 3.
        /// </summary>
        private void UpdateSortIndexOfJacquardTable()
        {
            // OrderBy sorts the whole table before yielding its first item, so changing SortIndex
            // in the loop does not disturb the order.
            var orderedJac = tableJacquard.OrderBy(item => item.SortIndex);
            ushort i = 1;
            foreach (var item in orderedJac)
            {
                item.SortIndex = i++;
            }
        }
        /// <summary>
        /// Splits the row's set working-area needles inside boundingRect into runs, derives colour
        /// ranges per run from the front colour indices, and adds this row's valid jacquard entries
        /// to jacInfoAll. The returned list is null for a null row or a row with no set needles.
        /// </summary>
        private List<ColorRangeInfo> ComputeColorChangePos(IRowData? row)
        {
            if (row == null)
            {
                return null;
            }

            var colorRanges = new List<ColorRangeInfo>();
            var currentRow = row.RowIndex;
            // The span is inclusive. For example, X 10 and Width 5 scan needles 10 to 14.
            var start = (int)boundingRect.X;
            var end = start + (int)boundingRect.Width - 1;
            var number = 0;
            var isIn = false;
            var selInfo = new ColorRangeInfo() { FromNeedle = start };
            // Each run of set needles gets the next Number. Example with needles 0 to 7 set as 0 1
            // 1 0 0 1 1 1: run 1 to 2 is number 0 and run 5 to 7 is number 1. A run still open at
            // the last needle is closed at end.
            for (var i = start; i <= end; i++)
            {
                if (workingArea[currentRow].Get(i) && !isIn)
                {
                    selInfo.FromNeedle = i;
                    isIn = true;
                    // A run that starts on the last needle is one needle long and must be closed
                    // here, because the loop ends.
                    if (i == end)
                    {
                        selInfo.Number = number;
                        selInfo.ToNeedle = i;
                        colorRanges.Add(selInfo);
                    }
                }
                else if (!workingArea[currentRow].Get(i) & isIn)
                {
                    isIn = false;
                    selInfo.Number = number;
                    selInfo.ToNeedle = i - 1;
                    colorRanges.Add(selInfo);

                    // The new entry gets its FromNeedle when the next run starts.
                    selInfo = new ColorRangeInfo();
                    number++;
                }
                else if (i == end && isIn)
                {
                    isIn = false;
                    selInfo.Number = number;
                    selInfo.ToNeedle = i;
                    colorRanges.Add(selInfo);
                }
            }

            // No run means the row adds nothing to jacInfoAll.
            if (!colorRanges.Any())
            {
                return null;
            }

            var newRanges = new List<ColorRangeInfo>();

            //// Loch im Jacquard?
            row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront /* other version: ColorIndex */).TryGetInternalBuffer(out var colorsRow);
            // colorsRow is indexed by the same needle numbers as the working area.
            foreach (var selectedRange in colorRanges)
            {
                start = selectedRange.FromNeedle;
                end = selectedRange.ToNeedle;

                // When both neighbours of the run share the same non-zero main colour, the run is
                // a hole inside that colour, so the surrounding colour is recorded over the whole
                // run.
                if (start - 1 >= 0 && end + 1 < colorsRow.Length)
                {
                    var colorBefore = new Key16(colorsRow[start - 1].GetColorKeyMainNumber());
                    var colorAfter = new Key16(colorsRow[end + 1].GetColorKeyMainNumber());

                    if (colorBefore.Key > 0 && colorAfter.Key > 0 && colorBefore.Key == colorAfter.Key)
                    {
                        var c = new ColorRangeInfo()
                        {
                            ColorIndex = colorBefore,
                            FromNeedle = selectedRange.FromNeedle,
                            ToNeedle = selectedRange.ToNeedle,
                            Number = selectedRange.Number,
                        };
                        newRanges.Add(c);
                    }
                }
                else if (start == 0 && end == colorsRow.Length - 1) ////everything black?
                {
                    // A run covering the whole row has no neighbours, so its two end needles are
                    // compared instead.
                    var colorBefore = new Key16(colorsRow[start].GetColorKeyMainNumber());
                    var colorAfter = new Key16(colorsRow[end].GetColorKeyMainNumber());
                    if (colorBefore.Key > 0 && colorAfter.Key > 0 && colorBefore.Key == colorAfter.Key)
                    {
                        var c = new ColorRangeInfo()
                        {
                            ColorIndex = new Key16(colorsRow[0].GetColorKeyMainNumber()),
                            FromNeedle = selectedRange.FromNeedle,
                            ToNeedle = selectedRange.ToNeedle,
                            Number = selectedRange.Number,
                        };
                        newRanges.Add(c);
                    }
                }

                // Each non-zero colour in the run gets one range per run Number, from its first to
                // its last needle. For example, colours A A B A on needles 1 to 4 give A 1 to 4
                // and B 3 to 3; the later A is skipped because A already has a range for this
                // Number.
                var colorIndex = (Key16)0;
                for (var i = start; i <= end; i++)
                {
                    var key = new Key16(colorsRow[i].GetColorKeyMainNumber());
                    if (key.Key != colorIndex.Key && key.Key != 0)
                    {
                        colorIndex = key;
                        if (!newRanges.Any(e => e.ColorIndex.Key == colorIndex.Key && e.Number == selectedRange.Number))
                        {
                            var c = new ColorRangeInfo()
                            {
                                ColorIndex = colorIndex,
                                FromNeedle = i,
                            };
                            // Scanning back from the run end finds the colour's last needle, so
                            // the ranges of different colours can overlap.
                            for (var j = end; j >= start; j--)
                            {
                                if (new Key16(colorsRow[j].GetColorKeyMainNumber()).Key == colorIndex.Key)
                                {
                                    c.ToNeedle = j;
                                    c.Number = selectedRange.Number;
                                    newRanges.Add(c);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // jacInfoOfRow is not set in this method; the loops below take its entries as they
            // stand after PerformIntersection.
            PerformIntersection(row, newRanges, colorRanges);

            // Entries with the same needle span are merged. The first one's colours are copied
            // into the other, and the first is marked invalid. Both loops read the same list; an
            // entry already marked invalid takes no colours, so one entry of each span stays
            // valid.
            foreach (var j in jacInfoOfRow)
            {
                foreach (var j2 in jacInfoOfRow)
                {
                    if (j.Equals(j2) || !j2.IsValid)
                    {
                        continue;
                    }

                    if (j2.FromNeedle == j.FromNeedle && j2.ToNeedle == j.ToNeedle)
                    {
                        foreach (var cwr in j.ColorsWithRank)
                        {
                            if (!j2.ColorsWithRank.Contains(cwr))
                            {
                                j2.ColorsWithRank.Add(cwr);
                            }
                        }

                        j.IsValid = false;
                    }
                }
            }

            // An entry with fewer than two colours is not treated as a jacquard, so it is dropped.
            foreach (var j in jacInfoOfRow.Where(e => e.ColorsWithRank.Count <= 1))
            {
                j.IsValid = false;
            }

            foreach (var j in jacInfoOfRow.Where(e => e.IsValid))
            {
                jacInfoAll.Add(j);
            }

            // CreateJacquardSuited ignores this result and uses only what was added to jacInfoAll.
            return newRanges;
        }

        private void CreateJacquardSuited(List<KeTile> tiles, bool? mergeIfPossible)
        {
            // Row bounds are boundingRect truncated to int. For example, Y 10 and Height 3 analyse
            // rows 10, 11 and 12.
            var height = (int)boundingRect.Y + (int)boundingRect.Height;
            for (var row = (int)boundingRect.Y; row < height; row++)
            {
                ComputeColorChangePos(State.GetRowByIndex(row));
            }

            // Runs only after every row has been analysed, so the ranges are built from the
            // entries of the whole rectangle.
            CreateSuitedJacquardOfRanges(tiles, mergeIfPossible);
        }
        #endregion
    }

    #endregion
}
