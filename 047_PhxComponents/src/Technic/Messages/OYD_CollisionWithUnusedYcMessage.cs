/*
 * Builds an OYD evidence message for a yarn carrier that collides with an unused carrier in a
 * clamp. The carrier name, row number and track number are stored both as string parameters and as
 * read-only properties. The three constructors differ only in how pins and selection queries
 * arrive. Each one holds the context weakly and fills the inherited back-reference lists, so the
 * message can point back to the pattern state that caused it.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class OYD_CollisionWithUnusedYcMessage : EvidenceMessage
	{
		public OYD_CollisionWithUnusedYcMessage(string YarnCarrier, int RowNumber, int TrackNumber, object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_CollisionWithUnusedYc, true)
		{
			// Parameters are added in the order carrier, row, track, which matches placeholders
			// {0}, {1} and {2} in the development text. A null YarnCarrier throws
			// NullReferenceException at this call, before any other state is set.
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			AddParameter("RowNumber", RowNumber.ToString());
			AddParameter("TrackNumber", TrackNumber.ToString());
			this.YarnCarrier = YarnCarrier;
			this.RowNumber = RowNumber;
			this.TrackNumber = TrackNumber;
			// With no pin position, the message keeps only its single selection query as a
			// back-reference.
			if (pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.Value.X, pinPositionY: pinPosition.Value.Y, controlDataForPin: null));
			}
			DevelopmentMessage = "Fadenführer {0} kollidiert in Technikreihe {1} mit unbenutztem Fadenführer in der Klemme auf Spur {2}!\nDen Fadenführer auf eine höhere Spur setzen und die Technikbearbeitung erneut starten.";
			// Stored weakly so that this message does not keep the context object alive.
			this.Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}


		public OYD_CollisionWithUnusedYcMessage(string YarnCarrier, int RowNumber, int TrackNumber, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_CollisionWithUnusedYc, true)
		{
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			AddParameter("RowNumber", RowNumber.ToString());
			AddParameter("TrackNumber", TrackNumber.ToString());
			this.YarnCarrier = YarnCarrier;
			this.RowNumber = RowNumber;
			this.TrackNumber = TrackNumber;
			// This overload always adds exactly one pin from a non-nullable position, with no
			// control data.
			BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.X, pinPositionY: pinPosition.Y, controlDataForPin: null));
			DevelopmentMessage = "Fadenführer {0} kollidiert in Technikreihe {1} mit unbenutztem Fadenführer in der Klemme auf Spur {2}!\nDen Fadenführer auf eine höhere Spur setzen und die Technikbearbeitung erneut starten.";
			this.Context = new WeakReference<object>(context);
			// Every query in the list is appended in enumeration order, after any queries the base
			// may already hold.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}


		public OYD_CollisionWithUnusedYcMessage(string YarnCarrier, int RowNumber, int TrackNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_CollisionWithUnusedYc, true)
		{
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			AddParameter("RowNumber", RowNumber.ToString());
			AddParameter("TrackNumber", TrackNumber.ToString());
			this.YarnCarrier = YarnCarrier;
			this.RowNumber = RowNumber;
			this.TrackNumber = TrackNumber;
			DevelopmentMessage = "Fadenführer {0} kollidiert in Technikreihe {1} mit unbenutztem Fadenführer in der Klemme auf Spur {2}!\nDen Fadenführer auf eine höhere Spur setzen und die Technikbearbeitung erneut starten.";
			this.Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A null pin sequence clears the inherited list. Otherwise each tuple is added in
			// sequence order, including its nullable X and its control data kind.
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}


		/// <summary>
		/// The private setters fix these three values at construction; they mirror the string
		/// parameters added above.
		/// </summary>
		public string YarnCarrier { get; private set; }
		public int RowNumber { get; private set; }
		public int TrackNumber { get; private set; }
	}
}
