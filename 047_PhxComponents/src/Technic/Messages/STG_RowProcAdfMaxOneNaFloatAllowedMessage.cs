/*
 * Creates the STG evidence message reporting too many floats in a system-independent yarn carrier
 * run. Callers can pass a single query with an optional pin, a query list with one pin, or a query
 * list with pin tuples that carry a nullable x and a control data kind.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
	public sealed class STG_RowProcAdfMaxOneNaFloatAllowedMessage : EvidenceMessage {
		public STG_RowProcAdfMaxOneNaFloatAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfMaxOneNaFloatAllowed, true) {
			if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
			DevelopmentMessage = "Too many floats in system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>
		/// This overload requires a pin, so exactly one pin back-reference is added, with its
		/// control data kind set to null.
		/// </summary>
		public STG_RowProcAdfMaxOneNaFloatAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfMaxOneNaFloatAllowed, true) {
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Too many floats in system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			// Each query is appended in the order the list yields it. An empty list adds no
			// selection back-references.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_RowProcAdfMaxOneNaFloatAllowedMessage(
			object context,
			IEnumerable<string> selectionQueryList,
			IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions
		)
			: base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfMaxOneNaFloatAllowed, true) {
			DevelopmentMessage = "Too many floats in system independent yarn carrier run!";
			Context = new System.WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// When pinPositions is null, Clear empties the pin list rather than leaving it as it
			// was, so the message references no pin at all.
			if (pinPositions != null) {
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			} else {
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
