/*
 * Creates the STG evidence message saying a yarn carrier cannot be clamped because the rear needle
 * bed is racked. All three constructors call the base class with the same kind and flag. Each then
 * sets the development text, the weakly held context and the selection and pin back-references.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcCannotClampOnRackingMessage : EvidenceMessage {
		public STG_RowProcCannotClampOnRackingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampOnRacking, true) {
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "Yarn carrier can not be clamped due to racking of rear needle bed!";
			// Only a weak reference is stored, so the context may already be collected when the
			// message is shown. Consumers must check TryGetTarget before using it.
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_RowProcCannotClampOnRackingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampOnRacking, true) {
			// This overload cannot omit the pin. Position (7, 2) is stored as the tuple (7, 2,
			// null).
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Yarn carrier can not be clamped due to racking of rear needle bed!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcCannotClampOnRackingMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampOnRacking, true) {
			DevelopmentMessage = "Yarn carrier can not be clamped due to racking of rear needle bed!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A null pin list empties the pin back-references. A non-null list has every tuple
			// appended, keeping any control data kind it carries.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
