/*
 * Defines a sealed STG evidence message carrying one string parameter, RowColumn, that locates the
 * needle being reported. Each constructor registers RowColumn as a parameter and stores it as a
 * property. It then sets a development text with one placeholder, holds the context weakly, and
 * fills the pin and selection-query back-reference lists. Overloads taking a single optional pin,
 * one required pin, or a sequence of pins decide how many pin back-references the message carries.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_CyclesNotSameNeedleOccupancyMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_CyclesNotSameNeedleOccupancyMessage(string RowColumn, object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNotSameNeedleOccupancy), true)
		{
			// RowColumn must be non-null because ToString is called on it, so a null value throws
			// before any back-reference is recorded.
			base.AddParameter("RowColumn", RowColumn.ToString());
			this.RowColumn = RowColumn;
			// If the position is absent, no pin is recorded.
			if(pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			// The single placeholder {0} corresponds to the RowColumn parameter. The trailing
			// space is part of the stored text.
			this.DevelopmentMessage = "Beim Rapportende liegt an Nadel {0} nicht die selbe Nadelbelegung wie am Start des Rapportes vor. ";

			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_CyclesNotSameNeedleOccupancyMessage(string RowColumn, object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNotSameNeedleOccupancy), true)
		{
			base.AddParameter("RowColumn", RowColumn.ToString());
			this.RowColumn = RowColumn;
			// Exactly one pin is always added, with no control data kind.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Beim Rapportende liegt an Nadel {0} nicht die selbe Nadelbelegung wie am Start des Rapportes vor. ";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_CyclesNotSameNeedleOccupancyMessage(string RowColumn, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNotSameNeedleOccupancy), true)
		{
			base.AddParameter("RowColumn", RowColumn.ToString());
			this.RowColumn = RowColumn;

			this.DevelopmentMessage = "Beim Rapportende liegt an Nadel {0} nicht die selbe Nadelbelegung wie am Start des Rapportes vor. ";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence leaves the message with an emptied pin list, while each element of a
			// non-null sequence is added unchanged.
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

		#region Properties ...

		#region Property RowColumn
		/// <summary>
		/// Read-only from outside and set once per constructor, matching the RowColumn parameter
		/// value.
		/// </summary>
		public string RowColumn
		{
			get; private set;
		}
		#endregion

		#endregion
	}
}
