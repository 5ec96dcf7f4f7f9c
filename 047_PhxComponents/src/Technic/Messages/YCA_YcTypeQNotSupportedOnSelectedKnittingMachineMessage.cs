/*
 * Produces the YCA evidence message stating that yarn carrier type Q is not supported on the
 * selected knitting machine for a given color. Each constructor stores the color as the
 * "ColorName" parameter and as the read-only property. It then records where the problem lies in
 * the inherited back-reference pin list and sets the same development text the attribute carries.
 * The back-reference flag is true both in the attribute and in the base constructor call.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Der YC Typ Q wird auf der ausgewählten Strickmachine nicht unterstützt.(YCA_Core_1012)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQNotSupportedOnSelectedKnittingMachine, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Der Fadenführertype Q wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}")]
    public sealed class YCA_YcTypeQNotSupportedOnSelectedKnittingMachineMessage : EvidenceMessage
    {
        /// <summary>
        /// Der YC Typ Q wird auf der ausgewählten Strickmachine nicht unterstützt.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_YcTypeQNotSupportedOnSelectedKnittingMachine)]
        public YCA_YcTypeQNotSupportedOnSelectedKnittingMachineMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQNotSupportedOnSelectedKnittingMachine, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // The Position's X fills the nullable first tuple slot and Y the second, so (3, 20) is
            // stored as (3, 20, null).
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Fadenführertype Q wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}";
        }

        /// <summary>
        /// Der YC Typ Q wird auf der ausgewählten Strickmachine nicht unterstützt. (YCA_Core_1012)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_YcTypeQNotSupportedOnSelectedKnittingMachine)]
        public YCA_YcTypeQNotSupportedOnSelectedKnittingMachineMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQNotSupportedOnSelectedKnittingMachine, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // A null sequence clears the list; an empty one leaves it as the base constructor
                // set it up.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Der Fadenführertype Q wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}";
        }

        /// <summary>
        /// Holds the same value passed to AddParameter, readable by callers after construction.
        /// </summary>
        public string ColorName { get; private set; }
    }
}
