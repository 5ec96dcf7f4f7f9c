/*
 * Builds a CAC evidence message for a symbol that is supported only by knit and wear. Each
 * constructor sets the English development text, keeps a weak reference to the context, and
 * records the selection queries and pins used to locate the symbol. Pins are supplied as an
 * optional position, a required position, or a sequence of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that a symbol is only supported by knit and wear.
    /// </summary>
    public sealed class CAC_SymbolOnlyForKwStateMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_SymbolOnlyForKwStateMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_SymbolOnlyForKwState, true)
        {
            // The pin is optional here. When present, it is stored with a null control kind, and
            // when null, nothing is added.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Symbol only supported by knit and wear!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_SymbolOnlyForKwStateMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_SymbolOnlyForKwState, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Symbol only supported by knit and wear!";

            // The context is referenced weakly, so it may already have been collected by the time
            // this message is read.
            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_SymbolOnlyForKwStateMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_SymbolOnlyForKwState, true)
        {

            DevelopmentMessage = "Symbol only supported by knit and wear!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // The tuples are taken over as given, so x may be null. A null sequence clears the pin
            // list instead of adding to it.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion


    }
}
