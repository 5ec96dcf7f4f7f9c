/*
 * Builds the PRE_PlatingColorsWithSameEngagingWidth precondition message. It warns that plating
 * colours use Q/YPI entries with equal engaging positions, so their yarn carriers are not set down
 * staggered. Both constructors register PlatingColors as the only parameter, keep it in a property
 * and add pin back-references; no context or selection query is stored.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions in case of PRE_PlatingColorsWithSameEngagingWidth.
    ///</summary>
    public sealed class PRE_PlatingColorsWithSameEngagingWidthMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_PlatingColorsWithSameEngagingWidth.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_PlatingColorsWithSameEngagingWidthMessage(string PlatingColors, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_PlatingColorsWithSameEngagingWidth, false)
        {
            // PlatingColors arrives as a single string and must be non-null, because ToString on a
            // null reference throws.
            AddParameter("PlatingColors", PlatingColors.ToString() );
            this.PlatingColors = PlatingColors;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            // The text's only placeholder {0} corresponds to PlatingColors, the only registered
            // parameter.
            this.DevelopmentMessage = "Plattierfarbe(n) {0} verwenden Q/YPI-Einträge mit gleichen Einlegepositionen. Fadenführer werden daher nicht gestaffelt abgestellt. Beschädigung von Fadenführern und Nadeln möglich.";
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_PlatingColorsWithSameEngagingWidth.
        ///</summary>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_PlatingColorsWithSameEngagingWidthMessage(string PlatingColors, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_PlatingColorsWithSameEngagingWidth, false)
        {
            AddParameter("PlatingColors", PlatingColors.ToString() );
            this.PlatingColors = PlatingColors;
            // Given a list, each tuple is copied in order. Given null, PinPositions is cleared and
            // the warning carries no pin reference.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Plattierfarbe(n) {0} verwenden Q/YPI-Einträge mit gleichen Einlegepositionen. Fadenführer werden daher nicht gestaffelt abgestellt. Beschädigung von Fadenführern und Nadeln möglich.";
        }
        /// <summary>
        /// Holds the same string that was registered as the "PlatingColors" parameter.
        /// </summary>
        public string PlatingColors { get; private set; }
    }
}
