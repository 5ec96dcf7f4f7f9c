using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind
{
    /// <summary>
    /// View model for one control kind shown in symbol tooltips, carrying a translated long label,
    /// a short label and a pair of indicator icon names.
    /// </summary>
    public class ToolTipConfigurationControlKindItemViewModel : ToolTipRepositoryItem<Option.SymbolViewToolTip.ToolTipConfigurationControlKind>, IToolTipConfigurationControlKindItemViewModel
    {
        #region Constructor
        public ToolTipConfigurationControlKindItemViewModel(Option.SymbolViewToolTip.ToolTipConfigurationControlKind toolTipConfigurationControlKind)
        {
            Value = toolTipConfigurationControlKind;

            // Fixed properties must run first because they choose the resource keys that the
            // language step then translates; swapping these two calls would leave both labels
            // untranslated until the next language change.
            SetFixedProperties();
            SetLanguageDependentProperties();

        }
        #endregion Constructor

        #region Overrides
        /// <summary>
        /// Re-run on a language change. A kind with no short resource key keeps the literal short
        /// text set in the fixed step, because the empty key is skipped here.
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
        {
            if(!string.IsNullOrEmpty(resourceName))
            {
                DisplayText = Translation[resourceName].ToString();

            }

            if(!string.IsNullOrEmpty(shortResourceName))
            {
                ShortDisplayText = Translation[shortResourceName].ToString();
            }
        }

        /// <summary>
        /// Replaces the long label key and translates it at once, so the new text shows without
        /// waiting for a language change.
        /// </summary>
        internal void SetDisplayNameResource(string resource)
        {
            resourceName = resource;
            SetLanguageDependentProperties();
        }

        /// <summary>
        /// Takes the text as given and does not translate it. The stored short resource key is left
        /// unchanged, so a later language change can overwrite this text when that key is set.
        /// </summary>
        internal void SetShortDisplayText(string resource)
        {
            ShortDisplayText= resource;
        }

        /// <summary>
        /// Each kind gets either a short resource key, translated later, or a literal
        /// ShortDisplayText that stays the same in every language. Assigning both for one kind lets
        /// the translated key win on every language pass.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            // Write into the properties here
            switch (Value)
            {
                case SymbolViewToolTip.ToolTipConfigurationControlKind.SINTRAL_ROW_NUMBER:
                    resourceName = "CdContextMenu_MenuItem_ShowSintralRowNo";
                    shortResourceName = "ShowSintralRibbonCommand";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STROKE_NUMBER:
                    resourceName = "ShowStrokeNumberCdSubContextRowBar";
                    shortResourceName = "ShowStrokeCdSubContextRowBar";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CARRIAGE_DIRECTION:
                    // This chained assignment writes the same key to the resourceName field twice,
                    // which has the same effect as a plain assignment.
                    resourceName = this.resourceName = "CarriageDirection_ControlDataFindReplaceDialog";
                    // The chain also sets resourceName to this key, so the long and short labels
                    // come from the same resource.
                    shortResourceName = this.resourceName = "CarriageDirection_ControlDataFindReplaceDialog";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.SYSTEM_CARRIAGE:
                    resourceName = "System_ControlDataFindReplaceDialog";
                    shortResourceName = "ShowSystemCdSubContextRowBar";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.REHOLD_DOWN_REAR:
                    resourceName = "HoldDownRear";
                    shortResourceName = "ToolTipConfigurationControlKind_HoldDownRear_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.HOLD_DOWN_FRONT:
                    resourceName = "HoldDownFront";
                    shortResourceName = "ToolTipConfigurationControlKind_HoldDownFront_ShortText";
                    break;
                // The three presser kinds share the same long and short labels and differ only by
                // their icon.
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PRESSER_FOOT_E:
                    resourceName = "Presser_ControlDataFindReplaceDialog";
                    shortResourceName = "ToolTipConfigurationControlKind_PresserFoot_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PRESSER_FOOT_W:
                    resourceName = "Presser_ControlDataFindReplaceDialog";
                    shortResourceName = "ToolTipConfigurationControlKind_PresserFoot_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PRESSER_SPECIAL_FUNCTION:
                    resourceName = "Presser_ControlDataFindReplaceDialog";
                    shortResourceName = "ToolTipConfigurationControlKind_PresserFoot_ShortText";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.WAZ_TYPE_INDICATOR:
                    resourceName = "SymbolView_Tooltip_TitleWazTypeUndefined";
                    // Literal short text, so no translation is applied to it.
                    ShortDisplayText = "WMF/WBF";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TAKE_DOWN_MAIN_OPEN_INSTRUCTION:
                    resourceName = "TakeDownMainOpen_ControlDataFindReplaceDialog";
                    ShortDisplayText = "=W=";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TAKE_DOWN_AUXILIARY_OPEN_INSTRUCTION:
                    resourceName = "TakeDownAuxiliary_ControlDataFindReplaceDialog";
                    shortResourceName = "TakeDownAuxiliaryOpenInstruction_Column";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.COMB:
                    resourceName = "Comb_ControlDataFindReplaceDialog";
                    shortResourceName = "Comb_ControlDataFindReplaceDialog";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CARRIAGE_SPEED:
                    resourceName = "CarriageSpeed_ControlDataFindReplaceDialog";
                    shortResourceName = "MSECIndexHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_FRONT:
                    resourceName = "ShowStitchlengthFrontCdSubContextRowBar";
                    ShortDisplayText = "NPv";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_REAR:
                    resourceName = "ShowStitchlengthRearCdSubContextRowBar";
                    ShortDisplayText = "NP^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_SECOND_FRONT:
                    resourceName = "ShowNpsFrontCdSubContextRowBar";
                    ShortDisplayText = "NPSv";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_SECOND_REAR:
                    resourceName = "ShowNpsRearCdSubContextRowBar";
                    ShortDisplayText = "NPS^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RECLAIMING_FRONT:
                    resourceName = "ShowReclaimingFrontCdSubContextRowBar";
                    ShortDisplayText = "PNPv";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RECLAIMING_REAR:
                    resourceName = "ShowReclaimingRearCdSubContextRowBar";
                    ShortDisplayText = "PNP^";
                    break;
                // A kind missing from this switch keeps empty keys, and its labels are never set
                // by this class.
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CYCLES:
                    resourceName = "ShowCyclesCdSubContextRowBar";
                    ShortDisplayText = "RS/#";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_CORRECTION:
                    resourceName = "ShowRackingCorrectionCdSubContextRowBar";
                    shortResourceName = "VZRearKHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_CORRECTION_FRONT_PLUS_MINUS:
                    resourceName = "VZVKTooltipTables";
                    shortResourceName = "VZRearPlusMinusHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_CORRECTION_REAR_PLUS:
                    resourceName = "VZRearKTooltipTables";
                    shortResourceName = "VZVPlusMinusHeaderTables";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_ADDITIONAL_FRONT_VALUE:
                    resourceName = "ShowRackingAdditionalFrontValueCdSubContextRowBar";
                    ShortDisplayText = "VZV";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_ADDITIONAL_REAR_VALUE:
                    resourceName = "ShowRackingAdditionalRearValueCdSubContextRowBar";
                    ShortDisplayText = "VZ^";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.YARN_CARRIER_CORRECT:
                    resourceName = "ShowYarnCarrierCorrectCdSubContextRowBar";
                    ShortDisplayText = "Yci";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.YARN_CARRIER_INDEX_PLUS:
                    resourceName = "ShowYpiCdSubContextRowBar";
                    ShortDisplayText = "Ypi";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.YARN_CARRIER:
                    resourceName = "ShowYarnCarrierCdSubContextRowBar";
                    ShortDisplayText = "Yc";
                    break;
            }

            // Sideload the image with some switch case
            switch (Value)
            {                
                case SymbolViewToolTip.ToolTipConfigurationControlKind.SINTRAL_ROW_NUMBER:
                    IndicatorIconResource = "CdSintralRowNumber16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STROKE_NUMBER:
                    IndicatorIconResource = "StrokeNumber16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CARRIAGE_DIRECTION:
                    IndicatorIconResource = "CarriageDirection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.SYSTEM_CARRIAGE:
                    IndicatorIconResource = "SystemCarriage16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.REHOLD_DOWN_REAR:
                    IndicatorIconResource = "HoldingDownRearCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.HOLD_DOWN_FRONT:
                    IndicatorIconResource = "HoldingDownFrontCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PRESSER_FOOT_E:
                    IndicatorIconResource = "PresserFootECdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PRESSER_FOOT_W:
                    IndicatorIconResource = "PresserFootWCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.PRESSER_SPECIAL_FUNCTION:
                    IndicatorIconResource = "PresserCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.WAZ_TYPE_INDICATOR:
                    IndicatorIconResource = "TakeDownModuleCd16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TAKE_DOWN_MAIN_OPEN_INSTRUCTION:
                    IndicatorIconResource = "OpenMainTakeDown16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.TAKE_DOWN_AUXILIARY_OPEN_INSTRUCTION:
                    IndicatorIconResource = "AuxTakeDown16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.COMB:
                    IndicatorIconResource = "TakeDownComb16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CARRIAGE_SPEED:
                    IndicatorIconResource = "CarriageSpeed16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_REAR:
                    IndicatorIconResource = "StitchLengthRear16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_FRONT:
                    IndicatorIconResource = "StitchLengthFront16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_SECOND_REAR:
                    IndicatorIconResource = "StitchLengthSecondRear16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.STITCH_LENGTH_SECOND_FRONT:
                    IndicatorIconResource = "StitchLengthSecondFront16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RECLAIMING_REAR:
                    IndicatorIconResource = "ReclaimingRear16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RECLAIMING_FRONT:
                    IndicatorIconResource = "ReclaimingFront16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.CYCLES:
                    IndicatorIconResource = "Cycle16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                // The three racking correction kinds share one icon and are told apart only by
                // their labels.
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_CORRECTION:
                    IndicatorIconResource = "RackingCorrection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_CORRECTION_FRONT_PLUS_MINUS:
                    IndicatorIconResource = "RackingCorrection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_CORRECTION_REAR_PLUS:
                    IndicatorIconResource = "RackingCorrection16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_ADDITIONAL_REAR_VALUE:
                    IndicatorIconResource = "RackingAdditionalRearValueCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.RACKING_ADDITIONAL_FRONT_VALUE:
                    IndicatorIconResource = "RackingAdditionalFrontValueCdSubContextRowBar16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.YARN_CARRIER_CORRECT:
                    IndicatorIconResource = "YarnCarrierCorrectionYCI16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.YARN_CARRIER_INDEX_PLUS:
                    IndicatorIconResource = "YarnCarrierPlatingYPI16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
                case SymbolViewToolTip.ToolTipConfigurationControlKind.YARN_CARRIER:
                    IndicatorIconResource = "YarnCarrier16";
                    IndicatorWhiteIconResource = $"{IndicatorIconResource}{"_White"}";
                    break;
            }
        }
        #endregion Overrides

        #region Ressource names
        /// <summary>
        /// Empty means that no translation is applied for that label.
        /// </summary>
        string resourceName = string.Empty;
        string shortResourceName = string.Empty;
        #endregion Resource names
    }
}
