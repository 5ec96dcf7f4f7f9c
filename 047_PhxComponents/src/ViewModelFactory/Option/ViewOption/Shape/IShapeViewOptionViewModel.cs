namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape
{
    /// <summary>
    /// Interface for shape view options.
    /// </summary>
    
    public interface IShapeViewOptionViewModel
        : IViewOptionBaseViewModel
    {
        /// <summary>
        /// Should the control dimensions be shown?
        /// </summary>
        
        bool ShowControlDimension { get; set; }

        /// <summary>
        /// Should the gray diagram lines in the background be shown?
        /// </summary>
        
        bool ShowKnittingRange { get; set; }

        /// <summary>
        /// Should main lines be drawn with subcolor in diagram?
        /// </summary>
        
        bool ShowMainLinesInSubColors { get; set; }

        /// <summary>
        /// Should the mark point images be shown?
        /// </summary>
        
        bool ShowMarkPointImages { get; set; }

        /// <summary>
        /// Should the reference image be shown?
        /// </summary>
        
        bool ShowReferenceImage { get; set; }

        /// <summary>
        /// Should the StitchRaster be shown?
        /// </summary>
        
        bool ShowStitchRaster { get; set; }

        /// <summary>
        /// Should be the symmetry axes displayed?
        /// </summary>
        
        bool ShowSymmetryAxis { get; set; }

        /// <summary>
        /// Should tool tip be shown?
        /// </summary>
        
        bool ShowToolTip { get; set; }

        /// <summary>
        /// Should the values be shown in stitch units?
        /// </summary>
        
        bool ShowViewInStitchUnit { get; set; }

        /// <summary>
        /// Gets or sets the knitting range show mode.
        /// </summary>
        /// <value>
        /// The knitting range show mode.
        /// </value>
        
        KnittingRangeShowMode KnittingRangeShowMode { get; set; }
    }
}
