/*
 * Builds a KEC evidence message saying only one repeat symbol is allowed. The constructors share
 * one pattern: they call the base with the kind pair and true, set the development text and hold
 * the context through a weak reference. They then add selection queries and pins as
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
	public sealed class KEC_OnlyOneRepetitionSymbolAllowedMessage : EvidenceMessage
	{
		public KEC_OnlyOneRepetitionSymbolAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed, true)
		{
			// Pins are added only for a non-null position.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Es ist nur ein Wiederholsymbol erlaubt";
			// Storing a weak reference means the context may already be collected when the message
			// is later read.
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public KEC_OnlyOneRepetitionSymbolAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Es ist nur ein Wiederholsymbol erlaubt";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// Example: pins [(null, 3, null), (2, 5, null)] are added as those two tuples; pins of
		/// null leave the list cleared.
		/// </summary>
		public KEC_OnlyOneRepetitionSymbolAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OnlyOneRepetitionSymbolAllowed, true)
		{
			DevelopmentMessage = "Es ist nur ein Wiederholsymbol erlaubt";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
