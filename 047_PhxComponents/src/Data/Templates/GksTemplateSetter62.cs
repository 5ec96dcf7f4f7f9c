/*
 * Fills the grading tables of a shape collection with a fixed template for one size. A measurement
 * keyed 6600 gets 38 cm for that size. A formula keyed 16700 combines it with measurement 7300 and
 * formulas 15500, 15400 and 15800. Two dimensioning items, for fabric pieces 53 and 56, refer to
 * formula 16700 through their FormulaKey. Every item is created from its table, filled in, and
 * then stored with AddOrSet. The selected size id is repeated in every size-specific entry, so all
 * the data applies to that one size.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Key16 = Phx.Components.Data.Key16;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute fixes this class's Type.GUID; each setter carries a different one.
/// </summary>
[Guid("7B6C9449-6138-4461-802B-64582AAA4269")]
public sealed class GksTemplateSetter62 : IGksTemplateSetter
{
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // shapeData must not be null; the same size id is written again into every ShapeSizeId
        // below.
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
        // This length is what the formula reads as [M6600] for the selected size.
        measurementSizeSpecificData.LengthInCm = 38;
        refMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementSizeSpecificData);

        // The measurement goes in before the formula that refers to it.
        refMeasurement.AddOrSet(refMeasurementItem);
        var refFormula = shapeData.Grading.TableFormula;
        var refFormulaItem = refFormula.CreateItem();
        // The square root treats [M6600] as a hypotenuse and half the difference of formulas 15500
        // and 15400 as one leg. With 38 and a difference of 20, it gives Sqrt(1444 - 100), about
        // 36.66, and then [M7300] plus 0.96 times [F15800] is added.
        refFormulaItem.FormulaExpression = "Sqrt(Pow([M6600],2)-Pow(([F15500]-[F15400])/2,2))+[M7300]+[F15800]*0.96";
        // The flag is true for each key written as [M...] in the expression and false for each
        // [F...] key, so entries and prefixes must be changed together.
        refFormulaItem.UsedMeasurementOrFormula = [
            new(true, new Key16((ushort)6600)), //Arbeitsbreite, Maße
            new(false, new Key16((ushort)15500)), //IMG183, Ausarbeitung
            new(false, new Key16((ushort)15400)), //IMG182, Ausarbeitung
            new(true,  new Key16((ushort)7300)), //Länge, Maße
            new(false, new Key16((ushort)15800)), //MUS192, Ausarbeitung
        ];
        refFormulaItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        refFormulaItem.Key = Key16.Parse("16700");
        refFormulaItem.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
        var formulaSizeSpecificData = refFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
        formulaSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The formula's size-specific entry holds -1 rather than a length in cm.
        formulaSizeSpecificData.LengthInCm = -1;
        refFormulaItem.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecificData);
        refFormula.AddOrSet(refFormulaItem);

        var refDimensioning = shapeData.Grading.TableDimensioning;
        var refDimensioningItem = refDimensioning.CreateItem();
        refDimensioningItem.FabricPieceKey = Key16.Parse("53");
        refDimensioningItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        // 16753 equals formula key 16700 plus piece key 53; 16756 below is 16700 plus 56.
        refDimensioningItem.Key = Key16.Parse("16753");
        // This must match the formula item's Key, 16700, for the dimensioning to refer to that
        // formula.
        refDimensioningItem.FormulaKey = Key16.Parse("16700");

        var dimensioningSizeSpecificData = refDimensioningItem.CreateSizeSpecificDimensioningData();
        dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only the size id is set on this size-specific entry.
        refDimensioningItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);

        var dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("3301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("3361");
        dimensioningConcreteData.Factor = 1;
        // All concrete entries here share Factor 1 and Offset -14; only their start and end
        // grading points differ.
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        // The item is stored before the variable is reassigned to the piece 56 item on the next
        // line.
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
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        // A second concrete entry on piece 56 reuses start point 6301 with end point 6345 instead
        // of 6343.
        dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("6301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("6345");
        dimensioningConcreteData.Factor = 1;
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        refDimensioning.AddOrSet(refDimensioningItem);
    }
}
