/*
 * Produces the YCA evidence message for a color whose yarn carrier type Qw the selected knitting
 * machine does not support. It mirrors the Q variant except for its message kind and text. Both
 * constructors register the color under "ColorName", keep it in the property and fill the
 * inherited back-reference pins. Pins come either from one Position converted to a tuple or from
 * caller-supplied tuples that may already name a control data kind. The development text set last
 * is the attribute's text verbatim.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Der YC Typ Qw wird auf der ausgewählten Strickmachine nicht unterstützt.(YCA_Core_1013)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQWNotSupportedOnSelectedKnittingMachine, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Der Fadenführertype Qw wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}")]
    public sealed class YCA_YcTypeQWNotSupportedOnSelectedKnittingMachineMessage : EvidenceMessage
    {
        /// <summary>
        /// Der YC Typ Qw wird auf der ausgewählten Strickmachine nicht unterstützt.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_YcTypeQWNotSupportedOnSelectedKnittingMachine)]
        public YCA_YcTypeQWNotSupportedOnSelectedKnittingMachineMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQWNotSupportedOnSelectedKnittingMachine, true)
        {
            // ToString on the string returns it unchanged; only a null argument makes this line
            // fail, with NullReferenceException.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Fadenführertype Qw wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}";
        }

        /// <summary>
        /// Der YC Typ Qw wird auf der ausgewählten Strickmachine nicht unterstützt. (YCA_Core_1013)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_YcTypeQWNotSupportedOnSelectedKnittingMachine)]
        public YCA_YcTypeQWNotSupportedOnSelectedKnittingMachineMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQWNotSupportedOnSelectedKnittingMachine, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                // The delegate adds each tuple it receives without checking for duplicates.
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // The else branch runs only for null; the list is then cleared, not filled.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Der Fadenführertype Qw wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}";
        }

        public string ColorName { get; private set; }
    }
}
