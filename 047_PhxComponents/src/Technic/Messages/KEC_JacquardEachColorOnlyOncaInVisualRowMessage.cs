/*
 * Builds a KEC evidence message for a jacquard rule: per its text, within one pattern row a colour
 * may appear in only one technic row. The constructors differ only in the shape of their input.
 * Each sets the text, wraps the context in a weak reference, and records queries and pins as
 * back-references.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class KEC_JacquardEachColorOnlyOncaInVisualRowMessage : EvidenceMessage
	{
		/// <summary>
		/// Takes a single query; the pin is optional and omitted when null.
		/// </summary>
		public KEC_JacquardEachColorOnlyOncaInVisualRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow, true)
		{
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Pro Musterreihe darf eine Farbe nur in einer Technikreihe vorkommen.";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>
		/// Takes many queries and exactly one pin, whose StateKind is set to null.
		/// </summary>
		public KEC_JacquardEachColorOnlyOncaInVisualRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Pro Musterreihe darf eine Farbe nur in einer Technikreihe vorkommen.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// Takes many queries and a pin sequence whose tuples keep their own StateKind; a null
		/// sequence clears the pins.
		/// </summary>
		public KEC_JacquardEachColorOnlyOncaInVisualRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardEachColorOnlyOncaInVisualRow, true)
		{
			DevelopmentMessage = "Pro Musterreihe darf eine Farbe nur in einer Technikreihe vorkommen.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
