/*
 * Builds the STG evidence message for a yarn carrier that cannot be taken from the clamp because
 * the rear needle bed is racked. The constructors share the base kind and development text. They
 * differ only in how back-references are given: a single query with an optional pin, a query list
 * with one required pin, or a query list with pin tuples.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcCannotGetYarnCarrierOnRackingMessage : EvidenceMessage {
		public STG_RowProcCannotGetYarnCarrierOnRackingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotGetYarnCarrierOnRacking, true) {
			// If the pin is absent, nothing is added. If it is present, X and Y are copied and the
			// control data kind is left null.
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "Yarn carrier can not be taken from the clamp due to racking of rear needle bed!";
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_RowProcCannotGetYarnCarrierOnRackingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotGetYarnCarrierOnRacking, true) {
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Yarn carrier can not be taken from the clamp due to racking of rear needle bed!";
			Context = new System.WeakReference<object>(context);
			// Each query from the list is added in the order the list yields it.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcCannotGetYarnCarrierOnRackingMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotGetYarnCarrierOnRacking, true) {
			DevelopmentMessage = "Yarn carrier can not be taken from the clamp due to racking of rear needle bed!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// With a null argument, the pin list is cleared instead of extended.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
