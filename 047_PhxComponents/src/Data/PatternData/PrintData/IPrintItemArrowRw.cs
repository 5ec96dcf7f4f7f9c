/*
 * Writable arrow item with settable end flags and end position.
 */
namespace Phx.Components.Data.PatternData.PrintData
{
    public interface IPrintItemArrowRw : IPrintItemBaseRw
    {
        PrintArrowEnds ArrowEnds { get; set; }
        Position<double> EndPosition { get; set; }
    }
}
