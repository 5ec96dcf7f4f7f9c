/*
 * Builds a CTA evidence message saying that a technical color is assigned to too many colors. The
 * colors are passed in as a single string that this class stores without change. Neither
 * constructor takes a context or selection queries, so pins are the only back references: one
 * required position, or a list of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTA_TechnicalColorIsAssgnedToTooManyColorsMessage : EvidenceMessage
    {
        /// <summary>
        /// This overload always adds one pin, with a null kind.
        /// </summary>
        public CTA_TechnicalColorIsAssgnedToTooManyColorsMessage(int Color
                                                                 , string ColorsThaHaveThisTechnicColorAssgined
                                                                 , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_TechnicalColorIsAssgnedToTooManyColors
                   , false)
        {
            // Color fills {0}, and ColorsThaHaveThisTechnicColorAssgined fills {1} inside the
            // parentheses of the text. For example, 4 and "1, 2, 6" line up as "4" and "1, 2, 6".
            // Any joining of colors is done by the caller. A null string throws in ToString.
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(ColorsThaHaveThisTechnicColorAssgined)
                              , ColorsThaHaveThisTechnicColorAssgined.ToString());

            this.Color = Color;
            this.ColorsThaHaveThisTechnicColorAssgined = ColorsThaHaveThisTechnicColorAssgined;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "The Technical Color {0} is assigned to too many colors: ({1})";
        }

        /// <summary>
        /// This overload takes pin tuples, so each pin keeps its own kind.
        /// </summary>
        public CTA_TechnicalColorIsAssgnedToTooManyColorsMessage(int Color
                                                                 , string ColorsThaHaveThisTechnicColorAssgined
             , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_TechnicalColorIsAssgnedToTooManyColors
                   , false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(ColorsThaHaveThisTechnicColorAssgined)
                              , ColorsThaHaveThisTechnicColorAssgined.ToString());

            this.Color = Color;
            this.ColorsThaHaveThisTechnicColorAssgined = ColorsThaHaveThisTechnicColorAssgined;

            // A null list clears the pin collection. Otherwise every tuple is added unchanged.
            if (pinPositions != null)
            {
                // Backreference.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage
                = "The Technical Color {0} is assigned to too many colors: ({1})";
        }
        /// <summary>
        /// These properties are assigned only in the constructors and hold the raw values.
        /// </summary>
        public int Color { get; private set; }
        public string ColorsThaHaveThisTechnicColorAssgined { get; private set; }
    }
}
