namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// A shape print item made of embedded sub-items, one per text block plus one vector.
    /// </summary>
    public interface IPrintItemSingleShape : IPrintItemBase
    {
        /// <summary>
        /// EmbeddedItemText für das Basiscontour
        /// </summary>
        IPrintItemBase BaseContourText { get; }

        /// <summary>
        /// EmbeddedItemText für den StartSchnitt
        /// </summary>
        IPrintItemBase StartText { get; }

        /// <summary>
        /// EmbeddedItemText für die ShapeSummary
        /// </summary>
        IPrintItemBase SummaryText { get; }

        /// <summary>
        /// EmbeddedItemText für die Marken
        /// </summary>
        IPrintItemBase MarksText { get; }

        /// <summary>
        /// EmbeddedItemText für den anzuwendenden Strickbereich
        /// </summary>
        IPrintItemBase KnittingRangesText { get; }

        /// <summary>
        /// Für grafische Darstellung der Bindesteppings
        /// </summary>
        IPrintItemBase Vector { get; } //Teilung im Vectoren

        /// <summary>
        /// Returns a writable copy. The embedded items come with it as writable too.
        /// </summary>
        IPrintItemSingleShapeRw GetWritable();
    }
}
