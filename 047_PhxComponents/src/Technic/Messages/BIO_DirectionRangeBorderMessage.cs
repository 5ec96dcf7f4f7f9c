using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that binding off cannot be applied at border because the direction is wrong.
    /// </summary>
    public sealed class BIO_DirectionRangeBorderMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_DirectionRangeBorderMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_DirectionRangeBorderMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_DirectionRangeBorder, true)
        {
            // Only a present position becomes a pin back-reference. The pin type slot is left null
            // because a Position carries only X and Y.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Binding off cannot be applied at border because direction is wrong";
            // A weak reference lets the context be collected while the message lives on in a list.
            // Code reading Context must handle a collected target.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_DirectionRangeBorderMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
		/// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_DirectionRangeBorderMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_DirectionRangeBorder, true)
        {
            // The position here is not nullable, so one pin is always recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Binding off cannot be applied at border because direction is wrong";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_DirectionRangeBorderMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_DirectionRangeBorderMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_DirectionRangeBorder, true)
        {
            DevelopmentMessage = "Binding off cannot be applied at border because direction is wrong";
            Context = new WeakReference<object>(context);
            // Every query in the list is added in the order given. An empty list adds no query.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pin list, so the message ends with no pins. Given tuples
            // keep their picture, placement and pin type.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
