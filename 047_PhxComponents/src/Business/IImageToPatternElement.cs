using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Phx.Components.Business
{
    /// <summary>
    /// Converts an image into a pattern element png
    /// </summary>
    [Guid( "1EF8F58F-401B-4E14-9850-92FAB41BD224" )]
    public interface IImageToPatternElement
    {
        /// <summary>
        /// Loads the image.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>ImageToPatternElementResult.</returns>
        ImageToPatternElementResult LoadImage(System.Uri filename);

        /// <summary>
        /// Gets the colors of every color of the image an matching color of the pattern.
        /// </summary>
        /// <value>The color mapping.</value>
        IEnumerable<KeyValuePair<Color, Key16>> ColorMapping { get; set; }

        /// <summary>
        /// Shall be called first
        /// </summary>
        /// <param name="tableColor">The color table</param>
        void Init( ITableRefColor tableColor );

        /// <summary>
        /// Gets or sets the max color.
        /// </summary>
        /// <value>The max color.</value>
        int MaxColor { get; set; }

        /// <summary>
        /// Converts the image into pattern.
        /// </summary>
        /// <returns>IPatternElementData.</returns>
        IPatternElementData ConvertImage();
    }
}
