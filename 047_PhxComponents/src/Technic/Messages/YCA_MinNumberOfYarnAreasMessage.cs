/*
 * Builds a YCA evidence message naming a colour and the number of yarn carriers it needs in its
 * most demanding row. The colour name and count are both registered as parameters and kept in
 * properties. Both constructors pass false as the third base argument, where most sibling messages
 * here pass true. Pins come from one Position<uint> or from a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Zeile mit der maximal benötigten Anzahl Fadenführer für eine Farbe</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_MinNumberOfYarnAreasMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_MinNumberOfYarnAreasMessage" /> class.</summary>
        public YCA_MinNumberOfYarnAreasMessage(string ColorName, int NumCarriersNeeded, Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_MinNumberOfYarnAreas,
            false
        )
        {
            // The two AddParameter calls run in the same order as the {0} and {1} slots in the
            // development text. For example, "Red" and 3 give the parameters "Red" and then "3".
            this.AddParameter(nameof(ColorName), (ColorName).ToString());
            // The count is formatted with int.ToString and is not range-checked, so zero or
            // negative values pass through.
            this.AddParameter(nameof(NumCarriersNeeded), (NumCarriersNeeded).ToString());
            this.ColorName = ColorName;
            this.NumCarriersNeeded = NumCarriersNeeded;

            // The single pin gets a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Row with maximum number of Yarn Carries required for color. Color: {0}, Number Of Yarn Carriers Required: {1}";
        }

        public YCA_MinNumberOfYarnAreasMessage(string ColorName, int NumCarriersNeeded, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_MinNumberOfYarnAreas,
            false
        )
        {
            this.AddParameter(nameof(ColorName), (ColorName).ToString());
            this.AddParameter(nameof(NumCarriersNeeded), (NumCarriersNeeded).ToString());
            this.ColorName = ColorName;
            this.NumCarriersNeeded = NumCarriersNeeded;

            if (pinPositions != null)
            {
                // Each tuple is passed unchanged to PinPositions.Add.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Row with maximum number of Yarn Carries required for color. Color: {0}, Number Of Yarn Carriers Required: {1}";
        }

        public string ColorName
        { get; private set; } = null!;

        /// <summary>
        /// NumCarriersNeeded holds the raw int, while the parameter holds its string form.
        /// </summary>
        public int NumCarriersNeeded
        { get; private set; }
    }
}
