using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// This message gives detailed information about the occurrence of a not solvable collision between two yarn carriers.
    /// </summary>
    public sealed class COP_NotSolvableCollisionMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="YarnCarrier1">First involved yarn carrier</param>
        /// <param name="YarnCarrier2">Second involved yarn carrier</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQuery">Backreference selection query of involved yarn carrier</param>
        /// <param name="pinPosition">Backreference pin position of involved yarn carrier</param>
        public COP_NotSolvableCollisionMessage(string YarnCarrier1, string YarnCarrier2, object context, string selectionQuery, Position<uint>? pinPosition)
     : base(EvidenceMessageKind.COP,
            ProcessUnitCollisionPreventionMessageKind.COP_NotSolvableCollision, true)
        {
            // Same parameter keys as the collision check message, but the kind is
            // ProcessErrorMessage from collision prevention, which marks processing as aborted.
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            // Without a pin position, only the selection query links the message back to the
            // pattern.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Not solvable collision between yarn carriers {0} and {1}. Processing aborted!";
            // Weak reference so the message does not extend the lifetime of the view model that
            // supplied the context.
            Context = new WeakReference<object>(context);
            // Added even when null, since there is no check before it.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor overload for several backreference selection queries
        /// </summary>
        /// <param name="YarnCarrier1">First involved yarn carrier</param>
        /// <param name="YarnCarrier2">Second involved yarn carrier</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved yarn carrier</param>
        /// <param name="pinPosition">Backreference pin position of involved yarn carrier</param>
        public COP_NotSolvableCollisionMessage(string YarnCarrier1, string YarnCarrier2, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.COP,
           ProcessUnitCollisionPreventionMessageKind.COP_NotSolvableCollision, true)
        {
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            // This overload always records one pin; the kind element stays null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Not solvable collision between yarn carriers {0} and {1}. Processing aborted!";
            Context = new WeakReference<object>(context);
            // A null list throws; an empty list leaves the message without selection
            // back-references.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor overload for both several selection queries and several backreference pins
        /// </summary>
        /// <param name="YarnCarrier1">First involved yarn carrier</param>
        /// <param name="YarnCarrier2">Second involved yarn carrier</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved yarn carrier</param>
        /// <param name="pinPositions">Backreference pin positions of involved yarn carrier</param>
        public COP_NotSolvableCollisionMessage(string YarnCarrier1, string YarnCarrier2, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
             : base(EvidenceMessageKind.COP,
                    ProcessUnitCollisionPreventionMessageKind.COP_NotSolvableCollision, true)
        {
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            DevelopmentMessage = "Not solvable collision between yarn carriers {0} and {1}. Processing aborted!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Only the pin sequence may be null; the query list above must not be.
            if (pinPositions != null)
            {
                // Tuples keep their own Kind and nullable X, which the single-position overloads
                // never set.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing guarantees an empty pin list when no sequence is given, whatever the
                // base class put there.
                BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the first involved yarn carrier.
        /// </summary>
        public string YarnCarrier1 { get; private set; }

        /// <summary>
        /// Gets the second involved yarn carrier.
        /// </summary>
        public string YarnCarrier2 { get; private set; }
        #endregion
    }
}
