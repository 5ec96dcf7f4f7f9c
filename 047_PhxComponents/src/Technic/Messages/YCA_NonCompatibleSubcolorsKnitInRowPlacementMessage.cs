/*
 * Builds a YCA evidence message for incompatible subcolours in one row of the expanded state whose
 * knit-in row placement differs. It has no parameters and only records pin positions and a fixed
 * development text. Pins arrive as one Position<uint> or as a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Mehrere Unterfarben sind nicht kompatibel zueinander in derselben Zeile, RowPlacement ist unterschiedlich</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_NonCompatibleSubcolorsKnitInRowPlacementMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_NonCompatibleSubcolorsKnitInRowPlacementMessage" /> class.</summary>
        public YCA_NonCompatibleSubcolorsKnitInRowPlacementMessage(Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitInRowPlacement,
            true
        )
        {
            // X and Y are copied into a tuple with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden. RowPlacement beim Einstricken ist unterschiedlich";
        }

        public YCA_NonCompatibleSubcolorsKnitInRowPlacementMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitInRowPlacement,
            true
        )
        {
            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Tuples keep their nullable X and ControlDataKind exactly as given.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence clears the pin list instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden. RowPlacement beim Einstricken ist unterschiedlich";
        }
    }
}
