/*
 * The type held by IGradingPropertiesData.SizeType, with explicit values 0 and 1.
 */
namespace Phx.Components.Data.PatternData.Grading
{
    public enum ShapeSizeType
    {
        ForLadiesAndGentelmens = 0,
        International=1
    }
}
