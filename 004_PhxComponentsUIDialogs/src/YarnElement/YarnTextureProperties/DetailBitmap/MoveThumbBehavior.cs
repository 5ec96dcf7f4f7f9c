/*
 * Lets a Thumb on a Canvas be dragged to move the PointViewModel it is bound to. While dragging,
 * each delta is added to the thumb's current canvas left and top and written to the point's
 * position. When the drag ends, the total change is applied once to the point's original bitmap
 * coordinates. Both handlers do nothing when the thumb's DataContext is not a PointViewModel.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties.DetailBitmap
{
    public class MoveThumbBehavior : Behavior<Thumb>
    {


        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragDelta += MoveCommentThumb_DragDelta;
            AssociatedObject.DragCompleted += MoveCommentThumb_DragCompleted ;
        }

        protected override void OnDetaching()
        {
            // Unhooks while AssociatedObject is still set, so this runs before the base call.
            AssociatedObject.DragDelta -= MoveCommentThumb_DragDelta;
            AssociatedObject.DragCompleted -= MoveCommentThumb_DragCompleted;
            base.OnDetaching();
        }

        private void MoveCommentThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Drag has ended... reset yarn texture color reference point
            var point = AssociatedObject.DataContext as PointViewModel;
            if( point is not null)
            {
                var xx = e.HorizontalChange;
                var yy = e.VerticalChange;

                // The vertical change is subtracted from X and the horizontal change is added to
                // Y; for example, OriginalBitmapX 10 with a vertical change of 15 gives 10 - 15 =
                // -5, which is stored as 0.
                var origX = (uint)System.Math.Max(0.0, point.YarnTextureColorReferencePointViewModel.OriginalBitmapX - yy);
                // A result below zero is clamped to zero before the cast to uint.
                var origY = (uint)System.Math.Max(0.0, point.YarnTextureColorReferencePointViewModel.OriginalBitmapY + xx);
                point.YarnTextureColorReferencePointViewModel.SetOriginalBitmapXY(origX,origY);

            }

        }

        private void MoveCommentThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var point = AssociatedObject.DataContext as PointViewModel;
            if( point is not null)
            {


                var oldLeft = System.Windows.Controls.Canvas.GetLeft(AssociatedObject);
                var xx = e.HorizontalChange;
                // The short cast drops the fraction, so a left of 12 plus a change of 3.7 stores
                // 15.
                point.PositionX = (short)(oldLeft + xx);

                var oldTop = System.Windows.Controls.Canvas.GetTop(AssociatedObject);
                var yy = e.VerticalChange;
                point.PositionY = (short)(oldTop + yy);


            }

        }
    }
}
