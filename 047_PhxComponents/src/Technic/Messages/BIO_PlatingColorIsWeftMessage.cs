using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that for 'BindOff' there is a plating color used which is defined as a weft.
    /// </summary>
    public sealed class BIO_PlatingColorIsWeftMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_PlatingColorIsWeftMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_PlatingColorIsWeftMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_PlatingColorIsWeft, true)
        {
            // Without a position no pin back-reference is added. A single position never carries a
            // pin type.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // This fixed text has no placeholder and no parameters. All three constructors set the
            // same text, so a change must be made in each.
            DevelopmentMessage = "For BindOff there is a Plating-Color used which is defined as a weft";
            // A weak reference lets the context object be collected while the message remains.
            // Readers of Context must handle that case.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_PlatingColorIsWeftMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
		/// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_PlatingColorIsWeftMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_PlatingColorIsWeft, true)
        {
            // This overload always adds exactly one pin, with a null pin type.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "For BindOff there is a Plating-Color used which is defined as a weft";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_PlatingColorIsWeftMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_PlatingColorIsWeftMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_PlatingColorIsWeft, true)
        {
            DevelopmentMessage = "For BindOff there is a Plating-Color used which is defined as a weft";
            Context = new WeakReference<object>(context);
            // Each query is added in list order. An empty list adds none.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pin list, so no pins remain. Given tuples are added
            // unchanged, pin type included.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
