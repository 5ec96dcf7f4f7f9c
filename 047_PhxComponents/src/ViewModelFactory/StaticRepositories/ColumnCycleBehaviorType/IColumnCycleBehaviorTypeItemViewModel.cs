using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;

/// <summary>
/// One entry of the fixed list that ColumnCycleBehaviorTypeViewModel holds.
/// </summary>
public interface IColumnCycleBehaviorTypeItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType>
{
}
