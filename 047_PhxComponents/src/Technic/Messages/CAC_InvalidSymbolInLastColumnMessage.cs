using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;


namespace Phx.Components.Technic.Messages
{
	/// <summary>Represents message that the symbols are set to last column.</summary>
	public sealed class CAC_InvalidSymbolInLastColumnMessage : EvidenceMessage
	{
		/// <summary>Constructs the instance for a message about the symbols set to last column.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQuery">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolInLastColumnMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolInLastColumn, true)
		{
			// No pin is added when the position is null. The message still carries its context and
			// query.
			if (pinPosition.HasValue)
			{
				// A single position becomes a pin with a non-null column and a null data kind.
				BackReferencePins.PinPositions.Add((new uint?(pinPosition.Value.X), pinPosition.Value.Y, null));
			}
			DevelopmentMessage = "Invalid symbol found in the last column!";
			// The context is held only weakly, so it may already be gone when the message is read.
			Context = new WeakReference<object>(context);
			// One query only. Use the list overloads to attach several.
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>Constructs the instance for a message about the symbols set to last column.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolInLastColumnMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) : 
			base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolInLastColumn, true)
		{
			// This overload always adds one pin because its position cannot be null.
			BackReferencePins.PinPositions.Add((new uint?(pinPosition.X), pinPosition.Y, null));
			DevelopmentMessage = "Invalid symbol found in the last column!";
			Context = new WeakReference<object>(context);
			// Each query is appended in the order given.
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
		}

		/// <summary>Constructs the instance for a message about the symbols set to last column.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPositions">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidSymbolInLastColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? dataKind)>? pinPositions)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolInLastColumn, true)
		{
			DevelopmentMessage = "Invalid symbol found in the last column!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
			// A null sequence clears the pins, so the message ends with none. An empty one adds
			// none.
			if (pinPositions != null)
			{
				// Tuples are copied as given, including any data kind.
				pinPositions.ForEach(p => BackReferencePins.PinPositions.Add(p));
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
