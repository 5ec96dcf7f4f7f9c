/*
 * Holds the display flags of one drawing visual and reports each change through
 * DrawingStateChanged, together with the kind of flag. Each setter does nothing when the value is
 * unchanged. Flags may be true together; the drawing classes decide which one wins. IsTarget and
 * IsInactive exclude each other by writing the other's field directly, without raising that flag's
 * event.
 */
using System;
using Phx.Components.Infrastructure.Selectable;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal class DrawingVisualState : ISelectable
    {
        private bool isDrawingEcho;

        private bool isInactive;

        private bool isMouseOver;

        private bool isRelated;

        private bool isSelected;

        private bool isStandard;

        private bool isTarget;

        /// <summary>
        /// A new state is standard and has no other flag set.
        /// </summary>
        public DrawingVisualState()
        {
            isStandard = true;
        }

        /// <summary>
        /// The second argument names the flag that changed.
        /// </summary>
        public event EventHandler<DrawingVisualStateKind> DrawingStateChanged;

        public bool IsDrawingEcho
        {
            get
            {
                return isDrawingEcho;
            }
            set
            {
                if (isDrawingEcho == value)
                {
                    return;
                }
                isDrawingEcho = value;
                OnDrawingStateChanged(DrawingVisualStateKind.DrawingEcho);
            }
        }

        public bool IsInactive
        {
            get
            {
                return isInactive;
            }
            set
            {
                if (isInactive == value)
                {
                    return;
                }
                isInactive = value;

                // Clears the target field without a Target event; only the Inactive event is
                // raised.
                if (value)
                {
                    isTarget = false;
                }
                OnDrawingStateChanged(DrawingVisualStateKind.Inactive);
            }
        }

        public bool IsMouseOver
        {
            get
            {
                return isMouseOver;
            }
            set
            {
                if (isMouseOver == value)
                {
                    return;
                }
                isMouseOver = value;
                OnDrawingStateChanged(DrawingVisualStateKind.MouseOver);
            }
        }

        public bool IsRelated
        {
            get
            {
                return isRelated;
            }
            set
            {
                if (isRelated == value)
                {
                    return;
                }
                isRelated = value;
                OnDrawingStateChanged(DrawingVisualStateKind.Related);
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnDrawingStateChanged(DrawingVisualStateKind.Selected);
            }
        }

        public bool IsStandard
        {
            get
            {
                return isStandard;
            }
            set
            {
                if (isStandard == value)
                {
                    return;
                }
                isStandard = value;
                OnDrawingStateChanged(DrawingVisualStateKind.Standard);
            }
        }

        public bool IsTarget
        {
            get
            {
                return isTarget;
            }
            set
            {
                if (isTarget == value)
                {
                    return;
                }
                isTarget = value;
                // Becoming a target clears inactive silently. Leaving target goes through the
                // IsMouseOver property, so a hovered visual raises a MouseOver event before the
                // Target event.
                if (value)
                {
                    isInactive = false;
                }
                else
                {
                    IsMouseOver = false;
                }

                OnDrawingStateChanged(DrawingVisualStateKind.Target);
            }
        }

        /// <summary>
        /// DrawingVisualBase handles every kind by redrawing, so each raised event causes one
        /// render per subscribed visual.
        /// </summary>
        protected virtual void OnDrawingStateChanged(DrawingVisualStateKind drawingVisualStateKind)
        {
            if (DrawingStateChanged != null)
            {
                // Raise the DrawingStateChanged event.
                DrawingStateChanged(this, drawingVisualStateKind);
            }
        }
    }
}
