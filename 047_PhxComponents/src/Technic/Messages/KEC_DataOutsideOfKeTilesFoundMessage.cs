/*
 * Builds a KEC evidence message for data found outside the tiles, whose text says such data is not
 * evaluated. Each of the three constructors sets the same development text and holds the context
 * only through a weak reference. Each also records selection queries and pin coordinates as
 * back-references; the constructors differ only in how the pins arrive.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	/// <summary>
	/// Unlike every other message class in this document, it passes false as the base constructor's
	/// third argument.
	/// </summary>
	public sealed class KEC_DataOutsideOfKeTilesFoundMessage : EvidenceMessage
	{
		/// <summary>
		/// A null pin position adds no pin.
		/// </summary>
		public KEC_DataOutsideOfKeTilesFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DataOutsideOfKeTilesFound, false)
		{
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Es wurden Daten außerhalb der Kacheln gefunden. Diese fließen nicht in eine Auswertung mit ein!";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public KEC_DataOutsideOfKeTilesFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DataOutsideOfKeTilesFound, false)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Es wurden Daten außerhalb der Kacheln gefunden. Diese fließen nicht in eine Auswertung mit ein!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// A null pin sequence clears the pin list; otherwise each tuple is added as given, its
		/// StateKind included.
		/// </summary>
		public KEC_DataOutsideOfKeTilesFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DataOutsideOfKeTilesFound, false)
		{
			DevelopmentMessage = "Es wurden Daten außerhalb der Kacheln gefunden. Diese fließen nicht in eine Auswertung mit ein!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
