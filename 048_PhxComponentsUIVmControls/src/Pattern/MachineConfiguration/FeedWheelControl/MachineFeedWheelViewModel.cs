/*
 * View model for choosing a machine's feed wheel type and side, working directly on the feed wheel
 * settings in IMachineData. The constructor builds fixed side and type lists. InitFeedWheel then
 * prunes the type list to what the machine supports and selects the current type and side.
 * Selection setters write back at once, a new type through SetNewFeedWheel and a new side through
 * SetNewSide. UpdateMachineData repeats the pruning and selection for new machine data. The
 * internal selection steps assign fields directly so that loading a selection never writes back to
 * the machine.
 */
using System.Collections.ObjectModel;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.DataBasics;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.FeedWheelControl;

public class MachineFeedWheelViewModel : BindingBase
{
    #region Fields

    private bool isEditable;
    private bool isFeedWheelPossible;
    private FeedWheelTypeInfo selectedFeedWheelType;
    private FeedWheelSideInfo selectedFeedWheelSide;
    private bool isBtsrVisible;
    private bool isLglVisible;
    private bool isSerialMemmingerVisible;

    #endregion

    #region CTor

    public MachineFeedWheelViewModel(IMachineData machineData, bool isCalledFromSelection)
    {
        MachineData = machineData;
        IsCalledFromSelection = isCalledFromSelection;

        List<FeedWheelSideInfo> tmpList = new()
        {
            new FeedWheelSideInfo {FeedWheelSide = FeedWheelSide.Left, Text = Translation["MachineConfiguration_FeedWheel_Side_Left"].ToString()},
            new FeedWheelSideInfo {FeedWheelSide = FeedWheelSide.Right, Text = Translation["MachineConfiguration_FeedWheel_Side_Right"].ToString()},
            new FeedWheelSideInfo {FeedWheelSide = FeedWheelSide.LeftAndRight, Text = Translation["MachineConfiguration_FeedWheel_Side_LeftAndRight"].ToString()}
        };
        PossibleFeedWheelSide = new ObservableCollection<FeedWheelSideInfo>();
        PossibleFeedWheelSide.AddRange(tmpList);
        // Set through the field because the property setter reads the current selection, still
        // null here, and would also write the side into the machine data.
        selectedFeedWheelSide = PossibleFeedWheelSide.First(x => x.FeedWheelSide == FeedWheelSide.LeftAndRight);

        List<FeedWheelTypeInfo> tmpList2 = new()
        {
            new FeedWheelTypeInfo {FeedWheelType = FeedWheelType.None, Text = Translation["Fournisseur_Type_None_Label"].ToString()},
            new FeedWheelTypeInfo {FeedWheelType = FeedWheelType.Memminger_EFS_Serial, Text = Translation["MachineConfiguration_FeedWheel_Type_SerialMemminger"].ToString()},
            new FeedWheelTypeInfo {FeedWheelType = FeedWheelType.Memminger_EFS_CAN, Text = Translation["MachineConfiguration_FeedWheel_Type_CanMemminger"].ToString()},
            new FeedWheelTypeInfo {FeedWheelType = FeedWheelType.BTSR_CAN, Text = Translation["MachineConfiguration_FeedWheel_Type_CanBTSR"].ToString()},
            new FeedWheelTypeInfo {FeedWheelType = FeedWheelType.LGL_CAN, Text = Translation["MachineConfiguration_FeedWheel_Type_CanLGL"].ToString()}
        };
        PossibleFeedWheelType = new ObservableCollection<FeedWheelTypeInfo>();
        // All five types start in the list; CheckIfFeedWheelIsSet later removes the serial
        // Memminger, BTSR and LGL entries when the machine does not report them as valid.
        PossibleFeedWheelType.AddRange(tmpList2);

        InitFeedWheel();
    }

    #endregion

    #region Properties

    public IMachineData MachineData { get; set; }

    public bool IsFeedWheelPossible
    {
        get => isFeedWheelPossible;
        set
        {
            if (IsFeedWheelPossible != value)
            {
                isFeedWheelPossible = value;
                OnAutoPropertyChanged(nameof(IsFeedWheelPossible));
            }
        }
    }

