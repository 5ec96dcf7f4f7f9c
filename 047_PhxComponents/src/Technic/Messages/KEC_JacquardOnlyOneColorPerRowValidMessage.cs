/*
 * Builds a KEC evidence message for the rule that only one colour is allowed per row. The three
 * constructors produce the same message kind and text. They differ only in how selection queries
 * and pin coordinates are supplied, and the context is stored weakly so the message does not keep
 * it alive.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class KEC_JacquardOnlyOneColorPerRowValidMessage : EvidenceMessage
	{
		public KEC_JacquardOnlyOneColorPerRowValidMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid, true)
		{
			// Position is a nullable value, so its coordinates are read through Value after the
			// null check.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Pro Reihe ist nur eine Farbe zulässig.";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public KEC_JacquardOnlyOneColorPerRowValidMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Pro Reihe ist nur eine Farbe zulässig.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// Accepts pins with a null X or an explicit StateKind, which the Position-based
		/// constructors cannot express.
		/// </summary>
		public KEC_JacquardOnlyOneColorPerRowValidMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_JacquardOnlyOneColorPerRowValid, true)
		{
			DevelopmentMessage = "Pro Reihe ist nur eine Farbe zulässig.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// Null clears the pin list instead of adding to it.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
