/*
 * Builds an evidence message of kind YCA, identified by the message kind YCA_MsErrorPlatingWrong,
 * for a multisystem whose mix of colors is invalid. The color name is kept as ColorName and as a
 * parameter, and pins come from one position or a sequence. Both constructors give a true flag to
 * the base.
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
    public sealed class YCA_MsErrorPlatingWrongMessage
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
        public YCA_MsErrorPlatingWrongMessage(string ColorName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MsErrorPlatingWrong, true)
        {
            // The argument hides the property of the same name, so the parameter is taken from the
            // argument; null throws here.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The development text matches that of YCA_MsErrorWrongColorCombinationMessage word
            // for word; only the message kind given to the base tells the two apart. The {{0}}
            // escape keeps a literal {0} placeholder.
            DevelopmentMessage = $"Multisystem contains an invalid combination of colors: {{0}}. Valid combinations: Multiple times the same Yarn color, 2 or more different Yarn Carrier or Magazin colors, multiple times the same plating color containing yarn colors, multiple different plating colors each containing different yarn carrier and/or magazin colors";
        }


        public YCA_MsErrorPlatingWrongMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MsErrorPlatingWrong, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            if (pinPositions != null)
            {
                // Each tuple of the sequence is appended as it is, including its X, which may be
                // null.
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // For a null sequence the pin list is cleared instead.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Multisystem contains an invalid combination of colors: {{0}}. Valid combinations: Multiple times the same Yarn color, 2 or more different Yarn Carrier or Magazin colors, multiple times the same plating color containing yarn colors, multiple different plating colors each containing different yarn carrier and/or magazin colors";
        }
        #endregion
    }
}
