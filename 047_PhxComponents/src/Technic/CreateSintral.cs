/*
 * Generates the knit program for one single pattern and records the result on that pattern.
 * Generate loads state content if needed, may renumber strokes, refreshes the supplier and
 * measuring-wheel tables, and runs a fixed list of precondition checks. If those checks pass, it
 * writes an XML machine-data (.smd) file to the temp directory and runs the external
 * Sintral/jacquard/wkt build step. It then reads the wkt file back to store jacquard and Sintral
 * row numbers on each row, and writes a setup file and a machine report. The fields are filled by
 * Generate in a set order before WriteSmd runs, so the section writers can read them.
 * GenerateSetup is a separate path that builds a setup for a whole pattern collection from table
 * keys alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.MachineReport;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Technic
{
    internal partial class CreateSintral : ICreateSintral
    {
        /// <summary>
        /// State passed to Generate. Content loaded by Generate is unloaded again before each of
        /// its return statements.
        /// </summary>
        private ITechnicStateData state;
        private IPatternProjectData patternProject;
        /// <summary>
        /// Set to the same object as state in Generate. The stroke section and the row-number
        /// read-back both iterate its rows.
        /// </summary>
        private ITechnicStateData sourceState;
        private ISinglePatternData singlePattern;
        private IConfigurationData configData;
        /// <summary>
        /// Created in Generate with UsedSEN already assigned by the object initializer, so UsedSEN
        /// is set before DetermineUsedYarnCarrier runs.
        /// </summary>
        private SMD_UsedYarnCarrier usedYarnCarrier;
        /// <summary>
        /// Temp path of the .smd file. Generate sets it with a single-pattern suffix, and WriteSmd
        /// then replaces it with a path without that suffix.
        /// </summary>
        private string smdFile;
        private string patternName;
        private bool shapeAvailable;
        private ushort needleBedCenter;
        /// <summary>
        /// When true, a missing Sintral build application throws instead of making Generate return
        /// false. The flag is also passed to ScFramework.UpdateSinJacWkt.
        /// </summary>
        private bool isAutoTest;
        /// <summary>
        /// True when the machine's needle selection is WithPreSelection. It is computed once per
        /// Generate call.
        /// </summary>
        private bool isBMS;

        /// <summary>
        /// Dictionary for used tables in pattern:
        /// Table-Kind and corresponding set of keys.
        /// </summary>
        private IReadOnlyDictionary<TableKind, HashSet<Key16>> usedTableData;

        /// <summary>
        /// List for all functions names of Sintral (definition in smd and usage in row)
        /// </summary>
        private Dictionary<string, ushort> sinFuncNameAndId;

        /// <summary>
        /// Filled by CreatePlatingInfo in Generate before WriteSmd, together with usedPlatingKeys.
        /// </summary>
        private List<PlatingInfo> platingInfo;
        private List<ushort> usedPlatingKeys;

        /// <summary>
        /// Maps stroke number to its rows in source order. WriteStrokeSection rebuilds it on every
        /// call and passes the whole map to the warp cam writer when the warp does not swing.
        /// </summary>
        private Dictionary<ushort, List<IRowData>> rowsInStroke;

        /// <summary>
        /// Returns true only when the external Sintral build step succeeds. It returns false when
        /// the framework update fails, when no precondition service is registered, when any check
        /// reports an error, or when the build application is missing outside auto-test.
        /// </summary>
        public bool Generate(ITechnicStateData state, bool isAutoTestActive)
        {
            this.state       = state;
            singlePattern    = state.SinglePattern;
            configData       = singlePattern.Configuration;
            isAutoTest       = isAutoTestActive;
            // Content is unloaded at the end only if this call loaded it. Content a caller had
            // already loaded stays loaded.
            var stateWasLoaded = false;
            if (!state.IsContentLoaded)
            {
                state.LoadContent();
                stateWasLoaded = true;
            }
            var ycStateWasLoaded = false;
            var ycState = singlePattern.YcState;
            if (ycState is not null && !ycState.IsContentLoaded)
            {
                // Loaded through singlePattern.YcState, which is the same object as ycState, so
                // the flag below controls unloading it later.
                singlePattern.YcState.LoadContent();
                ycStateWasLoaded = true;
            }

            // The shared methods operate on this state, so the table-entry lookup below reads the
            // rows being generated.
            var sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedMethods.State = state;

            // table index rewrite + renumber stroke (if enabled within parameters)
            patternProject    = singlePattern.Order.PatternCollection.PatternProject;
            sourceState       = state;

            // The whole pattern is checked: for 120 rows, y1 = 0 and y2 = 119. The same range is
            // used for the table lookup and for the precondition checks.
            const int y1           = 0;
            int y2                 = state.NrOfRows - 1;
            // Table kinds and keys actually used by the rows. They are handed to CreateSetup2
            // after the build step.
            usedTableData          = sharedMethods.GetTableEntriesFromState(y1, y2);
            isBMS                  = patternProject.PatternCollection.MachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection;
            // Strokes are renumbered only when the check allows it. The transaction client is
            // notified only when RenumberStroke returns true.
            if (CheckForRenumberStroke(state))
            {
                if (RenumberStroke(state))
                    state.UpdateTransactionClient();
            }
            patternName = Path.GetFileNameWithoutExtension(patternProject.PatternCollection.MetaData.Name);
            // Path.GetTempPath ends with a separator, so plain concatenation gives, for a
            // collection named Shirt.xml and a single pattern named Front, the temp folder plus
            // Shirt_Front.smd.
            smdFile     = $"{Path.GetTempPath()}{patternName}_{singlePattern.Name}.smd";

            // appPath is the temp folder plus the collection name. outputPath is the working
            // directory plus the Sintral file name without its extension.
            var appPath = Path.Combine(Path.GetDirectoryName(smdFile), patternName);
            var outputPath = Path.Combine(patternProject.WorkingDirectory,
                                          Path.GetFileNameWithoutExtension(singlePattern.KnitProgram
                                                                                        .SintralFileName));

            // If the framework cannot be prepared, the existing knit program is deleted so no
            // stale output remains. Loaded content is then released and false is returned.
            if (!ScFramework.UpdateSinJacWkt(
                                             ApplicationSettings.Directories
                                                                .GetBuildSintralAppFileName(TranslationManager
                                                      .CurrentLanguage),
                                             appPath, outputPath, isAutoTest))
            {
                singlePattern.KnitProgram.DeleteKnitProgram();
                if (stateWasLoaded) state.UnloadContent();
                    if (ycStateWasLoaded) singlePattern.YcState.UnloadContent();
                    return false;
            }

            var fournisseurBusiness = DependencyInjectionFactory.GetInstance<IFournisseur>();

            // With a UI dispatcher, the update runs on it at ApplicationIdle priority, and Wait
            // blocks until it finishes. This ensures the supplier table is current before the
            // checks run. Without a dispatcher it runs directly on this thread.
            if (ApplicationSettings.UIDispatcher != null)
            {
                ApplicationSettings.UIDispatcher.BeginInvoke(
                                                             System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                                             new Action(() => { fournisseurBusiness.UpdateTableSfo(patternProject); })).Wait();
            }
            else
            {
                fournisseurBusiness.UpdateTableSfo(patternProject);
            }

            var ylcBusiness = DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>();

            // Same dispatcher pattern as the supplier table: the measuring-wheel table is updated
            // and awaited before the checks start.
            if (ApplicationSettings.UIDispatcher != null)
            {
                ApplicationSettings.UIDispatcher.BeginInvoke(
                                                             System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                                             new Action(() => { ylcBusiness.UpdateTableYarnMeasureWheel(patternProject); }))
                                   .Wait();
            }
            else
            {
                ylcBusiness.UpdateTableYarnMeasureWheel(patternProject);
            }

            var checkPreConditions = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
            // Without a registered check service, nothing can be validated, so generation stops
            // before any file is written.
            if (checkPreConditions == null)
            {
                if (stateWasLoaded) state.UnloadContent();
                if (ycStateWasLoaded) singlePattern.YcState.UnloadContent();
                return false;
            }
            // Each listed check is run by ICheckPreConditions over rows y1 to y2. A check takes
            // part only if it appears in this array.
            PreConditions[] checkCheckPoints =
            {
                PreConditions.DoCheckADFSystemAndCarriageDir,
                PreConditions.DoCheckAuxNeedleBeds,
                PreConditions.DoCheckClampConfiguration,
                PreConditions.DoCheckClampInPattern,
                PreConditions.DoCheckForCarriageDirectionAndKnittingSystemError,
                PreConditions.DoCheckForNotAllowedColors,
                PreConditions.DoCheckForOverlappingCycles,
                PreConditions.DoCheckIfAllNeedleActionsHaveColor,
                PreConditions.DoCheckIfKnittingNeedleIsWithoutYarnCarrier,
                PreConditions.DoCheckIfNeedleActionsConfictWithRacking,
                PreConditions.DoCheckIfPatternConflictsWithNeedleBedWidth,
                PreConditions.DoCheckIfInitialYCPosWrongForCarriageDirection,
                PreConditions.DoCheckNeedleActionInSystem,
                PreConditions.DoCheckSymbolId,
                PreConditions.DoCheckSystemCount,
                PreConditions.DoCheckYcMainAndSubColors,
                PreConditions.DoCheckIfAllColorsHaveNeedleActions,
                PreConditions.DoCheckYcTypeCompatibility,
                PreConditions.DoCheckCombinationsOfNeedleActions,
                PreConditions.DoCheckForMissingIndexesInTables,
                PreConditions.DoCheckForDuplicateIndexesInTables,
                PreConditions.DoCheckMultiSystemColorInKnitRow,
                PreConditions.DoCheckAndCorrectNps,
                PreConditions.DoCheckThreadDeliverYarnfeeder,
                PreConditions.DoCheckAdfVerticalMove,
                PreConditions.DoCheckS0WithNeedleAction,
                PreConditions.DoCheckMachineStopTime,
                PreConditions.DoCheckThreadYarnfeederAndYpi,
                PreConditions.DoCheckCollectionClamp,
                PreConditions.DoCheckNoneLoopSunkenTuck,
                PreConditions.DoCheckFournisseurIndex,
                PreConditions.DoCheckMultiPieceKnitting,
                PreConditions.DoCheckAndCorretNotSunkenLoopForTuckAndStitch,
                PreConditions.DoCheckDifferntStartEndPatternWidth,
                PreConditions.DoCheckWarpConditionsExtended,
                PreConditions.DoCheckDifferntStartEndPatternWidth,
                PreConditions.DoCheckThreadDeliverYarnfeederAndSplit,
                PreConditions.DoCheckDevore1System,
                PreConditions.DoCheckWarpNotAllowedNeedleAction,
                PreConditions.DoCheckInvalidNeedleAction,
                PreConditions.DoCheckVariableStitchLength,
                PreConditions.DoCheckNPJWithPTS,
                PreConditions.DoCheckQsYarnfeederAndWeavePresserfoot,
                PreConditions.DoCheckNeedlebedDistances,
                PreConditions.DoCheckColumnCycles
            };

            var messages = new List<EvidenceMessage>();
            // Messages are collected into the list passed by ref and are not yet added to the
            // state.
            checkPreConditions.Check(state, checkCheckPoints, ref messages, y1, y2);

            var addMessage = false;
            // addMessage becomes true as soon as any message is an error. Each message is then
            // copied to the state unless the state already holds an error with the same
            // MessageCode. A warning is therefore skipped only when an error of its code exists,
            // not when a warning of that code does.
            foreach (var msg in messages)
            {
                addMessage |= msg.IsError;
                if (state.EvidenceMessages.FirstOrDefault(stateMessage => stateMessage.IsError && msg.MessageCode == stateMessage.MessageCode) == null)
                    state.AddEvidenceMessage(msg.Data);
            }
            // Any error stops generation before the .smd file and knit program are written.
            // Warnings alone do not stop it.
            if (addMessage)
            {
                if (stateWasLoaded) state.UnloadContent();
                if (ycStateWasLoaded) singlePattern.YcState.UnloadContent();
                return false;
            }

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            usedYarnCarrier =
                new SMD_UsedYarnCarrier(singlePattern)
                {
                    UsedSEN = CheckAndCorrectSEN()
                };
            usedYarnCarrier.DetermineUsedYarnCarrier();

            // A fresh map per generation, so Sintral function ids from an earlier run are not
            // reused.
            sinFuncNameAndId = new Dictionary<string, ushort>();

            // Shape presence and plating data are computed before WriteSmd so the section writers
            // it calls can read these fields.
            shapeAvailable = IsShapeDefined();
            platingInfo    = CreatePlatingInfo();
            usedPlatingKeys = UsedPlatingColors();

            WriteSmd();

            // success reflects only the external build step. The row-number read-back, setup file
            // and machine report below are produced even when it is false.
            var success = CreateSinJacWkt();
            // Reads the wkt file that the build step may have created. If that file is absent,
            // nothing is changed.
            WriteJacSinRowNumber();
            CreateSetup2 generateSetup = new CreateSetup2(usedTableData);
            generateSetup.Generate(state, singlePattern);
            var machineReport = DependencyInjectionFactory.GetInstance<IMachineReport>();
            var sintralFileName = Path.GetFileNameWithoutExtension(singlePattern.KnitProgram.SintralFileName);
            machineReport.Fill(state);
            // The report sits next to the knit program: a Sintral file FRONT.sin gives the working
            // directory plus FRONT.cfgx.
            machineReport.WriteXml(Path.Combine(patternProject.WorkingDirectory, sintralFileName) + ".cfgx");

            stopwatch.Stop();

            // smdFile now holds the path reassigned inside WriteSmd, so this removes the file
            // WriteSmd saved.
            if (File.Exists(smdFile))
                File.Delete(smdFile);

            if (stateWasLoaded) state.UnloadContent();
            if (ycStateWasLoaded) singlePattern.YcState.UnloadContent();

            if (success)
            {
                // A successful build marks the program current, but flags the Sintral check as
                // outdated so it has to be run again on the new output.
                singlePattern.KnitProgram.IsKnitProgramOutOfDate = false;
                singlePattern.KnitProgram.IsKnitProgramSintralCheckOutOfDate = true;
                singlePattern.KnitProgram.KnitProgramCreated();
            }
            return success;
        }

        /// <summary>
        /// Builds a setup for a whole collection without a technic state. Instead of keys used by
        /// rows, it takes every key of each listed table that exists, and overwrites the
        /// usedTableData field with that set.
        /// </summary>
        public XDocument GenerateSetup(IPatternCollection patternCollection, Setup2Element[] elements)
        {
            // create table of data (only available tables!)
            Dictionary<TableKind, HashSet<Key16>> tableData = new Dictionary<TableKind, HashSet<Key16>>();
            // Only FournisseurIndex and TakeDownMain are active. The commented-out kinds are not
            // read.
            List<TableKind> tableKinds = new List<TableKind>
            {
                // TableKind.YarnProperty, (other version)
                // TableKind.Needle, (other version)
                // TableKind.YarnGuide, (other version)
                // TableKind.PresserFoot, (other version)
                // TableKind.PresserPosition, (other version)
                TableKind.FournisseurIndex,
                // TableKind.YarnGuiding, (other version)
                // TableKind.Special, (other version)
                TableKind.TakeDownMain,
                // TableKind.FlatCollar, (other version)
                // TableKind.Interlock, (other version)
                // TableKind.BackStand, (other version)
                // TableKind.Tuck, (other version)
                // TableKind.CircularYarnGuideMovements, (other version)
                // TableKind.PressureCorrection, (other version)
                // TableKind.FeedWheelRadius (other version)
            };
            foreach (var tableKind in tableKinds)
            {
                ITableRefBase table = patternCollection.PatternProject.GetTable(tableKind);
                // Tables missing from the project are skipped, so their kind is absent from the
                // dictionary rather than mapped to an empty set. Add would throw if a kind
                // appeared twice in the list.
                if (table != null)
                {
                    tableData.Add(tableKind, new HashSet<Key16>());
                    foreach (var keys in table.Keys)
                        tableData[tableKind].Add(keys);
                }
            }
            usedTableData = tableData;
            CreateSetup2 generateSetup = new CreateSetup2(usedTableData);
            return generateSetup.Generate(patternCollection, elements);
        }

        #region SMD - Local

        /// <summary>
        /// Builds the .smd document with one root element holding the text, data and stroke
        /// sections, in that order in the file.
        /// </summary>
        private void WriteSmd()
        {
            var smdFileXml = new XDocument();
            smdFileXml.Add(new XComment(" Created with CREATE (http://www.knitcreate.example/) "));

            var smdFileRoot = new XElement("DalranixMachineData");
            smdFileRoot.Add(new XAttribute("Version", "1.2"));
            smdFileXml.Add(smdFileRoot);

            // Message Box section
            WriteTextSection(smdFileRoot);

            // Data section
            WriteDataSection(smdFileRoot);

            // Stroke section
            WriteStrokeSection(smdFileRoot);

            // Recomputes the path without the single-pattern suffix used in Generate. Generate
            // later deletes the file at this path.
            patternName = Path.GetFileNameWithoutExtension(patternProject.PatternCollection.MetaData.Name);
            smdFile = Path.GetTempPath() + patternName + ".smd";
            smdFileXml.Save(smdFile);
        }

        #region Message Box Section

        /// <summary>
        /// Wraps the fixed message table in a TextSection element under the root.
        /// </summary>
        private void WriteTextSection(XElement elem)
        {
            var textSection = new XElement("TextSection");
            TextSection_Messages(textSection);
            elem.Add(textSection);
        }

        #region Text Section

        /// <summary>
        /// Writes a fixed table of 48 message texts with ids 0 to 47. Each text is translated in
        /// the current language at generation time, so the .smd file carries localized wording. The
        /// ids are written exactly as listed, so moving an entry keeps its id, but changing a
        /// number changes what that id refers to.
        /// </summary>
        private void TextSection_Messages(XElement textSection)
        {
            // create list for messages
            var messageObjects = new List<Tuple<int, string>>
                                 {
                                     new Tuple<int, string>(0, TranslationManager.Translation["MultipleEntryOfSameYcCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(1, TranslationManager.Translation["MultipleEntryOfStitchLengthCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(2, TranslationManager.Translation["FrontL0CreateSin"].ToString()),
                                     new Tuple<int, string>(3, TranslationManager.Translation["RearL0CreateSin"].ToString()),
                                     new Tuple<int, string>(4, TranslationManager.Translation["FrontL1CreateSin"].ToString()),
                                     new Tuple<int, string>(5, TranslationManager.Translation["RearL1CreateSin"].ToString()),
                                     new Tuple<int, string>(6, TranslationManager.Translation["FrontCreateSin"].ToString()),
                                     new Tuple<int, string>(7, TranslationManager.Translation["RearCreateSin"].ToString()),
                                     new Tuple<int, string>(8, TranslationManager.Translation["SintralCommandToLongCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(9, TranslationManager.Translation["MissingSemicolonCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(10, TranslationManager.Translation["MissingMachineCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(11, TranslationManager.Translation["DivergentMachineCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(12, TranslationManager.Translation["FileSizeDevideMachineCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(13, TranslationManager.Translation["FileSplitMachineCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(14, TranslationManager.Translation["YcTypeUplusMinusCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(15, TranslationManager.Translation["CenterMissingWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(16, TranslationManager.Translation["MoreCenterWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(17, TranslationManager.Translation["ConnectionMissingWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(18, TranslationManager.Translation["ConnectionRightMissingWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(19, TranslationManager.Translation["ConnectionLeftMissingWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(20, TranslationManager.Translation["VNeckCenterMissingWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(21, TranslationManager.Translation["JacToBigWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(22, TranslationManager.Translation["CombWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(23, TranslationManager.Translation["SizeTableCreateSin"].ToString()),
                                     new Tuple<int, string>(24, TranslationManager.Translation["SizeModificationCreateSin"].ToString()),
                                     new Tuple<int, string>(25, TranslationManager.Translation["ConditionTwoPieceWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(26, TranslationManager.Translation["FirstPartBeforeFirstNeedleTwoPieceWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(27, TranslationManager.Translation["FirstPartCoversSecondTwoPieceWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(28, TranslationManager.Translation["EndPartBehindLastNeedleTwoPieceWidthCycleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(29, TranslationManager.Translation["SenStartNeedleCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(30, TranslationManager.Translation["SenNeedleQuantityCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(31, TranslationManager.Translation["CycleCreateSin"].ToString()),
                                     new Tuple<int, string>(32, TranslationManager.Translation["SwitchCycleCreateSin"].ToString()),
                                     new Tuple<int, string>(33, TranslationManager.Translation["WaitingLoopCycleCreateSin"].ToString()),
                                     new Tuple<int, string>(34, TranslationManager.Translation["SwitchableRowsClampingCreateSin"].ToString()),
                                     new Tuple<int, string>(35, TranslationManager.Translation["AltSwitchableRowsClampingCreateSin"].ToString()),
                                     new Tuple<int, string>(36, TranslationManager.Translation["DevidePatternCreateSin"].ToString()),
                                     new Tuple<int, string>(37, TranslationManager.Translation["MustSplitSin"].ToString()),
                                     new Tuple<int, string>(38, TranslationManager.Translation["InsufficientLineSplitSin"].ToString()),
                                     new Tuple<int, string>(39, TranslationManager.Translation["InsufficientMemorySplitSin"].ToString()),
                                     new Tuple<int, string>(40, TranslationManager.Translation["RequiredMemorySplitSin"].ToString()),
                                     new Tuple<int, string>(41, TranslationManager.Translation["AvailableMemorySplitSin"].ToString()),
                                     new Tuple<int, string>(42, TranslationManager.Translation["DevideSinJacCreateSin"].ToString()),
                                     new Tuple<int, string>(43, TranslationManager.Translation["DevideByCreateSin"].ToString()),
                                     new Tuple<int, string>(44, TranslationManager.Translation["TakeDownWaitingCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(45, TranslationManager.Translation["FaultyDataCreateSinMessage"].ToString()),
                                     new Tuple<int, string>(46, TranslationManager.Translation["Sintral_CheckQwWhenS0Y"].ToString()),
                                     new Tuple<int, string>(47, TranslationManager.Translation["Sintral_InvalidSizeCorrection"].ToString())
                                 };
            foreach (var message in messageObjects)
            {
                // Each entry becomes one element, for example Text with Id 2 and the translated
                // front L0 text as the Text attribute.
                var textElem = new XElement("Text");
                // add attributes
                textElem.Add(new XAttribute("Id", message.Item1));
                textElem.Add(new XAttribute("Text", message.Item2));
                // add to textSection
                textSection.Add(textElem);
            }
        }

        #endregion

        #endregion

        #region Data Section
        /// <summary>
        /// Write all Sections in the Data section of the smd-File
        /// </summary>
        /// <param name="elem">parent-element for Data section</param>
        private void WriteDataSection(XElement elem)
        {
            // The data subsections are appended in call order, which is their order in the file.
            // Yarn carrier, plating and Sintral function data rely on the fields Generate filled
            // earlier.
            var dataSection = new XElement("DataSection");

            DataSection_Config(dataSection);
            DataSection_PatternInfo(dataSection);
            DataSection_PatternInit(dataSection);
            DataSection_MaschineData(dataSection);
            DataSection_MachineDatabase(dataSection);
            DataSection_CamFunction(dataSection);
            DataSection_CamModification(dataSection);
            DataSection_PresserFoot(dataSection);
            DataSection_RowCycle(dataSection);
            DataSection_SwitchableCycle(dataSection);
            DataSection_ColumnCycle(dataSection);
            DataSection_SintralCycle(dataSection);
            DataSection_StitchLength(dataSection);
            DataSection_StitchLengthSecond(dataSection);
            DataSection_Reclaiming(dataSection);
            DataSection_TakeDownMain(dataSection);
            DataSection_TakeDownAux(dataSection);
            DataSection_TakeDownBelt(dataSection);
            DataSection_CarriageSpeed(dataSection);
            DataSection_S0Y(dataSection);
            DataSection_SEN(dataSection);
            DataSection_NPJ(dataSection);
            DataSection_NPK(dataSection);
            DataSection_NPR(dataSection);
            DataSection_MSECK(dataSection);
            DataSection_MSECI(dataSection);
            DataSection_MSECC(dataSection);
            DataSection_MSECNPJ(dataSection);
            DataSection_YLR(dataSection);
            DataSection_YarnCarrierStartPosition(dataSection);
            DataSection_YdDefinitionList(dataSection);
            DataSection_YdiDefinitionList(dataSection);
            DataSection_YciDefinitionList(dataSection);
            DataSection_VciDefinitionList(dataSection);
            DataSection_PlatingColorList(dataSection);
            DataSection_FeedWheel(dataSection);
            DataSection_YlcMode(dataSection);
            DataSection_SintralFunctionDefinitionList(dataSection);

            elem.Add(dataSection);
        }

        #endregion

        #region Stroke Section
        /// <summary>
        /// Write all Sections in the Stroke section of the smd-File
        /// </summary>
        /// <param name="elem">parent-element for Stroke section</param>
        private void WriteStrokeSection(XElement elem)
        {
            // Divide Rows in their strokes
            rowsInStroke = new Dictionary<ushort, List<IRowData>>();
            // Groups rows by the stroke number in their control data. Rows with stroke numbers 1,
            // 1, 2 give {1: [row0, row1], 2: [row2]}. Number.Value requires every row to carry a
            // stroke number, otherwise reading it throws.
            foreach (var row in sourceState.Rows)
            {
                ushort strokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
                if (!rowsInStroke.ContainsKey(strokeNumber))
                {
                    rowsInStroke[strokeNumber] = new List<IRowData>();
                }
                rowsInStroke[strokeNumber].Add(row);
            }

            // For every stroke create an element (with sub-elements)
            var strokeSection = new XElement("StrokeSection");
            XElement strokeElem = new XElement("Stroke");
            foreach (var strokeNumber in rowsInStroke.Keys)
            {
                // Create Stroke element with all sub elements
                strokeElem = new XElement("Stroke");
                strokeSection.Add(strokeElem);

                // Stroke-level data such as speed, take-down and feed wheel is taken from the
                // first row of the stroke only. Values in later rows of the same stroke are not
                // written at stroke level.
                IRowData firstRowOfStroke = rowsInStroke[strokeNumber].First();
                StrokeStart(firstRowOfStroke, strokeElem);
                StrokeSpeed(firstRowOfStroke, strokeElem);
                StrokeTakeDown(firstRowOfStroke, strokeElem);
                StrokeMachineSlow(firstRowOfStroke, strokeElem);
                StrokeFeedWheel(firstRowOfStroke, strokeElem);

                // Write all system elements of the stroke
                foreach (var row in rowsInStroke[strokeNumber])
                {
                    // One System element per row, in row order within the stroke. Each writer
                    // below appends its own data to it.
                    XElement systemElem = new XElement("System");
                    strokeElem.Add(systemElem);

                    SystemStart(row, systemElem);
                    SystemSinCmd(row, systemElem);
                    SystemSinFun(row, systemElem);
                    SystemYarnCarrier(row, systemElem);
                    SystemHoldDown(row, systemElem);
                    SystemRack(row, systemElem);
                    SystemFullyFashionCounter(row, systemElem);
                    SystemPresserFoot(row, systemElem);
                    SystemStichLengthSecond(row, systemElem);
                    SystemNeedleBed(row, systemElem);
                    SystemYCI(row, systemElem);
                    if (patternProject.PatternCollection.MachineData.Attrib.BaseData.DalranixMcId == 343)  // YLCL command is only for 343
                        SystemYCLI(row, systemElem);
                    SystemYDI(row, systemElem);
                    SystemYPI(row, systemElem);
                    SystemVCI(row, systemElem);
                    SystemComb(row, systemElem);
                    SystemCollectionChamber(row, systemElem);
                    SystemCollectionClamp(row, systemElem);
                    SystemReclaiming(row, systemElem);
                    SystemPlatingColors(row, systemElem);
                    SystemSysFunction(row, systemElem);
                    // Configurations with swinging warp use the per-row writer. Otherwise the
                    // writer also gets all rows grouped by stroke and the current stroke number,
                    // so it can look beyond the current row.
                    if (singlePattern.Configuration.IsWarpUsingSwinging)
                    {
                        SystemWarpCamAction(row, systemElem);
                    }
                    else
                    {
                        SystemWarpCamActionWithoutSwivel(row, rowsInStroke, strokeNumber, systemElem);
                    }
                    SystemYlcMode(row, systemElem);
                    // Needle bed distance is written only for machines whose needle bed gap can be
                    // adjusted.
                    if (patternProject.PatternCollection.MachineData.Attrib.BaseData.IsNeedleBedGapAdjustable)
                    {
                        SystemNeedleBedDistance(row, systemElem);
                    }
                }
            }
            elem.Add(strokeSection);
        }

        #endregion
        #endregion

        #region SinJacWkt

        /// <summary>
        /// Checks that the Sintral build application for the current language exists, runs the
        /// external build, and returns whether it succeeded. On failure of the build, the knit
        /// program is deleted. On success, a change message is published when data change events
        /// are enabled.
        /// </summary>
        private bool CreateSinJacWkt()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            if (!File.Exists(
                             ApplicationSettings.Directories
                                                .GetBuildSintralAppFileName(TranslationManager.CurrentLanguage)))
            {
                // In auto-test, a missing build application surfaces as
                // MissingSatelliteAssemblyException carrying the expected path. Interactively,
                // Generate simply gets false.
                if (isAutoTest)
                {
                    throw new MissingSatelliteAssemblyException(
                                                                ApplicationSettings.Directories
                                                                                   .GetBuildSintralAppFileName(TranslationManager
                                                                        .CurrentLanguage));
                }
                else
                    return false;
            }

            if (!ScFramework.RunCreateSinJacWkt())
            {
                this.singlePattern.KnitProgram.DeleteKnitProgram();
                return false;
            }

            // Subscribers learn that this single pattern's knit program was rebuilt only when the
            // application configuration enables data change events.
            if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                EventAggregator.Publish(
                                        new KnitProgramChangedMessage(singlePattern.Key,
                                                                      SintralDataChangeKind.CreateSintral));

            stopwatch.Stop();

            return true;
        }

        #endregion

        #region JacSinRowNumber

        /// <summary>
        /// Adds in the whl file the number of the jacquard row number, which was created in the sintral file
        /// </summary>
        private void WriteJacSinRowNumber()
        {
            var fileName = singlePattern.KnitProgram.WktFileName;

            // The file is looked up under the machine-compatible form of the wkt file name.
            fileName = StringExtensions.MakeMachineCompatibleFilename(fileName);

            var knitProgramPath = Path.Combine(patternProject.WorkingDirectory, fileName);

            if (!File.Exists(knitProgramPath)) //Is not there, if positioning was not checked
                return; 

            // Lines are read one per row as the rows are walked. The reader is closed after the
            // loop.
            StreamReader sr = new StreamReader(knitProgramPath);

            char[] splitChars = { ' ', '\t' };

            // Rows are walked last to first, so the first line of the file is paired with the last
            // row. If the file has fewer lines, ReadLine returns null and the remaining rows keep
            // their old numbers. Extra lines are never read.
            foreach (IRowData row in sourceState.Rows.Reverse())
            {
                var fileRow = sr.ReadLine();

                if (fileRow != null)
                {
                    // Leading whitespace is trimmed and runs of spaces or tabs are collapsed. A
                    // line like "12 L 37 105" gives tokens 12, L, 37, 105: the third token becomes
                    // the jacquard number 37, and the fourth the Sintral row number 105.
                    var rowItems = fileRow.TrimStart().Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                    var sintralRowNoSintralString = rowItems.Length > 2
                                                        ? rowItems[2]
                                                        : null;
                    var sintralRowNoString = rowItems.Length > 3
                                                 ? rowItems[3]
                                                 : null;

                    // A line with fewer than four tokens leaves its row unchanged.
                    if (sintralRowNoSintralString != null && sintralRowNoString != null)
                    {
                        // The digit test rejects signed or decimal tokens such as "-1" or "3.5".
                        // TryParse still rejects all-digit values too large for int, such as
                        // "99999999999".
                        if (sintralRowNoSintralString.All(char.IsDigit))
                        {
                            if (int.TryParse(sintralRowNoSintralString, out int sintralRowNoSintral))
                            {
                                // The stored control data is read as a writeable copy, updated,
                                // and set back on the row under the same kind.
                                var controlData = row.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).GetWriteable();
                                controlData.SetNumber(sintralRowNoSintral);
                                row.Set(ControlDataKind.JacquardNumber, controlData);
                            }
                        }

                        if (sintralRowNoString.All(char.IsDigit))
                        {
                            if (int.TryParse(sintralRowNoString, out int sintralRowNo))
                            {
                                var controlData = row.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).GetWriteable();
                                controlData.SetNumber(sintralRowNo);
                                row.Set(ControlDataKind.SintralRowNo, controlData);
                            }
                        }
                    }
                }
            }
            // The transaction client is notified once, after all rows have been updated.
            sourceState.UpdateTransactionClient();
            sr.Close();
        }
        #endregion
    }
}
