/*
 * Defines nine sealed EvidenceMessage subclasses, each reporting one Module Arrangement check
 * failure under EvidenceMessageKind.MAC with its own MACheckMessageKind value and a fixed English
 * DevelopmentMessage. Every class offers the same three constructors, which differ only in how the
 * caller gives the back-references: one selection query with an optional pin, several queries with
 * one pin, or several queries with a list of pin tuples. Each constructor hands the two kinds and
 * true to the base, then fills the base-owned BackReferencePins.PinPositions and
 * BackReferenceStateSelections.SelectionQueries collections and wraps the caller's context. The
 * caller picks the overload that matches how many locations it has found.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Reports that the arrangement holds no repeat row; its kind is
    /// MACheckMessageKind.MAC_RepeatRowNotFound, and all three overloads set the same
    /// DevelopmentMessage.
    /// </summary>
    public sealed class MAC_RepeatRowNotFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-location overload: records at most one pin and exactly one selection query.
        /// </summary>
        public MAC_RepeatRowNotFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_RepeatRowNotFound,
                   true)
        {
            // A null position means the failure is tied to no pin, so only the selection query is
            // stored; a present position becomes a tuple whose controlDataKind slot is null.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "No repeat row in Module Arrangement found!";

            // Target-typed new wraps the caller's object in a fresh instance of the Context
            // property's type rather than assigning it directly.
            Context = new(context);
            // The single query is added as given, with no check on its content.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Many-queries overload: the position is a non-nullable struct, so exactly one pin is
        /// recorded whatever the query count.
        /// </summary>
        public MAC_RepeatRowNotFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_RepeatRowNotFound,
                   true)
        {
            // X goes into the first tuple slot, the one the third overload names rowIndex, and Y
            // into pinIndex; a position with X = 3 and Y = 7 is stored as (3, 7, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "No repeat row in Module Arrangement found!";

            Context = new(context);
            // Each query in the list is passed to SelectionQueries.Add through the Phx.Extensions
            // ForEach helper, so an empty list adds no query.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Full-tuple overload: unlike the other two, it keeps the caller's rowIndex and
        /// controlDataKind per pin, and either may be null in any tuple.
        /// </summary>
        public MAC_RepeatRowNotFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_RepeatRowNotFound,
                   true)
        {
            DevelopmentMessage = "No repeat row in Module Arrangement found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // When the pin collection is null, PinPositions is cleared instead of filled, so the
            // message carries no pin back-references; a non-null but empty collection adds
            // nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports that the arrangement holds no search row, with kind MAC_SearchRowNotFound; its
    /// constructors mirror those of the repeat-row message step for step.
    /// </summary>
    public sealed class MAC_SearchRowNotFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Records one selection query and, when given, one pin.
        /// </summary>
        public MAC_SearchRowNotFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_SearchRowNotFound,
                   true)
        {
            // With no position supplied, the message points at the state selection only.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "No search row in Module Arrangement found!";

            // The context is wrapped, not stored as the raw object.
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_SearchRowNotFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_SearchRowNotFound,
                   true)
        {
            // Added before the queries; the tuple's third slot is null because a Position carries
            // no ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "No search row in Module Arrangement found!";

            Context = new(context);
            // Queries are added one by one from the list.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_SearchRowNotFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_SearchRowNotFound,
                   true)
        {
            DevelopmentMessage = "No search row in Module Arrangement found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples are added unchanged, so two equal positions in the collection yield two equal
            // entries.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid symbol in the function column under kind
    /// MAC_InvalidSymbolInFunctionColumn.
    /// </summary>
    public sealed class MAC_InvalidSymbolInFunctionColumnMessage : EvidenceMessage
    {
        public MAC_InvalidSymbolInFunctionColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn,
                   true)
        {
            // Only a present position produces a pin entry.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid Symbol in Function-Column found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidSymbolInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn,
                   true)
        {
            // Position (X, Y) maps to (X, Y, null) in PinPositions.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid Symbol in Function-Column found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidSymbolInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn,
                   true)
        {
            // The text is identical across the three overloads, so the kind value, not the
            // overload, tells callers which check failed.
            DevelopmentMessage = "Invalid Symbol in Function-Column found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null collection empties PinPositions rather than leaving it as the base built it.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid symbol in an attribute row, kind MAC_InvalidSymbolInAttributeRow.
    /// </summary>
    public sealed class MAC_InvalidSymbolInAttributeRowMessage : EvidenceMessage
    {
        public MAC_InvalidSymbolInAttributeRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInAttributeRow,
                   true)
        {
            // Without a position, only the query back-reference is kept.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid Symbol in attribute row found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidSymbolInAttributeRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInAttributeRow,
                   true)
        {
            // The one position is always recorded in this overload.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid Symbol in attribute row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidSymbolInAttributeRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInAttributeRow,
                   true)
        {
            DevelopmentMessage = "Invalid Symbol in attribute row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Each caller tuple keeps its own rowIndex and controlDataKind.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid symbol in a general row, kind MAC_InvalidSymbolInRow, as distinct from
    /// the attribute, repeat and search row variants.
    /// </summary>
    public sealed class MAC_InvalidSymbolInRowMessage : EvidenceMessage
    {
        public MAC_InvalidSymbolInRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInRow,
                   true)
        {
            // Null position: no pin entry.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid Symbol in row found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidSymbolInRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInRow,
                   true)
        {
            // Stored as (X, Y, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid Symbol in row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidSymbolInRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInRow,
                   true)
        {
            DevelopmentMessage = "Invalid Symbol in row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null pin list clears the pins; otherwise all given tuples are appended.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid symbol in a repeat row, kind MAC_InvalidSymbolInRepeatRow.
    /// </summary>
    public sealed class MAC_InvalidSymbolInRepeatRowMessage : EvidenceMessage
    {
        public MAC_InvalidSymbolInRepeatRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInRepeatRow,
                   true)
        {
            // A pin is added only if the caller has one.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid Symbol in repeat row found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidSymbolInRepeatRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInRepeatRow,
                   true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid Symbol in repeat row found!";

            Context = new(context);
            // An empty query list leaves SelectionQueries without entries from this constructor.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidSymbolInRepeatRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInRepeatRow,
                   true)
        {
            DevelopmentMessage = "Invalid Symbol in repeat row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null clears PinPositions; a collection appends every tuple as given.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid symbol in a search row, kind MAC_InvalidSymbolInSearchRow.
    /// </summary>
    public sealed class MAC_InvalidSymbolInSearchRowMessage : EvidenceMessage
    {
        public MAC_InvalidSymbolInSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInSearchRow,
                   true)
        {
            // No position means no pin entry.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid Symbol in search row found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidSymbolInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInSearchRow,
                   true)
        {
            // One pin, with a null controlDataKind slot.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid Symbol in search row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidSymbolInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidSymbolInSearchRow,
                   true)
        {
            DevelopmentMessage = "Invalid Symbol in search row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Same null-clears, otherwise-append rule as the other full-tuple overloads.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid needle action in a row, kind MAC_InvalidNeedleActionInRow.
    /// </summary>
    public sealed class MAC_InvalidNeedleActionInRowMessage : EvidenceMessage
    {
        public MAC_InvalidNeedleActionInRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidNeedleActionInRow,
                   true)
        {
            // The pin is skipped when the position is null.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid NeedleAction in row found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidNeedleActionInRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidNeedleActionInRow,
                   true)
        {
            // X and Y fill the row and pin slots in that order.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid NeedleAction in row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidNeedleActionInRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidNeedleActionInRow,
                   true)
        {
            DevelopmentMessage = "Invalid NeedleAction in row found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Caller tuples pass through unchanged; null empties the pin list.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Reports an invalid color entry, kind MAC_InvalidColorEntry; unlike the others, its text
    /// names no row or column.
    /// </summary>
    public sealed class MAC_InvalidColorEntryMessage : EvidenceMessage
    {
        public MAC_InvalidColorEntryMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidColorEntry,
                   true)
        {
            // Only a supplied position yields a pin back-reference.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Invalid Color Entry found!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public MAC_InvalidColorEntryMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidColorEntry,
                   true)
        {
            // The position becomes (X, Y, null) before any query is added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid Color Entry found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public MAC_InvalidColorEntryMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? rowIndex, uint pinIndex, ControlDataKind? controlDataKind)> pinPositions)
            : base(EvidenceMessageKind.MAC,
                   MACheckMessageKind.MAC_InvalidColorEntry,
                   true)
        {
            DevelopmentMessage = "Invalid Color Entry found!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // With a null collection the message ends with an empty PinPositions; otherwise each
            // tuple is appended.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
