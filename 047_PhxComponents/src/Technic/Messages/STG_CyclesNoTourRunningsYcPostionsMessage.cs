/*
 * Defines a sealed STG evidence message that names a cycle and a carrier. Every constructor first
 * registers CycleName and YcName as message parameters and mirrors them in read-only properties.
 * It then sets the two-placeholder development text, holds the context weakly, and records
 * back-references to pins and state selections. The three overloads differ only in how queries and
 * pins are supplied: one query with an optional pin, many queries with one pin, or many queries
 * with many pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_CyclesNoTourRunningsYcPostionsMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_CyclesNoTourRunningsYcPostionsMessage(string CycleName, string YcName, object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsYcPostions), true)
		{
			// Both names must be non-null, because ToString is called on each before anything
			// else. A null name throws NullReferenceException and no message is built.
			base.AddParameter("CycleName", CycleName.ToString());
			base.AddParameter("YcName", YcName.ToString());
			// The raw strings are also kept as properties, so callers can read the values without
			// going through the parameter store.
			this.CycleName = CycleName;
			this.YcName = YcName;

			if(pinPosition.HasValue)
			{
				// The tuple takes X and Y from the position, with no control data kind attached.
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			// The two placeholders {0} and {1} match, in count and order, the CycleName and YcName
			// parameters added above.
			this.DevelopmentMessage = "Am Ende von Rapport '{0}' ist auf Grund der Abstellpositionen kein Rundlauf von Fadenführer {1} gegeben.";

			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_CyclesNoTourRunningsYcPostionsMessage(string CycleName, string YcName, object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsYcPostions), true)
		{
			base.AddParameter("CycleName", CycleName.ToString());
			base.AddParameter("YcName", YcName.ToString());
			this.CycleName = CycleName;
			this.YcName = YcName;

			// The position is not nullable here, so this overload always adds exactly one pin.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Am Ende von Rapport '{0}' ist auf Grund der Abstellpositionen kein Rundlauf von Fadenführer {1} gegeben.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_CyclesNoTourRunningsYcPostionsMessage(string CycleName, string YcName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsYcPostions), true)
		{
			base.AddParameter("CycleName", CycleName.ToString());
			base.AddParameter("YcName", YcName.ToString());
			this.CycleName = CycleName;
			this.YcName = YcName;

			this.DevelopmentMessage = "Am Ende von Rapport '{0}' ist auf Grund der Abstellpositionen kein Rundlauf von Fadenführer {1} gegeben.";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// Each tuple is added as given, including its control data kind. A null sequence
			// clears the pin list instead.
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

		#region Property CycleName
		/// <summary>
		/// Assigned only in the constructors. The private setter keeps it fixed once the message
		/// exists.
		/// </summary>
		public string CycleName
		{
			get; private set;
		}
		#endregion

		#region Property YcName
		public string YcName
		{
			get; private set;
		}
		#endregion

		#endregion
	}
}
