using Phx.Components.UI.BasicControls.BaseClasses;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base 
{
  /// <summary>
  ///   Represents a separator list item.
  /// </summary>
  public class ContextMenuItemSeparatorViewModel : ContextMenuItemBaseViewModel
  {
  }
}
