/*
 * Backs a "new pattern" dialog whose pattern is tied to a knitting machine: it picks the machine,
 * tracks the tandem icons and display names, and chooses the setup and configuration template
 * files. Machine data moves between XML and the shared pattern collection through LoadMcData and
 * SaveMcData. OnMachineSelect runs a modal selection dialog on a separate machine-data instance
 * and applies it only on Ok, then refreshes the icons, the names and the template compatibility
 * flag. OnOk first checks that a machine is chosen and fills an empty yarn carrier table, then
 * creates the pattern and lets the derived class store its settings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.MachineSelection;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern
{
    /// <summary>
    /// Abstract base class for the "New Pattern" dialog operating with machines.
    /// Derives from <see cref="NewPatternDialogViewModelBase"/>. Adds | manages the machine and the
    /// <see cref="IMachineData"/> specific properties.
    /// </summary>
    [HelpTopic(HelpTopicId.NewPattern)]
    public abstract class NewPatternDialogMachineBasedViewModel : NewPatternDialogViewModelBase
    {
        #region Constants

        /// <summary>
        /// Parameter for starting the comb (to the right or left).
        /// </summary>
        protected const string CombClampElementName = "CombClamp";

        /// <summary>
        /// The element name with which the table of contents of the XML document starts.
        /// </summary>
        protected const string StartElementName = "Start";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Re-entry guard for OnMachineSelect, so a second command call while the selection dialog
        /// is open does nothing.
        /// </summary>
        private bool isMachineChangeDialogOpen;
        private bool isTandemAvailableIconVisible;
        private bool isTandemEnabledIconVisible;
        private bool isConfigurationCompatible;
        #endregion Fields
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="NewPatternDialogMachineBasedViewModel"/> class.
        /// </summary>
        protected NewPatternDialogMachineBasedViewModel()
        {
            // Each command is bound to a handler in this class, and all of them act on the shared
            // TempPatternCollection and the template path properties.
            MachineSelectCommand = new ActionCommand(OnMachineSelect);
            ChangeSetupTemplateFolderCommand = new ActionCommand(OnChangeSetupTemplateFolderCommandExecute);
            ChangeConfigTemplateFolderCommand = new ActionCommand(OnChangeConfigTemplateFolderCommandExecute);
            RemoveConfigFileCommand = new ActionCommand(OnRemoveConfigFileCommandExecute);
            RemoveSetupFileCommand = new ActionCommand(OnRemoveSetupFileCommandExecute);
        }

        #endregion Constructors



        #region Public Properties

        #region MachineSelectCommand

        /// <summary>
        /// Gets the machine select command.
        /// </summary>
        /// <value>The machine select command.</value>
        public ActionCommand MachineSelectCommand { get; }

        #endregion MachineSelectCommand

        #region Machine Data Presenter

        /// <summary>
        /// Set only by SetTandemIcon, and only when the machine reports tandem as available.
        /// </summary>
        public IMachineData MachineDataAttributes { get; private set; }

        #region TandemAvailable

        /// <summary>
        /// Gets or sets a value indicating whether TandemAvailable
        /// </summary>
        public bool IsTandemAvailableIconVisible
        {
            get { return isTandemAvailableIconVisible; }
            set
            {
                // Change notification is raised only on a real change, so reassigning the same
                // value from SetTandemIcon stays quiet.
                if (isTandemAvailableIconVisible != value)
                {
                    isTandemAvailableIconVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion TandemAvailable

        #region TandemEnabled

        /// <summary>
        /// Gets or sets a value indicating whether TandemEnabled
        /// </summary>
        public bool IsTandemEnabledIconVisible
        {
            get { return isTandemEnabledIconVisible; }
            set
            {
                if (isTandemEnabledIconVisible != value)
                {
                    isTandemEnabledIconVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion TandemEnabled

        #endregion

        #region Machine Data Presenter

        /// <summary>
        /// Empty when the project has no pattern collection; a null full name also yields an empty
        /// string instead of null.
        /// </summary>
        public string MachineDataFullName =>
            (TempPatternCollection.PatternProject.PatternCollection != null)
                ? TempPatternCollection.PatternProject.PatternCollection.MachineData.Attrib.BaseData.FullName ?? ""
                : string.Empty;




        /// <summary>
        /// When the tandem icon is enabled, the text is built from the tandem needle count.
        /// Otherwise it uses the gauge needle count, followed by the translated "Needles" word and
        /// a trailing space.
        /// </summary>
        public string MachineDataAdditionalName =>
            (TempPatternCollection.PatternProject.PatternCollection != null)
                ? (IsTandemEnabledIconVisible) ? $"{TempPatternCollection.MachineData.Attrib.Tandem.NeedleCount} - {TempPatternCollection.MachineData.Attrib.Tandem.NeedleCount} {Translation["Needles"]} " : $"{TempPatternCollection.MachineData.Attrib.Gauges.NeedleCount} {Translation["Needles"]} "
                : string.Empty;

        #endregion



        #region IsConfigurationCompatible

        public bool IsConfigurationCompatible
        {
            get { return isConfigurationCompatible; }
            set
            {
                if (isConfigurationCompatible != value)
                {
                    // Bound to the compatibility state of the chosen configuration template, and
                    // recomputed after every machine or template change.
                    isConfigurationCompatible = value; OnAutoPropertyChanged();
                }
            }
        }

        #endregion IsConfigurationCompatible              
        
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Restores machine data into TempPatternCollection.MachineData from XML, such as the
        /// content that SaveMcData produces or the content read back from inter-process data.
        /// </summary>
        protected void LoadMcData(XElement xContent)
        {
            var machineData = TempPatternCollection.MachineData;

            var settingsLoadedValid = false;
            if (xContent != null)
            {
                var data = xContent.ToString();

                // Content whose text has 100 characters or fewer is not parsed. It is handled like
                // missing content and gets the default initialization below.
                if (data.Length > 100)
                {
                    // The report is reset before loading, so only errors from this load are listed
                    // in the trace.
                    FileReport.Init();
                    if (!machineData.Load(YElement.Parse(data)))
                    {
                        var sb = new StringBuilder();
                        if (FileReport.Errors.Any())
                        {
                            sb.AppendLine("Deserialization of 'machine pattern' data failed");
                            sb.AppendLine();
                            foreach (var item in FileReport.Errors)
                            {
                                sb.AppendLine(item.ToString());
                            }
                        }
                        // The trace is written even when the load failed without reported errors,
                        // and then the text is empty.
                        System.Diagnostics.Trace.TraceError(sb.ToString());
                    }
                    else
                    {
                        settingsLoadedValid = true;
                    }
                }
            }
            // Null, short or failed content all end here, so the machine data always leaves this
            // method initialized.
            if (!settingsLoadedValid)
            {
                machineData.Init(354, 8, 8, SetupType.Setup2 /* other version: SetupType.Comb */, false, 0.0, true);
            }
        }
        #endregion Public Methods


        #region Protected Methods

        /// <summary>
        /// Opens the machine selection dialog.
        /// </summary>
        protected virtual void OnMachineSelect()
        {
            // Stops a second selection dialog from opening while one is already modal.
            if (isMachineChangeDialogOpen)
            {
                return;
            }

            isMachineChangeDialogOpen = true;

            var machineSelectionDialog = DependencyInjectionFactory.GetInstance<IMachineSelectionDialog>();
            // The dialog edits this separate instance, initialized from the current machine data.
            // TempPatternCollection is changed only when the user confirms with Ok.
            var tempMachineData = DependencyInjectionFactory.GetInstance<IMachineData>();
            tempMachineData.Init(TempPatternCollection.MachineData);
            machineSelectionDialog.Init(TempPatternProjectDataViewModel, tempMachineData, true);
            machineSelectionDialog.DoModal(Dialog, true);

            if (machineSelectionDialog.ExitState == DialogExitState.Ok)
            {
                // On Ok the current machine data is re-initialized from the edited instance, and
                // the clamp and comb settings are pushed to the start configuration view model.
                TempPatternCollection.MachineData.Init(tempMachineData);
                StartConfigRefControlViewModel.SetMachineConfiguration(
                    TempPatternCollection.MachineData.Attrib.Clamp.UsedConfig, TempPatternCollection.MachineData.Attrib.Comb.TypeId);
                IsFullyFashionFocused = true;

                SetTandemIcon(TempPatternCollection.MachineData);

                IsEqualDalranixMachine = TempPatternCollection.MachineData.CompareClientDalranix();

                IsClientMachine = TempPatternCollection.MachineData.Attrib.BaseData.IsClientMachine;

                // The template location is taken over only when the machine names a template file
                // that exists. Otherwise the previous ConfigurationFileName and
                // MachineConfigurationPath stay as they were.
                if (!string.IsNullOrEmpty(TempPatternCollection.MachineData.Attrib.BaseData.FileNameConfigurationTemplate) && File.Exists(TempPatternCollection.MachineData.Attrib.BaseData.FileNameConfigurationTemplate))
                {
                    ConfigurationFileName = Path.GetFileName(TempPatternCollection.MachineData.Attrib.BaseData.FileNameConfigurationTemplate);
                    MachineConfigurationPath = Path.GetDirectoryName(TempPatternCollection.MachineData.Attrib.BaseData.FileNameConfigurationTemplate);
                }

                // These are computed properties without setters, so their change notification has
                // to be raised by hand after the machine changes.
                OnPropertyChanged(() => MachineDataFullName);
                OnPropertyChanged(() => MachineDataAdditionalName);
            }
            else if (machineSelectionDialog.MachineInIpcDataWasDeleted)
            {
                // it was reseted to the original state -> reset the local settings MachineData
                LoadMcData(InterProcessData.GetViewModelDataNewPatternV3SerializeMcData());
                // After the reload, the clamp and comb settings are applied again so the start
                // configuration matches the restored data.
                var attrib = TempPatternCollection.MachineData.Attrib;
                StartConfigRefControlViewModel.SetMachineConfiguration(attrib.Clamp.UsedConfig, attrib.Comb.TypeId);
            }

            machineSelectionDialog.Cleanup();

            // The guard is released only after Cleanup, so the command stays blocked for the
            // dialog's whole lifetime.
            isMachineChangeDialogOpen = false;

            // Runs on every exit, Cancel included, because the configuration template may not fit
            // the machine now in use.
            IsConfigurationCompatible = CheckIsTemplateCompatible();
        }

        protected override bool OnOk()
        {
            // A missing machine stops the process before any pattern is created or settings are
            // saved.
            if (!ValidateMachineData())
            {
                return true;
            }

            bool create = CreatePattern();

            // Runs whether or not CreatePattern succeeded.
            SaveIpcSettings();
            return create;
        }

        /// <summary>
        /// Serializes the machine data against the latest storage schema under a "MachineData"
        /// root, and returns null when the save produces nothing.
        /// </summary>
        protected XElement SaveMcData()
        {
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            var yex = TempPatternCollection.MachineData.Save(storageSchema, new YElement("MachineData"));
            if (yex == null)
            {
                return null;
            }

            return yex.ToXElement();         
        }



        /// <summary>
        /// Handles the state of the tandem icons
        /// </summary>
        /// <param name="machineData"></param>
        protected void SetTandemIcon(IMachineData machineData)
        {
            // The three checks run in order. Available alone shows the available icon. Available
            // and enabled is then overridden to show only the enabled icon. Unavailable hides both
            // icons and leaves MachineDataAttributes unchanged.
            if (machineData.Attrib.Tandem.IsAvailable)
            {
                IsTandemAvailableIconVisible = true;
                IsTandemEnabledIconVisible = false;
                MachineDataAttributes = machineData;
                OnPropertyChanged(() => MachineDataAttributes);
            }
            if (machineData.Attrib.Tandem is { IsAvailable: true, IsEnabled: true })
            {
                IsTandemAvailableIconVisible = false;
                IsTandemEnabledIconVisible = true;
                MachineDataAttributes = machineData;
                OnPropertyChanged(() => MachineDataAttributes);
            }
            if (!machineData.Attrib.Tandem.IsAvailable)
            {
                IsTandemAvailableIconVisible = false;
                IsTandemEnabledIconVisible = false;
            }

            // Raised regardless of the tandem state.
            OnPropertyChanged(()=> ConfigurationFileName);
        }


        /// <summary>
        /// Checks whether the choosen configuration file is compatible with the machine
        /// </summary>
        /// <returns>result of the check</returns>
        protected bool CheckIsTemplateCompatible()
        {
            // An empty file name means no template is chosen, so it is reported as compatible,
            // matching OnRemoveConfigFileCommandExecute.
            if (string.IsNullOrEmpty(ConfigurationFileName))
            {
                return true;
            }

            var templateFilePath = string.Empty;
            if (!string.IsNullOrEmpty(ConfigurationFileName))
            {
                // The path is joined with a backslash, for example "Templates" and "a.ctpl" give
                // "Templates\a.ctpl".
                templateFilePath = MachineConfigurationPath + @"\" + ConfigurationFileName;
            }


            var userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
            // The check uses the machine data held by the project view model chain, not
            // TempPatternCollection directly.
            return userTemplates.IsConfigurationTemplateCompatibleWithMachine(templateFilePath, TempPatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData, false /* other version: TempPatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sample */);
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Opens the configuration template add dialog.
        /// </summary>
        private void OnChangeConfigTemplateFolderCommandExecute()
        {
            // Picks a single configuration template file (*.ctpl), starting in the current
            // configuration folder.
            var dialog = new CommonOpenFileDialog { IsFolderPicker = false };
            dialog.InitialDirectory = MachineConfigurationPath;
            dialog.Filters.Add(new CommonFileDialogFilter(Translation["ConfigurationTemplateExtension_Label"].ToString(), "*.ctpl"));
            // The active window becomes the owner. When no window is active, the owner is null.
            var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            if (dialog.ShowDialog(owner) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Any result other than Cancel is taken as a chosen file, and the folder and the file
            // name are stored apart.
            var directory = Path.GetDirectoryName(dialog.FileName);
            MachineConfigurationPath = directory;
            ConfigurationFileName = Path.GetFileName(dialog.FileName);
            IsConfigurationCompatible = CheckIsTemplateCompatible();
        }

        /// <summary>
        /// Opens the setup template add dialog.
        /// </summary>
        private void OnChangeSetupTemplateFolderCommandExecute()
        {
            // Same flow as the configuration picker, but for setup templates (*.tpl) and the setup
            // directory, and with no compatibility check.
            var dialog = new CommonOpenFileDialog { IsFolderPicker = false };
            dialog.InitialDirectory = SetupTemplateDirectory;
            dialog.Filters.Add(new CommonFileDialogFilter(Translation["SetupTemplateExtension_Label"].ToString(), "*.tpl"));
            var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            if (dialog.ShowDialog(owner) == CommonFileDialogResult.Cancel)
            {
                return;
            }
            var directory = Path.GetDirectoryName(dialog.FileName);
            SetupTemplateDirectory = directory;
            SetupTemplateFileName = Path.GetFileName(dialog.FileName);
        }


        private void OnRemoveConfigFileCommandExecute()
        {
            ConfigurationFileName = string.Empty;
            // Set directly, since an empty configuration name counts as compatible in
            // CheckIsTemplateCompatible.
            IsConfigurationCompatible = true;
        }


        private void OnRemoveSetupFileCommandExecute()
        {
            // Both the name and the directory are cleared, unlike the configuration removal, which
            // keeps MachineConfigurationPath.
            SetupTemplateFileName = string.Empty;
            SetupTemplateDirectory = string.Empty;
        }

        /// <summary>
        ///  validates wether a machine is selected and inits the standard table with items
        /// </summary>
        private bool ValidateMachineData()
        {

            // A machine id of 0 or an empty type name counts as "no machine selected". An error
            // box is shown and false is returned.
            if (TempPatternCollection.MachineData.Attrib.BaseData.DalranixMcId == 0 || string.IsNullOrEmpty(TempPatternCollection.MachineData.Attrib.BaseData.TypeName))
            {
                var info = Translation["Dialogs_PhxMessageBox_TextNoMachineSelected"].ToString();
                var caption = Translation["Error"].ToString();
                PhxMessageBox.Show(info, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }


            var tableYcItems = TempPatternCollection.MachineData.Attrib.BaseData.TableYc;
            // The yarn carrier table is filled only when it is empty, so existing entries are
            // never rebuilt.
            if (tableYcItems.Count == 0)
            {

                var patternCollection = TempPatternCollection.MachineData.PatternCollection;
                if (patternCollection != null)
                {
                    // Copies the clamp choice from the comb and clamp settings into the pattern
                    // configuration, and skips it when no pattern collection exists.
                    patternCollection.PatternConfiguration.UseClamp = StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UseClamp;
                }
                
                // The derived class supplies the machine-specific carrier descriptions.
                var yarnCarrierDescriptions = this.GetMachineDefinedYarnCarrierDescriptions(TempPatternCollection.MachineData);

                var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                templateManager.CreateItemsOfYcTable(tableYcItems, true);

                var dependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();

                // Presets are applied after CreateItemsOfYcTable, because the table had no items
                // before it. The machine-dependent update then runs on the filled table.
                YarnCarrierDescription.SetTechnicYarnPresets(yarnCarrierDescriptions, tableYcItems);
                dependencies.UpdateYcTableMachineDependentDataForOwnMachine(TempPatternCollection.MachineData);

            }
            return true;
        }

        /// <summary>
        /// Called by ValidateMachineData only when the yarn carrier table is empty.
        /// </summary>
        protected abstract IEnumerable<YarnCarrierDescription> GetMachineDefinedYarnCarrierDescriptions(IMachineData machineData);

        /// <summary>
        /// Called by OnOk after CreatePattern to store the dialog state. LoadMcData is used to read
        /// the machine part of that state back.
        /// </summary>
        protected abstract void SaveIpcSettings();
        #endregion Private Method

    }
}
