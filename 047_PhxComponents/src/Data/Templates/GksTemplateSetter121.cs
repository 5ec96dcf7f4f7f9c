using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// Zufügung: (sqrt(sq([M6600])-sq(([F15500]-[F15400])/2))+ [F15700])*0.97
  /// f: 16700 Umparametrieren (sqrt(sq([M6600])-sq(([F15500]-[F15400])/2))+ [F15700])*0.97
  /// 
  /// [Diagramm] Pos 6600 with 42.0cm
  /// </summary>
  [System.Runtime.InteropServices.Guid("7B6C9449-6138-4461-802B-64582AAA4269")]
  public sealed class GksTemplateSetter121 : IGksTemplateSetter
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
      // The measurement row is the only one printed; the formula row leaves IsPrintOut unset.
      el.IsPrintOut = true;
      el.ShapeTypeControlId = Guid.Parse("39F52EAC-5CFE-4CDD-87FF-65F9CA0511BB");
      el.Key = Key16.Parse("6600");
      el.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
      // Wir müssen einzelne Messen noch ergänzen
      {
        // Diagramm 6600
        ISizeSpecificMeasurementOrFormulaData c_42 = el.CreateSizeSpecificMeasurementOrFormulaData();
        // This must be the same size Guid as the selection above so that the 42 cm applies to the
        // active size.
        c_42.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        c_42.LengthInCm = 42.0;
        el.AddSizeSpecificMeasurementOrFormulaData(c_42);
      }
      t_measurements.AddOrSet(el);

      ITableRefFormula t_formulas = shapeData.Grading.TableFormula;
      ITableItemRefFormula el_f = t_formulas.CreateItem();
      // Pow(x,2) is the square and Sqrt the square root. Worked example: with M6600 = 42, F15500 -
      // F15400 = 20 and F15700 = 3, this gives (sqrt(1764 - 100) + 3) * 0.97 ≈ 42.48. If half the
      // difference exceeds M6600, the square root receives a negative number.
      el_f.FormulaExpression = "(Sqrt(Pow([M6600],2)-Pow(([F15500]-[F15400])/2,2))+[F15700])*0.97";
      // The first reference is a measurement (true) and the three F keys are formulas (false);
      // each flag must match the M or F prefix of its key in the expression.
      el_f.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
      { new UsedMeasurementOrFormulaReference(true, new Key16(6600)),   // TRUE -> Messwert, False -> Formelwert
      new UsedMeasurementOrFormulaReference(false, new Key16(15500)),    // TRUE -> Messwert, False -> Formelwert
      new UsedMeasurementOrFormulaReference(false, new Key16(15400)),    // TRUE -> Messwert, False -> Formelwert
      new UsedMeasurementOrFormulaReference(false, new Key16(15700))    // TRUE -> Messwert, False -> Formelwert
      };
      el_f.ShapeTypeControlId = Guid.Parse("39F52EAC-5CFE-4CDD-87FF-65F9CA0511BB");
      el_f.Key = Key16.Parse("16700");
      el_f.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
      {
        // Figures
        ISizeSpecificMeasurementOrFormulaData c_formula = el_f.CreateSizeSpecificMeasurementOrFormulaData();
        c_formula.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // The formula row gets -1.0 instead of a measured length.
        c_formula.LengthInCm = -1.0;
        el_f.AddSizeSpecificMeasurementOrFormulaData(c_formula);
      }
      // This overwrites row 16700 if another template has already set it, because every template
      // in this group uses that key.
      t_formulas.AddOrSet(el_f);
    } // SetTemplateData()
  };
};
