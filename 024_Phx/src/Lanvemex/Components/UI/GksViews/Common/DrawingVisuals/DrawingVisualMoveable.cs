/*
 * Adds movement to selectable drawing visuals: a TranslateTransform that starts at zero offset, an
 * axis limit through MovingFixedDirectionType, and two move calls. Both move methods here ignore
 * their argument and only redraw, so any position change belongs in overrides.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal abstract class DrawingVisualMoveable : DrawingVisualSelectable, IMoveableItem
    {
        internal DrawingVisualMoveable(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, SingleShapePartViewModel singleShapePartViewModelBase) : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, singleShapePartViewModelBase)
        {
            TranslateTransform = new TranslateTransform(0, 0);
        }
        #region Properties

        internal TranslateTransform TranslateTransform { get; set; }
        #endregion

        public abstract FixedDirectionType MovingFixedDirectionType { get; set; }


        #region Methods
        public virtual void MoveAbsoluteTo(Point newPosition)
        {
            InitiateDrawing();
        }

        /// <summary>
        /// True only when the direction type is Fixed.
        /// </summary>
        public bool IsMovingFixed => MovingFixedDirectionType == FixedDirectionType.Fixed;

        public virtual void MoveDeltaTo(Point offset)
        {
            InitiateDrawing();
        }
        #endregion
    }
}
