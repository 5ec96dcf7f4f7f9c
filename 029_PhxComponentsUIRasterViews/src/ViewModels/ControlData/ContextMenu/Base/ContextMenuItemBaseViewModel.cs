using Phx.Components.UI.BasicControls.BaseClasses;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base 
{
  /// <summary>
  ///   Represents an empty list item that is the base for other list items.
  /// </summary>
  public class ContextMenuItemBaseViewModel : BindingBase
  {
    /// <summary>
    /// Gets or sets the type of the context menu item.
    /// </summary>
    public ContextMenuItemType ContextMenuItemType { get; set; } = ContextMenuItemType.Item;
    /// <summary>
    /// Has no initializer, so it holds the enum's default value. As an auto-property it raises no
    /// change notification.
    /// </summary>
    public ContextMenuItemScope ContextMenuItemScope { get; set; }

    /// <summary>
    /// Items are visible by default.
    /// </summary>
    private bool isVisible = true;

    /// <summary>
    ///   Gets or sets a value indicating whether is visible.
    /// </summary>
    public bool IsVisible
    {
      get
      {
        return this.isVisible;
      }
      set
      {
        if (this.isVisible != value)
        {
          this.isVisible = value;
          this.OnAutoPropertyChanged("IsVisible");
        }
      }
    }
  }
}
