/*
 * Adds two horizontal dimensioning rows for fabric piece 52 to the grading tables of a shape
 * collection, both bound to one fixed size. Row 5152 is linked to measurement 5100, carries a size
 * correction of -1.5 cm and -4 stitches, and spans three grading-point pairs. Row 5452 is linked
 * to measurement 5400, gets a size entry with only its size id set, and spans one pair. Each row
 * is created from the same dimensioning table, filled, and handed to AddOrSet before the next row
 * begins.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// Läänge: (5152), (5452)
  /// Zufügung: Abhängig der aktuellen Größe
  /// </summary>
  [System.Runtime.InteropServices.Guid("D115C49F-2E8E-4EE5-A3A4-161E27E8738F")]
  public sealed class GksTemplateSetter125 : IGksTemplateSetter
  {
    /// <summary>
    /// Erstellung der Daten für die Teileparametrierung
    /// </summary>
    /// <param name="shapeData"></param>
    public void SetTemplateData(IShapeCollection shapeData)
    {
      // Was ist das aktuell ausgewählte Größenmerkmal
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
      // Both rows are created from this one table instance and go back into it through AddOrSet.
      ITableRefDimensioning t_Dims = shapeData.Grading.TableDimensioning;

      ITableItemRefDimensioning el_5152 = t_Dims.CreateItem();
      el_5152.IsHorizontal = true;
      el_5152.FabricPieceKey = Key16.Parse("52");
      el_5152.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
      // The two rows share a fabric piece and a control id, but differ in key (5152 vs 5452) and
      // in linked measurement (5100 vs 5400).
      el_5152.Key = Key16.Parse("5152");
      el_5152.MeasurementKey = Key16.Parse("5100");    // der verlinkung Zufügung hin %5100
      {
        ISizeSpecificDimensioningData c_1_wc = el_5152.CreateSizeSpecificDimensioningData();
        // Same size id as SelectedShapeSizeId above, so the corrections apply to the selected
        // size.
        c_1_wc.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // Only this row sets correction values; the size entry of row 5452 below sets none.
        c_1_wc.CorrectionInCm = -1.5;
        c_1_wc.CorrectionInStitches = -4;
        el_5152.AddSizeSpecificDimensioningData(c_1_wc);
      }
      {
        // Wir müssen die einzelnen Vektoren noch ergänzen (horizontal / vertikal)
        IConcreteDimensioningData cdd1 = el_5152.CreateConcreteDimensioningData();
        // The first of three grading-point pairs for this row, each added as its own vector in its
        // own block.
        cdd1.StartGradingPointKey = Key16.Parse("2341");
        cdd1.EndGradingPointKey = Key16.Parse("2342");
        cdd1.Factor = 1.0;
        cdd1.Offset = 0.0;
        el_5152.AddConcreteDimensioningData(cdd1);
      }
      {
        // Wir müssen die einzelnen Vektoren noch ergänzen (horizontal / vertikal)
        IConcreteDimensioningData cdd1 = el_5152.CreateConcreteDimensioningData();
        cdd1.StartGradingPointKey = Key16.Parse("2343");
        cdd1.EndGradingPointKey = Key16.Parse("2344");
        cdd1.Factor = 1.0;
        cdd1.Offset = 0.0;
        el_5152.AddConcreteDimensioningData(cdd1);
      }
      {
        // Wir müssen die einzelnen Vektoren noch ergänzen (horizontal / vertikal)
        IConcreteDimensioningData cdd1 = el_5152.CreateConcreteDimensioningData();
        // This pair skips 2345-2346, which goes to row 5452 instead.
        cdd1.StartGradingPointKey = Key16.Parse("2363");
        cdd1.EndGradingPointKey = Key16.Parse("2364");
        cdd1.Factor = 1.0;
        // The only vector in either row with a non-zero offset (12.0); all the others use factor
        // 1.0 and offset 0.0.
        cdd1.Offset = 12.0;
        el_5152.AddConcreteDimensioningData(cdd1);
      }
      // Row 5152 is stored here, before the second row is created.
      t_Dims.AddOrSet(el_5152);

      // The braces give each block its own scope, so the second row can reuse the names c_1_wc and
      // cdd1.
      ITableItemRefDimensioning el_5452 = t_Dims.CreateItem();
      el_5452.IsHorizontal = true;
      el_5452.FabricPieceKey = Key16.Parse("52");
      el_5452.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
      el_5452.Key = Key16.Parse("5452");
      el_5452.MeasurementKey = Key16.Parse("5400");    // der verlinkung Zufügung hin %5400
      {
        ISizeSpecificDimensioningData c_1_wc = el_5452.CreateSizeSpecificDimensioningData();
        // Only the size id is set on this entry; unlike row 5152, it gets no cm or stitch
        // correction.
        c_1_wc.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        el_5452.AddSizeSpecificDimensioningData(c_1_wc);
      }
      {
        // Wir müssen die einzelnen Vektoren noch ergänzen (horizontal / vertikal)
        IConcreteDimensioningData cdd1 = el_5452.CreateConcreteDimensioningData();
        // This pair belongs to row 5452 alone, which makes this row's one vector.
        cdd1.StartGradingPointKey = Key16.Parse("2345");
        cdd1.EndGradingPointKey = Key16.Parse("2346");
        cdd1.Factor = 1.0;
        cdd1.Offset = 0.0;
        el_5452.AddConcreteDimensioningData(cdd1);
      }
      // Stores the second row; the method ends once both rows are in the table.
      t_Dims.AddOrSet(el_5452);
    } // SetTemplateData()
  };
};
