/*
 * Turns a MirrorKind value into a list item carrying two translated texts and a pair of icon
 * names. The constructor sets Value first, then fills the texts, then the icons. Both setters
 * switch on the same value, so the texts and icons stay matched.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind
{
    public class MirrorKindItemViewModel : StaticRepositoryItem<Data.PatternData.MirrorKind?>, IMirrorKindItemViewModel
    {
        #region Construction

        public MirrorKindItemViewModel(Data.PatternData.MirrorKind mirrorKind)
        {
            Value = mirrorKind;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Methods

        protected sealed override void SetLanguageDependentProperties()
        {
            var displayTextRTO = string.Empty;
            var indicatorTextRTO = string.Empty;

            // Each case picks a pair of keys: a longer one ending in Info for DisplayText and a
            // short one for IndicatorText. For example, Mirrored selects
            // KnittingElementVariant_MirroredInfo and KnittingElementVariant_Mirrored.
            switch (Value)
            {
                case Data.PatternData.MirrorKind.NotMirrored:
                    displayTextRTO = "KnittingElementVariant_NotMirroredInfo";
                    indicatorTextRTO = "KnittingElementVariant_NotMirrored";
                    break;
                case Data.PatternData.MirrorKind.Mirrored:
                    displayTextRTO = "KnittingElementVariant_MirroredInfo";
                    indicatorTextRTO = "KnittingElementVariant_Mirrored";
                    break;
                default:
                    break;
            }

            DisplayText = Translation[displayTextRTO].ToString();
            IndicatorText = Translation[indicatorTextRTO].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            switch (Value)
            {
                case Data.PatternData.MirrorKind.NotMirrored:
                    IndicatorIconResource = "NonMirrorKnittingElementVariant16";
                    // The white name is derived from the base name, so
                    // NonMirrorKnittingElementVariant16 becomes
                    // NonMirrorKnittingElementVariant16_White. This line has to stay after the one
                    // above.
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.MirrorKind.Mirrored:
                    IndicatorIconResource = "MirrorVerticalKnittingElementVariant16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                // Other members get no icon names.
                default:
                    break;
            }
        }

        #endregion
    }
}
