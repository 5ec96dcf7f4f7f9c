using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;

/// <summary>
/// Fixed list of KwLayer entries.
/// </summary>
public interface IKwLayerViewModel : IStaticRepository<IKwLayerItemViewModel>
{
}
