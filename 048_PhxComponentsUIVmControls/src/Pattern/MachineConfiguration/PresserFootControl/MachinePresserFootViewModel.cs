/*
 * Builds the presser foot rows for a machine, one PresserFootItemViewModel per knitting system
 * from 1 up to the machine's system count, and rebuilds them whenever the machine data is replaced
 * or reset. The constructor and UpdateMachineData rebuild the rows and then recompute
 * IsResetPossible. ResetPresserFoot writes None for both beds of each system into the machine data
 * and rebuilds the rows, but leaves IsResetPossible unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.UI.BasicControls.BaseClasses;
using KnittingSystem = Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem;
using NeedleBed = Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl;

public class MachinePresserFootViewModel : BindingBase
{
    private IEnumerable<PresserFootItemViewModel> presserFootItemViewModels;
    private bool isResetPossible;
    private bool isEditable;

    public MachinePresserFootViewModel(IMachineData machineData, bool isCalledFromSelection)
    {
        MachineData = machineData;
        
        // The rows are built before IsCalledFromSelection is assigned, so the rows created here
        // receive false for it; only later rebuilds pass the constructor's value.
        InitializePresserFootData();

        SetResetPossible();
        
        IsCalledFromSelection = isCalledFromSelection;
    }

    public bool IsPresserFootPossible { get; set; }

    public bool IsResetPossible
    {
        get => isResetPossible;
        set
        {
            if (IsResetPossible != value)
            {
                isResetPossible = value;
                
                OnAutoPropertyChanged();
            }
        }
    }
    
    public bool IsEditable
    {
        get => isEditable;
        set
        {
            if (IsEditable != value)
            {
                isEditable = value;
                
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets or sets the machine data.</summary>
    public IMachineData MachineData { get; set; }

    /// <summary>Gets or sets a value indicating whether this instance is called from pattern selection.</summary>
    public bool IsCalledFromSelection { get; set; }

    /// <summary>Gets or sets the presser foot view models.</summary>
    public IEnumerable<PresserFootItemViewModel> PresserFootViewModels
    {
        get => presserFootItemViewModels;
        set
        {
            if (!ReferenceEquals(PresserFootViewModels, value))
            {
                presserFootItemViewModels = value;
                
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Called when [language changed].</summary>
    public void OnLanguageChanged()
    {

        // Translation is raised on this view model first, then each row refreshes its own texts.
        OnPropertyChanged(() => Translation);

        presserFootItemViewModels.ForEach(itm => itm.OnLanguageChanged());
    }

    /// <summary>Updates the machine data.</summary>
    /// <param name="machineData">The machine data.</param>
    public void UpdateMachineData(IMachineData machineData)
    {
        MachineData = machineData;
        
        // Clearing first raises a change for null, then the rebuilt list raises a second change.
        PresserFootViewModels = null;

        InitializePresserFootData();

        SetResetPossible();
    }

    /// <summary>Resets the presser foot.</summary>
    public void ResetPresserFoot()
    {
        // Systems are numbered from 1, so a SysCount of 0 or less skips the loop and writes
        // nothing.
        for (int i = 1; i <= MachineData.Attrib.System.SysCount; i++)
        {
            // Enum.TryParse turns the digits, such as "2", into the enum value with that number.
            if (Enum.TryParse(i.ToString(), out KnittingSystem knittingSystem) )
            {
                // Front and rear are written separately, so each system ends with None on both
                // beds.
                MachineData.Attrib.PresserFoot.SetTypeID(knittingSystem, NeedleBed.Front, PresserFootTypeId.None);
                MachineData.Attrib.PresserFoot.SetTypeID(knittingSystem, NeedleBed.Rear, PresserFootTypeId.None);
            }
        }

        InitializePresserFootData();
    }

    /// <summary>Sets the reset possible.</summary>
    private void SetResetPossible()
    {
        // Reset is offered as soon as one system lists any possible front or rear type; with three
        // systems where only system 2 lists a rear type, the loop stops at 2 and the result is
        // true.
        bool isResetPossible = false;
        
        for (int i = 1; i <= MachineData.Attrib.System.SysCount; i++)
        {
            if (Enum.TryParse(i.ToString(), out KnittingSystem knittingSystem) )
            {
                if (MachineData.Attrib.PresserFoot.PossibleTypesFront(knittingSystem).Any() ||
                    MachineData.Attrib.PresserFoot.PossibleTypesRear(knittingSystem).Any())
                {
                    isResetPossible = true;

                    break;
                }
            }
        }

        IsResetPossible = isResetPossible;
    }

    /// <summary>Initializes the data.</summary>
    private void InitializePresserFootData()
    {
        var presserFootViewModels = new List<PresserFootItemViewModel>();

        for (int i = 1; i <= MachineData.Attrib.System.SysCount; i++)
        {
            if (Enum.TryParse(i.ToString(), out KnittingSystem knittingSystem) )
            {
                presserFootViewModels.Add(new PresserFootItemViewModel(MachineData, knittingSystem, IsCalledFromSelection));
            }
        }

        // A row counts here only when both its front and rear are disabled; the flag becomes true
        // if at least one such row exists, and false for an empty list.
        var disabledPresserFoots = presserFootViewModels.FirstOrDefault(x => !x.RearIsEnabled && !x.FrontIsEnabled);

        // This property's setter raises no change notification itself, unlike the list assigned
        // next.
        IsPresserFootPossible = disabledPresserFoots != null;
        
        PresserFootViewModels = presserFootViewModels;
    }
}
