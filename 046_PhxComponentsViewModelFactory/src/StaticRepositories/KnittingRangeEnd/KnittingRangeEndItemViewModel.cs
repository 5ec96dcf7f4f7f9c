using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd
{
    /// <summary>
    /// One range end option with both a display text and an indicator text.
    /// </summary>
    public class KnittingRangeEndItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.KnittingRangeEnd>, IKnittingRangeEndItemViewModel
    {
        #region Construction

        public KnittingRangeEndItemViewModel(Data.PatternData.Tables.KnittingRangeEnd isKnittingOut)
        {
            Value = isKnittingOut;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Methods

        protected sealed override void SetLanguageDependentProperties()
        {
            // Four kinds build their key from the enum name, e.g. KnittingInRows gives
            // "KnittingRangeEnd_KnittingInRows_DisplayText", so renaming a member changes the key
            // it looks up.
            switch (Value)
            {
                // case Data.PatternData.Tables.KnittingRangeEnd.NotSet: (other version)
                // case Data.PatternData.Tables.KnittingRangeEnd.KnittingBetweenRows: (other version)
                // case Data.PatternData.Tables.KnittingRangeEnd.KnittingInRows: (other version)
                // case Data.PatternData.Tables.KnittingRangeEnd.KnittingInSegments: (other version)
                //     {
                //         var toolwinDisplayTextRto = string.Format("KnittingRangeEnd_{0}_DisplayText", Value.ToString());
                //         DisplayText = Translation[toolwinDisplayTextRto].ToString();
                //         break;
                //     }
                // CutRow uses a literal key; it matches the same pattern but does not depend on
                // the member name.
                case Data.PatternData.Tables.KnittingRangeEnd.Cut:
                    {
                        DisplayText = Translation["KnittingRangeEnd_CutRow_DisplayText"].ToString();
                        break;
                    }
            }

            // The indicator text switch must list the same kinds as the display text switch; an
            // unlisted kind leaves both properties unchanged.
            switch (Value)
            {
                // case Data.PatternData.Tables.KnittingRangeEnd.NotSet: (other version)
                // case Data.PatternData.Tables.KnittingRangeEnd.KnittingBetweenRows: (other version)
                // case Data.PatternData.Tables.KnittingRangeEnd.KnittingInRows: (other version)
                // case Data.PatternData.Tables.KnittingRangeEnd.KnittingInSegments: (other version)
                //     {
                //         // Same naming rule with the "_IndicatorText" suffix, e.g.
                //         // "KnittingRangeEnd_NotSet_IndicatorText".
                //         var viewDisplayTextRto = string.Format("KnittingRangeEnd_{0}_IndicatorText", Value.ToString());
                //         IndicatorText = Translation[viewDisplayTextRto].ToString();
                //         break;
                //     }
                case Data.PatternData.Tables.KnittingRangeEnd.Cut:
                    {
                        IndicatorText = Translation["KnittingRangeEnd_CutRow_IndicatorText"].ToString();
                        break;
                    }
            }
        }

        protected sealed override void SetFixedProperties()
        { }

        #endregion
    }
}
