namespace Phx.Components.Business
{
    /// <summary>
    /// All means no layer filter is applied.
    /// </summary>
    public enum KwLayerFilterType
    {
        All,
        L0,
        L1,
        C0,
        C1,
        /// <summary>
        /// The layers the module Kw view shows (its drawing tools read the complex element's Kw
        /// layer infos through it).
        /// </summary>
        VisibleKnitWeaveFilter,
        /// <summary>
        /// The filter the pattern element Kw view reads the complex element's Kw layer infos with.
        /// </summary>
        District6FilterType,
        /// <summary>
        /// No fixed layer: the complex element's Kw layer infos are read for the layer of the
        /// drawing area under the mouse (its KwLayerMode).
        /// </summary>
        Position
    }
}
