using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Finds the shaping module under a row and needle and returns its tile position together with
    /// its key through out.
    /// </summary>
    internal class KADetermineFormModul : IKADetermineFormModul
    {
        #region private members

        private readonly IKACreateUtil iKaCU = DependencyInjectionFactory.GetInstance<IKACreateUtil>();

        #endregion private members

        public IStateDataBase? SrcState { get; set; }

        /// <summary>
        /// Ermittelt die Position des FormModuls an Reihe und Spalte.
        /// Bei einem State, der kein KwState ist, wird zuerst in den anstehenden Formen gesucht und danach im State selbst.
        /// Sonst wird der State KwState erzeugt und darin gesucht.
        /// Der gefundene FormModKey wird an out übergeben.
        /// </summary>
        /// <param name="state">State</param>
        /// <param name="iRow">Reihe</param>
        /// <param name="column">Spalte</param>
        /// <param name="keFKey">FormModKey</param>
        /// <returns>Position des FormModuls, sonst (-1, -1)</returns>
        public Position<int> GetTilePositionOfFormModulAllRegionsBased(IStateDataBase state, IRowData? iRow, int column, out KeKey16 keFKey)
        {
            var posReturn = new Position<int>(-1, -1);
            keFKey = KeKey16.Empty;

            if (state == null) { return posReturn; }

            if (false == state.IsStateKw)
            {
                if(state is ISinglePatternStateDataBase singlePatternState)
                {
                    // A non-single-pattern, non-knitting state skips the pending forms and goes
                    // straight to the state fallback below.
                    var singlePatternOfState = singlePatternState?.SinglePattern;

                    // A null row or a column outside 0 to needles-1 returns (-1, -1).
                    if (column < 0 || iRow is null || iRow.State.NrOfNeedles <= column || singlePatternOfState is null) { return posReturn; }

                    SrcState = state;
                    iKaCU.SrcState = SrcState;
                    iKaCU.SinglePattern = singlePatternOfState;

                    if (singlePatternOfState.PendingForms.Any())
                    {
                        // Copied with ToArray so the loop works on a snapshot of the pending
                        // forms. The first form whose local row and column hit a row decides the
                        // result, even if that position is (-1, -1); the fallback below then
                        // searches the state itself.
                        foreach (var pendingForm in singlePatternOfState.PendingForms.ToArray())
                        {
                            if (pendingForm.RasteredForm?.FormInfoCenter != null)
                            {
                                SrcState = pendingForm.RasteredForm.StateData;
                                iKaCU.SrcState = SrcState;
                                // Converts to coordinates local to the form: the bottom row is the
                                // anchor row minus the fix point Y. For example, anchor 40, fix Y
                                // 5 and row 47 give local row 12.
                                var rowIndexBottom = pendingForm.RowIndexOfAnchor - pendingForm.RasteredForm.FormInfoCenter.FixPoint.Y;
                                var rowIndex = iRow.RowIndex - rowIndexBottom;
                                var nColumn = column - pendingForm.LeftBottomFormLocation.X;

                                if (rowIndex >= 0 && nColumn >= 0)
                                {
                                    var rowData = SrcState.GetRowByIndex(rowIndex);
                                    if (rowData != null)
                                    {
                                        posReturn = iKaCU.GetTilePositionOfFormModulAllRegionsBased(rowData, nColumn, ref keFKey);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Reached when no pending form gave a valid position. The util is reset to the
                // whole state before searching.
                if (-1 == posReturn.Y || -1 == posReturn.X)
                {
                    SrcState = state;
                    iKaCU.SrcState = SrcState;
                    iKaCU.InitWorkData(0, SrcState.NrOfRows - 1);
                    posReturn = iKaCU.GetTilePositionOfFormModulAllRegionsBased(iRow, column, ref keFKey);
                }

                return posReturn;
            }

            SrcState = state;
            ISinglePatternData? singlePattern = null;

            // the rows uids can change during the scanning; especially by
            // CutoverShotsAlgorithmOnStateData; so I want to better rely
            // on the current row's uid.
            var rowUid = iRow!.RowId;

            // Control Schuss ohne FormMasche erreichbar, auf anderen State (anderer Layer) wechseln
            var kwLayer = iRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default;
            if (SrcState is IDesignStateData designState)
            {
                singlePattern = designState.SinglePattern;
            }
            // For an expanded state the row that defines the form is its source row: either the
            // source stored at this column, or the nearest earlier row of the same layer that has
            // a source set. If none is found the result is (-1, -1).
            var expandedState = SrcState as IExpandedStateData;
            if (expandedState != null)
            {
                singlePattern = expandedState!.SinglePattern.DesignState.SinglePattern;
                var srcDataSourceRowsWrw = iRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                IRowData? rowDataSourceDataRef = null;
                if (SrcState.DefaultNeedleData.DefaultSourceRowValue != srcDataSourceRowsWrw[column])
                {
                    rowDataSourceDataRef = SrcState.GetRowByUid(srcDataSourceRowsWrw[column]);
                }
                else
                {
                    rowDataSourceDataRef = SrcState.GetPreviousRow(iRow);
                    while (rowDataSourceDataRef != null)
                    {
                        var kLayer = rowDataSourceDataRef.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default;
                        if (kLayer == kwLayer)
                        {
                            srcDataSourceRowsWrw = rowDataSourceDataRef.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                            if (SrcState.DefaultNeedleData.DefaultSourceRowValue != srcDataSourceRowsWrw[column])
                            {
                                rowDataSourceDataRef = SrcState.GetRowByUid(srcDataSourceRowsWrw[column]);
                                break;
                            }
                        }
                        rowDataSourceDataRef = SrcState.GetPreviousRow(rowDataSourceDataRef);
                    }
                }

                if (rowDataSourceDataRef == null)
                {
                    return posReturn;
                }

                rowUid = rowDataSourceDataRef.RowId;
            }

            if (singlePattern == null)
            {
                return posReturn;
            }

            var iStateLayerMerger = DependencyInjectionFactory.GetInstance<IStateLayerMerger>();
            var iSetShapePartData = DependencyInjectionFactory.GetInstance<ISetShapePartData>();

            // The merged state is always built fresh, so each call pays for a full merge.
            iStateLayerMerger.IsRealCutOut = true; // Even if design has non-knit rows, state is always cut out.
            var peSrcState = iStateLayerMerger.CreateMergedState(singlePattern, true, true, true, true);
            var peDestState = peSrcState as IPatternElementStateData;
            // other version: peDestState!.PatternElement.MetaData.Source = PatternElementSource.Unspecified;
            iSetShapePartData.SetDataForPatternElementKw(singlePattern, peDestState);
            var stateKw = peDestState;


            // SrcState is pointed at the merged state only for the search and restored afterwards.
            // Early returns below leave it on the merged state.
            var stateSrcSave = SrcState;
            SrcState = stateKw;

            iKaCU.SrcState = stateKw;
            iKaCU.SinglePattern = singlePattern;
            iKaCU.PatternData = SrcState.PatternProject; // the local iCU.PatternData is used

            var rowDefiningFormKw = SrcState.GetRowByUid(rowUid);
            if (rowDefiningFormKw == null) { return posReturn; }

            // Layer L0 reads the L0 form module keys; every other layer, including L0L1, reads L1.
            var nndlKind = (KwLayer.L0 == kwLayer) ? NeedleDataKind.FormModuleKey : NeedleDataKind.FormModuleKeyL1;
            var arFormMod = rowDefiningFormKw.GetOrDefault<INeedleDataBase<KeKey16>>(nndlKind).GetWriteable();

            //1. Die aktuelle Spalte ist der erste Stitch im FormMod
            //=> zieh die aktuellen column von column ab, INSERTBehandlung berucksichtigt
            //diesen Fall schon
            //2. Die aktuelle Spalte ist ein INSERT im FromMod
            //=> schau wie viele vorher INSERTS und FormMods waren, zieh sie von column ab
            var nColAbsStitches = 0;
            // Counts non-empty keys up to and including the column. For example, keys [A, empty,
            // B, C] and column 2 give 2.
            for (var i = 0; i < arFormMod.Length; i++)
            {
                if (KeKey16.Empty.Key != arFormMod[i].Key) { nColAbsStitches++; }
                if (i == column) { break; }
            }

            // The stitch count is passed negated to the util, so it is read as a stitch-based
            // column rather than a needle.
            posReturn = iKaCU.GetTilePositionOfFormModulAllRegionsBased(rowDefiningFormKw, -nColAbsStitches, ref keFKey);
            SrcState = stateSrcSave;

            return posReturn;
        }
    }
}
