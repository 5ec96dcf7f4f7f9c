using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// <para>Die SCF_TooManyRowsInPatternAfterConnectionPointsMessage tritt auf wenn ein gegebenenfalls generiertes, funktional
    /// interessantes Muster sich nicht mehr in der Breite und der Handbreite eines Systems zu arbeiten ausführbar ist.
    /// <br/>Created by: SCF/AnalyzeModule</para>
    /// </summary>
    public sealed class SCF_TooManyRowsInPatternAfterConnectionPointsMessage : EvidenceMessage
    {
        /// <summary>
        /// Carries no context and no selection query, only the pin where the size limit is reached.
        /// </summary>
        public SCF_TooManyRowsInPatternAfterConnectionPointsMessage(Position<UInt32> pinPosition) 
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_TooManyRowsInPatternAfterConnectionPoints, true)
        {
            // Kind slot stays null; only X and Y come from the Position.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Muster wird nach Auflösen der Anschlusspunkte zu groß";
        }
        /// <summary>
        /// Erstellt eine SCF_TooManyRowsInPatternAfterConnectionPointsMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public SCF_TooManyRowsInPatternAfterConnectionPointsMessage(IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_TooManyRowsInPatternAfterConnectionPoints, true)
        {
            // Null clears existing pins; otherwise every tuple, including a null X or a kind, is
            // appended.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();

            // The same text is set by both constructors so either path reports identically.
            this.DevelopmentMessage = "Muster wird nach Auflösen der Anschlusspunkte zu groß";
        }
    }
}
