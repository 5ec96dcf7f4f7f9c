using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.DrawingTool;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Text tool drawn as a two-point shape. In preview mode the end point is worked out from the
    /// text size instead of from a second click.
    /// </summary>
    public class DrawingToolText : TwoPointsTemporaryGrasperDrawingToolBase
    {
        public DrawingToolText(DrawingViewViewModelBase drawingViewViewModelBase) :
            base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaTextViewModel, Cursors.Cross)
        { }

        #region Publics

        public IDrawingNdAreaTextViewModel DrawingBusinessTextViewModel
        {
            get { return (IDrawingNdAreaTextViewModel)DrawingBusinessViewModel; }
        }


        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Issue 0070106: room stamp -> insert (click start point, click enter)
            // in following cases the temporary grasper visuals have to be replaced by the real graspers. 
            // The end action will be triggered immediate after the start action to do this.
            // for this approach it isn't essential that this handling will be done in OnPreviewMouseLeftButtonDownFromHost method.
            // the preview case is a special case that will be executed before the original end action.
            if (DrawingBusinessTextViewModel.IsPreviewMode)
            {
                // BeginInit/EndInit wrap the whole click so the size and grasper changes are
                // applied as one update.
                DrawingBusinessTextViewModel.BeginInit();

                // calculate needle position directly from view model properties
                var rowIndex = DrawingBusinessTextViewModel.ResultHeightWithoutRotation - 1;
                var columnIndex = DrawingBusinessTextViewModel.ResultWidthWithoutRotation - 1;
                // With doubled width only half the columns are counted. For example, a width of 10
                // gives a column offset of 4. A desired width or height then overrides these
                // values.
                if (DrawingBusinessTextViewModel.IsDoublingWidth)
                    columnIndex = DrawingBusinessTextViewModel.ResultWidthWithoutRotation / 2 - 1;
                if (DrawingBusinessTextViewModel.UseDesiredWidth)
                    columnIndex = DrawingBusinessTextViewModel.DesiredWidth - 1;
                if (DrawingBusinessTextViewModel.UseDesiredHeight)
                    rowIndex = DrawingBusinessTextViewModel.DesiredHeight - 1;

                // The offset is added to the hotspot-adjusted click position, so the text ends
                // relative to where it was placed.
                var rowColumnIndexPosition = GetActionedRowColumnIndexWithHotspot().Addition(new Phx.Components.Data.Position<int>(columnIndex, rowIndex));

                bool retValue = false;

                // invoke base OnPreviewMouseLeftButtonDownFromHost because non preview mode handling wouldn't be executed because preview mode false means that rasterElements aren't drag located and aren't highlighted
                if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
                    retValue = EndAction(visualHostBase, mouseButtonEventArgs, rowColumnIndexPosition);

                DrawingBusinessTextViewModel.EndInit();

                return retValue;
            }

            return base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs);
        }

        #endregion Publics //publics

        protected override bool HandleVisualUnderMouseMoveAction(VisualHostBase visualHostBase)
        {
            var grasperVisual = visualHostBase.DrawingVisualUnderMouse as GrasperVisualBase;
            if (grasperVisual != null)
            {
                var rowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

                var index = grasperVisual.GrasperModel.IndexInSourceArray;
                // The grasper index is checked against the count, because the visual may refer to
                // a grasper that no longer exists.
                if (DrawingBusinessTextViewModel.Graspers.Count > index)
                {
                    var xEqual = DrawingBusinessTextViewModel.Graspers[index].X == rowColumnIndex.X;
                    var yEqual = DrawingBusinessTextViewModel.Graspers[index].Y == rowColumnIndex.Y;
                    var xOrYNotEqual = !xEqual || !yEqual;
                    // Dragging a grasper off its cell fixes the size on the axis that changed.
                    // Width or height then follows the desired values instead of the text.
                    if (xOrYNotEqual)
                    {
                        DrawingBusinessTextViewModel.BeginInit();
                        if (!xEqual)
                            DrawingBusinessTextViewModel.UseDesiredWidth = true;
                        if (!yEqual)
                            DrawingBusinessTextViewModel.UseDesiredHeight = true;

                        DrawingBusinessTextViewModel.EndInit();
                    }
                }
            }

            return base.HandleVisualUnderMouseMoveAction(visualHostBase);
        }
    }
}
