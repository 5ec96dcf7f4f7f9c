/*
 * Names the filter setting a Changed event reports, numbered implicitly from zero in this order.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Common
{
    public enum KnittingElementFilterOptionProperties
    {
        ShowDesignRows,
        ShowTechnicRows,
        IsRowRangeMarkFilterActive,
        RowRangeMarks,
        IsRegionFilterActive,
        KnittingElementRegionKinds,
        IsFilterActive
    }
}
