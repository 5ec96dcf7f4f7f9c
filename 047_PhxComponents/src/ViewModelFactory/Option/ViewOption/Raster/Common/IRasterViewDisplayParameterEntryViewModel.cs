using System;

using Phx.Components.Native;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common
{
    /// <summary>
    /// Interface für Optioneparameter zur Darstellung der Maschinen- und Arbeitsansicht.
    /// </summary>
    
    public interface IRasterViewDisplayParameterEntryViewModel : IOptionBase
    {
        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        
        RasterImageBackgroundMode Background { get; set; }

        /// <summary>
        /// Gets or sets the Rasterimage forground mode.
        /// </summary>
        /// <value>
        /// The Rasterimage forground mode.
        /// </value>
        
        RasterViewImageForegroundMode Foreground { get; set; }

        /// <summary>
        /// Gets the Unique Id of this RasterViewDisplayParameter.
        /// </summary>
        
        Guid Id { get; }

        /// <summary>
        /// Is this RasterViewDisplayParameter is an user defined one?
        /// </summary>
        
        bool IsUserDefined { get; set; }

        /// <summary>
        /// Gets or sets the Rasterimage middle horizontal mode.
        /// </summary>
        /// <value>
        /// The Rasterimage middle horizontal mode.
        /// </value>
        
        RasterImageControlDataKind? MiddleHorizontal { get; set; }

        /// <summary>
        /// Named by RasterViewDisplayParameterEntryProperties, which covers only Foreground,
        /// MiddleHorizontal, Background and IsUserDefined; Id never changes and is not listed.
        /// </summary>
        event EventHandler<EventArgs<RasterViewDisplayParameterEntryProperties>>? Changed;

    }
}
