/*
 * Grading variant of the grading-property logic, built on a ShapingGrading. It refreshes every
 * single shape of every shape size through UpdateSingleShapeForGrading.
 */
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    internal class GradingPropertiesBusinessForGrading(ShapingGrading shaping) : GradingPropertiesBusinessBase(shaping), IGradingPropertiesBusinessForGrading
    {
        /// <summary>
        /// Hides the base property; the constructor only accepts a ShapingGrading, so the cast
        /// returns that object.
        /// </summary>
        public new ShapingGrading Shaping => base.Shaping as ShapingGrading;

        /// <summary>
        /// Updates all shape elements to the properties of grading.
        /// </summary>
        /// <param name="gradingPropertiesDataViewModel">The viewModelGrading.</param>
        public override void UpdatePropertiesToAllSingleShapes(Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.IGradingPropertiesDataViewModel gradingPropertiesDataViewModel)
        {
            foreach (var shapeSizeDataViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
            {
                foreach (var singleShapeDataViewModel in shapeSizeDataViewModel.SingleShapeCollection)
                {
                    // The second flag is false here, unlike the true passed after a stitch-density
                    // change in the base class.
                    Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false, null);
                }
            }
        }
    }
}
