/*
 * Builds a precondition evidence message that links back to a context object, selection query
 * strings and pin positions, with true passed as the third base argument. Three constructors cover
 * the input shapes: one query with an optional pin, a query list with a required pin, or a query
 * list with an optional tuple collection. The context is stored through a WeakReference, so
 * holding the message does not keep the context alive.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_NotSunkenTuckNotConfiguredMessage : EvidenceMessage
    {
        /// <summary>
        /// The single query is always stored; the pin only when one is supplied.
        /// </summary>
        public PRE_NotSunkenTuckNotConfiguredMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenTuckNotConfigured, true)
        {
            if (pinPosition != null)
            {
                // Value is read only inside the null check, so a missing position never reaches
                // it.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'Nicht kulierter Fang' stricken.";
            Context = new WeakReference<object>(context);

            // Exactly one selection query is recorded by this constructor.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_NotSunkenTuckNotConfiguredMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenTuckNotConfigured, true)
        {
            // Required single pin, stored with a null state like the other single-position forms.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'Nicht kulierter Fang' stricken.";
            Context = new WeakReference<object>(context);

            // Every string in the list becomes a separate selection query, in order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_NotSunkenTuckNotConfiguredMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenTuckNotConfigured, true)
        {
            DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion 'Nicht kulierter Fang' stricken.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // When no pin collection is passed, the pin list is cleared, and only the queries
                // and context are left to point back to.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

}
