/*
 * Converts between the application's ToolItemState and the docking library's DockingWindowState
 * for a two-way binding, matching Docked and AutoHide by name.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public sealed class ToolItemStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for null or a wrongly typed value; every state other than Docked and
            // AutoHide becomes Document.
            var state = (ToolItemState)value;
            return state switch
            {
                ToolItemState.Docked => DockingWindowState.Docked,
                ToolItemState.AutoHide => DockingWindowState.AutoHide,
                _ => DockingWindowState.Document,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any DockingWindowState other than Docked and AutoHide comes back as Document, so
            // those other states are not kept through a round trip.
            var state = (DockingWindowState)value;
            return state switch
            {
                DockingWindowState.Docked => ToolItemState.Docked,
                DockingWindowState.AutoHide => ToolItemState.AutoHide,
                _ => ToolItemState.Document,
            };
        }
    }
}
