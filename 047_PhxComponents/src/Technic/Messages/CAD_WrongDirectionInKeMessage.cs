/*
 * Builds the evidence message for a knitting element whose carriage direction disagrees with the
 * direction evaluated for a pattern color. Each constructor records the row number, needle
 * position and color twice: once as string parameters for the message text and once as typed
 * properties. It then attaches pin back-references from either one position or a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The message if the carriage direction does not cconfirm to the pattern color.
    /// </summary>
    public sealed class CAD_WrongDirectionInKeMessage : EvidenceMessage
    {
        public CAD_WrongDirectionInKeMessage(int RowNumber, int ErrorPos, ushort PatternColor, Position<uint> pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongDirectionInKe, true)
        {
            // The parameters are added in the order RowNumber, ErrorPos, PatternColor, the same
            // order as the {0}, {1} and {2} placeholders in the development text. For row 12,
            // position 340 and color 7, the stored values are "12", "340" and "7".
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(ErrorPos), ErrorPos.ToString());
            AddParameter(nameof(PatternColor), PatternColor.ToString());

            this.RowNumber = RowNumber;
            this.ErrorPos = ErrorPos;
            this.PatternColor = PatternColor;
            // Adds one pin entry: X, then Y, with no control data kind.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            // Doubled braces inside the interpolated string produce literal {0}, {1} and {2}
            // placeholders rather than inserted values.
            DevelopmentMessage = $"The carriage direction of the knitting element in row {{0}} at needle position {{1}} does not confirm with the evaluated carriage direction for the pattern color {{2}}";
        }

        public CAD_WrongDirectionInKeMessage(int RowNumber, int ErrorPos, ushort PatternColor, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongDirectionInKe, true)
        {
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(ErrorPos), ErrorPos.ToString());
            AddParameter(nameof(PatternColor), PatternColor.ToString());

            this.RowNumber = RowNumber;
            this.ErrorPos = ErrorPos;
            this.PatternColor = PatternColor;
            // A non-null sequence appends each tuple in enumeration order. A null one clears the
            // pin list, so the message carries no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"The carriage direction of the knitting element in row {{0}} at needle position {{1}} does not confirm with the evaluated carriage direction for the pattern color {{2}}";
        }

        /// <summary>
        /// Gets the Row in matlab patterndata
        /// </summary>
        public int RowNumber { get; private set; }
        /// <summary>
        /// Gets the error position in matlab patterndata
        /// </summary>
        public int ErrorPos { get; private set; }
        /// <summary>
        /// Gets the pattern color.
        /// </summary>
        public ushort PatternColor { get; private set; }
    }
}
