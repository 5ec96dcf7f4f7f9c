using System;
using System.Windows.Media;

using Phx.Components.Data.PatternData.State;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common
{
    /// <summary>
    /// Interface für die Optioneparameter, ein Gitter in der Diagramm- und Gestricksichtfenster zu zeigen
    /// oder zu ändern.
    /// </summary>
    
    public interface IGridOptionViewModel : IOptionBase
    {
        /// <summary>
        /// Shared colour and settings data of the raster views, exposed read-only here.
        /// </summary>
        IColorsAndSettingsForRasterViewsData ColorsAndSettingsForRasterViewsData { get; }

        /// <summary>
        /// Hilfsrasterlinienfarbe
        /// </summary>
        
        Color HelpLine { get; set; }

        /// <summary>
        /// Wenn Raster in der Farbe von Hauptrasterlinien gezeigt sein sollen
        /// </summary>
        
        bool IsMainLineVisible { get; set; }

        /// <summary>
        /// Hauptrasterlinienfarbe
        /// </summary>
        
        Color MainLine { get; set; }

        /// <summary>
        /// Nimmt Y Positionsversetzungsabstand als den Startpunkt des Haupt- und auch Hilfsgriter an.
        /// </summary>
        
        int MainLineOffsetY { get; set; }

        /// <summary>
        /// Nimmt X Positionsversetzungsabstand als den Startpunkt des Haupt- und auch Hilfsgriter an.
        /// </summary>
        
        int MainLineOffsetX { get; set; }

        /// <summary>
        /// Abstand zwischen zwei Hauptrasterlinien als Anzahl von Hilfsrasterlinienfelder
        /// </summary>
        
        int MainLineDistance { get; set; }

        /// <summary>
        /// Wenn Raster in der Farben der Hilfsrasterlinien gezeigt sein sollen
        /// </summary>
        
        bool IsVisible { get; set; }


        /// <summary>
        /// The argument names the GridOptionProperties member that changed; MainLineDistance counts
        /// help-line cells between two main lines.
        /// </summary>
        event EventHandler<EventArgs<GridOptionProperties>>? Changed;
    }
}
