/*
 * Two WPF value converters translate the application's own tool-item enums to the docking
 * library's enums and back. ToolItemDockSideConverter maps dock sides to Side, and
 * ToolItemStateConverter maps tool-item states to DockingWindowState. Each direction ends in a
 * default branch, so any value without its own case still gets a result.
 */
using System;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Docking;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public sealed class ToolItemDockSideConverter : IValueConverter
    {
        /// <summary>
        /// The unboxing cast throws if value is null or a different type; the same holds in every
        /// method here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((ApplicationService.Services.ToolItemDockSide)value)
            {
                case ApplicationService.Services.ToolItemDockSide.Left:
                    return ActiproSoftware.Windows.Controls.Side.Left;
                case ApplicationService.Services.ToolItemDockSide.Top:
                    return ActiproSoftware.Windows.Controls.Side.Top;
                case ApplicationService.Services.ToolItemDockSide.Right:
                    return ActiproSoftware.Windows.Controls.Side.Right;
                // Bottom, and any unlisted value, becomes Side.Bottom, so all four sides
                // round-trip unchanged.
                default:
                    return ActiproSoftware.Windows.Controls.Side.Bottom;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((ActiproSoftware.Windows.Controls.Side)value)
            {
                case ActiproSoftware.Windows.Controls.Side.Left:
                    return ApplicationService.Services.ToolItemDockSide.Left;
                case ActiproSoftware.Windows.Controls.Side.Top:
                    return ApplicationService.Services.ToolItemDockSide.Top;
                case ActiproSoftware.Windows.Controls.Side.Right:
                    return ApplicationService.Services.ToolItemDockSide.Right;
                default:
                    return ApplicationService.Services.ToolItemDockSide.Bottom;
            }
        }
    }

    public sealed class ToolItemStateConverter : IValueConverter
    {
        /// <summary>
        /// Anchored maps to Docked and Minimized maps to AutoHide; every other state becomes
        /// Document.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((ApplicationService.Services.ToolItemState)value)
            {
                case ApplicationService.Services.ToolItemState.Anchored:
                    return DockingWindowState.Docked;
                case ApplicationService.Services.ToolItemState.Minimized:
                    return DockingWindowState.AutoHide;
                default:
                    return DockingWindowState.Document;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((DockingWindowState)value)
            {
                case DockingWindowState.Docked:
                    return ApplicationService.Services.ToolItemState.Anchored;
                case DockingWindowState.AutoHide:
                    return ApplicationService.Services.ToolItemState.Minimized;
                // Document, and any other window state, maps to Fixed, so Fixed round-trips
                // through Document back to Fixed.
                default:
                    return ApplicationService.Services.ToolItemState.Fixed;
            }
        }
    }
}
