/*
 * Builds a PRR evidence message saying that a named protection-row knitting element has a needle
 * action with no pattern color. Both constructors record the name as a message parameter and in
 * Module, and set the same development text. They differ only in whether they take one pin
 * position or a sequence of pin tuples.
 */
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRR_KnittingActionWithoutColorMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Creates new instance of <see cref="PRR_KnittingActionWithoutColorMessage"/>.
        /// </summary>
        public PRR_KnittingActionWithoutColorMessage(string Module, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KnittingActionWithoutColor, true)
        {
            // Calling ToString on a null Module throws, so a null name fails before any state is
            // set.
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The single pin is stored with a null mode. For example, position (4, 12) becomes (4,
            // 12, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text has one placeholder, and the element name is the only parameter this
            // message adds.
            DevelopmentMessage = "The Protection Row Knitting Element '{0}' contains knitting needle action without pattern color!";
        }

        /// <summary>
        /// Creates new instance of <see cref="PRR_KnittingActionWithoutColorMessage"/>.
        /// </summary>
        public PRR_KnittingActionWithoutColorMessage(string Module,
                   IEnumerable<(uint? X, uint Y, ControlDataKind? Mode)>? pinPositions) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KnittingActionWithoutColor, true)
        {
            AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;

            // A sequence is added tuple by tuple and keeps each mode. A null argument clears the
            // pin list instead.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "The Protection Row Knitting Element '{0}' contains knitting needle action without pattern color!";
        }

        /// <summary>
        /// Name of the Knitting Element which contains a knitting action without pattern color.
        /// </summary>
        public string Module { get; private set; }
    }
}
