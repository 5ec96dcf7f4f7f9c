/*
 * Builds the CAC-kind evidence message that reports different colors on the front and rear needle
 * beds. Each of the three constructors passes the same message kind, check kind and true to the
 * base class, sets the same fixed development text, wraps the context and fills the two
 * back-reference lists: pin positions and state selection queries. The constructors differ only in
 * how many queries and pins they accept.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_DifferentColorsFrontRearMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Takes a single query and an optional pin. When pinPosition is null no pin is recorded;
        /// otherwise exactly one pin is added, with its kind left null.
        /// </summary>
        public CAC_DifferentColorsFrontRearMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentColorsFrontRear, true)
        {
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Unterschiedliche Farben auf vorderem und hinterem Nadelbett nicht zulässig!";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Takes many queries and exactly one pin. The pin is added unconditionally, with a null
        /// kind.
        /// </summary>
        public CAC_DifferentColorsFrontRearMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentColorsFrontRear, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Unterschiedliche Farben auf vorderem und hinterem Nadelbett nicht zulässig!";
            Context = new(context);
            // Adds each query in the order the sequence yields it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Takes pins as ready-made tuples, so X may be null and each tuple keeps its own kind.
        /// </summary>
        public CAC_DifferentColorsFrontRearMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentColorsFrontRear, true)
        {
            this.DevelopmentMessage = "Unterschiedliche Farben auf vorderem und hinterem Nadelbett nicht zulässig!";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // A null sequence clears the pin list instead of adding to it, so the message ends
                // up with no pins.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
