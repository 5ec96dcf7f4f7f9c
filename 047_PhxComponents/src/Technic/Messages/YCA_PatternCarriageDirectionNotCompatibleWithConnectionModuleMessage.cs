/*
 * Builds a YCA evidence message saying the pattern's carriage direction does not fit a connection
 * module, naming that module. The module name is the only parameter, matching the development
 * text's {0} slot, and is also kept in ModuleName. Pins are given either as one Position<uint> or
 * as a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Die Schlittenrichtung im Muster passt nicht zum Anschlussmodul</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_PatternCarriageDirectionNotCompatibleWithConnectionModuleMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_PatternCarriageDirectionNotCompatibleWithConnectionModuleMessage" /> class.</summary>
        public YCA_PatternCarriageDirectionNotCompatibleWithConnectionModuleMessage(string ModuleName, Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_PatternCarriageDirectionNotCompatibleWithConnectionModule,
            true
        )
        {
            // A null module name makes ToString throw a NullReferenceException before any pin is
            // stored.
            this.AddParameter(nameof(ModuleName), (ModuleName).ToString());
            this.ModuleName = ModuleName;
            // The single pin's ControlDataKind is left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Die Schlittenrichtung im Muster passt nicht zum Anschlussmodul: {0}";
        }

        public YCA_PatternCarriageDirectionNotCompatibleWithConnectionModuleMessage(string ModuleName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_PatternCarriageDirectionNotCompatibleWithConnectionModule,
            true
        )
        {
            this.AddParameter(nameof(ModuleName), (ModuleName).ToString());
            this.ModuleName = ModuleName;

            if (pinPositions != null)
            {
                // Each tuple keeps its nullable X and ControlDataKind as the caller supplied them.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list instead of raising an exception.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Die Schlittenrichtung im Muster passt nicht zum Anschlussmodul: {0}";
        }

        /// <summary>
        /// Both constructors set ModuleName, so the null! initializer only satisfies nullable
        /// analysis.
        /// </summary>
        public string ModuleName
        { get; private set; } = null!;
    }
}
