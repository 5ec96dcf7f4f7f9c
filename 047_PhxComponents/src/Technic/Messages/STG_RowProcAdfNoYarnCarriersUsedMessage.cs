/*
 * Produces the STG evidence message stating that no yarn carrier is defined for a
 * system-independent yarn carrier run. Each constructor sets the same kind and development text
 * and stores the context weakly. It then records which state selections and pin positions the
 * message points back to.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcAdfNoYarnCarriersUsedMessage : EvidenceMessage {
		public STG_RowProcAdfNoYarnCarriersUsedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfNoYarnCarriersUsed, true) {
			// Only a pin that is present is recorded. For example, Position (12, 0) is added as
			// the tuple (12, 0, null).
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "No yarn carrier defined for system independent yarn carrier run!";
			// The weak reference lets the context be garbage-collected while the message still
			// exists.
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_RowProcAdfNoYarnCarriersUsedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfNoYarnCarriersUsed, true) {
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "No yarn carrier defined for system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcAdfNoYarnCarriersUsedMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfNoYarnCarriersUsed, true) {
			DevelopmentMessage = "No yarn carrier defined for system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A non-null sequence has its tuples copied one by one, in order. A null argument
			// takes the else branch and clears the pin back-references.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
