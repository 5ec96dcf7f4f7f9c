/*
 * Defines seven sealed evidence messages, each reporting one structural problem in a repetition
 * element that uses a start/end range. Each class passes the shared PER category, its own
 * PatternElementRepetitionMessageKind and the flag true to the EvidenceMessage base. It then sets
 * a fixed developer text, holds the caller's context through a weak reference, and fills the
 * inherited selection-query and pin collections that point back to the faulty spot. Every class
 * offers the same three constructors: one query with an optional pin, several queries with one
 * pin, or several queries with a sequence of pin tuples. The classes share no state; each instance
 * only fills the collections it inherits.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Reports a repetition element with a start/end range that has no RepeatRange2. Its constructors
/// differ only in how many selection queries and pins they accept; all pass the same category, kind
/// and flag to the base.
/// </summary>
public sealed class PER_MissingRepeatRange2InComplexMessage : EvidenceMessage
{
    /// <summary>
    /// Takes one selection query and a nullable pin position, so a caller can report the problem
    /// with or without a location.
    /// </summary>
    public PER_MissingRepeatRange2InComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingRepeatRange2InComplex, true)
    {
        // Only a position that has a value becomes a pin; a null pinPosition leaves the pin list
        // as it is, and the query is still recorded below.
        if (pinPosition.HasValue)
        {
            // X is cast to uint? so the tuple fits the (uint?, uint, ControlDataKind?) element
            // shape used by the third overload, with null for the control kind. For example, a
            // position with X 3 and Y 7 is stored as (3, 7, null).
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range: none RepeatRange2 found!";
        // The context is held through a WeakReference, so this message does not keep the context
        // object alive. Whoever reads Context must use TryGetTarget and handle a target that has
        // already been collected.
        this.Context = new WeakReference<object>(context);
        // The query is added exactly as given; this constructor does not check it for null or
        // empty text.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Takes several selection queries but exactly one pin. The position is not nullable here, so a
    /// pin is always recorded.
    /// </summary>
    public PER_MissingRepeatRange2InComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingRepeatRange2InComplex, true)
    {
        // X is a plain uint here and converts implicitly to the uint? element of the target tuple,
        // so no cast is written.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range: none RepeatRange2 found!";
        this.Context = new WeakReference<object>(context);
        // The method group passes each query to SelectionQueries.Add in enumeration order. Nothing
        // here removes duplicates, so repeated queries are added again.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Takes ready-made pin tuples. This is the only overload where a caller can leave the first
    /// coordinate null or set a control kind; the other two always fill X and leave the kind null.
    /// </summary>
    public PER_MissingRepeatRange2InComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingRepeatRange2InComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range: none RepeatRange2 found!";
        this.Context = new WeakReference<object>(context);
        // Queries are copied before the pins are handled, so they are recorded whether or not a
        // pin sequence is supplied.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // A null pinPositions is the only case that empties the pin list. An empty sequence adds
        // nothing and leaves any existing entries in place.
        if (pinPositions != null)
        {
            // Each tuple is added unchanged, in enumeration order. For example, [(1, 4, null),
            // (null, 9, some kind)] yields two pins, and the second has no X.
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Clear also drops any pins the list already held after base construction, so a
            // message built with null pins carries no pins at all.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Same three-constructor layout as the RepeatRange2 message above, but it reports a
/// start/end-range repetition element with no StartRange. Only the kind passed to the base and the
/// developer text differ.
/// </summary>
public sealed class PER_MissingStartRangeInComplexMessage : EvidenceMessage
{
    public PER_MissingStartRangeInComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingStartRangeInComplex, true)
    {
        // As in the first class, the pin is optional and is added only when the position has a
        // value.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range: none StartRange found!";
        // The context is again held weakly, so readers must expect that the target may be gone.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_MissingStartRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingStartRangeInComplex, true)
    {
        // The single pin is always added; its control kind is null and its X is always set.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range: none StartRange found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_MissingStartRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingStartRangeInComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range: none StartRange found!";
        this.Context = new WeakReference<object>(context);
        // Queries go in before any pins, so a null pin sequence still leaves every query recorded.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // With null pins, the list ends up empty rather than keeping whatever it held before.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Reports a start/end-range repetition element with no EndRange. It is built like the two classes
/// above, with its own kind and developer text.
/// </summary>
public sealed class PER_MissingEndRangeInComplexMessage : EvidenceMessage
{
    public PER_MissingEndRangeInComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingEndRangeInComplex, true)
    {
        if (pinPosition.HasValue)
        {
            // This overload records a pin only when pinPosition has a value. The cast gives the
            // tuple the same (uint?, uint, ControlDataKind?) shape as the list overload.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range: none EndRange found!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_MissingEndRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingEndRangeInComplex, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range: none EndRange found!";
        this.Context = new WeakReference<object>(context);
        // Each query in the sequence is added in the order it is enumerated.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_MissingEndRangeInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_MissingEndRangeInComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range: none EndRange found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence clears the pin list. Passing an empty sequence instead keeps any
            // pins already present.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Reports that the repetition element has a different number of RepeatRange1 and RepeatRange2
/// entries. The counting itself happens outside this class; the message only carries the kind,
/// text, context and back references.
/// </summary>
public sealed class PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplexMessage : EvidenceMessage
{
    public PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplex, true)
    {
        if (pinPosition.HasValue)
        {
            // A position of X 2 and Y 5 would be stored as (2, 5, null); with no position, no pin
            // is added.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range: different count of repeat ranges 1 and 2!";
        this.Context = new WeakReference<object>(context);
        // Exactly one query is recorded by this overload.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplex, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range: different count of repeat ranges 1 and 2!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pins arrive as full tuples here, so a pin may carry a control kind or lack an X.
    /// </summary>
    public PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range: different count of repeat ranges 1 and 2!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // This branch runs only for a null sequence. It empties the pin list completely.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Reports a RepeatRange1 that has more than one adjacent StartRange. It keeps the same constructor
/// pattern and differs only in kind and developer text.
/// </summary>
public sealed class PER_RepeatRange1WithMultipleAdjacentStartRangesInComplexMessage : EvidenceMessage
{
    public PER_RepeatRange1WithMultipleAdjacentStartRangesInComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange1WithMultipleAdjacentStartRangesInComplex, true)
    {
        if (pinPosition.HasValue)
        {
            // The control kind is left null for pins built from a Position<uint>.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange1 has multiple adjacent StartRanges!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_RepeatRange1WithMultipleAdjacentStartRangesInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange1WithMultipleAdjacentStartRangesInComplex, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange1 has multiple adjacent StartRanges!";
        this.Context = new WeakReference<object>(context);
        // Queries are added in enumeration order after the one pin.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_RepeatRange1WithMultipleAdjacentStartRangesInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange1WithMultipleAdjacentStartRangesInComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange1 has multiple adjacent StartRanges!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Clearing on null means the message ends with no pin entries at all.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Reports a RepeatRange1 that has more than one adjacent RepeatRange2, with the same three
/// constructors and their shared rules on pins and queries.
/// </summary>
public sealed class PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplexMessage : EvidenceMessage
{
    public PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplex, true)
    {
        if (pinPosition.HasValue)
        {
            // A pin is added only when a position is supplied; otherwise the message carries just
            // the query.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange1 has multiple adjacent RepeatRange2!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplex, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange1 has multiple adjacent RepeatRange2!";
        this.Context = new WeakReference<object>(context);
        // Each supplied query becomes its own selection entry, so one message can point at several
        // elements.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange1 has multiple adjacent RepeatRange2!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null pin sequence leaves this message with an empty pin list.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Reports a RepeatRange2 that has more than one adjacent EndRange. It follows the same pattern as
/// the other six classes, with its own kind and developer text.
/// </summary>
public sealed class PER_RepeatRange2WithMultipleAdjacentEndRangesInComplexMessage : EvidenceMessage
{
    public PER_RepeatRange2WithMultipleAdjacentEndRangesInComplexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange2WithMultipleAdjacentEndRangesInComplex, true)
    {
        if (pinPosition.HasValue)
        {
            // The nullable position becomes one pin tuple with a null control kind, only when it
            // has a value.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, (uint)pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange2 has multiple adjacent EndRanges!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_RepeatRange2WithMultipleAdjacentEndRangesInComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange2WithMultipleAdjacentEndRangesInComplex, true)
    {
        // The non-nullable overload always records its single pin before setting the text and
        // context.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange2 has multiple adjacent EndRanges!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_RepeatRange2WithMultipleAdjacentEndRangesInComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
        : base(EvidenceMessageKind.PER,
               PatternElementRepetitionMessageKind.PER_RepeatRange2WithMultipleAdjacentEndRangesInComplex, true)
    {
        this.DevelopmentMessage = "In Repetition modul with start/end range:  RepeatRange2 has multiple adjacent EndRanges!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // Pin tuples are copied one by one in the order the sequence yields them.
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Clearing here removes every pin, including any the base construction may have placed
            // in the list.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
