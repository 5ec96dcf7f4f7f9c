/*
 * Rewrites the needle and control data of one row range of a pattern for the 1x1 and all-needles
 * techniques. The row range (firstRowOfRegion to lastRowOfRegion) and the inner column bounds come
 * from instance fields, so they must be set before these methods run. Each edit reads a writeable
 * needle or control array from a row, changes it, and stores it back with Set. ClearKeData
 * collects its problems in errorMessages, and Check1x1ToAllNeedlesInternal adds to that list and
 * publishes it when the user declines to continue. CreateAndReplaceColorArrangements builds
 * stretched or compressed copies of color arrangements through CreateStretchedColorArrangement and
 * points the rows' CA control data at the copies.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Phx.Components.Business.Localizing;
    using Phx.Components.Business.Messages;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.Dialogs.Common;
    // using Phx.Components.UI.Dialogs.WpfDialogs; (declared nowhere; the message box is PhxMessageBox of UI.Dialogs.Common)
    using Phx.Extensions;
    using Phx.Translation;

    /// <summary>
    /// Class Technic1x1.
    /// </summary>
    internal partial class Technic1x1 : ITechnic1x1
    {
        /// <summary>
        /// Clears the ke data.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="info">The information.</param>
        private void ClearKeData(IStateDataBase state, KeInfo info)
        {
            // Collects each (column index, row index) cell whose KE data is wiped, so the cleared
            // area can be reported after the loop.
            HashSet<Position<int>> noKeRegion = new HashSet<Position<int>>();
            // Both region bounds are inclusive, so a region whose first and last row are equal
            // still clears one row.
            foreach (var rowEntry in state.Rows.Where(entry => entry.RowIndex >= this.firstRowOfRegion && entry.RowIndex <= this.lastRowOfRegion))
            {
                // All fourteen needle arrays are fetched up front so one pass over the columns can
                // reset every field of a matching needle together.
                var needleDataStates = rowEntry.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

                var needleDataKeOffsetY = rowEntry.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                var needleDataKeOffsetX = rowEntry.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                var needleDataKeKey = rowEntry.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                var needleDataColorFront = rowEntry.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var needleDataColorRear = rowEntry.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var needleDataStitchFront = rowEntry.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                var needleDataStitchRear = rowEntry.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                var needleDataStitchSecondFront = rowEntry.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                var needleDataStitchSecondRear = rowEntry.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();

                var needleDataActionFront = rowEntry.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var needleDataActionRear = rowEntry.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                var needleDataFrontSystemModification = rowEntry.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                var needleDataRearSystemModification = rowEntry.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

                // Scans from the first inner column up to NrOfNeedles - 2, because the bound is
                // strict and one less than the needle count.
                for (int i = this.firstColumnInside; i < state.NrOfNeedles - 1; i++)
                {
                    // Only the Key part of the KE key is compared, so a needle matches on that
                    // value alone.
                    if (needleDataKeKey[i].Key == info.key.Key)
                    {
                        // Resets symbol, colors, KE key and offsets, stitch lengths, needle
                        // actions and system modifications together, leaving the needle with no KE
                        // data.
                        needleDataStates[i] = 0;
                        needleDataColorFront[i] = (Key16)0;
                        needleDataColorRear[i] = (Key16)0;
                        needleDataKeKey[i] = KeKey16.Empty;
                        needleDataKeOffsetX[i] = 0;
                        needleDataKeOffsetY[i] = 0;
                        needleDataStitchFront[i] = (Key16)0;
                        needleDataStitchRear[i] = (Key16)0;
                        needleDataStitchSecondFront[i] = 0;
                        needleDataStitchSecondRear[i] = 0;
                        needleDataActionFront[i] = 0;
                        needleDataActionRear[i] = 0;
                        needleDataFrontSystemModification[i] = default;
                        needleDataRearSystemModification[i] = default;

                        // X is the column index and Y the row index; the HashSet drops any repeat
                        // of the same cell.
                        var nde = new Position<int>(i, rowEntry.RowIndex);

                        noKeRegion.Add(nde);
                    }
                }

                // Every row in the region is written back, including rows where no needle matched.
                rowEntry.Set(NeedleDataKind.SymbolId, needleDataStates);
                rowEntry.Set(NeedleDataKind.KeKey, needleDataKeKey);
                rowEntry.Set(NeedleDataKind.KeOffsetX, needleDataKeOffsetX);
                rowEntry.Set(NeedleDataKind.KeOffsetY, needleDataKeOffsetY);
                rowEntry.Set(NeedleDataKind.ColorIndexFront, needleDataColorFront);
                rowEntry.Set(NeedleDataKind.ColorIndexRear, needleDataColorRear);
                rowEntry.Set(NeedleDataKind.StitchLengthIndexFront, needleDataStitchFront);
                rowEntry.Set(NeedleDataKind.StitchLengthIndexRear, needleDataStitchRear);
                rowEntry.Set(NeedleDataKind.StitchLengthSecondFront, needleDataStitchSecondFront);
                rowEntry.Set(NeedleDataKind.StitchLengthSecondRear, needleDataStitchSecondRear);

                rowEntry.Set(NeedleDataKind.NeedleActionFront, needleDataActionFront);
                rowEntry.Set(NeedleDataKind.NeedleActionRear, needleDataActionRear);
                rowEntry.Set(NeedleDataKind.SystemModificationFront, needleDataFrontSystemModification);
                rowEntry.Set(NeedleDataKind.SystemModificationRear, needleDataRearSystemModification);
            }

            // An error is raised only when at least one needle was cleared.
            if (noKeRegion.Any())
            {
                List<string> ranges = new();
                List<(uint? columnId, uint rowId, ControlDataKind? kind)> column_rows = new();
                // MakeRanges fills the text ranges and the column/row ids from the cleared cells,
                // for use by the message.
                this.MakeRanges(state, noKeRegion, ranges, column_rows);

                // The module title is looked up by the unflagged KE key; if no host is found the
                // title is null and the quoted text becomes two bare quotes.
                var moduleTitle = this.patternProjectData.ModuleCollection.GetModuleRegionHost(info.key.UnFlaggedKey)?.Module.MetaData.Name;

                var moduleTitleInQuotationMark = $"'{moduleTitle}'";
                // Dynamic1x1 and Norm1x1 target regions get the 1x1 message; every other region
                // kind gets the all-needles message.
                if (info.regionKindNew == ModuleRegionKind.Dynamic1x1
                    || info.regionKindNew == ModuleRegionKind.Norm1x1)
                {
                    this.errorMessages.Add(new OXO_NoKeRegion1x1Message(moduleTitleInQuotationMark, this.designState, ranges, column_rows));
                }
                else
                {
                    this.errorMessages.Add(new OXO_NoKeRegionAllNeedlesMessage(moduleTitleInQuotationMark, this.designState, ranges, column_rows));
                }
            }
        }

        /// <summary>
        /// Replaces the data.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="jacTableKey">The jac table key.</param>
        private void ReplaceJacquardData(IDesignStateData state, Key16 jacTableKey)
        {
            // The table entry is read first; its key is what every matching needle is rewritten
            // to.
            var tableJacquardItem = state.PatternProject.TableJacquard[jacTableKey];

            HashSet<Key16> jacKeysToCheck = new HashSet<Key16>();
            foreach (var entry in state.Rows.Where(entry => entry.RowIndex >= this.firstRowOfRegion && entry.RowIndex <= this.lastRowOfRegion))
            {
                // Jacquard keys are scanned over the full row length, not only the inner columns.
                var needleData = entry.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                needleData.Occurrences.ForEach(a => jacKeysToCheck.Add(a.UnFlaggedKey));

                for (int i = 0; i < needleData.Length; i++)
                {
                    // The flag is stripped before comparing, so a needle matches whether or not
                    // its key is flagged.
                    if (needleData[i].UnFlaggedKey.Key == jacTableKey.Key)
                    {
                        // Keeps the needle's net-needle flag while swapping in the table entry's
                        // key.
                        needleData[i] = new JKey16(tableJacquardItem.Key.Key, needleData[i].IsNetNeedle);
                    }
                }

                // The edited jacquard array is stored back on the row.
                entry.Set(NeedleDataKind.JacquardKey, needleData);
            }

            // Init must run on the state before UpdateJacquardInPattern, which then refreshes the
            // pattern's jacquard for the table entry.
            ICreateDesignJacquard createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
            createDesignJacquard.Init(state);

            createDesignJacquard.UpdateJacquardInPattern(tableJacquardItem.Key);
        }

        /// <summary>
        /// Check1x1 ToAll Needles internal.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="firstRowIndex">First index of the row.</param>
        /// <param name="lastRowIndex">Last index of the row.</param>
        /// <param name="stretchFactor">The stretch factor.</param>
        /// <returns><c>true</c> if [Check1x1 ToAll Needles] [the specified pattern project]; otherwise, <c>false</c>.</returns>
        private bool Check1x1ToAllNeedlesInternal(IStateDataBase state, int firstRowIndex, int lastRowIndex, int stretchFactor)
        {
            bool result = true;

            // Only a negative stretch factor is checked; zero or positive returns true at once
            // without looking at any row.
            if (stretchFactor >= 0)
            {
                return result;
            }

            List<string> eventLogEntry = new();
            List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> column_rows = new();

            ISearchQueryBuilder searchQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
            int firstOkColumnIndex = -1;

            // Uses the row bounds passed in, not the region fields the other methods use.
            foreach (var rowEntry in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
            {
                var needleDataActionFront = rowEntry.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var needleDataActionRear = rowEntry.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                // Unlike ClearKeData, this loop includes the last inner column.
                for (int i = this.firstColumnInside; i <= this.lastColumnInside; i++)
                {
                    // Only odd columns are checked, and only when neither side is Independent; for
                    // example column 4 is skipped whatever its actions are.
                    if (needleDataActionFront[i] != NeedleActionId.Independent &&
                        needleDataActionRear[i] != NeedleActionId.Independent &&
                        (i & 1) != 0)
                    {
                        // A side fails when its action is non-zero and is not KnitForward,
                        // HoldBack or Transfer; for example front KnitForward with rear Transfer
                        // passes, and one failing side is enough.
                        if ((needleDataActionFront[i] != 0 && needleDataActionFront[i] != NeedleActionId.KnitForward && needleDataActionFront[i] != NeedleActionId.HoldBack && needleDataActionFront[i] != NeedleActionId.Transfer) ||
                            (needleDataActionRear[i] != 0 && needleDataActionRear[i] != NeedleActionId.KnitForward && needleDataActionRear[i] != NeedleActionId.HoldBack && needleDataActionRear[i] != NeedleActionId.Transfer))
                        {
                            // Each failing cell adds both a column/row id entry and a search
                            // pointer string, so the two lists stay the same length.
                            column_rows.Add((state.GetColumnByIndex(i).ColumnId, rowEntry.RowId, null));
                            string searchPointerString = searchQueryBuilder.SearchPointById(state.GetColumnByIndex(i).ColumnId, rowEntry.RowId);
                            eventLogEntry.Add(searchPointerString);

                            if (firstOkColumnIndex == -1)
                            {
                                firstOkColumnIndex = i;
                                var rowId = rowEntry.RowIndex;
                            }

                            // The result turns false exactly when an entry is added, so the later
                            // check on eventLogEntry agrees with it.
                            result = false;
                        }
                    }
                }
            }

            // The user is asked whether to go on anyway; Yes turns the result back to true and no
            // error is recorded.
            if (!result && eventLogEntry.Any())
            {
                var messageBoxResult = PhxMessageBox.Show(TranslationManager.Translation["OXO_MessageBoxDescription_Check1x1ToAllNeedles"].ToString(), TranslationManager.Translation["OXO_MessageBoxTitle_Check1x1ToAllNeedles"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    result = true;
                }
                else
                {
                    // On No, the failing cells go into a message and all collected errors are
                    // published at once, and false is returned.
                    this.errorMessages.Add(new OXO_Check1x1ToAllNeedlesMessage(state, eventLogEntry, column_rows));
                    this.PublishErrors();
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the float of technic.
        /// </summary>
        /// <param name="insertedRows">The inserted rows.</param>
        private static void SetFloatFor1x1(IRowData[] insertedRows)
        {
            // Writes a fixed 1x1 layout into each inserted row: every odd needle knits forward on
            // the front and transfers on the rear.
            foreach (var rowData in insertedRows)
            {
                var needleDataActionFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var needleDataActionRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                for (int i = 0; i < needleDataActionFront.Length; i++)
                {
                    // Even needles keep whatever actions they already had; only indices 1, 3, 5
                    // and so on are overwritten.
                    if (i % 2 == 1)
                    {
                        needleDataActionFront[i] = NeedleActionId.KnitForward;
                        needleDataActionRear[i] = NeedleActionId.Transfer;
                    }
                }

                rowData.Set(NeedleDataKind.NeedleActionFront, needleDataActionFront);
                rowData.Set(NeedleDataKind.NeedleActionRear, needleDataActionRear);
            }
        }

        /// <summary>
        /// Creates the and replace color arrangements.
        /// </summary>
        /// <param name="stretchFactor">The stretch factor.</param>
        /// <param name="caList">The ca list.</param>
        private void CreateAndReplaceColorArrangements(int stretchFactor, List<Key16> caList)
        {
            // Maps each original color arrangement key to the key of its new stretched or
            // compressed copy.
            Dictionary<Key16, Key16> colorArrangements = new Dictionary<Key16, Key16>();

            // A key that is not found in the collection, or whose copy yields an empty key, is
            // left out of the map, so rows using it keep their old arrangement.
            foreach (var entry in caList)
            {
                IColorArrangementData origObj = this.patternProjectData.ColorArrangementCollection.GetColorArrangement(entry);

                if (origObj != null)
                {
                    Key16 key = this.CreateStretchedColorArrangement(origObj, stretchFactor);
                    if (key.Key != Key16.Empty.Key)
                    {
                        // If the same key appears twice in caList and both produce copies,
                        // Dictionary.Add throws on the second one.
                        colorArrangements.Add(entry, key);
                    }
                }
            }

            // Every row in the region whose CA key has a mapped copy is switched to the copy's
            // key.
            foreach (var entry in this.designState.Rows.Where(entry => entry.RowIndex >= this.firstRowOfRegion && entry.RowIndex <= this.lastRowOfRegion))
            {
                var caColorRowControlData = entry.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();
                bool replaced = false;
                // Rows without a CA key, or with a key not in the map, are left as they are.
                if (caColorRowControlData.Key.HasValue)
                {
                    if (colorArrangements.ContainsKey(caColorRowControlData.Key.Value))
                    {
                        caColorRowControlData.SetKey(colorArrangements[caColorRowControlData.Key.Value]);
                        replaced = true;
                    }
                }

                // The control data is written back only when its key actually changed.
                if (replaced)
                {
                    entry.Set(ControlDataKind.CA, caColorRowControlData);
                }
            }
        }

        /// <summary>
        /// Creates the stretched color arrangement.
        /// </summary>
        /// <param name="caData">The color arrangement data.</param>
        /// <param name="stretchFactor">The stretch factor.</param>
        /// <returns>Key16.</returns>
        private Key16 CreateStretchedColorArrangement(IColorArrangementData caData, int stretchFactor)
        {
            // Works on a clone and calls ChangeIdentity on it, so the original arrangement passed
            // in is never edited.
            IColorArrangementData copy = caData.PhxClone();
            copy.ChangeIdentity(true);

            // Only a positive factor stretches; zero and negative factors both compress.
            if (stretchFactor > 0)
            {
                StretchCa(copy, stretchFactor);

                // For example "Base" becomes "Base_1x1".
                copy.MetaData.Name += "_1x1";
            }
            else
            {
                CompressCa(copy);

                // Drops a trailing four-character "_1x1" before adding the new suffix, so
                // "Base_1x1" becomes "Base_All Needles" and "Base" also becomes "Base_All
                // Needles".
                if (copy.MetaData.Name.EndsWith("_1x1"))
                {
                    copy.MetaData.Name = copy.MetaData.Name.Remove(copy.MetaData.Name.Length - 4);
                }

                copy.MetaData.Name += "_All Needles";
            }

            ILocalizer colorArrangementLocalizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // The localizer receives the copy and the project's color arrangement collection, and
            // returns the arrangement to use through outCa.
            colorArrangementLocalizer.LocalizeColorArrangement(copy, this.patternProjectData.ColorArrangementCollection, out var outCa, true);

            // A null result or an empty key gives Key16.Empty, which
            // CreateAndReplaceColorArrangements treats as no replacement.
            if (outCa != null && outCa.Key.Key != Key16.Empty.Key)
            {
                return outCa.Key;
            }
            else
            {
                return Key16.Empty;
            }
        }
    }
}
