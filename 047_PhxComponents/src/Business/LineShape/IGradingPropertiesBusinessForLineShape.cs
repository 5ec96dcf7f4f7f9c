/*
 * Adds to the line-shape and grading-properties bases one update of the
 * first-widening-after-start-stepping property on a grading properties view model.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.Business.Base;

namespace Phx.Components.Business.LineShape;

public interface IGradingPropertiesBusinessForLineShape : IShapingBusinessForLineShapeBase, IGradingPropertiesBusinessBase
{
    void UpdateGradingPropertyFirstWideningAfterStartSteppingLogic(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel);
}
