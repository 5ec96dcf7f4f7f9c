/*
 * Loads a pattern file into a given collection with data-change events switched off, then prepares
 * the loaded project for editing. Each LoadProject overload calls LoadFile, forwards the load's
 * output messages to the output-message service and, only on success, saves status flags, loads
 * templates, imports the local yarn database and refreshes sintral function table keys. It then
 * restores the flags and marks the project unmodified. The IPatternCollection overload also
 * updates global functions of every single pattern in every order, and it and the Kw overload
 * switch the template gauge after a machine-gauge warning. Cleanup disposes whatever was queued in
 * _pendingDisposables.
 */
using Phx.Components.Business;
using Phx.Components.Business.Api;
using Phx.Components.Business.Compiler;
using Phx.Components.Business.FileReportFunctions;
using Phx.Components.Business.FileReportFunctions.Api;
using Phx.Components.Business.GlobalSintralCompile;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Performance;
using Phx.Components.Business.Serializers.Api;
using Phx.Components.Data;
using Phx.Components.Data.Config.Api;
using Phx.Components.Data.ConfiguratorService.Api;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Cam;
using Phx.Components.Data.PatternData.Diagnosis;
using Phx.Components.Data.PatternData.IftDataCollection;
using Phx.Components.Data.PatternData.MachineDataCollection;
using Phx.Components.Data.PatternData.MachineDataCollection.Api;
using Phx.Components.Data.PatternData.MachineDataCollection.CamExportToCyl;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.Api;
using Phx.Components.Data.PatternData.Tables.ImportProject.Api;
using Phx.Components.Data.PatternData.Tables.TechnologyData.Api;
using Phx.Components.Data.Provider;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.Infrastructure.DependencyInjection;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.MainWindow.Service.ModuleConfigViewService;
using Phx.Components.UI.MainWindow.ToolBoxViewModel.Cam;
using Phx.Components.Vision.Kw;
using Phx.Components.Vision.VmControls;
using Phx.Components.Vision.VmControls.Dialogs;
using Phx.Extensions;
using Phx.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.MainWindow.Service
{
    public partial class MainWindowService : IMainWindowService, ICleanup
    {
        #region members

        /// <summary>
        /// Objects held until Cleanup, which disposes them in list order and then empties the list,
        /// so a repeated Cleanup disposes nothing twice.
        /// </summary>
        private List<IDisposable> _pendingDisposables = new List<IDisposable>();

        #endregion // members

        #region IMainWindowService Members

        /// <summary>
        /// Overload for a design collection; returns the LoadFile result, and a false result skips
        /// every post-load step so only the load messages and the event setting are handled.
        /// </summary>
        public bool LoadProject(string filename, IPatternCollectionDesign patternCollectionDesign)
        {
            IPatternCollection patternInClosure = patternCollectionDesign;
            bool isCompletedLoaded = false;

            // The performance scope is disposed at the end of the using block, so the measurement
            // covers the load and all post-load steps.
            using (var team = PerformanceMeasuringFactory.Instance.CreateBusinessLogicScope(this, "LoadProject"))
            {
                // The caller's setting is kept so it can be put back; with events off, neither the
                // load nor the post-load changes raise data-change events.
                bool isDataChangeEventEnabledOld = ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationConfiguration.IsDataChangeEventEnabled = false;
                // The finally block puts the event setting back even when LoadFile or a post-load
                // step throws, which the other two overloads do not guard.
                try
                {

                isCompletedLoaded = patternInClosure.LoadFile(filename);

                // Messages are forwarded even after a failed load and then cleared, so the project
                // does not hand the same messages out again on a later load.
                patternInClosure.PatternProject.OutputMessagesFromLoad().ForEach(msg => DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                patternInClosure.PatternProject.ClearOutputMessagesFromLoad();

                if (isCompletedLoaded)
                {
                    // Paired with RestoreStatusFlags below: status flags changed by the template,
                    // yarn and sintral steps in between are reset to their state right after the
                    // file was read.
                    patternInClosure.PatternProject.SaveStatusFlags();

                    ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    templateManager.LoadTemplates(patternInClosure);
                    DependencyInjectionFactory.GetInstance<IUserTemplates>().CheckAndSetIsFromTemplateAtStartup(patternInClosure.PatternProject);

                    IImportYdb importYdb = DependencyInjectionFactory.GetInstance<IImportYdb>();
                    // The path is built by plain string concatenation, so no separator is inserted
                    // between the working directory and the file name.
                    string localYdbFileName = patternInClosure.PatternProject.WorkingDirectory + Directories.LocalYarnDatabaseFilename;
                    importYdb.ImportToProject(patternInClosure.PatternProject, localYdbFileName);
                    IRepositoryProvider globalRepositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
                    // Unlike the other overloads, this one also imports the shared yarn database
                    // file into the global repository provider.
                    importYdb.ImportToDatabase(globalRepositoryProvider, Directories.YarnDatabaseFilename);

                    ISintralFunctions sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    // Only active global function calls get their used table keys reloaded;
                    // inactive ones keep theirs untouched.
                    patternInClosure.PatternProject.TableGlobalSintralFunctionCall.Where(t => t.IsActive).ForEach(t => sintralFunctions.ReloadSintralUsedTableKeys(t));
                    // A row function is loaded and updated only when its key is marked as used for
                    // the RowSintralFunctionCall table kind.
                    patternInClosure.PatternProject.TableRowSintralFunctionCall.Where(t => patternInClosure.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.RowSintralFunctionCall, t.Key)).ForEach(t => sintralFunctions.LoadAndUpdateRowFunction(t));

                    DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

                    // Events are switched back on before the flags are restored and the modified
                    // state is reset, so those two calls run under the caller's setting.
                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;

                    patternInClosure.PatternProject.RestoreStatusFlags();

                    // Project is unmodified after loading it
                    patternCollectionDesign.PatternProject.ResetModify();
                }
                else
                {
                    // A failed load skips all post-load steps but still puts the caller's event
                    // setting back.
                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;
                }
                }
                finally
                {
                    // Runs on both outcomes and after an exception, so the setting ends up as it
                    // was before the call.
                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;
                }
            }

            return isCompletedLoaded;
        }


        /// <summary>
        /// Overload for a plain collection; it differs from the design overload by updating the
        /// global functions of each single pattern, resetting unused sintral flags and reacting to
        /// a gauge change, and has no try/finally around the load.
        /// </summary>
        public bool LoadProject(string filename, IPatternCollection patternCollection)
        {
            IPatternCollection patternInClosure = patternCollection;
            bool isCompletedLoaded = false;

            using (var team = PerformanceMeasuringFactory.Instance.CreateBusinessLogicScope(this, "LoadProject"))
            {
                bool isDataChangeEventEnabledOld = ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                // If LoadFile throws here, events stay disabled, since no finally block restores
                // the setting.
                isCompletedLoaded = patternInClosure.LoadFile(filename);

                patternInClosure.PatternProject.OutputMessagesFromLoad().ForEach(msg => DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                patternInClosure.PatternProject.ClearOutputMessagesFromLoad();

                if (isCompletedLoaded)
                {
                    patternInClosure.PatternProject.SaveStatusFlags();

                    ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    templateManager.LoadTemplates(patternInClosure);
                    DependencyInjectionFactory.GetInstance<IUserTemplates>().CheckAndSetIsFromTemplateAtStartup(patternInClosure.PatternProject);

                    IImportYdb importYdb = DependencyInjectionFactory.GetInstance<IImportYdb>();
                    string localYarnDatabaseFilename = patternInClosure.PatternProject.WorkingDirectory + Directories.LocalYarnDatabaseFilename;
                    importYdb.ImportToProject(patternInClosure.PatternProject, localYarnDatabaseFilename);

                    ISintralFunctions sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    // Used table keys of the active global functions in the Order group are
                    // unloaded first, before each single pattern updates its global functions and
                    // the keys are reloaded below. Changing this order would leave keys from the
                    // file's old state.
                    // other version: GlobalSintralGroupMainIndex holds no Order group here
                    // foreach (ITableItemRefGlobalSintralFunctionCall globalFunctionCall in patternInClosure.PatternProject.TableGlobalSintralFunctionCall.GetItemsByGroup(GlobalSintralGroupMainIndex.Order).Where(item => item.IsActive))
                    // {
                        // sintralFunctions.UnloadSintralUsedTableKeys(globalFunctionCall);
                    // }
                    foreach (IOrderData order in patternCollection.Orders)
                    {
                        // With no orders or no single patterns, no global function update runs and
                        // only the keys of the collection's own project are reloaded.
                        foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                        {
                            // Each single pattern's own project gets its global functions updated
                            // before the collection-level keys are reloaded on the next lines.
                            sintralFunctions.UpdateGlobalFunction(singlePattern.PatternProject);
                        }
                    }
                    patternCollection.PatternProject.TableGlobalSintralFunctionCall.Where(t => t.IsActive).ForEach(t => sintralFunctions.ReloadSintralUsedTableKeys(t));
                    patternCollection.PatternProject.TableRowSintralFunctionCall.Where(t => patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.RowSintralFunctionCall, t.Key)).ForEach(t => sintralFunctions.LoadAndUpdateRowFunction(t));
                    // Runs after keys are reloaded and row functions updated, so the used flags it
                    // clears reflect the state after all updates.
                    sintralFunctions.ResetSintralUsedFlagsForUnusedTableItems(patternCollection.PatternProject);

                    IRepositoryProvider globalRepositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

                    // FileReport.Warnings is read statically; a single MachineGaugeChanged entry
                    // is enough to switch the project's templates to the gauge id from the
                    // collection's machine data.
                    if (FileReport.Warnings.Any(warningItem => warningItem.TypeOfWarning == FileReport.WarningType.MachineGaugeChanged))
                    {
                        templateManager.ChangeGauge(patternInClosure.PatternProject, patternCollection.MachineData.Attrib.Gauges.GaugeId);
                    }

                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;

                    // Restores the flags saved after loading, undoing flag changes made by the
                    // steps above, including the gauge change.
                    patternInClosure.PatternProject.RestoreStatusFlags();

                    // Project is unmodified after loading it
                    patternCollection.PatternProject.ResetModify();
                }
                else
                {
                    // On a failed load only the event setting is restored; no template, yarn or
                    // sintral step has run.
                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;
                }
            }

            return isCompletedLoaded;
        }

        /// <summary>
        /// Overload for a Kw collection: same sequence as the plain overload, but without
        /// per-pattern global function updates and without resetting unused sintral flags.
        /// </summary>
        public bool LoadProject(string filename, IPatternCollectionKw patternCollection)
        {
            IPatternCollectionKw patternInClosure = patternCollection;
            bool isCompletedLoaded = false;

            using (var team = PerformanceMeasuringFactory.Instance.CreateBusinessLogicScope(this, "LoadProject"))
            {
                bool isDataChangeEventEnabledOld = ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                isCompletedLoaded = patternInClosure.LoadFile(filename);

                patternInClosure.PatternProject.OutputMessagesFromLoad().ForEach(msg => DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                patternInClosure.PatternProject.ClearOutputMessagesFromLoad();

                if (isCompletedLoaded)
                {
                    patternInClosure.PatternProject.SaveStatusFlags();

                    ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    templateManager.LoadTemplates(patternInClosure);
                    DependencyInjectionFactory.GetInstance<IUserTemplates>().CheckAndSetIsFromTemplateAtStartup(patternInClosure.PatternProject);

                    IImportYdb importYdb = DependencyInjectionFactory.GetInstance<IImportYdb>();
                    string localYdbFileName = patternInClosure.PatternProject.WorkingDirectory + Directories.LocalYarnDatabaseFilename;
                    importYdb.ImportToProject(patternInClosure.PatternProject, localYdbFileName);

                    ISintralFunctions sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                    // Global calls must be active and row calls must have a used key, the same
                    // filters as in the other overloads.
                    patternInClosure.PatternProject.TableGlobalSintralFunctionCall.Where(t => t.IsActive).ForEach(t => sintralFunctions.ReloadSintralUsedTableKeys(t));
                    patternInClosure.PatternProject.TableRowSintralFunctionCall.Where(t => patternInClosure.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.RowSintralFunctionCall, t.Key)).ForEach(t => sintralFunctions.LoadAndUpdateRowFunction(t));

                    IRepositoryProvider globalRepositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

                    if (FileReport.Warnings.Any(warningItem => warningItem.TypeOfWarning == FileReport.WarningType.MachineGaugeChanged))
                    {
                        // The gauge id comes from the Kw collection's own machine data, matching
                        // the plain overload's behaviour.
                        templateManager.ChangeGauge(patternInClosure.PatternProject, patternCollection.MachineData.Attrib.Gauges.GaugeId);
                    }

                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;

                    patternInClosure.PatternProject.RestoreStatusFlags();

                    // Project is unmodified after loading it
                    patternCollection.PatternProject.ResetModify();
                }
                else
                {
                    ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledOld;
                }
            }

            return isCompletedLoaded;
        }
        #endregion // IMainWindowService Members

        #region ICleanup Members

        /// <summary>
        /// Disposes queued objects in insertion order; an exception from one Dispose stops the loop
        /// and leaves the list uncleared.
        /// </summary>
        public void Cleanup()
        {
            _pendingDisposables.ForEach(d => d.Dispose());
            _pendingDisposables.Clear();
        }

        #endregion // ICleanup Members
    }
}
