/*
 * Builds a precondition evidence message of kind PRE_AuxNeedleBedsTransferDeliverInSameRow. It
 * carries a fixed development text, a weakly held context object, and back-references to the state
 * selections and pins where the check failed. The three constructors differ only in how those
 * references arrive: one query with an optional pin, several queries with one pin, or several
 * queries with a pin list. No message parameters are registered, so the text has no placeholders
 * to fill.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// For check preconditions in case of PRE_AuxNeedleBedsTransferDeliverInSameRow.
    /// </summary>
    public sealed class PRE_AuxNeedleBedsTransferDeliverInSameRowMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_AuxNeedleBedsTransferDeliverInSameRow.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_AuxNeedleBedsTransferDeliverInSameRowMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_AuxNeedleBedsTransferDeliverInSameRow, true)
        {
            // A null pinPosition adds no pin, which leaves the selection query as the only
            // back-reference.
            if (pinPosition.HasValue)
            {
                // The pin is stored as (X, Y, default), so its control kind is null; a pin at (12,
                // 3) becomes the entry (12, 3, null).
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            this.DevelopmentMessage = "Gleichzeitiges Geben und Nehmen auf ein Zusatzbett in einer Reihe nicht erlaubt.";
            // Held through a WeakReference, so this message does not keep the context alive;
            // readers must use TryGetTarget and handle a collected target.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_AuxNeedleBedsTransferDeliverInSameRow.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_AuxNeedleBedsTransferDeliverInSameRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_AuxNeedleBedsTransferDeliverInSameRow, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Gleichzeitiges Geben und Nehmen auf ein Zusatzbett in einer Reihe nicht erlaubt.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_AuxNeedleBedsTransferDeliverInSameRow.
        ///</summary>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_AuxNeedleBedsTransferDeliverInSameRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_AuxNeedleBedsTransferDeliverInSameRow, true)
        {
            this.DevelopmentMessage = "Gleichzeitiges Geben und Nehmen auf ein Zusatzbett in einer Reihe nicht erlaubt.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples from the list are added as given, including any null X or set control kind. A
            // null list instead empties PinPositions, so no pin back-reference remains.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
