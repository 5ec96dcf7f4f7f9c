using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that binding off is under shape stepping.
    /// </summary>
    public sealed class BIO_NotAtShapeStepMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_NotAtShapeStepMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_NotAtShapeStepMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_NotAtShapeStep, true)
        {
            // Without a position the message carries no pin back-reference, only the selection
            // query. The pin type stays null for a single position.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Binding off is under shape stepping";
            // Context is stored weakly, so the message does not extend the lifetime of the context
            // object. Any reader must allow for a collected target.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_NotAtShapeStepMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
		/// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_NotAtShapeStepMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_NotAtShapeStep, true)
        {
            // Exactly one pin is recorded, with X and Y in the picture and placement slots and no
            // pin type.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Binding off is under shape stepping";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_NotAtShapeStepMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_NotAtShapeStepMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_NotAtShapeStep, true)
        {
            DevelopmentMessage = "Binding off is under shape stepping";
            Context = new WeakReference<object>(context);
            // Queries are added one by one in the order of the list.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence leaves no pins at all after the clear. A non-null sequence is copied
            // tuple by tuple, keeping any pin type it carries.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
