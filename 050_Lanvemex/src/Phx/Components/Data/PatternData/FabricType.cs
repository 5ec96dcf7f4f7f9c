/*
 * Lists the two fabric kinds; tooltips test FullyFashion and treat anything else as Kw.
 */
#pragma warning disable 1591
namespace Phx.Components.Data.PatternData
{
    public enum FabricType
    {
        FullyFashion = 0,
        Kw = 1
    }
}
#pragma warning restore 1591
