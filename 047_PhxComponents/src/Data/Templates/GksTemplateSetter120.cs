/*
 * Fills the grading tables of a shape collection with one measurement row and one formula row for
 * a single fixed size. The method first selects that size. It then builds measurement 6600 with a
 * 76.0 cm value for that size and stores it. Next it builds formula 16700, whose expression reads
 * measurements 6600 and 5100, and stores that too. Both rows use the same shape type control id
 * and the same size id.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// Zufügung: ([M6600]-[M5100]/2)*0.97
  /// f: 16700 Umparametrieren ([M6600]-[M5100]/2)*0.97
  /// 
  /// [Diagramm] Pos 6600 with 76.0cm
  /// </summary>
  [System.Runtime.InteropServices.Guid("4B7A4DF5-5712-45AA-AE3E-C081199BF123")]
  public sealed class GksTemplateSetter120 : IGksTemplateSetter
  {
    /// <summary>
    /// Erstellung der Daten für die Teileparametrierung
    /// </summary>
    /// <param name="shapeData"></param>
    public void SetTemplateData(IShapeCollection shapeData)
    {
      // Was ist das aktuell ausgewählte Größenmerkmal
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
      // Das Messen:
      ITableRefMeasurement t_measurements = shapeData.Grading.TableMeasurement;
      // Eine einzelne Messen:
      ITableItemRefMeasurement el = t_measurements.CreateItem();
      el.IsPrintOut = true;
      el.ShapeTypeControlId = Guid.Parse("39F52EAC-5CFE-4CDD-87FF-65F9CA0511BB");
      // Key 6600 is the one the formula below names as [M6600] and as Key16(6600), so keep all
      // three in step when editing.
      el.Key = Key16.Parse("6600");
      el.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
      // Wir müssen einzelne Messen noch ergänzen
      {
        // Diagramm 6600
        ISizeSpecificMeasurementOrFormulaData c_76 = el.CreateSizeSpecificMeasurementOrFormulaData();
        // This is the same size id that SelectedShapeSizeId is set to above, so the 76.0 cm value
        // belongs to the selected size.
        c_76.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        c_76.LengthInCm = 76.0;
        el.AddSizeSpecificMeasurementOrFormulaData(c_76);
      }
      t_measurements.AddOrSet(el);

      ITableRefFormula t_formulas = shapeData.Grading.TableFormula;
      ITableItemRefFormula el_f = t_formulas.CreateItem();
      // With the usual precedence only [M5100] is halved. For example, 76.0 for M6600 and 40.0 for
      // M5100 give (76.0 - 20.0) * 0.97 = 54.32.
      el_f.FormulaExpression = "([M6600]-[M5100]/2)*0.97";
      // Holds one reference per bracketed token in the expression, two here, each flagged true
      // because both are M tokens.
      el_f.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      { new UsedMeasurementOrFormulaReference(true, new Key16(6600)), new UsedMeasurementOrFormulaReference(true, new Key16(5100)) };    // TRUE -> Messwert, False -> Formelwert
      el_f.ShapeTypeControlId = Guid.Parse("39F52EAC-5CFE-4CDD-87FF-65F9CA0511BB");
      el_f.Key = Key16.Parse("16700");
      el_f.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
      {
        // Figures
        ISizeSpecificMeasurementOrFormulaData c_formula = el_f.CreateSizeSpecificMeasurementOrFormulaData();
        c_formula.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // The formula's size entry gets -1.0, while the measurement's entry above carries 76.0;
        // both use the same size id.
        c_formula.LengthInCm = -1.0;
        el_f.AddSizeSpecificMeasurementOrFormulaData(c_formula);
      }
      t_formulas.AddOrSet(el_f);
    } // SetTemplateData()
  };
};
