/*
 * Produces a YCA evidence message for a multisystem color found in a Knit and Wear pattern,
 * carrying the color name as the ColorName parameter and property. Either a single pin position or
 * a sequence of pin tuples supplies the back-references, and both paths set the same development
 * text.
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

    /// <summary>
    /// Sealed evidence message; ColorName can be set only while one of the constructors runs.
    /// </summary>
    public sealed class YCA_KWErrorMultisystmeColorsNotAllowedInKWPatternMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Multisystem Colors are not supported in Knit and Wear Patterns. Color: {0}
        /// Parameter:
        /// ColorName: ColorName
        /// BackReferences:
        /// YCA_KWErrorMultisystmeColorsNotAllowedInKWPatternMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_KWErrorMultisystmeColorsNotAllowedInKWPatternMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_KWErrorMultisystmeColorsNotAllowedInKWPattern, true)
        {
            // Parameter and property receive the same string; a null ColorName throws
            // NullReferenceException at the ToString call.
            this.AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // Only the coordinates come from the position; ControlDataKind is left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Multisystem Colors are not supported in Knit and Wear Patterns. Color: {0}";
        }

        public YCA_KWErrorMultisystmeColorsNotAllowedInKWPatternMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_KWErrorMultisystmeColorsNotAllowedInKWPattern, true)
        {
            this.AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                // Each tuple from the sequence is added as it is, in enumeration order, through
                // ForEach.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "Multisystem Colors are not supported in Knit and Wear Patterns. Color: {0}";
        }

        /// <summary>
        /// Color Name
        /// </summary>
		public string ColorName { get; private set; }

    }
}
