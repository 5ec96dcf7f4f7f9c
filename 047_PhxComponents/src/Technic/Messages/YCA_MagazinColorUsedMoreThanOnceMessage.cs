/*
 * Builds a YCA evidence message for a magazine color that is used more than once. The color is
 * kept under the parameter name Magazinfarbe, which matches the property name. Back-reference pins
 * come either from one position or from a sequence of pin tuples.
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

    public sealed class YCA_MagazinColorUsedMoreThanOnceMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Magazin Color is used more than once. Color: {0}
        /// Parameter:
        /// Magazinfarbe: Magazinfarbe
        /// BackReferences:
        /// YCA_MagazinColorUsedMoreThanOnceMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_MagazinColorUsedMoreThanOnceMessage(string Magazinfarbe, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MagazinColorUsedMoreThanOnce, true)
        {
            // The parameter is added under the literal name Magazinfarbe, although the development
            // text labels it Color.
            this.AddParameter("Magazinfarbe", Magazinfarbe.ToString());
            this.Magazinfarbe = Magazinfarbe;
            // One pin tuple is added with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Magazin Color is used more than once. Color: {0}";
        }

        public YCA_MagazinColorUsedMoreThanOnceMessage(string Magazinfarbe, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MagazinColorUsedMoreThanOnce, true)
        {
            this.AddParameter("Magazinfarbe", Magazinfarbe.ToString());
            this.Magazinfarbe = Magazinfarbe;
            // Null input is tolerated: the pin list is cleared rather than filled.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            // Same text as the single-pin constructor; {0} stands for the one parameter added
            // above.
            this.DevelopmentMessage = "Magazin Color is used more than once. Color: {0}";
        }

        /// <summary>
        /// Color Name
        /// </summary>
		public string Magazinfarbe { get; private set; }

    }
}
