using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// In contrast to other drawings this drawing is not a CL pattern. It supports only ND needle areas.
    /// A drawing is created with one click and then the first click is moved
    /// </summary>
    public class Drawing2NdBarAreaClickMove : Drawing2NdBarAreaBase, IDrawing2NdBarAreaClickMove
    {
        #region Constructors
        /// <summary>
        /// The tool kind picks the click-then-move interaction; the behaviour itself lives in the
        /// base class.
        /// </summary>
        public Drawing2NdBarAreaClickMove()
            : base(DrawingToolKind.NdBarAreaClickMove)
        {
        }
        #endregion
    }
}
