/*
 * Lets the user drag a Popup with the left button. A press records the screen position and
 * captures the mouse. Each move shifts the popup's offsets by how far the pointer moved on screen.
 * A release ends the drag.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    public class MouseDragPopupBehavior : Behavior<Popup>
    {
        private bool mouseDown;
        private Point oldMousePosition;

        protected override void OnAttached()
        {
            AssociatedObject.MouseLeftButtonDown += (s, e) =>
            {
                this.mouseDown = true;

                // Screen coordinates are used because the popup moves along with the pointer.
                // Positions relative to the popup would barely change while dragging.
                this.oldMousePosition = AssociatedObject.PointToScreen(e.GetPosition(AssociatedObject));

                // Capturing on the child keeps move and up events coming even when the pointer
                // briefly leaves the popup.
                AssociatedObject.Child.CaptureMouse();
            };

            AssociatedObject.MouseMove += (s, e) =>
            {
                if (this.mouseDown == false)
                    return;

                var newMousePosition = AssociatedObject.PointToScreen(e.GetPosition(AssociatedObject));
                // For example, going from screen (100,200) to (105,198) gives a delta of (5,-2),
                // so the horizontal offset grows by 5 and the vertical offset shrinks by 2.
                var delta = newMousePosition - this.oldMousePosition;

                this.oldMousePosition = newMousePosition;

                AssociatedObject.HorizontalOffset += delta.X;
                AssociatedObject.VerticalOffset += delta.Y;
            };

            AssociatedObject.MouseLeftButtonUp += (s, e) =>
            {
                this.mouseDown = false;
                AssociatedObject.Child.ReleaseMouseCapture();
            };
        }
    }
}
