/*
 * Imports three parameter tables from XML nodes into the pattern model: color parameters, yarn
 * carriers, and Sintral function definitions. Each reader picks its target table from
 * currentSection and returns without reading when no table applies. It walks the child elements,
 * matches them by name, maps each attribute child onto item properties through Convert calls, and
 * stores the item with AddOrReplace. The readers share patternCollection,
 * currentPatternElementData, encoder and tmpTableM1SintralFunctionCall; that dictionary persists
 * between calls. The color reader can also derive border fixation settings, and the function
 * reader fills the global function table and the transfer and before-start keys of
 * PatternConfiguration.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import {
    public partial class ImportSPF : IImportSPF {
        #region Members

        // These five fields repeat the ones ImportSPF.cs declares (patternCollection,
        // currentPatternElementData, tmpTableM1SintralFunctionCall, currentSection, encoder); that
        // copy is built. The initializer Section.None names another version's member.
        // private IPatternCollection? patternCollection = null;
        // private IPatternElementData? currentPatternElementData = null;
        // /// <summary>
        // /// Holds the first function definition seen for each function key. It is created on first
        // /// use and then kept across calls, so a later definition with the same key does not replace
        // /// an earlier one here.
        // /// </summary>
        // private Dictionary<int, ITableItemRefRowSintralFunctionCall>? tmpTableM1SintralFunctionCall = null;

        // /// <summary>
        // /// Selects which table the readers fill. With any section other than the two handled ones,
        // /// the readers return without reading anything.
        // /// </summary>
        // private Section currentSection = Section.None;
        // private readonly ASCIIEncoding encoder = new ASCIIEncoding();

        #endregion

        #region Read Parameter

        #region Table 0:  Color Parameter
        private void ReadParameterTableColorParameter(XElement node, bool onlyUpdate)
        {
            // The table stays null for any section other than Pattern and PatternElement, so the
            // null check below ends the method before any XML is read.
            ITableRefColorParameter? table = null;
            switch (currentSection)
            {
                case Section.Pattern: table = patternCollection.PatternProject.TableColorParameter; break;
                case Section.PatternElement: table = currentPatternElementData.PatternProject.TableColorParameter; break;
            }

            if (table is null) return;

            // These three values are taken only from the first child element and evaluated after
            // the loop to choose the border fixation settings; when the attributes are absent,
            // they keep these initial values.
            Guid idBorderFixationLeft_M1Guid = new Guid();
            Guid idBorderFixationRight_M1Guid = new Guid();
            int rowOffsetBorderFixationRowOffset = 0;

            // True only while the first child node is processed, because it is cleared at the end
            // of every iteration. If that first child is not a color parameter item, no border
            // fixation value is read at all.
            bool isTableOneOne = true;

            foreach (XElement element in node.Nodes())
            {
                string name = element.Name.ToString().ToLowerInvariant();

                // Folds suffixed element names into the base name, e.g.
                // "colorparametertableitem__3" becomes "colorparametertableitem". The bare
                // 25-character prefix itself is not folded and falls through to the ignored
                // branch.
                if (name.Length > 25 && name.Substring(0, 25) == "colorparametertableitem__")
                    name = "colorparametertableitem";

                if (name == "colorparametertableitem")
                {
                    ITableItemRefColorParameter item = table.CreateItem();

                    // Reset for each item and read only when ModuleIntarsiaKnitInBinding is
                    // handled, so it has an effect only if it appears before that attribute in
                    // document order.
                    bool insertModuleKnotKnitInIntoTechnicConfiguration = false;

                    foreach (XElement attrib in element.Nodes())
                    {
                        string attribName = attrib.Name.ToString();

                        switch (attribName)
                        {
                            case "BorderFixationLeft_M1Guid":
                                // Only the Id part of the parsed union is kept for the later
                                // border fixation decision; a failed parse leaves the earlier
                                // value.
                                if (isTableOneOne && ParseModuleKeKey(attrib, out UnionKeKeyOrId leftBorder)) idBorderFixationLeft_M1Guid = leftBorder.Id;
                                break;
                            case "BorderFixationRight_M1Guid":
                                if (isTableOneOne && ParseModuleKeKey(attrib, out UnionKeKeyOrId rightBorder)) idBorderFixationRight_M1Guid = rightBorder.Id;
                                break;
                            case "BorderFixationRowOffset":
                                // Convert.ToInt32 throws FormatException on non-numeric text, and
                                // the exception is not caught here.
                                if (isTableOneOne) rowOffsetBorderFixationRowOffset = Convert.ToInt32(attrib.Value);
                                break;

                            case "InsertModuleKnotKnitInIntoTechnicConfiguration":
                                // Any nonzero number counts as true, e.g. "2" sets the flag just
                                // as "1" does.
                                insertModuleKnotKnitInIntoTechnicConfiguration = Convert.ToInt32(attrib.Value) != 0;
                                break;
                            case "Key":
                                item.Key = new Key16 { Key = Convert.ToUInt16(attrib.Value) }; break;
                            case "Comment":
                                item.Description = attrib.Value; break;
                            case "FirstStartDir":
                                item.KnitIn.FirstKnittingDirection = (FirstKnittingDirection)Convert.ToByte(attrib.Value);
                                break;
                            case "ModuleIntarsiaKnitInBinding":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId moduleIntarsiaKnitInBinding))
                                    item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = moduleIntarsiaKnitInBinding;
                                // Besides the color item, the parsed binding is copied to the
                                // configuration's protection row knot, but only when the flag was
                                // set earlier for this same item and a configuration exists.
                                if (insertModuleKnotKnitInIntoTechnicConfiguration && !(patternCollection.PatternConfiguration is null)) 
                                    patternCollection.PatternConfiguration.ProtectionRowKnotKe = moduleIntarsiaKnitInBinding; 
                                break;
                            case "ModuleIntarsiaKnitIn":
                            // Both element names write the same property, so when both are
                            // present, the one that appears later wins.
                            case "ModuleIntarsiaKnitIn_MovedFrom_ModuleIntarsiaKnitInBinding":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId moduleIntarsiaKnitIn))
                                    item.KnitIn.KnittingElement = moduleIntarsiaKnitIn;
                                break;
                            case "ModuleIntarsiaKnitIn_RepetitionWidth":
                                item.KnitIn.RepetitionWidth = Convert.ToByte(attrib.Value);
                                break;
                            case "ModuleIntarsiaKnitIn_MoveRowOffset4CastOff":
                                item.KnitIn.MoveRowOffset = Convert.ToByte(attrib.Value);
                                break;
                            // An offset also switches the row placement to PatternRow, overriding
                            // whatever placement the item had before.
                            case "OffsetKnitIn":
                                item.KnitIn.VisualRowOffset = Convert.ToInt16(attrib.Value);
                                item.KnitIn.RowPlacement = KnittingRowPlacement.PatternRow;
                                break;
                            case "OffsetKnotKnitIn":
                                item.KnitIn.KnotColumnOffset = Convert.ToInt16(attrib.Value);
                                break;

                            case "ModuleIntarsiaKnitOutBinding":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId moduleIntarsiaKnitOutBinding))
                                    item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = moduleIntarsiaKnitOutBinding;
                                break;
                            case "ModuleIntarsiaKnitOut":
                            case "ModuleIntarsiaKnitOut_MovedFrom_ModuleIntarsiaKnitOutBinding":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId moduleIntarsiaKnitOut))
                                    item.KnitOut.KnittingElement = moduleIntarsiaKnitOut;
                                break;
                            case "ModuleIntarsiaKnitOut_RepetitionWidth":
                                item.KnitOut.RepetitionWidth = Convert.ToByte(attrib.Value);
                                break;
                            case "ModuleIntarsiaKnitOut_MoveRowOffset4CastOff":
                                item.KnitOut.MoveRowOffset = Convert.ToByte(attrib.Value);
                                break;
                            // This sets PatternRow, but a PlacementKnitOut that comes later in the
                            // element overwrites it, and vice versa, so document order decides the
                            // final placement.
                            case "OffsetKnitOut":
                                item.KnitOut.VisualRowOffset = Convert.ToInt16(attrib.Value);
                                item.KnitOut.RowPlacement = KnittingRowPlacement.PatternRow;
                                break;
                            case "PlacementKnitOut":
                                { KnittingRowPlacement value = (KnittingRowPlacement)Convert.ToByte(attrib.Value);
                                    // SameRow is stored as Automatic, and every other byte is
                                    // stored as cast. E.g. the numeric value of SameRow yields
                                    // Automatic, while the value of PatternRow stays PatternRow.
                                    item.KnitOut.RowPlacement = value == KnittingRowPlacement.SameRow ? KnittingRowPlacement.Automatic : value;
                                    break; }
                            case "OffsetKnotKnitOut":
                                item.KnitOut.KnotColumnOffset = Convert.ToInt16(attrib.Value);
                                break;
                            case "ModeKnitOut":
                                item.KnitOut.Direction = (KnitOutDirection)Convert.ToByte(attrib.Value);
                                break;
                            case "PositionKnitOut":
                                item.KnitOut.Position = Convert.ToInt16(attrib.Value);
                                break;

                            case "ClampMode":
                                item.Clamp.Kind = (ClampKind)Convert.ToByte(attrib.Value);
                                break;
                            case "ClampOffset":
                                // Any clamp offset also sets the row kind to ClampAfterDesignRows,
                                // so an item with this attribute always counts its offset after
                                // the design rows.
                                item.Clamp.RowKind = ClampRowKind.ClampAfterDesignRows;
                                item.Clamp.RowOffset = Convert.ToUInt16(attrib.Value);
                                break;
                            case "ClampOpenMode": 
                                item.Clamp.Open = (ClampOpen)Convert.ToByte(attrib.Value);
                                break;
                            case "ClampOpenOffset":
                                item.Clamp.OpenRowOffset = Convert.ToUInt16(attrib.Value);
                                break;

                            case "FdfInSystem":
                                item.Additional.YcInSystem = (YcInSystem)Convert.ToByte(attrib.Value);
                                break;
                            case "Swivel":
                                item.YarnCarrier.Swing = (SwingYc)Convert.ToByte(attrib.Value);
                                break;

                            case "BindingLeft":
                                item.IntarsiaBinding.LeftBindingType = (BindingType)Convert.ToByte(attrib.Value);
                                break;
                            case "BindingDirLeft":
                                item.IntarsiaBinding.LeftBindingDirection = (Phx.Components.Data.PatternData.Tables.BindingDirection)Convert.ToByte(attrib.Value);
                                break;
                            case "IntarsiaBindingLeft":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId intarsiaBindingLeft))
                                    item.IntarsiaBinding.LeftBindingKnittingElement = intarsiaBindingLeft;
                                break;
                            case "BindingRight":
                                item.IntarsiaBinding.RightBindingType = (BindingType)Convert.ToByte(attrib.Value);
                                break;
                            case "BindingDirRight":
                                item.IntarsiaBinding.RightBindingDirection = (Phx.Components.Data.PatternData.Tables.BindingDirection)Convert.ToByte(attrib.Value);
                                break;
                            case "IntarsiaBindingRight":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId intarsiaBindingRight))
                                    item.IntarsiaBinding.RightBindingKnittingElement = intarsiaBindingRight;
                                break;

                            case "ModuleBorderProcessingLeft":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId leftCorrectingKnittingElement))
                                    item.BorderProcessing.LeftCorrectingKnittingElement = leftCorrectingKnittingElement;
                                break;
                            case "ModuleBorderProcessingRight":
                                if (ParseModuleKeKey(attrib, out UnionKeKeyOrId rightCorrectingKnittingElement))
                                    item.BorderProcessing.RightCorrectingKnittingElement = rightCorrectingKnittingElement;
                                break;
                            case "WidthBorderProcessingLeft":
                                item.BorderProcessing.StepLeft = Convert.ToByte(attrib.Value);
                                break;
                            case "WidthBorderProcessingRight":
                                item.BorderProcessing.StepRight = Convert.ToByte(attrib.Value);
                                break;

                            case "BorderPosMode":
                                item.Additional.YcBorderPosInstruction = (YcBorderPosInstruction)Convert.ToByte(attrib.Value);
                                break;
                            case "BorderPosOffset":
                                item.Additional.YcBorderPosNeedleOffset = Convert.ToInt16(attrib.Value);
                                break;

                            case "ColsWithoutKnitIn":
                            {
                                ushort value = Convert.ToUInt16(attrib.Value);
                                // Zero is raised to 1, so CountMinColumns is at least 1: "0"
                                // stores 1 and "4" stores 4.
                                if (value == 0) value = 1;
                                item.KnitIn.CountMinColumns = value;
                                break;
                            }
                            case "CountRowsKnitOut":
                                item.KnitOut.CountRowsNotUsed = Convert.ToUInt16(attrib.Value);
                                break;

                            // These names are only written to the debug output; nothing is stored
                            // on the item.
                            case "__TODO_IN_PHX__FdfCombine": 
                            case "__TODO_IN_PHX__MultiSystemOptimize":
                                System.Diagnostics.Debug.WriteLine($"{attribName}");
                                break;

                            // These attributes are accepted without storing anything and without
                            // the parse-error debug message that unknown names get.
                            case "GuidKnitIn":
                                break;

                            case "PrioKnitIn":
                            case "PrioKnitOut":
                                break;

                            default:
                                // Unknown attribute names are reported through DebugShowParseErr
                                // and skipped; the rest of the item still imports.
                                DebugShowParseErr(attrib, "Ignored");
                                break;
                        }
                    }

                    // Items with any key other than 0xFFFF are stored as read.
                    if (item.Key.Key != 0xFFFF)
                    {
                        table.AddOrReplace(item);
                    }
                    else
                    {
                        // For key 0xFFFF, the multi-gauge border processing element and its step
                        // are carried over from the entry already stored under that key before it
                        // is replaced, so these two fields survive the import. This relies on the
                        // table already holding that entry.
                        ITableItemRefColorParameter itemUntouched = table[new Key16(0x0000_FFFF)];   // untouched Color
                        item.BorderProcessing.MultiGaugeKnittingElement = itemUntouched.BorderProcessing.MultiGaugeKnittingElement;
                        item.BorderProcessing.StepMultiGauge = itemUntouched.BorderProcessing.StepMultiGauge;
                        table.AddOrReplace(item);
                    }
                }
                else
                {
                    DebugShowParseErr(element, "Ignored");
                }

                // Cleared after every child, recognized or ignored, so only the first child can
                // supply border fixation values.
                isTableOneOne = false;
            }

            // Border fixation settings are written only on a full import; with onlyUpdate set,
            // only the table items change.
            if (!onlyUpdate)
            {
                // The settings go to the configuration of the first single pattern of the first
                // order.
                ISinglePatternConfigurationData configData = patternCollection.Orders.FirstOrDefault().OrderedSinglePatterns.FirstOrDefault().Configuration;

                Guid idEmpty = new Guid();
                // Fixed module identifiers that are compared with the parsed left and right module
                // ids to choose the behaviour.
                Guid idGuidKnotToKnitIn = new Guid("08d32ce6-5d14-4783-a7ea-ee89439f5e2b");
                Guid idGuidKnotStart = new Guid("4abb2396-03ec-4dc2-b855-bdbed4c4b765");
                Guid idGuidKnotEnd = new Guid("a628b779-9ee8-4025-8feb-643b479bf900");

                // Offsets outside 1..999 leave BorderFixationDistance unchanged: 12 stores 12,
                // while 0 or 1000 keeps the previous distance.
                if (rowOffsetBorderFixationRowOffset >= 1 && rowOffsetBorderFixationRowOffset <= 999)
                    configData.BorderFixationDistance = (ushort)rowOffsetBorderFixationRowOffset;

                // First case: if each side is either unset or equal to the knit-in knot id, border
                // fixation is switched off. E.g. left unset and right equal to the knit-in knot id
                // gives None.
                if ((idBorderFixationLeft_M1Guid == idEmpty) ||
                    (idBorderFixationLeft_M1Guid == idGuidKnotToKnitIn))
                {
                    if ((idBorderFixationRight_M1Guid == idEmpty) ||
                        (idBorderFixationRight_M1Guid == idGuidKnotToKnitIn))
                    {
                        configData.BorderFixationBehaviour = BorderFixationBehaviourKind.None;
                        return;
                    }
                }
                // Second case: only the exact pair of start knot on the left and end knot on the
                // right enables fixation for multiple yarn carriers per row.
                if ((idBorderFixationLeft_M1Guid == idGuidKnotStart) &&
                     (idBorderFixationRight_M1Guid == idGuidKnotEnd))
                {
                    configData.BorderFixationBehaviour = BorderFixationBehaviourKind.GlobalDefinedForAllYarnCarriers;
                    configData.IsBorderFixationForMultipleYarnCarriersPerRow = true;
                    return;
                }
                // Every other combination falls through to here, e.g. left unset and right equal
                // to the end knot gives a global setting for a single carrier per row.
                configData.BorderFixationBehaviour = BorderFixationBehaviourKind.GlobalDefinedForAllYarnCarriers;
                configData.IsBorderFixationForMultipleYarnCarriersPerRow = false;
            }
        }
        #endregion

        #region Table 1:  YC Pattern  98/256
        /// <summary>
        /// Fills the yarn carrier table of the first order, but only in the Pattern section; with
        /// no order, the null-conditional leaves the table null and the method returns.
        /// </summary>
        private void ReadParameterTableYCPattern(XElement node)
        {
            ITableRefYc? table = null;
            switch (currentSection)
            {
                case Section.Pattern: table = patternCollection.Orders.FirstOrDefault()?.TableYc; break;
            }

            if (table is null) return;

            foreach (XElement element in node.Nodes())
            {
                string name = element.Name.ToString().ToLowerInvariant();
                if (name == "parametertableycitem")
                {
                    // This fresh item is used only until an "index" child replaces it. Attributes
                    // read before "index" go to the discarded object, and an element without
                    // "index" is stored under the key CreateItem gave it.
                    ITableItemRefYc item = table.CreateItem();

                    // -1 marks the cabinet width as not yet known. A "cabinetwidth" child that
                    // comes before "type" supplies the width; otherwise "type" derives it from the
                    // machine definition. A "cabinetwidth" that comes after "type" has no effect
                    // on the stored item.
                    int? tmpCabinetWidth = -1;

                    foreach (XElement attrib in element.Nodes())
                    {
                        string attribName = attrib.Name.ToString().ToLowerInvariant();
                        switch (attribName)
                        {
                            case "index":
                                Key16 key = new Key16 { Key = Convert.ToUInt16(attrib.Value) };
                                // An existing entry with the same index is reused and reset, and a
                                // new one is created otherwise. Either way, the item starts from
                                // reset values with this key.
                                if (table.ContainsKey(key))
                                {
                                    item = table[key];
                                }
                                else
                                {
                                    item = table.CreateItem();
                                }
                                item.Reset();
                                item.Key = key;
                                break;
                            case "itemcolor":
                                // The split result is discarded, so the item color is not stored.
                                attrib.Value.Split(',');
                                break;
                            case "type":
                                YcType ycType = (YcType)Convert.ToByte(attrib.Value);
                                if (tmpCabinetWidth < 0 )
                                {
                                    IMcAttribSupportedYcItem ycTypeDefinition = patternCollection.MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.Type == ycType);
                                    // The machine's width for this carrier type is doubled and
                                    // truncated, e.g. 4.5 gives 9. A type that the machine does
                                    // not list gives 0.
                                    tmpCabinetWidth = ycTypeDefinition is not null ? (int)(ycTypeDefinition.Width * 2.0) : 0;
                                }

                                item.SetTypeAndCabinetWidth(ycType, tmpCabinetWidth.Value);
                                break;
                            case "ffgroundpos":
                                // The text is parsed as a byte first, so any nonzero number gives
                                // true and non-numeric text throws.
                                item.IsFullyFashionBasePosition = Convert.ToBoolean(Convert.ToByte(attrib.Value));
                                break;

                            case "lefthomepos":
                                item.MainNode.LeftHomePosition = Convert.ToByte(attrib.Value);
                                break;
                            case "righthomepos":
                                item.MainNode.RightHomePosition = Convert.ToByte(attrib.Value);
                                break;
                            case "engagingwidthleft":
                                item.EngagingWidthLeft = Convert.ToInt16(attrib.Value);
                                break;
                            case "engagingwidthright":
                                item.EngagingWidthRight = Convert.ToInt16(attrib.Value);
                                break;
                            case "ncc":
                                item.NCCValue = Convert.ToInt16(attrib.Value);
                                break;
                            case "knitsetting":
                                item.KnitInSetting = (KnitInSetting)Convert.ToByte(attrib.Value);
                                break;
                            case "knitinbeforestart":
                                item.IsKnitInBeforeStart = Convert.ToBoolean(Convert.ToByte(attrib.Value));
                                break;
                            case "floatfftransition":
                                item.IsFloatFFTransition = Convert.ToBoolean(Convert.ToByte(attrib.Value));
                                break;
                            case "knitinoppositeside":
                                item.IsKnitInOppositeSide = Convert.ToBoolean(Convert.ToByte(attrib.Value));
                                break;
                            case "basepos":
                                item.BasePosition = (BasePosition)Convert.ToByte(attrib.Value);
                                break;

                            case "assignedyarncolor":
                                item.AssignedYarnColor = Key16.Parse(attrib.Value);
                                break;
                            case "assignedtechniccolor":
                                Key16 keyColor = Key16.Parse(attrib.Value);
                                // Only keys classed as technic colors are linked, and any other
                                // color type is skipped. The linked entry receives this carrier's
                                // key, so "index" must come before this attribute to link the
                                // right key.
                                if (keyColor.GetTableColorType() != TableColorTypes.TechnicColor) break;
                                item.TableTechnicColor[keyColor].AssignedYarnCarrierKey = item.Key;
                                break;

                            case "railinsen2":
                                item.RailInSEN2 = Convert.ToByte(attrib.Value);
                                break;
                            case "railinsen3":
                                item.RailInSEN3 = Convert.ToByte(attrib.Value);
                                break;
                            case "railinsen4":
                                item.RailInSEN4 = Convert.ToByte(attrib.Value);
                                break;

                            case "feedwheelgroup":
                            {
                                Key16 key16FeedWheelGroup = new Key16 { Key = Convert.ToUInt16(attrib.Value) };
                                // A group key of zero leaves FournisseurGroup as it was after the
                                // reset.
                                if (key16FeedWheelGroup.Key == 0) break;
                                item.FournisseurGroup = key16FeedWheelGroup;
                                        break;
                            }

                            case "description":
                                item.MainNode.Description = attrib.Value;
                                break;
                            case "cabinetwidth":
                                // Divides by 254, multiplies by 32 and adds 0.5 before truncating,
                                // which rounds to the nearest integer for positive input: 100
                                // gives 12.598 + 0.5 = 13.098, so 13 is stored.
                                tmpCabinetWidth = (int)(Convert.ToDouble(attrib.Value) / 254.0 * 32.0 + 0.5);
                                break;

                            // Both attributes are accepted without storing anything and without
                            // the parse-error debug message.
                            case "hassubcolors":
                                break;
                            case "originalcolor":
                                break;

                            default: DebugShowParseErr(attrib, "Ignored"); break;
                        }
                    }

                    // Stored under its key, so a repeated index replaces the earlier entry.
                    table.AddOrReplace(item);
                }
                else
                {
                    DebugShowParseErr(element, "Ignored");
                }
            }
        }
        #endregion

        #region Table 2:  Sintral Functions
        /// <summary>
        /// In the Pattern section, both the row table and the global function table are targeted.
        /// In PatternElement only the row table is set, so tableGlobal stays null and the global
        /// handling below is skipped.
        /// </summary>
        private void ReadParameterTableSinFuncDef(XElement node)
        {
            ITableRefRowSintralFunctionCall? table = null;
            ITableRefGlobalSintralFunctionCall? tableGlobal = null;
            switch (currentSection)
            {
                case Section.Pattern:
                    table = patternCollection.PatternProject.TableRowSintralFunctionCall;
                    tableGlobal = patternCollection.PatternProject.TableGlobalSintralFunctionCall;
                    break;
                case Section.PatternElement: 
                    table = currentPatternElementData.PatternProject.TableRowSintralFunctionCall; 
                    break;
            }

            if (table is null) return;

            // Created on the first call and kept afterwards, so definitions accumulate across
            // calls and sections.
            if (tmpTableM1SintralFunctionCall is null) tmpTableM1SintralFunctionCall = new Dictionary<int, ITableItemRefRowSintralFunctionCall>();
            _ = Key16.Empty;

            foreach (XElement element in node.Nodes())
            {
                string name = element.Name.ToString().ToLowerInvariant();
                if (name == "sintralfunctiondefinitionitem")
                {
                    ITableItemRefRowSintralFunctionCall item = table.CreateItem();
                    bool isUsedThisFunction = false;
                    bool isActiveThisFunction = false;
                    // Stays at the enum default unless a defined "functiontype" value is read.
                    GlobalSintralGroupMainIndex functionGroup = default;
                    SintralInstructionPosition? functionPosition = null;

                    foreach (XElement attrib in element.Nodes())
                    {
                        string attribName = attrib.Name.ToString().ToLowerInvariant();

                        switch (attribName)
                        {
                            // Both "functionid" and "functionid_transfer" set the key, so the one
                            // that appears later in the element wins.
                            case "functionid":
                                item.Key = new Key16 { Key = Convert.ToUInt16(attrib.Value) };
                                break;
                            case "functionid_transfer":
                                item.Key = new Key16 { Key = Convert.ToUInt16(attrib.Value) };
                                break;
                            case "functionname":
                                // The name is Base64-decoded and then read as ASCII through the
                                // shared encoder.
                                item.Name = encoder.GetString(ArrayBase64.FromBase64<byte>(attrib.Value, false, null));
                                break;
                            case "functiondefinition":
                            {
                                // Decoded first and then passed to PatchSintralFunctionCode
                                // together with the machine's autarc flag; patching needs the
                                // plain text, so the order matters.
                                item.InstructionCode = encoder.GetString(ArrayBase64.FromBase64<byte>(attrib.Value, false, null));
                                bool isAutarc = patternCollection.MachineData.Attrib.SupportedYc.IsYcTypeAutarc;
                                item.InstructionCode = PatchSintralFunctionCode( item.InstructionCode, isAutarc);
                                break;
                            }

                            case "functiontype":
                            {
                                // An undefined number keeps the default group, but any
                                // "functiontype" element still marks the function as used.
                                int value = Convert.ToInt32(attrib.Value);
                                if (Enum.IsDefined(typeof(GlobalSintralGroupMainIndex), value))
                                {
                                    functionGroup = (GlobalSintralGroupMainIndex)value;
                                }
                                isUsedThisFunction = true;
                                break;
                            }
                            case "sintralinstructionposition":
                                functionPosition = (SintralInstructionPosition)Convert.ToInt32(attrib.Value);
                                break;
                            case "used":
                                // "0" leaves the function inactive, and any other number activates
                                // it.
                                if (Convert.ToInt32(attrib.Value) == 0) break;
                                isActiveThisFunction = true; //manually call
                                break;

                            default:
                                DebugShowParseErr(attrib, "Ignored");
                                break;
                        }
                    }

                    // Only the first definition for each numeric key is kept in the dictionary,
                    // and the description is set only on that stored item. Later duplicates are
                    // not added.
                    if (!tmpTableM1SintralFunctionCall.ContainsKey(item.Key.Key))
                    {
                        item.Description = "Imported from M1plus";
                        tmpTableM1SintralFunctionCall.Add(item.Key.Key, item);
                    }

                    // Global entries are built only for functions with a "functiontype" element
                    // and only in the Pattern section.
                    if (isUsedThisFunction && tableGlobal != null)
                    {
                        Key16 key16 = new Key16(55000); //zB. 55000 = MC0
                        //create always a parent node (zB. root element for TransferBeforeStart) 
                        if (!tableGlobal.ContainsKey(key16))
                        {
                            // The root entry is created once under its fixed key, with a fixed
                            // name and no position, and existing roots are left untouched.
                            ITableItemRefGlobalSintralFunctionCall itemRoot = tableGlobal.CreateItem();
                            itemRoot.Key = key16;
                            itemRoot.Name = " M1plus";
                            itemRoot.Position = null;
                            tableGlobal.AddOrReplace(itemRoot);
                        }

                        // From here on, key16 holds the function's own key instead of the root
                        // key.
                        key16 = new Key16(item.Key.Key);
                        // The last active transfer function wins. If another key was chosen
                        // earlier, its global entry is deactivated first. E.g. active transfer
                        // functions 10 then 12 leave 10 inactive and the configuration key at 12.
                        if ( isActiveThisFunction && (functionGroup == GlobalSintralGroupMainIndex.Transfer))
                        {
                            if ((patternCollection.PatternConfiguration.SintralFunctionTransferKey.Key != Key16.Empty.Key) &&
                                (patternCollection.PatternConfiguration.SintralFunctionTransferKey.Key != key16.Key))
                                tableGlobal[patternCollection.PatternConfiguration.SintralFunctionTransferKey].IsActive = false;
                            patternCollection.PatternConfiguration.SintralFunctionTransferKey = key16;
                        }
                        // The same last-active-wins rule applies to the before-start function and
                        // its configuration key.
                        if ( isActiveThisFunction && (functionGroup == GlobalSintralGroupMainIndex.BeforeStart))
                        {
                            if ((patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey.Key != Key16.Empty.Key) &&
                                (patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey.Key != key16.Key))
                                tableGlobal[patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey].IsActive = false;
                            patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey = key16;
                        }

                        // An existing global entry is kept unchanged, so only the first definition
                        // of a key reaches the global table.
                        if (!tableGlobal.ContainsKey(key16))
                        {
                            ITableItemRefGlobalSintralFunctionCall itemGlobal = tableGlobal.CreateItem();
                            itemGlobal.Key = key16;
                            itemGlobal.Name = item.Name;
                            itemGlobal.InstructionCode = item.InstructionCode;
                            itemGlobal.Description = "Imported from M1plus";
                            itemGlobal.IsActive = isActiveThisFunction;
                            // A position is kept only for the Transfer group; all other groups get
                            // null.
                            if (functionGroup == GlobalSintralGroupMainIndex.Transfer)
                                itemGlobal.Position = functionPosition;
                            else
                                itemGlobal.Position = null;

                            tableGlobal.AddOrReplaceRef(itemGlobal);
                        }
                    }
                }
                else
                {
                    // Child elements that are not function definitions are reported and skipped.
                    DebugShowParseErr(element, "Ignored");
                }

            }
        }
        #endregion

        #endregion
    }
}
