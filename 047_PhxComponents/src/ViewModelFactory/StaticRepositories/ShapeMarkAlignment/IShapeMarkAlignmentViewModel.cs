using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;

/// <summary>
/// Fixed list of ShapeMarkAlignment entries.
/// </summary>
public interface IShapeMarkAlignmentViewModel : IStaticRepository<IShapeMarkAlignmentItemViewModel>
{
}
