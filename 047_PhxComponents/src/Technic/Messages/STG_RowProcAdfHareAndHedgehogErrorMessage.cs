/*
 * Builds the STG evidence message for a reverse-system yarn carrier run whose time is too short.
 * It sets the message kind, a fixed development text and a weakly held context, then records
 * back-references to state selections and pins. The three constructors differ only in how those
 * references are passed in.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcAdfHareAndHedgehogErrorMessage : EvidenceMessage {
		public STG_RowProcAdfHareAndHedgehogErrorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfHareAndHedgehogError, true) {
			// No pin is recorded when pinPosition is null. A pin at (5, 3) is stored as the tuple
			// (5, 3, null), which leaves the control data kind unset.
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "Time for reverse system related yarn carrier run is too short!";
			// The context is held through a WeakReference so the message does not keep it alive.
			// Readers must use TryGetTarget and cope with a target that has been collected.
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_RowProcAdfHareAndHedgehogErrorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfHareAndHedgehogError, true) {
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Time for reverse system related yarn carrier run is too short!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcAdfHareAndHedgehogErrorMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfHareAndHedgehogError, true) {
			DevelopmentMessage = "Time for reverse system related yarn carrier run is too short!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A null pin list clears the pin back-references instead of adding to them. Otherwise
			// each tuple is appended unchanged, keeping a null x or any control data kind it
			// carries.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
