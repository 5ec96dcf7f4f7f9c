/*
 * Builds and edits single pattern rows in a state's per-needle data for the SPF import.
 * InsertTechnicRow widens the state to enough needles and inserts one row. It fills that row's
 * symbols as a left run, a repeated middle symbol and a right run, and can turn symbols into front
 * and rear needle actions. InsertDebugRow writes a string as symbols into a new row. The three Set
 * helpers overwrite a column range of an existing row. Each method takes writable copies via
 * GetOrDefault(...).GetWriteable(), changes them, and stores them back with Set or SetEx, since
 * edits to the copies alone are not kept.
 */
using System.Linq;
using Dalranix.Helpers;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        #region Technic Row Helpers
        /// <summary>
        /// Inserts one row and returns it. Missing side arrays count as empty, and the middle
        /// symbol fills every needle between the two sides.
        /// </summary>
        private Data.PatternData.State.IRowData InsertTechnicRow(
            Data.PatternData.State.IStateDataBase state,
            int insertRowPos,
            int needleCount,
            Data.PatternData.State.SymbolId[] symbolesLeftSide,
            Data.PatternData.State.SymbolId symbolRepMid = Data.PatternData.State.SymbolId.K /* other version: ImpEx.Fill */,
            Data.PatternData.State.SymbolId[] symbolesRightSide = null,
            int visualRowNumber = -1,
            bool replaceSymbolIdsWitdNeedleActions = true)
        {
            var singleLine = false;
            // Passed to InsertRows as its temp-filling flag; it turns false only for the
            // int.MinValue position below.
            var isTempFillingRow = true;
            if (false /* other version: symbolRepMid == ImpEx.Txt */) {
                singleLine = true;
            }

            // Null sides become empty arrays so the counts and loops below need no null checks.
            symbolesLeftSide = symbolesLeftSide ?? new Data.PatternData.State.SymbolId[0];
            symbolesRightSide = symbolesRightSide ?? new Data.PatternData.State.SymbolId[0];

            // Raises needleCount so both sides fit. For example, needleCount 3 with 2 left and 2
            // right symbols becomes 4, which leaves no middle needles.
            if (needleCount < (symbolesLeftSide.Count() + symbolesRightSide.Count())) {
                needleCount = symbolesLeftSide.Count() + symbolesRightSide.Count();
            }
            // The state only ever grows here; a state wider than needleCount keeps its extra
            // needles.
            if (state.NrOfNeedles < needleCount) {
                state.AddNeedles(needleCount - state.NrOfNeedles);
            }

            // int.MinValue acts as a marker for inserting at position 0 as a non-temp row. Any
            // other negative or too-large position is clamped to the last row index.
            if (insertRowPos == int.MinValue) {
                insertRowPos = 0;
                isTempFillingRow = false;
            }
            else if ((insertRowPos < 0) || (insertRowPos >= state.NrOfRows)) {
                insertRowPos = state.NrOfRows - 1;
            }

            // Only one row is requested, so the first element is the new row.
            var row = state.InsertRows(insertRowPos, 1, isTempFillingRow, false, false).FirstOrDefault();

            var npliSymbolId = row.GetOrDefault<Data.PatternData.State.INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId).GetWriteable();
            var npliNeedleActionFront = row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleActionFront>(Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
            var npliNeedleActionRear = row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleActionRear>(Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();

            var i = 0;
            foreach (var item in symbolesLeftSide) {
                npliSymbolId[i++] = (item);
            }

            // last is the index where the right run starts, counted from needleCount rather than
            // from the array length. For example, needleCount 10 with 2 left and 3 right symbols
            // gives left 0–1, middle 2–6 and right 7–9.
            var last = needleCount - symbolesRightSide.Count();
            for (var j = i; j < last; j++) {
                npliSymbolId[j] = symbolRepMid;
            }

            foreach (var item in symbolesRightSide) {
                npliSymbolId[last++] = item;
            }

            // Conversion always causes the action arrays to be stored below, via singleLine.
            if (replaceSymbolIdsWitdNeedleActions) {
                singleLine = true;
                var actId = Data.PatternData.State.SymbolId.Undefined /* ImpEx.NPOZERO */;
                var actIdFront = Data.PatternData.State.NeedleActionId.Undefined /* ImpEx.NaNone */;
                var actIdRear = Data.PatternData.State.NeedleActionId.Undefined /* ImpEx.NaNone */;

                for (var noNd = 0; noNd < npliSymbolId.Length; noNd++) {
                    // Looks up the converter only when the symbol changes from the previous
                    // needle, so a long run of the middle symbol costs one lookup. noNd == 0
                    // forces the first lookup.
                    if ((noNd == 0) || (npliSymbolId[noNd] != actId)) {
                        actId = npliSymbolId[noNd];
                        Data.PatternData.State.NeedleDataConverter.GetNeedleActionIds(actId, out actIdFront, out actIdRear);
                    }
                    // (another version turned its symbol T into its action NaKm on both beds here.)
                    // other version: if (actId == ImpEx.T) {
                    // other version:     npliNeedleActionFront[noNd] = ImpEx.NaKm;
                    // other version:     npliNeedleActionRear[noNd] = ImpEx.NaKm;
                    // other version:     npliSymbolId[noNd] = Data.PatternData.State.SymbolId.Undefined;
                    // other version:     continue;
                    // other version: }
                    // A symbol that maps to any action is replaced by that action, and its symbol
                    // is cleared. Symbols without an action stay as they are and get NaNone.
                    if ((actIdFront != Data.PatternData.State.NeedleActionId.Undefined) || (actIdRear != Data.PatternData.State.NeedleActionId.Undefined)) {
                        npliNeedleActionFront[noNd] = actIdFront;
                        npliNeedleActionRear[noNd] = actIdRear;
                        npliSymbolId[noNd] = Data.PatternData.State.SymbolId.Undefined;
                        continue;
                    }
                    npliNeedleActionFront[noNd] = actIdFront;
                    npliNeedleActionRear[noNd] = actIdRear;
                }
            }

            // Symbols are always stored, but the action arrays are stored only when singleLine is
            // set. With conversion off, they are left as they were.
            row.SetEx(Data.PatternData.State.NeedleDataKind.SymbolId, npliSymbolId, true);
            if (singleLine) {
                row.Set(Data.PatternData.State.NeedleDataKind.NeedleActionFront, npliNeedleActionFront);
                row.Set(Data.PatternData.State.NeedleDataKind.NeedleActionRear, npliNeedleActionRear);
            }

            // A negative number keeps whatever row number InsertRows assigned.
            if (visualRowNumber >= 0) {
                row.VisualRowNumber = visualRowNumber;
            }

            return row;
        }


        /// <summary>
        /// Widens the state to the string length and inserts a row at position NrOfRows - 1. It
        /// then maps each character to one symbol on the needle of the same index.
        /// </summary>
        private void InsertDebugRow(Data.PatternData.KnittingElements.IModuleData ke, string s)
        {
            var l = s.Length;
            if (ke.StateData.NrOfNeedles < l) {
                ke.StateData.AddNeedles(l - ke.StateData.NrOfNeedles);
            }

            var insertRowPos = ke.StateData.NrOfRows - 1;
            var irows = ((Data.PatternData.State.IStateDataBase)ke.StateData).InsertRows(insertRowPos, 1, true, false, false).FirstOrDefault();

            var npliMain = irows.GetOrDefault<Data.PatternData.State.INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId).GetWriteable();

            for (var i = 0; i < l; i++) {
                var el = s[i];
                // Characters from '!' to 'z' map to consecutive symbol ids by their offset from
                // '!'. For example, '#' gets the base id plus 2. Space has its own id, and every
                // other character, including those above 'z', gets one shared id.
                if (el >= '!' && el <= 'z') {
                    npliMain[i] = (Data.PatternData.State.SymbolId)(0x5FD + (el - '!'));
                    continue;
                }
                if (el == ' ') {
                    npliMain[i] = (Data.PatternData.State.SymbolId)0x538;
                    continue;
                }
                npliMain[i] = (Data.PatternData.State.SymbolId)0x69c;
            }
            irows.SetEx(Data.PatternData.State.NeedleDataKind.SymbolId, npliMain, true);
        }

        /// <summary>
        /// Gives count columns from startCol the same color index on both beds. Columns outside the
        /// row are skipped without error, and the bound is checked against the front array only.
        /// </summary>
        private void SetRowColor(Data.PatternData.State.IRowData row, Data.Key16 color, int startCol, int count)
        {
            var npliFront = row.GetOrDefault<Data.PatternData.State.INeedleDataColorIndexFront>(Data.PatternData.State.NeedleDataKind.ColorIndexFront).GetWriteable();
            var npliRear = row.GetOrDefault<Data.PatternData.State.INeedleDataColorIndexRear>(Data.PatternData.State.NeedleDataKind.ColorIndexRear).GetWriteable();
            for (var col = startCol; col < (startCol + count); col++) {
                if (col < npliFront.Length && col >= 0) {
                    npliFront[col] = color;
                    npliRear[col] = color;
                }
            }
            // Both arrays are written back even when count is zero or every column was skipped.
            row.Set(Data.PatternData.State.NeedleDataKind.ColorIndexFront, npliFront);
            row.Set(Data.PatternData.State.NeedleDataKind.ColorIndexRear, npliRear);
        }

        /// <summary>
        /// Sets separate front and rear actions on count columns from startCol, with the same
        /// bounds handling as SetRowColor. The writable copies are cast to the read-write action
        /// interface so they can be indexed for writing.
        /// </summary>
        internal void SetNeedleAction(Data.PatternData.State.IRowData row, Data.PatternData.State.NeedleActionId naFront, Data.PatternData.State.NeedleActionId naRear, int startCol, int count)
        {
            var npliNeedleActionFront = (Data.PatternData.State.INeedleDataNeedleActionRw)row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleAction>(Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
            var npliNeedleActionRear = (Data.PatternData.State.INeedleDataNeedleActionRw)row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleAction>(Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();
            for (var col = startCol; col < startCol + count; col++) {
                if (col < npliNeedleActionFront.Length && col >= 0) {
                    npliNeedleActionFront[col] = naFront;
                    npliNeedleActionRear[col] = naRear;
                }
            }
            row.Set(Data.PatternData.State.NeedleDataKind.NeedleActionFront, npliNeedleActionFront);
            row.Set(Data.PatternData.State.NeedleDataKind.NeedleActionRear, npliNeedleActionRear);
        }

        /// <summary>
        /// Overwrites count columns from startCol with one symbol id and skips out-of-range
        /// columns. Unlike InsertTechnicRow, it leaves the needle actions untouched.
        /// </summary>
        private void SetSymbolId(Data.PatternData.State.IRowData row, Data.PatternData.State.SymbolId symbolId, int startCol, int count)
        {
            var npliSymbolId = row.GetOrDefault<Data.PatternData.State.INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId).GetWriteable();
            for (var col = startCol; col < startCol + count; col++) {
                if (col < npliSymbolId.Length && col >= 0) {
                    npliSymbolId[col] = symbolId ;
                }
            }
            row.SetEx(Data.PatternData.State.NeedleDataKind.SymbolId, npliSymbolId, true);
        }

        #endregion
    }
}
