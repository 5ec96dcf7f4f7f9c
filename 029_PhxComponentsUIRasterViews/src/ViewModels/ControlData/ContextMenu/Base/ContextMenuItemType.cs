namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    /// <summary>
    /// the content menu item types
    /// </summary>
    public enum ContextMenuItemType
    {
        /// <summary>
        /// a table header
        /// </summary>
        TableHeader,
        /// <summary>
        /// an item
        /// </summary>
        Item,
        /// <summary>
        /// item, which does not change anything
        /// </summary>
        Default,
        /// <summary>
        /// the delete item, which will delete the item
        /// </summary>
        Delete,
        /// <summary>
        /// an item, that is only relevant to a SpecificCd
        /// </summary>
        SpecificCd,
        /// <summary>
        /// item, which opens another parameter table
        /// </summary>
        OpenTableCommand,
        /// <summary>
        /// a transparent item which has just width, height and some margins
        /// </summary>
        Transparent,
        /// <summary>
        /// Item that opens the ca assignment dialog.
        /// </summary>
        ShowCaAssignmentDialog,
        /// <summary>
        /// Item that updates the sub colors in the ca for this pattern only.
        /// </summary>
        UpdateSubColorsInCaForThisPattern,
        /// <summary>
        /// Item that updates the sub colors in the ca and replaces them across the project.
        /// </summary>
        UpdateSubColorsInCaAndReplaceInProject,
    }
}
