/*
 * Builds a YCA evidence message reporting a yarn color placed inside a plating color in a Knit and
 * Wear pattern. The offending color name becomes the ColorName parameter and property. Pins are
 * attached either from one position or from a caller-built sequence, and both constructors end by
 * setting the same development text.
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

    public sealed class YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPatternMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Yarn Colors are not supported inside Plating Colors in Knit and Wear Patterns. Color: {0}
        /// Parameter:
        /// ColorName: ColorName
        /// BackReferences:
        /// YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPatternMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPatternMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPattern, true)
        {
            // The parameter is added before the property is assigned, so a null name throws from
            // ToString and construction stops before the property is set.
            this.AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A one-pin message: X and Y are copied from the position and the ControlDataKind slot
            // stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yarn Colors are not supported inside Plating Colors in Knit and Wear Patterns. Color: {0}";
        }

        public YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPatternMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPattern, true)
        {
            this.AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // With a null sequence the pin list is cleared instead, so no back-reference is
            // reported.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "Yarn Colors are not supported inside Plating Colors in Knit and Wear Patterns. Color: {0}";
        }

        /// <summary>
        /// Color Name
        /// </summary>
		public string ColorName { get; private set; }

    }
}
