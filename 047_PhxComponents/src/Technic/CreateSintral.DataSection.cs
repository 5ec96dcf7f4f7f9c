/*
 * Builds the data section of the Sintral translation input as XML. Each method creates one child
 * element (ConfigData, PatternInfo, PatternInit, MachineData or McDb), fills it with attributes
 * read from the pattern project, its machine data, configData, sourceState and other fields of the
 * class, and appends it to the element passed in. Children appear in the order the caller invokes
 * the methods, because each one is added at the end. Besides that output, DataSection_PatternInit
 * stores the needle bed center column in the needleBedCenter field for the rest of the class.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Die Datensektion von Sintral
    /// </summary>
    partial class CreateSintral
    {
        #region Methods

        /// <summary>
        /// Schreibt die Konfigurationsdaten die für das zu übersetzende Format relevant sind
        /// </summary>
        /// <param name="dataSection">Datensektion</param>
        private void DataSection_Config(XElement dataSection)
        {
            // Collects the paths and flags the checking step needs. Attributes are only added when
            // their source value is present, so AppDir, SinCheckExe and TmpDir may be missing from
            // the element.
            XElement element = new XElement("ConfigData");
            // AppDir and SinCheckExe are written together, and only when an application directory
            // is known. Without one, neither attribute appears.
            if (ApplicationSettings.Directories.ApplicationDirectory != null)
            {
                IMachineData machineData = patternProject.PatternCollection.MachineData;
                // The language sub directory and the exe name are joined by plain string
                // concatenation. Any path separator between them must therefore already end
                // exeSubDir.
                String exeSubDir = ApplicationSettings.Directories.GetM1ImportLanguageSubDirectory(Translation.TranslationManager.CurrentLanguage);
                element.Add(new XAttribute("AppDir", ApplicationSettings.Directories.ApplicationDirectory));
                // The CPU string is upper-cased before matching, so "okc" and "OKC" both select
                // si_okc.exe. Any value outside the four listed cases falls back to si.exe.
                switch (machineData.Attrib.BaseData.CPU.ToUpper())
                {
                    case "OKC": element.Add(new XAttribute("SinCheckExe", (exeSubDir + "si_okc.exe"))); break;
                    case "EKC": element.Add(new XAttribute("SinCheckExe", (exeSubDir + "si_ekc.exe"))); break;
                    case "CKC": element.Add(new XAttribute("SinCheckExe", (exeSubDir + "si_ckc.exe"))); break;
                    case "KKC": element.Add(new XAttribute("SinCheckExe", (exeSubDir + "si_kkc.exe"))); break;
                    default: element.Add(new XAttribute("SinCheckExe", (exeSubDir + "si.exe"))); break;
                }
            }
            if (ApplicationSettings.Directories.TempDirectory != null)
            {
                element.Add(new XAttribute("TmpDir", ApplicationSettings.Directories.TempDirectory));
            }
            // Unlike the other attributes here, UseAdfYcSyntax is a fixed value and does not
            // depend on project data.
            element.Add(new XAttribute("UseAdfYcSyntax", true));
            element.Add(new XAttribute("UseSwivelAxisWarp", this.singlePattern.Configuration.IsWarpUsingSwinging));
            dataSection.Add(element);
        }

        /// <summary>
        /// Schreibt die Info-Daten des Musterablaufs
        /// </summary>
        /// <param name="dataSection">Datensektion</param>
        private void DataSection_PatternInfo(XElement dataSection)
        {
            IPatternCollectionMetaData patternCollectionMetaData = this.patternProject.PatternCollection.MetaData;
            XElement element = new XElement("PatternInfo");
            element.Add(new XAttribute("Name", this.GenerateSintralName()));
            element.Add(new XAttribute("Workstation", "CREATE"));
            // The last entry of the modification history supplies both User and LastMod. With an
            // empty history iLast is -1, and the array access throws.
            Int32 iLast = patternCollectionMetaData.ModificationHistory.Length - 1;
            element.Add(new XAttribute("User", patternCollectionMetaData.ModificationHistory[iLast].Processor));
            element.Add(new XAttribute("LastMod", patternCollectionMetaData.ModificationHistory[iLast].Timestamp.ToString("dd.MM.yyyy HH:mm")));
            // DateTime is the local time of generation and uses the same day.month.year
            // hour:minute layout as LastMod.
            element.Add(new XAttribute("DateTime", System.DateTime.Now.ToString("dd.MM.yyyy HH:mm")));
            dataSection.Add(element);
        }

        /// <summary>
        /// Schreibt die allgemeinen Daten der geladenen Konfiguration
        /// </summary>
        /// <param name="dataSection">Datensektion</param>
        private void DataSection_PatternInit(XElement dataSection)
        {
            _ = this.patternProject.MetaData;
            IMachineData machineData = this.patternProject.PatternCollection.MachineData;
            // The inter-process data object is taken from the dependency injection container here
            // and only read at the end of the method, for ShowNpValuesInSintral.
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            XElement element = new XElement("PatternInit");

            // Width and height come from the source state's needle and row counts. KnitRowCount
            // below repeats the row count.
            element.Add(new XAttribute("PatternWidth", this.sourceState.NrOfNeedles));
            element.Add(new XAttribute("PatternHeight", this.sourceState.NrOfRows));
            bool feedWheel = this.patternProject.PatternCollection.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.None;
            element.Add(new XAttribute("FeedWheel", feedWheel));
            // The stroke count is the highest stroke number over all rows plus one. For example, a
            // highest stroke number of 5 gives StrokeCount 6. Max throws if the source state has
            // no rows.
            long maxStroke = this.sourceState.Rows.Max(x => x.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value);
            element.Add(new XAttribute("StrokeCount", maxStroke + 1));
            // PatternRowCount uses visual row numbers, not knitted rows, so it can differ from
            // KnitRowCount. For example, a highest visual row of 39 gives 40.
            long maxVisualRowCount = this.sourceState.Rows.Max(x => x.VisualRowNumber);
            element.Add(new XAttribute("PatternRowCount", maxVisualRowCount + 1));
            element.Add(new XAttribute("KnitRowCount", this.sourceState.NrOfRows));
            element.Add(new XAttribute("ClampUsed", this.singlePattern.Configuration.UseClamp));

            // Setup1 is written as 1 and Setup2 as 2. Any other setup type is written as 0.
            switch (machineData.Attrib.Setup.Type)
            {
                case SetupType.Setup1: element.Add(new XAttribute("SetupType", 1)); break;
                case SetupType.Setup2: element.Add(new XAttribute("SetupType", 2)); break;
                default: element.Add(new XAttribute("SetupType", 0)); break;
            }
            // The Setup1 cycle switch is always written as "None", whatever the configuration
            // holds.
            element.Add(new XAttribute("CycleSwitchInSintralSetup1", "None"));
            // The Setup2 cycle switch maps each enum value to its string, except None, which is
            // written as "Setup2". Values not listed in the switch add no attribute.
            switch (this.configData.CycleSwitchInSintralSetup2)
            {
                case CycleSwitchInSintral.BeforeStart: element.Add(new XAttribute("CycleSwitchInSintralSetup2", "BeforeStart")); break;
                case CycleSwitchInSintral.AfterStart: element.Add(new XAttribute("CycleSwitchInSintralSetup2", "AfterStart")); break;
                case CycleSwitchInSintral.None: element.Add(new XAttribute("CycleSwitchInSintralSetup2", "Setup2")); break;
                case CycleSwitchInSintral.AsComment: element.Add(new XAttribute("CycleSwitchInSintralSetup2", "AsComment")); break;
            }
            element.Add(new XAttribute("WriteSetupToSintral", false)); // Setup wird nicht mehr als kommentiertes Sintral geschrieben
            element.Add(new XAttribute("GroupTransferRows", this.configData.DoGroupTransferRows));
            element.Add(new XAttribute("MinimizeSintralByFunction", this.configData.DoMinimizeSintralByFunction));
            // DifferentStichLength is true if different stitch lengths are allowed either within a
            // row or at the shape edge.
            bool differentStichLength = this.configData.CanHaveDifferentStichLengthOnRow || this.configData.CanHaveDifferentStichLengthShapeEdge;
            element.Add(new XAttribute("DifferentStichLength", differentStichLength));
            element.Add(new XAttribute("YDOptimized", this.configData.DoOptimizeYd));
            bool kaw = false /* this.patternProject.ProjectKind == PatternProjectKind.KnitAndWear: other version */;
            element.Add(new XAttribute("KaW", kaw));
            bool addTransfers = false /* this.usedTableData[TableKind.TransferAssignment].Any(): other version */; //bei passed Lines und Fsay werden immer Transfers benötigt
            // FullyFashion is true when a shape is available or transfers are to be added. The
            // same two flags are used again below to decide UseTransFF.
            element.Add(new XAttribute("FullyFashion", shapeAvailable || addTransfers));
            element.Add(new XAttribute("IYcType2", machineData.Attrib.SupportedYc.YcTypeOption(YcType.Intarsia2)));
            // KnitInBeforeStart is omitted when switched off. Otherwise an empty one-part knit-in
            // definition selects OnePartStandard and a non-empty one selects OnePartUser.
            if (this.configData.KnitInBeforeStart != KnitInBeforeStartKind.Off)
                { element.Add(new XAttribute("KnitInBeforeStart", this.configData.KnitInOnePartKe.IsEmpty ? "OnePartStandard" : "OnePartUser")); }
            // Only the first column flagged as needle bed center is used. If no column is flagged,
            // neither the attribute nor the needleBedCenter field is written, and the field keeps
            // whatever it held before.
            IColumnData firstNeedleBedCenterColum = this.sourceState.Columns.FirstOrDefault(column => column.IsNeedleBedCenter);
            if (firstNeedleBedCenterColum != null)
            {
                // Side effect shared with the rest of the class: the center column number is kept
                // as UInt16 for later use outside this method.
                this.needleBedCenter = (UInt16)firstNeedleBedCenterColum.ColumnNumber;
                element.Add(new XAttribute("NeedleBedCenter", firstNeedleBedCenterColum.ColumnNumber));
            }
            element.Add(new XAttribute("PEP", true));

            // UseTransFF starts true if any active global Sintral function call has main index 4.
            // It is then cleared when a comb is used, or when there is neither a shape nor added
            // transfers.
            bool useTransFF_Setting = this.patternProject.TableGlobalSintralFunctionCall.Any(sinFunc => sinFunc.IsActive && sinFunc.MainIndex == 4);
            if ((patternProject.PatternCollection.PatternConfiguration.CombUsage != CombUsage.None)
                || (!shapeAvailable && !addTransfers))
            {
                useTransFF_Setting = false;
            }
            element.Add(new XAttribute("UseTransFF", useTransFF_Setting));
            if (useTransFF_Setting)
            {
                // First cannot fail here, because useTransFF_Setting is only still true if a
                // matching call was found above. The first match supplies the position.
                var sinFunc = this.patternProject.TableGlobalSintralFunctionCall.First(sinFunc => sinFunc.IsActive && sinFunc.MainIndex == 4);
                if (sinFunc.Position != null)
                {
                    // PosTransFF is written only when the call has a position and that position is
                    // one of the three listed. Otherwise the attribute is left out while
                    // UseTransFF stays true.
                    switch (sinFunc.Position.Value)
                    {
                        case SintralInstructionPosition.AtEnd: element.Add(new XAttribute("PosTransFF", "End")); break;
                        case SintralInstructionPosition.AtStart: element.Add(new XAttribute("PosTransFF", "Start")); break;
                        case SintralInstructionPosition.AtStartAndEnd: element.Add(new XAttribute("PosTransFF", "StartEnd")); break;
                    }
                }
            }

            element.Add(new XAttribute("MLinMM", this.configData.IsStitchLengthInMM));
            element.Add(new XAttribute("YcOptStopPos", true));

            element.Add(new XAttribute("NoneLoopSunkenTuck", this.configData.KnitTuckWithNonLoopSunkenTuck));

            element.Add(new XAttribute("SizeCorrection", this.configData.IsSizeTableCorrectionOn));
            // SizeTableSwitch moves the value across the 1000 offset. A cycle of 5 becomes 1005,
            // 1005 becomes 5, and 0 or a negative value is written unchanged.
            if (this.configData.SizeTableCycle < 1000)
            {
                element.Add((this.configData.SizeTableCycle > 0) ? new XAttribute("SizeTableSwitch", this.configData.SizeTableCycle + 1000) :
                                                                    new XAttribute("SizeTableSwitch", this.configData.SizeTableCycle)); //im Fall vom Cycle-Wert 0
            }
            else
            {
                element.Add(new XAttribute("SizeTableSwitch", this.configData.SizeTableCycle - 1000));
            }

            // The correction switches and the six auxiliary counters are only written when size
            // table correction is on. Each value above 1000 loses the offset, so 1003 becomes 3,
            // while 1000 or less is written unchanged.
            if (this.configData.IsSizeTableCorrectionOn)
            {
                element.Add(new XAttribute("SizeCorrectionSwitchLeft", this.configData.SizeTableCorrectionLeft > 1000 ?
                                                                       this.configData.SizeTableCorrectionLeft - 1000 : this.configData.SizeTableCorrectionLeft));
                element.Add(new XAttribute("SizeCorrectionSwitchRight", this.configData.SizeTableCorrectionRight > 1000 ?
                                                                        this.configData.SizeTableCorrectionRight - 1000 : this.configData.SizeTableCorrectionRight));
                element.Add(new XAttribute("Part1AuxCounter1", this.configData.SizeTableHelpCounterLeft1 > 1000 ?
                                                               this.configData.SizeTableHelpCounterLeft1 - 1000 : this.configData.SizeTableHelpCounterLeft1));
                element.Add(new XAttribute("Part1AuxCounter2", this.configData.SizeTableHelpCounterLeft2 > 1000 ?
                                                               this.configData.SizeTableHelpCounterLeft2 - 1000 : this.configData.SizeTableHelpCounterLeft2));
                element.Add(new XAttribute("Part1AuxCounter3", this.configData.SizeTableHelpCounterLeft3 > 1000 ?
                                                               this.configData.SizeTableHelpCounterLeft3 - 1000 : this.configData.SizeTableHelpCounterLeft3));
                element.Add(new XAttribute("Part2AuxCounter1", this.configData.SizeTableHelpCounterRight1 > 1000 ?
                                                               this.configData.SizeTableHelpCounterRight1 - 1000 : this.configData.SizeTableHelpCounterRight1));
                element.Add(new XAttribute("Part2AuxCounter2", this.configData.SizeTableHelpCounterRight2 > 1000 ?
                                                               this.configData.SizeTableHelpCounterRight2 - 1000 : this.configData.SizeTableHelpCounterRight2));
                element.Add(new XAttribute("Part2AuxCounter3", this.configData.SizeTableHelpCounterRight3 > 1000 ?
                                                               this.configData.SizeTableHelpCounterRight3 - 1000 : this.configData.SizeTableHelpCounterRight3));
            }
            // The NP value display flag comes from the inter-process data fetched at the start,
            // not from configData.
            element.Add(new XAttribute("ShowNpValuesInSintral", interProcessData.GetShowNpValuesInSintral()));
            dataSection.Add(element);
        }

        /// <summary>
        /// Schreibt die Geräteabhängige Daten
        /// </summary>
        /// <param name="dataSection">Datensektion</param>
        private void DataSection_MaschineData(XElement dataSection)
        {
            IMachineData machineData = this.patternProject.PatternCollection.MachineData;
            XElement element = new XElement("MachineData");

            // The clamp configuration in use is read once here and is needed later for the
            // Clamp16LR test.
            IMcAttribClampItem mcAttribClampItem = machineData.Attrib.Clamp.UsedConfig;

            // feststehende Parameter (nur wegen Initialisierung)
            element.Add(new XAttribute("UseComb", this.patternProject.PatternCollection.PatternConfiguration.CombUsage == CombUsage.Comb));             // N-Bett oder SinglePass
            element.Add(new XAttribute("UseAuxTakeDown", machineData.Attrib.AuxTakeDown.IsEnabled));							     // Einsatz Nebenabziehanlage

            // Parameter gerätespezifisch
            element.Add(new XAttribute("Gauge", machineData.Attrib.Gauges.Gauge));                                                 // Feinheit
            element.Add(new XAttribute("McOSVersion", machineData.Attrib.BaseData.McOsVersion));                                   // Betriebssystemversion der Maschine

            // Needle and system counts default to the machine values. They are only overridden for
            // a tandem machine knitting without comb and without clamp.
            Int32 iNeedleCount = machineData.Attrib.Gauges.NeedleCount;
            Int32 iSysCount = machineData.Attrib.System.SysCount;
            //bei Tandemmaschinen mit N-Bett anpassen
            if (machineData.Attrib.Tandem.IsEnabled && configData.CombUsage == CombUsage.None && !configData.UseClamp)
            {
                // In that tandem case each half of the bed counts on its own. The needles are
                // density times bed width halved, truncated to an integer, so density 5 and width
                // 200 give 500. The systems are halved with integer division, so 3 systems give 1.
                iNeedleCount = (Int32)(machineData.Attrib.Gauges.Density * machineData.Attrib.NeedleBed.Width * 0.5);
                iSysCount = machineData.Attrib.System.SysCount / 2;
            }
            element.Add(new XAttribute("NeedleCount", iNeedleCount));                                                                // Anzahl der Nadeln
            element.Add(new XAttribute("AvailSystems", iSysCount));															     // Anzahl der Systeme

            // AsyncTandem is the complementary tandem case: comb or clamp in use. On a tandem
            // machine, either the counts above are halved or AsyncTandem is true, never both.
            element.Add(new XAttribute("AsyncTandem", machineData.Attrib.Tandem.IsEnabled && (configData.CombUsage != CombUsage.None || configData.UseClamp)));
            element.Add(new XAttribute("Tandem", machineData.Attrib.Tandem.IsEnabled));
            element.Add(new XAttribute("TandemCouplingWidth", machineData.Attrib.Tandem.CouplingWidth));

            // ClampConfigID and ClampUseOf8From16 describe the clamp configuration in use.
            // Clamp16LR below is true when either side has 16 clamp positions and not only every
            // second clamp is used.
            element.Add(new XAttribute("ClampConfigID", machineData.Attrib.Clamp.UsedConfigId));
            element.Add(new XAttribute("ClampUseOf8From16", machineData.Attrib.Clamp.UsedConfig.UseOnlyEverySecondClamp));
            // bei 16-Clamp, wenn 1-16 durch gehende Bettseite börtlet wird, muss bei Querüberfürung - vor dem Transfer - eine Klammerposition nachgefahren werden
            element.Add(new XAttribute("Clamp16LR", (mcAttribClampItem.CountClampPosLeft == 16 || mcAttribClampItem.CountClampPosRight == 16) && !mcAttribClampItem.UseOnlyEverySecondClamp));

            dataSection.Add(element);
        }

        /// <summary>
        /// Schreibt die für den Überseztung relevanten Attribute aus der Maschinendatenbank
        /// </summary>
        /// <param name="dataSection">Datensektion</param>
        private void DataSection_MachineDatabase(XElement dataSection)
        {
            IMachineData machineData = this.patternProject.PatternCollection.MachineData;
            XElement element = new XElement("McDb");

            element.Add(new XAttribute("DalranixMcId", machineData.Attrib.BaseData.DalranixMcId));
            element.Add(new XAttribute("HasClamp", machineData.Attrib.Clamp.IsClampPossible));
            // CollectionClamp is true if any of the possible clamp configurations, not only the
            // one in use, is a collection clamp.
            Boolean collectionClamp = machineData.Attrib.Clamp.PossibleConfigurations.Any(e => e.CollectionClamp);
            element.Add(new XAttribute("CollectionClamp", collectionClamp));

            element.Add(new XAttribute("ComponentType", machineData.Attrib.BaseData.ComponentType));
            element.Add(new XAttribute("CPU", machineData.Attrib.BaseData.CPU));
            element.Add(new XAttribute("ClassId", machineData.Attrib.BaseData.ClassId));
            element.Add(new XAttribute("DkNr", machineData.Attrib.BaseData.DkNo));
            element.Add(new XAttribute("McName", machineData.Attrib.BaseData.TypeName));
            element.Add(new XAttribute("McNameSintral", machineData.Attrib.Sintral.TypeNameSintral));
            element.Add(new XAttribute("JacLineCount", machineData.Attrib.Sintral.JacLineCount));
            element.Add(new XAttribute("SintralLineCount", machineData.Attrib.Sintral.SintralLineCount));
            element.Add(new XAttribute("NeedleBedCount", machineData.Attrib.NeedleBed.Count));
            element.Add(new XAttribute("PABufferWidth", machineData.Attrib.Sintral.PABufferWidth));
            element.Add(new XAttribute("PANPBufferWidth", machineData.Attrib.Sintral.PANPBufferWidth));
            element.Add(new XAttribute("NumSystems", machineData.Attrib.System.SysCount));
            // The system distance is scaled by 100 and truncated, so a distance of 1.25 is written
            // as 125.
            element.Add(new XAttribute("SysDistance", (Int32)(100 * machineData.Attrib.System.SysDistance)));
            element.Add(new XAttribute("Tandem", machineData.Attrib.Tandem.IsAvailable));
            element.Add(new XAttribute("YcTrackCount", machineData.Attrib.TrackYcConfig.TrackCount));
            element.Add(new XAttribute("SecondStitchLength", machineData.Attrib.System.IsSecondStitchLength));
            element.Add(new XAttribute("Reclaiming", machineData.Attrib.System.IsReclaiming));
            element.Add(new XAttribute("NPResolution", machineData.Attrib.Gauges.NPResolution));
            element.Add(new XAttribute("YCHighPositioningResolution", machineData.Attrib.TrackYcConfig.HighResolution));
            //Halteplatine
            element.Add(new XAttribute("SinkerAvailable", machineData.Attrib.NeedleBed.IsHoldingDownSinkerAvailable));
            element.Add(new XAttribute("SinkerControllable", machineData.Attrib.NeedleBed.IsHoldingDownSinkerToControl));
            element.Add(new XAttribute("SinkerType", machineData.Attrib.NeedleBed.PscType));
            element.Add(new XAttribute("SintralProgramLinesWidth", machineData.Attrib.Sintral.SintralLinesWidth));
            element.Add(new XAttribute("TakeDownPressureOption", machineData.Attrib.AuxTakeDown.HasTakeDownPressureOption));
            element.Add(new XAttribute("BandTakeDown", machineData.Attrib.BandTakeDown.IsAvailable));

            //Maschinenspeicher
            element.Add(new XAttribute("IsBms", this.isBMS));
            // Picks the smallest RAM value among the possible memory configurations. With sizes
            // 512, 256 and 1024 the result is 256. No configurations give 0. While memorySize is
            // still 0, the next entry is taken whatever its size.
            int memorySize = 0;
            foreach (var memoryItem in machineData.Attrib.MemoryUpgrade.PossibleMachineMemoryConfigurations)
            {
                if (memorySize == 0) { memorySize = memoryItem.Ram; }
                else if (memoryItem.Ram < memorySize) { memorySize = memoryItem.Ram; }
            }
            element.Add(new XAttribute("MemorySize", memorySize));

            element.Add(new XAttribute("TCR", machineData.Attrib.NeedleBed.IsAdditionalBedDivisible));

            // TC4 requires four needle beds with a positive maximum racking both front and rear.
            bool tc4 = (machineData.Attrib.NeedleBed.Count == 4) && (machineData.Attrib.NeedleBed.MaxRackFront > 0) && (machineData.Attrib.NeedleBed.MaxRackRear > 0);
            element.Add(new XAttribute("TC4", tc4));

            // TCT requires four needle beds with positive additional-bed racking front and rear,
            // and an additional bed that is not divisible. It therefore cannot be true when TCR is
            // true.
            bool tct = (machineData.Attrib.NeedleBed.Count == 4) && (machineData.Attrib.NeedleBed.MaxRackAdditionalBedFront > 0) && (machineData.Attrib.NeedleBed.MaxRackAdditionalBedRear > 0) && !machineData.Attrib.NeedleBed.IsAdditionalBedDivisible;
            element.Add(new XAttribute("TCT", tct));
            // Presser foot types other than S, W and WK add no PresserFootType attribute.
            switch (machineData.Attrib.System.PresserFootType)
            {
                case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeS: element.Add(new XAttribute("PresserFootType", "S")); break;
                case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW: element.Add(new XAttribute("PresserFootType", "W")); break;
                case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK: element.Add(new XAttribute("PresserFootType", "WK")); break;
            }

            // Each comb type is written under its own name. Types not listed add no CombType
            // attribute.
            switch (machineData.Attrib.Comb.TypeId)
            {
                case CombType.CombNot: element.Add(new XAttribute("CombType", "NoComb")); break;
                case CombType.CombBaseClass: element.Add(new XAttribute("CombType", "Basic")); break;
                case CombType.CombCompactClass: element.Add(new XAttribute("CombType", "Compact")); break;
                case CombType.CombTopClass: element.Add(new XAttribute("CombType", "Top")); break;
                case CombType.CombSpecialClass: element.Add(new XAttribute("CombType", "ReducedHook")); break;
                case CombType.CombTCS: element.Add(new XAttribute("CombType", "TCS")); break;
                case CombType.CombPseudoForBeltTakeDown: element.Add(new XAttribute("CombType", "PseudoBandTakeDown")); break;
                case CombType.CombForBeltTakeDown: element.Add(new XAttribute("CombType", "BandTakeDown")); break;
            }
            dataSection.Add(element);
        }
        #endregion
    }
}
