using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// <para>Die ALI_NoAlignmentRangesMessage tritt auf wenn keine Ausrichtbereiche im aktuellen Muster gefunden wurden. Diese sind zum Ausrichten des Muster erforderlich.
    /// <br/>Created by: ALI/PreProcess</para>
    /// </summary>
    public sealed class ALI_NoAlignmentRangesMessage : EvidenceMessage
    {
        /// <summary>
        /// Carries only a pin; no context or selection query is stored.
        /// </summary>
        public ALI_NoAlignmentRangesMessage(Position<UInt32> pinPosition) 
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_NoAlignmentRanges, false)
        {
            // Third tuple slot stays null since a Position has no ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "keine Ausrichtbereiche im Muster";
        }
        /// <summary>
        /// Erstellt eine ALI_NoAlignmentRangesMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public ALI_NoAlignmentRangesMessage(IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_NoAlignmentRanges, false)
        {
            // Null clears existing pins; otherwise tuples are appended unchanged, duplicates
            // included.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "keine Ausrichtbereiche im Muster";
        }
    }
}
