/*
 * Builds a CTH evidence message of kind CTH_NeedleBedCenter that records a yarn carrier and the
 * pin positions it refers back to. Both constructors pass the same kinds and flag to the base,
 * store the carrier as both a parameter and a property, fill BackReferencePins, and set the same
 * development text.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents an evidence message that indicates an issue with placing a 
    /// center mark on a needle bed.    
    /// </summary>
    public sealed class CTH_NeedleBedCenterMessage : EvidenceMessage
    {
        public CTH_NeedleBedCenterMessage(string YarnCarrier, Position<uint> pinPosition) : base(EvidenceMessageKind.CTH,
              ProcessUnitCombThreadMessageKind.CTH_NeedleBedCenter,
              true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            // X goes into the tuple's nullable slot and the control-data kind is left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "The marking for middle pattern cannot be applied to middle of needle bed";
        }

        public CTH_NeedleBedCenterMessage(string YarnCarrier, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.CTH,
              ProcessUnitCombThreadMessageKind.CTH_NeedleBedCenter,
              true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;

            // A null sequence clears the pin list instead of adding, while a non-null one appends
            // its items in order.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "The marking for middle pattern cannot be applied to middle of needle bed";

        }


        /// <summary>
        /// Set only by the constructors and mirrored in the "YarnCarrier" parameter.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }

}
