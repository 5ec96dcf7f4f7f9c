#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions in case of PRE_MultiPieceFabricCombModulDontSupport2Part.
    ///</summary>
    public sealed class PRE_MultiPieceFabricCombModulDontSupport2PartMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_MultiPieceFabricCombModulDontSupport2Part.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_MultiPieceFabricCombModulDontSupport2PartMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricCombModulDontSupport2Part, false)
        {
            // Exactly one pin is recorded, with no control kind. The message carries no parameters
            // and no context.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            // Fixed text with no placeholders, so nothing needs to be passed in for formatting.
            this.DevelopmentMessage = "Kamm-Modul unterstützt kein mehrteiliges Stricken.";
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_MultiPieceFabricCombModulDontSupport2Part.
        ///</summary>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_MultiPieceFabricCombModulDontSupport2PartMessage(IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricCombModulDontSupport2Part, false)
        {
            // A null sequence is accepted and leaves the pin list empty. Otherwise positions are
            // appended in order with their control kinds.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Kamm-Modul unterstützt kein mehrteiliges Stricken.";
        }
    }
}
