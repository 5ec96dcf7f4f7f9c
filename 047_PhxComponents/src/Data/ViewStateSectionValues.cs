namespace Phx.Components.Data
{
    /// <summary>
    /// Where a document window opens when no place of its own was saved; stored by member name
    /// as the display option of each view.
    /// </summary>
    public enum ViewStateSectionValues
    {
        /// <summary>In the main tab area.</summary>
        Main,

        /// <summary>Docked at the right.</summary>
        Right,

        /// <summary>In a floating window.</summary>
        Float,
    }
}
