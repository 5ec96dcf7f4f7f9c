/*
 * Builds a precondition evidence message that carries two integer pattern widths, one taken at the
 * start and one at the end. Both constructors keep each width twice: as a named string parameter
 * through AddParameter, and as a typed property that callers can read without parsing. Each then
 * attaches the pin positions the message points back to and sets a German development text. The
 * constructors differ only in how those pins arrive, either as one position or as a ready-made
 * collection of tuples whose column and state may be null.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_DifferntStartEndPatternWidthMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-pin form: the position's X and Y become one back-reference tuple, with the state
        /// slot left null.
        /// </summary>
        public PRE_DifferntStartEndPatternWidthMessage(int StartWidth, int EndWidth, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DifferntStartEndPatternWidth, false)
        {
            AddParameter("StartWidth", StartWidth.ToString());
            AddParameter("EndWidth", EndWidth.ToString());
            this.StartWidth = StartWidth;
            this.EndWidth = EndWidth;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The placeholders {0} and {1} are numbered in the same order as the StartWidth and
            // EndWidth parameters added above.
            DevelopmentMessage = "Musterbreite am Anfang ({0} Nadeln) und Ende ({1} Nadeln) sind unterschiedlich. Dies führt zu Problemen beim Sequenzstricken.";
        }

        public PRE_DifferntStartEndPatternWidthMessage(int StartWidth, int EndWidth, IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DifferntStartEndPatternWidth, false)
        {
            AddParameter("StartWidth", StartWidth.ToString());
            AddParameter("EndWidth", EndWidth.ToString());
            this.StartWidth = StartWidth;
            this.EndWidth = EndWidth;

            if (pinPositions != null)
            {
                // Each tuple is added unchanged, including a null X or state; an empty sequence
                // adds nothing.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence empties the pin list rather than leaving it as the base
                // constructor set it up.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Musterbreite am Anfang ({0} Nadeln) und Ende ({1} Nadeln) sind unterschiedlich. Dies führt zu Problemen beim Sequenzstricken.";
        }

        public int StartWidth { get; private set; }
        public int EndWidth { get; private set; }
    }
}
