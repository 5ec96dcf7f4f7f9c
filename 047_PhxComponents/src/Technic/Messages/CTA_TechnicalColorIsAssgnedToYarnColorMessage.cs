/*
 * Builds a CTA evidence message saying that a technical color is assigned to a yarn color. Neither
 * constructor takes a context or selection queries, so the only back references are pins: one
 * required position, or a list of tuples that may be null.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTA_TechnicalColorIsAssgnedToYarnColorMessage : EvidenceMessage
    {
        /// <summary>
        /// This overload always adds exactly one pin, and that pin has a null kind.
        /// </summary>
        public CTA_TechnicalColorIsAssgnedToYarnColorMessage(int Color
                                                             , int YarnColor
                                                             , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_TechnicalColorIsAssgnedToYarnColor
                   , false)
        {
            // Color and YarnColor are registered in that order, matching {0} and {1}. For example,
            // 2 and 8 become "2" and "8". Both are ints, so nothing here can be null.
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());

            this.Color = Color;
            this.YarnColor = YarnColor;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "The Technical Color {0} is assigned to the Yarn Color {1}";
        }

        /// <summary>
        /// This overload takes pin tuples, so each pin keeps the kind its caller gave.
        /// </summary>
        public CTA_TechnicalColorIsAssgnedToYarnColorMessage(int Color
                                                             , int YarnColor
             , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_TechnicalColorIsAssgnedToYarnColor
                   , false)
        {
            this.AddParameter(nameof(Color), Color.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());

            this.Color = Color;
            this.YarnColor = YarnColor;

            // A null list clears the pins, so none remain. Otherwise each tuple is added as given.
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
                = "The Technical Color {0} is assigned to the Yarn Color {1}";
        }
        /// <summary>
        /// These properties are set only in the constructors and keep the numeric values.
        /// </summary>
        public int Color { get; private set; }
        public int YarnColor { get; private set; }
    }
}
