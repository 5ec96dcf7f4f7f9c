/*
 * Wraps a table measurement item, passing it and the parent table view model to the base wrapper,
 * and reports the Measurement kind so size-specific rows read and write measurement lengths.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.VmControls.Common.Tables.Measurement
{
  public class MeasurementWrapperViewModel: MeasurementBaseWrapperViewModel {
    public MeasurementWrapperViewModel(TableMeasurementControlViewModel parentViewModel, ITableItemMeasurementViewModel itemViewModel) : base (parentViewModel, itemViewModel) {
    }

    public override MeasurementBaseType MeasurementBaseType { get { return MeasurementBaseType.Measurement; } }
  }
}
