/*
 * Builds a CAC evidence message for a search color that has more than one entry in its executing
 * area. Its German text says that only the first entry of an identical search color is evaluated
 * within a shared form piece and layer. It passes false as the base constructor's third argument,
 * whereas every other message class here passes true. The three constructors share the same steps:
 * set the text, store the context weakly, add queries, and add pins from whichever form the caller
 * has.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that more than one color for an knit area is defined for a form piece.
    /// </summary>
    public sealed class CAC_InvalidMultipleColorPerKnitAreaKWMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_InvalidMultipleColorPerKnitAreaKWMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMultipleColorPerKnitAreaKW, false)
        {
            // The pin is optional here. A position of (12, 0) is stored as (12, 0, null), and a
            // null position adds nothing.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Nur der erste Eintrag im ausführenden Bereich der identischen Suchfarbe wird innerhalb eines gemeinsames Formteils und Lage ausgewertet!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_InvalidMultipleColorPerKnitAreaKWMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMultipleColorPerKnitAreaKW, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Nur der erste Eintrag im ausführenden Bereich der identischen Suchfarbe wird innerhalb eines gemeinsames Formteils und Lage ausgewertet!";

            // A weak reference lets the context be collected while this message still exists, so
            // readers must check whether the target is still there.
            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// The selection queries are added before the pins. Pin tuples keep their own x, which may
        /// be null, and their control kind.
        /// </summary>
        public CAC_InvalidMultipleColorPerKnitAreaKWMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMultipleColorPerKnitAreaKW, false)
        {

            DevelopmentMessage = "Nur der erste Eintrag im ausführenden Bereich der identischen Suchfarbe wird innerhalb eines gemeinsames Formteils und Lage ausgewertet!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // When no sequence is passed, Clear empties the pin list, so the message references no
            // cells.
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
