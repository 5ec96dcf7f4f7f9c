/*
 * Builds the PRE_ClampCollectionOpenClose precondition message, which reports clamp positions that
 * would be opened and closed at the same time. Each constructor first records the clamp positions
 * both as the named parameter "ClampPos" and in the ClampPos property. It then sets a development
 * text with one placeholder, keeps the context through a weak reference, and fills the
 * selection-query and pin back-references. The overloads differ only in taking one query with an
 * optional pin, several queries with one pin, or several queries with a pin list.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions for Klemmfachteilung.
    ///</summary>
    public sealed class PRE_ClampCollectionOpenCloseMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions for Klemmfachteilung.
        ///</summary>
        ///<param name="ClampPos">Klemmfachteilung Positions</param>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_ClampCollectionOpenCloseMessage(string ClampPos, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampCollectionOpenClose, true)
        {
            // ClampPos must not be null, because calling ToString on a null string reference
            // throws NullReferenceException before any other member is set.
            AddParameter("ClampPos", ClampPos.ToString() );
            this.ClampPos = ClampPos;
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            // The template's single placeholder {0} lines up with ClampPos, the only parameter
            // this message registers.
            this.DevelopmentMessage = "Das gleichzeitige Öffnen und Schliessen der Klemme ist nicht möglich. Klemmposition(en): {0}";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        ///<summary>
        ///Constructing the message for check preconditions for Klemmfachteilung.
        ///</summary>
        ///<param name="ClampPos">Klemmfachteilung Positions</param>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_ClampCollectionOpenCloseMessage(string ClampPos, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampCollectionOpenClose, true)
        {
            AddParameter("ClampPos", ClampPos.ToString() );
            this.ClampPos = ClampPos;
            // Unlike the first overload, the pin here is not nullable and is always added, as (X,
            // Y, null control kind).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Das gleichzeitige Öffnen und Schliessen der Klemme ist nicht möglich. Klemmposition(en): {0}";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        ///<summary>
        ///Constructing the message for check preconditions for Klemmfachteilung.
        ///</summary>
        ///<param name="ClampPos">Klemmfachteilung Positions</param>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_ClampCollectionOpenCloseMessage(string ClampPos, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ClampCollectionOpenClose, true)
        {
            AddParameter("ClampPos", ClampPos.ToString() );
            this.ClampPos = ClampPos;
            this.DevelopmentMessage = "Das gleichzeitige Öffnen und Schliessen der Klemme ist nicht möglich. Klemmposition(en): {0}";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null pinPositions clears PinPositions instead of filling it, so the message then
            // carries only selection-query back-references.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
        /// <summary>
        /// This is the same string that was registered as the "ClampPos" parameter, and only the
        /// constructors set it.
        /// </summary>
        public string ClampPos { get; private set; }
    }
}
