/*
 * Defines four evidence messages for segment-count checks: repetition segments, start segments
 * inside and outside form areas, and end segments outside form areas. Each class has the same
 * three constructors, which differ only in how back-references arrive: one query with an optional
 * pin, a query list with one required pin, or a query list with ready-made pin tuples. Every
 * constructor passes its own check kind and a true flag to the base. Each also sets a fixed German
 * development text and wraps the context in a weak reference, so the message alone never keeps
 * that object alive.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidAmountOfRepetitionSegmentsMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form: a null position leaves the pin list untouched, while X 2, Y 9 adds
        /// (2, 9, null). No null check is made on selectionQuery, so a null string is passed to Add
        /// as is.
        /// </summary>
        public KEC_InvalidAmountOfRepetitionSegmentsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Unzulässige Anzahl von Wiederhol-Segmenten";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Here the pin is a plain struct, so one pin is always added, and its X fills the slot the
        /// tuple constructor calls TlNumber. An empty query list adds no query, which leaves the
        /// message without a selection back-reference.
        /// </summary>
        public KEC_InvalidAmountOfRepetitionSegmentsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässige Anzahl von Wiederhol-Segmenten";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Tuple form: callers supply TlNumber, position and control data kind themselves. This
        /// makes it the only constructor that can set a control data kind or leave TlNumber empty.
        /// </summary>
        public KEC_InvalidAmountOfRepetitionSegmentsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments, true)
        {
            DevelopmentMessage = "Unzulässige Anzahl von Wiederhol-Segmenten";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pin list rather than adding to it. An empty sequence adds
            // nothing, so the list keeps whatever it already held.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Follows the same pattern for start segments inside form areas; only the check kind and the
    /// development text differ from the repetition message.
    /// </summary>
    public sealed class KEC_InvalidAmountOfStartSegmentsInsideFormMessage : EvidenceMessage
    {
        public KEC_InvalidAmountOfStartSegmentsInsideFormMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm, true)
        {
            // As in every single-query constructor here, Value is read only after the null check,
            // so a missing pin never throws.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Unzulässige Anzahl von Start-Segmenten in innerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KEC_InvalidAmountOfStartSegmentsInsideFormMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässige Anzahl von Start-Segmenten in innerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Queries are added without filtering, so duplicate strings in the list end up as
        /// duplicate entries.
        /// </summary>
        public KEC_InvalidAmountOfStartSegmentsInsideFormMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm, true)
        {
            DevelopmentMessage = "Unzulässige Anzahl von Start-Segmenten in innerhalb Form Bereichen";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Given pins go in unchanged. For example, (null, 5, kind) keeps its empty TlNumber
            // and its control data kind.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// This is the counterpart of the inside-form message for areas outside the form, and it is
    /// raised with its own check kind.
    /// </summary>
    public sealed class KEC_InvalidAmountOfStartSegmentsOutsideFormMessage : EvidenceMessage
    {
        public KEC_InvalidAmountOfStartSegmentsOutsideFormMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Unzulässige Anzahl von Start-Segmenten in außerhalb Form Bereichen";
            // Because Context holds only a weak reference, readers must handle a target that the
            // garbage collector has already reclaimed.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KEC_InvalidAmountOfStartSegmentsOutsideFormMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässige Anzahl von Start-Segmenten in außerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KEC_InvalidAmountOfStartSegmentsOutsideFormMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm, true)
        {
            DevelopmentMessage = "Unzulässige Anzahl von Start-Segmenten in außerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Covers end segments outside form areas and offers the same three ways to attach
    /// back-references as its siblings.
    /// </summary>
    public sealed class KEC_InvalidAmountOfEndSegmentsOutsideFormMessage : EvidenceMessage
    {
        public KEC_InvalidAmountOfEndSegmentsOutsideFormMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Unzulässige Anzahl von End-Segmenten in außerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KEC_InvalidAmountOfEndSegmentsOutsideFormMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm, true)
        {
            // The required pin is added first. Even X 0, Y 0 gives the real entry (0, 0, null),
            // not an absent pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässige Anzahl von End-Segmenten in außerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KEC_InvalidAmountOfEndSegmentsOutsideFormMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm, true)
        {
            DevelopmentMessage = "Unzulässige Anzahl von End-Segmenten in außerhalb Form Bereichen";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Here too a null sequence clears the pin list, while an empty one leaves the list as
            // it was.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
