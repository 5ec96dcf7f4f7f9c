/*
 * Wraps one SintralExecutionDefinitionType value as a repository item whose DisplayText is the
 * translation of a per-value resource key. Value is set before the setup hooks because the
 * language hook switches on it. The keys come from nameof on the ExecuteFunction resources, so
 * they match the resource member names exactly.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;

public class SintralExecutionDefinitionTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.SintralExecutionDefinitionType>,
    ISintralExecutionDefinitionTypeItemViewModel
{
    public SintralExecutionDefinitionTypeItemViewModel(Data.PatternData.Tables.SintralExecutionDefinitionType sintralExecutionDefinitionType)
    {
        this.Value = sintralExecutionDefinitionType;

        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // Stays empty for any value without a case, and the lookup below then runs with that empty
        // key.
        var resourceKey = string.Empty;
        switch (this.Value)
        {
            case Data.PatternData.Tables.SintralExecutionDefinitionType.Undefined:
                resourceKey = nameof(StringResources.ExecuteFunctionUndefined);
                break;

            case Data.PatternData.Tables.SintralExecutionDefinitionType.BeforeStroke:
                resourceKey = nameof(StringResources.ExecuteFunctionBeforeStroke);
                break;

            case Data.PatternData.Tables.SintralExecutionDefinitionType.AfterStroke:
                resourceKey = nameof(StringResources.ExecuteFunctionAfterStroke);
                break;
            case Data.PatternData.Tables.SintralExecutionDefinitionType.BeforeSystem:
                resourceKey = nameof(StringResources.ExecuteFunctionBeforeSystem);
                break;
        }

        this.DisplayText = this.Translation[resourceKey].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }
}
