namespace Phx.Components.UI.BasicControls.Controls.Breadcrumb;


/// <summary>
/// Handler for events about a single breadcrumb item.
/// </summary>
public delegate void BreadcrumbItemEventHandler(object sender, BreadcrumbItemEventArgs e);

/// <summary>
/// The event data of the handler above; the breadcrumb bar that raises it is not in the code, so it
/// carries no data of its own.
/// </summary>
public class BreadcrumbItemEventArgs : System.EventArgs
{
}
