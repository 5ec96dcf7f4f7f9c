using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;


namespace Phx.Components.Technic.Messages
{
	/// <summary>Represents a message that invalid symbols exist in searching row.</summary>
	public sealed class CAC_InvalidSymbolsInSearchRowMessage : EvidenceMessage
	{
		/// <summary>Constructs the instance for a message about the invalid symbols in searching row.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQuery">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInSearchRowMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInSearchRow, true)
		{
			// No pin for a null position; the message is still built with context and query.
			if (pinPosition.HasValue)
			{
				// The column is wrapped as a non-null X, with data kind left null.
				BackReferencePins.PinPositions.Add((new uint?(pinPosition.Value.X), pinPosition.Value.Y, null));
			}
			DevelopmentMessage = "Invalid symbol found in searching row!";
			// A weak reference lets the context be collected while the message is alive.
			Context = new WeakReference<object>(context);
			// A single query is recorded.
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>Constructs the instance for a message about the invalid symbols in searching row.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInSearchRow, true)
		{
			// Always exactly one pin, since the position is not nullable.
			BackReferencePins.PinPositions.Add((new uint?(pinPosition.X), pinPosition.Y, null));
			DevelopmentMessage = "Invalid symbol found in searching row!";
			Context = new WeakReference<object>(context);
			// Queries keep the order in which the sequence yields them.
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
		}

		/// <summary>Constructs the instance for a message about the symbols set to searching row.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPositions">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? dataKind)>? pinPositions)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInSearchRow, true)
		{
			DevelopmentMessage = "Invalid symbol found in searching row!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
			// A null sequence empties the pin list. An empty sequence leaves it as it was.
			if (pinPositions != null)
			{
				pinPositions.ForEach(p => BackReferencePins.PinPositions.Add(p));
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
