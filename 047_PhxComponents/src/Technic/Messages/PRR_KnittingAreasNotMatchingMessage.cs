/*
 * Builds a PRR evidence message saying that a named knitting element's inside and outside shape
 * areas do not match the pattern's knitting areas. Both constructors record the name as a
 * parameter and in Module, and set the same text. One takes a single pin position; the other takes
 * a nullable sequence of pin tuples.
 */
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRR_KnittingAreasNotMatchingMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Creates new instance of <see cref="PRR_KnittingAreasNotMatchingMessage"/>.
        /// </summary>
        public PRR_KnittingAreasNotMatchingMessage(string Module, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KnittingAreasNotMatching, true)
        {
            // Calling ToString on a null Module throws, so a null name fails before anything is
            // stored.
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The single pin gets a null mode. For example, (0, 5) is stored as (0, 5, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text has one placeholder, and the name is the only parameter this message adds.
            DevelopmentMessage = "The inside and outside shape areas of the Knitting Element '{0}' are not matching to the knitting ares of the pattern!";
        }

        /// <summary>
        /// Creates new instance of <see cref="PRR_KnittingAreasNotMatchingMessage"/>.
        /// </summary>
        public PRR_KnittingAreasNotMatchingMessage(string Module,
                   IEnumerable<(uint? X, uint Y, ControlDataKind? Mode)>? pinPositions) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KnittingAreasNotMatching, true)
        {
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;

            // Given tuples are added one by one and keep their modes. A null argument clears the
            // pin list rather than leaving it unchanged.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "The inside and outside shape areas of the Knitting Element '{0}' are not matching to the knitting ares of the pattern!";
        }

        /// <summary>
        /// Name of the Knitting Element whose shape areas do not match the knitting areas.
        /// </summary>
        public string Module { get; private set; }
    }
}
