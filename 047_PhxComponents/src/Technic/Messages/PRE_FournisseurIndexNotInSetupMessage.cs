/*
 * Builds the PRE_FournisseurIndexNotInSetup precondition message, which reports a fournisseur
 * index that is missing from the setup. It registers no parameters. Each of the three constructors
 * sets the same fixed text, holds the context weakly and adds selection-query and pin
 * back-references, differing only in how many of each it accepts.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Provides preconditions warning for missing fournisseur index in setup
    /// </summary>
    public sealed class PRE_FournisseurIndexNotInSetupMessage : EvidenceMessage
    {
        public PRE_FournisseurIndexNotInSetupMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FournisseurIndexNotInSetup, true)
        {
            // Without a pin, the message points back only through its single selection query.
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            this.DevelopmentMessage = "Fournisseur-Index ist nicht im Setup vorhanden.";
            // The WeakReference lets the context be garbage-collected while the message lives on,
            // so consumers must check TryGetTarget before using it.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_FournisseurIndexNotInSetupMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FournisseurIndexNotInSetup, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Fournisseur-Index ist nicht im Setup vorhanden.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_FournisseurIndexNotInSetupMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FournisseurIndexNotInSetup, true)
        {
            this.DevelopmentMessage = "Fournisseur-Index ist nicht im Setup vorhanden.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Each listed tuple is added unchanged, so list entries may carry a null X or a
            // control kind, which the single-pin overloads never set. A null list leaves
            // PinPositions empty.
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
