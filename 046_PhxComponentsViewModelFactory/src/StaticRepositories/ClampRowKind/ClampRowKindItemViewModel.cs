/*
 * Builds the list entry for one clamp-row choice, with its translated text, indicator icons,
 * whether it carries a row count, and that count's range and starting value. The constructor
 * stores the enum value and then fills the item from two switches on it. The text switch runs
 * before the icon switch, and the two don't depend on each other.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind
{
    public class ClampRowKindItemViewModel : NumericStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.ClampRowKind>, IClampRowKindItemViewModel
    {
        public ClampRowKindItemViewModel(Phx.Components.Data.PatternData.Tables.ClampRowKind clamp)
        {
            // Limits for the row count come from the shared clamp row-offset range in ValueRanges.
            this.Minimum = ValueRanges.Table_ColorParameter_Clamp_RowOffset_MinValue;
            this.Maximum = ValueRanges.Table_ColorParameter_Clamp_RowOffset_MaxValue;
            // Starts at 0, so NoAction keeps 0; both clamp kinds raise it to 1 in
            // SetFixedProperties.
            this.NumericValue = 0;
            this.Value = clamp;
            this.SetLanguageDependentProperties();
            this.SetFixedProperties();
        }

        protected override sealed void SetLanguageDependentProperties()
        {
            string toolTipResource = string.Empty;
            // A value not listed here leaves the key empty, and that empty key is still passed to
            // the translation lookup.
            switch (this.Value)
            {
                case Phx.Components.Data.PatternData.Tables.ClampRowKind.NoAction:
                    toolTipResource = "YarnCarrierDialog_FPM_ClampRowKind_NoAction";
                    break;
                case Phx.Components.Data.PatternData.Tables.ClampRowKind.ClampAfterDesignRows:
                    toolTipResource = "YarnCarrierDialog_FPM_ClampInXRows";
                    break;

                case Phx.Components.Data.PatternData.Tables.ClampRowKind.ClampAfterTechnicRows:
                    toolTipResource = "YarnCarrierDialog_FPM_ClampInXTechnicRows";
                    break;
            }

            this.DisplayText = this.Translation[toolTipResource].ToString();
        }

        protected override sealed void SetFixedProperties()
        {
            // Only the two clamp kinds set HasAdditionalValue to true and give NumericValue a
            // starting count of 1.
            switch (Value)
            {
                case Data.PatternData.Tables.ClampRowKind.NoAction:
                    HasAdditionalValue = false;
                    IndicatorIconResource = "DoNothing16";
                    // The white icon name is the base name plus "_White", so "DoNothing16" becomes
                    // "DoNothing16_White".
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Tables.ClampRowKind.ClampAfterDesignRows:
                    IndicatorIconResource = "CdClampAfterNPatternRows16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    HasAdditionalValue = true;
                    NumericValue = 1;
                    break;
                case Data.PatternData.Tables.ClampRowKind.ClampAfterTechnicRows:
                    {
                        IndicatorIconResource = "CdClampAfterNTechnikRows16";
                        IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                        HasAdditionalValue = true;
                        NumericValue = 1;
                        break;
                    }
            }
        }
    }
}
