/*
 * Fills a shape collection's grading data with one template. It selects a shape size, adds
 * measurement 5300 with a length of 24 cm for that size to the measurement table, and adds formula
 * 16900, [M5300]-[M5500]-[P1.0], to the formula table. Each item is created by its own table,
 * filled in, given its size record, and only then handed to AddOrSet.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [Guid("578113d9-f756-493b-b246-6e97a0bd3cc6")]
    public sealed class GksTemplateSetter40: IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The chained assignment sets the selected size, and tableDest receives the same GUID.
            // The two size records below repeat this value, so change all three together.
            var tableDest = shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            var tableMeasurement = shapeData.Grading.TableMeasurement;
            var tableItemMeasurement = tableMeasurement.CreateItem();
            tableItemMeasurement.IsPrintOut = true;
            tableItemMeasurement.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            tableItemMeasurement.Key = Key16.Parse("5300");
            tableItemMeasurement.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";

            var sizeData = tableItemMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = 24;
            tableItemMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeData);

            tableMeasurement.AddOrSet(tableItemMeasurement);



            var tableFormula = shapeData.Grading.TableFormula;
            var tableItemFormula = tableFormula.CreateItem();
            tableItemFormula.FormulaExpression = "[M5300]-[M5500]-[P1.0]";
            // There is one reference per [M…] token, in the order the expression names them, and
            // [P1.0] has no entry. Key 5500 is referenced here but not added by this setter.
            tableItemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5300)), new UsedMeasurementOrFormulaReference(true, new Key16(5500)) };
            tableItemFormula.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            tableItemFormula.Key = Key16.Parse("16900");
            tableItemFormula.Description = "gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";

            var sizeData1 = tableItemFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData1.LengthInCm = -1;
            tableItemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeData1);

            tableFormula.AddOrSet(tableItemFormula);

        }
    }
}
