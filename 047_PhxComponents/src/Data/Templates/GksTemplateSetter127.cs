/*
 * Writes one measurement row and one formula row into a shape collection's grading tables for a
 * single selected size. The measurement row gives key 5300 a length of 21 cm, and the formula row,
 * key 16000, derives from key 5300 alone. Each row is built by CreateItem, given one size-specific
 * entry, and passed in complete form to TableExtensionsForTemplates.AddOrSet.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [System.Runtime.InteropServices.GuidAttribute("59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7")]
    public sealed class GksTemplateSetter127 : IGksTemplateSetter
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
            measurementData.LengthInCm = 21;
            measurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementData);
            TableExtensionsForTemplates.AddOrSet(measurementTable, measurementItem);

            ITableRefFormula formulaTable = shapeData.Grading.TableFormula;
            ITableItemRefFormula formulaItem = formulaTable.CreateItem();
            // Only key 5300 and the [P1.0] term appear, so the reference list holds just key 5300.
            // With 21 here, the result is 21 minus [P1.0].
            formulaItem.FormulaExpression = "[M5300]-[P1.0]";
            formulaItem.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5300))
            };
            formulaItem.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            formulaItem.Key = Key16.Parse("16000");
            formulaItem.Description = "gid:{52e2441d-97c1-4cd2-9e5c-c11baa1330eb}";
            ISizeSpecificMeasurementOrFormulaData formulaData = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
            formulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Like the measurement entry, the formula's size entry uses the selected size id, but
            // its LengthInCm is -1 rather than a centimetre figure.
            formulaData.LengthInCm = -1;
            formulaItem.AddSizeSpecificMeasurementOrFormulaData(formulaData);
            TableExtensionsForTemplates.AddOrSet(formulaTable, formulaItem);
        }
    }
}
