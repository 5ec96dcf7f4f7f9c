namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    /// <summary>
    /// Which take down items are shown; All shows both the roller and belt take down items.
    /// </summary>
    public enum UiTakeDownDataVisibility
    {
        /// <summary> show all items </summary>
        All,
        /// <summary> show only roller tackdown </summary>
        RollerTakeDown,
        /// <summary> show only beltTAkedown </summary>
        BeltTakeDown
    }
}
