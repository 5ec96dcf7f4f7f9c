using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// <para>Die ASL_ContainsVariableStichlengthMessage wird generiert falls ein Muster mehr als eine unterschiedliche Maschenlänge in einer Reihe verwendet
    /// <br/>Created by: ASL/PreProcess</para>
    /// </summary>
    public sealed class ASL_ContainsVariableStichlengthMessage : EvidenceMessage
    {
        /// <summary>
        /// Only a pin is recorded; this message has no context or selection query.
        /// </summary>
        public ASL_ContainsVariableStichlengthMessage(Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.ASL, ProcessUnitAdjustStitchLengthsMessageKind.ASL_ContainsVariableStichlength, false)
        {
            // The kind slot is null because a Position carries no ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Muster enthält unterschiedliche Maschenlänge in einer Reihe, im Sintral wird daher NPJ verwendet.";
        }
        /// <summary>
        /// Erstellt eine ASL_ContainsVariableStichlengthMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public ASL_ContainsVariableStichlengthMessage(IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.ASL, ProcessUnitAdjustStitchLengthsMessageKind.ASL_ContainsVariableStichlength, false)
        {
            // Null clears existing pins; otherwise each tuple is appended as given.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();

            // Same text in both constructors, so the result does not depend on which overload is
            // used.
            this.DevelopmentMessage = "Muster enthält unterschiedliche Maschenlänge in einer Reihe, im Sintral wird daher NPJ verwendet.";
        }
    }
}
