namespace Phx.Components.UI.BasicControls.Controls.Breadcrumb;

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SIO = System.IO;

/// <summary>
/// Handler for a breadcrumb's apply-properties event.
/// </summary>
public delegate void ApplyPropertiesEventHandler(object sender, ApplyPropertiesEventArgs e);
