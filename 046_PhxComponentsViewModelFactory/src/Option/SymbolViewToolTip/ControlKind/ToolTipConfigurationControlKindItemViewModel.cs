/*
 * Wraps one ToolTipConfigurationControlKind value for the tooltip options with a long display
 * text, a short display text and indicator icon names. SetFixedProperties picks a resource key for
 * each text, or a literal short text for some kinds, plus the icon names.
 * SetLanguageDependentProperties then turns the stored keys into translated text.
 * SetDisplayNameResource swaps the long-text key and translates again at once, while
 * SetShortDisplayText sets the short text exactly as given.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind
{
    public class ToolTipConfigurationControlKindItemViewModel : ToolTipRepositoryItem<Option.SymbolViewToolTip.ToolTipConfigurationControlKind>, IToolTipConfigurationControlKindItemViewModel
    {
        #region Constructor
        public ToolTipConfigurationControlKindItemViewModel(Option.SymbolViewToolTip.ToolTipConfigurationControlKind toolTipConfigurationControlKind)
        {
            // Value must be set before either setup call, since both switch on it.
            Value = toolTipConfigurationControlKind;

            // Fixed properties run first here because the language step only translates the keys
            // that SetFixedProperties writes into resourceName and shortResourceName. In the other
            // order, the translated texts would not be set on construction.
            SetFixedProperties();
            SetLanguageDependentProperties();

        }
        #endregion Constructor

        #region Overrides
        protected sealed override void SetLanguageDependentProperties()
        {
            // An empty key skips the lookup, so the text keeps its previous value; a kind with no
            // case in SetFixedProperties therefore gets no translated text.
            if(!string.IsNullOrEmpty(resourceName))
            {
                // DisplayText is whatever the Translation entry gives through ToString, so it only
                // changes when this method runs again.
                DisplayText = Translation[resourceName].ToString();

            }

            // Kinds that get a literal ShortDisplayText, such as TakeDownMain with "WMF/WBF",
            // leave shortResourceName empty. This check keeps the literal from being overwritten.
            if(!string.IsNullOrEmpty(shortResourceName))
            {
                ShortDisplayText = Translation[shortResourceName].ToString();
            }
        }

        /// <summary>
        /// Replaces the key for the long text and translates it at once. The short text is
        /// translated again too when shortResourceName is set, which overwrites any text given
        /// earlier through SetShortDisplayText.
        /// </summary>
        internal void SetDisplayNameResource(string resource)
        {
            resourceName = resource;
            SetLanguageDependentProperties();
        }

        /// <summary>
        /// The argument is stored as the short text itself and is not looked up in Translation.
        /// shortResourceName is left as it was, so a later call of SetLanguageDependentProperties
        /// replaces this text whenever that key is not empty.
        /// </summary>
        internal void SetShortDisplayText(string resource)
        {
            ShortDisplayText= resource;
        }

        protected sealed override void SetFixedProperties()
        {
            // Write into the properties here
            switch (Value)
            {
                case SymbolViewToolTip.ToolTipConfigurationControlKind.SintralRowNo:
                    // SintralRowNo uses separate keys: the long text comes from
                    // "CdContextMenu_MenuItem_ShowSintralRowNo" and the short text from
                    // "ShowSintralRibbonCommand".
                    resourceName = "CdContextMenu_MenuItem_ShowSintralRowNo";
                    shortResourceName = "ShowSintralRibbonCommand";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StrokeNumber:
                    resourceName = "ShowStrokeNumberCdSubContextRowBar";
                    shortResourceName = "ShowStrokeCdSubContextRowBar";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CarriageDirection:
                    // resourceName and this.resourceName are the same field, so the chained
                    // assignment stores the key only once.
                    resourceName = this.resourceName = "CarriageDirection_ControlDataFindReplaceDialog";
                    // The chain writes the same key into resourceName again and into
                    // shortResourceName, so for this kind the long and short texts come from one
                    // key and match.
                    shortResourceName = this.resourceName = "CarriageDirection_ControlDataFindReplaceDialog";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.KnittingSystem:
                    resourceName = "System_ControlDataFindReplaceDialog";
                    shortResourceName = "ShowSystemCdSubContextRowBar";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.HoldDownRear:
                    // The hold-down kinds take their short text from dedicated short-text keys
                    // named after each kind.
                    resourceName = "HoldDownRear";
                    shortResourceName = "ToolTipConfigurationControlKind_HoldDownRear_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.HoldDownFront:
                    resourceName = "HoldDownFront";
                    shortResourceName = "ToolTipConfigurationControlKind_HoldDownFront_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PresserFootE:
                    resourceName = "Presser_ControlDataFindReplaceDialog";
                    shortResourceName = "ToolTipConfigurationControlKind_PresserFoot_ShortText";
                    break;
                // The three presser foot kinds share both keys, so their texts are identical. Only
                // their icons below differ, e.g. PresserFootW shows
                // "PresserFootWCdSubContextRowBar16" and PresserFootS shows
                // "PresserCdSubContextRowBar16".
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PresserFootW:
                    resourceName = "Presser_ControlDataFindReplaceDialog";
                    shortResourceName = "ToolTipConfigurationControlKind_PresserFoot_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PresserFootS:
                    resourceName = "Presser_ControlDataFindReplaceDialog";
                    shortResourceName = "ToolTipConfigurationControlKind_PresserFoot_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TakeDownMain:
                    resourceName = "SymbolView_Tooltip_TitleWazTypeUndefined";
                    ShortDisplayText = "WMF/WBF";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TakeDownMainOpen:
                    resourceName = "TakeDownMainOpen_ControlDataFindReplaceDialog";
                    // TakeDownMainOpen also gets a fixed short text, "=W=", while its long text is
                    // translated from its own key.
                    ShortDisplayText = "=W=";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TakeDownAuxiliary:
                    resourceName = "TakeDownAuxiliary_ControlDataFindReplaceDialog";
                    shortResourceName = "TakeDownAuxiliaryOpenInstruction_Column";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Comb:
                    resourceName = "Comb_ControlDataFindReplaceDialog";
                    // Comb reuses the same key for the long and short text, so both texts match.
                    shortResourceName = "Comb_ControlDataFindReplaceDialog";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CarriageSpeed:
                    resourceName = "CarriageSpeed_ControlDataFindReplaceDialog";
                    shortResourceName = "MSECIndexHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthFront:
                    resourceName = "ShowStitchlengthFrontCdSubContextRowBar";
                    // The stitch length, reclaiming and racking value kinds use literal
                    // abbreviations. Front variants end in "v" or "V" and rear variants end in
                    // "^", e.g. "NPv" and "NP^", or "VZV" and "VZ^".
                    ShortDisplayText = "NPv";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthRear:
                    resourceName = "ShowStitchlengthRearCdSubContextRowBar";
                    ShortDisplayText = "NP^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthSecondFront:
                    resourceName = "ShowNpsFrontCdSubContextRowBar";
                    ShortDisplayText = "NPSv";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthSecondRear:
                    resourceName = "ShowNpsRearCdSubContextRowBar";
                    ShortDisplayText = "NPS^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.ReclaimingFront:
                    resourceName = "ShowReclaimingFrontCdSubContextRowBar";
                    ShortDisplayText = "PNPv";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.ReclaimingRear:
                    resourceName = "ShowReclaimingRearCdSubContextRowBar";
                    ShortDisplayText = "PNP^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Cycles:
                    resourceName = "ShowCyclesCdSubContextRowBar";
                    // Cycles gets the fixed short text "RS/#", which stays the same in every
                    // language.
                    ShortDisplayText = "RS/#";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingCorrection:
                    resourceName = "ShowRackingCorrectionCdSubContextRowBar";
                    shortResourceName = "VZRearKHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingCorrectionAdditionalFront:
                    resourceName = "VZVKTooltipTables";
                    shortResourceName = "VZVPlusMinusHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingCorrectionAdditionalRear:
                    resourceName = "VZRearKTooltipTables";
                    shortResourceName = "VZRearPlusMinusHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingAdditionalFrontValue:
                    resourceName = "ShowRackingAdditionalFrontValueCdSubContextRowBar";
                    ShortDisplayText = "VZV";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingAdditionalRearValue:
                    resourceName = "ShowRackingAdditionalRearValueCdSubContextRowBar";
                    ShortDisplayText = "VZ^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Yci:
                    resourceName = "ShowYarnCarrierCorrectCdSubContextRowBar";
                    // The three yarn carrier kinds use their own abbreviations as short text, e.g.
                    // Ycs shows "Yc" rather than "Ycs".
                    ShortDisplayText = "Yci";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Ypi:
                    resourceName = "ShowYpiCdSubContextRowBar";
                    ShortDisplayText = "Ypi";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Ycs:
                    resourceName = "ShowYarnCarrierCdSubContextRowBar";
                    ShortDisplayText = "Yc";
                    break;
            }

            // Sideload the image with some switch case
            switch (Value)
            {                
                case SymbolViewToolTip.ToolTipConfigurationControlKind.SintralRowNo:
                    IndicatorIconResource = "CdSintralRowNumber16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StrokeNumber:
                    IndicatorIconResource = "StrokeNumber16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CarriageDirection:
                    IndicatorIconResource = "CarriageDirection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.KnittingSystem:
                    IndicatorIconResource = "SystemCarriage16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.HoldDownRear:
                    IndicatorIconResource = "HoldingDownRearCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.HoldDownFront:
                    IndicatorIconResource = "HoldingDownFrontCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PresserFootE:
                    IndicatorIconResource = "PresserFootECdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PresserFootW:
                    IndicatorIconResource = "PresserFootWCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PresserFootS:
                    IndicatorIconResource = "PresserCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TakeDownMain:
                    IndicatorIconResource = "TakeDownModuleCd16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TakeDownMainOpen:
                    IndicatorIconResource = "OpenMainTakeDown16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TakeDownAuxiliary:
                    IndicatorIconResource = "AuxTakeDown16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Comb:
                    IndicatorIconResource = "TakeDownComb16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CarriageSpeed:
                    IndicatorIconResource = "CarriageSpeed16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                // These cases come in a different order than in the text switch. The order has no
                // effect because each case matches exactly one value.
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthRear:
                    IndicatorIconResource = "StitchLengthRear16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthFront:
                    IndicatorIconResource = "StitchLengthFront16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthSecondRear:
                    IndicatorIconResource = "StitchLengthSecondRear16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.StitchLengthSecondFront:
                    IndicatorIconResource = "StitchLengthSecondFront16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.ReclaimingRear:
                    IndicatorIconResource = "ReclaimingRear16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.ReclaimingFront:
                    IndicatorIconResource = "ReclaimingFront16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Cycles:
                    IndicatorIconResource = "Cycle16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                // RackingCorrection and both RackingCorrectionAdditional kinds share the
                // RackingCorrection16 icon, so they are told apart only by their texts.
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingCorrection:
                    IndicatorIconResource = "RackingCorrection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingCorrectionAdditionalFront:
                    IndicatorIconResource = "RackingCorrection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingCorrectionAdditionalRear:
                    IndicatorIconResource = "RackingCorrection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingAdditionalRearValue:
                    IndicatorIconResource = "RackingAdditionalRearValueCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RackingAdditionalFrontValue:
                    IndicatorIconResource = "RackingAdditionalFrontValueCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Yci:
                    IndicatorIconResource = "YarnCarrierCorrectionYCI16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Ypi:
                    IndicatorIconResource = "YarnCarrierPlatingYPI16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.Ycs:
                    IndicatorIconResource = "YarnCarrier16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
            }
        }
        #endregion Overrides

        #region Ressource names
        /// <summary>
        /// Key for DisplayText, set by SetFixedProperties or SetDisplayNameResource. While it is
        /// empty, DisplayText is not set from Translation.
        /// </summary>
        string resourceName = string.Empty;
        /// <summary>
        /// Key for ShortDisplayText, set only by SetFixedProperties. It stays empty for kinds whose
        /// short text is literal.
        /// </summary>
        string shortResourceName = string.Empty;
        #endregion Resource names
    }
}
