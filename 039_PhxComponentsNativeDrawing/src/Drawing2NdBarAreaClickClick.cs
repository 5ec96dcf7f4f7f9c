using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// In contrast to other drawings this drawing is not a CL pattern. It supports only ND needle areas.
    /// A drawing is always created with two clicks
    /// </summary>
    public class Drawing2NdBarAreaClickClick : Drawing2NdBarAreaBase, IDrawing2NdBarAreaClickClick
    {
        #region Constructors
        /// <summary>
        /// The tool kind picks the two-click interaction; the behaviour itself lives in the base
        /// class.
        /// </summary>
        public Drawing2NdBarAreaClickClick()
            : base(DrawingToolKind.NdBarAreaClickClick)
        {
        }
        #endregion
    }
}
