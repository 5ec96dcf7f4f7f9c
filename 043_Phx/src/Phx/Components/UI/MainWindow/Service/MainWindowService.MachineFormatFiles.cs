/*
 * Opens pattern files of several machine formats in the main window service and turns a closed
 * design-to-pattern dialog into a new pattern. Each loader resolves its services from
 * DependencyInjectionFactory, builds or imports an IPatternCollection, and hands the pattern
 * project to InitPattern. After that it writes OriginalFilePath with data-change events switched
 * off and then restores their previous state. While no real main window exists, a temporary Window
 * is set as Application.Current.MainWindow, either as a local blocker or through the
 * temporaryWindowToHoldLifeCycle field. CheckSystem separately reads a graphics-driver registry
 * value and may warn the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Importers.M1Import;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.UI.Base.Events;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.MachineParameters.Group;
using Phx.Components.UI.Dialogs.MachineParameters.Single;
using Phx.Components.UI.MccDlg.Controls;
using Phx.Components.Vision.Controller;
using Phx.Components.ViewModelFactory;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableCollection.TableItem;
using Phx.DataInterface.CSharp;
using Phx.Translation;
using Phx.Components.UI.ShapeEditors;
using Key = System.Windows.Input.Key;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.CalculatorPad;
using Phx.Components.UI.Dialogs.MccData.TOC;
using Phx.Components.UI.YcDbgView;
using Phx.Components.UI.YcDbgView.YcDbgViewData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.Dialogs.Tension;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Pattern.MachineSelection;
using Phx.Components.Data.PatternData.Knitting;
using System.Windows.Interop;
using Phx.Components.UI.Dialogs.Pattern.DesignToPattern;
using Phx.Components.UI.CompactCreate;
using Phx.Components.UI.CompactCreate.Factory.YC;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.UI.Dialogs.Pattern.ImportStateSelection;
using Phx.Components.UI.PatternLimitation;
using Phx.Components.UI.MccDlg.Stepper;
using Phx.Components.Business.ManualKnitting;
using Phx.Components.Infrastructure.ViewModel;
using Phx.Components.UI.Import;
using static Phx.Components.Data.PatternData.FileReport;

namespace Phx.Components.UI.MainWindow.Service
{
    public partial class MainWindowService : IMainWindowService, ICleanup
    {
        #region Events handling

        #region MCC

        /// <summary>
        /// On OK, builds a fresh pattern collection from the dialog's machine data, templates,
        /// settings, localized single patterns and yarn elements, then opens it and closes the
        /// window that was main until now. On any other exit state the application shuts down.
        /// </summary>
        private void OnDesignToPatternDialogClosed(object sender, EventArgs eventArgs)
        {
            // The sender must be an IDesignToPatternDialog; any other sender makes this cast throw
            // InvalidCastException.
            IDesignToPatternDialog dialog = (IDesignToPatternDialog)sender;
            if (dialog.ExitState == DialogExitState.OK)
            {
                IPatternCollection patternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                // Machine data is set from the dialog first, so the empty import pattern and the
                // templates are created on a collection that already carries it.
                patternCollection.MachineData.Init(dialog.MachineData);

                patternCollection.CreateEmptyImportPattern();
                if (true /* other version: CreateEmptyImportPattern() reported success; here it returns nothing */)
                {
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternCollection);

                    patternCollection.PatternConfiguration.CombUsage = dialog.CombUsage;
                    patternCollection.IsWorkingWithOrders = false;
                    // Groups and the description come from the dialog's own pattern collection,
                    // while working with orders is switched off whatever the dialog holds.
                    patternCollection.IsWorkingWithGroups = dialog.PatternCollection.IsWorkingWithGroups;
                    patternCollection.MetaData.Description = dialog.PatternCollection.MetaData.Description;
                    patternCollection.MetaData.Name = dialog.ProjectName;

                    ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

                    // Each single pattern of the dialog is localized into the new collection. Then
                    // the yarn elements of the dialog's collection are mapped onto those of the
                    // new collection.
                    foreach (ISinglePatternData singlePattern in dialog.SinglePatterns)
                        localizer.LocalizeSinglePattern(singlePattern, patternCollection);

                    localizer.LocalizeYarnElements(dialog.PatternCollection.PatternProject.YarnElementCollection, patternCollection.PatternProject.YarnElementCollection);

                    // UsePickupAfterPressOff is not copied but derived: it is true exactly when
                    // the dialog's pickup-after-press-off module is not empty. The module itself
                    // is passed along as well.
                    var combAndClampData = new SinglePatternCreatingInfo
                    {
                        CombUsage = dialog.CombUsage,

                        UseClamp = dialog.CombAndClampData.UseClamp,
                        UsePickupAfterPressOff = !dialog.CombAndClampData.PickupAfterPressOffModule.IsEmpty,

                        PickupAfterPressOffKnittingElement = dialog.CombAndClampData.PickupAfterPressOffModule,
                        IsCombThreadModule = dialog.CombAndClampData.IsCombthreadModule,
                        IsClampingAtCastOff = dialog.CombAndClampData.IsClampingAtCastOff
                    };
                    // Passed by ref, so InsertCombAndClampData may change the caller's
                    // combAndClampData while it inserts the comb and clamp data into the project.
                    DependencyInjectionFactory.GetInstance<IOrderManagement>().InsertCombAndClampData(patternCollection.PatternProject, ref combAndClampData);

                    // The main window is captured before InitPattern runs, so the window closed
                    // below is the one that was open before the new pattern was initialized.
                    Window w = Application.Current.MainWindow;
                    InitPattern(patternCollection.PatternProject);

                    dialog.Closed -= OnShapeToPatternDialogClosed; // disconnect event which frees all resources, but dialog isn't visible now, the pattern is already open
                    dialog.Cleanup();                              // releases all resources
                    w?.Close();                                    // close main window, dog and editor must be recreated in pattern context
                }
            }
            else
                Application.Current.Shutdown();
        }

        /// <summary>
        /// öffnet die jacquard datei, lädt sie
        /// </summary>
        /// <param name="filename"> mc jacquard datei</param>
        /// <returns></returns>
        private bool OpenJacquardFile(string filename)
        {
            // A null result means the import failed. Nothing is initialized and false is returned.
            IMcJacquardPatternElementData jacquardData = DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ImportMcJacToPatternElement(filename);
            if (jacquardData == null)
                return false;

            InitPatternElementForMcJacquard(jacquardData);

            return true;
        }

        /// <summary>
        /// Imports an M1plus MDV file through events. The importer may ask for a state through
        /// MdvStateRequest. On a successful Completed, the importer's temporary SPF file is opened
        /// through OpenM1PlusPatternFile; any other result is shown in an error task dialog.
        /// </summary>
        private bool OpenM1PlusMdvFile(string filename)
        {
            var blocker = new Window(); // to block main window creation during import, which isn't initialised (and has no MccData) at this time
            // The Completed handler captures success. The method returns whatever value it holds
            // when ImportMdv returns, so it is true only if Completed already ran with Success and
            // the SPF file opened.
            bool success = false;
            IImportMDV importer = DependencyInjectionFactory.GetInstance<IImportMDV>();
            importer.MdvStateRequest += (instanced, request) =>
                                        {
                                            // The modal state-selection dialog is prefilled with
                                            // all states and the current selection. Cancel sets
                                            // request.SelectedState to null, any other exit passes
                                            // back the user's choice, and the dialog is cleaned up
                                            // afterwards.
                                            IImportStateSelectionDialog stateSelection = DependencyInjectionFactory.GetInstance<IImportStateSelectionDialog>();
                                            stateSelection.States = request.AllStates;
                                            stateSelection.SelectedState = request.SelectedState;
                                            stateSelection.ShowInTaskbar = true;
                                            stateSelection.DoModal(null, false);
                                            request.SelectedState = stateSelection.ExitState == DialogExitState.Cancel ? null : stateSelection.SelectedState;
                                            stateSelection.Cleanup();
                                        };

            importer.Completed += (instance, impres) =>
                                  {
                                      if (impres.ResultKind == ImportResultKind.Success)
                                      {
                                          success = OpenM1PlusPatternFile(importer.TemporarySPFM1File);
                                          if (success)
                                          {
                                              // damit die Pfade nicht aktualisiert werden
                                              var patProject = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel;
                                              // The previous flag value is saved and restored
                                              // rather than forced back on, so a caller that had
                                              // data-change events disabled keeps them disabled.
                                              bool isChangeFlagEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                                              ApplicationConfiguration.IsDataChangeEventEnabled = false;
                                              // The MDV path goes onto the view model's metadata.
                                              // OpenM1PlusPatternFile had stored the temporary SPF
                                              // path on the collection's metadata.
                                              patProject.PatternCollectionViewModel.PatternCollectionMetaDataViewModel.OriginalFilePath = filename;
                                              ApplicationConfiguration.IsDataChangeEventEnabled = isChangeFlagEnabled;
                                          }
                                      }
                                      else
                                      {
                                          // The result kind becomes the dialog text. For
                                          // ExceptionThrown the full exception is added as
                                          // expandable details.
                                          var td = new TaskDialog
                                                   {
                                                       Icon = TaskDialogStandardIcon.Error,
                                                       Caption = TranslationManager.Translation["Error"].ToString(),
                                                       InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextM1plusImportFault"].ToString(),
                                                       Text = impres.ResultKind.ToString()
                                                   };
                                          if (impres.ResultKind == ImportResultKind.ExceptionThrown)
                                          {
                                              td.DetailsExpandedLabel = @"Exception Info";
                                              td.DetailsExpandedText = impres.Exception.ToString();
                                          }

                                          td.Show();
                                      }

                                      // The blocker is closed on every completion, successful or
                                      // not. Setting importer to null drops the reference the
                                      // handlers captured.
                                      blocker.Close();
                                      importer = null;
                                  };
            // The blocker becomes the application's main window before ImportMdv starts, so it is
            // the window the Completed handler closes.
            Application.Current.MainWindow = blocker;
            importer.ImportMdv(filename);
            return success;
        }

        /// <summary>
        /// prüft, ob hardwarebeschleunigung aktiviert ist,
        /// wenn nein, erscheint eine Fehlermeldung, die man ausschalten kann
        /// </summary>

        private void CheckSystem()
        {
            // Only this key under HKEY_LOCAL_MACHINE is read. If the key cannot be opened, the
            // method does nothing.
            const string registrypathWindows10 = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers";
            var regKeyWindows10 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registrypathWindows10);
            if (regKeyWindows10 != null)
            {
                object hwSchMode = regKeyWindows10.GetValue(@"HwSchMode");

                string caption = TranslationManager.Translation["EvidenceOutputMessage_Title_HwAccelerationNotEnabled"].ToString();
                string message = TranslationManager.Translation["EvidenceOutputMessage_Message_HwAccelerationNotEnabled"].ToString();
                // A warning appears only for an int value of 1. A missing value, a non-int value
                // or any other number shows nothing.
                if (hwSchMode != null && hwSchMode is int)
                {
                    int HwSchMode = (int)hwSchMode;
                    // 1 Hardwarebeschleunigung ist nicht eingeschaltet
                    if (HwSchMode == 1)
                    {
                        // The named entry identifies this message, which is how a user's choice to
                        // suppress it is matched.
                        PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.SystemCheck_HwAccelerationNotEnabled, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// öffnet die spm datei, lädt sie
        /// </summary>
        /// <param name="filename"> m1+ und presse datei</param>
        /// <returns></returns>
        private bool OpenM1PlusPatternFile(string filename)
        {
            // The SPF importer returns a result holding a kind, an exception for ExceptionThrown,
            // and the imported collection on success.
            ImportResult result = DependencyInjectionFactory.GetInstance<IImportSPF>().ImportPattern(filename);
            // Every non-success result returns false before any pattern is initialized.
            if (result.ResultKind != ImportResultKind.Success) // other version: && != ImportResultKind.EmptyById && != ImportResultKind.Conversion40 (no such results here)
            {
                var td = new TaskDialog
                {
                    Icon = TaskDialogStandardIcon.Error,
                    Caption = TranslationManager.Translation["Error"].ToString(),
                    InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextM1plusImportFault"].ToString(),
                    Text = result.ResultKind.ToString()
                };
                if (result.ResultKind == ImportResultKind.ExceptionThrown)
                {
                    td.DetailsExpandedLabel = @"Exception Info";
                    td.DetailsExpandedText = result.Exception.ToString();
                }

                // For VersionUnsupported, a plain message box replaces the prepared task dialog,
                // which is then never shown.
                if (result.ResultKind == ImportResultKind.VersionUnsupported /* other version: || result.ResultKind == ImportResultKind.OlderFileVersion (no such result here) */)
                {
                    PhxMessageBox.Show(TranslationManager.Translation["FileIO_ErrorMsgBox_VersionUnsupported"].ToString());
                    return false;
                }

                td.Show();

                return false;
            }

            if (false /* other version: result.ResultKind == ImportResultKind.EmptyById (no such result here) */)
                return false;

            // Runs only after a successful import. If the collection needs features that are not
            // available, it is cleaned up and false returned, so no pattern is opened.
            if (!DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(result.PatternCollection))
            {
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                result.PatternCollection.Cleanup();
                return false;
            }

            if (true /* other version: result.ResultKind != ImportResultKind.Conversion40 (no such result here) */)
            {
                // The imported project becomes the open pattern before its OriginalFilePath is
                // set.
                InitPattern(result.PatternCollection.PatternProject);
            }
            else
            {
                InitKwPattern(result.PatternCollection.PatternProject);
            }

            // dont execute the backup before the next two lines
            bool isChangeFlagEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
            // As in the MDV path, the earlier state of data-change events is restored after the
            // path is written.
            ApplicationConfiguration.IsDataChangeEventEnabled = false;
            result.PatternCollection.MetaData.OriginalFilePath = filename;
            ApplicationConfiguration.IsDataChangeEventEnabled = isChangeFlagEnabled;

            return true;
        }

        /// <summary> Opens Sintral layout backup *.simx and creates a new pattern from it </summary>
        /// <returns>True when the new pattern was created successfully</returns>
        private bool OpenSintralCheckFileSimX(string filename)
        {
            // Creates a new pattern sized from the SimX metadata, lets the user pick a machine,
            // creates the first order and imports the SimX content into its single pattern.
            ISintralCheckImport sintralCheckImport = DependencyInjectionFactory.GetInstance<ISintralCheckImport>();
            int nrOfRows = 0, nrOfNeedles = 0;

            // Metadata is read before anything is created. A failed read or a zero count returns
            // false early; for example, 0 rows and 120 needles stops here.
            if (!sintralCheckImport.GetSimXMetaData(filename, ref nrOfRows, ref nrOfNeedles))
                return false;

            if (nrOfRows == 0 || nrOfNeedles == 0)
                return false;

            IPatternCollection patColl = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            if (patColl == null)
                throw StandardExceptions.ContractFailure<IPatternCollection>();

            // The name is the file name without extension, so "sock.simx" gives "sock"; the full
            // path becomes FilePath.
            patColl.MetaData.Name = Path.GetFileNameWithoutExtension(filename);
            patColl.MetaData.FilePath = filename;

            //set defaults
            patColl.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0.0d, true);

            // The project view model is created before machine selection because the dialog is
            // initialized with it.
            var patProj = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patColl.PatternProject);

            // we will need application.mainwindow != null so we use temporary window to hold application lifecycle as long as we wait for the opening of the machine selection dialog
            temporaryWindowToHoldLifeCycle = new Window();
            Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;

            var initialMachineData = DependencyInjectionFactory.GetInstance<IMachineData>();
            // A separate machine data instance with the same defaults as the collection's machine
            // data serves as the dialog's starting selection.
            initialMachineData.Init(255, 8, 8, SetupType.Setup2, false, 0.0d, true);
            IMachineSelectionDialog machineSelectionDlg = DependencyInjectionFactory.GetInstance<IMachineSelectionDialog>();
            machineSelectionDlg.Init(patProj, initialMachineData, true);
            machineSelectionDlg.DoModal(null, false);
            // Cancel or any exit other than OK returns false before the collection's machine data
            // is changed.
            if (machineSelectionDlg.ExitState != DialogExitState.OK)
                return false;

            IMachineData machineData = patColl.MachineData;
            // The machine chosen in the dialog is copied into the collection's existing machine
            // data object.
            machineData.SetMachineData(machineSelectionDlg.MachineData);


            IOrderManagement orderMng = DependencyInjectionFactory.GetInstance<IOrderManagement>();

            // Comb usage follows the selected machine: Comb if its comb attribute is available,
            // otherwise None. The clamp is used only where the machine allows clamping.
            var singlePatternCreatingInfo = new SinglePatternCreatingInfo
                                            {
                                                CombUsage = machineData.Attrib.Comb.IsAvailable ? CombUsage.Comb : CombUsage.None,
                                                UseClamp = machineData.Attrib.Clamp.IsClampPossible,
                                                UsePickupAfterPressOff = false,
                                                PickupAfterPressOffKnittingElement = default(UnionKeKeyOrId),
                                                IsCombThreadModule = true,
                                                IsClampingAtCastOff = false,
                                                UseStart = false,
                                                RowRangeMarkKeys = null,
                                                StartData = null,
                                                SelectedFabricType = FabricType.FullyFashion
                                            };

            PatternDataInitInfo initInfo = new PatternDataInitInfo
            {
                SelectedFabricType = FabricType.FullyFashion
            };

            // The new pattern data is initialized as FullyFashion before the first order is
            // created from it.
            orderMng.InitNewPatternData(patColl, ref initInfo);
            patColl.IsWorkingWithOrders = false;
            patColl.IsWorkingWithGroups = false;
            // The row and needle counts read from the SimX metadata size the single pattern
            // created for the first order.
            singlePatternCreatingInfo.NrOfRows = nrOfRows;
            singlePatternCreatingInfo.NrOfNeedles = nrOfNeedles;
            // The created single pattern comes back through the out parameter and is the target
            // the SimX import fills below.
            orderMng.CreateFirstOrderWithNewSinglePattern(patColl, ref singlePatternCreatingInfo, out var singlePatternData);

            // Name and FilePath are set again after the order management calls, with the same
            // values as before.
            patColl.MetaData.Name = Path.GetFileNameWithoutExtension(filename);
            patColl.MetaData.FilePath = filename;

            // ImportSimX writes into singlePatternData. A null return gives false before
            // InitPattern, so the pattern is not opened.
            if (sintralCheckImport.ImportSimX(filename, new List<ImportOptionEnum> { /* other version: ImportOptionEnum.RowsMarker, ImportOptionEnum.Diamond, ImportOptionEnum.Pinti, ImportOptionEnum.Braid, ImportOptionEnum.HighDensity, ImportOptionEnum.Frame (no such import options here) */ }, singlePatternData) == null)
                return false;

            InitPattern(patColl.PatternProject);
            bool isChangeFlagEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;
            patColl.MetaData.OriginalFilePath = filename;
            ApplicationConfiguration.IsDataChangeEventEnabled = isChangeFlagEnabled;

            // The temporary window is closed only after the pattern is initialized and its
            // OriginalFilePath is set.
            CloseTemporaryWindowLifeCycle();
            return true;
        }

        #endregion //  MCC

        #endregion // Events
    }
}
