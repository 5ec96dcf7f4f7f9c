/*
 * Reports, as an STG evidence message, that a yarn carrier cannot be clamped with the current
 * carriage direction. The message carries a fixed development text, the originating context held
 * weakly, and back-references to state selections and pin positions. Callers choose a constructor
 * by what they have: one query with an optional pin, a query list with one pin, or a query list
 * with pin tuples.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcCannotClampGivenDirectionMessage : EvidenceMessage {
		public STG_RowProcCannotClampGivenDirectionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampGivenDirection, true) {
			// No pin is recorded when pinPosition is null.
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "Yarn carrier cannot be clamped with this carriage direction!";
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_RowProcCannotClampGivenDirectionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampGivenDirection, true) {
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Yarn carrier cannot be clamped with this carriage direction!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcCannotClampGivenDirectionMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampGivenDirection, true) {
			DevelopmentMessage = "Yarn carrier cannot be clamped with this carriage direction!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// If pinPositions is null, Clear is called, so the message ends up with no pin
			// back-references. Otherwise the tuples are appended exactly as supplied.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
