/*
 * Writes a measurement row for key 5300 and a formula row for key 16000 into a shape collection's
 * grading tables, both for one selected size. The formula takes the leg of a right triangle with
 * key 5300 as hypotenuse and half of key 5000 as the other leg. It then subtracts key 5500 and the
 * [P1.0] term. Each row is filled and given one size-specific entry before
 * TableExtensionsForTemplates.AddOrSet receives it.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [System.Runtime.InteropServices.GuidAttribute("e41ebfe6-b72b-40dd-90d8-366def4919cc")]
    public sealed class GksTemplateSetter129 : IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            ITableRefMeasurement measurementTable = shapeData.Grading.TableMeasurement;
            ITableItemRefMeasurement measurementItem = measurementTable.CreateItem();
            measurementItem.IsPrintOut = true;
            measurementItem.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            measurementItem.Key = Key16.Parse("5300");
            measurementItem.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
            ISizeSpecificMeasurementOrFormulaData measurementData = measurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            measurementData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            measurementData.LengthInCm = 34.7;
            measurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementData);
            TableExtensionsForTemplates.AddOrSet(measurementTable, measurementItem);

            ITableRefFormula formulaTable = shapeData.Grading.TableFormula;
            ITableItemRefFormula formulaItem = formulaTable.CreateItem();
            // Example: with 34.7 for key 5300 and 20 for key 5000, Sqrt(1204.09 - 100) =
            // Sqrt(1104.09), about 33.23, less key 5500 and [P1.0]. If half of key 5000 exceeds
            // key 5300, the root's argument is negative.
            formulaItem.FormulaExpression = "Sqrt(Pow([M5300] ,2)-Pow([M5000] /2,2))-[M5500]-[P1.0]";
            // One reference per M token in the expression, including key 5500, which is subtracted
            // outside the root; [P1.0] has no entry.
            formulaItem.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5500))
            };
            formulaItem.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            formulaItem.Key = Key16.Parse("16000");
            formulaItem.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";
            ISizeSpecificMeasurementOrFormulaData formulaData = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            formulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            formulaData.LengthInCm = -1;
            formulaItem.AddSizeSpecificMeasurementOrFormulaData(formulaData);
            TableExtensionsForTemplates.AddOrSet(formulaTable, formulaItem);
        }
    }
}
