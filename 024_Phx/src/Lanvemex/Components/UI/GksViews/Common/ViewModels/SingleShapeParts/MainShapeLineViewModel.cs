/*
 * Concrete main shape line view model that passes the single-shape view model and the table item
 * line straight to its base class and adds no members of its own.
 */
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

public class MainShapeLineViewModel : MainShapeLineViewModelBase
{
    #region External

    public MainShapeLineViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemShapeLineViewModel tableItemShapeLineViewModel) :
    base(gksSingleShapeViewModel, tableItemShapeLineViewModel)
    {
    }

    #endregion
}
