using System;
using System.Xml.Linq;

using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape
{
    /// <summary>
    /// Interface for shape view options.
    /// </summary>
    
    public interface ILineShapeViewOptionViewModel : IShapeViewOptionViewModel
    {
        /// <summary>
        /// Should be the shape outline displayed in diagram axis?
        /// </summary>
        
        bool ShowDiagramAxis { get; set; }

        /// <summary>
        /// Listed as its own setting in LineShapeViewOptionProperties, so it is stored and reported
        /// like the display flags.
        /// </summary>
        bool IsMoveShapeLinePointsViaCursorKeys { get; set; }

        /// <summary>
        /// Handlers may receive the obsolete LayoutString value as well as Layout, because both
        /// remain in the enumeration.
        /// </summary>
        event EventHandler<EventArgs<LineShapeViewOptionProperties>>? Changed;

        /// <summary>
        /// Docking layout of the line shape view; null when none is stored.
        /// </summary>
        XmlDockSiteLayout? Layout { get; set; }


        /// <summary>
        /// Writes the settings into the given element without Layout and returns an XElement, so
        /// settings can be stored apart from the docking layout.
        /// </summary>
        XElement SaveWithoutLayout(XElement targetElement);
    }
}
