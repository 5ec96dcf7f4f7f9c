/*
 * Defines a sealed STG evidence message with a fixed development text and no parameters. Every
 * constructor passes the same kind pair and true to the base, wraps the context in a weak
 * reference, and records back-references to pins and state selections. The overloads differ only
 * in input shape: a single query with an optional pin, a query list with one pin, or a query list
 * with a pin sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_NoCombinationOfCarriageDirectionAndSystemPossibleMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_NoCombinationOfCarriageDirectionAndSystemPossibleMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_NoCombinationOfCarriageDirectionAndSystemPossible), true)
		{
			// If the position is null, no pin is added.
			if(pinPosition.HasValue)
			{
				// Only the coordinates are copied into the tuple; the control data kind is null.
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			this.DevelopmentMessage = "Es kann keine gültige Kombination von Schlittenrichtung und System gefunden werden.";

			// A weak reference means the context may already be collected by the time the message
			// is shown.
			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_NoCombinationOfCarriageDirectionAndSystemPossibleMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_NoCombinationOfCarriageDirectionAndSystemPossible), true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Es kann keine gültige Kombination von Schlittenrichtung und System gefunden werden.";

			this.Context = new WeakReference<object>(context);

			// Each query is added in enumeration order after the single pin.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_NoCombinationOfCarriageDirectionAndSystemPossibleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_NoCombinationOfCarriageDirectionAndSystemPossible), true)
		{
			this.DevelopmentMessage = "Es kann keine gültige Kombination von Schlittenrichtung und System gefunden werden.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence clears the pin list, while a non-null sequence has every tuple added
			// as given.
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
