namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    /// <summary>
    /// Enum that defines the state of a 
    /// dependent objects (ShapeData).
    /// </summary>
    public enum DrawingVisualStateKind
    {
        /// <summary>
        /// Default state of a visual
        /// </summary>
        Standard,
        /// <summary>
        /// Set for a visual that is not active.
        /// </summary>
        Inactive,
        /// <summary>
        /// Cursor is over a visual
        /// </summary>
        MouseOver,
        /// <summary>
        /// Is related to another visual
        /// </summary>
        Related,
        /// <summary>
        /// Selected visual
        /// </summary>
        Selected,
        /// <summary>
        /// Set for a visual that is the target of an action.
        /// </summary>
        Target,
        /// <summary>
        /// Used to replace a 
        /// visual when in drawing mode.
        /// This design has been
        /// chosen as the visuals this is replacing contains more
        /// data that the drawing echo.
        /// This removes the need to keep up to date
        /// with all linked objects which need this data.
        /// </summary>
        DrawingEcho
    }
}
