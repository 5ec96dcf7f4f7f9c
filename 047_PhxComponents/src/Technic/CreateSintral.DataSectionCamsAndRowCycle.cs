/*
 * Turns machine and pattern data into XML child elements of a data section: cam functions, cam
 * modifications, presser feet and row rapports. Each method is handed the same dataSection element
 * and appends one list element to it. Machine settings come from
 * patternProject.PatternCollection.MachineData. Row rapports come from the cycle table and the
 * rows in sourceState. The cam function list is appended even when empty; the other three lists
 * are appended only when they contain at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;


using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Translation;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Creates the Sintral file for an amalyzed knitting graphic.
    /// </summary>
    partial class CreateSintral : ICreateSintral
    {
        /// <summary>
        /// Visits every combination of the six systems S1 to S6, the four needle beds and the two
        /// carriage directions, 48 in all. It writes one CamFunction element for each combination
        /// that reports cam functions. Each known function becomes a boolean attribute set to true,
        /// for example Sys="S3" NeedleBed="Front" Side="left" Tuck="true" Stitch="true".
        /// </summary>
        void DataSection_CamFunction(System.Xml.Linq.XElement dataSection)
        {
            IMachineData machineData = patternProject.PatternCollection.MachineData;

            // Only S1 to S6 are listed, so a system outside this table is never written here,
            // whatever the machine's system count.
            Dictionary<IControlDataEnums.KnittingSystem, string> knittingSystems = new Dictionary<IControlDataEnums.KnittingSystem, string>();
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S1, "S1");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S2, "S2");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S3, "S3");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S4, "S4");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S5, "S5");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S6, "S6");

            Dictionary<IControlDataEnums.NeedleBed, string> needleBeds = new Dictionary<IControlDataEnums.NeedleBed, string>
            {
                { IControlDataEnums.NeedleBed.Front,    "Front" },
                { IControlDataEnums.NeedleBed.Rear,     "Rear" },
                { IControlDataEnums.NeedleBed.AuxFront,    "AuxFront" },
                { IControlDataEnums.NeedleBed.AuxRear,    "AuxRear" }
            };

            // The Side value names the direction of travel: a right-to-left pass is written as
            // "left" and a left-to-right pass as "right".
            Dictionary<CarriageDirection, string> carriageDirections = new Dictionary<CarriageDirection, string>
            {
                { CarriageDirection.RightToLeft, "left" },
                { CarriageDirection.LeftToRight, "right" },
            };

            // The values become attribute names, so each must be a valid XML name and unique. Some
            // differ from the enum names: ShortStich is written as ShortStitch, GiveSplitt as
            // SplitStitch and DividedCam as DivStitchCam.
            Dictionary<SysFunction, string> sysFunctions = new Dictionary<SysFunction, string>()
            {
                { SysFunction.Tuck, "Tuck" },
                { SysFunction.Stitch, "Stitch" },
                { SysFunction.ShortTuck, "ShortTuck" },
                { SysFunction.ShortStich, "ShortStitch" },
                { SysFunction.LoopSinking, "LoopSinking" },
                { SysFunction.NonLoopSunkenTuck, "NonLoopSunkenTuck" },
                { SysFunction.NonLoopSunkenStitch, "NonLoopSunkenStitch" },
                { SysFunction.GiveSplitt, "SplitStitch" },
                { SysFunction.DividedCam, "DivStitchCam" },
                { SysFunction.GiveToFrontNeedleBed, "TransToFront" },
                { SysFunction.GiveToBackNeedleBed, "TransToRear" },
                { SysFunction.GiveToAdditionalFrontNeedleBed, "TransToAddFront" },
                { SysFunction.GiveToAdditionalBackNeedleBed, "TransToAddRear" },
            };

            System.Xml.Linq.XElement eleCamFunctions = new System.Xml.Linq.XElement("CamFunctionList");

            foreach (var system in knittingSystems)
            {
                foreach (var nb in needleBeds)
                {
                    foreach (var side in carriageDirections)
                    {
                        // Skipping here keeps combinations without functions from producing empty
                        // CamFunction elements.
                        bool hasFunctions = machineData.Attrib.CamFunction.HasCamFunctions(system.Key, nb.Key, side.Key);

                        if (!hasFunctions)
                        {
                            continue;
                        }

                        System.Xml.Linq.XElement eleCamFunction = new System.Xml.Linq.XElement("CamFunction");
                        eleCamFunction.Add(new System.Xml.Linq.XAttribute("Sys", system.Value));
                        eleCamFunction.Add(new System.Xml.Linq.XAttribute("NeedleBed", nb.Value));
                        eleCamFunction.Add(new System.Xml.Linq.XAttribute("Side", side.Value));

                        // The functions must be distinct, because adding a second attribute with
                        // the same name to an XElement throws InvalidOperationException.
                        IReadOnlyCollection<SysFunction> sysFunctionList = machineData.Attrib.CamFunction.PossibleCamFunctions(system.Key, nb.Key, side.Key);
                        foreach (SysFunction sf in sysFunctionList)
                        {
                            // A function missing from the name table is dropped without error, so
                            // the element can end up with only its Sys, NeedleBed and Side
                            // attributes.
                            if (sysFunctions.ContainsKey(sf))
                            {
                                eleCamFunction.Add(new System.Xml.Linq.XAttribute(sysFunctions[sf], true));
                            }
                        }
                        eleCamFunctions.Add(eleCamFunction);
                    }
                }
            }

            dataSection.Add(eleCamFunctions);
        }

        /// <summary>
        /// Checks each system and needle bed pair for three specific cam modifications. It writes
        /// one CamModification element per modification found, at most three per pair. The carriage
        /// direction is merged: a modification used in either pass counts, and no Side attribute is
        /// written.
        /// </summary>
        void DataSection_CamModification(System.Xml.Linq.XElement dataSection)
        {
            IMachineData machineData = patternProject.PatternCollection.MachineData;

            Dictionary<IControlDataEnums.KnittingSystem, string> knittingSystems = new Dictionary<IControlDataEnums.KnittingSystem, string>();
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S1, "S1");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S2, "S2");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S3, "S3");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S4, "S4");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S5, "S5");
            knittingSystems.Add(IControlDataEnums.KnittingSystem.S6, "S6");


            Dictionary<IControlDataEnums.NeedleBed, string> needleBeds = new Dictionary<IControlDataEnums.NeedleBed, string>
            {
                { IControlDataEnums.NeedleBed.Front,    "Front" },
                { IControlDataEnums.NeedleBed.Rear,     "Rear" },
                { IControlDataEnums.NeedleBed.AuxFront,    "AuxFront" },
                { IControlDataEnums.NeedleBed.AuxRear,    "AuxRear" }
            };

            Dictionary<CarriageDirection, string> carriageDirections = new Dictionary<CarriageDirection, string>();
            carriageDirections.Add(CarriageDirection.RightToLeft, "left");
            carriageDirections.Add(CarriageDirection.LeftToRight, "right");

            // The flag below decides whether this list is attached at all, so an empty
            // CamModificationList never reaches the output.
            System.Xml.Linq.XElement eleCMs = new System.Xml.Linq.XElement("CamModificationList");
            bool hasAtLeastOneCM = false;

            foreach (var system in knittingSystems)
            {
                foreach (var nb in needleBeds)
                {
                    // A null result for a direction is treated the same as no modifications in
                    // that direction.
                    var CmsRight = machineData.Attrib.CamModification.UsedCamModifications(system.Key, nb.Key, CarriageDirection.LeftToRight);
                    var CmsLeft = machineData.Attrib.CamModification.UsedCamModifications(system.Key, nb.Key, CarriageDirection.RightToLeft);

                    // For example, HoldDeepWithTuck used only in the right-to-left pass of S2 on
                    // the front bed gives a single element with Sys="S2", NeedleBed="Front" and
                    // Modification="HoldDeepWithTuck".
                    if ((CmsRight != null && CmsRight.Any(e => e == Data.PatternData.Machine.CamModification.HoldDeepWithTuck)) ||
                        (CmsLeft != null && CmsLeft.Any(e => e == Data.PatternData.Machine.CamModification.HoldDeepWithTuck)))
                    {

                        System.Xml.Linq.XElement eleCam = new System.Xml.Linq.XElement("CamModification");
                        eleCam.Add(new System.Xml.Linq.XAttribute("Sys", system.Value));
                        eleCam.Add(new System.Xml.Linq.XAttribute("NeedleBed", nb.Value));
                        eleCam.Add(new System.Xml.Linq.XAttribute("Modification", "HoldDeepWithTuck"));
                        eleCMs.Add(eleCam);
                        hasAtLeastOneCM = true;
                    }
                    if ((CmsRight != null && CmsRight.Any(e => e == Data.PatternData.Machine.CamModification.DevoreOneSystem)) ||
                        (CmsLeft != null && CmsLeft.Any(e => e == Data.PatternData.Machine.CamModification.DevoreOneSystem)))
                    {
                        System.Xml.Linq.XElement eleCam = new System.Xml.Linq.XElement("CamModification");
                        eleCam.Add(new System.Xml.Linq.XAttribute("Sys", system.Value));
                        eleCam.Add(new System.Xml.Linq.XAttribute("NeedleBed", nb.Value));
                        // In the output DevoreOneSystem is spelled Devore1Sys, unlike the other
                        // two modifications, which keep their enum names.
                        eleCam.Add(new System.Xml.Linq.XAttribute("Modification", "Devore1Sys"));
                        eleCMs.Add(eleCam);
                        hasAtLeastOneCM = true;
                    }
                    if ((CmsRight != null && CmsRight.Any(e => e == Data.PatternData.Machine.CamModification.FlexPly)) ||
                        (CmsLeft != null && CmsLeft.Any(e => e == Data.PatternData.Machine.CamModification.FlexPly)))
                    {
                        System.Xml.Linq.XElement eleCam = new System.Xml.Linq.XElement("CamModification");
                        eleCam.Add(new System.Xml.Linq.XAttribute("Sys", system.Value));
                        eleCam.Add(new System.Xml.Linq.XAttribute("NeedleBed", nb.Value));
                        eleCam.Add(new System.Xml.Linq.XAttribute("Modification", "FlexPly"));
                        eleCMs.Add(eleCam);
                        hasAtLeastOneCM = true;
                    }
                }
            }

            // Without this check the section would carry an empty CamModificationList whenever no
            // system uses one of the three modifications.
            if (hasAtLeastOneCM)
            {
                dataSection.Add(eleCMs);
            }
        }

        /// <summary>
        /// Writes the presser foot type of the front and rear bed of each system that the machine
        /// actually has. Systems are numbered 1 to SysCount and cast directly to KnittingSystem, so
        /// the enum values must match the system numbers. Type IDs are mapped to short codes such
        /// as "3A". An ID missing from the table produces no element.
        /// </summary>
        void DataSection_PresserFoot(System.Xml.Linq.XElement dataSection)
        {
            IMachineData machineData = patternProject.PatternCollection.MachineData;

            // NoPresserFoot is in this table, so a bed without a presser foot still produces an
            // element with Type "0" and counts toward the list being written.
            Dictionary<PresserFootTypeId, string> presserFootIdMapping = new Dictionary<PresserFootTypeId, string>(){
                { PresserFootTypeId.NoPresserFoot, "0"},
                { PresserFootTypeId.Type_FlacheNut, "1"},
                { PresserFootTypeId.Type_UNut, "2"},
                { PresserFootTypeId.Type_AbweiserLinks, "3A"},
                { PresserFootTypeId.Type_AbweiserRechts, "3B"},
                { PresserFootTypeId.Type10, "10"}
            };

            bool hasAtLeastOnePresserFoot = false;
            System.Xml.Linq.XElement eleCMs = new System.Xml.Linq.XElement("PresserFootList");
            // With a SysCount of 0 the loop body never runs, nothing is added and the list is
            // dropped.
            for (int systemNr = 1; systemNr <= machineData.Attrib.System.SysCount; ++systemNr)
            {
                IControlDataEnums.KnittingSystem system = (IControlDataEnums.KnittingSystem)systemNr;

                PresserFootTypeId typeIdFront = machineData.Attrib.PresserFoot.GetTypeID(system, IControlDataEnums.NeedleBed.Front);
                PresserFootTypeId typeIdRear = machineData.Attrib.PresserFoot.GetTypeID(system, IControlDataEnums.NeedleBed.Rear);
                if (presserFootIdMapping.ContainsKey(typeIdFront))
                {
                    hasAtLeastOnePresserFoot = true;
                    System.Xml.Linq.XElement eleCam = new System.Xml.Linq.XElement("PresserFoot");
                    // XAttribute writes an enum through ToString. A number that matches a defined
                    // member therefore appears as the member name, and any other number appears as
                    // a bare number.
                    eleCam.Add(new System.Xml.Linq.XAttribute("Sys", system));
                    eleCam.Add(new System.Xml.Linq.XAttribute("Side", "Front"));
                    eleCam.Add(new System.Xml.Linq.XAttribute("Type", presserFootIdMapping[typeIdFront]));
                    eleCMs.Add(eleCam);
                }
                if (presserFootIdMapping.ContainsKey(typeIdRear))
                {
                    hasAtLeastOnePresserFoot = true;
                    System.Xml.Linq.XElement eleCam = new System.Xml.Linq.XElement("PresserFoot");
                    eleCam.Add(new System.Xml.Linq.XAttribute("Sys", system));
                    eleCam.Add(new System.Xml.Linq.XAttribute("Side", "Rear"));
                    eleCam.Add(new System.Xml.Linq.XAttribute("Type", presserFootIdMapping[typeIdRear]));
                    eleCMs.Add(eleCam);
                }
            }

            if (hasAtLeastOnePresserFoot)
            {
                dataSection.Add(eleCMs);
            }
        }

        /// <summary>
        /// Finds the stretches of consecutive knit rows in which each used row cycle item is
        /// active. Every maximal run of matching rows becomes one from/to range, so an item that is
        /// interrupted yields several ranges. The ranges are ordered by their first row and written
        /// as numbered RowRapport elements.
        /// </summary>
        void DataSection_RowCycle(System.Xml.Linq.XElement dataSection)
        {
            // An item is taken only when the project marks its key as used and the key is also
            // recorded in usedTableData for cycles; both conditions must hold.
            var itemRow = patternProject.TableCycle.Where(e => patternProject.UsedInformation.IsTableKeyUsed(TableKind.Cycle, e.Key) && this.usedTableData[TableKind.Cycle].Contains(e.Key));

            // Iterate through all Row Cycle Tables and figure out the from and to knit row
            List<Tuple<ITableItemRefCycle, IRowData, IRowData>> indicesPerCounter = new List<Tuple<ITableItemRefCycle, IRowData, IRowData>>();
            // Items are visited in RSIndex order, which sets the order in which ranges are
            // collected before the sort below.
            foreach (ITableItemRefCycle itemCycle in itemRow.OrderBy(a => a.RSIndex))
            {
                // Only these three row-based behaviours are scanned; items with any other
                // behaviour produce no ranges.
                if (itemCycle.CycleBehavior == CycleBehaviorType.RowHeightCycle || itemCycle.CycleBehavior == CycleBehaviorType.RowSwitchableCycle || itemCycle.CycleBehavior == CycleBehaviorType.RowEndlessLoop)
                {
                    IRowData fromRow = null;
                    IRowData toRow = null;
                    bool isOpen = false;
                    // The rows are scanned once per item as a small open/closed state machine. For
                    // example, if rows 1 to 3 match, row 4 does not and rows 5 to 6 match, the
                    // ranges are (1,3) and (5,6).
                    foreach (IRowData row in this.sourceState.Rows)
                    {
                        var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);

                        // Matching compares the inner Key of each cycle entry on the row with the
                        // item's key. A row with no cycle entries never matches.
                        bool match = cycles.Count() != 0 && Array.Exists(cycles.Keys, x => x.Key == itemCycle.Key.Key);

                        if (!isOpen && match)
                        {
                            fromRow = row;
                            toRow = row;
                            isOpen = true;
                            continue;
                        }
                        else if (isOpen && match)
                        {
                            toRow = row;
                            continue;
                        }
                        else if (isOpen && !match)
                        {
                            indicesPerCounter.Add(new Tuple<ITableItemRefCycle, IRowData, IRowData>(itemCycle, fromRow, toRow));
                            isOpen = false;
                            continue;
                        }
                    }
                    // Closes a run that continues to the last row, since no non-matching row
                    // followed to close it inside the loop.
                    if (isOpen)
                    {
                        indicesPerCounter.Add(new Tuple<ITableItemRefCycle, IRowData, IRowData>(itemCycle, fromRow, toRow));
                    }
                }
            }

            // Ranges are sorted by the RowNumber of their start row, ascending; ranges starting on
            // the same row compare as equal.
            indicesPerCounter.Sort((o1, o2) => o1.Item2.RowNumber == o2.Item2.RowNumber ? 0 : o1.Item2.RowNumber > o2.Item2.RowNumber ? 1 : -1);

            System.Xml.Linq.XElement eleRapports = new System.Xml.Linq.XElement("RowRapportList");

            int rapportCounter = 0;

            foreach (var tuple in indicesPerCounter)
            {
                // Found a row rapport range in which the row counter is unchanged

                var ele = new System.Xml.Linq.XElement("RowRapport");

                // VarNum starts at 1 and follows the sorted range order, not the table key. An
                // item with two ranges therefore gets two different numbers.
                ++rapportCounter;

                ele.Add(new XAttribute("VarNum", rapportCounter));

                // Def is the item's current value for singlePattern, while Min and Max come from
                // the item's limits.
                ushort counterValue = tuple.Item1.GetValue(singlePattern);
                ele.Add(new XAttribute("Min", tuple.Item1.MinValue));
                ele.Add(new XAttribute("Max", tuple.Item1.MaxValue));
                // RS is chosen by item type: a counter gives "#" plus the counter, a cycle switch
                // with an RSIndex gives "RS" plus that index, and Direct gives "Direct". A cycle
                // switch without an RSIndex gets no RS attribute.
                ele.Add(new XAttribute("Def", counterValue));

                // Check, if counter is cyclical or direct
                if (tuple.Item1.ItemType == TableItemCycleType.Counter)
                    ele.Add(new XAttribute("RS", $"#{tuple.Item1.Counter}"));
                else if (tuple.Item1.ItemType == TableItemCycleType.CycleSwitch && tuple.Item1.RSIndex.HasValue)
                    ele.Add(new XAttribute("RS", $"RS{tuple.Item1.RSIndex.Value}"));
                else if (tuple.Item1.ItemType == TableItemCycleType.Direct)
                    ele.Add(new XAttribute("RS", "Direct"));


                // Set from and to row in which the counter is not changed
                ele.Add(new XAttribute("FromKnitRow", tuple.Item2.RowNumber));
                // Both bounds are inclusive: ToKnitRow is the last matching row, not the first row
                // after the run.
                ele.Add(new XAttribute("ToKnitRow", tuple.Item3.RowNumber));

                // Each range's first and last row must carry a stroke number; reading Value on a
                // missing number throws InvalidOperationException.
                var fromStroke = tuple.Item2.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value;
                var toStroke = tuple.Item3.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value;

                ele.Add(new XAttribute("FromStroke", fromStroke));
                ele.Add(new XAttribute("ToStroke", toStroke));

                // Set type of the counter
                switch (tuple.Item1.CycleBehavior)
                {
                    // Each row behaviour admitted by the filter above maps to one Type word:
                    // height cycle to Cycle, switchable cycle to Switch and endless loop to
                    // Endless.
                    case CycleBehaviorType.RowHeightCycle:
                        ele.Add(new XAttribute("Type", "Cycle"));
                        break;
                    case CycleBehaviorType.RowSwitchableCycle:
                        ele.Add(new XAttribute("Type", "Switch"));
                        break;
                    case CycleBehaviorType.RowEndlessLoop:
                        ele.Add(new XAttribute("Type", "Endless"));
                        break;
                    default:
                        ele.Add(new XAttribute("Type", "Unknown"));
                        break;
                }

                // The description for singlePattern is a text id that is looked up through
                // TranslationManager; the Comment attribute is left out when the looked-up text is
                // null or empty.
                var comment = TranslationManager.GetTextByGID(tuple.Item1.GetDescription(singlePattern));
                if (!string.IsNullOrEmpty(comment))
                {
                    ele.Add(new XAttribute("Comment", comment));
                }

                eleRapports.Add(ele);
            }

            // rapportCounter ends up equal to the number of ranges, so the list is attached only
            // when at least one range was found.
            if (rapportCounter > 0)
                dataSection.Add(eleRapports);

        }
    }
}
