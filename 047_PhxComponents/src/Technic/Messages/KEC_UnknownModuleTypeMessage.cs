/*
 * Creates the KEC evidence message for a module of unknown type, for which no check could be run.
 * It takes only pins, with no context or queries, and it is the only message here that passes
 * false rather than true as the base's third argument.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_UnknownModuleTypeMessage : Infrastructure.EvidenceMessage
    {
        public KEC_UnknownModuleTypeMessage(Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_UnknownModuleType, false)
        {
            // Copies X and Y with default control data, so X 7, Y 3 gives (7, 3, default).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Unbekannter Modultyp: es konnte keine Überprüfung stattfinden";
        }

        public KEC_UnknownModuleTypeMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_UnknownModuleType, false)
        {
            if (pinPositions is not null)
            {
                // Adds each tuple as given.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence clears the pin list instead of throwing.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Unbekannter Modultyp: es konnte keine Überprüfung stattfinden";
        }
    }
}
