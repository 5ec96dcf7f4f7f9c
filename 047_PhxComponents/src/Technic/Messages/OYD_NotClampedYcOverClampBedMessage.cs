/*
 * Builds an OYD evidence message for a yarn carrier that sits in the clamping bed without being
 * clamped. The carrier name is stored once as a string parameter and once as a property. The three
 * constructors differ only in how pins and selection queries arrive. Each one holds the context
 * through a weak reference and fills the inherited pin and selection-query lists.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class OYD_NotClampedYcOverClampBedMessage : EvidenceMessage
	{
		public OYD_NotClampedYcOverClampBedMessage(string YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_NotClampedYcOverClampBed, true)
		{

			// Fills the {0} placeholder in the development text. A null YarnCarrier throws
			// NullReferenceException here, before anything else is recorded.
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			this.YarnCarrier = YarnCarrier;
			// A null pinPosition adds no pin, leaving only the selection query as the
			// back-reference.
			if (pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.Value.X, pinPositionY: pinPosition.Value.Y, controlDataForPin: null));
			}
			DevelopmentMessage = "Yarn carrier {0} is positioned within the clamping bed without being clamped!";
			// A weak reference, so a discarded context can be collected even while this message is
			// still held.
			this.Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}


		public OYD_NotClampedYcOverClampBedMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_NotClampedYcOverClampBed, true)
		{
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			this.YarnCarrier = YarnCarrier;
			// Because the position is not nullable, this overload always adds one pin with no
			// control data.
			BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.X, pinPositionY: pinPosition.Y, controlDataForPin: null));
			DevelopmentMessage = "Yarn carrier {0} is positioned within the clamping bed without being clamped!";
			this.Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}


		public OYD_NotClampedYcOverClampBedMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_NotClampedYcOverClampBed, true)
		{
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			this.YarnCarrier = YarnCarrier;
			DevelopmentMessage = "Yarn carrier {0} is positioned within the clamping bed without being clamped!";
			this.Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A null sequence clears the inherited pin list. A non-null one is copied tuple by
			// tuple with control data kept, and an empty one adds nothing.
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
		/// Set only by the constructors; it holds the same carrier text that was passed to
		/// AddParameter.
		/// </summary>
		public string YarnCarrier { get; private set; }
	}
}
