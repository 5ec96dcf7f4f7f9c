namespace Phx.Components.UI.BasicControls.Controls.Breadcrumb;

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SIO = System.IO;
/// <summary>
/// Handler for converting between a displayed path and its stored form.
/// </summary>
public delegate void PathConversionEventHandler(object sender, PathConversionEventArgs e);
