/*
 * Fills a shape collection's grading with one fixed template. It selects a shape size, adds
 * measurement 6600 with a length for that size, and then adds formula 16700, which builds on that
 * measurement. Both table entries store their per-size data under the GUID that is set as the
 * selected size. Every call writes the same values.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

   namespace Phx.Components.Data.Templates
   {
       /// <summary>
       /// The Guid attribute pins the value that Type.GUID returns for this class.
       /// </summary>
       [Guid("89363914-5582-45e2-a170-0534c9687521")]
       public sealed class GksTemplateSetter102 : IGksTemplateSetter
       {
           public void SetTemplateData(IShapeCollection shapeData)
           {
               shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

               #region TableMeasurement

               ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;

               var itemM00 = tableMeasurement.CreateItem();           
               itemM00.IsPrintOut = true;
               itemM00.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
               itemM00.Key = Key16.Parse("6600");
               itemM00.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";

               var sizeSpecificData = itemM00.CreateSizeSpecificMeasurementOrFormulaData();
               sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               // The 56 cm applies to the selected size. With, say, [M5100] = 40 and [F15300] =
               // 10, formula 16700 gives 56 + 20 − 5 = 71 before the [P1.45] term is subtracted.
               sizeSpecificData.LengthInCm = (double)56;
               itemM00.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);


               tableMeasurement.AddOrSet(itemM00);

               #endregion

               #region TableFormula

               ITableRefFormula tableFormula = shapeData.Grading.TableFormula;

               var itemF00 = tableFormula.CreateItem();           
               itemF00.FormulaExpression = "[M6600]+[M5100]/2-[F15300]/2-[P1.45]";
               // Only the M and F tokens are listed, M with true and F with false; the [P1.45]
               // token has no entry in this list. Each key must fit UInt16.Parse's 0–65535 range.
               itemF00.UsedMeasurementOrFormula =
               [
                   new UsedMeasurementOrFormulaReference(true, new Key16(UInt16.Parse("6600"))),
                   new UsedMeasurementOrFormulaReference(true, new Key16(UInt16.Parse("5100"))),
                   new UsedMeasurementOrFormulaReference(false, new Key16(UInt16.Parse("15300")))
               ];
               itemF00.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
               itemF00.Key = Key16.Parse("16700");
               itemF00.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";

               var sizeSpecificData2 = itemF00.CreateSizeSpecificMeasurementOrFormulaData();
               sizeSpecificData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               // The formula's size-specific length is -1, while the measurement above holds an
               // actual length.
               sizeSpecificData2.LengthInCm = (double)-1;
               itemF00.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData2);


               // The formula is stored after measurement 6600, which its expression reads.
               tableFormula.AddOrSet(itemF00);

               #endregion
           }
       }
   }
