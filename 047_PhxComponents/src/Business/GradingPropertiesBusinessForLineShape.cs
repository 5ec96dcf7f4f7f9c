/*
 * Line-shape variant of the grading-property logic, built on a ShapingLineShape. Its property
 * refresh re-runs the line-shape update on every single shape of every shape size. It can also
 * walk every fabric piece in the grading table and, for each line location, recompute the
 * hand-knitting geometry of the second main line.
 */
using Phx.Components.Business.LineShape;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using System;
using System.Linq;

namespace Phx.Components.Business
{
    internal class GradingPropertiesBusinessForLineShape(ShapingLineShape shaping) : GradingPropertiesBusinessBase(shaping), IGradingPropertiesBusinessForLineShape
    {
        /// <summary>
        /// Hides the base property; the constructor only accepts a ShapingLineShape, so the cast
        /// returns that object.
        /// </summary>
        public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;

        /// <summary>
        /// Updates all shape elements to the properties of grading.
        /// </summary>
        /// <param name="gradingPropertiesDataViewModel">The viewModelGrading.</param>
        public override void UpdatePropertiesToAllSingleShapes(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel)
        {
            foreach (var shapeSizeDataViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection)
            {
                foreach (var singleShapeDataViewModel in shapeSizeDataViewModel.SingleShapeCollection)
                {
                    Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
                }
            }
        }

        public void UpdateGradingPropertyFirstWideningAfterStartSteppingLogic(IGradingPropertiesDataViewModel gradingPropertiesDataViewModel)
        {
            foreach (var fabricPieceViewModel in gradingPropertiesDataViewModel.GradingDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items)
            {
                foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
                {
                    // Every LineLocation value is visited, so each location of each shape is
                    // handled on its own.
                    foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
                    {
                        // Main lines at this location are ordered by SortIndex, so index 1 is the
                        // second line in sort order.
                        var tableItemMainLinesVM = singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.LineLocationForMainLine == lineLocation).OrderBy(sl => sl.SortIndex).ToList();

                        // Locations with zero or one main line are skipped; only the second line's
                        // geometry is recomputed, in hand-knitting coordinates.
                        if (tableItemMainLinesVM.Count > 1)
                        {
                            Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(tableItemMainLinesVM[1], CoordinateType.HandKnitting);
                        }
                    }
                }
            }
        }
    }
}
