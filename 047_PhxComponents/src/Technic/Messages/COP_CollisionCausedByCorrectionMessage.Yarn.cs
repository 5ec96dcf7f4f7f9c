using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// This message gives detailed information about a needle collision caused by the correction value of a yarn carrier.
    /// </summary>
    public sealed class COP_CollisionCausedByCorrectionMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="YarnCarrier">Involved yarn carrier</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQuery">Backreference selection query of involved yarn carrier</param>
        /// <param name="pinPosition">Backreference pin position of involved yarn carrier</param>
        public COP_CollisionCausedByCorrectionMessage(string YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
     : base(EvidenceMessageKind.COP,
            ProcessUnitCollisionPreventionMessageKind.COP_CollisionCausedByCorrection, true)
        {
            // The single key "YarnCarrier" fills placeholder {0}; a null carrier throws on
            // ToString.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            
            // With no position the message carries no pin back-reference.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Der Korrekturwert von Fadenführer {0} führt zu einer Nadelkollision. Bearbeitung abgebrochen!";
            // Held weakly so the message does not pin the view model in memory.
            Context = new WeakReference<object>(context);
            // Not checked for null before being added.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor overload for several backreference selection queries
        /// </summary>
        /// <param name="YarnCarrier">Involved yarn carrier</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved yarn carrier</param>
        /// <param name="pinPosition">Backreference pin position of involved yarn carrier</param>
        public COP_CollisionCausedByCorrectionMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.COP,
           ProcessUnitCollisionPreventionMessageKind.COP_CollisionCausedByCorrection, true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // Non-nullable position, so one pin is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Korrekturwert von Fadenführer {0} führt zu einer Nadelkollision. Bearbeitung abgebrochen!";
            Context = new WeakReference<object>(context);
            // A null list throws; an empty one gives no selection back-reference.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor overload for both several selection queries and several backreference pins
        /// </summary>
        /// <param name="YarnCarrier">Involved yarn carrier</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved yarn carrier</param>
        /// <param name="pinPositions">Backreference pin positions of involved yarn carrier</param>
        public COP_CollisionCausedByCorrectionMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
             : base(EvidenceMessageKind.COP,
                    ProcessUnitCollisionPreventionMessageKind.COP_CollisionCausedByCorrection, true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Der Korrekturwert von Fadenführer {0} führt zu einer Nadelkollision. Bearbeitung abgebrochen!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Only the pin sequence is allowed to be null in this overload.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the pin list empty.
                BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the involved yarn carrier.
        /// </summary>
        public string YarnCarrier { get; private set; }
        #endregion
    }
}
