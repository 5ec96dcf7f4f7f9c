/*
 * Shows an element only when it is bound to a non-empty sequence of ActionRibbonCommand.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace KnitExplorer.MainWindow.View.Converter
{
	class AnyCommandToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var actionCommandCollection = value as IEnumerable<ActionRibbonCommand>;
			// A null value, or a value of any other type, gives Collapsed. Any() needs only the
			// first item, so the sequence is not walked in full. ConvertBack throws, so use this
			// converter only in one-way bindings.
			return actionCommandCollection != null && actionCommandCollection.Any() ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
