/*
 * Builds an evidence message of kind YCA for a multisystem color with an invalid number of member
 * colors. Both constructors send the same kind and a true flag to the base, store the color name
 * as property and parameter, and add pins from one position or every tuple of a sequence. The
 * development text is written last.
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
    /// Multisystem Color contains invalid number of member Colors
    /// </summary>
    public sealed class YCA_MSErrorWrongNumberOfColorsMessage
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
        public YCA_MSErrorWrongNumberOfColorsMessage(string ColorName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSErrorWrongNumberOfColors, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            // The tuple's control data is default, which for a nullable ControlDataKind is null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // After escaping, the text ends in a literal {0} placeholder; the color name is not
            // spliced in.
            DevelopmentMessage = $"Multisystem Color contains invalid number of member Colors: {{0}}";
        }

        public YCA_MSErrorWrongNumberOfColorsMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSErrorWrongNumberOfColors, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Passing null for the sequence adds nothing and clears the pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Multisystem Color contains invalid number of member Colors: {{0}}";
        }
        #endregion
    }
}
