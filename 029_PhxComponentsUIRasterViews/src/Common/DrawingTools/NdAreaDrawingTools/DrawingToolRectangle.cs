/*
 * Rectangle tool that adds Shift handling to the two-point drawing base: while Shift is held the
 * rectangle is forced to be a square. The square mode is switched on by a Shift key-down only
 * while drawing is Active or a grasper is being dragged, or by Shift being held when an action
 * starts. Releasing Shift switches it off in any mode, as long as this tool switched it on.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Windows.Input;

    using Phx.Components.Data.PatternData.ImageControlData;

    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
    using static Phx.Components.ViewModelFactory.ViewModel;
    using Phx.Components.ViewModelFactory.Drawing;

    using Phx.Extensions.UI;
    using Data;

    public class DrawingToolRectangle : TwoPointsTemporaryGrasperDrawingToolBase
    {
        /// <summary>
        /// True between switching square mode on and the Shift release that switches it off. It
        /// ignores repeated key-down events and makes key up act only after this tool set IsSquare.
        /// </summary>
        private bool isShiftKeyModeDuringDrawing;

        public DrawingToolRectangle(DrawingViewViewModelBase drawingViewViewModelBase)
        : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRectangleViewModel, Cursors.Cross)
        {
        }

        /// <summary>
        /// Same business view model as the base class, read as the rectangle interface.
        /// </summary>
        private IDrawingNdAreaRectangleViewModel DrawingBusinessRectangleViewModel => (IDrawingNdAreaRectangleViewModel)this.DrawingBusinessNdAreaViewModel;

        public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
        {
            if (this.DrawingBusinessRectangleViewModel != null)
            {
                // Unlike the polygon tool, a Shift press turns square mode on only during an
                // Active drawing or a grasper drag; in other modes it is ignored.
                if (this.WorkingMode == WorkingModeKind.Active || this.IsMovingGrasperActive == true)
                {
                    switch (keyEventArgs.Key)
                    {
                        case Key.LeftShift:
                        case Key.RightShift:
                        {
                            // Repeated key-down events from a held Shift key change nothing once
                            // the mode is on.
                            if (this.isShiftKeyModeDuringDrawing == false)
                            {
                                this.isShiftKeyModeDuringDrawing = true;
                                this.DrawingBusinessRectangleViewModel.IsSquare = true;
                                keyEventArgs.Handled = true;
                            }

                            break;
                        }
                    }
                }
            }
        }

        public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
        {
            if (this.DrawingBusinessRectangleViewModel != null)
            {
                // Key up is not limited by working mode, so square mode is always cleared once
                // Shift is released after this tool turned it on.
                switch (keyEventArgs.Key)
                {
                    case Key.LeftShift:
                    case Key.RightShift:
                    {
                        if (this.isShiftKeyModeDuringDrawing == true)
                        {
                            this.isShiftKeyModeDuringDrawing = false;
                            this.DrawingBusinessRectangleViewModel.IsSquare = false;
                            keyEventArgs.Handled = true;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shift is read from the modifier state before the base start runs, so square mode is on
        /// from the very first point even without a key-down event. It stays on if the base refuses
        /// the start, until Shift is released.
        /// </summary>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // Also prevent activating square during left mouse button down.
            // If strange values are entered with currently activated square modus, there could be a infinite loop when trying to continue modifying from a modal dialog (E.g. DesignUpdate).
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                this.isShiftKeyModeDuringDrawing = true;
                this.DrawingBusinessRectangleViewModel.IsSquare = true;
            }

            return base.StartAction(visualHostBase, startPositionRowColumnIndex, isExternalTriggeringAllowed);
        }
    }
}
