/*
 * Holds the display state of one grading point of a single shape: its position in cm or stitches,
 * flags for mirroring, symmetry axes and dependencies, fixed-direction settings and a Z order. The
 * constructor keeps the table item it is built from and then lets
 * GradingPointHelper.InitGradingPoint fill the state from it. None of the setters here raises a
 * change notification, so later changes are not announced by this class.
 */
using System.Windows;
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Dalranix.Cps.Mvvm;


namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class GksGradingPointViewModel : SingleShapePartViewModel, IGksGradingPoint, IZIndexed
    {
        Point absolutePositionInCmOrStitches;

        public GksGradingPointViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemGradingPointViewModel tableItemGradingPointViewModel)
          : base(gksSingleShapeViewModel)
        {
            // Assigned before the helper call, so the helper can already read
            // TableItemGradingPointViewModel through this instance.
            TableItemGradingPointViewModel = tableItemGradingPointViewModel;

            GradingPointHelper.InitGradingPoint(this, tableItemGradingPointViewModel);
        }

        public Point AbsolutePositionInCmOrStitches
        {
            get => absolutePositionInCmOrStitches;
            // Point compares by coordinates, so an equal value is ignored; a different value is
            // stored without any notification.
            set { if (absolutePositionInCmOrStitches == value) { return; } else { absolutePositionInCmOrStitches = value; } }
        }

        public bool HasVerticalOrientationDependency { get; set; }

        public bool HasHorizontalOrientationDependency { get; set; }

        public bool IsLastGradingPoint { get; set; }

        public bool IsMirroredOnOptionalAxis { get; set; }

        public bool IsMirroredOnVerticalOriginAxis { get; set; }

        public bool HasVerticalSymmetryAxis { get; set; }

        public bool HasHorizontalSymmetryAxis { get; set; }

        /// <summary>
        /// Read-only, set once in the constructor.
        /// </summary>
        public ITableItemGradingPointViewModel TableItemGradingPointViewModel { get; }

        public bool HasPositionDependency { get; set; }

        public bool HasMirroringDependency { get; set; }

        public FixedDirectionType FixedDirectionTypeOfPoint { get; set; }

        public FixedDirectionType FixedDirectionTypeOfGroup { get; set; }

        public FixedDirectionType FixedDirectionTypeOfRelativeMovingInsideGroup { get; set; }

        public bool HasAxisDependency { get; set; }

        public bool IsCurrentPointLocationLeftHalf { get; set; }

        public bool IsRemovable { get; set; }

        /// <summary>
        /// Virtual so derived point view models can supply their own stacking order; it stays 0
        /// until set.
        /// </summary>
        public virtual int ZIndex 
        { 
            get;
            set;
        }


    }
}
