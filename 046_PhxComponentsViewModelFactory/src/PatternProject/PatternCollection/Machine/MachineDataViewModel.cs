/*
 * Presents one machine of a pattern collection to the UI. Its base data is exposed as read-through
 * properties, and edits of McOsVersion and TypeName are routed through transactions. It also
 * builds one child view model per machine attribute. The constructor wires each child to its
 * attribute and subscribes to the event aggregator. When Handle receives a MachineChangedMessage
 * for the same pattern collection, UpdateMachineData swaps the machine data, rebinds the children,
 * and raises MachineExchanged and a full property refresh. Cleanup detaches the listed children,
 * clears listeners and unsubscribes.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;

public class MachineDataViewModel : RepositoryBase, IMachineDataViewModel, IEventAggregatorConsumer<MachineChangedMessage>
{
    /// <summary>
    /// Holds the MachineExchanged listeners; it is fired once per UpdateMachineData and emptied in
    /// Cleanup.
    /// </summary>
    private readonly UiWeakEvent machineExchangedUiWeakEvent = new();

    #region Construction

    public MachineDataViewModel(PatternCollectionViewModel parentViewModel, IMachineData machineData)
    {
        ParentViewModel = parentViewModel;
        MachineData = machineData;

        // Each child receives this instance as parent plus the matching attribute from
        // MachineData.Attrib. UpdateMachineData later casts the child properties back to these
        // concrete classes, so assigning a different implementation of the interface here would
        // make that cast throw InvalidCastException.
        MachineAuxTakeDownViewModel = new MachineAuxTakeDownViewModel(this, MachineData.Attrib.AuxTakeDown);
        MachineBandTakeDownViewModel = new MachineBandTakeDownViewModel(this, MachineData.Attrib.BandTakeDown);
        MachineCamFunctionViewModel = new MachineCamFunctionViewModel(this, MachineData.Attrib.CamFunction);
        MachineClampViewModel = new MachineClampViewModel(this, MachineData.Attrib.Clamp);
        MachineCombViewModel = new MachineCombViewModel(this, MachineData.Attrib.Comb);
        MachineGaugesViewModel = new MachineGaugesViewModel(this, MachineData.Attrib.Gauges);
        MachineStitchLengthViewModel = new MachineStitchLengthViewModel(this, MachineData.Attrib.StitchLength);
        MachineMemoryUpgradeViewModel = new MachineMemoryUpgradeViewModel(this, MachineData.Attrib.MemoryUpgrade);
        MachineNeedleBedViewModel = new MachineNeedleBedViewModel(this, MachineData.Attrib.NeedleBed);
        MachinePlushViewModel = new MachinePlushViewModel(this, MachineData.Attrib.Plush);
        MachineSetupViewModel = new MachineSetupViewModel(this, MachineData.Attrib.Setup);
        MachineSupportedYcViewModel = new MachineSupportedYcViewModel(this, MachineData.Attrib.SupportedYc);
        MachineYcCompatibleViewModel = new MachineYcCompatibleViewModel(this, MachineData.Attrib.YcCompatible);
        MachineSystemViewModel = new MachineSystemViewModel(this, MachineData.Attrib.System);
        MachineSystemFunctionViewModel = new MachineSystemFunctionViewModel(this, MachineData.Attrib.SystemFunction);
        MachineTakeDownViewModel = new MachineTakeDownViewModel(this, MachineData.Attrib.TakeDown);
        MachineTandemViewModel = new MachineTandemViewModel(this, MachineData.Attrib.Tandem);
        MachineTrackYcConfigViewModel = new MachineTrackYcConfigViewModel(this, MachineData.Attrib.TrackYcConfig);
        MachineYcStaggerViewModel = new MachineYcStaggerViewModel(this, MachineData.Attrib.YcStagger);
        MachineYcSettingsViewModel = new MachineYcSettingsViewModel(this, MachineData.Attrib.YcSettings);
        MachineYarnMeasuringViewModel = new MachineYarnMeasuringViewModel(this, MachineData.Attrib.YarnMeasuring);
        MachineSintralViewModel = new MachineSintralViewModel(this, MachineData.Attrib.Sintral);
        MachineServoViewModel = new MachineServoViewModel(this, MachineData.Attrib.Servo);

        // This subscription is what routes MachineChangedMessage to Handle; Cleanup undoes it.
        EventAggregator.Subscribe(this);
        // Runs the sealed, empty SetBaseInformation, so construction adds no further setup.
        SetBaseInformation();
    }

    #endregion

    #region Properties

    /// <summary>
    /// This getter and the other base-data getters read MachineData.Attrib.BaseData on each access.
    /// After UpdateMachineData they return the new machine's values once OnAllPropertiesChanged
    /// tells the bindings.
    /// </summary>
    public string Annotations
    {
        get => MachineData.Attrib.BaseData.Annotations;
    }

    public int ClassId
    {
        get => MachineData.Attrib.BaseData.ClassId;
    }

    public int ComponentType
    {
        get => MachineData.Attrib.BaseData.ComponentType;
    }

    public string CPU
    {
        get => MachineData.Attrib.BaseData.CPU;
    }

    public int DkNo
    {
        get => MachineData.Attrib.BaseData.DkNo;
    }

    public string FullName
    {
        get => MachineData.Attrib.BaseData.FullName;
    }

    public int GenerationId
    {
        get => MachineData.Attrib.BaseData.GenerationId;
    }

    public bool IsKnitAndWear
    {
        get => MachineData.Attrib.BaseData.IsKnitAndWear;
    }

    public bool IsNotSupported
    {
        get => MachineData.Attrib.BaseData.IsNotSupported;
    }

    public IMachineAuxTakeDownViewModel MachineAuxTakeDownViewModel { get; }
    public IMachineBandTakeDownViewModel MachineBandTakeDownViewModel { get; }
    public IMachineCamFunctionViewModel MachineCamFunctionViewModel { get; }
    public IMachineClampViewModel MachineClampViewModel { get; }
    public IMachineCombViewModel MachineCombViewModel { get; }
    /// <summary>
    /// MachineData is the only property here with a setter; the child view-model properties are
    /// fixed at construction and are rebound rather than replaced when the machine changes.
    /// </summary>
    public IMachineData MachineData { get; private set; }
    public IMachineGaugesViewModel MachineGaugesViewModel { get; }
    public IMachineMemoryUpgradeViewModel MachineMemoryUpgradeViewModel { get; }
    public IMachineNeedleBedViewModel MachineNeedleBedViewModel { get; }
    public IMachinePlushViewModel MachinePlushViewModel { get; }
    public IMachineServoViewModel MachineServoViewModel { get; }
    public IMachineSetupViewModel MachineSetupViewModel { get; }
    public IMachineSintralViewModel MachineSintralViewModel { get; }
    public IMachineStitchLengthViewModel MachineStitchLengthViewModel { get; }
    public IMachineSupportedYcViewModel MachineSupportedYcViewModel { get; }
    public IMachineSystemFunctionViewModel MachineSystemFunctionViewModel { get; }
    public IMachineSystemViewModel MachineSystemViewModel { get; }
    public IMachineTakeDownViewModel MachineTakeDownViewModel { get; }
    public IMachineTandemViewModel MachineTandemViewModel { get; }
    public IMachineTrackYcConfigViewModel MachineTrackYcConfigViewModel { get; }
    public IMachineYarnMeasuringViewModel MachineYarnMeasuringViewModel { get; }
    public IMachineYcCompatibleViewModel MachineYcCompatibleViewModel { get; }
    public IMachineYcSettingsViewModel MachineYcSettingsViewModel { get; }
    public IMachineYcStaggerViewModel MachineYcStaggerViewModel { get; }

    public string McOsVersion
    {
        get => MachineData.Attrib.BaseData.McOsVersion;
        set
        {
            // An unchanged value opens no transaction; a different one is written to BaseData
            // inside an UpdateMachine transaction. TypeName follows the same pattern.
            if (McOsVersion != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.UpdateMachine, () => MachineData.Attrib.BaseData.McOsVersion = value);
            }
        }
    }

    public bool IsSystemSideKindVisiblePresserFootE
    {
        // Both presser-foot visibility flags are true only when CPU equals "EKC" exactly; string
        // == compares ordinally and case-sensitively, so "ekc" gives false.
        get => MachineData.Attrib.BaseData.CPU == "EKC";
    }

    public bool IsSystemSideKindVisiblePresserFootW
    {
        get => MachineData.Attrib.BaseData.CPU == "EKC";
    }

    public PatternCollectionViewModel ParentViewModel { get; }
    /// <summary>
    /// Exposes the same parent through its interface type for consumers that only need
    /// IPatternCollectionViewModel.
    /// </summary>
    public IPatternCollectionViewModel PatternCollectionViewModel => ParentViewModel;

    public int DalranixMcId
    {
        get => MachineData.Attrib.BaseData.DalranixMcId;
    }

    public string TypeName
    {
        get => MachineData.Attrib.BaseData.TypeName;
        set
        {
            if (TypeName != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.UpdateMachine, () => MachineData.Attrib.BaseData.TypeName = value);
            }
        }
    }

    public void Handle(MachineChangedMessage message)
    {
        // Messages for machines in other pattern collections are ignored; only a matching
        // PatternCollection triggers the swap.
        if (MachineData.PatternCollection == message.MachineData.PatternCollection)
        {
            UpdateMachineData(message.MachineData);
        }
    }

    #endregion

    #region Events

    public event EventHandler MachineExchanged
    {
        add => machineExchangedUiWeakEvent.Add(value);
        remove => machineExchangedUiWeakEvent.Remove(value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns false when Attrib is null. Otherwise true only for DalranixMcId 119, 189, 190 or
    /// 197; for example 191 gives false.
    /// </summary>
    public bool IsMachineSType()
    {
        if (MachineData.Attrib != null)
        {
            // DalranixMcId dereferences Attrib.BaseData, so the null check above must come first.
            var mcId = DalranixMcId;
            if (mcId is 119 or (>= 189 and <= 190) or 197)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Detaches the listed child view models, then clears the MachineExchanged listeners and leaves
    /// the event aggregator so Handle is no longer subscribed.
    /// </summary>
    public override void Cleanup()
    {
        ((ICleanup)MachineAuxTakeDownViewModel).Cleanup();
        ((ICleanup)MachineBandTakeDownViewModel).Cleanup();
        ((ICleanup)MachineClampViewModel).Cleanup();
        ((ICleanup)MachineCombViewModel).Cleanup();
        ((ICleanup)MachineGaugesViewModel).Cleanup();
        ((ICleanup)MachineMemoryUpgradeViewModel).Cleanup();
        ((ICleanup)MachinePlushViewModel).Cleanup();
        ((ICleanup)MachineSetupViewModel).Cleanup();
        ((ICleanup)MachineSupportedYcViewModel).Cleanup();
        ((ICleanup)MachineTandemViewModel).Cleanup();
        ((ICleanup)MachineTrackYcConfigViewModel).Cleanup();
        ((ICleanup)MachineYcStaggerViewModel).Cleanup();
        ((ICleanup)MachineYarnMeasuringViewModel).Cleanup();

        machineExchangedUiWeakEvent.Clear();
        EventAggregator.Unsubscribe(this);
    }

    /// <summary>
    /// The constructor calls this method. Sealing it keeps a derived class from overriding it with
    /// work that would run before that class's own constructor body.
    /// </summary>
    protected sealed override void SetBaseInformation()
    {
    }

    private void UpdateMachineData(IMachineData newMachineData)
    {
        // Replace the data first so each child rebinding below reads its attribute from the new
        // machine.
        MachineData = newMachineData;

        ((MachineAuxTakeDownViewModel)MachineAuxTakeDownViewModel).UpdateMachineData(MachineData.Attrib.AuxTakeDown);
        ((MachineBandTakeDownViewModel)MachineBandTakeDownViewModel).UpdateMachineData(MachineData.Attrib.BandTakeDown);
        ((MachineCamFunctionViewModel)MachineCamFunctionViewModel).UpdateMachineData(MachineData.Attrib.CamFunction);
        ((MachineClampViewModel)MachineClampViewModel).UpdateMachineData(MachineData.Attrib.Clamp);
        ((MachineCombViewModel)MachineCombViewModel).UpdateMachineData(MachineData.Attrib.Comb);
        ((MachineGaugesViewModel)MachineGaugesViewModel).UpdateMachineData(MachineData.Attrib.Gauges);
        ((MachineStitchLengthViewModel)MachineStitchLengthViewModel).UpdateMachineData(MachineData.Attrib.StitchLength);
        ((MachineMemoryUpgradeViewModel)MachineMemoryUpgradeViewModel).UpdateMachineData(MachineData.Attrib.MemoryUpgrade);
        ((MachineNeedleBedViewModel)MachineNeedleBedViewModel).UpdateMachineData(MachineData.Attrib.NeedleBed);
        ((MachinePlushViewModel)MachinePlushViewModel).UpdateMachineData(MachineData.Attrib.Plush);
        ((MachineSetupViewModel)MachineSetupViewModel).UpdateMachineData(MachineData.Attrib.Setup);
        ((MachineSupportedYcViewModel)MachineSupportedYcViewModel).UpdateMachineData(MachineData.Attrib.SupportedYc);
        ((MachineYcCompatibleViewModel)MachineYcCompatibleViewModel).UpdateMachineData(MachineData.Attrib.YcCompatible);
        ((MachineSystemViewModel)MachineSystemViewModel).UpdateMachineData(MachineData.Attrib.System);
        ((MachineSystemFunctionViewModel)MachineSystemFunctionViewModel).UpdateMachineData(MachineData.Attrib.SystemFunction);
        ((MachineTakeDownViewModel)MachineTakeDownViewModel).UpdateMachineData(MachineData.Attrib.TakeDown);
        ((MachineTandemViewModel)MachineTandemViewModel).UpdateMachineData(MachineData.Attrib.Tandem);
        ((MachineTrackYcConfigViewModel)MachineTrackYcConfigViewModel).UpdateMachineData(MachineData.Attrib.TrackYcConfig);
        ((MachineYcStaggerViewModel)MachineYcStaggerViewModel).UpdateMachineData(MachineData.Attrib.YcStagger);
        ((MachineYcSettingsViewModel)MachineYcSettingsViewModel).UpdateMachineData(MachineData.Attrib.YcSettings);
        ((MachineYarnMeasuringViewModel)MachineYarnMeasuringViewModel).UpdateMachineData(MachineData.Attrib.YarnMeasuring);
        ((MachineSintralViewModel)MachineSintralViewModel).UpdateMachineData(MachineData.Attrib.Sintral);
        ((MachineServoViewModel)MachineServoViewModel).UpdateMachineData(MachineData.Attrib.Servo);

        // Raises the FullName change explicitly; OnAllPropertiesChanged afterwards refreshes the
        // remaining bindings.
        UpdateFullName();

        // MachineExchanged fires only after the children are rebound, so listeners that read a
        // child view model see the new machine's attributes.
        machineExchangedUiWeakEvent.FireEvent(this, EventArgs.Empty);
        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Internal so other code in this assembly can request a FullName refresh without a full
    /// machine swap.
    /// </summary>
    internal void UpdateFullName()
    {
        OnPropertyChanged(() => FullName);
    }

    #endregion
}
