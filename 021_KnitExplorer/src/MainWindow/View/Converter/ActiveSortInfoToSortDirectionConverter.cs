/*
 * Turns the active sort state into a sort direction for one column, so several column bindings can
 * share a single state value.
 */
using Phx.Components.Data.Repository;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace KnitExplorer.MainWindow.View.Converter
{
	class ActiveSortInfoToSortDirectionConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter is SortPropertyType)
			{
				var columnPropertyType = (SortPropertyType)parameter;

				var sortingState = value as Tuple<SortPropertyType, ListSortDirection>;
				if (sortingState != null)
				{
					// With state (X, Descending), the column whose parameter is X gets Descending
					// and every other column gets null. A wrong parameter type or a non-tuple
					// value also gives null.
					return sortingState.Item1 == columnPropertyType ? sortingState.Item2 : (ListSortDirection?)null;
				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
