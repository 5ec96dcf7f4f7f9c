using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Gives the display binding of a column with its StringFormat. A binding in use cannot be
  /// changed, so the format goes on a copy with the same path and settings.
  /// </summary>
  internal static class DataGridColumnFormat
  {
    public static BindingBase WithStringFormat(BindingBase binding, string stringFormat)
    {
      if (string.IsNullOrEmpty(stringFormat) || !(binding is Binding source) || source.StringFormat == stringFormat)
        return binding;

      var copy = new Binding
      {
        Path = source.Path,
        Mode = BindingMode.OneWay,
        Converter = source.Converter,
        ConverterParameter = source.ConverterParameter,
        ConverterCulture = source.ConverterCulture,
        FallbackValue = source.FallbackValue,
        TargetNullValue = source.TargetNullValue,
        StringFormat = stringFormat
      };

      if (source.Source != null)
        copy.Source = source.Source;
      else if (source.RelativeSource != null)
        copy.RelativeSource = source.RelativeSource;
      else if (source.ElementName != null)
        copy.ElementName = source.ElementName;

      return copy;
    }
  }
}
