/*
 * Maps a visibility flag to a column width: false gives 0, which hides the column.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace KnitExplorer.MainWindow.View.Converter
{
	class BooleanToColumnWidthConverter :IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool? isVisible = value as bool?;
			// A value that is not a bool becomes null, so it keeps the NaN (Auto) width.
			return (isVisible == null || isVisible == true ) ? double.NaN : 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

	}
}
