using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Changes of the grading properties (input unit, stitch density, hand knitting) and their
    /// transfer to the single shapes.
    /// </summary>
    public interface IGradingPropertiesBusinessBase : IShapingBusinessBase
    {
        void UpdateUserInputUnit(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel);
        void SetStitchDensityTo(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel, double newValue);
        void ConvertShapeToHandKnittingMethod(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel, bool newValue);
        void UpdatePropertiesToAllSingleShapes(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel);
    }
}
