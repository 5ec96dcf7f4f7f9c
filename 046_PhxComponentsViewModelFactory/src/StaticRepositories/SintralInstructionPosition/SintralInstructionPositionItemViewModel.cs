/*
 * Wraps one SintralInstructionPosition value as a repository item, translating a position-specific
 * resource key into DisplayText. The constructor assigns Value before the hooks, since the
 * language hook switches on it.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;

public class SintralInstructionPositionItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.SintralInstructionPosition>,
    ISintralInstructionPositionItemViewModel
{
    public SintralInstructionPositionItemViewModel(Data.PatternData.Tables.SintralInstructionPosition sintralInstructionPosition)
    {
        this.Value = sintralInstructionPosition;

        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // Only AtEnd, AtStart and AtStartAndEnd pick a key; any other value keeps the empty
        // string, and the lookup runs with it.
        var resourceKey = string.Empty;
        switch (this.Value)
        {
            case Data.PatternData.Tables.SintralInstructionPosition.AtEnd:
                resourceKey = nameof(StringResources.Tables_SintralFunctionTableControl_PositionAtEnd);
                break;

            case Data.PatternData.Tables.SintralInstructionPosition.AtStart:
                resourceKey = nameof(StringResources.Tables_SintralFunctionTableControl_PositionAtStart);
                break;

            case Data.PatternData.Tables.SintralInstructionPosition.AtStartAndEnd:
                resourceKey = nameof(StringResources.Tables_SintralFunctionTableControl_PositionAtStartAndEnd);
                break;

            // case Data.PatternData.Tables.SintralInstructionPosition.Undefined: (other version)
                // break;
        }

        this.DisplayText = this.Translation[resourceKey].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }
}
