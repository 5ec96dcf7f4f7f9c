/*
 * Wraps one casting-off-combine control data record for display. The constructor derives a
 * translated DisplayText and a fixed indicator text and color from the record's instruction. The
 * instruction property reads and writes straight through to the record. Both derivations read the
 * instruction through the property getter, so they rely on the base constructor having stored the
 * record before the constructor body runs.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;


public class ControlDataItemTransferCastingOffCombineViewModel
    : ControlDataRepositoryItem<IControlDataTransferCastingOffCombineRw>, IControlDataItemTransferCastingOffCombineViewModel
{
    public ControlDataItemTransferCastingOffCombineViewModel(IControlDataTransferCastingOffCombineRw controlData)
        : base(controlData)
    {
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

	/// <summary>
	///     Gets or sets the control device command transfer casting off combine instruction
	/// </summary>
	public IControlDataEnums.TransferCastingOffCombine? TransferCastingOffCombineInstruction
	{
		get => ControlData.TransferCastingOffCombineInstruction;
		set
		{
			// A null assignment is ignored, so the instruction can be changed through this setter
			// but never cleared.
			if (!value.HasValue)
				return;
            
			var te = ControlData.TransferCastingOffCombineInstruction;
			var t = value;
            
			// Equal values return early, so reassigning the current instruction neither writes to
			// the record nor raises a change notification.
			if (te == t)
				return;
            
			ControlData.SetTransferCastingOffCombineInstruction(value.Value);
			OnAutoPropertyChanged();
		}
	}

    /// <summary>
    /// Updates all language dependent control data properties.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        // The text key stays empty when the instruction is null or matches neither arm, and that
        // empty key is still passed to Translation.
        var textId = string.Empty;
        if (TransferCastingOffCombineInstruction != null)
        {
            textId = TransferCastingOffCombineInstruction switch
            {
                IControlDataEnums.TransferCastingOffCombine.Off => "SymbolView_MenuItem_CdTransferCastingOffCombineOff",
                IControlDataEnums.TransferCastingOffCombine.On => "SymbolView_MenuItem_CdTransferCastingOffCombineOn",
                _ => textId
            };
        }

        DisplayText = Translation[textId].ToString();
    }

    /// <summary>
    /// Updates all not language dependent constant control data properties.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        // A null instruction leaves IndicatorText and IndicatorColor as they were.
        if (TransferCastingOffCombineInstruction.HasValue)
        {
            // Only Off and On are handled; any other value falls through and changes neither
            // indicator field.
            switch (TransferCastingOffCombineInstruction)
            {
                case IControlDataEnums.TransferCastingOffCombine.Off:
                {
                    // Off and On map to the fixed texts "0" and "1", each paired with the matching
                    // default off or on color.
                    IndicatorText = "0";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdDefaultOff;
                    break;
                }
                case IControlDataEnums.TransferCastingOffCombine.On:
                {
                    IndicatorText = "1";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorCdDefaultOn;
                    break;
                }
            }
        }
    }
}
