/*
 * Builds an evidence message saying that the length compensation may be defined only once in a
 * named k&w start module. The module name is stored both as a property and as a message parameter.
 * Both constructors set the same kind, parameter and text and differ only in pin input: one
 * position or a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

 public sealed class KWS_KwStartModuleLengthCompensationOnlyOnceMessage : EvidenceMessage
    {
        public KWS_KwStartModuleLengthCompensationOnlyOnceMessage(string ModuleName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartModuleLengthCompensationOnlyOnce)
        {
            // nameof yields the text "ModuleName" as the parameter key. Calling ToString on a null
            // name throws before the name or any pins are stored.
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            this.ModuleName = ModuleName;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The length compensation may only be defined once in the k&w start '{0}.";
        }

        public KWS_KwStartModuleLengthCompensationOnlyOnceMessage(string ModuleName, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartModuleLengthCompensationOnlyOnce)
        {
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            this.ModuleName = ModuleName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "The length compensation may only be defined once in the k&w start '{0}.";
        }

        /// <summary>
        /// Set only by the constructors, from the same value that is passed as the parameter.
        /// </summary>
        public string ModuleName { get; private set; }
    }
