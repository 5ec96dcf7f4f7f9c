/*
 * Sets up one measurement row and one formula row for one fixed size in the grading tables of a
 * shape collection. The method selects the size, then builds measurement 6600 with a 68.0 cm value
 * for that size and stores it. It then builds formula 16700, which combines measurements 6600,
 * 5100 and 5600, and stores it. Both rows share one shape type control id, and every size entry
 * uses the selected size id.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;
using System;

namespace Phx.Components.Data.Templates 
{
  /// <summary>
/// Zufügung: ([M6600]-([M5100]-[M5600])/2)*0.97
/// f: 16700 Umparametrieren ([M6600]-([M5100]-[M5600])/2)*0.97
/// 
/// [Diagramm] Pos 6600 with 68.0cm
/// </summary>
[System.Runtime.InteropServices.Guid("EEE045F4-37B7-48DD-9A25-3ED016680287")]
  public sealed class GksTemplateSetter123 : IGksTemplateSetter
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
      // Key 6600 is the one the formula reads as [M6600] and lists as Key16(6600).
      el.Key = Key16.Parse("6600");
      el.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
      // Wir müssen einzelne Messen noch ergänzen
      {
        // Diagramm 6600
        ISizeSpecificMeasurementOrFormulaData c_68 = el.CreateSizeSpecificMeasurementOrFormulaData();
        // Matches SelectedShapeSizeId, so the 68.0 cm value applies to the selected size.
        c_68.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        c_68.LengthInCm = 68.0;
        el.AddSizeSpecificMeasurementOrFormulaData(c_68);
      }
      t_measurements.AddOrSet(el);

      ITableRefFormula t_formulas = shapeData.Grading.TableFormula;
      ITableItemRefFormula el_f = t_formulas.CreateItem();
      // The inner parentheses halve the whole difference, not just [M5600]. For example, 68.0,
      // 40.0 and 30.0 for M6600, M5100 and M5600 give (68.0 - 5.0) * 0.97 = 61.11.
      el_f.FormulaExpression = "([M6600]-([M5100]-[M5600])/2)*0.97";
      // Three references in the order the tokens appear in the expression, all flagged true since
      // each token is an M token.
      el_f.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] 
      { new UsedMeasurementOrFormulaReference(true, new Key16(6600)), new UsedMeasurementOrFormulaReference(true, new Key16(5100)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)) };    // TRUE -> Messwert, False -> Formelwert
      el_f.ShapeTypeControlId = Guid.Parse("39F52EAC-5CFE-4CDD-87FF-65F9CA0511BB");
      el_f.Key = Key16.Parse("16700");
      el_f.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
      {
        // Figures
        ISizeSpecificMeasurementOrFormulaData c_formula = el_f.CreateSizeSpecificMeasurementOrFormulaData();
        c_formula.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // The formula's size entry takes -1.0, while the measurement entry above carries 68.0
        // under the same size id.
        c_formula.LengthInCm = -1.0;
        el_f.AddSizeSpecificMeasurementOrFormulaData(c_formula);
      }
      t_formulas.AddOrSet(el_f);
    } // SetTemplateData()
  };
};
