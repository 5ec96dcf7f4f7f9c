/*
 * Builds the STG evidence message for an invalid needle action in a system-independent yarn
 * carrier run. Every constructor passes the same kind and flag to the base class, sets one fixed
 * development text and wraps the context in a WeakReference. It then fills the selection-query and
 * pin back-reference lists.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcAdfOnlyNaFloatAllowedMessage : EvidenceMessage {
		public STG_RowProcAdfOnlyNaFloatAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfOnlyNaFloatAllowed, true) {
			// A nullable pin lets callers report this error without a pin position. The tuple's
			// control data kind slot is set to null here.
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "Invalid needle action in system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_RowProcAdfOnlyNaFloatAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfOnlyNaFloatAllowed, true) {
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Invalid needle action in system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			// Queries are added through the ForEach extension, using the collection's Add method
			// group, in the order the list yields them.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcAdfOnlyNaFloatAllowedMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfOnlyNaFloatAllowed, true) {
			DevelopmentMessage = "Invalid needle action in system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// In these tuples x may be null and the control data kind may be set. A null argument
			// clears the pin list instead.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
