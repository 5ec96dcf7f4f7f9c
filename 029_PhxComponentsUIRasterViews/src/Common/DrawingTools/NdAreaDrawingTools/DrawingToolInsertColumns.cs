/*
 * Implements a tool that inserts columns in the needle area. Hotkeys raise or lower InsertCount on
 * the insert-needles view model, and each mouse move sets InsertDirection before the base handler
 * sees the move. StartAction refuses a start over the Cd area, copies the raster image offset,
 * commits a pending search selection and passes the position on without search selection.
 * SetStartupConditions copies the selection to the clipboard when this view is the active
 * document, the global status holds no drawing attributes and the selection check allows it.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public class DrawingToolInsertColumns
        : DrawingToolInsertRowsColumnsBase
    {
        public DrawingToolInsertColumns(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaInsertNeedlesViewModel, CursorResources.InsertColumns)
        { }

        protected IDrawingNdAreaInsertNeedlesViewModel DrawingBusinessInsertNeedlesViewModel => (IDrawingNdAreaInsertNeedlesViewModel)DrawingBusinessViewModel;

        public override bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
        {
            // The base handler always runs first, and its result is returned unless one of the
            // count hotkeys below is handled here.
            Boolean isHandled = base.HandleHotKey(sender, keyEventArgs);
            HotkeyActions hotkeyAction = HotkeyConfiguration.GetHotKeyAction(DrawingViewViewModelBase, keyEventArgs);

            switch (hotkeyAction)
            {
                case HotkeyActions.DecreaseNeedleNumber:
                    // InsertCount never drops below 1 through this hotkey. At 3 a decrease gives 2
                    // and returns true; at 1 nothing changes and the base result is returned.
                    if (DrawingBusinessInsertNeedlesViewModel.InsertCount > 1)
                    {
                        DrawingBusinessInsertNeedlesViewModel.InsertCount--;
                        return true;
                    }
                    break;
                case HotkeyActions.IncreaseNeedleNumber:
                    // Increase always changes the count and reports the key as handled.
                    DrawingBusinessInsertNeedlesViewModel.InsertCount++;
                    return true;
            }

            return isHandled;
        }

        /// <summary>
        /// InsertDirection is set before delegating, so the base handler works with the direction
        /// for this move.
        /// </summary>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, Object sender, MouseEventArgs mouseEventArgs)
        {
            if (false /* DrawingBusinessInsertNeedlesViewModel.InsertMode == InsertModeKind.Normal (other version) */ || false /* DrawingBusinessInsertNeedlesViewModel.InsertMode == InsertModeKind.Selection (other version) */)
            {
                DrawingBusinessInsertNeedlesViewModel.InsertDirection = GetInsertDirection();
            }
            else
            {
                DrawingBusinessInsertNeedlesViewModel.InsertDirection = InsertDirectionHorizontalKind.Right;
            }
            return base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);
        }

        protected virtual InsertDirectionHorizontalKind GetInsertDirection()
        {
            // Returns Left unless the mouse lies closer to the next column than to the previous
            // one.
            if (!DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevColumn)
            {
                return InsertDirectionHorizontalKind.Left;
            }

            return InsertDirectionHorizontalKind.Right;
        }

        /// <summary>
        /// If it is right to insert needles, it is set the start condition for it.
        /// </summary>
        public void SetStartupConditions()
        {
            // All three conditions must hold. The active view must be an
            // IDocumentWindowStateDataViewModelBase whose StateData equals this view's, the global
            // status must have no drawing attributes, and the fourth item of the selection check
            // must be true.
            if ((DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase)?.StateData == DrawingViewViewModelBase.StateData && 
                !DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Any() && 
                DrawingToolsHelper.CheckSelectionForActivateInsertRowsOrNeedles(DrawingViewViewModelBase.StateData).Item4)
            {
                // The selection is copied to the clipboard.
                DrawingViewViewModelBase.CopySelectionToClipboard();
                // DrawingBusinessInsertNeedlesViewModel.InsertMode = InsertModeKind.Normal; (other version: InsertModeKind holds no Normal)
            }
        }

        /// <summary>
        /// Startsthe drawing process by executing the mousedown event handler.
        /// </summary>
        /// <param name="visualHostBase">The visualhost on which the drawing is started.</param>
        /// <param name="startPositionRowColumnIndex">The row and columnindex of the startposition.</param>
        /// <param name="isExternalTriggeringAllowed">Whether the action may be triggered externally.</param>
        /// <returns>True, if the drawing was started.</returns>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<Int32> startPositionRowColumnIndex, Boolean isExternalTriggeringAllowed = false)
        {
            // Hovering over the Cd area refuses the start before any view model state changes.
            if (DrawingViewViewModelBase.IsMouseOverCdArea)
            {
                return false;
            }

            DrawingBusinessInsertNeedlesViewModel.HorizontalStateOffset = DrawingViewViewModelBase.RasterImage.HorizontalStateOffset;

            // A pending search selection is committed before the start is passed on.
            if (WorkingMode == WorkingModeKind.DrawSearchSelection)
            {
                CallHitPointApply();
            }

            if (false /* DrawingBusinessInsertNeedlesViewModel.InsertMode == InsertModeKind.Normal (other version) */ && !IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
            {
                return false;
            }
           
            // Passing false as the last argument starts the insertion without search selection.
            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, false);
            return true;
        }
    }
}
