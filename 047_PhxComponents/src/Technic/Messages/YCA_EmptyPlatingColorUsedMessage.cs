/*
 * Builds an evidence message of kind YCA naming an empty plating color found in the pattern, with
 * the color kept as a property and a parameter. Both constructors give the base the same kinds and
 * a true flag, then add the back-reference pins from one position or from a sequence.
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
    /// An empty Plating Color was used in the pattern
    /// </summary>
    public sealed class YCA_EmptyPlatingColorUsedMessage
        : EvidenceMessage
    {
        #region Properties
        public string Color { get; private set; }
        #endregion

        #region Constructors
        public YCA_EmptyPlatingColorUsedMessage(string Color, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_EmptyPlatingColorUsed, true)
        {
            AddParameter("Color", Color.ToString());
            this.Color = Color;

            // One position becomes one entry: its X and Y, with the control data left null through
            // default.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"An empty Plating Color was used in the pattern: {{0}}";
        }


        public YCA_EmptyPlatingColorUsedMessage(string Color, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_EmptyPlatingColorUsed, true)
        {
            // The parameter is added before the property is set, so a null color stops the
            // constructor at ToString with neither recorded.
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
                // A null sequence adds no pins and clears the pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"An empty Plating Color was used in the pattern: {{0}}";
        }
        #endregion
    }
}
