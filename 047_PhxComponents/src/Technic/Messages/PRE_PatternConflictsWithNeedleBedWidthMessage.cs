/*
 * Reports a pattern wider than the selected machine's needle bed. Both constructors pass PRE,
 * PRE_PatternConflictsWithNeedleBedWidth and true to EvidenceMessage. They record the machine's
 * needle count twice: once as a named string parameter and once in the NeedleCount property. They
 * then attach pin back references and set a development text containing a {0} placeholder.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_PatternConflictsWithNeedleBedWidthMessage : EvidenceMessage
    {
        /// <summary>
        /// Holds the needle count exactly as the constructor received it. Only the constructors set
        /// it.
        /// </summary>
        public int NeedleCount { get; private set; }

        public PRE_PatternConflictsWithNeedleBedWidthMessage(int NeedleCount, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_PatternConflictsWithNeedleBedWidth, true)
        {
            // The constructor parameter shares the property's name, so nameof gives "NeedleCount".
            // The value is stored as its ToString text, for example 1200 becomes "1200".
            AddParameter(nameof(NeedleCount), NeedleCount.ToString());
            this.NeedleCount = NeedleCount;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "The pattern field is too wide! The selected machine only has a needle bed width of {0} needles";
        }

        public PRE_PatternConflictsWithNeedleBedWidthMessage(int NeedleCount, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_PatternConflictsWithNeedleBedWidth, true)
        {
            AddParameter(nameof(NeedleCount), NeedleCount.ToString());
            this.NeedleCount = NeedleCount;

            // Tuples are copied in order. A null sequence clears the pin list instead of adding
            // nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            else
                this.BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = "The pattern field is too wide! The selected machine only has a needle bed width of {0} needles";
        }
    }
}
