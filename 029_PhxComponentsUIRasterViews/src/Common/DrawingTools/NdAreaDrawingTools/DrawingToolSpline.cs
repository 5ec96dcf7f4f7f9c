using System.Windows.Input;

using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Implements a spline drawing tool.
    /// </summary>
    public class DrawingToolSpline : MultiPointsDrawingToolBase
    {
        /// <summary>
        /// Initializes an instance of <see cref="DrawingToolSpline"/>
        /// </summary>
        /// <param name="drawingViewViewModelBase"><see cref="DrawingViewViewModelBase"/></param>
        public DrawingToolSpline(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSplineViewModel, Cursors.Cross)
        {
        }
    }
}
