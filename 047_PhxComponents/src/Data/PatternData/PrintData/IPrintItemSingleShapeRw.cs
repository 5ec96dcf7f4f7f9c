using System;

namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// The embedded Rw items are get-only: their contents are edited in place instead of being
    /// replaced.
    /// </summary>
    public interface IPrintItemSingleShapeRw : IPrintItemBaseRw
    {
        /// <summary>
        /// Unlike the base interface, Id is settable here. This hides IPrintItemBaseRw.Id, so the
        /// one you get depends on the static type.
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// EmbeddedItemText für das Basiscontour
        /// </summary>
        IPrintItemBaseRw BaseContourText { get; }

        /// <summary>
        /// EmbeddedItemText für den StartSchnitt
        /// </summary>
        IPrintItemBaseRw StartText { get; }

        /// <summary>
        /// EmbeddedItemText für die ShapeSummary
        /// </summary>
        IPrintItemBaseRw SummaryText { get; }

        /// <summary>
        /// EmbeddedItemText für die Marken
        /// </summary>
        IPrintItemBaseRw MarksText { get; }

        /// <summary>
        /// EmbeddedItemText für den anzuwendenden Strickbereich
        /// </summary>
        IPrintItemBaseRw KnittingRangesText { get; }

        /// <summary>
        /// Für grafische Darstellung der Bindesteppings
        /// </summary>
        IPrintItemBaseRw Vector { get; }
    }
}
