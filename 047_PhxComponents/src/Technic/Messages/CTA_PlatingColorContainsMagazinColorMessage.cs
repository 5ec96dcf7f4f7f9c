/*
 * Builds a CTA evidence message saying that a plating color references a magazin color. Neither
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
    public sealed class CTA_PlatingColorContainsMagazinColorMessage : EvidenceMessage
    {
        /// <summary>
        /// This overload always adds one pin, and that pin has a null kind.
        /// </summary>
        public CTA_PlatingColorContainsMagazinColorMessage(string PlatingColor
                                                           , int MagazinColor
                                                           , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_PlatingColorContainsMagazinColor
                   , false)
        {
            // PlatingColor fills {0} and MagazinColor fills {1}, following the order in which they
            // are added. For example, "P2" and 9 give "P2" and "9". A null PlatingColor throws in
            // ToString.
            this.AddParameter(nameof(PlatingColor), PlatingColor.ToString());
            this.AddParameter(nameof(MagazinColor), MagazinColor.ToString());

            this.PlatingColor = PlatingColor;
            this.MagazinColor = MagazinColor;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "The Plating Color {0} references Magazin color {1}";
        }

        /// <summary>
        /// This overload takes pin tuples, so each pin keeps its own kind.
        /// </summary>
        public CTA_PlatingColorContainsMagazinColorMessage(string PlatingColor
                                                           , int MagazinColor
            , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_PlatingColorContainsMagazinColor
                   , false)
        {
            this.AddParameter(nameof(PlatingColor), PlatingColor.ToString());
            this.AddParameter(nameof(MagazinColor), MagazinColor.ToString());

            this.PlatingColor = PlatingColor;
            this.MagazinColor = MagazinColor;

            // A null list clears the pin collection so that no pins remain. Otherwise every tuple
            // is added unchanged.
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
                = "The Plating Color {0} references Magazin color {1}";
        }
        /// <summary>
        /// These properties are assigned only in the constructors and keep the raw values.
        /// </summary>
        public string PlatingColor { get; private set; }
        public int MagazinColor { get; private set; }
    }
}
