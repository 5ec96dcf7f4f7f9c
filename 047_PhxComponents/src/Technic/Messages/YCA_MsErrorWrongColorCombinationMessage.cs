/*
 * Builds an evidence message of kind YCA, with message kind YCA_MsErrorWrongColorCombination, for
 * a multisystem made of an invalid combination of colors. Each constructor passes a true flag to
 * the base and registers the color name as parameter ColorName before setting the property. It
 * then fills the back-reference pins from one position or a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Error Messages concerning the Errors during Yarn Carrier Area Calculation
    /// Multisystem contains an invalid combination of colors.
    /// </summary>
    public sealed class YCA_MsErrorWrongColorCombinationMessage
        : EvidenceMessage
    {
        #region Properties
        /// <summary>
        /// EN: The affected <see cref="Archytas.Model.Data.PatternData.Color"/>   
        /// DE: Die betroffene <see cref="Archytas.Model.Data.PatternData.Color"/> 
        /// </summary>
        public string ColorName { get; private set; }
        #endregion

        #region Constructors
        public YCA_MsErrorWrongColorCombinationMessage(string ColorName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MsErrorWrongColorCombination, true)
        {
            // ColorName on the right is the argument, not the property it hides; string ToString
            // returns the argument's own text.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The text lists the valid combinations and is identical to the one in
            // YCA_MsErrorPlatingWrongMessage; the doubled braces leave a literal {0} placeholder.
            DevelopmentMessage = $"Multisystem contains an invalid combination of colors: {{0}}. Valid combinations: Multiple times the same Yarn color, 2 or more different Yarn Carrier or Magazin colors, multiple times the same plating color containing yarn colors, multiple different plating colors each containing different yarn carrier and/or magazin colors";
        }


        public YCA_MsErrorWrongColorCombinationMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MsErrorWrongColorCombination, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    // Tuples are added without checks, so duplicate entries stay duplicated.
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Null input for the pins empties the list instead of adding entries.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Multisystem contains an invalid combination of colors: {{0}}. Valid combinations: Multiple times the same Yarn color, 2 or more different Yarn Carrier or Magazin colors, multiple times the same plating color containing yarn colors, multiple different plating colors each containing different yarn carrier and/or magazin colors";
        }
        #endregion
    }
}
