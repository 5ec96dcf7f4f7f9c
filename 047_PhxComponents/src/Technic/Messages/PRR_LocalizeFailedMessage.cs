/*
 * Builds a PRR evidence message saying that a named knitting element could not be localized. Both
 * constructors record the name as a message parameter and in Module, and set the same text. They
 * differ only in whether the pins arrive as one position or as a nullable sequence of tuples.
 */
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRR_LocalizeFailedMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Creates new instance of <see cref="PRR_LocalizeFailedMessage"/>.
        /// </summary>
        public PRR_LocalizeFailedMessage(string Module, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_LocalizeFailed, true)
        {
            // Calling ToString on a null Module throws, so a null name fails before any state is
            // set.
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The one pin is stored with a null mode. For example, (2, 9) becomes (2, 9, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        /// <summary>
        /// Creates new instance of <see cref="PRR_LocalizeFailedMessage"/>.
        /// </summary>
        public PRR_LocalizeFailedMessage(string Module,
                   IEnumerable<(uint? X, uint Y, ControlDataKind? Mode)>? pinPositions) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_LocalizeFailed, true)
        {
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;

            // A sequence is added tuple by tuple and keeps each mode. Null clears the pin list,
            // dropping any entries it already held.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        /// <summary>
        /// Name of the Knitting Element which could not be localized.
        /// </summary>
        public string Module { get; private set; }
    }
}
