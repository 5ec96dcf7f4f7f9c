/*
 * Builds a YCA evidence message for incompatible subcolours in one row of the expanded state whose
 * knit-out row placement differs. It has no parameters and only records pin positions and a fixed
 * development text. One constructor takes a single Position<uint> and the other a sequence of
 * tuples.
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
    public sealed class YCA_NonCompatibleSubcolorsKnitOutRowPlacementMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_NonCompatibleSubcolorsKnitOutRowPlacementMessage" /> class.</summary>
        public YCA_NonCompatibleSubcolorsKnitOutRowPlacementMessage(Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitOutRowPlacement,
            true
        )
        {
            // The single pin is stored with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden. RowPlacement beim Ausstricken ist unterschiedlich";
        }

        public YCA_NonCompatibleSubcolorsKnitOutRowPlacementMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitOutRowPlacement,
            true
        )
        {
            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Each tuple is passed unchanged to PinPositions.Add.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence clears the pin list instead of raising an exception.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden. RowPlacement beim Ausstricken ist unterschiedlich";
        }
    }
}
