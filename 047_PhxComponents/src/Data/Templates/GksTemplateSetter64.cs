/*
 * Fills the grading tables of a shape collection with a fixed template for one size. A measurement
 * keyed 6600 gets 68 cm for that size, and formula 16700 simply returns that measurement. Two
 * dimensioning items refer to the formula: fabric piece 53 with two grading point pairs starting
 * at 3301, and piece 56 with two pairs starting at 6301. Each item is created from its table,
 * configured, and then stored with AddOrSet. The selected size id is copied into every
 * size-specific entry.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute sets a fixed Type.GUID for this class, separate from the other setters'.
/// </summary>
[Guid("EEE045F4-37B7-48DD-9A25-3ED016680287")]
public sealed class GksTemplateSetter64 : IGksTemplateSetter
{
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // shapeData must not be null; changing this size id means changing every ShapeSizeId below
        // as well.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        var refMeasurement = shapeData.Grading.TableMeasurement;
        var refMeasurementItem = refMeasurement.CreateItem();
        refMeasurementItem.IsPrintOut = true;
        refMeasurementItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        refMeasurementItem.Key = Key16.Parse("6600");
        refMeasurementItem.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
        // hier SizeSpecificMeasurementOrFormulaData anfügen -> anderes Schnittmaß z.B.  quasi Länge
        var measurementSizeSpecificData = refMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
        measurementSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // With the formula below being just [M6600], this 68 cm is also the formula's value for
        // the selected size.
        measurementSizeSpecificData.LengthInCm = 68;
        refMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementSizeSpecificData);

        // The measurement is stored before the formula that reads it.
        refMeasurement.AddOrSet(refMeasurementItem);
        var refFormula = shapeData.Grading.TableFormula;
        var refFormulaItem = refFormula.CreateItem();
        // The formula passes measurement 6600 through unchanged, so formula 16700 and measurement
        // 6600 yield the same number, 68, for this size.
        refFormulaItem.FormulaExpression = "[M6600]";
        // A single entry, flagged true because the expression uses the [M...] form.
        refFormulaItem.UsedMeasurementOrFormula = [
            new(true,  new Key16((ushort)6600)), //Arbeitsbreite, Maße
        ];
        refFormulaItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        refFormulaItem.Key = Key16.Parse("16700");
        refFormulaItem.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
        var formulaSizeSpecificData = refFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
        formulaSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // As in the measurement entry, a size-specific record is attached, but its length is -1.
        formulaSizeSpecificData.LengthInCm = -1;
        refFormulaItem.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecificData);
        refFormula.AddOrSet(refFormulaItem);

        var refDimensioning = shapeData.Grading.TableDimensioning;
        var refDimensioningItem = refDimensioning.CreateItem();
        refDimensioningItem.FabricPieceKey = Key16.Parse("53");
        refDimensioningItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        // 16753 is 16700 plus piece key 53; 16756 further down is 16700 plus 56.
        refDimensioningItem.Key = Key16.Parse("16753");
        // FormulaKey has to equal the formula item's Key, 16700, to link the two.
        refDimensioningItem.FormulaKey = Key16.Parse("16700");

        var dimensioningSizeSpecificData = refDimensioningItem.CreateSizeSpecificDimensioningData();
        dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only the size id is set here; no length is given for the dimensioning.
        refDimensioningItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);

        var dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("3301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("3361");
        dimensioningConcreteData.Factor = 1;
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        // Piece 53 gets a second concrete entry from the same start 3301 to end point 3344, next
        // to the entry ending at 3361.
        dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("3301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("3344");
        dimensioningConcreteData.Factor = 1;
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        // The piece 53 item is stored before the variable is reassigned on the next line.
        refDimensioning.AddOrSet(refDimensioningItem);
        refDimensioningItem = refDimensioning.CreateItem();
        refDimensioningItem.FabricPieceKey = Key16.Parse("56");
        refDimensioningItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        refDimensioningItem.Key = Key16.Parse("16756");
        refDimensioningItem.FormulaKey = Key16.Parse("16700");

        dimensioningSizeSpecificData = refDimensioningItem.CreateSizeSpecificDimensioningData();
        dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        refDimensioningItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);

        dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("6301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("6343");
        dimensioningConcreteData.Factor = 1;
        // Each concrete entry uses Factor 1 and Offset -14; only the grading point keys vary.
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        // As with piece 53, piece 56 has two entries that share a start point, 6301, and end at
        // 6343 and 6345.
        dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("6301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("6345");
        dimensioningConcreteData.Factor = 1;
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        refDimensioning.AddOrSet(refDimensioningItem);
    }
}
