/*
 * Defines a sealed STG evidence message with a fixed development text and no parameters. Unlike
 * the sibling message classes alongside it, every constructor passes false as the base's third
 * argument. Each constructor keeps the context through a weak reference and fills the pin and
 * state-selection back-reference lists. The overloads accept one query with an optional pin, a
 * query list with one pin, or a query list with a pin sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_NoSystemIsConfiguredToSplitMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_NoSystemIsConfiguredToSplitMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit), false)
		{
			// If the position is null, no pin is recorded.
			if(pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Split auf dem vorderen Nadelbett stricken.";

			// Weakly held, so the message outliving its context leaves Context with no target.
			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_NoSystemIsConfiguredToSplitMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit), false)
		{
			// A non-nullable position always contributes exactly one pin, with no control data
			// kind.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Split auf dem vorderen Nadelbett stricken.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_NoSystemIsConfiguredToSplitMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
					: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit), false)
		{
			this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Split auf dem vorderen Nadelbett stricken.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence clears the pin list; otherwise each tuple is appended in enumeration
			// order.
			if(pinPositions != null)
			{
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}

		#endregion
	}
}
