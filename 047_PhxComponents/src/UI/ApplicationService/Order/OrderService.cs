/*
 * Handles order-level actions for a pattern project: creating, removing, duplicating and exporting
 * orders, and importing single patterns from pattern files into a target project. Each import
 * follows the same path. A file dialog is shown, the file is loaded by a loader picked from its
 * type, and load failures are read from the static FileReport. The result then passes template,
 * feature and fabric-type checks, a temporary project view model is built, the patterns to keep
 * are chosen, and each one is localized into the target collection before the temporary objects
 * are released. Collaborators are fetched from DependencyInjectionFactory on every call;
 * ITransactionManager and IInterProcessData (remembered folders) are the shared state the methods
 * touch.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Importers.M1Import;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;
using Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;
using static Phx.Components.Data.PatternData.FileReport;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.ApplicationService.Order
{
    /// <summary>
    /// Keeps no state of its own except the ApplicationService it was given; every other
    /// collaborator is resolved when it is needed.
    /// </summary>
    internal class OrderService : IOrderService
    {
        public OrderService(UI.ApplicationService.ApplicationService applicationService)
        {
            this.ApplicationService = applicationService;
        }

        /// <summary>
        /// Gives access to sibling services: RemoveOrder goes through its SinglePatternService and
        /// ExtractOrder through its TechnicService.
        /// </summary>
        public UI.ApplicationService.ApplicationService ApplicationService { get; }

        /// <summary>
        /// Adds a new order to the collection and names it from the translated column label plus
        /// the order count, with the transaction manager switched off so the creation and renaming
        /// are not recorded as transactions.
        /// </summary>
        public void CreateNewOrder(IPatternCollectionViewModel patternCollectionViewModel)
        {
            // Saves the current Disabled flag in ddd so the caller's setting is put back
            // afterwards instead of being forced to false.
            var ddd = DependencyInjectionFactory.GetInstance<ITransactionManager>().Disabled;
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Disabled = true;
            // The name uses OrderCollection.Count as read after CreateNewOrder returns; if the
            // collection holds 3 entries at that moment, the name is the translated
            // "RegionManagement_Column_Order" text followed by " 3".
            DependencyInjectionFactory
                .GetInstance<IOrderManagement>().CreateNewOrder(patternCollectionViewModel.PatternCollection).Name =
                $"{patternCollectionViewModel.Translation["RegionManagement_Column_Order"]} {patternCollectionViewModel.OrderCollection.Count}";
            // Restores the flag saved in ddd, so the transaction manager ends in the state it had
            // before the call.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Disabled = ddd;
        }

        /// <summary>
        /// Asks for confirmation and then deletes the order: first each of its single patterns
        /// through SinglePatternService, then the order data itself, and finally resets the
        /// transaction manager.
        /// </summary>
        public void RemoveOrder(IOrderDataViewModel orderToRemove)
        {
            // The prompt has three parts: the removal text, the cannot-be-undone notice, and a "-
            // " bullet with the order's display name.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(orderToRemove.Translation["Order_Remove_MessageText"].ToString());
            stringBuilder.AppendLine(orderToRemove.Translation["SinglePattern_Remove_ActionCannotBeUndone"].ToString());
            stringBuilder.Append("- ");
            stringBuilder.Append(orderToRemove.DisplayName);
            string messageBoxTitle = orderToRemove.Translation["Order_Remove_MessageTitle"].ToString();

            // Any answer other than Yes, including closing the box, leaves the order untouched.
            if (PhxMessageBox.Show(stringBuilder.ToString(), messageBoxTitle, MessageBoxButton.YesNo,
                    MessageBoxImage.Information) != MessageBoxResult.Yes)
            {
                return;
            }

            // ToList takes a snapshot, so the loop is not affected if removing a pattern changes
            // SinglePatternCollection while it runs.
            foreach (var singlePatternDataViewModel in orderToRemove.SinglePatternCollection.ToList())
            {
                // Null entries in the collection are skipped rather than passed to
                // RemoveSinglePattern.
                if (singlePatternDataViewModel is not null)
                {
                    this.ApplicationService.SinglePatternService.RemoveSinglePattern(singlePatternDataViewModel,
                        false);
                }
            }

            // The order data is removed only after its single patterns have been removed one by
            // one above.
            orderToRemove.PatternCollectionViewModel.PatternCollection.RemoveOrder(orderToRemove.OrderData);
            // Resets the transaction manager after the removal, which matches the cannot-be-undone
            // notice shown in the prompt.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
        }

        /// <summary>
        /// Builds a sequence from the order, asks for an output folder, exports the sequence there
        /// and opens Explorer on the result; it stops early if sequence creation fails or the
        /// dialog is cancelled.
        /// </summary>
        public void ExtractOrder(IOrderDataViewModel orderDataViewModel)
        {
            // A false result from CreateSequenceFromOrder is reported as missing resources, and
            // nothing is exported.
            if (!this.ApplicationService.TechnicService.CreateSequenceFromOrder(orderDataViewModel.OrderData))
            {
                string messageBoxText = orderDataViewModel.Translation["OrderTable_MsgBox_MissingResources"].ToString();
                string messageBoxCaption = orderDataViewModel.Translation["OrderTable_MsgBox_CreateOrderTitle"].ToString();

                PhxMessageBox.Show(messageBoxText: messageBoxText, caption: messageBoxCaption, button: MessageBoxButton.OK, image: MessageBoxImage.Error);
                return;
            }

            IFolderBrowserDialog folderBrowserDialog = DependencyInjectionFactory.GetInstance<IFolderBrowserDialog>();
            folderBrowserDialog.CanMultiSelect = false;
            // The dialog starts in the folder used for the last sequence export, as stored in
            // IInterProcessData.
            folderBrowserDialog.RootFolder = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastSequenceOutputFolder();
            folderBrowserDialog.Title = orderDataViewModel.Translation["SaveSintralSequenceDescription"].ToString();

            // The owner handle stays zero when there is no main window, and the dialog is then
            // shown without an owner.
            nint windowHandle = nint.Zero;
            var window = System.Windows.Application.Current.MainWindow;
            if (window is not null)
            {
                windowHandle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            }

            // Only Cancel aborts; every other exit state continues with SelectedFolder.
            if (folderBrowserDialog.ShowDialog(windowHandle) == Phx.Components.UI.BasicControls.Enums.DialogExitState.Cancel)
            {
                return;
            }

            // The chosen folder is stored as given by the dialog, before ExportSequence can adjust
            // the path.
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastSequenceOutputFolder(folderBrowserDialog.SelectedFolder);
            string folderBrowserSelectedFolder = folderBrowserDialog.SelectedFolder;
            // The folder is passed by ref, so ExportSequence may replace it, and the replaced
            // value is the one opened below.
            DependencyInjectionFactory.GetInstance<ISequenceManager>().ExportSequence(orderDataViewModel.OrderData, ref folderBrowserSelectedFolder);

            // Opens Explorer on the folder as returned from ExportSequence, which may differ from
            // the one the user picked.
            ProcessStarter.StartWindowsExplorer(folderBrowserSelectedFolder);
        }

        /// <summary>
        /// Duplicates the order's data through IOrderManagement, resets the transaction manager and
        /// returns the new order data to the caller.
        /// </summary>
        public IOrderData DuplicateOrder(IOrderDataViewModel orderDataViewModel)
        {
            IOrderData orderData = DependencyInjectionFactory.GetInstance<IOrderManagement>().DuplicateOrder(orderDataViewModel.OrderData);
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
            return orderData;
        }

        /// <summary>
        /// Imports one or more single patterns from a pattern file into the target project.
        /// isDesignImport only decides whether the .sdpf filter is offered; the variable is then
        /// reused as the load-success flag.
        /// </summary>
        public void ImportPatterns(IPatternProjectDataViewModel targetPatternProjectDataViewModel, bool isDesignImport = false)
        {
            // A null target ends the call before any dialog is shown.
            if (targetPatternProjectDataViewModel is null)
            {
                return;
            }

            // Single-file open dialog that requires the chosen file and its path to exist.
            CommonOpenFileDialog fileDialog = new CommonOpenFileDialog()
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false,
            };

            // The patterns directory is pinned at the top of the dialog's places only when it
            // exists on disk.
            if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
            {
                ShellContainer myPatternFolderToAdd = Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
                fileDialog.AddPlace(myPatternFolderToAdd, Microsoft.WindowsAPICodePack.Shell.FileDialogAddPlaceLocation.Top);
            }

            // Filters are added in order: .spf first, .sdpf only for design imports, then .spfm1
            // and .simx.
            fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowRecolorPatternTextPattern"].ToString(), ".spf"));

            if (isDesignImport)
            {
                fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["MainWindow_CommonSaveFileDialog_DesignPattern"].ToString(), ".sdpf"));
            }

            fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterM1pattern"].ToString(), ".spfm1"));
            fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterSimx"].ToString(), ".simx"));

            // Starts in the last import folder; if that is null or empty it falls back to the
            // general last directory.
            string directory = DependencyInjectionFactory.GetInstance<IInterProcessData>()
                    .GetLastDirectoryForImportPattern();
            if (string.IsNullOrEmpty(directory))
            {
                directory = DependencyInjectionFactory.GetInstance<IInterProcessData>()
                    .GetLastDirectory();
            }

            fileDialog.InitialDirectory = directory;
            // Only Cancel aborts here; an empty file name is checked separately below.
            if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string filePath = fileDialog.FileName;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Remembers the file's folder for the next import; a null directory name is stored as
            // an empty string.
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectoryForImportPattern(
                Path.GetDirectoryName(filePath) ?? string.Empty);

            // Set only on the .simx path, where it suppresses the machine-conversion notice
            // further down.
            bool isSimX = false;
            IPatternCollection loadedPattern;
            // The extension is lowercased before comparing, so "Pattern.SPFM1" takes this branch
            // too.
            if (Path.GetExtension(filePath).ToLower() == ".spfm1")
            {
                ImportResult importResult = DependencyInjectionFactory
                    .GetInstance<IImportSPF>()
                    .ImportPattern(filePath);

                // Any result other than Success ends the import, with either the task dialog or
                // the version message.
                if (importResult.ResultKind != ImportResultKind.Success)
                {
                    TaskDialog taskDialog = new TaskDialog()
                    {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextM1plusImportFault"].ToString(),
                        Text = importResult.ResultKind.ToString(),
                    };

                    // Exception details are attached to the dialog only when the importer reports
                    // that it caught an exception.
                    if (importResult.ResultKind == ImportResultKind.ExceptionThrown)
                    {
                        taskDialog.DetailsExpandedLabel = "Exception Info";
                        taskDialog.DetailsExpandedText = importResult.Exception.ToString();
                    }

                    // Both unsupported-version kinds show a plain message box and return without
                    // showing the task dialog built above.
                    if (importResult.ResultKind == ImportResultKind.VersionUnsupported ||
                        importResult.ResultKind == ImportResultKind.CryptedVersionUnsupported)
                    {
                        PhxMessageBox.Show(TranslationManager.Translation["FileIO_ErrorMsgBox_VersionUnsupported"].ToString());
                        return;
                    }

                    taskDialog.Show();
                    return;
                }

                // A successful .spfm1 import sets the flag to true, so it skips the load-error
                // branch below.
                loadedPattern = importResult.PatternCollection;
                isDesignImport = true;
            }
            else if (Path.GetExtension(filePath).ToLower() == ".sdpf")
            {
                // Design files are loaded into a fresh IPatternCollectionDesign, and LoadFile's
                // result becomes the success flag.
                loadedPattern = DependencyInjectionFactory.GetInstance<IPatternCollectionDesign>();
                isDesignImport = loadedPattern.LoadFile(filePath);
            }
            else if (Path.GetExtension(filePath).ToLower() == ".simx")
            {
                // Import options passed to ImportSimX for this file type.
                var optionlist = new List<Business.Importers.ImportOptionEnum>()
                {
                    Business.Importers.ImportOptionEnum.Cycle,
                    Business.Importers.ImportOptionEnum.Racking,
                    Business.Importers.ImportOptionEnum.Remove,
                    Business.Importers.ImportOptionEnum.Form,
                    Business.Importers.ImportOptionEnum.Optimize,
                    Business.Importers.ImportOptionEnum.Group,
                };

                // A null result is treated as a failed import.
                IPatternCollection? importResult = DependencyInjectionFactory.GetInstance<Business.Importers.ISintralCheckImport>().ImportSimX(filePath, optionlist, null);
                if (importResult is null)
                {
                    // On failure an empty collection is still assigned so loadedPattern is set,
                    // and the false flag sends control into the error branch, which reads
                    // FileReport.
                    loadedPattern = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                    isDesignImport = false;
                }
                else
                {
                    loadedPattern = importResult;
                    isDesignImport = true;
                }

                isSimX = true;
            }
            else
            {
                // Every other extension, including .spf, goes through the plain IPatternCollection
                // loader.
                loadedPattern = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                isDesignImport = loadedPattern.LoadFile(filePath);
            }

            // Reached only when the chosen loader reported failure; the messages are built from
            // the shared FileReport.Errors list.
            if (!isDesignImport)
            {
                // An error saying the file needs a newer release takes priority and is shown with
                // its text and the file path.
                ErrorItem loadErrorItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError.Equals(ErrorType.OnlyForNewerRelease));
                if (loadErrorItem is not null)
                {
                    TaskDialog taskDialog = new TaskDialog()
                    {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                        Text = string.Format(TranslationManager.Translation["Loading_Version_Error"]
                            .ToString(), loadErrorItem.Text, filePath),
                    };
                    taskDialog.Show();
                    return;
                }

                // Without any recorded error the dialog still appears, with empty text.
                string errorLoadExceptionMsg = string.Empty;

                ErrorItem loadErrorFirstItem = FileReport.Errors.FirstOrDefault();
                ErrorType? loadErrorTypeFirstItem = loadErrorFirstItem?.TypeOfError;
                if (loadErrorTypeFirstItem is not null)
                {
                    // The key is built from the first error's type name, so an error of type X
                    // looks up "FileIO_ErrorMsgBox_X", and the error's own text is appended in
                    // parentheses on a new line.
                    errorLoadExceptionMsg = TranslationManager.Translation[$"FileIO_ErrorMsgBox_{loadErrorTypeFirstItem.ToString()}"]
                        .ToString() + "\n(" + FileReport.Errors.FirstOrDefault()?.Text + ")";
                }

                TaskDialog errorTaskDialog = new TaskDialog()
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                    Text = errorLoadExceptionMsg,
                };
                errorTaskDialog.Show();
                return;
            }

            // Templates are loaded into the collection before the feature and fabric checks run on
            // it.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(loadedPattern);

            // From here on every early return calls Cleanup on the loaded collection.
            if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(loadedPattern))
            {
                PhxMessageBox.Show(
                    TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"]
                        .ToString(),
                    TranslationManager.Translation["Error"].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            // Patterns can only be imported into a project of the same fabric type.
            if (loadedPattern.PatternProject.FabricType != targetPatternProjectDataViewModel.PatternProjectData.FabricType)
            {
                System.Windows.MessageBox.Show(TranslationManager.Translation["InvalidFabricTypeForLoading"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            // Builds a view model over the loaded project so its machine data can be read and the
            // selection dialog can display it; it is removed from the factory at the end.
            IPatternProjectDataViewModel temporaryPatternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(loadedPattern.PatternProject);

            // Erkennung der Maschinenkonvertierung
            int m1MachineType = targetPatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.DalranixMcId;
            // The two machine ids are compared; when they differ, and the file is not .simx, the
            // user is only told about the conversion and the import carries on.
            int m1PatternTackMachineType = temporaryPatternProjectViewModel.PatternCollectionViewModel.MachineDataViewModel.DalranixMcId;
            if (m1MachineType != m1PatternTackMachineType && !isSimX)
            {
                string targetName = targetPatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.TypeName;
                int targetDkNo = targetPatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.DkNo;
                // Source and target are both shown as "(name) (number)", e.g. "(TypeA) (12)".
                string target = $"({targetName}) ({targetDkNo})";

                string sourceName = temporaryPatternProjectViewModel.PatternCollectionViewModel.MachineDataViewModel.TypeName;
                int sourceDkNo = temporaryPatternProjectViewModel.PatternCollectionViewModel.MachineDataViewModel.DkNo;
                string source = $"({sourceName}) ({sourceDkNo})";

                PhxMessageBox.Show($"{string.Format(TranslationManager.Translation["PatternImport_MachineConverted"].ToString(), source, target)}", TranslationManager.Translation["MainWindow_ChangeMachineWithPatternImport_MessageBox_Caption"].ToString());
            }

            // Holds the single patterns that will be localized into the target.
            var singlePatternsToAdd = new List<ISinglePatternData>();
            // The count is taken across all orders in the file, so two orders with one pattern
            // each also open the selection dialog.
            if (loadedPattern.Orders.SelectMany(order => order.SinglePatterns).ToList().Count > 1)
            {
                ISinglePatternSelectionDialog singlePatternSelectionDialog =
                    DependencyInjectionFactory.GetInstance<ISinglePatternSelectionDialog>();
                string title =
                    TranslationManager.Translation["ImportSinglePatternDialog_Title"].ToString();

                singlePatternSelectionDialog.Init(temporaryPatternProjectViewModel, title, pv =>
                    true /* targetPatternProjectDataViewModel.ProjectKind != PatternProjectKind.DesignPattern: other version, no such member here */ ||
                    !pv.DesignState.HasAnyRasterFormData());
                // The dialog is modal, owned by the main window, and its result is read right
                // after it closes.
                singlePatternSelectionDialog.DoModal(System.Windows.Application.Current.MainWindow, false);

                // Only OK with at least one selected pattern continues; the selection's underlying
                // SinglePattern data is collected.
                if (singlePatternSelectionDialog.ExitState == Phx.Components.UI.BasicControls.Enums.DialogExitState.OK &&
                    singlePatternSelectionDialog.SelectedSinglePatternDataViewModels.Count > 0)
                {
                    foreach (ISinglePatternDataViewModel singlePatternDataViewModel in singlePatternSelectionDialog
                                 .SelectedSinglePatternDataViewModels)
                    {
                        singlePatternsToAdd.Add(singlePatternDataViewModel.SinglePattern);
                    }
                }
                else
                {
                    // Cancelling, or confirming with nothing selected, discards the loaded
                    // collection and imports nothing.
                    loadedPattern.Cleanup();
                    return;
                }
            }
            else
            {
                // With one pattern or fewer, the first pattern of the first order is taken, which
                // requires that order to exist and to hold at least one pattern.
                ISinglePatternData singlePatternData =
                    loadedPattern.Orders.First().SinglePatterns.First();
                if (false /* targetPatternProjectDataViewModel.ProjectKind == PatternProjectKind.DesignPattern: other version, no such member here */ &&
                    singlePatternData.DesignState.HasAnyRasterFormData())
                {
                    PhxMessageBox.Show(TranslationManager.Translation["MainWindow_ExportPatternToDesignPattern_NoRasterFrom"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    loadedPattern.Cleanup();
                    return;
                }

                singlePatternsToAdd.Add(singlePatternData);
            }

            // Each chosen pattern is localized into the target project's pattern collection, in
            // the order it was collected.
            foreach (ISinglePatternData singlePatternData in singlePatternsToAdd)
            {
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeSinglePattern(
                    singlePatternData,
                    targetPatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection);
            }

            // The temporary view model is removed from the factory before the loaded collection is
            // cleaned up.
            Factory.RemoveViewModel(temporaryPatternProjectViewModel);
            loadedPattern.Cleanup();
        }

        /// <summary>
        /// Imports the first single pattern of a Jacquard file into the target project, with the
        /// same load-error, template, feature and fabric checks as ImportPatterns but without a
        /// selection dialog or machine-conversion notice.
        /// </summary>
        public void ImportMcJacquard(IPatternProjectDataViewModel targetPatternProjectDataViewModel)
        {
            if (targetPatternProjectDataViewModel is null)
            {
                return;
            }

            CommonOpenFileDialog fileDialog = new CommonOpenFileDialog()
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false,
            };

            if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
            {
                ShellContainer myPatternFolderToAdd = Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
                fileDialog.AddPlace(myPatternFolderToAdd, Microsoft.WindowsAPICodePack.Shell.FileDialogAddPlaceLocation.Top);
            }

            // The .jac filter is added only when IInterProcessData reports that McJacquard mode is
            // in use.
            if (DependencyInjectionFactory.GetInstance<IInterProcessData>().GetUseMcJacquardMode() && true /* targetPatternProjectDataViewModel.ProjectKind != PatternProjectKind.DesignPattern: other version, no such member here */)
            {
                fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["Dialogs_FileOpenDialog_FileDialogFilterJacquard"].ToString(), ".jac"));
            }

            // Shares the remembered import folder with ImportPatterns, falling back to the general
            // last directory when it is empty.
            string directory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectoryForImportPattern();
            if (string.IsNullOrEmpty(directory))
            {
                directory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectory();
            }

            fileDialog.InitialDirectory = directory;
            if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string filePath = fileDialog.FileName;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectoryForImportPattern(
                Path.GetDirectoryName(filePath) ?? string.Empty);

            // ImportJacToPattern signals failure with null, and the error details then come from
            // FileReport as in ImportPatterns.
            IPatternCollection? loadedPattern = DependencyInjectionFactory.GetInstance<IJacImportExport>().ImportJacToPattern(filePath);

            if (loadedPattern is null)
            {
                ErrorItem loadErrorItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError.Equals(ErrorType.OnlyForNewerRelease));
                if (loadErrorItem is not null)
                {
                    TaskDialog taskDialog = new TaskDialog()
                    {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                        Text = string.Format(TranslationManager.Translation["Loading_Version_Error"]
                            .ToString(), loadErrorItem.Text, filePath),
                    };
                    taskDialog.Show();
                    return;
                }

                string errorLoadExceptionMsg = string.Empty;

                ErrorItem loadErrorFirstItem = FileReport.Errors.FirstOrDefault();
                ErrorType? loadErrorTypeFirstItem = loadErrorFirstItem?.TypeOfError;
                if (loadErrorTypeFirstItem is not null)
                {
                    errorLoadExceptionMsg = TranslationManager.Translation[$"FileIO_ErrorMsgBox_{loadErrorTypeFirstItem.ToString()}"]
                        .ToString() + "\n(" + FileReport.Errors.FirstOrDefault()?.Text + ")";
                }

                TaskDialog errorTaskDialog = new TaskDialog()
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                    Text = errorLoadExceptionMsg,
                };
                errorTaskDialog.Show();
                return;
            }

            // Same order as ImportPatterns: templates, then the feature check, then the
            // fabric-type check, each failure calling Cleanup.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(loadedPattern);

            if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(loadedPattern))
            {
                PhxMessageBox.Show(
                    TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"]
                        .ToString(),
                    TranslationManager.Translation["Error"].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            if (loadedPattern.PatternProject.FabricType != targetPatternProjectDataViewModel.PatternProjectData.FabricType)
            {
                System.Windows.MessageBox.Show(TranslationManager.Translation["InvalidFabricTypeForLoading"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            // Built and removed just as in ImportPatterns; nothing in between reads it in this
            // method.
            IPatternProjectDataViewModel temporaryPatternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(loadedPattern.PatternProject);

            var singlePatternsToAdd = new List<ISinglePatternData>();
            // Only the first pattern of the first order is imported, so the file must hold at
            // least one order with one pattern.
            ISinglePatternData singlePatternData =
                loadedPattern.Orders.First().SinglePatterns.First();
            if (false /* targetPatternProjectDataViewModel.ProjectKind == PatternProjectKind.DesignPattern: other version, no such member here */ &&
                singlePatternData.DesignState.HasAnyRasterFormData())
            {
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_ExportPatternToDesignPattern_NoRasterFrom"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            singlePatternsToAdd.Add(singlePatternData);

            // The list holds exactly one pattern here, which is localized into the target
            // collection.
            foreach (ISinglePatternData singlePatternDatatoAdd in singlePatternsToAdd)
            {
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeSinglePattern(
                    singlePatternDatatoAdd,
                    targetPatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection);
            }

            // Releases the temporary view model first, then the loaded collection.
            Factory.RemoveViewModel(temporaryPatternProjectViewModel);
            loadedPattern.Cleanup();
        }

        /// <summary>
        /// Imports single patterns from a .spfm-kw file into the target project by the same flow as
        /// ImportPatterns, with a selection dialog when the file holds more than one pattern.
        /// </summary>
        public void ImportKwPatterns(IPatternProjectDataViewModel targetPatternProjectDataViewModel)
        {
            if (targetPatternProjectDataViewModel is null)
            {
                return;
            }

            CommonOpenFileDialog fileDialog = new CommonOpenFileDialog()
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false,
            };

            if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
            {
                ShellContainer myPatternFolderToAdd = Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
                fileDialog.AddPlace(myPatternFolderToAdd, Microsoft.WindowsAPICodePack.Shell.FileDialogAddPlaceLocation.Top);
            }

            fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["ExplorerExtension_Title_PatternKw"].ToString(), ".spfkw"));
            // Unlike the other imports, this one reads and writes the general last directory, not
            // the import-pattern folder.
            fileDialog.InitialDirectory = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectory();

            if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string filePath = fileDialog.FileName;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Remembers the folder as the general last directory; a null directory name is stored
            // as an empty string.
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectory(
                Path.GetDirectoryName(filePath) ?? string.Empty);

            // A fresh IPatternCollectionKw loads the file, and a false result leads into the
            // FileReport error handling.
            IPatternCollectionKw loadedPattern = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
            if (!loadedPattern.LoadFile(filePath))
            {
                ErrorItem loadErrorItem = FileReport.Errors.FirstOrDefault(err => err.TypeOfError.Equals(ErrorType.OnlyForNewerRelease));
                if (loadErrorItem is not null)
                {
                    TaskDialog taskDialog = new TaskDialog()
                    {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                        Text = string.Format(TranslationManager.Translation["Loading_Version_Error"]
                            .ToString(), loadErrorItem.Text, filePath),
                    };
                    taskDialog.Show();
                    return;
                }

                string errorLoadExceptionMsg = string.Empty;

                ErrorItem loadErrorFirstItem = FileReport.Errors.FirstOrDefault();
                ErrorType? loadErrorTypeFirstItem = loadErrorFirstItem?.TypeOfError;
                if (loadErrorTypeFirstItem is not null)
                {
                    errorLoadExceptionMsg = TranslationManager.Translation[$"FileIO_ErrorMsgBox_{loadErrorTypeFirstItem.ToString()}"]
                        .ToString() + "\n(" + FileReport.Errors.FirstOrDefault()?.Text + ")";
                }

                TaskDialog errorTaskDialog = new TaskDialog()
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextPatternLoadError"].ToString(),
                    Text = errorLoadExceptionMsg,
                };
                errorTaskDialog.Show();
                return;
            }

            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(loadedPattern);

            if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(loadedPattern))
            {
                PhxMessageBox.Show(
                    TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"]
                        .ToString(),
                    TranslationManager.Translation["Error"].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            if (loadedPattern.PatternProject.FabricType != targetPatternProjectDataViewModel.PatternProjectData.FabricType)
            {
                System.Windows.MessageBox.Show(TranslationManager.Translation["InvalidFabricTypeForLoading"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                loadedPattern.Cleanup();
                return;
            }

            IPatternProjectDataViewModel temporaryPatternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(loadedPattern.PatternProject);

            var singlePatternsToAdd = new List<ISinglePatternData>();

            // Count is taken over the patterns of all orders, so more than one pattern anywhere in
            // the file opens the selection dialog.
            if (loadedPattern.Orders.SelectMany(order => order.SinglePatterns).Count() > 1)
            {
                ISinglePatternSelectionDialog singlePatternSelectionDialog =
                    DependencyInjectionFactory.GetInstance<ISinglePatternSelectionDialog>();
                string title =
                    TranslationManager.Translation["ImportSinglePatternDialog_Title"].ToString();

                // The predicate returns true for every pattern, so each one in the file can be
                // selected.
                singlePatternSelectionDialog.Init(temporaryPatternProjectViewModel, title, _ => true);
                singlePatternSelectionDialog.DoModal(System.Windows.Application.Current.MainWindow, false);

                if (singlePatternSelectionDialog.ExitState == Phx.Components.UI.BasicControls.Enums.DialogExitState.OK &&
                    singlePatternSelectionDialog.SelectedSinglePatternDataViewModels.Count > 0)
                {
                    foreach (ISinglePatternDataViewModel singlePatternDataViewModel in singlePatternSelectionDialog
                                 .SelectedSinglePatternDataViewModels)
                    {
                        singlePatternsToAdd.Add(singlePatternDataViewModel.SinglePattern);
                    }
                }
                else
                {
                    // Cancelling or selecting nothing releases the loaded collection and imports
                    // nothing.
                    loadedPattern.Cleanup();
                    return;
                }
            }
            else
            {
                // One pattern or fewer: the first pattern of the first order is taken, which
                // requires that order to exist and hold a pattern.
                singlePatternsToAdd.Add(
                    loadedPattern.Orders.First().SinglePatterns.First());
            }

            // Each kept pattern is localized into the target collection in turn.
            foreach (ISinglePatternData singlePatternData in singlePatternsToAdd)
            {
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeSinglePattern(
                    singlePatternData,
                    targetPatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection);
            }

            // The temporary view model is removed before the loaded collection is cleaned up, as
            // in the other imports.
            Factory.RemoveViewModel(temporaryPatternProjectViewModel);
            loadedPattern.Cleanup();
        }
    }
}
