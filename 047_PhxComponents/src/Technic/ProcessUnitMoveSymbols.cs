/*
 * Runs the move-form-symbols pass over every row of the pattern state and logs how long it took. A
 * custom metadata item "MoveCount" counts the passes across runs. Work is done only when some row
 * has writeable form module keys that differ from the default. The rows are then handed to an
 * IShapeBorder resolved through dependency injection.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

using System;
using System.Linq;

namespace Phx.Components.Technic {
    public class ProcessUnitMoveSymbols : ProcessUnitExpandedBase, IProcessUnitMoveSymbols {
        public override string UnitAbbreviation {
            get {
                return EvidenceMessageKind.KW_MoveFormSymbols.ToString();
            }
        }

        public bool HasOnlyMoveBindOffSymbols { get; set; } = false;
        IShapeBorder shapeBorder;

        public override void Start() {
            int firstTargetRowIndex = 0;
            int lastTargetRowIndex = State.NrOfRows - 1;
            DateTime start = DateTime.Now;
            StartNew(firstTargetRowIndex, lastTargetRowIndex);
            TimeSpan processTime = DateTime.Now - start;
            var out2 = "Total Time for MOVE SYMBOLS: " + processTime.ToString() + " = " + processTime.TotalMilliseconds.ToString() + "mSec\n";
            // The timing text only appears where a debugger is listening.
            System.Diagnostics.Debugger.Log(0, "CLOCK", out2);
        }

        private void StartNew(int firstTargetRowIndex, int lastTargetRowIndex) {

            // A missing "MoveCount" item counts as 0.
            int moveCount = (int?)State.MetaData.GetCustomMetaData("MoveCount")?.Value ?? 0;
            // The third run onward, reading 2 or more, moves only bind-off symbols.
            HasOnlyMoveBindOffSymbols = 2 <= moveCount;

            bool anyWriteableModuleKeys = false;
            var defKey = State.DefaultNeedleData.DefaultFormModuleKey;
            foreach (var row in State.Rows) {
                var needleDataFK = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                if (needleDataFK != null) {
                    // A row counts only when at least one occurrence key differs from the default
                    // module key.
                    if (needleDataFK.Occurrences.Any(i => { return defKey.Key != i.Key; })) {
                        anyWriteableModuleKeys = true;
                        break;
                    }
                }
            }
            if (!anyWriteableModuleKeys)
                return;

            shapeBorder = DependencyInjectionFactory.GetInstance<IShapeBorder>(State, SinglePattern, firstTargetRowIndex, lastTargetRowIndex);
            if (shapeBorder != null) {
                shapeBorder.HasOnlyMoveBindOffSymbols = HasOnlyMoveBindOffSymbols;
                // The argument is true only on the first pass, when the count is 0.
                shapeBorder.MoveFormSymbols(moveCount == 0);

                // Traced: the count goes 0 to 1, then 1 to 2; on a run that reads 2 the item is
                // removed, so the following run reads 0 again.
                if (HasOnlyMoveBindOffSymbols) {
                    State.MetaData.RemoveCustomMetaData("MoveCount");
                }
                else {
                    var item = new CustomMetaDataItem() { Value = moveCount + 1 };
                    State.MetaData.SetCustomMetaData("MoveCount", item);
                }
            }
        }
    }
}
