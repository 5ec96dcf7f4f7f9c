/*
 * Outcome of creating a raster form; Success is the zero default.
 */
namespace Phx.Components.Business
{
    public enum CreateRasterFormFromPatternResult
    {
        Success,
        UnsupportedPendingForms,
        NotValidFormDataFound,
        NoSelectionFound
    }
}
