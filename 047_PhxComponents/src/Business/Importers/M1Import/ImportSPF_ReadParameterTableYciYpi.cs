/*
 * Copies parameter tables from an imported XML pattern description into the pattern project's
 * yarn-carrier (Yci), Ydi, cycle and Ypi tables. Each reader walks the element children of the
 * node it is given and finds or creates a table item from its ItemId. It sets item fields by child
 * element name and stores new or changed items back through ImportExtensionFuctions.AddOrReplace.
 * The target table follows currentSection: Pattern uses patternCollection's project, and for Yci
 * and Ypi a PatternElement section uses currentPatternElementData's project. Cycle items read
 * outside the Pattern section are merged into the pattern's own cycle table, and
 * lookupMapTableCycleModuleKey2PatternKey records how their keys were remapped. Unrecognised
 * elements go to DebugShowParseErr and are otherwise skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF 
    {
        #region m1 to xsd import functions

        /// <summary>
        /// Fills the Yci table of the current section from ParameterTableYciItem elements; each
        /// item holds per-yarn-carrier correction and speed values under MainNode.
        /// </summary>
        private void ReadParameterTableYciPattern(XElement node)
        {
            ITableRefYci refYci = null;
            // Any section other than Pattern or PatternElement leaves refYci null, and the method
            // returns without reading anything.
            if (this.currentSection == Section.Pattern)
                refYci = this.patternCollection.PatternProject.TableYci;
            else if (this.currentSection == Section.PatternElement)
                refYci = this.currentPatternElementData.PatternProject.TableYci;

            if (refYci == null)
                return;

            // The foreach casts every child node to XElement, so the node is expected to hold only
            // element children; a text or comment node would throw InvalidCastException.
            foreach (XElement item in node.Nodes())
            {
                if (((XElement)item).Name.ToString() == "ParameterTableYciItem")
                {
                    // tableItem stays null until ItemId is read, so ItemId must come before Index,
                    // ItemColor and ParameterTableYciChild in each item; otherwise those
                    // assignments throw.
                    ITableItemRefYci tableItem = null;
                    // yarnCarrierNumber keeps the carrier from the most recent Fdf element, and
                    // the value elements after it are applied to that carrier; values read before
                    // any Fdf use carrier 0.
                    byte yarnCarrierNumber = 0;
                    bool isValueFdfCommentUsed = false;
                    foreach (XElement childItem in ((XElement)item).Nodes())
                    {
                        String childName = ((XElement)childItem).Name.ToString();
                        if (childName == "ItemId")
                        {
                            // An ItemId already in the table reuses the stored item, so importing
                            // the same id twice updates that item instead of adding a second one.
                            var key16 = new Key16 { Key = Convert.ToUInt16(((XElement)childItem).Value) };
                            if (refYci.ContainsKey(key16))
                                tableItem = refYci[key16];
                            else
                            {
                                tableItem = refYci.CreateItem();
                                tableItem.Key = key16;
                            }
                        }
                        else if (childName == "Index")
                        {
                            UInt16 indexValues = Convert.ToUInt16(((XElement)childItem).Value);
                            // An Index of 0 marks a direct item; any other value, such as 3, makes
                            // it an Index item with YciIndex 3.
                            if (indexValues == 0)
                            {
                                tableItem.ItemType = TableItemYciType.Direct;
                            }
                            else
                            {
                                tableItem.ItemType = TableItemYciType.Index;
                                tableItem.YciIndex = indexValues;
                            }
                        }
                        else if (childName == "ItemColor")
                        {
                            // The colour text is a comma-separated R,G,B triple, for example
                            // "255,0,128" becomes DataColor(255, 0, 128); fewer than three parts
                            // or a part outside 0..255 throws.
                            String[] color = ((XElement)childItem).Value.Split(',');
                            tableItem.ItemColor = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
                        }
                        else if (childName == "ParameterTableYciChild")
                        {
                            // The child values form a flat sequence in which each Fdf starts a
                            // group, for example Fdf 3 followed by Ka 5 sets CorrectionValueLeft
                            // of carrier 3 to 5.
                            foreach (var valueItem in ((XElement)childItem).Nodes())
                            {
                                String valueType = ((XElement)valueItem).Name.ToString();
                                if (valueType == "Fdf")
                                {
                                    yarnCarrierNumber = Convert.ToByte(((XElement)valueItem).Value);
                                    isValueFdfCommentUsed = false;
                                    
                                    // Scans the existing carrier values so that a carrier already
                                    // present is not created again; the flag also records that it
                                    // was already there.
                                    foreach (var valFnYarnCarrier in tableItem.MainNode.Values)
                                    {
                                        if (valFnYarnCarrier.YarnCarrierNumber == yarnCarrierNumber)
                                        {
                                            isValueFdfCommentUsed = true;
                                            break;
                                        }
                                    }

                                    // Only a carrier that did not exist yet gets a new value
                                    // entry.
                                    if (!isValueFdfCommentUsed)
                                        tableItem.MainNode.CreateValue(yarnCarrierNumber);
                                }
                                else if (valueType == "Ka")
                                    tableItem.MainNode[yarnCarrierNumber].CorrectionValueLeft = Convert.ToInt16(((XElement)valueItem).Value);
                                else if (valueType == "Kb")
                                    tableItem.MainNode[yarnCarrierNumber].CorrectionValueRight = Convert.ToInt16(((XElement)valueItem).Value);
                                else if (valueType == "KIa")
                                    tableItem.MainNode[yarnCarrierNumber].IntarsiaCorrectionValueLeft = Convert.ToInt16(((XElement)valueItem).Value);
                                else if (valueType == "KIb")
                                    tableItem.MainNode[yarnCarrierNumber].IntarsiaCorrectionValueRight = Convert.ToInt16(((XElement)valueItem).Value);
                                else if (valueType == "Msec")
                                    tableItem.MainNode[yarnCarrierNumber].CarriageSpeed = Convert.ToUInt16(((XElement)valueItem).Value);
                                else if (valueType == "V")
                                    tableItem.MainNode[yarnCarrierNumber].CarriageSpeedReduction = Convert.ToByte(((XElement)valueItem).Value);
                                else if (valueType == "Comment")
                                {
                                    // A Comment is appended to the item's shared description, with
                                    // two leading spaces, only while the current carrier was newly
                                    // created here; comments for carriers that already existed are
                                    // not added again.
                                    if (!isValueFdfCommentUsed)
                                        tableItem.MainNode.Description += "  " + ((XElement)valueItem).Value;
                                }
                                else if (valueType == "InsertPos")
                                    tableItem.MainNode[yarnCarrierNumber].EngagingWidth = Convert.ToInt16(((XElement)valueItem).Value);
                                else if (valueType == "Height")
                                    tableItem.MainNode[yarnCarrierNumber].HeightOffset = Convert.ToSByte(((XElement)valueItem).Value);
                                else if (valueType == "Raised")
                                    tableItem.MainNode[yarnCarrierNumber].CorrectionValueRaised = Convert.ToSByte(((XElement)valueItem).Value);
                                else if (valueType == "Lowered")
                                    tableItem.MainNode[yarnCarrierNumber].CorrectionValueLowered = Convert.ToSByte(((XElement)valueItem).Value);
                                else if (valueType == "AdfMsec")
                                    tableItem.MainNode[yarnCarrierNumber].CarriageSpeedAutarkic = Convert.ToUInt16(((XElement)valueItem).Value);
                                else if (valueType == "AutomaticAdjust")
                                    tableItem.MainNode[yarnCarrierNumber].IsAutomaticAdjust = Convert.ToInt64(((XElement)valueItem).Value)!=0;
                            }
                        }
                        else
                        {
                            // Child elements with other names are reported and left out of the
                            // item.
                            DebugShowParseErr(childItem, "Ignored");
                        }
                    }
                    // Writes the filled item into the table under its key, which adds new items
                    // and replaces an existing entry with the same key.
                    ImportExtensionFuctions.AddOrReplace(refYci, tableItem);

                    tableItem = refYci[tableItem.Key];
                }
                else
                {
                    DebugShowParseErr(item, "Ignored");
                }
            }
        }

        /// <summary>
        /// Fills the pattern's Ydi table from ParameterTableYdiItem elements with left/right
        /// positions per track; comments are gathered per item and appended to its description
        /// unless ignoreCommentTxt is set.
        /// </summary>
        private void ReadParameterTableYdiPattern(XElement node, Boolean ignoreCommentTxt)
        {
            ITableRefYdi refYdi = null;
            // Only the Pattern section has a target table here; in every other section the method
            // returns at once.
            if (this.currentSection == Section.Pattern)
                refYdi = this.patternCollection.PatternProject.TableYdi;

            if (refYdi == null)
                return;

            // start for parsing Ydi table items
            foreach (XElement item in node.Nodes())
            {
                if (((XElement)item).Name.ToString() == "ParameterTableYdiItem")
                {
                    // As in the Yci reader, ItemId must precede the other children, because
                    // tableItem is null until then.
                    ITableItemRefYdi tableItem = null;
                    // Maps each distinct comment text to the sorted set of track numbers carrying
                    // it, so one text repeated on several tracks produces a single description
                    // entry.
                    Dictionary<String, SortedSet<Int32>> listOfComments = new Dictionary<String, SortedSet<Int32>>();

                    foreach (XElement childItem in ((XElement)item).Nodes())
                    {
                        String childName = ((XElement)childItem).Name.ToString();

                        if (childName == "ItemId")
                        {
                            var key16 = new Key16() { Key = Convert.ToUInt16(((XElement)childItem).Value) };
                            if (refYdi.ContainsKey(key16))
                                tableItem = refYdi[key16];
                            else
                            {
                                tableItem = refYdi.CreateItem();
                                tableItem.Key = key16;
                            }
                        }
                        else if (childName == "Index")
                        {
                            UInt16 indexValue = Convert.ToUInt16(((XElement)childItem).Value);
                            // Index 0 marks a plain Yd item; any other value makes it an Index
                            // item with that YdiIndex.
                            if (indexValue == 0)
                            {
                                tableItem.ItemType = TableItemYdiType.Yd;
                            }
                            else
                            {
                                tableItem.ItemType = TableItemYdiType.Index;
                                tableItem.YdiIndex = indexValue;
                            }

                        }
                        else if (childName == "ItemColor")
                        {
                            String[] color = ((XElement)childItem).Value.Split(',');
                            tableItem.ItemColor = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
                        }
                        else if (childName == "ParameterTableYdiChild")
                        {
                            // The current track starts at 0 for every ParameterTableYdiChild, so
                            // Left, Right or Comment elements before the first Track apply to
                            // track 0.
                            Byte trackNumber = 0;
                            foreach (XElement valueItem in ((XElement)childItem).Nodes())
                            {
                                String valueType = ((XElement)valueItem).Name.ToString();

                                if (valueType == "Track")
                                {
                                    trackNumber = Convert.ToByte(((XElement)valueItem).Value);
                                    // A Track element first clears both positions, so a track that
                                    // only lists Left ends with Right null instead of keeping an
                                    // earlier value.
                                    tableItem.MainNode[trackNumber].PositionLeft = null;
                                    tableItem.MainNode[trackNumber].PositionRight = null;
                                }
                                else if (valueType == "Left")
                                    tableItem.MainNode[trackNumber].PositionLeft = Convert.ToUInt16(((XElement)valueItem).Value);
                                else if (valueType == "Right")
                                    tableItem.MainNode[trackNumber].PositionRight = Convert.ToUInt16(((XElement)valueItem).Value);
                                else if (valueType == "Comment")
                                {
                                    // With ignoreCommentTxt set, comments are skipped and the
                                    // description stays unchanged.
                                    if (ignoreCommentTxt)
                                        continue;
                                    String comment = ((XElement)valueItem).Value.Trim();
                                    // Comments that are empty after trimming are not recorded.
                                    if (comment.Length <= 0)
                                        continue;
                                    if (!listOfComments.ContainsKey(comment))
                                        listOfComments[comment] = new SortedSet<Int32>();
                                    listOfComments[comment].Add(trackNumber);
                                }
                                else
                                {
                                    DebugShowParseErr(valueItem, "Ignored");
                                }
                            }
                        }
                        else
                        {
                            DebugShowParseErr(childItem, "Ignored");
                        }
                    }
                    {
                        // Orders the comment groups by their lowest track number, since the first
                        // element of a SortedSet is its minimum.
                        var sortedListOfComments =
                        from x in listOfComments
                        orderby x.Value.FirstOrDefault()
                        select x;

                        foreach (var cmm in sortedListOfComments.ToList())
                        {
                            // Each group becomes text such as "  [2;5] edge" for the comment
                            // "edge" on tracks 2 and 5: the tracks are joined with ';', the
                            // trailing ';' is trimmed, and the text follows.
                            string combinedTrackIntervall = "  [";
                            foreach (var numCmm in cmm.Value)
                                combinedTrackIntervall += numCmm.ToString() + ";";
                            combinedTrackIntervall = combinedTrackIntervall.TrimEnd(';') + "] " + cmm.Key;

                            tableItem.MainNode.Description += combinedTrackIntervall;
                        }
                    }
                    // Stores the item under its key, adding it or replacing the entry with the
                    // same key.
                    ImportExtensionFuctions.AddOrReplace(refYdi, tableItem);
                }
                else
                {
                    DebugShowParseErr(item, "Ignored");
                }
            }
        }

        /// <summary>
        /// Reads Cycle elements into the pattern's cycle table. In the Pattern section items are
        /// matched by ItemId and updated in place; in any other section each cycle is built as a
        /// new item and then merged with an equal pattern item or added under a free key.
        /// </summary>
        private void ReadParameterTableCyclesPattern(XElement node)
        {
            ITableRefCycle refCycle = null;
            // The pattern's own cycle table is the target in every section, so cycles from other
            // sections end up in the pattern table.
            refCycle = this.patternCollection.PatternProject.TableCycle;

            // Outside the Pattern section each call starts a new lookup map, which holds only the
            // key remappings made by this call.
            if (this.currentSection != Section.Pattern)
                this.lookupMapTableCycleModuleKey2PatternKey = new Dictionary<Key16, Key16>();

            foreach (var item in node.Nodes())
            {
                UInt16 subtype = 0;
                UInt16 type = 0;
                XElement xcycle = (XElement)item;
                // These three values are parsed with TryParse, and -1 stands for a missing or
                // unparsable entry.
                int moduleTableIndex = -1;
                int yFromLine = -1;
                int yToLine = -1;
                // Element names are compared in lower case, so "Cycle" and "cycle" are both
                // accepted.
                if (xcycle.Name.ToString().ToLowerInvariant() == "cycle")
                {
                    // Marks whether the item was created in this pass; only new items take their
                    // name from the XML and go through the add or merge step at the end.
                    Boolean newRefCycleCrated = false;
                    ITableItemRefCycle paramTableItem = null;
                    

                    // search for "ItemId" in table
                    if (this.currentSection == Section.Pattern)
                    {
                        // Looks ahead for the itemid child, so the existing item can be found
                        // before any of its fields are overwritten.
                        foreach (var subItem in xcycle.Nodes())
                        {
                            if (((XElement)subItem).Name.ToString().ToLowerInvariant() == "itemid")
                            {
                                UInt16 itemIdVal = Convert.ToUInt16(((XElement)subItem).Value);
                                paramTableItem = refCycle.FirstOrDefault(a => a.Key.Key == itemIdVal);
                                break;
                            }
                        }
                        // When the Pattern section has no item with that id, or there is no itemid
                        // at all, a new item is created.
                        if (paramTableItem == null)
                        {
                            // no related item found to itemId so create a new parameter table item
                            paramTableItem = refCycle.CreateItem();
                            newRefCycleCrated = true;
                        }
                    }
                    else
                    {
                        // Outside the Pattern section a new item is always created, and the
                        // decision whether it matches an existing one comes after all fields are
                        // read.
                        paramTableItem = refCycle.CreateItem();
                        newRefCycleCrated = true;
                    }
                    foreach (XElement childItem in ((XElement)item).Nodes())
                    {
                        String childName = ((XElement)childItem).Name.ToString().ToLowerInvariant();

                        if (childName == "m1tableindex")
                        {
                            if (!int.TryParse(((XElement)childItem).Value, out moduleTableIndex))
                            {
                                moduleTableIndex = -1;
                            }
                        }
                        else if (childName == "yfrom")
                        {
                            if (!int.TryParse(((XElement)childItem).Value, out yFromLine))
                            {
                                yFromLine = -1;
                            }
                        }
                        else if (childName == "yto")
                        {
                            if (!int.TryParse(((XElement)childItem).Value, out yToLine))
                            {
                                yToLine = -1;
                            }
                        }
                        else if (childName == "itemid")
                        {
                            Key16 key16 = new Data.Key16();
                            // If the id text does not parse as a Key16, the item keeps the key it
                            // already had.
                            if (Key16.TryParse(((XElement)childItem).Value, out key16))
                            {
                                paramTableItem.Key = key16;
                            }
                        }
                        else if (childName == "m1rsnumber")
                        {
                            // The m1rsnumber value picks the item type and RSIndex. For example 0
                            // is a switch with no RSIndex, 141 is Direct with RSIndex 0, 105 is a
                            // switch with RSIndex 5, and 1012 is a switch with RSIndex 12. Values
                            // 1..99 and the values 137 and 140 are counters named "#" plus the
                            // text. Values outside these ranges change nothing.
                            UInt32 value = Convert.ToUInt32(((XElement)childItem).Value);
                            if (value == 0)
                            {
                                paramTableItem.ItemType = TableItemCycleType.CycleSwitch;
                                paramTableItem.RSIndex = null;
                            }
                            else if (value == 141)
                            {
                                // is a standart direct
                                paramTableItem.ItemType = TableItemCycleType.Direct;
                                paramTableItem.RSIndex = 0;
                            }
                            else if (value >= 101 && value <= 100 + 19)
                            {
                                paramTableItem.ItemType = TableItemCycleType.CycleSwitch;
                                // The range check above limits the value to 101..119, so
                                // subtracting 100 gives RSIndex 1..19.
                                paramTableItem.RSIndex = (UInt16)(Convert.ToUInt16(((XElement)childItem).Value) - 100);
                            }
                            else if (value >= 1001 && value <= 1000 + 39)
                            {
                                paramTableItem.ItemType = TableItemCycleType.CycleSwitch;
                                // The range check limits the value to 1001..1039, so subtracting
                                // 1000 gives RSIndex 1..39.
                                paramTableItem.RSIndex = (UInt16)(Convert.ToUInt16(((XElement)childItem).Value) - 1000);
                            }
                            //Counters
                            else if (value <= 99)
                            {
                                paramTableItem.ItemType = TableItemCycleType.Counter;
                                paramTableItem.CounterName = "#" + ((XElement)childItem).Value;
                                paramTableItem.RSIndex = null;
                            }
                            else if (value == 137 || value == 140)
                            {
                                paramTableItem.ItemType = TableItemCycleType.Counter;
                                paramTableItem.CounterName = "#" + ((XElement)childItem).Value;
                                paramTableItem.RSIndex = 0;
                            }
                        }
                        else if (childName == "type")
                        {
                            // type and subtype are only recorded at this point and are applied
                            // after every child has been read, so their position in the XML does
                            // not matter.
                            type = Convert.ToUInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "subtype")
                        {
                            subtype = Convert.ToUInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "minloop")
                        {
                            paramTableItem.MinValue = Convert.ToUInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "maxloop")
                        {
                            paramTableItem.MaxValue = Convert.ToUInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "defaultloop")
                        {
                            // The default loop count becomes the item's main value; minloop and
                            // maxloop set its allowed range.
                            paramTableItem.MainNode.Value = Convert.ToUInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "color")
                        {
                            String[] color = ((XElement)childItem).Value.Split(',');
                            paramTableItem.ItemColor = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
                        }
                        else if (childName == "name")
                        {
                            // The name sets the description only on newly created items, so an
                            // existing item's description is kept.
                            if (newRefCycleCrated == true)
                            {
                                paramTableItem.MainNode.Description = ((XElement)childItem).Value;
                            }
                        }
                        else if (childName == "sizemodification")
                        {
                        }
                        else if (childName == "sizemodificationtext")
                        {
                        }
                        else
                        {
                            DebugShowParseErr(childItem, "Ignored");
                        }
                    }

                        // The cycle behaviour is chosen after reading. type 2 wins over any
                        // subtype, and subtypes 1, 2, 3, 4, 7, 15 to 17, 100 and 101 each have a
                        // fixed behaviour. An item whose behaviour is still Empty after these
                        // checks falls back to RowHeightCycle.
                        if(paramTableItem != null)
                        {
                            if (type == 2)
                            {
                                //type==2 means user feature endless loop or height counter etc..
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowHeightCycle;
                            }
                            else if (subtype == 1)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowSwitchableCycle;
                            }
                            else if (subtype == 3)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowIndividualSwitchableRow;
                            }
                            else if (subtype == 4)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowAlternativleySwitchableRow;
                            }
                            else if (subtype == 2)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowEndlessLoop;
                            }
                            else if (subtype == 15 || subtype == 16 || subtype == 17)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowHeightCycle;
                            }
                            else if (subtype == 100)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowHeightCycle;
                            }
                            else if (subtype == 101)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowHeightCycle;
                            }
                            else if (subtype == 7)
                            {
                                // Subtype 7 is the only case that sets the behaviour to Empty on
                                // purpose, and it comes before the fallback that would otherwise
                                // replace Empty.
                                paramTableItem.CycleBehavior = CycleBehaviorType.Empty;
                            }
                            else if (paramTableItem.CycleBehavior == CycleBehaviorType.Empty)
                            {
                                paramTableItem.CycleBehavior = CycleBehaviorType.RowHeightCycle;
                            }
                        }

                        {
                            // Existing items found in the Pattern section were edited directly in
                            // the table, so only newly created items are added or merged here.
                            if (newRefCycleCrated)
                            {
                                if (this.currentSection == Section.Pattern)
                                {
                                   // In the Pattern section the new item is stored under its own
                                   // key.
                                   ImportExtensionFuctions.AddOrReplace(refCycle, paramTableItem);
                                }
                                else
                                {
                                    ITableItemRefCycle foundItem = null;
                                    // First looks for a pattern item with the same key as the
                                    // module item.
                                    foundItem = refCycle.FirstOrDefault(a => a.Key.Key == paramTableItem.Key.Key);
                                    if (foundItem != null)
                                    {
                                        // That item only counts as the same cycle when type, kind,
                                        // behaviour, counter and RSIndex all match and RSIndex is
                                        // above 0; its loop default, minimum and maximum are then
                                        // updated from the module item.
                                        if (foundItem.ItemType == paramTableItem.ItemType && 
                                            foundItem.Kind == paramTableItem.Kind &&
                                            foundItem.CycleBehavior == paramTableItem.CycleBehavior &&
                                            foundItem.Counter == paramTableItem.Counter &&
                                            foundItem.RSIndex == paramTableItem.RSIndex &&
                                            foundItem.RSIndex > 0
                                            )
                                        {
                                            if (!(foundItem.MainNode.Value == paramTableItem.MainNode.Value &&
                                                foundItem.MinValue == paramTableItem.MinValue &&
                                                foundItem.MaxValue == paramTableItem.MaxValue))
                                            {
                                                foundItem.MainNode.Value = paramTableItem.MainNode.Value;
                                                foundItem.MinValue = paramTableItem.MinValue;
                                                foundItem.MaxValue = paramTableItem.MaxValue;
                                            }
                                        }
                                        else
                                        {
                                            // An item with the same key but other properties is
                                            // not used, and the search continues by content.
                                            foundItem = null;
                                        }
                                    }

                                    // Falls back to any pattern cycle that IsEqual reports as
                                    // equal, whatever its key.
                                    if (foundItem == null)
                                        foundItem = this.patternCollection.PatternProject.TableCycle.FirstOrDefault(a => a.IsEqual(paramTableItem));

                                    // The module key is mapped to the key of the matching pattern
                                    // item; if the module key is already mapped, the first mapping
                                    // is kept.
                                    if (foundItem != null)
                                    {
                                        // exist the same pattern in pattern.spf
                                        if (!this.lookupMapTableCycleModuleKey2PatternKey.ContainsKey(paramTableItem.Key))
                                            this.lookupMapTableCycleModuleKey2PatternKey.Add(paramTableItem.Key, foundItem.Key);
                                    }
                                    else
                                    {
                                        UInt16 itemKey;
                                        // The search for a free key starts at 60000 when
                                        // keyScopeLow is 0 or above 64000, and otherwise 500 above
                                        // it; for example keyScopeLow 1200 starts the search at
                                        // 1700.
                                        if (this.keyScopeLow > 64000 || this.keyScopeLow == 0)
                                            itemKey = 60000;
                                        else
                                            itemKey = (UInt16)(this.keyScopeLow + 500);

                                        // now iterate until we find the first gep
                                        for (UInt16 i = itemKey; i < UInt16.MaxValue; i++)
                                        {
                                            // Takes the first key from the start value upward that
                                            // is not yet in the table. The loop stops before
                                            // 65535, so if all keys up to 65534 are taken, the
                                            // item is not added and no mapping is recorded.
                                            if (!refCycle.ContainsKey((Key16)i))
                                            {
                                                Key16 newKey16 = (Key16)i;
                                                Key16 oldKey16 = paramTableItem.Key;
                                                // The item is re-keyed before it is stored, and the
                                                // old module key is mapped to the new key so later
                                                // lookups can translate it.
                                                paramTableItem.Key = newKey16;
                                                ImportExtensionFuctions.AddOrReplace(refCycle, paramTableItem);

                                                if(!this.lookupMapTableCycleModuleKey2PatternKey.ContainsKey(oldKey16))
                                                    this.lookupMapTableCycleModuleKey2PatternKey.Add(oldKey16, newKey16);

                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                 }
                }
                else if (xcycle.Name.ToString().ToLowerInvariant() != "duplicate_cycle" &&
                    xcycle.Name.ToString().ToLowerInvariant() != "column_cycle")
                {
                    // unknown or not relevant part for NVR Import
                    DebugShowParseErr(xcycle, "Ignored");
                }
            }
        }

        /// <summary>
        /// Fills the Ypi table of the current section from ParameterTableYpiItem elements with
        /// engaging widths and height offsets. Items are matched by ItemId, and only newly created
        /// items are added to the table.
        /// </summary>
        private void ReadParameterTableYpiPattern(XElement node)
        {
            ITableRefYpi refYpi = null;
            // As in the Yci reader, sections other than Pattern and PatternElement give no table,
            // and the method returns.
            if (this.currentSection == Section.Pattern)
                refYpi = this.patternCollection.PatternProject.TableYpi;
            else if (this.currentSection == Section.PatternElement)
                refYpi = this.currentPatternElementData.PatternProject.TableYpi;

            if (refYpi == null)
                return;

            foreach (var item in node.Nodes())
            {
                var xypi = (XElement)item;
                Boolean newYpiCreated = false;
                if (xypi.Name.ToString().ToLowerInvariant() == "parametertableypiitem")
                {
                    ITableItemRefYpi paramTableItem = null;
        
                    // search for "ItemId" in table

                    foreach (var subItem in xypi.Nodes())
                    {
                        var xysub = (XElement)subItem;
                        if (xysub.Name.ToString().ToLowerInvariant() == "itemid")
                        {
                            UInt16 itemIdVal = Convert.ToUInt16(((XElement)subItem).Value);
                            paramTableItem = refYpi.FirstOrDefault(a => a.Key.Key == itemIdVal);
                            break;
                        }
                    }

                    // When no item has that id, or the element has no itemid, a new item is
                    // created and marked for adding at the end.
                    if (paramTableItem == null)
                    {
                        // no related item found to itemId so create a new parameter table item
                        paramTableItem = refYpi.CreateItem();
                        newYpiCreated = true;
                    }

                    foreach (XElement childItem in xypi.Nodes())
                    {
                       
                        var xychild = (XElement)childItem;
                        String childName = xychild.Name.ToString().ToLowerInvariant();

                        if (childName == "itemid")
                        {
                            // For an item that was found by id this sets the same key again; for a
                            // new item it sets the key it will be stored under.
                            paramTableItem.Key = new Key16() { Key = Convert.ToUInt16(((XElement)childItem).Value) };
                        }
                        else if (childName == "ypiindex")
                        {
                            paramTableItem.YpiIndex = Convert.ToUInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "itemcolor")
                        {
                            String[] color = ((XElement)childItem).Value.Split(',');
                            paramTableItem.ItemColor = new DataColor(Convert.ToByte(color[0]), Convert.ToByte(color[1]), Convert.ToByte(color[2]));
                        }
                        else if (childName == "name")
                        {
                            // The name is only applied to new items, so a description already in
                            // the table is kept.
                            if (newYpiCreated == true)
                            {
                                paramTableItem.MainNode.Description = ((XElement)childItem).Value;
                            }
                        }
                        else if (childName == "engagingwidthleft")
                        {
                            paramTableItem.MainNode.EngagingWidthLeft = Convert.ToInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "engagingwidthright")
                        {
                            paramTableItem.MainNode.EngagingWidthRight = Convert.ToInt16(((XElement)childItem).Value);
                        }
                        else if (childName == "heightleft")
                        {
                            paramTableItem.MainNode.HeightOffsetToLeft = Convert.ToSByte(((XElement)childItem).Value);
                        }
                        else if (childName == "heightright")
                        {
                            paramTableItem.MainNode.HeightOffsetToRight = Convert.ToSByte(((XElement)childItem).Value);
                        }
                        else if (childName == "sintral")
                        {
                            // The flag text is read as a byte and any nonzero value counts as
                            // true, for example "2" gives true; text outside 0..255 throws.
                            paramTableItem.IsInSetup = Convert.ToBoolean(Convert.ToByte(((XElement)childItem).Value));
                        }
                        else if (childName == "favorite")
                        {
                            paramTableItem.IsFavorite = Convert.ToBoolean(Convert.ToByte(((XElement)childItem).Value));
                        }
                        else if (childName == "used")
                        {
                            // not used
                        }
                        else
                        {
                            DebugShowParseErr(childItem, "Ignored");
                        }
                    }
                    // An item found in the table was edited directly, so only an item created in
                    // this pass is stored.
                    if (newYpiCreated == true)
                    {
                        ImportExtensionFuctions.AddOrReplace(refYpi, paramTableItem);
                    }
                }
                else
                {
                    // Children of the table node that are not ParameterTableYpiItem elements are
                    // reported and skipped.
                    DebugShowParseErr(xypi, "Ignored");
                }
            }
        }
        #endregion
    }
}
