using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        #region private

        #region Structs
        /// <summary>
        /// The values are the module type codes of the imported format.
        /// </summary>
        [M1PlusImport()]
        enum M1ModuleTypes
        {
            ColorArrangement = 3,
            ModuleArrangement = 4,
            PatternElement = 14
        }

        /// <summary>
        /// Bit flags: each value is a single bit, so values can be combined.
        /// </summary>
        enum M1SysFunc
        {
            Tuck = 2,
            GiveRear = 4,
            GiveFront = 8,
            GiveFrontAux = 16,
            GiveRearAux = 32,
            ShortStich = 64,
            Stich = 128,
            Split = 8192,
            Sink = 16384,
            ShortTuck = 32768,
            NonLoopSunkenTuck = 65536,
            DividedCam = 131072,
            InlayThreadSlaving = 262144
        }

        enum Section
        {
            Pattern,
            KnittingElement,
            PatternElement
        }

        /// <summary>
        /// The gap between the numbers groups the states into search states (1-4) and visual row
        /// states (10+).
        /// </summary>
        enum InsertSymIdProcessState
        {
            ProcessAttribRow = 1,
            ProcessRepeatRow = 2,
            ProcessSearchRow = 3,
            ProcessNeedleAllocationSearchRow = 4,
            ProcessFirstVisualRow = 10,
            ProcessSecondVisualRow = 11,
            ProcessAdditionalVisualRows = 20,
            ProcessAdditionalVisualRowsRange2 = 21,
            ProcessAdditionalVisualRowsRange3 = 23
        }

        struct YcInfo
        {
            public int color;
            public int platingColor;
            public int position;
            public int technicColor;
        }
        #endregion
        #region classes

        /// <summary>
        /// Orders by position only. Equal positions compare as 0, with no tie-break on the other
        /// fields.
        /// </summary>
        private sealed class ListComparer : IComparer<YcInfo>
        {
            public int Compare(YcInfo yc1, YcInfo yc2)
            {
                if (yc1.position > yc2.position)
                    return 1;
                if (yc1.position < yc2.position)
                    return -1;
                return 0;
            }
        }

        private class AnalysedVisualRowData
        {
            public int countRows;
            public int countDesignRows;
            public int countTechnicalRows;
            public int countKnittingRows;
            public int countTransferRows;
            public int countTranparentRows;
            public int countVisualRowsInNeedleAllocationSearchRowGroup;
            public uint lastRowId;
            public uint lastTechnicalRowId;
            public uint lastKnittingRowId;
            public uint firstRowId;
            public uint firstTechnicalRowId;
            public uint firstKnittingRowId;
            public bool tempRefOrOverwriteRowInserted;

            public AnalysedVisualRowData()
            {
                countRows = 0;
                countDesignRows = 0;
                countTechnicalRows = 0;
                countKnittingRows = 0;
                countTransferRows = 0;
                countTranparentRows = 0;
                lastRowId = 0;
                lastKnittingRowId = 0;
                lastTechnicalRowId = 0;
                firstRowId = 0;
                firstTechnicalRowId = 0;
                firstKnittingRowId = 0;
                // -1 means this count has not been set yet, unlike the other counters, which start
                // at 0.
                countVisualRowsInNeedleAllocationSearchRowGroup = -1;
                tempRefOrOverwriteRowInserted = false;
            }
        }
        #endregion

        #region debug

        #region DbgImportInsertPositionKeWidening

        /// <summary>
        /// Debug callback that fills inserted rows: marker in column 0, then the transparent needle
        /// span set to symbol 0 with needle action 2 front and rear.
        /// </summary>
        internal class InsertRowCallbackData
        {
            int transparentNeedleCount;
            /// <summary>
            /// Static, so it is shared by all instances and all imports. It wraps at 100 so it fits
            /// two digit symbols.
            /// </summary>
            static int dbgCounter = 0;

            public InsertRowCallbackData(int transparentNeedleSpan)
            {
                transparentNeedleCount = transparentNeedleSpan;
            }

            public void InsertRowCallback(IRowData[] rows)
            {
                dbgCounter = (dbgCounter + 1) % 100;
                foreach (var row in rows)
                {
                    var need = row.GetOrDefault<INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId).GetWriteable();
                    var naf = row.GetOrDefault<INeedleDataNeedleActionFront>(Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
                    var nar = row.GetOrDefault<INeedleDataNeedleActionRear>(Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();

                    need[0] = (SymbolId)(0x061b);
                    // Columns 1..transparentNeedleCount are written, so each row needs at least
                    // transparentNeedleCount+1 columns.
                    for (int i = 1; i <= transparentNeedleCount; i++)
                    {
                        need[i] = (SymbolId)0x0000;
                        naf[i] = (NeedleActionId)0x0002;
                        nar[i] = (NeedleActionId)0x0002;
                    }

                    if (debugParamStr.Contains("-DbgInsertPositions "))
                    {
                        // With the debug switch on, the last two columns show the counter's ones
                        // and tens digits as consecutive symbol ids from 0x060c.
                        need[need.Count() - 1] = (SymbolId)(0x060c + (dbgCounter % 10));
                        need[need.Count() - 2] = (SymbolId)(0x060c + (dbgCounter / 10));
                    }

                    row.Set(Data.PatternData.State.NeedleDataKind.NeedleActionFront, naf);
                    row.Set(Data.PatternData.State.NeedleDataKind.NeedleActionRear, nar);
                    row.SetEx(Data.PatternData.State.NeedleDataKind.SymbolId, need, true);
                }
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
