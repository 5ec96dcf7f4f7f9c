/*
 * Builds an evidence message saying that the length compensation must be defined in the first rows
 * of a named k&w start module. The name is kept as a property and as a message parameter. The two
 * constructors differ only in pin input: one position or a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

  public sealed class KWS_KwStartModuleStartsNotWithLengthCompensationMessage : EvidenceMessage
    {
        public KWS_KwStartModuleStartsNotWithLengthCompensationMessage(string ModuleName, Position<uint> pinPosition)
            :base(EvidenceMessageKind.KWS , KwStartMessageKind.KWS_KwStartModuleStartsNotWithLengthCompensation)
        {
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            this.ModuleName = ModuleName;
            // The position becomes a single pin with a null control data kind; for example, (4, 9)
            // gives (4, 9, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The length compensation must be defined in the k&w start '{0}' in the first rows.";
        }

        public KWS_KwStartModuleStartsNotWithLengthCompensationMessage(string ModuleName, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartModuleStartsNotWithLengthCompensation)
        {
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            this.ModuleName = ModuleName;           
            if (pinPositions != null)
            {
                // A null sequence clears the pin list instead, and the name parameter set above is
                // kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "The length compensation must be defined in the k&w start '{0}' in the first rows.";
        }

        public string ModuleName { get; private set; }
    }
