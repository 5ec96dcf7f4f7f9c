/*
 * Opens pattern element, pattern, Kw pattern and shape files for the main window, and also loads
 * shapes produced by a DXF import. Most open methods get an empty data object from
 * DependencyInjectionFactory and run its LoadFile on a task while the global
 * ApplicationConfiguration.IsDataChangeEventEnabled flag is switched off. On the calling thread
 * they then check features through IFeatureCheck, pass the object to a matching Init method and
 * clear the modified state when the shared FileReport has no errors. When a step fails, the object
 * gets Cleanup and the most relevant FileReport error is shown in a TaskDialog. Each return path
 * of a load step restores the flag value it saved.
 */
namespace Phx.Components.UI.MainWindow.Service
{
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using static Phx.Components.Data.PatternData.FileReport;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Infrastructure;
    using static Phx.Components.Infrastructure.ApplicationSettings;
    using Phx.Components.UI;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.Theme;
    using Phx.Extensions;
    using Phx.FileIO;
    using Phx.Translation;
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    public partial class MainWindowService : IMainWindowService, ICleanup
    {
        /// <summary>
        /// Loads a pattern element file and returns true once it is set up through
        /// InitPatternElement. It returns false when loading fails, with a version dialog only if
        /// FileReport holds an OnlyForNewerRelease error. It also returns false when features are
        /// missing, after showing an error box.
        /// </summary>
        public bool OpenPatternElementFile(string filename)
        {
            // Declared outside the task so that the calling thread can use the loaded object after
            // the task has finished; it stays null until the task assigns it.
            IPatternElementData patternElementData = null;
            // Set inside the task but only read after InitPatternElement, so the success note
            // appears after the element is fully set up.
            bool showInformationMessageBoxForTemplate = false;

            // The load runs on a task, but the Wait below blocks the caller, so the method stays
            // synchronous; the MessageBox inside this lambda is shown from the task's thread.
            var task = Task.Factory.StartNew(() =>
            {
                // Load operation usually raises DataChangeEvent - suppress this to improve performance
                var eventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                // The previous value is saved and restored instead of forced to true, so a caller
                // that already had change events off keeps them off.
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                // Load the project
                patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                // The success flag only picks the branch; load messages are forwarded to the
                // output service in both cases.
                bool success = patternElementData.LoadFile(filename);

                // Show error messages
                patternElementData.PatternProject.OutputMessagesFromLoad().ForEach(msg =>
                    DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                // Clearing after forwarding means that the same load messages cannot be added to
                // the output a second time.
                patternElementData.PatternProject.ClearOutputMessagesFromLoad();

                if (!success)
                {
                    // A file that fails to load is dropped from the recent-file list, and the
                    // half-loaded data is released.
                    RecentFileService.Remove(filename);
                    patternElementData.Cleanup();

                    // Enable DataChangeEvent again
                    ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;

                    return false;
                }
                else
                {
                    // The file path is recorded only for a successful load.
                    patternElementData.MetaData.FilePath = filename;

                    // Load all user templates
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternElementData);

                    var userTemplatesService = DependencyInjectionFactory.GetInstance<IUserTemplates>();

                    // An empty template path from InterProcessData skips parameter template
                    // loading; a failed template load only shows an error, and the project still
                    // opens.
                    if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty)
                    {
                        if (!userTemplatesService.LoadSetupDataTemplateForKnittingElement(patternElementData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule()))
                        {
                            MessageBox.Show(
                                string.Format(TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_PatternParameterTemplateLoadFailed].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                                TranslationManager.Translation[Strings.ResourceManager.Error].ToString(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }
                        else
                        {
                            // Remembered for the information box that is shown after
                            // InitPatternElement further down.
                            showInformationMessageBoxForTemplate = true;
                        }
                    }

                    // Runs even when no parameter template was configured.
                    userTemplatesService.CheckAndSetIsFromTemplateAtStartup(patternElementData.PatternProject);

                    // Modify state is carried over from setup data
                    patternElementData.PatternProject.ResetModify();

                    // Enable DataChangeEvent again
                    ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;
                    // Returns true only after the event flag is restored, so the flag is restored
                    // on both return paths of the lambda.
                    return true;
                }
            });
            task.Wait();

            // task.Result is the bool that the lambda returned; false covers only load failure,
            // because the feature check comes afterwards.
            if (!task.Result)
            {
                // Only an OnlyForNewerRelease error produces a dialog here; other load failures
                // have already gone to the output message service and return false without a
                // dialog.
                var errItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);

                if (errItem != null)
                {
                    var taskDialog = new TaskDialog();
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                    taskDialog.InstructionText = string.Format(TranslationManager.Translation[Phx.Strings.ResourceManager.CantLoadPE].ToString(), filename);
                    taskDialog.Text = string.Format(TranslationManager.Translation[Strings.ResourceManager.Loading_Version_Error].ToString(), errItem.Text, filename);
                    taskDialog.Show();
                }

                return false;
            }

            // The feature check runs on the fully loaded data; when it fails, the data is released
            // and the element is never initialised.
            if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(patternElementData))
            {
                PhxMessageBox.Show(
                    TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_PatternLoadFeatureError].ToString(),
                    TranslationManager.Translation[Strings.ResourceManager.Error].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                patternElementData.Cleanup();

                return false;
            }

            // The UI is initialised before the template success note, so the note appears over the
            // opened element.
            InitPatternElement(patternElementData);

            if (showInformationMessageBoxForTemplate)
            {
                PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful,
                    string.Format(TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()),
                    TranslationManager.Translation[Strings.ResourceManager.MsgBox_Title_Note].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }

            // A second ResetModify clears any modified state left by initialisation; when
            // FileReport holds errors, that state is kept and the project shows as changed.
            if (!FileReport.Errors.Any())
            {
                patternElementData.PatternProject.ResetModify();
            }

            return true;
        }

