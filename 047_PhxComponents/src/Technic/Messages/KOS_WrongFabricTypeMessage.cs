using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_WrongFabricType"/> informing that
    /// knitting element not conformant to current pattern type.
    /// </summary>
    public sealed class KOS_WrongFabricTypeMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Module">Knitting element module.</param>
        /// <param name="pinPosition">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_WrongFabricTypeMessage(String Module, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_WrongFabricType, false)
        {
            // Module must not be null, because ToString() on it throws. nameof keeps the key equal
            // to the argument name.
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The single-position overload adds exactly one pin, with a null kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // {0} is filled from Module, the single parameter added above.
            this.DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Module">Knitting element module.</param>
        /// <param name="pinPositions">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_WrongFabricTypeMessage(String Module, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_WrongFabricType, false)
        {
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // A null sequence clears the pins rather than failing, so the message may point at no
            // position. Otherwise entries are added in order with their kinds.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }

        /// <summary>
        /// Record of cited Module.
        /// </summary>
        public string Module { get; private set; }
    }
}
