/*
 * Fills a shape collection's grading data with a template: it selects a fixed shape size, adds
 * measurement row 5300 with 21.6 cm for that size, and adds formula rows 17100 and 17000. Both
 * formulas take the square root of [M5300] squared minus a quarter of the squared difference of
 * [M5000] and [M5100], then subtract [M8500] or [M8400]. Every row goes through CreateItem,
 * property setting, one size-specific value and AddOrSet, in that order.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    [Guid("b0211b6e-4fb1-4927-aa18-ad7e6c9c7093")]
    public sealed class GksTemplateSetter87 : IGksTemplateSetter
    {
        /// <summary>
        /// Modifies the <see cref="IShapeCollection"/> instance to hold the data for a
        /// new template.
        /// </summary>
        /// <param name="shapeData">The data object to hold the template data.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Every size-specific value below uses this same id, which ties it to the selected
            // size.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            var tableM = shapeData.Grading.TableMeasurement;
            var tr1 = tableM.CreateItem();
            tr1.IsPrintOut = true;
            tr1.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            tr1.Key = Key16.Parse("5300");
            tr1.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
            var m1 = tr1.CreateSizeSpecificMeasurementOrFormulaData();
            m1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Row 5300 holds 21.6 for the selected size, and both formulas below refer to key
            // 5300.
            m1.LengthInCm = 21.6;
            tr1.AddSizeSpecificMeasurementOrFormulaData(m1);
            tableM.AddOrSet(tr1);

            var tableF = shapeData.Grading.TableFormula;
            var tr2 = tableF.CreateItem();
            // With [M5300] at 21.6 and [M5000] minus [M5100] equal to 10, the root is Sqrt(466.56
            // - 25) ≈ 21.01 before [M8500] is subtracted; if the squared difference divided by 4
            // passes 466.56, the value under the root turns negative.
            tr2.FormulaExpression = "Sqrt([M5300]*[M5300]-([M5000]-[M5100])*([M5000]-[M5100])/4)-[M8500]";
            // Seven references, one per tag including repeats, in the order the tags appear, so
            // 5300, 5000 and 5100 are each listed twice.
            tr2.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5100)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5100)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8500))
            };
            tr2.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            tr2.Key = Key16.Parse("17100");
            tr2.Description = "gid:{d4315d21-95c4-4bf4-b259-d33683a7960e}";
            var m2 = tr2.CreateSizeSpecificMeasurementOrFormulaData();
            m2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Formula rows hold -1 at the selected size, unlike the 21.6 on row 5300.
            m2.LengthInCm = -1;
            tr2.AddSizeSpecificMeasurementOrFormulaData(m2);
            tableF.AddOrSet(tr2);

            var tr3 = tableF.CreateItem();
            // Same expression as row 17100 but ending in [M8400].
            tr3.FormulaExpression = "Sqrt([M5300]*[M5300]-([M5000]-[M5100])*([M5000]-[M5100])/4)-[M8400]";
            tr3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5100)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5100)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8400))
            };
            tr3.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            tr3.Key = Key16.Parse("17000");
            tr3.Description = "gid:{6e41e6cb-b9c9-4e5d-a332-8947bc26fe6e}";
            var m3 = tr3.CreateSizeSpecificMeasurementOrFormulaData();
            m3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            m3.LengthInCm = -1;
            tr3.AddSizeSpecificMeasurementOrFormulaData(m3);
            tableF.AddOrSet(tr3);
        }
    }
}
