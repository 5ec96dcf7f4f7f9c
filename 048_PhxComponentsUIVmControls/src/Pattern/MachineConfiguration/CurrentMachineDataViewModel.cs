/*
 * Backs the machine configuration page of a pattern project. It exposes one IMachineData
 * instance's gauges, tandem, plush, take-down, yarn carrier drive and online settings as bindable
 * properties, and writes user edits back into that data. Most edits go through SetMcData, which
 * wraps them in an AttributeChangesAgg transaction and drops them when the machine has no
 * PatternCollection; the plush setter, the option reset and the coupling-width refresh write
 * directly instead. Changes made elsewhere come back through the DataChanged events of the
 * attribute groups and through MachineChangedMessage, and their handlers refresh cached selections
 * and raise PropertyChanged. The constructor subscribes to these sources, and Cleanup must be
 * called to release them and to persist the expander states that LoadUiSettings restored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.MachineCreation;
using Phx.Components.UI.Dialogs.Pattern.MachineSnsSelection;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.FeedWheelControl;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.IMcViewModels;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierPropertiesTechPreset;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Framework;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration
{
  /// <summary>
  /// The view model also consumes MachineChangedMessage from the event aggregator. Handle acts only
  /// on messages that carry this very MachineData instance.
  /// </summary>
  [HelpTopic(HelpTopicId.MachineConfiguration)]
  public class CurrentMachineDataViewModel : MachineDataViewModelBase, IEventAggregatorConsumer<MachineChangedMessage>
  {
    /// <summary>
    /// Expander states start expanded. LoadUiSettings may overwrite these fields during
    /// construction, and SaveUiSettings writes them out again from Cleanup.
    /// </summary>
    private bool isCommonSettingsExpanded = true;
    /// <summary>
    /// Local selections mirror Gauges.GaugeId and NeedleHookGaugeId. Handlers set these fields
    /// directly, so a UI refresh does not write back to the machine. The only exception is the
    /// needle-head fallback in GaugesDataChanged, which goes through the property.
    /// </summary>
    private GaugeElement selectedGauge;
    private GaugeElement selectedNeedleHeadGauge;
    /// <summary>
    /// Kept as the string shown in the width list. The setter parses it back to an int for
    /// Tandem.CouplingWidth, and null becomes 0.
    /// </summary>
    private string selectedTandemCouplingWidth;
    private bool isOptionsExpanded = true;
    private bool isSystemFunctionsExpanded = true;
    private bool isTechnicYarnPresetExpanded = true;
    private bool isPresserFootExpanded = true;
    private bool isFeedWheelExpanded = true;
    private string machineTypeNameWidthAnnotations;
    private string annotations;
    private bool isTandemAvailableIconVisible;
    private bool isTandemEnabledIconVisible;
    /// <summary>
    /// Set only by SetTandemIcon, and only while tandem is available. For a machine without tandem
    /// it keeps whatever value it had before, initially null.
    /// </summary>
    private IMachineData machineDataAttributes;

    /// <summary>
    /// Initial selections are read before the DataChanged handlers are hooked. Handlers are
    /// attached only for a machine bound to a PatternCollection, while Cleanup removes them in
    /// every case.
    /// </summary>
    public CurrentMachineDataViewModel([NotNull] IMachineData machineData, [NotNull] IPatternProjectDataViewModel patternProjectDataViewModel)
      : base(machineData)
    {
      this.PatternProjectDataViewModel = patternProjectDataViewModel;
      // A detached machine gets no seeded gauge, needle-head or coupling-width selection and no
      // change handlers. SelectedGauge therefore starts null and NeedleCount shows empty.
      if (this.MachineData.PatternCollection != null)
      {
        this.InitAttachedMachineData();
        this.MachineData.Attrib.Plush.DataChanged += new EventHandler<System.EventArgs<PlushProperties>>(this.PlushDataChanged);
        this.MachineData.Attrib.AuxTakeDown.DataChanged += new EventHandler<System.EventArgs<AuxTakeDownProperties>>(this.AuxTakeDownDataChanged);
        this.MachineData.Attrib.SupportedYc.DataChanged += new EventHandler<System.EventArgs<SupportedYcProperties>>(this.SupportedYcDataChanged);
        this.MachineData.Attrib.Gauges.DataChanged += new EventHandler<System.EventArgs<GaugeProperties>>(this.GaugesDataChanged);
        this.MachineData.Attrib.Tandem.DataChanged += new EventHandler<System.EventArgs<TandemProperties>>(this.TandemDataChanged);
        this.MachineData.Attrib.Clamp.DataChanged += new EventHandler<System.EventArgs<ClampProperties>>(this.ClampDataChanged);
      }
      this.ChangeMachineCommand = new ActionCommand(new Action(this.OnChangeMachineCommandExecute));
      this.ResetOptionsCommand = new ActionCommand(new Action(this.OnResetOptionCommandExecute));
      this.SaveMachineConfigurationCommand = new ActionCommand(new Action(this.OnSaveMachineConfigurationCommandExecute));
      this.OpenSnsDialogCommand = new ActionCommand(new Action(this.OpenSnsDialogCommandExecute));
      this.UpdateMachineIdentifier();
      // The technic preset editor gets a table view model from CreateTempTableYcViewModel, built
      // from the machine's own TableYc and TableTechnicColor.
      ITableYcViewModel tableYcViewModel = patternProjectDataViewModel.CreateTempTableYcViewModel(machineData.Attrib.BaseData.TableYc, machineData.Attrib.BaseData.TableTechnicColor, false);
      this.YcDomainTechPresetViewModel = new YcDomainTechPresetViewModel(tableYcViewModel, machineData);
      // The two preset view models reference each other: the properties view model is built with
      // the domain view model and then stored back on it. UpdateMachineData repeats the same
      // pairing when the machine changes.
      YarnCarrierPropertiesTechPresetViewModel presetViewModel = new YarnCarrierPropertiesTechPresetViewModel(patternProjectDataViewModel, machineData, this.YcDomainTechPresetViewModel);
      this.YcDomainTechPresetViewModel.YarnCarrierPropertiesTechPresetViewModel = presetViewModel;
      // Subscribing here makes Handle receive MachineChangedMessage. Cleanup must unsubscribe, or
      // the aggregator keeps delivering messages to this instance.
      Phx.Components.Infrastructure.EventAggregator.Subscribe(this);
      // Writes the expander fields directly and then raises their change notifications itself.
      this.LoadUiSettings();
      this.MachinePresserFootViewModel = new MachinePresserFootViewModel(this.MachineData, false);
      this.MachineFeedWheelViewModel = new MachineFeedWheelViewModel(this.MachineData, false);
      this.SetTandemIcon(this.MachineData);
    }

    public ActionCommand ChangeMachineCommand { get; }

    public ActionCommand SaveMachineConfigurationCommand { get; }

    public ActionCommand ResetOptionsCommand { get; }

    public ActionCommand OpenSnsDialogCommand { get; }

    public YcDomainTechPresetViewModel YcDomainTechPresetViewModel { get; set; }

    /// <summary>
    /// Filled by UpdateMachineIdentifier from BaseData.TypeName alone. Annotations are published
    /// separately through the Annotations property.
    /// </summary>
    public string MachineTypeNameWidthAnnotations
    {
      get => this.machineTypeNameWidthAnnotations;
      set
      {
        if (this.machineTypeNameWidthAnnotations == value)
          return;
        this.machineTypeNameWidthAnnotations = value;
        this.OnAutoPropertyChanged(nameof (MachineTypeNameWidthAnnotations));
      }
    }

    /// <summary>
    /// Holds BaseData.Annotations as reformatted by UpdateMachineIdentifier, one comma-terminated
    /// line per item.
    /// </summary>
    public string Annotations
    {
      get => this.annotations;
      set
      {
        if (this.Annotations == value)
          return;
        this.annotations = value;
        this.OnAutoPropertyChanged(nameof (Annotations));
      }
    }

    /// <summary>
    /// Reads and writes Online.IpAddr. On a detached machine SetMcData drops the write, but
    /// PropertyChanged is still raised, so a binding that re-reads the getter sees the unchanged
    /// address.
    /// </summary>
    public override string IpAddress
    {
      get => this.MachineData.Attrib.Online.IpAddr;
      set
      {
        if (!(this.MachineData.Attrib.Online.IpAddr != value))
          return;
        this.SetMcData<string>(TransactionId.AttributeChangesAgg, (Func<string>) (() => this.MachineData.Attrib.Online.IpAddr = value));
        this.OnAutoPropertyChanged(nameof (IpAddress));
      }
    }

    /// <summary>
    /// Follows the same pattern as IpAddress. OpenSnsDialogCommandExecute sets both from the chosen
    /// device.
    /// </summary>
    public override int SelanNumber
    {
      get => this.MachineData.Attrib.Online.SelanNumber;
      set
      {
        if (this.MachineData.Attrib.Online.SelanNumber == value)
          return;
        this.SetMcData<int>(TransactionId.AttributeChangesAgg, (Func<int>) (() => this.MachineData.Attrib.Online.SelanNumber = value));
        this.OnAutoPropertyChanged(nameof (SelanNumber));
      }
    }

    /// <summary>
    /// The six Is...Expanded properties track only UI expander state. They never touch machine data
    /// and are persisted through SaveUiSettings.
    /// </summary>
    public bool IsCommonSettingsExpanded
    {
      get => this.isCommonSettingsExpanded;
      set
      {
        if (this.IsCommonSettingsExpanded == value)
          return;
        this.isCommonSettingsExpanded = value;
        this.OnAutoPropertyChanged(nameof (IsCommonSettingsExpanded));
      }
    }

    public bool IsOptionsExpanded
    {
      get => this.isOptionsExpanded;
      set
      {
        if (this.IsOptionsExpanded == value)
          return;
        this.isOptionsExpanded = value;
        this.OnAutoPropertyChanged(nameof (IsOptionsExpanded));
      }
    }

    public bool IsSystemFunctionsExpanded
    {
      get => this.isSystemFunctionsExpanded;
      set
      {
        if (this.IsSystemFunctionsExpanded == value)
          return;
        this.isSystemFunctionsExpanded = value;
        this.OnAutoPropertyChanged(nameof (IsSystemFunctionsExpanded));
      }
    }

    public bool IsTechnicYarnPresetExpanded
    {
      get => this.isTechnicYarnPresetExpanded;
      set
      {
        if (this.IsTechnicYarnPresetExpanded == value)
          return;
        this.isTechnicYarnPresetExpanded = value;
        this.OnAutoPropertyChanged(nameof (IsTechnicYarnPresetExpanded));
      }
    }

    public bool IsPresserFootExpanded
    {
      get => this.isPresserFootExpanded;
      set
      {
        if (this.IsPresserFootExpanded == value)
          return;
        this.isPresserFootExpanded = value;
        this.OnAutoPropertyChanged(nameof (IsPresserFootExpanded));
      }
    }

    public bool IsFeedWheelExpanded
    {
      get => this.isFeedWheelExpanded;
      set
      {
        if (this.IsFeedWheelExpanded == value)
          return;
        this.isFeedWheelExpanded = value;
        this.OnAutoPropertyChanged(nameof (IsFeedWheelExpanded));
      }
    }

    /// <summary>
    /// True only in the two configuration editor project kinds, and only when the matching template
    /// file name is non-empty. Every other project kind gets false.
    /// </summary>
    public bool IsConfigurationFileVisible
    {
      get
      {
        if (this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MachineConfigurationEditor)
          return !string.IsNullOrEmpty(this.MachineData.Attrib.BaseData.FileNameConfigurationTemplate);
        return this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwMachineConfigurationEditor && !string.IsNullOrEmpty(this.MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate);
      }
    }

    /// <summary>
    /// Path.GetFileName strips the directory, so only the last path segment is shown.
    /// ConfigurationFilePath below returns the full stored value using the same project-kind
    /// choice.
    /// </summary>
    public string ConfigurationFileName
    {
      get
      {
        if (this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MachineConfigurationEditor)
          return System.IO.Path.GetFileName(this.MachineData.Attrib.BaseData.FileNameConfigurationTemplate);
        return this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwMachineConfigurationEditor ? System.IO.Path.GetFileName(this.MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate) : string.Empty;
      }
    }

    public string ConfigurationFilePath
    {
      get
      {
        if (this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MachineConfigurationEditor)
          return this.MachineData.Attrib.BaseData.FileNameConfigurationTemplate;
        return this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwMachineConfigurationEditor ? this.MachineData.Attrib.BaseData.FileNameKwConfigurationTemplate : string.Empty;
      }
    }

    /// <summary>
    /// Returns a resource key, not text. Without band take-down the roller wording is used,
    /// otherwise the belt wording. InitAttachedMachineData makes the same split for the take-down
    /// table flags.
    /// </summary>
    public string TakeDownTypeResourceString => !this.MachineData.Attrib.BandTakeDown.IsAvailable ? "MachineConfigurationControl_ReadonlyTextBox_RollerTakeDown" : "MachineConfigurationControl_ReadonlyTextBox_BeltTakeDown";

    public string TooltipForTechPresetReset
    {
      get
      {
        // Empty when the current DalranixMcId is not among the possible machines.
        IMcListItem mcListItem = this.MachineData.PossibleDalranixMachines.FirstOrDefault<IMcListItem>((Func<IMcListItem, bool>) (x => x.DalranixMachineID == this.MachineData.Attrib.BaseData.DalranixMcId));
        // The translated template is formatted with the matching machine's TypeName.
        return mcListItem != null ? string.Format(this.Translation["MachineConfigurationControl_TooltipQuickHelp_ResetTechnicPreset"].ToString(), (object) mcListItem.TypeName) : string.Empty;
      }
    }

    public bool IsTandemAvailableIconVisible
    {
      get => this.isTandemAvailableIconVisible;
      set
      {
        if (this.isTandemAvailableIconVisible == value)
          return;
        this.isTandemAvailableIconVisible = value;
        this.OnAutoPropertyChanged(nameof (IsTandemAvailableIconVisible));
      }
    }

    public bool IsTandemEnabledIconVisible
    {
      get => this.isTandemEnabledIconVisible;
      set
      {
        if (this.isTandemEnabledIconVisible == value)
          return;
        this.isTandemEnabledIconVisible = value;
        this.OnAutoPropertyChanged(nameof (IsTandemEnabledIconVisible));
      }
    }

    /// <summary>
    /// The tandem-enabled form puts the tandem needle count on both sides of a dash; for example,
    /// Tandem.NeedleCount 200 gives "200 - 200 " followed by the translated word and a space.
    /// Otherwise the gauge needle count is used. Both forms end in a space.
    /// </summary>
    public string MachineDataAdditionalName => !this.IsTandemEnabledIconVisible ? $"{this.MachineData.Attrib.Gauges.NeedleCount} {(object)this.Translation["Needles"]} " : $"{this.MachineData.Attrib.Tandem.NeedleCount} - {this.MachineData.Attrib.Tandem.NeedleCount} {(object)this.Translation["Needles"]} ";

    /// <summary>
    /// Non-null only after SetTandemIcon has seen a machine with tandem available.
    /// </summary>
    public IMachineData MachineDataAttributes => this.machineDataAttributes;

    public IEnumerable<YcTypeItemViewModel> SupportedYcTypeViewModels
    {
      get
      {
        // Builds a new filtered list on every get. The order follows the factory's item list, not
        // the machine's SupportedYc list. Each call creates fresh YcTypeItemViewModel objects, so
        // instance identity does not carry over between notifications.
        var ycTypeViewModel = Factory.GetYcTypeViewModel();
        List<YcType> supportedYcTypes = new List<YcType>();
        foreach (IMcAttribSupportedYcItem allSupportedYcType in (IEnumerable<IMcAttribSupportedYcItem>) this.MachineData.Attrib.SupportedYc.AllSupportedYcTypes)
          supportedYcTypes.Add(allSupportedYcType.YcType);
        // SMPLXb is dropped unless its feature flag is on, even when the machine lists it.
        if (!Phx.Framework.Features.IsFeatureEnabled(FeatureKind.YcType_SMPLXb))
          supportedYcTypes.Remove(YcType.SMPLXb);
        return ycTypeViewModel.Items.Where(itm => supportedYcTypes.Contains(itm.Value)).ToList().Select(itm => new YcTypeItemViewModel(itm, this.MachineData, true)).ToList();
      }
    }

    /// <summary>
    /// Unlike the SetMcData setters, this writes IsEnabled even on a detached machine. Only the
    /// transaction is skipped when there is no PatternCollection.
    /// </summary>
    public override bool IsPlushSelected
    {
      get => this.MachineData.Attrib.Plush.IsEnabled;
      set
      {
        if (this.MachineData.Attrib.Plush.IsEnabled == value)
          return;
        // The transaction opens before the IsEnabled write and closes after all cam function
        // removals, so the toggle and the removals form one unit.
        TransactionUnit transactionUnit = this.MachineData.PatternCollection == null ? (TransactionUnit) null : new TransactionUnit(TransactionId.AttributeChangesAgg, true);
        this.MachineData.Attrib.Plush.IsEnabled = value;
        // Enabling plush clears conflicting cam functions. Disabling removes nothing and restores
        // nothing.
        if (value)
        {
          // Which plush systems are cleaned depends on tandem: TandemSystem1/2 when tandem is
          // enabled, otherwise System1/System2.
          IControlDataEnums.KnittingSystem[] knittingSystemArray = new IControlDataEnums.KnittingSystem[2]
          {
            this.MachineData.Attrib.Tandem.IsEnabled ? this.MachineData.Attrib.Plush.TandemSystem1 : this.MachineData.Attrib.Plush.System1,
            this.MachineData.Attrib.Tandem.IsEnabled ? this.MachineData.Attrib.Plush.TandemSystem2 : this.MachineData.Attrib.Plush.System2
          };
          CarriageDirection[] carriageDirectionArray = new CarriageDirection[2]
          {
            CarriageDirection.RightToLeft,
            CarriageDirection.LeftToRight
          };
          // Visits 2 systems × 2 carriage directions = 4 combinations. Each visit handles the
          // front bed first, then the back bed.
          foreach (IControlDataEnums.KnittingSystem system in knittingSystemArray)
          {
            foreach (CarriageDirection carriage in carriageDirectionArray)
            {
              IReadOnlyList<SysFunction> source1 = this.MachineData.Attrib.CamFunction.ValidCamFunctions(system, IControlDataEnums.NeedleBed.FrontBed, carriage);
              IReadOnlyList<SysFunction> source2 = this.MachineData.Attrib.CamFunction.ValidCamFunctions(system, IControlDataEnums.NeedleBed.BackBed, carriage);
              IEnumerable<SysFunction> sysFunctions = source1.Where<SysFunction>((Func<SysFunction, bool>) (sysFunction => this.MachineData.Attrib.CamFunction.HasCamFunction(system, IControlDataEnums.NeedleBed.FrontBed, carriage, sysFunction)));
              // On the front bed only the listed functions are removed, and only when present.
              // Every other front-bed function stays.
              Func<SysFunction, bool> predicate1 = (Func<SysFunction, bool>) (sysFunction => sysFunction == SysFunction.f1TO || sysFunction == SysFunction.f2TP || sysFunction == SysFunction.f3TS || sysFunction == SysFunction.f4TU || sysFunction == SysFunction.f6TY || sysFunction == SysFunction.TOTAL_PRESSER);
              foreach (SysFunction sysFunction in sysFunctions.Where<SysFunction>(predicate1))
                this.MachineData.Attrib.CamFunction.RemoveCamFunction(system, IControlDataEnums.NeedleBed.FrontBed, carriage, sysFunction);
              IEnumerable<SysFunction> sysFunctions1 = source2.Where<SysFunction>((Func<SysFunction, bool>) (sysFunction => this.MachineData.Attrib.CamFunction.HasCamFunction(system, IControlDataEnums.NeedleBed.BackBed, carriage, sysFunction)));
              // On the back bed every present function is removed except TOTAL_PRESSER. This
              // reverses the front-bed rule, where TOTAL_PRESSER is one of the functions removed.
              Func<SysFunction, bool> predicate2 = (Func<SysFunction, bool>) (sysFunction => sysFunction != SysFunction.TOTAL_PRESSER);
              foreach (SysFunction sysFunction in sysFunctions1.Where<SysFunction>(predicate2))
                this.MachineData.Attrib.CamFunction.RemoveCamFunction(system, IControlDataEnums.NeedleBed.BackBed, carriage, sysFunction);
            }
          }
        }
        if (transactionUnit != null)
          transactionUnit.Close();
        this.OnAutoPropertyChanged(nameof (IsPlushSelected));
      }
    }

    /// <summary>
    /// After the write the tandem icons are recomputed, because their state combines IsAvailable
    /// and IsEnabled.
    /// </summary>
    public override bool IsTandemEnabled
    {
      get => this.MachineData.Attrib.Tandem.IsEnabled;
      set
      {
        if (this.MachineData.Attrib.Tandem.IsEnabled == value)
          return;
        this.SetMcData<bool>(TransactionId.AttributeChangesAgg, (Func<bool>) (() => this.MachineData.Attrib.Tandem.IsEnabled = value));
        this.OnAutoPropertyChanged(nameof (IsTandemEnabled));
        this.SetTandemIcon(this.MachineData);
      }
    }

    /// <summary>
    /// Acts as one half of a radio pair. Setting false is ignored, and setting true while Fl1 is
    /// already active does nothing. The switch runs through ChangeYarnCarrierDrive, which does
    /// nothing without a PatternCollection.
    /// </summary>
    public override bool IsYarnCarrierType1Selected
    {
      get => this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.Fl1;
      set
      {
        if (!value || this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.Fl1)
          return;
        this.SetMcData(TransactionId.AttributeChangesAgg, (Action) (() => this.ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType.Fl1)));
        // SupportedYcTypeViewModels is re-raised so its items are rebuilt after the drive change.
        this.OnPropertyChanged<IEnumerable<YcTypeItemViewModel>>((Expression<Func<IEnumerable<YcTypeItemViewModel>>>) (() => this.SupportedYcTypeViewModels));
        this.OnAutoPropertyChanged(nameof (IsYarnCarrierType1Selected));
      }
    }

    /// <summary>
    /// Mirror of IsYarnCarrierType1Selected for Fl2.
    /// UpdateMachineDependentYarnCarrierDataOnClampItemChange sets this to true to move away from
    /// an unavailable Fl1.
    /// </summary>
    public override bool IsYarnCarrierType2Selected
    {
      get => this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.Fl2;
      set
      {
        if (!value || this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.Fl2)
          return;
        this.SetMcData(TransactionId.AttributeChangesAgg, (Action) (() => this.ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType.Fl2)));
        this.OnPropertyChanged<IEnumerable<YcTypeItemViewModel>>((Expression<Func<IEnumerable<YcTypeItemViewModel>>>) (() => this.SupportedYcTypeViewModels));
        this.OnAutoPropertyChanged(nameof (IsYarnCarrierType2Selected));
      }
    }

    [NotNull]
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Empty until a gauge is selected. On a detached machine that happens only through the
    /// SelectedGauge setter.
    /// </summary>
    public string NeedleCount => this.selectedGauge == null ? string.Empty : this.MachineData.Attrib.Gauges.NeedleCount.ToString();

    /// <summary>
    /// Also empty while the base class reports IsTandemAvailable as false.
    /// </summary>
    public string NeedleCountTandemWorkingArea => this.selectedGauge == null || !this.IsTandemAvailable ? string.Empty : this.MachineData.Attrib.Tandem.NeedleCount.ToString();

    /// <summary>
    /// The machine's gauge changes only when the new element differs from Gauges.GaugeId and the
    /// machine is attached. The needle-head list is then rebuilt from the stored GaugeId. A null
    /// value clears the local selection only.
    /// </summary>
    public GaugeElement SelectedGauge
    {
      get => this.selectedGauge;
      set
      {
        if (this.selectedGauge != value)
        {
          this.selectedGauge = value;
          if (value != null && (int) value.Id != (int) this.MachineData.Attrib.Gauges.GaugeId && this.MachineData.PatternCollection != null)
            this.ChangeGauge(this.MachineData.PatternCollection, value.Id);
          this.InitAvailableNeedleHeadGauges(this.MachineData.Attrib.Gauges.GaugeId);
          this.OnAutoPropertyChanged(nameof (SelectedGauge));
        }
      }
    }

    /// <summary>
    /// Returns without prompting when the gauge is unchanged. Otherwise the stitch-length question
    /// is asked before the transaction opens, and both answers proceed; the answer only decides
    /// valuesShouldBeKept. The old id is captured first, so the dependency service receives both
    /// the old and the new gauge.
    /// </summary>
    public void ChangeGauge(IPatternCollection patternCollection, byte newGauge)
    {
      byte gaugeId = this.MachineData.Attrib.Gauges.GaugeId;
      if ((int) gaugeId == (int) newGauge)
        return;
      bool valuesShouldBeKept = this.ShouldKeepStitchLengthValues();
      using (new TransactionUnit(TransactionId.AttributeChangesAgg, true))
        DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().ChangeGauge(patternCollection, newGauge, gaugeId, valuesShouldBeKept);
    }

    /// <summary>
    /// Returns true only when the user answers Yes. Any other result returns false.
    /// </summary>
    internal bool ShouldKeepStitchLengthValues()
    {
      string str = this.Translation["MessageBox_McGaugeChanged_TitleChangeStitchLength"].ToString();
      return PhxMessageBox.Show(this.Translation["MessageBox_McGaugeChanged_TextChangeStitchLength"].ToString(), str, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
    }

    /// <summary>
    /// Writes NeedleHookGaugeId only when the element id differs from the stored one. A null value
    /// changes only the local selection. GaugesDataChanged uses this setter to push a fallback id
    /// into the machine.
    /// </summary>
    public override GaugeElement SelectedNeedleHeadGauge
    {
      get => this.selectedNeedleHeadGauge;
      set
      {
        if (this.selectedNeedleHeadGauge != value)
        {
          this.selectedNeedleHeadGauge = value;
          if (value != null && (int) value.Id != (int) this.MachineData.Attrib.Gauges.NeedleHookGaugeId)
            this.SetMcData<int>(TransactionId.AttributeChangesAgg, (Func<int>) (() => this.MachineData.Attrib.Gauges.NeedleHookGaugeId = (int) value.Id));
          this.OnAutoPropertyChanged(nameof (SelectedNeedleHeadGauge));
        }
      }
    }

    /// <summary>
    /// Like the other SetMcData setters, a detached machine keeps its value, but the notification
    /// is still raised.
    /// </summary>
    public override bool IsAuxTakeDownUsed
    {
      get => this.MachineData.Attrib.AuxTakeDown.IsEnabled;
      set
      {
        if (this.MachineData.Attrib.AuxTakeDown.IsEnabled == value)
          return;
        this.SetMcData<bool>(TransactionId.AttributeChangesAgg, (Func<bool>) (() => this.MachineData.Attrib.AuxTakeDown.IsEnabled = value));
        this.OnAutoPropertyChanged(nameof (IsAuxTakeDownUsed));
      }
    }

    /// <summary>
    /// Ignored while tandem is unavailable, so the field keeps its old value. After the write, the
    /// width list and both working-area strings are re-raised because they derive from the coupling
    /// width.
    /// </summary>
    public string SelectedTandemCouplingWidth
    {
      get => this.selectedTandemCouplingWidth;
      set
      {
        if (!this.IsTandemAvailable || this.selectedTandemCouplingWidth == value)
          return;
        this.selectedTandemCouplingWidth = value;
        this.SetMcData<int>(TransactionId.AttributeChangesAgg, (Func<int>) (() => this.MachineData.Attrib.Tandem.CouplingWidth = value != null ? int.Parse(value) : 0));
        bool isEnabled = this.MachineData.Attrib.Tandem.IsEnabled;
        this.MachineData.Attrib.Tandem.IsEnabled = isEnabled;
        this.OnAutoPropertyChanged(nameof (SelectedTandemCouplingWidth));
        this.OnPropertyChanged<ReadOnlyCollection<string>>((Expression<Func<ReadOnlyCollection<string>>>) (() => this.AvailableTandemCouplingWidth));
        this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.TandemWorkingArea));
        this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.NeedleCountTandemWorkingArea));
      }
    }

    public int DalranixMachineId => this.MachineData.Attrib.BaseData.DalranixMcId;

    public int Classification => this.MachineData.Attrib.BaseData.DkNo;

    /// <summary>
    /// Re-raises Translation and forwards the language change to each child view model. These
    /// children must already exist, which construction guarantees.
    /// </summary>
    public override void ChangeLanguage()
    {
      this.OnPropertyChanged<TranslationDictionary>((Expression<Func<TranslationDictionary>>) (() => this.Translation));
      this.MachineCamFunctionsViewModel.OnLanguageChanged();
      this.MachineCamModificationsViewModel.OnLanguageChanged();
      this.MachinePresserFootViewModel.OnLanguageChanged();
      this.MachineFeedWheelViewModel.OnLanguageChanged();
      this.YcDomainTechPresetViewModel.YarnCarrierPropertiesTechPresetViewModel.OnLanguageChanged();
    }

    /// <summary>
    /// Unsubscribes, saves the expander states, then detaches the DataChanged handlers from the
    /// current MachineData.
    /// </summary>
    public override void Cleanup()
    {
      Phx.Components.Infrastructure.EventAggregator.Unsubscribe((object) this);
      this.SaveUiSettings();
      this.MachineData.Attrib.Plush.DataChanged -= new EventHandler<System.EventArgs<PlushProperties>>(this.PlushDataChanged);
      this.MachineData.Attrib.AuxTakeDown.DataChanged -= new EventHandler<System.EventArgs<AuxTakeDownProperties>>(this.AuxTakeDownDataChanged);
      this.MachineData.Attrib.SupportedYc.DataChanged -= new EventHandler<System.EventArgs<SupportedYcProperties>>(this.SupportedYcDataChanged);
      this.MachineData.Attrib.Gauges.DataChanged -= new EventHandler<System.EventArgs<GaugeProperties>>(this.GaugesDataChanged);
      this.MachineData.Attrib.Tandem.DataChanged -= new EventHandler<System.EventArgs<TandemProperties>>(this.TandemDataChanged);
      this.MachineData.Attrib.Clamp.DataChanged -= new EventHandler<System.EventArgs<ClampProperties>>(this.ClampDataChanged);
    }

    /// <summary>
    /// Reacts only to a message about this exact instance, compared by reference. It then rebuilds
    /// every dependent selection and child view model and raises a blanket change notification.
    /// </summary>
    public void Handle(MachineChangedMessage message)
    {
      if (message.MachineData != this.MachineData)
        return;
      this.MachineData = message.MachineData;
      this.UpdateMachineIdentifier();
      this.UpdateMachineData();
      this.MachinePresserFootViewModel.UpdateMachineData(this.MachineData);
      this.MachineFeedWheelViewModel.UpdateMachineData(this.MachineData);
      this.OnAllPropertiesChanged();
    }

    /// <summary>
    /// Writes the six expander flags as "True"/"False" attributes under the element name that
    /// LoadUiSettings checks for. The attribute names must stay in step with the switch in
    /// LoadUiSettings.
    /// </summary>
    public void SaveUiSettings()
    {
      XElement xelement = new XElement((XName) "MachineConfigurationVmSettings", (object) new XAttribute((XName) "IsCommonSettingsExpanded", (object) this.isCommonSettingsExpanded.ToString()), (object) new XAttribute((XName) "IsOptionsExpanded", (object) this.isOptionsExpanded.ToString()), (object) new XAttribute((XName) "IsTechnicYarnPresetExpanded", (object) this.isTechnicYarnPresetExpanded.ToString()), (object) new XAttribute((XName) "IsSystemFunctionsExpanded", (object) this.isSystemFunctionsExpanded.ToString()), (object) new XAttribute((XName) "IsPresserFootExpanded", (object) this.isPresserFootExpanded.ToString()), (object) new XAttribute((XName) "IsFeedWheelExpanded", (object) this.isFeedWheelExpanded.ToString()));
      this.InterProcessData.SetUiSettingsMachineConfigurationPageV2(xelement);
    }

    /// <summary>
    /// Rebuilds the tech preset pair and the selection lists in the same order used by the
    /// constructor. It then derives the intarsia availability flags from AllSupportedYcTypes.
    /// </summary>
    private void UpdateMachineData()
    {
      ITableYcViewModel tableYcViewModel = this.PatternProjectDataViewModel.CreateTempTableYcViewModel(this.MachineData.Attrib.BaseData.TableYc, this.MachineData.Attrib.BaseData.TableTechnicColor, false);
      this.YcDomainTechPresetViewModel = new YcDomainTechPresetViewModel(tableYcViewModel, this.MachineData);
      YarnCarrierPropertiesTechPresetViewModel presetViewModel = new YarnCarrierPropertiesTechPresetViewModel(this.PatternProjectDataViewModel, this.MachineData, this.YcDomainTechPresetViewModel);
      this.YcDomainTechPresetViewModel.YarnCarrierPropertiesTechPresetViewModel = presetViewModel;
      this.MachineCamFunctionsViewModel.UpdateMachineData(this.MachineData);
      this.MachineCamModificationsViewModel.UpdateMachineData(this.MachineData);
      this.InitAvailableGauges();
      this.InitAvailableNeedleHeadGauges(this.MachineData.Attrib.Gauges.GaugeId);
      this.InitAvailableTandemCouplingWidth();
      this.InitAvailableMachineMemoryConfigurations();
      this.InitClampItems();
      // HasIntarsia1Yc is true when any supported type is Intarsia1, and
      // IsYarnCarrierType2Available is true when any supported type is Intarsia2.
      this.HasIntarsia1Yc = this.MachineData.Attrib.SupportedYc.AllSupportedYcTypes.FirstOrDefault<IMcAttribSupportedYcItem>((Func<IMcAttribSupportedYcItem, bool>) (x => x.YcType == YcType.Intarsia1)) != null;
      this.IsYarnCarrierType2Available = this.MachineData.Attrib.SupportedYc.AllSupportedYcTypes.FirstOrDefault<IMcAttribSupportedYcItem>((Func<IMcAttribSupportedYcItem, bool>) (x => x.YcType == YcType.Intarsia2)) != null;
      if (this.MachineData.PatternCollection != null)
      {
        this.InitAttachedMachineData();
        // Removing before adding keeps exactly one handler per event, whether or not the
        // constructor already attached one.
        this.MachineData.Attrib.Plush.DataChanged -= new EventHandler<System.EventArgs<PlushProperties>>(this.PlushDataChanged);
        this.MachineData.Attrib.Plush.DataChanged += new EventHandler<System.EventArgs<PlushProperties>>(this.PlushDataChanged);
        this.MachineData.Attrib.AuxTakeDown.DataChanged -= new EventHandler<System.EventArgs<AuxTakeDownProperties>>(this.AuxTakeDownDataChanged);
        this.MachineData.Attrib.AuxTakeDown.DataChanged += new EventHandler<System.EventArgs<AuxTakeDownProperties>>(this.AuxTakeDownDataChanged);
        this.MachineData.Attrib.SupportedYc.DataChanged -= new EventHandler<System.EventArgs<SupportedYcProperties>>(this.SupportedYcDataChanged);
        this.MachineData.Attrib.SupportedYc.DataChanged += new EventHandler<System.EventArgs<SupportedYcProperties>>(this.SupportedYcDataChanged);
        this.MachineData.Attrib.Gauges.DataChanged -= new EventHandler<System.EventArgs<GaugeProperties>>(this.GaugesDataChanged);
        this.MachineData.Attrib.Gauges.DataChanged += new EventHandler<System.EventArgs<GaugeProperties>>(this.GaugesDataChanged);
        this.MachineData.Attrib.Tandem.DataChanged -= new EventHandler<System.EventArgs<TandemProperties>>(this.TandemDataChanged);
        this.MachineData.Attrib.Tandem.DataChanged += new EventHandler<System.EventArgs<TandemProperties>>(this.TandemDataChanged);
        this.MachineData.Attrib.Clamp.DataChanged -= new EventHandler<System.EventArgs<ClampProperties>>(this.ClampDataChanged);
        this.MachineData.Attrib.Clamp.DataChanged += new EventHandler<System.EventArgs<ClampProperties>>(this.ClampDataChanged);
      }
      this.SetTandemIcon(this.MachineData);
    }

    /// <summary>
    /// Returns without notifications when nothing is stored or the root name differs. Attributes
    /// missing from the element keep their current value. A present but unparsable value sets the
    /// flag to false, because bool.TryParse writes false on failure. Parsing ignores case, so
    /// "True" and "true" both work.
    /// </summary>
    private void LoadUiSettings()
    {
      XElement data = this.InterProcessData.GetUiSettingsMachineConfigurationPageV2();
      if (data == null || data.Name.LocalName != "MachineConfigurationVmSettings")
        return;
      foreach (XAttribute attribute in data.Attributes())
      {
        switch (attribute.Name.LocalName)
        {
          case "IsCommonSettingsExpanded":
            bool.TryParse(attribute.Value, out this.isCommonSettingsExpanded);
            continue;
          case "IsOptionsExpanded":
            bool.TryParse(attribute.Value, out this.isOptionsExpanded);
            continue;
          case "IsSystemFunctionsExpanded":
            bool.TryParse(attribute.Value, out this.isSystemFunctionsExpanded);
            continue;
          case "IsTechnicYarnPresetExpanded":
            bool.TryParse(attribute.Value, out this.isTechnicYarnPresetExpanded);
            continue;
          case "IsPresserFootExpanded":
            bool.TryParse(attribute.Value, out this.isPresserFootExpanded);
            continue;
          case "IsFeedWheelExpanded":
            bool.TryParse(attribute.Value, out this.isFeedWheelExpanded);
            continue;
          default:
            continue;
        }
      }
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsCommonSettingsExpanded));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsOptionsExpanded));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsSystemFunctionsExpanded));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsTechnicYarnPresetExpanded));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsPresserFootExpanded));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsFeedWheelExpanded));
    }

    /// <summary>
    /// After a clamp change, machine-dependent yarn carrier and project data are refreshed, but
    /// only when attached. If Fl1 is selected but no longer available, the drive switches to Fl2
    /// through the property setter, which also needs a PatternCollection.
    /// </summary>
    protected override void UpdateMachineDependentYarnCarrierDataOnClampItemChange()
    {
      IPatternCollection patternCollection = this.MachineData.PatternCollection;
      if (patternCollection != null)
      {
        IMachineDataDependencies instance = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
        instance.UpdateYcTableMachineDependentData(patternCollection.PatternProject, true);
        instance.UpdateMachineDependendData(patternCollection.PatternProject);
      }
      if (this.IsYarnCarrierType1Selected && !this.IsYarnCarrierType1Available)
        this.IsYarnCarrierType2Selected = true;
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsYarnCarrierType1Available));
    }

    /// <summary>
    /// Does nothing for a detached machine, so the radio setters have no effect there.
    /// </summary>
    protected override void ChangeYarnCarrierDrive(IntarsiaYarnCarrierDriveType yarnCarrierDriveType)
    {
      if (this.MachineData.PatternCollection == null)
        return;
      DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().ChangeIntarsiaYarnCarrierDrive(this.MachineData.PatternCollection, this.MachineData, yarnCarrierDriveType);
    }

    private void AuxTakeDownDataChanged(object sender, System.EventArgs<AuxTakeDownProperties> e)
    {
      if (e.Argument != AuxTakeDownProperties.IsEnabled)
        return;
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsAuxTakeDownUsed));
    }

    /// <summary>
    /// Resolved from the container on every access.
    /// </summary>
    private IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

    /// <summary>
    /// The tandem icons are recomputed from MachineData once the modal dialog returns.
    /// </summary>
    private void OnChangeMachineCommandExecute()
    {
      this.ApplicationService.SinglePatternService.OpenChangeMachineDialog(this.PatternProjectDataViewModel);
      this.SetTandemIcon(this.MachineData);
    }

    /// <summary>
    /// Reads the stock data for the same DalranixMcId into a fresh instance, then copies back only
    /// the take-down, clamp, drive type and possible carrier types. These writes happen without
    /// SetMcData, so they apply even to a detached machine.
    /// </summary>
    private void OnResetOptionCommandExecute()
    {
      IMachineData instance = DependencyInjectionFactory.GetInstance<IMachineData>();
      instance.Read(this.MachineData.Attrib.BaseData.DalranixMcId);
      this.MachineData.Attrib.AuxTakeDown.IsEnabled = instance.Attrib.AuxTakeDown.IsEnabled;
      this.MachineData.Attrib.Clamp.UsedConfigId = instance.Attrib.Clamp.UsedConfigId;
      this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = instance.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType;
      this.MachineData.Attrib.SupportedYc.PossibleYcTypes = instance.Attrib.SupportedYc.PossibleYcTypes;
    }

    /// <summary>
    /// Writes the backing field instead of the setter, then raises the notification itself. The
    /// selection becomes null when no clamp item has the stored ConfigID.
    /// </summary>
    private void ClampDataChanged(object sender, System.EventArgs<ClampProperties> e)
    {
      if (e.Argument != ClampProperties.UsedConfigId)
        return;
      this.selectedClampItem = this.ClampItems.FirstOrDefault<MachineAttribClampItemViewModel>((Func<MachineAttribClampItemViewModel, bool>) (m => m.ConfigID == this.MachineData.Attrib.Clamp.UsedConfigId));
      this.OnPropertyChanged<MachineAttribClampItemViewModel>((Expression<Func<MachineAttribClampItemViewModel>>) (() => this.SelectedClampItem));
    }

    /// <summary>
    /// On a GaugeId change the gauge list is rebuilt and the stored gauge selected, falling back to
    /// the first available gauge when the stored one is not offered. The needle-head gauge is kept
    /// if still offered; otherwise the first offered one is set through the property, which also
    /// writes it to NeedleHookGaugeId. Both lists must be non-empty, because index 0 is read.
    /// </summary>
    private void GaugesDataChanged(object sender, System.EventArgs<GaugeProperties> e)
    {
      switch (e.Argument)
      {
        case GaugeProperties.GaugeId:
          this.InitAvailableGauges();
          GaugeElement gaugeElement = GaugeDefinition.Find((byte) this.MachineData.Attrib.Gauges.GaugeId);
          this.selectedGauge = this.AvailableGauges.Contains(gaugeElement) ? gaugeElement : this.AvailableGauges[0];
          this.InitAvailableNeedleHeadGauges(this.MachineData.Attrib.Gauges.GaugeId);
          GaugeElement needleHeadGauges = GaugeDefinition.Find((byte) this.MachineData.Attrib.Gauges.NeedleHookGaugeId);
          if (needleHeadGauges != null && this.AvailableNeedleHeadGauges.Contains(needleHeadGauges))
            this.selectedNeedleHeadGauge = needleHeadGauges;
          else
            this.SelectedNeedleHeadGauge = this.AvailableNeedleHeadGauges[0];
          this.OnPropertyChanged<GaugeElement>((Expression<Func<GaugeElement>>) (() => this.SelectedGauge));
          this.OnPropertyChanged<GaugeElement>((Expression<Func<GaugeElement>>) (() => this.SelectedNeedleHeadGauge));
          this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.NeedleCount));
          this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.TandemWorkingArea));
          this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.NeedleCountTandemWorkingArea));
          break;
        // A needle-hook change only rebuilds the list. The local selection is not re-synchronized
        // here.
        case GaugeProperties.NeedleHookGaugeId:
          this.InitAvailableNeedleHeadGauges(this.MachineData.Attrib.Gauges.GaugeId);
          break;
      }
    }

    /// <summary>
    /// Seeds local selections from the stored machine values without writing them back. With tandem
    /// available and a stored width not in the offered list, the first offered width is shown
    /// instead. For example, stored 0 with offered "120","180" shows "120", while
    /// Tandem.CouplingWidth stays 0.
    /// </summary>
    private void InitAttachedMachineData()
    {
      this.selectedGauge = this.AvailableGauges.FirstOrDefault<GaugeElement>((Func<GaugeElement, bool>) (e => e.Id == this.MachineData.Attrib.Gauges.GaugeId));
      this.OnPropertyChanged<GaugeElement>((Expression<Func<GaugeElement>>) (() => this.SelectedGauge));
      this.InitAvailableNeedleHeadGauges(this.MachineData.Attrib.Gauges.GaugeId);
      this.selectedNeedleHeadGauge = this.AvailableNeedleHeadGauges.FirstOrDefault<GaugeElement>((Func<GaugeElement, bool>) (e => e.Id == this.MachineData.Attrib.Gauges.NeedleHookGaugeId));
      this.OnPropertyChanged<GaugeElement>((Expression<Func<GaugeElement>>) (() => this.SelectedNeedleHeadGauge));
      string widthString = this.MachineData.Attrib.Tandem.CouplingWidth.ToString();
      if (this.MachineData.Attrib.Tandem.IsAvailable && !this.AvailableTandemCouplingWidth.Contains(widthString))
      {
        ReadOnlyCollection<string> couplingWidth = this.AvailableTandemCouplingWidth;
        if (couplingWidth != null && couplingWidth.Any<string>())
          widthString = ((IEnumerable<string>) couplingWidth).First<string>();
      }
      this.selectedTandemCouplingWidth = widthString;
      this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.SelectedTandemCouplingWidth));
      // The memory configuration is set twice: first to the QCPUType of the first possible
      // configuration, then to the first available entry when that list is non-empty. The second
      // value wins whenever both exist.
      List<IMcAttribMemoryUpgradeItem> list1 = this.MachineData.Attrib.MemoryUpgrade.PossibleMachineMemoryConfigurations.ToList<IMcAttribMemoryUpgradeItem>();
      if (list1.Count > 0)
        this.SelectedMachineMemoryConfiguration = list1[0].QCPUType;
      if (this.AvailableMachineMemoryConfigurations.Count > 0)
        this.SelectedMachineMemoryConfiguration = this.AvailableMachineMemoryConfigurations[0];
      // The take-down table lives on the pattern project, so a detached machine leaves it
      // untouched.
      if (this.MachineData.PatternCollection == null)
        return;
      // Shows exactly one of the two take-down data sets: WMF without band take-down, WBF with it.
      if (!this.MachineData.Attrib.BandTakeDown.IsAvailable)
      {
        this.MachineData.PatternCollection.PatternProject.TableTakeDownMain.IsShowWMFData = true;
        this.MachineData.PatternCollection.PatternProject.TableTakeDownMain.IsShowWBFData = false;
      }
      else
      {
        this.MachineData.PatternCollection.PatternProject.TableTakeDownMain.IsShowWMFData = false;
        this.MachineData.PatternCollection.PatternProject.TableTakeDownMain.IsShowWBFData = true;
      }
    }

    private void PlushDataChanged(object sender, System.EventArgs<PlushProperties> e) => this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsPlushSelected));

    /// <summary>
    /// Central gate for machine writes. With no PatternCollection the delegate is never invoked, so
    /// no write happens. Otherwise it runs inside the given transaction through
    /// TransactionManagerHelper.
    /// </summary>
    private void SetMcData<T>(TransactionId transactionId, Func<T> func)
    {
      if (this.MachineData.PatternCollection == null)
        return;
      TransactionManagerHelper.UseTransaction<T>(transactionId, func);
    }

    private void SetMcData(TransactionId transactionId, Action action)
    {
      if (this.MachineData.PatternCollection == null)
        return;
      TransactionManagerHelper.UseTransaction(transactionId, action);
    }

    /// <summary>
    /// Only drive-type changes matter. Both radio properties are re-raised because one turns on and
    /// the other off.
    /// </summary>
    private void SupportedYcDataChanged(object sender, System.EventArgs<SupportedYcProperties> e)
    {
      if (e.Argument != SupportedYcProperties.IntarsiaYarnCarrierDriveType)
        return;
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsYarnCarrierType1Selected));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsYarnCarrierType2Selected));
    }

    /// <summary>
    /// Other tandem properties are ignored. A new list of possible coupling widths re-picks the
    /// shown width with the same fallback as InitAttachedMachineData. It then sets Tandem.IsEnabled
    /// to true directly, outside SetMcData.
    /// </summary>
    private void TandemDataChanged(object sender, System.EventArgs<TandemProperties> e)
    {
      switch (e.Argument)
      {
        case TandemProperties.IsEnabled:
          this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsTandemEnabled));
          break;
        case TandemProperties.PossibleCouplingWidths:
          this.InitAvailableTandemCouplingWidth();
          string widthString = this.MachineData.Attrib.Tandem.CouplingWidth.ToString();
          if (this.MachineData.Attrib.Tandem.IsAvailable && !this.AvailableTandemCouplingWidth.Contains(widthString))
          {
            ReadOnlyCollection<string> couplingWidth = this.AvailableTandemCouplingWidth;
            if (couplingWidth != null && couplingWidth.Any<string>())
              widthString = ((IEnumerable<string>) couplingWidth).First<string>();
          }
          this.selectedTandemCouplingWidth = widthString;
          this.MachineData.Attrib.Tandem.IsEnabled = true;
          this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.TandemWorkingArea));
          this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.NeedleCountTandemWorkingArea));
          this.OnPropertyChanged<ReadOnlyCollection<string>>((Expression<Func<ReadOnlyCollection<string>>>) (() => this.AvailableTandemCouplingWidth));
          this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.SelectedTandemCouplingWidth));
          break;
      }
    }

    /// <summary>
    /// Annotations containing commas are split into one line per item, each ending in a comma
    /// except the last, and the first character of every later item is dropped. For example, "A, B,
    /// C" becomes "A,", "B,", "C" on separate lines. Without a comma the text is used unchanged,
    /// and null becomes empty.
    /// </summary>
    private void UpdateMachineIdentifier()
    {
      this.MachineTypeNameWidthAnnotations = this.MachineData.Attrib.BaseData.TypeName;
      if (!string.IsNullOrEmpty(this.MachineData.Attrib.BaseData.Annotations) && this.MachineData.Attrib.BaseData.Annotations.Contains(','))
      {
        string[] strArray = this.MachineData.Attrib.BaseData.Annotations.Split(',');
        string str = strArray[0] + "," + Environment.NewLine;
        for (int index = 1; index < strArray.Length; ++index)
        {
          str += strArray[index].Remove(0, 1);
          if (index != strArray.Length - 1)
            str = str + "," + Environment.NewLine;
        }
        this.Annotations = str;
      }
      else
        this.Annotations = !string.IsNullOrEmpty(this.MachineData.Attrib.BaseData.Annotations) ? this.MachineData.Attrib.BaseData.Annotations : string.Empty;
    }

    /// <summary>
    /// Saves a copy of the current machine as a new customer machine. The dialog gets the existing
    /// type names in lower case, while the proposed name is made unique against the original-case
    /// names. On OK the yarn carrier and technic color tables are copied into the dialog's machine
    /// before it is added. The dialog is cleaned up whatever the exit state.
    /// </summary>
    private void OnSaveMachineConfigurationCommandExecute()
    {
      IMachineCreationFromMachineAttributesDialog instance = DependencyInjectionFactory.GetInstance<IMachineCreationFromMachineAttributesDialog>();
      List<string> list1 = this.MachineData.PossibleDalranixMachines.Select<IMcListItem, string>((Func<IMcListItem, string>) (item => item.TypeName)).ToList<string>();
      List<string> list2 = this.MachineData.PossibleDalranixMachines.Select<IMcListItem, string>((Func<IMcListItem, string>) (item => item.TypeName.ToLower())).ToList<string>();
      IMachineData instance1 = DependencyInjectionFactory.GetInstance<IMachineData>();
      instance1.Init(this.MachineData);
      instance.Init(instance1, list2, this.CreateUniqueMachineName(this.MachineData.Attrib.BaseData.TypeName, list1));
      instance.Topmost = true;
      instance.DoModal();
      if (instance.ExitState == DialogExitState.OK)
      {
        this.MachineData.Attrib.BaseData.TableYc.CopyTo((ITableRefBase) instance.MachineData.Attrib.BaseData.TableYc);
        this.MachineData.Attrib.BaseData.TableTechnicColor.CopyTo((ITableRefBase) instance.MachineData.Attrib.BaseData.TableTechnicColor);
        // Nothing is saved, and no message is shown, when the customer machines folder id does not
        // resolve to a directory.
        if (this.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(ConstantId.CustomerMachinesFolderId) is IRepositoryDirectory repositoryDirectory)
        {
          // Appends after the highest existing sort index, or uses 1 for an empty folder. For
          // example, indexes 3 and 7 give 8.
          int sortIndex = 1;
          if (repositoryDirectory.Machines.Any<IRepositoryMachine>())
            sortIndex = (int) repositoryDirectory.Machines.Max<IRepositoryMachine>((Func<IRepositoryMachine, short>) (x => x.SortDescription.SortIndex())) + 1;
          RepositoryProviderResult providerResult = repositoryDirectory.AddMachine(instance.MachineData, (uint) sortIndex, out IRepositoryMachine _);
          if (providerResult != RepositoryProviderResult.Ok)
            this.HandleErrorsInProviderActions(providerResult, this.Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
        }
      }
      instance.Cleanup();
    }

    /// <summary>
    /// Maps each known error result to its translated message. Any unmapped value leaves the text
    /// empty, yet the Hand (error) box is still shown.
    /// </summary>
    private void HandleErrorsInProviderActions(RepositoryProviderResult response, string title)
    {
      string text = string.Empty;
      switch (response)
      {
        case RepositoryProviderResult.ErrorAccessDenied:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorAccessDenied"].ToString();
          break;
        case RepositoryProviderResult.ErrorDuplicateName:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorDuplicateName"].ToString();
          break;
        case RepositoryProviderResult.ErrorUndefined:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorUndefined"].ToString();
          break;
        case RepositoryProviderResult.ErrorFolderNotEmpty:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorFolderNotEmpty"].ToString();
          break;
        case RepositoryProviderResult.ErrorIdentifierAlreadyExists:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorIdentifierAlreadyExists"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoKnittingElement:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoKnittingElement"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoColorArrangement:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoColorArrangement"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoModuleArrangement:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoModuleArrangement"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoPatternElement:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoPatternElement"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoYarnType:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoYarnType"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoYarnTexture:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoYarnTexture"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoYarnWithColor:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoYarnWithColor"].ToString();
          break;
        case RepositoryProviderResult.ErrorSyncCanceled:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorSyncCanceled"].ToString();
          break;
        case RepositoryProviderResult.ErrorInvalidName:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorInvalidName"].ToString();
          break;
        case RepositoryProviderResult.ErrorNotSupported:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNotSupported"].ToString();
          break;
        case RepositoryProviderResult.ErrorProviderOutOfSyncWhileOffline:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorOutOfSyncOffline"].ToString();
          break;
        case RepositoryProviderResult.ErrorDirectoryNotFound:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorDirectoryNotFound"].ToString();
          break;
        case RepositoryProviderResult.ErrorNoMachine:
          text = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoMachine"].ToString();
          break;
      }
      PhxMessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Hand);
    }

    /// <summary>
    /// Appends (1), (2) and so on until the name is unused; for example, with "M" and "M(1)" taken
    /// the result is "M(2)". The check is case-sensitive, and a name that is already unused is
    /// returned as is.
    /// </summary>
    private string CreateUniqueMachineName(
      string originalName,
      List<string> alreadyUsedNames)
    {
      string str = originalName;
      int num = 0;
      if (alreadyUsedNames.Contains(str))
      {
        do
        {
          ++num;
          str = originalName + $"({(object) num})";
        }
        while (alreadyUsedNames.Contains(str));
      }
      return str;
    }

    /// <summary>
    /// Cancel, or no selected device, leaves the settings unchanged. The values go through the
    /// public setters, so on a detached machine SetMcData drops them.
    /// </summary>
    private void OpenSnsDialogCommandExecute()
    {
      IMachineSnsSelectionDialog instance = DependencyInjectionFactory.GetInstance<IMachineSnsSelectionDialog>();
      instance.Topmost = true;
      instance.DoModal();
      if (instance.ExitState != DialogExitState.OK || instance.SelectedDevice == null)
        return;
      this.IpAddress = instance.SelectedDevice.IpAdress;
      this.SelanNumber = instance.SelectedDevice.OnlineId;
    }

    /// <summary>
    /// There are three outcomes. Tandem unavailable hides both icons and leaves
    /// MachineDataAttributes as it was. Available but disabled shows the available icon. Available
    /// and enabled passes through the first branch and then the second, ending with only the
    /// enabled icon visible.
    /// </summary>
    private void SetTandemIcon(IMachineData machineData)
    {
      if (machineData.Attrib.Tandem.IsAvailable)
      {
        this.IsTandemAvailableIconVisible = true;
        this.IsTandemEnabledIconVisible = false;
        this.machineDataAttributes = machineData;
        this.OnPropertyChanged<IMachineData>((Expression<Func<IMachineData>>) (() => this.MachineDataAttributes));
      }
      if (machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled)
      {
        this.IsTandemAvailableIconVisible = false;
        this.IsTandemEnabledIconVisible = true;
        this.machineDataAttributes = machineData;
        this.OnPropertyChanged<IMachineData>((Expression<Func<IMachineData>>) (() => this.MachineDataAttributes));
      }
      if (machineData.Attrib.Tandem.IsAvailable)
        return;
      this.IsTandemAvailableIconVisible = false;
      this.IsTandemEnabledIconVisible = false;
    }
  }
}
