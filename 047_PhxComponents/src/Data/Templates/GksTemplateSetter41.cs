/*
 * Fills a shape collection's grading data with a template that selects a shape size, adds
 * measurement 5300 at 21 cm for that size, and adds formula 16900 as [M5300]-[P1.0]. The
 * measurement is stored first and is the only measurement key the formula names, so every [M…]
 * token it uses is added by this same call.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [Guid("59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7")]
    public sealed class GksTemplateSetter41: IGksTemplateSetter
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
            sizeData.LengthInCm = 21;
            tableItemMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeData);

            tableMeasurement.AddOrSet(tableItemMeasurement);



            var tableFormula = shapeData.Grading.TableFormula;
            var tableItemFormula = tableFormula.CreateItem();
            tableItemFormula.FormulaExpression = "[M5300]-[P1.0]";
            // This single reference matches the single [M5300] token. These setters keep one entry
            // per token in expression order, so a new token in the expression would get its own
            // entry at the same position.
            tableItemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5300)) };
            tableItemFormula.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            tableItemFormula.Key = Key16.Parse("16900");
            tableItemFormula.Description = "gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";

            var sizeData1 = tableItemFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The formula's size record carries -1 where the measurement's record carries 21. Both
            // point at the size selected at the start.
            sizeData1.LengthInCm = -1;
            tableItemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeData1);

            tableFormula.AddOrSet(tableItemFormula);

        }
    }
}
