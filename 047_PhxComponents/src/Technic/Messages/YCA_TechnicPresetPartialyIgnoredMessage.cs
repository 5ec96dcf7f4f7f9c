/*
 * Builds an evidence message of kind YCA telling that an existing technic preset was partly
 * ignored, with the ignored colors given as one string. Both constructors pass false as the third
 * base argument, store that string as the ColorsIgnored property and parameter, and attach pins
 * from one position or a sequence.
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
    /// The Existing Technic Preset had to be partially ignored.
    /// </summary>
    public sealed class YCA_TechnicPresetPartialyIgnoredMessage
        : EvidenceMessage
    {
        #region Properties
        public string ColorsIgnored { get; private set; }
        #endregion

        #region Constructors
        public YCA_TechnicPresetPartialyIgnoredMessage(string ColorsIgnored, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicPresetPartialyIgnored, false)
        {
            // The argument shadows the property of the same name; its text goes to the parameter
            // unchanged, and null throws NullReferenceException.
            AddParameter("ColorsIgnored", ColorsIgnored.ToString());
            this.ColorsIgnored = ColorsIgnored;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The doubled braces produce a literal ({0}) placeholder, not the ignored colors.
            DevelopmentMessage = $"The Existing Technic Preset had to be partially ignored: ({{0}})";
        }


        public YCA_TechnicPresetPartialyIgnoredMessage(string ColorsIgnored, System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicPresetPartialyIgnored, false)
        {
            AddParameter("ColorsIgnored", ColorsIgnored.ToString());
            this.ColorsIgnored = ColorsIgnored;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Given a null sequence, no pins are added and the list is cleared.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"The Existing Technic Preset had to be partially ignored: ({{0}})";
        }
        #endregion
    }
}
