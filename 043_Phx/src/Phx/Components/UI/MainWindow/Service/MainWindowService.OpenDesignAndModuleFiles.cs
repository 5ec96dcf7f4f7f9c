/*
 * Opens design pattern, DXF, module arrangement, knitting element and M1 shape files, and passes
 * each loaded data object to the matching Init method, which brings it into the main window. Each
 * opener follows the same path. It obtains a data or importer object from
 * DependencyInjectionFactory and loads the file, several of them on a pool task that the caller
 * waits for. It then checks licensed features and calls Init. On failure it reads the shared
 * static FileReport.Errors list: an OnlyForNewerRelease error gets a version message naming the
 * file, and otherwise the first error or a fallback text goes into a TaskDialog before false is
 * returned. When the load reports no errors, the project's modify state is reset so the freshly
 * opened file starts out unmodified.
 */
namespace Phx.Components.UI.MainWindow.Service;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Business;
using Business.Importers;
using Data;
using Data.PatternData;
using static Data.PatternData.FileReport;
using Data.PatternData.KnittingElements;
using Data.PatternData.Pattern;
using Data.PatternData.PatternProject;
using Data.PatternData.Shape;
using Data.PatternData.Tables;
using Phx.Extensions;
using Infrastructure;
using static Infrastructure.ApplicationSettings;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx;
using Phx.Business.LicenseCheck;
using Phx.Translation;
using UI;
using UI.Dialogs.Common;
using ViewModelFactory.PatternProject.ShapeCollection;

/// <summary>
/// Service class to run actions from the MainWindow.
/// </summary>
public partial class MainWindowService : IMainWindowService, ICleanup
{
    #region File open

