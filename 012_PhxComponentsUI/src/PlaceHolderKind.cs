/*
 * Enumerates the placeholder kinds, from dates and page numbers to style, customer and linking
 * fields; CurrentDate is the default zero value.
 */
namespace Phx.Components.UI
{
    internal enum PlaceHolderKind
    {
        CurrentDate,
        ShapeSize,
        PageNumber,
        Filename,
        DeliverDate,
        Season,
        StyleNumber,
        CustomerNumber,
        Customer,
        ArticleDescription,
        Retailer,
        Technician,
        Comment,
        LinkingGauge,
        LinkingMaterial
    }
}
