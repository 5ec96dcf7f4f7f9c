/*
 * Builds an OYD evidence message for yarn carriers that stand too close together. The carriers are
 * passed in as a single string, stored as parameter {0} and as a property. The three constructors
 * differ only in how pins and selection queries are supplied. Each one holds the context weakly
 * and fills the inherited back-reference lists.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class OYD_TooManyYcAtSamePositionMessage : EvidenceMessage
	{
		public OYD_TooManyYcAtSamePositionMessage(string YarnCarriers, object context, string selectionQuery, Position<uint>? pinPosition)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_TooManyYcAtSamePosition, true)
		{
			// The whole carrier string becomes the one parameter for placeholder {0}. A null
			// YarnCarriers throws NullReferenceException at this call.
			AddParameter("YarnCarriers", YarnCarriers.ToString());
			this.YarnCarriers = YarnCarriers;
			// A null pinPosition means no pin is recorded, so only the selection query links back
			// to the state.
			if (pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.Value.X, pinPositionY: pinPosition.Value.Y, controlDataForPin: null));
			}
			DevelopmentMessage = "Die Fadenführer {0} stehen zu eng aufeinander. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
			// A weak reference, so this message never extends the lifetime of the context object.
			this.Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}


		public OYD_TooManyYcAtSamePositionMessage(string YarnCarriers, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_TooManyYcAtSamePosition, true)
		{
			AddParameter("YarnCarriers", YarnCarriers.ToString());
			this.YarnCarriers = YarnCarriers;
			// This overload always records one pin from a non-nullable position, with no control
			// data.
			BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.X, pinPositionY: pinPosition.Y, controlDataForPin: null));
			DevelopmentMessage = "Die Fadenführer {0} stehen zu eng aufeinander. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
			this.Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}


		public OYD_TooManyYcAtSamePositionMessage(string YarnCarriers, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
			: base(EvidenceMessageKind.OYD, ProcessUnitoptimizeYdMessageKind.OYD_TooManyYcAtSamePosition, true)
		{
			AddParameter("YarnCarriers", YarnCarriers.ToString());
			this.YarnCarriers = YarnCarriers;
			DevelopmentMessage = "Die Fadenführer {0} stehen zu eng aufeinander. Bitte die YD-Werte ändern oder die YD-Optimierung verwenden.";
			this.Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// A null sequence clears the inherited pin list rather than skipping it. Otherwise
			// each tuple is appended in order, keeping its nullable X and its control data kind.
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
		/// Set only during construction; it equals the text that was added as the YarnCarriers
		/// parameter.
		/// </summary>
		public string YarnCarriers { get; private set; }
	}
}
