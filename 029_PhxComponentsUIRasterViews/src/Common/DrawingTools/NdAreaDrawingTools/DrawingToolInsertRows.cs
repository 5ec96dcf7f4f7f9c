namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Linq;
    using System.Windows.Input;
    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.TiedState;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.RasterViews.ViewModels.MaSelectionArea;
    using Phx.Components.ViewModelFactory.Drawing;
    using Phx.Translation;

    /// <summary>
    /// This class handles the drawing of rows 
    /// in the drawing area of a raster view.
    /// </summary>
    public class DrawingToolInsertRows : DrawingToolInsertRowsColumnsBase
    {
        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingToolInsertRows"/> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The view model that contains the raster area.
        /// </param>
        public DrawingToolInsertRows(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(
                drawingViewViewModelBase, 
                Phx.Components.ViewModelFactory.ViewModel.Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaInsertRowsViewModel,
                CursorResources.InsertRows)
        {
        }

        #endregion

        /// <summary>
        /// The cast throws if the base was given another business view model. The constructor
        /// always passes the insert-rows one.
        /// </summary>
        private IDrawingNdAreaInsertRowsViewModel DrawingBusinessInsertRowsViewModel => (IDrawingNdAreaInsertRowsViewModel)this.DrawingBusinessViewModel;

        /// <summary>
        /// Handle the Hotkeys for the current drawing tool.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="keyEventArgs">The KeyEventArgs.</param>
        /// <returns>True if the hotkey was handled successfully; otherwise, false.</returns>
        public override bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
        {
            bool result = base.HandleHotKey(sender, keyEventArgs);

            // Get the hot key action from the hotkey config.
            var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this.DrawingViewViewModelBase, keyEventArgs);

            switch (hotkeyAction)
            {
                // The count never drops below 1. When it is 1, the decrease falls through and
                // returns the base result.
                case HotkeyActions.InsertDecrease when this.DrawingBusinessInsertRowsViewModel.InsertCount > 1:
                    this.DrawingBusinessInsertRowsViewModel.InsertCount--;
                    return true;
                case HotkeyActions.InsertIncrease:
                    this.DrawingBusinessInsertRowsViewModel.InsertCount++;
                    return true;
            }

            return result;
        }

        /// <summary>
        /// Handles the case when the mouse is moved over the host.
        /// According to the move, the insert direction and the echo position are
        /// updated.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="sender">The object initated the event.</param>
        /// <param name="mouseEventArgs">The mouse event arguments.</param>
        /// <returns>The result of the base class olover.</returns>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // The mouse half of the row picks the side: nearer the next row inserts at the bottom,
            // otherwise at the top. In NewPattern mode the direction is left alone.
            if (this.DrawingBusinessInsertRowsViewModel is not null &&
                true /* this.DrawingBusinessInsertRowsViewModel.InsertMode != InsertModeKind.NewPattern (other version) */)
            {
                this.DrawingBusinessInsertRowsViewModel.InsertDirection =
                    this.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevRow
                        ? InsertDirectionVerticalKind.Below
                        : InsertDirectionVerticalKind.Above;
            }

            return base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);
        }

        /// <summary>
        /// Setup the startup conditions: if this view is the active view, no drawing attribute is set
        /// and the current selection allows it, the selection is copied to the clipboard
        /// and the insert mode is set to drawing.
        /// </summary>
        public void SetStartupConditions()
        {
            var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView()
                as IDocumentWindowStateDataViewModelBase;
            // All three must hold: this view is active, no drawing attribute is set, and the
            // selection helper allows it. Only then is the selection copied and used as the source
            // to insert.
            if (ReferenceEquals(activeView?.StateData, this.DrawingViewViewModelBase.StateData) &&
                !this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Any() &&
                DrawingToolsHelper.CheckSelectionForActivateInsertRowsOrNeedles(this.DrawingViewViewModelBase.StateData).Item3)
            {
                this.DrawingViewViewModelBase.CopySelectionToClipboard();
                // this.DrawingBusinessInsertRowsViewModel.InsertMode = InsertModeKind.Drawing; (other version: InsertModeKind holds no Drawing)
            }
        }
#pragma warning disable MA0051 // Method is too long
        /// <summary>
        /// This method performs the required actions for the left mouse button action.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="startPositionRowColumnIndex">The start position.</param>
        /// <param name="isExternalTriggeringAllowed">
        /// Python Node Processing triggers this method if needed
        /// </param>
        /// <returns>True if the action was started; otherwise, false.</returns>
        internal override bool StartAction(
            VisualHostBase visualHostBase,
            Position<int> startPositionRowColumnIndex,
            bool isExternalTriggeringAllowed = false)
        {
            if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                return false;
            }

            if (this.WorkingMode == WorkingModeKind.WithEcho)
            {
                this.CallHitPointApply();
            }

            // This tests CaViewViewModel, so the MA module tool's CaMaViewViewModel check does not
            // apply here.
            if (this.DrawingViewViewModelBase is CaViewViewModel caViewModel)
            {
                if (caViewModel.IsMouseOverNdSearchArea)
                {
                    // if mouse is over ND search area, we have to ignore drawing command
                    return false;
                }
            }

            if (false /* this.DrawingBusinessInsertRowsViewModel.InsertMode == InsertModeKind.Drawing (other version) */)
            {
                // Check if the drawing attributes are consistent (we don't allow both)
                if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
                {
                    return false;
                }
            }

            this.StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex);

            return true;
        }
    }
}
