using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;


namespace Phx.Components.Technic.Messages
{
	/// <summary>Represents message that invalid symbols exist in the function column.</summary>
	public sealed class CAC_InvalidSymbolsInFunctionColumnMessage : EvidenceMessage
	{
		/// <summary>Constructs the instance for a message about the invalid symbols in the function column.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQuery">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInFunctionColumnMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn, true)
		{
			// A null position is allowed and results in no pin rather than a failure.
			if (pinPosition.HasValue)
			{
				// Column becomes a non-null X. The data kind is left null since a lone position
				// has none.
				BackReferencePins.PinPositions.Add((new uint?(pinPosition.Value.X), pinPosition.Value.Y, null));
			}
			DevelopmentMessage = "Invalid symbol found in the function column!";
			// A weak reference, so the message never extends the context's lifetime. Check the
			// target before use.
			Context = new WeakReference<object>(context);
			// A single query is stored for this overload.
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>Constructs the instance for a message about the invalid symbols in the function column.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn, true)
		{
			// One pin is always added; the non-nullable position leaves no empty case.
			BackReferencePins.PinPositions.Add((new uint?(pinPosition.X), pinPosition.Y, null));
			DevelopmentMessage = "Invalid symbol found in the function column!";
			Context = new WeakReference<object>(context);
			// Queries keep the order of the sequence.
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
		}

		/// <summary>Constructs the instance for a message about invalid symbols in the function column.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPositions">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolsInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? dataKind)>? pinPositions)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn, true)
		{
			DevelopmentMessage = "Invalid symbol found in the function column!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
			// A null sequence goes to Clear, so no pins remain afterwards. An empty sequence
			// simply adds nothing.
			if (pinPositions != null)
			{
				// Each tuple is stored as is, with its nullable column and data kind.
				pinPositions.ForEach(p => BackReferencePins.PinPositions.Add(p));
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
