/*
 * Builds an evidence message of kind YCA for a multisystem color whose members hold more than one
 * yarn color. The affected color name is exposed through ColorName and registered as a parameter
 * of the same name. The pins to show are gathered from one position or a sequence, and both
 * constructors pass a true flag to the base.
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
    /// Multisystem Color contains more than one yarn Color
    /// </summary>
    public sealed class YCA_MSErrorDifferentYarnColorsMessage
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
        public YCA_MSErrorDifferentYarnColorsMessage(string ColorName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSErrorDifferentYarnColors, true)
        {
            // The argument ColorName hides the property, so this call formats the argument, not
            // the still unset property.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The text holds a literal {0}, because the doubled braces in the interpolated string
            // are escapes.
            DevelopmentMessage = $"Multisystem Color contains more than one yarn Color: {{0}}";
        }


        public YCA_MSErrorDifferentYarnColorsMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSErrorDifferentYarnColors, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            // Each tuple of the sequence is appended unchanged, so its control data is kept as
            // given.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // A null sequence leaves the message with an emptied pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Multisystem Color contains more than one yarn Color: {{0}}";
        }
        #endregion
    }
}
