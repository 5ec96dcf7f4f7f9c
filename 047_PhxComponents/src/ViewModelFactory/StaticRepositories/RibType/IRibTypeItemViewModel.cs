using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RibType;

/// <summary>
/// One entry of the fixed list that RibTypeViewModel holds.
/// </summary>
public interface IRibTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.RibType>
{
}
