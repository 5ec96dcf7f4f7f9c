/*
 * Builds a KEC evidence message saying repeat ranges must be entered column by column. The three
 * constructors record the same text and a weakly held context. The first takes one selection query
 * and an optional pin, the second a query sequence and a required pin, and the third a query
 * sequence and ready-made pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class KEC_InvalidNeedleRangeMarkOrientationMessage : EvidenceMessage
	{
		public KEC_InvalidNeedleRangeMarkOrientationMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleRangeMarkOrientation, true)
		{
			// Only a present position becomes a pin; its StateKind is left null.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Wiederholbereiche müssen spaltenweise eingetragen sein.";
			// A weak reference lets the context be collected even while this message is still
			// held.
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public KEC_InvalidNeedleRangeMarkOrientationMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleRangeMarkOrientation, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Wiederholbereiche müssen spaltenweise eingetragen sein.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public KEC_InvalidNeedleRangeMarkOrientationMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleRangeMarkOrientation, true)
		{
			DevelopmentMessage = "Wiederholbereiche müssen spaltenweise eingetragen sein.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// When the pins are null the list is cleared, so only the selection queries remain as
			// back-references.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
