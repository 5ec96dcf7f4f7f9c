using System.Linq;
using System.Windows;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Views.SteppingInfoControls;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI.GksViews.Views
{
    /// <summary>
    /// The grading view of a shape collection, built with the given view options, that hands out
    /// the stepping info blocks (contour, start, knitting ranges, shape marks, summary) of a fabric
    /// piece's active size as the grading view shows them; the print page places them beside the
    /// printed piece.
    /// </summary>
    public class GradingViewController
    {
        private readonly GradingViewViewModel gradingViewViewModel;

        public GradingViewController(IShapeCollection shapeCollection, IGradingShapeViewOptionViewModel gradingShapeViewOptionViewModel)
        {
            gradingViewViewModel = new GradingViewViewModel(shapeCollection, gradingShapeViewOptionViewModel);
        }

        public FrameworkElement GetSteppingInfoActiveSizeContourControl(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel) =>
            new SteppingInfoHeaderContourControl { DataContext = GetActiveSingleShape(tableItemFabricPieceViewModel)?.SteppingInfoContoursViewModel };

        public FrameworkElement GetSteppingInfoActiveSizeStartControl(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel) =>
            new SteppingInfoStartControl { DataContext = GetActiveSingleShape(tableItemFabricPieceViewModel)?.SteppingInfoStartViewModel };

        public FrameworkElement GetSteppingInfoActiveSizeKnittingRangeControl(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel) =>
            new SteppingInfoKnittingRangeControl { DataContext = GetActiveSingleShape(tableItemFabricPieceViewModel)?.SteppingInfoKnittingRangePlacementsViewModel };

        public FrameworkElement GetSteppingInfoActiveSizeFreeShapeMarksControl(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel) =>
            new SteppingInfoFreeShapeMarksControl { DataContext = GetActiveSingleShape(tableItemFabricPieceViewModel)?.SteppingInfoShapeMarksViewModel };

        public FrameworkElement GetSteppingInfoActiveSizeSummaryControl(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel) =>
            new SteppingInfoSummaryControl { DataContext = GetActiveSingleShape(tableItemFabricPieceViewModel)?.SteppingInfoSummaryViewModel };

        /// <summary>
        /// The single shape of the active size of the grading view's piece for the given row (null
        /// when the view shows no such piece).
        /// </summary>
        private GksSingleShapeViewModel GetActiveSingleShape(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel) =>
            gradingViewViewModel.MixedItems.OfType<GksFabricPieceViewModel>()
                .FirstOrDefault(m => m.TableItemFabricPieceViewModel == tableItemFabricPieceViewModel)?.ActiveGksSingleShapeViewModel;
    }
}
