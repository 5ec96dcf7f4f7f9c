/*
 * Adjusts stitch-length data for a range of rows and reports rows where a row's stitch-length
 * control value disagrees with its per-needle stitch-length indices. Start first runs a
 * variable-stitch-length precondition check that may post a message. It then calls ProcessRow and
 * CheckForConflicts on each row in turn: ProcessRow clears indices at transfer needles and copies
 * a lone cast-off loop-sinking stitch length into the control data, and CheckForConflicts compares
 * control data with needle data. Conflicts go into the instance list rowsWithConflicts, which each
 * Start clears first, and are reported together as one message after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public class ProcessUnitAdjustStitchLengths : ProcessUnitBase, IProcessUnitAdjustStitchLengths
    {
        public override string UnitAbbreviation => EvidenceMessageKind.ASL.ToString();

        /// <summary>
        /// Resolved once when the unit is created; here it only builds the search over the IDs of
        /// conflicting rows.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator =
            DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        public override void Start()
        {
            // Covers indices 0 through NrOfRows - 1 inclusive; with zero rows the range is 0 to -1
            // and the row loop never runs.
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Both bounds are inclusive row indices into State.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {

            System.Diagnostics.Trace.WriteLine("ProcessUnitAdjustStitchLengths started...");

            // Cleared here because the list lives on the instance, so conflicts from an earlier
            // Start would otherwise be reported again.
            rowsWithConflicts.Clear();
            CheckVariableStitchLength(fromRowIndex, toRowIndex);
            for (var i = fromRowIndex; i <= toRowIndex; i++)
            {
                var row = State.GetRowByIndex(i);
                // ProcessRow must run before CheckForConflicts on the same row, so the check sees
                // the indices and control data as already adjusted.
                ProcessRow(row);
                CheckForConflicts(row);
            }

            if (rowsWithConflicts.Any())
            {
                // A row that conflicts on both beds appears twice in the ID array, once per entry
                // in rowsWithConflicts.
                var conflictingRows = searchSyntaxGenerator.SearchRowsById(rowsWithConflicts.Select(a => a.row.RowId).ToArray());
                // Each tuple carries a null first element, the row ID and the control-data kind
                // (front or rear) that disagrees.
                var conflictingRowsForMessage = rowsWithConflicts.Select(conflict => 
                    ((uint?)null,  conflict.row.RowId, (ControlDataKind?)conflict.controlDataKind)
                ).ToArray();

               // All conflicts of this run go into a single message, with the search wrapped in a
               // one-element array.
               AddMessage(new ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage(this.State,
                   new[] { conflictingRows }, conflictingRowsForMessage));
            }
            
        }

        /// <summary>
        /// Holds one entry per row and bed with a conflict; a row conflicting on both beds gets two
        /// entries.
        /// </summary>
        private readonly List<(IRowData row, ControlDataKind controlDataKind)> rowsWithConflicts =
            new();

        /// <summary>
        /// Only knit rows are checked; a bed is marked when its control key differs from the single
        /// needle index used, or when auto control data meets several indices that include Empty.
        /// </summary>
        private void CheckForConflicts(IRowData row)
        {
            if (!row.IsKnitRow)
            {
                return;
            }

            var controlDataStitchLengthFront = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
            var controlDataStitchLengthRear = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);

            var needleDataStitchLengthIndexFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
            var needleDataStitchLengthIndexRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);

            var conflictFront = false;
            var conflictRear = false;


            // When Occurrences holds exactly one entry, that entry is compared with the control
            // key; e.g. a single entry 3 against control key 5 marks front, while a single Empty
            // entry never does.
            if (needleDataStitchLengthIndexFront.Occurrences.Count == 1)
            {
                // note: this automatically excludes rows which have more than one stich per needle (because of swapped ribs) 
                // because the row is not changed in that case, if the conrolData is not completely empty!

                // Exactly one Sl is used - this is the normal case
                if (controlDataStitchLengthFront.Key != null)
                {
                    // The only entry's Key is taken; a null control key skips the comparison, so
                    // no conflict is raised for that bed.
                    var slr = needleDataStitchLengthIndexFront.Occurrences.FirstOrDefault().Key;
                    if (slr != controlDataStitchLengthFront.Key.Value.Key && slr != Key16.Empty.Key)
                        conflictFront = true;
                }
            }

            // Same rule as the front bed, applied to the rear control data and rear indices.
            if (needleDataStitchLengthIndexRear.Occurrences.Count == 1)
            {
                if (controlDataStitchLengthRear.Key != null)
                {
                    var slr = needleDataStitchLengthIndexRear.Occurrences.FirstOrDefault().Key;
                    if (slr != controlDataStitchLengthRear.Key.Value.Key && slr != Key16.Empty.Key)
                        conflictRear = true;
                }
            }


            // Auto control data with more than one entry including Empty is a conflict too; e.g.
            // entries {Empty, 2} with IsAuto set marks the front bed.
            if (controlDataStitchLengthFront.IsAuto && needleDataStitchLengthIndexFront.Occurrences.Count > 1 && needleDataStitchLengthIndexFront.Occurrences.Contains(Key16.Empty))
                conflictFront = true;

            if (controlDataStitchLengthRear.IsAuto && needleDataStitchLengthIndexRear.Occurrences.Count > 1 && needleDataStitchLengthIndexRear.Occurrences.Contains(Key16.Empty))
                conflictRear = true;
            // Front and rear are recorded separately, so both can be reported for one row.
            if (conflictFront)
            {
                rowsWithConflicts.Add((row, ControlDataKind.StitchLengthFront));
            }

            if (conflictRear)
            {
                rowsWithConflicts.Add((row, ControlDataKind.StitchLengthRear));
            }
        }

        /// <summary>
        /// Only cast-off loop-sink rows and transfer rows are changed; any other row returns with
        /// its data untouched.
        /// </summary>
        private void ProcessRow(IRowData row)
        {
            if (!row.IsCastOffLoopSinkRow && !row.IsTransferRow)
            {
                return;
            }

            var needleDataNeedleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            // Gives direct access to the per-needle actions, which the loop below reads for every
            // needle of both beds.
            needleDataNeedleActionFront.TryGetInternalBuffer(out var needleActionFront);

            var needleDataNeedleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            needleDataNeedleActionRear.TryGetInternalBuffer(out var needleActionRear);

            // Writable copies; they are written back to the row only if the loop changed them.
            var needleDataStitchLengthIndexFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            var needleDataStitchLengthIndexRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

            // Sets collect the distinct stitch-length keys found at cast-off loop-sinking needles
            // on each bed.
            var stitchLengthCastOffDataFront = new HashSet<Key16>();
            var stitchLengthCastOffDataRear = new HashSet<Key16>();

            for (var i = 0; i < State.NrOfNeedles; i++)
            {
                // reset loop sink data
                if (needleActionFront[i].IsTransfer() || needleActionRear[i].IsTransfer())
                {
                    // A transfer on either bed clears the index on both beds at that needle; a
                    // cleared value read afterwards is Empty and is dropped below.
                    needleDataStitchLengthIndexFront[i] = Key16.Empty;
                    needleDataStitchLengthIndexRear[i] = Key16.Empty;
                }

                if (needleActionFront[i].IsCastOffLoopSinking())
                {
                    stitchLengthCastOffDataFront.Add(needleDataStitchLengthIndexFront[i]);
                }

                if (needleActionRear[i].IsCastOffLoopSinking())
                {
                    stitchLengthCastOffDataRear.Add(needleDataStitchLengthIndexRear[i]);
                }
            }

            // Empty is removed so only real keys count; e.g. front keys {Empty, 4} become {4}.
            stitchLengthCastOffDataFront.Remove(Key16.Empty);
            stitchLengthCastOffDataRear.Remove(Key16.Empty);

            // Needle data is written back only when at least one index was cleared.
            if (needleDataStitchLengthIndexFront.IsModified)
            {
                row.Set(NeedleDataKind.StitchLengthIndexFront, needleDataStitchLengthIndexFront);
            }

            if (needleDataStitchLengthIndexRear.IsModified)
            {
                row.Set(NeedleDataKind.StitchLengthIndexRear, needleDataStitchLengthIndexRear);
            }

            // set control Data 
            if (stitchLengthCastOffDataFront.Count == 1)
            {
                var controlDataStitchLengthFront = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                controlDataStitchLengthFront.SetKey(stitchLengthCastOffDataFront.First());
                row.Set(ControlDataKind.StitchLengthFront, controlDataStitchLengthFront);
            }

            if (stitchLengthCastOffDataRear.Count == 1)
            {
                var controlDataStitchLengthRear = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                controlDataStitchLengthRear.SetKey(stitchLengthCastOffDataRear.First());
                row.Set(ControlDataKind.StitchLengthRear, controlDataStitchLengthRear);
            }
        }

        /// <summary>
        /// Reads up to three FormFlags values from SimulateNoneLoopSunken.txt in the working
        /// directory and returns at once if the file is missing.
        /// </summary>
        void SimulateNoneLoopSunken(IStateDataBase state)
        {
            var kniteDataNeedleSink21 = FormFlags.None;
            var kniteDataNeedleSink62 = FormFlags.None;
            var typeOfSinkingNeedleProcessing = FormFlags.None;

            if (!System.IO.File.Exists("SimulateNoneLoopSunken.txt")) return;
            using (var sr = new System.IO.StreamReader("SimulateNoneLoopSunken.txt"))
            {
                while (true)
                {
                    var line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    // SymbolFrontRear must be tested before SymbolFront, since a SymbolFrontRear
                    // line also starts with SymbolFront and would otherwise set the front value.
                    if (line.Trim().StartsWith("SymbolFrontRear"))
                    {
                        // Takes the trimmed text after the first colon; with no colon IndexOf
                        // gives -1, so the whole line is used. The value is kept only if it
                        // exactly matches a FormFlags name, otherwise it stays None.
                        var key = line.Substring(line.IndexOf(":", StringComparison.Ordinal) + 1).Trim();
                        if (Enum.GetNames(typeof(FormFlags)).Contains(key))
                        {
                            typeOfSinkingNeedleProcessing = (FormFlags) Enum.Parse(typeof(FormFlags), key);
                        }
                    }
                    else if (line.Trim().StartsWith("SymbolFront"))
                    {
                        var key = line.Substring(line.IndexOf(":", StringComparison.Ordinal) + 1).Trim();
                        if (Enum.GetNames(typeof(FormFlags)).Contains(key))
                        {
                            kniteDataNeedleSink21 = (FormFlags) Enum.Parse(typeof(FormFlags), key);
                        }
                    }
                    else if (line.Trim().StartsWith("SymbolRear"))
                    {
                        var key = line.Substring(line.IndexOf(":", StringComparison.Ordinal) + 1).Trim();
                        if (Enum.GetNames(typeof(FormFlags)).Contains(key))
                        {
                            kniteDataNeedleSink62 = (FormFlags) Enum.Parse(typeof(FormFlags), key);
                        }
                    }
                }
            }

            if (kniteDataNeedleSink21 == FormFlags.None ||
                kniteDataNeedleSink62 == FormFlags.None ||
                typeOfSinkingNeedleProcessing == FormFlags.None)
            {
                // Use Standard
                // kniteDataNeedleSink21 = FormFlags.KniteDataNeedleSink21; (other version: FormFlags holds no needle sink flags)
                // kniteDataNeedleSink62 = FormFlags.KniteDataNeedleSink62; (other version)
                // typeOfSinkingNeedleProcessing = FormFlags.TypeOfSinkingNeedleProcessing; (other version)
            }


            // Covers every row of the given state, independent of any row range.
            // other version: the needle sink modification (SystemModificationKind.KniteDataNeedleSink21) and the
            // ValSystemModification needle data kinds are not held here, so no row is marked.
            // foreach (var row in state.GetRowRange(0, state.NrOfRows - 1))
            // {
            //     var systemModificationFront =
            //         row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind
            //             .ValSystemModificationFront);
            //     var systemModificationRear =
            //         row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind
            //             .ValSystemModificationRear);

            //     var hasKniteDataNeedleSink21 =
            //         systemModificationFront.Any(b => b == SystemModificationKind.KniteDataNeedleSink21);
            //     var hasKniteDataNeedleSink62 =
            //         systemModificationRear.Any(b => b == SystemModificationKind.KniteDataNeedleSink21);

            //     if (hasKniteDataNeedleSink21 || hasKniteDataNeedleSink62)
            //     {
            //         var formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
            //             .GetWriteable();
            //         for (var i = 0; i < state.NrOfNeedles; i++)
            //         {
            //             var front = systemModificationFront[i] == SystemModificationKind.KniteDataNeedleSink21;
            //             var rear = systemModificationRear[i] == SystemModificationKind.KniteDataNeedleSink21;

            //             // A needle marked on both beds gets the combined value rather than either
            //             // single-bed value.
            //             if (front && rear)
            //             {
            //                 formFlags[i] = typeOfSinkingNeedleProcessing;
            //             }
            //             else if (front)
            //             {
            //                 formFlags[i] = kniteDataNeedleSink21;
            //             }
            //             else if (rear)
            //             {
            //                 formFlags[i] = kniteDataNeedleSink62;
            //             }
            //         }

            //         // Only rows with at least one marked needle are written.
            //         row.Set(NeedleDataKind.FormFlags, formFlags);
            //     }
            // }
        }


        /// <summary>
        /// The default -1 bounds are passed through to the precondition checker unchanged.
        /// </summary>
        public void CheckVariableStitchLength(int fromRowIndex = -1, int toRowIndex = -1)
        {
            var checkPreConditions = DependencyInjectionFactory
                .GetInstance<ICheckPreConditions>();

            // Runs only the DoCheckVariableStitchLength precondition over the given row range.
            checkPreConditions.Check((State as ITechnicStateData)!, new[]
            {
                PreConditions.DoCheckVariableStitchLength,
            }, fromRowIndex, toRowIndex, false);

            // The message is added only when the checker exposes HasNPJ and it is true; a missing
            // property counts as false.
            if (checkPreConditions.GetProperty("HasNPJ", out bool hasNpj) && hasNpj)
            {
                AddMessage(new ASL_ContainsVariableStichlengthMessage(null));
            }
        }
    }
}
