namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
    /// <summary>
    /// Defines types of available items
    /// </summary>
    public enum KnittingActionSelectionItemType
    {
        /// <summary>
        /// This is the member with value 0, so an unset item type defaults to Default.
        /// </summary>
        Default,

        /// <summary>
        /// Empty item, used to display no results
        /// </summary>
        Empty,

        /// <summary>
        /// No pattern item found
        /// When editing a search string that no longer exists, display a not found message
        /// This enum indicates the item is that not found message and is not a knitting element in the collection
        /// </summary>
        KnittingElementNotFound,
        
        /// <summary>
        /// Change directory
        /// </summary>
        ChangeDirectory,

        /// <summary>
        /// The following members mark which kind of knitting element an item represents.
        /// </summary>
        KnittingElement,

        PatternElement,

        ColorArrangement,

        NeedleAction,

        /// <summary>
        /// Local PhxData folder. General info about optiguide samples, retrieved from the PatternDataPath
        /// </summary>
        LocalFolderInfo,

        /// <summary>
        /// Repository seconds folder that holds the repository general info of processing instructions
        /// </summary>
        RepositryFolderInfo
    }
}
