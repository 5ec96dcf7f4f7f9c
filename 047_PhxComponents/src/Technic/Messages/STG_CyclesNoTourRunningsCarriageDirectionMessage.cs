/*
 * Defines a sealed STG evidence message with a fixed development text and no parameters. Each of
 * the three constructors passes the same kind pair and true to the base. Each one keeps the
 * context only through a weak reference, then fills the pin and state-selection back-reference
 * lists. The constructors differ only in what they accept: a single query with an optional pin, a
 * list of queries with one required pin, or a list of queries with a sequence of pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_CyclesNoTourRunningsCarriageDirectionMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_CyclesNoTourRunningsCarriageDirectionMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsCarriageDirection), true)
		{
			// If the position is null, no pin is added, so the message points back only through
			// its selection query.
			if(pinPosition.HasValue)
			{
				// The third tuple element, the control data kind, stays null because a bare
				// position carries none.
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			this.DevelopmentMessage = "Beim Rapportende ist auf Grund der Schlittenrichtung kein Fadenführerrundlauf gegeben.";

			// A weak reference does not keep the context alive, so code reading Context later must
			// handle a target that has already been collected.
			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_CyclesNoTourRunningsCarriageDirectionMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsCarriageDirection), true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Beim Rapportende ist auf Grund der Schlittenrichtung kein Fadenführerrundlauf gegeben.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_CyclesNoTourRunningsCarriageDirectionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsCarriageDirection), true)
		{
			this.DevelopmentMessage = "Beim Rapportende ist auf Grund der Schlittenrichtung kein Fadenführerrundlauf gegeben.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence empties the pin list instead of adding to it. An empty sequence adds
			// nothing and clears nothing.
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
