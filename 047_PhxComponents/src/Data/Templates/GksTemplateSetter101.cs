/*
 * Fills a shape collection's grading with one fixed template. It selects a shape size, adds
 * measurement 6600 with a length for that size, and then adds formula 16700, whose expression
 * reads that measurement. The size-specific data of both table entries uses the same size GUID
 * that is set as the selected size. SetTemplateData takes no other input, so every call writes the
 * same values.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

   namespace Phx.Components.Data.Templates
   {
       /// <summary>
       /// The Guid attribute fixes the value that Type.GUID reports for this class, so that value
       /// does not change between builds.
       /// </summary>
       [Guid("7b6c9449-6138-4461-802b-64582aaa4269")]
       public sealed class GksTemplateSetter101 : IGksTemplateSetter
       {
           public void SetTemplateData(IShapeCollection shapeData)
           {
               shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

               #region TableMeasurement

               ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;

               var itemM00 = tableMeasurement.CreateItem();           
               itemM00.IsPrintOut = true;
               itemM00.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
               // Key16.Parse turns the text into a 16-bit key, and the formula below refers to
               // this same key as [M6600].
               itemM00.Key = Key16.Parse("6600");
               itemM00.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";

               var sizeSpecificData = itemM00.CreateSizeSpecificMeasurementOrFormulaData();
               sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               // The 42 cm is stored only for the selected size. For example, if [F15500] −
               // [F15400] is 20, the root term of formula 16700 becomes Sqrt(42² − 10²) =
               // Sqrt(1664) ≈ 40.79.
               sizeSpecificData.LengthInCm = (double)42;
               itemM00.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);


               tableMeasurement.AddOrSet(itemM00);

               #endregion

               #region TableFormula

               ITableRefFormula tableFormula = shapeData.Grading.TableFormula;

               var itemF00 = tableFormula.CreateItem();           
               itemF00.FormulaExpression = "Sqrt(Pow([M6600],2)-Pow(([F15500]-[F15400])/2,2))+[M7300]+[F15700]*0.96";
               // Each token in the expression has an entry here: M keys are paired with true and F
               // keys with false. Because UInt16.Parse is used, each key must lie between 0 and
               // 65535.
               itemF00.UsedMeasurementOrFormula =
               [
                   new UsedMeasurementOrFormulaReference(true, new Key16(UInt16.Parse("6600"))),
                   new UsedMeasurementOrFormulaReference(false, new Key16(UInt16.Parse("15500"))),
                   new UsedMeasurementOrFormulaReference(false, new Key16(UInt16.Parse("15400"))),
                   new UsedMeasurementOrFormulaReference(true, new Key16(UInt16.Parse("7300"))),
                   new UsedMeasurementOrFormulaReference(false, new Key16(UInt16.Parse("15700")))
               ];
               itemF00.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
               itemF00.Key = Key16.Parse("16700");
               itemF00.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";

               var sizeSpecificData2 = itemF00.CreateSizeSpecificMeasurementOrFormulaData();
               sizeSpecificData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               // The formula item's size-specific length is set to -1, unlike the measured length
               // given to item 6600.
               sizeSpecificData2.LengthInCm = (double)-1;
               itemF00.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData2);


               // The formula is added after measurement 6600, which its expression reads, so both
               // entries exist when the method returns.
               tableFormula.AddOrSet(itemF00);

               #endregion
           }
       }
   }
