/*
 * Builds a precondition evidence message that points back to a context object, selection queries
 * and pin positions. The base call passes true, as the other context-holding messages do. The
 * constructors accept one query with an optional pin, a query list with one pin, or a query list
 * with an optional tuple collection. The context is wrapped in a WeakReference, so it can be
 * collected while the message still exists.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_NotSunkenStitchNotConfiguredMessage : EvidenceMessage
    {
        /// <summary>
        /// Nullable position: a missing pin only skips the pin entry and leaves the rest of the
        /// message complete.
        /// </summary>
        public PRE_NotSunkenStitchNotConfiguredMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchNotConfigured, true)
        {
            if (pinPosition != null)
            {
                // A present position is unwrapped through Value and stored with a null state.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'Nicht kulierte Masche' stricken.";
            // Only a weak reference is kept, so after collection, TryGetTarget on Context yields
            // nothing.
            Context = new WeakReference<object>(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_NotSunkenStitchNotConfiguredMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchNotConfigured, true)
        {
            // The pin in this form is not nullable and is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'Nicht kulierte Masche' stricken.";
            Context = new WeakReference<object>(context);

            // Queries are appended one by one, in sequence order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_NotSunkenStitchNotConfiguredMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchNotConfigured, true)
        {
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'Nicht kulierte Masche' stricken.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null collection leaves this message with no pins, though its queries remain.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
