using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static Phx.Components.Technic.IProcessUnitSharedMethods;

using Differences = System.Collections.Generic.Dictionary<int, bool>;
using ModuleType = Phx.Components.Data.PatternData.KnittingElements.ModuleTypes;
using Position2DId = (uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? kind);

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// Procedure KEC_KEBlockPositioning with connection point checker
        /// </summary>
        /// <param name="allCpInfos">All connection point descriptions</param>
        /// <param name="doCreateErrorMessages">True: error messages shall be created</param>
        /// <returns>True: all OK</returns>
        public bool CheckWithConnectionPointList(out IEnumerable<IConnectionPointInfo> allCpInfos, bool doCreateErrorMessages)
        {
            // Return values
            bool ok = true;
            // Collects the records of every tile that reaches the end of the checks. It becomes
            // allCpInfos, so a false result can still come with records, including those of a tile
            // whose later direction, position or nesting checks failed.
            List<ConnectionPointInfo> cpInfos = new List<ConnectionPointInfo>();

            // The shared helper is resolved from the dependency injection factory and cast to its
            // interface. It is used only for its carriage direction tests, IsDirectionLeftToRight
            // and IsDirectionRightToLeft.
            IProcessUnitSharedMethods sharedMethods = (IProcessUnitSharedMethods)DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

            // The module's state data is handed to the helper before any of its direction tests
            // run below. It is the same state object that the rows, columns and messages of this
            // method read from.
            sharedMethods.State = Module.StateData;

            // Each region gets its own direction map, so rowAndCarDir lookups inside this loop
            // only see rows of the current region. Connection points never pair across tiles,
            // because cpInfoList is created anew for each tile.
            foreach (IModuleRegionData region in Module.StateData.Regions)
            {
                // Maps a row index to the row's forced carriage direction, or to null for a row
                // set to auto. Transfer rows are never added. Each row index is entered once, even
                // when several tiles cover that row.
                Dictionary<int, CarriageDirection?> rowAndCarDir = new Dictionary<int, CarriageDirection?>();

                // Tiles that Module.GetTilesOfKe returns for the region's first to last row index.
                // They are turned into a list because they are enumerated twice below: once by the
                // row 0 test and once by the tile loop.
                List<KeTile> keTiles = Module.GetTilesOfKe(region.FirstRow.RowIndex,
                                                           region.LastRow.RowIndex).ToList();

                // Any row with RowIndex 0 in any tile sets the class field
                // doCheckSearchAttribsOutOfTiles. This method only sets the field to true and
                // never resets it.
                if (keTiles.Any(x => x.RowList.Any(x => x.RowIndex == 0)))
                {
                    // there are search attributes out of tiles (row 0)
                    doCheckSearchAttribsOutOfTiles = true;
                }

                foreach (KeTile keTile in keTiles)
                {
                    // Alias of the loop variable. The records created below store keTile itself,
                    // which is the same tile object.
                    KeTile actKeTile = keTile;

                    // Connection points of this tile only. A point opened by a symbol is closed by
                    // the next matching symbol with the same range key, in the same row or a later
                    // one. The whole list is checked after the row loop.
                    List<ConnectionPointInfo> cpInfoList = new List<ConnectionPointInfo>();

                    // Counts the SubTile rows met so far in this tile. Each record stores the
                    // count at its creation, and the nesting check groups by it, so points before
                    // and after a SubTile row are never compared there.
                    int subTileNr = 0;

                    // Iterate with rows against start row index
                    for (int rowIndex = region.FirstRow.RowIndex; rowIndex <= region.LastRow.RowIndex; rowIndex++)
                    {
                        // The tile's row for the current region row, or null when the tile has no
                        // row with this index. Null rows are skipped entirely, and so are rows
                        // marked with NoConnection, KE_NoConnectionStart or KE_NoConnectionEnd.
                        KeTile.RowData actKeTileRow = actKeTile.RowList.FirstOrDefault(x => x.RowIndex == rowIndex);

                        //In area of KeTile
                        if (actKeTileRow != null
                            && actKeTileRow.SymbolId != SymbolId.NoConnection
                            && actKeTileRow.SymbolId != SymbolId.KE_NoConnectionStart
                            && actKeTileRow.SymbolId != SymbolId.KE_NoConnectionEnd)
                        {
                            // The SubTile counter is raised before the row is processed. Records
                            // created in this very row therefore already carry the new number.
                            if (actKeTileRow.SymbolId == SymbolId.SubTile)
                            {
                                subTileNr++;
                            }

                            // Module.StateData.Rows is indexed by row index here. The same index
                            // serves as the key of rowAndCarDir and as the Y of every Position
                            // below.
                            IRowData row = Module.StateData.Rows[rowIndex];

                            // Symbol per needle of this row. Only ConnectionPointTypeA, TypeB and
                            // TypeC values are tested in this method, and TypeB is tested only
                            // while jacquard ranges are cut.
                            INeedleDataSymbolId keSymbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

                            // Design rows must carry no A or C connection point symbol inside the
                            // tile's needle span. Each hit sets ok to false and adds the needle to
                            // the KEC_ConnectionPointInDesignRow message. Design rows open no
                            // records.
                            if (row.IsDesignRow)
                            {
                                for (int pos = actKeTile.FromNeedle; pos <= actKeTile.ToNeedle; pos++)
                                {
                                    if (keSymbolId[pos] == SymbolId.ConnectionPointTypeA
                                        || keSymbolId[pos] == SymbolId.ConnectionPointTypeC)
                                    {
                                        // KEC_ConnectionPointInDesignRow
                                        ok = false;

                                        // Without messages only ok matters, so the needle scan
                                        // stops at the first hit. The break leaves only this
                                        // needle loop, and the row loop goes on.
                                        if (!doCreateErrorMessages)
                                        {
                                            break;
                                        }

                                        // Messages address cells by column and row id rather than
                                        // by index. The column id comes from the needle index and
                                        // the row id from the row itself.
                                        uint columnId = Module.StateData.GetColumnByIndex(pos).ColumnId;

                                        // The pin position carries no control data kind. The
                                        // search query selects this single cell.
                                        Position2DId pinPos = (columnId, row.RowId, null);
                                        string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, row.RowId);

                                        // The first hit of a kind creates the message with
                                        // one-element lists. Later hits append to its PinPositions
                                        // and SelectionQueries, so one message per kind collects
                                        // all the positions of the call. Every message kind below
                                        // uses the same pattern.
                                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointInDesignRow))
                                        {
                                            IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                            IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                            kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointInDesignRow] =
                                                new KEC_ConnectionPointInDesignRowMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                        }
                                        else
                                        {
                                            kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointInDesignRow].PinPositions.Add(pinPos);
                                            kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointInDesignRow].SelectionQueries.Add(searchQuery);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Front color per needle. A new record takes the color of its
                                // opening needle, and the color check later groups the records by
                                // that color.
                                INeedleDataColorIndexFront keColorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);

                                // Front and rear needle actions per needle. They decide which
                                // needles knit, which sets Used, MinNeedleWithNa and
                                // MaxNeedleWithNa, and which needles hold a search attribute in
                                // the outer-edge checks.
                                INeedleDataNeedleActionFront keNeedleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                                INeedleDataNeedleActionRear keNeedleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                                // With an offset of 0, every rear lookup reads the same needle as
                                // the front lookup, and posRear always lies inside the current
                                // range.
                                const int searchAttributOffset = 0;

                                // Build dictionary with row index and carriage direction
                                if (!row.IsTransferRow && !rowAndCarDir.ContainsKey(row.RowIndex))
                                {
                                    // Read only on the first non-transfer visit of a row index. A
                                    // second tile covering the same row reuses the stored value.
                                    IControlDataCarriageDirection carDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                                    if (!carDir.IsAuto && true /* carDir.CarriageDirectionInstruction != CarriageDirection.AUTO: other version */)
                                    {
                                        // A non-auto row stores its CarriageDirectionInstruction.
                                        // This later counts as a forced direction in
                                        // IsDirectionForced and in the checks of the records that
                                        // span this row.
                                        rowAndCarDir.Add(row.RowIndex, carDir.CarriageDirectionInstruction);
                                    }
                                    else
                                    {
                                        // A row set to auto maps to null. Later code reads null as
                                        // unforced: it leaves IsDirectionForced false, and it is
                                        // what makes a direction required when a record spans the
                                        // row.
                                        rowAndCarDir.Add(row.RowIndex, null);
                                    }
                                }

                                // One entry per needle range of this tile row. Each entry starts
                                // unused, with 0 as both knitting bounds, and the scan below fills
                                // those bounds in. The entry's index or range mark becomes the key
                                // that pairs symbols.
                                List<NeedleRange> needlePositionTable = new List<NeedleRange>();

                                if (false /* Module.ModuleType == ModuleTypes.InlayMesh: other version */
                                    && actKeTileRow.RangeMarkRanges != null
                                    && actKeTileRow.RangeMarkRanges.Any())
                                {
                                    int startPos = actKeTile.ToNeedle;
                                    var rangeMarks = actKeTileRow.RangeMarkRanges.Where(x => true /* x.RangeMark != NeedleRangeMark.MeshPattern: other version */).ToArray();

                                    for (int rangeMarkIndex = 0; rangeMarkIndex < rangeMarks.Length; rangeMarkIndex++)
                                    {
                                        int fromPos = rangeMarkIndex == 0 ? actKeTile.FromNeedle : startPos + 1;
                                        int toPos;

                                        if (rangeMarkIndex == rangeMarks.Length - 1)
                                        {
                                            startPos = actKeTile.ToNeedle;
                                        }
                                        else
                                        {
                                            int lastToNeedle = rangeMarks[rangeMarkIndex].ToNeedle;
                                            int nextFromNeedle = rangeMarks[rangeMarkIndex + 1].FromNeedle;
                                            startPos = lastToNeedle + (nextFromNeedle - lastToNeedle) / 2;
                                        }

                                        toPos = startPos;

                                        NeedleRange newRange = new NeedleRange()
                                        {
                                            FromNeedle = fromPos,
                                            ToNeedle = toPos,
                                            MinNeedleWithNa = 0,
                                            MaxNeedleWithNa = 0,
                                            RangeMark = rangeMarks[rangeMarkIndex].RangeMark,
                                            Used = false
                                        };
                                        needlePositionTable.Add(newRange);
                                    }
                                }
                                else if (Module.ModuleType != ModuleTypes.JacquardElement
                                    || keNeedleActionFront.Occurrences.All(x => x == (NeedleActionId)0)) // All 'b' in the row no search attribute
                                {
                                    // Non-jacquard modules, and jacquard rows whose front actions
                                    // are all NeedleActionId 0, get a single range spanning the
                                    // whole tile width. All symbols of such a row share range key
                                    // 0.
                                    NeedleRange newRange = new NeedleRange()
                                    {
                                        FromNeedle = actKeTile.FromNeedle,
                                        ToNeedle = actKeTile.ToNeedle,
                                        MinNeedleWithNa = 0,
                                        MaxNeedleWithNa = 0,
                                        RangeMark = NeedleRangeMark.Empty,
                                        Used = false
                                    };
                                    needlePositionTable.Add(newRange);
                                }
                                else
                                {
                                    // A jacquard needle position range
                                    int startPos = actKeTile.ToNeedle;
                                    // Jacquard rows are cut so that each run of symbols ends a
                                    // range halfway between the needle before the run and the
                                    // needle after it. Example for tile needles 10..20 with
                                    // symbols at 12 and 17: pos 13 closes [10..12], since
                                    // 11+(13-11)/2 is 12. Pos 18 closes [13..17], since
                                    // 16+(18-16)/2 is 17. Pos 20 closes [18..20] at the tile end.
                                    int nextStartPos = actKeTile.FromNeedle;
                                    // Last needle without a symbol, -1 until one is seen. A range
                                    // can be cut only after a needle without a symbol has been
                                    // met, so a tile whose needles all carry symbols yields no
                                    // range.
                                    int lastEmptyPos = -1;
                                    // True while the needles since the last needle without a
                                    // symbol all carried a symbol.
                                    bool jacquardRange = false;

                                    for (int pos = actKeTile.FromNeedle; pos <= actKeTile.ToNeedle; pos++)
                                    {
                                        // Set by either branch below when the current needle ends
                                        // a range. The range end is taken from startPos.
                                        bool addRange = false;

                                        if (false /* keNeedleActionFront[pos] == NeedleActionId.KO: other version */
                                            || keSymbolId[pos] == SymbolId.ConnectionPointTypeA
                                            || keSymbolId[pos] == SymbolId.ConnectionPointTypeC
                                            || keSymbolId[pos] == SymbolId.ConnectionPointTypeB)
                                        {
                                            jacquardRange = true;

                                            // A symbol on the last needle closes the final range
                                            // at the tile end, but only when some earlier needle
                                            // had no symbol.
                                            if (pos == actKeTile.ToNeedle && lastEmptyPos >= 0)
                                            {
                                                // Add last needle to complete range
                                                addRange = true;
                                                startPos = pos;
                                            }

                                        }
                                        else
                                        {
                                            // This is the first needle without a symbol after a
                                            // run of symbols. The range ends at the integer
                                            // midpoint between this needle and the needle without
                                            // a symbol before the run.
                                            if (jacquardRange && lastEmptyPos >= 0)
                                            {
                                                // We have a range between last empty position and first new knit action
                                                addRange = true;
                                                startPos = lastEmptyPos + (pos - lastEmptyPos) / 2;
                                            }
                                            else if (pos == actKeTile.ToNeedle)
                                            {
                                                // End of tile
                                                addRange = true;
                                                // Otherwise, the last needle of the tile closes the
                                                // final range exactly at the tile end.
                                                startPos = pos;
                                            }

                                            // Every needle without a symbol becomes the new gap
                                            // anchor and ends any run of symbols.
                                            lastEmptyPos = pos;
                                            jacquardRange = false;
                                        }

                                        if (addRange)
                                        {
                                            // Ranges are contiguous: each one starts at
                                            // nextStartPos, right after the end of the range
                                            // before it. The first range starts at the tile's
                                            // FromNeedle.
                                            var newRange = new NeedleRange()
                                            {
                                                FromNeedle = nextStartPos,
                                                ToNeedle = startPos,
                                                MinNeedleWithNa = 0,
                                                MaxNeedleWithNa = 0,
                                                RangeMark = NeedleRangeMark.Empty,
                                                Used = false
                                            };
                                            needlePositionTable.Add(newRange);
                                            addRange = false;
                                            nextStartPos = startPos + 1;
                                        }
                                    }
                                }

                                // Each range is scanned from left to right. Records created in a
                                // range carry its key, so symbols of different ranges in the same
                                // row never pair.
                                for (int rangeIndex = 0; rangeIndex < needlePositionTable.Count; rangeIndex++)
                                {
                                    ConnectionPointInfo actCpInfo = null;

                                    // Range key: the range index when the range mark's byte value
                                    // is 0, otherwise that byte value. Because unmarked keys are
                                    // table positions, a point opened in the first range of one
                                    // row is closed by a symbol in the first range of a later row.
                                    // Example: two unmarked ranges get keys 0 and 1.
                                    int cpRangePosKey = ((byte)needlePositionTable[rangeIndex].RangeMark == 0 ? rangeIndex : (byte)needlePositionTable[rangeIndex].RangeMark);

                                    // Cursor over the range, inclusive of ToNeedle. It advances by
                                    // exactly one needle per pass, including after a symbol.
                                    int posFront = needlePositionTable[rangeIndex].FromNeedle;

                                    while (posFront <= needlePositionTable[rangeIndex].ToNeedle)
                                    {
                                        // A needle counts as knitting when IsEmptyOrNANot is false
                                        // for its front action. If it holds no A or C symbol, it
                                        // also counts when IsEmptyOrNANot is false for its rear
                                        // action, because the && terms bind before the ||. The
                                        // first knitting needle sets MinNeedleWithNa, and each one
                                        // moves MaxNeedleWithNa.
                                        var posRear = posFront - searchAttributOffset;

                                        // Knit range after loop
                                        if ((!keNeedleActionFront[posFront].IsEmptyOrNANot()
                                                && true /* keNeedleActionFront[posFront] != NeedleActionId.KO: other version */)
                                            || (keSymbolId[posFront] != SymbolId.ConnectionPointTypeA
                                                && keSymbolId[posFront] != SymbolId.ConnectionPointTypeC)
                                            && posRear >= needlePositionTable[rangeIndex].FromNeedle
                                            && posRear <= needlePositionTable[rangeIndex].ToNeedle
                                            && !keNeedleActionRear[posRear].IsEmptyOrNANot()
                                            && true /* keNeedleActionRear[posRear] != NeedleActionId.KO: other version */)
                                        {
                                            // Used also records whether knitting lies left of a
                                            // symbol met later in the same scan. The new and
                                            // closing branches below read it for IsLeftIn and
                                            // IsLeftOut.
                                            if (!needlePositionTable[rangeIndex].Used)
                                            {
                                                needlePositionTable[rangeIndex].Used = true;
                                                needlePositionTable[rangeIndex].MinNeedleWithNa = posFront;
                                            }

                                            needlePositionTable[rangeIndex].MaxNeedleWithNa = posFront;
                                        }

                                        // An A or C symbol either opens a new record or closes the
                                        // open record with the same key. TypeB symbols only cut
                                        // jacquard ranges and never open records.
                                        if (keSymbolId[posFront] == SymbolId.ConnectionPointTypeA
                                            || keSymbolId[posFront] == SymbolId.ConnectionPointTypeC)
                                        {
                                            // Finds the open point with this range key. Points
                                            // that are already closed are not taken again.
                                            actCpInfo = cpInfoList.Find(p => p.RangeKey == cpRangePosKey && p.SecondPoint.Y == 0);

                                            // No open record has this key, so the symbol opens
                                            // one. IsLeftIn is true when no knitting needle was
                                            // seen left of it in this range, which means the
                                            // knitting lies to its right.
                                            if (actCpInfo == null)
                                            {
                                                PhxSpan<int> repetitionSpan = PhxSpan<int>.Empty;

                                                if (actKeTileRow.RangeMarkRanges != null
                                                    && actKeTileRow.RangeMarkRanges.Count > 0)
                                                {
                                                    foreach (var markItem in actKeTileRow.RangeMarkRanges)
                                                    {
                                                        if (false /* markItem.RangeMark == NeedleRangeMark.Repetition: other version */
                                                            && markItem.FromNeedle >= needlePositionTable[rangeIndex].FromNeedle
                                                            && markItem.ToNeedle <= needlePositionTable[rangeIndex].ToNeedle)
                                                        {
                                                            repetitionSpan = new PhxSpan<int>(markItem.FromNeedle, markItem.ToNeedle - markItem.FromNeedle + 1);
                                                            break;
                                                        }
                                                    }
                                                }

                                                // The offsets with NA start at int.MaxValue and
                                                // int.MinValue, so the first Math.Min and Math.Max
                                                // at the end of a range replace them. SecondPoint
                                                // stays Empty until a closing symbol arrives, and
                                                // the open test above reads SecondPoint.Y == 0.
                                                // IsConstantDirection is true only for a TypeC
                                                // opening symbol.
                                                actCpInfo = new ConnectionPointInfo()
                                                {
                                                    KeTile = keTile,
                                                    MinOffsetXWithNa = int.MaxValue,
                                                    MaxOffsetXWithNa = int.MinValue,
                                                    Color = keColorFront[posFront],
                                                    IsLeftIn = !needlePositionTable[rangeIndex].Used,
                                                    CpKind = ConnectionPointKind.Undefined,
                                                    FirstPoint = new Position<int>() { X = posFront, Y = row.RowIndex },
                                                    SecondPoint = Position<int>.Empty,
                                                    RepetitionSpan = repetitionSpan,
                                                    SubTileNr = subTileNr,
                                                    RangeKey = cpRangePosKey,
                                                    NeedleRangeSpan = new PhxSpan<int>(needlePositionTable[rangeIndex].FromNeedle,
                                                                                       needlePositionTable[rangeIndex].ToNeedle - needlePositionTable[rangeIndex].FromNeedle + 1),
                                                    IsDirectionForced = rowAndCarDir.ContainsKey(row.RowIndex) && (rowAndCarDir[row.RowIndex].HasValue),
                                                    IsConstantDirection = keSymbolId[posFront] == SymbolId.ConnectionPointTypeC,
                                                    IsNested = false, // Will be initialized at the end of the loop
                                                    IsValid = true
                                                };

                                                cpInfoList.Add(actCpInfo);
                                            }
                                            else
                                            {
                                                // A matching open record is closed here. IsLeftOut
                                                // is true when no knitting needle was seen left of
                                                // the closing symbol in this range.
                                                actCpInfo.SecondPoint = new Position<int>(posFront, row.RowIndex);
                                                actCpInfo.IsLeftOut = !needlePositionTable[rangeIndex].Used;
                                                // Kind: both points in one row give Type_a. Across
                                                // rows, equal entry and exit sides give Type_b, and
                                                // different sides give Type_c. Example: open at
                                                // (11,5) left-in, knitting on 12..18, close at
                                                // (19,5) after knitting was seen, so IsLeftOut is
                                                // false and the kind is Type_a.
                                                actCpInfo.CpKind = (actCpInfo.FirstPoint.Y == actCpInfo.SecondPoint.Y) ? ConnectionPointKind.Type_a
                                                                                                                      : ((actCpInfo.IsLeftIn == actCpInfo.IsLeftOut)
                                                                                                                        ? ConnectionPointKind.Type_b : ConnectionPointKind.Type_c);
                                                // The forced state is taken again from the closing
                                                // row and replaces the value set by the opening row.
                                                actCpInfo.IsDirectionForced = rowAndCarDir.ContainsKey(row.RowIndex) && (rowAndCarDir[row.RowIndex].HasValue);

                                                // A same-row record in a forced right-to-left row
                                                // has its sides flipped and its two points swapped,
                                                // so it is entered from the right. CpKind stays
                                                // Type_a.
                                                if (actCpInfo.CpKind == ConnectionPointKind.Type_a
                                                    && actCpInfo.IsDirectionForced
                                                    && sharedMethods.IsDirectionRightToLeft(rowAndCarDir[row.RowIndex]))
                                                {
                                                    // Wrong type "a" cp in forced reversed knitting direction,
                                                    // change it to "b" cp
                                                    actCpInfo.IsLeftIn = false;
                                                    actCpInfo.IsLeftOut = true;
                                                    (actCpInfo.SecondPoint, actCpInfo.FirstPoint) = (actCpInfo.FirstPoint, actCpInfo.SecondPoint);
                                                }
                                            }
                                        }

                                        posFront++;
                                    }

                                    // Knitting bounds of this range after the scan. Both stay 0
                                    // when no needle knits, so the checks below then look at
                                    // needle 0 and its neighbors.
                                    int minPosWithNa = needlePositionTable[rangeIndex].MinNeedleWithNa;
                                    int maxPosWithNa = needlePositionTable[rangeIndex].MaxNeedleWithNa;

                                    // actCpInfo holds the record last opened or closed in this
                                    // range, or null when the range had no A or C symbol. Only
                                    // that record gets the edge checks below, even if the range
                                    // held several symbols.
                                    if (actCpInfo != null)
                                    {
                                        // Check knit actions
                                        bool knitInActionsExists = keNeedleActionFront[minPosWithNa].IsKnitting()
                                                                   || keNeedleActionRear[minPosWithNa - searchAttributOffset].IsKnitting();
                                        // Tell whether the leftmost and the rightmost knitting
                                        // needles have a knitting action on the front or the rear
                                        // bed. These gate the neighbor checks of both points.
                                        bool knitOutActionsExists = keNeedleActionFront[maxPosWithNa].IsKnitting()
                                                                    || keNeedleActionRear[maxPosWithNa - searchAttributOffset].IsKnitting();

                                        // The record was opened in this row, so its knit-in
                                        // offsets take this range's knitting bounds.
                                        if (actCpInfo.FirstPoint.Y == row.RowIndex) // First point is defined
                                        {
                                            actCpInfo.KnitInOffsetXLeft = minPosWithNa;
                                            actCpInfo.KnitInOffsetXRight = maxPosWithNa;

                                            // Distance between a point and the knitting it
                                            // borders: the point must sit on the needle directly
                                            // beside the knitting.
                                            const int outerEdgeCheckOffset = 1;

                                            // The opening symbol must sit right next to the
                                            // knitting on its own side, with a knitting action
                                            // there. A left-in point needs FirstPoint.X == min -
                                            // 1, and a right-in point needs max + 1. Example: with
                                            // knitting on 12..18, a left-in point at 11 passes and
                                            // one at 10 fails with KEC_ConnectionPointNeighborNa.
                                            // The & evaluates both bool operands.
                                            if (actCpInfo.IsLeftIn && !((actCpInfo.FirstPoint.X == minPosWithNa - outerEdgeCheckOffset) & knitInActionsExists)
                                                || (!actCpInfo.IsLeftIn && !((actCpInfo.FirstPoint.X == maxPosWithNa + outerEdgeCheckOffset) & knitOutActionsExists)))
                                            {
                                                // KEC_ConnectionPointNeighborNa

                                                actCpInfo.IsValid = false;

                                                // The record is marked invalid and ok is cleared in
                                                // both modes. Only the message depends on the flag.
                                                if (doCreateErrorMessages)
                                                {
                                                    // The pin marks the opening symbol's cell, found
                                                    // from its needle and row index.
                                                    uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                                    uint rowId = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;


                                                    Position2DId pinPos = (columnId, rowId, null);
                                                    string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointNeighborNa))
                                                    {
                                                        IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                        IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNeighborNa] =
                                                            new KEC_ConnectionPointNeighborNaMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                    }
                                                    else
                                                    {
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNeighborNa].PinPositions.Add(pinPos);
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNeighborNa].SelectionQueries.Add(searchQuery);
                                                    }
                                                }

                                                ok = false;
                                            }

                                            // Check search attributes (outer edges)
                                            // Jacquard only
                                            if (Module.ModuleType == ModuleTypes.JacquardElement)
                                            {
                                                // Outside the point, between it and the range edge,
                                                // every needle must be don't-care on both beds.
                                                // Left-in points scan from FirstPoint.X - 1 down to
                                                // the start of the stored span. A hit adds the
                                                // needle to KEC_ConnectionPointOuterEdge.
                                                if (actCpInfo.IsLeftIn)
                                                {
                                                    for (int xPos = actCpInfo.NeedleRangeSpan.Start, posX = actCpInfo.FirstPoint.X - 1; posX >= xPos; posX--)
                                                    {
                                                        if (!keNeedleActionFront[posX].IsDontCare()
                                                            || !keNeedleActionRear[posX - searchAttributOffset].IsDontCare())
                                                        {
                                                            // a search attribute in range
                                                            ok = false;

                                                            // Without messages, the first hit ends this scan
                                                            // only. The remaining checks of the record and of
                                                            // the tile still run.
                                                            if (!doCreateErrorMessages)
                                                            {
                                                                break;
                                                            }

                                                            // The pin marks the needle that holds the search
                                                            // attribute, in the row of the opening point.
                                                            uint columnId = Module.StateData.GetColumnByIndex(posX).ColumnId;
                                                            uint rowId = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;

                                                            actCpInfo.IsValid = false;

                                                            Position2DId pinPos = (columnId, rowId, null);
                                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointOuterEdge))
                                                            {
                                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge] =
                                                                    new KEC_ConnectionPointOuterEdgeMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                            }
                                                            else
                                                            {
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].PinPositions.Add(pinPos);
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].SelectionQueries.Add(searchQuery);
                                                            }
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // Right-in points scan from FirstPoint.X + 1 up to
                                                    // the last needle of the stored span, Start + Count
                                                    // - 1, which equals the ToNeedle of the range the
                                                    // record opened in.
                                                    for (int xPos = actCpInfo.NeedleRangeSpan.Start + actCpInfo.NeedleRangeSpan.Count - 1, posX = actCpInfo.FirstPoint.X + 1; posX <= xPos; posX++)
                                                    {
                                                        if (!keNeedleActionFront[posX].IsDontCare()
                                                            || !keNeedleActionRear[posX - searchAttributOffset].IsDontCare())
                                                        {
                                                            actCpInfo.IsValid = false;

                                                            // a search attribute in range
                                                            ok = false;

                                                            if (!doCreateErrorMessages)
                                                            {
                                                                break;
                                                            }

                                                            uint columnId = Module.StateData.GetColumnByIndex(posX).ColumnId;
                                                            uint rowId = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;

                                                            Position2DId pinPos = (columnId, rowId, null);
                                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointOuterEdge))
                                                            {
                                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge] =
                                                                    new KEC_ConnectionPointOuterEdgeMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                            }
                                                            else
                                                            {
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].PinPositions.Add(pinPos);
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].SelectionQueries.Add(searchQuery);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The record was closed in this row, which may be the same
                                        // row it opened in. Its knit-out offsets take this range's
                                        // knitting bounds, and the neighbor and outer-edge checks
                                        // run for SecondPoint, with IsLeftOut in place of
                                        // IsLeftIn.
                                        if (actCpInfo.SecondPoint.Y == row.RowIndex) // Second point is defined too
                                        {
                                            actCpInfo.KnitOutOffsetXLeft = minPosWithNa;
                                            actCpInfo.KnitOutOffsetXRight = maxPosWithNa;

                                            const int outerEdgeCheckOffset = 1;

                                            // A left-out point needs SecondPoint.X == min - 1 with
                                            // a knitting action at min. A right-out point needs
                                            // max + 1 with a knitting action at max. Example: with
                                            // knitting on 12..18, a right-out point at 19 passes
                                            // and one at 20 fails.
                                            if (actCpInfo.IsLeftOut && !((actCpInfo.SecondPoint.X == minPosWithNa - outerEdgeCheckOffset) & knitInActionsExists)
                                                || (!actCpInfo.IsLeftOut && !((actCpInfo.SecondPoint.X == maxPosWithNa + outerEdgeCheckOffset) & knitOutActionsExists)))
                                            {
                                                // KEC_ConnectionPointNeighborNa

                                                actCpInfo.IsValid = false;

                                                ok = false;

                                                if (doCreateErrorMessages)
                                                {
                                                    // The pin marks the closing symbol's cell, found
                                                    // from the second point's needle and row index.
                                                    uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.SecondPoint.X).ColumnId;
                                                    uint rowId = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                                    Position2DId pinPos = (columnId, rowId, null);
                                                    string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointNeighborNa))
                                                    {
                                                        IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                        IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNeighborNa] =
                                                            new KEC_ConnectionPointNeighborNaMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                    }
                                                    else
                                                    {
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNeighborNa].PinPositions.Add(pinPos);
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNeighborNa].SelectionQueries.Add(searchQuery);
                                                    }
                                                }

                                            }

                                            // Check search attributes (outer edges)
                                            // Jacquard only
                                            if (Module.ModuleType == ModuleTypes.JacquardElement)
                                            {
                                                // These scans use the bounds of the range the record
                                                // closes in. These can differ from the
                                                // NeedleRangeSpan stored when the record opened in
                                                // an earlier row.
                                                if (actCpInfo.IsLeftOut)
                                                {
                                                    // Scans from the needle next to the closing cp down
                                                    // to the start of its needle range.
                                                    for (int posX = actCpInfo.SecondPoint.X - 1; posX >= needlePositionTable[rangeIndex].FromNeedle; posX--)
                                                    {
                                                        if (!keNeedleActionFront[posX].IsDontCare()
                                                            || !keNeedleActionRear[posX - searchAttributOffset].IsDontCare())
                                                        {
                                                            actCpInfo.IsValid = false;

                                                            // a search attribute in range
                                                            ok = false;

                                                            // Without messages, the first hit ends this scan.
                                                            // Note that IsValid and ok were already set above.
                                                            if (!doCreateErrorMessages)
                                                            {
                                                                break;
                                                            }

                                                            uint columnIxc = Module.StateData.GetColumnByIndex(posX).ColumnId;
                                                            uint rowIdx = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                                            Position2DId pinPos = (columnIxc, rowIdx, null);
                                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnIxc, rowIdx);

                                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointOuterEdge))
                                                            {
                                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge] =
                                                                    new KEC_ConnectionPointOuterEdgeMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                            }
                                                            else
                                                            {
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].PinPositions.Add(pinPos);
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].SelectionQueries.Add(searchQuery);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Scans from the needle next to the closing cp up to
                                                    // the last needle of its needle range.
                                                    for (int posX = actCpInfo.SecondPoint.X + 1; posX <= needlePositionTable[rangeIndex].ToNeedle; posX++)
                                                    {
                                                        if (!keNeedleActionFront[posX].IsDontCare()
                                                            || !keNeedleActionRear[posX - searchAttributOffset].IsDontCare())
                                                        {
                                                            actCpInfo.IsValid = false;

                                                            // a search attribute in range
                                                            ok = false;

                                                            if (!doCreateErrorMessages)
                                                            {
                                                                break;
                                                            }

                                                            // The pin marks the needle that holds the search
                                                            // attribute, in the row of the closing point.
                                                            uint columnIdx = Module.StateData.GetColumnByIndex(posX).ColumnId;
                                                            uint rowIdx = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                                            Position2DId pinPos = (columnIdx, rowIdx, null);
                                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnIdx, rowIdx);

                                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointOuterEdge))
                                                            {
                                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge] =
                                                                    new KEC_ConnectionPointOuterEdgeMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                            }
                                                            else
                                                            {
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].PinPositions.Add(pinPos);
                                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointOuterEdge].SelectionQueries.Add(searchQuery);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // A used range widens the overall knitting extent of every
                                    // record with this key that covers this row. Such a record
                                    // opened at or before this row and is either still open or
                                    // closes at or after it.
                                    if (needlePositionTable[rangeIndex].Used) // Need position range is used
                                    {
                                        int actKeRowIndex = row.RowIndex;

                                        foreach (ConnectionPointInfo cpi in cpInfoList.Where(p => p.RangeKey == cpRangePosKey
                                                                                                  && p.FirstPoint.Y <= actKeRowIndex
                                                                                                  && (p.SecondPoint.Y == 0 || p.SecondPoint.Y >= actKeRowIndex)))
                                        {
                                            // MinOffsetXWithNa and MaxOffsetXWithNa end up as the
                                            // widest knitting bounds over all rows the record
                                            // covers. Example: bounds 12..18 in row 5 and 10..16
                                            // in row 6 give 10..18.
                                            cpi.MinOffsetXWithNa = Math.Min(cpi.MinOffsetXWithNa, minPosWithNa);
                                            cpi.MaxOffsetXWithNa = Math.Max(cpi.MaxOffsetXWithNa, maxPosWithNa);
                                        }

                                        // Only in the run without messages, a knit-row range that
                                        // knits but held no A or C symbol gets a synthetic
                                        // round-knitting record. That record spans one needle
                                        // beyond each side of the knitting.
                                        if (!doCreateErrorMessages)
                                        {
                                            if (actCpInfo == null && row.IsKnitRow)
                                            {
                                                // A synthetic record starts as Type_a in both
                                                // directions. The query below can turn it into
                                                // NoConnection.
                                                ConnectionPointKind roundKnitCpKind = ConnectionPointKind.Type_a;
                                                bool isConstDirection = false;

                                                // Constant-direction records with this key that
                                                // closed in the previous row. If any exist, the
                                                // synthetic record becomes NoConnection and is
                                                // marked constant direction; isConstDirection is
                                                // then true, since every listed record has
                                                // IsConstantDirection.
                                                var constDirCpInfos = (from cp in cpInfoList
                                                                       where cp.SecondPoint.Y == row.RowIndex - 1
                                                                               && cp.IsConstantDirection
                                                                               && cp.RangeKey == cpRangePosKey
                                                                       select cp).ToList();

                                                if (constDirCpInfos.Any())
                                                {
                                                    roundKnitCpKind = ConnectionPointKind.NoConnection;
                                                    isConstDirection = constDirCpInfos.Any(p => p.IsConstantDirection);
                                                }

                                                // The orientation follows the row's carriage
                                                // direction: left-to-right makes the record enter on
                                                // the left and leave on the right.
                                                var isLeftToRight = sharedMethods.IsDirectionLeftToRight(rowAndCarDir[row.RowIndex]);
                                                // Add a around knitting cp
                                                PhxSpan<int> repetitionSpan = PhxSpan<int>.Empty;

                                                if (actKeTileRow.RangeMarkRanges != null
                                                && actKeTileRow.RangeMarkRanges.Count > 0)
                                                {
                                                    foreach (var markItem in actKeTileRow.RangeMarkRanges)
                                                    {
                                                        if (false /* markItem.RangeMark == NeedleRangeMark.Repetition: other version */
                                                            && markItem.FromNeedle >= needlePositionTable[rangeIndex].FromNeedle
                                                            && markItem.ToNeedle <= needlePositionTable[rangeIndex].ToNeedle)
                                                        {
                                                            repetitionSpan = new PhxSpan<int>(markItem.FromNeedle, markItem.ToNeedle - markItem.FromNeedle + 1);
                                                            break;
                                                        }
                                                    }
                                                }

                                                // The knit-in, knit-out and NA offsets all equal
                                                // this range's bounds, and both points lie in this
                                                // row at min - 1 and max + 1. Example: knitting on
                                                // 12..18 gives points 11 and 19. IsDirectionForced
                                                // comes from the row's map entry.
                                                actCpInfo = new ConnectionPointInfo()
                                                {
                                                    KeTile = keTile,
                                                    KnitInOffsetXLeft = minPosWithNa,
                                                    KnitInOffsetXRight = maxPosWithNa,
                                                    KnitOutOffsetXLeft = minPosWithNa,
                                                    KnitOutOffsetXRight = maxPosWithNa,
                                                    MinOffsetXWithNa = minPosWithNa,
                                                    MaxOffsetXWithNa = maxPosWithNa,
                                                    Color = Key16.Empty,
                                                    IsLeftIn = isLeftToRight,
                                                    IsLeftOut = !isLeftToRight,
                                                    CpKind = roundKnitCpKind,
                                                    FirstPoint = new Position<int>() { X = minPosWithNa - 1, Y = row.RowIndex },
                                                    SecondPoint = new Position<int>() { X = maxPosWithNa + 1, Y = row.RowIndex },
                                                    RepetitionSpan = repetitionSpan,
                                                    SubTileNr = subTileNr,
                                                    RangeKey = cpRangePosKey,
                                                    NeedleRangeSpan = new PhxSpan<int>(needlePositionTable[rangeIndex].FromNeedle,
                                                                                       needlePositionTable[rangeIndex].ToNeedle - needlePositionTable[rangeIndex].FromNeedle + 1),
                                                    IsDirectionForced = rowAndCarDir[row.RowIndex].HasValue,
                                                    IsConstantDirection = isConstDirection,
                                                    IsNested = false,
                                                    IsValid = true
                                                };

                                                // Added before the flip below. The list holds the
                                                // same object, so the flip still applies to the
                                                // stored record.
                                                cpInfoList.Add(actCpInfo);

                                                // As for closed same-row records, a forced
                                                // right-to-left row makes the synthetic record enter
                                                // from the right and leave on the left, with its two
                                                // points swapped.
                                                if (actCpInfo.IsDirectionForced && sharedMethods.IsDirectionRightToLeft(rowAndCarDir[row.RowIndex]))
                                                {
                                                    // Wrong type "a" cp in forced reversed knitting direction,
                                                    // change it to "b" cp
                                                    actCpInfo.IsLeftIn = false;
                                                    actCpInfo.IsLeftOut = true;
                                                    (actCpInfo.SecondPoint, actCpInfo.FirstPoint) = (actCpInfo.FirstPoint, actCpInfo.SecondPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Tile-level checks run only while ok is true. Because ok is shared by all
                    // tiles and never reset, one failure skips these checks, and the adding of
                    // records, for every later tile.
                    if (ok)
                    {
                        foreach (ConnectionPointInfo actCpInfo in cpInfoList)
                        {
                            // A record that is still open after the last row is incomplete. Its
                            // first point goes into KEC_ConnectionPointNotComplete.
                            if (actCpInfo.SecondPoint.Y == 0)
                            {
                                actCpInfo.IsValid = false;

                                ok = false;

                                // Without messages, the loop over records stops at the first
                                // problem, since ok is already false.
                                if (!doCreateErrorMessages)
                                {
                                    break;
                                }


                                // Only the opening point exists, so the pin and the query use
                                // FirstPoint.
                                uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                uint rowId = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;

                                Position2DId pinPos = (columnId, rowId, null);
                                string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointNotComplete))
                                {
                                    IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                    IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNotComplete] =
                                        new KEC_ConnectionPointNotCompleteMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                }
                                else
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNotComplete].PinPositions.Add(pinPos);
                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNotComplete].SelectionQueries.Add(searchQuery);
                                }
                            }


                            else if (actCpInfo.IsConstantDirection && actCpInfo.CpKind == ConnectionPointKind.Type_c)
                            {
                                // A record opened by a constant-direction TypeC symbol whose pair
                                // became Type_c is reported. Such a record enters and leaves on
                                // different sides. The selection covers the rows from its first to
                                // its second point.
                                actCpInfo.IsValid = false;

                                ok = false;

                                if (!doCreateErrorMessages)
                                {
                                    break;
                                }


                                uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                uint rowId1 = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;
                                uint rowId2 = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                Position2DId pinPos = (columnId, rowId1, null);
                                // The query selects the record's rows as a block rather than a
                                // single cell, while the pin still marks the opening point.
                                string searchQuery = searchSyntaxGenerator.SearchRowsById(rowId1, rowId2);

                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse))
                                {
                                    IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                    IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse] =
                                        new KEC_ConnectionPointConstantDirWrongUseMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                }
                                else
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse].PinPositions.Add(pinPos);
                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse].SelectionQueries.Add(searchQuery);
                                }
                            }
                        }

                        // Color check: records are grouped by range start, then by range key, then
                        // by color, and color key 0 is skipped. Within a group, in list order,
                        // Type_a, NoConnection and non-nested Type_b records are ignored. The
                        // first remaining record is accepted and each following one requires a new
                        // color. Example: two Type_c records of one color in one range flag the
                        // second.
                        if (ok)
                        {
                            // Check problems with color and range
                            foreach (var searchAttributGroup in cpInfoList.GroupBy(cpi => cpi.NeedleRangeSpan.Start))
                            {
                                foreach (var cpRangeGroup in searchAttributGroup.GroupBy(cpi => cpi.RangeKey))
                                {
                                    foreach (var colorCpRangeGroup in cpRangeGroup.GroupBy(cpi => cpi.Color).Where(g => g.Key.Key != 0))
                                    {
                                        // Starts true and is cleared by the first counted record
                                        // of the group. After that, every counted record in the
                                        // group is flagged.
                                        bool lastLeftIn = true;

                                        // CpTypeA and NoConnection can be left out
                                        foreach (ConnectionPointInfo cpi in colorCpRangeGroup)
                                        {

                                            if (cpi.CpKind != ConnectionPointKind.Type_a
                                                && cpi.CpKind != ConnectionPointKind.NoConnection
                                                && (cpi.CpKind != ConnectionPointKind.Type_b || cpi.IsNested)) // Not nested Type B cp can be skipped
                                            {
                                                if (!lastLeftIn)
                                                {
                                                    cpi.IsValid = false;

                                                    ok = false;

                                                    if (!doCreateErrorMessages)
                                                    {
                                                        // Without messages, this break leaves only the
                                                        // current color group. Other groups are still
                                                        // walked, but ok is already false.
                                                        break;
                                                    }


                                                    // The pin marks the opening point of the record that
                                                    // needs its own color.
                                                    uint columnId = Module.StateData.GetColumnByIndex(cpi.FirstPoint.X).ColumnId;
                                                    uint rowId1 = Module.StateData.GetRowByIndex(cpi.FirstPoint.Y).RowId;

                                                    Position2DId pinPos = (columnId, rowId1, null);
                                                    string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId1);

                                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointNewColorRequired))
                                                    {
                                                        IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                        IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNewColorRequired] =
                                                            new KEC_ConnectionPointNewColorRequiredMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                    }
                                                    else
                                                    {
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNewColorRequired].PinPositions.Add(pinPos);
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointNewColorRequired].SelectionQueries.Add(searchQuery);
                                                    }
                                                }
                                                else
                                                {
                                                    lastLeftIn = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Carriage direction, position and nesting checks. They may clear ok,
                            // but the tile's records are still added at the end of this block.
                            if (ok)
                            {
                                // Check forced carriage direction
                                foreach (var actCpInfo in cpInfoList)
                                {
                                    ConnectionPointInfo cpiCopy = actCpInfo;

                                    // Distinct direction values of all rows from the first to the
                                    // second point, including null for auto rows. Transfer rows
                                    // are absent from the map and add nothing. Example: rows 5..8
                                    // set to left-to-right, auto, auto and left-to-right give the
                                    // set {left-to-right, null}.
                                    var usedCarDirectionsForeward = rowAndCarDir.Where(c => c.Key >= cpiCopy.FirstPoint.Y
                                                                                     && c.Key <= cpiCopy.SecondPoint.Y).Select(c => c.Value).ToHashSet();

                                    if (true /* Module.ModuleType != ModuleTypes.SingleJacquard: other version */)
                                    {
                                        // An auto row inside the span is allowed only for a
                                        // non-Type_c record whose rows are all auto. A Type_c
                                        // record, or auto mixed with any forced value, needs
                                        // KEC_ConnectionPointCarriageDirectionRequired. Example:
                                        // the set {left-to-right, null} has two entries and is
                                        // reported. This loop has no early exit.
                                        if (usedCarDirectionsForeward.Contains(null))
                                        {
                                            if (actCpInfo.CpKind == ConnectionPointKind.Type_c
                                                || usedCarDirectionsForeward.Count() > 1)
                                            {
                                                actCpInfo.IsValid = false;

                                                if (doCreateErrorMessages)
                                                {
                                                    // The selection covers the rows of the record's
                                                    // span, while the pin marks the opening point.
                                                    uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                                    uint rowId1 = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;
                                                    uint rowId2 = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                                    Position2DId pinPos = (columnId, rowId1, null);
                                                    string searchQuery = searchSyntaxGenerator.SearchRowsById(rowId1, rowId2);

                                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired))
                                                    {
                                                        IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                        IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired] =
                                                            new KEC_ConnectionPointCarriageDirectionRequiredMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                    }
                                                    else
                                                    {
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired].PinPositions.Add(pinPos);
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired].SelectionQueries.Add(searchQuery);
                                                    }
                                                }

                                                ok = false;
                                            }
                                        }
                                    }

                                    // Any forced row in the span marks the record as forced. Its
                                    // entry and exit sides are then checked against the first and
                                    // second rows whenever those rows are forced.
                                    if (usedCarDirectionsForeward.Any(c => c != null)) // Forced carriage direction between start and end point
                                    {
                                        // cpOk only gates the check of kind against direction
                                        // below. ok is cleared on its own by each failure.
                                        bool cpOk = true;

                                        // Entry rule: a left-in record needs a left-to-right first
                                        // row, and a right-in record needs a right-to-left first
                                        // row. An auto first row is not checked.
                                        actCpInfo.IsDirectionForced = true; // Row with direction instruction

                                        // Check left in
                                        if (rowAndCarDir[actCpInfo.FirstPoint.Y] != null &&
                                            ((actCpInfo.IsLeftIn && !sharedMethods.IsDirectionLeftToRight(rowAndCarDir[actCpInfo.FirstPoint.Y])) ||
                                            (!actCpInfo.IsLeftIn && !sharedMethods.IsDirectionRightToLeft(rowAndCarDir[actCpInfo.FirstPoint.Y]))))
                                        {
                                            // The pin marks the opening point whose side does not
                                            // fit its row's direction.
                                            actCpInfo.IsValid = false;

                                            cpOk = false;

                                            if (doCreateErrorMessages)
                                            {
                                                uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                                uint rowId = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;
                                                Position2DId pinPos = (columnId, rowId, null);
                                                string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong))
                                                {
                                                    IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                    IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong] =
                                                        new KEC_ConnectionPointCarriageDirectionWrongMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                }
                                                else
                                                {
                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong].PinPositions.Add(pinPos);
                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong].SelectionQueries.Add(searchQuery);
                                                }
                                            }

                                            ok = false;
                                        }

                                        // Check left out
                                        if (rowAndCarDir[actCpInfo.SecondPoint.Y] != null &&
                                            ((actCpInfo.IsLeftOut && !sharedMethods.IsDirectionRightToLeft(rowAndCarDir[actCpInfo.SecondPoint.Y])) ||
                                            (!actCpInfo.IsLeftOut && !sharedMethods.IsDirectionLeftToRight(rowAndCarDir[actCpInfo.SecondPoint.Y]))))
                                        {
                                            // Exit rule: a left-out record needs a right-to-left
                                            // second row, and a right-out record needs a
                                            // left-to-right second row. An auto second row is not
                                            // checked.
                                            actCpInfo.IsValid = false;

                                            cpOk = false;

                                            if (doCreateErrorMessages)
                                            {
                                                uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.SecondPoint.X).ColumnId;
                                                uint rowId = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;
                                                Position2DId pinPos = (columnId, rowId, null);
                                                string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong))
                                                {
                                                    IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                    IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong] =
                                                        new KEC_ConnectionPointCarriageDirectionWrongMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                }
                                                else
                                                {
                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong].PinPositions.Add(pinPos);
                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong].SelectionQueries.Add(searchQuery);
                                                }
                                            }

                                            ok = false;
                                        }

                                        // Check cp type and carriage direction
                                        if (cpOk
                                           && actCpInfo.CpKind != ConnectionPointKind.NoConnection
                                           && actCpInfo.CpKind != ConnectionPointKind.Type_a)
                                        {
                                            // With both sides fitting, a Type_b or Type_c record
                                            // must match its kind. A constant-direction record is
                                            // flagged when its span holds both directions. Any
                                            // other record is flagged when every value in the set
                                            // is left-to-right, or every value is right-to-left.
                                            if (
                                                (
                                                    actCpInfo.IsConstantDirection
                                                    && usedCarDirectionsForeward.Any(d => sharedMethods.IsDirectionLeftToRight(d))
                                                    && usedCarDirectionsForeward.Any(d => sharedMethods.IsDirectionRightToLeft(d))
                                                )
                                                ||
                                                (
                                                    !actCpInfo.IsConstantDirection
                                                    && (
                                                        usedCarDirectionsForeward.All(d => sharedMethods.IsDirectionLeftToRight(d))
                                                        || usedCarDirectionsForeward.All(d => sharedMethods.IsDirectionRightToLeft(d))
                                                    )
                                                )
                                            )
                                                {
                                                    // The record is marked invalid in both modes, and
                                                    // the message selects the whole row span.
                                                    actCpInfo.IsValid = false;

                                                    if (doCreateErrorMessages)
                                                    {
                                                        uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                                        uint rowId1 = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;
                                                        uint rowId2 = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                                        Position2DId pinPos = (columnId, rowId1, null);
                                                        string searchQuery = searchSyntaxGenerator.SearchRowsById(rowId1, rowId2);

                                                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType))
                                                        {
                                                            IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                            IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                            kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType] =
                                                                new KEC_ConnectionPointCarDirNotConformWithCpTypeMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                        }
                                                        else
                                                        {
                                                            kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType].PinPositions.Add(pinPos);
                                                            kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType].SelectionQueries.Add(searchQuery);
                                                        }
                                                    }

                                                    ok = false;
                                                }
                                        }
                                    }

                                    // Position check
                                    // left out cp offset is smaller than left in cp offset
                                    if ((actCpInfo.IsLeftOut && actCpInfo.KnitOutOffsetXLeft > actCpInfo.KnitInOffsetXLeft)
                                        || (!actCpInfo.IsLeftOut && actCpInfo.KnitOutOffsetXRight < actCpInfo.KnitInOffsetXRight))

                                    {
                                        // Position check: the knit-out edge on the exit side must
                                        // not lie inward of the knit-in edge. Example: a left-out
                                        // record with knit-in left 12 and knit-out left 14 is
                                        // flagged with KEC_ConnectionPointKnitOutSmall, while
                                        // knit-out left 10 passes.
                                        actCpInfo.IsValid = false;

                                        if (doCreateErrorMessages)
                                        {
                                            // The pin marks the closing point, where the knit-out
                                            // edge was measured.
                                            uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.SecondPoint.X).ColumnId;
                                            uint rowId = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;
                                            Position2DId pinPos = (columnId, rowId, null);
                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId);

                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointKnitOutSmall))
                                            {
                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointKnitOutSmall] =
                                                    new KEC_ConnectionPointKnitOutSmallMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointKnitOutSmall].PinPositions.Add(pinPos);
                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointKnitOutSmall].SelectionQueries.Add(searchQuery);
                                            }
                                        }

                                        ok = false;
                                    }

                                    if (true /* Module.ModuleType != ModuleTypes.SingleJacquard: other version */) // No knitting on single jacquard machines!
                                    {
                                        // With an auto row in the span, the opposite edge is
                                        // checked too. A left-out record whose knit-out right edge
                                        // lies below its knit-in right edge, or a right-out record
                                        // whose knit-out left edge lies above its knit-in left
                                        // edge, needs a forced carriage direction.
                                        if (usedCarDirectionsForeward.Contains(null))
                                        {
                                            if ((actCpInfo.IsLeftOut && actCpInfo.KnitOutOffsetXRight < actCpInfo.KnitInOffsetXRight)
                                            || (!actCpInfo.IsLeftOut && actCpInfo.KnitOutOffsetXLeft > actCpInfo.KnitInOffsetXLeft))
                                            {
                                                actCpInfo.IsValid = false;

                                                if (doCreateErrorMessages)
                                                {
                                                    // This reuses
                                                    // KEC_ConnectionPointCarriageDirectionRequired, with
                                                    // the record's rows as the selection.
                                                    uint columnId = Module.StateData.GetColumnByIndex(actCpInfo.FirstPoint.X).ColumnId;
                                                    uint rowId1 = Module.StateData.GetRowByIndex(actCpInfo.FirstPoint.Y).RowId;
                                                    uint rowId2 = Module.StateData.GetRowByIndex(actCpInfo.SecondPoint.Y).RowId;

                                                    Position2DId pinPos = (columnId, rowId1, null);
                                                    string searchQuery = searchSyntaxGenerator.SearchRowsById(rowId1, rowId2);

                                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired))
                                                    {
                                                        IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                        IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired] =
                                                            new KEC_ConnectionPointCarriageDirectionRequiredMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                    }
                                                    else
                                                    {
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired].PinPositions.Add(pinPos);
                                                        kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired].SelectionQueries.Add(searchQuery);
                                                    }
                                                }

                                                ok = false;
                                            }
                                        }
                                    }
                                }
                                // Check cp nesting
                                foreach (var tileWithSubTileGroup in cpInfoList.GroupBy(g => g.SubTileNr))
                                {
                                    // Nesting checks compare records with the same SubTile number
                                    // and the same range start. Each query runs lazily while its
                                    // loop iterates, so IsValid changes from earlier checks and
                                    // from the loop bodies are seen by the where clauses.
                                    foreach (var repetitionRangeGroup in tileWithSubTileGroup.GroupBy(g => g.NeedleRangeSpan.Start))
                                    {
                                        // Local copy that the query lambdas below capture.
                                        var cpRangeGroupCopy = repetitionRangeGroup;

                                        // type b cp can't be outside type c range
                                        foreach (var cp in from cp in cpRangeGroupCopy
                                                           where cp.CpKind == ConnectionPointKind.Type_b
                                                           where cpRangeGroupCopy.Any(c => cp.FirstPoint != c.FirstPoint
                                                                                            && c.CpKind == ConnectionPointKind.Type_c
                                                                                            &&
                                                                                            ((cp.FirstPoint.X < c.FirstPoint.X && cp.FirstPoint.Y >= c.FirstPoint.Y && cp.FirstPoint.Y <= c.SecondPoint.Y)
                                                                                             || (cp.FirstPoint.X > c.FirstPoint.X && cp.FirstPoint.Y > c.FirstPoint.Y && cp.FirstPoint.Y <= c.SecondPoint.Y)))
                                                           select cp)
                                        {
                                            // A Type_b record is wrongly nested when its first
                                            // point lies beside a Type_c record and inside that
                                            // record's rows. This holds left of it with the row in
                                            // [first, second], or right of it with the row in
                                            // (first, second]. This loop has no early exit.
                                            cp.IsValid = false;

                                            if (doCreateErrorMessages)
                                            {
                                                uint columnId = Module.StateData.GetColumnByIndex(cp.FirstPoint.X).ColumnId;
                                                uint rowId1 = Module.StateData.GetRowByIndex(cp.FirstPoint.Y).RowId;

                                                Position2DId pinPos = (columnId, rowId1, null);
                                                string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId1);

                                                if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointWrongNesting))
                                                {
                                                    IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                    IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointWrongNesting] =
                                                        new KEC_ConnectionPointWrongNestingMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                                }
                                                else
                                                {
                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointWrongNesting].PinPositions.Add(pinPos);
                                                    kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointWrongNesting].SelectionQueries.Add(searchQuery);
                                                }
                                            }

                                            ok = false;
                                        }

                                        // Knit-out order: a valid Type_c record is flagged when
                                        // another Type_b or Type_c record closes on the same
                                        // needle exactly one row later. Example: one record
                                        // closing at needle 30 in row 8 and another closing at
                                        // needle 30 in row 9 flag the row 8 record.
                                        foreach (var cp in from cp in cpRangeGroupCopy
                                                           where cp.CpKind == ConnectionPointKind.Type_c
                                                           where cp.IsValid
                                                           where cpRangeGroupCopy.Any(c => cp.SecondPoint.X == c.SecondPoint.X
                                                                                            && (c.CpKind == ConnectionPointKind.Type_c || c.CpKind == ConnectionPointKind.Type_b)
                                                                                            && c.SecondPoint.Y - cp.SecondPoint.Y == 1)
                                                         select cp)
                                        {
                                            cp.IsValid = false;

                                            ok = false;

                                            // Without messages, the first hit ends this loop. The
                                            // later nesting loops and the adding of records still
                                            // run.
                                            if (!doCreateErrorMessages)
                                            {
                                                break;
                                            }

                                            uint columnId = Module.StateData.GetColumnByIndex(cp.SecondPoint.X).ColumnId;
                                            uint rowId1 = Module.StateData.GetRowByIndex(cp.SecondPoint.Y).RowId;

                                            Position2DId pinPos = (columnId, rowId1, null);
                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId1);

                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointKnitOutOrder))
                                            {
                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointKnitOutOrder] =
                                                    new KEC_ConnectionPointKnitOutOrderMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointKnitOutOrder].PinPositions.Add(pinPos);
                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointKnitOutOrder].SelectionQueries.Add(searchQuery);
                                            }
                                        }

                                        // No nesting for chained cps
                                        foreach (var cp in from cp in cpRangeGroupCopy
                                                           where (cp.CpKind == ConnectionPointKind.Type_a || cp.CpKind == ConnectionPointKind.NoConnection)
                                                           where (cp.FirstPoint.Y != cp.SecondPoint.Y)
                                                           where cpRangeGroupCopy.Any(c => c.CpKind == ConnectionPointKind.Type_a
                                                                                           && ((c.FirstPoint.X < cp.FirstPoint.X && c.SecondPoint.Y >= cp.FirstPoint.Y && c.SecondPoint.Y <= cp.SecondPoint.Y)
                                                                                            || (c.FirstPoint.X > cp.FirstPoint.X && c.FirstPoint.Y < cp.SecondPoint.Y && c.SecondPoint.Y > cp.SecondPoint.Y)))

                                                           select cp)
                                        {
                                            // Type_a or NoConnection records that span rows are
                                            // flagged when a Type_a record lies left of their
                                            // first point and ends within their rows. They are
                                            // also flagged when a Type_a record lies right of
                                            // their first point, starts before their last row and
                                            // ends after it. Same-row records are never flagged
                                            // here.
                                            cp.IsValid = false;

                                            ok = false;

                                            if (!doCreateErrorMessages)
                                            {
                                                break;
                                            }

                                            uint columnId = Module.StateData.GetColumnByIndex(cp.FirstPoint.X).ColumnId;
                                            uint rowId1 = Module.StateData.GetRowByIndex(cp.FirstPoint.Y).RowId;

                                            Position2DId pinPos = (columnId, rowId1, null);
                                            string searchQuery = searchSyntaxGenerator.SearchPointById(columnId, rowId1);

                                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_ConnectionPointWrongOrientation))
                                            {
                                                IEnumerable<Position2DId> rowPinPositions = new List<Position2DId>() { pinPos };
                                                IEnumerable<string> rowSelQueries = new List<string>() { searchQuery };

                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointWrongOrientation] =
                                                    new KEC_ConnectionPointWrongOrientationMessage(Module.StateData, rowSelQueries, rowPinPositions);
                                            }
                                            else
                                            {
                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointWrongOrientation].PinPositions.Add(pinPos);
                                                kecErrorMessages[KECheckMessageKind.KEC_ConnectionPointWrongOrientation].SelectionQueries.Add(searchQuery);
                                            }
                                        }

                                        // Nested cps inside range end, overlaps allowed
                                        foreach (var cp in from cp in cpRangeGroupCopy where cp.CpKind != ConnectionPointKind.Type_a where cp.IsValid where cpRangeGroupCopy.Any(c => cp != c && c.IsValid && (cp.FirstPoint.Y == c.FirstPoint.Y || cp.FirstPoint.Y == c.SecondPoint.Y)) select cp)
                                        {
                                            // A valid record that is not Type_a is marked nested
                                            // when its first row is the first or second row of
                                            // another valid record. The flag is written after this
                                            // tile's color check has run.
                                            cp.IsNested = true;
                                        }
                                        foreach (var cp in from cp in cpRangeGroupCopy where cp.CpKind != ConnectionPointKind.Type_a where cp.IsValid where cpRangeGroupCopy.Any(c => cp != c && c.IsValid && (cp.SecondPoint.Y == c.FirstPoint.Y && cp.CpKind != ConnectionPointKind.NoConnection)) select cp)
                                        {
                                            // A valid record that is neither Type_a nor
                                            // NoConnection is also marked nested when its second
                                            // row is the first row of another valid record.
                                            cp.IsNested = true;
                                        }
                                    }
                                }

                                if (cpInfoList.Count > 0)
                                { // add CPs of tile to result
                                    // The records go into the result even when the checks in this
                                    // block cleared ok.
                                    cpInfos.AddRange(cpInfoList);
                                }
                            }
                        }
                    }
                }
            }

            // The out parameter is assigned on the single return path. It may hold records even
            // though the result is false.
            allCpInfos = cpInfos;
            // True only when no check in any region or tile cleared ok.
            return ok;
        }
    }
}
