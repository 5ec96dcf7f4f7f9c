using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;

/// <summary>
/// Fixed list of ShapeCurveType entries.
/// </summary>
public interface IShapeCurveTypeViewModel : IStaticRepository<IShapeCurveTypeItemViewModel>
{
}
