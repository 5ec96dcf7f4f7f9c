using System;
using System.Windows.Input;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.HitPointHelper;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.Native.Drawing;
using System.Windows;
using Phx.Components.Data;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Base-class for drawingtools which terminate an drawing action with a left mouse button up
    /// </summary>
    public class DrawingToolEndActionWithLeftButtonUpBase
        : DrawingToolNdAreaBase
    {
        public DrawingToolEndActionWithLeftButtonUpBase(DrawingViewViewModelBase drawingViewViewModelBase, IDrawingNdAreaBaseViewModel drawingNdAreaBusinessViewModel, Cursor cursor = null)
            : base(drawingViewViewModelBase, drawingNdAreaBusinessViewModel, cursor)
        { }

        public override bool OnMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, Object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Releases the capture only if this host holds it, so a capture taken by another
            // element is left alone.
            if (Mouse.Captured == visualHostBase)
            {
                Mouse.Capture(null);
            }
            // Returning false leaves the button-up unhandled, so the preview handler and other
            // listeners still see it.
            return false;
        }

        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, Object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            // A visual under the mouse that forbids the action makes the click pass through
            // without capturing the mouse or starting anything.
            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            Position<Int32> currentMousePositionRowColumnIndex = GetActionedRowColumnIndexWithoutHotspot();

            // The mouse is captured only in these two modes, so the matching button-up reaches
            // this host even when released outside it.
            if (WorkingMode == WorkingModeKind.Idle || WorkingMode == WorkingModeKind.DrawSearchSelection)
            {
                //set MouseCatch until MouseLeftButtonUp
                Mouse.Capture(visualHostBase);
                return StartAction(visualHostBase, currentMousePositionRowColumnIndex);
            }

            return false;
        }

        public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, Object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);

            // Only drawing view hosts end an action; a button-up on any other host leaves the
            // action open.
            if (!(visualHostBase is DrawingViewVisualHostBase))
            {
                return false;
            }

            Position<Int32> currentMousePositionRowColumnIndex = GetActionedRowColumnIndexWithoutHotspot();
            return EndAction(visualHostBase, mouseButtonEventArgs, currentMousePositionRowColumnIndex);
        }

        /// <summary>
        /// Ends the drawing.
        /// </summary>
        /// <param name="visualHostBase">The visualhost on wich the drawing is endet.</param>
        /// <param name="mouseEventArgs">The mouseeventargs from the current mouseevent.</param>
        /// <param name="rowColumnIndex">The row and columnindex of the actualized mouseposition.</param>
        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<Int32> rowColumnIndex)
        {
            // In Normal mode no action was left open by the button-down, so there is nothing to
            // end here.
            if (WorkingMode == WorkingModeKind.Idle)
            {
                return false;
            }

            //The state selection mode is neccessary for the case, that the IDrawingViewViewModel.DesignStateActiveFilterData is inactive,
            //events must be switched to IDrawingViewViewModel.DesignStateData.DesignFilterState.
            //In all other cases, it must berequested, if IDrawingViewViewModel.StateData is identical to the ActiveFilterData. 
            Boolean isStateSelectionMode = DrawingViewViewModelBase as DesignViewViewModel is DesignViewViewModel designViewViewModel &&
                                           designViewViewModel.DesignStateData.DesignFilterState == DrawingBusinessViewModel.CurrentActiveStateData;

            // The end is dropped when the view's state data is not the active one, unless the
            // design filter state is active instead.
            if (DrawingViewViewModelBase.StateData != DrawingBusinessViewModel.CurrentActiveStateData && !isStateSelectionMode)
            {
                return false;
            }

            // The end point goes to the business view model before the hit point is applied, and
            // Reset follows so the next press starts clean.
            DrawingBusinessNdAreaViewModel.AddGrasper(ref rowColumnIndex);
            CallHitPointApply();
            Reset();
            return true;
        }
    }
}
