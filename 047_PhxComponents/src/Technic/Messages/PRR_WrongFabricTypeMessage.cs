/*
 * Builds a PRR evidence message saying that a named knitting element does not conform to the
 * current pattern type. Both constructors record the name as a parameter and in Module, and set
 * the same text. One adds a single pin with a null mode; the other copies a nullable sequence of
 * tuples.
 */
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRR_WrongFabricTypeMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Creates new instance of <see cref="PRR_WrongFabricTypeMessage"/>.
        /// </summary>
        public PRR_WrongFabricTypeMessage(string Module, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_WrongFabricType, true)
        {
            // Calling ToString on a null Module throws, so a null name stops construction before
            // anything is stored.
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // A single position such as (6, 1) is stored as (6, 1, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }

        /// <summary>
        /// Creates new instance of <see cref="PRR_WrongFabricTypeMessage"/>.
        /// </summary>
        public PRR_WrongFabricTypeMessage(string Module,
               IEnumerable<(uint? X, uint Y, ControlDataKind? Mode)>? pinPositions) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_WrongFabricType, true)
        {
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;

            // Given tuples keep their own modes. A null sequence clears the pin list instead of
            // leaving its entries in place.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }

        /// <summary>
        /// Name of the Knitting Element wich has an wrong Fabric settings.
        /// </summary>
        public string Module { get; private set; }
    }
}
