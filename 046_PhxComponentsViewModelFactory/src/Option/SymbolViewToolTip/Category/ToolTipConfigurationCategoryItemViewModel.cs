/*
 * Wraps one ToolTipConfigurationCategory value with a translated display text and the names of its
 * indicator icons. The constructor stores the value first because both setup methods switch on it.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category
{
    public class ToolTipConfigurationCategoryItemViewModel : StaticRepositoryItem<ToolTipConfigurationCategory>, IToolTipConfigurationCategoryItemViewModel
    {
        #region Constructor
        public ToolTipConfigurationCategoryItemViewModel(ToolTipConfigurationCategory toolTipConfigurationCategory)
        {
            Value = toolTipConfigurationCategory;

            SetLanguageDependentProperties();
            SetFixedProperties();

        }
        #endregion Constructor

        #region Overrides
        protected sealed override void SetLanguageDependentProperties()
        {
            // Values without a case below keep this empty key for the lookup.
            string ressourcename = string.Empty;
            // Write into the properties here
            switch (Value)
            {
                case ToolTipConfigurationCategory.ControlData:
                    ressourcename = "NeedleDataHeaderFindReplaceDialog";
                    break;
                case ToolTipConfigurationCategory.NeedleData:
                    ressourcename = "ControlDataHeaderFindReplaceDialog";
                    break;
                case ToolTipConfigurationCategory.Drawing:
                    ressourcename = "ToolTipConfiguration_Category_Drawing";
                    break;
            }

            // The translation entry is turned into text with ToString. The display text is only
            // refreshed when this method runs again.
            DisplayText = Translation[ressourcename].ToString();
        }

        protected sealed override void SetFixedProperties()
        {
            // Write into the properties here
            switch (Value)
            {
                case ToolTipConfigurationCategory.ControlData:
                    IndicatorIconResource = "NeedleActionStitch";
                    // The white icon name is the plain icon name with "_White" appended, e.g.
                    // "NeedleActionStitch" becomes "NeedleActionStitch_White". Values without a
                    // case leave both icon names unchanged.
                    IndicatorWhiteIconResource = $"{"NeedleActionStitch"}{"_White"}";
                    break;
                case ToolTipConfigurationCategory.NeedleData:
                    IndicatorIconResource = "ControlData16";
                    IndicatorWhiteIconResource = $"{"ControlData16"}{"_White"}";
                    break;
                case ToolTipConfigurationCategory.Drawing:
                    IndicatorIconResource = "Pencil16";
                    IndicatorWhiteIconResource = $"{"Pencil16"}{"_White"}";
                    break;
            }

        }
        #endregion Overrides
    }
}
