/*
 * Edits a user template file through a temporary copy, so the original file is only overwritten
 * when the user saves. The constructor copies the file into a new temp folder and checks whether
 * the path names a configuration template (".ctpl") or a setup data template, and whether it is a
 * Kw template. It then reads the machine data, loads the templates and the file into a pattern
 * collection, and builds either configuration and machine-selection view models or a setup editor.
 * SaveToFile exports the project into the temp copy and copies that over the chosen target.
 * Selecting a machine, from the grid or from a dialog, exchanges the machine in the collection,
 * and Cleanup deletes the temp folder.
 */
using Microsoft.Xaml.Behaviors.Core;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Pattern.Configuration;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Phx.Components.Data;
using Phx.Components.UI.Dialogs.Common.ExportTemplate;
using Phx.Components.UI.Dialogs.Common.SaveYesNo;
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.UserTemplateEditor.ViewModel
{
    /// <summary>
    /// Implements ICleanup because each instance creates its own temp folder, which stays on disk
    /// until Cleanup is called.
    /// </summary>
    public class UserTemplateEditorFileViewModel : BindingBase, ICleanup
    {
        #region CTor
	        /// <summary>
	        /// The order of steps matters: CopyFile must run first because every later read uses
	        /// WorkFileName. The collection is replaced for Kw templates before templates and the
	        /// file are loaded. ResetModify runs last, so changes made while building the editor do
	        /// not count as user edits.
	        /// </summary>
	        public UserTemplateEditorFileViewModel(string path)
        {
            FileName = path;

            UserTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();

            PatternCollection = DependencyInjectionFactory.GetInstance<Data.PatternData.Pattern.IPatternCollection>();

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            // Gives the machine data a fixed baseline. It stays in effect when the template
            // supplies no machine information, for example when the configuration infos come back
            // null.
            PatternCollection.MachineData.Init(364, 8, 8, Data.PatternData.Machine.SetupType.Setup2, false, 0, true);


            // Copy the Usertemplate-File to a temp-File
            CopyFile();

            // Check which Template we would like to open
            if (WorkFileName.Contains(".ctpl"))
            {
                IsConfigurationTemplate = true;
                // Only the first entry of the result is used: its Key is the Kw flag and its Value
                // is the MSID. A null result leaves IsKwTemplate false and keeps the baseline
                // machine. A non-null result must hold at least one entry, or First throws.
                var infosFromConfigurationTemplate = UserTemplates.GetInfosFromConfigurationTemplate(WorkFileName, out var specificDalranixMcId, out var gaugeSpecificMachClass, out var TypeName);
                if (infosFromConfigurationTemplate != null)
                {
                    IsKwTemplate = infosFromConfigurationTemplate.First().Key;
                    int MSID = infosFromConfigurationTemplate.First().Value;
                    // The gauge-specific read is used only when both the gauge class and the
                    // Dalranix machine ID are non-zero. Otherwise the machine is read from the
                    // MSID alone.
                    if (gaugeSpecificMachClass != 0 && specificDalranixMcId != 0)
                    {
                        PatternCollection.MachineData.Read(MSID, gaugeSpecificMachClass, specificDalranixMcId);
                        // The type name from the template overrides the one just read only when it
                        // is non-empty.
                        if (TypeName != string.Empty)
                        {
                            PatternCollection.MachineData.Attrib.BaseData.TypeName = TypeName;
                        }
                    }
                    else
                    {
                        PatternCollection.MachineData.Read(MSID);
                    }
                }
            }
            else
            {
                // For a setup data template the Kw flag comes from the file itself, and no machine
                // is read from it.
                IsKwTemplate = UserTemplates.GetKwFromSetupDataTemplate(WorkFileName);
            }

            // Rebuild the Pattern-Collection accordingly
            if (IsKwTemplate)
            {
                // The first collection was filled before the template kind was known, so a Kw
                // template gets a Kw-specific collection and the baseline init and machine read
                // are repeated on it. For a Kw setup data template the new machine data keeps only
                // the baseline values.
                PatternCollection = DependencyInjectionFactory.GetInstance<Data.PatternData.Pattern.IPatternCollectionKw>();
                PatternCollection.MachineData.Init(364, 8, 8, Data.PatternData.Machine.SetupType.Setup2, false, 0, true);
                if (WorkFileName.Contains(".ctpl"))
                {
                    var infosFromConfigurationTemplate = UserTemplates.GetInfosFromConfigurationTemplate(WorkFileName, out var specificDalranixMcId, out var gaugeSpecificMachClass, out var TypeName);
                    if (infosFromConfigurationTemplate != null)
                    {
                        int MSID = infosFromConfigurationTemplate.First().Value;
                        if (gaugeSpecificMachClass != 0 && specificDalranixMcId != 0)
                        {
                            PatternCollection.MachineData.Read(MSID, gaugeSpecificMachClass, specificDalranixMcId);
                            if (TypeName != string.Empty)
                            {
                                PatternCollection.MachineData.Attrib.BaseData.TypeName = TypeName;
                            }
                        }
                        else
                        {
                            PatternCollection.MachineData.Read(MSID);
                        }
                    }
                }
            }
            // Templates and the gauge change must follow the machine read, because ChangeGauge
            // uses the gauge of the machine that was just loaded.
            templateManager.LoadTemplates(PatternCollection);
            templateManager.ChangeGauge(PatternCollection.PatternProject, PatternCollection.MachineData.Attrib.Gauges.GaugeId);

            // A failed load only shows a message and leaves LoadSuccess false. Construction still
            // finishes, so callers must check LoadSuccess.
            LoadUserTemplateFile();

            PatternProjectDataViewModel = ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(PatternCollection.PatternProject);

            if (IsConfigurationTemplate)
            {
                ConfigurationViewModel = new ConfigurationViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
                // This must exist before PossibleMachines is used below, because PossibleMachines
                // is null while MachineSelectionViewModel is null.
                MachineSelectionViewModel = new MachineSelectionViewModel(PatternProjectDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel, PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData, false);
                var possibleMachine = PossibleMachines.FirstOrDefault(x => x.DalranixMachineID == PatternCollection.MachineData.Attrib.BaseData.DalranixMcId
                                                                        && x.TypeName == PatternCollection.MachineData.Attrib.BaseData.TypeName);
                if (possibleMachine != null)
                {
                    // Writes the backing field, not the property, so the setter's ChangeMachine
                    // does not exchange the machine during construction.
                    selectedDataGridMachineViewModel = possibleMachine;
                }
                else
                {
                    // If no machine matches both the ID and the type name, fall back to the first
                    // one with the same Dalranix machine ID. First throws if there is none, so the
                    // loaded machine data must exist in PossibleMachines.
                    selectedDataGridMachineViewModel = PossibleMachines.First(x => x.DalranixMachineID == PatternCollection.MachineData.Attrib.BaseData.DalranixMcId);
                }
            }
            else
            {
                // Only one of SetupEditorViewModel and ConfigurationViewModel is created, and the
                // other stays null.
                SetupEditorViewModel = new SetupEditorViewModel(PatternProjectDataViewModel);
            }
            MachineSelectCommand = new ActionCommand(OnMachineSelect);

            IsInitialized = true;

            PatternProjectDataViewModel.PatternProjectData.ResetModify();
        }

        #endregion CTor

        #region Properties
	        public string FileName { get; set; }
        public bool IsConfigurationTemplate { get; set; }
        public bool IsInitialized { get; set; }
        public bool IsKwTemplate { get; set; }
        public string TemplateType
        {
            get
            {
                if (IsKwTemplate)
                {
                    return Translation["CommonPageOptions_Label_Templates_Kw"].ToString();
                }
                return Translation["CommonPageOptions_Label_Templates_FullyFashion"].ToString();
            }
        }
        public IUserTemplates UserTemplates { get; set; }

        
        public Data.PatternData.Pattern.IPatternCollection PatternCollection { get; }
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        public SetupEditorViewModel SetupEditorViewModel { get; set; }
        public ConfigurationViewModel ConfigurationViewModel { get; }
        public MachineSelectionViewModel MachineSelectionViewModel { get; }

        public ActionCommand MachineSelectCommand { get; }
        /// <summary>
        /// Returns an empty string instead of null while PatternCollection is not set.
        /// </summary>
        public string MachineDataFullName => PatternCollection?.MachineData.Attrib.BaseData.FullName ?? string.Empty;

        private DataGridMachineViewModel selectedDataGridMachineViewModel;
        /// <summary>
        /// A different value triggers ChangeMachine before the change notification, so bound views
        /// see the exchanged machine.
        /// </summary>
        public DataGridMachineViewModel SelectedDataGridMachineViewModel
        {
            get
            {
                return selectedDataGridMachineViewModel;
            }
            set
            {
                if (SelectedDataGridMachineViewModel != value)
                {
                    selectedDataGridMachineViewModel = value;
                    ChangeMachine();
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds a new list on every access, sorted by TypeName. FirstOrDefault and First
        /// therefore pick the alphabetically first type name among the matches. For setup data
        /// templates the list is null.
        /// </summary>
        public List<DataGridMachineViewModel> PossibleMachines => MachineSelectionViewModel?.PossibleMachines.OrderBy(y => y.TypeName).ToList();

        /// <summary>
        /// Returns the text from the last dot to the end, including the dot. For example,
        /// "C:\t\a.ctpl" gives ".ctpl". A path with no dot, or with its only dot at index 0, gives
        /// an empty string.
        /// </summary>
        public string FileExtension
        {
            get
            {
                string filename = string.Empty;
                if (FileName.LastIndexOf('.') > 0)
                {
                    filename = FileName.Substring(FileName.LastIndexOf('.'));
                }
                return filename;
            }
        }

        public bool LoadSuccess { get; private set; }
        public string InternalUserTemplateFile { get; set; }
        public string WorkingDirectory { get; set; }
        public string WorkFileName { get; set; }
        #endregion Properties

        #region Methods
	        /// <summary>
	        /// Uses the loader that matches IsConfigurationTemplate, so that flag must already be
	        /// set. Both loaders read the temp copy, never the original file.
	        /// </summary>
	        private void LoadUserTemplateFile()
        {
            if (!IsConfigurationTemplate)
            {
                LoadSuccess = UserTemplates.LoadParameterTableData(PatternCollection.PatternProject, WorkFileName, true);
            }
            else
            {
                LoadSuccess = UserTemplates.LoadConfigurationTemplate(PatternCollection.PatternProject, WorkFileName, true);
            }
            // Check if loading succeeded
            if (!LoadSuccess)
            {
                PhxMessageBox.Show(Translation["UserTemplateEditor_Label_CantLoadFile"].ToString());
            }
        }

        /// <summary>
        /// A new GUID folder keeps concurrent editors from sharing a copy, and because the folder
        /// is new, File.Copy without overwrite cannot collide. For example, "x.ctpl" becomes
        /// "&lt;TempStorage&gt;&lt;guid&gt;\Temp.ctpl". InternalUserTemplateFile keeps the path
        /// that was opened.
        /// </summary>
        private void CopyFile()
        {
            WorkingDirectory = ApplicationSettings.Directories.TempStorage + Guid.NewGuid() + "\\";
            Directory.CreateDirectory(WorkingDirectory);
            InternalUserTemplateFile = FileName;

            WorkFileName = WorkingDirectory + "Temp" + FileExtension;
            File.Copy(FileName, WorkFileName);
        }

        /// <summary>
        /// Tries up to 5 times, 200 ms apart, while the folder is still in use. If every attempt
        /// fails, the folder is left on disk without an error. Only IOException is caught; other
        /// exceptions, such as access denied, propagate.
        /// </summary>
        public void Cleanup()
        {
            if (Directory.Exists(WorkingDirectory))
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        Directory.Delete(WorkingDirectory, true);
                        break;
                    }
#pragma warning disable CA1031 // Do not catch general exception types
                    catch (IOException)
                    {
                        Thread.Sleep(200);
                        continue;
#pragma warning restore CA1031 // Do not catch general exception types
                    }
                }
            }
        }

        /// <summary>
        /// Export always writes into WorkFileName first, and only a successful copy changes the
        /// target file.
        /// </summary>
        public void SaveToFile(string dialogFileName)
        {
            //When usertemplate editor started from MES, the working direktory is new and empty. Some part of the program will need it to exist.            
            if (!File.Exists(WorkFileName))
            {
                Directory.CreateDirectory(WorkingDirectory);
            }

            if (!IsConfigurationTemplate)
            {
                // The dialog lets the user choose which setup template items to export. Cancel
                // returns before anything is written.
                IExportTemplateDialog exportTemplateDialog = DependencyInjectionFactory.GetInstance<IExportTemplateDialog>();
                exportTemplateDialog.Init(PatternProjectDataViewModel);
                exportTemplateDialog.DoModal(Application.Current.MainWindow);

                if (exportTemplateDialog.ExitState == Phx.Components.UI.BasicControls.Enums.DialogExitState.Cancel)
                {
                    return;
                }

                List<SetupTemplateItem> setupTemplateItemsToExport = exportTemplateDialog.GetSetupTemplateItemsToExport();
                Data.PatternData.Pattern.ISinglePatternData DefaultSps = null;
                // The default single pattern is the first one of the first order, or null when
                // there are no orders. An order without single patterns makes the inner First
                // throw.
                if (PatternCollection.Orders.Any())
                {
                    DefaultSps = PatternCollection.Orders.First().SinglePatterns.First();
                }
                UserTemplates.ExportSetupDataTemplate(PatternCollection.PatternProject, setupTemplateItemsToExport.ToArray(), WorkFileName, DefaultSps);
            }
            else
            {
                // Configuration templates export the whole project without an item dialog.
                UserTemplates.ExportConfigurationTemplate(PatternCollection.PatternProject, WorkFileName);
            }

            // Sometimes coping the file will fail, saying the file is firstly needed by another process. So try to copy it/wait/try again for several times should do it.
            string sourceFile = WorkFileName;
            // Up to 5 attempts 200 ms apart, about 1 second in total. If every attempt fails, no
            // exception escapes, the error message is shown, FileName keeps its old value and the
            // project stays marked as modified.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    File.Copy(sourceFile, dialogFileName, true);
                    // FileName and the modified flag are updated only after a successful copy, so
                    // later saves target the new path.
                    FileName = dialogFileName;
                    PatternProjectDataViewModel.PatternProjectData.ResetModify();
                    break;
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch (IOException ex)
                {
                    // On the fifth failure the error message is shown and the loop ends without
                    // rethrowing.
                    if (i == 4)
                    {
                        PhxMessageBox.Show(ex.Message);
                        break;
                    }
                    Thread.Sleep(200);
                    continue;
#pragma warning restore CA1031 // Do not catch general exception types
                }
            }
        }
        
        /// <summary>
        /// Passes a fresh copy of the collection's current machine data to ExchangeMachine, not the
        /// grid selection itself. Callers that want a new machine must update
        /// PatternCollection.MachineData first, as OnMachineSelect does.
        /// </summary>
        private void ChangeMachine()
        {
            var machineData = DependencyInjectionFactory.GetInstance<Data.PatternData.Machine.IMachineData>();
            machineData.Init(PatternCollection.MachineData);
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.ExchangeMachine(PatternCollection, machineData, true);
            OnPropertyChanged(() => MachineDataFullName);
        }

        /// <summary>
        /// The dialog works on a copy, so Cancel leaves the collection unchanged. On OK the chosen
        /// machine is copied in, and the grid selection is then set, which runs ChangeMachine only
        /// if the matching entry differs from the current selection. PossibleMachines must contain
        /// an entry matching both the ID and the type name, or First throws.
        /// </summary>
        private void OnMachineSelect()
        {
            var dialog = DependencyInjectionFactory.GetInstance<UI.Dialogs.Pattern.MachineSelection.IMachineSelectionDialog>();
            var machineData = DependencyInjectionFactory.GetInstance<Data.PatternData.Machine.IMachineData>();
            machineData.Init(PatternCollection.MachineData);
            dialog.Init(PatternProjectDataViewModel, machineData, false);
            dialog.DoModal(null, true);
            if (dialog.ExitState == UI.BasicControls.Enums.DialogExitState.OK)
            {
                PatternCollection.MachineData.Init(dialog.MachineData);
                SelectedDataGridMachineViewModel = PossibleMachines.First(x => x.DalranixMachineID == dialog.MachineData.Attrib.BaseData.DalranixMcId
                                                                            && x.TypeName == dialog.MachineData.Attrib.BaseData.TypeName);
            }
            // Runs after either outcome, OK or Cancel, but not when an exception leaves the method
            // earlier.
            dialog.Cleanup();
        }
        #endregion Methods
    }
}
