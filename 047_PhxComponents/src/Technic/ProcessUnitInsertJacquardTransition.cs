using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic {
    /// <summary>
    /// This process unit inserts the Jacquard transition elements.
    /// </summary>
    public partial class ProcessUnitInsertJacquardTransition : ProcessUnitTechnicBase, IProcessUnitInsertJacquardTransition {

        /// <summary>
        /// Queue inserter in technical mode.
        /// </summary>
        private IKEInsert keInsert;

        /// <summary>
        /// The needle allocation calculator instance.
        /// </summary>
        private INeedleAllocationCalculator allocCalc;

        /// <summary>
        /// The data of the machine currently in conjunction with the selected pattern.
        /// </summary>
        private IMcAttrib mcAttrib;

        /// <summary>
        /// Transition element from table.
        /// </summary>
        private IRegionizedModuleData keTransition;

        /// <summary>
        /// The treansition element's color key, initialized from the transition virtual needle.
        /// </summary>
        private Key16 colorKeyTransition;

        /// <summary>
        /// Dictionary used to map rows of visual row-intersection to technical knitting rows, which might only contain a part of the visual rows.
        /// Key: Row index, Value: indexes of the knitting rows belonging to the given visual row-intersection.
        /// </summary>
        private Dictionary<int, int[]> knittingRowsOfVisualRowIntersection;

        /// <summary>
        /// Row number of the last row of the start element.
        /// </summary>
        private int lastRowOfStart;

        /// <summary>
        /// Maximum row that will be allocated additional because of inserts. This is used to determine how many dummy rows must be inserted at the beginning.
        /// </summary>
        private int maxInsertRows;

        /// <summary>
        /// Program units shared methods instance.
        /// </summary>
        private IProcessUnitSharedMethods sharedMethods;

        /// <summary>
        /// Jacquard elements table.
        /// </summary>
        private ITableRefJacquard tableJacquard;

        /// <summary>
        /// the ranges of the visual rows to process.
        /// </summary>
        private Range<int>[] visualRowRanges;

        // message which is created when transition elements cannot be inserted based on row 0
        private IJT_CannotInsertTransitionWithOverwriteInStartMessage messageCannotInsertTransitionWithOverwriteInStart = null;

        // message which is created when transition elements cannot be inserted because of other Jacquard elements
        private IJT_CannotInsertTransitionWithOverwriteInJacquardMessage messageCannotInsertTransitionWithOverwriteInJacquard = null;

        #region ProcessUnitBase abstracts

        /// <summary>
        /// Gets the process unit's abbreviation.
        /// </summary>
        /// <value>The unit abbreviation.</value>
        public override String UnitAbbreviation {
            // The abbreviation is the name of the matching evidence message kind.
            get { return EvidenceMessageKind.IJT.ToString(); }
        }

        #endregion ProcessUnitBase abstracts

        #region Overridings

        /// <summary>
        /// Starts the processing.
        /// </summary>
        public override void Start() {

            // The default run covers every row of the state.
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Starts the processing for the specific row index range.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex) {

            Trace.WriteLine("ProcessUnitInsertJacquardTransition started...");

            this.allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
            // The null-conditional yields null when no machine data is found, and the next line
            // would then fail on mcAttrib.NeedleBed.
            this.mcAttrib = this.State.FindMachineData()?.Attrib;

            // Needle allocation is calculated over all rows, whatever range was passed in. It also
            // runs when the pattern has no jacquard, because the jacquard check comes after it.
            this.allocCalc.Calculate(State, this.mcAttrib.NeedleBed.Count > 2, this.mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, 0, this.State.NrOfRows - 1, false);

            bool containsJacquardElements = false;

            // Only knitting rows are checked. One occurrence with a jacquard key above zero in any
            // knitting row is enough to go on.
            foreach(var row in State.Rows.Where(e => e.IsKnitRow))
            {
                if (row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0))
                {
                    containsJacquardElements = true;
                    break;
                }
            }

            // Without jacquard keys nothing is inserted and no message is added. Every field set
            // after this point stays unset.
            if(!containsJacquardElements)
            {
                return;
            }

            this.tableJacquard = PatternProject.TableJacquard;

            this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            this.sharedMethods.State = this.State;

            // get the inserter with the settings of the technical mode
            this.keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            // The inserter must be switched to technical mode with absolute racking before any
            // transition is inserted.
            this.keInsert.IsTechnicMode = true;
            this.keInsert.IsRelativeRacking = false;

            // The visual row ranges are limited to fromRowIndex..toRowIndex, so a partial Start
            // only handles jacquard within that span.
            this.visualRowRanges = this.State.GetVisualRowRanges(fromRowIndex, toRowIndex);

            // find the last row number the is allocated by the program start
            this.lastRowOfStart = this.sharedMethods.FindLastRowOfStart(this.State);

            this.stopwatch.Start();
            GetJacquardRanges();
            this.stopwatch.Stop();
            this.timesMeasures.Add($"GetJacquardRanges(): {this.stopwatch.ElapsedMilliseconds}ms");
            // Transitions are inserted only for ranges that span the whole width or that lie below
            // something. Other collected ranges are left out.
            var jacquardRangesToInsert = this.jacquardRanges.Where(item => item.IsWholeWidth || item.IsBelow).ToArray();
            // The text is built only when the Technic trace switch is at Info level or higher, and
            // the builder is not written out in this method.
            if (SwitchTrace.TraceInfo) {
                StringBuilder sb = new();
                sb.AppendLine("JacquardRanges:");
                foreach (var item in jacquardRangesToInsert) {
                    // The index is taken from the full jacquardRanges list, so numbers in the
                    // trace can skip values for ranges that were filtered out.
                    var text = $"{jacquardRanges.IndexOf(item),2}.Range: " +
                        $"{item.Row.RowNumber,4}[uid:{item.Row.RowId,4}] posFrom={item.PosFrom,3} posTo={item.PosTo,3} " +
                        $"jacKey={item.JacKey.Key,3} IsWholeWidth={item.IsWholeWidth,5} IsBelow={item.IsBelow}";
                    sb.AppendLine(text);
                }
            }

            // insert transition based on row start or above jacquard elements
            foreach (var item in jacquardRangesToInsert) {
                // Each insert can set one of the two "cannot insert" message fields instead of
                // inserting. The fields are reused across all ranges, so each kind of message is
                // added at most once, after the loop.
                InsertTransition(item);
            }

            // show messages if they exist
            if (this.messageCannotInsertTransitionWithOverwriteInStart != null) {
                this.AddMessage(this.messageCannotInsertTransitionWithOverwriteInStart);
            }
            if (this.messageCannotInsertTransitionWithOverwriteInJacquard != null) {
                this.AddMessage(this.messageCannotInsertTransitionWithOverwriteInJacquard);
            }

            // The stopwatch is not reset after GetJacquardRanges, so this total also includes the
            // range collection time.
            this.stopwatch.Stop();
            // The count shown is every collected range, not only the ones inserted.
            this.timesMeasures.Add($"All {jacquardRanges.Count} InsertTransition(): {this.stopwatch.ElapsedMilliseconds}ms");
            if (SwitchTrace.TraceInfo) {
                StringBuilder sb = new();
                sb.AppendLine("ProcessUnitInsertJacquardTransition Times:");
                foreach (var item in this.timesMeasures) {
                    sb.AppendLine(item);
                }
            }
        }
        #endregion Overridings

        #region Copy color

        /// <summary>
        /// Copies front and rear colour indexes and yarn carrier colour keys from srcRow to destRow
        /// for the needle positions pos to pos + count - 1. The same index is read in both rows, so
        /// both rows must cover that range.
        /// </summary>
        private static void CopyColors(IRowData srcRow, IRowData destRow, int pos, int count) {
            var destColorIndexFront = destRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var destColorIndexRear = destRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var destYcDefinitionColorKeyFront = destRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            var destYcDefinitionColorKeyRear = destRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

            var destNeedleActionFront = destRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
            var destNeedleActionRear = destRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);

            var srcColorIndexFront = srcRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            var srcColorIndexRear = srcRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
            var srcYcDefinitionColorKeyFront = srcRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
            var srcYcDefinitionColorKeyRear = srcRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);

            for (int i = pos; i < (pos + count); i++) {
                // Only needles that act in the destination row take the source colours. A needle
                // that misses on both beds keeps its own colour data.
                if (destNeedleActionFront[i] != NeedleActionId.Float || destNeedleActionRear[i] != NeedleActionId.Float) {
                    destColorIndexFront[i] = srcColorIndexFront[i];
                    destColorIndexRear[i] = srcColorIndexRear[i];
                    destYcDefinitionColorKeyFront[i] = srcYcDefinitionColorKeyFront[i];
                    destYcDefinitionColorKeyRear[i] = srcYcDefinitionColorKeyRear[i];
                }
            }

            // The writeable copies are written back explicitly, so edits made in the loop only
            // reach the row through these Set calls.
            destRow.Set(NeedleDataKind.ColorIndexFront, destColorIndexFront);
            destRow.Set(NeedleDataKind.ColorIndexRear, destColorIndexRear);
            destRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, destYcDefinitionColorKeyFront);
            destRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, destYcDefinitionColorKeyRear);
        }

        #endregion Copy color
    }
}
