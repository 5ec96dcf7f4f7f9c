using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;


namespace Phx.Components.Technic.Messages
{
	/// <summary>Represents a message that the left and right shape columns do not match.</summary>
	public sealed class CAC_InvalidShapeColorPairsMessage : EvidenceMessage
	{
		/// <summary>Constructs the instance for a message about lack of left and right shape columns.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQuery">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidShapeColorPairsMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidShapeColorPairs, true)
		{
			// A null position is accepted and gives a message with no pin.
			if (pinPosition.HasValue)
			{
				// The data kind stays null because a plain position carries none.
				BackReferencePins.PinPositions.Add((new uint?(pinPosition.Value.X), pinPosition.Value.Y, null));
			}
			DevelopmentMessage = "Left and right shape columns do not match!";
			// Held weakly, so the message does not keep the context alive. Readers must expect the
			// target to be collected.
			Context = new WeakReference<object>(context);
			// Exactly one selection query is recorded by this overload.
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		/// <summary>Constructs the instance for a message about lack of left and right shape columns.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPosition">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidShapeColorPairsMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidShapeColorPairs, true)
		{
			// The position is not nullable here, so this overload always adds exactly one pin.
			BackReferencePins.PinPositions.Add((new uint?(pinPosition.X), pinPosition.Y, null));
			DevelopmentMessage = "Left and right shape columns do not match!";
			Context = new WeakReference<object>(context);
			// Queries are appended in sequence order.
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
		}

		/// <summary>Constructs the instance for a message about lack of left and right shape columns.</summary>
		/// <param name="context">The context of the problem.</param>
		/// <param name="selectionQueryList">The property <see cref="BackReferenceStateSelections" /> initially has value from this parameter.</param>
		/// <param name="pinPositions">The property <see cref="BackReferencePins" /> gets it's initial value from this parameter.</param>
		public CAC_InvalidShapeColorPairsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, Phx.Components.Data.PatternData.State.ControlDataKind? dataKind)>? pinPositions)
			: base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidShapeColorPairs, true)
		{
			DevelopmentMessage = "Left and right shape columns do not match!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(s => BackReferenceStateSelections.SelectionQueries.Add(s));
			// Null pins leave the pin list empty through Clear, not just unchanged. Non-null
			// entries keep their own column and data kind.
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
