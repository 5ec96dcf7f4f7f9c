/*
 * Builds the list entry for one column cycle behaviour. It stores the enum value and sets
 * DisplayText from a translated resource chosen by a switch on that value. It has no fixed
 * properties.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType
{
    public class ColumnCycleBehaviorTypeItemViewModel : StaticRepositoryItem<Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType>, IColumnCycleBehaviorTypeItemViewModel
    {
        public ColumnCycleBehaviorTypeItemViewModel(Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType cycleBehaviorType)
        {
            this.Value = cycleBehaviorType;
            this.SetLanguageDependentProperties();
            this.SetFixedProperties();
        }

        protected override sealed void SetLanguageDependentProperties()
        {
            string toolTipResource = string.Empty;
            // Each of the three listed kinds maps to a key of the form "ColumnCycleBehaviorType_"
            // plus the member name. Any other value looks up an empty key.
            switch (this.Value)
            {
                case Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType.RepeatablePiece:
                    toolTipResource = "ColumnCycleBehaviorType_RepeatablePiece";
                    break;

                case Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType.MiddlePiece:
                    toolTipResource = "ColumnCycleBehaviorType_MiddlePiece";
                    break;

                case Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType.RepetitionPiece:
                    toolTipResource = "ColumnCycleBehaviorType_RepetitionPiece";
                    break;
            }

            this.DisplayText = this.Translation[toolTipResource].ToString();
        }

        protected override sealed void SetFixedProperties()
        {
        }
    }
}
