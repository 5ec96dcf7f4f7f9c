/*
 * Builds the list entry for one cycle behaviour type. It stores the enum value and sets
 * DisplayText from a translated resource picked by a switch on that value. It sets no fixed
 * properties.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType
{
    public class CycleBehaviorTypeItemViewModel : StaticRepositoryItem<Phx.Components.Data.PatternData.Tables.CycleBehaviorType>, ICycleBehaviorTypeItemViewModel
    {
        public CycleBehaviorTypeItemViewModel(Phx.Components.Data.PatternData.Tables.CycleBehaviorType cycleBehaviorType)
        {
            this.Value = cycleBehaviorType;
            this.SetLanguageDependentProperties();
            this.SetFixedProperties();
        }

        /// <summary>
        /// Runs from the constructor after Value is set. It picks one key per known member and then
        /// translates it.
        /// </summary>
        protected override sealed void SetLanguageDependentProperties()
        {
            string toolTipResource = string.Empty;
            switch (this.Value)
            {
                case Phx.Components.Data.PatternData.Tables.CycleBehaviorType.Empty:
                    // The Empty member is shown through the "UndefinedCycleBehaviorType" text, not
                    // an empty string.
                    toolTipResource = "UndefinedCycleBehaviorType";
                    break;

                case Phx.Components.Data.PatternData.Tables.CycleBehaviorType.RowHeightCycle:
                    toolTipResource = "RowHeightCycleCycleBehaviorType";
                    break;

                case Phx.Components.Data.PatternData.Tables.CycleBehaviorType.RowSwitchableCycle:
                    toolTipResource = "RowSwitchableCycleCycleBehaviorType";
                    break;

                case Phx.Components.Data.PatternData.Tables.CycleBehaviorType.RowIndividualSwitchableRow:
                    toolTipResource = "RowIndividualSwitchableRowCycleBehaviorType";
                    break;

                case Phx.Components.Data.PatternData.Tables.CycleBehaviorType.RowAlternativleySwitchableRow:
                    // This key is used exactly as spelled, because it has to match the enum member
                    // and the resource entry.
                    toolTipResource = "RowAlternativleySwitchableRowCycleBehaviorType";
                    break;

                case Phx.Components.Data.PatternData.Tables.CycleBehaviorType.RowEndlessLoop:
                    // This key does not follow the member-name-plus-"CycleBehaviorType" form the
                    // other cases use.
                    toolTipResource = "RowEndlessLoop";
                    break;
            }

            // Any value with no case above looks up an empty key here.
            this.DisplayText = this.Translation[toolTipResource].ToString();
        }

        protected override sealed void SetFixedProperties()
        {
        }
    }
}
