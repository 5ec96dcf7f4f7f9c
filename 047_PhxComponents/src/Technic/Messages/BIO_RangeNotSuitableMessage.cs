using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that the width of the range for binding off does not match the width of the repeat areas in the module.
    /// </summary>
    public sealed class BIO_RangeNotSuitableMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_RangeNotSuitableMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_RangeNotSuitableMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeNotSuitable, true)
        {
            // Only a present position becomes a pin back-reference, with no pin type.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The German text is a single line with no placeholder, and no parameters are added.
            // All three constructors repeat it, so a change must be made in each.
            DevelopmentMessage = "Der Breite des Bereichs für Abketteln passt nicht zu der Breite der Wiederholungsbereiche im Modul";
            // Stored weakly, so this message never keeps the context object alive. Readers must
            // handle a collected target.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_RangeNotSuitableMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
		/// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_RangeNotSuitableMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeNotSuitable, true)
        {
            // Exactly one pin is added, since this position cannot be null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Breite des Bereichs für Abketteln passt nicht zu der Breite der Wiederholungsbereiche im Modul";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_RangeNotSuitableMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
		/// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_RangeNotSuitableMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeNotSuitable, true)
		{
			DevelopmentMessage = "Der Breite des Bereichs für Abketteln passt nicht zu der Breite der Wiederholungsbereiche im Modul";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence leaves the pin list empty. Otherwise each tuple is added in the
			// order given, keeping its pin type.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
    }
}
