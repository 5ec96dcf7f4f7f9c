/*
 * Builds the entry for one direction. It shows a fixed symbol that isn't translated, plus an icon
 * for the two real directions.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.DirectionType
{
    public class DirectionTypeItemViewModel : StaticRepositoryItem<Phx.Components.Data.PatternData.Tables.DirectionType?>, IDirectionTypeItemViewModel
    {
        /// <summary>
        /// Takes a non-nullable direction, so an item always holds a value even though Value is
        /// nullable.
        /// </summary>
        public DirectionTypeItemViewModel(Phx.Components.Data.PatternData.Tables.DirectionType directionType)
        {
            Value = directionType;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        protected override sealed void SetLanguageDependentProperties()
        {
            switch (Value)
            {
                case Phx.Components.Data.PatternData.Tables.DirectionType.Left:
                    DisplayText = "<";
                    // Left uses the right-to-left icon, and Right below uses the left-to-right
                    // one.
                    IndicatorIconResource = "DirectionRightToLeft16";
                    break;

                case Phx.Components.Data.PatternData.Tables.DirectionType.Right:
                    DisplayText = ">";
                    IndicatorIconResource = "DirectionLeftToRight16";
                    break;

                // Undefined gets only the "?" symbol. IndicatorIconResource is left unset.
                case Phx.Components.Data.PatternData.Tables.DirectionType.Undefined:
                    DisplayText = "?";
                    break;
            }
        }

        protected override sealed void SetFixedProperties()
        {
        }
    }
}
