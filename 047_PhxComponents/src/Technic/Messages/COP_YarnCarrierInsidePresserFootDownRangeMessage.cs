using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// This message gives detailed information about a collision of the presser foot with an unswivelled yarn carrier.
    /// </summary>
    public sealed class COP_YarnCarrierInsidePresserFootDownRangeMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQuery">Backreference selection query of involved yarn carrier</param>
        /// <param name="pinPosition">Backreference pin position of involved yarn carrier</param>
        public COP_YarnCarrierInsidePresserFootDownRangeMessage(object context, string selectionQuery, Position<uint>? pinPosition)
     : base(EvidenceMessageKind.COP,
            ProcessUnitCollisionPreventionMessageKind.COP_YarnCarrierInsidePresserFootDownRange, true)
        {

            // This message has no format parameters; the development text contains no
            // placeholders, so only the back-references locate the carrier.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Der Einstreifer kollidiert mit einem ungeschwenkten Fadenführer";
            // Weak reference so the view model can be collected while the message lives.
            Context = new WeakReference<object>(context);
            // Added without a null check.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor overload for several backreference selection queries
        /// </summary>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved yarn carrier</param>
        /// <param name="pinPosition">Backreference pin position of involved yarn carrier</param>
        public COP_YarnCarrierInsidePresserFootDownRangeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.COP,
           ProcessUnitCollisionPreventionMessageKind.COP_YarnCarrierInsidePresserFootDownRange, true)
        {

            // Exactly one pin is always recorded here, with null kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Einstreifer kollidiert mit einem ungeschwenkten Fadenführer";
            Context = new WeakReference<object>(context);
            // Throws on a null list; an empty list gives no selection back-reference.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor overload for both several selection queries and several backreference pins
        /// </summary>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved yarn carrier</param>
        /// <param name="pinPositions">Backreference pin positions of involved yarn carrier</param>
        public COP_YarnCarrierInsidePresserFootDownRangeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
             : base(EvidenceMessageKind.COP,
                    ProcessUnitCollisionPreventionMessageKind.COP_YarnCarrierInsidePresserFootDownRange, true)
        {

            DevelopmentMessage = "Der Einstreifer kollidiert mit einem ungeschwenkten Fadenführer";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // The pin sequence may be null, the query list may not.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence results in an empty pin list.
                BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion
    }
}
