using System;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_UnsupportedM1Module"/> informing about
    /// M1plus module that is not supported.
    /// </summary>
    public sealed class KOS_UnsupportedM1ModuleMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Substitude">M1 substitude.</param>
        /// <param name="pinPosition"></param>
        /// <returns>Message</returns>
        public KOS_UnsupportedM1ModuleMessage(Guid Substitude, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_UnsupportedM1Module, false)
        {
            // Substitude is a Guid, so unlike the string arguments elsewhere it cannot be null and
            // ToString() cannot throw. The key follows the argument name via nameof.
            AddParameter(nameof(Substitude), Substitude.ToString());
            this.Substitude = Substitude;
            // The kind slot is left null because a plain position carries no ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // {0} takes the single Substitude parameter.
            this.DevelopmentMessage = "M1plus module {0} not supported";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="Substitude">M1 substitude</param>
        /// <param name="pinPositions"></param>
        /// <returns>Message</returns>
        public KOS_UnsupportedM1ModuleMessage(Guid Substitude, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_UnsupportedM1Module, false)
        {
            AddParameter(nameof(Substitude), Substitude.ToString());
            this.Substitude = Substitude;
            // Null clears any pins rather than throwing. Otherwise every tuple is added as given,
            // including one whose x is null.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "M1plus module {0} not supported";
        }

        /// <summary>
        /// Record of cited M1 substitude.
        /// </summary>
        public Guid Substitude { get; private set; }
    }
}
