/*
 * Builds a KEC evidence message reporting that repeat ranges in design rows must not contain the
 * 'Transparent' symbol. Each constructor sets that text and wraps the context in a weak reference.
 * It also fills the selection-query and pin back-reference lists held by the base class.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class KEC_MissingSymbolInDesignRowWithRangeMarkMessage : EvidenceMessage
	{
		/// <summary>
		/// With a null pin this records only the one selection query.
		/// </summary>
		public KEC_MissingSymbolInDesignRowWithRangeMarkMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingSymbolInDesignRowWithRangeMark, true)
		{
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Wiederholbereiche in Designreihen dürfen nicht das Symbol ´Transparent´enthalten.";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>
		/// The one pin is always added, with X and Y copied from the position and StateKind null.
		/// </summary>
		public KEC_MissingSymbolInDesignRowWithRangeMarkMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingSymbolInDesignRowWithRangeMark, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Wiederholbereiche in Designreihen dürfen nicht das Symbol ´Transparent´enthalten.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// Pin tuples are taken as supplied, so a caller can attach a StateKind or leave X null;
		/// passing null for the whole sequence clears the pin list.
		/// </summary>
		public KEC_MissingSymbolInDesignRowWithRangeMarkMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? StateKind)> pinPositions)
			: base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingSymbolInDesignRowWithRangeMark, true)
		{
			DevelopmentMessage = "Wiederholbereiche in Designreihen dürfen nicht das Symbol ´Transparent´enthalten.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}
	}
}
