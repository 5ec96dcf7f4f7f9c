/*
 * Builds a binding-off evidence message of kind BIO_RangeToSmall that also keeps a context object
 * and one or more state selection queries. The three constructors differ only in how they take
 * pins and queries: one optional position with a single query, one required position with a query
 * sequence, or sequences of both that may be null.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class BIO_RangeToSmallMessage : EvidenceMessage
	{
		public BIO_RangeToSmallMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeToSmall, true)
		{
			// Without a position no pin is recorded, but the context and query are still stored.
			if (pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			DevelopmentMessage = "The area for binding off is to thin";

			// The passed object is wrapped in a new instance of the Context property's type.
			Context = new(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public BIO_RangeToSmallMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeToSmall, true)
		{
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			DevelopmentMessage = "The area for binding off is to thin";

			Context = new(context);
			// Each query is appended in the order the sequence yields it.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public BIO_RangeToSmallMessage(object context, IEnumerable<string>? selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Property)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeToSmall, true)
		{
			DevelopmentMessage = "The area for binding off is to thin";

			Context = new(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			if (pinPositions is not null)
			{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
				// A null pin sequence empties the pin list rather than leaving it unchanged.
				BackReferencePins.PinPositions.Clear();
			}
		}
	}
}
