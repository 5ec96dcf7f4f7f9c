/*
 * Builds the ECA evidence message stating that a color arrangement was not found. It carries the
 * CaNotFound kind. Unlike its sibling messages, it records no parameters and no name. Its fixed
 * text has no placeholders, and each constructor only sets that text, a weak reference to the
 * context, and the selection-query and pin back-references.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_CaNotFoundMessage
        : EvidenceMessage
    {
        /// <summary>
        /// If pinPosition has no value, no pin is added.
        /// </summary>
        public ECA_CaNotFoundMessage(
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaNotFound,
                true)
        {
            if (pinPosition.HasValue)
            {
                // The pin's control kind stays null.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Color Arrangement not found!";

            // The weak reference lets the context be collected while the message lives on.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// One pin is always added here, then every query in the list.
        /// </summary>
        public ECA_CaNotFoundMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaNotFound,
                true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Color Arrangement not found!";

            this.Context = new WeakReference<object>(context);
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pin tuples are added as given, with any null X or control kind.
        /// </summary>
        public ECA_CaNotFoundMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaNotFound,
                true)
        {
            this.DevelopmentMessage = "Color Arrangement not found!";

            this.Context = new WeakReference<object>(context);
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions
                    .ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin list clears the pins, leaving none.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
