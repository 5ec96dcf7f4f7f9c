using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;
using BeltActionTypeEnum = Phx.Components.Data.PatternData.Tables.BeltActionType;

namespace Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;

/// <summary>
/// One entry of the fixed list that BeltActionTypeViewModel holds.
/// </summary>
public interface IBeltActionTypeItemViewModel : IStaticRepositoryItem<BeltActionTypeEnum?>
{
}
