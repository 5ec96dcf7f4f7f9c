/*
 * Joins three item sets (header, footer and body) with settable header and footer heights;
 * SetModified marks the owning layout as changed.
 */
namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// Verbindet PaperSize (Displaysize) mit PrintItems
    /// </summary>
    public interface IPrintItemsPresenter
    {
        IPrintItems PrintItemsHeader { get; }
        double HeaderHeight { get; set; }
        IPrintItems PrintItemsFooter { get; }
        double FooterHeight { get; set; }

        IPrintItems PrintItems { get; }

        void SetModified();
    }
}
