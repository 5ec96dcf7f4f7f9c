/*
 * Sets the same selected shape size as GksTemplateSetter140 and adds a single horizontal
 * dimensioning item for fabric piece 51, with key 5151 and measurement key 5100. The item carries
 * the -1.5 cm and -4 stitch corrections for that size. Its four grading point pairs include 1345
 * to 1346, which GksTemplateSetter140 places in a separate 5451 item; no 5451 item is created
 * here. AddOrSet merges this item into an existing 5151 item rather than adding a second one.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

[Guid("8895bc17-bcd5-465c-a359-b4f0a646b83e")]
public sealed class GksTemplateSetter141 : IGksTemplateSetter
{
	public void SetTemplateData(IShapeCollection shapeData)
	{
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

		var tableDimensioning = shapeData.Grading.TableDimensioning;

		var refItem = tableDimensioning.CreateItem();
		refItem.IsHorizontal = true;
		refItem.FabricPieceKey = Key16.Parse("51");
		refItem.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
		refItem.Key = Key16.Parse("5151");
		refItem.MeasurementKey = Key16.Parse("5100");
		var sizeSpecificData = refItem.CreateSizeSpecificDimensioningData();
		sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		sizeSpecificData.CorrectionInCm = -1.5;
		sizeSpecificData.CorrectionInStitches = -4;
		refItem.AddSizeSpecificDimensioningData(sizeSpecificData);
		var dimData1 = refItem.CreateConcreteDimensioningData();
		dimData1.StartGradingPointKey = Key16.Parse("1341");
		dimData1.EndGradingPointKey = Key16.Parse("1342");
		dimData1.Factor = 1.0;
		dimData1.Offset = 0.0;
		refItem.AddConcreteDimensioningData(dimData1);
		var dimData2 = refItem.CreateConcreteDimensioningData();
		dimData2.StartGradingPointKey = Key16.Parse("1343");
		dimData2.EndGradingPointKey = Key16.Parse("1344");
		dimData2.Factor = 1.0;
		dimData2.Offset = 0.0;
		refItem.AddConcreteDimensioningData(dimData2);
		var dimData3 = refItem.CreateConcreteDimensioningData();
		dimData3.StartGradingPointKey = Key16.Parse("1345");
		dimData3.EndGradingPointKey = Key16.Parse("1346");
		dimData3.Factor = 1.0;
		dimData3.Offset = 0.0;
		refItem.AddConcreteDimensioningData(dimData3);
		var dimData4 = refItem.CreateConcreteDimensioningData();
		dimData4.StartGradingPointKey = Key16.Parse("1363");
		dimData4.EndGradingPointKey = Key16.Parse("1364");
		dimData4.Factor = 1.0;
		// Only this last pair is shifted, by an offset of 12.0, with the same factor of 1.0 as the
		// others.
		dimData4.Offset = 12.0;
		refItem.AddConcreteDimensioningData(dimData4);
		tableDimensioning.AddOrSet(refItem);
	}
}
