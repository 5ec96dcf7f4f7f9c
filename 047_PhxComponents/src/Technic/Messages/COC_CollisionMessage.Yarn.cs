using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// This message gives detailed information about the occurrence of a collision between two yarn carriers.
    /// </summary>
    public sealed class COC_CollisionMessage : EvidenceMessage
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
        public COC_CollisionMessage(string YarnCarrier1, string YarnCarrier2, object context, string selectionQuery, Position<uint>? pinPosition)
     : base(EvidenceMessageKind.COC,
            ProcessUnitCollisionCheckMessageKind.COC_Collision, true)
        {
            // The parameter names match the {0} and {1} placeholders in the development message,
            // so renaming them breaks the formatted text. A null carrier throws here before
            // anything is stored.
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            // The pin is optional in this overload; with no position the message carries no pin
            // back-reference, only the selection query.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Unsolvable collision between yarn carriers {0} and {1}";
            // Held through a weak reference so the message does not keep the view model alive;
            // readers must handle a collected target.
            Context = new WeakReference<object>(context);
            // The query is added as given, so a null or duplicate query ends up in the list too.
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
        public COC_CollisionMessage(string YarnCarrier1, string YarnCarrier2, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.COC,
           ProcessUnitCollisionCheckMessageKind.COC_Collision, true)
        {
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            // Position<uint> is not nullable here, so this overload always adds exactly one pin,
            // with no control data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unsolvable collision between yarn carriers {0} and {1}";
            Context = new WeakReference<object>(context);
            // The list is enumerated once; a null list throws, an empty one leaves no selection
            // back-reference.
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
        public COC_CollisionMessage(string YarnCarrier1, string YarnCarrier2, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
             : base(EvidenceMessageKind.COC,
                    ProcessUnitCollisionCheckMessageKind.COC_Collision, true)
        {
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            DevelopmentMessage = "Unsolvable collision between yarn carriers {0} and {1}";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence is accepted here, unlike the query list, which is enumerated
            // unchecked above.
            if (pinPositions != null)
            {
                // Each tuple is added unchanged, including its nullable X and Kind, so duplicates
                // are kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing drops any pins the base constructor may have added, so a null sequence
                // means no pin back-reference at all.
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
