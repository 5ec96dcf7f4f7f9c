/*
 * Builds a KEC evidence message stating that only definition colours are allowed. Every
 * constructor passes the same kind pair and true to the base. It then fills the development text,
 * a weakly referenced context, the selection-query back-references and the pin back-references.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class KEC_JacquardInvalidColorMessage : EvidenceMessage
	{
		/// <summary>
		/// Example: a pin position of X = 4, Y = 7 becomes the tuple (4, 7, null); a null position
		/// adds nothing.
		/// </summary>
		public KEC_JacquardInvalidColorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardInvalidColor, true)
		{
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Es sind nur Definitionsfarben zulässig.";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>
		/// Same as the first constructor but with a query sequence and a pin that is always
		/// present.
		/// </summary>
		public KEC_JacquardInvalidColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardInvalidColor, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Es sind nur Definitionsfarben zulässig.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public KEC_JacquardInvalidColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardInvalidColor, true)
		{
			DevelopmentMessage = "Es sind nur Definitionsfarben zulässig.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A non-null sequence is copied tuple by tuple; null instead clears the pin list.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
