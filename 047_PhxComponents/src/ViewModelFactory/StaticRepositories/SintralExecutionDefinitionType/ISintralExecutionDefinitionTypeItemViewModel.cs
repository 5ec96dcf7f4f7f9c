using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;

/// <summary>
/// One entry of the fixed list that SintralExecutionDefinitionTypeViewModel holds.
/// </summary>
public interface ISintralExecutionDefinitionTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.SintralExecutionDefinitionType>
{
}
