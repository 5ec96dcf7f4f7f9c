using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that the selected knitting element for binding off does not contain a variant for the '1x1' knitting technique.
    /// </summary>
    public sealed class BIO_KeVariantError1x1Message : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeVariantError1x1Message"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_KeVariantError1x1Message(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeVariantError1x1, true)
        {
            // A missing position means no pin back-reference. The pin type is never known from a
            // single position, so it is null.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The German text has two parts split by a newline: the problem, then the request to
            // pick the variant and rerun the technical processing. All three constructors set the
            // same text, so a change must be made in each.
            DevelopmentMessage = "Das ausgewählte Strickelement für Abketteln enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
            // Held weakly, so the context object can be collected while the message is still
            // listed.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeVariantError1x1Message"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
		public BIO_KeVariantError1x1Message(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeVariantError1x1, true)
        {
            // One pin is always added here, since the position cannot be null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für Abketteln enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_KeVariantError1x1Message"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_KeVariantError1x1Message(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeVariantError1x1, true)
        {
            DevelopmentMessage = "Das ausgewählte Strickelement für Abketteln enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence leaves the pin list empty. Each given tuple is added unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
