using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
    {
        #region private methods

        /// <summary>
        /// Inserts one row beside rowOrg carrying the given clamp items. It copies rowOrg's
        /// insert-row data and gets no cycle count and no active feeder. The direction is set only
        /// when given, and the rs17 cycle is added only when asked for.
        /// </summary>
        private IRowData InsertCollectionClampRow(IRowData rowOrg, IReadOnlyList<CollectionClampItem> clampInstructions, bool above, CarriageDirection? carriageDirection, bool setWithRs17 = false)
        {
            var clampRow = State.InsertRows(rowOrg.RowIndex, 1, above, false, false).First();
            clampRow.CopyRowData(rowOrg, GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow), [NeedleDataKind.YcDefinitionColorKeyFront, NeedleDataKind.YcDefinitionColorKeyRear], false);
            // Cleared because CopyRowData brings over rowOrg's cycle count, as noted in
            // CheckLastClampRow.
            // other version: clampRow.Set(ControlDataKind.CyclesCount, null);
            sharedMethods.CopyOutsideFormInformation(rowOrg, clampRow, false);

            // Null keeps the direction copied from rowOrg.
            if (carriageDirection != null)
            {
                var cd = clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                cd.SetCarriageDirectionInstruction((CarriageDirection)carriageDirection);
                clampRow.Set(ControlDataKind.CarriageDirection, cd);
            }

            var clamp = clampRow.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
            clamp.SetItems(clampInstructions);
            clampRow.Set(ControlDataKind.CollectionClamp, clamp);

            //A Machine with Sinker gets KS D instruction for clamping-row #7046
            var ks = clampRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
            ks.SetKnittingSystemInstruction(KnittingSystem.S0);
            clampRow.Set(ControlDataKind.KnittingSystem, ks);

            // An empty rs17cycle key skips the cycle even when setWithRs17 is true.
            if (setWithRs17 && rs17cycle.Key != Key16.Empty.Key)
            {
                var to = clampRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                to.Add(rs17cycle);
                clampRow.Set(ControlDataKind.Cycles, to);
            }
            // Called last, once all control data of the new row is in place.
            common.UpdateNotMovedYarnCarriers(clampRow.RowIndex);
            return clampRow;
        }

        /// <summary>
        /// Like InsertCollectionClampRow, but instead of clamp items it adds a carrier with ClampYc
        /// for ycColor, and the direction is always set.
        /// </summary>
        private IRowData InsertCollectionClampYcMoveRow(IRowData rowOrg, Key16 ycColor, Key16 usedDesignColorKey, Key16 ycColorKey, bool above, CarriageDirection carriageDirection, bool setWithRs17 = false)
        {
            var clampRow = State.InsertRows(rowOrg.RowIndex, 1, above, false, false).First();
            clampRow.CopyRowData(rowOrg, GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow), [NeedleDataKind.YcDefinitionColorKeyFront, NeedleDataKind.YcDefinitionColorKeyRear], false);
            // other version: clampRow.Set(ControlDataKind.CyclesCount, null);
            sharedMethods.CopyOutsideFormInformation(rowOrg, clampRow, false);

            var ycs = clampRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            // A new carrier entry is always added. No existing entry for ycColor is looked up.
            var ycRw = ycs.CreateYc();
            // other version: ycRw.Clamp = ClampInstruction.ClampYc;
            ycRw.YcColorKey = ycColor;
            ycRw.UsedDesignColorKey = usedDesignColorKey;
            ycRw.UsedYcDefinitionColorKey = ycColorKey;
            ycs.Add(ycRw);
            clampRow.Set(ControlDataKind.Ycs, ycs);

            var cd = clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            cd.SetCarriageDirectionInstruction(carriageDirection);
            clampRow.Set(ControlDataKind.CarriageDirection, cd);

            if (setWithRs17 && rs17cycle.Key != Key16.Empty.Key)
            {
                var to = clampRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                to.Add(rs17cycle);
                clampRow.Set(ControlDataKind.Cycles, to);
            }
            common.UpdateNotMovedYarnCarriers(clampRow.RowIndex);
            return clampRow;
        }


        /// <summary>
        /// Two paths. If comb-thread rows exist, the carrier is marked in the last row of each
        /// group. Otherwise comb-thread rows are built from the colour table.
        /// </summary>
        private void MoveCombThread()
        {
            if (combThreadRows.Any())
            {
                foreach (var kv in combThreadRows)
                {
                    // set comb thread to the point where it stays in the middle, the move will
                    // be done while building the comb thread rows
                    var cr = kv.Value.Last();
                    var ycs = cr.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                    // Only the first carrier with design key 208 or 211 is changed. If there is
                    // none, the row is written back unchanged.
                    var yc = ycs.FirstOrDefault(a => a.UsedDesignColorKey.Key == 208 || a.UsedDesignColorKey.Key == 211);
                    if (yc != null)
                    {
                        // other version: yc.Clamp = ClampInstruction.ClampYc;
                        // other version: yc.BorderPos = YCBorderPos.Left;
                        cr.Set(ControlDataKind.Ycs, ycs);
                    }

                    cr.Set(ControlDataKind.Ycs, ycs);
                }
            }
            else
            {
                // Entries with key 65535 are skipped.
                foreach (var s in tableCp.Where(entry => entry.Key.Key != 65535))
                {
                    if (s.Key.Key == 208 || s.Key.Key == 211)
                    {
                        var carrier = GetYcColor(s.Key);
                        var tcRow = tableYc.TableTechnicColor[s.Key];
                        // Rows are built only for entries marked IsFromSintralFunction, and always
                        // at the first row of the pattern.
                        if (tcRow.IsFromSintralFunction)
                        {
                            var row = State.Rows.First();
                            InsertCombThreadRows(row, carrier, s.Key, s.Key, SinglePattern.Configuration.IsClampingAtCastOff);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts two rows at rowOrg that each copy its data and run in opposite carriage
        /// directions, then marks the comb thread's carrier with ClampYc in the second row.
        /// </summary>
        private void InsertCombThreadRows(IRowData rowOrg, Key16 ycColor, Key16 usedDesignColorKey, Key16 ycColorKey, bool setWithRs17 = false)
        {
            //insert rows for the closing which will move the csb Thread to the left side
            var combThreadRowsCurrent = State.InsertRows(rowOrg.RowIndex, 2, false, false, false);

            //for these two rows, set view poositions to the ones of the rowOrg
            foreach (var combRow in combThreadRowsCurrent)
            {
                combRow.Set(NeedleDataKind.SourceRow, rowOrg.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                combRow.Set(NeedleDataKind.SourceNeedle, rowOrg.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
            }

            // Every left base position, L through LLLL and Left, counts as left. Any other value
            // counts as right.
            var baseLeft = tableYc[ycColor].BasePosition == BasePosition.L || tableYc[ycColor].BasePosition == BasePosition.LL || tableYc[ycColor].BasePosition ==BasePosition.LLL || tableYc[ycColor].BasePosition == BasePosition.LLLL ||
                             tableYc[ycColor].BasePosition == BasePosition.Left;

            // A left base starts LeftToRight and a right base starts RightToLeft. The direction flips
            // after each row, so the two rows run, for example, LeftToRight then RightToLeft.
            var carriageDirection = (baseLeft) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;

            for (int i = 0; i < combThreadRowsCurrent.Length; i++)
            {
                var row = combThreadRowsCurrent[i];

                //CopyRowdata comes first as it overs the whole row
                row.CopyRowData(rowOrg, GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow), [NeedleDataKind.YcDefinitionColorKeyFront, NeedleDataKind.YcDefinitionColorKeyRear], false);

                // other version: row.Set(ControlDataKind.CyclesCount, null);
                sharedMethods.CopyOutsideFormInformation(rowOrg, row);

                // The start needle is column 0 for a left base, otherwise the last column, and the
                // scan below walks inward from it.
                int startNeedlePos = (baseLeft) ? 0 : State.LastColumn.ColumnIndex;
                // other version: the comb thread rows' actions, design colours and carrier colours on
                // the sinker/control needle data and the right/left needle carrier keys (ActionRight,
                // ActionSinker, ColorIndexSinker/Ctrl, Needles*YCDefinitionColorKey, BothLeftActive,
                // BothSlideDouble), which this version's row data does not have:
                // var actions = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.ActionRight).GetWriteable();
                // var actionsConnect = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.ActionSinker).GetWriteable();

                // // The start needle gets BothLeftActive on both action layers.
                // actions[startNeedlePos] = NeedleActionId.BothLeftActive;
                // actionsConnect[startNeedlePos] = NeedleActionId.BothLeftActive;
                // int n = State.NrOfNeedles;

                // for (int j = 1; j < n; j++)
                // {
                    // int currentNeedlePos = (baseLeft) ? j : startNeedlePos - j;
                    // if (true /* other version: actions[currentNeedlePos] != NeedleActionId.BothRightActive */ || true /* other version: actionsConnect[currentNeedlePos] != NeedleActionId.BothRightActive */)
                    // {
                        // break;
                    // }

                    // actions[currentNeedlePos] = NeedleActionId.BothSlideDouble;
                    // actionsConnect[currentNeedlePos] = NeedleActionId.BothSlideDouble;
                // }

                // row.Set(NeedleDataKind.ActionRight, actions);
                // row.Set(NeedleDataKind.ActionSinker, actionsConnect);

                // //strech design
                // INeedleDataBaseRw<Key16> designColorSink = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexSinker).GetWriteable();
                // INeedleDataBaseRw<Key16> designColorCtrl = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexCtrl).GetWriteable();
                // // Only the start needle gets the design colour and the carrier definition colour.
                // // Other needles keep what was copied.
                // designColorSink[startNeedlePos] = usedDesignColorKey;
                // designColorCtrl[startNeedlePos] = usedDesignColorKey;

                // row.Set(NeedleDataKind.ColorIndexSinker, designColorSink);
                // row.Set(NeedleDataKind.ColorIndexCtrl, designColorCtrl);

                // // set yc to definition color
                // INeedleDataBaseRw<Key16> ycDefColorLeft = row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.NeedlesLeftYCDefinitionColorKey).GetWriteable();
                // INeedleDataBaseRw<Key16> ycDefColorRight = row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.NeedlesRightYCDefinitionColorKey).GetWriteable();
                // ycDefColorLeft[startNeedlePos] = ycColorKey;
                // ycDefColorRight[startNeedlePos] = ycColorKey;
                // row.Set(NeedleDataKind.NeedlesLeftYCDefinitionColorKey, ycDefColorLeft);
                // row.Set(NeedleDataKind.NeedlesRightYCDefinitionColorKey, ycDefColorRight);

                var cd = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                cd.SetCarriageDirectionInstruction(carriageDirection);
                row.Set(ControlDataKind.CarriageDirection, cd);

                // Flipped so the second row returns in the opposite direction.
                carriageDirection = (carriageDirection == CarriageDirection.RightToLeft) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;

                if (setWithRs17 && rs17cycle.Key != Key16.Empty.Key)
                {
                    var to = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                    to.Add(rs17cycle);
                    row.Set(ControlDataKind.Cycles, to);
                }
                common.UpdateNotMovedYarnCarriers(row.RowIndex);
            }

            //adding yarn carrier at both sides to locate the comb thread in the middle
            IProcessUnitInsertYarnCarrier pu = DependencyInjectionFactory.GetInstance<IProcessUnitInsertYarnCarrier>();
            // Runs after both rows are fully set, so the carrier inserter sees their final needle
            // and control data.
            pu.Init(State);
            pu.Start(0,1);

            // Only the second inserted row gets ClampYc on the carrier for ycColor, and only if
            // that carrier is present.
            var r = combThreadRowsCurrent[1];
            var ycs = r.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            var movedJump = ycs.GetYC(ycColor).GetWriteable();
            if (movedJump != null)
            {
                // other version: movedJump.Clamp = ClampInstruction.ClampYc;
                r.Set(ControlDataKind.Ycs, ycs);
            }
        }

        /// <summary>
        /// Finds the last row with a collection-clamp item and, if the carriage would reach
        /// cast-off facing the wrong way, inserts a return row next to it.
        /// </summary>
        private void CheckLastClampRow(bool setWithRs17)
        {

            // find last clamping row done 
            IRowData lastRowWithAClampDone = null;
            bool clampingOnLeftDone = false;
            bool clampingOnRightDone = false;

            // Scans bottom-up and stops at the first row with any clamp item, so both flags
            // describe that one row only.
            for (int rowNr = State.NrOfRows - 1; rowNr >= 0; rowNr--)
            {
                IRowData row = State.GetRowByIndex(rowNr);

                bool foundRow = false;
                // check and change if last is a clamp on right side
                foreach (CollectionClampItem item in row.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).Items)
                {
                    CollectionClampInstruction s = item.Instruction;
                    // Left and Close count as the left side, Right and Open as the right side. One
                    // row can set both flags.
                    if (false /* other version: s == CollectionClampInstruction.LeftCollectionClamp */ || false /* other version: s == CollectionClampInstruction.CloseCollectionClamp */)
                    {
                        clampingOnLeftDone = true;
                        foundRow = true;
                        continue;
                    }

                    if (true /* other version: s != CollectionClampInstruction.RightCollectionClamp */ && true /* other version: s != CollectionClampInstruction.OpenCollectionClamp */)
                        continue;
                    clampingOnRightDone = true;
                    foundRow = true;
                }
                if (foundRow)
                {
                    lastRowWithAClampDone = row;
                    break;
                }
            }

            // No clamping row at all means no return row.
            if (lastRowWithAClampDone == null)
            {
                //no clamping done so far ==> no row to insert
                return;
            }

            //check for need of a return of the carriage to be in the correct
            //position prior to next strand (#3950-#3958)
            bool insertRow = false;
            IControlDataCarriageDirection cd = lastRowWithAClampDone.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

            // stranded starts using normal 'clamping' function, i.e. RTL when finished   LTR
            CarriageDirection direction = CarriageDirection.LeftToRight;

            if (clampingOnLeftDone)
            {
                // After a left clamp that ended RightToLeft, look ahead. If a cast-off row comes
                // before any LeftToRight row, a LeftToRight return row is needed. A LeftToRight row first
                // means the carriage already turns, so nothing is inserted.
                if (cd.CarriageDirectionInstruction == CarriageDirection.RightToLeft)
                {
                    // as there is no more cast off row, we insert a row to get the desired direction
                    for (int i = lastRowWithAClampDone.RowIndex + 1; i < State.NrOfRows; i++)
                    {
                        IRowData r = State.GetRowByIndex(i);
                        if (r.IsCastOffRow)
                        {
                            //stranded continues with new function
                            insertRow = true;
                            direction = CarriageDirection.LeftToRight;
                            break;
                        }

                        CarriageDirection? cdi = r.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                        if (cdi == CarriageDirection.LeftToRight)
                        {
                            break;
                        }
                    }
                }
            }

            if (clampingOnRightDone)
            {
                // Mirror of the left case: a LeftToRight ending before cast-off needs a RightToLeft row.
                // If both flags hold, this block runs second and its direction wins.
                if (cd.CarriageDirectionInstruction == CarriageDirection.LeftToRight)
                {
                    // as there is no more cast off row, we insert a row to get the desired direction
                    for (int i = lastRowWithAClampDone.RowIndex + 1; i < State.NrOfRows; i++)
                    {
                        IRowData r = State.GetRowByIndex(i);
                        if (r.IsCastOffRow)
                        {
                            //stranded continues with new function
                            insertRow = true;
                            direction = CarriageDirection.RightToLeft;
                            break;
                        }

                        CarriageDirection? cdi = r.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                        if (cdi == CarriageDirection.RightToLeft)
                        {
                            break;
                        }
                    }
                }
            }

            if (!insertRow)
                return;

            //insert a row with the needed direction and copy all the information from the lastClampRow.
            var row2 = State.InsertRows(lastRowWithAClampDone.RowIndex, 1, true, false, false).First();
            row2.CopyRowData(lastRowWithAClampDone, GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow), [NeedleDataKind.YcDefinitionColorKeyFront, NeedleDataKind.YcDefinitionColorKeyRear], false);

            //#5006 instruction was copied as well, delete it to avoid glitches during yarn knit off
            // other version: row2.Set(ControlDataKind.CyclesCount, null);
            sharedMethods.CopyOutsideFormInformation(lastRowWithAClampDone, row2, false);

            var cd2 = row2.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            cd2.SetCarriageDirectionInstruction(direction);
            row2.Set(ControlDataKind.CarriageDirection, cd2);

            var d = row2.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
            d.SetKnittingSystemInstruction(KnittingSystem.S0);
            row2.Set(ControlDataKind.KnittingSystem, d);

            if (setWithRs17 && rs17cycle.Key != Key16.Empty.Key)
            {
                var to2 = row2.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                to2.Add(rs17cycle);
                row2.Set(ControlDataKind.Cycles, to2);
            }
            common.UpdateNotMovedYarnCarriers(row2.RowIndex);
        }

        /// <summary>
        /// Moves clampRow forward from its own index and skips empty or NA rows. It stops at the
        /// first row turning to the closing direction (LeftToRight for left, RightToLeft for right) or at
        /// an inserted close row. If neither is found, clampRow ends on the last row scanned.
        /// </summary>
        private void FindClampCloseRow(ref IRowData clampRow, bool forLeftSide)
        {
            // find row with collection clamp and yarn carrier close
            for( int index = clampRow.RowIndex; index < State.NrOfRows; ++index )
            {
                clampRow = State.GetRowByIndex( index );
                if( clampRow.IsEmptyOrNANotRow )
                    continue;

                // Collection amp can be only be closed, when the layer is fully closed (special case #4171)

                bool bCloseClamp       = true;
                bool bLayerClamp       = false;
                
                foreach( var rowRange in cycles.Where(a => (index >= a.From.RowIndex && index <= a.To.RowIndex)) )
                {
                    bLayerClamp  = true;
                    // A row inside a cycle range sets bLayerClamp. bCloseClamp stays true only if
                    // the row is the first row of every range that contains it. Example: with
                    // range 5..9, index 5 gives a close row and index 6 does not.
                    bCloseClamp &= ( index == rowRange.From.RowIndex );
                }

                if( bLayerClamp && bCloseClamp ) // special case dected, we add close row before open row
                {
                    // The close row copies the row before the layer start. It is inserted at index
                    // - 1 and ends the search there.
                    var rowOrg = State.GetRowByIndex( index - 1 );
                    clampRow = State.InsertRows( index - 1, 1, true, false, false ).First();
                    clampRow.CopyRowData( rowOrg, GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow), [NeedleDataKind.YcDefinitionColorKeyFront, NeedleDataKind.YcDefinitionColorKeyRear], false);
                    // other version: clampRow.Set( ControlDataKind.CyclesCount, null );
                    sharedMethods.CopyOutsideFormInformation( rowOrg, clampRow, false );
                        
                    var cd = clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                    // Left side closes LeftToRight and right side RightToLeft, matching the stop test
                    // below.
                    cd.SetCarriageDirectionInstruction(forLeftSide?CarriageDirection.LeftToRight:CarriageDirection.RightToLeft);
                    clampRow.Set(ControlDataKind.CarriageDirection, cd);

                    var d = clampRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                    d.SetKnittingSystemInstruction(KnittingSystem.S0);
                    clampRow.Set(ControlDataKind.KnittingSystem, d);

                    common.UpdateNotMovedYarnCarriers(clampRow.RowIndex);                    
                    break;
                }

                // Rows with no direction instruction never stop the search.
                if (clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction != null &&
                    ((forLeftSide && clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction == CarriageDirection.LeftToRight)
                    || (!forLeftSide && clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction == CarriageDirection.RightToLeft)))
                    break;
            }
        }
        #endregion

        public override string UnitAbbreviation
        {
            // Returns the enum member's name as text.
            get { return EvidenceMessageKind.CLP.ToString(); }
        }

        public override void Start()
        {
            // Covers every row, from 0 to NrOfRows - 1.
            Start(0, State.NrOfRows - 1);
        }
    }
}
