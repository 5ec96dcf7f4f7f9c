using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType;

/// <summary>
/// Fixed list of ShapeLineFunctionType entries.
/// </summary>
public interface IShapeLineFunctionTypeViewModel : IStaticRepository<IShapeLineFunctionTypeItemViewModel>
{
}
