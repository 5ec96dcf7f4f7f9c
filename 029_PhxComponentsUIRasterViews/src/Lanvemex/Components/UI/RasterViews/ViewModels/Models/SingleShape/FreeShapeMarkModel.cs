/*
 * Represents a free shape mark; it adds nothing to ShapeMarkModelBase and only passes the single
 * shape view model and the table item shape mark to the base constructor.
 */
using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.Tables.RefEnums;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
    public class FreeShapeMarkModel : ShapeMarkModelBase
    {
        public FreeShapeMarkModel(SingleShapeViewModel singleShapeViewModel,
            ITableItemShapeMarkViewModel tableItemShapeMarkViewModel) :
            base(singleShapeViewModel, tableItemShapeMarkViewModel)
        {
        }
    }
}
