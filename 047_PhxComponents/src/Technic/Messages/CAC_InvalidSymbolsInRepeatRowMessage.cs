using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;


namespace Phx.Components.Technic.Messages
{
	/// <summary>Represents a message that invalid symbols exist in repeating row.</summary>
	public sealed class CAC_InvalidSymbolsInRepeatRowMessage : EvidenceMessage
	{
		/// <summary>Constructs the instance for a message about the invalid symbols in repeating row.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQuery">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInRepeatRowMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInRepeatRow, true)
		{
			// The pin is optional here: null adds none, but the query is still recorded.
			if (pinPosition.HasValue)
			{
				// Built with a non-null column and no data kind.
				BackReferencePins.PinPositions.Add((new uint?(pinPosition.Value.X), pinPosition.Value.Y, null));
			}
			DevelopmentMessage = "Invalid symbol found in repeating row!";
			// Kept weakly so the message does not hold the context in memory.
			Context = new WeakReference<object>(context);
			// Only this one query is attached.
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>Constructs the instance for a message about the invalid symbols in repeating row.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInRepeatRowMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInRepeatRow, true)
		{
			// This overload cannot produce a message without a pin.
			BackReferencePins.PinPositions.Add((new uint?(pinPosition.X), pinPosition.Y, null));
			DevelopmentMessage = "Invalid symbol found in repeating row!";
			Context = new WeakReference<object>(context);
			// Queries are added one by one in sequence order.
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
		}

		/// <summary>Constructs the instance for a message about the invalid symbols in repeating row.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPositions">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInRepeatRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? dataKind)>? pinPositions)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInRepeatRow, true)
		{
			DevelopmentMessage = "Invalid symbol found in repeating row!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
			// Null pins end with an empty pin list through Clear. Empty pins add nothing.
			if (pinPositions != null)
			{
				// Tuples keep whatever column and data kind the caller supplied.
				pinPositions.ForEach(p => BackReferencePins.PinPositions.Add(p));
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
