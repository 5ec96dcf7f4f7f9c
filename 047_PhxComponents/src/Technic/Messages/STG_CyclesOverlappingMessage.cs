/*
 * Defines a sealed STG evidence message with a fixed development text and no parameters. All three
 * constructors hand the same kind pair and true to the base and keep the context through a weak
 * reference. Each then adds pin and selection-query back-references, varying only in whether they
 * take one query with an optional pin, many queries with one pin, or many queries with many pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_CyclesOverlappingMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_CyclesOverlappingMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesOverlapping), true)
		{
			// If the position is null, no pin is added, and only the selection query links the
			// message back to the pattern.
			if(pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			this.DevelopmentMessage = "Die Rapporte überlappen sich.";

			// Held weakly, so the message does not prevent the context from being garbage
			// collected.
			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_CyclesOverlappingMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesOverlapping), true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Die Rapporte überlappen sich.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		/// <summary>
		/// This overload sets no pin of its own and relies entirely on the supplied sequence.
		/// </summary>
		public STG_CyclesOverlappingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesOverlapping), true)
		{
			this.DevelopmentMessage = "Die Rapporte überlappen sich.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence clears the pin list, and a non-null one has each tuple added in
			// enumeration order.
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