    /// <summary>
    /// Computed from machine data with no backing field, so it has to be raised by hand whenever
    /// the active type changes, as the type setter and CheckIfFeedWheelIsSet do.
    /// </summary>
    public bool IsFeedWheelEnabled => MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() != FeedWheelType.None;

    public bool IsEditable
    {
        get => isEditable;
        set
        {
            if (IsEditable != value)
            {
                isEditable = value;
                OnAutoPropertyChanged(nameof(IsEditable));
            }
        }
    }

    public bool IsSerialMemmingerVisible
    {
        get => isSerialMemmingerVisible;
        set
        {
            if (IsSerialMemmingerVisible != value)
            {
                isSerialMemmingerVisible = value;
                OnAutoPropertyChanged(nameof(IsSerialMemmingerVisible));
            }
        }
    }

    public bool IsBtsrVisible
    {
        get => isBtsrVisible;
        set
        {
            if (IsBtsrVisible != value)
            {
                isBtsrVisible = value;
                OnAutoPropertyChanged(nameof(IsBtsrVisible));
            }
        }
    }

    public bool IsLglVisible
    {
        get => isLglVisible;
        set
        {
            if (IsLglVisible != value)
            {
                isLglVisible = value;
                OnAutoPropertyChanged(nameof(IsLglVisible));
            }
        }
    }

    public bool IsCalledFromSelection { get; set; }

    public FeedWheelSideInfo SelectedFeedWheelSide
    {
        get => selectedFeedWheelSide;
        set
        {
            // Reads value.FeedWheelSide directly, so the new value must not be null; choosing the
            // same side again does nothing.
            if (SelectedFeedWheelSide.FeedWheelSide != value.FeedWheelSide)
            {
                // Runs before the field is updated; it re-registers the currently selected type
                // under the new side.
                SetNewSide(value.FeedWheelSide);
                selectedFeedWheelSide = value;
                OnAutoPropertyChanged(nameof(SelectedFeedWheelSide));
            }
        }
    }

    public ObservableCollection<FeedWheelSideInfo> PossibleFeedWheelSide { get; set; }

    public ObservableCollection<FeedWheelTypeInfo> PossibleFeedWheelType { get; set; }

