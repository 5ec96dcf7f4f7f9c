/*
 * Fills a shape collection's grading tables with a fixed template. It selects one size, sets
 * measurement 6600 to 76 cm for it, defines formula 16700 as measurement 6600 minus half of
 * measurement 5100, scaled by 0.97, and adds dimensioning 16753 bound to that formula. Every row
 * is created with CreateItem, filled in, given size-specific data keyed by the selected size id,
 * and then stored with AddOrSet. The dimensioning finds the formula through FormulaKey and applies
 * it to two spans that both start at grading point 3301.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// This setter's fixed identifier; each template setter has a different one.
/// </summary>
[Guid("4b7a4df5-5712-45aa-ae3e-c081199bf123")]
public sealed class GksTemplateSetter8 : IGksTemplateSetter
{
    #region IGksTemplateSetter

    /// <inheritdoc />
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // Size

        shapeData.Grading.SelectedShapeSizeId = Guid.Parse(input: "6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // Measurement

        var measurements = shapeData.Grading.TableMeasurement;
        // Measurement 6600 is the value the formula below reads as [M6600].
        var measurement_6600_Hals_Gr = measurements.CreateItem();
        measurement_6600_Hals_Gr.IsPrintOut = true;
        measurement_6600_Hals_Gr.ShapeTypeControlId = Guid.Parse(input: "39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        measurement_6600_Hals_Gr.Key = Key16.Parse(source: "6600");
        measurement_6600_Hals_Gr.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
        var sizeSpecificValue = measurement_6600_Hals_Gr.CreateSizeSpecificMeasurementOrFormulaData();
        // Matches SelectedShapeSizeId, so this 76 cm value is stored for the selected size.
        sizeSpecificValue.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecificValue.LengthInCm = 76;
        measurement_6600_Hals_Gr.AddSizeSpecificMeasurementOrFormulaData(value: sizeSpecificValue);
        measurements.AddOrSet(item: measurement_6600_Hals_Gr);

        // Formulas

        var formulas = shapeData.Grading.TableFormula;

        var formula_16700_Halsausschnitt_hinten_quer = formulas.CreateItem();
        // Because division binds tighter than subtraction, only [M5100] is halved. With [M6600] =
        // 76 and [M5100] = 40, the result is (76 − 20) × 0.97 = 56 × 0.97 = 54.32.
        formula_16700_Halsausschnitt_hinten_quer.FormulaExpression = "([M6600]-[M5100]/2)*0.97";
        // One entry per token, in expression order: 6600, then 5100, both measurements.
        formula_16700_Halsausschnitt_hinten_quer.UsedMeasurementOrFormula =
        [
            new(isMeasurement: true, tableItemKey: new(value: 6600)),
            new(isMeasurement: true, tableItemKey: new(value: 5100))
        ];
        formula_16700_Halsausschnitt_hinten_quer.ShapeTypeControlId = Guid.Parse(input: "39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        formula_16700_Halsausschnitt_hinten_quer.Key = Key16.Parse(source: "16700");
        formula_16700_Halsausschnitt_hinten_quer.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
        var formulaSpecificValue = formula_16700_Halsausschnitt_hinten_quer.CreateSizeSpecificMeasurementOrFormulaData();
        formulaSpecificValue.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // The formula row's size entry gets -1 rather than a length, as in every template setter.
        formulaSpecificValue.LengthInCm = -1;
        formula_16700_Halsausschnitt_hinten_quer.AddSizeSpecificMeasurementOrFormulaData(value: formulaSpecificValue);
        formulas.AddOrSet(item: formula_16700_Halsausschnitt_hinten_quer);

        // Dimensions

        var dimensions = shapeData.Grading.TableDimensioning;

        // Dimensioning row 16753 for fabric piece 53.
        var dim_16753_Strang_SH = dimensions.CreateItem();
        dim_16753_Strang_SH.FabricPieceKey = Key16.Parse(source: "53");
        dim_16753_Strang_SH.ShapeTypeControlId = Guid.Parse(input: "39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
        dim_16753_Strang_SH.Key = Key16.Parse(source: "16753");
        // This key must equal the Key given to the formula above, 16700, to link the dimensioning
        // to it.
        dim_16753_Strang_SH.FormulaKey = Key16.Parse(source: "16700");

        var sizeSpecific = dim_16753_Strang_SH.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dim_16753_Strang_SH.AddSizeSpecificDimensioningData(value: sizeSpecific);

        // First span, from grading point 3301 to 3377, with factor 1 and offset -9.
        var concreteDimensioning1 = dim_16753_Strang_SH.CreateConcreteDimensioningData();
        concreteDimensioning1.StartGradingPointKey = Key16.Parse(source: "3301");
        concreteDimensioning1.EndGradingPointKey = Key16.Parse(source: "3377"); ;
        concreteDimensioning1.Factor = 1;
        concreteDimensioning1.Offset = -9;

        dim_16753_Strang_SH.AddConcreteDimensioningData(value: concreteDimensioning1);

        // The second span differs from the first only in its end point, 3379.
        var concreteDimensioning2 = dim_16753_Strang_SH.CreateConcreteDimensioningData();
        concreteDimensioning2.StartGradingPointKey = Key16.Parse(source: "3301");
        concreteDimensioning2.EndGradingPointKey = Key16.Parse(source: "3379");
        concreteDimensioning2.Factor = 1;
        concreteDimensioning2.Offset = -9;

        dim_16753_Strang_SH.AddConcreteDimensioningData(value: concreteDimensioning2);

        // The row is added after both spans and its size entry are attached.
        dimensions.AddOrSet(item: dim_16753_Strang_SH);
    }

    #endregion
}
