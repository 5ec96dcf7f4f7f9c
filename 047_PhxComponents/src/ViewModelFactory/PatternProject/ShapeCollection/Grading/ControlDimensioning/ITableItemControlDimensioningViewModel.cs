/*
 * Declares a table item for a control dimensioning between two grading points. Start and end Key16
 * keys select the points, which are also exposed as grading point view models, alongside an offset
 * and a horizontal flag. Per-size entries sit in a read-only observable collection, so changes go
 * through the add, remove and clear methods. It links back to both the table and the shape
 * collection view models.
 */
using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

using System;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;

public interface ITableItemControlDimensioningViewModel : ITableItemRefBaseViewModel<ITableItemRefControlDimensioning>
{
    event EventHandler<EventArgs<TableItemRefControlDimensioningProperties>> ItemChanged;

    Key16 StartGradingPointKey { get; set; }

    Key16 EndGradingPointKey { get; set; }

    double Offset { get; set; }

    bool IsHorizontal { get; set; }

    ReadOnlyObservableCollection<ISizeSpecificControlDimensioningViewModel> SizeSpecificControlDimensioningCollection { get; }

    ITableItemGradingPointViewModel StartGradingPointViewModel { get; }

    ITableItemGradingPointViewModel EndGradingPointViewModel { get; }

    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    ITableControlDimensioningViewModel TableControlDimensioningViewModel { get; }

    void AddSizeSpecificControlDimensioningData([NotNull] ISizeSpecificControlDimensioningData value);

    /// <summary>
    /// The bool result tells the caller whether an entry was removed.
    /// </summary>
    bool RemoveSizeSpecificControlDimensioningData([NotNull] ISizeSpecificControlDimensioningData value);

    void ClearAllSizeSpecificControlDimensioningData();

    /// <summary>
    /// Annotated NotNull, so callers may use the returned data object without a null check.
    /// </summary>
    [NotNull]
    ISizeSpecificControlDimensioningData CreateSizeSpecificControlDimensioningData();
}
