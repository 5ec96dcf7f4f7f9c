/*
 * Declares one concrete dimensioning between a start and an end grading point. The points are
 * chosen by Key16 and also exposed as view models. It carries an offset, a factor and a
 * master-dimension flag, links to its table item, and raises ItemChanged typed by
 * ConcreteDimensioningDataProperties.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;

public interface IConcreteDimensioningViewModel : IRepositoryItem, IRepositoryBindingBase
{
    event EventHandler<EventArgs<ConcreteDimensioningDataProperties>> ItemChanged;

    IConcreteDimensioningData ConcreteDimensioningData { get; }

    ITableItemDimensioningViewModel TableItemDimensioningViewModel { get; }

    Key16 StartGradingPointKey { get; set; }

    Key16 EndGradingPointKey { get; set; }

    double Offset { get; set; }

    double Factor { get; set; }

    bool IsMasterDimension { get; set; }

    ITableItemGradingPointViewModel StartGradingPointViewModel { get; }

    ITableItemGradingPointViewModel EndGradingPointViewModel { get; }
}
