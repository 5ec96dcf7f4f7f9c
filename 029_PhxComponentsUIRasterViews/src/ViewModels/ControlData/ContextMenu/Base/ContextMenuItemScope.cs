namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    /// <summary>
    /// all every state
    /// </summary>
    public enum ContextMenuItemScope
    { 
        /// <summary>
        /// Dont care
        /// </summary>
        DontCare,
        /// <summary>
        /// For regular only
        /// </summary>
        ForRegularOnly,
        /// <summary>
        /// For default only
        /// </summary>
        ForDefaultOnly
    }
}
