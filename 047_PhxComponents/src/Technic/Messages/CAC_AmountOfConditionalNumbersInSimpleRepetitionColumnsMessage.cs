/*
 * Builds a CAC evidence message for alternative numbers in simple repetition columns. Its German
 * text says that, for each search color, these numbers must occur in equal count. Every
 * constructor sets the development text, keeps the context only through a weak reference, and
 * records selection queries and pins for back-referencing. Pins come from an optional single
 * position, a required single position, or a tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_AmountOfConditionalNumbersInSimpleRepetitionColumnsMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_AmountOfConditionalNumbersInSimpleRepetitionColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns, true)
        {
            // With a null position the message carries no pin from this constructor, only the
            // single selection query.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Alternative Nummern in Einfachwiederholspalten müssen je Suchfarbe in jeweils gleicher Anzahl vorkommen!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Because the position here is not nullable, exactly one pin (X, Y, null) is always added
        /// before the queries.
        /// </summary>
        public CAC_AmountOfConditionalNumbersInSimpleRepetitionColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Alternative Nummern in Einfachwiederholspalten müssen je Suchfarbe in jeweils gleicher Anzahl vorkommen!";

            this.Context = new System.WeakReference<object>(context);

            // Each query in the list is appended in the order given.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_AmountOfConditionalNumbersInSimpleRepetitionColumnsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)>pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns, true)
        {

            DevelopmentMessage = "Alternative Nummern in Einfachwiederholspalten müssen je Suchfarbe in jeweils gleicher Anzahl vorkommen!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Unlike the single-position constructors, the tuples here may hold a null x and a
            // control kind. A null sequence clears the pin list rather than adding anything.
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
