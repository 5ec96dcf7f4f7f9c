using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;

/// <summary>
/// One entry of the fixed list that PresserFootTypeKindViewModel holds.
/// </summary>
public interface IPresserFootTypeKindItemViewModel : IStaticRepositoryItem<Data.PatternData.State.PresserFootTypeKind?>
{
}
