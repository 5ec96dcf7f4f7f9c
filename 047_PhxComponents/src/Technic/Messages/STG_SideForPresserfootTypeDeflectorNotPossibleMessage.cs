/*
 * Builds an STG evidence message for rows where the German developer text reports that the system
 * side of the presser foot cannot be determined automatically. Each constructor sets that fixed
 * text, a weak context link, its selection queries and its pins. All three pass false as the base
 * constructor's third argument, and none registers message parameters. The overloads differ only
 * in how queries and pins are handed in.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_SideForPresserfootTypeDeflectorNotPossibleMessage : EvidenceMessage
    {
        public STG_SideForPresserfootTypeDeflectorNotPossibleMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible, false)
        {
            // The position may be null, and then no pin is added. X=10, Y=3 would be stored as
            // (10, 3, null).
            if (pinPosition != null)
            {
                base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }
            // After the \n the second line of the text starts with a space, which is kept as
            // written.
            base.DevelopmentMessage = "In mindestens einer Technikreihe sind die Fadenführer mit Stehfäden vor und hinter den Spuren des Schussfadenführers platziert.\n Dadurch kann die Systemseite des Einstreifers nicht automatisch ermittelt werden.";
            // The weak link means the message does not prevent the context from being
            // garbage-collected.
            base.Context = new WeakReference<object>(context);
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public STG_SideForPresserfootTypeDeflectorNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible, false)
        {
            // Exactly one pin is always added here, since the position is not nullable.
            base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
            base.DevelopmentMessage = "In mindestens einer Technikreihe sind die Fadenführer mit Stehfäden vor und hinter den Spuren des Schussfadenführers platziert.\n Dadurch kann die Systemseite des Einstreifers nicht automatisch ermittelt werden.";
            base.Context = new WeakReference<object>(context);
            // Every query in the sequence is appended in order, so a query listed twice is stored
            // twice.
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public STG_SideForPresserfootTypeDeflectorNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible, false)
        {
            base.DevelopmentMessage = "In mindestens einer Technikreihe sind die Fadenführer mit Stehfäden vor und hinter den Spuren des Schussfadenführers platziert.\n Dadurch kann die Systemseite des Einstreifers nicht automatisch ermittelt werden.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list, so the message ends up with no pins. Otherwise
            // every tuple is added unchanged, Kind included.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                base.BackReferencePins.PinPositions.Clear();
            }
        }


    }
}