        /// <summary>
        /// Loads a pattern file into an IPatternCollection and initialises it through InitPattern.
        /// On any failure it shows either a version dialog or the first FileReport error, then
        /// returns false.
        /// </summary>
        public bool OpenPatternFile(string filename)
        {
            bool success = false;
            // A missing file skips loading, is removed from the recent-file list and falls through
            // to the error dialogs with success still false.
            if (File.Exists(filename))
            {
                var patternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                if (patternCollection != null)
                {
                    // The closure works on this local copy; it refers to the same object as
                    // patternCollection.
                    var patternInClosure = patternCollection;
                    // There is no explicit Wait, because reading task.Result below blocks until
                    // the load has finished.
                    var task = Task.Factory.StartNew(() =>
                    {
                        // Load operation usually raises DataChangeEvent - suppress this to improve performance
                        var eventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                        ApplicationConfiguration.IsDataChangeEventEnabled = false;

                        // Load the project
                        var loaded = patternInClosure.LoadFile(filename);

                        // Enable DataChangeEvent again
                        ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;
                        return loaded;

                    });
                    // True means that LoadFile succeeded; the feature check and initialisation
                    // follow on the calling thread.
                    if (task.Result)
                    {
                        if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(patternCollection))
                        {
                            PhxMessageBox.Show(
                                TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_PatternLoadFeatureError].ToString(),
                                TranslationManager.Translation[Strings.ResourceManager.Error].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            patternCollection.Cleanup();

                            return false;
                        }

                        // Initialisation happens before the file path is set, so InitPattern runs
                        // while MetaData.FilePath still holds whatever the load left there.
                        InitPattern(patternCollection.PatternProject);

                        // The condition is constant, so this block runs on every successful load.
                        if (true /* other version: !StartupArguments.IsOption(StartOptions.NoFileLoad) (no such start option here) */)
                        {
                            patternCollection.MetaData.FilePath = filename;

                            // Only a .spf file keeps its path; the extension is lowercased first,
                            // so "A.SPF" also matches. Any other loadable extension ends with an
                            // empty FilePath.
                            if (Path.GetExtension(filename).ToLower() == ".spf")
                            {
                                // The modified state is cleared only when FileReport has no
                                // errors, so a file that loaded with reported problems stays
                                // marked as changed.
                                if (!FileReport.Errors.Any())
                                {
                                    patternCollection.PatternProject.ResetModify();
                                }
                            }
                            else
                            {
                                patternCollection.MetaData.FilePath = string.Empty;
                            }
                        }
                        success = true;
                    }
                    else
                    {
                        // A failed load releases the collection before the error dialog is built.
                        patternCollection.Cleanup();
                    }
                }
            }
            else
            {
                RecentFileService.Remove(filename);
            }

