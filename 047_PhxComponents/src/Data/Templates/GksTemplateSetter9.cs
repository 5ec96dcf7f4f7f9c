/*
 * Fills a shape collection's grading tables with a fixed template. It selects one size, stores
 * measurement 6600 as 42 cm for it, and defines formula 16700 from that measurement and three
 * other formulas, 15500, 15400 and 15800. It then adds dimensioning 16753, which applies formula
 * 16700 to two grading-point spans on fabric piece 53. Each row is built with CreateItem, filled,
 * given size-specific data under the selected size id, and stored with AddOrSet. The formula here
 * is the only one in the four template setters that uses a square root and refers to other
 * formulas.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// A fixed identifier unique to this template setter.
/// </summary>
[Guid("7b6c9449-6138-4461-802b-64582aaa4269")]
public sealed class GksTemplateSetter9 : IGksTemplateSetter
{
    #region IGksTemplateSetter

    /// <inheritdoc />
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // Size

        shapeData.Grading.SelectedShapeSizeId = Guid.Parse(input: "6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // Measurement

        var measurements = shapeData.Grading.TableMeasurement;
        // Measurement 6600, the one measurement the formula reads, squared under the root.
        var measurement_6600_Hals_Gr = measurements.CreateItem();
        measurement_6600_Hals_Gr.IsPrintOut = true;
        measurement_6600_Hals_Gr.ShapeTypeControlId = Guid.Parse(input: "39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        measurement_6600_Hals_Gr.Key = Key16.Parse(source: "6600");
        measurement_6600_Hals_Gr.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
        var sizeSpecificValue = measurement_6600_Hals_Gr.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificValue.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Stored under the same id as SelectedShapeSizeId, so 42 cm is the length for the selected
        // size.
        sizeSpecificValue.LengthInCm = 42;
        measurement_6600_Hals_Gr.AddSizeSpecificMeasurementOrFormulaData(value: sizeSpecificValue);
        measurements.AddOrSet(item: measurement_6600_Hals_Gr);

        // Formulas

        var formulas = shapeData.Grading.TableFormula;

        var formula_16700_Halsausschnitt_hinten_quer = formulas.CreateItem();
        // The root takes M6600² minus a quarter of (F15500 − F15400)², then F15800 is added and
        // the sum is scaled by 0.97. For example, with 42, a difference of 20 and F15800 = 2:
        // √(1764 − 100) ≈ 40.79, plus 2 gives 42.79, times 0.97 ≈ 41.51. The value under the root
        // is negative once the difference exceeds 2 × 42 = 84.
        formula_16700_Halsausschnitt_hinten_quer.FormulaExpression = "(Sqrt(([M6600]*[M6600])-(([F15500]-[F15400])*([F15500]-[F15400])/4))+[F15800])*0.97";
        // One entry per token, in expression order and with repeats: 6600 twice as a measurement,
        // then 15500, 15400, 15500, 15400 and 15800 as formulas (isMeasurement false, matching the
        // F prefix).
        formula_16700_Halsausschnitt_hinten_quer.UsedMeasurementOrFormula =
        [
            new(isMeasurement: true, tableItemKey: new(value: 6600)),
            new(isMeasurement: true, tableItemKey: new(value: 6600)),
            new(isMeasurement: false, tableItemKey: new(value: 15500)),
            new(isMeasurement: false, tableItemKey: new(value: 15400)),
            new(isMeasurement: false, tableItemKey: new(value: 15500)),
            new(isMeasurement: false, tableItemKey: new(value: 15400)),
            new(isMeasurement: false, tableItemKey: new(value: 15800))
        ];
        formula_16700_Halsausschnitt_hinten_quer.ShapeTypeControlId = Guid.Parse(input: "39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        formula_16700_Halsausschnitt_hinten_quer.Key = Key16.Parse(source: "16700");
        formula_16700_Halsausschnitt_hinten_quer.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
        var formulaSpecificValue = formula_16700_Halsausschnitt_hinten_quer.CreateSizeSpecificMeasurementOrFormulaData();
        formulaSpecificValue.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // As in every setter, the formula row stores -1 instead of a length.
        formulaSpecificValue.LengthInCm = -1;
        formula_16700_Halsausschnitt_hinten_quer.AddSizeSpecificMeasurementOrFormulaData(value: formulaSpecificValue);
        formulas.AddOrSet(item: formula_16700_Halsausschnitt_hinten_quer);

        // Dimensions

        var dimensions = shapeData.Grading.TableDimensioning;

        var dim_16753_Strang_SH = dimensions.CreateItem();
        dim_16753_Strang_SH.FabricPieceKey = Key16.Parse(source: "53");
        dim_16753_Strang_SH.ShapeTypeControlId = Guid.Parse(input: "39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        dim_16753_Strang_SH.Key = Key16.Parse(source: "16753");
        // Links this dimensioning to formula 16700 through that formula's Key.
        dim_16753_Strang_SH.FormulaKey = Key16.Parse(source: "16700");

        var sizeSpecific = dim_16753_Strang_SH.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dim_16753_Strang_SH.AddSizeSpecificDimensioningData(value: sizeSpecific);

        // First span, 3301 to 3377, with factor 1 and offset -9.
        var concreteDimensioning1 = dim_16753_Strang_SH.CreateConcreteDimensioningData();
        concreteDimensioning1.StartGradingPointKey = Key16.Parse(source: "3301");
        concreteDimensioning1.EndGradingPointKey = Key16.Parse(source: "3377"); ;
        concreteDimensioning1.Factor = 1;
        concreteDimensioning1.Offset = -9;

        dim_16753_Strang_SH.AddConcreteDimensioningData(value: concreteDimensioning1);

        // The second span has the same start, factor and offset, and ends at 3379.
        var concreteDimensioning2 = dim_16753_Strang_SH.CreateConcreteDimensioningData();
        concreteDimensioning2.StartGradingPointKey = Key16.Parse(source: "3301");
        concreteDimensioning2.EndGradingPointKey = Key16.Parse(source: "3379");
        concreteDimensioning2.Factor = 1;
        concreteDimensioning2.Offset = -9;

        dim_16753_Strang_SH.AddConcreteDimensioningData(value: concreteDimensioning2);

        // Stored last, after the size entry and both spans are attached to the row.
        dimensions.AddOrSet(item: dim_16753_Strang_SH);
    }

    #endregion
}
