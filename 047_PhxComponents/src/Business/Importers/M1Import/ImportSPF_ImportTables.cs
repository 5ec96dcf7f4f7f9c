/*
 * Reads table sections of the import XML into the pattern collection: form-mark and form-piece
 * items for the first single pattern, column cycles for the project table or for knitting-element
 * metadata, and source-to-destination assignments that copy fields between take-down rows. Each
 * reader walks child elements by name, fills an item its table creates, and reports unknown names
 * through DebugShowParseErr. All of them depend on instance state: patternCollection holds the
 * targets and currentSection decides what is written. Column cycles also use currentStateData,
 * fabricType and currentElementImportMetaData. The two merge methods change nothing unless
 * TableTakeDownMain and tempTableTakeDown4MergeOnly already hold the keys they name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
// using M1_Enums; (M1_Enums is a class of this namespace, named in full below)
namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        #region Import Table Form Marks
        
        /// <summary>
        /// Fills the form-marks table of the first single pattern of the first order, and only
        /// while currentSection is Pattern. In any other section, or when there is no order or
        /// single pattern, it returns without reading. Each FormMarksTableItem child becomes one
        /// new item, which is passed to AddOrReplaceRef after all of its sub-elements are read.
        /// Children with any other name are skipped without a message.
        /// </summary>
        private void ReadTableFormMarks(XElement node)
        {
            var eSinglePatternData = patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault();
            if (eSinglePatternData is null)
                return;

            ITableRefFormMarks tableRefFormMarks = null;
            if (currentSection == Section.Pattern)
            {
                // The explicit cast throws InvalidCastException if the single pattern does not
                // implement IFormDataTablePresenter; the null-conditional only covers a missing
                // order or pattern.
                tableRefFormMarks = ((IFormDataTablePresenter)patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault())?.TableFormMarks;
            }
            if (tableRefFormMarks == null)
                return;

            foreach (XElement nd in node.Nodes())
            {
                if (nd.Name.ToString() == "FormMarksTableItem")
                {
                    var item = tableRefFormMarks.CreateItem();

                    foreach (XElement elt in nd.Nodes())
                    {
                        var elementNodeName = elt.Name.ToString();

                        switch (elementNodeName)
                        {
                            case "itemId":
                                // Convert.ToUInt16 throws on text that is not a whole number from
                                // 0 to 65535, and that ends the whole read, because no TryParse
                                // guards it.
                                var itemId = new Key16 { Key = Convert.ToUInt16(elt.Value) };
                                item.Key = itemId;
                                break;
                            case "itemColor":
                                // The color text must have at least three comma-separated parts,
                                // each 0 to 255, which go to DataColor in order, for example
                                // "255,128,0". Fewer parts throw IndexOutOfRangeException, and
                                // extra parts are ignored.
                                var sv = elt.Value.Split(',');
                                item.ItemColor = new DataColor(Convert.ToByte(sv[0]), Convert.ToByte(sv[1]), Convert.ToByte(sv[2]));
                                break;
                            case "ZIndex":
                                item.ZIndex = Convert.ToUInt16(elt.Value);
                                break;
                            case "Anchor":
                                // Enum.TryParse accepts a member name or a numeric string; when it
                                // fails, Anchor keeps the value CreateItem gave it.
                                if (!Enum.TryParse<ShapeSideAnchor>(elt.Value, out ShapeSideAnchor isa))
                                    break;
                                item.Anchor = isa;
                                break;
                            case "OffsetX":
                                // Offsets are signed 16-bit, so text outside -32768 to 32767
                                // throws.
                                item.OffsetX = Convert.ToInt16(elt.Value);
                                break;
                            case "OffsetY":
                                item.OffsetY = Convert.ToInt16(elt.Value);
                                break;
                            case "FormMarkKnittingElement":
                                {
                                    var uKeKeyOrId = default(UnionKeKeyOrId);
                                    // Text that is not a GUID leaves KnittingElement unset. The
                                    // inner break only leaves the switch, so the remaining
                                    // sub-elements are still read.
                                    if (!ParseModuleKeKey(elt, out uKeKeyOrId))
                                        break;
                                    item.KnittingElement = uKeKeyOrId;
                                }
                                break;

                            case "FormMarkPatternElement":
                                {
                                    var uKeyOrId = default(UnionKeyOrId);
                                    // Same handling as above but through ParseModuleKey, which
                                    // also accepts a key attribute of 0 as a key.
                                    if (!ParseModuleKey(elt, out uKeyOrId))
                                        break;
                                    item.PatternElement = uKeyOrId;
                                }
                                break;
                            default:
                                // An unknown sub-element is reported but does not stop the item
                                // from being added.
                                DebugShowParseErr(elt, "Ignored");
                                break;
                        }
                    }
                    // The item is added even when itemId was missing; its key is then whatever
                    // CreateItem set.
                    tableRefFormMarks.AddOrReplaceRef(item);
                }
            }
        }
        #endregion import marks 

        #region TableFormPieceImport
        /// <summary>
        /// Uses the same guards and walk as ReadTableFormMarks, but for FormPieceTableItem entries
        /// of the form-piece table, which carry only an id and a color.
        /// </summary>
        private void ReadTableFormPiece(XElement node)
        {
            var eSinglePatternData = patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault();
            if (eSinglePatternData is null)
                return;

            ITableRefFormPiece tabRefFromPiece = null;

            if (currentSection == Section.Pattern)
            {
                tabRefFromPiece = ((IFormDataTablePresenter)patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault())?.TableFormPiece;
            }

            if (tabRefFromPiece == null)
                return;

            foreach (XElement nd in node.Nodes())
            {
                if (nd.Name.ToString() == "FormPieceTableItem")
                {
                    var item = tabRefFromPiece.CreateItem();

                    foreach (XElement elt in nd.Nodes())
                    {
                        var elementNodeName = elt.Name.ToString();
                        switch (elementNodeName)
                        {
                            case "itemId":
                                var itemId = new Key16 { Key = Convert.ToUInt16(elt.Value) };
                                item.Key = itemId;
                                // The name is built from the key's ToString. CaFormPiece takes the
                                // key as a byte only when it fits: itemId 12 sets CaFormPiece to
                                // 12, while itemId 300 still sets key and name but leaves
                                // CaFormPiece at its created value.
                                item.Name = "Shape_" + itemId.ToString();
                                if (itemId.Key <= 255)
                                    item.CaFormPiece = (byte)itemId.Key;
                                break;
                            case "itemColor":
                                var sv = elt.Value.Split(',');
                                item.ItemColor = new DataColor(Convert.ToByte(sv[0]), Convert.ToByte(sv[1]), Convert.ToByte(sv[2]));
                                break;

                            default:
                                DebugShowParseErr(elt, "Ignored");
                                break;
                        }
                    }
                    tabRefFromPiece.AddOrReplaceRef(item);
                }
            }
        }
        #endregion import shape
        #region TableTakeDownImportMergeWaZIntoBaZ
        /// <summary>
        /// Reads Waz_SrcRow and Baz_SrcRow entries, which are handled the same way, and returns one
        /// (source key, chosen destination key) pair per row. Among a row's destination children,
        /// the one with the highest countInPattern wins. Ties go to the higher countInKEs, and any
        /// remaining tie goes to the lower itemId. A row is dropped when its source or chosen key
        /// equals Key16.Empty.Key, so a row without destinations yields no pair.
        /// </summary>
        private List<Tuple<Key16,Key16>> ParseTableWazBazAssignment(XElement node)
        {
            var result = new List<Tuple<Key16, Key16>>();
            foreach (XElement nd in node.Nodes())
            {
                var nodeName = nd.Name.ToString();
                if (nodeName == "Waz_SrcRow" || nodeName == "Baz_SrcRow")
                {
                    Key16 mainKey = Key16.Empty;
                    Key16 mergedKey = Key16.Empty;
                    // Starting both counts at -1 makes the first destination win at once, because
                    // a missing count reads as 0.
                    int bestPatternCnt = -1;
                    int bestKeCnt = -1;
                    foreach (XElement elt in nd.Nodes())
                    {
                        var subNodeName = elt.Name.ToString();
                        switch (subNodeName)
                        {
                            case "itemId":
                                mainKey = new Key16 { Key = Convert.ToUInt16(elt.Value) };
                                break;
                            case "Waz_DestRow":
                            case "Baz_DestRow":
                                {// read merge info:
                                    // A destination without an itemId competes with the value 0.
                                    ushort mergedValue = 0;
                                    int patCnt = 0;
                                    int keCnt = 0;
                                    foreach (XElement detail in elt.Nodes())
                                    {
                                        var detailName = detail.Name.ToString();
                                        switch (detailName)
                                        {
                                            case "itemId":
                                                mergedValue = Convert.ToUInt16(detail.Value);
                                                break;
                                            case "countInPattern":
                                                patCnt = Convert.ToInt32(detail.Value);
                                                break;
                                            case "countInKEs":
                                                keCnt = Convert.ToInt32(detail.Value);
                                                break;
                                            default:
                                                DebugShowParseErr(nd, "Ignored");
                                                break;
                                        }
                                    }
                                    // Example: destinations (id 7, pattern 3, KEs 1), then (4, 3,
                                    // 2), then (2, 3, 2). Id 7 is picked first. It is replaced by
                                    // 4 because 2 KEs beat 1, then by 2 because both counts tie
                                    // and 2 is lower than 4.
                                    if (patCnt > bestPatternCnt)
                                    {
                                        mergedKey = new Key16 { Key = Convert.ToUInt16(mergedValue) };
                                        bestPatternCnt = patCnt;
                                        bestKeCnt = keCnt;
                                    }
                                    else if (patCnt == bestPatternCnt && keCnt > bestKeCnt)
                                    {
                                        mergedKey = new Key16 { Key = Convert.ToUInt16(mergedValue) };
                                        bestKeCnt = keCnt;
                                    }
                                    else if (patCnt == bestPatternCnt && keCnt == bestKeCnt && mergedKey.Key > mergedValue)
                                    {
                                        mergedKey = new Key16 { Key = Convert.ToUInt16(mergedValue) };
                                    }
                                    // Ends this case once the destination has been scored; the
                                    // next destination is compared against the updated best.
                                    break;
                                }
                            default:
                                DebugShowParseErr(nd, "Ignored");
                                break;
                        }
                    }
                    // Non-numeric or out-of-range itemId text throws earlier in Convert.ToUInt16
                    // instead of being filtered here.
                    if (mainKey.Key != Key16.Empty.Key && mergedKey.Key != Key16.Empty.Key)
                    {
                        result.Add(Tuple.Create(mainKey, mergedKey));
                    }
                }
                else DebugShowParseErr(nd, "Ignored");
            }
            return result;
        }
        /// <summary>
        /// For each parsed pair, copies WMFIndex, BeltAction, BeltWbValue and BeltRelieveValue from
        /// the temporary row onto the main take-down row. The main row is looked up by the source
        /// Key16, the temporary row by the destination's raw key. The temporary description is
        /// appended after the main one. Pairs missing from either table are skipped without a
        /// message, and running the method twice on the same node appends the description twice.
        /// </summary>
        internal void TableMergeBazIntoWaz(XElement node)
        {
            var mergedWazBaz = ParseTableWazBazAssignment(node);
            var main = patternCollection.PatternProject.TableTakeDownMain;
            foreach (var keyPair in mergedWazBaz)
            {
                if (main.ContainsKey(keyPair.Item1) && tempTableTakeDown4MergeOnly.ContainsKey(keyPair.Item2.Key))
                {
                    var item1 = main[keyPair.Item1];
                    var item2 = tempTableTakeDown4MergeOnly[keyPair.Item2.Key];
                    item1.WMFIndex = item2.WMFIndex;
                    item1.MainNode.BeltAction = item2.MainNode.BeltAction;
                    item1.MainNode.BeltWbValue = item2.MainNode.BeltWbValue;
                    item1.MainNode.BeltRelieveValue = item2.MainNode.BeltRelieveValue;
                    item1.MainNode.Description = item1.MainNode.Description + " + " + item2.MainNode.Description;
                }
            }
        }
        /// <summary>
        /// Follows the same lookup rules as TableMergeBazIntoWaz but copies a different field set
        /// onto the main row: type, value and its bounds, needle limits with their user-modified
        /// flags, impulse, turn-back, and the three control settings.
        /// </summary>
        internal void TableMergeWazIntoBaz(XElement node)
        {
            var mergedWazBaz = ParseTableWazBazAssignment(node);
            var main = patternCollection.PatternProject.TableTakeDownMain;
            foreach (var keyPair in mergedWazBaz)
            {
                if (main.ContainsKey(keyPair.Item1) && tempTableTakeDown4MergeOnly.ContainsKey(keyPair.Item2.Key))
                {
                    var item1 = main[keyPair.Item1];
                    var item2 = tempTableTakeDown4MergeOnly[keyPair.Item2.Key];
                    item1.MainNode.Type = item2.MainNode.Type;
                    item1.MainNode.Value = item2.MainNode.Value;
                    item1.MainNode.MinValue = item2.MainNode.MinValue;
                    item1.MainNode.MaxValue = item2.MainNode.MaxValue;
                    item1.MainNode.MinNeedles = item2.MainNode.MinNeedles;
                    item1.MainNode.IsMinNeedlesModifiedByUser = item2.MainNode.IsMinNeedlesModifiedByUser;
                    item1.MainNode.MaxNeedles = item2.MainNode.MaxNeedles;
                    item1.MainNode.IsMaxNeedlesModifiedByUser = item2.MainNode.IsMaxNeedlesModifiedByUser;
                    item1.MainNode.Impulse = item2.MainNode.Impulse;
                    item1.MainNode.TurnBack = item2.MainNode.TurnBack;
                    item1.MainNode.StopMotionControl = item2.MainNode.StopMotionControl;
                    item1.MainNode.BlockingControl = item2.MainNode.BlockingControl;
                    item1.MainNode.CombControl = item2.MainNode.CombControl;
                    // Here the temporary description comes first, the reverse of
                    // TableMergeBazIntoWaz: a main "A" and a temporary "B" become "B + A".
                    item1.MainNode.Description = item2.MainNode.Description + " + " + item1.MainNode.Description;
                }
            }
        }
        #endregion merge TBD
        #region ParameterTableColumnCyclesPattern
        /// <summary>
        /// Reads column_cycle entries, comparing element names case-insensitively. In the Pattern
        /// section a new cycle is added to the project's TableColumnCycle table. In the
        /// KnittingElement section a new cycle is recorded in currentElementImportMetaData. The
        /// node is read only in the Pattern section or when isKw holds; otherwise it is ignored.
        /// With onlyUpdate in the Pattern section, each cycle's key is also appended to the
        /// ColumnCycles data of the columns from yFrom to yTo.
        /// </summary>
        private void ReadParameterTableColumnCyclesPattern(XElement node, bool onlyUpdate)
        {
            var patternTable = patternCollection.PatternProject.TableColumnCycle;

            bool isKw = false;
            var eMod = currentStateData as IModuleStateData;
            if (eMod != null && fabricType == FabricType.Kw)
            {
                // isKw holds only for a Kw fabric whose current state is module data of type
                // PlatinAndPlates. The cast throws if that module does not implement
                // IRegionizedModuleData.
                isKw = ((IRegionizedModuleData)eMod.Module).ModuleType == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.PlatinAndPlates;
            }

            if (currentSection == Section.Pattern || isKw) // else for knitting elements the column cycles are modified 
            {
                foreach (var node2 in node.Nodes())
                {

                    ushort m1ColumnCycleType = 0;
                    ushort m1ColumnCycleTypeHelper = 0;
                    XElement cycle = (XElement)node2;

                    // These stay -1 unless parsed, and -1 later blocks both the metadata entry and
                    // the column update.
                    int keyCounter = -1;
                    int aktYFrom = -1;
                    int aktYTo = -1;

                    if (cycle.Name.ToString().ToLowerInvariant() != "column_cycle")
                        continue;

                    bool isNewCycle = false;

                    ITableItemRefColumnCycle fragment = null;
                    // The first pass looks only at itemid, so that in the Pattern section an
                    // existing table entry with the same key can be reused. Outside the Pattern
                    // section the pass stops at itemid without a lookup, so every cycle there gets
                    // a new item.
                    foreach (XElement node3 in cycle.Nodes())
                    {
                        if (node3.Name.ToString().ToLowerInvariant() == "itemid")
                        {
                            if (currentSection != Section.Pattern)
                                break;

                            var id = Convert.ToUInt16(node3.Value);

                            // search a already existing fragment  
                            fragment = patternTable.FirstOrDefault(a => a.Key.Key == id);
                            break;
                        }
                    }

                    // create a new fragment
                    if (fragment == null)
                    {
                        // isNewCycle later allows the name and size modification text to be set,
                        // and it decides whether the item goes to the table or to the metadata.
                        fragment = patternTable.CreateItem();
                        isNewCycle = true;
                    }

                    // The second pass reads every field into the reused or new item. Convert-based
                    // fields throw on bad text, while the TryParse-based ones fall back to -1 or
                    // are skipped.
                    foreach (XElement node3 in cycle.Nodes())
                    {
                        var nodeName = node3.Name.ToString().ToLowerInvariant();
                        switch (nodeName)
                        {
                            case "m1tableindex":
                                if (!Int32.TryParse(node3.Value, out keyCounter))
                                    keyCounter = -1;
                                break;
                            case "yfrom":
                                if (!Int32.TryParse(node3.Value, out aktYFrom))
                                    aktYFrom = -1;
                                break;

                            case "yto":
                                if (!Int32.TryParse(node3.Value, out aktYTo))
                                    aktYTo = -1;
                                break;
                            case "itemid":
                                {
                                    var kId = default(Key16);
                                    if (!Key16.TryParse(node3.Value, out kId))
                                        break;
                                    // In the Kw case a parsed id is replaced by key 0; an id that
                                    // fails Key16.TryParse leaves the key unchanged either way.
                                    if (!isKw)
                                    {
                                        fragment.Key = kId;
                                    }
                                    else
                                    {
                                        fragment.Key = new Key16(0);
                                    }
                                }
                                break;
                            case "m1rsnumber":
                                {
                                    // Maps the rs number to an item type and RSIndex. 0 gives
                                    // CycleSwitch with no index, and 141 gives Direct with index
                                    // 0. 1 to 99 gives a Counter named "#" plus the raw text, so
                                    // "07" becomes "#07". 101 to 119 gives CycleSwitch with rs
                                    // minus 100 (105 gives 5), and 1001 to 1039 gives rs minus
                                    // 1000 (1012 gives 12). 137 and 140 give a Counter with index
                                    // 0. Any other number leaves type and index unchanged. 0 must
                                    // be tested before the rs <= 99 branch, which would otherwise
                                    // catch it.
                                    var rs = Convert.ToUInt32(node3.Value);
                                    if (rs == 0)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.CycleSwitch;
                                        fragment.RSIndex = null;
                                    }
                                    else if (rs == 141)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.Direct;
                                        fragment.RSIndex = 0;
                                    }
                                    else if (rs <= 99)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.Counter;
                                        fragment.CounterName = "#" + node3.Value;
                                        fragment.RSIndex = null;
                                    }
                                    else if (rs >= 101 && rs <= 119)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.CycleSwitch;
                                        ushort m1 = Convert.ToUInt16(node3.Value);
                                        fragment.RSIndex = (ushort)(m1 - 100);
                                    }
                                    else if (rs >= 1001 && rs <= 1039)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.CycleSwitch;
                                        ushort m1 = Convert.ToUInt16(node3.Value);
                                        fragment.RSIndex = (ushort)(m1 - 1000);
                                    }
                                    else if (rs == 140)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.Counter;
                                        fragment.CounterName = "#" + node3.Value;
                                        fragment.RSIndex = 0;
                                    }
                                    else if (rs == 137)
                                    {
                                        fragment.ItemType = TableItemColumnCycleType.Counter;
                                        fragment.CounterName = "#" + node3.Value;
                                        fragment.RSIndex = 0;
                                    }
                                    break;
                                }
                            case "type":
                                m1ColumnCycleTypeHelper = Convert.ToUInt16(node3.Value);
                                break;
                            case "subtype":
                                // The subtype drives CycleBehavior below and, for knitting
                                // elements, the rapport subtype in the metadata.
                                m1ColumnCycleType = Convert.ToUInt16(node3.Value);
                                break;
                            case "minloop":
                                fragment.MinValue = Convert.ToUInt16(node3.Value);
                                break;
                            case "maxloop":
                                fragment.MaxValue = Convert.ToUInt16(node3.Value);
                                break;
                            case "defaultloop":
                                fragment.MainNode.Value = Convert.ToUInt16(node3.Value);
                                break;
                            case "color":
                                var sv = node3.Value.Split(',');
                                fragment.ItemColor = new DataColor(Convert.ToByte(sv[0]), Convert.ToByte(sv[1]), Convert.ToByte(sv[2]));
                                break;
                            case "name":
                                // Name and size modification text apply only to new cycles, so a
                                // reused Pattern entry keeps its existing description.
                                if (isNewCycle)
                                {
                                    fragment.MainNode.Description = node3.Value;
                                }
                                break;
                            case "sizemodification":
                            case "sizemodificationtext":
                                if (isNewCycle)
                                {
                                    fragment.MainNode.SizeModificationText = node3.Value;
                                    fragment.MainNode.SizeModificationText = fragment.MainNode.SizeModificationText.Trim();
                                }
                                break;
                            default:
                                DebugShowParseErr(node3, "Ignored");
                                break;
                        }
                    }
                    if (fragment != null)
                    {
                        // Subtypes 15, 16 and 17 select RepeatablePiece, MiddlePiece and
                        // RepetitionPiece. Any other subtype, including 0 when subtype is missing,
                        // falls back to RepeatablePiece.
                        if (m1ColumnCycleType == 15)
                            fragment.CycleBehavior = ColumnCycleBehaviorType.RepeatablePiece;
                        else if (m1ColumnCycleType == 16)
                            fragment.CycleBehavior = ColumnCycleBehaviorType.MiddlePiece;
                        else if (m1ColumnCycleType == 17)
                            fragment.CycleBehavior = ColumnCycleBehaviorType.RepetitionPiece;
                        else
                            fragment.CycleBehavior = ColumnCycleBehaviorType.RepeatablePiece;
                    }

                    // Kw fragments are added later 
                    if (isNewCycle)
                    {
                        // A knitting-element cycle is recorded only with a non-negative
                        // m1tableindex and a range whose end is not below its start; yFrom 4 with
                        // yTo 2 stores nothing.
                        if (currentSection == Section.KnittingElement && keyCounter >= 0 && aktYFrom >= 0 && aktYTo >= aktYFrom)
                        {
                            var metadataEntry = new ImportedKnittingElementMetaData.AdditionalM1CycleData()
                            {
                                m1YFrom = aktYFrom,
                                m1YTo = aktYTo,
                                m1RaportSubType = M1_Enums.M3_MDV_RapportSubtype.Rapport,
                            };
                            // The subtype replaces the default Rapport only when its value is a
                            // defined member of M3_MDV_RapportSubtype.
                            if (Enum.IsDefined(typeof(M1_Enums.M3_MDV_RapportSubtype), (int)m1ColumnCycleType))
                                metadataEntry.m1RaportSubType = (M1_Enums.M3_MDV_RapportSubtype)m1ColumnCycleType;

                            // Removing first means a later cycle with the same m1tableindex
                            // replaces the earlier entry.
                            currentElementImportMetaData.columnCycles.Remove(keyCounter);
                            currentElementImportMetaData.columnCycles.Add(keyCounter, (fragment, toSave: metadataEntry));
                        }
                        if (currentSection == Section.Pattern)
                        {
                            patternTable.AddOrReplace(fragment); // only add to the table, Kw updates the column data later 
                        }
                    }

                    // update the columns of the pattern with the imported column cycle
                    if (onlyUpdate && currentSection == Section.Pattern)
                    {
                        // Needs a non-zero key and both bounds parsed. When yTo is below yFrom the
                        // loop below never runs.
                        if (fragment.Key.Key != 0 && aktYFrom >= 0 && aktYTo >= 0)
                        {
                            var iModData = currentStateData as ISinglePatternStateDataBase;
                            if (iModData != null)
                            {
                                // The loop also stops before NrOfNeedles, so yFrom 3 and yTo 10
                                // with 6 needles updates columns 3 to 5. Nothing checks whether
                                // the key is already in a column's list, so importing the same
                                // cycle again adds it again.
                                for (int atY = aktYFrom; (atY <= aktYTo) && atY < iModData.NrOfNeedles; atY++)
                                {
                                    var column = iModData.GetColumnByIndex(atY);
                                    if (column != null)
                                    {
                                        // The column's cycle list is taken in writeable form,
                                        // extended, and stored back on the column through Set.
                                        var cycleIdList = column.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles).GetWriteable();
                                        cycleIdList.Add(fragment.Key);
                                        column.Set(ControlDataKind.ColumnCycles, cycleIdList);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        #endregion import colcycles
        #region Tools

        /// <summary>
        /// Returns false only when the text, after stripping braces and whitespace, is not a GUID.
        /// A text shorter than 36 characters is parsed as it stands. A
        /// positive key attribute takes priority over the GUID. The knittingTechnology attribute is
        /// attached only when it is present and parses.
        /// </summary>
        private bool ParseModuleKeKey(XElement element, out UnionKeKeyOrId k)
        {
            Guid guid;
            // Braces and whitespace are trimmed from both ends, and only the first 36 characters
            // are tried as a GUID, so text after a 36-character GUID is ignored.
            var text = element.Value.Trim("{} \t\r\n".ToCharArray());
            if (Guid.TryParse(text.Substring(0, Math.Min(36, text.Length)), out guid))
            {
                int idInt = -1;
                if (element.Attribute("key") != null)
                    Int32.TryParse(element.Attribute("key").Value, out idInt);
                int intKnittingTechnology = -1;
                if (element.Attribute("knittingTechnology") != null)
                    Int32.TryParse(element.Attribute("knittingTechnology").Value, out intKnittingTechnology);
                if (idInt <= 0)
                {
                    // An empty GUID never gets a technology attached, even when one was given.
                    if (guid == Guid.Empty || intKnittingTechnology == -1)
                    {
                        k = new UnionKeKeyOrId(guid);
                    }
                    else
                    {
                        k = new UnionKeKeyOrId(guid, (KnittingTechnology)intKnittingTechnology);
                    }
                }
                else
                {
                    if (intKnittingTechnology == -1)
                    {
                        // With a positive key the parsed GUID is not used; it only had to be valid
                        // for the element to be accepted.
                        k = new UnionKeKeyOrId((Key16)idInt);
                    }
                    else
                    {
                        k = new UnionKeKeyOrId((Key16)idInt, (KnittingTechnology)intKnittingTechnology);
                    }

                }
                return true;
            }

            k = default(UnionKeKeyOrId);
            return false;
        }

        /// <summary>
        /// Handles the text the same way as ParseModuleKeKey but without the technology attribute.
        /// Unlike that method, key 0 counts as a key here, and only a negative value falls back to
        /// the GUID. A present but non-numeric key attribute also yields key 0, because TryParse
        /// writes 0 on failure.
        /// </summary>
        private bool ParseModuleKey(XElement element, out UnionKeyOrId k)
        {
            Guid guid;
            var text = element.Value.Trim("{} \t\r\n".ToCharArray());
            if (Guid.TryParse(text.Substring(0, Math.Min(36, text.Length)), out guid))
            {
                int idInt = -1;
                if (element.Attribute("key") != null)
                    Int32.TryParse(element.Attribute("key").Value, out idInt);
                if (idInt < 0)
                {
                    k = new UnionKeyOrId(guid);
                }
                else
                {
                    k = new UnionKeyOrId((Key16)idInt);
                }
                return true;
            }
            k = default(UnionKeyOrId);
            return false;
        }
        /// <summary>
        /// Replaces each id listed in the switch with its fixed target and passes any other id
        /// through unchanged. It returns false whenever the result is 0. Examples: 3 gives 67 and
        /// true, 13 gives 0 and false, 2 is not listed and stays 2 with true, and input 0 stays 0
        /// with false. Several inputs share a target: 1, 4, 9 and 10 all give 65.
        /// </summary>
        private static bool CheckAndConvertMcId(ushort inputMcId, out ushort outputMcId)
        {
            outputMcId = inputMcId;
            switch (inputMcId)
            {
                case 1: outputMcId = 65; break;
                case 3: outputMcId = 67; break;
                case 4: outputMcId = 65; break;
                case 5: outputMcId = 68; break;
                case 7: outputMcId = 67; break;
                case 9: outputMcId = 65; break;
                case 10: outputMcId = 65; break;
                case 11: outputMcId = 69; break;
                case 13: outputMcId = 0; break;
                case 14: outputMcId = 71; break;
                case 15: outputMcId = 79; break;
                case 16: outputMcId = 69; break;
                case 17: outputMcId = 80; break;
                case 18: outputMcId = 79; break;
                case 19: outputMcId = 73; break;
                case 20: outputMcId = 0; break;
                case 21: outputMcId = 75; break;
                case 23: outputMcId = 76; break;
                case 24: outputMcId = 76; break;
                case 25: outputMcId = 76; break;
                case 26: outputMcId = 75; break;
                case 27: outputMcId = 75; break;
                case 28: outputMcId = 75; break;
                case 29: outputMcId = 77; break;
                case 30: outputMcId = 77; break;
                case 32: outputMcId = 77; break;
                case 34: outputMcId = 0; break;
                case 35: outputMcId = 77; break;
                case 36: outputMcId = 77; break;
                case 37: outputMcId = 77; break;
                case 38: outputMcId = 0; break;
                case 39: outputMcId = 0; break;
                case 40: outputMcId = 0; break;
                case 41: outputMcId = 0; break;
                case 42: outputMcId = 0; break;
                case 43: outputMcId = 78; break;
                case 44: outputMcId = 78; break;
                case 45: outputMcId = 78; break;
                case 46: outputMcId = 0; break;
                case 66: outputMcId = 0; break;
                case 81: outputMcId = 76; break;
                case 83: outputMcId = 71; break;
                case 84: outputMcId = 74; break;
                case 85: outputMcId = 0; break;
                case 86: outputMcId = 0; break;
                case 87: outputMcId = 0; break;
                case 88: outputMcId = 0; break;
                case 93: outputMcId = 0; break;
                default: break;
            }
            return outputMcId != 0;
        }
    }
    #endregion parse tools

}
