using System;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_KeNotInDb"/> informing about
    /// missing knitting element (ke) for GUID Id.
    /// </summary>
    public sealed class KOS_KeNotInDbMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Id">Cited Id.</param>
        /// <param name="pinPosition"></param>
        /// <returns>Message</returns>
        public KOS_KeNotInDbMessage(Guid Id, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_KeNotInDb, false)
        {
            // The parameter key comes from nameof, so renaming the constructor argument renames
            // the key. Guid.ToString() gives the default hyphenated "D" form.
            AddParameter(nameof(Id), Id.ToString());
            this.Id = Id;
            // A single position is stored with a null kind, so this overload never records a
            // ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting element {0} not found";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Id">Cited Id.</param>
        /// <param name="pinPositions"></param>
        /// <returns>Message</returns>
        public KOS_KeNotInDbMessage(Guid Id, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_KeNotInDb, false)
        {
            AddParameter(nameof(Id), Id.ToString());
            this.Id = Id;
            // A null sequence leaves the pin list empty instead of throwing. An empty one adds
            // nothing, and each tuple keeps its own kind.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Knitting element {0} not found";
        }

        /// <summary>
        /// Record of cited Id.
        /// </summary>
        public Guid Id { get; private set; }
    }
}
