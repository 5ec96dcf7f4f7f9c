using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;

/// <summary>
/// Fixed list of ShapeInputUnit entries.
/// </summary>
public interface IShapeInputUnitViewModel : IStaticRepository<IShapeInputUnitItemViewModel>
{
}
