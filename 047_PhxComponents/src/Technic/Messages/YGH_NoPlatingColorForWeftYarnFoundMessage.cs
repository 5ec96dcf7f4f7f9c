/*
 * Builds the YGH_NoPlatingColorForWeftYarnFound evidence message for one yarn carrier, which is
 * stored as parameter "YarnCarrier" and as the YarnCarrier property. Every constructor also keeps
 * a weak reference to a caller context and records selection queries next to the pins. The three
 * constructors differ only in the shape of their input: one query with an optional pin, a query
 * list with one required pin, or a query list with a list of pin tuples.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class YGH_NoPlatingColorForWeftYarnFoundMessage : EvidenceMessage
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="YGH_NoPlatingColorForWeftYarnFoundMessage"/> class.
        /// </summary>
        /// <param name="YarnCarrier">Fadenführer</param>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQuery">Selection range</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>YGH_NoPlatingColorForWeftYarnFound</remarks>
        public YGH_NoPlatingColorForWeftYarnFoundMessage(string YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_NoPlatingColorForWeftYarnFound, false)
        {
			// YarnCarrier must be non-null, since ToString is called on it before any other field
			// is set.
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			this.YarnCarrier = YarnCarrier;
			// With a null pinPosition no pin is added, so the message points only at its selection
			// query.
			if (pinPosition.HasValue)
			{
	            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}
            this.DevelopmentMessage = "Für den Schussfaden {0} konnte kein geeigneter Fadenführer zum Ausstricken als Schussfaden gefunden werden. Der Fadenführer wurde mit Maschen in die Grundposition ausgestrickt.";
            // The WeakReference lets the context object be garbage-collected while the message
            // still exists, so readers must check that the target is still alive.
            this.Context = new System.WeakReference<object>(context);
            // The single query is added as given, and a null string is not filtered out here.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="YGH_NoPlatingColorForWeftYarnFoundMessage"/> class.s
        /// </summary>
        /// <param name="YarnCarrier">Fadenführer</param>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPosition">Hard pin position</param>
        /// <remarks>YGH_NoPlatingColorForWeftYarnFound</remarks>
        public YGH_NoPlatingColorForWeftYarnFoundMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_NoPlatingColorForWeftYarnFound, false)
        {
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			this.YarnCarrier = YarnCarrier;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Für den Schussfaden {0} konnte kein geeigneter Fadenführer zum Ausstricken als Schussfaden gefunden werden. Der Fadenführer wurde mit Maschen in die Grundposition ausgestrickt.";
            this.Context = new System.WeakReference<object>(context);
            // Each query is passed to SelectionQueries.Add in list order, and selectionQueryList
            // itself has no null check.
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="YGH_NoPlatingColorForWeftYarnFoundMessage"/> class.s
        /// </summary>
        /// <param name="YarnCarrier">Fadenführer</param>
        /// <param name="context">Context of the message</param>
        /// <param name="selectionQueryList">Enumerable of selection ranges</param>
        /// <param name="pinPositions">Enumerable of hard pin position</param>
        /// <remarks>YGH_NoPlatingColorForWeftYarnFound</remarks>
        public YGH_NoPlatingColorForWeftYarnFoundMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_NoPlatingColorForWeftYarnFound, false)
        {
			AddParameter("YarnCarrier", YarnCarrier.ToString());
			this.YarnCarrier = YarnCarrier;
            this.DevelopmentMessage = "Für den Schussfaden {0} konnte kein geeigneter Fadenführer zum Ausstricken als Schussfaden gefunden werden. Der Fadenführer wurde mit Maschen in die Grundposition ausgestrickt.";
            this.Context = new System.WeakReference<object>(context);
            // Queries are added before pins, and the null check that follows covers only
            // pinPositions.
            selectionQueryList.ForEach(s => this.BackReferenceStateSelections.SelectionQueries.Add(s));
            if (pinPositions != null)
            {
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
			else
			{
	            // A null pin list leaves the pin collection empty.
	            this.BackReferencePins.PinPositions.Clear();
			}
        }

        /// <summary>
        /// Set once by each constructor and read-only from outside the class.
        /// </summary>
        public string YarnCarrier { get; private set; }
	}
}
