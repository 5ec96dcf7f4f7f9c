/*
 * Reads the technical-configuration element of an M1 import and writes its values into the pattern
 * collection's project configuration, the default control data of the current state, the
 * colour-parameter entry stored under key 65535, and the Sintral print table.
 * ReadTechnicConfiguration first sets three defaults. It then walks the direct children once, in
 * document order, choosing a case by the lower-cased element name and writing each parsed value
 * straight to its target, so a later tag with the same target overwrites an earlier one. One pair
 * of tags depends on order: usecomb reads a flag left by an earlier castoffbeforestart. A TryParse
 * failure jumps to a shared error case that only reports and then continues, whereas a Convert or
 * Enum.Parse failure throws, ends the loop and makes the method return RequiredTagMissing without
 * writing the colour entry back.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Key16 = Phx.Components.Data.Key16;
using System.Windows;
using System.Diagnostics;
using Phx.Components.Data;
using MessageBox = System.Windows.MessageBox;
namespace Phx.Components.Business.Importers.M1Import
{
    /// <summary>
    /// Imports M1 files
    /// </summary>
    public partial class ImportSPF : IImportSPF
    {
        /// <summary>
        /// Applies each recognised child of node to the configuration targets. It returns Success
        /// once the loop and the colour-entry write-back have finished, even when some children
        /// were reported through the error or default case. Any exception raised inside the loop
        /// yields RequiredTagMissing instead. Because tecConfig and the default control data are
        /// changed in place rather than through a copy, the writes made before a failing tag stay
        /// applied and nothing is rolled back.
        /// </summary>
        private ImportResultKind ReadTechnicConfiguration(XElement node)
        {
            // Set only by a castoffbeforestart child and read only by a usecomb child. Siblings
            // are handled in document order, so a castoffbeforestart that comes after usecomb has
            // no effect on the comb usage that was already chosen.
            bool castOffBeforeStart = false;

            // Objekt-Variablen
            //
            IProjectConfigurationData tecConfig = patternCollection.PatternConfiguration;
            _ = patternCollection.Orders.FirstOrDefault().OrderedSinglePatterns.FirstOrDefault().Configuration;
            // Source table for the default colour-parameter entry. The null-conditional indexer on
            // the next line turns a missing table into a null entry instead of an exception.
            ITableRefColorParameter tableColorParameter = patternCollection.PatternProject.TableColorParameter;
            // Entry without reference
            ITableItemRefColorParameter tableEntryColorParameterDefault = tableColorParameter?[new Key16((ushort)65535)];

            // Initialisieren der Standardwerte: Notwendig da: 
            // 1. Primäre Standards beim Onload ins DB schon da sind z.B. wenn die Logik keine Daten zum Ändern von Standardwerten anbietet
            // 2. Diese werden benötigt im die Werte aus dem DB zu holen
            tecConfig.AutomaticClampAndCutMode = ClampAndCutMode.ManualClampWithControlData;
            // These defaults stay until a matching child replaces them.
            // automaticclampopenrowcount, rowstocloseclampafterstart or
            // automaticclampandcutafterstartandend change the clamp mode. knitinbeforestart
            // replaces Free with Specified or WithOutKnot. The two single-bed equalize tags
            // replace DoNotEqualize.
            tecConfig.KnitInBeforeStart = KnitInBeforeStartKind.Free;
            tecConfig.EqualizeRackingOnStrokeInSingleBedKnitting = EqualizeRackingKind.DoNotEqualize;

            // alle Childs vom Konfigurations-Node durchgehen
            try
            {
                // Elements returns only direct children, so nested descendants are never visited.
                // Each child is handled on its own, and when several tags aim at the same
                // property, the last one in the file wins.
                foreach (XElement childNode in node.Elements())
                {
                    // XName.ToString gives the bare local name only for elements without a
                    // namespace; a namespaced element is prefixed with its namespace in braces,
                    // matches no case and ends in default. Lower-casing with the invariant culture
                    // makes the match case-insensitive, so S0YOnMcStart and s0yonmcstart both
                    // reach the first case.
                    switch (childNode.Name.ToString().ToLowerInvariant())
                    {
                        // Byte flags like this one treat any value from 1 to 255 as true and 0 as
                        // false, so 2 gives true. Non-numeric text or text outside the byte range,
                        // such as yes or 256, goes to the error case instead of throwing.
                        case "s0yonmcstart":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.DoS0YOnMcStart = val == 0 ? false : true;
                                }
                                else
                                {
                                    // goto case moves control into the error case, which reports
                                    // the element and breaks. The foreach then goes on with the
                                    // next sibling, so one bad value does not stop the import, and
                                    // the property keeps its previous value.
                                    goto case "error";
                                }
                                break;
                            }

                        case "s0ybeforemcstop":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.DoS0YBeforeMcStop = val == 0 ? false : true;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }

                        // These two text tags are copied as they are, with no checking; an empty
                        // element stores an empty string.
                        case "messagetextmcstop": tecConfig.MessageTextMcStop = childNode.Value; break;
                        case "furthercommands": tecConfig.FurtherCommands = childNode.Value; break;

                        // Same byte-flag rule as s0yonmcstart: any non-zero byte sets the flag, 0
                        // clears it, and unparsable text goes to the error case.
                        case "stitchlengthinmm":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);

                                if (isNumeric == true)
                                {
                                    tecConfig.IsStitchLengthInMM = val == 0 ? false : true;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }
                        case "grouptransferrows":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.DoGroupTransferRows = val == 0 ? false : true;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }
                        case "minimizesintralbyfunction":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.DoMinimizeSintralByFunction = val == 0 ? false : true;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }
                        // mseck, mseci and msecc accept only 0 to 255 and store the byte
                        // unchanged. mseckcountrows, below, allows the wider ushort range of 0 to
                        // 65535.
                        case "mseck":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.ValueMsecK = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;

                            }
                        case "mseckcountrows":
                            {
                                // The ushort parse rejects negative text and anything above 65535,
                                // for example 70000, and sends it to the error case.
                                bool isNumeric = ushort.TryParse(childNode.Value, out ushort val);
                                if (isNumeric == true)
                                {
                                    tecConfig.MsecKRows = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }
                        case "mseci":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.ValueMsecI = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;

                            }
                        case "msecc":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.ValueMsecC = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;

                            }
                        // The byte is stored as a number rather than turned into a flag, so a
                        // value such as 3 reaches SensUsed unchanged.
                        case "sensused":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.SensUsed = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;

                            }
                        case "sendistance":
                            {
                                // Parsed as uint, so negative text such as -1 goes to the error
                                // case instead of wrapping to a large value.
                                bool isNumeric = uint.TryParse(childNode.Value, out uint val);
                                if (isNumeric == true)
                                {
                                    tecConfig.SenDistance = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;

                            }
                        // Same byte-flag rule as the tags above; non-zero means true.
                        case "usecarriagespeednpj":
                            {
                                bool isNumeric = byte.TryParse(childNode.Value, out byte val);
                                if (isNumeric == true)
                                {
                                    tecConfig.UseCarriageSpeedNpj = val == 0 ? false : true;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }
                        case "valuemsecnpj":
                            {
                                // Parsed as ushort and stored unchanged, from 0 to 65535.
                                bool isNumeric = ushort.TryParse(childNode.Value, out ushort val);
                                if (isNumeric == true)
                                {
                                    tecConfig.ValueMsecNpj = val;
                                }
                                else
                                {
                                    goto case "error";
                                }
                                break;
                            }
                        case "cycleswitchinsintralsetup2":
                            // Enum.Parse without an ignoreCase argument is case-sensitive, so a
                            // member name with different casing throws. Any throw here ends the
                            // whole loop through the catch block with RequiredTagMissing. Numeric
                            // text is accepted even when no member has that value.
                            tecConfig.CycleSwitchInSintralSetup2 = (CycleSwitchInSintral)Enum.Parse(typeof(CycleSwitchInSintral), childNode.Value);
                            break;
                        case "needlebedcenter":
                            // The column number is converted inside the predicate, so it is parsed
                            // again for each column until one matches. Invalid text throws only
                            // when Columns is not empty. If no column has that number, the tag is
                            // dropped without a report.
                            var column = currentStateData.Columns
                               .FirstOrDefault((column1) => column1.ColumnNumber == Convert.ToUInt16(childNode.Value));
                            if (column == null)
                            {
                                break;
                            }
                            // Only the matching column is flagged here; this code does not clear
                            // the flag on any other column.
                            column.IsNeedleBedCenter = true;
                            break;
                        case "presserfoots":
                            PresserFootS presserfoot;
                            // Enum.TryParse accepts member names and also numeric strings,
                            // including numbers that have no defined member. Only text that is
                            // neither a name nor a number fails and goes to the error case.
                            if (!Enum.TryParse(childNode.Value, out presserfoot))
                            {
                                goto case "error";
                            }
                            // Control data follows a fixed sequence: read the entry, make it
                            // writeable, change it, store it. Get fetches the PresserFootS entry
                            // from the default control data, and GetWriteable gives the writable
                            // interface. The Set call after the setter is what stores the changed
                            // entry back into DefaultControlData.
                            IControlDataPresserFootSRw controlDataPresserFootSRw = currentStateData.DefaultControlData
                                .Get<IControlDataPresserFootS>(ControlDataKind.PresserFootS)
                                .GetWriteable();
                            controlDataPresserFootSRw.SetPresserFootInstruction(presserfoot);
                            currentStateData.DefaultControlData.Set(controlDataPresserFootSRw);
                            break;
                        case "sen1startposition":
                            // Same Enum.TryParse rule as presserfoots; Sen1StartPosition is
                            // written only when parsing succeeds.
                            if (!Enum.TryParse(childNode.Value, out Sen1StartPosition sen1StartPosition))
                            {
                                goto case "error";
                            }
                            tecConfig.Sen1StartPosition = sen1StartPosition;
                            break;
                        case "sen1startatneedle":
                            bool isNumericStartAtneedle = uint.TryParse(childNode.Value, out uint Sen1StartAtNeedleIndex);
                            if (isNumericStartAtneedle == true)
                            {
                                // The file gives a 1-based needle number, and the configuration
                                // stores a 0-based index, so 12 becomes 11. Zero stays 0 instead
                                // of wrapping below zero, which means both 0 and 1 end up as index
                                // 0.
                                tecConfig.Sen1StartAtNeedleIndex = Sen1StartAtNeedleIndex > 0 ? Sen1StartAtNeedleIndex - 1 : Sen1StartAtNeedleIndex;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        case "moduleknityghomeke":
                            // ParseModuleKeKey turns the element into a module key. A false result
                            // goes to the error case and leaves the previous KnitYgHomeKe
                            // unchanged.
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId knitYgHomeKe))
                            {
                                goto case "error";
                            }
                            tecConfig.KnitYgHomeKe = knitYgHomeKe;
                            break;
                        case "moduleygforopenneckke":
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId ygForOpenNeckKe))
                            {
                                goto case "error";
                            }
                            tecConfig.YgForOpenNeckKe = ygForOpenNeckKe;
                            break;
                        // reference versions of SizeTableCycle - the first is deprecated
                        case "sizetablecycle":
                        // Both spellings share this case, so whichever one appears last in the
                        // file decides SizeTableCycle.
                        case "sizetablecyclecounter":
                            bool isNumericSTC = short.TryParse(childNode.Value, out short SizeTableCycle);

                            if (isNumericSTC == true)
                            {
                                // First, values from 101 to 119 are moved into the 1000 range, so
                                // 105 becomes 1005. Every other value passes through unchanged.
                                SizeTableCycle = ( SizeTableCycle >= 101 && SizeTableCycle <= 119 ) ? (short)(SizeTableCycle - 100 + 1000) : SizeTableCycle;
                                
                                // Then the offset of 1000 is toggled: 0 stays 0, values below 1000
                                // gain 1000, and values of 1000 or more lose 1000. Traced: 5 gives
                                // 1005, 1005 gives 5, and 105 becomes 1005 and then 5. Negative
                                // input also gains 1000, so -3 gives 997.
                                tecConfig.SizeTableCycle = (short)((SizeTableCycle == 0) ? 0 :(SizeTableCycle < 1000) ? SizeTableCycle+1000 : SizeTableCycle-1000);                               
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of IsSizeTableCorrectionOn - the first is deprecated
                        case "sizetablecorrection":
                        // Both spellings share this case. Any non-zero short, including a negative
                        // one, switches correction on, and text outside the short range goes to
                        // the error case.
                        case "issizetablecorrectionon":
                            bool isNumericSTC1 = short.TryParse(childNode.Value, out short IsSizeTableCorrectionOn);
                            if (isNumericSTC1 == true)
                            {
                                tecConfig.IsSizeTableCorrectionOn = (IsSizeTableCorrectionOn != 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableCorrectionLeft - the first is deprecated
                        case "sizetablecorrectionleft":
                        // Both spellings write SizeTableCorrectionLeft, so the later one in the
                        // file wins.
                        case "sizetablecorrectioncyclepart1":
                            bool isNumericSTCL = short.TryParse(childNode.Value, out short SizeTableCorrectionLeft);
                            
                            if (isNumericSTCL == true)
                            {
                                // The same 101 to 119 remap as for SizeTableCycle applies here, so
                                // 110 becomes 1010.
                                SizeTableCorrectionLeft = ( SizeTableCorrectionLeft >= 101 && SizeTableCorrectionLeft <= 119 ) ? (short)(SizeTableCorrectionLeft - 100 + 1000) : SizeTableCorrectionLeft;                                

                                // Unlike SizeTableCycle, only non-zero values below 1000 keep a
                                // value here, gaining 1000, so 7 gives 1007. Zero, anything of
                                // 1000 or more, and therefore every remapped value from 101 to 119
                                // end as 0. Traced: 110 becomes 1010 on the line above and then 0.
                                tecConfig.SizeTableCorrectionLeft = (short)((SizeTableCorrectionLeft < 1000 && SizeTableCorrectionLeft!=0) ? SizeTableCorrectionLeft + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableCorrectionRight - the first is deprecated
                        case "sizetablecorrectioncyclepart2":
                        // Both spellings share this case and use the same two-step mapping as
                        // SizeTableCorrectionLeft.
                        case "sizetablecorrectionright":
                            bool isNumericSTCR = short.TryParse(childNode.Value, out short SizeTableCorrectionRight);
                            if (isNumericSTCR == true)
                            {
                                SizeTableCorrectionRight = ( SizeTableCorrectionRight >= 101 && SizeTableCorrectionRight <= 119 ) ? (short)(SizeTableCorrectionRight - 100 + 1000) : SizeTableCorrectionRight;
                                
                                // 3 gives 1003, while 0, values from 101 to 119, and values of
                                // 1000 or more all give 0.
                                tecConfig.SizeTableCorrectionRight = (short)((SizeTableCorrectionRight < 1000 && SizeTableCorrectionRight != 0) ? SizeTableCorrectionRight + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableHelpCounterLeft1 - the first is deprecated
                        case "sizetablehelpcounterleft1":
                        // The six help-counter cases that follow each accept two spellings and
                        // repeat the two-step mapping of SizeTableCorrectionLeft, each for its own
                        // property.
                        case "sizetablecounter1part1":
                            bool isNumericSTHC1 = short.TryParse(childNode.Value, out short SizeTableHelpCounterLeft1);
                            if (isNumericSTHC1 == true)
                            {
                                SizeTableHelpCounterLeft1 = (SizeTableHelpCounterLeft1 >= 101 && SizeTableHelpCounterLeft1 <= 119) ? (short)(SizeTableHelpCounterLeft1 - 100 + 1000) : SizeTableHelpCounterLeft1;
                                                                
                                // 12 gives 1012, while 0, 115 (remapped to 1015) and 2000 all give
                                // 0.
                                tecConfig.SizeTableHelpCounterLeft1 = (short)((SizeTableHelpCounterLeft1 < 1000 && SizeTableHelpCounterLeft1 != 0) ? SizeTableHelpCounterLeft1 + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableHelpCounterLeft2 - the first is deprecated
                        case "sizetablehelpcounterleft2":
                        case "sizetablecounter2part1":
                            bool isNumericSTHC2 = short.TryParse(childNode.Value, out short SizeTableHelpCounterLeft2);
                            if (isNumericSTHC2 == true)
                            {
                                SizeTableHelpCounterLeft2 = (SizeTableHelpCounterLeft2 >= 101 && SizeTableHelpCounterLeft2 <= 119) ? (short)(SizeTableHelpCounterLeft2 - 100 + 1000) : SizeTableHelpCounterLeft2;

                                // Same rule as SizeTableHelpCounterLeft1; for example, 1 gives
                                // 1001.
                                tecConfig.SizeTableHelpCounterLeft2 = (short)((SizeTableHelpCounterLeft2 < 1000 && SizeTableHelpCounterLeft2 != 0) ? SizeTableHelpCounterLeft2 + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableHelpCounterLeft3 - the first is deprecated
                        case "sizetablehelpcounterleft3":
                        case "sizetablecounter3part1":
                            bool isNumericSTHC3 = short.TryParse(childNode.Value, out short SizeTableHelpCounterLeft3);
                            if (isNumericSTHC3 == true)
                            {
                                SizeTableHelpCounterLeft3 = (SizeTableHelpCounterLeft3 >= 101 && SizeTableHelpCounterLeft3 <= 119) ? (short)(SizeTableHelpCounterLeft3 - 100 + 1000) : SizeTableHelpCounterLeft3;
                                                                
                                // Same rule; a negative value such as -4 is below 1000 and
                                // non-zero, so it gives 996.
                                tecConfig.SizeTableHelpCounterLeft3 = (short)((SizeTableHelpCounterLeft3 < 1000 && SizeTableHelpCounterLeft3 != 0) ? SizeTableHelpCounterLeft3 + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableHelpCounterRight1 - the first is deprecated
                        case "sizetablehelpcounterright1":
                        case "sizetablecounter1part2":
                            bool isNumericSTHC1a = short.TryParse(childNode.Value, out short SizeTableHelpCounterRight1);
                            if (isNumericSTHC1a == true)
                            {
                                SizeTableHelpCounterRight1 = (SizeTableHelpCounterRight1 >= 101 && SizeTableHelpCounterRight1 <= 119) ? (short)(SizeTableHelpCounterRight1 - 100 + 1000) : SizeTableHelpCounterRight1;
                                
                                // Same rule for the first right-hand counter; 0 stays 0.
                                tecConfig.SizeTableHelpCounterRight1 = (short)((SizeTableHelpCounterRight1 < 1000 && SizeTableHelpCounterRight1 != 0) ? SizeTableHelpCounterRight1 + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableHelpCounterRight2 - the first is deprecated
                        case "sizetablehelpcounterright2":
                        case "sizetablecounter2part2":
                            bool isNumericSTHC2a = short.TryParse(childNode.Value, out short SizeTableHelpCounterRight2);
                            if (isNumericSTHC2a == true)
                            {
                                SizeTableHelpCounterRight2 = (SizeTableHelpCounterRight2 >= 101 && SizeTableHelpCounterRight2 <= 119) ? (short)(SizeTableHelpCounterRight2 - 100 + 1000) : SizeTableHelpCounterRight2;

                                // Same rule for the second right-hand counter.
                                tecConfig.SizeTableHelpCounterRight2 = (short)((SizeTableHelpCounterRight2 < 1000 && SizeTableHelpCounterRight2 != 0) ? SizeTableHelpCounterRight2 + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        // reference versions of SizeTableHelpCounterRight3 - the first is deprecated
                        case "sizetablehelpcounterright3":
                        case "sizetablecounter3part2":
                            bool isNumericSTHC3a = short.TryParse(childNode.Value, out short SizeTableHelpCounterRight3);
                            if (isNumericSTHC3a == true)
                            {
                                SizeTableHelpCounterRight3 = (SizeTableHelpCounterRight3 >= 101 && SizeTableHelpCounterRight3 <= 119) ? (short)(SizeTableHelpCounterRight3 - 100 + 1000) : SizeTableHelpCounterRight3;

                                // Same rule for the third right-hand counter.
                                tecConfig.SizeTableHelpCounterRight3 = (short)((SizeTableHelpCounterRight3 < 1000 && SizeTableHelpCounterRight3 != 0) ? SizeTableHelpCounterRight3 + 1000 : 0);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        case "moduleprotectionrowswithoutcomb":
                            // Each of the three protection-row module tags parses its element with
                            // ParseModuleKeKey and, on failure, leaves its own key unchanged.
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId protectionRowWithoutCombKe))
                            {
                                goto case "error";
                            }
                            tecConfig.ProtectionRowWithoutCombKe = protectionRowWithoutCombKe;
                            break;
                        case "moduleprotectionrowswithcomb":
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId protectionRowWithCombKe))
                            {
                                goto case "error";
                            }
                            tecConfig.ProtectionRowWithCombKe = protectionRowWithCombKe;
                            break;
                        case "moduleprotectionrowsknot":
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId protectionRowKnotKe))
                            {
                                goto case "error";
                            }
                            tecConfig.ProtectionRowKnotKe = protectionRowKnotKe;
                            break;
                        case "protectionrowcolorkey":
                            bool isNumericPRCK = ushort.TryParse(childNode.Value, out ushort protectionRowColorKey);
                            if (isNumericPRCK == true)
                            {
                                // The key is stored whatever its value. Zero also selects
                                // Automatic colour mode, and any other value selects UserDefined,
                                // so 4 stores key 4 with UserDefined.
                                tecConfig.ProtectionRowColorKey = new Key16(protectionRowColorKey);
                                if (protectionRowColorKey == 0)
                                {
                                    tecConfig.ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
                                }
                                else
                                {
                                    tecConfig.ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
                                }
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        case "protectionrowcolor2key":
                            bool isNumericPRC2K = ushort.TryParse(childNode.Value, out ushort protectionRowColor2Key);
                            if (isNumericPRC2K == true)
                            {
                                // Unlike protectionrowcolorkey, the second key does not change
                                // ProtectionRowColorMode.
                                tecConfig.ProtectionRowColor2Key = new Key16(protectionRowColor2Key);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        
                        case "transfermultisysteminstruction":
                            IControlDataEnums.TransferMultiSystem transferMultiSystem;
                            if (!Enum.TryParse(childNode.Value, out transferMultiSystem))
                            {
                                goto case "error";
                            }
                            // The cast expects the entry stored under TransferMultiSystem to
                            // implement IControlDataTransferMultiSystem. The four cases after this
                            // one fetch that same entry again, so each setter builds on whatever
                            // the previous tag stored.
                            IControlDataTransferMultiSystemRw controlData = ((IControlDataTransferMultiSystem)currentStateData.DefaultControlData.Get(ControlDataKind.TransferMultiSystem)).GetWriteable();
                            controlData.SetTransferMultiSystemInstruction(transferMultiSystem);
                            currentStateData.DefaultControlData.Set(controlData);
                            break;
                        case "transfermultisystemfreesequenceorderfromleft":
                            bool isNumericFSOL = uint.TryParse(childNode.Value, out uint value);
                            if (isNumericFSOL == false)
                            {
                                goto case "error";
                            }
                            IControlDataTransferMultiSystemRw controlData1 = ((IControlDataTransferMultiSystem)currentStateData.DefaultControlData.Get(ControlDataKind.TransferMultiSystem)).GetWriteable();
                            // Only text that parses as uint reaches this point, and the value is
                            // then turned back into its plain decimal string, so 007 is stored as
                            // 7.
                            controlData1.SetFreeDefinedOrderValueLeft(value.ToString());
                            currentStateData.DefaultControlData.Set(controlData1);
                            break;
                        case "transfermultisystemfreesequenceorderfromright":
                            bool isNumericFSOR = uint.TryParse(childNode.Value, out uint value2);
                            if (isNumericFSOR == false)
                            {
                                goto case "error";
                            }
                            IControlDataTransferMultiSystemRw controlData2 = ((IControlDataTransferMultiSystem)currentStateData.DefaultControlData.Get(ControlDataKind.TransferMultiSystem)).GetWriteable();
                            controlData2.SetFreeDefinedOrderValueRight(value2.ToString());
                            currentStateData.DefaultControlData.Set(controlData2);
                            break;
                        case "transfersequencesettingsmaxdistance":
                            bool isNumericMD = byte.TryParse(childNode.Value, out byte value3);
                            if (isNumericMD == false)
                            {
                                goto case "error";
                            }
                            IControlDataTransferMultiSystemRw controlData3 = ((IControlDataTransferMultiSystem)currentStateData.DefaultControlData.Get(ControlDataKind.TransferMultiSystem)).GetWriteable();
                            // The byte range limits the maximum distance to 0 to 255; anything
                            // else went to the error case above.
                            controlData3.SetMaxDistance(value3);
                            currentStateData.DefaultControlData.Set(controlData3);
                            break;
                        case "transfersequencesettingsfromracking":
                            bool isNumericFR = byte.TryParse(childNode.Value, out byte value4);
                            if (isNumericFR == false)
                            {
                                goto case "error";
                            }
                            IControlDataTransferMultiSystemRw controlData4 = ((IControlDataTransferMultiSystem)currentStateData.DefaultControlData.Get(ControlDataKind.TransferMultiSystem)).GetWriteable();
                            // Same fetch, set and store sequence on the TransferMultiSystem entry,
                            // this time for the distance from racking.
                            controlData4.SetDistanceFromRacking(value4);
                            currentStateData.DefaultControlData.Set(controlData4);
                            break;
                        case "transferdirectioninstruction":
                            if (!Enum.TryParse(childNode.Value, out IControlDataEnums.TransferDirectionInstruction transferDirectionInstruction))
                            {
                                goto case "error";
                            }
                            IControlDataTransferMultiSystemRw controlDataTransferMultiSystemRw6 = ((IControlDataTransferMultiSystem)currentStateData.DefaultControlData.Get(ControlDataKind.TransferMultiSystem)).GetWriteable();
                            // The direction instruction is parsed with the same Enum.TryParse rule
                            // as presserfoots before being set on the TransferMultiSystem entry.
                            controlDataTransferMultiSystemRw6.SetTransferDirectionInstruction(transferDirectionInstruction);
                            currentStateData.DefaultControlData.Set(controlDataTransferMultiSystemRw6);
                            break;

                        case "transfersurroundinginstruction":
                            if (!Enum.TryParse(childNode.Value, out TransferSurrounding transferSurrounding))
                            {
                                goto case "error";
                            }
                            // This tag and the next one use the separate TransferSurrounding entry
                            // of the default control data rather than TransferMultiSystem.
                            IControlDataTransferSurroundingRw controlDataTransferSurroundingRw7 = ((IControlDataTransferSurrounding)currentStateData.DefaultControlData.Get(ControlDataKind.TransferSurrounding)).GetWriteable();
                            controlDataTransferSurroundingRw7.SetTransferSurroundingInstruction(transferSurrounding);
                            currentStateData.DefaultControlData.Set(controlDataTransferSurroundingRw7);
                            break;

                        case "transfersurroundingfromrackingsize":
                            bool isNumericTSRS = byte.TryParse(childNode.Value, out byte value8);
                            if (isNumericTSRS == false)
                            {
                                goto case "error";
                            }
                            IControlDataTransferSurroundingRw controlDataTransferSurroundingRw8 = ((IControlDataTransferSurrounding)currentStateData.DefaultControlData.Get(ControlDataKind.TransferSurrounding)).GetWriteable();
                            // The parsed byte is passed to SetValue and then stored back with Set,
                            // like the other control-data tags.
                            controlDataTransferSurroundingRw8.SetValue(value8);
                            currentStateData.DefaultControlData.Set(controlDataTransferSurroundingRw8);
                            break;
                        case "transfercastingoffcombineinstruction":
                            if (!Enum.TryParse(childNode.Value, out IControlDataEnums.TransferCastingOffCombine transferCastingOffCombine))
                            {
                                goto case "error";
                            }
                            // The third control-data kind, TransferCastingOffCombine, handled with
                            // the same fetch, make writeable, set and store steps.
                            IControlDataTransferCastingOffCombineRw controlDataTransferCastingOffCombineRw9 = ((IControlDataTransferCastingOffCombine)currentStateData.DefaultControlData.Get(ControlDataKind.TransferCastingOffCombine)).GetWriteable();
                            controlDataTransferCastingOffCombineRw9.SetTransferCastingOffCombineInstruction(transferCastingOffCombine);
                            currentStateData.DefaultControlData.Set(controlDataTransferCastingOffCombineRw9);
                            break;
                        case "floatbindingdistance":
                            bool isNumericFB = byte.TryParse(childNode.Value, out byte floatBindingDistance);
                            if (isNumericFB == false)
                            {
                                goto case "error";
                            }
                            // Zero is kept as 0. Values from 1 to 29 are raised by one, so 5
                            // becomes 6 and 29 becomes 30. Values from 30 to 255 are capped at 30.
                            // The stored distance is therefore either 0 or between 2 and 30.
                            if (floatBindingDistance != 0)
                            {
                                if (floatBindingDistance < 30)
                                {
                                    floatBindingDistance += 1;
                                }
                                else
                                {
                                    floatBindingDistance = 30;
                                }
                            }
                            tecConfig.FloatBindingDistance = floatBindingDistance;
                            break;
                        case "knitoutwithrows":
                            bool isNumericKI = ushort.TryParse(childNode.Value, out ushort knitout);
                            // A bad number and a missing default colour entry both go to the error
                            // case. The value changes the entry object, which reaches its table
                            // only through the AddOrReplace after the loop.
                            if (isNumericKI == false || tableEntryColorParameterDefault == null)
                            {
                                goto case "error";
                            }
                            tableEntryColorParameterDefault.KnitOut.CountRowsNotUsed = knitout;
                            break;
                        case "knitinfromneedle":
                            bool isNumericKINN = ushort.TryParse(childNode.Value, out ushort knitinNeedle);
                            if (isNumericKINN == false || tableEntryColorParameterDefault == null)
                            {
                                goto case "error";
                            }
                            
                            // A minimum column count of 0 is raised to 1, so CountMinColumns is
                            // never set to 0 by this tag: 0 gives 1, and 8 stays 8.
                            knitinNeedle = knitinNeedle == 0 ? (ushort)1 : knitinNeedle;
                            
                            tableEntryColorParameterDefault.KnitIn.CountMinColumns = knitinNeedle;
                            
                            break;
                        case "allowpickuponeneedle":
                            bool isNumericAPUN = byte.TryParse(childNode.Value, out byte allowPickupOneNeedle);
                            if (isNumericAPUN == true)
                            {
                                // Same byte-flag rule: any non-zero byte allows pickup on one
                                // needle.
                                tecConfig.CanPickUpOneNeedle = allowPickupOneNeedle == 0 ? false : true;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        case "netpickupintarsiamodule":
                            bool isGuidValid = Guid.TryParse(childNode.Value, out Guid pickupintarsiamoduleguid);
                            if (isGuidValid == true)
                            {
                                // A valid GUID becomes the intarsia start key, and both block keys
                                // are reset to their defaults, so this tag discards any block
                                // start or end key already on the configuration.
                                tecConfig.JacquardIntarsiaStartKe = new UnionKeKeyOrId(pickupintarsiamoduleguid);
                                tecConfig.JacquardBlockStartKe = default(UnionKeKeyOrId);
                                tecConfig.JacquardBlockEndKe = default(UnionKeKeyOrId);
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        case "modulemultigaugecoarsetofine":
                            bool isGuidValidMultiGauge = Guid.TryParse(childNode.Value, out Guid multiGaugeCoarseToFineGuid);
                            if (!isGuidValidMultiGauge)
                            {
                                goto case "error";
                            }
                            Guid multiGaugeCoarseToFineTransferModuleGuid = new Guid("{200D41D4-1B39-11d4-BE40-00A0C9ECEF94}");
                            UnionKeKeyOrId multiGaugeCoarseToFineTransferModuleKe;

                            // Only two fixed source GUIDs are mapped, each to its own replacement
                            // element key on the default colour entry. Any other well-formed GUID
                            // passes validation but changes nothing.
                            if (multiGaugeCoarseToFineGuid == multiGaugeCoarseToFineTransferModuleGuid)
                            {
                                multiGaugeCoarseToFineTransferModuleKe = new UnionKeKeyOrId(new Guid("{8275B08C-C82E-4C0E-9D17-977F633C327C}"));
                                tableEntryColorParameterDefault.BorderProcessing.MultiGaugeKnittingElement = multiGaugeCoarseToFineTransferModuleKe;
                            }
                            else if (multiGaugeCoarseToFineGuid == new Guid("{200D41D6-1B39-11d4-BE40-00A0C9ECEF94}"))
                            {
                                multiGaugeCoarseToFineTransferModuleKe = new UnionKeKeyOrId(new Guid("{FE25AD3C-8ED4-4A15-932A-F33F9CFF91C9}"));
                                tableEntryColorParameterDefault.BorderProcessing.MultiGaugeKnittingElement = multiGaugeCoarseToFineTransferModuleKe;
                            }
                            break;
                        case "multigaugetransfercoarsetofinesplit":
                        case "multigaugetransfercoarsetofinestitch":
                            // Both spellings write the same MultiGaugeKnittingElement as
                            // modulemultigaugecoarsetofine does, so the last of these tags in the
                            // file decides.
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId multiGaugeCoarseToFineTransferModuleKe2))
                            {
                                goto case "error";
                            }
                            tableEntryColorParameterDefault.BorderProcessing.MultiGaugeKnittingElement = multiGaugeCoarseToFineTransferModuleKe2;
                            break;
                        case "generateadjustingprogram":
                            bool isNumericGAP = byte.TryParse(childNode.Value, out byte value5subProzessStructure);
                            if (isNumericGAP == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag generateadjustingprogram not yet importet !!!");
                            break;
                        case "adjustingprogrammodul":
                            bool isGuidValid3 = Guid.TryParse(childNode.Value, out Guid value6subProzessStructure1);
                            if (isGuidValid3 == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogrammodul not yet importet !!!");
                            break;
                        case "adjustingprogramknitinwithknot":
                            bool isNumericKINWK = byte.TryParse(childNode.Value, out byte value6subProzessStructure2);
                            if (isNumericKINWK == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogramknitinwithknot not yet importet !!!");
                            break;
                        case "adjustingprogramknitinbindingmodul":
                            bool isGuidValid5 = Guid.TryParse(childNode.Value, out Guid value6subProzessStructure3);
                            if (isGuidValid5 == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogramknitinbindingmodul not yet importet !!!");
                            break;
                        case "adjustingprogramknitinfeedinmodul":
                            bool isGuidValid7 = Guid.TryParse(childNode.Value, out Guid value6subProzessStructure4);
                            if (isGuidValid7 == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogramknitinfeedinmodul not yet importet !!!");
                            break;
                        case "adjustingprogramknitoutwithknot":
                            bool isNumericKOWK = byte.TryParse(childNode.Value, out byte value6subProzessStructure5);
                            if (isNumericKOWK == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogramknitoutwithknot not yet importet !!!");
                            break;
                        case "adjustingprogramknitoutbindingmodul":
                            bool isGuidValid9 = Guid.TryParse(childNode.Value, out Guid value6subProzessStructure6);
                            if (isGuidValid9 == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogramknitoutbindingmodul not yet importet !!!");
                            break;
                        case "adjustingprogramknitoutfeedinmodul":
                            bool isGuidValid11 = Guid.TryParse(childNode.Value, out Guid value6subProzessStructure7);
                            if (isGuidValid11 == false)
                            {
                                goto case "error";
                            }
                            Trace.WriteLine("# M1 tag adjustingprogramknitoutfeedinmodul not yet importet !!!");
                            break;
                        case "castoffbeforestart":
                            // Convert.ToByte accepts only decimal text from 0 to 255 and throws
                            // otherwise, which ends the loop through the catch block. Any non-zero
                            // byte becomes true. The flag is only read by a usecomb tag that comes
                            // later.
                            castOffBeforeStart = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        // Böser Name, weil genau solch ein Parameter bereits vorhanden ist.
                        // Hier wird der Kamm ein- und ausgeschaltet, was früher nicht vorgesehen/
                        // notwendig war, weil der Kamm immer da war und im SintralFile richtig festgelegt wurde.
                        case "usecomb":
                            // Same Convert rule as castoffbeforestart. A true value selects Comb
                            // unless the machine's comb type is CombPseudoForBeltTakeDown or has
                            // the underlying value 0, in which case it selects None.
                            if (Convert.ToBoolean(Convert.ToByte(childNode.Value)) == true)
                            {
                                if ((patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombPseudoForBeltTakeDown)|| ((int)patternCollection.MachineData.Attrib.Comb.TypeId==0))
                                {
                                    
                                    tecConfig.CombUsage = CombUsage.None;
                                }
                                else
                                {
                                    tecConfig.CombUsage = CombUsage.Comb;
                                }
                            }
                            else
                            {
                                // With usecomb false, the result depends on an earlier
                                // castoffbeforestart: if it was non-zero, KnittingPieceTransition
                                // is chosen; otherwise None.
                                if (castOffBeforeStart)
                                {
                                    tecConfig.CombUsage = CombUsage.KnittingPieceTransition;
                                }
                                else
                                {
                                    tecConfig.CombUsage = CombUsage.None;
                                }
                            }
                            break;

                        case "useclamp":
                            // A non-zero byte turns the clamp on; invalid text throws and ends the
                            // loop.
                            tecConfig.UseClamp = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "automaticclampopenrowcount":
                            // Each of these two tags forces the automatic clamp mode before
                            // storing its row count. A later automaticclampandcutafterstartandend
                            // can replace the mode, and one of these tags placed after it switches
                            // the mode back.
                            tecConfig.AutomaticClampAndCutMode = ClampAndCutMode.AutomaticClampAfterStartAndEnd;
                            // Convert.ToUInt16 accepts 0 to 65535 and throws on anything else,
                            // ending the loop through the catch.
                            tecConfig.AutomaticClampOpenRowCount = Convert.ToUInt16(childNode.Value);
                            break;

                        case "rowstocloseclampafterstart":
                            tecConfig.AutomaticClampAndCutMode = ClampAndCutMode.AutomaticClampAfterStartAndEnd;
                            tecConfig.RowsToCloseClampAfterStart = Convert.ToUInt16(childNode.Value);
                            break;

                        case "automaticclampandcutafterstartandend":
                            // Sets the clamp mode directly by name; the usual Enum.Parse rules
                            // apply, so an unknown name throws.
                            tecConfig.AutomaticClampAndCutMode = (ClampAndCutMode)Enum.Parse(typeof(ClampAndCutMode), childNode.Value);
                            break;

                        case "clampingatcastoff":
                            // Same Convert-based flag rule as useclamp; the next tag follows it
                            // too.
                            tecConfig.IsClampingAtCastOff = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "clampingdisableafterknitin":
                            tecConfig.IsClampingDisableAfterKnitIn = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "clampsintralcmdstr":
                        case "clampsintralcmdkawstr":
                            {
                                // Both spellings feed the same SintralPrintKeyRs17, so the later
                                // one wins. The Sintral print table is searched first for an entry
                                // with an empty instruction, the same command text and the
                                // command-stream execution type.
                                Key16 comandStringKey = Key16.Empty;
                                ITableRefSintralPrint tableSintralPrint = patternCollection.PatternProject.TableSintralPrint;
                                ITableItemRefSintralPrint tableSintralPrintItem =
                                    FindSintralPrintTableEntry(
                                        tableSintralPrint,
                                        "",
                                        childNode.Value,
                                        SintralExecutionDefinitionType.ASintralCommandStream);

                                if (tableSintralPrintItem != null)
                                {
                                    // A matching entry is reused as it is, and only its key is
                                    // taken.
                                    comandStringKey = tableSintralPrintItem.Key;
                                }
                                else
                                {
                                    // Otherwise a new entry is created under the next free key,
                                    // filled with the element text as its command, and stored with
                                    // AddOrReplace before its key is recorded.
                                    comandStringKey = tableSintralPrint.GetNextFreeKey();
                                    ITableItemRefSintralPrint newItem = tableSintralPrint.CreateItem();
                                    newItem.Key = comandStringKey;
                                    newItem.Instruction = "";
                                    newItem.Command = childNode.Value;
                                    newItem.ExecutionDefinition = SintralExecutionDefinitionType.ASintralCommandStream;
                                    newItem.Description = "Imported from M1plus - Configuraton Comb,Clamping Sintral Command";
                                    ImportExtensionFuctions.AddOrReplace(tableSintralPrint, newItem);
                                }

                                tecConfig.SintralPrintKeyRs17 = comandStringKey;
                            }
                            break;

                        case "pospatterntocombhook":
                            // Same Convert-based flag rule: a non-zero byte sets
                            // CanReducedCombHooks.
                            tecConfig.CanReducedCombHooks = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "knitinbeforestart":
                            // Non-zero gives Specified and zero gives WithOutKnot. Only when the
                            // tag is absent does the Free default set before the loop remain.
                            tecConfig.KnitInBeforeStart = Convert.ToBoolean(Convert.ToByte(childNode.Value)) == true ? KnitInBeforeStartKind.Specified : KnitInBeforeStartKind.WithOutKnot;
                            break;
                        case "knitinmoduleonepiece":
                            // The three knit-in module tags each parse their element with
                            // ParseModuleKeKey and write to their own key only on success.
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId knitInModuleOnePieceKe))
                            {
                                goto case "error";
                            }
                            tecConfig.KnitInOnePartKe = knitInModuleOnePieceKe;
                            break;
                        case "knitinmoduletwopieces":
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId knitInModuleTwoPiecesKe))
                            {
                                goto case "error";
                            }
                            tecConfig.KnitInTwoPartsKe = knitInModuleTwoPiecesKe;
                            break;
                        case "knitinmodulebetweenpieces":
                            if (!ParseModuleKeKey(childNode, out UnionKeKeyOrId knitInModuleBetweenPiecesKe))
                            {
                                goto case "error";
                            }
                            tecConfig.KnitInBetweenPartsKe = knitInModuleBetweenPiecesKe;
                            break;

                        case "combsintralfunctionid":
                            // One number feeds two keys: the knitting-piece transition Sintral
                            // function and the comb thread Sintral function. The module flag is
                            // cleared, and the comb thread type is switched to SintralFunction.
                            // Invalid text throws on the first conversion, after
                            // IsKnittingPieceTransitionModule has already been set to false.
                            tecConfig.IsKnittingPieceTransitionModule = false;
                            tecConfig.SintralFunctionKnittingPieceTransition = new Key16(Convert.ToUInt16(childNode.Value));
                            tecConfig.UsedCombThreadType = CombThreadType.SintralFunction;
                            tecConfig.SintralFunctionCombTheadKey = new Key16(Convert.ToUInt16(childNode.Value));
                            break;

                        case "knittuckwithnonloopsunkentuck":
                            tecConfig.KnitTuckWithNonLoopSunkenTuck = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        case "yarnlengthcontrolworkingmode":
                            // Same Enum.TryParse rule as presserfoots; a failure goes to the error
                            // case.
                            if (!Enum.TryParse(childNode.Value, out YarnLengthControlWorkingMode yarnLengthControlWorkingMode))
                            {
                                goto case "error";
                            }
                            tecConfig.YarnLengthControlWorkingMode = yarnLengthControlWorkingMode;
                            break;
                        case "separatepatternareasbehaviour":
                            // Enum.Parse here throws on an unknown name, ending the loop, unlike
                            // the TryParse cases that only report the problem.
                            tecConfig.SeparatePatternAreasInstruction = (SeparatePatternAreasInstruction)Enum.Parse(typeof(SeparatePatternAreasInstruction), childNode.Value);
                            break;

                        case "switchoffabricesensoronw0":
                            // The next two tags also use the Convert-based flag rule: a non-zero
                            // byte is true, and invalid text throws.
                            tecConfig.IsSwitchOffFabriceSensorOnW0 = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "differentstichlengthonrows":
                            tecConfig.CanHaveDifferentStichLengthOnRow = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "differentstitchlengthshapeedge":
                            tecConfig.CanHaveDifferentStichLengthShapeEdge = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "yccombineinstruction":
                            YcCombineKind yc_combine_instruction;
                            // Enum.Parse is case-sensitive and throws on unknown text; the parsed
                            // value is then stored.
                            yc_combine_instruction = (YcCombineKind)Enum.Parse(typeof(YcCombineKind), childNode.Value);
                            tecConfig.YcCombineInstruction = yc_combine_instruction;
                            break;

                        case "additionaldistanceforyccorrection":
                            // Stored as a ushort from 0 to 65535; anything else throws.
                            tecConfig.AdditionalDistanceForYcCorrection = Convert.ToUInt16(childNode.Value);
                            break;

                        case "knittinginrackingcollect":
                            KnittingInRackingCollect knittingInRackingCollect;
                            // Same Enum.Parse rule as yccombineinstruction.
                            knittingInRackingCollect = (KnittingInRackingCollect)Enum.Parse(typeof(KnittingInRackingCollect), childNode.Value);
                            tecConfig.KnittingInRackingCollect = knittingInRackingCollect;
                            break;

                        case "knittinginrackingshiftneedleaction":
                            // A non-zero byte gives true and zero gives false.
                            tecConfig.CanShiftNeedleActionWhileKnitInRacking = Convert.ToBoolean(Convert.ToByte(childNode.Value)) ? true : false;
                            break;

                        case "knittinginracking":
                            // Same Convert-based flag rule.
                            tecConfig.UseKnittingInRacking = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "npjp":
                            // npjp and npjn are read with Convert.ToUInt16, so a negative value
                            // throws here, while npk and npsk below are read as short and may be
                            // negative.
                            tecConfig.ValueNpjP = Convert.ToUInt16(childNode.Value);
                            break;
                        
                        case "npjn":
                            tecConfig.ValueNpjN = Convert.ToUInt16(childNode.Value);
                            break;
                        
                        case "ydoptimized":
                            // Same Convert-based flag rule for the YD optimisation switch.
                            tecConfig.DoOptimizeYd = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        
                        case "ydfirstfdf":
                            // The two YD distances that follow are read as ushort, with the same
                            // throwing rule as npjp.
                            tecConfig.YdDistanceFirstYc = Convert.ToUInt16(childNode.Value);
                            break;

                        case "ydstaggering":
                            tecConfig.YdDistanceYcStaggering = Convert.ToUInt16(childNode.Value);
                            break;
                        
                        case "npk":
                            // Parsed as short, so values from -32768 to 32767 are stored, and
                            // anything else goes to the error case.
                            bool isNumericNpk = short.TryParse(childNode.Value, out short npk);
                            if (isNumericNpk == true)
                            {
                                tecConfig.ValueNpk = npk;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        
                        case "npsk":
                            // Same short rule as npk.
                            bool isNumericNpsk = short.TryParse(childNode.Value, out short npsk);

                            if (isNumericNpsk == true)
                            {
                                tecConfig.ValueNpsk = npsk;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;

                        case "nprfronttoleft":
                            // Each of the four npr tags is read as a signed short into its own
                            // value; unparsable text goes to the error case and leaves that value
                            // unchanged.
                            bool isNumericNprFrontToLeft = short.TryParse(childNode.Value, out short valueNprFrontToLeft);
                            if (isNumericNprFrontToLeft == true)
                            {
                                tecConfig.ValueNprFrontToLeft = valueNprFrontToLeft;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                        
                        case "nprreartoleft":
                            bool isNumericNprRearToLeft = short.TryParse(childNode.Value, out short valueNprRearToLeft);
                            if (isNumericNprRearToLeft == true)
                            {
                                tecConfig.ValueNprRearToLeft = valueNprRearToLeft;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;

                        case "nprfronttoright":
                            bool isNumericNprFrontToRight = short.TryParse(childNode.Value, out short valueNprFrontToRight);
                            if (isNumericNprFrontToRight == true)
                            {
                                tecConfig.ValueNprFrontToRight = valueNprFrontToRight;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;

                        case "nprreartoright":
                            bool isNumericNprRearToRight = short.TryParse(childNode.Value, out short valueNprRearToRight);
                            if (isNumericNprRearToRight == true)
                            {
                                tecConfig.ValueNprRearToRight = valueNprRearToRight;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;
                         
                        case "takedowninemptyrows":

                            bool isinemptyrows = short.TryParse(childNode.Value, out short inemptyrows);
                            if (isinemptyrows == true)
                            {
                                // 0 and 2 select W0, and any other parsed short, such as 1 or -5,
                                // selects LastValue.
                                tecConfig.TakeDownInEmptyStrokes = (inemptyrows == 0 || inemptyrows == 2) ? TakeDownInEmptyStrokesKind.W0 : TakeDownInEmptyStrokesKind.LastValue;
                            }
                            else
                            {
                                goto case "error";
                            }
                            break;

                        case "islockyarnareafixationweft":
                            // Same Convert-based flag rule.
                            tecConfig.IsLockYarnAreaFixationWeft = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        
                        case "equalizerackingonstroke":
                            // equalizerackingonstroke, doequalizerackingonstroke and the
                            // _equalizeifdifferenttakedowns variant all write
                            // DoEqualizeRackingOnStroke, so the last of them in the file sets it.
                            tecConfig.DoEqualizeRackingOnStroke = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "usemiddleracking":
                            // Same Convert-based flag rule for middle racking.
                            tecConfig.UseMiddleRacking = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;

                        case "doequalizerackingonstroke":
                            tecConfig.DoEqualizeRackingOnStroke = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        case "equalizerackingonstrokeinsinglebedknitting_equalizeifdifferenttakedowns":
                            tecConfig.DoEqualizeRackingOnStroke = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        case "equalizerackingonstrokeinsinglebedknitting_equalizeifsametakedowns":
                        case "equalizerackingonstrokeinsinglebedknitting":
                            // Both tags map non-zero to EqualizeIfDifferentTakeDowns and zero to
                            // DoNotEqualize, replacing the default set before the loop.
                            tecConfig.EqualizeRackingOnStrokeInSingleBedKnitting = Convert.ToBoolean(Convert.ToByte(childNode.Value))
                                ? EqualizeRackingKind.EqualizeIfDifferentTakeDowns
                                : EqualizeRackingKind.DoNotEqualize;
                            break;
                        case "optimizestrokeontechrun":
                            // This tag and the next use the Convert-based flag rule, each for its
                            // own tech-run switch.
                            tecConfig.DoOptimizeStrokeOnTechRun = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        case "optimizestrokeonsecondtechrun":
                            tecConfig.DoOptimizeStrokeOnSecondTechRun = Convert.ToBoolean(Convert.ToByte(childNode.Value));
                            break;
                        
                        // Distance between first feeder and yarn carrier or needle for garment feeders (YF)
                        case "ydf":
                            tecConfig.YDF = Convert.ToUInt16(childNode.Value);
                            break;

                        // Number of needles at both end of the module to determine system split
                        case "ikatneedlecountforsystemsplit":
                            // Read as ushort; text outside 0 to 65535 throws and ends the loop.
                            tecConfig.IkatNeedleCountForSystemSplit = Convert.ToUInt16(childNode.Value);
                            break;

                        case "error":
                            // Reached by every goto case above and also by a child literally named
                            // error. DebugShowParseErr receives the element and the label error,
                            // and then the loop goes on with the next sibling.
                            DebugShowParseErr(childNode, "error");
                            break;

                        case "knitinoverwidth":
                            // The tags from here down to default are recognised and dropped
                            // without any report, unlike unknown tags, which default passes to
                            // DebugShowParseErr.
                            break;

                        case "combmoduletandem":
                            break;

                        case "knitinuptocenter":
                            break;

                        case "writesetuptosintral":
                            break;

                        // cycleswitchinsintralsetup1 is deprecated
                        case "cycleswitchinsintralsetup1":
                            break;
                        case "combmoduleonepiece":
                            break;
                        case "dostollikatplating":
                            break;
                        // only hold hardware config
                        case "knitinneedles":
                            break;
                        // only hold hardware config
                        case "knitininch":
                            break;

                        default:
                            // Unknown tags are reported with the label Ignored and skipped; they
                            // never lead to a failure result.
                            DebugShowParseErr(childNode, "Ignored");
                            break;
                    }
                }
                // The default colour entry may have been changed by knitoutwithrows,
                // knitinfromneedle or the multi-gauge tags. It is stored back into the colour
                // table only here, so an exception inside the loop means this write never happens.
                if (tableEntryColorParameterDefault != null)
				{
					ImportExtensionFuctions.AddOrReplace(tableColorParameter, tableEntryColorParameterDefault);
				}
            }
            catch (Exception e)
            {
                // The full exception text is traced only when traceSwitch is enabled; the fixed
                // summary message below is traced every time.
                if (traceSwitch.Enabled)
                {
                    System.Diagnostics.Trace.TraceError(e.ToString());
                }
                System.Diagnostics.Trace.TraceError("RequiredTagMissing: EndElement <tecconfig> is not defined in ReadTechnicConfiguration");
                // Every exception type maps to RequiredTagMissing, including a FormatException or
                // OverflowException from Convert and an ArgumentException from Enum.Parse. The
                // method returns at once.
                return ImportResultKind.RequiredTagMissing;
            }
            // Success is returned even when some children were reported through the error or
            // default cases.
            return ImportResultKind.Success;
        }
    }
}