    public FeedWheelTypeInfo SelectedFeedWheelType
    {
        get => selectedFeedWheelType;
        set
        {
            // Same rule as the side setter: value must not be null, and reselecting the same type
            // is a no-op.
            if (SelectedFeedWheelType.FeedWheelType != value.FeedWheelType)
            {
                // The old type is read from the field before it is overwritten. Example: switching
                // from None to BTSR_CAN removes nothing, sets BTSR_CAN with the current side, and
                // reports None to BTSR_CAN to the IFournisseur service.
                SetNewFeedWheel(selectedFeedWheelType.FeedWheelType, value.FeedWheelType);
                selectedFeedWheelType = value;
                OnPropertyChanged(() => IsFeedWheelEnabled);
                OnAutoPropertyChanged(nameof(SelectedFeedWheelType));
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Entry texts are rewritten in place on the existing objects, and the collection properties
    /// are then raised so bindings pick up the new texts.
    /// </summary>
    public void OnLanguageChanged()
    {
        OnPropertyChanged(() => Translation);
        UpdateText();
        OnPropertyChanged(() => PossibleFeedWheelSide);
        OnPropertyChanged(() => PossibleFeedWheelType);
    }

    /// <summary>
    /// Replaces the source and reruns the pruning and selection, so entries dropped for the old
    /// machine can come back; all bindings are then refreshed.
    /// </summary>
    public void UpdateMachineData(IMachineData machineData)
    {
        MachineData = machineData;
        CheckIfFeedWheelIsSet();
        OnAllPropertiesChanged();
    }

    #endregion

    #region private Methods

    private void UpdateText()
    {
        // The side entries and the None type are never removed, so First is used for them. The
        // other types use FirstOrDefault and are skipped when absent, since three of them can be
        // pruned.
        PossibleFeedWheelSide.First(x => x.FeedWheelSide == FeedWheelSide.Left).Text = Translation["MachineConfiguration_FeedWheel_Side_Left"].ToString();
        PossibleFeedWheelSide.First(x => x.FeedWheelSide == FeedWheelSide.Right).Text = Translation["MachineConfiguration_FeedWheel_Side_Right"].ToString();
        PossibleFeedWheelSide.First(x => x.FeedWheelSide == FeedWheelSide.LeftAndRight).Text = Translation["MachineConfiguration_FeedWheel_Side_LeftAndRight"].ToString();

        PossibleFeedWheelType.First(x => x.FeedWheelType == FeedWheelType.None).Text = Translation["Fournisseur_Type_None_Label"].ToString();

        FeedWheelTypeInfo? serialMemmingerTypeInfo = PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.Memminger_EFS_Serial);
        if (serialMemmingerTypeInfo != null)
        {
            serialMemmingerTypeInfo.Text = Translation["MachineConfiguration_FeedWheel_Type_SerialMemminger"].ToString();
        }

        FeedWheelTypeInfo? canMemmingerTypeInfo = PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.Memminger_EFS_CAN);
        if (canMemmingerTypeInfo != null)
        {
            canMemmingerTypeInfo.Text = Translation["MachineConfiguration_FeedWheel_Type_CanMemminger"].ToString();
        }

        FeedWheelTypeInfo? btsrTypeInfo = PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.BTSR_CAN);
        if (btsrTypeInfo != null)
        {
            btsrTypeInfo.Text = Translation["MachineConfiguration_FeedWheel_Type_CanBTSR"].ToString();
        }

        FeedWheelTypeInfo? lglTypeInfo = PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.LGL_CAN);
        if (lglTypeInfo != null)
        {
            lglTypeInfo.Text = Translation["MachineConfiguration_FeedWheel_Type_CanLGL"].ToString();
        }
    }

    private void InitFeedWheel()
    {
        // Only sets the flag to true; the false case is handled in CheckIfFeedWheelIsSet.
        if (MachineData.Attrib.FeedWheel.ValidFeedWheelTypes().Any())
        {
            IsFeedWheelPossible = true;
        }

        CheckIfFeedWheelIsSet();
    }

    private void CheckIfFeedWheelIsSet()
    {
        // When the machine reports no valid types, only IsFeedWheelPossible is cleared. The list
        // and both selections stay as they were; on first construction the selected type then
        // remains null.
        if (MachineData.Attrib.FeedWheel.ValidFeedWheelTypes().Any())
        {
            IsFeedWheelPossible = true;

            IReadOnlyList<FeedWheelType> possibleFeedWheelTypes = MachineData.Attrib.FeedWheel.ValidFeedWheelTypes();

            // A presence test on the valid list. Example: if the valid types are Memminger_EFS_CAN
            // and LGL_CAN, the BTSR and serial Memminger entries are removed and the LGL entry is
            // kept.
            FeedWheelType btsr = possibleFeedWheelTypes.FirstOrDefault(x => x == FeedWheelType.BTSR_CAN);
            IsBtsrVisible = btsr == FeedWheelType.BTSR_CAN;
            if (!IsBtsrVisible)
            {
                PossibleFeedWheelType.RemoveAll(x => x.FeedWheelType == FeedWheelType.BTSR_CAN);
            }
            else
            {
                // Re-adds the entry when new machine data makes BTSR valid again; it is appended,
                // so the list order can differ from the original order.
                if (PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.BTSR_CAN) == null)
                {
                    PossibleFeedWheelType.Add(new FeedWheelTypeInfo { FeedWheelType = FeedWheelType.BTSR_CAN, Text = Translation["MachineConfiguration_FeedWheel_Type_CanBTSR"].ToString() });
                }
            }

            FeedWheelType lgl = possibleFeedWheelTypes.FirstOrDefault(x => x == FeedWheelType.LGL_CAN);
            IsLglVisible = lgl == FeedWheelType.LGL_CAN;
            if (!IsLglVisible)
            {
                PossibleFeedWheelType.RemoveAll(x => x.FeedWheelType == FeedWheelType.LGL_CAN);
            }
            else
            {
                if (PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.LGL_CAN) == null)
                {
                    PossibleFeedWheelType.Add(new FeedWheelTypeInfo { FeedWheelType = FeedWheelType.LGL_CAN, Text = Translation["MachineConfiguration_FeedWheel_Type_CanLGL"].ToString() });
                }
            }

            FeedWheelType serialMemminger = possibleFeedWheelTypes.FirstOrDefault(x => x == FeedWheelType.Memminger_EFS_Serial);
            IsSerialMemmingerVisible = serialMemminger == FeedWheelType.Memminger_EFS_Serial;
            if (!IsSerialMemmingerVisible)
            {
                PossibleFeedWheelType.RemoveAll(x => x.FeedWheelType == FeedWheelType.Memminger_EFS_Serial);
            }
            else
            {
                if (PossibleFeedWheelType.FirstOrDefault(x => x.FeedWheelType == FeedWheelType.Memminger_EFS_Serial) == null)
                {
                    PossibleFeedWheelType.Add(new FeedWheelTypeInfo { FeedWheelType = FeedWheelType.Memminger_EFS_Serial, Text = Translation["MachineConfiguration_FeedWheel_Type_SerialMemminger"].ToString() });
                }
            }

            // Uses PossibleFeedWheelTypes, not ValidFeedWheelTypes, to decide whether a wheel is
            // configured. First throws InvalidOperationException if the active type was pruned
            // from the list, or if its side is not one of the three sides.
            if (MachineData.Attrib.FeedWheel.PossibleFeedWheelTypes().Any())
            {
                FeedWheelType type = MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType();
                selectedFeedWheelType = PossibleFeedWheelType.First(x => x.FeedWheelType == type);

                FeedWheelSide side = MachineData.Attrib.FeedWheel.GetSide(selectedFeedWheelType.FeedWheelType);
                selectedFeedWheelSide = PossibleFeedWheelSide.First(x => x.FeedWheelSide == side);
                // The fields were assigned directly so the setters would not write back to machine
                // data, which is why each notification is raised by hand.
                OnPropertyChanged(() => SelectedFeedWheelSide);
                OnPropertyChanged(() => SelectedFeedWheelType);
                OnPropertyChanged(() => IsFeedWheelEnabled);
            }
            else
            {
                // The fallback selects None and leaves the side selection unchanged.
                selectedFeedWheelType = PossibleFeedWheelType.First(x => x.FeedWheelType == FeedWheelType.None);
                OnPropertyChanged(() => SelectedFeedWheelType);
                OnPropertyChanged(() => IsFeedWheelEnabled);
            }
        }
        else
        {
            IsFeedWheelPossible = false;
        }
    }

    private void SetNewFeedWheel(FeedWheelType oldFeedWheelType, FeedWheelType newFeedWheelType)
    {
        // There is no old registration to remove when the previous selection was None.
        if (oldFeedWheelType != FeedWheelType.None)
        {
            MachineData.Attrib.FeedWheel.RemoveFeedWheelType(oldFeedWheelType);
        }
        // Uses the side still selected, so the new type inherits the current side.
        MachineData.Attrib.FeedWheel.SetFeedWheel(newFeedWheelType, SelectedFeedWheelSide.FeedWheelSide);
            
        DependencyInjectionFactory.GetInstance<IFournisseur>()
            .ChangingFournisseurTechnology(MachineData.PatternCollection?.PatternProject, oldFeedWheelType, newFeedWheelType);
    }

    private void SetNewSide(FeedWheelSide newFeedWheelSide)
    {
        // The side is changed by removing and re-adding the same type, not by updating it in
        // place.
        MachineData.Attrib.FeedWheel.RemoveFeedWheelType(SelectedFeedWheelType.FeedWheelType);
        MachineData.Attrib.FeedWheel.SetFeedWheel(SelectedFeedWheelType.FeedWheelType, newFeedWheelSide);
    }

    #endregion
}
