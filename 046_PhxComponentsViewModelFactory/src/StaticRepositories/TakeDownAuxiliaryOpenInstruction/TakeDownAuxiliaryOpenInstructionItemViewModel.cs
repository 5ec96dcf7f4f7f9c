/*
 * Represents one nullable take-down auxiliary open instruction as a list entry that carries both a
 * translated display text and a translated indicator text. The constructor stores the value before
 * calling the two setters, because the language-dependent setter switches on it; the
 * fixed-property setter does nothing.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;

/// <summary>
/// Concrete <see cref="IStaticRepositoryItem{TValue}"/> of type <see cref="TakeDownAuxiliaryOpenInstruction"/>.
/// </summary>
public class TakeDownAuxiliaryOpenInstructionItemViewModel :
    StaticRepositoryItem<Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction?>,
    ITakeDownAuxiliaryOpenInstructionItemViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="TakeDownAuxiliaryOpenInstructionItemViewModel"/>.
    /// </summary>
    /// <param name="takeDownAuxiliaryOpenInstruction">The value for <see cref="StaticRepositoryItem{TValue}.Value"/>.</param>
    public TakeDownAuxiliaryOpenInstructionItemViewModel(Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction? takeDownAuxiliaryOpenInstruction)
    {
        // This is set first because the setters read it.
        Value = takeDownAuxiliaryOpenInstruction;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    /// <inheritdoc/>
    protected sealed override void SetLanguageDependentProperties()
    {
        // Both keys stay empty when Value is null or is anything other than Open or Close, and
        // they are still passed to the translation lookup.
        string displayNameKey = string.Empty;
        string indicatorTextKey = string.Empty;
        switch (Value)
        {
            case Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction.Open:
                displayNameKey = "TakeDownAuxiliaryOpenInstruction_Open";
                indicatorTextKey = "TakeDownAuxiliaryOpenInstruction_Open";
                break;
            case Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction.Close:
                displayNameKey = "TakeDownAuxiliaryOpenInstruction_Close";
                indicatorTextKey = "TakeDownAuxiliaryOpenInstruction_Close";
                break;
        }
        // Each case gives both keys the same string, so IndicatorText and DisplayText end up with
        // identical translated text.
        IndicatorText = this.Translation[indicatorTextKey].ToString();
        DisplayText = this.Translation[displayNameKey].ToString();
    }

    /// <inheritdoc/>
    protected sealed override void SetFixedProperties()
    {
    }
}
