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
    /// The header, content and footer panels of a measurement print page.
    /// </summary>
    Page = 3,

    /// <summary>
    /// The header and footer panels of a table print page.
    /// </summary>
    PatternProperty = 4,

    /// <summary>
    /// A layout in which a single shape's context menu offers its deletion.
    /// </summary>
    Order = 5,

    /// <summary>
    /// The measurement knit specification: items inserted into its panels can be scaled and hidden
    /// single shapes can be restored from its context menu.
    /// </summary>
    MeasurementKnitSpecifications = 6
}
