/*
 * Builds the evidence message that reports a jacquard placed outside the search row, with evidence
 * kind CAC and the matching check kind. The three constructors accept the offending pins and
 * state-selection queries in different shapes and record them as back-references on the message.
 * The source context is held only through a weak reference. Each constructor sets the same
 * development text.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_JacquardsNotAllowedOutsideSearchRowMessage : EvidenceMessage
    {
        public CAC_JacquardsNotAllowedOutsideSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC,CACheckMessageKind.CAC_JacquardsNotAllowedOutsideSearchRow, true)
        {
            // A null position records no pin, so the message then refers back only through its
            // selection query.
            if(pinPosition is Position<uint> pinPositionValue)
            {
                // The kind slot stays null because this overload knows only coordinates.
                BackReferencePins.PinPositions.Add((pinPositionValue.X, pinPositionValue.Y, null));
            }
            DevelopmentMessage = "Jacquard only allowed in search row!";
            // A weak reference keeps this message from holding the context alive.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_JacquardsNotAllowedOutsideSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAC,CACheckMessageKind.CAC_JacquardsNotAllowedOutsideSearchRow, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Jacquard only allowed in search row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Unlike the other overloads, this one takes tuples whose X may be null and which may
        /// carry a control-data kind.
        /// </summary>
        public CAC_JacquardsNotAllowedOutsideSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.CAC,CACheckMessageKind.CAC_JacquardsNotAllowedOutsideSearchRow, true)
        {
            DevelopmentMessage = "Jacquard only allowed in search row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // With a null sequence the pin list is cleared, so the message ends up with no pin
            // back-references.
            if(pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
