/*
 * Finds conflicting index values, repeated counter names and keys that point to no item among the
 * table items a pattern uses, and appends one message per finding to a list the caller supplies.
 * The work runs in three passes over one map from table kind to a set of item keys. First, the
 * rows in the chosen range and every needle column add the keys their control and needle data
 * reference. Next, each table already in the map adds its in-setup, non-direct items. Finally,
 * each table's set is validated, and the row-height cycle and column cycle data gathered on the
 * way are compared against each other at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Translation;
using ColorST = System.Windows.Media.Color;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Returns true when any problem was detected. Returns false when nothing was found or when
        /// no machine data exists. Messages are appended to errorList and entries already in it are
        /// kept, so one list can collect the results of several checks. The row bounds are
        /// inclusive on both ends once CorrectRowRangeIndexes has adjusted them. Column cycles and
        /// setup items are scanned in full whatever the row range is, so narrowing the range only
        /// narrows what rows contribute.
        /// </summary>
        internal bool CheckForDuplicateIndexesInTables(ITechnicStateData technicState, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The central map of the method links each table kind to the set of keys referenced
            // for it. Because the values are HashSets, a key referenced by many rows is stored and
            // validated once. Front and rear control data that share a table kind pour into the
            // same set, so a key used on both sides is also checked once.
            var controlDataKindsNeedToBeChecked = new Dictionary<TableKind, HashSet<Key16>>();

            // Both bounds are passed by reference, so the row loop below uses whatever range this
            // call settles on, including when the -1 defaults reach it unchanged from the caller.
            CorrectRowRangeIndexes(technicState, ref fromRowIndex, ref toRowIndex);

            // Holds the row-level control data kinds the machine supports. Only these kinds are
            // read from each scanned row by the switch below, so a kind missing from this list
            // contributes no keys.
            var machineControlDataKinds = new List<ControlDataKind>();
            // Kept apart from the row list because column cycles are read from needle columns
            // through GetColumnByIndex rather than from rows.
            var machineColumnControlDataKinds = new List<ControlDataKind>();
            var machineData = technicState.FindMachineData();

            // Without machine data there is no way to know which control data kinds to read. The
            // method then returns false and adds no message, which a caller cannot tell apart from
            // a clean result.
            if (machineData == null)
            {
                return false;
            }
            // Each availability test below decides whether a kind is read at all. A kind left out
            // here is never collected, so its table is not validated unless another path adds its
            // kind, as the stitch length needle data does for TableKind.StitchLength.
            if (machineData.IsControlDataAvailable(ControlDataKind.Cycles))
            {
                machineControlDataKinds.Add(ControlDataKind.Cycles);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.ColumnCycles))
            {
                machineColumnControlDataKinds.Add(ControlDataKind.ColumnCycles);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.TakeDownMain))
            {
                machineControlDataKinds.Add(ControlDataKind.TakeDownMain);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.TakeDownAuxiliary))
            {
                machineControlDataKinds.Add(ControlDataKind.TakeDownAuxiliary);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.CarriageSpeed))
            {
                machineControlDataKinds.Add(ControlDataKind.CarriageSpeed);
            }
            // A single availability flag, the one for the front kind, enables both the front and
            // the rear kind. Both later map to TableKind.StitchLength, so their keys end up in one
            // set.
            if (machineData.IsControlDataAvailable(ControlDataKind.StitchLengthFront))
            {
                machineControlDataKinds.Add(ControlDataKind.StitchLengthFront);
                machineControlDataKinds.Add(ControlDataKind.StitchLengthRear);
            }
            // The second stitch length pair follows the same rule: the front flag enables both
            // sides, and both feed TableKind.StitchLengthSecond.
            if (machineData.IsControlDataAvailable(ControlDataKind.StitchLengthSecondFront))
            {
                machineControlDataKinds.Add(ControlDataKind.StitchLengthSecondFront);
                machineControlDataKinds.Add(ControlDataKind.StitchLengthSecondRear);
            }
            // Reclaiming front and rear are likewise enabled together by the front flag, and both
            // feed TableKind.Reclaiming.
            if (machineData.IsControlDataAvailable(ControlDataKind.ReclaimingFront))
            {
                machineControlDataKinds.Add(ControlDataKind.ReclaimingFront);
                machineControlDataKinds.Add(ControlDataKind.ReclaimingRear);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.PresserFootCorrection))
            {
                machineControlDataKinds.Add(ControlDataKind.PresserFootCorrection);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.Yci))
            {
                machineControlDataKinds.Add(ControlDataKind.Yci);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.Ydi))
            {
                machineControlDataKinds.Add(ControlDataKind.Ydi);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.Ypi))
            {
                machineControlDataKinds.Add(ControlDataKind.Ypi);
            }
            if (machineData.IsControlDataAvailable(ControlDataKind.RackingCorrection))
            {
                machineControlDataKinds.Add(ControlDataKind.RackingCorrection);
            }

            // This is an inclusive loop over the corrected range, so a range of 10 to 12 scans
            // three rows. Each row contributes keys from every enabled control data kind and,
            // after the switch, from its front and rear stitch length needle data.
            for (var i = fromRowIndex; i <= toRowIndex; i++)
            {
                var rowData = technicState.GetRowByIndex(i);
                // For every enabled kind, the case below reads that kind's control data from the
                // row and adds its key to the set of the matching table kind, creating the set on
                // first use. Null and empty keys are not added, so unused slots never count as
                // references.
                foreach (var machineControlDataKind in machineControlDataKinds)
                {
                    switch (machineControlDataKind)
                    {
                        case ControlDataKind.Cycles:
                            // Cycles carry an array of keys rather than a single key, and all of
                            // them are merged with UnionWith. A row with an empty array adds
                            // nothing and does not create the Cycle set.
                            var cyclesControlData = rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                            if (cyclesControlData.Keys.Length > 0)
                            {
                                // TryGetValue followed by assignment creates the set lazily. A
                                // table kind therefore appears in the map only once something
                                // actually references it, and the later passes iterate only over
                                // kinds that are present.
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.Cycle, out var keysFromCycles))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.Cycle] = keysFromCycles = new HashSet<Key16>();
                                }
                                keysFromCycles.UnionWith(cyclesControlData.Keys);
                            }
                            break;
                        case ControlDataKind.TakeDownMain:
                            // Key is a nullable Key16. A null key and the empty key both mean the
                            // row references no take-down main item, so neither creates a set nor
                            // adds an entry.
                            var takeDownMainControlData = rowData.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                            if (takeDownMainControlData.Key != null && takeDownMainControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.TakeDownMain, out var idsFromTakeDownMainControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.TakeDownMain] = idsFromTakeDownMainControlData = new HashSet<Key16>();
                                }
                                // The explicit cast unwraps the nullable Key16, which the null
                                // test just above guarantees holds a value.
                                idsFromTakeDownMainControlData.Add((Key16)takeDownMainControlData.Key);
                            }
                            break;
                        case ControlDataKind.TakeDownAuxiliary:
                            // Take-down auxiliary keys are handled exactly like take-down main
                            // keys but land in their own TableKind.TakeDownAuxiliary set.
                            var takeDownAuxiliaryControlData = rowData.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                            if (takeDownAuxiliaryControlData.Key != null && takeDownAuxiliaryControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.TakeDownAuxiliary, out var idsFromTakeDownAuxiliaryControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.TakeDownAuxiliary] = idsFromTakeDownAuxiliaryControlData = new HashSet<Key16>();
                                }
                                idsFromTakeDownAuxiliaryControlData.Add((Key16)takeDownAuxiliaryControlData.Key);
                            }
                            break;
                        case ControlDataKind.CarriageSpeed:
                            // Carriage speed keys that are set and non-empty feed
                            // TableKind.CarriageSpeed.
                            var carriageSpeedControlData = rowData.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                            if (carriageSpeedControlData.Key != null && carriageSpeedControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.CarriageSpeed, out var idsFromCarriageSpeedControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.CarriageSpeed] = idsFromCarriageSpeedControlData = new HashSet<Key16>();
                                }
                                idsFromCarriageSpeedControlData.Add((Key16)carriageSpeedControlData.Key);
                            }
                            break;
                        case ControlDataKind.StitchLengthFront:
                            var stitchLengthFrontControlData = rowData.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                            if (stitchLengthFrontControlData.Key != null && stitchLengthFrontControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                // Front stitch length keys go into TableKind.StitchLength. The
                                // rear case and the needle data after the switch add to this same
                                // set.
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.StitchLength, out var idsFromStitchLengthFrontControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.StitchLength] = idsFromStitchLengthFrontControlData = new HashSet<Key16>();
                                }
                                idsFromStitchLengthFrontControlData.Add((Key16)stitchLengthFrontControlData.Key);
                            }
                            break;
                        case ControlDataKind.StitchLengthRear:
                            var stitchLengthRearControlData = rowData.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                            if (stitchLengthRearControlData.Key != null && stitchLengthRearControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                // If the front case or the needle data has already created the
                                // StitchLength set, the lookup finds it and the rear key simply
                                // joins it. Only the first use anywhere in the scan allocates the
                                // set.
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.StitchLength, out var idsFromStitchLengthRearControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.StitchLength] = idsFromStitchLengthRearControlData = new HashSet<Key16>();
                                }
                                idsFromStitchLengthRearControlData.Add((Key16)stitchLengthRearControlData.Key);
                            }
                            break;
                        case ControlDataKind.RackingCorrection:
                            // Racking correction keys are kept in the TableKind.RackingCorrection
                            // set.
                            var rackingCorrectionData = rowData.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
                            if (rackingCorrectionData.Key != null && rackingCorrectionData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.RackingCorrection, out var idsFromRackingCorrectionControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.RackingCorrection] = idsFromRackingCorrectionControlData = new HashSet<Key16>();
                                }
                                idsFromRackingCorrectionControlData.Add((Key16)rackingCorrectionData.Key);
                            }
                            break;
                        case ControlDataKind.PresserFootCorrection:
                            // Presser foot correction keys are kept in the
                            // TableKind.PresserFootCorrection set.
                            var presserFootCorrectionData = rowData.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
                            if (presserFootCorrectionData.Key != null && presserFootCorrectionData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.PresserFootCorrection, out var idsFromPresserFootCorrectionControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.PresserFootCorrection] = idsFromPresserFootCorrectionControlData = new HashSet<Key16>();
                                }
                                idsFromPresserFootCorrectionControlData.Add((Key16)presserFootCorrectionData.Key);
                            }
                            break;
                        case ControlDataKind.StitchLengthSecondFront:
                            var stitchLengthSecondFrontControlData = rowData.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
                            if (stitchLengthSecondFrontControlData.Key != null && stitchLengthSecondFrontControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                // Front and rear keys of the second stitch length share
                                // TableKind.StitchLengthSecond, so whichever side runs first
                                // creates the set.
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.StitchLengthSecond, out var idsFromStitchLengthSecondFrontControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.StitchLengthSecond] = idsFromStitchLengthSecondFrontControlData = new HashSet<Key16>();
                                }
                                idsFromStitchLengthSecondFrontControlData.Add((Key16)stitchLengthSecondFrontControlData.Key);
                            }
                            break;
                        case ControlDataKind.StitchLengthSecondRear:
                            var stitchLengthSecondRearControlData = rowData.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
                            if (stitchLengthSecondRearControlData.Key != null && stitchLengthSecondRearControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.StitchLengthSecond, out var idsFromStitchLengthSecondRearControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.StitchLengthSecond] = idsFromStitchLengthSecondRearControlData = new HashSet<Key16>();
                                }
                                idsFromStitchLengthSecondRearControlData.Add((Key16)stitchLengthSecondRearControlData.Key);
                            }
                            break;
                        case ControlDataKind.ReclaimingFront:
                            var reclaimingFrontControlData = rowData.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront);
                            if (reclaimingFrontControlData.Key != null && reclaimingFrontControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                // Front and rear reclaiming keys are merged into
                                // TableKind.Reclaiming, just as the stitch length pairs are.
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.Reclaiming, out var idsFromReclaimingFrontControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.Reclaiming] = idsFromReclaimingFrontControlData = new HashSet<Key16>();
                                }
                                idsFromReclaimingFrontControlData.Add((Key16)reclaimingFrontControlData.Key);
                            }
                            break;
                        case ControlDataKind.ReclaimingRear:
                            var reclaimingRearControlData = rowData.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear);
                            if (reclaimingRearControlData.Key != null && reclaimingRearControlData.Key.Value.Key != Key16.Empty.Key)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.Reclaiming, out var idsFromReclaimingRearControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.Reclaiming] = idsFromReclaimingRearControlData = new HashSet<Key16>();
                                }
                                idsFromReclaimingRearControlData.Add((Key16)reclaimingRearControlData.Key);
                            }
                            break;
                        case ControlDataKind.Yci:
                            var yciControlData = rowData.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
                            // Here a null key is replaced by Key16.Empty before the numeric value
                            // is tested against zero, and only keys that pass this test are added
                            // to the Yci set.
                            if ((yciControlData.Key ?? Key16.Empty).Key != 0)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.Yci, out var idsFromYciControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.Yci] = idsFromYciControlData = new HashSet<Key16>();
                                }
                                // The cast cannot fail here, because a null key was turned into
                                // Key16.Empty above and could not have passed the test.
                                idsFromYciControlData.Add((Key16)yciControlData.Key);
                            }
                            break;
                        case ControlDataKind.Ydi:
                            var ydiControlData = rowData.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi);
                            // The Ydi and Ypi cases use the same null-coalescing test as Yci and
                            // feed their own table kinds.
                            if ((ydiControlData.Key ?? Key16.Empty).Key != 0)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.Ydi, out var idsFromYdiControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.Ydi] = idsFromYdiControlData = new HashSet<Key16>();
                                }
                                idsFromYdiControlData.Add((Key16)ydiControlData.Key);
                            }
                            break;
                        case ControlDataKind.Ypi:
                            var ypiControlData = rowData.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
                            if ((ypiControlData.Key ?? Key16.Empty).Key != 0)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.Ypi, out var idsFromYpiControlData))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.Ypi] = idsFromYpiControlData = new HashSet<Key16>();
                                }
                                idsFromYpiControlData.Add((Key16)ypiControlData.Key);
                            }
                            break;
                    }
                }

                // Stitch length needle data is read for front and rear on every scanned row,
                // whatever the machine's control data flags say. All occurrences are concatenated
                // into one sequence of keys.
                IEnumerable<Key16> rowNeedleData = rowData
                    .GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront)
                    .Occurrences.Concat(rowData.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).Occurrences);
                // The StitchLength set is created here for every scanned row, even when the needle
                // data has no occurrences. As a result, TableKind.StitchLength is in the map
                // whenever the range holds at least one row, and the later passes always process
                // it then.
                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.StitchLength, out var idsFromStitchLengthControlData))
                {
                    controlDataKindsNeedToBeChecked[TableKind.StitchLength] = idsFromStitchLengthControlData = new HashSet<Key16>();
                }
                // UnionWith drops keys that are already present. For example, a row whose front
                // and rear needle data both reference key 7 leaves a single 7 in the set.
                idsFromStitchLengthControlData.UnionWith(rowNeedleData);
                rowNeedleData = Array.Empty<Key16>();
                    // rowData.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthSecondIndex).Occurrences; (other version: no second stitch length index kind here)
                {
                    if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.StitchLength, out var idsFromStitchLengthControlData2))
                    {
                        controlDataKindsNeedToBeChecked[TableKind.StitchLength] = idsFromStitchLengthControlData2 = new HashSet<Key16>();
                    }
                    idsFromStitchLengthControlData2.UnionWith(rowNeedleData);
                }
            }

            // Column cycles are gathered over all needles, from 0 up to NrOfNeedles minus one,
            // independent of the row range. When ColumnCycles is not available, the inner list is
            // empty and each column is fetched without effect.
            for (var i = 0; i < technicState.NrOfNeedles; i++)
            {
                var columnData = technicState.GetColumnByIndex(i);
                foreach (var machineColumnControlDataKind in machineColumnControlDataKinds)
                {
                    switch (machineColumnControlDataKind)
                    {
                        case ControlDataKind.ColumnCycles:
                            var columnCyclesControlData = columnData.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                            // As with row cycles, the keys array is merged whole. An empty array
                            // adds nothing and leaves TableKind.ColumnCycle out of the map, which
                            // later disables the cross-table comparison.
                            if (columnCyclesControlData.Keys.Length > 0)
                            {
                                if (!controlDataKindsNeedToBeChecked.TryGetValue(TableKind.ColumnCycle, out var keysFromColumnCycles))
                                {
                                    controlDataKindsNeedToBeChecked[TableKind.ColumnCycle] = keysFromColumnCycles = new HashSet<Key16>();
                                }
                                keysFromColumnCycles.UnionWith(columnCyclesControlData.Keys);
                            }
                            break;
                    }
                }
            }

            // In the second pass, the items of every table kind already in the map are walked.
            // Items that are in setup and do not hold a direct value are added as referenced too,
            // so they are validated even when no scanned row points to them. Tables that no row or
            // column referenced are not walked here at all.
            foreach (var entry in controlDataKindsNeedToBeChecked)
            {
                // Every table kind that reaches this point must implement ITableRefParameterBase
                // and yield ITableItemRefParameterBase items. Both the explicit cast and the typed
                // foreach throw InvalidCastException otherwise.
                var items = (ITableRefParameterBase)technicState.PatternProject.GetTable(entry.Key);
                foreach (ITableItemRefParameterBase referenceParameter in items)
                {
                    // Items outside the setup, or items holding a direct value instead of a table
                    // reference, are not treated as referenced and are left out of the set.
                    if (!referenceParameter.IsInSetup || referenceParameter.IsDirectValue)
                    {
                        continue;
                    }

                    // entry.Key is the kind currently being enumerated, so the set is always found
                    // here. Only that HashSet grows, and the dictionary receives no new key while
                    // it is being enumerated.
                    if (!controlDataKindsNeedToBeChecked.TryGetValue(entry.Key, out var itemKeys))
                    {
                        controlDataKindsNeedToBeChecked[entry.Key] = itemKeys = new HashSet<Key16>();
                    }
                    itemKeys.Add(referenceParameter.Key);
                }
            }

            // Every finding sets this flag, and it is returned at the end. Messages accumulate in
            // errorList separately, so one flag can stand for many messages.
            var errorFound = false;

            // These four sets carry data from the Cycle and ColumnCycle cases to the cross-table
            // checks after the loop. They stay null when their table kind never entered the map,
            // and the null tests then skip the comparison.
            HashSet<ushort> rsIndexHashSet = null;
            HashSet<string> counterHashSet = null;
            // This set holds every RS index of the used column cycle switches, not only repeated
            // ones. Likewise, duplicatedCounter holds every counter name of the used column cycle
            // counters.
            HashSet<ushort> duplicatedRS = null;
            HashSet<string> duplicatedCounter = null;

            foreach (var entry in controlDataKindsNeedToBeChecked)
            {
                // The localized table name is looked up by appending the enum name to a prefix;
                // for example, TableKind.Cycle becomes the resource key PRE_TableName_Cycle. The
                // name appears in the duplicate index messages of this entry.
                var tableName = TranslationManager.Translation["PRE_TableName_" + entry.Key.ToString()].ToString();
                switch (entry.Key)
                {
                    case TableKind.Cycle:
                        // Only collected cycle items with RowHeightCycle behavior are considered.
                        // Items with any other behavior take part in neither the RS index check
                        // nor the counter check.
                        var cycleItems = technicState.PatternProject.TableCycle
                            .Where(cycle => cycle.CycleBehavior == CycleBehaviorType.RowHeightCycle && entry.Value.Contains(cycle.Key))
                            .ToArray();

                        // These are the RS indexes of used cycle switch items that have one. Items
                        // without an RS index are left out rather than being counted as sharing a
                        // missing value.
                        var rsIndexOfUsedCycles = cycleItems
                            .Where(cycle => cycle.ItemType == TableItemCycleType.CycleSwitch && cycle.RSIndex.HasValue)
                            .Select(i => i.RSIndex.Value).ToArray();

                        // These are the counter names of the used counter items. A null name is
                        // kept like any other value, so two counters with a null name count as
                        // repeated.
                        var countersOfUsedCycles = cycleItems
                            .Where(cycle => cycle.ItemType == TableItemCycleType.Counter)
                            .Select(i => i.CounterName).ToArray();

                        // Comparing the size of the set with the length of the array reveals
                        // repeats without counting each value. For example, RS indexes [3, 5, 3]
                        // give a set of two against an array of three, so the repeat branch runs.
                        rsIndexHashSet = rsIndexOfUsedCycles.ToHashSet(); // note that this set will not have duplicate RS indexes
                        // if hashset length differs the array has duplicates
                        if (rsIndexHashSet.Count != rsIndexOfUsedCycles.Length)
                        {
                            errorFound = true;
                            // Each distinct RS index that occurs more than once is examined to
                            // decide whether its items may share it.
                            foreach (var rs in rsIndexHashSet)
                            {
                                if (rsIndexOfUsedCycles.Count(rsIndex => rsIndex == rs) > 1)
                                {
                                    // duplicates present
                                    var duplicatesAllowed = true;
                                    // need to differentiate between allowed duplicates and not allowed duplicates
                                    var firstDuplicatedCycle = cycleItems.FirstOrDefault(item => item.RSIndex == rs);
                                    // The first item with this RS index serves as the reference.
                                    // Every item with the same RS index, including the reference
                                    // itself and whatever its item type, must match the
                                    // reference's MinValue, MaxValue, MainNode value and cycle
                                    // behavior, and one mismatch disallows the sharing. For
                                    // example, two switches with RS index 4, ranges 1..8 and 1..8
                                    // and the same main node pass, while ranges 1..8 and 2..8
                                    // produce a message.
                                    for (ushort j = 0; j < cycleItems.Length; j++)
                                    {
                                        if (!(cycleItems[j].RSIndex == rs))
                                        {
                                            continue; // RS index does not match, no check needed
                                        }

                                        // The range is compared first. The node and behavior
                                        // comparison runs only for items whose range already
                                        // matches, and either difference has the same effect.
                                        if (cycleItems[j].MinValue != firstDuplicatedCycle.MinValue || cycleItems[j].MaxValue != firstDuplicatedCycle.MaxValue)
                                        {
                                            duplicatesAllowed = false;
                                        }
                                        else if (cycleItems[j].MainNode.Value != firstDuplicatedCycle.MainNode.Value || cycleItems[j].CycleBehavior != firstDuplicatedCycle.CycleBehavior)
                                        {
                                            duplicatesAllowed = false;
                                        }
                                    }

                                    // A disallowed repeat produces one message per RS index. The
                                    // message lists the keys of every used cycle switch with that
                                    // index so that all of them can be located from it.
                                    if (duplicatesAllowed == false)
                                    {
                                        var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, rs, null);
                                        duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                        duplicatedItem.BackReferenceTable.Keys = cycleItems
                                            .Where(cycle => cycle.ItemType == TableItemCycleType.CycleSwitch && cycle.RSIndex.HasValue && cycle.RSIndex.Value == rs)
                                            .Select(i => i.Key)
                                            .ToArray();
                                        errorList.Add(duplicatedItem);
                                        errorFound = true;
                                    }
                                }
                            }
                        }

                        // Counter names must be unique among the used counter items. Unlike RS
                        // indexes, a repeated name has no allowed case, so every repeated name
                        // produces a message.
                        counterHashSet = countersOfUsedCycles.ToHashSet();
                        if (counterHashSet.Count != countersOfUsedCycles.Length)
                        {
                            errorFound = true;
                            foreach (var counter in counterHashSet)
                            {
                                if (countersOfUsedCycles.Count(c => c == counter) > 1)
                                {
                                    // One message is added per repeated name, back-referencing all
                                    // used counter items that carry it. For example, names [A, B,
                                    // A] give one message for A that lists two keys.
                                    var duplicatedItem = new PRE_DuplicateCounterInCycleTableMessage(counter, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = cycleItems
                                        .Where(cycle => cycle.ItemType == TableItemCycleType.Counter && cycle.CounterName == counter)
                                        .Select(i => i.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                        }
                        break;
                    case TableKind.ColumnCycle:
                        // Used column cycles are only collected here. There is no repeat check
                        // within the column cycle table and no behavior filter. Their RS indexes
                        // and counter names are compared with the row-height cycle data after the
                        // loop.
                        var usedColumnCycles = technicState.PatternProject.TableColumnCycle.Where(columnCycle => entry.Value.Contains(columnCycle.Key)).ToArray();
                        var rS = usedColumnCycles
                            .Where(columnCycle => columnCycle.ItemType == TableItemColumnCycleType.CycleSwitch && columnCycle.RSIndex.HasValue)
                            .Select(item => item.RSIndex.Value).ToArray();

                        var countersOfUsedColumnCycles = usedColumnCycles
                            .Where(columnCycle => columnCycle.ItemType == TableItemColumnCycleType.Counter)
                            .Select(item => item.CounterName).ToArray();
                        duplicatedRS = rS.ToHashSet();
                        duplicatedCounter = countersOfUsedColumnCycles.ToHashSet();
                        break;
                    // This table and the single-index tables after it follow one pattern. Zero
                    // keys are skipped and keys missing from the table are reported. Items that
                    // are not of the Index type or have no index are ignored. The first item seen
                    // per index value is remembered, and any later item with the same index whose
                    // content differs from it is reported.
                    case TableKind.TakeDownMain:
                        // These are the table items whose keys were collected. They serve only to
                        // list back-reference keys in the duplicate messages.
                        var usedTakeDownMainItems = technicState.PatternProject.TableTakeDownMain.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        // Maps each index value to the first item seen with it. The enumeration
                        // order of the key set decides which item counts as first.
                        var allTakeDownMainIndexDict = new Dictionary<ushort, ITableItemRefTakeDownMain>();
                        foreach (var key in entry.Value)
                        {
                            // Keys whose numeric value is zero are skipped entirely: they are
                            // neither reported as missing nor compared.
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            // A key that is referenced but absent from the table is reported as an
                            // invalid key rather than as a duplicate.
                            if (!technicState.PatternProject.TableTakeDownMain.ContainsKey(key))
                            {
                                errorFound = true;
                                // To locate the problem, the first row among all rows, not only
                                // the scanned range, whose take-down main key has the same numeric
                                // value is searched. A key that entered the set only through setup
                                // items may match no row.
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).Key is { } rowKey && key.Key == rowKey.Key);
                                // Without a matching row a default position is used. With one, the
                                // position ids at index 0 of that row are fetched.
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                // When both a row and its position exist, the message receives a
                                // search path that selects that row and pins the position. When no
                                // row matches, it receives an empty query list and the default
                                // position.
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("WMF", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("WMF", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                // The duplicate check is skipped, since an absent key has no item
                                // to compare.
                                continue;
                            }
                            
                            var item = technicState.PatternProject.TableTakeDownMain[key];
                            // Only Index-type items with an index value take part in duplicate
                            // detection. Other item types and items without an index are never
                            // compared.
                            if (item.ItemType != TableItemTakeDownMainType.Index || item.WMFIndex == null)
                            {
                                continue;
                            }

                            // A later item with an index already seen is tolerated when
                            // IsEqualWithNodesWithoutDescription, given the single pattern,
                            // reports it equal to the first one. Only a difference produces a
                            // message.
                            if (allTakeDownMainIndexDict.TryGetValue(item.WMFIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    // Each differing later item adds its own message, and every
                                    // message lists all used items with that index. For example,
                                    // if items A, B and C share index 5, A is seen first and both
                                    // B and C differ from A, two messages are added and each lists
                                    // A, B and C.
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.WMFIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedTakeDownMainItems
                                        .Where(a => a.WMFIndex == item.WMFIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                // Only the first item per index is stored, and later equal items
                                // are never added. Comparisons are therefore always made against
                                // that first item.
                                allTakeDownMainIndexDict.Add(item.WMFIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.TakeDownAuxiliary:
                        // Take-down auxiliary items follow the take-down main pattern, with
                        // WPFIndex as the index that must not conflict.
                        var usedTakeDownAuxiliaryItems = technicState.PatternProject.TableTakeDownAuxiliary.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allTakeDownAuxiliaryIndexDict = new Dictionary<ushort, ITableItemRefTakeDownAuxiliary>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableTakeDownAuxiliary.ContainsKey(key))
                            {
                                errorFound = true;
                                // The row search reads each row's take-down auxiliary key and
                                // matches it against the missing key by numeric value.
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("WPF", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("WPF", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableTakeDownAuxiliary[key];
                            // Only Index-type auxiliary items with a WPFIndex are compared, and
                            // the first item per WPFIndex is the reference.
                            if (item.ItemType != TableItemTakeDownAuxiliaryType.Index || item.WPFIndex == null)
                            {
                                continue;
                            }

                            if (allTakeDownAuxiliaryIndexDict.TryGetValue(item.WPFIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.WPFIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedTakeDownAuxiliaryItems
                                        .Where(a => a.WPFIndex == item.WPFIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allTakeDownAuxiliaryIndexDict.Add(item.WPFIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.CarriageSpeed:
                        // Carriage speed items follow the same pattern, with MsecIndex as the
                        // compared index.
                        var usedCarriageSpeedItems = technicState.PatternProject.TableCarriageSpeed.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allCarriageSpeedIndexDict = new Dictionary<ushort, ITableItemRefCarriageSpeed>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableCarriageSpeed.ContainsKey(key))
                            {
                                errorFound = true;
                                // Only rows whose carriage speed key matches the missing key are
                                // considered for the position of the message.
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("MSEC", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("MSEC", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableCarriageSpeed[key];
                            if (item.ItemType != TableItemCarriageSpeedType.Index || item.MsecIndex == null)
                            {
                                continue;
                            }

                            if (allCarriageSpeedIndexDict.TryGetValue(item.MsecIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.MsecIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedCarriageSpeedItems
                                        .Where(a => a.MsecIndex == item.MsecIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allCarriageSpeedIndexDict.Add(item.MsecIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.StitchLength:
                        // Stitch length items follow the same pattern, with NpIndex as the
                        // compared index. This set also holds keys taken from the needle data of
                        // every scanned row.
                        var usedStitchLengthItems = technicState.PatternProject.TableStitchLength.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allStitchLengthIndexDict = new Dictionary<ushort, ITableItemRefStitchLength>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableStitchLength.ContainsKey(key))
                            {
                                errorFound = true;
                                // The row search takes a row's front key, or its rear key when the
                                // front one is null. A row whose front key is set to another value
                                // is therefore not matched through its rear key, and keys that
                                // came only from needle data may find no row and get the default
                                // position.
                                var row = technicState.Rows.FirstOrDefault(a =>
                                    (a.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key ??
                                     a.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key) is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("NP", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("NP", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableStitchLength[key];
                            // Only Index-type stitch length items with an NpIndex enter the
                            // comparison.
                            if (item.ItemType != TableItemStitchLengthType.Index || item.NpIndex == null)
                            {
                                continue;
                            }

                            if (allStitchLengthIndexDict.TryGetValue(item.NpIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.NpIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedStitchLengthItems
                                        .Where(a => a.NpIndex == item.NpIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allStitchLengthIndexDict.Add(item.NpIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.RackingCorrection:
                        // Racking correction items follow the same pattern, with VciIndex as the
                        // compared index.
                        var usedRackingCorrectionItems = technicState.PatternProject.TableRackingCorrection.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allRackingCorrectionIndexDict = new Dictionary<ushort, ITableItemRefRackingCorrection>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableRackingCorrection.ContainsKey(key))
                            {
                                errorFound = true;
                                // The row used for the position is the first whose racking
                                // correction key has the same numeric value as the missing key.
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("VCI", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("VCI", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableRackingCorrection[key];
                            if (item.ItemType != TableItemRackingCorrectionType.Index || item.VciIndex == null)
                            {
                                continue;
                            }

                            if (allRackingCorrectionIndexDict.TryGetValue(item.VciIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.VciIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedRackingCorrectionItems
                                        .Where(a => a.VciIndex == item.VciIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allRackingCorrectionIndexDict.Add(item.VciIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.PresserFootCorrection:
                        // Presser foot correction items follow the same pattern, with EsciIndex as
                        // the compared index, but the invalid-key message is built differently
                        // below.
                        var usedPresserFootCorrectionItems = technicState.PatternProject.TablePresserFootCorrection.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allPresserFootCorrectionIndexDict = new Dictionary<ushort, ITableItemRefPresserFootCorrection>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TablePresserFootCorrection.ContainsKey(key))
                            {
                                errorFound = true;
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    // Unlike the other tables, here the message receives the
                                    // nullable position directly and records the table kind in its
                                    // back reference, in both branches.
                                    var errorMessage = new PRE_InvalidTableKeyMessage("ESCI", key.Key, technicState, searchPathForRowIndex, position);
                                    errorMessage.BackReferenceTable.TableKind = entry.Key;
                                    errorList.Add(errorMessage);
                                }
                                else
                                {
                                    // Without a matching row, this branch passes null as the
                                    // search path and the default position, and still sets the
                                    // back-reference table kind.
                                    var errorMessage = new PRE_InvalidTableKeyMessage("ESCI", key.Key, technicState, null, position);
                                    errorMessage.BackReferenceTable.TableKind = entry.Key;
                                    errorList.Add(errorMessage);
                                }

                                continue;
                            }

                            var item = technicState.PatternProject.TablePresserFootCorrection[key];
                            if (item.ItemType != TableItemPresserFootCorrectionType.Index || item.EsciIndex == null)
                            {
                                continue;
                            }

                            if (allPresserFootCorrectionIndexDict.TryGetValue(item.EsciIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.EsciIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedPresserFootCorrectionItems
                                        .Where(a => a.EsciIndex == item.EsciIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allPresserFootCorrectionIndexDict.Add(item.EsciIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.StitchLengthSecond:
                        // Second stitch length items follow the same pattern, with NpsIndex as the
                        // compared index.
                        var usedStitchLengthSecondItems = technicState.PatternProject.TableStitchLengthSecond.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allStitchLengthSecondIndexDict = new Dictionary<ushort, ITableItemRefStitchLengthSecond>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableStitchLengthSecond.ContainsKey(key))
                            {
                                errorFound = true;
                                // As for the first stitch length, the front key is preferred and
                                // the rear key is consulted only when the front key is null.
                                var row = technicState.Rows.FirstOrDefault(a =>
                                    (a.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront).Key ??
                                     a.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear).Key) is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("NPS", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("NPS", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableStitchLengthSecond[key];
                            if (item.ItemType != TableItemStitchLengthSecondType.Index || item.NpsIndex == null)
                            {
                                continue;
                            }

                            if (allStitchLengthSecondIndexDict.TryGetValue(item.NpsIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.NpsIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedStitchLengthSecondItems
                                        .Where(a => a.NpsIndex == item.NpsIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allStitchLengthSecondIndexDict.Add(item.NpsIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.Reclaiming:
                        // Reclaiming items follow the same pattern, with PnpIndex as the compared
                        // index.
                        var usedReclaimingItems = technicState.PatternProject.TableReclaiming.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allReclaimingIndexDict = new Dictionary<ushort, ITableItemRefReclaiming>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableReclaiming.ContainsKey(key))
                            {
                                errorFound = true;
                                // A row is matched through its front reclaiming key, or through
                                // its rear key when the front key is null.
                                var row = technicState.Rows.FirstOrDefault(a =>
                                    (a.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront).Key ??
                                     a.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear).Key) is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("PNP", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("PNP", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableReclaiming[key];
                            if (item.ItemType != TableItemReclaimingType.Index || item.PnpIndex == null)
                            {
                                continue;
                            }

                            if (allReclaimingIndexDict.TryGetValue(item.PnpIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.PnpIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedReclaimingItems
                                        .Where(a => a.PnpIndex == item.PnpIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allReclaimingIndexDict.Add(item.PnpIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.Yci:
                        // Yci items follow the same pattern, with YciIndex as the compared index.
                        var usedYciItems = technicState.PatternProject.TableYci.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allYCIIndexDict = new Dictionary<ushort, ITableItemRefYci>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableYci.ContainsKey(key))
                            {
                                errorFound = true;
                                // The first row whose Yci key has the same numeric value supplies
                                // the search path and position.
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("YCI", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("YCI", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableYci[key];
                            if (item.ItemType != TableItemYciType.Index || item.YciIndex == null)
                            {
                                continue;
                            }

                            if (allYCIIndexDict.TryGetValue(item.YciIndex.Value, out var existingItem))
                            {
                                if (!existingItem.IsEqualWithNodesWithoutDescription(item, technicState.SinglePattern))
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.YciIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedYciItems
                                        .Where(a => a.YciIndex == item.YciIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allYCIIndexDict.Add(item.YciIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.Ydi:
                        // Ydi items are collected like the others, but a repeated YdiIndex is
                        // judged by two comparisons instead of IsEqualWithNodesWithoutDescription.
                        var usedYdiItems = technicState.PatternProject.TableYdi.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allYDIIndexDict = new Dictionary<ushort, ITableItemRefYdi>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }

                            if (!technicState.PatternProject.TableYdi.ContainsKey(key))
                            {
                                errorFound = true;
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("YDI", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("YDI", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableYdi[key];
                            // Only Index-type Ydi items with a YdiIndex take part.
                            if (item.ItemType != TableItemYdiType.Index || item.YdiIndex == null)
                            {
                                continue;
                            }

                            if (allYDIIndexDict.TryGetValue(item.YdiIndex.Value, out var existingItem))
                            {
                                // For Ydi, a repeat is accepted only when IsEqual holds for the
                                // whole item and the node-by-node comparison below finds no
                                // difference.
                                var sameNodes = true;
                                // existingItemClone is a clone of the newly visited item, and
                                // nodesCloneToCheckAll is a clone of the stored first item. The
                                // node comparison reads only these clones.
                                var existingItemClone = item.PhxClone();
                                var nodesCloneToCheckAll = existingItem.PhxClone();
                                {
                                    // check if all nodes if item are contained in the already existing item
                                    // only if all nodes are the same as in the already existing item then the whole item is the same as the already existing one
                                    // if nodes are not in the same order, this does not matter, since its still the same item
                                    foreach (var itemTableItemRefNodeYdi in existingItemClone.Nodes)
                                    {
                                        // The loop stops at the first unequal node, and sameNodes
                                        // then stays false.
                                        if (!sameNodes)
                                        {
                                            break;
                                        }

                                        // A node of the new item is paired with the stored item's
                                        // node that has the same single pattern key. Nodes whose
                                        // key equals the empty key never find a partner.
                                        var nodeRef = nodesCloneToCheckAll.Nodes.FirstOrDefault(x => x.SinglePatternKey.Key == itemTableItemRefNodeYdi.SinglePatternKey.Key && x.SinglePatternKey.Key != Key16.Empty.Key);

                                        // A node without a partner is ignored and leaves sameNodes
                                        // unchanged, so only nodes present in both items are
                                        // compared. For example, new nodes {k1, k2} and stored
                                        // nodes {k2, k1} pair by key, so their order plays no
                                        // role.
                                        if (nodeRef != null)
                                        {
                                            sameNodes = itemTableItemRefNodeYdi.IsEqualWithoutDescription(nodeRef);
                                        }
                                    }
                                    
                                }
                                // A message is added when either the whole-item comparison or the
                                // node comparison fails, listing all used Ydi items with that
                                // index.
                                if (existingItem.IsEqual(item) == false || sameNodes == false)
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.YdiIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedYdiItems
                                        .Where(a => a.YdiIndex == item.YdiIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allYDIIndexDict.Add(item.YdiIndex.Value, item);
                            }
                        }
                        break;
                    case TableKind.Ypi:
                        // Ypi items use the same two-step comparison as Ydi, with YpiIndex as the
                        // compared index.
                        var usedYpiItems = technicState.PatternProject.TableYpi.Where(a => entry.Value.Contains(a.Key)).ToArray();
                        var allYPIIndexDict = new Dictionary<ushort, ITableItemRefYpi>();
                        foreach (var key in entry.Value)
                        {
                            if (key.Key == 0)
                            {
                                continue;
                            }
                            if (!technicState.PatternProject.TableYpi.ContainsKey(key))
                            {
                                errorFound = true;
                                // The first row whose Ypi key has the same numeric value supplies
                                // the search path and position.
                                var row = technicState.Rows.FirstOrDefault(a => a.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).Key is { } rowKey0 && key.Key == rowKey0.Key);
                                Data.Position<uint>? position = row == null ? new Data.Position<uint>() : technicState.GetPositionIdsAtIndex(0, row.RowIndex);
                                if (row != null && position is { } notNullablePosition)
                                {
                                    var searchPathForRowIndex = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    errorList.Add(new PRE_InvalidTableKeyMessage("YPI", key.Key, technicState, searchPathForRowIndex, notNullablePosition));
                                }
                                else
                                {
                                    errorList.Add(new PRE_InvalidTableKeyMessage("YPI", key.Key, technicState, selectionQueryList: Array.Empty<string>(), pinPosition: position.Value));
                                }
                                continue;
                            }

                            var item = technicState.PatternProject.TableYpi[key];
                            // Unlike the other tables, Ypi items of any item type take part. Only
                            // a missing YpiIndex leaves an item out.
                            if (item.YpiIndex == null)
                            {
                                continue;
                            }

                            if (allYPIIndexDict.TryGetValue(item.YpiIndex.Value, out var existingItem))
                            {
                                var sameNodes = true;
                                // As for Ydi, the new item and the stored first item are cloned,
                                // and the comparison reads only the clones.
                                var existingItemClone = item.PhxClone();
                                var nodesCloneToCheckAll = existingItem.PhxClone();
                                // check if all nodes if item are contained in the already existing item
                                // only if all nodes are the same as in the already existing item then the whole item is the same as the already existing one
                                // if nodes are not in the same order, this does not matter, since its still the same item
                                foreach (var itemTableItemRefNodeYpi in existingItemClone.Nodes)
                                {
                                    if (!sameNodes)
                                    {
                                        break;
                                    }

                                    // Nodes are paired by a non-empty single pattern key, so node
                                    // order does not matter and nodes without a partner are
                                    // skipped.
                                    var nodeRef = nodesCloneToCheckAll.Nodes.FirstOrDefault(x => x.SinglePatternKey.Key == itemTableItemRefNodeYpi.SinglePatternKey.Key && x.SinglePatternKey.Key != Key16.Empty.Key);

                                    if (nodeRef != null)
                                    {
                                        sameNodes = itemTableItemRefNodeYpi.IsEqualWithoutDescription(nodeRef);
                                    }
                                }

                                // Either a whole-item difference or a node difference reports the
                                // repeat, and the message lists all used Ypi items with that
                                // index.
                                if (existingItem.IsEqual(item) == false || sameNodes == false)
                                {
                                    var duplicatedItem = new PRE_DuplicateIndexInTableMessage(tableName, item.YpiIndex.Value, null);
                                    duplicatedItem.BackReferenceTable.TableKind = entry.Key;
                                    duplicatedItem.BackReferenceTable.Keys = usedYpiItems
                                        .Where(a => a.YpiIndex == item.YpiIndex)
                                        .Select(a => a.Key)
                                        .ToArray();
                                    errorList.Add(duplicatedItem);
                                    errorFound = true;
                                }
                            }
                            else
                            {
                                allYPIIndexDict.Add(item.YpiIndex.Value, item);
                            }
                        }
                        break;
                    // The remaining kinds are never added to the map by this method, so these
                    // cases only make the switch complete.
                    // case TableKind.SwitchedPhotocell: (other version)
                        // not needed
                    //    break;
                    // case TableKind.ModifiedPhotocell: (other version)
                        // not needed
                    //    break;
                    // case TableKind.NeedleBit: (other version)
                    // case TableKind.DoubleStroke: (other version)
                    //    break;
                    // case TableKind.Zone: (other version)
                    // case TableKind.Values: (other version)
                        // not needed
                    //    break;
                }
            }

            // check now for dups in the 2 different cycle tables
            if (rsIndexHashSet != null && duplicatedRS != null)
            {
                // This check runs only when both the Cycle case and the ColumnCycle case ran in
                // the loop above. Each RS index of a used row-height cycle switch that also
                // appears among the used column cycle switches gets one message. For example, row
                // RS indexes {2, 4} and column RS indexes {4, 7} give a single message for 4.
                foreach (var existingRS in rsIndexHashSet)
                {
                    if (duplicatedRS.Contains(existingRS))
                    {
                        var duplicatedItem = new PRE_DuplicateIndexInCycleTablesMessage(existingRS, null);
                        duplicatedItem.BackReferenceTable.TableKind = TableKind.Cycle;
                        // The back reference lists every cycle switch in the whole cycle table
                        // with that RS index, not only the used row-height ones.
                        duplicatedItem.BackReferenceTable.Keys = technicState.PatternProject.TableCycle.Where(cycle =>
                                cycle.ItemType == TableItemCycleType.CycleSwitch &&
                                cycle.RSIndex.HasValue &&
                                cycle.RSIndex.Value == existingRS).Select(i => i.Key)
                            .ToArray();
                        errorList.Add(duplicatedItem);
                        errorFound = true;
                    }
                }
            }

            if (counterHashSet != null && duplicatedCounter != null)
            {
                // Counter names used in both cycle tables are reported the same way, with one
                // message per shared name.
                foreach (var existingCounter in counterHashSet)
                {
                    if (duplicatedCounter.Contains(existingCounter))
                    {
                        var duplicatedItem = new PRE_DuplicateCounterInCycleTablesMessage(existingCounter, null);
                        duplicatedItem.BackReferenceTable.TableKind = TableKind.Cycle;
                        // The back reference lists every counter item of the whole cycle table
                        // with that name, whatever its behavior and whether or not it was used.
                        duplicatedItem.BackReferenceTable.Keys = technicState.PatternProject.TableCycle.Where(cycle =>
                                cycle.ItemType == TableItemCycleType.Counter && cycle.CounterName == existingCounter)
                            .Select(i => i.Key)
                            .ToArray();
                        errorList.Add(duplicatedItem);
                        errorFound = true;
                    }
                }
            }
            // The result is true when any check above set the flag. Callers needing the details
            // read the messages appended to errorList.
            return errorFound;
        }
    }
}
