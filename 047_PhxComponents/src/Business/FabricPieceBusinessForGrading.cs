/*
 * Copies dimensionings from one fabric piece's grading points to the grading points that replace
 * them, and removes the grading points on one side of a fabric piece. UpdateDimensionings uses a
 * map from old grading point keys to new ones. It gathers the dimensionings attached to the old
 * points and re-creates each of them between the mapped points through
 * MeasurementBusinessInternal. It then copies any per-size correction that differs.
 * RemoveGradingPointsOfOneSide collects the grading points of the selected shape's main lines on
 * one half and passes them to RemoveGradingPoints.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business
{
    internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, Grading.IFabricPieceBusinessForGrading
    {
        /// <summary>
        /// Only source grading points whose keys appear as old keys in oldNewKeyPairs take part.
        /// Each concrete dimensioning found on them is rebuilt between the grading points its start
        /// and end keys map to.
        /// </summary>
        internal void UpdateDimensionings(ITableItemFabricPieceViewModel sourceFabricPiece, ITableItemFabricPieceViewModel targetFabricPiece, Dictionary<Key16, Key16> oldNewKeyPairs)
        {
            var tableGradingPoints = sourceFabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            List<ITableItemDimensioningViewModel> sourceTableItems = new();

            // Filters on the dictionary's key collection, so a grading point with no entry in the
            // map contributes no dimensionings.
            foreach (var gp in tableGradingPoints.Items.Where(gp => oldNewKeyPairs.Keys.Contains(gp.Key)))
            {
                var dimensionings = Shaping.GradingPointBusinessInternal.GetDimensionings(gp);
                if (dimensionings.Any())
                {
                    sourceTableItems.AddRange(dimensionings);
                }
            }

            // One dimensioning can be returned for more than one grading point, for example for
            // both its start and its end. Without Distinct it would be copied once for each.
            sourceTableItems = sourceTableItems.Distinct().ToList();

            foreach (var sourceTableItem in sourceTableItems)
            {
                // Getting project items; either a measurement or a formula.
                ITableItemRefMeasurementOrFormulaBaseViewModel tableItemMeasurementOrFormulaViewModel;
                // The new dimensioning refers to the same formula or measurement as the source,
                // chosen by IsDependentOnFormula.
                if (sourceTableItem.IsDependentOnFormula)
                {
                    tableItemMeasurementOrFormulaViewModel = sourceTableItem.FormulaViewModel;
                }
                else
                {
                    tableItemMeasurementOrFormulaViewModel = sourceTableItem.MeasurementViewModel;
                }

                // The dictionary indexers below throw KeyNotFoundException when a start or end key
                // has no mapping. The lookups search the table gathered from the source piece, and
                // FirstOrDefault yields null when the new key is not found there.
                ITableItemDimensioningViewModel targetDimensioning = null;
                // For each and every concrete dimensioning of the source dimensioning. These can be mapped
                // onto the source.
                foreach (var sourceConcreteDimensioning in sourceTableItem.ConcreteDimensioningCollection)
                {
                    // Getting the start point scaling measurement
                    Key16 startKey = oldNewKeyPairs[sourceConcreteDimensioning.StartGradingPointKey];
                    var startGradingPoint = tableGradingPoints.Items.FirstOrDefault(itm => itm.Key.Equals(startKey));

                    // Getting the end point scaling measurement
                    Key16 endKey = oldNewKeyPairs[sourceConcreteDimensioning.EndGradingPointKey];
                    var endGradingPoint = tableGradingPoints.Items.FirstOrDefault(itm => itm.Key.Equals(endKey));

                    bool isDimensioningHorizontal = sourceTableItem.IsHorizontal;
                    // Orientation comes from the source dimensioning, while factor and view offset
                    // come from each concrete dimensioning.
                    var dimensioningParameter = new NewDimensioningParameter
                    {
                        TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                        StartGradingPointViewModel = startGradingPoint,
                        EndGradingPointViewModel = endGradingPoint,
                        IsDimensioningHorizontal = isDimensioningHorizontal,
                        DimensioningFactor = sourceConcreteDimensioning.Factor,
                        DimensioningOffsetInView = sourceConcreteDimensioning.Offset
                    };
                    var result = Shaping.MeasurementBusinessInternal.AddDimensioning(dimensioningParameter);
                    // When a source dimensioning has several concrete dimensionings, this ends up
                    // holding the one created last.
                    targetDimensioning = result;
                }
                // Stays null when the source had no concrete dimensionings, so no corrections are
                // copied.
                if (targetDimensioning != null)
                {
                    //applied the correciton in cm for source dimensioning to target dimensioning
                    foreach (var sourceSizeDimensioning in sourceTableItem.SizeSpecificDimensioningCollection)
                    {
                        var shapeSizeViewModel = sourceSizeDimensioning.ShapeSizeDataViewModel;

                        // First throws InvalidOperationException if the target has no
                        // size-specific entry for that shape size. SetCorrectionInCm is called
                        // only when the value differs, for example source 0.5 against target 0.
                        if (!targetDimensioning.SizeSpecificDimensioningCollection.First(x => x.ShapeSizeDataViewModel == shapeSizeViewModel).CorrectionInCm.Equals(sourceSizeDimensioning.CorrectionInCm))
                        {
                            var correctionInCm = sourceSizeDimensioning.CorrectionInCm;
                            Shaping.MeasurementBusinessInternal.SetCorrectionInCm(targetDimensioning, shapeSizeViewModel, correctionInCm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on the shape of the currently selected size only. removeLeftSide picks which half
        /// is cleared, and combineFabricPiece is passed through unchanged.
        /// </summary>
        internal void RemoveGradingPointsOfOneSide(ITableItemFabricPieceViewModel fabricPieceViewModel, bool removeLeftSide, bool combineFabricPiece = false)
        {
            var shapeSizeViewModel = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;

            var singleShapeHard = fabricPieceViewModel.GetSingleShapeViewModel(shapeSizeViewModel);

            // With no shape for that size, nothing is removed. A main line is chosen when "is in
            // the left half" equals removeLeftSide. With true, left-half main lines are chosen;
            // with false, every main line whose location is not LeftHalf is chosen.
            if (singleShapeHard == null) return;
            
            // Find all grading point of main lines hits to the main line of which all
            // clip points of the other side will be deleted
            List<ITableItemGradingPointViewModel> gradingPointsToBeDeleted =
                singleShapeHard.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                .Where(sl => sl.IsMainLine && (sl.LineLocationForMainLine == LineLocation.LeftHalf) == removeLeftSide)
                .Select(sl => sl.TableItemGradingPointViewModel).ToList();

            // Find all grading points which define the other side
            gradingPointsToBeDeleted.AddRange(
                fabricPieceViewModel.GetGradingPoints()
                    .Where(gp =>
                        Shaping.GradingPointBusinessInternal.IsShapeMark(gp) &&
                        Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(gp, shapeSizeViewModel) == removeLeftSide
                        && false /* gp.OriginKind == OriginKind.Measured (other version) */));
            // RemoveGradingPoints receives the collected list together with the side and combine
            // flags.
            RemoveGradingPoints(fabricPieceViewModel, removeLeftSide, gradingPointsToBeDeleted, combineFabricPiece);
        }
    }
}
