/*
 * Reads three parameter tables from imported pattern XML (racking correction, auxiliary take-down
 * and main take-down) into the tables of the current pattern project. Each reader picks its target
 * table by the shared currentSection field. It uses the pattern collection's project in the
 * Pattern section and the current pattern element's project in the PatternElement section, and
 * returns without reading anything in any other section. For every item element it looks up an
 * existing entry by item id or creates a new one, fills fields from the child elements by their
 * lower-cased names, and adds only the newly created entries. The main take-down reader can also
 * check needle limits against the needle ranges of the current state rows, or collect items into a
 * separate merge dictionary instead of the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        /// <summary>
        /// Reads the parameter table vk pattern.
        /// </summary>
        /// <param name="node">The node.</param>
        private void ReadParameterTableVkPattern(XElement node)
        {
            // Stays null for any section other than Pattern or PatternElement, so the early return
            // below skips the whole node.
            ITableRefRackingCorrection? table = null;
            if (currentSection == Section.Pattern)
            {
                table = patternCollection.PatternProject.TableRackingCorrection;
            }
            else if (currentSection == Section.PatternElement)
            {
                table = currentPatternElementData.PatternProject.TableRackingCorrection;
            }

            // A null table also covers a project that has no racking correction table, in which
            // case nothing under the node is read.
            if (table == null)
            {
                return;                
            } 

            // The foreach casts every child node to XElement, so the node is expected to hold only
            // elements; a text or comment child would make the cast throw.
            foreach (XElement item in node.Nodes())
            {
                // Names are compared lower-cased, so "ParameterTableVkItem" and
                // "parametertablevkitem" both match; other children are reported as ignored.
                if (item.Name.ToString().ToLowerInvariant() == "parametertablevkitem")
                {
                    bool isNew = false;
                    ITableItemRefRackingCorrection? tableItem = null;
                    // A first pass looks only for the item id, so that an entry already in the
                    // table is updated instead of being duplicated; it stops at the first "itemid"
                    // child.
                    foreach (var subItem in item.Nodes())
                    {
                        var subElement = (XElement)subItem;
                        if (subElement.Name.ToString().ToLowerInvariant() == "itemid")
                        {
                            // The text is parsed as an unsigned 16-bit number, so "12" matches the
                            // entry whose key is 12, while a value above 65535 or a non-numeric
                            // value throws.
                            tableItem = table.FirstOrDefault((a) => a.Key.Key == Convert.ToUInt16(subElement.Value));
                            break;
                        }
                    }

                    // Reached when the item has no "itemid" child or no entry carries that id; the
                    // new entry is added to the table only after all its fields are set.
                    if (tableItem == null)
                    {
                        tableItem = table.CreateItem();
                        isNew = true;
                    }

                    // The second pass visits the children in document order, so when a name
                    // repeats, its last value wins.
                    foreach (var subItem in item.Nodes())
                    {
                        var subElement = (XElement)subItem;
                        switch (subElement.Name.ToString().ToLowerInvariant())
                        {
                            // Setting the key again is harmless for an existing entry, because it
                            // is the same id that found it.
                            case "itemid": tableItem.Key = new Key16 { Key = Convert.ToUInt16(subElement.Value) }; break;
                            case "itemcolor":
                                {
                                    // The colour is three comma-separated byte values: "12,34,56"
                                    // gives red 12, green 34 and blue 56. Fewer than three parts
                                    // throws an index error, and a part above 255 throws an
                                    // overflow.
                                    string[] parts = subElement.Value.Split(',');
                                    tableItem.ItemColor = new DataColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2]));
                                }
                                break;
                            case "vk":
                                {
                                    // Signed racking values encode a direction and an amount: 127
                                    // means undefined with a correction of 0, -3 means left with
                                    // 3, and 5 means right with 5. Zero falls into the right
                                    // branch with a correction of 0.
                                    sbyte value = Convert.ToSByte(subElement.Value);
                                    if (value == 127)
                                    {
                                        tableItem.MainNode.DirectionNeedleBedRear = DirectionType.Undefined;
                                        tableItem.MainNode.CorrectionNeedleBedRear = 0;
                                    }
                                    else if (value < 0)
                                    {
                                        tableItem.MainNode.DirectionNeedleBedRear = DirectionType.Left;
                                        tableItem.MainNode.CorrectionNeedleBedRear = Math.Abs(value);
                                    }
                                    else
                                    {
                                        tableItem.MainNode.DirectionNeedleBedRear = DirectionType.Right;
                                        tableItem.MainNode.CorrectionNeedleBedRear = value;
                                    }
                                }
                                break;
                            // Speed is read as an unsigned byte, while overracking keeps its sign
                            // as an sbyte.
                            case "vv": tableItem.MainNode.SpeedNeedleBedRear = Convert.ToByte(subElement.Value); break;
                            case "vplusminus": tableItem.MainNode.OverrackingNeedleBedRear = Convert.ToSByte(subElement.Value); break;

                            // Each auxiliary bed (front, rear, left and right) uses the same 127,
                            // negative and positive decoding as the rear needle bed above.
                            case "vkauxfront":
                                {
                                    sbyte value = Convert.ToSByte(subElement.Value);
                                    if (value == 127)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedFront = DirectionType.Undefined;
                                        tableItem.MainNode.CorrectionAdditionalBedFront = 0;
                                    }
                                    else if (value < 0)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedFront = DirectionType.Left;
                                        tableItem.MainNode.CorrectionAdditionalBedFront = Math.Abs(value);
                                    }
                                    else
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedFront = DirectionType.Right;
                                        tableItem.MainNode.CorrectionAdditionalBedFront = value;
                                    }
                                }
                                break;
                            case "vvauxfront": tableItem.MainNode.SpeedAdditionalBedFront = Convert.ToByte(subElement.Value); break;
                            case "vplusminusauxfront": tableItem.MainNode.OverrackingAdditionalBedFront = Convert.ToSByte(subElement.Value); break;

                            case "vkauxrear":
                                {
                                    sbyte value = Convert.ToSByte(subElement.Value);
                                    if (value == 127)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedRear = DirectionType.Undefined;
                                        tableItem.MainNode.CorrectionAdditionalBedRear = 0;
                                    }
                                    else if (value < 0)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedRear = DirectionType.Left;
                                        tableItem.MainNode.CorrectionAdditionalBedRear = Math.Abs(value);
                                    }
                                    else
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedRear = DirectionType.Right;
                                        tableItem.MainNode.CorrectionAdditionalBedRear = value;
                                    }
                                }
                                break;
                            case "vvauxrear": tableItem.MainNode.SpeedAdditionalBedRear = Convert.ToByte(subElement.Value); break;
                            case "vplusminusauxrear": tableItem.MainNode.OverrackingAdditionalBedRear = Convert.ToSByte(subElement.Value); break;

                            case "vkauxleft":
                                {
                                    sbyte value = Convert.ToSByte(subElement.Value);
                                    if (value == 127)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedLeft = DirectionType.Undefined;
                                        tableItem.MainNode.CorrectionAdditionalBedLeft = 0;
                                    }
                                    else if (value < 0)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedLeft = DirectionType.Left;
                                        tableItem.MainNode.CorrectionAdditionalBedLeft = Math.Abs(value);
                                    }
                                    else
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedLeft = DirectionType.Right;
                                        tableItem.MainNode.CorrectionAdditionalBedLeft = value;
                                    }
                                }
                                break;
                            // One speed value is stored for the divided auxiliary bed and covers
                            // both the left and the right side.
                            case "vvauxleftright": tableItem.MainNode.SpeedAdditionalBedDivided = Convert.ToByte(subElement.Value); break;
                            case "vplusminusauxleft": tableItem.MainNode.OverrackingAdditionalBedLeft = Convert.ToSByte(subElement.Value); break;

                            case "vkauxright":
                                {
                                    sbyte value = Convert.ToSByte(subElement.Value);
                                    if (value == 127)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedRight = DirectionType.Undefined;
                                        tableItem.MainNode.CorrectionAdditionalBedRight = 0;
                                    }
                                    else if (value < 0)
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedRight = DirectionType.Left;
                                        tableItem.MainNode.CorrectionAdditionalBedRight = Math.Abs(value);
                                    }
                                    else
                                    {
                                        tableItem.MainNode.DirectionAdditionalBedRight = DirectionType.Right;
                                        tableItem.MainNode.CorrectionAdditionalBedRight = value;
                                    }
                                }
                                break;
                            case "vplusminusauxright": tableItem.MainNode.OverrackingAdditionalBedRight = Convert.ToSByte(subElement.Value); break;

                            // Flags are read as a byte, so "0" is false and any other number, such
                            // as "1" or "2", is true; text like "true" throws.
                            case "favorite": tableItem.IsFavorite = Convert.ToBoolean(Convert.ToByte(subElement.Value)); break;
                            case "sintral": tableItem.IsInSetup = Convert.ToBoolean(Convert.ToByte(subElement.Value)); break;
                            // An existing entry keeps a non-empty description, and continue skips
                            // only the assignment for this child element; new entries and existing
                            // entries with empty descriptions take the imported name.
                            case "name":
                                if (!isNew && !string.IsNullOrEmpty(tableItem.MainNode.Description))
                                {
                                    continue;
                                }

                                tableItem.MainNode.Description = subElement.Value;
                                break;
                            // A flag of 0 sets Index explicitly here, so the racking table never
                            // ends with an unset item type once a "direct" element is read.
                            case "direct": if (Convert.ToBoolean(Convert.ToByte(subElement.Value))) tableItem.ItemType = TableItemRackingCorrectionType.Direct; else tableItem.ItemType = TableItemRackingCorrectionType.Index; break;
                            // "used" is recognised and dropped silently, so it is not reported
                            // like unknown names.
                            case "used":
                                break;
                            default:
                                // Unknown child names are only reported and do not stop the import
                                // of the remaining fields.
                                DebugShowParseErr(subElement, "Ignored");
                                break;
                        }
                    }

                    // Entries found in the table are not added again; only a freshly created entry
                    // is handed to AddOrReplace.
                    if (isNew)
                    {
                        table.AddOrReplace(tableItem);
                    }
                }
                else
                {
                    DebugShowParseErr(item, "Ignored");
                }
            }
        }


        /// <summary>
        /// Reads the parameter table take down auxiliary pattern.
        /// </summary>
        /// <param name="node">The node.</param>
        private void ReadParameterTableTakeDownAuxiliaryPattern(XElement node)
        {
            // Target selection follows the same section rules as the racking correction reader,
            // and any other section leaves the table null.
            ITableRefTakeDownAuxiliary? table = null;
            if (currentSection == Section.Pattern)
            {
                table = patternCollection.PatternProject.TableTakeDownAuxiliary;
            }
            else if (currentSection == Section.PatternElement)
            {
                table = currentPatternElementData.PatternProject.TableTakeDownAuxiliary;
            }

            if (table == null)
            {
                return;
            }

            foreach (XElement item in node.Nodes())
            {
                // The item element name for this table is "parametertablewazauxitem"; the id
                // lookup and create-if-missing steps match the racking reader.
                if (item.Name.ToString().ToLowerInvariant() == "parametertablewazauxitem")
                {
                    bool isNew = false;
                    ITableItemRefTakeDownAuxiliary? tableItem = null;
                    foreach (var subItem in item.Nodes())
                    {
                        var subElement = (XElement)subItem;
                        if (subElement.Name.ToString().ToLowerInvariant() == "itemid")
                        {
                            tableItem = table.FirstOrDefault((a) => a.Key.Key == Convert.ToUInt16(subElement.Value));
                            break;
                        }
                    }

                    if (tableItem == null)
                    {
                        tableItem = table.CreateItem();
                        isNew = true;
                    }

                    foreach (var subItem in item.Nodes())
                    {
                        var subElement = (XElement)subItem;
                        switch (subElement.Name.ToString().ToLowerInvariant())
                        {
                            case "itemid": tableItem.Key = new Key16 { Key = Convert.ToUInt16(subElement.Value) }; break;
                            case "itemcolor":
                                {
                                    string[] parts = subElement.Value.Split(',');
                                    tableItem.ItemColor = new DataColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2]));
                                }
                                break;
                            case "on":
                                {
                                    // Any non-zero byte selects ActionValue1 and zero selects
                                    // ActionValue0, so "2" counts the same as "1".
                                    var value = Convert.ToByte(subElement.Value) != 0;
                                    tableItem.MainNode.TakeDownAuxiliaryOpenInstruction = value ? TakeDownAuxiliaryOpenInstruction.ActionValue1 : TakeDownAuxiliaryOpenInstruction.ActionValue0;
                                }
                                break;
                            case "wplus": tableItem.MainNode.RotationSpeed = Convert.ToByte(subElement.Value); break;
                            case "wplusp": tableItem.MainNode.Pressure = Convert.ToByte(subElement.Value); break;
                            case "wplusc": tableItem.MainNode.SystemNumber = Convert.ToByte(subElement.Value); break;
                            // Unlike the racking reader, a flag of 0 does not set a type here; the
                            // check after the loop turns a still-unset type into Index.
                            case "direct": if (Convert.ToBoolean(Convert.ToByte(subElement.Value))) tableItem.ItemType = TableItemTakeDownAuxiliaryType.Direct; break;
                            case "sintral": tableItem.IsInSetup = Convert.ToBoolean(Convert.ToByte(subElement.Value)); break;
                            case "favorite": tableItem.IsFavorite = Convert.ToBoolean(Convert.ToByte(subElement.Value)); break;

                            case "name":
                                if (!isNew && !string.IsNullOrEmpty(tableItem.MainNode.Description))
                                {
                                    continue;
                                }

                                // The name rules are the same as in the racking reader: a stored
                                // non-empty description on an existing entry wins.
                                tableItem.MainNode.Description = subElement.Value;
                                break;
                            // "wplusf" and "used" are accepted and discarded without a parse
                            // report.
                            case "wplusf":
                                break;
                            case "used":
                                break;

                            default:
                                DebugShowParseErr(subElement, "Ignored");
                                break;
                        }
                    }

                    // Runs after all children, so an explicit "direct" of 1 wins, and only a type
                    // still at zero falls back to Index. An existing entry that is already Direct
                    // stays Direct when the flag is 0.
                    if (tableItem.ItemType == (TableItemTakeDownAuxiliaryType)0 /* Undefined: no type read (other version's name for the unset value) */)
                    {
                        tableItem.ItemType = TableItemTakeDownAuxiliaryType.Index;
                    }

                    // As in the other readers, only newly created entries are added, after their
                    // fields are complete.
                    if (isNew)
                    {
                        table.AddOrReplace(tableItem);
                    }
                }
                else
                {
                    DebugShowParseErr(item, "Ignored");
                }
            }
        }



        /// <summary>
        /// Reads the parameter table take down main pattern.
        /// </summary>
        /// <param name="node">The node.</param>
        private void ReadParameterTableTakeDownMainPattern(XElement node, bool bUpdateOnlyRun, bool only4TableMerge)
        {
            // nMin and nMax collect the smallest and largest needle span over the current state
            // rows; they keep their start values (int.MaxValue and 0) unless a row yields a usable
            // span.
            ITableRefTakeDownMain? table = null;
            int nMin = int.MaxValue;
            int nMax = 0;
            if (currentSection == Section.Pattern)
            {
                table = patternCollection.PatternProject.TableTakeDownMain;
                // Spans are measured only when updating in the Pattern section, because the later
                // needle-limit check uses them only in that case.
                if (bUpdateOnlyRun)
                {
                    foreach (IRowData row in currentStateData.Rows)
                    {
                        // Each row's front and rear needle actions are read by kind, and the
                        // ranges of both beds are merged into one span.
                        INeedleDataNeedleActionFront actionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        INeedleDataNeedleActionRear actionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                        int min = -1;
                        int max = -1;

                        // The first range gives the start and the last range gives the end, so the
                        // ranges are taken as ordered by position. Ranges starting at 10 (5 wide)
                        // and at 30 (10 wide) give min 10 and max 40.
                        var range = actionFront.GetRanges();
                        if (range.Count() > 0)
                        {
                            min = range.ElementAt(0).Span.Start;
                            max = range.ElementAt(range.Count() - 1).Span.Start + range.ElementAt(range.Count() - 1).Span.Count;
                        }

                        range = actionRear.GetRanges();
                        if (range.Count() > 0)
                        {
                            var minTmp = range.ElementAt(0).Span.Start;
                            var maxTmp = range.ElementAt(range.Count() - 1).Span.Start + range.ElementAt(range.Count() - 1).Span.Count;
                            // A front min of -1 means the front had no ranges, so the rear start
                            // is taken. With front 10..40 and rear 5..25, min becomes 5, max stays
                            // 40, and the span is 35.
                            min = min >= 0 && min < minTmp ? min : minTmp;
                            max = max > maxTmp ? max : maxTmp;
                        }

                        // Rows where neither bed has ranges keep -1 and are skipped by this check.
                        if (min > 0 && max > min)
                        {
                            // The span width updates the running minimum and maximum: widths of
                            // 35, 20 and 50 end with nMin 20 and nMax 50.
                            var cnt = max - min;
                            if (nMin > cnt)
                            {
                                nMin = cnt;
                            }

                            if (nMax < cnt)
                            {
                                nMax = cnt;
                            }
                        }
                    }
                }
            }
            else if (currentSection == Section.PatternElement)
            {
                table = currentPatternElementData.PatternProject.TableTakeDownMain;
            }

            if (table == null)
            {
                return;
            }

            // The merge dictionary is a field, created once and then kept, so items from later
            // calls are added to the same dictionary.
            if (tempTableTakeDown4MergeOnly == null & only4TableMerge)
            {
                tempTableTakeDown4MergeOnly = new Dictionary<ushort, ITableItemRefTakeDownMain>();
            }

            // The per-item flag is reset for every child, including children that are not items
            // and get reported as ignored.
            foreach (XNode node1 in node.Nodes())
            {
                bool isNew = false;
                XElement item = (XElement)node1;
                if (item.Name.ToString().ToLowerInvariant() == "parametertablewazitem")
                {
                    ITableItemRefTakeDownMain? tableItem = null;
                    // In merge-only mode no lookup is done, so every item becomes a fresh entry
                    // and the project table is not touched.
                    if (!only4TableMerge)
                    {
                        foreach (XNode node2 in item.Nodes())
                        {
                            var subElement = (XElement)node2;
                            if (subElement.Name.ToString().ToLowerInvariant() == "itemid")
                            {
                                tableItem = table.FirstOrDefault((a) => a.Key.Key == Convert.ToUInt16(subElement.Value));
                                break;
                            }
                        }
                    }

                    // Merge-only mode always creates a new entry, even when an entry with the same
                    // id exists in the table.
                    if (tableItem == null || only4TableMerge)
                    {
                        tableItem = table.CreateItem();
                        isNew = true;
                    }

                    foreach (XNode node2 in item.Nodes())
                    {
                        var subElement = (XElement)node2;
                        switch (subElement.Name.ToString().ToLowerInvariant())
                        {
                            case "itemid": tableItem.Key = new Key16 { Key = Convert.ToUInt16(subElement.Value) }; break;
                            case "itemcolor":
                                {
                                    string[] parts = subElement.Value.Split(',');
                                    tableItem.ItemColor = new DataColor(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2]));
                                }
                                break;
                            // The signed 16-bit value is cast directly to the WMNType enum, so a
                            // number without a named member is still stored.
                            case "wmn": tableItem.MainNode.Type = (WMNType)Convert.ToInt16(subElement.Value); break;
                            case "wm": tableItem.MainNode.Value = Convert.ToUInt16(subElement.Value); break;
                            case "wmmin":
                                tableItem.MainNode.MinValue = Convert.ToUInt16(subElement.Value);
                                break;
                            case "wmmax":
                                tableItem.MainNode.MaxValue = Convert.ToUInt16(subElement.Value); break;
                            // The minimum needle count is always stored; in a Pattern-section
                            // update with at least one measured row, a non-zero value that differs
                            // from the measured smallest span is marked as changed by the user.
                            case "nmin":
                                tableItem.MainNode.MinNeedles = Convert.ToUInt16(subElement.Value);
                                if (bUpdateOnlyRun && nMax != 0 && nMin != int.MaxValue && currentSection == Section.Pattern)
                                {
                                    // Example: with nMin 20, a stored value of 20 or 0 leaves the
                                    // user flag untouched, while 18 sets it. Continue only skips
                                    // setting the flag, since the value was already assigned
                                    // above.
                                    if (tableItem.MainNode.MinNeedles == nMin && tableItem.MainNode.MinNeedles != 0)
                                    {
                                        continue;
                                    }

                                    if (tableItem.MainNode.MinNeedles == 0)
                                    {
                                        continue;
                                    }

                                    // The flag is only set here and never cleared, so an entry
                                    // keeps a flag that an earlier import set.
                                    tableItem.MainNode.IsMinNeedlesModifiedByUser = true;
                                }

                                break;
                            // Same rule as for the minimum, compared against the largest measured
                            // span: with nMax 50, a value of 50 or 0 is not flagged, while 60 is.
                            case "nmax":
                                tableItem.MainNode.MaxNeedles = Convert.ToUInt16(subElement.Value);
                                if (bUpdateOnlyRun && nMax != 0 && nMin != int.MaxValue && currentSection == Section.Pattern)
                                {
                                    if (tableItem.MainNode.MaxNeedles == nMax && tableItem.MainNode.MaxNeedles != 0)
                                    {
                                        continue;
                                    }

                                    if (tableItem.MainNode.MaxNeedles == 0)
                                    {
                                        continue;
                                    }

                                    tableItem.MainNode.IsMaxNeedlesModifiedByUser = true;
                                }

                                break;

                            case "wmi": tableItem.MainNode.Impulse = Convert.ToByte(subElement.Value); break;
                            case "wmturnback": tableItem.MainNode.TurnBack = Convert.ToUInt16(subElement.Value); break;
                            case "wmc": tableItem.MainNode.StopMotionControl = Convert.ToByte(subElement.Value); break;
                            case "wmplusc": tableItem.MainNode.BlockingControl = Convert.ToByte(subElement.Value); break;
                            case "wmkplusc": tableItem.MainNode.CombControl = Convert.ToByte(subElement.Value); break;
                            // As in the auxiliary reader, a flag of 0 leaves the type unchanged
                            // for the fallback after the loop.
                            case "direct": if (Convert.ToBoolean(Convert.ToByte(subElement.Value))) tableItem.ItemType = TableItemTakeDownMainType.Direct; break;
                            case "sintral": tableItem.IsInSetup = Convert.ToBoolean(Convert.ToByte(subElement.Value)); break;
                            case "favorite": tableItem.IsFavorite = Convert.ToBoolean(Convert.ToByte(subElement.Value)); break;

                            case "name":
                                // An existing non-empty description is kept unless it contains
                                // "gid:{", in which case it may be replaced by the imported name.
                                if (!isNew && !string.IsNullOrEmpty(tableItem.MainNode.Description) && !tableItem.MainNode.Description.Contains("gid:{"))
                                {
                                    continue;
                                }

                                // An empty name never overwrites a description, whether the entry
                                // is new or already existed.
                                if (subElement.Value != "")
                                {
                                    tableItem.MainNode.Description = subElement.Value;
                                }

                                break;

                            // "wmf" and "used" are accepted and discarded without a parse report.
                            case "wmf":
                                break;
                            case "used":
                                break;
                            default:
                                DebugShowParseErr(subElement, "Ignored");
                                break;
                        }
                    }

                    // A type still at zero after all children becomes Index, the same fallback as
                    // in the auxiliary take-down reader.
                    if (tableItem.ItemType == (TableItemTakeDownMainType)0 /* Undefined: no type read (other version's name for the unset value) */)
                    {
                        tableItem.ItemType = TableItemTakeDownMainType.Index;
                    }

                    if (isNew)
                    {
                        // Merge-only entries go into the dictionary keyed by item id instead of
                        // the table, so a later item with the same id replaces an earlier one. An
                        // item with no "itemid" child is stored under the new entry's default key.
                        if (!only4TableMerge)
                        {
                            table.AddOrReplace(tableItem);
                        }
                        else
                        {
                            tempTableTakeDown4MergeOnly[tableItem.Key.Key] = tableItem;
                        }
                    }
                }
                else
                {
                    // Non-item children are reported and skipped, and the remaining items are
                    // still read.
                    DebugShowParseErr(item, "Ignored");
                }
            }
        }
    }
}
