/*
 * Reads one pattern row's per-needle data from XML, orders the row's Yc entries, and hands each
 * pattern table node to its own reader. All three methods share importer state: ReadNeedleData and
 * SortYcsInRow write into currentRow, and SortYcsInRow consumes and then empties ycsOfCurrentRow.
 * ReadNeedleData decodes each child node's Base64 text into a typed array and stores it on
 * currentRow under a NeedleDataKind. SortYcsInRow reads the row's front and rear color index data
 * to find plating and technic colors, so it only finds them once that data is on the row.
 * ReadTables is a plain dispatcher keyed on the lower-cased node name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
namespace Phx.Components.Business.Importers.M1Import
{
 public partial class ImportSPF : IImportSPF
 {
 /// <summary>
 /// Walks the child elements of one needle data node in document order and stores each decoded
 /// array on currentRow. Unknown names are reported and skipped. After every child, whatever its
 /// name, any non-zero rear racking value on the row is applied to the needle data.
 /// </summary>
 private void ReadNeedleData(XElement node)
 {

 // Local flag that is set to true once transparency has been written for this row.
 bool importedSymbolsShortMeansWhite = false;

 // Stays null until an m1needlepositionflags node has been read, so only color nodes that come
 // after it in the document get their keys cleared.
 byte[] needleFlags = null;
 foreach (XElement currentNode in node.Nodes())
 {
 // Lower-casing makes the element name match case-insensitively, so "NeedleActionFront" and
 // "needleactionfront" take the same branch.
 string nodeName = currentNode.Name.ToString().ToLowerInvariant();
 switch (nodeName)
 {
 case "m1needlepositionflags":
 //In deq-file, file contains this informations as 3 bits of int array
 needleFlags = ArrayBase64.FromBase64<byte>(currentNode.Value, false);
 break;
 // Both element names decode to the same front action array.
 case "needleactionfront_4devore1sys":
 case "needleactionfront":

 // Each case follows the same pattern: Create an empty container of the kind, fill it from the
 // Base64 text, then Set it on the row. A later node writing the same kind replaces the earlier
 // data.
 INeedleDataBaseRw needleActionFront = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.NeedleActionFront);
 needleActionFront.Set(ArrayBase64.FromBase64<NeedleActionId>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
 break;

 case "needleactionrear":
 INeedleDataBaseRw needleActionRear = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.NeedleActionRear);
 needleActionRear.Set(ArrayBase64.FromBase64<NeedleActionId>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
 break;

 // Rear actions of this variant go to the ordinary NeedleActionRear kind, and the row's
 // SystemModificationRear data is also written back.
 case "needleactionrear_4devore1sys":

 INeedleDataBaseRw needleActionRearDevore1Sys = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.NeedleActionRear);

 // GetOrDefault followed by GetWriteable starts from whatever modification data the row already
 // holds, not from an empty container.
 INeedleDataSystemModificationRearRw needleSystemModificationRear = currentRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
 NeedleActionId[] needleActionRearArray = ArrayBase64.FromBase64<NeedleActionId>(currentNode.Value, false);
 for (int i=0; i < needleActionRearArray.Length; i++)
 {
 if (false /* other version: needleActionRearArray[i] == NeedleActionId.Act || (needleActionRearArray[i] == NeedleActionId.Out) */)
 {
 // other version: needleSystemModificationRear[i] |= SystemModificationKind.Devore1System;
 }
 if (false /* other version: needleActionRearArray[i] == NeedleActionId.ActSecondSystem || (needleActionRearArray[i] == NeedleActionId.OutSecondSystem) */)
 {
 // other version: needleActionRearArray[i] = NeedleActionId.Act;
 }
 }
 needleActionRearDevore1Sys.Set(needleActionRearArray);
 currentRow.Set(NeedleDataKind.NeedleActionRear, needleActionRearDevore1Sys);
 currentRow.Set(NeedleDataKind.SystemModificationRear, needleSystemModificationRear);
 break;

 case "needlecolorfront":
 if (false /* other version: currentStateData.StateKind == StateKind.KnittingGuideRows && currentModuleData.ModuleType == ModuleTypes.Design */ && m1ImportOption_IgnoreDrawingKeColor)
 {
 //Import esenial color indexes for graphical calculation and ignore drawing key
 break;
 }

 INeedleDataBaseRw needleColorFront = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.ColorIndexFront);
 Key16[] needlesColorFrone = ArrayBase64.FromBase64<Key16>(currentNode.Value, false);
 // The loop runs over the flag array's length and uses the same index into the color array.
 if (needleFlags != null)
 {
 for (int i = 0; i < needleFlags.Length; i++)
 {
 // Only a flag with all three low bits set clears the key: for example 0x0F & 7 = 7 sets the key
 // to 0, while 0x05 & 7 = 5 keeps it.
 if ((needleFlags[i] & 7) == 7)
 needlesColorFrone[i].Key = 0;
 }
 }
 needleColorFront.Set(needlesColorFrone);
 currentRow.Set(NeedleDataKind.ColorIndexFront, needleColorFront);
 break;

 case "needlecolorrear":
 if (false /* other version: currentStateData.StateKind == StateKind.KnittingGuideRows && currentModuleData.ModuleType == ModuleTypes.Design */ && m1ImportOption_IgnoreDrawingKeColor)
 {
 //Import esenial color indexes for graphical calculation and ignore drawing key
 break;
 }

 INeedleDataBaseRw needleColorRear = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.ColorIndexRear);
 Key16[] needlesColorRear = ArrayBase64.FromBase64<Key16>(currentNode.Value, false);
 if (needleFlags != null)
 {
 for (int i = 0; i < needleFlags.Length; i++)
 {
 if ((needleFlags[i] & 7) == 7)
 needlesColorRear[i].Key = 0;
 }
 }
 needleColorRear.Set(needlesColorRear);
 currentRow.Set(NeedleDataKind.ColorIndexRear, needleColorRear);
 break;

 case "needleflags4processca":
 // Stored as a raw byte array in the row's custom metadata under a fixed name, not as needle data.
 CustomMetaDataItem item1 = new CustomMetaDataItem();
 item1.Value = ArrayBase64.FromBase64<byte>(currentNode.Value, false);
 currentRow.MetaData.SetCustomMetaData("NeedleFlags4ProcessCa",item1);
 break;

 case "formpartcolor4processca":
 // Decoded as short values and kept in custom metadata, like the flags above.
 CustomMetaDataItem item2 = new CustomMetaDataItem();
 item2.Value = ArrayBase64.FromBase64<short>(currentNode.Value, false);
 currentRow.MetaData.SetCustomMetaData("FormPartColor4ProcessCa",item2);
 break;

 case "preconditionmodulelink":
 // Marks the element being imported as a precondition module before its data is stored.
 currentElementImportMetaData.isPreconditionModule = true;

 // The same Base64 text is decoded twice: once as Key16 values into ColorIndexRear, and once as
 // KeKey16 values into KeKey.
 INeedleDataBaseRw needleColorPreconditionFront = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.ColorIndexRear);
 needleColorPreconditionFront.Set(ArrayBase64.FromBase64<Key16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.ColorIndexRear, needleColorPreconditionFront);

 INeedleDataBaseRw needleColorPreconditionRear = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.KeKey);
 needleColorPreconditionRear.Set(ArrayBase64.FromBase64<KeKey16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.KeKey, needleColorPreconditionRear);
 break;

 case "preconditionmoduleoffsetx":
 // The offset array is stored both as front color keys and as KeOffsetX.
 INeedleDataBaseRw precondrementOffsetX = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.ColorIndexFront);
 precondrementOffsetX.Set(ArrayBase64.FromBase64<Key16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.ColorIndexFront, precondrementOffsetX);

 // The second decode stores the same offsets as UInt16 values under KeOffsetX.
 INeedleDataBaseRw needleModulOffsetXPreconditionRear = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.KeOffsetX);
 needleModulOffsetXPreconditionRear.Set(ArrayBase64.FromBase64<UInt16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.KeOffsetX, needleModulOffsetXPreconditionRear);
 break;

 case "modulenumber":
 // Writes the same KeKey kind as preconditionmodulelink, so whichever of the two nodes comes later
 // in the document wins.
 INeedleDataBaseRw needleColorPreconditionRear1 = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.KeKey);
 needleColorPreconditionRear1.Set(ArrayBase64.FromBase64<KeKey16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.KeKey, needleColorPreconditionRear1);
 break;

 case "moduleoffsetx":
 INeedleDataBaseRw needleModulOffsetX = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.KeOffsetX);
 needleModulOffsetX.Set(ArrayBase64.FromBase64<UInt16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.KeOffsetX, needleModulOffsetX);
 break;

 case "moduleoffsety":
 INeedleDataBaseRw needleModulOffsetY = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.KeOffsetY);
 needleModulOffsetY.Set(ArrayBase64.FromBase64<UInt16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.KeOffsetY, needleModulOffsetY);
 break;

 case "auxsymbols":
 // Row content symbols are stored with SetEx and a true flag. Afterwards the row is marked as a
 // design row whenever a current module is set.
 INeedleDataSymbolIdRw needleRowContentKind = currentRow.Create<INeedleDataSymbolIdRw>(NeedleDataKind.RowContentKind);
 needleRowContentKind.Set(ArrayBase64.FromBase64<SymbolId>(currentNode.Value, false));
 currentRow.SetEx(NeedleDataKind.RowContentKind, needleRowContentKind, true);
 //To be downward compatiple, detect designrows if current module is not a preconditionmodule or a lead-in module.
 if (this.currentModuleData != null
 && true /* other version: this.currentModuleData.KnittingElementType != KnittingElementTypes.PreconditioningModule */
 && true /* other version: this.currentModuleData.KnittingElementType != KnittingElementTypes.LeadInModule */)
 currentRow.IsDesignRow = true;
 if (false /* other version: currentStateData.StateKind == StateKind.EmptyKnitting */ && (needleRowContentKind.Contains((SymbolId)0x0801) || needleRowContentKind.Contains((SymbolId)0x04e1)))
 {
 //Set all needels transparent if device has no layer 4 and this is the default empty row above the last row of the module, or this is the precondition module
 INeedleDataTransparencyRw transparency = currentRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
 for (int i = 0; i < needleRowContentKind.Length; i++)
 {
 if (needleRowContentKind[i] == (SymbolId)0x0801
 || needleRowContentKind[i] != (SymbolId)0x04e1)
 transparency[i] = NeedleTransparency.Transparent;
 else if (!importedSymbolsShortMeansWhite)
 {
 // other version: transparency[i] = NeedleTransparency.White;
 }
 }
 importedSymbolsShortMeansWhite = true;
 currentRow.Set(NeedleDataKind.Transparency, transparency);
 }

 if (false /* other version: (currentStateData.StateKind == StateKind.KnittingGuideRows || currentStateData.StateKind == StateKind.KnittingRows || currentStateData.StateKind == StateKind.KnittingPreconditioningRow) */ && currentRow.IsDesignRow)
 {
 //Clear actions for all no holding needals
 INeedleDataNeedleActionFrontRw designRowActionFront = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
 INeedleDataNeedleActionRearRw designRowActionRear = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
 for (int i = 0; i < needleRowContentKind.Length; i++)
 {
 if (needleRowContentKind[i] != (SymbolId)0x0801 && needleRowContentKind[i] != (SymbolId)0x04e1)
 {
 designRowActionFront[i] = NeedleActionId.Not;
 designRowActionRear[i] = NeedleActionId.Not;
 }
 else
 {
 // other version: designRowActionFront[i] = NeedleActionId.Holding;
 // other version: designRowActionRear[i] = NeedleActionId.Holding;
 }
 }
 currentRow.Set(NeedleDataKind.NeedleActionFront, designRowActionFront);
 currentRow.Set(NeedleDataKind.NeedleActionRear, designRowActionRear);
 }
 break;

 case "npsfront":
 // The nps and np cases fill the second-stitch-length and stitch-length-index kinds for front and
 // rear. They differ only in element type: StitchLengthSecondKind or Key16.
 INeedleDataBaseRw needleNPSlistFront = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.StitchLengthSecondFront);
 needleNPSlistFront.Set(ArrayBase64.FromBase64<StitchLengthSecondKind>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.StitchLengthSecondFront, needleNPSlistFront);
 break;

 case "npsrear":
 INeedleDataBaseRw needleNPSlistRear = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.StitchLengthSecondRear);
 needleNPSlistRear.Set(ArrayBase64.FromBase64<StitchLengthSecondKind>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.StitchLengthSecondRear, needleNPSlistRear);
 break;

 case "npfront":
 INeedleDataBaseRw needleNPlistFront = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.StitchLengthIndexFront);
 needleNPlistFront.Set(ArrayBase64.FromBase64<Key16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.StitchLengthIndexFront, needleNPlistFront);
 break;

 case "nprear":
 INeedleDataBaseRw needleNPlistRear = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.StitchLengthIndexRear);
 needleNPlistRear.Set(ArrayBase64.FromBase64<Key16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.StitchLengthIndexRear, needleNPlistRear);
 break;

 // "formmodulekey" and "shape" both fill FormModuleKey with KeKey16 values.
 case "formmodulekey":
 case "shape":
 INeedleDataBaseRw needleShape = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.FormModuleKey);
 needleShape.Set(ArrayBase64.FromBase64<KeKey16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.FormModuleKey, needleShape);
 break;

 case "shapeflags":
 INeedleDataBaseRw needleShapeFlags = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.FormFlags);
 // Unlike the other cases, this decode passes typeof(uint) as an extra argument to FromBase64.
 needleShapeFlags.Set(ArrayBase64.FromBase64<FormFlags>(currentNode.Value, false, typeof(uint)));
 currentRow.Set(NeedleDataKind.FormFlags, needleShapeFlags);
 break;

 // other version: case "masrcvisrow":
 // other version: INeedleDataBaseRw needleMaschineVisibleState = currentRow.Create<INeedleDataBaseRw>(NeedleDataKind.MachineRowState);
 // other version: needleMaschineVisibleState.Set(ArrayBase64.FromBase64<UInt32>(currentNode.Value, false));
 // other version: currentRow.Set(NeedleDataKind.MachineRowState, needleMaschineVisibleState);
 // other version: break;

 case "needlerangemarks":
 // Range marks are written into the row's existing container, obtained through GetOrDefault and
 // GetWriteable, rather than a freshly created one.
 INeedleDataRangeMarksRw needleRangeMarks = currentRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
 needleRangeMarks.Set(ArrayBase64.FromBase64<NeedleRangeMark>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.NeedleRangeMarks, needleRangeMarks);
 break;

 case "formbordercolorkey":

 // Border keys and transparency are edited together, because some key values also change a
 // needle's transparency.
 INeedleDataTransparencyRw needleTransparency = currentRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
 INeedleDataFormBorderColorKeyRw needleLayer4BorderKeys = currentRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();

 Key16[] keys = ArrayBase64.FromBase64<Key16>(currentNode.Value, false);
 NeedleTransparency[] transparencies = new NeedleTransparency[keys.Length];
 bool somethingChanged = false;
 // The loop stops at the shorter of the key array and the existing transparency data. Entries of
 // transparencies past that point keep the enum's default value.
 for (int i = 0; i < keys.Length && i < needleTransparency.Length ; ++i)
 {
 // A key of 0xFFFF is stored as 0 and marks that needle Translucent. For example, keys [5, 0xFFFF,
 // 7] become [5, 0, 7], with transparencies [old, Translucent, old].
 if (keys[i].Key == 0xFFFF)
 {
 keys[i].Key = 0;
 transparencies[i] = NeedleTransparency.Translucent;
 somethingChanged = true;
 }
 else
 transparencies[i] = needleTransparency[i];
 }
 needleLayer4BorderKeys.Set(keys);
 currentRow.Set(NeedleDataKind.FormBorderColorKey, needleLayer4BorderKeys);
 // Transparency is only written back when at least one key was replaced, so a row without such
 // keys keeps its transparency data untouched.
 if (somethingChanged)
 {
 needleTransparency.Set(transparencies);
 currentRow.Set(NeedleDataKind.Transparency, needleTransparency);
 importedSymbolsShortMeansWhite = true;
 }
 break;

 case "formmarkkey":
 // Mark keys are copied into the row's existing container unchanged.
 INeedleDataFormMarkKeyRw needleLayer4MarkKeys = currentRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
 needleLayer4MarkKeys.Set(ArrayBase64.FromBase64<Key16>(currentNode.Value, false));
 currentRow.Set(NeedleDataKind.FormMarkKey, needleLayer4MarkKeys);
 break;

 default:
 // Unknown element names are only reported and do not stop the import.
 DebugShowParseErr(currentNode, "Ignored");
 break;
 }
 // Runs after every child node, including ignored ones. Nothing happens when the value is null or
 // zero.
 IControlDataRackingRearValue racking = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
 if (racking.Value != null)
 {
 if (racking.Value.Value != 0)
 currentRow.UpdateNeedleDataRacking(racking.Value.Value);
 }
 }
 }


 /// <summary>
 /// Rebuilds the row's Yc list in the order given by ListComparer, then empties ycsOfCurrentRow for
 /// the next row. Entries with a plating color are written back as the plating table's colors in
 /// sequence.
 /// </summary>
 private void SortYcsInRow()
 {
 int count = 0;
 int actualPlatingColor = 0;
 List<YcInfo> ycSorter = new List<YcInfo>();

 // With no collected entries, the row's Yc data is left as it is.
 if (ycsOfCurrentRow.Count() == 0)
 return;

 ITableRefPlatingColor platingColorTable = patternCollection.PatternProject.TablePlatingColor;

 //Write all Colors as a tuple into a list with additional information
 IControlDataYcsRw currentControlDataYcs = currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

 INeedleDataColorIndex neeldeDataColorIndexFront = currentRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
 INeedleDataColorIndex neeldeDataColorIndexRear = currentRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear);

 foreach (IControlDataYcRw currentYc in ycsOfCurrentRow)
 {
 var t = new YcInfo();
 t.color = currentYc.YcColorKey.Key;
 t.position = currentYc.ColorPosLeftNeedle;

 //Plating color is populated from stitchlist, but also from the preceding column front or rear
 t.platingColor = 0;
 // Plating color comes from the front color index at the Yc's left needle position, or from the
 // rear one if the front is not a plating color. Technic color is read from the front only.
 t.technicColor = 0;
 if (neeldeDataColorIndexFront[t.position].GetTableColorType() == TableColorTypes.PlatingColor)
 t.platingColor = neeldeDataColorIndexFront[t.position].Key;
 else if (neeldeDataColorIndexRear[t.position].GetTableColorType() == TableColorTypes.PlatingColor)
 t.platingColor = neeldeDataColorIndexRear[t.position].Key;
 if (neeldeDataColorIndexFront[t.position].GetTableColorType() == TableColorTypes.TechnicColor)
 {
 // A front technic color is also written to the Yc itself as its used design color key.
 t.technicColor = neeldeDataColorIndexFront[t.position].Key;
 currentYc.UsedDesignColorKey = (Key16)t.technicColor;
 }
 ycSorter.Add(t);
 }

 //Sort the list
 ycSorter.Sort(new ListComparer());

 //Write back the sorted list to the yc table
 foreach (YcInfo currentYcInfo in ycSorter)
 {

 //Workaround for imported sorting
 int actColor = currentYcInfo.color;
 // Consecutive sorted entries with the same plating color take successive colors of that plating
 // table item. For example, plating colors 3, 3, 5 give item 3 keys 0 and 1, then item 5 key 0. A
 // 0 between two 3s does not reset the count.
 if (currentYcInfo.platingColor != 0)
 {
 // The counter resets only when the plating color differs from the last one seen.
 if (actualPlatingColor != currentYcInfo.platingColor)
 {
 actualPlatingColor = currentYcInfo.platingColor;
 count = 0;
 }
 // Indexes the plating color table with the plating color as a Key16.
 ITableItemRefPlatingColor pcolor = platingColorTable[(Key16)currentYcInfo.platingColor];
 actColor = pcolor.GetColorKey(count).Key;
 count++;
 }
 // Find returns the first Yc whose key matches, so two sorted entries that resolve to the same key
 // both add that first Yc.
 IControlDataYcRw snd = ycsOfCurrentRow.Find(delegate(IControlDataYcRw entry) { return (entry.YcColorKey.Key == actColor); });
 // Entries whose resolved key matches no collected Yc are dropped from the rebuilt list.
 if (snd != null) currentControlDataYcs.Add(snd);
 }

 //Write back the sorted list of yc colors to the current row
 currentRow.Set(ControlDataKind.Ycs, currentControlDataYcs);

 //Clear sorting list and sorted Ycs for the next row
 ycsOfCurrentRow.Clear();
 }

 /// <summary>
 /// Dispatches each child table node to its reader by lower-cased name and returns Success in every
 /// case. Exceptions from the readers propagate to the caller.
 /// </summary>
 private ImportResultKind ReadTables(XElement node, bool onlyUpdate)
 {
 // Elapsed time is written with Trace.TraceInformation only when traceSwitch is enabled.
 Stopwatch stopWatch = new Stopwatch();
 stopWatch.Start();
 foreach (XElement currentNode in node.Nodes())
 {
 string nodeName = currentNode.Name.ToString().ToLowerInvariant();
 switch (nodeName)
 {
 case "colortable":
 ReadParameterTableColor(currentNode);
 break;
 case "platingcolortable":
 ReadParameterTableColorPlating(currentNode, false);
 break;
 case "multisystemcolortable":
 ReadParameterTableColorMultiSystem(currentNode);
 break;
 case "parametertablenppattern":
 ReadParameterTableNPPattern(currentNode);
 break;
 case "parametertablespeed":
 ReadParameterTableCarriageSpeedPattern(currentNode);
 break;
 // The plain and "_for_merge" node names call the same reader, differing only in the last boolean
 // argument.
 case "parametertablewaz":
 ReadParameterTableTakeDownMainPattern(currentNode, onlyUpdate, false);
 break;
 case "parametertablewaz_for_merge":
 ReadParameterTableTakeDownMainPattern(currentNode, onlyUpdate, true);
 break;
 case "parametertablewazaux":
 ReadParameterTableTakeDownAuxiliaryPattern(currentNode);
 break;
 case "parametertablenps":
 ReadParameterTableNPSPattern(currentNode);
 break;
 case "parametertablevnp":
 ReadParameterTablePNPPattern(currentNode);
 break;
 case "parametertablevk":
 ReadParameterTableVkPattern(currentNode);
 break;
 case "parametertableydi":
 ReadParameterTableYdiPattern(currentNode, onlyUpdate);
 break;
 case "parametertableyci":
 ReadParameterTableYciPattern(currentNode);
 break;
 // A cycles node is read twice, first by the cycles reader and then by the column cycles reader,
 // which also receives onlyUpdate.
 case "parametertablecycles":
 ReadParameterTableCyclesPattern(currentNode);
 ReadParameterTableColumnCyclesPattern(currentNode, onlyUpdate);
 break;
 case "parametertableypi":
 ReadParameterTableYpiPattern(currentNode);
 break;
 case "colorparametertable":
 ReadParameterTableColorParameter(currentNode, onlyUpdate);
 break;
 case "parametertableyc":
 ReadParameterTableYCPattern(currentNode);
 break;
 case "parametertableycplating":
 ReadParameterTablePlatingYarnCarrier(currentNode);
 break;
 case "parametertablesintralfunctiondefinition":
 ReadParameterTableSinFuncDef(currentNode);
 break;
 case "parametertablejaquard":
 ReadParameterTableJaquard(currentNode);
 break;
 // The belt take-down table follows the same pattern: false for the plain name, true for the
 // "_for_merge" name.
 case "parametertablebaz":
 ReadParameterTableTakeDownBelt(currentNode, false);
 break;
 case "parametertablebaz_for_merge":
 ReadParameterTableTakeDownBelt(currentNode, true);
 break;
 case "parametertablepresserfootcorrection":
 ReadParameterTablePresserFootCorrectiont(currentNode);
 break;
 case "parametertablefeedwheelgroup":
 ReadParameterTableFournisseurGroup(currentNode);
 break;
 case "formbordercolortable":
 ReadTableFormBorderColor(currentNode);
 break;
 case "formmarkstable":
 ReadTableFormMarks(currentNode);
 break;
 case "formpiecetable":
 ReadTableFormPiece(currentNode);
 break;
 // Unrecognized table nodes are reported and skipped.
 default:
 DebugShowParseErr(currentNode, "Ignored");
 break;
 }
 stopWatch.Stop();

 // The trace message is emitted inside the loop, once per child table node.
 if (traceSwitch.Enabled)
 Trace.TraceInformation("ReadPatternParameterTables: {0} ms", stopWatch.ElapsedMilliseconds);
 }
 // There is no failure result here, so callers always see Success unless an exception escapes.
 return ImportResultKind.Success;
 }
 }
}
