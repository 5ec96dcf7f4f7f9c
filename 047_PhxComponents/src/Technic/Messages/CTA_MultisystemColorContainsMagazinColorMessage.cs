/*
 * Builds a CTA evidence message saying that a multisystem color references a magazin color.
 * Neither constructor takes a context or selection queries, so the only back references are pins:
 * one required position, or a list of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTA_MultisystemColorContainsMagazinColorMessage : EvidenceMessage
    {
        /// <summary>
        /// This overload always adds exactly one pin, with a null kind.
        /// </summary>
        public CTA_MultisystemColorContainsMagazinColorMessage(string MultisystemColor
                                                           , int YarnColor
                                                           , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_MultisystemColorContainsMagazinColor
                   , false)
        {
            // MultisystemColor and YarnColor are registered in that order, matching {0} and {1} of
            // the text. For example, "M1" and 5 yield "M1" and "5". A null MultisystemColor throws
            // in ToString.
            this.AddParameter(nameof(MultisystemColor), MultisystemColor.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());

            this.MultisystemColor = MultisystemColor;
            this.YarnColor = YarnColor;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "The Multisystem Color {0} references Magazin color {1}";
        }

        /// <summary>
        /// This overload takes pin tuples, so each pin keeps the kind its caller set.
        /// </summary>
        public CTA_MultisystemColorContainsMagazinColorMessage(string MultisystemColor
                                                           , int YarnColor
            , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_MultisystemColorContainsMagazinColor
                   , false)
        {
            this.AddParameter(nameof(MultisystemColor), MultisystemColor.ToString());
            this.AddParameter(nameof(YarnColor), YarnColor.ToString());

            this.MultisystemColor = MultisystemColor;
            this.YarnColor = YarnColor;

            // A null list clears the pins, leaving none. Otherwise each tuple is added as given.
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
                = "The Multisystem Color {0} references Magazin color {1}";
        }
        /// <summary>
        /// These properties are set only in the constructors and hold the raw values.
        /// </summary>
        public string MultisystemColor { get; private set; }
        public int YarnColor { get; private set; }        
    }
}
