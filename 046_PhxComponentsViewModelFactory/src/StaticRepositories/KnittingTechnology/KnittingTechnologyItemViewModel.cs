/*
 * Turns a KnittingTechnology value into a list item with translated display text and a pair of
 * indicator icon names. The item's Value type is nullable, but the constructor accepts only a
 * non-null member. Value is set before the two setters that read it run.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology
{
    public class KnittingTechnologyItemViewModel : StaticRepositoryItem<Data.PatternData.KnittingTechnology?>, IKnittingTechnologyItemViewModel
    {
        #region Construction

        public KnittingTechnologyItemViewModel(Data.PatternData.KnittingTechnology knittingTechnology)
        {
            Value = knittingTechnology;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Methods

        protected sealed override void SetLanguageDependentProperties()
        {
            var displayText = string.Empty;

            switch (Value)
            {
                case Data.PatternData.KnittingTechnology.AllNeedles: displayText = "KnittingElementVariant_AllNeedlesLeftSide"; break;
                case Data.PatternData.KnittingTechnology.OneXOne: displayText = "KnittingElementVariant_1x1LeftSide"; break;
                default: break;
            }

            // A single lookup, made after the switch has picked the key.
            DisplayText = Translation[displayText].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            switch (Value)
            {
                case Data.PatternData.KnittingTechnology.AllNeedles:
                    IndicatorIconResource = "AllNeedleKe24x16";
                    // The white variant is the normal name plus _White, so AllNeedleKe24x16
                    // becomes AllNeedleKe24x16_White. This line has to follow the one that sets
                    // the base name.
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.KnittingTechnology.OneXOne:
                    IndicatorIconResource = "OneByOneLeftKe24x16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                // Other members get no icon names here.
                default:
                    break;
            }
        }

        #endregion
    }
}
