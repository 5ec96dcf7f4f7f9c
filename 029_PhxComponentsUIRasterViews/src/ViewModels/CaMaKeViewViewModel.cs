/*
 * Provides the abstract base for CaMaKe drawing views. State changes are recorded under a
 * transaction id that also repaints the image. When the user has not changed the view options, the
 * first zoom is fitted to the window. The class adds hotkeys for rearranging visual rows and
 * scrolls to the left end when the filter changes. While an ND execution area filter is set, the
 * cursor-echo hotspot and the selection rectangle are taken from that selection's bounding box
 * instead of from the base logic.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.ActionCommands.Commands.ActionCommands;
using Phx.Components.UI.Commands;
using Phx.Components.UI.Commands.ActionCommands.Commands;
using Phx.Components.UI.Commands.ActionCommands.CommonCommands;
using Phx.Components.UI.Commands.ActionCommands.CommonCommands.InternalCommands;
using Phx.Components.UI.DialogAndOptionDialog.ViewModels.Option;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ViewModels;
using Phx.Components.UI.RasterViews.Base;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.Views;
using Phx.Components.UI.Services.HelpSystem.Common.Enums;
using Phx.Components.UI.Services.StateManagement;
using Phx.Components.UI.Services.StateManagement.Filters;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.CaMaKe;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.DataAccess.DataTransfer.Entities.BackgroundImage;
using Phx.DataAccess.Model;
using Phx.DataAccess.Model.Reference.Enum;
using Phx.Extensions.UI;
using Phx.Libraries.ExceptionHandling.Helpers;
using Phx.Libraries.ImageLibrary.ImageFiles.Data;
using Phx.Libraries.ImageLibrary.ImageUtils.Materials;
using Phx.Libraries.Types.Attributes;
using Dalranix.Cps.TranslationMemory.Language;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using static Phx.Components.UI.RasterViews.Common.Helpers.StateDataBusinessHelper;
using Rectangle = System.Drawing.Rectangle;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public abstract class CaMaKeViewViewModel : DrawingViewViewModelBase, IHotkeyConfigurationDrawingView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CaMaKeViewViewModel class.
        /// Instantiates a new instance of the DrawingViewViewModelBase class.
        /// </summary>
        protected CaMaKeViewViewModel(IStateBaseViewModel stateDataBaseViewModel, IVmfRasterViewBaseOptionsViewModel rasterViewBaseOptionViewModel)
            : base(stateDataBaseViewModel, rasterViewBaseOptionViewModel, SplitViewSides.LeftMaster)
        {
            // Replaces the inherited transactionIdStateDataModified with
            // StateModified_WithImageRepaint for every view derived from this class.
            transactionIdStateDataModified = TransactionId.StateModified_WithImageRepaint;
        }

        #endregion Constructor

        #region Methods

        protected override void ViewIsInitialized()
        {
            // The fitted zoom is applied only while the options are unmodified, so a zoom the user
            // saved is left alone.
            if (!VmfRasterViewOptionsBaseViewModel.IsModified)
            {
                // The fit is computed for the ND area's width and for the height of the CD and ND
                // areas together.
                double fitZoomValue = GetFitIntoWindowZoomValue(
                    new Size(
                        ViewportWidthNdArea,
                        ViewportHeightCdAndNdArea));

                // The fit is capped at 23.0 and never goes below the current zoom. For example, a
                // fit of 30 with a current zoom of 8 gives 23, and a fit of 5 with a current zoom
                // of 8 keeps 8.
                if (fitZoomValue > 23.0)
                {
                    fitZoomValue = 23.0;
                }

                if (fitZoomValue < ZoomValue)
                    fitZoomValue = ZoomValue;

                ZoomValue = fitZoomValue;
            }

            base.ViewIsInitialized();
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Give chance to the Drawing Operations according to the active Drawing Attribute
            if (DrawingToolsControllerViewModel.HandleHotKey(this, e))
                return true;

            // Both row-rearrange hotkeys call the statically imported
            // StateDataBusinessHelper.RearrangeVisualRows. The flag is true for the normal
            // direction and false for the inverse. The key is consumed in both cases.
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                case HotkeyActions.RearrangeVisualRows:
                    RearrangeVisualRows(this, true);
                    return true;

                case HotkeyActions.RearrangeVisualRowsInverse:
                    RearrangeVisualRows(this, false);
                    return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Sets the stateFilter or the stateOrFilter in the RasterImage.
        /// In addition it performs: in case the Filter is changed:
        /// the HScrollBar position.
        /// </summary>
        /// <param name="stateFilter">The StateFilter.</param>
        public override void SetRasterImageStateOrFilter(IStateFilter stateFilter)
        {
            // The old filter must be read before the base call replaces it. If RasterImage is
            // null, the old value is null, so any non-null new filter counts as a change.
            var oldStateFilter = RasterImage?.Filter;

            base.SetRasterImageStateOrFilter(stateFilter);

            // For interface types, != compares references. Passing the same filter instance again
            // therefore does not reset the horizontal scroll position.
            if (oldStateFilter != stateFilter)
            {
                ScrollToLeftEndRequest();
            }
        }

        protected override void SetCursorEchoHotspotToMousePositionInSelectedArea()
        {
            // Nothing happens while the mouse is outside the ND area. The base method is not
            // called either.
            if (IsMouseOverNdArea)
            {
                if (NdExecutionAreaFilter is not null)
                {
                    var hotspotOffset = Position<int>.Empty;

                    // Position inside the Boundingbox of the Selection
                    var boundingbox = SelectionBoundingRectBusiness.GetBoundingRectOfSelectionInState(NdExecutionAreaFilter);

                    // The hotspot is the mouse cell relative to the selection's top-left corner.
                    // For example, with the box at (10, 4) and the mouse at (13, 6), the offset is
                    // (3, 2). A mouse outside the box leaves the offset empty.
                    if (boundingbox.Contains(CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X, CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y))
                    {
                        hotspotOffset = CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Subtract(new Position<int>(boundingbox.X, boundingbox.Y));
                    }

                    DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex = hotspotOffset;

                    // DATA001100008272.3
                    // Recalculate virtual position because not updated by go2state position, thats why we need the CurrentMousePosition again
                    UpdateCurrentMousePositionPropertiesInNdArea(
                        new Point(
                            MousePosRelativeToViewportNdAreaX,
                            MousePosRelativeToViewportNdAreaY),
                        true);

                    CursorEchoViewModel.RecalculateAllCursorEchoRects();

                    // Returning here skips the base hotspot logic whenever an ND execution area
                    // filter is active.
                    return;
                }

                base.SetCursorEchoHotspotToMousePositionInSelectedArea();
            }
        }


        /// <summary>
        /// Sets the SelectionBoundingRectNdArea.
        /// </summary>
        protected override void SetSelectionBoundingRectNdArea()
        {
            if (NdExecutionAreaFilter is not null)
            {
                var boundingRect = SelectionBoundingRectBusiness.GetBoundingRectOfSelectionInState(NdExecutionAreaFilter);

                // Converts the integer System.Drawing rectangle into a WPF Rect. It keeps the row
                // and column index units of the selection in the state.
                SelectionBoundingRectNdArea = new
                    Rect(
                        new Point(boundingRect.X, boundingRect.Y),
                        new Size(boundingRect.Width, boundingRect.Height));
            }
            else
            {
                base.SetSelectionBoundingRectNdArea();
            }
        }
        #endregion Methods
    }
}
