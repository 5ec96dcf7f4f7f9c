/*
 * Reports a comb thread blocked by a yarn carrier, storing the carrier name as the YarnCarrier
 * parameter and as a property. Neither overload sets a context or selection queries. They differ
 * only in taking one pin or a pin sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_NoYcNearCombThreadMessage : EvidenceMessage
    {
        public CTH_NoYcNearCombThreadMessage(String YarnCarrier, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.CTH, ProcessUnitCombThreadMessageKind.CTH_NoYcNearCombThread, true)
        {
            // A null name throws NullReferenceException from ToString before any state is set.
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.YarnCarrier = YarnCarrier;

            // Exactly one pin is added, with no ControlDataKind.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"The knitting element for comb thread cannot be applied. The comb thread is blocked by yarncarrier {0}";
        }

        public CTH_NoYcNearCombThreadMessage(String YarnCarrier, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CTH, ProcessUnitCombThreadMessageKind.CTH_NoYcNearCombThread, true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.YarnCarrier = YarnCarrier;

            // A null sequence empties the pin list. Otherwise each tuple is added as given.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = @"The knitting element for comb thread cannot be applied. The comb thread is blocked by yarncarrier {0}";
        }

        /// <summary>
        /// Set only by the constructors; its text matches the YarnCarrier parameter.
        /// </summary>
        public String YarnCarrier {get; private set;}
    }
}
