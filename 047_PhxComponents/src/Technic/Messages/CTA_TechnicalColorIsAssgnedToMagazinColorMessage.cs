/*
 * Builds a CTA evidence message saying that a technical color is assigned to a magazin color.
 * Neither constructor takes a context or selection queries, so back references are limited to
 * pins: one required position, or a list of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTA_TechnicalColorIsAssgnedToMagazinColorMessage : EvidenceMessage
    {
        /// <summary>
        /// This overload always adds exactly one pin, with a null kind.
        /// </summary>
        public CTA_TechnicalColorIsAssgnedToMagazinColorMessage(int Color
                                                             , int MagazinColor
                                                             , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_TechnicalColorIsAssgnedToMagazinColor
                   , false)
        {
            // Color and MagazinColor are added in that order, matching {0} and {1}. For example, 3
            // and 11 become "3" and "11". Both are ints, so neither can be null here.
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(MagazinColor), MagazinColor.ToString());

            this.Color = Color;
            this.MagazinColor = MagazinColor;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "The Technical Color {0} is assigned to the Magazin Color {1}";
        }

        /// <summary>
        /// This overload takes pin tuples, so the caller's kind for each pin is kept.
        /// </summary>
        public CTA_TechnicalColorIsAssgnedToMagazinColorMessage(int Color
                                                             , int MagazinColor
             , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_TechnicalColorIsAssgnedToMagazinColor
                   , false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(MagazinColor), MagazinColor.ToString());

            this.Color = Color;
            this.MagazinColor = MagazinColor;

            // A null list clears the pins, so the message carries none. Otherwise each tuple is
            // added as given.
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
                = "The Technical Color {0} is assigned to the Magazin Color {1}";
        }
        /// <summary>
        /// These properties are set only in the constructors and keep the numeric values.
        /// </summary>
        public int Color { get; private set; }
        public int MagazinColor { get; private set; }
    }
}
