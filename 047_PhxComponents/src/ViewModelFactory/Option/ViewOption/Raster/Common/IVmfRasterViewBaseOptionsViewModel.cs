using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Maschinen- und Arbeitssicht.
    /// </summary>
    
    public interface IVmfRasterViewBaseOptionsViewModel
        : IViewOptionBaseViewModel
    {
        /// <summary>
        /// Gets the grid option view model.
        /// </summary>
        /// <value>
        /// The grid option view model.
        /// </value>
        
        IGridOptionViewModel GridOptionViewModel { get; }

        /// <summary>
        /// Gets the display parameter option view model.
        /// </summary>
        /// <value>
        /// The display parameter option view model.
        /// </value>
        
        IRasterViewDisplayParameterOptionViewModel DisplayParameterOptionViewModel { get; }

        /// <summary>
        /// Gets or sets the XML layout of control data.
        /// </summary>
        /// <value>
        /// The XML layout of control data.
        /// </value>
        
        string ControlDataLayout { get; set; }

        /// <summary>
        /// Should the big shape symbols be shown?
        /// </summary>
        
        bool ShowBigShapeSymbol { get; set; }

        /// <summary>
        /// Should the needle allocation be shown?
        /// </summary>
        
        bool ShowNeedleAllocation { get; set; }

        /// <summary>
        /// Should racking be shown?
        /// </summary>
        
        bool ShowRacking { get; set; }

        /// <summary>
        /// Should structure shadow be shown?
        /// </summary>
        
        bool ShowStructureShadow { get; set; }

        /// <summary>
        /// Should stitch density scaling be shown?
        /// </summary>
        
        bool ShowStitchDensityScaling { get; set; }

        /// <summary>
        /// Should the second stitch length be shown?
        /// </summary>
        
        bool ShowSecondStitchLength { get; set; }

        /// <summary>
        /// Should the variable distance information control for the user defined drawing tool be shown?
        /// </summary>
        
        bool ShowDrawingToolDistanceInformationControl { get; set; }
    }
    
}
