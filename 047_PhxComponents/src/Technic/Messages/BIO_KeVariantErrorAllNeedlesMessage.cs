using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that the selected knitting element for binding off does not contain a variant for the 'all needles' knitting technique.
    /// </summary>
	public sealed class BIO_KeVariantErrorAllNeedlesMessage : EvidenceMessage
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeVariantErrorAllNeedlesMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_KeVariantErrorAllNeedlesMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeVariantErrorAllNeedles, true)
        {
            // A missing position means no pin back-reference. A single position has no pin type,
            // so that slot is null.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The German text has two parts split by a newline: the missing variant, then the
            // request to choose one and run the technical processing again. The same text appears
            // in all three constructors, so a change must be made in each.
            DevelopmentMessage = "Das ausgewählte Strickelement für Abketteln enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
            // The weak reference keeps the context collectable while the message is kept.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeVariantErrorAllNeedlesMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
		public BIO_KeVariantErrorAllNeedlesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeVariantErrorAllNeedles, true)
        {
            // The position is not nullable here, so one pin is always recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für Abketteln enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeVariantErrorAllNeedlesMessage"/> class.
        /// </summary>
		/// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_KeVariantErrorAllNeedlesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeVariantErrorAllNeedles, true)
        {
            DevelopmentMessage = "Das ausgewählte Strickelement für Abketteln enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
            Context = new WeakReference<object>(context);
            // Queries are added in list order. An empty list adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence leaves the message without pins. Given tuples are added unchanged,
            // pin type included.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
