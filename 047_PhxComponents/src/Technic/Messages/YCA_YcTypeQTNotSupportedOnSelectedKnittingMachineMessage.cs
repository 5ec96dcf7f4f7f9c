/*
 * Creates a YCA evidence message that reports, in a German development text, that the QT yarn
 * carrier type is not supported on the selected knitting machine for a given color. The color name
 * is stored as the ColorName parameter and property. Pins come from one position or from a
 * sequence.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Infrastructure;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using System.Collections;
    using System.Collections.Generic;
    using Phx.Extensions;
    using System.Runtime.CompilerServices;

    public sealed class YCA_YcTypeQTNotSupportedOnSelectedKnittingMachineMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Der Fadenführertype Qt wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}
        /// Parameter:
        /// ColorName: ColorName
        /// BackReferences:
        /// YCA_YcTypeQTNotSupportedOnSelectedKnittingMachineMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_YcTypeQTNotSupportedOnSelectedKnittingMachineMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQTNotSupportedOnSelectedKnittingMachine, true)
        {
            // ColorName is added as a parameter before the property is set; a null value throws at
            // ToString.
            this.AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // One pin tuple from the position, with no ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Der Fadenführertype Qt wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}";
        }

        public YCA_YcTypeQTNotSupportedOnSelectedKnittingMachineMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YcTypeQTNotSupportedOnSelectedKnittingMachine, true)
        {
            this.AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A non-null sequence is copied tuple by tuple; a null one clears the pin list.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            // Same German text as the other constructor, its {0} matching the ColorName parameter.
            this.DevelopmentMessage = "Der Fadenführertype Qt wird auf der ausgewählten Strickmachine nicht unterstützt. Farbe: {0}";
        }

        /// <summary>
        /// Color Name
        /// </summary>
		public string ColorName { get; private set; }

    }
}
