/*
 * Turns mouse input on the native yarn-carrier view into native view calls, selection changes and
 * redraw requests. Positions arrive in device-independent units and are converted to pixels
 * through YcViewViewModel.DirectXWrapper, so that wrapper must be initialized before any handler
 * runs. UpdateAfterMouseMove stores the last position; the drag and zoom handlers measure from, or
 * act at, that stored point. View changes invalidate both the DirectX wrapper and the
 * TransformationHandler so the next frame redraws.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Behaviors.NewNdAreaBehavior;

namespace Phx.Components.UI.YcView.ViewModels
{
    public class MouseHandler
    {
        #region Field

        /// <summary>
        /// Written only by UpdateAfterMouseMove; the drag handlers read it but never update it, so
        /// their offsets are measured from the last mouse-move call.
        /// </summary>
        private Point lastMousePosition;

        #endregion Field

        #region Constructor

        public MouseHandler(YcViewViewModel ycViewViewModel)
        {
            YcViewViewModel = ycViewViewModel;
        }

        #endregion Constructor

        public YcViewViewModel YcViewViewModel { get; }

        #region General events from native view

        /// <summary>
        /// Asks the native view what lies under the pixel position, refreshes the view model's
        /// mouse-over state, clears the stitch highlight and requests only a cursor redraw, not a
        /// full one.
        /// </summary>
        public void UpdateAfterMouseMove(Point pos)
        {
            lastMousePosition = pos;

            var p = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);

            YcViewViewModel.MouseOverInformation = YcViewViewModel.YcViewCpp.GetMouseOverInformationAtPixelPosition((int)p.X, (int)p.Y);
            YcViewViewModel.UpdateMouseOverState();
            YcViewViewModel.YcViewCpp.ResetHighlightStitch();

            YcViewViewModel.DirectXWrapper.InvalidateCursor();
        }

        public void UpdateAfterMouseLeave()
        {
            YcViewViewModel.IsMouseOverViewArea = false;
            YcViewViewModel.YcViewCpp.ResetCursor();

            YcViewViewModel.DirectXWrapper.InvalidateCursor();
        }

        public void UpdateAfterMouseEnter()
        {
            YcViewViewModel.IsMouseOverViewArea = true;
        }

        public void Rotate(Point pos)
        {
        }


        /// <summary>
        /// Each axis is truncated after conversion. For example, old (20,20) and new (20.8,21.5)
        /// pixels give (0,1), so the view moves one pixel vertically. An offset of (0,0) skips both
        /// the native call and the redraw.
        /// </summary>
        public void Translate(Point pos)
        {
            var newPos = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);
            var oldPos = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);
            var toTranslate = newPos - oldPos;

            var x = (int)toTranslate.X;
            var y = (int)toTranslate.Y;

            if ((x != 0) || (y != 0))
            {
                YcViewViewModel.YcViewCpp.Translate(x, y);
                YcViewViewModel.DirectXWrapper.InvalidateAll();
                YcViewViewModel.TransformationHandler.InvalidateAll();
            }
        }

        /// <summary>
        /// Passes the new pixel position and the truncated offset to the TransformationHandler; a
        /// zero offset does nothing, and no invalidation is requested here.
        /// </summary>
        public void RotateRelativeAroundCenterXY(Point pos)
        {
            var newPos = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);
            var oldPos = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);
            var toRotate = newPos - oldPos;

            var x = (int)toRotate.X;
            var y = (int)toRotate.Y;
            if ((x != 0) || (y != 0))
            {
                 YcViewViewModel.TransformationHandler.Rotate(newPos.X, newPos.Y, x, y);
            }
        }


        /// <summary>
        /// Zooms at the last stored mouse position: a positive delta zooms in and a negative one
        /// zooms out. Mouse-over information is refreshed even for a delta of 0, but a full redraw
        /// is requested only when the zoom changed.
        /// </summary>
        public void ZoomByWheel(int delta)
        {
            var p = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);

            var px = (int)p.X;
            var py = (int)p.Y;

            if (delta > 0)
            {
                YcViewViewModel.YcViewCpp.ZoomIn(px, py);
            }
            else if (delta < 0)
            {
                YcViewViewModel.YcViewCpp.ZoomOut(px, py);
            }
            //getting Mouse Information after Zooming
            UpdateAfterMouseMove(lastMousePosition);

            if (delta != 0)
            {
                YcViewViewModel.DirectXWrapper.InvalidateAll();
                YcViewViewModel.TransformationHandler.InvalidateAll();
            }
        }

        /// <summary>
        /// Acts only when the pointer is over a yarn area. With exactly Control held (Ctrl+Shift
        /// does not match), the area is toggled in the current selection; otherwise the selection
        /// is replaced by this single area. The result goes to SelectionService.SelectYarnArea.
        /// </summary>
        public void ClickInView()
        {
            if (YcViewViewModel.MouseOverInformation.Type == MouseOverTypeCpp.YarnArea)
            {
                var globalStatusService = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

                uint[] yarnAreas;

                var yarnAreaIndex = (uint)YcViewViewModel.MouseOverInformation.Index;

                // ToList copies the global selection, so adding or removing here does not change
                // it in place.
                var foundYarnAreas = globalStatusService.YarnCarrierSelectionService.SelectedYarnAreas.SelectedItems.ToList();

                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    if (foundYarnAreas.Contains((uint)YcViewViewModel.MouseOverInformation.Index))
                    {
                        foundYarnAreas.Remove(yarnAreaIndex);
                        yarnAreas = foundYarnAreas.ToArray();
                    }
                    else
                    {
                        foundYarnAreas.Add(yarnAreaIndex);
                        yarnAreas = foundYarnAreas.ToArray();

                    }
                }
                else
                {
                    yarnAreas = new[]{(uint)YcViewViewModel.MouseOverInformation.Index};
                }
              
                YcViewViewModel.SelectionService.SelectYarnArea(yarnAreas);
            }
        }

        #endregion General events from native view

        /// <summary>
        /// Returns without effect unless the CanChangeYarnCarrierStartPosition right is granted, or
        /// when keIndex is negative; a non-zero pixel offset requests a full redraw.
        /// </summary>
        public void MoveKnittingElement(int keIndex, Point pos)
        {
            if (!AccessSecurity.IsRightGranted(SecurityRights.CanChangeYarnCarrierStartPosition))
            {
                return;
            }
            var newPos = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);
            var oldPos = YcViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);
            var toMove = newPos - oldPos;


            var transX = (int)toMove.X;
            var transY = (int)toMove.Y;
            if (keIndex < 0)
            {
                return;
            }

            if ((transX != 0) || (transY != 0))
            {
                YcViewViewModel.DirectXWrapper.InvalidateAll();
                YcViewViewModel.TransformationHandler.InvalidateAll();
            }
        }

        /// <summary>
        /// Refreshes the mouse-over state and cursor at the stored position without querying new
        /// mouse-over information from the native view.
        /// </summary>
        public void InvalidToolTip()
        {
            var p = lastMousePosition;
            YcViewViewModel.DirectXWrapper.TransformDIUToPixels(p);

            YcViewViewModel.UpdateMouseOverState();
            YcViewViewModel.YcViewCpp.ResetHighlightStitch();

            YcViewViewModel.DirectXWrapper.InvalidateCursor();
        }
    }
}
