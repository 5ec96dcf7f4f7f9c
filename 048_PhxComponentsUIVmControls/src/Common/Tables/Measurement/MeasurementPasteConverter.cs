using Phx.Components.UI.BasicControls.Converter;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Phx.Components.UI.VmControls.Common.Tables.Measurement
{
  /// <summary>
  /// Converter for pasting values into measurements with grid delegate 
  /// Will call the <see cref="TableMeasurementControlViewModel.GetValidDescription"/> on the <see cref="TableMeasurementControlViewModel"/>
  /// if the target type is a <see cref="string"/>.
  /// </summary>
  public class MeasurementPasteConverter : DefaultPasteConverter {

    #region Construction

    public MeasurementPasteConverter(TableMeasurementControlViewModel viewModel) {
      TableMeasurementControlViewModel = viewModel;
    }

    #endregion

    #region Properties

    public TableMeasurementControlViewModel TableMeasurementControlViewModel { get; } 

    #endregion

    #region Methods

    /// <summary>
    /// For string targets the pasted value is replaced by the view model's valid description and
    /// the paste always counts as successful. Every other target type falls through to the default
    /// conversion.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S2368:Public methods should not have multidimensional array parameters", Justification = "Explicitly defined in the description.")]
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture, out bool? success) {
      if(targetType == typeof(string)) {
        success = true;
        // The value is assumed to be non-null here, because ToString is called on it without a
        // check.
        return TableMeasurementControlViewModel.GetValidDescription(value.ToString());
      }
      return base.Convert(value, targetType, parameter, culture, out success);
    } 
    #endregion
  }
}
