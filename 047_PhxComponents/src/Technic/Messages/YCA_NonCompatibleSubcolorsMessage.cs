/*
 * Builds a YCA evidence message for several incompatible subcolours in the same row of the
 * expanded state, without naming which property differs. It has no parameters and records only
 * pins and a fixed development text. Pins arrive as one Position<uint> or as a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Mehrere Unterfarben sind nicht kompatibel zueinander in derselben Zeile</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_NonCompatibleSubcolorsMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_NonCompatibleSubcolorsMessage" /> class.</summary>
        public YCA_NonCompatibleSubcolorsMessage(Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolors,
            true
        )
        {
            // The position becomes a tuple of X, Y and a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden";
        }

        public YCA_NonCompatibleSubcolorsMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolors,
            true
        )
        {
            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Tuples are added in the order the sequence yields them.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden";
        }
    }
}
