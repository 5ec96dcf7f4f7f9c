using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
    /// <summary>
    /// This interface encapsulates grouped line objects {polylines, polygons, bezier, ellipse and freehand convex,concave and closed).
    /// </summary>
    [Guid( "9BB99FA2-78FA-48B3-9148-3C29BEC55B27" )]
    public interface IGroupedLineObjects : IShapePart
    {
        /// <summary>
        /// Gets or sets the shape parts.
        /// </summary>
        /// <value>The list of shape parts.</value>
        IList<IShapePart> ShapeParts { get; set; }

        /// <summary>
        /// Gets or sets the repeat factor.
        /// </summary>
        /// <value>The repeat factor.</value>
        ushort RepeatFactor { get; set; }
    }
}
