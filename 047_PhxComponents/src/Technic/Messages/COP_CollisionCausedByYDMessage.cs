/*
 * Builds an evidence message of kind COP_CollisionCausedByYD that names a yarn carrier. The
 * carrier is kept both as a message parameter and in the YarnCarrier property. Each constructor
 * then sets the same development text, wraps the context and records back-references. The
 * overloads differ only in taking one optional pin, one required pin, or a sequence of pin tuples,
 * with one or many selection queries.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_CollisionCausedByYDMessage : EvidenceMessage
    {
        public COP_CollisionCausedByYDMessage(string YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_CollisionCausedByYD, true)
        {
            // Calling ToString on a null carrier throws a NullReferenceException here, before the
            // property or any back-reference is set. For a non-null string it yields the same
            // text, stored under the name "YarnCarrier".
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // A null pin adds nothing, leaving only the selection query as a back-reference.
            // Otherwise X and Y fill the first two tuple slots, with no ControlDataKind.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The text keeps a {0} placeholder, and this constructor does not format it.
            DevelopmentMessage = "Fadenführer {0} steht wegen eines zu geringen YD-Wertes in den Nadeln. Bearbeitung abgebrochen!";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public COP_CollisionCausedByYDMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_CollisionCausedByYD, true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Fadenführer {0} steht wegen eines zu geringen YD-Wertes in den Nadeln. Bearbeitung abgebrochen!";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public COP_CollisionCausedByYDMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
           : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_CollisionCausedByYD, true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Fadenführer {0} steht wegen eines zu geringen YD-Wertes in den Nadeln. Bearbeitung abgebrochen!";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list rather than adding to it, so the message carries
            // no pins. Non-null tuples are added unchanged, including their ControlDataKind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
        /// <summary>
        /// Only the constructors set this, so it holds the carrier string passed in, the same value
        /// stored as the "YarnCarrier" parameter.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }
}
