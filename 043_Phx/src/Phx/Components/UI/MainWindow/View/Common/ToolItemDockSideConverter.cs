/*
 * Converts in a binding between the application's ToolItemDockSide and the docking library's Side,
 * mapping Left, Top and Right by name in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public sealed class ToolItemDockSideConverter : IValueConverter
    {
        /// <summary>
        /// value is unboxed directly, so null or a non-ToolItemDockSide value throws. Any value
        /// other than Left, Top or Right, including undefined numbers, becomes Side.Bottom.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ToolItemDockSide)value switch
            {
                ToolItemDockSide.Left => Side.Left,
                ToolItemDockSide.Top => Side.Top,
                ToolItemDockSide.Right => Side.Right,
                _ => Side.Bottom,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Side)value switch
            {
                Side.Left => ToolItemDockSide.Left,
                Side.Top => ToolItemDockSide.Top,
                Side.Right => ToolItemDockSide.Right,
                _ => ToolItemDockSide.Bottom,
            };
        }
    }
}
