/*
 * Implements a fill tool for the needle area. The inherited left-button-down handler captures the
 * mouse and calls the StartAction override. StartAction copies the raster image offset, a
 * background mode and the racking flag into the filling view model, runs the start checks, then
 * passes the start position on. If that inherited start succeeds, EndAction finishes the fill on
 * left button up; otherwise this class retries in Idle mode and applies the fill at once.
 * EndAction runs inside a transaction and can widen the selection to whole rows when Shift is
 * held.
 */
using System;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.HitPointHelper;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DataViewHelper;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public class DrawingToolFilling
       : DrawingToolEndActionWithLeftButtonUpBase
    {
        public DrawingToolFilling(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingViewModel, CursorResources.MagicWand)
        { }

        /// <summary>
        /// Gets ViewModel IDrawingNdAreaFillingViewModel.
        /// </summary>
        private IDrawingNdAreaFillingViewModel DrawingBusinessFillingViewModel => (IDrawingNdAreaFillingViewModel)DrawingBusinessViewModel;

        /// <summary>
        /// The base handler already captures the mouse and starts the action in Idle or
        /// DrawSearchSelection mode; when it returns true, the fill waits for the button up.
        /// </summary>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, Object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            // Reached only when the base start did not succeed. In Idle mode the start is retried,
            // and if accepted the hit points are applied and the tool reset in this same click.
            if (WorkingMode == WorkingModeKind.Idle && StartAction(visualHostBase, GetActionedRowColumnIndexWithoutHotspot()))
            {
                CallHitPointApply();
                Reset();
                return true;
            }
            return false;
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
            IRasterImage rasterImage = DrawingViewViewModelBase.RasterImage;

            Boolean isRackingMode = DrawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel.ShowRacking;
            Boolean showRasterformBorderColors = false;

            // The first matching view model type supplies the border-color flag, and any other
            // type leaves it false. Design views read it from their design options, the two
            // pattern element views from their raster view options.
            switch (DrawingViewViewModelBase)
            {
                case DesignViewViewModel designViewViewModel:
                    showRasterformBorderColors = designViewViewModel.VmfDesignViewBaseOptionsViewModel.ShowRasterformBorderColors;
                    break;
                case PatternElementViewViewModel patternElementViewViewModel:
                    showRasterformBorderColors = patternElementViewViewModel.VmfRasterViewOptionsBaseViewModel.ShowRasterformBorderColors;
                    break;
                case PatternElementRasterFormViewViewModel patternElementRasterFormViewViewModel:
                    showRasterformBorderColors = patternElementRasterFormViewViewModel.VmfRasterViewOptionsBaseViewModel.ShowRasterformBorderColors;
                    break;
            }

            // These options are written before CanStartActionInNdArea, so they stay updated even
            // when the start is then refused.
            if (rasterImage != null)
            {
                DrawingBusinessFillingViewModel.HorizontalStateOffset = rasterImage.HorizontalStateOffset;
                DrawingBusinessFillingViewModel.BackgroundMode = DrawingToolsHelper.ConvertRasterImageBackgroundModeToDisplayBackgroundType(rasterImage.BackgroundMode, showRasterformBorderColors);
            }

            DrawingBusinessFillingViewModel.IsRackingMode = isRackingMode;
            if (!CanStartActionInNdArea(isExternalTriggeringAllowed))
            {
                return false;
            }

            // A pending search selection is committed before the environment check, even if that
            // check then refuses the start.
            if (WorkingMode == WorkingModeKind.DrawSearchSelection)
            {
                CallHitPointApply();
            }

            if (!IsEnvironmentValidForStartDrawing(visualHostBase))
            {
                return false;
            }

            CurrentActionedVisualHost = visualHostBase;
            // The hard cast throws InvalidCastException if the filling view model does not also
            // implement IDrawingOptionCommonSearchViewModel.
            Boolean isSearchSelection = ((IDrawingOptionCommonSearchViewModel)DrawingBusinessFillingViewModel).IsSearchSelection;

            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, isSearchSelection);
            return true;
        }

        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<Int32> rowColumnIndex)
        {
            Boolean retVal;
            
            //start a transaction that groups all Logger-calls
            using (new TransactionUnit(DrawingViewViewModelBase.GetTransactionIdForDrawing(this), true, DrawingViewViewModelBase.TransactionGroupId))
            {
                // The base returns false in Idle mode, or when this view's StateData is neither
                // the current active state data nor, for a design view, its filter state. Only a
                // true result adds the grasper, applies the hit points and resets.
                retVal = base.EndAction(visualHostBase, mouseEventArgs, rowColumnIndex);

                // Keyboard.Modifiers must equal exactly Shift or Control plus Shift; Alt plus
                // Shift matches neither, so no row extension happens.
                if (retVal && (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)))
                {
                    //Selektionsausdehnung auf Reihen
                    DependencyInjectionFactory.GetInstance<Business.IStateSelection>().ExtendSelectionToRowSelection(DrawingViewViewModelBase.StateData.Rows, true, default(System.Guid));
                }
            }
            return retVal;
        }
    }
}
