/*
 * Abstract base for grading point parts of a single shape. It keeps the table item grading point
 * and, at construction, asks the line shape's GradingPointBusiness for the point's fixed direction
 * in the current size, whether it is the last grading point, and whether it lies in the left half.
 * For a shaping base that is not a line shape, those three values keep their defaults.
 * AbsolutePositionInStitches, which ControlDimensionModel reads, is not set in this class.
 */
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using System.Windows;
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
    public abstract class GradingPointModel : SingleShapePartModel
    {
        protected GradingPointModel(SingleShapeViewModel singleShapeViewModel,
            ITableItemGradingPointViewModel tableItemGradingPointViewModel)
            : base(singleShapeViewModel)
        {
            TableItemGradingPointViewModel = tableItemGradingPointViewModel;
            // This runs inside the base constructor, before any derived constructor body. Because
            // InitGradingPoint is protected, subclasses can call it again to refresh the three
            // values.
            InitGradingPoint(tableItemGradingPointViewModel);
        }


        public Point AbsolutePositionInStitches { get; set; }
        public FixedDirectionType FixedDirectionTypeOfPoint { get; set; }
        public bool IsLastGradingPoint { get; set; }
        public bool IsCurrentPointLocationLeftHalf { get; set; }

        public ITableItemGradingPointViewModel TableItemGradingPointViewModel
        {
            get;
        }

        /// <summary>
        /// The base version does nothing. Subclasses that subscribe to events can override it.
        /// </summary>
        public virtual void Cleanup()
        {
        }
            
        protected void InitGradingPoint(ITableItemGradingPointViewModel tableItemGradingPointViewModel)
        {
            if (SingleShapeViewModel.ShapingBase is IShapingLineShape lineShape)
            {
                FixedDirectionTypeOfPoint =
                    lineShape.GradingPointBusiness.GetFixedDirectionInCurrentSize(tableItemGradingPointViewModel);
                IsLastGradingPoint = lineShape.GradingPointBusiness.IsLastGradingPoint(tableItemGradingPointViewModel);
                IsCurrentPointLocationLeftHalf =
                    lineShape.GradingPointBusiness.IsLocationLeftHalf(tableItemGradingPointViewModel);
            }
        }
    }
}
