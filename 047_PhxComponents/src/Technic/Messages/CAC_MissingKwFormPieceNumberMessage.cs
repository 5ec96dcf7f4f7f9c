/*
 * Builds a CAC evidence message reporting that a form piece number is missing. All three
 * constructors store the English development text, keep a weak reference to the context, and add
 * selection queries and pins. They differ only in whether the pin comes from an optional position,
 * a required position, or a sequence of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that the form piece number is missing.
    /// </summary>
    public sealed class CAC_MissingKwFormPieceNumberMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_MissingKwFormPieceNumberMessage(object context, string selectionQuery, Position<uint>?  pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingKwFormPieceNumber, true)
        {
            // A pin is recorded only for a non-null position. For example, (4, 9) is stored as (4,
            // 9, null).
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "CA form piece number missing!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);

        }

        public CAC_MissingKwFormPieceNumberMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingKwFormPieceNumber, true)
        {
            // A single required position always yields exactly one pin, whose control kind is
            // null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "CA form piece number missing!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        }

        public CAC_MissingKwFormPieceNumberMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingKwFormPieceNumber, true)
        {

            DevelopmentMessage = "CA form piece number missing!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // The caller's tuples are kept as they are, so x may be null and a control kind may be
            // set. A null sequence clears the pin list instead.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

        }

        #endregion


    }
}
