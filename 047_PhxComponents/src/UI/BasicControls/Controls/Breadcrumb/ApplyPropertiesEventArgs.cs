namespace Phx.Components.UI.BasicControls.Controls.Breadcrumb;

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SIO = System.IO;

/// <summary>
/// Handler for a breadcrumb's apply-properties event.
/// </summary>
public delegate void ApplyPropertiesEventHandler(object sender, ApplyPropertiesEventArgs e);

/// <summary>
/// The routed event data of the handler above; the breadcrumb bar that raises it is not in the code,
/// so it carries no data of its own.
/// </summary>
public class ApplyPropertiesEventArgs : RoutedEventArgs
{
}
