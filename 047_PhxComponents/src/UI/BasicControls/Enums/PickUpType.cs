namespace Phx.Components.UI.BasicControls.Enums
{
    /// <summary>
    /// Names what a pick-up action takes over from the design, one category per member.
    /// </summary>
    public enum PickUpType
    {
        KnittingElement,
        Color,
        Shape,
        Visible,
        Jacquard,
        /// <summary>The pick of the first position hotkey in a table (TableBaseControlViewModel.HandleHotKey).</summary>
        Position1,
        /// <summary>The pick of the second position hotkey in a table.</summary>
        Position2,
        /// <summary>The pick of the third position hotkey in a table.</summary>
        Position3,
        /// <summary>The pick of the fourth position hotkey in a table.</summary>
        Position4,
        /// <summary>The pick of the pattern type hotkey in a table.</summary>
        PatternType,
        /// <summary>Takes the table item under the mouse (or the one its cell refers to) into the global status.</summary>
        TableItem,
        /// <summary>A click on a knitting element cell: the Jacquard table takes its knitting action into the global status.</summary>
        Click,
        /// <summary>Takes both the colour and the knitting element (the colour and knitting element picks both answer it).</summary>
        Both,
    }
}
