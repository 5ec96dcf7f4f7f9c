/*
 * Builds the PRE_InvalidTableKey precondition message, raised when a key does not resolve in a
 * named table. Every constructor first registers Table and then Key as named parameters and
 * mirrors both into read-only properties. The template describes {0} as the table and #{1} as the
 * key, so the registration order matters if parameters are filled by position. The context is held
 * weakly, and selection queries and pins are added as back-references in the same three
 * constructor shapes as the other messages here.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions in case of PRE_InvalidTableKey.
    ///</summary>
    public sealed class PRE_InvalidTableKeyMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_InvalidTableKey.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_InvalidTableKeyMessage(string Table, int Key, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidTableKey, true)
        {
            // Table must be non-null, since ToString on a null reference throws. Key is an int, so
            // a key of 42 is registered as the string "42".
            AddParameter("Table", Table.ToString() );
            AddParameter("Key", Key.ToString() );
            this.Table = Table;
            // The properties keep the raw values, including Key as an int, alongside their string
            // forms in the parameters.
            this.Key = Key;
            // A null pinPosition adds no pin, so the message links back only through
            // selectionQuery.
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            this.DevelopmentMessage = "There is invalid key #{1} to the {0} table";
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_InvalidTableKey.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_InvalidTableKeyMessage(string Table, int Key, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidTableKey, true)
        {
            AddParameter("Table", Table.ToString() );
            AddParameter("Key", Key.ToString() );
            this.Table = Table;
            this.Key = Key;
            // In this overload the pin is required and is stored with a null control kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "There is invalid key #{1} to the {0} table";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_InvalidTableKey.
        ///</summary>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_InvalidTableKeyMessage(string Table, int Key, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidTableKey, true)
        {
            AddParameter("Table", Table.ToString() );
            AddParameter("Key", Key.ToString() );
            this.Table = Table;
            this.Key = Key;
            this.DevelopmentMessage = "There is invalid key #{1} to the {0} table";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A null pinPositions empties PinPositions rather than adding entries. Otherwise each
            // tuple is added as given, keeping its X, Y and control kind.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
        ///<summary>
        ///Source-Tabelle
        ///</summary>
        public string Table { get; private set; }
        ///<summary>
        ///Referenzierter Index
        ///</summary>
        public int Key { get; private set; }
    }
}
