/*
 * Fills a shape collection's grading data with one template: it selects a fixed shape size, adds
 * one measurement row keyed 5300 with a length of 24 cm for that size, and adds two formula rows
 * keyed 17100 and 17000. Each row is created by its table's CreateItem, filled in, given one
 * size-specific value and then stored with AddOrSet. The two formulas subtract other entries from
 * [M5300] and differ only in their last term, [M8500] versus [M8400].
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    [Guid("578113d9-f756-493b-b246-6e97a0bd3cc6")]
    public sealed class GksTemplateSetter85 : IGksTemplateSetter
    {
        /// <summary>
        /// Modifies the <see cref="IShapeCollection"/> instance to hold the data for a
        /// new template.
        /// </summary>
        /// <param name="shapeData">The data object to hold the template data.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Every size-specific value below is given this same size id, so all three values
            // belong to the size selected here.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            var tableM = shapeData.Grading.TableMeasurement;
            var tr1 = tableM.CreateItem();
            tr1.IsPrintOut = true;
            tr1.ShapeTypeControlId = Guid.Parse("bed19400-f0e6-436d-807e-9c9100a12f9d");
            tr1.Key = Key16.Parse("5300");
            tr1.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
            var m1 = tr1.CreateSizeSpecificMeasurementOrFormulaData();
            m1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            m1.LengthInCm = (double)24;
            tr1.AddSizeSpecificMeasurementOrFormulaData(m1);
            tableM.AddOrSet(tr1);

            var tableF = shapeData.Grading.TableFormula;
            var tr2 = tableF.CreateItem();
            // Read as arithmetic with M5300 at 24, M5500 at 4 and M8500 at 2, this gives 24 - 4 -
            // 2 = 18.
            tr2.FormulaExpression = "[M5300]-[M5500]-[M8500]";
            // The references list the keys in the order their [M...] tags appear in the
            // expression.
            tr2.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5500)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8500))
            };
            tr2.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            tr2.Key = Key16.Parse("17100");
            tr2.Description = "gid:{d4315d21-95c4-4bf4-b259-d33683a7960e}";
            var m2 = tr2.CreateSizeSpecificMeasurementOrFormulaData();
            m2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Formula rows get -1 here instead of a measured length like the 24 given to row 5300.
            m2.LengthInCm = -1;
            tr2.AddSizeSpecificMeasurementOrFormulaData(m2);
            tableF.AddOrSet(tr2);

            var tr3 = tableF.CreateItem();
            // Same as row 17100 except that the last term reads [M8400].
            tr3.FormulaExpression = "[M5300]-[M5500]-[M8400]";
            tr3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5300)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5500)),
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
