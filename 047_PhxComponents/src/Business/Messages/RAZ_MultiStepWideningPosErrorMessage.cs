/*
 * Builds a RAZ multi-step widening position error evidence message, either from one pin position
 * or from a sequence of positions, attaching them as back references along with a fixed
 * development text.
 */
using System.Collections.Generic;

using Phx.Components.Business.Messages;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable
namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_MultiStepWideningPosErrorMessage : EvidenceMessage
    {
        public RAZ_MultiStepWideningPosErrorMessage( Data.Position<uint> pinPosition ) :
            base( EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepWideningPosError, false )
        {
            // Stores X and Y as the first two tuple elements, with null control data.
            BackReferencePins.PinPositions.Add( (pinPosition.X, pinPosition.Y, null) );
            DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
        }

        public RAZ_MultiStepWideningPosErrorMessage( IEnumerable<(uint? Sheet, uint Pin, ControlDataKind? ControlData)>? pinPositions) :
            base( EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepWideningPosError, false )
        {
            if( pinPositions is not null ) {
                // Copies every entry in enumeration order; duplicates are kept.
                pinPositions.ForEach( a => BackReferencePins.PinPositions.Add( a ) );
            }
            else {
                // Null input empties the back-reference list instead of throwing.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
        }
    }
}
