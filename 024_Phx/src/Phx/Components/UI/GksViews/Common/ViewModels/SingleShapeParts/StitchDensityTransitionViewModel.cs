/*
 * Represents one sub-line of a main shape line as a shape part. Its position comes from the main
 * line's rasterized info for that sub-line.
 */
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class StitchDensityTransitionViewModel : SingleShapePartViewModel
    {
        public StitchDensityTransitionViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, MainShapeLineViewModel mainShapeLineViewModel,
            ITableItemShapeLineViewModel tableItemShapeLineViewModel) : base(gksSingleShapeViewModel)
        {
            MainShapeLineViewModel = mainShapeLineViewModel;
            TableItemShapeLineViewModel = tableItemShapeLineViewModel;

            // Infos are matched by sub-line key, and the first match is used. If none matches,
            // PositionInCm keeps its default (0,0) until something sets it, because it is never
            // computed again.
            var subLineRasterizedInfo = mainShapeLineViewModel.RasterizedInfos.FirstOrDefault(i => i.TableItemShapeLineKey.Equals(tableItemShapeLineViewModel.Key));
            if (subLineRasterizedInfo != null)
            {
                PositionInCm = subLineRasterizedInfo.Position;
            }
        }

        /// <summary>
        /// Both references are kept as given, and neither can be replaced after construction.
        /// </summary>
        internal MainShapeLineViewModel MainShapeLineViewModel { get;}

        internal ITableItemShapeLineViewModel TableItemShapeLineViewModel { get;}

        /// <summary>
        /// Gets the position.
        /// </summary>
        [Browsable(false)]
        public Point PositionInCm { get; set; }
    }
}
