/*
 * Wraps one KwLayer value as a list item and sets its translated display text and one indicator
 * icon name from the value. The constructor assigns Value first because both setters switch on it.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KwLayer
{
    public class KwLayerItemViewModel : StaticRepositoryItem<Data.PatternData.State.KwLayer?>, IKwLayerItemViewModel
    {
        #region Construction

        public KwLayerItemViewModel(Data.PatternData.State.KwLayer jacquardUseColors)
        {
            Value = jacquardUseColors;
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
                // L0 and L1 reuse left-side region keys, while L0L1 has its own item key.
                case Data.PatternData.State.KwLayer.L0: displayText = "RegionKwL0Left_ToolwinKe"; break;
                case Data.PatternData.State.KwLayer.L1: displayText = "RegionKwL1Left_ToolwinKe"; break;
                case Data.PatternData.State.KwLayer.L0L1: displayText = "KwLayerItem_L0L1"; break;
                default: break;
            }

            DisplayText = Translation[displayText].ToString();
        }

        /// <summary>
        /// Only IndicatorIconResource is set here; no white icon variant is assigned for any layer.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            switch (Value)
            {
                case Data.PatternData.State.KwLayer.L0: IndicatorIconResource = "L0_16"; break;
                case Data.PatternData.State.KwLayer.L1: IndicatorIconResource = "L1_16"; break;
                case Data.PatternData.State.KwLayer.L0L1: IndicatorIconResource = "L0_L1_16"; break;
                // A member other than L0, L1 or L0L1 gets no icon.
                default: break;
            }
        }

        #endregion
    }
}
