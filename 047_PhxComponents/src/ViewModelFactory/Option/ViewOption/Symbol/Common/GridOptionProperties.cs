namespace Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common
{
    /// <summary>
    /// GridOptionProperties property enum für die Optioneparameter,
    /// ein Gitter in der Diagramm- und Gestricksichtfenster zu zeigen oder zu ändern.
    /// </summary>
    public enum GridOptionProperties
    {
        /// <summary>
        /// Hauptrasterlinienfarbe
        /// </summary>
        MainLine,

        /// <summary>
        /// Hilfsrasterlinienfarbe
        /// </summary>
        HelpLine,

        /// <summary>
        /// Abstand zwischen zwei Hauptrasterlinien als Anzahl von Hilfsrasterlinienfelder
        /// </summary>
        MainLineDistance,

        /// <summary>
        /// Wenn Raster in der Farbe von Hauptrasterlinien gezeigt sein sollen
        /// </summary>
        IsMainLineVisible,

        /// <summary>
        /// Wenn Raster in der Farben der Hilfsrasterlinien gezeigt sein sollen
        /// </summary>
        IsVisible,

        /// <summary>
        /// Nimmt Y Positionsversetzungsabstand als den Startpunkt des Haupt- und auch Hilfsgriter an.
        /// </summary>
        /// <remarks>Default: 50</remarks>
        MainLineOffsetY,

        /// <summary>
        /// Nimmt X Positionsversetzungsabstand der Hilfsgriter als den Startpunkt und der Punkt, welches
        /// von main grid distance initialisiert wird, als den Startpunkt der Hilfsgriter an.
        /// </summary>
        /// <remarks>Default: 0</remarks>
        MainLineOffsetX,
    }
}
