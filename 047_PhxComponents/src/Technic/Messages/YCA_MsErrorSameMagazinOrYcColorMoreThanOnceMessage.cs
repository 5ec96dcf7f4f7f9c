/*
 * Builds an evidence message of kind YCA for a multisystem color that lists one yarn carrier or
 * magazin color more than once. The color name becomes both the ColorName property and a
 * parameter, and each constructor gives the base the same kinds and a true flag. Pins are added
 * from a single position or from a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Error Messages concerning the Errors during Yarn Carrier Area Calculation
    /// Multisystem Color contains the same Yarn Carrier or Magazin color more than once
    /// </summary>
    public sealed class YCA_MsErrorSameMagazinOrYcColorMoreThanOnceMessage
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
        public YCA_MsErrorSameMagazinOrYcColorMoreThanOnceMessage(string ColorName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MsErrorSameMagazinOrYcColorMoreThanOnce, true)
        {
            // This reads the constructor argument, which shadows the property; a null name fails
            // with NullReferenceException before the property is set.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            // The position's X is stored as a uint? and the control data as null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Multisystem Color contains the same Yarn Carrier or Magazin color more than once: {{0}}";
        }


        public YCA_MsErrorSameMagazinOrYcColorMoreThanOnceMessage(string ColorName, System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MsErrorSameMagazinOrYcColorMoreThanOnce, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    // Tuples are added without checks, so a duplicated position appears twice in
                    // the pin list.
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // A null sequence adds no pins and clears the list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Multisystem Color contains the same Yarn Carrier or Magazin color more than once: {{0}}";
        }
        #endregion
    }
}
