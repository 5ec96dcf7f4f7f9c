using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that there is no knitting element for the required direction.
    /// </summary>
    public sealed class BIO_NoKeForDirectionMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_NoKeForDirectionMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQuery">The selection query associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message, if any.</param>
        public BIO_NoKeForDirectionMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_NoKeForDirection, true)
        {
            // A null pin position adds no pin back-reference, so the message then points only at
            // the selection query. The third tuple item stays null because a single position
            // carries no pin type.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "There is no knitting element for required direction";
            // Context is held weakly, so this message does not keep the context object alive.
            // Readers of Context must expect the target to be gone.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_NoKeForDirectionMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_NoKeForDirectionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_NoKeForDirection, true)
        {
            // This overload always records exactly one pin, with no pin type.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "There is no knitting element for required direction";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_NoKeForDirectionMessage"/> class.
        /// </summary>
        /// <param name="context">The context object associated with the message.</param>
        /// <param name="selectionQueryList">The list of selection queries associated with the message.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_NoKeForDirectionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_NoKeForDirection, true)
        {
            DevelopmentMessage = "There is no knitting element for required direction";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // With a null sequence the pin list is cleared and ends up empty. Otherwise each tuple
            // is added as given, including its pin type.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