    /// <summary>
    /// Open an design pattern file (PPX)
    /// </summary>
    /// <param name="filename">
    /// The full path of the pattern file to load.
    /// </param>
    /// <returns>
    /// True if the pattern is loaded successfully.
    /// </returns>
    public bool OpenDesignPatternFile(string filename)
    {
        // Set to true only once loading, feature check and Init have all succeeded; it alone
        // decides below whether the error dialog is shown.
        var loadSuccess = false;
        if (File.Exists(filename))
        {
            // If the factory returns null, nothing is loaded, loadSuccess stays false and the
            // error dialog is shown.
            var patternCollectionDesign = DependencyInjectionFactory.GetInstance<IPatternCollectionDesign>();

            #region Define the pattern without load

            //Load pattern
            if (patternCollectionDesign is not null)
            {
                // The lambda captures this local, so the task loads into the same instance that
                // was just checked for null.
                var patternInClosure = patternCollectionDesign;
                // LoadFile runs on a thread-pool task, but reading Result blocks the calling
                // thread until it returns, so the method stays synchronous for its caller.
                if (Task.Factory
                        .StartNew(() => patternInClosure.LoadFile(filename))
                        .Result)
                {
                    // The feature check inspects the loaded content, so it can only run after
                    // LoadFile; on failure the method returns at once and skips the error dialog
                    // below.
                    if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>()
                            .AreFeaturesAvailable(patternCollectionDesign))
                    {
                        PhxMessageBox.Show(
                            TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"].ToString(),
                            TranslationManager.Translation["Error"].ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        // The collection never reached InitDesignPattern, so it is released here.
                        patternCollectionDesign.Cleanup();
                        return false;
                    }

                    // Init runs before the file path is stored and before ResetModify, so both act
                    // on the initialised pattern.
                    InitDesignPattern(patternCollectionDesign);

                    #region Pattern archive
                    if (true /* other version: !StartupArguments.IsOption(StartOptions.I3PPA) (no such start option here) */)
                    {
                        // The pattern's metadata records the path it was read from.
                        patternCollectionDesign.MetaData.FilePath = filename;
                    }

                    #endregion

                    // When the load reported errors, the modify state left by loading is kept as
                    // is.
                    if (!FileReport.Errors.Any())
                    {
                        patternCollectionDesign.PatternProject.ResetModify();
                    }

                    loadSuccess = true;
                }
                else
                {
                    // A failed load releases the collection; the message shown below comes from
                    // FileReport.Errors.
                    patternCollectionDesign.Cleanup();
                }
            }

            #endregion

        }
        else
        {
            // A missing file is dropped from the recent-file list; loadSuccess stays false, so the
            // error dialog below still appears.
            RecentFileService.Remove(filename);
        }

        if (!loadSuccess)
        {
            //open error dialog 
            var err = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);

            // OnlyForNewerRelease wins even when it is not the first entry: for Errors = [X,
            // OnlyForNewerRelease] the version message is shown, not X.
            if (err is not null)
            {
                // Loading_Version_Error receives the error's text as its first argument and the
                // filename as its second.
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText =
                        TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                    Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), err.Text,
                        filename)
                }.Show();
            }
            else
            {
                // Stays empty when FileReport.Errors has no entries, as for a missing file, so the
                // dialog then has no detail text.
                var errText = string.Empty;

                var nullableErrorType =
                    FileReport.Errors.FirstOrDefault()
                        ?.TypeOfError; // This value could be null because the .PPX file isn't present anymore
                if (nullableErrorType is not null)
                {
                    // The key is built from the first error's type name, so an error type named
                    // Foo looks up "FileIO_ErrorMsgBox_Foo", followed by the error text in
                    // parentheses on a new line.
                    errText = TranslationManager.Translation[$"FileIO_ErrorMsgBox_{nullableErrorType.ToString()}"] +
                              "\n(" + FileReport.Errors.FirstOrDefault()?.Text + ")";
                }

                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText =
                        TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                    Text = errText
                }.Show();
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Open an dxf file
    /// </summary>
    /// <param name="filename">
    /// The full path of the dxf file to load.
    /// </param>
    /// <returns>
    /// True if the dxf is loaded successfully.
    /// </returns>
    public bool OpenDxfFile(string filename)
    {
        // Becomes true only when an importer exists and reports a successful import.
        var success = false;
        // Receives a translation key from the importer; a non-empty value marks an incomplete
        // import and is shown as a warning even on success.
        var partialImport = string.Empty;

        #region Open DXF

        if (File.Exists(filename))
        {
            var importer = DependencyInjectionFactory.GetInstance<IImportDxf>();
            // Filled by the importer through ref; only its ShapeCollection is used afterwards.
            IShapeCollectionViewModel rootShape = null;
            if (importer is not null && importer.ImportDxfAama(ref rootShape, filename, out partialImport))
            {
                InitShapeGrading(rootShape.ShapeCollection, true);
                success = true;
            }
        }

        #endregion

        // A missing file, a null importer and a failed import all end here.
        if (!success)
        {
            var err = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);
            if (err is not null)
            {
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
                    Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), err.Text,
                        filename)
                }.Show();
            }
            else
            {
                // The partial-import key is translated only when set; the dialog prefers the first
                // FileReport error and falls back to this text.
                var translation = partialImport != string.Empty
                    ? TranslationManager.Translation[partialImport].ToString()
                    : string.Empty;
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
                    Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : translation
                }.Show();
            }

            return false;
        }

        // Success with a partial-import key still returns true, but first warns that the DXF was
        // not imported completely.
        if (partialImport != string.Empty)
        {
            new TaskDialog
            {
                Icon = TaskDialogStandardIcon.Warning,
                Caption = TranslationManager.Translation["Warning"].ToString(),
                InstructionText = TranslationManager.Translation["DXF_Import_NotCompletely"].ToString(),
                Text = partialImport != string.Empty ? TranslationManager.Translation[partialImport].ToString() : string.Empty
            }.Show();
        }

        return true;
    }

    /// <summary>
    /// Open an module arrangement file (MA)
    /// </summary>
    /// <param name="filename">
    /// The full path of the module arrangement file to load.
    /// </param>
    /// <returns>
    /// True if the module arrangement is loaded successfully.
    /// </returns>
    public bool OpenModuleArrangementFile(string filename)
    {
        #region Define the module arrangement without load

        // Both variables are assigned inside the task lambda and read only after Wait, when the
        // task has finished.
        IModuleArrangementData maData = null;
        var showInformationMessageBoxForTemplate = false;

        var ma = Task.Factory
            .StartNew(() =>
            {
                // enforce that settings will be written to data directly for this thread
                var curIsDataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                // The previous value is saved first so every return path of the task can restore
                // it.
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                maData = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
                bool result = maData.LoadFile(filename);

                // Load messages go to the output service and are then cleared from the project,
                // whether or not the load succeeded.
                maData.PatternProject.OutputMessagesFromLoad().ForEach(msg =>
                    DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                maData.PatternProject.ClearOutputMessagesFromLoad();

                // On failure the file leaves the recent list, the data is released and the event
                // flag is restored before the task returns false.
                if (!result)
                {
                    RecentFileService.Remove(filename);
                    maData.Cleanup();
                    ApplicationConfiguration.IsDataChangeEventEnabled = curIsDataChangeEventEnabled;
                    return false;
                }

                maData.MetaData.FilePath = filename;
                // Templates are loaded only after the file path is recorded in the metadata.
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(maData);

                var templateManager = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                // If a pattern parameter template file path was passed to ME we want to create a user defined template from this.
                if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                {
                    // A failed template load shows a plain MessageBox from the worker task;
                    // success only sets a flag, so the note appears later after
                    // InitModuleArrangement.
                    if (!templateManager.LoadSetupDataTemplateForKnittingElement(maData.PatternProject,
                        InterProcessData.GetPatternParameterTemplatePathForModule()))
                    {
                        MessageBox.Show(
                            string.Format(
                                TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(),
                                InterProcessData.GetPatternParameterTemplatePathForModule()),
                            TranslationManager.Translation["Error"].ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    else
                    {
                        showInformationMessageBoxForTemplate = true;
                    }
                }

                templateManager.CheckAndSetIsFromTemplateAtStartup(maData.PatternProject);
                // This reset happens inside the task and again on the main path when FileReport
                // has no errors.
                maData.PatternProject.ResetModify();
                ApplicationConfiguration.IsDataChangeEventEnabled = curIsDataChangeEventEnabled;
                return true;
            });

        #endregion

        // Blocks until the task ends, so maData and the flag are final when read below.
        ma.Wait();
        // Only an OnlyForNewerRelease error produces a dialog here; any other failure returns
        // false with just the load messages already sent to the output service.
        if (! ma.Result)
        {
            var err = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);
            if (err is not null)
            {
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText =
                        string.Format(TranslationManager.Translation["CantLoadMA"].ToString(), filename),
                    Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), err.Text,
                        filename)
                }.Show();
            }

            return false;
        }

        // The feature check runs on the calling thread after the task has finished; on failure the
        // loaded data is released.
        if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>()
            .AreFeaturesAvailable(maData))
        {
            PhxMessageBox.Show(
                TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"].ToString(),
                TranslationManager.Translation["Error"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            maData.Cleanup();
            return false;
        }

        // Init comes before the template note, so the arrangement is already in place when the
        // note appears.
        InitModuleArrangement(maData);

        if (showInformationMessageBoxForTemplate)
        {
            PhxSuppressibleMessageBox.Show(
                PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful,
                string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                TranslationManager.Translation["MsgBox_Title_Note"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        if (!FileReport.Errors.Any())
        {
            maData.PatternProject.ResetModify();
        }

        return true;
    }

    /// <summary>
    /// Open an knit element file type.
    /// </summary>
    /// <param name="filename">
    /// The full path of the knit element file to load.
    /// </param>
    /// <returns>
    /// True if the knit element is loaded successfully.
    /// </returns>
    public bool OpenKnittingElementFile(string filename)
    {
        #region Define the knit element without load

        // The missing-file case is handled before any loading: the file leaves the recent list and
        // CantLoadKE, formatted with the filename, is shown.
        if (!File.Exists(filename))
        {
            RecentFileService.Remove(filename);
            new TaskDialog()
            {
                Icon = TaskDialogStandardIcon.Error,
                Caption = TranslationManager.Translation["Error"].ToString(),
                InstructionText =
                    string.Format(TranslationManager.Translation["CantLoadKE"].ToString(), filename),
            }.Show();
            return false;
        }

        // After the task at most one of these three is non-null; the loaded project's kind decides
        // which one continues.
        IModuleData keData = null;
        IColorArrangementData caData = null;
        IModuleArrangementData maData = null;
        var showInformationMessageBoxForTemplate = false;

        var ke = Task.Factory
            .StartNew(() =>
            {
                // enforce that settings will be written to data directly for this thread
                var curIsDataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                keData = DependencyInjectionFactory.GetInstance<IModuleData>();
                // The file is always read as module data first; the switch below may swap in a
                // different object.
                bool result = keData.LoadFile(filename);

                keData.PatternProject.OutputMessagesFromLoad().ForEach(msg =>
                    DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                keData.PatternProject.ClearOutputMessagesFromLoad();

                if (!result)
                {
                    RecentFileService.Remove(filename);
                    keData.Cleanup();
                    ApplicationConfiguration.IsDataChangeEventEnabled = curIsDataChangeEventEnabled;
                    return false;
                }

                // Both template services are resolved before the switch because the three cases
                // share them.
                var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                var userTemplateManager = DependencyInjectionFactory.GetInstance<IUserTemplates>();

                // A project kind other than the three cases leaves keData in place and is treated
                // as a knitting element below.
                switch (keData.PatternProject.ProjectKind)
                {
                    // Only this case stores the file path and handles the pattern parameter
                    // template.
                    case PatternProjectKind.KnittingElement:
                        keData.MetaData.FilePath = filename;
                        templateManager.LoadTemplates(keData);
                        // If a pattern parameter template file path was passed to ME we want to create a user defined template from this.
                        if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                        {
                            if (!userTemplateManager.LoadSetupDataTemplateForKnittingElement(
                                keData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                            {
                                MessageBox.Show(
                                    string.Format(
                                        TranslationManager
                                            .Translation[
                                                "MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"]
                                            .ToString(),
                                        InterProcessData.GetPatternParameterTemplatePathForModule()),
                                    TranslationManager.Translation["Error"].ToString(),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            }
                            else
                            {
                                showInformationMessageBoxForTemplate = true;
                            }
                        }

                        userTemplateManager.CheckAndSetIsFromTemplateAtStartup(keData.PatternProject);
                        break;
                    case PatternProjectKind.ColorArrangement:
                        // Expects at least one entry: for a ColorArrangement file caData becomes
                        // ColorArrangements[0] and keData is nulled, so later only
                        // InitColorArrangement runs.
                        caData = keData.PatternProject.ColorArrangementCollection.ColorArrangements[0];
                        keData = null;
                        templateManager.LoadTemplates(caData);
                        userTemplateManager.CheckAndSetIsFromTemplateAtStartup(caData.PatternProject);
                        break;
                    case PatternProjectKind.ModuleArrangement:
                        // Same as the color case: the first module arrangement continues, and
                        // InitModuleArrangement runs later.
                        maData = keData.PatternProject.ModuleArrangementCollection.ModuleArrangements[0];
                        keData = null;
                        templateManager.LoadTemplates(maData);
                        userTemplateManager.CheckAndSetIsFromTemplateAtStartup(maData.PatternProject);
                        break;
                }
                
                // Restored on the success path too, after all template work in the switch.
                ApplicationConfiguration.IsDataChangeEventEnabled = curIsDataChangeEventEnabled;
                return true;
            });

        #endregion

        // Waiting here guarantees that the three data variables and the template flag are final.
        ke.Wait();
        if (! ke.Result)
        {
            var err = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);
            if (err is not null)
            {
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText =
                        TranslationManager.Translation["CantLoadKE"].ToString(),
                    Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), err.Text,
                        filename)
                }.Show();
            }
            else
            {
                var errorKeyTranslation = false /* other version: FileReport.Errors.Any(item => item.TypeOfError == ErrorType.KnittingElementContainerNotFound) (no such error here) */
                    ? TranslationManager.Translation["CantLoadKEContainer"].ToString()
                    : TranslationManager.Translation["CantLoadKE"].ToString();

                // The chosen key is formatted with the filename, and the filename is also repeated
                // as the dialog text.
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText =
                        string.Format(errorKeyTranslation, filename),
                    Text = filename
                }.Show();
            }

            return false;
        }

        // Whichever object survived the switch is feature checked; a failure on any of them aborts
        // the open.
        if ((keData is not null && !DependencyInjectionFactory.GetInstance<IFeatureCheck>()
                .AreFeaturesAvailable(keData)) ||
            (caData is not null && !DependencyInjectionFactory.GetInstance<IFeatureCheck>()
                .AreFeaturesAvailable(caData)) ||
            (maData is not null && !DependencyInjectionFactory.GetInstance<IFeatureCheck>()
                .AreFeaturesAvailable(maData)))
        {
            PhxMessageBox.Show(
                TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"].ToString(),
                TranslationManager.Translation["Error"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            keData?.Cleanup();
            caData?.Cleanup();
            return false;
        }

        // Only the knitting element path resets the modify state and shows the template note;
        // color and module arrangements are only initialised.
        if (keData is not null)
        {
            InitKnittingElement(keData);
            if (!FileReport.Errors.Any())
            {
                keData.PatternProject.ResetModify();
            }

            if (showInformationMessageBoxForTemplate)
            {
                PhxSuppressibleMessageBox.Show(
                    PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful,
                    string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                    TranslationManager.Translation["MsgBox_Title_Note"].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

        if (caData is not null)
        {
            InitColorArrangement(caData);
        }

        if (maData is not null)
        {
            InitModuleArrangement(maData);
        }

        return true;
    }

    /// <summary>
    /// Open an m1+ shape file (SHP)
    /// </summary>
    /// <param name="filename">
    /// The full path of the m1+ shape file to load.
    /// </param>
    /// <returns>
    /// True if the m1+ shape is loaded successfully.
    /// </returns>
    public bool OpenM1PlusShapeFile(string filename)
    {
        var success = false;

        #region Define the shape without load

        if (File.Exists(filename))
        {
            // The factory instance is only checked for null here; the out argument below replaces
            // it with the importer's collection.
            var shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            if (shapeCollection is not null)
            {
                var importSHP = DependencyInjectionFactory.GetInstance<IImportSHP>();
                if (importSHP is not null && importSHP.ImportM1ShpShape(out shapeCollection, filename, null))
                {
                    // A FabricType other than the enum default goes to InitShapeKw; the default
                    // value goes to InitShape.
                    if (shapeCollection.MetaData.FabricType != default(FabricType))
                    {
                        InitShapeKw(shapeCollection);
                    }
                    else
                    {
                        InitShape(shapeCollection);
                    }

                    success = true;
                }
                else
                {
                    // The collection is released when the importer is missing or the import fails.
                    shapeCollection.Cleanup();
                }
            }
            else
            {
                // When the factory returns no shape collection, the filename is removed from the
                // recent-file list.
                RecentFileService.Remove(filename);
            }
        }

        #endregion

        if (!success)
        {
            var err = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);
            if (err is not null)
            {
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
                    Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), err.Text,
                        filename)
                }.Show();
            }
            else
            {
                // The dialog shows the first FileReport error, or no detail text when the list is
                // empty.
                new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
                    Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty
                }.Show();
            }

            return false;
        }

        return true;
    }

    #endregion

}