            if (!success)
            {
                // A version error takes priority over any other error in FileReport.
                var errItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);

                if (errItem != null)
                {
                    var taskDialog = new TaskDialog();
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                    taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_TextPatternLoadError].ToString();
                    taskDialog.Text = string.Format(TranslationManager.Translation[Strings.ResourceManager.Loading_Version_Error].ToString(), errItem.Text, filename);
                    taskDialog.Show();
                }
                else
                {
                    // Fallback text: the translation key is the FileIO_ErrorMsgBox_ prefix
                    // followed by the first error's type, and the error's Text is added in
                    // parentheses on a new line. With no errors the dialog text stays empty.
                    var text = string.Empty;
                    var error = FileReport.Errors.FirstOrDefault();
                    // error is null when FileReport.Errors is empty, so the null-conditional
                    // leaves text empty instead of throwing.
                    if (error?.TypeOfError != null)
                        text = TranslationManager.Translation[$"{Strings.ResourceManager.FileIO_ErrorMsgBox_}{FileReport.Errors.FirstOrDefault()?.TypeOfError}"] + "\n(" +
                               (FileReport.Errors.FirstOrDefault()?.Text ?? string.Empty) + ")";
                    var taskDialog = new TaskDialog();
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                    taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_TextPatternLoadError].ToString();
                    taskDialog.Text = text;
                    taskDialog.Show();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as OpenPatternFile, but for IPatternCollectionKw with InitKwPattern; only a
        /// .spfkw extension keeps the file path.
        /// </summary>
        public bool OpenPatternKwFile(string filename)
        {
            bool success = false;
            if (File.Exists(filename))
            {
                // Resolves the Kw collection type instead of IPatternCollection; everything else
                // follows the same sequence.
                var patternCollection = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
                if (patternCollection != null)
                {
                    IPatternCollectionKw patternInClosure = patternCollection;
                    var task = Task.Factory.StartNew(() =>
                    {
                        // Load operation usually raises DataChangeEvent - suppress this to improve performance
                        var eventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                        ApplicationConfiguration.IsDataChangeEventEnabled = false;

                        // Load the project
                        var loaded = patternInClosure.LoadFile(filename);

                        // Enable DataChangeEvent again
                        ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;
                        return loaded;

                    });
                    if (task.Result)
                    {
                        if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(patternCollection))
                        {
                            PhxMessageBox.Show(
                                TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_PatternLoadFeatureError].ToString(),
                                TranslationManager.Translation[Strings.ResourceManager.Error].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            patternCollection.Cleanup();

                            return false;
                        }

                        // Kw projects are initialised through InitKwPattern before the file path
                        // is set.
                        InitKwPattern(patternCollection.PatternProject);

                        if (true /* other version: !StartupArguments.IsOption(StartOptions.NoFileLoad) (no such start option here) */)
                        {
                            patternCollection.MetaData.FilePath = filename;

                            // The check uses the lowercased extension, so for example "x.SPFKW"
                            // keeps its path while any other extension gets an empty FilePath.
                            if (Path.GetExtension(filename).ToLower() == ".spfkw")
                            {
                                if (!FileReport.Errors.Any())
                                {
                                    patternCollection.PatternProject.ResetModify();
                                }
                            }
                            else
                            {
                                patternCollection.MetaData.FilePath = string.Empty;
                            }
                        }
                        success = true;
                    }
                    else
                    {
                        patternCollection.Cleanup();
                    }
                }
            }
            else
            {
                RecentFileService.Remove(filename);
            }

            if (!success)
            {
                var errItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);

                if (errItem != null)
                {
                    var taskDialog = new TaskDialog();
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                    taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_TextPatternLoadError].ToString();
                    taskDialog.Text = string.Format(TranslationManager.Translation[Strings.ResourceManager.Loading_Version_Error].ToString(), errItem.Text, filename);
                    taskDialog.Show();
                }
                else
                {
                    var text = string.Empty;
                    var error = FileReport.Errors.FirstOrDefault();
                    // Builds the same fallback text as OpenPatternFile; a null Text concatenates
                    // as an empty string in C#, so the result matches the null-coalesced form.
                    if (error?.TypeOfError != null)
                        text = TranslationManager.Translation[Strings.ResourceManager.FileIO_ErrorMsgBox_ + FileReport.Errors.FirstOrDefault()?.TypeOfError] + "\n(" +
                               FileReport.Errors.FirstOrDefault()?.Text + ")";
                    var taskDialog = new TaskDialog();
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                    taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_TextPatternLoadError].ToString();
                    taskDialog.Text = text;
                    taskDialog.Show();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads a shape file into the collection type chosen by projectKind and initialises it.
        /// The load step also pulls in templates and minimises grading start data, keeping the
        /// modified state that loading itself produced. Errors are shown in a three-level dialog
        /// order.
        /// </summary>
        public bool OpenShapeFile(string filename, PatternProjectKind projectKind)
        {
            bool success = false;
            if (File.Exists(filename))
            {
                IShapeCollection shapeCollection;
                // Each supported kind resolves its own collection interface, and all of them are
                // used through IShapeCollection.
                switch(projectKind)
                {
                    case PatternProjectKind.LineShapes:
                        shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                        break;
                    case PatternProjectKind.LineShapesKw:
                        shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();                        
                        break;
                    case PatternProjectKind.GradingShapes:
                        shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
                        break;
                    case PatternProjectKind.RasterForms:
                        shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionRasterForms>();
                        break;
                    default:
                        // A kind outside the four cases leaves the collection null, which later
                        // removes the file from the recent list and shows the error dialog.
                        shapeCollection = null;
                        break;
                }

                if (shapeCollection != null)
                {
                    // The closure variable refers to the same object as shapeCollection, which the
                    // lambda also uses directly for Grading.
                    IShapeCollection shapeCollectionClosure = shapeCollection;
                    var task = Task.Factory.StartNew(() =>
                    {
                        // Load operation usually raises DataChangeEvent - suppress this to improve performance
                        var eventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                        ApplicationConfiguration.IsDataChangeEventEnabled = false;

                        // Load the file
                        var isProjectLoadedSuccessfully = shapeCollectionClosure.LoadFile(filename);

                        // Show error messages
                        shapeCollectionClosure.PatternProject.OutputMessagesFromLoad().ForEach(msg =>
                            DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg));
                        // Load messages are forwarded and cleared before the success check, so
                        // they are reported for failed loads as well.
                        shapeCollectionClosure.PatternProject.ClearOutputMessagesFromLoad();

                        if (isProjectLoadedSuccessfully)
                        {
                            // Captured before templates and start-data minimising run, so that
                            // changes made by those steps can be discarded if the loaded file was
                            // unmodified.
                            bool modified = shapeCollectionClosure.PatternProject.IsModified;
                            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeCollectionClosure);
                            DependencyInjectionFactory.GetInstance<IUserTemplates>().CheckAndSetIsFromTemplateAtStartup(shapeCollectionClosure.PatternProject);

                            // Only table items with a non-empty start element key and at least one
                            // start row range mark key are minimised; for example, an item whose
                            // StartRowRangeMarkKeys is null or has length 0 is skipped.
                            foreach (var tableItem in shapeCollection.Grading.TableFabricPiece)
                            {
                                if (!tableItem.StartData.StartElementKeyOrId.IsEmpty
                                    && tableItem.StartData.StartRowRangeMarkKeys != null
                                    && tableItem.StartData.StartRowRangeMarkKeys.Length > 0)
                                {
                                    DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStartBeforeAssign(tableItem.StartData, shapeCollection.Grading.PatternProject.ModuleCollection);
                                }
                            }

                            // Enable DataChangeEvent again
                            ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;

                            // If the project was unmodified right after loading, ResetModify
                            // removes the changes that templates and minimising made.
                            if (!modified)
                            {
                                shapeCollectionClosure.PatternProject.ResetModify();
                            }

                            return true;
                        }

                        // Enable DataChangeEvent again
                        ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;
                        return false;
                    });

                    // Reading Result blocks until the load task has ended.
                    if (task.Result)
                    {
                        if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(shapeCollection))
                        {
                            PhxMessageBox.Show(
                                TranslationManager.Translation[Strings.ResourceManager.MainWindow_TaskDialog_PatternLoadFeatureError].ToString(),
                                TranslationManager.Translation[Strings.ResourceManager.Error].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            shapeCollection.Cleanup();

                            return false;
                        }

                        // Read again after the task, so it reflects the state that the task left,
                        // including its own ResetModify.
                        bool modified = shapeCollectionClosure.PatternProject.IsModified;

                        // Grading uses InitShapeGrading and LineShapes uses InitShape;
                        // LineShapesKw and RasterForms both fall to InitShapeKw.
                        if (projectKind == PatternProjectKind.GradingShapes)
                        {
                            InitShapeGrading(shapeCollection, false);
                        }
                        else if (projectKind == PatternProjectKind.LineShapes)
                        {
                            InitShape(shapeCollection);
                        }
                        else
                        {
                            InitShapeKw(shapeCollection);
                        }

                        // A .gks file keeps no path and takes its name from the file name; for
                        // example "Sleeve.gks" gives Name "Sleeve" and an empty FilePath. Other
                        // extensions keep the full path.
                        if (Path.GetExtension(filename).ToLower() == ".gks")
                        {
                            shapeCollection.MetaData.FilePath = string.Empty;
                            shapeCollection.MetaData.Name = Path.GetFileNameWithoutExtension(filename);
                        }
                        else
                        {
                            shapeCollection.MetaData.FilePath = filename;
                        }
                        success = true;
                        // Cleared only when there were no FileReport errors and the project was
                        // unmodified after the load task.
                        if (!FileReport.Errors.Any() && !modified)
                        {
                            shapeCollection.PatternProject.ResetModify();
                        }
                    }
                    else
                    {
                        shapeCollection.Cleanup();
                    }
                }
                else
                {
                    // Reached only when projectKind matched no case.
                    RecentFileService.Remove(filename);
                }
            }

            if (!success)
            {
                // Dialog priority: a ConvertWithNewGKSRequired error first, then
                // OnlyForNewerRelease, otherwise the first error's ToString or empty text.
                var errItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.ConvertWithNewGKSRequired);

                if (errItem != null)
                {
                    var taskDialog = new TaskDialog();
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                    taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_String_TextShapeLoadError].ToString();
                    taskDialog.Text = string.Format(TranslationManager.Translation[Strings.ResourceManager.MsgBox_LoadFailedGKSVersion].ToString(), errItem.Text);
                    taskDialog.Show();
                }
                else
                {
                    // Reuses errItem for the second lookup, reached only when there is no GKS
                    // conversion error.
                    errItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);
                    if (errItem != null)
                    {
                        var taskDialog = new TaskDialog();
                        taskDialog.Icon = TaskDialogStandardIcon.Error;
                        taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                        taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_String_TextShapeLoadError].ToString();
                        taskDialog.Text = string.Format(TranslationManager.Translation[Strings.ResourceManager.Loading_Version_Error].ToString(), errItem.Text, filename);
                        taskDialog.Show();
                    }
                    else
                    {
                        var taskDialog = new TaskDialog();
                        taskDialog.Icon = TaskDialogStandardIcon.Error;
                        taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                        taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_String_TextShapeLoadError].ToString();
                        // With no errors, for example an unknown projectKind, the dialog still
                        // opens with empty text.
                        taskDialog.Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty;
                        taskDialog.Show();
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads a shape file written by the DXF import, choosing the collection type from its
        /// lowercased extension. The load runs directly on the calling thread rather than on a
        /// task. On success the shape has no file path and is marked modified.
        /// </summary>
        public bool OpenShapeFromDxfImport(string shapeFilePath)
        {
            var ext = Path.GetExtension(shapeFilePath).ToLower();
            IShapeCollection loadedShapeCollection = null;
            // Only .slsfkw, .sgsf and .slsf are recognised; any other extension leaves the
            // collection null and leads to the error dialog.
            switch (ext)
            {
                case ".slsfkw":
                    loadedShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
                    break;
                case ".sgsf":
                    loadedShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
                    break;
                case ".slsf":
                    loadedShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                    break;
            }

            // Load operation usually raises DataChangeEvent - suppress this to improve performance
            var eventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
            // The flag is switched off before the null check, so the failure path below must
            // restore it as well.
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            // The short-circuit means that LoadFile is called only when a collection type was
            // chosen.
            if (loadedShapeCollection != null && loadedShapeCollection.LoadFile(shapeFilePath))
            {
                // An empty path and SetModified make the imported shape count as unsaved and not
                // tied to the imported file.
                loadedShapeCollection.MetaData.FilePath = string.Empty;
                loadedShapeCollection.PatternProject.SetModified();

                // Load all user templates
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(loadedShapeCollection);

                // Grading is tested first, then Kw; anything else, which here means an .slsf load,
                // goes to InitShape.
                if (loadedShapeCollection is IShapeCollectionGrading)
                {
                    InitShapeGrading(loadedShapeCollection, false);
                }
                else if (loadedShapeCollection is IShapeCollectionKw)
                {
                    InitShapeKw(loadedShapeCollection);
                }
                else
                {
                    InitShape(loadedShapeCollection);
                }
            }
            else
            {
                var taskDialog = new TaskDialog();
                taskDialog.Icon = TaskDialogStandardIcon.Error;
                taskDialog.Caption = TranslationManager.Translation[Strings.ResourceManager.Error].ToString();
                taskDialog.InstructionText = TranslationManager.Translation[Strings.ResourceManager.MainWindow_String_TextShapeLoadError].ToString();
                taskDialog.Text = FileReport.Errors.Any() ? FileReport.Errors.First().ToString() : string.Empty;
                taskDialog.Show();
                // Restored before the early return, so a failed import does not leave change
                // events off.
                ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;
                return false;
            }

            // Restored only after initialisation, so changes made by the Init methods raise no
            // change events.
            ApplicationConfiguration.IsDataChangeEventEnabled = eventEnabled;

            return true;
        }

        private async Task<string> DownloadFromServer(string filename)
        {
            var client = new HttpClient();
            if (filename.IndexOf("http", StringComparison.OrdinalIgnoreCase) == -1)
            {
                filename = "http:" + filename;
            }
            // Path.GetTempPath returns a path that ends with a separator, so plain concatenation
            // with the file-name part forms a valid path.
            var tempFilename = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(filename);
            try
            {
                var response = await client.GetByteArrayAsync(filename);

                await File.WriteAllBytesAsync(tempFilename, response);
            }
            catch
            {
                // On failure the caller gets the URL string back in place of a local file path.
                tempFilename = filename;
            }
            return tempFilename;
        }

        /// <summary>
        /// Loads the given theme unless InterProcessData supplies a non-empty theme id that matches
        /// one of Theme.SupportedThemes.Themes, in which case that theme is used instead.
        /// </summary>
        private void InitTheme(ThemeInfo theme)
        {
            Guid themeId = InterProcessData.GetCurrentThemeId();

            // Checking Any first makes sure that the First call below finds a match.
            if (themeId != Guid.Empty && Theme.SupportedThemes.Themes.Any(itm => itm.Id == themeId))
            {
                theme = Theme.SupportedThemes.Themes.First(itm => itm.Id == themeId);
            }

            // After loading, the legacy ribbon tab background brush resource is set to RGB(35, 35,
            // 37) when the current Actipro theme is dark, and to white otherwise.
            ThemeLoader.LoadTheme(theme);
            // update resources based on theme 
            Application.Current.Resources.Add(ActiproSoftware.Windows.Themes.AssetResourceKeys.LegacyRibbonTabControlBackgroundNormalBrushKey, ActiproSoftware.Windows.Themes.ThemeManager.IsDarkTheme(ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme) == true ? new SolidColorBrush(Color.FromRgb(35, 35, 37)) : new SolidColorBrush(Color.FromRgb(255, 255, 255)));
        }
    }
}
