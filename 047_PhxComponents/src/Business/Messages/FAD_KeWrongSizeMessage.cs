/*
 * Builds an FAD evidence message saying a module must be 1x1. The module name is kept both as a
 * named parameter for the message text and as a property. The pin positions point back to where
 * the problem sits. The two constructors fill the message the same way and differ only in how the
 * pins are passed in.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages {
    /// <summary>
    /// error not 1x1 fadeout module
    /// </summary>
    public sealed class FAD_KeWrongSizeMessage : EvidenceMessage {
        public FAD_KeWrongSizeMessage(string Module, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_KeWrongSize, false) {
            // Module.ToString() is called on the argument, so a null module name throws before any
            // pin is recorded.
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Module {0} can only be size 1x1";
            }

        public FAD_KeWrongSizeMessage(string Module, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_KeWrongSize, false) {
            AddParameter("Module", Module.ToString());
            this.Module = Module;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Module {0} can only be size 1x1";
        }

        public string Module { get; private set; }
    }
}
