using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;

/// <summary>
/// Fixed list of PresserFootSystemSideKind entries.
/// </summary>
public interface IPresserFootSystemSideKindViewModel : IStaticRepository<IPresserFootSystemSideKindItemViewModel>
{
}
