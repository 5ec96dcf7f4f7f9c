namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    /// <summary>
    /// Tuck-to-float jacquard warning that the requested maximum float length could not be kept; it
    /// carries no parameters, only the context, selections and pins.
    /// </summary>
    public sealed class TFJ_TuckDistanceErrorMessage : EvidenceMessage
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="TFJ_TuckDistanceErrorMessage"/> class.
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQuery">Selection range</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>TFJ_TuckDistanceError</remarks>
        public TFJ_TuckDistanceErrorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.TFJ, ProcessUnitTuckToFloatJacquardMessageKind.TFJ_TuckDistanceError, false)
        {
			// A null pin position is allowed and leaves the pin list untouched, so only the
			// selection points at the problem.
			if (pinPosition.HasValue)
			{
	            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}
            this.DevelopmentMessage = "Der angegebene Wert für die maximale Flottungslänge konnte nicht eingehalten werden";
            // The context is wrapped in a weak reference, so the message never extends the
            // lifetime of the object that raised it.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TFJ_TuckDistanceErrorMessage"/> class.s
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>TFJ_TuckDistanceError</remarks>
        public TFJ_TuckDistanceErrorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.TFJ, ProcessUnitTuckToFloatJacquardMessageKind.TFJ_TuckDistanceError, false)
        {
            // The non-nullable overload always records exactly one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Der angegebene Wert für die maximale Flottungslänge konnte nicht eingehalten werden";
            this.Context = new System.WeakReference<object>(context);
            // Selections are added in enumeration order; duplicates are kept as given and an empty
            // list adds none.
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TFJ_TuckDistanceErrorMessage"/> class.s
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPositions">Enumerable of hard pin position</param>
        /// <remarks>TFJ_TuckDistanceError</remarks>
        public TFJ_TuckDistanceErrorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions)
            : base(EvidenceMessageKind.TFJ, ProcessUnitTuckToFloatJacquardMessageKind.TFJ_TuckDistanceError, false)
        {
            this.DevelopmentMessage = "Der angegebene Wert für die maximale Flottungslänge konnte nicht eingehalten werden";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
            // A null pin sequence is tolerated and ends with an empty pin list, whereas a null
            // selection list above would already have failed.
            if (pinPositions != null)
            {
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
        }
	}
}
