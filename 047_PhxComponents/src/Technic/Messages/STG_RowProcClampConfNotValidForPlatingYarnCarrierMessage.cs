/*
 * Builds the evidence message STG_RowProcClampConfNotValidForPlatingYarnCarrier, whose text says
 * that a double bow yarn carrier cannot be clamped by 16 or 12 clamping points. Unlike its sibling
 * messages it takes no context or selection query and passes false as the third base argument. It
 * records only pin back-references, taken either from one position or from a list of pin tuples.
 */
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

#pragma warning disable CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// EvidenceMessage: STG_RowProcClampConfNotValidForPlatingYarnCarrier
    /// </summary>
    public sealed class STG_RowProcClampConfNotValidForPlatingYarnCarrierMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcClampConfNotValidForPlatingYarnCarrier
        /// </summary>
        public STG_RowProcClampConfNotValidForPlatingYarnCarrierMessage
        (
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampConfNotValidForPlatingYarnCarrier,
                false
            )
        {
            // The Position is turned into a tuple with a null data kind, so this constructor
            // always records exactly one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Double bow yarn carrier cannot be clamped by 16 or 12 clamping points!";
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcClampConfNotValidForPlatingYarnCarrier
        /// </summary>
        public STG_RowProcClampConfNotValidForPlatingYarnCarrierMessage
        (
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampConfNotValidForPlatingYarnCarrier,
                false
            )
        {
            // A null list clears the pin back-references instead of adding to them, leaving the
            // message without a pin location.
            if (pinPositions != null)
            {
                // Each tuple is added unchanged, so a null X or a set data kind is kept as given.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            // The text is the same as in the single-pin constructor; both overloads yield the same
            // message apart from their pins.
            DevelopmentMessage = "Double bow yarn carrier cannot be clamped by 16 or 12 clamping points!";
        }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
