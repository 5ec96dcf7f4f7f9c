/*
 * Builds a precondition evidence message that, besides pins, records a context object and one or
 * more selection query strings. Unlike the pin-only messages, it passes true as the third base
 * argument. The three constructors differ in input shape: one query with an optional single pin, a
 * query list with one required pin, or a query list with an optional pin collection. The context
 * is held only through a WeakReference, so the message does not keep it alive, and whoever reads
 * it must cope with the target having been collected.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowedMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form; the pin is optional here because the position is a nullable struct.
        /// </summary>
        public PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowed, true)
        {
            // When no position is given, no pin is recorded, but the query is still added below.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Die Nadelaktionen 'Nicht kulierte Masche' und 'Nicht kulierter Fang' sind in einer Reihe nicht erlaubt.";
            Context = new WeakReference<object>(context);

            // The one query string is appended as it is to the state-selection back references.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Here the pin is required, while several queries are appended in the order the list
        /// yields them.
        /// </summary>
        public PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowed, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Die Nadelaktionen 'Nicht kulierte Masche' und 'Nicht kulierter Fang' sind in einer Reihe nicht erlaubt.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Collection form: the queries are added first, then the pins; a null pin collection
        /// clears the list instead of adding to it.
        /// </summary>
        public PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowed, true)
        {
            DevelopmentMessage = "Die Nadelaktionen 'Nicht kulierte Masche' und 'Nicht kulierter Fang' sind in einer Reihe nicht erlaubt.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Each tuple is copied unchanged, so any null column or state is passed through.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
