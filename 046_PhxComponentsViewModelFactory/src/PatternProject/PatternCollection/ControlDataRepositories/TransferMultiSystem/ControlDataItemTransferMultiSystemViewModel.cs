/*
 * Wraps one multi-system transfer control data record for editing and display. Property setters
 * ignore null and unchanged values, write through to the record, and then refresh only the derived
 * values that depend on the changed field. A new instruction refreshes DisplayText, the indicator
 * and DisplayTextWithValue; MaxDistance refreshes the indicator; the distance from racking and the
 * two free-defined order values refresh DisplayTextWithValue. The constructor runs the same three
 * derivations once. Range bounds and possible-value lists from ValueRanges feed the editors, and
 * every read of the order validation builds a new validator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;


public class ControlDataItemTransferMultiSystemViewModel
    : ControlDataRepositoryItem<IControlDataTransferMultiSystemRw>, IControlDataItemTransferMultiSystemViewModel
{
    public ControlDataItemTransferMultiSystemViewModel(IControlDataTransferMultiSystemRw controlData)
        : base(controlData)
    {
        // None of the three derivations reads another's output, so their order here does not
        // matter. All three read the record that the base constructor has already stored.
        SetLanguageDependentProperties();
        SetFixedProperties();
        SetDisplayTextWithValue();
    }

    /// <summary>
    /// Gets or sets the control device command transfer multi system instruction.
    /// </summary>
    public IControlDataEnums.TransferMultiSystem? TransferMultiSystemInstruction
    {
        get => ControlData.TransferMultiSystemInstruction;
        set
        {
            // Null is ignored, so the instruction can be set but never cleared through this
            // setter.
            if (!value.HasValue)
                return;
            
            var currentInstruction = ControlData.TransferMultiSystemInstruction;
            var newInstruction = value;

            // Equal values return before any record write, recomputation or notification.
            if (currentInstruction == newInstruction)
                return;
            
            // Changing the instruction rebuilds the display texts and the indicator so that they
            // match the new instruction.
            ControlData.SetTransferMultiSystemInstruction(value.Value);
            // The displayed result depends on the instruction in every derivation, so all three
            // are rerun before the notification is raised.
            SetLanguageDependentProperties();
            SetFixedProperties();
            SetDisplayTextWithValue();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the control device command transfer direction instruction.
    /// </summary>
    public IControlDataEnums.TransferDirectionInstruction? TransferDirectionInstruction
    {
        get => ControlData.TransferDirectionInstruction;
        set
        {
            // Null is ignored in the same way as for the instruction.
            if (!value.HasValue)
                return;
            
            var currentDirection = ControlData.TransferDirectionInstruction;
            var newDirection = value;

            if (currentDirection == newDirection)
                return;
            
            // Only the record write and the notification happen here, because none of this class's
            // derived texts or indicator values read the direction.
            ControlData.SetTransferDirectionInstruction(value.Value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Get all Transfer Direction options.
    /// </summary>
    public IEnumerable<IControlDataEnums.TransferDirectionInstruction> TransferDirectionPossibleValues
    {
        get
        {
            // Yields every member of the direction enum in the order Enum.GetValues returns them.
            // The sequence is lazy, so each enumeration walks the enum again.
            foreach (var transferDirectionInstruction in
                     Enum.GetValues(typeof(IControlDataEnums.TransferDirectionInstruction)))
            {
                yield return (IControlDataEnums.TransferDirectionInstruction)transferDirectionInstruction;
            }
        }
    }

    /// <summary>
    /// Gets or sets the maximum distance.
    /// </summary>
    public byte? MaxDistance
    {
        get => ControlData.MaxDistance;
        set
        {
            if (!value.HasValue)
                return;
            
            // Both sides are compared as nullable ints, and an unchanged value returns before the
            // record is written.
            var currentMaxDistance = (int?)ControlData.MaxDistance;
            var newMaxDistance = (int?)value;

            if (currentMaxDistance == newMaxDistance)
                return;
            
            ControlData.SetMaxDistance(value.Value);
            OnAutoPropertyChanged();
            // The indicator color index and IndicatorValue both depend on the maximum distance, so
            // the indicator is rebuilt after the write. Here the rebuild runs after the
            // notification.
            SetFixedProperties();
        }
    }

    /// <summary>
    /// Enumerable.Range takes a start and a count, not an end, so the count is the maximum minus
    /// the minimum plus one and the values run from the minimum to the maximum.
    /// </summary>
    public IEnumerable<byte> MaxDistancePossibleValues =>
        Enumerable.Range(ValueRanges.Cd_TransferMultiSystem_MaxDistance_MinValue,
                ValueRanges.Cd_TransferMultiSystem_MaxDistance_MaxValue - ValueRanges.Cd_TransferMultiSystem_MaxDistance_MinValue + 1)
            .Select(value => (byte)value);

    /// <summary>
    /// Gets or sets the distance from racking.
    /// </summary>
    public byte? DistanceFromRacking
    {
        get => ControlData.DistanceFromRacking;
        set
        {
            if (!value.HasValue)
                return;
            
            // The distance is compared the same way as the maximum distance; an equal value writes
            // nothing.
            var currentDistanceFromRacking = (int?)ControlData.DistanceFromRacking;
            var newDistanceFromRacking = (int?)value;

            if (currentDistanceFromRacking == newDistanceFromRacking)
                return;
            
            ControlData.SetDistanceFromRacking(value.Value);
            // The distance is appended to or formatted into DisplayTextWithValue, so that text is
            // rebuilt. The indicator does not use the distance.
            SetDisplayTextWithValue();
            OnAutoPropertyChanged();
        }
    }
    
    public byte ValueRangeMinimumMaxDistance => ValueRanges.Cd_TransferMultiSystem_MaxDistance_MinValue;
    
    public byte ValueRangeMaximumMaxDistance => ValueRanges.Cd_TransferMultiSystem_MaxDistance_MaxValue;

    public byte ValueRangeMinimumDistanceFromRacking =>
        ValueRanges.Cd_TransferMultiSystem_DistanceFromRacking_MinValue;
    
    public byte ValueRangeMaximumDistanceFromRacking =>
        ValueRanges.Cd_TransferMultiSystem_DistanceFromRacking_MaxValue;
    
    /// <summary>
    /// This list is built with a start and a count, where the count is the maximum minus the minimum
    /// plus one, so its values run from the minimum to the maximum.
    /// </summary>
    public IEnumerable<byte> DistanceFromRackingPossibleValues =>
        Enumerable.Range(ValueRanges.Cd_TransferMultiSystem_DistanceFromRacking_MinValue,
                ValueRanges.Cd_TransferMultiSystem_DistanceFromRacking_MaxValue - ValueRanges.Cd_TransferMultiSystem_DistanceFromRacking_MinValue + 1)
            .Select(value => (byte)value);
    
    /// <summary>
    /// Gets or sets the user defined transfer order value left.    
    /// </summary>
    public string FreeDefinedOrderValueLeft
    {
        get => ControlData.FreeDefinedOrderValueLeft;
        set
        {
            // Unlike the nullable setters, this one accepts and writes null. String equality
            // decides whether anything changes, and only a changed text writes to the record and
            // notifies.
            if (ControlData.FreeDefinedOrderValueLeft == value)
                return;

            ControlData.SetFreeDefinedOrderValueLeft(value);
            // The free-defined-order display text formats both order values, so it is rebuilt on
            // every change to either side.
            SetDisplayTextWithValue();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the user defined transfer order value right.
    /// </summary>
    public string FreeDefinedOrderValueRight
    {
        get => ControlData.FreeDefinedOrderValueRight;
        set
        {
            if (ControlData.FreeDefinedOrderValueRight == value)
                return;

            ControlData.SetFreeDefinedOrderValueRight(value);
            SetDisplayTextWithValue();
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the transfer multi system order validation object.
    /// </summary>
    public Validator TransferMultiSystemOrderValidation
    {
        get
        {
            // A new validator holding a single order rule is built on every read, so each read
            // returns a distinct instance.
            var validator = new Validator();
            validator.AddRule(new TransferMultiSystemOrderRule());
            return validator;
        }
    }

    /// <summary>
    /// Updates all language dependent control data properties.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        // A null instruction, or a value with no case, leaves DisplayText unchanged. The four
        // positional cases each join a translated direction part and a translated row part with ":
        // ". For example, FirstFromLeftToSecondRow gives the from-left text, then ": ", then the
        // second-row text.
        switch (TransferMultiSystemInstruction)
        {
            case IControlDataEnums.TransferMultiSystem.Off:
                DisplayText = Translation["SymbolView_MenuItem_CdTransferMultiSystemOff"].ToString();
                break;

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToFirstRow:
                DisplayText =
                    $"{Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeft"]}: {Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleFirstRow"]}";
                break;

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToSecondRow:
                DisplayText =
                    $"{Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeft"]}: {Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleSecondRow"]}";
                break;

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToFirstRow:
                DisplayText =
                    $"{Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeftOrRight"]}: {Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleFirstRow"]}";
                break;

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToSecondRow:
                DisplayText =
                    $"{Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFromLeftOrRight"]}: {Translation["SymbolView_MenuItem_CdTransferMultiSystemTextPartFirstNeedleSecondRow"]}";
                break;

            case IControlDataEnums.TransferMultiSystem.FreeDefinedOrder:
                DisplayText = Translation["TransferFreelyDefinableMax_CDMultiTransfer"].ToString();
                break;
        }
    }

    /// <summary>
    /// Updates all not language dependent constant control data properties.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        // Without an instruction the indicator is left untouched, IndicatorValue included.
        if (!TransferMultiSystemInstruction.HasValue)
            return;

        // The starting color is indexed by the instruction's numeric value. Off keeps that color,
        // while the other four cases replace it whenever MaxDistance is set.
        IndicatorColor =
            ApplicationSettings.DefaultColors.TransferMultiSystem[(ushort)TransferMultiSystemInstruction];

        switch (TransferMultiSystemInstruction)
        {
            case IControlDataEnums.TransferMultiSystem.Off:
            {
                // Off shows the enum's numeric value as invariant-culture text and assigns no icon
                // resources.
                IndicatorText =
                    Convert.ToInt32(IControlDataEnums.TransferMultiSystem.Off).ToString(CultureInfo.InvariantCulture);
                break;
            }

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToFirstRow:
            {
                IndicatorIconResource = "TransferOrderLeft1Before2Cd16";
                // In every icon case the white resource name is the base name followed by
                // "_White".
                IndicatorWhiteIconResource = $"{IndicatorIconResource}_White";
                // With a maximum distance set, the color index is the distance plus this case's
                // offset. The offsets are 1, 11, 21, 31 and 41 across the five non-Off cases. For
                // example, MaxDistance 3 gives index 4 here and index 14 under
                // FirstFromLeftToSecondRow. The sum is cast to byte and then to ushort before
                // indexing.
                if (ControlData.MaxDistance is not null)
                    IndicatorColor = ApplicationSettings.DefaultColors.TransferMultiSystem[(ushort)(byte)(ControlData.MaxDistance.GetValueOrDefault() + 1)];
                break;
            }

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToSecondRow:
            {
                IndicatorIconResource = "TransferOrderLeft2Before1Cd16";
                IndicatorWhiteIconResource = $"{IndicatorIconResource}_White";
                if (ControlData.MaxDistance is not null)
                    IndicatorColor = ApplicationSettings.DefaultColors.TransferMultiSystem[(ushort)(byte)(ControlData.MaxDistance.GetValueOrDefault() + 11)];
                break;
            }

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToFirstRow:
            {
                IndicatorIconResource = "TransferOrder1Before2Cd16";
                IndicatorWhiteIconResource = $"{IndicatorIconResource}_White";
                if (ControlData.MaxDistance is not null)
                    IndicatorColor = ApplicationSettings.DefaultColors.TransferMultiSystem[(ushort)(byte)(ControlData.MaxDistance.GetValueOrDefault() + 21)];
                break;
            }

            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToSecondRow:
            {
                IndicatorIconResource = "TransferOrder2Before1Cd16";
                IndicatorWhiteIconResource = $"{IndicatorIconResource}_White";
                if (ControlData.MaxDistance is not null)
                    IndicatorColor = ApplicationSettings.DefaultColors.TransferMultiSystem[(ushort)(byte)(ControlData.MaxDistance.GetValueOrDefault() + 31)];
                break;
            }

            case IControlDataEnums.TransferMultiSystem.FreeDefinedOrder:
            {
                IndicatorIconResource = "TransferOrderUserDefinedCd16";
                IndicatorWhiteIconResource = $"{IndicatorIconResource}_White";
                // With the offset of 41, MaxDistance 2 selects index 43.
                if (ControlData.MaxDistance is not null)
                    IndicatorColor = ApplicationSettings.DefaultColors.TransferMultiSystem[(ushort)(byte)(ControlData.MaxDistance.GetValueOrDefault() + 41)];
                break;
            }
        }

        // Runs for every non-null instruction, Off included. A null MaxDistance gives an empty
        // string, because Nullable ToString returns empty when there is no value.
        IndicatorValue = MaxDistance.ToString();
    }

    /// <summary>
    /// Sets the DisplayTextWithValue
    /// </summary>
    private void SetDisplayTextWithValue()
    {
        // Off, null and unlisted instructions leave the key empty, and the final switch then
        // stores that empty string without any translation lookup.
        var displayText = string.Empty;

        switch (TransferMultiSystemInstruction)
        {
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToFirstRow:
                displayText = "TransferFromLeftFirst_CDMultiTransfer";
                break;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftToSecondRow:
                displayText = "TransferFromLeftSecond_CDMultiTransfer";
                break;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToFirstRow:
                displayText = "TransferFromLeftRightFirst_CDMultiTransfer";
                break;
            case IControlDataEnums.TransferMultiSystem.FirstFromLeftOrRightToSecondRow:
                displayText = "TransferFromLeftRightSecond_CDMultiTransfer";
                break;
            case IControlDataEnums.TransferMultiSystem.FreeDefinedOrder:
                displayText = "ViewModelFactory_ControlDataTransferMultiSystem_RepositoryItemDisplayTextFreeDefinedOrder";
                break;
        }

        // In the four positional cases the translation is followed by a space and the distance, so
        // distance 5 gives the text then " 5", and a null distance leaves a trailing space. For
        // FreeDefinedOrder the translated text is used as a composite format string, with the left
        // value, the right value and the distance as arguments 0, 1 and 2.
        DisplayTextWithValue = !string.IsNullOrEmpty(displayText) switch
        {
            true when TransferMultiSystemInstruction != IControlDataEnums.TransferMultiSystem.FreeDefinedOrder => $"{Translation[displayText]} {DistanceFromRacking}",
            true when TransferMultiSystemInstruction == IControlDataEnums.TransferMultiSystem.FreeDefinedOrder =>
                string.Format(Translation[displayText].ToString(), FreeDefinedOrderValueLeft, FreeDefinedOrderValueRight, DistanceFromRacking),
            _ => displayText
        };
    }
}
