using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;

namespace Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType;

/// <summary>
/// One entry of the fixed list that CycleBehaviorTypeViewModel holds.
/// </summary>
public interface ICycleBehaviorTypeItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.CycleBehaviorType>
{
}
