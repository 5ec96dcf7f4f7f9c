using Phx.Components.Data;
namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Windows.Input;
    using Phx.Components.Business;
    using Phx.Components.Native;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.ViewModelFactory.Drawing;
    using Phx.Translation;

    /// <summary>
    /// This is the shared click flow for row and needle inserts: it validates the click, starts the
    /// action, and ends it within the same click.
    /// </summary>
    public abstract class DrawingToolInsertRowsColumnsBase : DrawingToolNdAreaBase
    {
        protected DrawingToolInsertRowsColumnsBase(DrawingViewViewModelBase drawingViewViewModelBase, IDrawingNdAreaBaseViewModel drawingNdAreaBusinessViewModel, Cursor cursor = null) : base(drawingViewViewModelBase, drawingNdAreaBusinessViewModel, cursor)
        {
        }

        /// <summary>
        /// This method performs the required actions for the left mouse button action.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="sender">The sending object.</param>
        /// <param name="mouseButtonEventArgs">The mouse event args.</param>
        /// <returns>True if the method has been handled; otherwise, false.</returns>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            // if the mouse is over routine assignment list or there is a visual inside
            // that the forbids ignition of an action, we have to ignore.
            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            var actionedRowColumnIndex = this.GetActionedRowColumnIndexWithoutHotspot();

            if (this.WorkingMode == WorkingModeKind.WithOutEcho ||
                this.WorkingMode == WorkingModeKind.WithEcho)
            {
                // Inserting body modules into a module view requires technic rows to be visible.
                // The filter is switched on and the click is refused, so the next click can go
                // ahead.
                if (DrawingBusinessNdAreaViewModel.ToolKind == DrawingToolKind.BodyInsertModule)
                {
                    if (this.DrawingViewViewModelBase is ModuleViewViewModel moduleViewViewModel)
                    {
                        var filter = moduleViewViewModel.KnittingElementOptionsViewModel!
                            .FilterOptionsForKnittingElementViewModel
                            .VmfKnittingElementFilterOptionViewModel;
                        var isTechnicRowFilterActive = filter.ShowTechnicRows;
                        if (isTechnicRowFilterActive is false)
                        {
                            moduleViewViewModel.ErrorMessage = TranslationManager.Translation["RasterView_ErrorMessage_InsertRowOnlyAtVisibleTechicRows"].ToString();
                            moduleViewViewModel.KnittingElementOptionsViewModel.FilterOptionsForKnittingElementViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = true;
                            return false;
                        }
                    }
                }

                // special actions for global status JacquardModule will restrict the start action.
                InsertModeKind insertMode = InsertModeKind.Duplicate;
                if (DrawingBusinessViewModel is IDrawingNdAreaInsertNeedlesViewModel drawingBusinessInsertNeedlesViewModel)
                {
                    insertMode = drawingBusinessInsertNeedlesViewModel.InsertMode;
                }

                if (DrawingBusinessViewModel is IDrawingNdAreaInsertRowsViewModel drawingBusinessInsertRowsViewModel)
                {
                    insertMode = drawingBusinessInsertRowsViewModel.InsertMode;
                }

                // test drawing attributes for constraints that we want to forbid in this editing tool.
                if (false /* insertMode == InsertModeKind.Drawing (other version) */ &&
                    false /* this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.ContainsKey(
                        DrawingAttributeKind.JacquardModule) (other version) */)
                {
                    this.DrawingViewViewModelBase.ErrorMessage =
                        TranslationManager.Translation["SSE_InsertJacquardModuleNotSupportedMessage"].ToString();
                    return false;
                }

                // The result of StartAction is ignored, so EndAction still runs after a refused
                // start.
                this.StartAction(visualHostBase, actionedRowColumnIndex);

                // If the WorkingMode is based on an echo environment, we should call the
                // end action in the same frame.
                this.EndAction(visualHostBase, mouseButtonEventArgs, actionedRowColumnIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method performs the end of the left mouse button click, but only if the working mode is not without echo.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="mouseEventArgs">The mouse event args.</param>
        /// <param name="rowColumnIndex">The row and column position where the action is started.</param>
        /// <returns>True if the action has been ended; otherwise, false.</returns>
        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            // Without echo there is nothing to end: a refused start leaves no echo to apply, and
            // the caller still returns true.
            if (this.WorkingMode == WorkingModeKind.WithOutEcho)
            {
                // If we have activated a new tool that will handle the logic in a standard
                // way we will drop this end function.
                return false;
            }

            bool isDesignCurrentActiveState = false;
            if (this.DrawingViewViewModelBase is DesignViewViewModel desvm)
            {
                // In design views, the active state may be the filter state and not StateData
                // itself, so either one matching allows the end action.
                isDesignCurrentActiveState = desvm.DesignStateData.DesignFilterState == (this.DrawingBusinessNdAreaViewModel as IDrawingBaseViewModel)
                    .CurrentActiveStateData;
            }

            if (this.DrawingViewViewModelBase.StateData !=
                (this.DrawingBusinessNdAreaViewModel as IDrawingBaseViewModel)
                .CurrentActiveStateData
                && !isDesignCurrentActiveState)
            {
                return false;
            }

            // AddGrasper may change rowColumnIndex through ref before the hit point is applied and
            // the tool is reset.
            this.DrawingBusinessNdAreaViewModel.AddGrasper(ref rowColumnIndex);

            this.CallHitPointApply();
            this.Reset();

            return true;
        }
    }
}
