/*
 * Reports knitting needles that have no color assigned, or whose front and rear colors differ.
 * Every constructor passes PRE, PRE_NeedleactionInFrontWithoutColor and true to EvidenceMessage.
 * Every constructor sets the same development text, holds the context weakly and adds back
 * references to state selections. Pin references come from a nullable single position, a required
 * single position, or a nullable sequence of (X, Y, Kind) tuples, depending on the overload.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_NeedleactionInFrontWithoutColorMessage : EvidenceMessage
    {
        public PRE_NeedleactionInFrontWithoutColorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleactionInFrontWithoutColor, true)
        {
            // When pinPosition has no value, no pin is recorded and only the selection query links
            // the message to the pattern.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Knitting needles must have a color assigned and the color for front and rear has to be the same.";
            // A WeakReference is used so this message never prevents the context from being
            // collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_NeedleactionInFrontWithoutColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleactionInFrontWithoutColor, true)
        {
            // Always adds exactly one pin, with a null kind. For example, position (12, 3) becomes
            // (12, 3, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Knitting needles must have a color assigned and the color for front and rear has to be the same.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_NeedleactionInFrontWithoutColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleactionInFrontWithoutColor, true)
        {
            this.DevelopmentMessage = "Knitting needles must have a color assigned and the color for front and rear has to be the same.";
            this.Context = new WeakReference<object>(context);
            // Every query in the list is appended, and duplicates are not removed.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // For a non-null sequence, tuples are added as supplied, including their nullable X
            // and Kind. For null, the pin list is cleared.
            if(pinPositions != null)
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
