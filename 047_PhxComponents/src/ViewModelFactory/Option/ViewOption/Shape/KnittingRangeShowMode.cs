namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape
{
    /// <summary>
    /// Enum to set the KnittingRangeShowMode
    /// </summary>
    public enum KnittingRangeShowMode
    {
        /// <summary>
        /// Nothing
        /// </summary>
        Hide, 
        /// <summary>
        /// Only the gray diagram lines in the background
        /// </summary>
        TableItemColorsVisible,
        /// <summary>
        /// The yarn colors shifted one row up
        /// </summary>
        YarnColorsVisible, 
        /// <summary>
        /// The knit-out colors shifted one row up
        /// </summary>
        CaColorsVisible, 
    }
}
