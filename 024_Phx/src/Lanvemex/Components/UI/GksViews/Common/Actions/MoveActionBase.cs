/*
 * Abstract base for a drag on a single-shape visual host. It keeps the host it was built with, and
 * subclasses implement MoveDelta for each incremental mouse delta and MoveCompleted to finish the
 * drag.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal abstract class MoveActionBase
    {
        internal MoveActionBase(SingleShapeVisualHostBase singleShapeVisualHostBase)
        {
            this.SingleShapeVisualHostBase = singleShapeVisualHostBase;
        }

        internal SingleShapeVisualHostBase SingleShapeVisualHostBase { get; private set; }

        public abstract void MoveDelta(Point delta);

        public abstract void MoveCompleted();
    }
}
