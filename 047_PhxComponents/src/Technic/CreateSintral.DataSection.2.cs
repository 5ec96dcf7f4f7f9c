/*
 * Appends machine data to a data section XML element supplied by the caller, each method reading
 * one table or configuration area of patternProject and the current singlePattern and adding its
 * own list element. Most list methods add their list only when it received at least one child, so
 * an empty table leaves no trace. The methods share instance state: configData, platingInfo,
 * usedYarnCarrier, sourceState and the sinFuncNameAndId dictionary, which the Sintral function
 * method both reads and fills so that each function name is written once. StrokeStart instead puts
 * stroke number, knit row and carriage direction onto a stroke element, looking ahead through
 * later rows when the row has no direction.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic
{
    internal partial class CreateSintral
    {
        /// <summary>
        /// Writes one YLC element with a Mode attribute on every call; the three known working
        /// modes get fixed texts, and any other mode value reaches the default branch, which writes
        /// the enum value's own name.
        /// </summary>
        private void DataSection_YlcMode(XElement dataSection)
        {
            XElement new_YLC = new XElement("YLC");
            switch (configData.YarnLengthControlWorkingMode)
            {
                case YarnLengthControlWorkingMode.None:
                    new_YLC.Add(new XAttribute("Mode", "None"));
                    break;

                case YarnLengthControlWorkingMode.WorkingInMm:
                    new_YLC.Add(new XAttribute("Mode", "InMM"));
                    break;

                case YarnLengthControlWorkingMode.WorkingWithOriginal:
                    new_YLC.Add(new XAttribute("Mode", "WithOriginal"));
                    break;

                default:
                    new_YLC.Add(new XAttribute("Mode", configData.YarnLengthControlWorkingMode.ToString()));
                    break;
            }
            dataSection.Add(new_YLC);
        }

        private void DataSection_YciDefinitionList(XElement dataSection)
        {
        }

        /// <summary>
        /// Emits one VK element per racking correction row that the single pattern uses or that is
        /// marked in setup and has a VciIndex. Its Corr, Speed and Add children carry only the bed
        /// values whose getter returns non-null for this pattern, so any of those children can be
        /// an empty element.
        /// </summary>
        private void DataSection_VciDefinitionList(XElement dataSection)
        {
            ITableRefRackingCorrection table = this.patternProject.TableRackingCorrection;
            if (table.Count == 0)
                return;

            XElement element_list = new XElement("VK List".Replace(" ", ""));
            int element_count = 0;
            // The query is lazy and is evaluated by the foreach below, so the usage check runs
            // once per table row at that point.
            IEnumerable<ITableItemRefRackingCorrection> correctionFunctionsInUse = from a in table where this.singlePattern.UsedInformation.IsTableKeyUsed(TableKind.RackingCorrection, a.Key) || a.IsInSetup select a;

            foreach (ITableItemRefRackingCorrection item in correctionFunctionsInUse)
            {
                // Rows without a VciIndex are skipped before the counter moves, so Index numbers
                // have no gaps: with rows A (no VciIndex), B and C, B gets Index 1 and C gets
                // Index 2.
                if (item.VciIndex == null) // 一部未定义此计算表
                    continue;
                XElement new_element = new XElement("VK");
                element_count++;
                new_element.Add(new XAttribute("Index", element_count));
                new_element.Add(new XAttribute("Direct", item.ItemType == TableItemRackingCorrectionType.Direct));
                new_element.Add(new XAttribute("VFIndex", item.VciIndex));
                // The Comment is the text TranslationManager returns for the row's description id,
                // evaluated against this pattern.
                new_element.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(this.singlePattern))));

                XElement new_correctionValue = new XElement("Corr");
                if (item.GetCorrectionNeedleBedRear(this.singlePattern) != null)
                    new_correctionValue.Add(new XAttribute("Rear", item.GetCorrectionNeedleBedRear(this.singlePattern).Value));
                if (item.GetCorrectionAdditionalBedRear(this.singlePattern) != null)
                    new_correctionValue.Add(new XAttribute("RearTCT", item.GetCorrectionAdditionalBedRear(this.singlePattern).Value));
                if (item.GetCorrectionAdditionalBedFront(this.singlePattern) != null)
                    new_correctionValue.Add(new XAttribute("FrontTCT", item.GetCorrectionAdditionalBedFront(this.singlePattern).Value));
                if (item.GetCorrectionAdditionalBedLeft(this.singlePattern) != null)
                    new_correctionValue.Add(new XAttribute("LeftTCR", item.GetCorrectionAdditionalBedLeft(this.singlePattern).Value));
                if (item.GetCorrectionAdditionalBedRight(this.singlePattern) != null)
                    new_correctionValue.Add(new XAttribute("RightTCR", item.GetCorrectionAdditionalBedRight(this.singlePattern).Value));
                new_element.Add(new_correctionValue);

                XElement new_speed = new XElement("Speed");
                if (item.GetSpeedNeedleBedRear(this.singlePattern) != null)
                    new_speed.Add(new XAttribute("Rear", item.GetSpeedNeedleBedRear(this.singlePattern).Value));
                if (item.GetSpeedAdditionalBedRear(this.singlePattern) != null)
                    new_speed.Add(new XAttribute("RearTCT", item.GetSpeedAdditionalBedRear(this.singlePattern).Value));
                if (item.GetSpeedAdditionalBedFront(this.singlePattern) != null)
                    new_speed.Add(new XAttribute("FrontTCT", item.GetSpeedAdditionalBedFront(this.singlePattern).Value));
                if (item.GetSpeedAdditionalBedDivided(this.singlePattern) != null)
                    new_speed.Add(new XAttribute("LeftTCR", item.GetSpeedAdditionalBedDivided(this.singlePattern).Value));
                if (item.GetSpeedAdditionalBedDivided(this.singlePattern) != null)
                    new_speed.Add(new XAttribute("RightTCR", item.GetSpeedAdditionalBedDivided(this.singlePattern).Value));
                new_element.Add(new_speed);
                XElement new_addValue = new XElement("Add");
                if (item.GetOverrackingNeedleBedRear(this.singlePattern) != null)
                    new_addValue.Add(new XAttribute("Rear", item.GetOverrackingNeedleBedRear(this.singlePattern).Value));
                if (item.GetOverrackingAdditionalBedRear(this.singlePattern) != null)
                    new_addValue.Add(new XAttribute("RearTCT", item.GetOverrackingAdditionalBedRear(this.singlePattern).Value));
                if (item.GetOverrackingAdditionalBedFront(this.singlePattern) != null)
                    new_addValue.Add(new XAttribute("FrontTCT", item.GetOverrackingAdditionalBedFront(this.singlePattern).Value));
                if (item.GetOverrackingAdditionalBedLeft(this.singlePattern) != null)
                    new_addValue.Add(new XAttribute("LeftTCR", item.GetOverrackingAdditionalBedLeft(this.singlePattern).Value));
                if (item.GetOverrackingAdditionalBedRight(this.singlePattern) != null)
                    new_addValue.Add(new XAttribute("RightTCR", item.GetOverrackingAdditionalBedRight(this.singlePattern).Value));
                new_element.Add(new_addValue);
                element_list.Add(new_element);
            }

            // With every row skipped, VKList has no children and is not added to the data section.
            if (!element_list.IsEmpty)
                dataSection.Add(element_list);
        }

        /// <summary>
        /// Writes one Plating element per entry already collected in platingInfo, and only when the
        /// project's plating color table is also non-empty; a zero count in either leaves the data
        /// section unchanged.
        /// </summary>
        private void DataSection_PlatingColorList(XElement dataSection)
        {
            if (this.patternProject.TablePlatingColor.Count == 0)
                return;

            if (platingInfo.Count == 0)
                return;

            XElement platings = new XElement("PlatingList");
            foreach (PlatingInfo pi in platingInfo)
            {
                PlatingInfo pInfo = pi;
                XElement element = new XElement("Plating");
                element.Add(new XAttribute("Index", pInfo.index));
                // The stored yarn color number is lowered by one for YarnId, so a yarnColor of 3
                // is written as YarnId 2.
                element.Add(new XAttribute("YarnId", pInfo.yarnColor - 1));

                // YPI is optional and is written only when it has a value.
                if (pInfo.YPI != null)
                    element.Add(new XAttribute("YPI", pInfo.YPI));

                if (pInfo.weftYarnCarrierType != WeftYarnFlags.Empty)
                {
                    // Only the six listed carrier types produce a QType; any other non-empty value
                    // maps to null and the attribute is left out.
                    string qType = pInfo.weftYarnCarrierType switch
                    {
                        WeftYarnFlags.Q => "Q",
                        WeftYarnFlags.Qw => "Qw",
                        WeftYarnFlags.Qs => "Qs",
                        WeftYarnFlags.Qt1 => "Qt1",
                        WeftYarnFlags.Qt2 => "Qt2",
                        WeftYarnFlags.Qt3 => "Qt3",
                        _ => null
                    };
                    if (qType != null)
                        element.Add(new XAttribute("QType", qType));
                }

                platings.Add(element);
            }

            if (!platings.IsEmpty)
                dataSection.Add(platings);
        }

        /// <summary>
        /// Writes one FeedWheel element for every yarn carrier reported by usedYarnCarrier,
        /// provided a feed wheel type is active and the machine lists at least one valid type;
        /// otherwise nothing is added.
        /// </summary>
        private void DataSection_FeedWheel(XElement dataSection)
        {
            IMcAttrib mcAttrib = this.patternProject.PatternCollection.MachineData.Attrib;

            //已去掉非跟纱器选项.
            if (this.patternProject.PatternCollection.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.None)
                return;
            if (mcAttrib.FeedWheel.ValidFeedWheelTypes().Count == 0)
                return;

            XElement fwlElement = new XElement("FeedWheelList");
            FeedWheelType feedWheelType = mcAttrib.FeedWheel.GetCurrentActiveFeedWheelType();
            string feedWheelProtocol = null;
            // The active type picks the Protocol text; types not listed here leave it null, and
            // then no Protocol attribute is written on any carrier.
            switch (feedWheelType)
            {
                case FeedWheelType.Memminger_EFS_Serial:
                    feedWheelProtocol = "MemmingerSerial";
                    break;
                case FeedWheelType.Memminger_EFS_CAN:
                    feedWheelProtocol = "MemmingerCAN";
                    break;
                case FeedWheelType.BTSR_CAN:
                    feedWheelProtocol ="BtsrCAN";
                    break;
                case FeedWheelType.LGL_CAN:
                    feedWheelProtocol = "LglCAN";
                    break;
                default:
                    break;
            }

            // The fournisseur groups are read into a list once and that list is scanned again for
            // every carrier.
            IReadOnlyList<ITableItemRefFournisseurGroup> fourGroups = this.singlePattern.Order.TableFournisseurGroup.ToList();

            foreach (YarnCarrier used in usedYarnCarrier.AllUsedYarnCarrier())
            {
                ITableItemRefYc ycRow = used.Yc;
                XElement fwElement = new XElement("FeedWheel");
                // YcId is written as the id's byte value as an integer, while YcName writes the
                // same id in its default text form.
                fwElement.Add(new XAttribute("YcId", (int)(byte)used.YcId));
                fwElement.Add(new XAttribute("YcName", used.YcId));
                // A carrier without a fournisseur group is marked unused and given Group 255
                // (0xFF); otherwise Group is the text form of the assigned group value.
                if (ycRow.FournisseurGroup == null)
                {
                    fwElement.Add(new XAttribute("Used", false));
                    fwElement.Add(new XAttribute("Group", 0xFF)); //无跟纱栅
                }
                else
                {
                    fwElement.Add(new XAttribute("Used", true));
                    fwElement.Add(new XAttribute("Group", ycRow.FournisseurGroup.Value)); //有跟纱栅
                }
                
                // 型号，根纱器类型和协议结合生成出来.
                string fwType = null;
                // Every group whose key matches the carrier's group key is checked with no early
                // exit, so if several groups match, the last one with a model recognised for the
                // active type sets fwType. Carriers without a group never match.
                foreach (ITableItemRefFournisseurGroup group in fourGroups)
                {
                    if (ycRow.FournisseurGroup != null && ycRow.FournisseurGroup.Value.Key == group.Key.Key)
                    {
                        switch (feedWheelType)
                        {
                            case FeedWheelType.Memminger_EFS_Serial:
                            case FeedWheelType.Memminger_EFS_CAN:
                                switch (group.Model)
                                {
                                    case FournisseurModel.EFS820:
                                        fwType = "EFS820";
                                        break;
                                    case FournisseurModel.EFS920:
                                        fwType = "EFS920";
                                        break;
                                    case FournisseurModel.MSF_ATC:
                                        fwType = "MSFATC";
                                        break;
                                }
                                break;
                            case FeedWheelType.BTSR_CAN:
                                switch (group.Model)
                                {
                                    case FournisseurModel.ULTRAFEED:
                                        fwType = "ULTRAFEED";
                                        break;
                                    case FournisseurModel.UNIFEED:
                                        fwType = "UNIFEED";
                                        break;
                                }
                                break;
                            case FeedWheelType.LGL_CAN:
                                //只有SPIN
                                if (group.Model == FournisseurModel.SPIN2)
                                {
                                    fwType = "SPIN2";
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                // When no group gave a model the active type accepts, a default model per type is
                // used: with BTSR_CAN and a matching group of model EFS920, fwType stays null here
                // and becomes ULTRAFEED. For types without a default, no Type attribute is
                // written.
                if (string.IsNullOrEmpty(fwType) || fourGroups.Count == 0)// 找不到对应型号
                {
                    switch (feedWheelType)
                    {
                        case FeedWheelType.Memminger_EFS_Serial:
                        case FeedWheelType.Memminger_EFS_CAN:
                            fwType = "EFS920";
                            break;
                        case FeedWheelType.BTSR_CAN:
                            fwType = "ULTRAFEED";
                            break;
                        case FeedWheelType.LGL_CAN:
                            fwType = "SPIN2";
                            break;
                        default:
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(fwType))
                    fwElement.Add(new XAttribute("Type", fwType));

                if (!string.IsNullOrEmpty(feedWheelProtocol))
                    fwElement.Add(new XAttribute("Protocol", feedWheelProtocol));

                // Each carrier adds a child, so the list below is added whenever at least one used
                // carrier exists.
                fwlElement.Add(fwElement);
            }

            if (!fwlElement.IsEmpty)
                dataSection.Add(fwlElement);
        }

        /// <summary>
        /// Writes one YdiDef element per track value of each Ydi row that the single pattern uses
        /// or that is marked in setup, so a row with several tracks produces several elements
        /// sharing one Index.
        /// </summary>
        private void DataSection_YdiDefinitionList(XElement dataSection)
        {
            ITableRefYdi table = this.patternProject.TableYdi;
            if (table.Count == 0)
                return;

            XElement dl_element = new XElement("YdiDefList");
            IEnumerable<ITableItemRefYdi> yarnThrowDefinitionsInUse = from a in table where this.singlePattern.UsedInformation.IsTableKeyUsed(TableKind.Ydi, a.Key) || a.IsInSetup select a;

            foreach (ITableItemRefYdi item in yarnThrowDefinitionsInUse)
            {
                foreach (IYdiTrackValue trackValue in item.MainNode.TrackValues)
                {
                    // Positions are divided by 10 with integer division and a missing position
                    // counts as 0: a PositionLeft of 125 gives LeftPos 12.
                    int lPosYdi = trackValue.PositionLeft.GetValueOrDefault() / 10;
                    int rPosYdi = trackValue.PositionRight.GetValueOrDefault() / 10;
                    XElement ydi_element = new XElement("YdiDef");
                    // A row without a YdiIndex is written with Index 0.
                    ydi_element.Add(new XAttribute("Index", item.YdiIndex.GetValueOrDefault()));
                    ydi_element.Add(new XAttribute("Track", trackValue.Track));
                    ydi_element.Add(new XAttribute("LeftPos", lPosYdi));
                    ydi_element.Add(new XAttribute("RightPos", rPosYdi));
                    dl_element.Add(ydi_element);
                }
            }

            if (!dl_element.IsEmpty)
                dataSection.Add(dl_element);
        }

        /// <summary>
        /// Builds SinFuncList from two sources: active global functions that the single pattern's
        /// configuration names, plus any with MainIndex 100, then row functions the pattern uses.
        /// sinFuncNameAndId records each name taken, so a name already present, including one added
        /// before this method runs, is not written again.
        /// </summary>
        private void DataSection_SintralFunctionDefinitionList(XElement dataSection)
        {
            ITableRefGlobalSintralFunctionCall globTable = this.patternProject.TableGlobalSintralFunctionCall;
            ITableRefRowSintralFunctionCall rowTable = this.patternProject.TableRowSintralFunctionCall;
            //使用到的梳线功能或交替功能单独标识出来
            XElement xmlSintralFunctionDefinitions = new XElement("SinFuncList");//SintralFunctionDefinitions.

            // combTransfer holds only when the project configuration uses a comb and the single
            // pattern's comb thread type is KnittingElement; it later suppresses the Comb and
            // Comb2Parts entries.
            bool combTransfer = patternProject.PatternCollection.PatternConfiguration.CombUsage != CombUsage.None
                && this.singlePattern.Configuration.UsedCombThreadType == CombThreadType.KnittingElement;
            //sintral 中不会回传转换梳线,与梳线合一起.
            ushort[] unimportedFunctionIdsUsedInMcProj = new ushort[] {
                singlePattern.Configuration.SintralFunctionBeforeStartKey.Key,
                0,
                0,
                singlePattern.Configuration.SintralFunctionTransferKey.Key
            };
            // The array holds four keys: before-start at 0, transfer at 3, and one transition or
            // comb key set at 1 for fewer than two fabric pieces or at 2 otherwise, chosen by this
            // pattern's comb usage. The slot not chosen stays 0.
            if (singlePattern.Configuration.CombUsage == CombUsage.KnittingPieceTransition)
            {
                if (singlePattern.TechnicState.MultiFabricPieceCount < 2)
                {
                    unimportedFunctionIdsUsedInMcProj[1] = singlePattern.Configuration.SintralFunctionKnittingPieceTransition.Key;
                }
                else
                {
                    unimportedFunctionIdsUsedInMcProj[2] = singlePattern.Configuration.SintralFunctionKnittingPieceTransition2Pieces.Key;
                }
            }
            else
            {
                if (singlePattern.TechnicState.MultiFabricPieceCount < 2)
                {
                    unimportedFunctionIdsUsedInMcProj[1] = singlePattern.Configuration.SintralFunctionCombTheadKey.Key;
                }
                else
                {
                    unimportedFunctionIdsUsedInMcProj[2] = singlePattern.Configuration.SintralFunctionCombThead2PieceKey.Key;
                }
            }

            // Only rows flagged active are considered; the filter runs lazily inside the foreach.
            IEnumerable<ITableItemRefGlobalSintralFunctionCall> globInUse = from a in globTable where a.IsActive select a;

            foreach (ITableItemRefGlobalSintralFunctionCall sinFunc in globInUse)
            {
                //满足任一条件即可跳过
                if (unimportedFunctionIdsUsedInMcProj.All(a => a != sinFunc.Key.Key) && sinFunc.MainIndex != 100)
                    continue;
                if (sinFuncNameAndId.ContainsKey(sinFunc.Name))
                    continue;

                // The name is recorded before the combTransfer check, so a Comb or Comb2Parts
                // function skipped there still blocks a row function of the same name further
                // down.
                sinFuncNameAndId.Add(sinFunc.Name, sinFunc.Key.Key);
                //转换梳线使用梳线功能,交替功能和转换梳线功能使用交替功能.
                if (combTransfer && (sinFunc.MainIndex == 2 || sinFunc.MainIndex == 3))
                    continue;

                XElement functionCall = new XElement("SinFunc");
                functionCall.Add(new XAttribute("Id", sinFunc.Key.Key));
                // MainIndex 1 to 6 map straight to a Type text. For 550 the Type depends on which
                // configured key the function matches, and MainIndex 100 or any other value gets
                // no Type attribute.
                switch (sinFunc.MainIndex)
                {
                    case 1:
                        functionCall.Add(new XAttribute("Type", "Header"));
                        break;
                    case 2:
                        functionCall.Add(new XAttribute("Type", "Comb"));
                        break;
                    case 3:
                        functionCall.Add(new XAttribute("Type", "Comb2Parts"));
                        break;
                    case 4:
                        functionCall.Add(new XAttribute("Type", "TransFF"));
                        break;
                    case 5:
                        functionCall.Add(new XAttribute("Type", "Band"));
                        break;
                    case 6:
                        functionCall.Add(new XAttribute("Type", "Band2Parts"));
                        break;
                    // The branches are tried in order, so a key configured for more than one role
                    // gets the first matching Type; a key matching none of them leaves the
                    // function without a Type.
                    case 550: //System
                        if (singlePattern.Configuration.SintralFunctionBeforeStartKey.Key == sinFunc.Key.Key)
                        {
                            functionCall.Add(new XAttribute("Type", "Header"));
                        }
                        else if (singlePattern.TechnicState.MultiFabricPieceCount < 2 && singlePattern.Configuration.SintralFunctionCombTheadKey.Key == sinFunc.Key.Key)
                        {
                            //梳线
                            functionCall.Add(new XAttribute("Type", "Comb"));
                        }
                        else if (singlePattern.TechnicState.MultiFabricPieceCount >= 2 && singlePattern.Configuration.SintralFunctionCombThead2PieceKey.Key == sinFunc.Key.Key)
                        {
                            //梳线2段
                            functionCall.Add(new XAttribute("Type", "Comb2Parts"));
                        }
                        else if (singlePattern.Configuration.SintralFunctionTransferKey.Key == sinFunc.Key.Key)
                        {
                            functionCall.Add(new XAttribute("Type", "TransFF"));
                        }
                        else if (singlePattern.Configuration.CombUsage == CombUsage.KnittingPieceTransition 
                            && singlePattern.TechnicState.MultiFabricPieceCount < 2 && 
                            singlePattern.Configuration.SintralFunctionKnittingPieceTransition.Key == sinFunc.Key.Key)
                        {
                            functionCall.Add(new XAttribute("Type", "Band"));
                        }
                        else if (singlePattern.Configuration.CombUsage == CombUsage.KnittingPieceTransition 
                            && singlePattern.TechnicState.MultiFabricPieceCount >= 2 && singlePattern.Configuration.SintralFunctionKnittingPieceTransition2Pieces.Key == sinFunc.Key.Key)
                        {
                            functionCall.Add(new XAttribute("Type", "Band2Parts"));
                        }
                        break;
                    case 100:
                        //不处理
                        break;
                }
                // Name and Source are written for every function that gets this far, whatever its
                // type.
                functionCall.Add(new XAttribute("Name", sinFunc.Name));
                functionCall.Add(new XAttribute("Source", sinFunc.InstructionCode));

                //卡槽数据
                Match match = Regex.Match(sinFunc.InstructionCode, @"CC\s+YG:([=A-Z0-9\(\)]*)/([=A-Z0-9\(\)]*);", RegexOptions.Singleline);
                if (match.Success)
                {
                    //左右两边
                    for (int side = 1; side <= 2; side++)
                    {
                        // An empty side, as in "CC YG:/=C(2);", adds nothing for that side.
                        if (match.Groups[side].Value.Length == 0)
                            continue;

                        for (Match yarn = Regex.Match(match.Groups[side].Value, @"=([A-Z])\((\d+)\)", RegexOptions.Singleline); yarn.Success; yarn = yarn.NextMatch())
                        {
                            XElement yarnPosition = new XElement("FDF");

                            yarnPosition.Add(new XAttribute("YarnTyp", yarn.Groups[1]));
                            // The digits always match \d+, but a number too large for int makes
                            // TryParse give 0, which becomes YarnId -1 after the decrement.
                            int.TryParse(yarn.Groups[2].Value, out int yarnId);
                            yarnId--;//Sintral文件中的yarn序号是从1开始，DisplayId则是从0开始（显示给用户），所以这里把从Sintral中读到的序号-1后显示出来。
                            yarnPosition.Add(new XAttribute("YarnId", yarnId));
                            yarnPosition.Add(new XAttribute("Left", side == 1));

                            functionCall.Add(yarnPosition);
                        }
                    }
                }

                xmlSintralFunctionDefinitions.Add(functionCall);
            }

            // Row functions count only if the single pattern uses their key and the name is not
            // yet recorded; the dictionary is also filled inside the loop, and the lazy query sees
            // those additions.
            IEnumerable<ITableItemRefRowSintralFunctionCall> rowFuncsInUse = from a in rowTable where this.singlePattern.UsedInformation.IsTableKeyUsed(TableKind.RowSintralFunctionCall, a.Key) && !sinFuncNameAndId.ContainsKey(a.Name) select a;

            foreach (ITableItemRefRowSintralFunctionCall sinFunc in rowFuncsInUse)
            {
                if (sinFuncNameAndId.ContainsKey(sinFunc.Name))
                    continue;

                sinFuncNameAndId.Add(sinFunc.Name, sinFunc.Key.Key);
                XElement functionCall = new XElement("SinFunc");
                functionCall.Add(new XAttribute("Id", sinFunc.Key.Key));
                // Row functions always get the TecRow type and, unlike global functions, their
                // source is not searched for FDF entries.
                functionCall.Add(new XAttribute("Type", "TecRow"));
                functionCall.Add(new XAttribute("Name", sinFunc.Name));
                functionCall.Add(new XAttribute("Source", sinFunc.InstructionCode));

                xmlSintralFunctionDefinitions.Add(functionCall);
            }

            if (!xmlSintralFunctionDefinitions.IsEmpty)
                dataSection.Add(xmlSintralFunctionDefinitions);
        }

        /// <summary>
        /// Writes the row's stroke number and row number onto the stroke element, then a Direction
        /// attribute taken from this row or from the first following row whose carriage direction
        /// is set.
        /// </summary>
        private void StrokeStart(IRowData row, XElement xmlStroke)
        {
            ushort strokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
            xmlStroke.Add(new XAttribute("StrokeNum", strokeNumber));
            xmlStroke.Add(new XAttribute("KnitRow", row.RowNumber));
            //查找方向，如果未设置，说明在方向改变前有2行（或者更多）行未设置，寻找到下一个设置方向的行，用新的方向替换它.
            CarriageDirection direction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.Value;

            // The search starts from the given row, so the loop's first step reads the row after
            // it; the row passed in is not changed.
            IRowData next_row = row;

            // Rows whose direction is neither LeftToRight nor RightToLeft take the
            // direction of the next row that has one. The loop has no end check, so a later row
            // with a set direction must exist. For example, if rows 5 and 6 are unset and row 7 is
            // RightToLeft, row 5 gets "Left".
            while (direction != CarriageDirection.LeftToRight && direction != CarriageDirection.RightToLeft)
            {
                next_row = this.sourceState.GetNextRow(next_row);// 在pas中无法会情况.
                direction = next_row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.Value;
            }

            // After the loop this test always holds. LeftToRight maps to "Right" and
            // RightToLeft maps to "Left".
            if (direction == CarriageDirection.LeftToRight || direction == CarriageDirection.RightToLeft)
                xmlStroke.Add(direction == CarriageDirection.LeftToRight ? new XAttribute("Direction", "Right") : new XAttribute("Direction", "Left"));
        }
    }
}
