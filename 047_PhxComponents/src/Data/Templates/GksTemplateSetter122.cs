/*
 * Writes one measurement row and one formula row for a single fixed size into the grading tables
 * of a shape collection. After selecting the size, the method builds measurement 6600 with a 56.0
 * cm value for that size and stores it. It then builds formula 16700, which only scales
 * measurement 6600, and stores it. Each row is created from its own table, filled, and then passed
 * to AddOrSet.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// Zufügung: [M6600]*0.97
  /// f: 16700 Umparametrieren [M6600]*0.97
  /// 
  /// [Diagramm] Pos 6600 with 56.0cm
  /// </summary>
  [System.Runtime.InteropServices.Guid("89363914-5582-45E2-A170-0534C9687521")]
  public sealed class GksTemplateSetter122 : IGksTemplateSetter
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
      // Key 6600 is the key the formula below refers to as [M6600] and as Key16(6600), so a change
      // here must be made there too.
      el.Key = Key16.Parse("6600");
      el.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
      // Wir müssen einzelne Messen noch ergänzen
      {
        // Diagramm 6600
        ISizeSpecificMeasurementOrFormulaData c_56 = el.CreateSizeSpecificMeasurementOrFormulaData();
        // Same size id as SelectedShapeSizeId above, which ties the 56.0 cm value to the selected
        // size.
        c_56.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        c_56.LengthInCm = 56.0;
        el.AddSizeSpecificMeasurementOrFormulaData(c_56);
      }
      t_measurements.AddOrSet(el);

      ITableRefFormula t_formulas = shapeData.Grading.TableFormula;
      ITableItemRefFormula el_f = t_formulas.CreateItem();
      // With the 56.0 cm value set above, the expression gives 56.0 * 0.97 = 54.32.
      el_f.FormulaExpression = "[M6600]*0.97";
      // Just one reference, because the expression names only one token.
      el_f.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      { new UsedMeasurementOrFormulaReference(true, new Key16(6600)) };    // TRUE -> Messwert, False -> Formelwert
      el_f.ShapeTypeControlId = Guid.Parse("39F52EAC-5CFE-4CDD-87FF-65F9CA0511BB");
      el_f.Key = Key16.Parse("16700");
      el_f.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
      {
        // Figures
        ISizeSpecificMeasurementOrFormulaData c_formula = el_f.CreateSizeSpecificMeasurementOrFormulaData();
        c_formula.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // The formula's size entry is -1.0, unlike the 56.0 on the measurement entry, under the
        // same size id.
        c_formula.LengthInCm = -1.0;
        el_f.AddSizeSpecificMeasurementOrFormulaData(c_formula);
      }
      t_formulas.AddOrSet(el_f);
    } // SetTemplateData()
  };
};
