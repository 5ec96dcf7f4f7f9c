using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
  /// <summary>
  ///   Represents a ribbon item for a context menu.
  /// </summary>
  public class ContextMenuRibbonButtonViewModel : ContextMenuItemBaseViewModel
  {

    #region Fields

    private ActionCommand ribbonCommand;

    #endregion // Fields

    #region Properties

    /// <summary>
    /// Gets or sets the ribbon command.
    /// </summary>
    public ActionCommand RibbonCommand
    {
      get
      {
        return this.ribbonCommand;
      }
      set
      {
        // Reference comparison: reassigning the same command instance raises no change
        // notification.
        if (!ReferenceEquals(this.ribbonCommand, value))
        {
          this.ribbonCommand = value;
          this.OnAutoPropertyChanged("RibbonCommand");
        }
      }
    }

    #endregion // Properties
  }
}
