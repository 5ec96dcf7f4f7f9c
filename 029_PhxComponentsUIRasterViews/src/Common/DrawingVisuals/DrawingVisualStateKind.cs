namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    /// <summary>
    /// Describes the visual state for a drawing visual
    /// </summary>
    public enum DrawingVisualStateKind
    {
        /// <summary>
        /// Standard visual state, drawing visuals in standard color (blue or white)
        /// </summary>
        Standard = 0,
        /// <summary>
        /// Inactive state, drawing visuals in grey color
        /// </summary>
        Inactive,
        /// <summary>
        /// Mouse over state
        /// </summary>
        MouseOver,
        /// <summary>
        /// Drawing visuals are in a related state (for example: used pen during mouse over pen usage spec)
        /// </summary>
        Related,
        /// <summary>
        /// Drawing visual is in a selected state, so it will be rendered most emphasized color beside the target state (eg: the highlighted col/row/cd/cc)
        /// it is also dashed
        /// </summary>
        Selected,
        /// <summary>
        /// Drawing visual is like in target (highlighted yellow)
        /// </summary>
        Target,
        /// <summary>
        /// Drawing visuals are in echo mode (mouse move)
        /// </summary>
        DrawingEcho,
        /// <summary>
        /// Drawing visual is in the 'currently dragged' state
        /// </summary>
        Drag
    }
}
