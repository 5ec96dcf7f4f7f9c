namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Describes the modus for consideration if a selection is available.
    /// </summary>
    public enum SprayCanConsiderSelectionKind
    {
        /// <summary>
        /// No consideration if selection is available.
        /// </summary>
        None,

        /// <summary>
        /// Consider a inside selection.
        /// </summary>
        InsideSelection,

        /// <summary>
        /// Consider a outside selection.
        /// </summary>
        OutsideSelection,
    }
}
