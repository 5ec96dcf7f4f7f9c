/*
 * Creates and calculates grading sizes of a shape collection by deriving every measurement of a
 * target size from a reference size and then recalculating the formulas.
 * CreateNewShapeSizeForGrading builds the new size from a copy of the grading reference. It gives
 * the size its own id and name and places it next to the insert reference. It copies that size's
 * measurement, formula, dimensioning and control-dimensioning values, clears the yarn consumption
 * and runs CalculateShapeSize with recalculation suppressed. It then updates each single shape of
 * the new size. All work goes through the sibling businesses reached via the shared ShapingGrading
 * instance.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using SpacedRaglanInjectionPattern.Components.Business.Base;
using SpacedRaglanInjectionPattern.Components.Render;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Grading variant of the shape-size business; the constructor only accepts a ShapingGrading,
    /// so the narrowed Shaping property below is non-null for every instance built through it.
    /// </summary>
    class ShapeSizeBusinessForGrading : ShapeSizeBusinessBase, IShapeSizeBusinessForGrading
    {
        internal ShapeSizeBusinessForGrading(ShapingGrading shaping) : base(shaping)
        {
        }

        /// <summary>
        /// Hides the base property with the grading type so that grading-only members such as
        /// MeasurementBusinessInternal and SingleShapeBusinessBaseInternal can be reached.
        /// </summary>
        public ShapingGrading Shaping { get { return base.Shaping as ShapingGrading; } }

        /// <summary>
        /// Sets every measurement of shapeSizeToCalculate from the value that referenceShapeSize
        /// has for the same measurement, then recalculates every formula for the target size;
        /// factor is read as a percentage and is used only when both withGrading and useFactor are
        /// set.
        /// </summary>
        public void CalculateShapeSize(IShapeSizeDataViewModel shapeSizeToCalculate, IShapeSizeDataViewModel referenceShapeSize, bool withGrading,
            bool increaseGrading, bool useFactor, double factor)
        {
            IShapeCollectionViewModel shapeCollectionViewModel = shapeSizeToCalculate.ShapeCollectionViewModel;

            // Opens the size calculation on the measurement business; EndSizeCalculation at the
            // end of the method closes it after both loops.
            Shaping.MeasurementBusinessInternal.StartSizeCalculation();

            foreach (ITableItemMeasurementViewModel measurementViewModel in shapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items)
            {
                // First throws InvalidOperationException if the measurement has no value for the
                // reference size.
                ISizeSpecificMeasurementOrFormulaViewModel referenceMeasurementSize =
                    measurementViewModel.SizeSpecificMeasurementOrFormulaCollection.First
                        (itm => itm.ShapeSizeDataViewModel == referenceShapeSize);
                double lengthInCm;

                // Without grading the target gets an exact copy of the reference length.
                if (!withGrading)
                {
                    lengthInCm = referenceMeasurementSize.LengthInCm;
                }
                else if (useFactor)
                {
                    // Percent scaling: with factor 5 and a 40 cm reference, increasing gives 105 *
                    // 40 / 100 = 42 cm and decreasing gives 95 * 40 / 100 = 38 cm.
                    lengthInCm = (increaseGrading ? 100d + factor : 100d - factor) *
                            referenceMeasurementSize.LengthInCm / 100d;
                }
                else
                {
                    // Fixed step per measurement: a 40 cm reference with a 2 cm difference gives
                    // 42 cm when increasing and 38 cm when decreasing.
                    double differenceToNextSizeInCm = measurementViewModel.DifferenceToNextSizeInCm;

                    lengthInCm = increaseGrading
                        ? referenceMeasurementSize.LengthInCm + differenceToNextSizeInCm
                        : referenceMeasurementSize.LengthInCm - differenceToNextSizeInCm;
                }

                Shaping.MeasurementBusinessInternal.SetLengthInCmInternal(measurementViewModel, shapeSizeToCalculate, lengthInCm);
            }

            // Runs only after all measurements have been written, so each formula is evaluated
            // against the target size's new measurement values rather than the old ones.
            foreach (ITableItemFormulaViewModel formulaViewModel in shapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items)
            {
                Shaping.MeasurementBusinessInternal.RecalculateFormulaInternal(formulaViewModel, shapeSizeToCalculate);
            }

            Shaping.MeasurementBusinessInternal.EndSizeCalculation();
        }

        /// <summary>
        /// Adds a grading size built from the grading reference, placed beside the insert reference
        /// and calculated from the grading reference; throws ArgumentException when the base
        /// validation rejects the parameter.
        /// </summary>
        public IShapeSizeDataViewModel CreateNewShapeSizeForGrading(IShapeCollectionViewModel shapeCollectionViewModel,
            NewShapeSizeParameter newShapeSizeParameter)
        {
            if (!IsNewShapeParameterValid(shapeCollectionViewModel, newShapeSizeParameter))
            {
                throw new ArgumentException("NewShapeSizeParameter is invalid!");
            }

            // The two references may be different sizes: the insert reference decides the position
            // and supplies the table values copied below, while the grading reference supplies the
            // shape data and the lengths.
            IShapeSizeDataViewModel insertReferenceShapeSize =
                shapeCollectionViewModel.ShapeSizeCollection.First
                    (itm => itm.Id == newShapeSizeParameter.ReferenceSizeIdForInsert);
            IShapeSizeDataViewModel referenceShapeSize = shapeCollectionViewModel.ShapeSizeCollection.First
                (itm => itm.Id == newShapeSizeParameter.ReferenceSizeIdForGrading);

            // The data is created under the reference's name; the view model receives the
            // parameter's name a few lines below.
            IShapeSizeData newShapeSizeData = shapeCollectionViewModel.ShapeCollection.CreateShapeSize(referenceShapeSize.Name);

            // Found by data identity, so the view model collection must already hold a view model
            // for the data just created, or First throws.
            IShapeSizeDataViewModel newShapeSizeViewModel = shapeCollectionViewModel.ShapeSizeCollection.First
                (itm => itm.ShapeSize == newShapeSizeData);
            // The id is read before CopyTo and written back afterwards, so the new size keeps its
            // own id rather than anything the copy carries over.
            Guid newShapeSizeDataId = newShapeSizeData.Id;
            referenceShapeSize.ShapeSize.CopyTo(newShapeSizeData);
            newShapeSizeViewModel.Id = newShapeSizeDataId;
            newShapeSizeViewModel.Name = newShapeSizeParameter.Name;
            newShapeSizeViewModel.Description = string.Empty;
            newShapeSizeViewModel.IsBase = false;

            // The same move call serves both placements; only the argument order is swapped.
            if (newShapeSizeParameter.InsertBefore)
                MoveShapeSizeAfter(newShapeSizeViewModel, insertReferenceShapeSize);
            else
                MoveShapeSizeAfter(insertReferenceShapeSize, newShapeSizeViewModel);

            // vor der Berechnung Maße und Formeln kopieren
            ITableMeasurementViewModel tableMeasurementViewModel = shapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel;
            ITableFormulaViewModel tableFormulaViewModel = shapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel;

            // Measurements and formulas share one base interface, so a single loop gives both
            // kinds an entry for the new size; CalculateShapeSize later overwrites these entries
            // and needs them to exist.
            List<ITableItemRefMeasurementOrFormulaBaseViewModel> tableItems = new List<ITableItemRefMeasurementOrFormulaBaseViewModel>();
            tableItems.AddRange(tableMeasurementViewModel.Items);
            tableItems.AddRange(tableFormulaViewModel.Items);

            foreach (ITableItemRefMeasurementOrFormulaBaseViewModel tableItem in tableItems)
            {
                // Values come from the insert reference, not the grading reference, and the copy
                // is re-pointed to the new size id before being added.
                ISizeSpecificMeasurementOrFormulaViewModel referenceTableItemValue =
                    tableItem.SizeSpecificMeasurementOrFormulaCollection.First
                        (itm => itm.ShapeSizeDataViewModel == insertReferenceShapeSize);
                ISizeSpecificMeasurementOrFormulaData newShapeSizeTableItemValue =
                    tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                referenceTableItemValue.SizeSpecificMeasurementOrFormulaData.CopyTo(newShapeSizeTableItemValue);
                newShapeSizeTableItemValue.ShapeSizeId = newShapeSizeViewModel.Id;
                tableItem.AddSizeSpecificMeasurementOrFormulaData(newShapeSizeTableItemValue);
            }
            // vor der Berechnung die Gradierungspunkte kopieren
            foreach (ITableItemDimensioningViewModel gradingSize in
                shapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
            {
                // Grading point values are copied unchanged from the insert reference;
                // CalculateShapeSize does not touch them.
                ISizeSpecificDimensioningViewModel referenceTableItemValue =
                    gradingSize.SizeSpecificDimensioningCollection.First
                        (itm => itm.ShapeSizeDataViewModel == insertReferenceShapeSize);
                ISizeSpecificDimensioningData newShapeSizeTableItemValue =
                    gradingSize.CreateSizeSpecificDimensioningData();
                referenceTableItemValue.SizeSpecificDimensioningData.CopyTo(newShapeSizeTableItemValue);
                newShapeSizeTableItemValue.ShapeSizeId = newShapeSizeViewModel.Id;
                gradingSize.AddSizeSpecificDimensioningData(newShapeSizeTableItemValue);
            }

            // vor der Berechnung die Contraint-Werte kopieren
            foreach (var gradingSize in
                shapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items)
            {
                // Control dimensioning values follow the same copy pattern and are also not
                // recalculated here.
                ISizeSpecificControlDimensioningViewModel referenceTableItemValue =
                    gradingSize.SizeSpecificControlDimensioningCollection.First
                        (itm => itm.ShapeSizeDataViewModel == insertReferenceShapeSize);
                ISizeSpecificControlDimensioningData newShapeSizeTableItemValue =
                    gradingSize.CreateSizeSpecificControlDimensioningData();
                referenceTableItemValue.SizeSpecificControlDimensioningData.CopyTo(newShapeSizeTableItemValue);
                newShapeSizeTableItemValue.ShapeSizeId = newShapeSizeViewModel.Id;
                gradingSize.AddSizeSpecificControlDimensioningData(newShapeSizeTableItemValue);
            }

            // Garn-Verbrauch zurücksetzen
            foreach (Key16 itm in newShapeSizeData.YarnConsumption.YarnNumbers.ToList())
            {
                newShapeSizeData.YarnConsumption.Remove(itm);
            }
            newShapeSizeData.YarnConsumption.StitchCount = 0;
            newShapeSizeData.YarnConsumption.IsWeightSetByUser = false;
            newShapeSizeData.YarnConsumption.Weight = 0;

            // The previous setting is restored afterwards rather than set to Ignore.None, so any
            // suppression a caller already had stays in force.
            Ignore curIgnoreUpdate = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize; // keine Neuberechnung, sonst gibt es Fehler bei Stitches from Points beim Gradieren
            CalculateShapeSize(newShapeSizeViewModel, referenceShapeSize, newShapeSizeParameter.IsWithGrading,
                newShapeSizeParameter.UseIncreaseGrading, newShapeSizeParameter.UseFactor, newShapeSizeParameter.Factor);
            Shaping.IgnoreUpdate = curIgnoreUpdate;

            // Recalculation of the single shapes happens only after suppression has been lifted
            // and the lengths have been set.
            foreach (ISingleShapeDataViewModel singleShapeViewModel in newShapeSizeViewModel.SingleShapeCollection)
            {
                // SingleShape-Werte aktualisieren (Berechnungen, Garnverbrauch, Rasterisierung,...)
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel, true);

                // Only main lines that hold a fixed bind-off width in stitches are touched; their
                // percentage is derived from the line after the update above has recalculated it.
                foreach (ITableItemShapeLineViewModel shapeLineViewModel in
                    singleShapeViewModel.TableShapeLineViewModel.Items.Where(itm =>
                        itm.IsMainLine && itm.CurveParameterForMainLine.IsFixedBindOffWidthInStitches))
                {
                    shapeLineViewModel.CurveParameterForMainLine.PercentualBindOffWidth = Shaping.SingleShapeBusinessBaseInternal.CalcPercentualBindOffWidth(shapeLineViewModel);
                }
            }

            return newShapeSizeViewModel;
        }
    }
}
