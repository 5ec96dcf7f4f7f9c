/*
 * Pre-condition checks over the rows of an ITechnicStateData pattern state. Each check scans a
 * range of rows and collects offending rows or needle positions. When it finds any, it appends one
 * EvidenceMessage per kind of finding to the caller's errorList and returns true. Overloads
 * without an errorList create a local list and return only the flag. Row ranges are handled in two
 * ways: some checks filter state.Rows directly, with -1 meaning unbounded, while others first pass
 * their bounds through CorrectRowRangeIndexes and then walk row indexes. CheckStitchLongTime walks
 * rows backwards, keeping per-needle arrays that carry the row number of the next later knit
 * across transfers and cast-offs.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Checks the s0 with needle action.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The error list.</param>
        /// <param name="fromRowIndex">Index of from row.</param>
        /// <param name="toRowIndex">Index of to row.</param>
        /// <returns></returns>
        public bool CheckS0WithNeedleAction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The lower bound is exclusive and the upper bound inclusive; -1 disables either
            // bound. For example, from 3 and to 7 selects rows with RowIndex 4 through 7.
            var rows = state.Rows
                .Where(e => fromRowIndex == -1 || e.RowIndex > fromRowIndex)
                .Where(e => toRowIndex == -1 || e.RowIndex <= toRowIndex);

            // A set is used so that a row found on both beds, or through several needles, is
            // reported only once.
            HashSet<IRowData> stitchLongTimeRows = new HashSet<IRowData>();

            foreach (var row in rows)
            {
                // Only rows whose knitting system instruction equals S0 are inspected further;
                // rows without the control data take whatever GetOrDefault supplies.
                var ks = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
                if (ks != null && ks == IControlDataEnums.KnittingSystem.S0)
                {
                    // Front and rear needle actions are read once per row and indexed by needle
                    // position inside the loop below.
                    var nafr = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var narr = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    // Stops the needle scan as soon as the row is known to violate, because one
                    // offending needle is enough to list the row.
                    var found = false;
                    // Both beds are tested at the same needle index before the loop condition is
                    // re-evaluated, so a row can be added twice in one pass; the set absorbs the
                    // duplicate.
                    for (var i = 0; i < state.NrOfNeedles && found == false; i++)
                    {
                        var nid = nafr[i];
                        // Any action ordered above NeedleActionId.Not counts as a needle action in
                        // an S0 row.
                        if (nid > NeedleActionId.Not && true /* nid != NeedleActionId.Rack: other version */)
                        {
                            stitchLongTimeRows.Add(row);
                            found = true;
                        }

                        nid = narr[i];
                        if (nid > NeedleActionId.Not && true /* nid != NeedleActionId.Rack: other version */)
                        {
                            stitchLongTimeRows.Add(row);
                            found = true;
                        }
                    }
                }
            }

            // All violating rows are bundled into a single PRE_S0WithNeedleActionMessage rather
            // than one message per row.
            if (stitchLongTimeRows.Any())
            {
                var userHints = new List<string>();
                // Each coordinate pairs a design id with the row id and an optional source kind;
                // here the design id is 0 and the source is null.
                var coordinates = new List<(uint? designid, uint rowid, ControlDataKind? source)>();
                foreach (var row in stitchLongTimeRows)
                {
                    // The user hint is a search string, built by searchSyntaxGenerator, that
                    // locates the row by its RowId.
                    userHints.Add(this.searchSyntaxGenerator.SearchRowById(row.RowId));
                    coordinates.Add((0, row.RowId, null));
                }
                errorList.Add(new PRE_S0WithNeedleActionMessage(state, userHints, coordinates));
            }
            // Returns true exactly when at least one S0 row with a needle action was found, which
            // is also when a message was added.
            return stitchLongTimeRows.Any();
        }

        /// <summary>
        /// Convenience overload; the messages go into a list that is discarded, so callers get only
        /// the boolean result.
        /// </summary>
        public bool CheckSintralFunction(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return this.CheckSintralFunction(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Prueft ob ein NICHT AUSGEFUEHRTER Sintral Aufruf in der Musterung erfolgt
        /// </summary>
        /// <returns>true wenn ein Sintralaufruf gefunden wurde</returns>
        public bool CheckSintralFunction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Without machine data the check reports nothing and returns false, before any row
            // range adjustment.
            if (state.FindMachineData() == null)
                return false;

            // The bounds are passed by reference and adjusted in place; the loop below then treats
            // both indexes as inclusive.
            this.CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            List<string> userCheckFunction = new List<string>();
            List<string> userCheckPrint = new List<string>();
            List<(uint? designid, uint rowid, ControlDataKind? source)> x_coordinatesFunction = new List<(uint? designid, uint rowid, ControlDataKind? source)>();
            List<(uint? designid, uint rowid, ControlDataKind? source)> x_coordinatesPrint = new List<(uint? designid, uint rowid, ControlDataKind? source)>();
            // The search query builder is resolved from DependencyInjectionFactory on each call,
            // not taken from the searchSyntaxGenerator field the other checks use.
            ISearchQueryBuilder searchQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
            
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                // Indexes inside the range that yield no row are skipped rather than ending the
                // scan.
                IRowData rowData = state.GetRowByIndex(rowIndex);
                if (rowData == null)
                    continue;
                // The row's Sintral function key is nullable; only a key present in the project's
                // TableRowSintralFunctionCall leads to a table lookup.
                Key16? sintralFunctionKey = rowData.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).Key;
                ITableRefRowSintralFunctionCall RefRowSintralFunctionCall = state.PatternProject.TableRowSintralFunctionCall;
                if ((sintralFunctionKey != null) && (RefRowSintralFunctionCall.ContainsKey((Key16)sintralFunctionKey)))
                {
                    ITableItemRefRowSintralFunctionCall sintralfunction = RefRowSintralFunctionCall[(Key16)sintralFunctionKey];
                    if (false /* sintralfunction.ExecutionDefinition == SintralExecutionDefinitionType.NotExecuted: other version */)
                    {
                        string userStr = searchQueryBuilder.SearchRowById(rowData.RowId);
                        userCheckFunction.Add(userStr);
                        x_coordinatesFunction.Add((null, rowData.RowId, ControlDataKind.SintralFunction));
                    }
                }

                // A row can reference several Sintral print entries, and each key is looked up
                // separately in the project's TableSintralPrint.
                ITableRefSintralPrint RefSintralPrint = state.PatternProject.TableSintralPrint;
                var sintralPrint = rowData.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
                foreach (var key in sintralPrint.Keys)
                {
                    if (RefSintralPrint.ContainsKey(key))
                    {
                        ITableItemRefSintralPrint sintralprint = RefSintralPrint[key];
                        if (false /* sintralprint.ExecutionDefinition == SintralExecutionDefinitionType.NotExecuted: other version */)
                        {
                            string userStr = searchQueryBuilder.SearchRowById(rowData.RowId);
                            userCheckPrint.Add(userStr);
                            x_coordinatesPrint.Add((null, rowData.RowId, ControlDataKind.SintralPrint));
                        }
                    }
                }
            }

            // Function calls and print entries produce separate messages, so up to two messages
            // can be added; the result is true if either list is non-empty.
            bool result = false;
            if (userCheckFunction.Count > 0)
            {
                PRE_SintralFunktionMessage errorFunction = new PRE_SintralFunktionMessage(state, userCheckFunction, x_coordinatesFunction);
                errorList.Add(errorFunction);
                result = true;
            }

            if (userCheckPrint.Count > 0)
            {
                PRE_SintralAnweisungMessage errorPrint = new PRE_SintralAnweisungMessage(state, userCheckPrint, x_coordinatesPrint);
                errorList.Add(errorPrint);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Convenience overload that runs the full check into a throwaway message list and returns
        /// only whether a long-unknitted stitch was found.
        /// </summary>
        public bool CheckStitchLongTime(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return this.CheckStitchLongTime(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Prüft, ob eine Masche (von Beginn an bzw. nach Scheren) über mehr als n Reihen nicht mehr gestrickt wird.
        /// </summary>
        /// <returns>true falls eine ungestrickte Masche vorhanden ist.</returns>
        public bool CheckStitchLongTime(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // lookBackFront and lookBackRear hold, per needle, the visual row number of the next
            // later row in which that needle knits or tucks while still holding a loop.
            // NotInProcess (-1) means no such row is being tracked.
            int needleCount = state.NrOfNeedles;
            const int NotInProcess = -1;
            int[] lookBackFront = new int[needleCount];
            int[] lookBackRear = new int[needleCount];
            // pins collects (needle index, row index) positions of offending knits, capped by
            // maxPins.
            var pins = new List<Position<int>>();
            var coordinates = new List<(uint? designid, uint rowid, ControlDataKind? source)>();
            //meldung bei mehr als 2 Nadelbetten
            if (state.FindMachineData().Attrib.NeedleBed.Count > 2)
                return true;


            // Reached only when the machine has at most two needle beds; with more, the method has
            // already returned true without adding a message. Every needle starts untracked on
            // both beds.
            for (int i = 0; i < state.NrOfNeedles; i++)
            {
                lookBackFront[i] = NotInProcess;
                lookBackRear[i] = NotInProcess;
            }

            // The range is corrected in place, then walked from toRowIndex down to fromRowIndex
            // and never below 0, so later rows are seen before earlier ones.
            this.CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            for (int currowIndex = toRowIndex; currowIndex >= 0 && currowIndex >= fromRowIndex; currowIndex--)
            {
                var curRow = state.GetRowByIndex(currowIndex);
                // All per-needle scans below visit only needle positions inside the row's shape
                // spans; these positions must lie within 0 to NrOfNeedles - 1 for the array
                // indexing to hold.
                IReadOnlyList<PhxSpan<int>> shapeSpans = curRow.GetInsideShapeSpans();
                // The occurrence lists let each block skip its per-needle scan when the row
                // contains no action of the relevant kind.
                var curRowfNeedleAction = curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList();
                var curRowrNeedleAction = curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList();

                IRowData prevRow = null;

                // Row 0 has no predecessor, so prevRow stays null for it.
                if (currowIndex > 0)
                {
                    prevRow = state.GetRowByIndex(currowIndex - 1);
                }


                // Every update below reads needle allocations from the previous row, so the row at
                // index 0 is never evaluated.
                if (prevRow != null)
                {
                    // Because the scan runs backwards, a transfer moves the tracked later-knit row
                    // number from the receiving bed back onto the delivering bed.
                    if (curRow.IsTransferRow) //update lookback when transfer row 
                    {
                        //check card shift
                        var cr = curRow.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
                        // The rear racking value is the shift between beds; it stays 0 when the
                        // control data is missing, unknown or has no value.
                        var shift = 0;
                        if (cr != null && cr.IsUnknown == false)
                        {
                            sbyte? shiftNullable = cr.Value;
                            if (shiftNullable != null)
                            {
                                shiftNullable = cr.Value;
                                shift = shiftNullable.Value;
                            }
                        }

                        // For each front needle i that delivers, the matching rear needle is n = i
                        // - shift. For example, a shift of 2 maps front needle 10 to rear needle
                        // 8. Pairs that fall off the bed are ignored.
                        if (curRowfNeedleAction.Any(i => ((NeedleActionId)i).IsDeliverFrontOrReadBed()))
                        {
                            NeedleAllocationId[] fnafront;
                            prevRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out fnafront);
                            NeedleActionId[] raf;
                            curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out raf);
                            foreach (PhxSpan<int> span in shapeSpans)
                            {
                                for (int i = span.Start; i < span.Start + span.Count; i++)
                                {
                                    if (((NeedleActionId)raf[i]).IsDeliverFrontOrReadBed())
                                    {
                                        var n = i - shift;
                                        if (n < 0 || n >= needleCount)
                                        {
                                            continue;
                                        }

                                        // The rear tracking is copied to the front only if the
                                        // front needle held a loop in the previous row. The rear
                                        // entry is cleared either way, since its later knit is now
                                        // attributed to the front needle.
                                        if (lookBackRear[n] >= 0 && fnafront[i] != 0)
                                        {
                                            lookBackFront[i] = lookBackRear[n];
                                        }
                                        lookBackRear[n] = NotInProcess;
                                    }
                                }
                            }
                        }
                        // The rear-delivery case mirrors the front case. Here the action is read
                        // at rear needle n = i - shift for each shape position i, and front
                        // tracking at i moves to rear n.
                        if (curRowrNeedleAction.Any(i => ((NeedleActionId)i).IsDeliverFrontOrReadBed()))
                        {
                            NeedleAllocationId[] ranrear;
                            prevRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out ranrear);
                            NeedleActionId[] rhf;
                            curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out rhf);
                            foreach (PhxSpan<int> span in shapeSpans)
                            {
                                for (int i = span.Start; i < span.Start + span.Count; i++)
                                {
                                    var n = i - shift;
                                    if (n >= 0 && n < needleCount && rhf[n].IsDeliverFrontOrReadBed())
                                    { 
                                        // Tracking moves to the rear needle only if that needle
                                        // held a loop in the previous row and the front needle was
                                        // tracking something; the front entry is then cleared.
                                        if (ranrear[n] != 0 && lookBackFront[i] >= 0)
                                        {
                                            lookBackRear[n] = lookBackFront[i];
                                        }

                                        lookBackFront[i] = NotInProcess;
                                    }
                                }
                            }
                        }
                    }



                    // A cast-off ends the loop on that needle, so any later knit tracked for it no
                    // longer belongs to a stitch that existed before this row.
                    if (curRow.IsCastOffRow)
                    {
                        //Cops 2321 reset cast off needles
                        if (curRowfNeedleAction.Any(i => ((NeedleActionId)i).IsCastOff()))
                        {
                            NeedleActionId[] fna;
                            curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out fna);
                            foreach (PhxSpan<int> span in shapeSpans)
                            {
                                for (int i = span.Start; i < span.Start + span.Count; i++)
                                {
                                    if (((NeedleActionId)fna[i]).IsCastOff())
                                    {
                                        // Only cast-off needles inside the shape spans are reset;
                                        // the rear block below does the same for the rear bed.
                                        lookBackFront[i] = NotInProcess;
                                    }
                                }
                            }
                        }
                        if (curRowrNeedleAction.Any(i => ((NeedleActionId)i).IsCastOff()))
                        {
                            NeedleActionId[] rna;
                            curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out rna);
                            foreach (PhxSpan<int> span in shapeSpans)
                            {
                                for (int i = span.Start; i < span.Start + span.Count; i++)
                                {
                                    if (((NeedleActionId)rna[i]).IsCastOff())
                                    {
                                        lookBackRear[i] = NotInProcess;
                                    }
                                }
                            }
                        }
                    }



                    FormFlags[] flags;
                    curRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out flags);
                    if (curRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.ToList().Any(
                        (FormFlags i) => false /* (((int)i & ((int)FormFlags.ReleaseKnit)) != 0): other version */))
                    {
                        foreach (PhxSpan<int> span in shapeSpans)
                        {
                            for (int i = span.Start; i < span.Start + span.Count; i++)
                            {
                                if (false /* (((int)flags[i]) & ((int)FormFlags.ReleaseKnit)) != 0: other version */)
                                {
                                    lookBackFront[i] = NotInProcess;
                                    lookBackRear[i] = NotInProcess;
                                }
                            }
                        }
                    }


                    // Knit rows are where the gap is measured and where tracking restarts.
                    if (curRow.IsKnitRow)
                    {
                        // Gaps are measured in visual row numbers, not in row indexes.
                        int curRowNumber = curRow.VisualRowNumber;
                        // Both stitch and tuck count as knitting the needle; the two flags skip a
                        // bed's scan when no needle on it knits in this row.
                        bool foundFront = curRowfNeedleAction.Any(i => ((NeedleActionId)i).IsStitch() || ((NeedleActionId)i).IsTuck());
                        bool foundRear = curRowrNeedleAction.Any(i => ((NeedleActionId)i).IsStitch() || ((NeedleActionId)i).IsTuck());

                        if (foundFront)
                        {
                            NeedleAllocationId[] rfnaFront;
                            prevRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out rfnaFront);
                            NeedleActionId[] fna;
                            curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out fna);
                            foreach (PhxSpan<int> span in shapeSpans)
                            {
                                for (int i = span.Start; i < span.Start + span.Count; i++)
                                {
                                    if (((NeedleActionId)fna[i]).IsStitch() || ((NeedleActionId)fna[i]).IsTuck())
                                    {
                                        // For example, with stitchLongTimeNotKnitting 10, a needle
                                        // knitting in visual row 5 whose next tracked knit is in
                                        // visual row 20 gives 20 > 5 + 10, so a pin is added. With
                                        // a next knit in row 15 it is not, since 15 > 15 is false.
                                        if (lookBackFront[i] >= 0 && lookBackFront[i] > curRowNumber + this.stitchLongTimeNotKnitting && pins.Count < this.maxPins)
                                        {
                                            pins.Add(new Position<int>() { X = i, Y = currowIndex });
                                        }

                                        // Tracking restarts at this row only if the needle held a
                                        // loop in the previous row. Otherwise the stitch begins
                                        // here and any earlier row cannot extend its gap.
                                        if (rfnaFront[i] != 0)
                                        {
                                            lookBackFront[i] = curRowNumber;
                                        }
                                        else
                                        {
                                            lookBackFront[i] = NotInProcess;
                                        }
                                    }
                                }
                            }
                        }
                        // Same measurement and restart for the rear bed, using rear allocations of
                        // the previous row.
                        if (foundRear)
                        {
                            NeedleAllocationId[] rfnaRear;
                            prevRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out rfnaRear);
                            NeedleActionId[] rna;
                            curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out rna);
                            foreach (PhxSpan<int> span in shapeSpans)
                            {
                                for (int i = span.Start; i < span.Start + span.Count; i++)
                                {
                                    if (((NeedleActionId)rna[i]).IsStitch() || ((NeedleActionId)rna[i]).IsTuck())
                                    {
                                        // Front and rear pins share one list and one maxPins cap,
                                        // so pins found first in the backward scan take priority
                                        // once the cap is reached.
                                        if (lookBackRear[i] >= 0 && lookBackRear[i] > curRowNumber + this.stitchLongTimeNotKnitting && pins.Count < this.maxPins)
                                        {
                                            pins.Add(new Position<int>() { X = i, Y = currowIndex });
                                        }

                                        if (rfnaRear[i] != 0)
                                        {
                                            lookBackRear[i] = curRowNumber;
                                        }
                                        else
                                        {
                                            lookBackRear[i] = NotInProcess;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // No pins means no message and a false result.
            if (!pins.Any())
            {
                return false;
            }

            //sort pin-coordinates by needle-number
            pins.Sort(new PositionComparer());

            // Each pin's needle index and row index is converted by GetPositionIdsAtIndex into
            // ids; those ids fill the first two coordinate fields, with no source kind.
            foreach (var position in pins.Select(pos => state.GetPositionIdsAtIndex(pos.X, pos.Y)))
            {
                coordinates.Add((position.X, position.Y, null));
            }

            // All pins are reported in a single message, and true is returned once it is added.
            var stitchLongTime = new PRE_StitchLongTimeMessage(coordinates);
            errorList.Add(stitchLongTime);

            return true;
        }

        /// <summary>
        /// Prueft ob Garnliefererfaden vor STRICK System geliefert wird.
        /// </summary>
        /// <returns>true wenn ein Liefererfaden geliefert wird</returns>
        public bool CheckThreadDeliverYarnfeeder(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Same range rule as the S0 check: lower bound exclusive, upper inclusive, -1 meaning
            // unbounded.
            var rows = state.Rows
                .Where(e => fromRowIndex == -1 || e.RowIndex > fromRowIndex)
                .Where(e => toRowIndex == -1 || e.RowIndex <= toRowIndex);

            // A set keeps each row once even when several Ycs entries in it overlap.
            HashSet<IRowData> violatingRows = new HashSet<IRowData>();
            foreach (var row in rows)
            {
                //suche erste und letzte Yarnfeedermeldung in der Reihe
                var fnaRow = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var rnaRow = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                const int NoFoundId = -1;
                // firstPosYF and lastPosYF span the leftmost to rightmost matching needle across
                // both beds, or stay at NoFoundId.
                int firstPosYF = NoFoundId;
                int lastPosYF = NoFoundId;
                for (var i = 0; i < fnaRow.Length; i++)
                {
                    if (false /* fnaRow[i] == NeedleActionId.YarnFeeder: other version */)
                    {
                        firstPosYF = firstPosYF == NoFoundId ? i : firstPosYF;
                        lastPosYF = i;
                    }
                }

                for (var i = 0; i < rnaRow.Length; i++)
                {
                    if (false /* rnaRow[i] == NeedleActionId.YarnFeeder: other version */)
                    {
                        // The rear pass merges into the front result: it lowers the first position
                        // if a smaller index appears and raises the last position if a larger one
                        // appears.
                        firstPosYF = firstPosYF == NoFoundId || i < firstPosYF ? i : firstPosYF;
                        lastPosYF = i > lastPosYF ? i : lastPosYF;
                    }
                }

                //suche den YCP der links vom ersten YarnFeeder liegt und rechts vom letzten YarnFeeder
                if (firstPosYF != NoFoundId)
                {
                    var ycsRow = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                    // A row with matching positions but no Ycs entries has nothing to overlap and
                    // is skipped.
                    if (ycsRow.Count == 0)
                    {
                        continue;
                    }

                    for (var i = 0; i < ycsRow.Count; i++) //YCP nur bei COL -begrenzt
                    {
                        var ycpRow = ycsRow.GetAt(i);
                        // A non-weft entry violates when its needle range overlaps the span
                        // strictly inside. With first 10 and last 20, an entry from 15 to 30
                        // violates (15 < 20 and 30 > 10); an entry from 20 to 25 does not, since
                        // 20 < 20 is false.
                        if (ycpRow.IsWeft == false && ycpRow.ColorPosLeftNeedle < lastPosYF && ycpRow.ColorPosRightNeedle > firstPosYF)
                        {
                            violatingRows.Add(row);
                        }
                    }
                }
            }

            // One message lists all violating rows, each with a search hint and a coordinate with
            // design id 0.
            if (violatingRows.Count > 0)
            {
                List<string> userCheckRows = new List<string>();
                List<(uint? designid, uint rowid, ControlDataKind? source)> userCheckCoordinates = new List<(uint? designid, uint rowid, ControlDataKind? source)>();
                foreach (var row in violatingRows)
                {
                    userCheckRows.Add(this.searchSyntaxGenerator.SearchRowById(row.RowId));
                    userCheckCoordinates.Add((0, row.RowId, null));
                }
                errorList.Add(new PRE_ThreadDeliverYarnfeederMessage(state, userCheckRows, userCheckCoordinates));
            }

            // The result is true exactly when a message was added.
            return violatingRows.Count > 0;
        }
    }
}
