/*
 * Shared grading-property logic that works through the Shaping object given at construction, which
 * is the only state the class keeps. SetStitchDensityTo scales a non-cm entry by 2.54 and stores
 * it when it differs from the current value. It then pushes the value to every single shape of
 * every shape size and rescales the stitch-density table by the ratio of new to old. Last, it
 * re-runs whichever single-shape update the shaping's business supports. Hand-knitting conversion
 * is applied to every single shape, and the per-shape property refresh is left to subclasses.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.SingleShapeBusiness;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using System;

namespace Phx.Components.Business
{
    internal abstract class GradingPropertiesBusinessBase(ShapingBase shaping) : IGradingPropertiesBusinessBase
    {
        public ShapingBase Shaping { get; } = shaping;

        /// <summary>
        /// Updates the user formatted expressions.
        /// </summary>
        /// <param name="gradingPropertiesDataViewModel">The viewModelGrading.</param>
        public void UpdateUserInputUnit(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel)
        {
            // grading
            (Shaping.MeasurementBusinessInternal as MeasurementBusinessForGrading)?.UpdateUserFormattedExpression(gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel);
        }

        /// <summary>
        /// Adjust StitchDensityTo in GradingPropertiesData.
        /// If value have been changed update all SingleShapes in Grading, StitchDensityTo.
        /// </summary>
        /// <param name="gradingPropertiesDataViewModel">The viewModelGrading.</param>
        /// <param name="newValue">The new value.</param>
        public void SetStitchDensityTo(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel, double newValue)
        {
            // Captured before the view model is overwritten, because the table rescaling below
            // needs the previous density as the divisor.
            var oldValue = gradingPropertiesDataViewModel.StitchDensityTo;
            // When IsInputInCm is false, the value is multiplied by 2.54 (4 becomes 10.16) before
            // it is compared and stored.
            newValue = gradingPropertiesDataViewModel.IsInputInCm ? newValue : newValue * 2.54;
            // This is an exact double comparison, so an unchanged value skips every update below.
            if (!gradingPropertiesDataViewModel.StitchDensityTo.Equals(newValue))
            {
                gradingPropertiesDataViewModel.StitchDensityTo = newValue;

                foreach (var shapeSizeDataViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
                {
                    foreach (var singleShapeDataViewModel in shapeSizeDataViewModel.SingleShapeCollection)
                    {
                        // Copies the stored view-model value, so each shape gets the scaled figure
                        // rather than the raw parameter.
                        singleShapeDataViewModel.StitchDensityTo = gradingPropertiesDataViewModel.StitchDensityTo;
                    }
                }

                foreach (var itemViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items)
                {
                    // Rows and needles are scaled by new over old; with an old density of 10 and a
                    // new one of 12, 20 rows become 24.
                    itemViewModel.Rows = itemViewModel.Rows * (gradingPropertiesDataViewModel.StitchDensityTo / oldValue);
                    itemViewModel.Needles = itemViewModel.Needles * (gradingPropertiesDataViewModel.StitchDensityTo / oldValue);
                    // Called only after both rows and needles are rescaled, so the stitch-density
                    // update sees the new pair.
                    Shaping.StitchDensityBusinessInternal.UpdateStitchDensityInternal(itemViewModel, false);
                }

                // Both as-casts yield null when the business is not of that type, and the
                // null-conditional calls below then do nothing for it.
                var singleShapeBusinessForGrading = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                var singleShapeBusinessForLineShape = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;

                foreach (var shapeSizeDataViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
                {
                    foreach (var singleShapeDataViewModel in shapeSizeDataViewModel.SingleShapeCollection)
                    {
                        singleShapeBusinessForGrading?.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, true, false, null);
                        singleShapeBusinessForLineShape?.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
                    }
                }
            }
        }

        public void ConvertShapeToHandKnittingMethod(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel, bool newValue)
        {
            foreach (var shapeSizeDataViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
            {
                foreach (var singleShapeDataViewModel in shapeSizeDataViewModel.SingleShapeCollection)
                {
                    // The same newValue is passed for every shape, so all sizes switch together.
                    Shaping.SingleShapeBusinessBaseInternal.ConvertSingleShapeFromAndToHandKnitting(singleShapeDataViewModel, newValue);
                }
            }
        }

        public abstract void UpdatePropertiesToAllSingleShapes(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel);
    }
}
