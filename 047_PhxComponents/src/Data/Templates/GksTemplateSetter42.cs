/*
 * Fills a shape collection's grading data with a template. It selects a shape size, adds
 * measurement 5300 at 21.5 cm for that size, and adds formula 16900. That formula takes the square
 * root of 5300 squared minus a quarter of the squared difference of 5000 and 5100, then subtracts
 * [P1.0]. Keys 5000 and 5100 are referenced by the formula but not added here.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [Guid("b0211b6e-4fb1-4927-aa18-ad7e6c9c7093")]
    public sealed class GksTemplateSetter42: IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            var tableDest = shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            var tableMeasurement = shapeData.Grading.TableMeasurement;
            var tableItemMeasurement = tableMeasurement.CreateItem();
            tableItemMeasurement.IsPrintOut = true;
            tableItemMeasurement.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            tableItemMeasurement.Key = Key16.Parse("5300");
            tableItemMeasurement.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";

            var sizeData = tableItemMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.LengthInCm = 21.5;
            tableItemMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeData);

            tableMeasurement.AddOrSet(tableItemMeasurement);

            var tableFormula = shapeData.Grading.TableFormula;
            var tableItemFormula = tableFormula.CreateItem();
            // Example: with M5300 = 21.5 and M5000 − M5100 = 10, the root is Sqrt(462.25 − 100/4)
            // = Sqrt(437.25) ≈ 20.91, before [P1.0] is subtracted. Once the difference exceeds 43
            // in either direction, the value under Sqrt goes negative.
            tableItemFormula.FormulaExpression = "Sqrt([M5300]*[M5300]-([M5000]-[M5100])*([M5000]-[M5100])/4)-[P1.0]";
            // Six entries, one per [M…] token in expression order, so 5300, 5000 and 5100 each
            // appear twice. The duplicates are kept rather than folded into one entry.
            tableItemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5300)), new UsedMeasurementOrFormulaReference(true, new Key16(5300)), new UsedMeasurementOrFormulaReference(true, new Key16(5000)), new UsedMeasurementOrFormulaReference(true, new Key16(5100)), new UsedMeasurementOrFormulaReference(true, new Key16(5000)), new UsedMeasurementOrFormulaReference(true, new Key16(5100)), };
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
