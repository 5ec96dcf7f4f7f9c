/*
 * How a curve height is calculated, with Arbitrary as the zero default.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum HeightCalculationKind
{
    Arbitrary,
    LineEndRowToHeightFactor,
    LineHeightWithHeightFactor,
}
