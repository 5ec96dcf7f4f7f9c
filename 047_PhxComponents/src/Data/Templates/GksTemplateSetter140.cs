/*
 * Fills a shape collection's grading with template data. It selects one shape size and adds two
 * horizontal dimensioning items for fabric piece key 51, keyed 5151 and 5451. Each item gets one
 * size-specific entry for the selected size and one or more pairs of start and end grading points,
 * each with a factor and an offset. Items go in through AddOrSet, so running this again on the
 * same table updates the existing keys instead of adding duplicates.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;


/// <summary>
/// The Guid attribute gives the class a fixed type GUID that does not depend on its name.
/// </summary>
[Guid("583c4123-a389-413c-8f71-7e63eecb51ba")]
public sealed class GksTemplateSetter140 : IGksTemplateSetter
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
		// Only the 5151 item carries these corrections; the 5451 item's size entry keeps whatever
		// CreateSizeSpecificDimensioningData gives it.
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
		dimData3.StartGradingPointKey = Key16.Parse("1363");
		dimData3.EndGradingPointKey = Key16.Parse("1364");
		dimData3.Factor = 1.0;
		// Only this pair is shifted; it uses the same factor of 1.0 as the other pairs but an
		// offset of 12.0.
		dimData3.Offset = 12.0;
		refItem.AddConcreteDimensioningData(dimData3);
		tableDimensioning.AddOrSet(refItem);

		// Reassigning refItem and sizeSpecificData does not touch the item already passed to
		// AddOrSet.
		refItem = tableDimensioning.CreateItem();
		refItem.IsHorizontal = true;
		refItem.FabricPieceKey = Key16.Parse("51");
		refItem.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
		refItem.Key = Key16.Parse("5451");
		refItem.MeasurementKey = Key16.Parse("5400");
		sizeSpecificData = refItem.CreateSizeSpecificDimensioningData();
		sizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		refItem.AddSizeSpecificDimensioningData(sizeSpecificData);
		var dimData5 = refItem.CreateConcreteDimensioningData();
		dimData5.StartGradingPointKey = Key16.Parse("1345");
		dimData5.EndGradingPointKey = Key16.Parse("1346");
		dimData5.Factor = 1.0;
		dimData5.Offset = 0.0;
		refItem.AddConcreteDimensioningData(dimData5);
		tableDimensioning.AddOrSet(refItem);
	}
}
