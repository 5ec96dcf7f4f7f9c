/*
 * Read-only arrow print item; GetWritable returns an editable counterpart for changes.
 */
namespace Phx.Components.Data.PatternData.PrintData
{
    public interface IPrintItemArrow : IPrintItemBase
    {
        PrintArrowEnds ArrowEnds { get; }
        Position<double> EndPosition { get; }
        IPrintItemArrowRw GetWritable();
    }
}
