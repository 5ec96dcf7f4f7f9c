using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// <para>Die ALI_InvalidInitializationMessage tritt auf wenn die Muster-<see cref="ControlData"/> Initilaisierung nicht korrekt ist. 
    /// <br/>Atm wird gefordert das die Reihe auf Position 0 als Initilaisierungsreihe genutzt wird -> ergo keine Ausrichtbereiche in Reihe 0
    /// <br/>Created by: ALI/PreProcess</para>
    /// </summary>
    public sealed class ALI_InvalidInitializationMessage : EvidenceMessage
    {
        /// <summary>
        /// The false passed to the base differs from the SCF messages, which pass true; this
        /// message carries no context or selection query.
        /// </summary>
        public ALI_InvalidInitializationMessage(Position<UInt32> pinPosition) 
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_InvalidInitialization, false)
        {
            // The pin marks where the initialisation check failed, for example an alignment range
            // found in row 0.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Ungültige Initilaisierung";
        }
        /// <summary>
        /// Erstellt eine ALI_InvalidInitializationMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public ALI_InvalidInitializationMessage(IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_InvalidInitialization, false)
        {
            // Null clears existing pins; an empty sequence adds nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();

            // Same text in both constructors so both paths read alike.
            this.DevelopmentMessage = "Ungültige Initilaisierung";
        }
    }
}
