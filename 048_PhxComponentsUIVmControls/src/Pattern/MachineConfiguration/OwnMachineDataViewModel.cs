/*
 * Edits a machine's configuration through an IMachineData whose Attrib sections back most
 * properties, so setters write straight into the machine data and then raise change notifications.
 * When the machine has no pattern collection, the constructor first normalizes gauge, setup,
 * tandem, memory and plush values, then listens for gauge changes to keep the selected gauge,
 * needle head gauge and derived counts in step. Panel expansion states are loaded from
 * inter-process UI settings in the constructor and written back in Cleanup, which must be called
 * to persist them and detach the gauge handler. Commands open the network device dialog, reset
 * options from the machine's template data, and pick, open or clear the two configuration template
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Pattern.MachineSnsSelection;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.FeedWheelControl;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.IMcViewModels;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Framework;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration
{
    [HelpTopic(HelpTopics.OpenMachineSettings)]
    public class OwnMachineDataViewModel : MachineDataViewModelBase
    {
        #region private fields

        /// <summary>
        /// Gauge shown as selected; while it is null, NeedleCount and NeedleCountTandemWorkingArea
        /// stay empty.
        /// </summary>
        private GaugeElement selectedGauge;
        private GaugeElement selectedNeedleHeadGauge;
        /// <summary>
        /// Coupling width kept as text for the view; the machine data holds its parsed integer.
        /// </summary>
        private string selectedTandemCouplingWidth;
        private string uniqueMachineName;
        /// <summary>
        /// Starting folder for the template file dialogs; set in the constructor and replaced by
        /// the folder of each picked file.
        /// </summary>
        private string machineConfigurationPath;
        /// <summary>
        /// All expansion flags start as true, so panels stay expanded unless LoadUiSettings reads
        /// other values.
        /// </summary>
        private bool isCommonSettingsExpanded = true;
        private bool isOptionsExpanded = true;
        private bool isSystemFunctionsExpanded = true;
        private bool isPresserFootExpanded = true;
        private bool isFeedWheelExpanded = true;
        private bool isTechnicYarnPresetExpanded = true;

        #endregion

        public OwnMachineDataViewModel([NotNull] IMachineData machineData)
            : base(machineData)
        {
            // only in case the machine is not connected anywhere
            if (MachineData.PatternCollection == null)
            {
                // Runs before the handler is attached, so gauge writes made while normalizing are
                // not handled by GaugesDataChanged; both steps happen only for an unattached
                // machine.
                InitUnattachedMachineData();
                MachineData.Attrib.Gauges.DataChanged += GaugesDataChanged;
            }

            // Fills the expansion fields from saved settings and raises their notifications before
            // any command or child view model exists.
            LoadUiSettings();

            // Both child view models get MachineData and receive language changes forwarded from
            // ChangeLanguage.
            MachinePresserFootViewModel = new MachinePresserFootViewModel(MachineData);
            MachineFeedWheelViewModel = new MachineFeedWheelViewModel(MachineData);

            ResetOptionsCommand = new ActionCommand(OnResetOptionCommandExecute);
            OpenSnsDialogCommand = new ActionCommand(OpenSnsDialogCommandExecute);
            // The open commands are enabled only while their template file exists on disk; the
            // remove commands below reuse the same checks.
            OpenTemplateFileCommand = new ActionCommand(OnOpenTemplateFileCommandExecute, OnOpenTemplateFileCommandCanExecute);
            OpenKwTemplateFileCommand = new ActionCommand(OnOpenKwTemplateFileCommandExecute, OnOpenKwTemplateFileCommandCanExecute);
            ChangeConfigTemplateFolderCommand = new ActionCommand(OnChangeConfigTemplateFolderCommandExecute);
            // The KW folder command is gated by the OrgaPlatformV2 feature flag, while the plain
            // folder command is always enabled.
            ChangeKwConfigTemplateFolderCommand = new ActionCommand(OnChangeKwConfigTemplateFolderCommandExecute, OnChangeKwConfigTemplateFolderCommandCanExecute);
            RemoveConfigFileCommand = new ActionCommand(OnRemoveConfigFileCommandExecute, OnOpenTemplateFileCommandCanExecute);
            RemoveKwConfigFileCommand = new ActionCommand(OnRemoveKwConfigFileCommandExecute, OnOpenKwTemplateFileCommandCanExecute);
            // Uses the last directory stored in the inter-process data, falling back to the
            // application's machine directory when that stored value is empty.
            MachineConfigurationPath = InterProcessData.GetLastDirectoryForMachineConfigurations() == string.Empty ? ApplicationSettings.Directories.MachineDirectory : InterProcessData.GetLastDirectoryForMachineConfigurations();
        }

        #region commands

        public ActionCommand ResetOptionsCommand { get; }
        public ActionCommand OpenSnsDialogCommand { get; }
        public ActionCommand OpenTemplateFileCommand { get; }
        public ActionCommand OpenKwTemplateFileCommand { get; }
        public ActionCommand ChangeConfigTemplateFolderCommand { get; set; }
        public ActionCommand ChangeKwConfigTemplateFolderCommand { get; set; }
        public ActionCommand RemoveConfigFileCommand { get; set; }
        public ActionCommand RemoveKwConfigFileCommand { get; set; }

        #endregion

        #region properties

        /// <summary>
        /// The six expansion properties only mirror their fields and notify on change;
        /// LoadUiSettings writes the fields directly, bypassing these setters, and raises the
        /// notifications itself.
        /// </summary>
        public bool IsCommonSettingsExpanded
        {
            get => isCommonSettingsExpanded;
            set
            {
                if (IsCommonSettingsExpanded != value)
                {
                    isCommonSettingsExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsOptionsExpanded
        {
            get => isOptionsExpanded;
            set
            {
                if (IsOptionsExpanded != value)
                {
                    isOptionsExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string UniqueMachineName
        {
            get => uniqueMachineName;
            set
            {
                if (UniqueMachineName != value)
                {
                    uniqueMachineName = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSystemFunctionsExpanded
        {
            get => isSystemFunctionsExpanded;
            set
            {
                if (IsSystemFunctionsExpanded != value)
                {
                    isSystemFunctionsExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsPresserFootExpanded
        {
            get => isPresserFootExpanded;
            set
            {
                if (IsPresserFootExpanded != value)
                {
                    isPresserFootExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFeedWheelExpanded
        {
            get => isFeedWheelExpanded;
            set
            {
                if (IsFeedWheelExpanded != value)
                {
                    isFeedWheelExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsTechnicYarnPresetExpanded
        {
            get => isTechnicYarnPresetExpanded;
            set
            {
                if (IsTechnicYarnPresetExpanded != value)
                {
                    isTechnicYarnPresetExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reads and writes the online IP address on the machine data; it is also set from the
        /// device dialog in OpenSnsDialogCommandExecute.
        /// </summary>
        public override string IpAddress
        {
            get => MachineData.Attrib.Online.IpAddr;
            set
            {
                if (MachineData.Attrib.Online.IpAddr != value)
                {
                    MachineData.Attrib.Online.IpAddr = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public override int SelanNumber
        {
            get => MachineData.Attrib.Online.SelanNumber;
            set
            {
                if (MachineData.Attrib.Online.SelanNumber != value)
                {
                    MachineData.Attrib.Online.SelanNumber = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns a resource key rather than display text: roller take-down when band take-down is
        /// not available, belt take-down otherwise.
        /// </summary>
        public string TakeDownTypeResourceString
        {
            get
            {
                if (!MachineData.Attrib.BandTakeDown.IsAvailable)
                    return "MachineConfigurationControl_ReadonlyTextBox_RollerTakeDown";
                return "MachineConfigurationControl_ReadonlyTextBox_BeltTakeDown";
            }
        }

        public override bool IsAuxTakeDownUsed
        {
            get => MachineData.Attrib.AuxTakeDown.IsEnabled;
            set
            {
                if (MachineData.Attrib.AuxTakeDown.IsEnabled != value)
                {
                    MachineData.Attrib.AuxTakeDown.IsEnabled = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string MachineConfigurationPath
        {
            get => machineConfigurationPath;
            set
            {
                if (MachineConfigurationPath != value)
                {
                    machineConfigurationPath = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Full path of the configuration template, empty after removal; callers raise
        /// ConfigurationTemplateFileName themselves because that property is computed from this
        /// value.
        /// </summary>
        public string FileNameConfigurationTemplate
        {
            get => MachineData.Attrib.BaseData.FileNameConfigurationTemplate;
            set
            {
                if (FileNameConfigurationTemplate != value)
                {
                    MachineData.Attrib.BaseData.FileNameConfigurationTemplate = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only a rooted path yields a name, so C:\Templates\a.ctpl gives a.ctpl, while an empty or
        /// relative value gives an empty string.
        /// </summary>
        public string ConfigurationTemplateFileName => Path.IsPathRooted(MachineData.Attrib.BaseData.FileNameConfigurationTemplate) ? Path.GetFileName(MachineData.Attrib.BaseData.FileNameConfigurationTemplate) : string.Empty;

        public string FileNameKwConfigurationTemplate
        {
            get => MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate;
            set
            {
                if (FileNameKwConfigurationTemplate != value)
                {
                    MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same rule as ConfigurationTemplateFileName, applied to the KW template path.
        /// </summary>
        public string ConfigurationTemplateKwFileName => Path.IsPathRooted(MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate) ? Path.GetFileName(MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate) : string.Empty;

        /// <summary>
        /// Builds a fresh list on every read: collects the machine's supported yarn carrier types,
        /// filters the repository items to those types and wraps each one with the machine data.
        /// The result follows the repository's order, not the machine's list.
        /// </summary>
        public IEnumerable<YcTypeItemViewModel> SupportedYcTypeViewModels
        {
            get
            {
                IYcTypeViewModel ycRepository = Factory.GetYcTypeViewModel();
                List<YcType> supportedYcTypes = new List<YcType>();
                foreach (IMcAttribSupportedYcItem supportedYc in MachineData.Attrib.SupportedYc.AllSupportedYcTypes)
                {
                    supportedYcTypes.Add(supportedYc.YcType);
                }

                if (!Features.IsFeatureEnabled(FeatureKind.Intarsia2))
                {
                    // List.Remove drops only the first occurrence of this type.
                    supportedYcTypes.Remove(YcType.IntarsiaFsReInkFlash);
                }

                List<IYcTypeItemViewModel> supportedYcs = ycRepository.Items.Where(itm => supportedYcTypes.Contains(itm.Value)).ToList();

                var supportedYcTypeViewModels = new List<YcTypeItemViewModel>();
                foreach (IYcTypeItemViewModel supportedYc in supportedYcs)
                {
                    supportedYcTypeViewModels.Add(new YcTypeItemViewModel(supportedYc, MachineData));
                }

                return supportedYcTypeViewModels;
            }
        }

        /// <summary>
        /// Turning plush on clears conflicting cam functions on both systems and both carriage
        /// directions; turning it off only stores the flag.
        /// </summary>
        public override bool IsPlushSelected
        {
            get => MachineData.Attrib.Plush.IsEnabled;
            set
            {
                if (MachineData.Attrib.Plush.IsEnabled != value)
                {
                    MachineData.Attrib.Plush.IsEnabled = value;
                    if (value)
                    {
                        // we must remove all eventually set plush functions
                        // first get knitting system info
                        KnittingSystem[] knittingSystems =
                        {
                            MachineData.Attrib.Tandem.IsEnabled ? MachineData.Attrib.Plush.TandemSystem1 : MachineData.Attrib.Plush.System1,
                            MachineData.Attrib.Tandem.IsEnabled ? MachineData.Attrib.Plush.TandemSystem2 : MachineData.Attrib.Plush.System2
                        };
                        // The system pair depends on tandem mode; with 2 systems and 2 directions,
                        // the loops below check 4 combinations per needle bed.
                        CarriageDirection[] directions = { CarriageDirection.RightDirection, CarriageDirection.LeftDirection };

                        foreach (KnittingSystem knittingSystem in knittingSystems)
                        {
                            foreach (CarriageDirection direction in directions)
                            {
                                // Only functions valid for this system, bed and direction are
                                // checked, so removal is limited to those.
                                IReadOnlyList<SysFunction> frontAssignableFunctions = MachineData.Attrib.CamFunction.ValidCamFunctions(knittingSystem, NeedleBed.Front, direction);
                                IReadOnlyList<SysFunction> backAssignableFunctions = MachineData.Attrib.CamFunction.ValidCamFunctions(knittingSystem, NeedleBed.Back, direction);

                                // On the front bed only the six collecting-miss functions are
                                // removed; other assigned functions stay.
                                foreach (SysFunction function in frontAssignableFunctions)
                                {
                                    if (MachineData.Attrib.CamFunction.HasCamFunction(knittingSystem, NeedleBed.Front, direction, function))
                                    {
                                        if (function == SysFunction.DoubleStitchCollectingMiss || function == SysFunction.KnittCollectingMiss || function == SysFunction.HalfPlushCollectingMiss || function == SysFunction.PlushCollectingMiss
                                            || function == SysFunction.OneSidePlushCollectingMiss || function == SysFunction.FeltCollectingMiss)
                                        {
                                            MachineData.Attrib.CamFunction.RemoveCamFunction(knittingSystem, NeedleBed.Front, direction, function);
                                        }
                                    }
                                }

                                // On the back bed every assigned function is removed except
                                // FeltCollectingMiss.
                                foreach (SysFunction function in backAssignableFunctions)
                                {
                                    if (MachineData.Attrib.CamFunction.HasCamFunction(knittingSystem, NeedleBed.Back, direction, function) && function != SysFunction.FeltCollectingMiss)
                                    {
                                        MachineData.Attrib.CamFunction.RemoveCamFunction(knittingSystem, NeedleBed.Back, direction, function);
                                    }
                                }
                            }
                        }
                    }

                    // Raised whether plush was switched on or off, after any removals.
                    OnAutoPropertyChanged();
                }
            }
        }

        public override bool IsTandemEnabled
        {
            get => MachineData.Attrib.Tandem.IsEnabled;
            set
            {
                if (MachineData.Attrib.Tandem.IsEnabled != value)
                {
                    MachineData.Attrib.Tandem.IsEnabled = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Assigning false does nothing; a type is chosen by setting its own property to true. The
        /// change goes through ChangeYarnCarrierDrive, which writes only when no pattern collection
        /// is attached, yet the notifications are raised either way.
        /// </summary>
        public override bool IsYarnCarrierType1Selected
        {
            get => MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.CamFct2;
            set
            {
                if (value && MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType != IntarsiaYarnCarrierDriveType.CamFct2)
                {
                    ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType.CamFct2);
                    // The supported carrier list is re-raised because it is rebuilt from machine
                    // data on each read.
                    OnPropertyChanged(() => SupportedYcTypeViewModels);
                    OnAutoPropertyChanged();
                }
            }
        }

        public override bool IsYarnCarrierType2Selected
        {
            get => MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.CamFct11;
            set
            {
                if (value && MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType != IntarsiaYarnCarrierDriveType.CamFct11)
                {
                    ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType.CamFct11);
                    OnPropertyChanged(() => SupportedYcTypeViewModels);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Empty until a gauge is selected, then the machine's needle count as text.
        /// </summary>
        public string NeedleCount => selectedGauge != null ? MachineData.Attrib.Gauges.NeedleCount.ToString() : string.Empty;

        /// <summary>
        /// Puts each comma-separated part on its own line and drops the first character of every
        /// part after the first, so "a, b, c" becomes "a," newline "b," newline "c".
        /// </summary>
        public string Annotations
        {
            get
            {
                if (!string.IsNullOrEmpty(MachineData.Attrib.BaseData.Annotations) && MachineData.Attrib.BaseData.Annotations.Contains(','))
                {
                    var strings = MachineData.Attrib.BaseData.Annotations.Split(',');
                    var annotationText = strings[0] + "," + Environment.NewLine;
                    for (var i = 1; i < strings.Length; i++)
                    {
                        annotationText += strings[i].Remove(0, 1);
                        if (i != strings.Length - 1)
                        {
                            annotationText += "," + Environment.NewLine;
                        }
                    }

                    return annotationText;
                }

                // Reached only when there is no comma: null or empty gives an empty string,
                // otherwise the text is returned unchanged.
                if (string.IsNullOrEmpty(MachineData.Attrib.BaseData.Annotations))
                {
                    return string.Empty;
                }

                return MachineData.Attrib.BaseData.Annotations;
            }
        }

        /// <summary>
        /// Empty when no gauge is selected or when tandem is not available.
        /// </summary>
        public string NeedleCountTandemWorkingArea => selectedGauge == null || !IsTandemAvailable ? string.Empty : MachineData.Attrib.Tandem.NeedleCount.ToString();
        /// <summary>
        /// Compared by reference. A non-null value writes its Id to the machine, and the needle
        /// head gauge list is rebuilt from the machine's gauge id even when null is assigned.
        /// </summary>
        public GaugeElement SelectedGauge
        {
            get => selectedGauge;
            set
            {
                if (!ReferenceEquals(selectedGauge, value))
                {
                    selectedGauge = value;

                    if (value != null)
                    {
                        if (value.Id != MachineData.Attrib.Gauges.GaugeId)
                        {
                            MachineData.Attrib.Gauges.GaugeId = value.Id;
                        }
                    }

                    InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A null value clears only the view's selection; the machine keeps its previous needle
        /// hook gauge id.
        /// </summary>
        public override GaugeElement SelectedNeedleHeadGauge
        {
            get => selectedNeedleHeadGauge;
            set
            {
                if (!ReferenceEquals(selectedNeedleHeadGauge, value))
                {
                    selectedNeedleHeadGauge = value;

                    if (value != null)
                    {
                        if (value.Id != MachineData.Attrib.Gauges.NeedleHookGaugeId)
                        {
                            MachineData.Attrib.Gauges.NeedleHookGaugeId = value.Id;
                        }
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Ignored entirely while tandem is unavailable. The text is parsed with int.Parse into the
        /// machine's coupling width, with null becoming 0 and non-numeric text throwing.
        /// </summary>
        public string SelectedTandemCouplingWidth
        {
            get => selectedTandemCouplingWidth;
            set
            {
                if (IsTandemAvailable)
                {
                    if (selectedTandemCouplingWidth != value)
                    {
                        selectedTandemCouplingWidth = value;
                        MachineData.Attrib.Tandem.CouplingWidth = value != null ? int.Parse(value) : 0;
                        var isTandem = MachineData.Attrib.Tandem.IsEnabled;
                        MachineData.Attrib.Tandem.IsEnabled = isTandem;

                        OnAutoPropertyChanged();
                        // The working area values depend on the coupling width, so their views are
                        // refreshed too.
                        OnPropertyChanged(() => AvailableTandemCouplingWidth);
                        OnPropertyChanged(() => TandemWorkingArea);
                        OnPropertyChanged(() => NeedleCountTandemWorkingArea);
                    }
                }
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Refreshes Translation, then forwards the language change to the four child view models.
        /// </summary>
        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);

            MachineCamFunctionsViewModel.OnLanguageChanged();
            MachineCamModificationsViewModel.OnLanguageChanged();
            MachinePresserFootViewModel.OnLanguageChanged();
            MachineFeedWheelViewModel.OnLanguageChanged();
        }

        /// <summary>
        /// Perform cleanup actions.
        /// </summary>
        public override void Cleanup()
        {
            // Writes the panel states back to the inter-process data, pairing with LoadUiSettings
            // in the constructor.
            SaveUiSettings();

            // unsubscribe from event
            MachineData.Attrib.Gauges.DataChanged -= GaugesDataChanged;

            MachineCamFunctionsViewModel?.Cleanup();
            MachineCamModificationsViewModel?.Cleanup();
        }

        #endregion

        #region protected functions

        /// <summary>
        /// The protected override for updating all the machine dependend viewmodeldata on clampitem change like yarn carrier viewmodels
        /// </summary>
        protected override void UpdateMachineDependentYarnCarrierDataOnClampItemChange()
        {
            // update the machine dependent data if there is a patterncollection
            if (MachineData.PatternCollection != null)
            {
                // Refreshes the pattern project's yarn carrier table and its other
                // machine-dependent data after the clamp item changes.
                var machineDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                machineDependencies.UpdateYcTableMachineDependentData(MachineData.PatternCollection.PatternProject, true);
                machineDependencies.UpdateMachineDependendData(MachineData.PatternCollection.PatternProject);
            }

            // If the new clamp item makes type 1 unavailable while it is selected, the drive
            // switches to type 2 through that property's setter, which also raises its
            // notifications.
            if (IsYarnCarrierType1Selected && !IsYarnCarrierType1Available)
            {
                IsYarnCarrierType2Selected = true;
            }

            OnPropertyChanged(() => IsYarnCarrierType1Available);
        }

        protected override void ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType yarnCarrierDriveType)
        {
            // Only an unattached machine takes the new drive type; with a pattern collection, the
            // call leaves the data unchanged.
            if (MachineData.PatternCollection == null)
            {
                MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = yarnCarrierDriveType;
            }
        }

        #endregion

        #region private helper functions

        /// <summary>
        /// Handles gauge changes of an unattached machine. Gauge rebuilds the gauge lists and
        /// reselects both gauges, NeedleHeadGauge only rebuilds the needle head list, and other
        /// values are ignored.
        /// </summary>
        private void GaugesDataChanged(object sender, EventArgs<GaugeProperties> e)
        {
            switch (e.Argument)
            {
                case GaugeProperties.Gauge:
                    InitAvailableGauges();

                    // update the selected gauge
                    var gauge = GaugeDefinition.Find(MachineData.Attrib.Gauges.GaugeId);
                    // Assigns the field rather than the property, so the machine's GaugeId is not
                    // written back here. Falls back to the first available gauge, which needs the
                    // list to be non-empty.
                    selectedGauge = AvailableGauges.Contains(gauge) == true ? gauge : AvailableGauges[0];

                    InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);

                    // update the selected needle head gauge               
                    var gaugeNeedleHeader = GaugeDefinition.Find((byte)MachineData.Attrib.Gauges.NeedleHookGaugeId);
                    if (gaugeNeedleHeader != null && AvailableNeedleHeadGauges.Contains(gaugeNeedleHeader))
                    {
                        // Goes through the property, so the chosen id is stored as the machine's
                        // needle hook gauge id.
                        SelectedNeedleHeadGauge = gaugeNeedleHeader;
                    }
                    else
                    {
                        SelectedNeedleHeadGauge = AvailableNeedleHeadGauges[0];
                    }

                    // Raised after both selections are settled, since the field assignment above
                    // raised no notification.
                    OnPropertyChanged(() => SelectedGauge);
                    OnPropertyChanged(() => SelectedNeedleHeadGauge);
                    OnPropertyChanged(() => NeedleCount);
                    OnPropertyChanged(() => TandemWorkingArea);
                    OnPropertyChanged(() => NeedleCountTandemWorkingArea);
                    break;
                case GaugeProperties.NeedleHeadGauge:
                    InitAvailableNeedleHeadGauges(MachineData.Attrib.Gauges.GaugeId);
                    break;
            }
        }

        /// <summary>
        /// Reads the template machine data for this machine's id and copies four values over the
        /// current ones: aux take-down, clamp config, intarsia drive type and possible carrier
        /// types.
        /// </summary>
        private void OnResetOptionCommandExecute()
        {
            var templateSettings = DependencyInjectionFactory.GetInstance<IMachineData>();
            templateSettings.Read(MachineData.Attrib.BaseData.DalranixMcId);
            MachineData.Attrib.AuxTakeDown.IsEnabled = templateSettings.Attrib.AuxTakeDown.IsEnabled;
            MachineData.Attrib.Clamp.UsedConfigId = templateSettings.Attrib.Clamp.UsedConfigId;
            MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = templateSettings.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType;
            MachineData.Attrib.SupportedYc.PossibleYcTypes = templateSettings.Attrib.SupportedYc.PossibleYcTypes;
            // Clamp items are rebuilt only after the clamp config id has been copied.
            InitClampItems();
            OnPropertyChanged(() => IsAuxTakeDownUsed);
            OnPropertyChanged(() => SelectedClampItem);
            OnPropertyChanged(() => HasIntarsia1Yc);
            OnPropertyChanged(() => IsYarnCarrierType1Selected);
            OnPropertyChanged(() => IsYarnCarrierType2Selected);
        }

        /// <summary>
        /// Normalizes stored values for an unattached machine so each selection is one of the
        /// offered choices, falling back to the first option when the stored one is not offered.
        /// </summary>
        private void InitUnattachedMachineData()
        {
            var gauge = GaugeDefinition.Find(MachineData.Attrib.Gauges.GaugeId);
            // Same fallback as in GaugesDataChanged, but through the property, so the chosen gauge
            // id is written to the machine.
            SelectedGauge = AvailableGauges.Contains(gauge) == true ? gauge : AvailableGauges[0];

            SelectedSetupType = MachineData.Attrib.Setup.PossibleSetupTypes.Contains(MachineData.Attrib.Setup.Type) ? MachineData.Attrib.Setup.Type : MachineData.Attrib.Setup.PossibleSetupTypes.First();
            // Tandem cannot stay enabled on a machine where it is not available.
            if (MachineData.Attrib.Tandem.IsEnabled && !MachineData.Attrib.Tandem.IsAvailable)
            {
                MachineData.Attrib.Tandem.IsEnabled = false;
            }

            IsTandemEnabled = MachineData.Attrib.Tandem.IsEnabled;

            var actualTandemCouplingWidth = MachineData.Attrib.Tandem.CouplingWidth.ToString();
            // If the stored width is not among the offered widths, the first offered width is
            // used; a null or empty list leaves the stored width as it is.
            if (MachineData.Attrib.Tandem.IsAvailable && !AvailableTandemCouplingWidth.Contains(actualTandemCouplingWidth))
            {
                var widths = AvailableTandemCouplingWidth;
                if (widths != null && widths.Any())
                    actualTandemCouplingWidth = widths.First();
            }

            // When tandem is unavailable, the setter ignores this assignment and the field stays
            // null.
            SelectedTandemCouplingWidth = actualTandemCouplingWidth;
            var availableMachineMemoryConfig = MachineData.Attrib.MemoryUpgrade.PossibleMachineMemoryConfigurations.ToList();
            if (availableMachineMemoryConfig.Count > 0)
            {
                SelectedMachineMemoryConfiguration = availableMachineMemoryConfig[0].QCPUType;
            }

            // When both lists have entries, this second assignment is the one that remains.
            if (AvailableMachineMemoryConfigurations.Count > 0)
            {
                SelectedMachineMemoryConfiguration = AvailableMachineMemoryConfigurations[0];
            }

            // Disabling plush goes through the setter, and the cam function cleanup there runs
            // only when enabling, so nothing is removed here.
            if (!IsPlushAvailable && IsPlushSelected)
            {
                IsPlushSelected = false;
            }
        }

        /// <summary>
        /// Restores the panel states written by SaveUiSettings. A missing element or a different
        /// root name keeps all defaults, unknown attributes are skipped, a missing attribute keeps
        /// its field, and a value bool.TryParse cannot read sets the field to false.
        /// </summary>
        private void LoadUiSettings()
        {
            XElement element = InterProcessData.GetUiSettingsMachineConfigurationMachineSelectionDialogV2();

            if (element == null)
                return;

            if (element.Name.LocalName != "MachineConfigurationVmSettings")
                return;

            foreach (XAttribute xAttribute in element.Attributes())
            {
                switch (xAttribute.Name.LocalName)
                {
                    case "IsCommonSettingsExpanded":
                        bool.TryParse(xAttribute.Value, out isCommonSettingsExpanded);
                        break;
                    case "IsOptionsExpanded":
                        bool.TryParse(xAttribute.Value, out isOptionsExpanded);
                        break;
                    case "IsSystemFunctionsExpanded":
                        bool.TryParse(xAttribute.Value, out isSystemFunctionsExpanded);
                        break;
                    case "IsTechnicYarnPresetExpanded":
                        bool.TryParse(xAttribute.Value, out isTechnicYarnPresetExpanded);
                        break;
                    case "IsPresserFootExpanded":
                        bool.TryParse(xAttribute.Value, out isPresserFootExpanded);
                        break;
                    case "IsFeedWheelExpanded":
                        bool.TryParse(xAttribute.Value, out isFeedWheelExpanded);
                        break;
                }
            }

            OnPropertyChanged(() => IsCommonSettingsExpanded);
            OnPropertyChanged(() => IsOptionsExpanded);
            OnPropertyChanged(() => IsSystemFunctionsExpanded);
            OnPropertyChanged(() => IsPresserFootExpanded);
            OnPropertyChanged(() => IsFeedWheelExpanded);
            OnPropertyChanged(() => IsTechnicYarnPresetExpanded);
        }

        /// <summary>
        /// Writes all six flags as attributes of the root element that LoadUiSettings checks for,
        /// so both methods must keep the same names.
        /// </summary>
        private void SaveUiSettings()
        {
            XElement element = new XElement("MachineConfigurationVmSettings",
                new XAttribute("IsCommonSettingsExpanded", isCommonSettingsExpanded.ToString()),
                new XAttribute("IsOptionsExpanded", isOptionsExpanded.ToString()),
                new XAttribute("IsSystemFunctionsExpanded", isSystemFunctionsExpanded.ToString()),
                new XAttribute("IsTechnicYarnPresetExpanded", isTechnicYarnPresetExpanded.ToString()),
                new XAttribute("IsPresserFootExpanded", isPresserFootExpanded.ToString()),
                new XAttribute("IsFeedWheelExpanded", isFeedWheelExpanded.ToString()));

            InterProcessData.SetUiSettingsMachineConfigurationMachineSelectionDialogV2(element);
        }

        /// <summary>
        /// Shows the device selection dialog modally and on top. Only a normal exit with a selected
        /// device copies its IP address and online id, through the setters so the view is notified.
        /// </summary>
        private void OpenSnsDialogCommandExecute()
        {
            IMachineSnsSelectionDialog snsSelectionDialog = DependencyInjectionFactory.GetInstance<IMachineSnsSelectionDialog>();
            ((IDialogBase)snsSelectionDialog).Topmost = true;
            ((IDialogBase)snsSelectionDialog).DoModal();

            if (((IDialogBase)snsSelectionDialog).ExitState == DialogExitState.Normal && snsSelectionDialog.SelectedDevice != null)
            {
                IpAddress = snsSelectionDialog.SelectedDevice.IpAdress;
                SelanNumber = snsSelectionDialog.SelectedDevice.OnlineId;
            }
        }

        private void OnOpenTemplateFileCommandExecute()
        {
            ProcessStarter.OpenUserTemplateEditor(FileNameConfigurationTemplate);
        }

        private void OnOpenKwTemplateFileCommandExecute()
        {
            ProcessStarter.OpenUserTemplateEditor(FileNameKwConfigurationTemplate);
        }

        /// <summary>
        /// An empty name and a file missing on disk both disable the open and remove commands.
        /// </summary>
        private bool OnOpenTemplateFileCommandCanExecute(object obj)
        {
            return !string.IsNullOrEmpty(FileNameConfigurationTemplate) && File.Exists(FileNameConfigurationTemplate);
        }

        private bool OnOpenKwTemplateFileCommandCanExecute(object obj)
        {
            return !string.IsNullOrEmpty(FileNameKwConfigurationTemplate) && File.Exists(FileNameKwConfigurationTemplate);
        }

        private bool OnChangeKwConfigTemplateFolderCommandCanExecute(object obj)
        {
            return Features.IsFeatureEnabled(FeatureKind.OrgaPlatformV2);
        }

        /// <summary>
        /// Despite its folder wording, the dialog picks one *.ctpl file. Cancel leaves everything
        /// unchanged; otherwise the file's folder becomes the next starting folder and the full
        /// path is stored as the template.
        /// </summary>
        private void OnChangeConfigTemplateFolderCommandExecute()
        {
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog { IsFolderPicker = false, InitialDirectory = MachineConfigurationPath };
            openFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ConfigurationTemplateExtension_Label"].ToString(), "*.ctpl"));
            // The active window, if there is one, becomes the dialog's owner.
            Window wnd = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            CommonFileDialogResult dialogResult = openFileDialog.ShowDialog(wnd);
            if (dialogResult == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string path = Path.GetDirectoryName(openFileDialog.FileName);
            MachineConfigurationPath = path;
            FileNameConfigurationTemplate = openFileDialog.FileName;

            // Needed because the displayed name is computed from the template path.
            OnPropertyChanged(() => ConfigurationTemplateFileName);
        }

        /// <summary>
        /// Same flow as the plain template command, but the result is stored as the KW template.
        /// </summary>
        private void OnChangeKwConfigTemplateFolderCommandExecute()
        {
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog { IsFolderPicker = false, InitialDirectory = MachineConfigurationPath };
            openFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ConfigurationTemplateExtension_Label"].ToString(), "*.ctpl"));
            Window wnd = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            CommonFileDialogResult dialogResult = openFileDialog.ShowDialog(wnd);
            if (dialogResult == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string path = Path.GetDirectoryName(openFileDialog.FileName);
            MachineConfigurationPath = path;
            FileNameKwConfigurationTemplate = openFileDialog.FileName;

            OnPropertyChanged(() => ConfigurationTemplateKwFileName);
        }

        /// <summary>
        /// Clears the path to an empty string, which empties the displayed name and makes the open
        /// and remove checks fail.
        /// </summary>
        private void OnRemoveConfigFileCommandExecute()
        {
            FileNameConfigurationTemplate = string.Empty;
            OnPropertyChanged(() => ConfigurationTemplateFileName);
        }

        private void OnRemoveKwConfigFileCommandExecute()
        {
            FileNameKwConfigurationTemplate = string.Empty;
            OnPropertyChanged(() => ConfigurationTemplateKwFileName);
        }

        #endregion
    }
}
