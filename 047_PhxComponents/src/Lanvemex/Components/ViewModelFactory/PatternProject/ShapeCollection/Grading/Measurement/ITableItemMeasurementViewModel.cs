#nullable enable
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement
{
    #region ITableItemMeasurementViewModel IF
    /// <summary>
    /// Consists of one or more size specific values, depending on how many sizes the generic shape of the knitting pattern has.
    /// </summary>
    public interface ITableItemMeasurementViewModel : ITableItemRefMeasurementOrFormulaBaseViewModel<ITableItemRefMeasurement>
    {

        #region events
        /// <summary>
        /// Raised with the TableItemRefMeasurementProperties member naming the changed field.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefMeasurementProperties>>? ItemChanged;
        #endregion

        /// <summary>
        /// Step in centimeters between this measurement's value in one size and its value in the
        /// next size.
        /// </summary>
        double DifferenceToNextSizeInCm { get; set; }

        /// <summary>
        /// Boolean indicating whether to print out this measurement.
        /// </summary>
        bool IsPrintOut { get; set; }

    }
    #endregion
}
