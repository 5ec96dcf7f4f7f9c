/*
 * Lets the user draw a two-point line and switches it to 45-degree steps while Shift is held. A
 * Shift press, or Shift already held when a drawing starts, saves the current line type and turns
 * on the view model's 45-degree flag. Releasing Shift writes the saved type back. The key handlers
 * and StartAction share two fields, so a press and its release stay paired in any order of events.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingTools.Interface;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Line tool that switches to 45-degree steps while Shift is held and restores the earlier line
    /// type when Shift is released.
    /// </summary>
    public class DrawingToolLine : TwoPointsTemporaryGrasperDrawingToolBase
    {
        /// <summary>
        /// Set when Shift turns on 45-degree mode and cleared only by a Shift release, so repeated
        /// key-down events from a held key do not switch or save twice.
        /// </summary>
        private bool isShiftKeyModeDuringDrawing;
        /// <summary>
        /// Captured only when the view model is not already in 45-degree mode, so the value
        /// restored on release is the type from before the switch.
        /// </summary>
        private LineTypeKind lastLineType;

        public DrawingToolLine(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaLineViewModel,
                Cursors.Cross)
        {
        }

        /// <summary>
        /// An explicit cast, so a base view model of another type throws here, while null stays
        /// null.
        /// </summary>
        private ViewModelFactory.Drawing.IDrawingNdAreaLineViewModel DrawingBusinessLineViewModel
            => (ViewModelFactory.Drawing.IDrawingNdAreaLineViewModel)DrawingBusinessNdAreaViewModel;

        /// <summary>
        /// Switches on a Shift press without checking the working mode, so the press works even
        /// when no drawing is in progress.
        /// </summary>
        public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
        {
            if (DrawingBusinessLineViewModel is not null)
            {
                switch (keyEventArgs.Key)
                {
                    case Key.LeftShift:
                    case Key.RightShift:
                        if (!isShiftKeyModeDuringDrawing)
                        {
                            isShiftKeyModeDuringDrawing = true;
                            if (!DrawingBusinessLineViewModel.IsLineType45Degree)
                            {
                                lastLineType = DrawingBusinessLineViewModel.LineType;
                            }

                            DrawingBusinessLineViewModel.IsLineType45Degree = true;
                            keyEventArgs.Handled = true;
                        }

                        break;
                }
            }
        }

        public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
        {
            if (DrawingBusinessLineViewModel is not null)
            {
                // Outside drawing or handle moving, the release still restores the line type that
                // a press in any mode switched.
                if (WorkingMode == WorkingModeKind.Active || IsMovingGrasperActive || isShiftKeyModeDuringDrawing)
                {
                    switch (keyEventArgs.Key)
                    {
                        case Key.LeftShift:
                        case Key.RightShift:
                            // Restores only when this tool made the switch, so a release whose
                            // press this tool did not handle leaves the line type alone.
                            if (isShiftKeyModeDuringDrawing)
                            {
                                isShiftKeyModeDuringDrawing = false;
                                DrawingBusinessLineViewModel.LineType = lastLineType;
                                keyEventArgs.Handled = true;
                            }

                            break;
                    }
                }
            }
        }

        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex,
            bool isExternalTriggeringAllowed = false)
        {
            // Shift held before the drawing starts sends no new key-down, so the switch happens
            // here; the key-up handler later restores the type as usual.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                isShiftKeyModeDuringDrawing = true;
                if (!DrawingBusinessLineViewModel.IsLineType45Degree)
                {
                    lastLineType = DrawingBusinessLineViewModel.LineType;
                }

                DrawingBusinessLineViewModel.IsLineType45Degree = true;
            }

            return base.StartAction(visualHostBase, startPositionRowColumnIndex, isExternalTriggeringAllowed);
        }
    }
}
