using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using System.ComponentModel;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    /// <summary>
    /// Shape part marking the vertical reference position of a single shape.
    /// </summary>
    public class VerticalReferencePointViewModel : SingleShapePartViewModel
    {
        #region Fields
        /// <summary>
        /// The _absolute position.
        /// </summary>
        private Point absolutePositionInCmOrStitches;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="VerticalReferencePointViewModel"/> class.
        /// </summary>
        /// <param name="gksSingleShapeViewModel">The Gks single shape view model.</param>
        /// <param name="absolutePositionInCmOrStitches">The absolute position in cm or stitches.</param>
        public VerticalReferencePointViewModel(GksSingleShapeViewModel gksSingleShapeViewModel,
            Point absolutePositionInCmOrStitches)
            : base(gksSingleShapeViewModel)
        {
            // The caller supplies the position already in the view's unit, centimetres or
            // stitches.
            AbsolutePositionInCmOrStitches = absolutePositionInCmOrStitches;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the absolute position.
        /// </summary>
        [Browsable(false)]
        public Point AbsolutePositionInCmOrStitches
        {
            get => absolutePositionInCmOrStitches;
            set
            {
                // Skips the assignment when the value is equal; no change notification is raised
                // either way.
                if (absolutePositionInCmOrStitches == value) return;
                absolutePositionInCmOrStitches = value;
            }
        }
        #endregion
    }
}
