using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.UserControls;

[Guid("085BBCC3-A459-48CE-AEDE-6C942CE700CD")]
public interface IPrintProperties : ICleanup
{
    FrameworkElement View { get; }
    /// <summary>
    /// The mode picks customer layout, default layout or print preview; parent is the owning
    /// window.
    /// </summary>
    void InitViewModel (PrintMode mode, Window parent);

    void Unload ();
    /// <summary>
    /// May cancel the closing through the event arguments.
    /// </summary>
    void OnClosing (CancelEventArgs cancelEventArgs);
}

/// <summary>
/// Numeric values are fixed explicitly; keep them if the mode is stored or passed as a number.
/// </summary>
public enum PrintMode
{
    CustomerLayout = 0,
    DefaultLayout = 1,
    PrintPreview = 2,

    /// <summary>
    /// The customer layout (the print properties controller builds the customer layout control for
    /// it).
    /// </summary>
    Print = CustomerLayout,

    /// <summary>
    /// The print properties page of the measurement print (the print properties controller builds
    /// the print properties control for it).
    /// </summary>
    PrintMeasurement = 3,

    /// <summary>
    /// The header, content and footer panels of a measurement print page.
    /// </summary>
    Page = 4,

    /// <summary>
    /// The header and footer panels of a table print page.
    /// </summary>
    PatternProperty = 5,

    /// <summary>
    /// A layout in which a single shape's context menu offers its deletion.
    /// </summary>
    Order = 6,

    /// <summary>
    /// The measurement knit specification: items inserted into its panels can be scaled and hidden
    /// single shapes can be restored from its context menu.
    /// </summary>
    MeasurementKnitSpecifications = 7
}
