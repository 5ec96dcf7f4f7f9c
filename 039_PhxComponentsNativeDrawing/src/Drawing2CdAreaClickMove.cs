namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// In contrast to other drawings this drawing is not a CL pattern. It supports only the control
    /// data area. A drawing is created with one click and then the first click is moved.
    /// </summary>
    public class Drawing2CdAreaClickMove : Drawing2CdAreaBase, IDrawing2CdAreaClickMove
    {
        #region Constructors
        /// <summary>
        /// The tool kind picks the click-then-move interaction; the behaviour itself lives in the
        /// base class.
        /// </summary>
        public Drawing2CdAreaClickMove()
            : base(DrawingToolKind.CdAreaClickMove)
        {
        }
        #endregion
    }
}
