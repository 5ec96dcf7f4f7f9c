/*
 * Writes a measurement row for key 5300 and a formula row for key 16000 into a shape collection's
 * grading tables, both for one selected size. The formula treats key 5300 as the hypotenuse of a
 * right triangle whose other leg is half the difference of keys 5000 and 5100. It subtracts the
 * [P1.0] term from the remaining leg. Each row gets one size-specific entry before
 * TableExtensionsForTemplates.AddOrSet receives it.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [System.Runtime.InteropServices.GuidAttribute("b0211b6e-4fb1-4927-aa18-ad7e6c9c7093")]
    public sealed class GksTemplateSetter128 : IGksTemplateSetter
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
            measurementData.LengthInCm = 21.6;
            measurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementData);
            TableExtensionsForTemplates.AddOrSet(measurementTable, measurementItem);

            ITableRefFormula formulaTable = shapeData.Grading.TableFormula;
            ITableItemRefFormula formulaItem = formulaTable.CreateItem();
            // Example: with 21.6 for key 5300 and a half difference of 6, Sqrt(466.56 - 36) =
            // Sqrt(430.56), about 20.75, then minus [P1.0]. Once the half difference exceeds key
            // 5300, the root's argument turns negative.
            formulaItem.FormulaExpression = "Sqrt(Pow([M5300],2)-Pow(([M5000]-[M5100])/2,2))-[P1.0]";
            // Lists keys 5300, 5000 and 5100, the three M tokens in the expression; [P1.0] has no
            // entry here.
            formulaItem.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5100))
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
