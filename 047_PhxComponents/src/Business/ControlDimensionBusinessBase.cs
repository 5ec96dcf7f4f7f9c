/*
 * Abstract base for control-dimension business logic; it keeps the ShapingBase given at
 * construction and removes control-dimensioning items through view models.
 */
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;

namespace Phx.Components.Business;

internal abstract class ControlDimensionBusinessBase : IControlDimensionBusinessBase, IShapingBusinessBase {
    public ShapingBase Shaping { get; }

    protected ControlDimensionBusinessBase(ShapingBase shaping) {
        Shaping = shaping;
    }

    public void RemoveControlDimensioning(ITableItemControlDimensioningViewModel tableItemControlDimensioningViewModel) {
        // Removal goes through the item's own shape collection's grading control-dimensioning
        // table; Shaping is not involved.
        tableItemControlDimensioningViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.RemoveItem(tableItemControlDimensioningViewModel);
    }
}
