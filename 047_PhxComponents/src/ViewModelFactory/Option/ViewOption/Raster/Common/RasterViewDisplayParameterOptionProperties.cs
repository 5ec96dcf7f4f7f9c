namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common
{
    /// <summary>
    /// RasterViewDisplayParameterOptionProperties property enum für
    /// die Optionenparameter zur Darstellung der Maschinen und Arbeitsansicht.
    /// </summary>
    public enum RasterViewDisplayParameterOptionProperties
    {
        /// <summary>
        /// Die Id des Darstellung-Parameters, welches zurzeit gewählt ist.
        /// </summary>
        CurrentEntry
    }
}
