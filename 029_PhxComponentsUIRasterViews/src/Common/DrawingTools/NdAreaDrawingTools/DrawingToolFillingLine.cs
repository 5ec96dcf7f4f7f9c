/*
 * Implements a line-fill tool whose cursor shows the chosen search direction. The Cursor getter
 * swaps the plain magic wand for a direction-specific variant read from the fill-line view model.
 * StartAction follows the plain fill tool: it copies the raster image offset, the background mode
 * and the racking flag into the view model. It then checks whether the needle area allows a start,
 * commits a pending search selection and validates the environment. Finally it records the host
 * and passes the start position on with the view model's search-selection flag.
 */
using System;
using Phx.Components.UI.RasterViews.ViewModels;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.Business;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    public class DrawingToolFillingLine
        : TwoPointsTemporaryGrasperDrawingToolBase
    {
        public DrawingToolFillingLine(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingLineViewModel, CursorResources.MagicWand)
        { }

        /// <summary>
        /// Gets a Value for the Cursor
        /// </summary>
        public override Cursor Cursor
        {
            get
            {
                // Only the plain MagicWand base cursor is replaced; any other base cursor, or a
                // direction not listed below, falls through to base.Cursor.
                if (base.Cursor == CursorResources.MagicWand )
                {
                    switch (DrawingBusinessFillingLineViewModel.SearchDirection)
                    {
                        // The mapping as coded is VerticalUp to N, Vertical to S, WestOf to E,
                        // EastOf to W, HorizontalAll to WE, VerticalAll to NS, and All to All.
                        case SearchDirectionType.VerticalUp:
                            return CursorResources.MagicWandN;
                        case SearchDirectionType.Vertical:
                            return CursorResources.MagicWandS;
                        case SearchDirectionType.WestOf:
                            return CursorResources.MagicWandE;
                        case SearchDirectionType.EastOf:
                            return CursorResources.MagicWandW;
                        case SearchDirectionType.HorizontalAll:
                            return CursorResources.MagicWandWE;
                        case SearchDirectionType.VerticalAll:
                            return CursorResources.MagicWandNS;
                        case SearchDirectionType.All:
                            return CursorResources.MagicWandAll;
                    }
                }
                return base.Cursor;
            }
        }

        /// <summary>
        /// Gets ViewModel IDrawingNdAreaFillingLineViewModel.
        /// </summary>
        private IDrawingNdAreaFillingLineViewModel DrawingBusinessFillingLineViewModel => (IDrawingNdAreaFillingLineViewModel)DrawingBusinessViewModel;

        /// <summary>
        /// Startsthe drawing process by setting the startpoint.
        /// </summary>
        /// <param name="visualHostBase">The visualhost on which the drawing is started.</param>
        /// <param name="startPositionRowColumnIndex">The row and columnindex of the startposition.</param>
        /// <param name="isExternalTriggeringAllowed">Whether the action may be triggered externally.</param>
        /// <returns>True, if the drawing was started.</returns>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<Int32> startPositionRowColumnIndex, Boolean isExternalTriggeringAllowed = false)
        {
            // The cast yields null when DrawingBusinessViewModel is null, and the start is then
            // refused before any state is touched.
            if (DrawingBusinessFillingLineViewModel == null)
            {
                return false;
            }

            Boolean showRasterformBorderColors = false;

            // The first matching view model type supplies the border-color flag; other types leave
            // it false, and that value feeds the background mode conversion below.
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

            IRasterImage rasterImage = DrawingViewViewModelBase.RasterImage;
            Boolean isRackingMode = DrawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel.ShowRacking;

            if (rasterImage != null)
            {
                DrawingBusinessFillingLineViewModel.HorizontalStateOffset = rasterImage.HorizontalStateOffset;
                DrawingBusinessFillingLineViewModel.BackgroundMode = DrawingToolsHelper.ConvertRasterImageBackgroundModeToDisplayBackgroundType(rasterImage.BackgroundMode, showRasterformBorderColors);
            }

            // Racking is set even when there is no raster image. All these settings stay in the
            // view model if CanStartActionInNdArea refuses the start.
            DrawingBusinessFillingLineViewModel.IsRackingMode = isRackingMode;
            if (!CanStartActionInNdArea(isExternalTriggeringAllowed))
            {
                return false;
            }

            // Commits a pending search selection before the environment check, so it is applied
            // even if that check fails.
            if (WorkingMode == WorkingModeKind.DrawSearchSelection)
            {
                CallHitPointApply();
            }

            if (!IsEnvironmentValidForStartDrawing(visualHostBase))
            {
                return false;
            }

            CurrentActionedVisualHost = visualHostBase;
            // Read through a cast to IDrawingOptionCommonSearchViewModel, which throws if the
            // fill-line view model does not implement it.
            Boolean isSearchSelection = ((IDrawingOptionCommonSearchViewModel)DrawingBusinessFillingLineViewModel).IsSearchSelection;

            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, isSearchSelection);
            return true;
        }
    }
}
