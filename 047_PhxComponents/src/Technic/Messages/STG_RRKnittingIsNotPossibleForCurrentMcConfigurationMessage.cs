namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    /// <summary>
    /// Warning raised during stroke generation; it carries no parameters, only a fixed developer
    /// text, a weakly held context and back references to the affected pins and state selections.
    /// </summary>
    public sealed class STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage : EvidenceMessage
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage"/> class.
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQuery">Selection range</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>STG_RRKnittingIsNotPossibleForCurrentMcConfiguration</remarks>
        public STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RRKnittingIsNotPossibleForCurrentMcConfiguration, false)
        {
			// A null pin position is allowed here and simply leaves the pin back references empty,
			// so the message then points only at the selection.
			if (pinPosition.HasValue)
			{
	            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}
            this.DevelopmentMessage = "Die aktuelle Maschinenkonfiguration kann im Umhängeversatz keine gegenüberliegenden Nadeln austreiben.\nDer Versatz der Technikreihe wurde angepasst.";
            // The context is held weakly, so the message does not keep the context object alive;
            // consumers must expect the target to be gone.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage"/> class.s
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>STG_RRKnittingIsNotPossibleForCurrentMcConfiguration</remarks>
        public STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RRKnittingIsNotPossibleForCurrentMcConfiguration, false)
        {
            // This overload takes a non-nullable position, so exactly one pin is always recorded.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Die aktuelle Maschinenkonfiguration kann im Umhängeversatz keine gegenüberliegenden Nadeln austreiben.\nDer Versatz der Technikreihe wurde angepasst.";
            this.Context = new System.WeakReference<object>(context);
            // Every query is copied in enumeration order; an empty sequence adds no selection, and
            // a null sequence is not guarded here.
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage"/> class.s
        /// </summary>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPositions">Enumerable of hard pin position</param>
        /// <remarks>STG_RRKnittingIsNotPossibleForCurrentMcConfiguration</remarks>
        public STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RRKnittingIsNotPossibleForCurrentMcConfiguration, false)
        {
            this.DevelopmentMessage = "Die aktuelle Maschinenkonfiguration kann im Umhängeversatz keine gegenüberliegenden Nadeln austreiben.\nDer Versatz der Technikreihe wurde angepasst.";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
            // Only the pin sequence is null-checked; the selection list above is enumerated before
            // this check runs.
            if (pinPositions != null)
            {
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
			else
			{
	            // With a null pin sequence the pin list is cleared rather than left as it was, so
	            // the message ends up without pin references.
	            this.BackReferencePins.PinPositions.Clear();
			}
        }
	}
}
