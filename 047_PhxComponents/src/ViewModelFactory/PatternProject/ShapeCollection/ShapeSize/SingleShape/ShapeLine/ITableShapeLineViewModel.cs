/*
 * Declares the shape-line table view model contract on the shared reference-table base and adds a
 * link to the shape-mark table view model.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

/// <summary>
/// The contract of TableShapeLineViewModel, as its callers use it.
/// </summary>
public interface ITableShapeLineViewModel : ITableRefBaseViewModel<ITableRefShapeLine, ITableItemRefShapeLine, ITableItemShapeLineViewModel>
{
    /// <summary>
    /// Settable, so callers can attach or replace the shape-mark table at any time; nothing here
    /// requires it to be non-null.
    /// </summary>
    ITableShapeMarkViewModel TableShapeMarkViewModel { get; set; }
}
