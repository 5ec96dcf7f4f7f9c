/*
 * Wraps a formula table item for the measurement table: the constructor passes the parent table
 * view model and the item to the base wrapper, and the override reports the kind as Formula.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.VmControls.Common.Tables.Measurement;

public class FormulaWrapperViewModel : MeasurementBaseWrapperViewModel
{
    public FormulaWrapperViewModel(
        TableMeasurementControlViewModel parentViewModel,
        ITableItemFormulaViewModel itemViewModel)
        : base(parentViewModel, itemViewModel)
    {
    }

    public override MeasurementBaseType MeasurementBaseType => MeasurementBaseType.Formula;
}
