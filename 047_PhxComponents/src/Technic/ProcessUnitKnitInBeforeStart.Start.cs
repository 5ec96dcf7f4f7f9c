/*
 * Knits yarn carriers in ahead of the pattern by copying rows from the ke into the pattern state.
 * Start first builds per-fabric-piece data: a base row, the first qualifying color keys and a
 * reduced comb hook width. It then checks the start key and the ke, and reads the ke's row and
 * column ranges. Next it writes ke rows onto the base row and its neighbours, inserts
 * comb-thread-loss rows above and below it, and adds carrier color rows. Finally it reports
 * problems as messages, runs the yarn-carrier insertion unit over the pre-pattern rows and sets
 * border positions for StopAtSenEdge carriers. Stages pass results through instance fields such as
 * dataByFabricPieces, insertRowList and insertRangeList, so the helpers must run in this order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.Tools;


using KeKey16 = Phx.Components.Data.KeKey16;
using Phx.Components.Technic.Messages;
using System;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
        #region ApiInterface

        #region PublicMethods

        /// <summary>
        /// Each stage either feeds the next through fields or ends the whole call with a plain
        /// return, sometimes after adding a message, so later stages only run when every earlier
        /// check passed.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            sw = new Stopwatch();
            sw.Start();

            // The tables are cached in fields before GetYcToKnitIn and the later helpers run,
            // because none of those helpers takes a table as an argument.
            configurationData = Configuration;
            machineData = State.FindMachineData();
            tableYc = Order.TableYc;
            tableColor = PatternProject.TableColor;
            tablePlatingYc = Order.TablePlatingYarnCarrier;
            tableMultiSystemYc = Order.TableMultiSystemYarnCarrier;
            var ycIdsToKnitIn = GetYcToKnitIn();

            // With no carrier to knit in there is nothing to do; this return happens before
            // sharedMethods is created or any row is read.
            if (ycIdsToKnitIn.Length == 0) return;

            // State is handed to the shared helper before its first use, because
            // GetShapeRangesInsideOutside and FirstRowUidOfFabricPieceWithData are called on it
            // below.
            sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedMethods.State = State;

            // When the custom metadata entry exists, its Value is taken as the uid of the row
            // where technical processing starts. Otherwise State.FirstRow is used, and firstRow
            // and firstRowUid always come from the same source.
            CustomMetaDataItem customMetaData = State.MetaData.GetCustomMetaData("UidOfFirstRowForTechnicalProcessing");
            IRowData firstRow = customMetaData == null ? State.FirstRow : State.GetRowByUid((uint)customMetaData.Value);
            uint firstRowUid = customMetaData == null ? State.FirstRow.RowId : (uint)customMetaData.Value;
            // Captured before any row is inserted. At the end, the row following it (or
            // State.FirstRow when it is null) becomes the stored start uid, so rows inserted above
            // the pattern start are counted in.
            IRowData rowBeforeFirstRow = State.GetPreviousRow(firstRow);

            shapeRangeList = sharedMethods.GetShapeRangesInsideOutside(firstRow);

            // No shape ranges, or ranges that all lie outside, leave nothing to knit in.
            if (shapeRangeList == null || shapeRangeList.All(a => a.outside)) return;

            var reducedCombHook = State.MetaData.GetCustomMetaData("ReducedCombHookByFabricPieces");
            // Ranges are grouped by fabric piece number. Group key 0 is skipped below, so only
            // numbered pieces get an entry in dataByFabricPieces.
            var multiPieceGroups = shapeRangeList.GroupBy(a => a.multiPieceNumber).ToList();
            byte multiPieceUidMin = 0;
            foreach (var fabricPieceGroup in multiPieceGroups)
            {
                if (fabricPieceGroup.Key != 0)
                {
                    var rangesOfFabricPiece = fabricPieceGroup.Select(a => a.span).ToList();
                    // The piece's span runs from the smallest Start to the largest end. For
                    // example, ranges (Start 10, Count 5) and (Start 30, Count 4) give spanStart
                    // 10, and spanLast is the second range, so spanEnd is 30 + 4 - 1 = 33.
                    int spanStart = rangesOfFabricPiece.OrderBy(a => a.Start).First().Start;
                    var spanLast = rangesOfFabricPiece.OrderByDescending(a => a.Start + a.Count).First();
                    int spanEnd = spanLast.Start + spanLast.Count - 1;

                    // The base row is the first row with data for this piece, searched from
                    // firstRowUid.
                    uint rowUidOfFabricPiece = sharedMethods.FirstRowUidOfFabricPieceWithData(firstRowUid, fabricPieceGroup.Key, null);
                    var baseRow = State.GetRowByUid(rowUidOfFabricPiece);
                 
                    //get stitch from row
                    baseRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexFront);
                    // Both buffers come from the same base row and are indexed by needle position,
                    // so index i refers to the same needle in each.
                    baseRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out var ycColorIndexFront);

                    Key16 baseDesignColorIndex = Key16.Empty;
                    Key16 baseYcColorIndex = Key16.Empty;

                    // The first needle in the span whose color key main number maps to one of the
                    // six listed table color types supplies both keys. If no needle qualifies,
                    // both keys stay Key16.Empty.
                    for (int i = spanStart; i <= spanEnd; i++)
                    {
                        // search for colorKeys
                        if (colorIndexFront[i].Key != 0)
                        { 
                            var tableColorType = new Key16() { Key = colorIndexFront[i].GetColorKeyMainNumber() }.GetTableColorType();
                            if (tableColorType == TableColorTypes.YarnColor || tableColorType == TableColorTypes.YarnCarrierColor
                                || tableColorType == TableColorTypes.TechnicColor || tableColorType == TableColorTypes.PlatingColor
                                || tableColorType == TableColorTypes.MultiSystemColor || tableColorType == TableColorTypes.MagazinColor)
                            {
                                baseDesignColorIndex = colorIndexFront[i];
                                baseYcColorIndex = ycColorIndexFront[i];
                                break;
                            }
                        }
                    }

                    int widthReducedCombHook = 0;

                    if (reducedCombHook != null)
                    {
                        // The metadata value is a dictionary keyed by fabric piece number. A
                        // missing key makes FirstOrDefault return the default pair, whose Value is
                        // 0, so the width stays 0.
                        var reducedCombHookOfFabricPiece = ((Dictionary<byte, int>)reducedCombHook.Value).FirstOrDefault(a => a.Key == fabricPieceGroup.Key);
                        widthReducedCombHook = reducedCombHookOfFabricPiece.Value;
                    }

                    // One entry is added per nonzero group key; the key is the fabric piece number
                    // that later ke column lookups index by.
                    var dataBaseRows = new DataByFabricPiece { baseRow = baseRow, baseDesignColorIndex = baseDesignColorIndex, baseYcColorIndex = baseYcColorIndex, widthReducedCombHook = widthReducedCombHook };
                    dataByFabricPieces.Add(fabricPieceGroup.Key, dataBaseRows);
                    // firstRow moves to the base row with the lowest RowIndex among all pieces.
                    // The carriage direction and baseRowRefIndex below therefore refer to that
                    // topmost base row.
                    firstRow = firstRow.RowIndex <= baseRow.RowIndex ? firstRow : baseRow;

                    if (multiPieceUidMin == 0) // set initial value for comparison of others
                    {
                        multiPieceUidMin = fabricPieceGroup.Key;
                    }
                }
            }

            // When no start key is used, every nonzero KeKey on each piece's base row is looked
            // up. A NotFound result ends Start at once. A piece for which no key sets
            // knitInSensorAtZero also ends Start.
            if (State.UsedStartKey.Key == 0) 
            {
                foreach (var fabricPieceData in dataByFabricPieces)
                {
                    var firstRowOfFabricPiece = fabricPieceData.Value.baseRow;
                    bool knitInSensorAtZero = false;

                    foreach (var keKey in firstRowOfFabricPiece.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Where(keKey => keKey.Key != 0))
                    {
                        var (result, _, keModule) = GetKnittingElement(keKey);

                        switch (result)
                        {
                            case GetKnittingElementResult.Success:
                            case GetKnittingElementResult.SuccessAndLocalized:
                                if (false /* other version: keModule?.ModuleType == ModuleTypes.StopAtSensorZero */)
                                {
                                    knitInSensorAtZero = true;
                                }
                                break;
                            case GetKnittingElementResult.NotFound:
                            // other version: case GetKnittingElementResult.KeNotLoadable:
                            // other version: case GetKnittingElementResult.ModuleNotFound:
                            // other version: case GetKnittingElementResult.WrongMachineType:
                            // other version: case GetKnittingElementResult.WrongVersion:
                                return;
                        }

                        if (knitInSensorAtZero) { break; }
                    }

                    if (!knitInSensorAtZero) return;
                }
            }

            // This direction is passed to GetKe and is compared later with the direction of the
            // ke's first knit-in row.
            var row1StCarrDir = firstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;

            // validate KE
            if (!GetKe(row1StCarrDir)) return;
           
            // Pattern row index where the ke reference row is written; the insert passes below
            // count up and down from it.
            baseRowRefIndex = firstRow.RowIndex;
            firstRowIdOfPattern = State.GetNextRow(firstRow).RowId; // the row id of the row which follows the row with row index zero is needed, to search the first row that should be compared with the "markRow"
            // Uses ke and tile, so it must come after GetKe has succeeded. The range spans the
            // tile's first through last row index.
            markRowRanges = ke.StateData.GetControlDataRanges(ControlDataKind.RowRangeMarks, tile.RowList.First().RowIndex, tile.RowList.Last().RowIndex).ToList();

            // If carrier knit-in information can't be gathered, the whole insertion block is
            // skipped and Start ends without further changes.
            if(GetYcKnitInInformation(ycIdsToKnitIn))
            {
                // A return value of -1 means no usable row range was found in the ke.
                int firstRowRefIndex = GetRowRangesFromKe();
                if (firstRowRefIndex == -1) return;

                // This RowRange can be knit in regardless of the input Ke's overlaps.
                IRowData firstKnitInRowOfKe = ke.StateData.GetRowByIndex(firstRowRefIndex);

                // test on carriage direction: carrier direction must be equal in Ke and pattern
                if (row1StCarrDir != firstKnitInRowOfKe.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction)
                {
                    // The message jump target is column index 0 of the pattern's first row.
                    Position<uint> positionToJumpOnError = State.GetPositionIdsAtIndex(0, firstRow.RowIndex);
                    var searchDescription = searchSyntaxGenerator.SearchRowByIndex(firstRow.RowIndex);
                    AddMessage(new KIS_WrongCarriageDirInKeMessage(ke.MetaData.Name, State, searchDescription, positionToJumpOnError));
                    return;
                }

                // The insert helper is switched to technic mode right after it is obtained, before
                // any row is written.
                keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                keInsert.IsTechnicMode = true;

                // Without at least one comb-thread-loss inserted-row entry there is no row to
                // insert, so Start ends here.
                if (insertRowList.All(entry => entry.symbol != KEManagement.SymbolCombThreadLossInsertedRow)) return;

                combThreadFromLeft = false;

                // The first knit row of the pattern decides the comb thread side: true only when
                // that row runs RightToLeft. If no row is a knit row, the value stays false.
                for (int i = 0; i < State.NrOfRows; i++)
                {
                    var row = State.GetRowByIndex(i);
                   
                    if (row.IsKnitRow)
                    {
                        if (row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction != CarriageDirection.RightToLeft) break;
                        combThreadFromLeft = true;
                        break;
                    }
                }

                // -1 means no cast-off overwrite row; otherwise it holds the ke row index of the
                // first such entry in insertRowList.
                combThreadCastOffOverwriteRowIndex = -1;

                var rowRangeInfo = insertRowList.FirstOrDefault(entry => entry.symbol == KEManagement.SymbolCombThreadCastOffOverwrite);
                if (rowRangeInfo != null)
                {
                    combThreadCastOffOverwriteRowIndex = rowRangeInfo.rowIndexKe;
                }

                // there are cylinder moduls with lap needles in ke, test for use in pattern
                ComputeExtensions();
                // Called after ComputeExtensions and before the column ranges are read, keeping
                // the order the later helpers expect.
                GetMaskForControlData();

                // A false result ends Start before any pattern row is written.
                if (GetColumnRangesFromKe() == false) return;

                #region DefineBaseRowResp ReducedCombHookCompensationRows

                // fill base rows for ke
                // for every pieces
                Position<int> posKe = new Position<int>(0, 0);
                // Only Y is assigned in this method; both positions start at column 0.
                Position<int> posBase = new Position<int>(0, 0);

                GetCompensationRowsForReducedCombHook();

                // first collect base rows
                //first get for each fab piece a ke reference row. Then we have to take in account the settings of this row

                for (int i = firstKnitInRowOfKe.RowIndex; i >= 3; i--)
                {
                    // Walks ke rows upward from the first knit-in row down to index 3. In each
                    // row, the first non-empty color key at a position inside an insert range
                    // gives that range's piece its refRowKeColorIndex. The walk stops once every
                    // piece has a nonzero key.
                    IRowData rowOfKe = ke.StateData.GetRowByIndex(i);
                    rowOfKe.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexKe);
                    
                    // Position 0 is never examined, because kePos starts at 1.
                    for (int kePos = 1; kePos < colorIndexKe.Length; kePos++)
                    {
                        // search for first occurrence of a colorkey != empty
                        if (colorIndexKe[kePos].Key != Key16.Empty.Key)
                        {
                            // A range covers fromPosKe up to fromPosKe + length - 1. For example,
                            // fromPosKe 5 with length 3 covers positions 5, 6 and 7, so kePos 8
                            // finds no match there.
                            var insertKey = insertRangeList.FirstOrDefault(a => a.fromPosKe <= kePos && (a.fromPosKe + a.length) > kePos);
                            if (insertKey != null)
                            {
                                dataByFabricPieces[insertKey.multiPieceNumber].refRowKeColorIndex = colorIndexKe[kePos];
                                break;
                            }
                        }
                    }

                    if (dataByFabricPieces.All(a => a.Value.refRowKeColorIndex.Key != 0))
                    {
                        break;
                    }
                }

                // The reference stays at ke row 0 unless a thread-loss inserted-row entry exists.
                // Only the first such entry is used, because of the break at the end of the loop.
                rowIndexKeRef = 0;

                var symbolFirstRowInKe = insertRowList.Where(entry => entry.symbol == KEManagement.SymbolThreadLossInsertedRow);

                foreach (var rowRange in symbolFirstRowInKe)
                {
                    rowIndexKeRef = rowRange.rowIndexKe;
                    posKe.Y = rowRange.rowIndexKe;
                    posBase.Y = baseRowRefIndex;
                    // Writes the ke reference row onto the pattern row at baseRowRefIndex, with
                    // empty color keys and InsertKind.Always.
                    SetNeedleDataToRow(posKe, posBase, (Key16)0, (Key16)0, InsertKind.Always, false);
                    break;
                }

                // indexInsertedRows isn't advanced in the next loop, so every matching cast-off
                // overwrite entry after the reference targets the row just below the base row.
                int indexInsertedRows = baseRowRefIndex + 1;

                foreach (var rowRange in insertRowList.Where(entry => entry.rowIndexKe > rowIndexKeRef))
                {
                    if (rowRange.symbol == KEManagement.SymbolCombThreadCastOffOverwrite && (ushort)rowRange.subSymbol == 0)
                    {
                        posKe.Y = rowRange.rowIndexKe;
                        posBase.Y = indexInsertedRows;
                        SetNeedleDataToRow(posKe, posBase, (Key16)0, (Key16)0, InsertKind.Always, false);
                    }
                }

                // Entries before the reference are visited nearest first and written one row
                // further up each time. For example, with baseRowRefIndex 3, three entries land on
                // rows 2, 1 and 0, and then the loop stops.
                if (baseRowRefIndex > 0)
                {
                    indexInsertedRows = baseRowRefIndex - 1;

                    foreach (var rowRange in insertRowList.Where(entry => entry.rowIndexKe < rowIndexKeRef).Reverse())
                    {
                        if (rowRange.symbol == KEManagement.SymbolCombThreadCastOffOverwrite && (ushort)rowRange.subSymbol == 0)
                        {
                            posKe.Y = rowRange.rowIndexKe;
                            posBase.Y = indexInsertedRows;
                            SetNeedleDataToRow(posKe, posBase, (Key16)0, (Key16)0, InsertKind.Always, false);
                            indexInsertedRows--;

                            if(indexInsertedRows < 0) break;
                        }
                    }
                }

                // compensation lines
                indexInsertedRows = baseRowRefIndex;

                // Second pass below the reference. Cast-off overwrite entries only advance the
                // index, so newly inserted rows land after the rows already overwritten above.
                foreach (var rowRange in insertRowList.Where(entry => entry.rowIndexKe > rowIndexKeRef))
                {
                    if (InsertAllowed(rowRange))
                    {
                        if (rowRange.symbol == KEManagement.SymbolCombThreadCastOffOverwrite && (ushort)rowRange.subSymbol == 0)
                        {
                            indexInsertedRows++;
                            continue;
                        }

                        if (rowRange.symbol == KEManagement.SymbolCombThreadLossInsertedRow)
                        {
                            if ((ushort)rowRange.subSymbol == 0)
                            {
                                // Inserts one row at indexInsertedRows and records it in
                                // insertedRows.
                                var insertedRow = ((IStateDataBase)State).InsertRows(indexInsertedRows, 1, true, false, false);
                                var firstInsertedRow = insertedRow.First();
                                insertedRows.Add(firstInsertedRow);

                                // sourceIndex takes the index before the increment; the row found
                                // there after InsertRows supplies the source row and source needle
                                // data.
                                int sourceIndex = indexInsertedRows++;
                                var sourceRow = State.GetRowByIndex(sourceIndex);

                                //set standard settings
                                firstInsertedRow.Set(NeedleDataKind.SourceRow, sourceRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                                firstInsertedRow.Set(NeedleDataKind.SourceNeedle, sourceRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                                // other version: firstInsertedRow.Set(NeedleData.KeInfos, sourceRow.GetOrDefault(NeedleData.KeInfos).PhxClone());
                                // other version: firstInsertedRow.Set(NeedleData.ShapeInfo, sourceRow.GetOrDefault(NeedleData.ShapeInfo).PhxClone());

                                var controlDataStitchLengthFront = firstInsertedRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                                // Stitch length on both beds is switched to automatic on a
                                // writable copy, which must be written back with Set to take
                                // effect.
                                var controlDataStitchLengthRear = firstInsertedRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                                controlDataStitchLengthFront.IsAuto = true;
                                controlDataStitchLengthRear.IsAuto = true;
                                firstInsertedRow.Set(ControlDataKind.StitchLengthFront, controlDataStitchLengthFront);
                                firstInsertedRow.Set(ControlDataKind.StitchLengthRear, controlDataStitchLengthRear);

                                posKe.Y = rowRange.rowIndexKe;
                                posBase.Y = firstInsertedRow.RowIndex;
                                // The outside form is applied to the new row before the ke needle
                                // data is copied onto it.
                                SetOutsideFormToRow(posBase.Y);
                                SetNeedleDataToRow(posKe, posBase, (Key16)0, (Key16)0, InsertKind.Always, false);
                            }
                            else
                            {
                                // Process-comb-thread entries insert no row; they only record
                                // insert points for color rows. posBase.Y at this point still
                                // holds the last target row set in this method.
                                if (rowRange.subSymbol == KEManagement.SymbolProcessCombThreads)
                                {
                                    GetInsertPointsForColorRows(rowRange.rowIndexKe, posBase.Y);
                                }
                            }
                        }
                    }
                }
                
                // Mirror pass above the reference, visiting entries nearest first. Overwrite
                // entries move the index up, and an insertion leaves the index where it is.
                indexInsertedRows = baseRowRefIndex;

                foreach (var rowRange in insertRowList.Where(entry => entry.rowIndexKe < rowIndexKeRef).Reverse())
                {
                    if (InsertAllowed(rowRange))
                    {
                        if (rowRange.symbol == KEManagement.SymbolCombThreadCastOffOverwrite && (ushort)rowRange.subSymbol == 0)
                        {
                            indexInsertedRows--;
                            continue;
                        }

                        if (rowRange.symbol == KEManagement.SymbolCombThreadLossInsertedRow && (ushort)rowRange.subSymbol == 0)
                        {
                            // The source row is the one just below the insertion point, at
                            // indexInsertedRows + 1.
                            var insertedRow = ((IStateDataBase)State).InsertRows(indexInsertedRows, 1, false, false, false);
                            var firstInsertedRow = insertedRow.First();
                            insertedRows.Add(firstInsertedRow);

                            int sourceIndex = indexInsertedRows + 1;
                            var sourceRow = State.GetRowByIndex(sourceIndex);

                            //set standard settings
                            firstInsertedRow.Set(NeedleDataKind.SourceRow, sourceRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                            firstInsertedRow.Set(NeedleDataKind.SourceNeedle, sourceRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                            // other version: firstInsertedRow.Set(NeedleData.KeInfos, sourceRow.GetOrDefault(NeedleData.KeInfos).PhxClone());
                            // other version: firstInsertedRow.Set(NeedleData.ShapeInfo, sourceRow.GetOrDefault(NeedleData.ShapeInfo).PhxClone());

                            var controlDataStitchLengthFront = firstInsertedRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                            var controlDataStitchLengthRear = firstInsertedRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                            controlDataStitchLengthFront.IsAuto = true;
                            controlDataStitchLengthRear.IsAuto = true;
                            firstInsertedRow.Set(ControlDataKind.StitchLengthFront, controlDataStitchLengthFront);
                            firstInsertedRow.Set(ControlDataKind.StitchLengthRear, controlDataStitchLengthRear);

                            posKe.Y = rowRange.rowIndexKe;
                            posBase.Y = firstInsertedRow.RowIndex;
                            SetOutsideFormToRow(posBase.Y);
                            SetNeedleDataToRow(posKe, posBase, (Key16)0, (Key16)0, InsertKind.Always, false);
                        }

                        // Separate from the check above, so an entry that is both a thread-loss
                        // row and a process-comb-thread entry records insert points.
                        if (rowRange.symbol == KEManagement.SymbolCombThreadLossInsertedRow &&  rowRange.subSymbol == KEManagement.SymbolProcessCombThreads)
                        {
                            GetInsertPointsForColorRows(rowRange.rowIndexKe, posBase.Y);
                        }
                    }
                }

                #endregion DefineBaseRowResp ReducedCombHookCompensationRows

                #region AddColorRows

                // A false result ends Start after rows have already been inserted above.
                if (EvaluateAndInsertYcColorRows() == false) return;

                #endregion AddColorRows   

                CorrectSintralPrintOfCastoffRows();

                #region CheckCycles

                CheckCycles();
                
                // CheckCycles collects uids of rows whose carrier is missing. A single message
                // lists every such row and jumps to the first one.
                if (rowUidsYcMissing.Any())
                {
                    Position<uint> positionToJumpOnError = new Position<uint>(State.GetColumnByIndex(0).ColumnId, rowUidsYcMissing.First());
                    var searchDescriptions = new List<string>();
                    foreach (var rowUid in rowUidsYcMissing)
                    {
                        searchDescriptions.Add(searchSyntaxGenerator.SearchRowByIndex(State.GetRowByUid(rowUid).RowIndex));
                    }                    AddMessage(new KIS_ColorInKeYarnfeederNotFoundMessage(ke.MetaData.Name, State, searchDescriptions, positionToJumpOnError));
                }

                Position<uint> positionInPattern = Position<uint>.Empty;
                List<string> rowSearchDefinitions = new List<string>();
               
                // Carriers with a left base position (L, Left, LL, LLL, LLLL) are reported when
                // their ke row runs LeftToRight; all others are reported when it runs RightToLeft.
                // For example, an LL carrier on a RightToLeft ke row is skipped. One message
                // covers all reported rows and jumps to the first.
                foreach (var ycToCheck in checkYcBasePosition)
                {   // for yarns with basePosition Left check, that no outside is programmed
                    var ycInTableOfOrder = tableYc.FirstOrDefault(tmpYc => tmpYc.Key.Key == ycToCheck.Key.Key);
                    bool ycBasePositionIsLeft = ycInTableOfOrder.BasePosition == BasePosition.L || ycInTableOfOrder.BasePosition == BasePosition.Left
                                                 || ycInTableOfOrder.BasePosition == BasePosition.LL || ycInTableOfOrder.BasePosition == BasePosition.LLL || ycInTableOfOrder.BasePosition == BasePosition.LLLL;

                    var keRow = ke.StateData.GetRowByIndex(ycToCheck.Value.keRowIndex);

                    if (ycBasePositionIsLeft && keRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction != CarriageDirection.LeftToRight) continue;

                    if (!ycBasePositionIsLeft && keRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction != CarriageDirection.RightToLeft) continue;


                    if (positionInPattern == Position<uint>.Empty)
                    {
                        positionInPattern = new Position<uint>(State.GetColumnByIndex(0).ColumnId, ycToCheck.Value.rowIdInPattern);
                    }

                    rowSearchDefinitions.Add(searchSyntaxGenerator.SearchRowById(ycToCheck.Value.rowIdInPattern));
                }

                if (rowSearchDefinitions.Any())
                {
                    AddMessage(new KIS_WrongCarriageDirInKeToBasePositionMessage(ke.MetaData.Name, State, rowSearchDefinitions, positionInPattern));
                }               

                var insertYc = DependencyInjectionFactory.GetInstance<IProcessUnitInsertYarnCarrier>();
                // firstRowIdOfPattern is looked up by uid, so the index passed to insertYc
                // reflects every row inserted above it.
                var lastRowOfPreTranslation = State.GetRowByUid(firstRowIdOfPattern);
                insertYc.Init(State);
                insertYc.Start(0, (ushort)lastRowOfPreTranslation.RowIndex);

                #endregion CheckCycles

                #region CorrectFinishedKnitInset

                // Collects the used carriers whose order table entry is set to StopAtSenEdge;
                // carriers missing from the table are ignored.
                var firedDownYcKeys = new List<Key16>();
                foreach (var ycKey in State.UsedYarnCarriers)
                {
                    var ycId = tableYc.FirstOrDefault(tmpYc => tmpYc.Key.Key == ycKey.Key);
                    if (ycId != null && ycId.KnitInSetting == KnitInSetting.StopAtSenEdge)
                    {
                        firedDownYcKeys.Add(ycKey);
                    }
                }

                if (firedDownYcKeys.Any())
                {
                    // Searches backwards from the row before the pattern start. In the last knit
                    // row that uses each StopAtSenEdge carrier, that carrier's border position is
                    // set to its SEN position (SenPos).
                    for (int i = lastRowOfPreTranslation.RowIndex - 1; i >= 0; i--)
                    {
                        var row = State.GetRowByIndex(i);
                        if (!row.IsKnitRow) continue;
                        // A writable copy of the row's carrier data; it is written back with Set
                        // for each carrier changed.
                        var controlDataYcsWriteable = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        foreach (var YC in controlDataYcsWriteable)
                        {
                            if (firedDownYcKeys.Contains(YC.YcColorKey))
                            {
                                YC.BorderPos = IControlDataEnums.YCBorderPos.SenPos;
                                row.Set(ControlDataKind.Ycs, controlDataYcsWriteable);
                                // Removing the key makes sure only the last occurrence is stopped at the SEN edge.
                                // Earlier rows keep their setting.
                                firedDownYcKeys.Remove(YC.YcColorKey);
                            }
                        }
                        // The search ends as soon as every such carrier has been stopped at the SEN edge.
                        if (firedDownYcKeys.Count == 0) break;
                    }
                }

                #endregion CorrectFinishedKnitInset

                #region removeYarnCarrier

                // All wrong color keys are joined into one description string with no separator,
                // and the message is added without a jump position.
                if (queryListWrongColorInKe.Any())
                {
                    string description = "";
                    foreach (var ycKey in queryListWrongColorInKe)
                    {
                        description +=  (ycKey.ToString());
                    }

                    AddMessage(new KIS_WrongColorInKeMessage(ke.MetaData.Name, description, null));
                }

                #endregion removeYarnCarrier

                // keep the row number that should't change any longer, is the first row of the pattern after designFirstRow correction 
                // in case  there is no designFirst

                if (customMetaData != null)
                {
                    // The stored start uid is updated only when the metadata entry existed at the
                    // start of the call.
                    uint newUidOfFirstRowForTechnicalProcessing = rowBeforeFirstRow == null ? State.FirstRow.RowId : State.GetNextRow(rowBeforeFirstRow).RowId;
                    State.MetaData.SetCustomMetaData("UidOfFirstRowForTechnicalProcessing", new CustomMetaDataItem() { Value = newUidOfFirstRowForTechnicalProcessing });
                }
            }
        }
        #endregion PublicMethods

        #endregion ApiInterface
    }
}
