/*
 * Turns the control data of pattern rows into XML elements for a Sintral program. The stroke
 * methods take one row and read its stroke number. They walk every row listed for that stroke in
 * rowsInStroke, usually keep the first non-automatic setting of each kind, and append one child
 * element such as Speed, ML, TakeDown or FeedWheel to the given stroke element. The system methods
 * read only the given row and add attributes or SinCmd and SinFunc children to a system element.
 * All of them read patternProject tables and the class's key-to-index maps, which must be filled
 * before these methods run, as must rowsInStroke.
 */
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    internal partial class CreateSintral : ICreateSintral
    {
        /// <summary>
        /// Writes at most one Speed element for the whole stroke, merging the carriage speed and
        /// machine stop settings found across its rows. The speed comes from the first row whose
        /// key exists in TableCarriageSpeed. The stop comes from the first row whose stop is
        /// neither automatic nor transparent.
        /// </summary>
        private void StrokeSpeed(IRowData row, XElement xmlStroke)
        {
            IControlDataCarriageSpeed? controlDataCarriageSpeed = null;
            IControlDataMachineStop? mcStop = null;

            ITableRefCarriageSpeed tableCarriageSpeed = this.patternProject.TableCarriageSpeed;

            // The row must carry a stroke number, and rowsInStroke must hold an entry for it; both
            // are dereferenced without any check.
            ushort strokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value;

            foreach (var otherRow in this.rowsInStroke![strokeNumber])
            {
                IControlDataCarriageSpeed tempControlDataCarriageSpeed = otherRow.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);

                if (controlDataCarriageSpeed == null)
                {
                    // A row whose key is missing from the speed table is passed over, so a later
                    // row in the same stroke can still supply the speed.
                    if (tempControlDataCarriageSpeed.Key.HasValue)
                    {
                        if (tableCarriageSpeed.ContainsKey((Key16)tempControlDataCarriageSpeed.Key!.Value))
                        {
                            controlDataCarriageSpeed = tempControlDataCarriageSpeed;
                        }
                    }
                }

                IControlDataMachineStop tempMcStop = otherRow.GetOrDefault<IControlDataMachineStop>(ControlDataKind.MachineStop);

                if (mcStop == null)
                {
                    // Automatic and transparent stops leave mcStop null, so the search goes on to
                    // the next row.
                    mcStop = tempMcStop.IsAuto || tempMcStop.IsTransparent ? null : tempMcStop;
                }
            }

            // No element is written when neither a usable speed nor a stop was found. A stop
            // alone, with no speed found, yields a Speed element that carries only the Stop
            // attribute.
            if (controlDataCarriageSpeed is null || controlDataCarriageSpeed.IsAuto)
            {
                if (mcStop is null || mcStop.IsAuto)
                {
                    return;
                }
            }

            XElement xmlSpeed = new XElement("Speed");

            if (controlDataCarriageSpeed is not null)
            {
                if (controlDataCarriageSpeed.Key.HasValue)
                {
                    ITableItemRefCarriageSpeed item = tableCarriageSpeed[controlDataCarriageSpeed.Key.Value];
                    // Direct-value items write the speed computed for singlePattern as Value. The
                    // others write their MsecIndex as Index, falling back to the default value
                    // when it is unset.
                    if (item.IsDirectValue)
                    {
                        xmlSpeed.Add(new XAttribute("Value", item.GetSpeed(this.singlePattern!)));
                    }
                    else
                    {
                        xmlSpeed.Add(new XAttribute("Index", item.MsecIndex!.GetValueOrDefault()));
                    }
                }
            }

            if (mcStop is not null)
            {
                // A stop without McStopDeziSec adds no Stop attribute, yet the Speed element is
                // still appended.
                if (mcStop.McStopDeziSec.HasValue)
                {
                    xmlSpeed.Add(new XAttribute("Stop", mcStop.McStopDeziSec!));
                }
            }

            xmlStroke.Add(xmlSpeed);
        }

        /// <summary>
        /// Adds a single ML element with Slow set to true as soon as any row of the stroke asks for
        /// slow running, then returns. A null IsSlow counts as not slow, so a stroke with no such
        /// row gets no element.
        /// </summary>
        private void StrokeMachineSlow(IRowData row, XElement xmlStroke)
        {
            ushort strokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value;

            foreach (var otherRow in this.rowsInStroke![strokeNumber])
            {
                var controlDataMachineSlow = otherRow.GetOrDefault<IControlDataMachineSlow>(ControlDataKind.MachineSlow);

                if (controlDataMachineSlow.IsSlow ?? false)
                {
                    XElement xmlSlow = new XElement("ML");
                    xmlSlow.Add(new XAttribute("Slow", true));
                    xmlStroke.Add(xmlSlow);
                    return;
                }
            }
        }

        /// <summary>
        /// Collects, for the stroke, the first non-automatic main, auxiliary, main-open and
        /// fabric-sensor takedown settings and writes them as attributes of one TakeDown element.
        /// The machine attributes read below decide which takedown system the main index is written
        /// for.
        /// </summary>
        private void StrokeTakeDown(IRowData row, XElement xmlStroke)
        {
            IControlDataTakeDownMain? controlDataMain = null;
            IControlDataTakeDownAuxiliary? controlDataAux = null;
            IControlDataTakeDownMainOpen? controlDataMainOpen = null;
            IControlDataTakeDownFabricSensor? controlDataFabricSensor = null;

            var strokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value;
            var mcAttrib = this.patternProject.PatternCollection.MachineData.Attrib;

            // Nach SINAS-GM Dokumentation:
            // Ist ein Abzugssystem für Bandensatz vorhanden, kann es nicht für [sic] den Grundabzug verwendet werden </br>
            // Die Abzugssysteme können nich [sic] gleichzeitig aktiviert werden.
            bool isBandTakeDown = mcAttrib.BandTakeDown.IsAvailable && mcAttrib.BandTakeDown.IsEnabled;
            bool isAuxTakeDown = mcAttrib.AuxTakeDown.IsEnabled;
            // Belt comb mode needs both a comb of type CombForBeltTakeDown and a band takedown
            // that is available and enabled.
            bool isBeltCombMode = mcAttrib.Comb.TypeId == CombType.CombForBeltTakeDown && isBandTakeDown;

            foreach (IRowData otherRow in this.rowsInStroke![strokeNumber])
            {
                var tempDataMain = otherRow.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                var tempDataAux = otherRow.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                var tempDataMainOpen = otherRow.GetOrDefault<IControlDataTakeDownMainOpen>(ControlDataKind.TakeDownMainOpen);
                var tempDataFabricSensor = otherRow.GetOrDefault<IControlDataTakeDownFabricSensor>(ControlDataKind.TakeDownFabricSensor);

                // Each setting is fixed by the first row that is not automatic; later rows in the
                // stroke cannot override it.
                controlDataMain = (controlDataMain is null) && (!tempDataMain.IsAuto) ? tempDataMain : controlDataMain;
                controlDataAux = (controlDataAux is null) && (!tempDataAux.IsAuto) ? tempDataAux : controlDataAux;
                controlDataMainOpen = (controlDataMainOpen is null) && (!tempDataMainOpen.IsAuto) ? tempDataMainOpen : controlDataMainOpen;
                controlDataFabricSensor = (controlDataFabricSensor is null) && (!tempDataFabricSensor.IsAuto) ? tempDataFabricSensor : controlDataFabricSensor;
            }

            // When every setting is automatic in every row, no TakeDown element is written.
            if (controlDataMain is null && controlDataAux is null && controlDataMainOpen is null && controlDataFabricSensor is null)
            {
                return;
            }

            XElement xmlTakeDown = new("TakeDown");

            // Bands TD always used before row TD
            if (controlDataMain is not null)
            {
                // Band takedown
                if (controlDataMain.TakeDownMainInstruction == IControlDataEnums.TakeDownMain.Index)
                {
                    // An empty key, or one missing from TableTakeDownMain, writes no index. A key
                    // that passes must also exist in the matching key-to-index map, because it is
                    // looked up there directly.
                    if (controlDataMain.Key.HasValue && controlDataMain.Key.Value.Key != Key16.Empty.Key)
                    {
                        if (this.patternProject.TableTakeDownMain.ContainsKey(controlDataMain.Key.Value))
                        {
                            // In belt comb mode the same band index is written as both BandIndex
                            // and MainIndex, e.g. a key mapped to 2 gives BandIndex=2 and
                            // MainIndex=2. Band takedown without that comb writes only BandIndex,
                            // and only plain main takedown adds W0Impulse.
                            if (isBandTakeDown && isBeltCombMode)
                            {
                                ushort bandIndex = this.beltTakeDownKeyToIndex[controlDataMain.Key.Value.Key];
                                xmlTakeDown.Add(new XAttribute("BandIndex", bandIndex));
                                xmlTakeDown.Add(new XAttribute("MainIndex", bandIndex));
                            }
                            else if (isBandTakeDown)
                            {
                                ushort bandIndex = this.beltTakeDownKeyToIndex[controlDataMain.Key.Value.Key];
                                xmlTakeDown.Add(new XAttribute("BandIndex", bandIndex));
                            }
                            else // main takedown
                            {
                                ushort mainIndex = this.mainTakeDownKeyToIndex[controlDataMain.Key.Value.Key];
                                xmlTakeDown.Add(new XAttribute("MainIndex", mainIndex));
                                if (controlDataMain.Value.HasValue)
                                {
                                    xmlTakeDown.Add(new XAttribute("W0Impulse", controlDataMain.Value));
                                }
                            }
                        }
                    }
                }

                // Row takedown
                if (controlDataMain.TakeDownMainInstruction == IControlDataEnums.TakeDownMain.W0)
                {
                    // The W0 instruction goes to the band system as BandAction when band takedown
                    // is active; otherwise it becomes a plain W0 flag.
                    xmlTakeDown.Add(isBandTakeDown ? new XAttribute("BandAction", "W0") : new XAttribute("W0", true));
                }
            }

            // Auxiliary takedown data is ignored unless the machine has auxiliary takedown
            // enabled.
            if (isAuxTakeDown && controlDataAux is not null)
            {
                if (controlDataAux.Key.HasValue && controlDataAux.Key.Value.Key != Key16.Empty.Key)
                {
                    if (this.patternProject.TableTakeDownAuxiliary.ContainsKey(controlDataAux.Key.Value))
                    {
                        ushort auxIndex = this.auxTakeDownKeyToIndex[controlDataAux.Key.Value.Key];
                        xmlTakeDown.Add(new XAttribute("AuxIndex", auxIndex));
                    }
                }
            }

            if (controlDataMainOpen is not null)
            {
                if (!controlDataMainOpen.IsAuto)
                {
                    if (controlDataMainOpen.TakeDownMainOpenInstruction != null)
                    {
                        // Only the three listed instructions write attributes, and any other value
                        // adds nothing. A delayed open-close also writes ClosingDelayTime as
                        // OpenCloseTime.
                        switch (controlDataMainOpen.TakeDownMainOpenInstruction)
                        {
                            case IControlDataEnums.TakeDownMainOpen.Open:
                                xmlTakeDown.Add(new XAttribute("MainAction", "Open"));
                                break;
                            case IControlDataEnums.TakeDownMainOpen.Close:
                                xmlTakeDown.Add(new XAttribute("MainAction", "Close"));
                                break;
                            case IControlDataEnums.TakeDownMainOpen.OpenCloseDelayed:
                                xmlTakeDown.Add(new XAttribute("MainAction", "OpenCloseTime"));
                                xmlTakeDown.Add(new XAttribute("OpenCloseTime", controlDataMainOpen.ClosingDelayTime));
                                break;
                        }
                    }
                }
            }

            if (controlDataFabricSensor is not null)
            {
                if (!controlDataFabricSensor.IsAuto)
                {
                    if (controlDataFabricSensor.TakeDownFabricSensorInstruction != null)
                    {
                        switch (controlDataFabricSensor.TakeDownFabricSensorInstruction)
                        {
                            case IControlDataEnums.TakeDownFabricSensor.Off:
                                xmlTakeDown.Add(new XAttribute("FabricSensor", "Off"));
                                break;
                            case IControlDataEnums.TakeDownFabricSensor.On:
                                xmlTakeDown.Add(new XAttribute("FabricSensor", "On"));
                                break;
                        }
                    }
                }
            }
            // The element is appended even when no branch above added an attribute. For example, a
            // main setting whose instruction is neither Index nor W0, with no other settings,
            // gives an empty TakeDown.
            xmlStroke.Add(xmlTakeDown);
        }

        /// <summary>
        /// Emits FeedWheel elements only on machines with at least one valid feed wheel type.
        /// Unlike the other stroke methods it does not stop at the first match, so every
        /// non-automatic row of the stroke can add its own FeedWheel element.
        /// </summary>
        private void StrokeFeedWheel(IRowData row, XElement xmlStroke)
        {
            if (this.patternProject.PatternCollection.MachineData.Attrib.FeedWheel.ValidFeedWheelTypes().Count == 0)
            {
                return;
            }

            var strokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value;

            foreach (var otherRow in this.rowsInStroke![strokeNumber])
            {
                var controlDataFournisseur = otherRow.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);

                if (!controlDataFournisseur.IsAuto)
                {
                    // A Key instruction writes the key's raw Key value as Index. A CAL instruction
                    // writes Index 0 with the group and the type as an integer, and needs both to
                    // be set. Other instructions, or missing values, add nothing.
                    if (controlDataFournisseur.Instruction == FournisseurInstructionKind.Key &&
                        controlDataFournisseur.Key != null)
                    {
                        XElement xmlFW = new XElement("FeedWheel");
                        xmlFW.Add(new XAttribute("Index", controlDataFournisseur.Key.Value.Key));
                        xmlStroke.Add(xmlFW);
                    }
                    
                    else if (controlDataFournisseur.Instruction == FournisseurInstructionKind.CAL &&
                             controlDataFournisseur.CalFournisseurGroup.HasValue &&
                             controlDataFournisseur.CalFournisseurType.HasValue)
                    {
                        XElement xmlFW = new XElement("FeedWheel");
                        xmlFW.Add(new XAttribute("Index", 0));
                        xmlFW.Add(new XAttribute("Group", controlDataFournisseur.CalFournisseurGroup.Value));
                        xmlFW.Add(new XAttribute("Type", (int)controlDataFournisseur.CalFournisseurType.Value));
                        xmlStroke.Add(xmlFW);
                    }
                }
            }
        }

        /// <summary>
        /// Tags the system element with the row number and with the knitting system named by the
        /// row's instruction.
        /// </summary>
        private void SystemStart(IRowData row, XElement xmlSystem)
        {
            xmlSystem.Add(new XAttribute("KnitRow", row.RowNumber));

            switch(row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction)
            {
                case IControlDataEnums.KnittingSystem.S0:
                    xmlSystem.Add(new XAttribute("SysNum", "S0"));
                    break;

                case IControlDataEnums.KnittingSystem.S1:
                    xmlSystem.Add(new XAttribute("SysNum", "S1"));
                    break;
                case IControlDataEnums.KnittingSystem.S2:
                    xmlSystem.Add(new XAttribute("SysNum", "S2"));
                    break;
                case IControlDataEnums.KnittingSystem.S3:
                    xmlSystem.Add(new XAttribute("SysNum", "S3"));
                    break;
                case IControlDataEnums.KnittingSystem.S4:
                    xmlSystem.Add(new XAttribute("SysNum", "S4"));
                    break;
                case IControlDataEnums.KnittingSystem.S5:
                    xmlSystem.Add(new XAttribute("SysNum", "S5"));
                    break;
                case IControlDataEnums.KnittingSystem.S6:
                    xmlSystem.Add(new XAttribute("SysNum", "S6"));
                    break;
                // case IControlDataEnums.KnittingSystem.Y: (other version)
                //     xmlSystem.Add(new XAttribute("SysNum", "Y"));
                //     break;
                // case IControlDataEnums.KnittingSystem.YReduced: (other version)
                //     xmlSystem.Add(new XAttribute("SysNum", "-Y-"));
                //     break;
                // Any unmapped knitting system value is written as "Undefined" instead of being
                // dropped.
                default:
                    xmlSystem.Add(new XAttribute("SysNum", "Undefined"));
                    break;
            }
        }

        private void SystemSinCmd(IRowData row, XElement xmlSystem)
        {
            // Builds one SinCmd element. Pos and the corrected Cmd are written only for a
            // non-empty command, and Print only for a non-empty instruction. The element is added
            // even when both are empty. Unknown execution definitions fall back to BeforeStroke.
            void WriteSinCmdInXML(ITableItemRefSintralPrint sinCmdItem)
            {
                XElement xmlSinCmd = new XElement("SinCmd");

                if (sinCmdItem.Command.Length > 0)
                {
                    string posAsString = sinCmdItem.ExecutionDefinition switch
                    {
                        SintralExecutionDefinitionType.BeforeStroke => "BeforeStroke",
                        SintralExecutionDefinitionType.AfterStroke => "AfterStroke",
                        SintralExecutionDefinitionType.BeforeSystem => "BeforeSystem",
                        _ => "BeforeStroke",
                    };

                    xmlSinCmd.Add(new XAttribute("Pos", posAsString));

                    string? correctedSinCmd = CheckAndCorrectSinCommand(sinCmdItem.Command);
                    xmlSinCmd.Add(new XAttribute("Cmd", correctedSinCmd));
                }

                if (sinCmdItem.Instruction.Length > 0)
                {
                    xmlSinCmd.Add(new XAttribute("Print", sinCmdItem.Instruction));
                }

                xmlSystem.Add(xmlSinCmd);
            }

            // Any command containing Y-CR0 matches, which already covers the L and R forms.
            bool IsYCR0(ITableItemRefSintralPrint sinCmd)
            {
                return sinCmd.Command.Contains("Y-CR0") || sinCmd.Command.Contains("Y-CR0L") || sinCmd.Command.Contains("Y-CR0R");
            }

            IControlDataSintralPrint sinPrint = row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);

            // Automatic Sintral print data writes no SinCmd elements at all.
            if (sinPrint.IsAuto)
            {
                return;
            }

            // Y-CR0 commands have to be written last, even if the instruction order is different.
            bool hasYCR0 = false;

            // The first pass writes every non-Y-CR0 command in key order and only notes whether a
            // Y-CR0 command exists. Keys missing from TableSintralPrint are skipped in both
            // passes.
            foreach (Key16 key in row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).Keys)
            {
                if (this.patternProject.TableSintralPrint.ContainsKey(key))
                {
                    ITableItemRefSintralPrint sinCmdItem = this.patternProject.TableSintralPrint[key];

                    if (IsYCR0(sinCmdItem) == false)
                    {
                        WriteSinCmdInXML(sinCmdItem);
                    }
                    else
                    {
                        hasYCR0 = true;
                    }
                }
            }

            if (hasYCR0)
            {
                // The second pass walks the same keys again and writes only the Y-CR0 commands,
                // keeping their relative order. For example, keys A (Y-CR0), B and C produce B, C,
                // A.
                foreach (Key16 key in row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).Keys)
                {
                    if (this.patternProject.TableSintralPrint.ContainsKey(key))
                    {
                        ITableItemRefSintralPrint sinCmdItem = this.patternProject.TableSintralPrint[key];

                        if (IsYCR0(sinCmdItem))
                        {
                            WriteSinCmdInXML(sinCmdItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the command unchanged unless it contains both IF#69= and MS= and the machine
        /// CPU, upper-cased, equals OKC. In that case, for each n from 5 to 8, it cuts the first
        /// block running from &lt;LF&gt;IF#69=n up to and including the next MS=n.
        /// </summary>
        private string CheckAndCorrectSinCommand(string sinCmd)
        {
            IMachineData machineData = this.patternProject.PatternCollection.MachineData;

            if (sinCmd.Contains("IF#69=") && sinCmd.Contains("MS=") && machineData.Attrib.BaseData.CPU.ToUpper() == "OKC")
            {
                for (int ms = 5; ms <= 8; ms++)
                {
                    int sinCmdBegin = sinCmd.IndexOf($"<LF>IF#69={ms}");
                    int sinCmdEnd = sinCmdBegin == -1 ? -1 : sinCmd.IndexOf($"MS={ms}", sinCmdBegin);
                    // The extra 4 in the removal length covers the four characters of MS=n, with n
                    // a single digit here. For A<LF>IF#69=5;MS=5;B, begin is 1 and MS=5 starts at
                    // 13, so 16 characters are removed, leaving A;B.
                    if (sinCmdBegin != -1 && sinCmdEnd != -1)
                    {
                        // "MS=n" is searched only after its "<LF>IF#69=n", so the count is never
                        // negative.
                        sinCmd = sinCmd.Remove(sinCmdBegin, sinCmdEnd - sinCmdBegin + 4);
                    }
                }
            }

            return sinCmd;
        }

        /// <summary>
        /// Writes one SinFunc element for the row's Sintral function call. It writes nothing when
        /// the call is automatic, has no key, or has a key missing from
        /// TableRowSintralFunctionCall.
        /// </summary>
        private void SystemSinFun(IRowData row, XElement xmlSystem)
        {
            if (row.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).IsAuto)
            {
                return;
            }

            Key16? key = row.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).Key;

            var table = this.patternProject.TableRowSintralFunctionCall;

            if (key is null || !table.ContainsKey((Key16)key))
            {
                return;
            }

            XElement xmlSinFun = new XElement("SinFunc");
            ITableItemRefRowSintralFunctionCall item = table[(Key16)key];

            // The Id is looked up in sinFuncNameAndId by the item's name, so that map must already
            // contain every name used. Unknown execution definitions are written as BeforeStroke.
            xmlSinFun.Add(new XAttribute("Id", this.sinFuncNameAndId[item.Name]));
            switch (item.ExecutionDefinition)
            {
                case SintralExecutionDefinitionType.AfterStroke:
                    xmlSinFun.Add(new XAttribute("Pos", "AfterStroke"));
                    break;
                case SintralExecutionDefinitionType.BeforeStroke:
                    xmlSinFun.Add(new XAttribute("Pos", "BeforeStroke"));
                    break;
                case SintralExecutionDefinitionType.BeforeSystem:
                    xmlSinFun.Add(new XAttribute("Pos", "BeforeSystem"));
                    break;
                default:
                    xmlSinFun.Add(new XAttribute("Pos", "BeforeStroke"));
                    break;
            }

            // Repeat is always written; Add appears only when the additional instruction is
            // non-empty.
            xmlSinFun.Add(new XAttribute("Repeat", item.Repeat));

            if (item.AdditionalInstruction.Length > 0)
            {
                xmlSinFun.Add(new XAttribute("Add", item.AdditionalInstruction));
            }

            xmlSystem.Add(xmlSinFun);
        }
    }
}
