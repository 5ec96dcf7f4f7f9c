/*
 * Builds a KEC evidence message reporting invalid repeat ranges, with the base receiving true as
 * its third argument. All three constructors store the same development text and keep the context
 * weakly. They then add selection queries and pins to the base's back-reference lists.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class KEC_InvalidNeedleRangeMarksFoundMessage : EvidenceMessage
	{
		public KEC_InvalidNeedleRangeMarksFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleRangeMarksFound, true)
		{
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Ungültige Wiederholbereiche gefunden.";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>
		/// Here the pin is not optional: one pin is always added before the queries are copied.
		/// </summary>
		public KEC_InvalidNeedleRangeMarksFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleRangeMarksFound, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Ungültige Wiederholbereiche gefunden.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// Pin tuples may carry their own nullable X and StateKind, unlike the other two
		/// constructors, which always set StateKind to null.
		/// </summary>
		public KEC_InvalidNeedleRangeMarksFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleRangeMarksFound, true)
		{
			DevelopmentMessage = "Ungültige Wiederholbereiche gefunden.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// Null pins clear the list rather than being enumerated.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
