/*
 * Builds an error evidence message saying that vertically neighbouring repetition units in a
 * start/end-range repetition have repeat ranges of different widths. The three constructors differ
 * only in how selection queries and pin positions arrive. Each one fixes the same kinds and
 * development text, holds the context weakly, and fills the back-reference selections and pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
	public sealed class PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplexMessage: EvidenceMessage
	{
		public PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplexMessage(object context, string selectionQuery, Position<uint>? pinPosition)
			: base(
				(EvidenceMessageKind)335872,
				PatternElementRepetitionMessageKind.PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplex,
				isError: true )
		{
			// The pin is optional here, so a null position leaves the pin list untouched.
			if( pinPosition.HasValue )
			{
				// The third tuple element is left at its default, so no control data kind is
				// attached to the pin.
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
			}
			DevelopmentMessage = "In Repetition modul with start/end range: vertical repetition units neighbours has different width of repeatrange!";
			// A weak reference lets the context be collected even while this message is still
			// alive.
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(
				(EvidenceMessageKind)335872,
				PatternElementRepetitionMessageKind.PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplex,
				isError: true )
		{
			// Unlike the first constructor, this position is not nullable, so exactly one pin is
			// always added.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
			DevelopmentMessage = "In Repetition modul with start/end range: vertical repetition units neighbours has different width of repeatrange!";
			Context = new WeakReference<object>(context);
			// Queries are appended in enumeration order, so duplicates are kept.
			selectionQueryList.ForEach( BackReferenceStateSelections.SelectionQueries.Add );
		}

		public PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
			: base(
				(EvidenceMessageKind)335872,
				PatternElementRepetitionMessageKind.PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplex,
				isError: true )
		{
			DevelopmentMessage = "In Repetition modul with start/end range: vertical repetition units neighbours has different width of repeatrange!";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach( BackReferenceStateSelections.SelectionQueries.Add );
			// A null pin sequence empties the pin list instead of adding to it.
			if( pinPositions!=null )
			{
				// Tuples are added as given, so an entry whose first value is null keeps it.
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a) );
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
