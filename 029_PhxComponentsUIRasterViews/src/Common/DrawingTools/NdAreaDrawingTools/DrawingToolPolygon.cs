/*
 * Polygon tool that adds Shift handling to the multi-point drawing base. While Shift is held the
 * polygon's line type is forced to 45 degrees; the line type in use before is remembered and
 * written back when Shift is released. Shift is picked up both from key-down events and from the
 * modifier state when an action starts, and isShiftKeyModeDuringDrawing links these paths to the
 * key-up handler.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Windows.Input;

    using Phx.Components.Data.PatternData.ImageControlData;

    using Phx.Components.Data;
    using Phx.Components.Business;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.ViewModelFactory.Drawing;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
    using static Phx.Components.ViewModelFactory.ViewModel;


    public class DrawingToolPolygon : MultiPointsDrawingToolBase
    {
        /// <summary>
        /// True from the first Shift press, or from a start with Shift held, until Shift is
        /// released. It stops repeated key-down events of a held key from remembering the line type
        /// again and lets key up know that there is something to restore.
        /// </summary>
        private bool isShiftKeyModeDuringDrawing;

        /// <summary>
        /// Line type to restore on Shift release. It is taken only when the line type is not
        /// already 45 degrees; otherwise it keeps its previous value.
        /// </summary>
        private LineTypeKind lastLineType;

        public DrawingToolPolygon(DrawingViewViewModelBase drawingViewViewModelBase)
        : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaPolygonViewModel, Cursors.Cross)
        {
        }

        /// <summary>
        /// Same business view model as the base class, read as the polygon interface.
        /// </summary>
        private IDrawingNdAreaPolygonViewModel DrawingBusinessPolygonViewModel => (IDrawingNdAreaPolygonViewModel)this.DrawingBusinessNdAreaViewModel;

        public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
        {
            if (this.DrawingBusinessPolygonViewModel != null)
            {
                // Without "StateIsWaitingForStartAction" CloningForm will fail.
                switch (keyEventArgs.Key)
                {
                    // Key down works in every working mode, and key up restores the line type in
                    // any mode once a press has switched it.
                    case Key.LeftShift:
                    case Key.RightShift:
                    {
                        // A held key sends repeated key-down events; after the first one, this
                        // flag makes them do nothing.
                        if (this.isShiftKeyModeDuringDrawing == false)
                        {
                            this.isShiftKeyModeDuringDrawing = true;

                            // If the line type was already 45 degrees, the remembered type is not
                            // overwritten with it.
                            if (this.DrawingBusinessPolygonViewModel.IsLineType45Degree == false)
                            {
                                this.lastLineType = this.DrawingBusinessPolygonViewModel.LineType;
                            }

                            this.DrawingBusinessPolygonViewModel.IsLineType45Degree = true;

                            // Marking the event handled stops further processing of this key
                            // press.
                            keyEventArgs.Handled = true;
                        }

                        break;
                    }
                }
            }
        }

        public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
        {
            if (this.DrawingBusinessPolygonViewModel != null)
            {
                // Besides Active and grasper dragging, the Shift flag alone lets key up through,
                // so a Shift press made in any other mode is still undone.
                if (this.WorkingMode == WorkingModeKind.Active || this.IsMovingGrasperActive == true || this.isShiftKeyModeDuringDrawing == true)
                {
                    switch (keyEventArgs.Key)
                    {
                        case Key.LeftShift:
                        case Key.RightShift:
                        {
                            if (this.isShiftKeyModeDuringDrawing == true)
                            {
                                this.isShiftKeyModeDuringDrawing = false;

                                // The line type from before the Shift press is written back.
                                this.DrawingBusinessPolygonViewModel.LineType = this.lastLineType;

                                keyEventArgs.Handled = true;
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shift is read from the modifier state before the base start runs, so it counts even when
        /// no key-down event reached this tool. The 45-degree mode stays on even if the base
        /// refuses the start, until Shift is released.
        /// </summary>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // Also prevent activating 45 degree during left mouse button down (and dragging).
            // Otherwise start drawing without shift could and the only possibility to end the drawing without saving is going to modal dialog.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                this.isShiftKeyModeDuringDrawing = true;

                if (this.DrawingBusinessPolygonViewModel.IsLineType45Degree == false)
                {
                    this.lastLineType = this.DrawingBusinessPolygonViewModel.LineType;
                }

                this.DrawingBusinessPolygonViewModel.IsLineType45Degree = true;
            }

            return base.StartAction(visualHostBase, startPositionRowColumnIndex, isExternalTriggeringAllowed);
        }
    }
}
