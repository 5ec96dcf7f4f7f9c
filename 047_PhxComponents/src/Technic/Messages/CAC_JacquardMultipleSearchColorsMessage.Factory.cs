/*
 * Creates the CAC evidence message for a Jacquard segment that uses more than one search color,
 * where only one is allowed. All three constructors pass the same kind pair to EvidenceMessage,
 * then set the development text, a WeakReference to the context and the back-reference queries and
 * pins. They differ in input shape: one query with an optional position, several queries with one
 * position, or several queries with a pin list whose entries may lack X or carry control data.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_JacquardMultipleSearchColorsMessage : EvidenceMessage
    {
        public CAC_JacquardMultipleSearchColorsMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_JacquardMultipleSearchColors, true)
        {
            if (pinPosition is not null)
            {
                // The nullable position maps to a single (X, Y, null) pin. A null position adds no
                // pin.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"In Segmenten mit Jacquard ist nur eine Suchfarbe zulässig!";
            // A WeakReference lets the garbage collector reclaim the context while this message
            // still exists.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_JacquardMultipleSearchColorsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_JacquardMultipleSearchColors, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"In Segmenten mit Jacquard ist nur eine Suchfarbe zulässig!";
            this.Context = new System.WeakReference<object>(context);
            // Every query from the list is added in the order the sequence yields it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_JacquardMultipleSearchColorsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_JacquardMultipleSearchColors, true)
        {
            this.DevelopmentMessage = $"In Segmenten mit Jacquard ist nur eine Suchfarbe zulässig!";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Each supplied tuple, including any null X or control data, is added as given, and
            // the early return skips the clear. If pinPositions is null, the pin list is cleared,
            // leaving no pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
