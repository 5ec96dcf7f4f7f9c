using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// This message gives detailed information about the occurrence of an endless loop.
    /// </summary>
    public sealed class COP_InfiniteLoopDetectedMessage : EvidenceMessage
    {
        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="RowNumber">Involved row number</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQuery">Backreference selection query of involved row</param>
        /// <param name="pinPosition">Backreference pin position of involved row</param>
        public COP_InfiniteLoopDetectedMessage(int RowNumber, object context, string selectionQuery, Position<uint>? pinPosition)
     : base(EvidenceMessageKind.COP,
            ProcessUnitCollisionPreventionMessageKind.COP_InfiniteLoopDetected, true)
        {
            // The key "RowNumber" feeds placeholder {0} in the development message; the number is
            // formatted with the current culture.
            AddParameter("RowNumber", RowNumber.ToString());
            this.RowNumber = RowNumber;
            // Optional pin; when absent, only the row's selection query identifies the location.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The development text is German, unlike the yarn carrier collision messages.
            DevelopmentMessage = "Interner Fehler: Bearbeitung in Reihe {0} wegen einer Endlosschleife abgebrochen";
            // Weak reference to avoid keeping the view model alive through the message list.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor overload for several backreference selection queries
        /// </summary>
        /// <param name="RowNumber">Involved row number</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved row</param>
        /// <param name="pinPosition">Backreference pin position of involved row</param>
        public COP_InfiniteLoopDetectedMessage(int RowNumber, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.COP,
           ProcessUnitCollisionPreventionMessageKind.COP_InfiniteLoopDetected, true)
        {
            AddParameter("RowNumber", RowNumber.ToString());
            this.RowNumber = RowNumber;
            // Always exactly one pin with null X-kind data in this overload.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Interner Fehler: Bearbeitung in Reihe {0} wegen einer Endlosschleife abgebrochen";
            Context = new WeakReference<object>(context);
            // A null list throws; enumeration happens once, so a lazy sequence is evaluated here.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor overload for both several selection queries and several backreference pins
        /// </summary>
        /// <param name="RowNumber">Involved row number</param>
        /// <param name="context">View model instance providing the parameters</param>
        /// <param name="selectionQueryList">Backreference selection queries of involved row</param>
        /// <param name="pinPositions">Backreference pin positions of involved row</param>
        public COP_InfiniteLoopDetectedMessage(int RowNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
             : base(EvidenceMessageKind.COP,
                    ProcessUnitCollisionPreventionMessageKind.COP_InfiniteLoopDetected, true)
        {
            AddParameter("RowNumber", RowNumber.ToString());
            this.RowNumber = RowNumber;
            DevelopmentMessage = "Interner Fehler: Bearbeitung in Reihe {0} wegen einer Endlosschleife abgebrochen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence yields no pins instead of throwing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Ensures no stray pins remain when no sequence was supplied.
                BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the involved row number.
        /// </summary>
        public int RowNumber { get; private set; }

        #endregion
    }
}
