/*
 * Declares the private helper types of the SPF importer: enums with fixed numbers for M1 module
 * types, system function bits and the states of a row scan; a position comparer for YcInfo
 * records; per-visual-row counters; and the metadata records the import keeps per element,
 * container, directory, jacquard item and Yc state. M1Attributes, AdditionalM1CycleData and
 * ImportedKnittingElementMetaData offer PhxClone copies, and the last one gives its copy a new
 * attribute object and a new cycle dictionary, so that edits to either stay apart.
 * InsertRowCallbackData carries a transparent needle count into a callback that rewrites the
 * symbol and needle action data of every row it is handed.
 */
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
        [M1PlusImport()]
        enum M1ModuleTypes
        {
            ColorArrangement = 3,
            ModuleArrangement = 4,
            PatternElement = 14
        }

        /// <summary>
        /// Each member is a distinct power of two, from 2 up to 262144, so every value occupies a
        /// bit of its own.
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
        /// These are the states of the row scan in
        /// ProcessorKeWidening.ProcessKeNarrowingFormModuleSymbolIds, which moves from
        /// ProcessAttribRow to ProcessRepeatRow, ProcessSearchRow, ProcessAdditionalVisualRows,
        /// Range2 and Range3, and falls back to ProcessAttribRow on any row that breaks the
        /// sequence.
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

        /// <summary>
        /// ListComparer orders these records by position alone; color, platingColor and
        /// technicColor play no part in the order.
        /// </summary>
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
        /// Sorts ascending by position, and equal positions compare as 0. List.Sort is not stable,
        /// so positions 5, 2, 5 sort to 2, 5, 5, and either of the two 5 entries may come first.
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

        /// <summary>
        /// ProcessKeNarrowingFormModuleSymbolIds looks these entries up by visual row number, reads
        /// countRows and sets tempRefOrOverwriteRowInserted.
        /// </summary>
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
                countVisualRowsInNeedleAllocationSearchRowGroup = -1;
                tempRefOrOverwriteRowInserted = false;
            }
        }

        // The import metadata the pieces keep per imported element (declared in no file; the
        // members are the ones the pieces read and write).

        /// <summary>
        /// The attributes of an M1 element; a value the file does not give stays null.
        /// </summary>
        internal class M1Attributes
        {
            public int? attribConnectPtsDissolution;
            public int? attribCycleFlags;
            public int? attribCycleX;
            public int? attribCycleY;
            public int? attribGenericDirection;
            public int? attribGenericValue1;
            public int? attribGenericValue2;
            public int? attribJacGenBackOnRearNb;
            public int? attribJacGenCountColors;
            public int? attribJacTableIsRelief;
            public int? attribMaxRackingToTheLeft;
            public int? attribMaxRackingToTheRight;
            public int? attribParentDirIs1x1;
            public int? attribTransfer1x1;
            public int? attribTransferCastoffTogether;
            public int? attribTransferLayerSeparate;
            public int? attribTransferNoMoveOverLayers;
            public int? attribTransferSurrounding;

            /// <summary>
            /// MemberwiseClone gives a full independent copy here because every field is a nullable
            /// int, which is a value type.
            /// </summary>
            public M1Attributes PhxClone() => (M1Attributes)MemberwiseClone();
        }

        /// <summary>
        /// What the import knows of a knitting element beyond the module itself.
        /// </summary>
        internal class ImportedKnittingElementMetaData
        {
            /// <summary>
            /// The M1 Y range and repeat subtype of a column cycle.
            /// </summary>
            internal class AdditionalM1CycleData
            {
                public int m1YFrom;
                public int m1YTo;
                public M1_Enums.M3_MDV_RapportSubtype m1RaportSubType;

                /// <summary>
                /// All three fields are value types, so the memberwise copy shares nothing with the
                /// original.
                /// </summary>
                public AdditionalM1CycleData PhxClone() => (AdditionalM1CycleData)MemberwiseClone();
            }

            public Guid guidKnittingElement;
            public KeKey16 keyInPattern;
            public KnittingElementTypes KnittingElementType;
            public ModuleTypes ModuleType;
            public ModuleSubTypes ModuleSubType;
            public ushort sizeX;
            public ushort sizeY;
            public string __debugInfo;
            public bool isPreconditionModule;
            public bool is1x1Module;
            public bool containsConnectionPoints;
            /// <summary>
            /// The initializer means attributes is not null on a new instance; PhxClone replaces it
            /// with a copy.
            /// </summary>
            public M1Attributes attributes = new M1Attributes();

            /// <summary>
            /// The column cycles of the element by their table index.
            /// </summary>
            public Dictionary<int, ValueTuple<ITableItemRefColumnCycle, AdditionalM1CycleData>> columnCycles = new Dictionary<int, ValueTuple<ITableItemRefColumnCycle, AdditionalM1CycleData>>();

            /// <summary>
            /// A copy whose attributes and cycle list can be changed without touching this one.
            /// </summary>
            public ImportedKnittingElementMetaData PhxClone()
            {
                // MemberwiseClone copies the guid, keys, enum values, sizes, flags and the debug
                // string directly; the two reference members are then replaced.
                var clone = (ImportedKnittingElementMetaData)MemberwiseClone();
                clone.attributes = attributes.PhxClone();
                // The new dictionary holds the same tuples, so its keys and tuple slots are
                // separate from the original's. Each tuple still points to the same
                // ITableItemRefColumnCycle and AdditionalM1CycleData objects, however, so a change
                // made to one of those objects shows in both copies.
                clone.columnCycles = columnCycles.ToDictionary(e => e.Key, e => e.Value);
                return clone;
            }
        }

        /// <summary>
        /// An M1 container: its own module and the keys of the elements placed in it.
        /// </summary>
        internal class ImportedContainerMetaData
        {
            public KeKey16 keyUnflaggedInPattern;
            public Guid destContainerGuid;
            public Guid srcContainerGuid;
            public Guid srcContainerDbRefGuid;
            public ModuleSubTypes ModuleSubType;
            public string name;
            public string description;
            /// <summary>
            /// Unlike attributes, childKeys has no initializer and stays null until it is assigned.
            /// </summary>
            public KeKey16[] childKeys;
            public M1Attributes attributes = new M1Attributes();
        }

        internal class ImportedKnittingElementGuidMetaData
        {
        }

        /// <summary>
        /// An M1 directory element: the module it becomes and its child containers.
        /// </summary>
        internal class ImportedDirMetaData
        {
            public Guid guid;
            public ModuleTypes ModuleType;
            public ModuleSubTypes ModuleSubType;
            public KeKey16 keyInPattern;
            public string name;
            public DataColor itemColor;
            public bool ignoreChildModuleColors;
            /// <summary>
            /// The list starts empty, so child container keys can be added without a null check.
            /// </summary>
            public List<KeKey16> listChildContainerKeys = new List<KeKey16>();
            public M1Attributes attributes = new M1Attributes();
        }

        /// <summary>
        /// The M1 module number a jacquard table item refers to.
        /// </summary>
        internal class ImportedJaquardMetaData
        {
            public Key16 m1JaquardModuleId;
        }

        /// <summary>
        /// One imported row of a yarn carrier state: its visual row, the source row and the carrier
        /// colours.
        /// </summary>
        internal class ImportedYcStateData
        {
            public int visualRow;
            public int srcVisualRow;
            public Key16[] aYcDefinitionColors;
        }

        internal class ImportLogFile
        {
        }

        #endregion

        #region debug

        #region DbgImportInsertPositionKeWidening

        /// <summary>
        /// Holds the needle span that InsertRowCallback needs; the callback receives all the rows
        /// of one call as an array.
        /// </summary>
        internal class InsertRowCallbackData
        {
            int transparentNeedleCount;
            /// <summary>
            /// The field is static, so a single counter is shared by every instance.
            /// </summary>
            static int dbgCounter = 0;

            public InsertRowCallbackData(int transparentNeedleSpan)
            {
                transparentNeedleCount = transparentNeedleSpan;
            }

            public void InsertRowCallback(IRowData[] rows)
            {
                // The counter advances once per call, before any row is handled, and wraps at 100
                // (99 becomes 0), so all rows of one call share the same value.
                dbgCounter = (dbgCounter + 1) % 100;
                foreach (var row in rows)
                {
                    // These are writeable views of the symbol ids and of the front and rear needle
                    // actions; after the changes they are written back with Set and SetEx at the
                    // end of the loop body.
                    var need = row.GetOrDefault<INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId).GetWriteable();
                    var naf = row.GetOrDefault<INeedleDataNeedleActionFront>(Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
                    var nar = row.GetOrDefault<INeedleDataNeedleActionRear>(Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();

                    // Column 0 gets a fixed id. Columns 1 through transparentNeedleCount get
                    // symbol 0 and needle action 2 on front and rear, so each row needs more than
                    // transparentNeedleCount columns.
                    need[0] = (SymbolId)(0x061b);
                    for (int i = 1; i <= transparentNeedleCount; i++)
                    {
                        need[i] = (SymbolId)0x0000;
                        naf[i] = (NeedleActionId)0x0002;
                        nar[i] = (NeedleActionId)0x0002;
                    }

                    // The match includes the trailing space. When the flag is set, the last two
                    // columns show the digits of dbgCounter as offsets from 0x060c: for 37, the
                    // last column gets 0x060c + 7 and the one before it gets 0x060c + 3.
                    if (debugParamStr.Contains("-DbgInsertPositions "))
                    {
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
