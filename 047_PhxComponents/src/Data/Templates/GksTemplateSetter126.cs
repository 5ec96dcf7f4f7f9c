/*
 * Writes one measurement row and one formula row into a shape collection's grading tables, both
 * keyed to a single selected size. SetTemplateData sets that size first. It then builds each row
 * from its table's CreateItem, fills the row's fields, attaches one size-specific entry and passes
 * the finished row to TableExtensionsForTemplates.AddOrSet. The formula row refers back to key
 * 5300, the measurement row written just before it.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [System.Runtime.InteropServices.GuidAttribute("578113d9-f756-493b-b246-6e97a0bd3cc6")]
    public sealed class GksTemplateSetter126 : IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same GUID text recurs as ShapeSizeId on both size entries below, so the selected
            // size and both rows share one id; change all three together.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            ITableRefMeasurement measurementTable = shapeData.Grading.TableMeasurement;
            ITableItemRefMeasurement measurementItem = measurementTable.CreateItem();
            measurementItem.IsPrintOut = true;
            measurementItem.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            measurementItem.Key = Key16.Parse("5300");
            measurementItem.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
            ISizeSpecificMeasurementOrFormulaData measurementData = measurementItem.CreateSizeSpecificMeasurementOrFormulaData();
            measurementData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            measurementData.LengthInCm = 24;
            measurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementData);
            TableExtensionsForTemplates.AddOrSet(measurementTable, measurementItem);

            ITableRefFormula formulaTable = shapeData.Grading.TableFormula;
            ITableItemRefFormula formulaItem = formulaTable.CreateItem();
            // Subtracts key 5500 and the [P1.0] term from key 5300. With 24 here for key 5300 and,
            // say, 8 for key 5500, it yields 16 minus [P1.0]. The reference list below names the
            // same two keys, so keep the expression and the list in step.
            formulaItem.FormulaExpression = "[M5300]-[M5500]-[P1.0]";
            formulaItem.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5300)),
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
