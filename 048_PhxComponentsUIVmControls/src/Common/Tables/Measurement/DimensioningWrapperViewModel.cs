/*
 * Wraps a dimensioning table item for the measurement table: the constructor hands the parent
 * table view model and the item to the base wrapper, and the override reports the kind as
 * Dimensioning.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.VmControls.Common.Tables.Measurement;

public class DimensioningWrapperViewModel : MeasurementBaseWrapperViewModel
{
    public DimensioningWrapperViewModel(
        TableMeasurementControlViewModel parentViewModel,
        ITableItemDimensioningViewModel itemViewModel)
        : base(parentViewModel, itemViewModel)
    {
    }

    public override MeasurementBaseType MeasurementBaseType => MeasurementBaseType.Dimensioning;
}
