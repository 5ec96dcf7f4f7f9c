/*
 * Builds an evidence message of kind YCA naming an empty multisystem color found in the pattern.
 * The color name is stored once as the Color property and once as a parameter named Color. The
 * pins that locate the problem come from either one position or a sequence, and the base receives
 * a true flag in both cases.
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
    /// An empty Multisystem Color was used in the pattern
    /// </summary>
    public sealed class YCA_EmptyMultisystemColorUsedMessage
        : EvidenceMessage
    {
        /// <summary>
        /// EN: The name of the <see cref="Archytas.Model.Data.PatternData.Color"/>   
        /// DE: Der Name der <see cref="Archytas.Model.Data.PatternData.Color"/> 
        /// </summary>
        public string Color { get; private set; }

        #region Constructors
        public YCA_EmptyMultisystemColorUsedMessage(string Color, Position<uint> pinPosition)
              : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_EmptyMultisystemColorUsed, true)
        {
            // Color here is the constructor argument, which hides the property of the same name;
            // string ToString returns the same text, and a null name throws
            // NullReferenceException.
            AddParameter("Color", Color.ToString());
            this.Color = Color;

            // One position becomes one entry holding its X and Y, with the control data left null
            // through default.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"An empty Multisystem Color was used in the pattern: {{0}}";
        }


        public YCA_EmptyMultisystemColorUsedMessage(string Color, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
              : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_EmptyMultisystemColorUsed, true)
        {
            AddParameter("Color", Color.ToString());
            this.Color = Color;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // With a null sequence no pins are added and the pin list is emptied.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"An empty Multisystem Color was used in the pattern: {{0}}";
        }
        #endregion
    }
}
