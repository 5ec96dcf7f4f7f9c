/*
 * Builds the PRE_PlatingColorsWithSameYPI precondition message. It warns that plating colours use
 * the same YPI more than once, so their yarn carriers are not set down staggered. As with the
 * engaging-width warning, PlatingColors is the only parameter and property, and only pin
 * back-references are recorded, either from one required position or from a list.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions in case of PRE_PlatingColorsWithSameYPI.
    ///</summary>
    public sealed class PRE_PlatingColorsWithSameYPIMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_PlatingColorsWithSameYPI.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_PlatingColorsWithSameYPIMessage(string PlatingColors, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_PlatingColorsWithSameYPI, false)
        {
            // PlatingColors must be non-null, since ToString is called on it before the property
            // is set.
            AddParameter("PlatingColors", PlatingColors.ToString() );
            this.PlatingColors = PlatingColors;
            // A single pin at (4, 10) is stored as (4, 10, null), with no control kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Plattierfarbe(n) {0} verwenden mehrmals den gleichen YPI. Die Fadenführer werden nicht gestaffelt abgestellt, Nadeln können dabei beschädigt werden.";
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_PlatingColorsWithSameYPI.
        ///</summary>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_PlatingColorsWithSameYPIMessage(string PlatingColors, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_PlatingColorsWithSameYPI, false)
        {
            AddParameter("PlatingColors", PlatingColors.ToString() );
            this.PlatingColors = PlatingColors;
            // A null list clears PinPositions, so the warning is then not tied to any pin.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Plattierfarbe(n) {0} verwenden mehrmals den gleichen YPI. Die Fadenführer werden nicht gestaffelt abgestellt, Nadeln können dabei beschädigt werden.";
        }
        /// <summary>
        /// Only the constructors set this property, and it matches the registered parameter.
        /// </summary>
        public string PlatingColors { get; private set; }
    }
}
