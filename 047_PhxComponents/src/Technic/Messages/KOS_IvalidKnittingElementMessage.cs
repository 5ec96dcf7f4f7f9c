using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_IvalidKnittingElement"/> informing about
    /// that the Module specified isn't valid.
    /// </summary>
    public sealed class KOS_IvalidKnittingElementMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Module">Cited row module.</param>
        /// <param name="pinPosition"></param>
        /// <returns>Message</returns>
        public KOS_IvalidKnittingElementMessage(String Module, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_IvalidKnittingElement, true)
        {
            // Module must be non-null, because calling ToString() on it throws otherwise. The key
            // is "Module" through nameof, so renaming the argument renames the key.
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The single-position overload records exactly one pin with its kind left null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // {0} is filled from the Module parameter, the only one added.
            this.DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Module">Cited row module.</param>
        /// <param name="pinPositions"></param>
        /// <returns>Message</returns>
        public KOS_IvalidKnittingElementMessage(String Module, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_IvalidKnittingElement, true)
        {
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // Null means no pins: the list is cleared rather than an exception raised.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
        }

        /// <summary>
        /// Record of cited Module.
        /// </summary>
        public string Module { get; private set; }
    }
}
