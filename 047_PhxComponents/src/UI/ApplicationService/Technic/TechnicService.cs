/*
 * Manages the technical steps for knit patterns: it writes a machine sequence for an order, dumps
 * an order's yarn-carrier table to a text file, generates Sintral programs, runs the SintralCheck
 * tool, and runs the technical workflow. Running checks are kept in a dictionary from app instance
 * to single pattern. The check's event handlers use that dictionary to find the pattern's technic
 * state, so an app is registered before its events are wired and removed only after Execute
 * returns. A SintralCheckState stored under the metadata key "SCS" carries the error flag from the
 * handlers back to StartSintralCheck. The workflow methods block on doneEvent, which the
 * event-aggregator Handle sets when the Standard processing instance reports Completed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using Phx.Framework;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;


namespace Phx.Components.UI.ApplicationService.Technic {
    /// <summary>
    /// Implements ITechnicService and also consumes TechnicalProcessingStatusMessage, which is how
    /// the workflow methods learn that processing has finished.
    /// </summary>
    internal class TechnicService : ITechnicService, IEventAggregatorConsumer<TechnicalProcessingStatusMessage> {
        /// <summary>
        /// Guard for BeginCreateSintral: while true, further calls return InProgress at once
        /// instead of starting a second generation.
        /// </summary>
        private bool isSintralCreationActive;

        /// <summary>
        /// Generiert eine Sequenz für einen Komplettauftrag bei EinzelListPattern deaktiviert
        /// </summary>
        /// <param name="orderItem"></param>
        /// <returns></returns>
        public bool CreateSequenceFromOrder(IOrderData orderItem) {
            // The order's view model comes from the view-model factory, so an order that has no
            // view model in its project's collection makes the method return false before anything
            // is built.
            var patternProjectData = orderItem.PatternCollection.PatternProject;
            var projectViewModel = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData);
            var item = projectViewModel.PatternCollectionViewModel?.OrderCollection.FirstOrDefault(m => m.OrderData == orderItem);

            if (item == null) return false;

            var patternData = item.OrderData.OrderedSinglePatterns;

            var workingDirectory = patternProjectData.WorkingDirectory;
            // The sequence manager collects elements in memory and writes a file only at
            // SaveSequenceAsSetup2, so an early return leaves no file on disk.
            var sm = DependencyInjectionFactory.GetInstance<ISequenceManager>();
            sm.Description = @"Auto Generated";

            // evtl. Masterpattern-Step hinzufügen
            if (patternData.Any(itm => itm.IsMasterSetup))
            {
                // The master-setup step uses the order name, made machine compatible, plus "_" as
                // a prefix for the setup and jacquard file names, because the sequence is read
                // directly from the sequence folder.
                var masterPattern = patternData.FirstOrDefault(itm => itm.IsMasterSetup);
                if (masterPattern == null) return false;
                // die Sequenz wird direkt von Sequenzordner geholt, daher muss hier schon der PatternName angehängt werden
                sm.AddMasterSetupSequenceElement(item.Name.MakeMachineCompatibleFilename(false) + "_" + masterPattern.KnitProgram.SetupFileName, item.Name.MakeMachineCompatibleFilename(false) + "_" + masterPattern.KnitProgram.JacquardFileName);
            }
            // Patterns are added in the order of OrderedSinglePatterns, each with its own piece
            // count; the first pattern without a Sintral file stops the whole sequence and returns
            // false.
            foreach (var pattern in patternData) {
                if (pattern.KnitProgram.IsSintralFileExist == false) return false;

                var count = pattern.CountOfPiecesToKnit;
                sm.AddSequenceElement(pattern.KnitProgram.SintralFileName, pattern.KnitProgram.JacquardFileName, pattern.KnitProgram.SetupFileName, count);
            }
            // With an order key of 7 the file becomes "sequence_7.seqx"; it is appended directly
            // to WorkingDirectory, so that string is expected to end with a path separator.
            var sequenceName = string.Format("sequence_{0}{1}", item.Key, ".seqx");
            sm.SaveSequenceAsSetup2(workingDirectory + sequenceName);

            return true;
        }

        /// <summary>
        /// Builds a fixed-width text table of the yarn carriers of the order that holds the current
        /// single pattern, writes it to a temporary file and opens that file in Notepad.
        /// </summary>
        public void ShowYc(IPatternProjectData patternProjectData) {
            ITableRefYc? tableYC = null;
            IOrderData? orderData = null;
            ISinglePatternData? item = null;
            if (patternProjectData.PatternCollection != null) {
                // The break leaves only the inner loop, so if several orders have a current
                // pattern, the last order visited determines orderData, tableYC and item.
                foreach (var order in patternProjectData.PatternCollection.Orders) {
                    foreach (var single in order.SinglePatterns) {
                        if (single.IsCurrent) {
                            orderData = order;
                            tableYC = order.TableYc;
                            item = single;
                            break;
                        }
                    }
                }
            }

            // Without a current pattern nothing is shown and no temporary file is created.
            if (orderData != null) {
                StringBuilder ycView = new StringBuilder();
                ycView.AppendLine($"Current order: {orderData.Name}");
                ycView.AppendLine();
                // The column widths here and in the row loop below must match position by
                // position, or the rows drift out of line under the header.
                AppendColumn("Key", 4, ref ycView);
                AppendColumn("Track", 6, ref ycView);
                AppendColumn("Type", 16, ref ycView);
                AppendColumn("BasePos", 8, ref ycView);
                AppendColumn("TechCol", 8, ref ycView);
                AppendColumn("YarnCol", 8, ref ycView);
                AppendColumn("Description", 16, ref ycView);
                AppendColumn("HasSubCol", 11, ref ycView);
                AppendColumn("OrgYcColor", 12, ref ycView);
                ycView.AppendLine();
                // Each track is written as one line; GetDescription receives the current single
                // pattern so the description can depend on it.
                foreach (var track in tableYC) {
                    AppendColumn($"{track.Key}", 4, ref ycView);
                    AppendColumn($"{track.Track}", 6, ref ycView);
                    AppendColumn($"{track.YarnCarrierType}", 16, ref ycView);
                    AppendColumn($"{track.BasePosition}", 8, ref ycView);
                    AppendColumn($"{track.AssignedYarnColor}", 8, ref ycView);
                    AppendColumn($"{track.GetDescription(item)}", 16, ref ycView);
                    ycView.AppendLine();
                }

                // GetTempFileName creates a new empty file each call, and this method does not
                // delete it after Notepad is started.
                var tempFilePath = Path.GetTempFileName();
                File.WriteAllText(tempFilePath, ycView.ToString());
                ProcessStarter.StartNotepad(tempFilePath);
            }
        }

        /// <summary>
        /// Pads or cuts text to exactly colWidth characters and always ends it with at least one
        /// space, so neighbouring columns never touch; colWidth must be at least 1, or Substring
        /// gets a negative length.
        /// </summary>
        private void AppendColumn(string text, int colWidth, ref StringBuilder ycView) {
            var item = text;
            // Text as long as the column or longer is cut to colWidth - 1 characters plus a space:
            // "Description" with width 8 becomes "Descrip ", and a 4-character key with width 4
            // becomes 3 characters plus a space.
            if (item.Length >= colWidth) {
                item = item.Substring(0, colWidth - 1) + " ";
            }
            // Shorter text is padded with spaces, e.g. "Key" with width 4 becomes "Key ".
            while (item.Length < colWidth) {
                item += " ";
            }
            ycView.Append(item);
        }

        /// <summary>
        /// Runs Sintral generation on a thread-pool task; isSilent is passed both to the generator
        /// and to any follow-up check.
        /// </summary>
        public Task<AsynchronousResult> BeginCreateSintral(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent = false)
        {
            return Task.Factory.StartNew(() => {
                // A second call while a generation runs returns InProgress without touching the
                // pattern.
                if (this.isSintralCreationActive) return AsynchronousResult.InProgress;

                var isContentLoaded = false;
                var ok = false;
                if (singlePatternDataViewModel.TechnicState != null) {
                    this.isSintralCreationActive = true;

                    // Content is loaded only when it is not loaded yet, and isContentLoaded
                    // records that so only the content loaded here is unloaded again.
                    if (!singlePatternDataViewModel.TechnicState.IsContentLoaded) {
                        singlePatternDataViewModel.TechnicState.LoadContent();
                        isContentLoaded = true;
                    }

                    var sintralCreator = DependencyInjectionFactory.GetInstance<ICreateSintral>();
                    // Without a registered generator the content loaded here is unloaded before
                    // Failed is returned.
                    if (sintralCreator == null) {
                        if (isContentLoaded) {
                            singlePatternDataViewModel.TechnicState.UnloadContent();
                        }
                        return AsynchronousResult.Failed;
                    }

                    ok = sintralCreator.Generate(singlePatternDataViewModel.TechnicState, isSilent);

                    this.isSintralCreationActive = false;

                    if (isContentLoaded) {
                        singlePatternDataViewModel.TechnicState.UnloadContent();
                    }

                    // When a SintralCheck is already running for this pattern, a check is started
                    // again and this task blocks on its result; Generate's own result is then
                    // ignored. A result greater than InProgress is reported as Failed and any
                    // other as Success.
                    if (this.GetSintralCheckActive(singlePatternDataViewModel.SinglePattern)) {
                        var start = this.StartSintralCheck(singlePatternDataViewModel, isSilent);
                        var result = start.Result;
                        return result > AsynchronousResult.InProgress ? AsynchronousResult.Failed : AsynchronousResult.Success;
                    }
                }

                // ok stays false when the pattern has no TechnicState, so that case also returns
                // Failed.
                if (!ok) return AsynchronousResult.Failed;

                return AsynchronousResult.Success;
            });
        }

        /// <summary>
        /// Maps each running SintralCheck app to its single pattern; StartSintralCheck keeps at
        /// most one app per pattern, and lookups by pattern scan every entry.
        /// </summary>
        private readonly ConcurrentDictionary<SintralCheckAppBase, ISinglePatternData> runningSintralCheckApps = new ConcurrentDictionary<SintralCheckAppBase, ISinglePatternData>();

        /// <summary>
        /// Metadata item stored under "SCS" on the technic state; OnPositionNavigationOrError sets
        /// IsError and StartSintralCheck reads it after the run.
        /// </summary>
        class SintralCheckState : CustomMetaDataItem {
            public bool IsError { get; set; }
        }

        /// <summary>
        /// True while a SintralCheck app started by this service is still running for the pattern,
        /// i.e. between registration and removal in StartSintralCheck.
        /// </summary>
        public bool GetSintralCheckActive(ISinglePatternData singlePattern)
        {
            var found = this.runningSintralCheckApps.Any(p => p.Value == singlePattern);

            return found;
        }


        /// <summary>
        /// Copies the pattern's machine data into a per-pattern temp folder, runs the old or new
        /// SintralCheck on it, updates the knit program's check flags from the outcome and deletes
        /// the temp folder again.
        /// </summary>
        public async Task<AsynchronousResult> StartSintralCheck(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent) {
            if (singlePatternDataViewModel != null && singlePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist) {

                bool isMc = true;
                var projectDirecotry = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.WorkingDirectory;

                var sintralfilePath = singlePatternDataViewModel.KnitProgramDataViewModel.SintralFileName;
                sintralfilePath = projectDirecotry + sintralfilePath;

                var jacfilePath = singlePatternDataViewModel.KnitProgramDataViewModel.JacquardFileName;
                jacfilePath = projectDirecotry + jacfilePath;

                var setfilePath = singlePatternDataViewModel.KnitProgramDataViewModel.SetupFileName;
                setfilePath = projectDirecotry + setfilePath;

                // The zip name is the Sintral file name with ".sin" replaced by ".zip"; because
                // isMc is always true, only the zip path is passed to the checker.
                var mcFilePath = singlePatternDataViewModel.KnitProgramDataViewModel.SintralFileName.Replace(".sin", ".zip");
                mcFilePath = projectDirecotry + mcFilePath;

                // The range drops the last three characters ("sin") and adds "simx", e.g.
                // "C:\proj\a.sin" becomes "C:\proj\a.simx"; this is where a patched simx is copied
                // back.
                string simxFileNameInProjectDir = $"{sintralfilePath[..^3]}simx";

                var orderName = singlePatternDataViewModel.OrderDataViewModel.Name.MakeMachineCompatibleFilename(false);
                var patternName = singlePatternDataViewModel.Name.MakeMachineCompatibleFilename(false);

                var machineTypeName = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSintralViewModel.TypeNameSintral;

                string fileNameSin, fileNameJac, fileNameSetx, fileNameSimx, fileNameMc;
                // With orders the names combine order and pattern, e.g. machine "M", order "A1",
                // pattern "P" gives "M.A1_P.sin"; without orders the order part is left out,
                // giving "M.P.sin".
                if (singlePatternDataViewModel.SinglePattern.Order.PatternCollection.IsWorkingWithOrders) {
                    fileNameSin = $"{machineTypeName}.{orderName}_{patternName}.sin";
                    fileNameJac = $"{orderName}_{patternName}.jac";
                    fileNameSetx = $"{machineTypeName}.{orderName}_{patternName}.setx";
                    fileNameSimx = $"{machineTypeName}.{orderName}_{patternName}.simx";
                    fileNameMc = this.ApplicationService.SinglePatternService.GetMachineDataExportName(singlePatternDataViewModel, true);
                } else {
                    fileNameSin = $"{machineTypeName}.{patternName}.sin";
                    fileNameJac = $"{patternName}.jac";
                    fileNameSetx = $"{machineTypeName}.{patternName}.setx";
                    fileNameSimx = $"{machineTypeName}.{patternName}.simx";
                    fileNameMc = this.ApplicationService.SinglePatternService.GetMachineDataExportName(singlePatternDataViewModel, true);
                }

                // The temp folder is unique per project id and pattern key, so checks of different
                // patterns do not share files.
                var targetDir = $"{ApplicationSettings.Directories.TempDirectory}{singlePatternDataViewModel.SinglePattern.PatternProject.MetaData.Id}\\{singlePatternDataViewModel.SinglePattern.Key}\\";
                Directory.CreateDirectory(targetDir);

                var sinfilePath = targetDir + fileNameSin;
                var jacfilePathInTempDir = targetDir + fileNameJac;
                var setfilePathInTempDir = targetDir + fileNameSetx;

                // create and use localy the simx file
                var simxFilePath = targetDir + fileNameSimx;

                var mcFilePathInTempDir = targetDir + fileNameMc;
                // The machine data is extracted to the temp folder before the running-app check,
                // so it is written even when an existing check window is only brought to the
                // front.
                DependencyInjectionFactory.GetInstance<ISintralExtract>().ExtractMcFile(singlePatternDataViewModel.SinglePattern, mcFilePathInTempDir);

                var runningApp =
                    this.runningSintralCheckApps.FirstOrDefault(p => p.Value == singlePatternDataViewModel.SinglePattern);

                // A check already running for this pattern is shown again, and InProgress is
                // returned without starting a second one.
                if (runningApp.Value != null) {
                    runningApp.Key.Show();
                    return AsynchronousResult.InProgress;
                }

                SintralCheckAppBase sintralCheck;

                // The feature flag picks the checker; the same flag is read again below to build
                // arguments and to judge a failed start.
                if (Features.IsFeatureEnabled(FeatureKind.NewSintralCheck)) {
                    sintralCheck = new SintralCheck2App();
                }
                else {
                    sintralCheck = new SintralCheckApp();
                }

                // Registration comes before the event handlers are attached, because both handlers
                // look the pattern up by this app.
                this.runningSintralCheckApps[sintralCheck] = singlePatternDataViewModel.SinglePattern;

                sintralCheck.PositionNavigationOrError += this.OnPositionNavigationOrError;
                sintralCheck.Info += this.OnSintralCheckInfo;

                string arguments;
                // The old checker gets the path unquoted, the new one quoted; both get
                // "-AutoClose" when silent.
                if (!Features.IsFeatureEnabled(FeatureKind.NewSintralCheck)) {
                    arguments = isMc ? mcFilePathInTempDir : sinfilePath;
                    if (isSilent) {
                        arguments += " -AutoClose";
                    }
                } else {
                    // With the new checker the simx file is looked for in the temp root named
                    // after the .sin file, e.g. "M.A1_P.sin" gives TempDirectory + "M.A1_P.simx".
                    simxFilePath = ApplicationSettings.Directories.TempDirectory + Path.GetFileNameWithoutExtension(sinfilePath) + ".simx";
                    arguments = "\"" + (isMc ? mcFilePathInTempDir : sinfilePath) + "\"";
                    if (isSilent) {
                        arguments += " -AutoClose";
                    }
                }

                // A fresh state replaces any earlier "SCS" entry, so errors from a previous run do
                // not carry over; it is stored only when the pattern has a TechnicState.
                var state = new SintralCheckState();
                singlePatternDataViewModel.SinglePattern.TechnicState?.MetaData.SetCustomMetaData("SCS", state);

                var language = Translation.TranslationManager.CurrentLanguage;
                // Execute is awaited, so the handlers can run while the check is open; the app is
                // removed only afterwards, so events arriving after TryRemove would not find their
                // pattern.
                var sintralCheckResult = await sintralCheck.Execute(arguments, language);
                this.runningSintralCheckApps.TryRemove(sintralCheck, out _);

                AsynchronousResult result = AsynchronousResult.Success;

                // The old checker signals a failed start with ResultCode AppError, the new one with
                // ResultCode2 equal to -1.
                if (
                    !Features.IsFeatureEnabled(FeatureKind.NewSintralCheck) && sintralCheckResult.ResultCode == SintralCheckResultCode.AppError ||
                    Features.IsFeatureEnabled(FeatureKind.NewSintralCheck) && (int)sintralCheckResult.ResultCode2 == -1) {

                    MessageBox.Show("Ooops... SintralCheck konnte nicht gestartet werden");
                    // A failed start marks the program as not checked but error free, so no error
                    // is claimed for a check that never ran.
                    singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramSintralChecked = false;
                    singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramSintralCheckErrorFree = true;
                    singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramSintralCheckOutOfDate = singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramOutOfDate;

                    result = AsynchronousResult.Failed;

                } else {
                    singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramSintralChecked = true;
                    // After a completed run the error-free flag is the inverse of the IsError flag
                    // set by the position handler; out-of-date mirrors the knit program's own
                    // out-of-date flag.
                    singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramSintralCheckErrorFree = !state.IsError;
                    singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramSintralCheckOutOfDate = singlePatternDataViewModel.SinglePattern.KnitProgram.IsKnitProgramOutOfDate;


                    // The simx result is copied into the project folder only with the
                    // Sintral_Analysis_Patch right and only if the checker wrote the file.
                    if (AccessSecurity.IsRightGranted(SecurityRights.Sintral_Analysis_Patch) && File.Exists(simxFilePath)) {
                        File.Copy(simxFilePath, simxFileNameInProjectDir, overwrite: true);
                    }
                }

                // The temp folder is deleted after either outcome, including the extracted machine
                // data.
                Directory.Delete(targetDir, recursive: true);

                return result;
            }

            // Without a view model or without a Sintral file, a non-silent call opens the checker
            // with no file and reports Success; a silent call reports Failed.
            if (!isSilent) {
                SintralCheckApp.Execute(Translation.TranslationManager.CurrentLanguage, false);
                return AsynchronousResult.Success;
            }

            return AsynchronousResult.Failed;
        }

        /// <summary>
        /// Applies progress info from a running check to its pattern: clears old event messages
        /// when the check starts, stores the knitting time and computes yarn weights.
        /// </summary>
        private void OnSintralCheckInfo(object sender, EventArgs<SintralCheckInfo> e)
        {
            var sintralCheckApp = (SintralCheckAppBase)sender;
            // The indexer throws if the app is no longer registered, so this handler relies on
            // being raised before StartSintralCheck removes the app.
            var singlePattern = this.runningSintralCheckApps[sintralCheckApp];

            // At start every Event-kind evidence message is dropped; SintralCheckMessage is always
            // of that kind, so results of the previous check disappear.
            if (e.Argument.IsStarted && this.runningSintralCheckApps[sintralCheckApp].TechnicState != null) {
                // Remove Message from WebBrowserView
                this.runningSintralCheckApps[sintralCheckApp].TechnicState.EvidenceMessages =
                    this.runningSintralCheckApps[sintralCheckApp].TechnicState.EvidenceMessages.Where(
                        d => d.ShortSign != EvidenceMessageKind.Event).ToArray();
            }

            // The reported seconds become the pattern's Runtime, e.g. 90 gives 1 min 30 s.
            if (e.Argument.KnittingTimeInSeconds != null) {
                this.runningSintralCheckApps[sintralCheckApp].Runtime = TimeSpan.FromSeconds(e.Argument.KnittingTimeInSeconds.Value);
            }

            if (e.Argument.YarnConsumption != null) {
                var logic = DependencyInjectionFactory.GetInstance<ICalculateYarnConsumption>();
                logic.CalculateWeightPerYarn(e.Argument.YarnConsumption, singlePattern);
            }
        }

        /// <summary>
        /// Handles a position or error reported by the checker: errors become an evidence message
        /// on the technic state and open the technic view, and plain positions center the view on
        /// the matching row and select it.
        /// </summary>
        private async void OnPositionNavigationOrError(object sender, EventArgs<SintralCheckPosition, string> e)
        {
            var sintralCheckApp = (SintralCheckAppBase)sender;
            // As in OnSintralCheckInfo, the sender must still be registered, or the indexer
            // throws.
            var technicState = this.runningSintralCheckApps[sintralCheckApp].TechnicState;

            if (technicState != null) {
                var wasNotLoaded = false;
                // Content is loaded on demand; wasNotLoaded is used to unload it again on the
                // early return below.
                if (!technicState.IsContentLoaded) {
                    technicState.LoadContent();
                    wasNotLoaded = true;
                }

                // The "SCS" item put there by StartSintralCheck records that at least one error
                // occurred, which later clears IsKnitProgramSintralCheckErrorFree.
                var state = technicState.MetaData.GetCustomMetaData("SCS") as SintralCheckState;

                if (state != null && e.FirstArgument.IsError) {
                    state.IsError = true;
                }

                // Candidate rows are those whose Sintral row number control equals the reported
                // Sintral line; rows with a default value for that control are skipped.
                var matchingRows = technicState.Rows
                                       .Where(d => !d.IsDefault(ControlDataKind.SintralRowNo) && d.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number == e.FirstArgument.SintralLineNumber).ToList();

                // A plain position with no matching row has nothing to show, so the handler
                // returns; an error goes on so that a message is recorded even without a row.
                if (matchingRows.Count == 0 && !e.FirstArgument.IsError) {
                    if (wasNotLoaded) {
                        technicState.UnloadContent();
                    }
                    return;
                }

                // Among the candidates, a row whose jacquard number also matches is preferred and
                // otherwise the first candidate is taken; null only when no row matched, which
                // here happens only for errors.
                var bestMatchingRow = matchingRows.Count > 0 ? (matchingRows.FirstOrDefault(d => !d.IsDefault(ControlDataKind.SintralRowNo) && d.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number == e.FirstArgument.JacquardLineNumber) ?? matchingRows[0]) : null;

                // For an error, pins mark which of the two row controls matched the report, and
                // the selection query lets the message select the row.
                if (e.FirstArgument.IsError) {
                    var pins = new List<(uint? PinNumberY, uint RowId, ControlDataKind? ControlKind)>();
                    var factory = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                    var selectionQueryList = new List<string>();

                    if (bestMatchingRow != null) {
                        if (bestMatchingRow.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number == e.FirstArgument.JacquardLineNumber) {
                            pins.Add((null, bestMatchingRow.RowId, ControlDataKind.JacquardNumber));
                        }

                        if (bestMatchingRow.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number == e.FirstArgument.SintralLineNumber) {
                            pins.Add((null, bestMatchingRow.RowId, ControlDataKind.SintralRowNo));
                        }

                        selectionQueryList.Add(factory.SearchRowById(bestMatchingRow.RowId));
                    }

                    // The message keeps the check's text and both line numbers, so it can be shown
                    // without the checker.
                    var msg = new SintralCheckMessage(technicState, EvidenceMessageKind.Event, true, selectionQueryList, pins, e.FirstArgument.SintralLineNumber, e.FirstArgument.JacquardLineNumber, e.SecondArgument);
                    // Any earlier message with the same MessageCode is replaced, so each error
                    // report updates one message instead of adding another.
                    var messages = technicState.EvidenceMessages
                                               .Where(d => d.MessageCode != msg.MessageCode)
                                               .ToList();

                    messages.Add(msg.Data);

                    // The array is reassigned and UpdateTransactionClient called so the change is
                    // published.
                    technicState.EvidenceMessages = messages.ToArray();
                    technicState.UpdateTransactionClient();

                    OpenOrActivateTechnicView(technicState);
                } else {
                    // In this branch bestMatchingRow is never null, because a non-error report
                    // without matching rows returned above.
                    IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                    IViewManagerService viewManager = applicationService.ViewManagerService;

                    var technicView = viewManager.GetAllViews(technicState).FirstOrDefault(x => x is IDocumentWindowTechnicViewViewModel) as IDocumentWindowStateDataViewModelBase;

                    // If no technic view is open yet, one is opened and looked up again after a
                    // one-second wait; if it is still missing, nothing is centered.
                    if (technicView == null) {
                        OpenOrActivateTechnicView(technicState);
                        await Task.Delay(1000);
                        technicView = viewManager.GetAllViews(technicState).FirstOrDefault(x => x is IDocumentWindowTechnicViewViewModel) as IDocumentWindowStateDataViewModelBase;
                    }

                    if (technicView != null) {
                        // The view is centered on the row, then the selection is cleared so that
                        // only this row stays selected.
                        technicView.CenterView(0, bestMatchingRow.RowId);
                        technicState.ClearSelection();
                        bestMatchingRow.IsRowSelected = true;
                        technicState.UpdateTransactionClient();
                    }
                }
            }
        }

        /// <summary>
        /// Opens or activates the technic view for a technic state; called from checker events, it
        /// first hops to the UI dispatcher.
        /// </summary>
        private static void OpenOrActivateTechnicView(ITechnicStateData technicState) {

            // Invoke runs the same method synchronously on the UI thread, and the return stops the
            // off-thread call from going on.
            if (!ApplicationSettings.UIDispatcher.CheckAccess()) {
                ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => OpenOrActivateTechnicView(technicState)));

                return;
            }

            var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            // The view model is looked up in the project held by the global status, so for a
            // pattern outside that project no view opens.
            var singlePatternDataViewModel = globalStatus.PatternProjectDataViewModel.PatternCollectionViewModel?.GetSinglePatternViewModel(technicState.SinglePattern);

            if (singlePatternDataViewModel != null) {
                applicationService.ViewManagerService.OpenOrActivateTechnicView(
                    new ViewModelFactory.Option.OpenViewParameter.OpenRasterViewSinglePatternTechnicViewParameter {
                        StateData = technicState,
                        SinglePatternDataViewModel = singlePatternDataViewModel
                    });
            }
        }

        /// <summary>
        /// Evidence message for SintralCheck results; it keeps the technic state only through a
        /// weak reference, so the message does not keep the state alive.
        /// </summary>
        public class SintralCheckMessage : Infrastructure.EvidenceMessage {
            private enum MessageIds {
                SintralCheck = 101,
            }

            /// <summary>
            /// Records the two line numbers and one pin, stored as Y, X and no control kind.
            /// </summary>
            public SintralCheckMessage(ITechnicStateData state, EvidenceMessageKind shortSign, bool isCritical, int sintralLineNumber, int jacquardLineNumber, Position<uint> pinPosition) : base(shortSign, MessageIds.SintralCheck, isCritical) {
                Context = new WeakReference<object>(state);
                AddParameter("SintralLineNumber", sintralLineNumber.ToString());
                AddParameter("JacquardLineNumber", jacquardLineNumber.ToString());
                BackReferencePins.PinPositions.Add((pinPosition.Y, pinPosition.X, null));
            }

            /// <summary>
            /// This constructor always creates an Event-kind message with isError true and carries
            /// the checker's text, row selection queries and row pins.
            /// </summary>
            public SintralCheckMessage(ITechnicStateData state, EvidenceMessageKind shortSign, bool isCritical, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinNumberY, uint RowId, ControlDataKind? ControlKind)> pinPositions, int sintralLineNumber, int jacquardLineNumber, string messageText)
                : base(EvidenceMessageKind.Event, MessageIds.SintralCheck, isError: true)
            {
                Context = new WeakReference<object>(state);
                AddParameter("SintralLineNumber", sintralLineNumber.ToString());
                AddParameter("JacquardLineNumber", jacquardLineNumber.ToString());

                AddParameter("MessageText", messageText);
                DevelopmentMessage = "Sintral check reports an error";
                // Each selection query is added to the message's back references, so showing the
                // message can select the reported row.
                selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

                // Null pins leave the pin list empty; otherwise every given pin is added.
                if (pinPositions != null) {
                    pinPositions.ForEach(BackReferencePins.PinPositions.Add);
                } else {
                    BackReferencePins.PinPositions.Clear();
                }
            }
        }

        /// <summary>
        /// Keeps the application service, whose SinglePatternService names the machine data export
        /// in StartSintralCheck.
        /// </summary>
        public TechnicService(ApplicationService applicationService) {
            ApplicationService = applicationService;
        }

        public ApplicationService ApplicationService { get; }

        /// <summary>
        /// Runs the technical workflow for one pattern on a thread-pool task and waits there until
        /// the Standard processing instance reports completion.
        /// </summary>
        public Task<AsynchronousResult> BeginStartTechnicProcess(ISinglePatternDataViewModel singlePatternDataViewModel) {
            return Task.Factory.StartNew(() => {
                // doneEvent marks a running workflow, so a second call returns InProgress.
                if (this.doneEvent != null) return AsynchronousResult.InProgress;

                // Subscribing before the workflow starts makes sure the Completed message reaches
                // Handle.
                EventAggregator.Subscribe(this);

                // hasError is reset per run and set by Handle when the run failed or gave no
                // result.
                this.doneEvent = new ManualResetEvent(false);
                this.hasError = false;

                var technicalProcessing = DependencyInjectionFactory.GetInstance<ITechnicalProcessing>();
                technicalProcessing.InstanceId = InstanceIdentification.Standard;
                technicalProcessing.PatternData = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData;
                technicalProcessing.SinglePattern = singlePatternDataViewModel.SinglePattern;

                try {
                    var workflowFile = ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Default.xml";
                    // KW projects use "Default-kw.xml" and every other project kind uses
                    // "Default.xml", both from the workflow directory.
                    if (technicalProcessing.PatternData.ProjectKind == PatternProjectKind.PatternKw)
                        workflowFile = ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Default-kw.xml";
                    technicalProcessing.LoadWorkflow(workflowFile);

                    technicalProcessing.StartWorkflow();

                    // Blocks this task's thread until Handle sets the event; the event is then
                    // closed and cleared, which also ends IsTechnicProcessInProgress.
                    this.doneEvent.WaitOne();
                    this.doneEvent.Close();
                    this.doneEvent = null;
                }
                catch (Exception ex) {
                    System.Diagnostics.Trace.Write(ex.ToString());
                    return AsynchronousResult.Failed;
                }

                var result = new StringBuilder();
                result.AppendLine();
                result.AppendLine(technicalProcessing.GetRuntimeReport());

                // The runtime report is always traced; the translated success line is added only
                // when no error was flagged.
                if (!this.hasError) {
                    result.AppendLine(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicExecutionSuccess"].ToString());
                }

                System.Diagnostics.Trace.WriteLine(result.ToString());

                // Unsubscribing after the run stops later status messages from reaching Handle.
                EventAggregator.Unsubscribe(this);

                if (!this.hasError) {
                    return AsynchronousResult.Success;
                }

                return AsynchronousResult.Failed;
            });
        }

        /// <summary>
        /// Synchronous form of BeginStartTechnicProcess: it blocks the calling thread until
        /// completion, does not check for a run in progress and lets exceptions reach the caller.
        /// </summary>
        public bool StartTechnicProcess(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            EventAggregator.Subscribe(this);

            this.doneEvent = new ManualResetEvent(false);
            this.hasError = false;

            var technicalProcessing = DependencyInjectionFactory.GetInstance<ITechnicalProcessing>();
            technicalProcessing.InstanceId = InstanceIdentification.Standard;
            technicalProcessing.PatternData = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData;
            technicalProcessing.SinglePattern = singlePatternDataViewModel.SinglePattern;

            if (technicalProcessing.PatternData.ProjectKind == PatternProjectKind.PatternKw)
                technicalProcessing.LoadWorkflow(ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Default-kw.xml");
            else technicalProcessing.LoadWorkflow(ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Default.xml");

            technicalProcessing.StartWorkflow();

            // Returns only after Handle sets doneEvent for a Completed message from the Standard
            // instance.
            this.doneEvent.WaitOne();
            this.doneEvent.Close();
            this.doneEvent = null;

            StringBuilder result = new StringBuilder();
            result.AppendLine();
            result.AppendLine(technicalProcessing.GetRuntimeReport());

            if (!this.hasError) {
                result.AppendLine(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicExecutionSuccess"].ToString());
            }

            System.Diagnostics.Trace.WriteLine(result.ToString());

            EventAggregator.Unsubscribe(this);

            // True when the run completed with IsFailed set to false.
            return !this.hasError;
        }

        /// <summary>
        /// Non-null only while a workflow run is waiting for completion; Handle signals it.
        /// </summary>
        private ManualResetEvent doneEvent;
        private bool hasError;

        /// <summary>
        /// Reports a running workflow from either start method by whether doneEvent exists.
        /// </summary>
        bool ITechnicService.IsTechnicProcessInProgress => this.doneEvent != null;

        /// <summary>
        /// Reacts only to Completed messages from the Standard instance, the one the start methods
        /// create; other instances and statuses are ignored.
        /// </summary>
        void IEventAggregatorConsumer<TechnicalProcessingStatusMessage>.Handle(TechnicalProcessingStatusMessage message) {
            if (message.TechnicalProcessing.InstanceId == InstanceIdentification.Standard) {
                if (message.StatusInfo == TechnicalProcessingStatusMessage.Status.Completed) {
                    this.doneEvent.Set();

                    // An IsFailed without a value is treated as a failure, just like true.
                    if (!message.IsFailed.HasValue || message.IsFailed.Value) {
                        this.hasError = true;
                    }
                }
            }
        }
    }
}
