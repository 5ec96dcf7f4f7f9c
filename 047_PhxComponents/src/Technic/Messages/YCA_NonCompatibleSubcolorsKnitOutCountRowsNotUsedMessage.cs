/*
 * Builds a YCA evidence message for incompatible subcolours in one row whose knit-out row counts
 * differ. It has no parameters and records only pins and a fixed development text. Both
 * constructors pass false as the third base argument, where most sibling messages here pass true.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Mehrere Nicht kompatible Unterfarben in derselben Zeile - Anzahl der Zeilen Ausstricken ist unterschiedlich</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsedMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsedMessage" /> class.</summary>
        public YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsedMessage(Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsed,
            false
        )
        {
            // The single pin is stored with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"In derselben Zeile sind mehrere nicht komptible Unterfarben vorhanden. Anzahl Zeilen von Ausstricken ist unterschiedlich";
        }

        public YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsed,
            false
        )
        {
            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Each caller-supplied tuple is added unchanged, in sequence order.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list rather than raising an exception.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"In derselben Zeile sind mehrere nicht komptible Unterfarben vorhanden. Anzahl Zeilen von Ausstricken ist unterschiedlich";
        }
    }
}
