/*
 * Selects which color reducer to use: median cut or most-ranked cut.
 */
namespace Phx.Components.Business
{
    public enum ColorReductionType
    {
        MedianCutColorReducer = 0,
        MostRankedCutColorReducer = 1
    }
}
