namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// In contrast to other drawings this drawing is not a CL pattern. It supports only the control
    /// data area. A drawing is always created with two clicks.
    /// </summary>
    public class Drawing2CdAreaClickClick : Drawing2CdAreaBase, IDrawing2CdAreaClickClick
    {
        #region Constructors
        /// <summary>
        /// The tool kind picks the two-click interaction; the behaviour itself lives in the base
        /// class.
        /// </summary>
        public Drawing2CdAreaClickClick()
            : base(DrawingToolKind.CdAreaClickClick)
        {
        }
        #endregion
    }
}
