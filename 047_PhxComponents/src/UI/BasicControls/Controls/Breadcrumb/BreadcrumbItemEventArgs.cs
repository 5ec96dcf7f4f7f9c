namespace Phx.Components.UI.BasicControls.Controls.Breadcrumb;


/// <summary>
/// Handler for events about a single breadcrumb item.
/// </summary>
public delegate void BreadcrumbItemEventHandler(object sender, BreadcrumbItemEventArgs e);
