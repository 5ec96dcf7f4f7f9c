/*
 * Builds a YCA evidence message for incompatible subcolours in one row of the expanded state whose
 * knit-out direction differs. It has no parameters, so the development text is fixed and has no
 * placeholder. Pins come from one Position<uint> or from a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Mehrere Unterfarben sind nicht kompatibel zueinander in derselben Zeile, Ausstrickrichtung unterschiedlich</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_NonCompatibleSubcolorsKnitOutDirectionMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_NonCompatibleSubcolorsKnitOutDirectionMessage" /> class.</summary>
        public YCA_NonCompatibleSubcolorsKnitOutDirectionMessage(Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitOutDirection,
            true
        )
        {
            // X and Y go into a tuple whose ControlDataKind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden. Ausstrickrichtung ist unterschiedlich";
        }

        public YCA_NonCompatibleSubcolorsKnitOutDirectionMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitOutDirection,
            true
        )
        {
            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Tuples are added in sequence order, with their ControlDataKind kept as given.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence leaves the pin list empty instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Im Expanded State sind in derselben Zeile mehrere nicht komptible Unterfarben vorhanden. Ausstrickrichtung ist unterschiedlich";
        }
    }
}
