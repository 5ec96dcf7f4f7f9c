/*
 * Reports that no module was found for a comb thread. The message carries only pins and a fixed
 * development text, with no parameters, context or selection queries, and passes false as the base
 * flag.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_KeNotInDbMessage : EvidenceMessage
    {
        /// <summary>
        /// Adds one pin with a known x and no ControlDataKind.
        /// </summary>
        public CTH_KeNotInDbMessage(Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.CTH, ProcessUnitCombThreadMessageKind.CTH_KeNotInDb, false)
        {

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"No module found for the comb thread!";
        }

        public CTH_KeNotInDbMessage(IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CTH, ProcessUnitCombThreadMessageKind.CTH_KeNotInDb, false)
        {

            // A null sequence clears the pins. Otherwise tuples are added in enumeration order.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = @"No module found for the comb thread!";
        }
    }
}
