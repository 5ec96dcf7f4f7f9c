/*
 * Paste converter that runs the default conversion first and then overrides its result for WMNType
 * targets. For those targets the value passes through unchanged only if its runtime type is
 * exactly WMNType; otherwise the conversion reports failure and returns null.
 */
using System;
using System.Globalization;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Converter;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
	internal class CopyPasteConverter : DefaultPasteConverter
	{
		#region Overrides of DefaultPasteConverter
		/// <summary>
		/// Delegates to the overload that reports success and discards that flag.
		/// </summary>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(value, targetType, parameter, culture, out _);
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture, out bool? success)
		{
			var convertedValue = base.Convert(value, targetType, parameter, culture, out success);

			if (targetType == typeof(WMNType))
			{
				// Requires an exact type match, so an instance of a derived type counts as a
				// mismatch.
				if (value.GetType() != targetType)
				{
					success = false;
					return null;
				}
				success = true;
				return value;
			}
			return convertedValue;
		}
		#endregion
	}
}
