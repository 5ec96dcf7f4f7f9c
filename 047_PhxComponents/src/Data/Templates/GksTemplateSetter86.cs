/*
 * Fills a shape collection's grading data with a template of two formula rows, 17100 and 17000,
 * after selecting a fixed shape size. Unlike the neighbouring setters, it adds no measurement row,
 * so the entry 5300 that both formulas read is not created here. Each row is created by
 * CreateItem, filled in, given one size-specific value of -1 for the selected size and stored with
 * AddOrSet.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    [Guid("59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7")]
    public sealed class GksTemplateSetter86 : IGksTemplateSetter
    {
        /// <summary>
        /// Modifies the <see cref="IShapeCollection"/> instance to hold the data for a
        /// new template.
        /// </summary>
        /// <param name="shapeData">The data object to hold the template data.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            var tableF = shapeData.Grading.TableFormula;
            var tr2 = tableF.CreateItem();
            // Subtracts only [M8500] from [M5300]; read as arithmetic with inputs of 24 and 2,
            // this gives 22.
            tr2.FormulaExpression = "[M5300]-[M8500]";
            // Two references, one per tag, in the order the tags appear in the expression.
            tr2.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8500))
            };
            tr2.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            tr2.Key = Key16.Parse("17100");
            tr2.Description = "gid:{d4315d21-95c4-4bf4-b259-d33683a7960e}";
            var m2 = tr2.CreateSizeSpecificMeasurementOrFormulaData();
            m2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            m2.LengthInCm = -1;
            tr2.AddSizeSpecificMeasurementOrFormulaData(m2);
            tableF.AddOrSet(tr2);

            var tr3 = tableF.CreateItem();
            // Identical to row 17100 apart from its last term, [M8400].
            tr3.FormulaExpression = "[M5300]-[M8400]";
            tr3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8400))
            };
            tr3.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            tr3.Key = Key16.Parse("17000");
            tr3.Description = "gid:{6e41e6cb-b9c9-4e5d-a332-8947bc26fe6e}";
            var m3 = tr3.CreateSizeSpecificMeasurementOrFormulaData();
            m3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Same -1 value and same size id as row 17100.
            m3.LengthInCm = -1;
            tr3.AddSizeSpecificMeasurementOrFormulaData(m3);
            tableF.AddOrSet(tr3);
        }
    }
}
