using Lanvemex.Components.Business.Base;
using Phx.Components.Data.PatternData.Tables.RefEnums;
using Lanvemex.Components.UI.BasicControls.ActionCommands;
using Lanvemex.Components.UI.BasicControls.Helpers;
using Lanvemex.Components.UI.RasterViews.Common.Helpers;
using Lanvemex.Components.UI.RasterViews.ViewModels.SingleShape;
using Lanvemex.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Lanvemex.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
    /// <summary>
    /// A shape mark that is not tied to a shape element. All of its behaviour comes from
    /// ShapeMarkModelBase.
    /// </summary>
    public class FreeShapeMarkModel : ShapeMarkModelBase
    {
        public FreeShapeMarkModel(SingleShapeViewModel singleShapeViewModel,
            ITableItemShapeMarkViewModel tableItemShapeMarkViewModel) :
            base(singleShapeViewModel, tableItemShapeMarkViewModel)
        {
        }
    }
}
