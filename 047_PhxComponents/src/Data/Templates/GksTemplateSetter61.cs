/*
 * Fills the grading tables of a shape collection with one fixed template. It selects a size, adds
 * a measurement keyed 6600 with a length of 76 cm for that size, adds a formula keyed 16700 built
 * from measurements 6600 and 5600, and adds dimensioning items for fabric pieces 53 and 56 that
 * point at that formula. Each item is created from its own table, filled in, and only then passed
 * to AddOrSet. The same size id goes into the selection and into every size-specific entry, which
 * ties all lengths and dimensioning data to the selected size.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute gives this class a fixed identifier, readable through Type.GUID, that is distinct
/// from the other setters' identifiers.
/// </summary>
[Guid("4B7A4DF5-5712-45AA-AE3E-C081199BF123")]
public sealed class GksTemplateSetter61 : IGksTemplateSetter
{
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // shapeData must not be null, since its Grading is read at once; the size id set here is
        // repeated in every ShapeSizeId below, so a change of size means changing each copy.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        var refMeasurement = shapeData.Grading.TableMeasurement;
        // The new item is configured completely before AddOrSet, so the table receives it with
        // key, description and size data already set.
        var refMeasurementItem = refMeasurement.CreateItem();
        refMeasurementItem.IsPrintOut = true;
        refMeasurementItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        refMeasurementItem.Key = Key16.Parse("6600");
        refMeasurementItem.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
        // hier SizeSpecificMeasurementOrFormulaData anfügen -> anderes Schnittmaß z.B.  quasi Länge
        var measurementSizeSpecificData = refMeasurementItem.CreateSizeSpecificMeasurementOrFormulaData();
        measurementSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // This is the only length given in cm for the selected size in this template; it is the
        // value the formula below reads as [M6600].
        measurementSizeSpecificData.LengthInCm = 76;
        refMeasurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementSizeSpecificData);

        // The measurement is added before the formula that refers to it as [M6600].
        refMeasurement.AddOrSet(refMeasurementItem);
        var refFormula = shapeData.Grading.TableFormula;
        var refFormulaItem = refFormula.CreateItem();
        // Read with ordinary precedence, only [M5600] is halved: with 76 for M6600 and, say, 40
        // for M5600, the result is 76 - 20 = 56.
        refFormulaItem.FormulaExpression = "[M6600]-[M5600]/2";
        // Both entries are flagged true, matching the two [M...] references in the expression;
        // each key listed here appears once in the formula.
        refFormulaItem.UsedMeasurementOrFormula = [
            new(true,  new Key16((ushort)6600)), //Arbeitsbreite, Maße
            new(true,  new Key16((ushort)5600)), //Schulter-Schulter (Halsweite), Maße
        ];
        refFormulaItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        refFormulaItem.Key = Key16.Parse("16700");
        refFormulaItem.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
        var formulaSizeSpecificData = refFormulaItem.CreateSizeSpecificMeasurementOrFormulaData();
        formulaSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The formula's size-specific entry carries -1 instead of a real length, unlike the
        // measurement's 76.
        formulaSizeSpecificData.LengthInCm = -1;
        refFormulaItem.AddSizeSpecificMeasurementOrFormulaData(formulaSizeSpecificData);
        refFormula.AddOrSet(refFormulaItem);

        
        var refDimensioning = shapeData.Grading.TableDimensioning;
        var refDimensioningItem = refDimensioning.CreateItem();
        refDimensioningItem.FabricPieceKey = Key16.Parse("53");
        refDimensioningItem.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        // 16753 is the formula key 16700 plus the fabric piece key 53, and 16756 below follows the
        // same sum with piece 56.
        refDimensioningItem.Key = Key16.Parse("16753");
        // FormulaKey must equal the Key given to the formula item above (16700) to link this
        // dimensioning to it.
        refDimensioningItem.FormulaKey = Key16.Parse("16700");

        var dimensioningSizeSpecificData = refDimensioningItem.CreateSizeSpecificDimensioningData();
        dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The size-specific dimensioning entry sets only the size id and gives no length of its
        // own.
        refDimensioningItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);

        var dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("3301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("3361");
        dimensioningConcreteData.Factor = 1;
        // Every concrete entry in this template uses Factor 1 and Offset -14 and differs only in
        // its grading point keys.
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        // The first item is handed to the table before the variable is reused on the next line;
        // moving this call after the reassignment would lose piece 53.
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
        // Piece 56 gets two concrete entries with the same start point 6301 and different end
        // points, 6343 and 6345.
        dimensioningConcreteData = refDimensioningItem.CreateConcreteDimensioningData();
        dimensioningConcreteData.StartGradingPointKey = Key16.Parse("6301");
        dimensioningConcreteData.EndGradingPointKey = Key16.Parse("6345");
        dimensioningConcreteData.Factor = 1;
        dimensioningConcreteData.Offset = -14;
        refDimensioningItem.AddConcreteDimensioningData(dimensioningConcreteData);
        refDimensioning.AddOrSet(refDimensioningItem);
    }
}
