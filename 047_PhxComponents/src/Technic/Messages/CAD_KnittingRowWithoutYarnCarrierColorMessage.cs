/*
 * Builds a CAD evidence message for a knitting row that has no yarn carrier color. Three
 * constructors differ only in how pin positions and selection queries arrive. Each one passes the
 * same kind pair and flag to the EvidenceMessage base and sets the fixed development text. Each
 * also wraps the caller's context in a weak reference and fills the inherited BackReferencePins
 * and BackReferenceStateSelections collections. Pins are stored as (X, Y, Control) tuples, and a
 * single position always gets a null Control.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message kind to show a knitting row without yarn carrier color
    /// </summary>
    public sealed class CAD_KnittingRowWithoutYarnCarrierColorMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CAD_KnittingRowWithoutYarnCarrierColorMessage" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CAD_KnittingRowWithoutYarnCarrierColorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_KnittingRowWithoutYarnCarrierColor, true)
        {
            // A null pin position is allowed here; the message then carries the selection query
            // but no pin.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Missing yarn carrier color in knitting row";
            // The weak reference lets the context object be garbage collected while this message
            // is still alive, so readers must get it back with TryGetTarget and check the result.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CAD_KnittingRowWithoutYarnCarrierColorMessage" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CAD_KnittingRowWithoutYarnCarrierColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_KnittingRowWithoutYarnCarrierColor, true)
        {
            // Unlike the first constructor, this one takes a non-nullable position, so a pin is
            // always added before the queries.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Missing yarn carrier color in knitting row";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CAD_KnittingRowWithoutYarnCarrierColorMessage" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CAD_KnittingRowWithoutYarnCarrierColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_KnittingRowWithoutYarnCarrierColor, true)
        {
            this.DevelopmentMessage = "Missing yarn carrier color in knitting row";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence is tolerated: the pin list is emptied instead of filled, and the
            // queries above are still added.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
