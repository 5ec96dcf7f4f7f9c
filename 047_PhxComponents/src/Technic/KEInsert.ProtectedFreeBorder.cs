using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    internal partial class KEInsert : IKEInsert
    {
        /// <summary>
        /// Returns true for symbol ids that stand for control, search, rapport, yarn, navigation or
        /// needle-action markers rather than knitting stitches. Any id not listed returns false, so
        /// a newly added non-stitch symbol must be added here or it will be treated as a knitting
        /// stitch.
        /// </summary>
        private static bool NotKnittingSymbolId(SymbolId symbol)
        {
            switch (symbol)
            {
                case SymbolId.Void:
                // Scheme is also the case that follows Void in the fall-through list; every listed
                // id shares the single "return true".
                case SymbolId.Scheme:
                case SymbolId.Chain:
                case SymbolId.SearchColumn:
                case SymbolId.SearchRepeat:
                case SymbolId.AttributeRow:
                case SymbolId.SearchRow:
                case SymbolId.EndOfSearch:
                case SymbolId.Rapport:
                case SymbolId.RapportRow:
                case SymbolId.RapportColumn:
                case SymbolId.RapportRepeat:
                case SymbolId.IntarsiaStripes:
                case SymbolId.Intarsia:
                case SymbolId.ControlSwitch:
                case SymbolId.Condition:
                case SymbolId.DoOperation:
                case SymbolId.EndOfSymbol:
                case SymbolId.Setup:
                case SymbolId.Basic:
                case SymbolId.Symbol:
                case SymbolId.ChangeLength:
                case SymbolId.LoopA:
                case SymbolId.YarnList:
                case SymbolId.YarnUpdate:
                case SymbolId.FixedHole:
                case SymbolId.NotInspected:
                case SymbolId.YarnPattern:
                case SymbolId.CopySymbol:
                case SymbolId.Navigation:
                case SymbolId.Play:
                case SymbolId.AutomaticKnitting:
                case SymbolId.AutomaticPattern:
                case SymbolId.SpecificPattern:
                case SymbolId.Input:
                case SymbolId.Interaction:
                case SymbolId.AuxiliaryYarn:
                case SymbolId.Reference:
                case SymbolId.PreStretch:
                case SymbolId.ChangeBedSpace:
                case SymbolId.Protection:
                case SymbolId.FreeColumnsInSourceDestination:
                case SymbolId.DividingLine:
                case SymbolId.DataBase:
                case SymbolId.Clearance:
                case SymbolId.Needle:
                case SymbolId.Needle_NoKnitting:
                case SymbolId.Needle_NewLoop:
                case SymbolId.Needle_Keep:
                case SymbolId.Needle_Kick:
                case SymbolId.Needle_HoldLoop:
                case SymbolId.Needle_PullDown_01:
                case SymbolId.Needle_PullDown0:
                case SymbolId.Needle_PullDown1:
                case SymbolId.Needle_PullDown2:
                case SymbolId.Needle_PullDown3:
                case SymbolId.Needle_PullDown4:
                case SymbolId.Needle_LowerBeard:
                case SymbolId.Needle_UpperBeard:
                case SymbolId.Needle_NoKnitting_Slash:
                case SymbolId.Needle_NewLoop_Slash:
                case SymbolId.Needle_Keep_Slash:
                case SymbolId.Needle_Kick_Slash:
                case SymbolId.Needle_HoldLoop_Slash:
                case SymbolId.Needle_PullDown_01_Slash:
                case SymbolId.Needle_PullDown0_Slash:
                case SymbolId.Needle_PullDown1_Slash:
                case SymbolId.Needle_PullDown2_Slash:
                case SymbolId.Needle_PullDown3_Slash:
                case SymbolId.Needle_PullDown4_Slash:
                case SymbolId.Needle_LowerBeard_Slash:
                case SymbolId.Needle_UpperBeard_Slash:
                case SymbolId.Needle_NoKnitting_Backslash:
                case SymbolId.Needle_NewLoop_Backslash:
                case SymbolId.Needle_Keep_Backslash:
                case SymbolId.Needle_Kick_Backslash:
                case SymbolId.Needle_HoldLoop_Backslash:
                case SymbolId.Needle_PullDown_01_Backslash:
                case SymbolId.Needle_PullDown0_Backslash:
                case SymbolId.Needle_PullDown1_Backslash:
                case SymbolId.Needle_PullDown2_Backslash:
                case SymbolId.Needle_PullDown3_Backslash:
                case SymbolId.Needle_PullDown4_Backslash:
                case SymbolId.Needle_LowerBeard_Backslash:
                case SymbolId.Needle_UpperBeard_Backslash:
                case SymbolId.Needle_NoKnitting_Asterisk:
                case SymbolId.Needle_NewLoop_Asterisk:
                case SymbolId.Needle_Keep_Asterisk:
                case SymbolId.Needle_Kick_Asterisk:
                case SymbolId.Needle_HoldLoop_Asterisk:
                case SymbolId.Needle_PullDown_01_Asterisk:
                case SymbolId.Needle_PullDown0_Asterisk:
                case SymbolId.Needle_PullDown1_Asterisk:
                case SymbolId.Needle_PullDown2_Asterisk:
                case SymbolId.Needle_PullDown3_Asterisk:
                case SymbolId.Needle_PullDown4_Asterisk:
                case SymbolId.Needle_LowerBeard_Asterisk:
                case SymbolId.Needle_UpperBeard_Asterisk:
                case SymbolId.Needle_NoKnitting_NegativeCondition:
                case SymbolId.Needle_NewLoop_NegativeCondition:
                case SymbolId.Needle_Keep_NegativeCondition:
                case SymbolId.Needle_Kick_NegativeCondition:
                case SymbolId.Needle_HoldLoop_NegativeCondition:
                case SymbolId.Needle_PullDown_01_NegativeCondition:
                case SymbolId.Needle_PullDown0_NegativeCondition:
                case SymbolId.Needle_PullDown1_NegativeCondition:
                case SymbolId.Needle_PullDown2_NegativeCondition:
                case SymbolId.Needle_PullDown3_NegativeCondition:
                case SymbolId.Needle_PullDown4_NegativeCondition:
                case SymbolId.Needle_LowerBeard_NegativeCondition:
                case SymbolId.Needle_UpperBeard_NegativeCondition:
                case SymbolId.Needle_NoKnitting_Plus:
                case SymbolId.Needle_NewLoop_Plus:
                case SymbolId.Needle_Keep_Plus:
                case SymbolId.Needle_Kick_Plus:
                case SymbolId.Needle_HoldLoop_Plus:
                case SymbolId.Needle_PullDown_01_Plus:
                case SymbolId.Needle_PullDown0_Plus:
                case SymbolId.Needle_PullDown1_Plus:
                case SymbolId.Needle_PullDown2_Plus:
                case SymbolId.Needle_PullDown3_Plus:
                case SymbolId.Needle_PullDown4_Plus:
                case SymbolId.Needle_LowerBeard_Plus:
                case SymbolId.Needle_UpperBeard_Plus:
                case SymbolId.Needle_NoKnitting_Minus:
                case SymbolId.Needle_NewLoop_Minus:
                case SymbolId.Needle_Keep_Minus:
                case SymbolId.Needle_Kick_Minus:
                case SymbolId.Needle_HoldLoop_Minus:
                case SymbolId.Needle_PullDown_01_Minus:
                case SymbolId.Needle_PullDown0_Minus:
                case SymbolId.Needle_PullDown1_Minus:
                case SymbolId.Needle_PullDown2_Minus:
                case SymbolId.Needle_PullDown3_Minus:
                case SymbolId.Needle_PullDown4_Minus:
                case SymbolId.Needle_LowerBeard_Minus:
                case SymbolId.Needle_UpperBeard_Minus:
                case SymbolId.Needle_NoKnitting_Pipe:
                case SymbolId.Needle_NewLoop_Pipe:
                case SymbolId.Needle_Keep_Pipe:
                case SymbolId.Needle_Kick_Pipe:
                case SymbolId.Needle_HoldLoop_Pipe:
                case SymbolId.Needle_PullDown_01_Pipe:
                case SymbolId.Needle_PullDown0_Pipe:
                case SymbolId.Needle_PullDown1_Pipe:
                case SymbolId.Needle_PullDown2_Pipe:
                case SymbolId.Needle_PullDown3_Pipe:
                case SymbolId.Needle_PullDown4_Pipe:
                case SymbolId.Needle_LowerBeard_Pipe:
                case SymbolId.Needle_UpperBeard_Pipe:
                case SymbolId.Needle_NoKnitting_Dot:
                case SymbolId.Needle_NewLoop_Dot:
                case SymbolId.Needle_Keep_Dot:
                case SymbolId.Needle_Kick_Dot:
                case SymbolId.Needle_HoldLoop_Dot:
                case SymbolId.Needle_PullDown_01_Dot:
                case SymbolId.Needle_PullDown0_Dot:
                case SymbolId.Needle_PullDown1_Dot:
                case SymbolId.Needle_PullDown2_Dot:
                case SymbolId.Needle_PullDown3_Dot:
                case SymbolId.Needle_PullDown4_Dot:
                case SymbolId.Needle_LowerBeard_Dot:
                case SymbolId.Needle_UpperBeard_Dot:
                case SymbolId.Needle_NoKnitting_Hash:
                case SymbolId.Needle_NewLoop_Hash:
                case SymbolId.Needle_Keep_Hash:
                case SymbolId.Needle_Kick_Hash:
                case SymbolId.Needle_HoldLoop_Hash:
                case SymbolId.Needle_PullDown_01_Hash:
                case SymbolId.Needle_PullDown0_Hash:
                case SymbolId.Needle_PullDown1_Hash:
                case SymbolId.Needle_PullDown2_Hash:
                case SymbolId.Needle_PullDown3_Hash:
                case SymbolId.Needle_PullDown4_Hash:
                case SymbolId.Needle_LowerBeard_Hash:
                case SymbolId.Needle_UpperBeard_Hash:
                case SymbolId.Needle_NoKnitting_Colon:
                case SymbolId.Needle_NewLoop_Colon:
                case SymbolId.Needle_Keep_Colon:
                case SymbolId.Needle_Kick_Colon:
                case SymbolId.Needle_HoldLoop_Colon:
                case SymbolId.Needle_PullDown_01_Colon:
                case SymbolId.Needle_PullDown0_Colon:
                case SymbolId.Needle_PullDown1_Colon:
                case SymbolId.Needle_PullDown2_Colon:
                case SymbolId.Needle_PullDown3_Colon:
                case SymbolId.Needle_PullDown4_Colon:
                case SymbolId.Needle_LowerBeard_Colon:
                case SymbolId.Needle_UpperBeard_Colon:
                // Only NoKnitting, NewLoop and Keep appear for the Asciitilde suffix; the other
                // needle actions with this suffix fall through to false.
                case SymbolId.Needle_NoKnitting_Asciitilde:
                case SymbolId.Needle_NewLoop_Asciitilde:
                case SymbolId.Needle_Keep_Asciitilde:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null module is never a drawing element. Basic modules always count. Protection modules
        /// count only when none of their state rows is an attribute, repeat or search row; a single
        /// such row makes the whole module count as a knitting element.
        /// </summary>
        public bool HasConsiderAsDrawingElementType(IRegionizedModuleData shadowKe)
        {
            if (shadowKe == null)
            {
                return false;
            }

            if (false /* other version: ModuleTypes.Basic == shadowKe.ModuleType */
                || (false /* other version: ModuleTypes.Protection == shadowKe.ModuleType */
                    && !shadowKe.StateData.Rows.Any(i => i.IsAttributeRow() || i.IsRepeatRow() || i.IsSearchRow())))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts insertCount copies of the element side by side, dropping any copy whose target
        /// span meets a set protection flag, and then merges runs of adjacent surviving copies into
        /// single inserts with a repeat count.
        /// </summary>
        private void InsertProtectedFreeBorderKe(IKEIStruct ikeisData, int insertCount, NeedleDataKind dataKindMask)
        {
            List<IKEIStruct> insertData;
            List<int> insertListCount;
            // The clone and merge work is done under the lock, but the InsertToInternal calls run
            // after it is released.
            lock (this)
            {
                insertData = new List<IKEIStruct>();
                // With a count of one the original struct is inserted as is, with no clone; with a
                // larger count each copy i is shifted right by i times its span. Example: span 4
                // at X 10 with count 3 gives copies at X 10, 14 and 18.
                if (insertCount > 1)
                {
                    for (int i = 0; i < insertCount; i++)
                    {
                        IKEIStruct localData = Clone(ikeisData);
                        for (int j = 0; j < localData.KEIPosInsert.Count(); j++)
                        {
                            IKEIPositions localPos = localData.KEIPosInsert[j];
                            Position<int> newPosTo = new Position<int>(localPos.XYTo.X + (i * localPos.SpanLength), localPos.XYTo.Y);
                            localData.KEIPosInsert[j].XYTo = newPosTo;
                        }

                        // The struct's own X follows the first insert position so the merge step
                        // below can compare copies by XYTo.X.
                        localData.XYTo = new Position<int>(localData.KEIPosInsert[0].XYTo.X, localData.XYTo.Y);
                        // Each copy is checked on its own with count 1, so one protected copy does
                        // not block its neighbours.
                        if (InsertProtectedFreeBorderPossible(localData, 1))
                        {
                            insertData.Add(localData);
                        }
                    }
                }
                else
                {
                    if (InsertProtectedFreeBorderPossible(ikeisData, 1))
                    {
                        insertData.Add(ikeisData);
                    }
                }

                // insertListCount[k] holds how many adjacent copies the k-th entry of insertData
                // stands for. Copies that fell out leave gaps, so each run becomes its own insert.
                // Example: copies at 10, 14 and 22 with span 4 give counts 2 and 1.
                insertListCount = new List<int>();
                for (int i = 0; i < insertData.Count(); i++)
                {
                    int count = 1;
                    for (int j = (i + 1); j < insertData.Count(); j++)
                    {
                        // Only the first insert position's span is used to decide adjacency.
                        if (((insertData[i].XYTo.X + insertData[i].KEIPosInsert.First().SpanLength) == insertData[j].XYTo.X))
                        {
                            count++;
                            // Removing inside the loop shifts later items left, and j still
                            // advances, so the item that moves into slot j is not compared against
                            // i.
                            insertData.Remove(insertData[j]);
                        }
                    }

                    insertListCount.Add(count);
                }
            }

            int insertDataCount = 0;
            foreach (IKEIStruct insertStruct in insertData)
            {
                // The two lists run in step, which holds only while each struct's count was added
                // in the same order as the struct stayed in insertData.
                InsertToInternal(insertStruct, insertListCount[insertDataCount++], dataKindMask);
            }
        }

        /// <summary>
        /// Returns false as soon as any column covered by any insert position has a protection flag
        /// above zero. A negative start X is clipped to 0 and the span is shortened by the same
        /// amount. Example: X -3 with span 5 checks columns 0 and 1. Only the upper end is left
        /// unclipped, so the flag row must be at least as wide as the span.
        /// </summary>
        private bool InsertProtectedFreeBorderPossible(IKEIStruct ikeisData, int insertCount)
        {
            foreach (IKEIPositions insertPositions in ikeisData.KEIPosInsert)
            {
                int posXto = insertPositions.XYTo.X;
                int spanLength = insertPositions.SpanLength * insertCount;
                if (posXto < 0)
                {
                    spanLength += posXto;
                    posXto = 0;
                }

                // Flags are read from the destination row at the target Y of each position, so
                // positions in different rows are each checked in their own row.
                var protectionFlags = ikeisData.DestStateData.GetRowByIndex(insertPositions.XYTo.Y).GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag);
                for (int i = posXto; i < posXto + spanLength; i++)
                {
                    if (protectionFlags[i] > 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Makes a new struct with fresh position lists, so shifting XYTo on a clone leaves the
        /// source positions untouched. DestStateData and KEStateData are assigned by reference, so
        /// all clones share the same state objects.
        /// </summary>
        private IKEIStruct Clone(IKEIStruct keData)
        {
            IKEIStruct retVal;
            lock (this)
            {
                retVal = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                retVal.DestStateData = keData.DestStateData;
                retVal.KEStateData = keData.KEStateData;

                // A null position list stays null in the clone instead of being replaced by an
                // empty list.
                if (keData.DefKEIPosInsert != null)
                {
                    retVal.DefKEIPosInsert = new List<IKEIPositions>();
                    foreach (IKEIPositions posData in keData.DefKEIPosInsert)
                    {
                        IKEIPositions newPosData = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                        newPosData.SpanLength = posData.SpanLength;
                        newPosData.XYFrom = posData.XYFrom;
                        newPosData.XYTo = posData.XYTo;
                        retVal.DefKEIPosInsert.Add(newPosData);
                    }
                }

                if (keData.KEIPosInsert != null)
                {
                    retVal.KEIPosInsert = new List<IKEIPositions>();
                    foreach (IKEIPositions posData in keData.KEIPosInsert)
                    {
                        IKEIPositions newPosData = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                        newPosData.SpanLength = posData.SpanLength;
                        newPosData.XYFrom = posData.XYFrom;
                        newPosData.XYTo = posData.XYTo;
                        retVal.KEIPosInsert.Add(newPosData);
                    }
                }

                retVal.RowUidTo = keData.RowUidTo;
                retVal.UseTransparency = keData.UseTransparency;
                retVal.XYTo = keData.XYTo;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true if any protection flag above zero lies in the rectangle from the first
        /// position's X across span times insertCount columns, over the rows from the first
        /// position's Y to the last position's Y. The rows are clamped to the destination, and a
        /// negative left edge is clipped to column 0 while the width is shortened to match.
        /// </summary>
        private bool IsProtectionInRange(IKEIStruct ikeisData, int insertCount)
        {
            int iLeftRowStart = ikeisData.KEIPosInsert.First().XYTo.X;
            int iRightRowEnd = ikeisData.KEIPosInsert.First().XYTo.X + (ikeisData.KEIPosInsert.First().SpanLength * insertCount);
            int iUpRowStart = ikeisData.KEIPosInsert.First().XYTo.Y;
            int iDownRowEnd = ikeisData.KEIPosInsert.Last().XYTo.Y;

            iUpRowStart = Math.Max(iUpRowStart, 0);
            iDownRowEnd = Math.Min(iDownRowEnd, ikeisData.DestStateData.NrOfRows - 1);

            int remainingColumns = iRightRowEnd - iLeftRowStart;
            if (iLeftRowStart < 0)
            {
                remainingColumns += iLeftRowStart;
                iLeftRowStart = 0;
            }

            for (int i = iUpRowStart; i <= iDownRowEnd; i++)
            {
                var protectionFlags = ikeisData.DestStateData.GetRowByIndex(i).GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag);

                // Skip and Take stop at the end of the row, so columns beyond the row width are
                // ignored and never treated as protected.
                if (protectionFlags.Skip(iLeftRowStart).Take(remainingColumns).Any(entry => entry > 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates count new rows from the row at rowIndex and inserts them there, above or below
        /// as chosen, then returns the rows that were inserted. Control data is copied only when
        /// asked. Needle data is either copied whole or rebuilt per needle from the reference row's
        /// actions.
        /// </summary>
        private static IRowData[] InsertRowsEx4KeInsert(IStateDataBase destState, int rowIndex, int count, bool isDestMa, bool insertAbove, bool copyNeedleData, bool copyControlData)
        {
            IRowData[] addRows = new IRowData[count];
            IRowData refRow = destState.GetRowByIndex(rowIndex);

            NeedleActionId[] refNawFront;
            // The reference buffers are read once, before the loop, and are only read afterwards.
            // Each new row is written through its own writeable or cloned object.
            refRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out refNawFront);
            NeedleActionId[] refNawRear;
            refRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out refNawRear);
            ushort[] refSourceNeedle;
            refRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).TryGetInternalBuffer(out refSourceNeedle);
            uint[] refSourceRow;
            refRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out refSourceRow);

            for (int i = 0; i < count; i++)
            {
                addRows[i] = destState.CreateUnattachedRow(true);

                if (copyControlData)
                {
                    refRow.CopyControlDataTo(addRows[i]);
                }

                if (copyNeedleData)
                {
                    refRow.CopyNeedleDataTo(addRows[i]);
                }
                else
                {
                    INeedleDataNeedleActionRw destNawFront = addRows[i].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRw destNawRear = addRows[i].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    // The source arrays are cloned from the reference row, not from the new row,
                    // so every needle the loop below does not overwrite keeps the reference value.
                    INeedleDataSourceNeedleRw destSourceNeedle = (INeedleDataSourceNeedleRw)refRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone();
                    INeedleDataSourceRowRw destSourceRow = (INeedleDataSourceRowRw)refRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone();

                    for (int nb = 0; nb < destNawFront.Length; nb++)
                    {
                        // Keep actions always carry over. Any other action is reset to the default
                        // only for an MA destination; otherwise the new row's own value stays.
                        if (false /* other version: refNawFront[nb] == NeedleActionId.Keep */)
                        {
                            destNawFront[nb] = refNawFront[nb];
                        }
                        else if (isDestMa)
                        {
                            destNawFront[nb] = destState.DefaultNeedleData.DefaultNeedleActionFrontValue;
                        }

                        if (false /* other version: refNawRear[nb] == NeedleActionId.Keep */)
                        {
                            destNawRear[nb] = refNawRear[nb];
                        }
                        else if (isDestMa)
                        {
                            destNawRear[nb] = destState.DefaultNeedleData.DefaultNeedleActionRearValue;
                        }

                        // For a destination that is not MA, a needle that keeps on both beds gets
                        // the default source needle and source row. Any other needle keeps the
                        // reference row's source, so the new row still points at the same origin.
                        if (!isDestMa)
                        {
                            if (false /* other version: (refNawFront[nb] == NeedleActionId.Keep) && (refNawRear[nb] == NeedleActionId.Keep) */)
                            {
                                destSourceNeedle[nb] = destState.DefaultNeedleData.DefaultSourceNeedleValue;
                                destSourceRow[nb] = destState.DefaultNeedleData.DefaultSourceRowValue;
                            }
                            else
                            {
                                destSourceNeedle[nb] = refSourceNeedle[nb];
                                destSourceRow[nb] = refSourceRow[nb];
                            }
                        }
                    }

                    // The rebuilt arrays must be written back with Set, because changes made to
                    // writeable or cloned objects do not reach the row otherwise.
                    addRows[i].Set(NeedleDataKind.NeedleActionFront, destNawFront);
                    addRows[i].Set(NeedleDataKind.NeedleActionRear, destNawRear);
                    addRows[i].Set(NeedleDataKind.SourceNeedle, destSourceNeedle);
                    addRows[i].Set(NeedleDataKind.SourceRow, destSourceRow);
                }
            }

            destState.InsertRows(rowIndex, addRows, insertAbove);

            return addRows;
        }
    }
}
