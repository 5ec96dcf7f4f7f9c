namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common
{
    /// <summary>
    /// RasterViewDisplayParameterEntryProperties property enum für die Optioneparameter zur
    /// Darstellung der Maschinen- und Arbeitsansicht.
    /// </summary>
    public enum RasterViewDisplayParameterEntryProperties
    {
        /// <summary>
        /// Die Vordergrundfarbe des zurzeit ausgewähltes Darstellung-Parameters.
        /// </summary>
        Foreground,

        /// <summary>
        /// Das Darstellung-Parameter, welches in der Mitte der Maschine- oder Arbeitsansicht
        /// visualisiert wird.
        /// </summary>
        MiddleHorizontal,

        /// <summary>
        /// Die Hintergrundfarbe des zurzeit ausgewähltes Darstellung-Parameters.
        /// </summary>
        Background,

        /// <summary>
        /// Wenn this Darstellung-Parameter von Anwender definiert ist.
        /// </summary>
        IsUserDefined
    }
}
