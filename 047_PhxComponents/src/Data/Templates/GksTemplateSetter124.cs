using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
  /// <summary>
  /// Läänge: (5152)
  /// Zufügung: Abhängig der aktuellen Größe
  /// </summary>
  [System.Runtime.InteropServices.Guid("2280399C-7787-4468-8C4B-E03020F18FEC")]
  public sealed class GksTemplateSetter124 : IGksTemplateSetter
  {
    /// <summary>
    /// Erstellung der Daten für die Teileparametrierung
    /// </summary>
    /// <param name="shapeData"></param>
    public void SetTemplateData(IShapeCollection shapeData)
    {
      // Was ist das aktuell ausgewählte Größenmerkmal
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
      // This template writes only dimensioning rows and adds no measurement or formula entries.
      ITableRefDimensioning t_Dims = shapeData.Grading.TableDimensioning;
      ITableItemRefDimensioning el_5152 = t_Dims.CreateItem();
      el_5152.IsHorizontal = true;
      el_5152.FabricPieceKey = Key16.Parse("52");
      el_5152.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
      el_5152.Key = Key16.Parse("5152");
      // This links the dimensioning row to measurement 5100 and the allowance that measurement
      // carries.
      el_5152.MeasurementKey = Key16.Parse("5100");    // der verlinkung Zufügung hin %5100
      {
        ISizeSpecificDimensioningData c_1_wc = el_5152.CreateSizeSpecificDimensioningData();
        // The correction applies only to the selected size, because this Guid matches
        // SelectedShapeSizeId.
        c_1_wc.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // The cm and stitch corrections are set together, both negative: -1.5 cm and -4 stitches.
        c_1_wc.CorrectionInCm = -1.5;
        c_1_wc.CorrectionInStitches = -4;
        el_5152.AddSizeSpecificDimensioningData(c_1_wc);
      }
      {
        // Wir müssen die einzelnen Vektoren noch ergänzen (horizontal / vertikal)
        IConcreteDimensioningData cdd1 = el_5152.CreateConcreteDimensioningData();
        // Each block adds one horizontal vector between a pair of grading points, all with factor
        // 1.0.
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
        cdd1.StartGradingPointKey = Key16.Parse("2345");
        cdd1.EndGradingPointKey = Key16.Parse("2346");
        cdd1.Factor = 1.0;
        cdd1.Offset = 0.0;
        el_5152.AddConcreteDimensioningData(cdd1);
      }
      {
        // Wir müssen die einzelnen Vektoren noch ergänzen (horizontal / vertikal)
        IConcreteDimensioningData cdd1 = el_5152.CreateConcreteDimensioningData();
        cdd1.StartGradingPointKey = Key16.Parse("2363");
        cdd1.EndGradingPointKey = Key16.Parse("2364");
        cdd1.Factor = 1.0;
        // This is the only vector with a non-zero offset; it adds 12.0 on top of the span from
        // 2363 to 2364.
        cdd1.Offset = 12.0;
        el_5152.AddConcreteDimensioningData(cdd1);
      }
      // The row is stored after all its vectors are attached; AddOrSet replaces any existing row
      // with key 5152.
      t_Dims.AddOrSet(el_5152);
    } // SetTemplateData()
  };
};
