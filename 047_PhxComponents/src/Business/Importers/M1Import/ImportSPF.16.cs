/*
 * Reads the parameter-table sections of an SPF pattern import from XML and fills the matching
 * tables: jacquard, take-down belt, presser-foot correction, plating yarn carrier, feed-wheel
 * group and form border color. Each reader uses the shared currentSection to pick its target. In
 * the Pattern section that is the collection's pattern project or first order; in the
 * PatternElement section it is the current element's project. A reader returns without reading
 * anything when no target table exists. Each reader walks its item elements, builds or looks up
 * one table item per element, sets fields from the child elements and adds it with the
 * ImportExtensionFuctions helpers. Unknown children are reported through DebugShowParseErr. The
 * form-border reader can also create stitch-length entries in the project's stitch-length table.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using JacquardPictureSide = Phx.Components.Data.PatternData.Tables.JacquardPictureSide;
using JacquardUseOfStitchLength = Phx.Components.Data.PatternData.Tables.JacquardUseOfStitchLength;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        /// <summary>
        /// Builds one jacquard table item for each ParameterTableJaquardItem child, setting its
        /// module, workflow, colors, stitch-length usage, offset and picture side from the item's
        /// children.
        /// </summary>
        private void ReadParameterTableJaquard(XElement node)
        {
            ITableRefJacquard table = null;

            // new pattern project or pattern project element
            if (this.currentSection == Section.Pattern)
            {
                table = this.patternCollection.PatternProject.TableJacquard;
            }
            else if (this.currentSection == Section.PatternElement)
            {
                table = this.currentPatternElementData.PatternProject.TableJacquard;
            }

            // A section other than Pattern or PatternElement leaves the table null, so nothing is
            // read.
            if (table == null) return;

            // The workflow handler is resolved once for the whole table and may be null, in which
            // case no JacSystemWorkflow value is ever applied.
            var workflowHandler = DependencyInjectionFactory.GetInstance<IJacquardSystemWorkflows>();
            // The counter is declared outside the item loop, so sort indices run across the whole
            // table in document order. The first ItemId read gets 1, the next gets 2, and so on.
            ushort SortIndex = 0;
            foreach (XElement element in node.Nodes())
            {
                if (element.Name.ToString() == "ParameterTableJaquardItem")
                {
                    // Every item element gets a fresh item; an existing entry with the same key is
                    // dealt with by AddOrReplaceRef after parsing.
                    ITableItemRefJacquard item = table.CreateItem();
                    Key16 firstColorKeyVz = new Key16();
                    foreach (XElement subNode in element.Nodes())
                    {
                        // ItemId
                        string name = subNode.Name.ToString();

                        switch (name)
                        {
                            // Index of jaquard
                            case "ItemId":
                                item.Key = new Key16() { Key = Convert.ToUInt16(subNode.Value) };
                                SortIndex++;
                                item.SortIndex = SortIndex;
                                break;

                            case "JacModuleNumberInNeedleData":
                                {
                                    // The metadata is stored under item.Key as it stands at this
                                    // point, so it only lands under the right key when ItemId
                                    // comes before this element. A later entry with the same key
                                    // overwrites an earlier one.
                                    ImportedJaquardMetaData metaData = new ImportedJaquardMetaData()
                                    {
                                        m1JaquardModuleId = new Key16() { Key = Convert.ToUInt16(subNode.Value) },
                                    };
                                    listImportedJaquardMetaData[item.Key] = metaData;
                                }
                                break;

                            case "JacSystemWorkflow":
                                {
                                    // The workflow number is applied only if it fits in a ushort
                                    // (1 to 65535) and the handler knows a workflow with that
                                    // number. For example, 0 or 70000 leaves the item's workflow
                                    // untouched.
                                    int readUsrVar = Convert.ToInt32(subNode.Value);
                                    if (workflowHandler != null && readUsrVar > 0 && readUsrVar <= 65535 && workflowHandler.GetWorkflow((ushort)readUsrVar) != null)
                                    {
                                        item.JacquardSystemWorkflow = (ushort)readUsrVar;
                                    }
                                }
                                break;

                            case "JaquardModule":
                                {
                                    // If the module reference cannot be parsed, the item keeps its
                                    // default knitting element and type.
                                    if (!ParseModuleKeKey(subNode, out UnionKeKeyOrId unionRef))
                                    {
                                        break;
                                    }

                                    item.JacquardKnittingElement = unionRef;
                                    // Whenever a module is read, the net-back narrower element is
                                    // set to one fixed Jae reference, whatever module was given.
                                    item.NetBackNarrowerKnittingElement = new UnionKeKeyOrId(
                                        guid: Guid.Parse("60ea0d91-708f-4c67-aff0-e19503b4c08a"),
                                        subType: KnittingTechnology.Jae,
                                        mirrorKind: MirrorKind.Undefined);

                                    // An id-based reference takes its jacquard type from the
                                    // repository module. A key-based reference takes it from the
                                    // JacquardKeSubType attribute instead.
                                    if (unionRef.IsId)
                                    {
                                        var ref_ = DependencyInjectionFactory.GetInstance<IRepositoryProvider>()
                                            .GetItem(unionRef.Id);
                                        // The "as" cast yields null if the repository item is not
                                        // an IRepositoryModule.
                                        var module = ref_ as IRepositoryModule;
                                        item.JacquardType = module.ModuleSubType;
                                    }
                                    else
                                    {
                                        int enumValue = -1;
                                        // int.TryParse writes 0 into enumValue when parsing fails,
                                        // so an unparsable attribute gives type value 0. Only a
                                        // parsed negative number leaves the type unchanged.
                                        int.TryParse(subNode.Attribute("JacquardKeSubType").Value, out enumValue);
                                        if (enumValue >= 0)
                                        {
                                            item.JacquardType = (ModuleSubTypes)enumValue;
                                        }
                                    }
                                }
                                break;

                            case "JacquardColorItem":
                                {
                                    // Each JacquardColorItem child adds one color entry. The key
                                    // is the element text, and the sort index and both
                                    // stitch-length keys come from required attributes.
                                    var colorItem = item.CreateJacquardColorItem();
                                    colorItem.ColorKey = new Key16(Convert.ToUInt16(subNode.Value));
                                    colorItem.SortIndexSequence1 = Convert.ToInt32(subNode.Attribute("SortIndex").Value);
                                    colorItem.StitchLengthFrontKey = new Key16(Convert.ToUInt16(subNode.Attribute("StitchLengthFrontKey").Value));
                                    colorItem.StitchLengthRearKey = new Key16(Convert.ToUInt16(subNode.Attribute("StitchLengthRearKey").Value));
                                    colorItem.IsColorAddedByUser = false;
                                    item.AddJacquardColorItem(colorItem);
                                    // Keeps the first non-zero color key met in this item; a zero
                                    // key leaves it open for the next color.
                                    if (firstColorKeyVz.Key == 0)
                                    {
                                        firstColorKeyVz = colorItem.ColorKey;
                                    }
                                }
                                break;

                            case "StitchLengthUsage":
                                item.StitchLengthUsage = (JacquardUseOfStitchLength)Convert.ToUInt32(subNode.Value);
                                break;

                            case "OffsetX":
                                // Only X is taken from the file; Y is copied from the item's
                                // current offset so it is preserved.
                                item.Offset = new Position<int>(Convert.ToInt32(subNode.Value), item.Offset.Y);
                                break;

                            case "JacquardPictureSide":
                                item.PictureSide = (JacquardPictureSide)Convert.ToUInt32(subNode.Value);
                                break;

                            case "OffsetY":
                                break;

                            default:
                                this.DebugShowParseErr(subNode, "Ignored");
                                break;
                        }
                    }

                    // The item is added or replaced before SetJacquardColorPerKey runs, and that
                    // call comes only after every color child of this item has been added.
                    ImportExtensionFuctions.AddOrReplaceRef(table, item);
                    item.SetJacquardColorPerKey();
                }
            }
        }

        /// <summary>
        /// Reads take-down belt items. In normal mode it updates existing table entries by key or
        /// adds new ones. With only4TableMerge it always creates new items and collects them in
        /// tempTableTakeDown4MergeOnly, keyed by item key, without touching the table.
        /// </summary>
        private void ReadParameterTableTakeDownBelt(XElement node, bool only4TableMerge)
        {
            ITableRefTakeDownMain table = null;
            if (this.currentSection == Section.Pattern)
            {
                table = this.patternCollection.PatternProject.TableTakeDownMain;
            }
            else if (this.currentSection == Section.PatternElement)
            {
                table = this.currentPatternElementData.PatternProject.TableTakeDownMain;
            }

            if (table == null) return;
            // The merge dictionary is created on the first merge-only call and then reused, so
            // items from later calls accumulate in it.
            if (this.tempTableTakeDown4MergeOnly == null & only4TableMerge)
                this.tempTableTakeDown4MergeOnly = new System.Collections.Generic.Dictionary<ushort, Data.PatternData.Tables.ITableItemRefTakeDownMain>();

            foreach (XNode nodeTempor in node.Nodes())
            {
                bool isNew = false;

                XElement element = (XElement)nodeTempor;

                if (element.Name.ToString() == "parameterTableBazItem")
                {
                    ITableItemRefTakeDownMain item = null;
                    // In normal mode the item's id is looked up first so that an existing table
                    // entry is updated in place rather than duplicated. The search stops at the
                    // first itemid child, compared case-insensitively.
                    if (!only4TableMerge)
                    {
                        foreach (XNode nodeTempor0 in element.Nodes())
                        {
                            XElement subElement = (XElement)nodeTempor0;

                            if (subElement.Name.ToString().ToLowerInvariant() == "itemid")
                            {
                                item = table.FirstOrDefault(a => a.Key.Key == Convert.ToUInt16(subElement.Value));
                                break;
                            }
                        }
                    }

                    // A new item is created when no entry with that key exists or when reading for
                    // merge only; isNew later decides whether it is added.
                    if ((item == null) | only4TableMerge)
                    {
                        item = table.CreateItem();
                        isNew = true;
                    }

                    foreach (XElement subNode in element.Nodes())
                    {
                        // ItemId
                        string name = subNode.Name.ToString();

                        switch (name)
                        {
                            case "itemId":
                                // Setting the key again on an existing item writes the same value
                                // it was found by.
                                item.Key = new Key16() { Key = Convert.ToUInt16(subNode.Value) };
                                break;

                            case "itemColor":
                                // Expects "r,g,b" as three byte values, for example "255,128,0".
                                string[] colors = subNode.Value.Split(',');
                                item.ItemColor = new DataColor(Convert.ToByte(colors[0]), Convert.ToByte(colors[1]), Convert.ToByte(colors[2]));
                                break;

                            case "wbf":
                                // Values from 0 to 65535 become the WMF index; anything outside,
                                // such as -1, clears it to null.
                                int wmValue = Convert.ToInt32(subNode.Value);
                                if (wmValue >= 0 && wmValue <= 65535)
                                {
                                    item.WMFIndex = (ushort)wmValue;
                                }
                                else
                                {
                                    item.WMFIndex = null;
                                }

                                break;

                            case "beltAction":
                                // The text must name a BeltActionType member or a number;
                                // otherwise the action is cleared to null.
                                if (Enum.TryParse(subNode.Value, out BeltActionType beltActionTemp))
                                {
                                    item.MainNode.BeltAction = beltActionTemp;
                                }
                                else
                                {
                                    item.MainNode.BeltAction = null;
                                }

                                break;

                            case "beltWbValue":
                                item.MainNode.BeltWbValue = Convert.ToUInt16(subNode.Value);
                                break;

                            case "beltRelieveValue":
                                item.MainNode.BeltRelieveValue = Convert.ToByte(subNode.Value);
                                break;

                            case "sintral":
                                // The text is read as a byte and any non-zero value means true, so
                                // "1" and "2" both set the flag.
                                item.IsInSetup = Convert.ToBoolean(Convert.ToByte(subNode.Value));
                                break;

                            case "favorite":
                                item.IsFavorite = Convert.ToBoolean(Convert.ToByte(subNode.Value));
                                break;

                            case "name":
                                // An existing description is kept unless the item is new, the
                                // description is empty, or it holds the "gid:{" marker. Even then,
                                // an empty name in the file never overwrites it.
                                if (isNew || string.IsNullOrEmpty(item.MainNode.Description) || item.MainNode.Description.Contains("gid:{"))
                                {
                                    if (subNode.Value != "")
                                    {
                                        item.MainNode.Description = subNode.Value;
                                    }
                                }

                                break;
                        }
                    }

                    if (item.ItemType == (TableItemTakeDownMainType)0 /* Undefined: no type read (other version's name for the unset value) */)
                    {
                        // Items whose type stayed at the zero value are treated as plain index
                        // entries.
                        item.ItemType = TableItemTakeDownMainType.Index;
                    }

                    // Existing entries found by key were changed in place and are not added again.
                    if (isNew)
                    {
                        // In merge mode the item goes only into the dictionary; a second item with
                        // the same key replaces the first.
                        if (!only4TableMerge)
                            ImportExtensionFuctions.AddOrReplace(table, item);
                        else
                            this.tempTableTakeDown4MergeOnly[item.Key.Key] = item;
                    }
                }
                else
                {
                    // Unlike the other readers, this one reports unknown item elements here, not
                    // unknown child fields.
                    this.DebugShowParseErr(element, "Ignored");
                }
            }
        }

        /// <summary>
        /// Reads presser-foot correction items into the project table; each item element creates
        /// one item, which is added or replaced by key.
        /// </summary>
        private void ReadParameterTablePresserFootCorrectiont(XElement node)
        {
            ITableRefPresserFootCorrection table = null;
            // new pattern project
            if (this.currentSection == Section.Pattern)
            {
                table = this.patternCollection.PatternProject.TablePresserFootCorrection;
            }
            else if (this.currentSection == Section.PatternElement)
            {
                // new pattern project element
                table = this.currentPatternElementData.PatternProject.TablePresserFootCorrection;
            }

            if (table == null) return;

            foreach (XElement element in node.Nodes())
            {
                if (element.Name == "ParameterTablePresserFootCorrectionItem")
                {
                    var patternPresserFootCorrectionTable = table.CreateItem();
                    foreach (XElement subNode in element.Nodes())
                    {
                        string name = subNode.Name.ToString();

                        switch (name)
                        {
                            // The Key child resets every field to its default, including
                            // IsFavorite to true. Any field read before Key is therefore
                            // overwritten, so only values that follow Key in the element survive.
                            case "Key":
                                patternPresserFootCorrectionTable.Key = new Key16() { Key = Convert.ToUInt16(subNode.Value) };

                                // Default
                                patternPresserFootCorrectionTable.MainNode.Description = "";
                                patternPresserFootCorrectionTable.EsciIndex = 0;
                                patternPresserFootCorrectionTable.MainNode.EPresserFootDownCorrectionNic32 = 0;
                                patternPresserFootCorrectionTable.MainNode.EPresserFootUpCorrectionNic32 = 0;
                                patternPresserFootCorrectionTable.MainNode.WPresserFootDownCorrectionNic32 = 0;
                                patternPresserFootCorrectionTable.MainNode.WPresserFootUpCorrectionNic32 = 0;
                                patternPresserFootCorrectionTable.ItemType = TableItemPresserFootCorrectionType.Index;
                                patternPresserFootCorrectionTable.IsFavorite = true;
                                break;

                            case "EsciIndex":
                                patternPresserFootCorrectionTable.EsciIndex = Convert.ToUInt16(subNode.Value);
                                break;

                            case "EPresserFootDownCorrectionNic32":
                                patternPresserFootCorrectionTable.MainNode.EPresserFootDownCorrectionNic32 = Convert.ToInt16(subNode.Value);
                                break;

                            case "EPresserFootUpCorrectionNic32":
                                patternPresserFootCorrectionTable.MainNode.EPresserFootUpCorrectionNic32 = Convert.ToInt16(subNode.Value);
                                break;

                            case "WPresserFootDownCorrectionNic32":
                                patternPresserFootCorrectionTable.MainNode.WPresserFootDownCorrectionNic32 = Convert.ToInt16(subNode.Value);
                                break;

                            case "WPresserFootUpCorrectionNic32":
                                patternPresserFootCorrectionTable.MainNode.WPresserFootUpCorrectionNic32 = Convert.ToInt16(subNode.Value);
                                break;

                            case "IsFavorite":
                                // Only the exact text "1" marks a favorite; any other value, such
                                // as "true", clears it.
                                patternPresserFootCorrectionTable.IsFavorite = subNode.Value == "1" ? true : false;
                                break;

                            case "Comment":
                                patternPresserFootCorrectionTable.MainNode.Description = subNode.Value;
                                break;
                        }
                    }

                    // Items without a Key child are still added, with whatever key CreateItem gave
                    // them.
                    ImportExtensionFuctions.AddOrReplace(table, patternPresserFootCorrectionTable);
                }
            }
        }

        ////PLATING YARN CARRIER

        private void ReadParameterTablePlatingYarnCarrier(System.Xml.Linq.XElement node)
        {
            // This table exists only on the first order, so it is read only in the Pattern section
            // and skipped for pattern elements or when there is no order.
            ITableRefPlatingYarnCarrier table = null;
            if (this.currentSection == Section.Pattern)
            {
                table = this.patternCollection.Orders.FirstOrDefault()?.TablePlatingYarnCarrier;
            }

            if (table == null) return;
            foreach (System.Xml.Linq.XElement element in node.Nodes())
            {
                if (element.Name.ToString() == "ParameterTableYcPlatingItem")
                {
                    // This placeholder is replaced when the Index child is read, so fields read
                    // before Index are set on an item that is discarded.
                    ITableItemRefPlatingYarnCarrier item = table.CreateItem();
                    foreach (System.Xml.Linq.XElement subNode in element.Nodes())
                    {
                        // ItemId
                        string name = subNode.Name.ToString();
                        switch (name)
                        {
                            // Index of plating yarn carrier table
                            case "Index":
                                Key16 key16 = new Key16() { Key = Convert.ToUInt16(subNode.Value) };
                                // An index already in the table makes the following fields update
                                // that existing entry; otherwise a fresh item takes the key.
                                if (table.ContainsKey(key16))
                                {
                                    item = table[key16];
                                }
                                else
                                {
                                    item = table.CreateItem();
                                }
                                item.Key = key16;
                                break;

                            // Plating Color Index
                            case "PlatingColorIndex":
                                item.PlatingColorKey = new Key16(Convert.ToUInt16(subNode.Value));
                                break;

                            // Carrier ID 1st Color
                            case "YcColor1Key":
                                item.YcColor1Key = new Key16(Convert.ToUInt16(subNode.Value));
                                break;

                            // Carrier ID 2nd Color
                            case "YcColor2Key":
                                item.YcColor2Key = new Key16(Convert.ToUInt16(subNode.Value));
                                break;

                            // Carrier ID 3rd Color
                            case "YcColor3Key":
                                item.YcColor3Key = new Key16(Convert.ToUInt16(subNode.Value));
                                break;

                            // Carrier ID 4th Color
                            case "YcColor4Key":
                                item.YcColor4Key = new Key16(Convert.ToUInt16(subNode.Value));
                                break;

                            default:
                                this.DebugShowParseErr(subNode, "Ignored");
                                break;
                        }
                    }
                    // Every imported entry, new or existing, gets the same fixed display color.
                    item.ItemColor = new DataColor(200, 100, 50);
                    ImportExtensionFuctions.AddOrReplace(table, item);
                }
            }
        }

        /// <summary>
        /// Reads feed-wheel group items into the first order's table, in the Pattern section only.
        /// </summary>
        private void ReadParameterTableFournisseurGroup(XElement node)
        {
            ITableRefFournisseurGroup table = null;
            if (this.currentSection == Section.Pattern)
            {
                table = this.patternCollection.Orders.FirstOrDefault()?.TableFournisseurGroup;
            }

            if (table == null) return;

            foreach (XElement element in node.Nodes())
            {
                if (element.Name.ToString() == "parameterTableFeedWheelGroupItem")
                {
                    ITableItemRefFournisseurGroup item = table.CreateItem();
                    foreach (XElement subNode in element.Nodes())
                    {
                        // ItemId
                        string name = subNode.Name.ToString();

                        switch (name)
                        {
                            case "itemGroupId":
                                Key16 key16 = new Key16() { Key = Convert.ToUInt16(subNode.Value) };
                                item.Key = key16;

                                break;

                            case "feedWheelModel":
                                // The number is cast straight to FournisseurModel without range
                                // checking.
                                item.Model = (Phx.Components.Data.PatternData.Tables.FournisseurModel)Convert.ToInt32(subNode.Value);
                                break;

                            default:
                                this.DebugShowParseErr(subNode, "Ignored");
                                break;
                        }
                    }
                    // Items whose group id is missing or 0 are dropped rather than added.
                    if (item.Key.Key != 0)
                    {
                        ImportExtensionFuctions.AddOrReplaceRef(table, item);
                    }
                }
            }
        }

        /// <summary>
        /// Reads form border color items into the first single pattern's form-border table. It also
        /// resolves each item's front and rear stitch-length references into the project's
        /// stitch-length table, creating entries when no match exists.
        /// </summary>
        private void ReadTableFormBorderColor(System.Xml.Linq.XElement node)
        {
            var order = this.patternCollection.Orders.FirstOrDefault();
            var singlePattern = order?.SinglePatterns.FirstOrDefault();
            // The first single pattern is also needed later to evaluate stitch-length np values,
            // so without it nothing is read.
            if (singlePattern == null) return;

            ITableRefFormBorderColor table = null;

            if (this.currentSection == Section.Pattern)
            {
                var order1 = this.patternCollection.Orders.FirstOrDefault();
                // The table is available only when the first single pattern implements
                // IFormDataTablePresenter; otherwise table stays null and the method returns.
                var p1 = order1?.SinglePatterns.FirstOrDefault() as IFormDataTablePresenter;
                table = p1?.TableFormBorderColor;
            }

            ITableRefStitchLength tableStitchLength = null;
            byte gaugeId = 0;
            // The gauge id chooses which per-gauge np/mm entry a newly created stitch-length item
            // receives.
            if (this.currentSection == Section.Pattern)
            {
                tableStitchLength = this.patternCollection.PatternProject.TableStitchLength;
                gaugeId = this.patternCollection.MachineData.Attrib.Gauges.GaugeId;
            }

            if (table == null || tableStitchLength == null) return;
            foreach (System.Xml.Linq.XElement element in node.Nodes())
            {
                if (element.Name.ToString() == "FormBorderColorTableItem")
                {
                    ITableItemRefFormBorderColor item = table.CreateItem();
                    // -1 marks "not given". A present but unparsable value becomes 0 through
                    // TryParse, and both cases skip the stitch-length lookup.
                    int npIndexFront = -1, npValueFront = -1;
                    int npIndexRear = -1, npValueRear = -1;
                    foreach (System.Xml.Linq.XElement subNode in element.Nodes())
                    {
                        // ItemId
                        string name = subNode.Name.ToString();

                        switch (name)
                        {
                            case "itemId":
                                Key16 key16 = new Key16() { Key = Convert.ToUInt16(subNode.Value) };
                                item.Key = key16;
                                break;

                            case "formPartColor":
                                int sourceFormPartColor = Convert.ToInt32(subNode.Value);
                                Key16 pieceKey16;
                                // Only form part colors 1 to 31 are kept as piece keys. For
                                // example, 5 gives key 5, while 0 or 40 give key 0.
                                if (sourceFormPartColor > 0 && sourceFormPartColor < 32)
                                {
                                    pieceKey16 = new Key16() { Key = (ushort)sourceFormPartColor };
                                }
                                else
                                {
                                    pieceKey16 = new Key16() { Key = 0 };
                                }
                                item.FormPieceKey = pieceKey16;
                                break;

                            case "itemColor":
                                string[] colors = subNode.Value.Split(',');
                                item.ItemColor = new DataColor(Convert.ToByte(colors[0]), Convert.ToByte(colors[1]), Convert.ToByte(colors[2]));
                                break;

                            case "direction":
                                DirectionType dir = DirectionType.Undefined;
                                // An unparsable direction leaves the item's direction unchanged.
                                if (!Enum.TryParse(subNode.Value, out dir))
                                {
                                    break;
                                }

                                item.Direction = dir;
                                break;

                            case "npIndexFront":
                                int.TryParse(subNode.Value, out npIndexFront);
                                break;

                            case "npValueFront":
                                int.TryParse(subNode.Value, out npValueFront);
                                break;

                            case "npIndexRear":
                                int.TryParse(subNode.Value, out npIndexRear);
                                break;

                            case "npValueRear":
                                int.TryParse(subNode.Value, out npValueRear);
                                break;

                            case "FadeoutKnittingElement":
                                {
                                    if (!ParseModuleKeKey(subNode, out UnionKeKeyOrId unionRef))
                                    {
                                        break;
                                    }

                                    item.FadeoutKnittingElementKeyOrId = unionRef;
                                }
                                break;

                            case "FadeoutPatternElement":
                                {
                                    if (!ParseModuleKey(subNode, out UnionKeyOrId unionRef))
                                    {
                                        break;
                                    }

                                    item.FadeoutPatternElementKeyOrId = unionRef;
                                }
                                break;

                            case "FadeoutJacquardWidth":
                                {
                                    ushort fadeoutJacquardWidth = 0;

                                    // An unparsable or out-of-range width is stored as 0.
                                    ushort.TryParse(subNode.Value, out fadeoutJacquardWidth);

                                    item.FadeoutJacquardWidth = fadeoutJacquardWidth;
                                }
                                break;

                            default:
                                this.DebugShowParseErr(subNode, "Ignored");
                                break;
                        }
                    }
                    // Pass 0 resolves the front pair and pass 1 the rear pair, with the same
                    // lookup-or-create steps for each.
                    for (int i = 0; i < 2; i++)
                    {
                        int npIndex = 0, npValue = 0;
                        if (i == 0)
                        {
                            npIndex = npIndexFront;
                            npValue = npValueFront;
                        }
                        else
                        {
                            npIndex = npIndexRear;
                            npValue = npValueRear;
                        }
                        // A pair is used only when the index is positive and the value
                        // non-negative; for example, index 3 with value 0 is resolved, but index 0
                        // is not.
                        if (npIndex > 0 && npValue >= 0)
                        {
                            // Reuses a stitch-length entry whose NpIndex and np value, as
                            // evaluated for the first single pattern, both match. For example,
                            // index 3 and value 120 match an existing entry with NpIndex 3 whose
                            // np value is 120.
                            var parameterTable = tableStitchLength.FirstOrDefault(a => a.NpIndex == npIndex && a.GetNpValue(singlePattern) == npValue);
                            if (parameterTable == null)
                            {
                                // With no match, a new non-favorite index entry is created under
                                // the next free key and marked with the "Form *" description.
                                parameterTable = tableStitchLength.CreateItem(tableStitchLength.GetNextFreeKey());
                                parameterTable.ItemColor = new DataColor(99, 99, 99);
                                parameterTable.MainNode.PowerTensionSettings = PowerTensionSettingsMode.Variable;
                                parameterTable.IsFavorite = false;
                                parameterTable.IsInSetup = false;
                                parameterTable.ItemType = TableItemStitchLengthType.Index;
                                // An index above 65535 cannot be stored and becomes null.
                                parameterTable.NpIndex = (npIndex > 0 && npIndex <= 65535) ? (ushort)npIndex : (ushort?)null;
                                parameterTable.MainNode.Description = "Form *";

                                ushort sourceNpValue = (ushort)npValue;
                                // The mm value comes from the machine's stitch-length data for
                                // this np value. The np value is cast to ushort, so values above
                                // 65535 wrap.
                                var matchedMmValue = this.patternCollection.MachineData.Attrib.StitchLength.SearchWithNp(sourceNpValue).MM;

                                IStitchLengthGaugeNpMmValue gaugeNpMmValue = null;
                                // The np/mm pair is stored for the current machine gauge, reusing
                                // an entry for that gauge if the new item already has one.
                                gaugeNpMmValue = parameterTable.MainNode.GaugeNpMmValues.FirstOrDefault(a => a.GaugeId == gaugeId);

                                if (gaugeNpMmValue == null)
                                {
                                    gaugeNpMmValue = parameterTable.MainNode.CreateGaugeNpMmValue(gaugeId);
                                    parameterTable.MainNode.AddGaugeNpMmValue(gaugeNpMmValue);
                                }

                                gaugeNpMmValue.NpValue = sourceNpValue;
                                gaugeNpMmValue.MmValue = matchedMmValue;

                                ImportExtensionFuctions.AddOrReplace(tableStitchLength, parameterTable);
                            }

                            // Both newly created and matched entries supply their key to the
                            // item's front or rear reference.
                            if (i == 0)
                            {
                                item.StitchLengthKeyFront = parameterTable.Key;
                            }
                            else
                            {
                                item.StitchLengthKeyRear = parameterTable.Key;
                            }
                        }
                    }
                    // The form item is added after both stitch-length references are resolved, so
                    // it never points at a stitch-length entry that has not been added.
                    ImportExtensionFuctions.AddOrReplaceRef(table, item);
                }
            }
        }
    }
}
