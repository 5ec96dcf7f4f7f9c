using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;

/// <summary>
/// One entry of the fixed list that ShapeCurveTypeViewModel holds.
/// </summary>
public interface IShapeCurveTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.ShapeCurveType>
{
}
