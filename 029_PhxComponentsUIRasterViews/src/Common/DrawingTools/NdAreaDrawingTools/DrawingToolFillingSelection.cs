/*
 * Implements a tool that fills the existing selection with one click in the needle area. A left
 * button down first lets the inherited handler claim the event. Otherwise, in Idle mode, it calls
 * StartAction and on success applies the hit points and resets at once, with no button-up step.
 * Before starting, the environment check requires a selection in StateData and a drawing attribute
 * in the global status, and it reports each failure through ErrorMessage. The start always passes
 * true as the search-selection flag.
 */
using System;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Translation;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DataViewHelper;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public class DrawingToolFillingSelection
        : DrawingToolNdAreaBase
    {
        public DrawingToolFillingSelection(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingSelectionViewModel, CursorResources.FillSelection)
        { }

        /// <summary>
        /// Gets ViewModel IDrawingNdAreaFillingSelectionViewModel.
        /// </summary>
        private IDrawingNdAreaFillingSelectionViewModel DrawingBusinessFillingSelectionViewModel => (IDrawingNdAreaFillingSelectionViewModel)DrawingBusinessViewModel;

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

            // A true result from the base handler is returned before this point; a refused start
            // returns false and leaves the tool as it was.
            if (WorkingMode == WorkingModeKind.Idle && StartAction(visualHostBase, GetActionedRowColumnIndexWithoutHotspot()))
            {
                CallHitPointApply();
                Reset();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether a selection exists and the drawing attribute is valid in the global status before drawing.
        /// </summary>
        protected override Boolean IsEnvironmentValidForStartDrawing(VisualHostBase actionedVisualHostBase)
        {
            // The checks run in order and stop at the first failure, so only one error message is
            // set; the base check runs only after both pass.
            if (!DrawingViewViewModelBase.StateData.IsSelected)
            {
                DrawingViewViewModelBase.ErrorMessage = TranslationManager.Translation["DrawingTool_FillSelection_Error_NoSelectionInNeedleArea"].ToString();
                return false;
            }
                
            // is global status invalid
            if (!DrawingViewViewModelBase.CursorEchoViewModel.IsDrawingAttributeInGlobalStatus)
            {
                DrawingViewViewModelBase.ErrorMessage = TranslationManager.Translation["DrawingTool_FillSelection_Error_InvalidGlobalStatus"].ToString();
                return false;
            }

            return base.IsEnvironmentValidForStartDrawing(actionedVisualHostBase);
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
            // A null view model refuses the start before any option is copied.
            if (DrawingBusinessFillingSelectionViewModel == null)
            {
                return false;
            }

            IRasterImage rasterImage = DrawingViewViewModelBase.RasterImage;

            // Unlike the filling tools, only the horizontal offset is copied here; no background
            // mode or racking flag is set.
            if (rasterImage != null)
            {
                DrawingBusinessFillingSelectionViewModel.HorizontalStateOffset = rasterImage.HorizontalStateOffset;
            }

            // If CanStartActionInNdArea refuses the start, the offset set above stays in the view
            // model.
            if (!CanStartActionInNdArea(isExternalTriggeringAllowed))
            {
                return false;
            }

            // A pending search selection is committed before the environment check, even if that
            // check then fails with an error message.
            if (WorkingMode == WorkingModeKind.DrawSearchSelection)
            {
                CallHitPointApply();
            }

            if (!IsEnvironmentValidForStartDrawing(visualHostBase))
            {
                return false;
            }

            CurrentActionedVisualHost = visualHostBase;
            // The search-selection flag is fixed to true rather than read from the options.
            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, true);
            return true;
        }
    }
}
