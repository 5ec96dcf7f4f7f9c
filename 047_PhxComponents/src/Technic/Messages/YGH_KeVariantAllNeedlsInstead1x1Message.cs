namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    /// <summary>
    /// Warning raised when the 'all needles' variant was used in place of a missing '1x1' variant;
    /// unlike the matching error, processing carries on with the substitute.
    /// </summary>
    public sealed class YGH_KeVariantAllNeedlsInstead1x1Message : EvidenceMessage
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="YGH_KeVariantAllNeedlsInstead1x1Message"/> class.
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQuery">Selection range</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>YGH_KeVariantAllNeedlsInstead1x1</remarks>
        public YGH_KeVariantAllNeedlsInstead1x1Message(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantAllNeedlsInstead1x1, false)
        {
			// A null pin position is allowed and leaves only the selection as the back reference.
			if (pinPosition.HasValue)
			{
	            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik '1x1'!\nEs wurde die Variante für die Stricktechnik 'alle Nadeln' eingesetzt.";
            // The context is kept as a weak reference, so it may already be collected by the time
            // the message is read.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="YGH_KeVariantAllNeedlsInstead1x1Message"/> class.
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>YGH_KeVariantAllNeedlsInstead1x1</remarks>
        public YGH_KeVariantAllNeedlsInstead1x1Message(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantAllNeedlsInstead1x1, false)
        {
            // The non-nullable overload always records exactly one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik '1x1'!\nEs wurde die Variante für die Stricktechnik 'alle Nadeln' eingesetzt.";
            this.Context = new System.WeakReference<object>(context);
            // Selections are added in enumeration order with duplicates kept as given.
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="YGH_KeVariantAllNeedlsInstead1x1Message"/> class.
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPositions">Enumerable of hard pin position</param>
        /// <remarks>YGH_KeVariantAllNeedlsInstead1x1</remarks>
        public YGH_KeVariantAllNeedlsInstead1x1Message(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantAllNeedlsInstead1x1, false)
        {
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik '1x1'!\nEs wurde die Variante für die Stricktechnik 'alle Nadeln' eingesetzt.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
            // A null pin sequence leaves the pin list empty; the selection list above must not be
            // null.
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
