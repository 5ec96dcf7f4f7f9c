using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RibType;

/// <summary>
/// Fixed list of RibType entries.
/// </summary>
public interface IRibTypeViewModel : IStaticRepository<IRibTypeItemViewModel>
{
}
