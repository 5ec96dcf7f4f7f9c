/*
 * Turns a clamp kind into a list item that shows a translated text and an indicator icon. The text
 * key and the icon resource are both chosen by switching on the value. The white icon name is
 * built from the normal icon name by adding a suffix.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;
using Clamp = Phx.Components.Data.PatternData.Tables.ClampKind;

#nullable enable

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;

public class ClampKindItemViewModel 
    : StaticRepositoryItem<Clamp>, IClampKindItemViewModel
{
    public ClampKindItemViewModel(Clamp clamp)
    {
        Value = clamp;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // A value with no case here keeps the empty key for the translation lookup.
        string langField = String.Empty;

        switch (Value)
        {
            case Clamp.Automatic:
                langField = "YarnCarrierDialog_FPM_ClampAfterUse";
                break;
            case Clamp.NotClamp:
                langField = "YarnCarrierDialog_FPM_DoNotClamp";
                break;
            case Clamp.ClampEndPattern:
                langField = "YarnCarrierDialog_FPM_ClampAtPatternEnd";
                break;
            case Clamp.ClampOnStartEnd:
                langField = "YarnCarrierDialog_FPM_ClampOnStartEnd";
                break;
            case Clamp.ClampImmediately:
                langField = "YarnCarrierDialog_FPM_ClampImmediately";
                break;
        }

        DisplayText = Translation[langField].ToString();
    }

    /// <summary>
    /// Called from the constructor after Value is set, so both switches see the same value.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        switch (Value)
        {
            case Clamp.Automatic:
                IndicatorIconResource = "AutomaticValue16";
                break;
            case Clamp.NotClamp:
                IndicatorIconResource = "CdDoNotClamp16";
                break;
            case Clamp.ClampEndPattern:
                IndicatorIconResource = "ClampAtPatternEnd16";
                break;
            case Clamp.ClampOnStartEnd:
                IndicatorIconResource = "CdClampAfterPatternStart16";
                break;
            case Clamp.ClampImmediately:
                IndicatorIconResource = "ClampImmediate16";
                break;
            // Unlisted values leave both IndicatorIconResource and IndicatorWhiteIconResource
            // unset.
            default:
                return; // No indicator icon in this case
        }

        // The white variant is named by suffix, so "ClampImmediate16" becomes
        // "ClampImmediate16_White". That resource has to exist under the derived name.
        IndicatorWhiteIconResource = IndicatorIconResource + "_White";
    }
}
