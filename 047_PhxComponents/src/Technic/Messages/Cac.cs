/*
 * Defines eight sealed evidence messages for the CAC check kind, each tied to its own
 * CACheckMessageKind value and carrying a fixed DevelopmentMessage text, a weak reference to the
 * caller's context, selection queries and pin positions. Every class offers three constructors
 * that differ only in how selections and pins are supplied: one query with an optional single pin,
 * many queries with one required pin, or many queries with an optional pin sequence. Each
 * constructor first runs the EvidenceMessage base constructor with EvidenceMessageKind.CAC, the
 * class's own kind and true. Its body then fills the BackReferencePins.PinPositions and
 * BackReferenceStateSelections.SelectionQueries collections inherited from that base. Pins are
 * stored as (X, Y, Kind) tuples; the single-pin paths always write a null Kind, while the sequence
 * path keeps whatever Kind and X each tuple carries.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_RangeMarksInvalidSizeXMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_RangeMarksInvalidSizeXMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidSizeX, true)
        {
            // The pin is optional here; when it is null no entry is added, so the message carries
            // only its selection query and no pin position.
            if (pinPosition != null)
            {
                // The Position is flattened into a tuple with a null Kind, e.g. a pin at X=5, Y=12
                // is stored as (5, 12, null), matching the tuple shape the sequence constructor
                // accepts.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text for this kind, independent of the arguments; it says the widths of the
            // first-repeat range and the following-repeat range must be identical.
            DevelopmentMessage = "Die Breite von Bereich ´Erste Wiederholung´ und Bereich ´Folgende Wiederholung´ muss identisch sein";
            // Only a weak reference is held, so the message does not keep the context alive;
            // readers must use TryGetTarget and cope with a target that has already been
            // collected.
            Context = new WeakReference<object>(context);
            // The query is stored unresolved and exactly as given, with no null or empty check in
            // this constructor.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Variant for several selections sharing one pin; the pin is a non-nullable Position, so
        /// unlike the first constructor a pin entry is always added.
        /// </summary>
        public CAC_RangeMarksInvalidSizeXMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidSizeX, true)
        {
            // Kind is again null here; e.g. a Position with X=0, Y=3 becomes (0, 3, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Die Breite von Bereich ´Erste Wiederholung´ und Bereich ´Folgende Wiederholung´ muss identisch sein";
            Context = new WeakReference<object>(context);
            // Each query from the sequence is appended in enumeration order through the
            // collection's Add method group.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Variant taking pins already in tuple form, so callers can supply a Kind or a null X,
        /// which the other two constructors cannot express.
        /// </summary>
        public CAC_RangeMarksInvalidSizeXMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidSizeX, true)
        {
            DevelopmentMessage = "Die Breite von Bereich ´Erste Wiederholung´ und Bereich ´Folgende Wiederholung´ muss identisch sein";
            Context = new WeakReference<object>(context);
            // Queries are added before pins here, the reverse of the order used by the other two
            // constructors.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence and an empty one differ: null clears the pin list, while an empty
            // sequence adds nothing and leaves the list as it was.
            if (pinPositions != null)
            {
                // Each tuple is stored unchanged, including its Kind and a possibly null X; e.g.
                // (null, 7, someKind) keeps X null and Kind set.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clear empties PinPositions entirely, so any entry already present when this body
                // runs is removed and the message ends with no pins.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_RangeMarksInvalidSizeYMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_RangeMarksInvalidSizeYMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidSizeY, true)
        {
            // Checking for null first keeps the Value access below from running on an empty
            // nullable, which would throw InvalidOperationException.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text for the height variant; it says the heights of the first-repeat range and
            // the following-repeat range must be identical.
            DevelopmentMessage = "Die Höhe von Bereich ´Erste Wiederholung´ und Bereich ´Folgende Wiederholung´ muss identisch sein";
            Context = new WeakReference<object>(context);
            // Exactly one query is added by this constructor, whatever the pin argument was.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Requires a pin; for a list ["segment=2", "sequence=ss4"] and a pin at X=4, Y=9, both
        /// queries are appended and the pin is added as (4, 9, null).
        /// </summary>
        public CAC_RangeMarksInvalidSizeYMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidSizeY, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Die Höhe von Bereich ´Erste Wiederholung´ und Bereich ´Folgende Wiederholung´ muss identisch sein";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Accepts a nullable pin sequence whose tuples keep the caller's Kind, which the
        /// single-pin constructors always leave null.
        /// </summary>
        public CAC_RangeMarksInvalidSizeYMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidSizeY, true)
        {
            DevelopmentMessage = "Die Höhe von Bereich ´Erste Wiederholung´ und Bereich ´Folgende Wiederholung´ muss identisch sein";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Passing null leaves the message with no pin at all, whereas the first
                // constructor with a null pin only skips adding one.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_RangeMarksFirstRangeKindMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_RangeMarksFirstRangeKindMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksFirstRangeKind, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text saying the first repeat range must be of type Start; it is identical in
            // all three constructors of this class.
            DevelopmentMessage = "Der erste Wiederholbereich muss vom Typ Start sein";
            // As in the other constructors, the message holds no strong link to the context; once
            // the context is collected the reference yields no target.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksFirstRangeKindMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksFirstRangeKind, true)
        {
            // Added unconditionally because the Position parameter cannot be null in this
            // overload.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Der erste Wiederholbereich muss vom Typ Start sein";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksFirstRangeKindMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksFirstRangeKind, true)
        {
            DevelopmentMessage = "Der erste Wiederholbereich muss vom Typ Start sein";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Only the null case clears; a non-null sequence is appended to whatever the list
            // already holds.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_WrongColorInRepeatColumnMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_WrongColorInRepeatColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WrongColorInRepeatColumn, true)
        {
            if (pinPosition != null)
            {
                // Y is taken as is and X is carried into the tuple's X slot, with Kind left null.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text reporting a disallowed color in the repeat column.
            DevelopmentMessage = "Unzulässige Farbe in Rapportspalte";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_WrongColorInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WrongColorInRepeatColumn, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Unzulässige Farbe in Rapportspalte";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins given here may carry a Kind, letting a caller mark what kind of control data each
        /// pin refers to; the other constructors cannot.
        /// </summary>
        public CAC_WrongColorInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WrongColorInRepeatColumn, true)
        {
            DevelopmentMessage = "Unzulässige Farbe in Rapportspalte";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin sequence leaves the message without any pin entries after
                // construction.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_RangeMarkAndRepeatColumnUsedMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_RangeMarkAndRepeatColumnUsedMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarkAndRepeatColumnUsed, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed English text stating that range marks and repeat-column definitions may not
            // both be used in one ColorArrangement.
            DevelopmentMessage = "Definitions of range marks and in the repeat column in one ColorArrangement are not allowed!";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Same many-queries, one-pin shape as in the other classes; only the kind passed to the
        /// base and the text differ.
        /// </summary>
        public CAC_RangeMarkAndRepeatColumnUsedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarkAndRepeatColumnUsed, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Definitions of range marks and in the repeat column in one ColorArrangement are not allowed!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarkAndRepeatColumnUsedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarkAndRepeatColumnUsed, true)
        {
            DevelopmentMessage = "Definitions of range marks and in the repeat column in one ColorArrangement are not allowed!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Tuples are added one by one in enumeration order, so their order in PinPositions
                // follows the caller's sequence.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_MissingSymbolInReferenceColumnMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_MissingSymbolInReferenceColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingSymbolInReferenceColumn, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text reporting that a color segment is used while the reference column lacks a
            // definition.
            DevelopmentMessage = "Color segment is used: a definition in the reference column is missing";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_MissingSymbolInReferenceColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingSymbolInReferenceColumn, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Color segment is used: a definition in the reference column is missing";
            Context = new WeakReference<object>(context);
            // Every element of the list becomes its own entry in SelectionQueries; an empty list
            // adds no queries.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_MissingSymbolInReferenceColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingSymbolInReferenceColumn, true)
        {
            DevelopmentMessage = "Color segment is used: a definition in the reference column is missing";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Null is the only value that triggers the clearing branch below.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_MissingColorInColorColumnMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_MissingColorInColorColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingColorInColorColumn, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text reporting a position that has a needle action but no color.
            DevelopmentMessage = "Position with needle action but without color ist not valid";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_MissingColorInColorColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingColorInColorColumn, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Position with needle action but without color ist not valid";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Here both the query list and the pins are sequences, so one message can point at several
        /// selections and several positions at once.
        /// </summary>
        public CAC_MissingColorInColorColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingColorInColorColumn, true)
        {
            DevelopmentMessage = "Position with needle action but without color ist not valid";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // After this branch the message has queries but no pins.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }

    /// <summary>
    /// Abstraction of an message.
    /// </summary>
    public sealed class CAC_KnittingAndTransferInSameRowMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvidenceMessage"/> class.
        /// Das <paramref name="selectionQuery"/> muss erst im CheckingController aufgelöst werden um die SelectionID bestimmen zu können.
        /// </summary>
        /// <param name="selectionQuery">Auswahl für die der Fehler zutrifft, zb. segment=2 oder sequence=ss4 oder 2:0,3:0.</param>
        public CAC_KnittingAndTransferInSameRowMessage(object context, string selectionQuery, Position<uint>? pinPosition = null)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_KnittingAndTransferInSameRow, true)
        {
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // Fixed text reporting knitting and transfer definitions in the same row, which are
            // not allowed together.
            DevelopmentMessage = "Knitting and transfer definitions not allowed in same row";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_KnittingAndTransferInSameRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_KnittingAndTransferInSameRow, true)
        {
            // One pin with a null Kind, e.g. X=2, Y=6 gives (2, 6, null), followed by every query
            // from the list.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Knitting and transfer definitions not allowed in same row";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_KnittingAndTransferInSameRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_KnittingAndTransferInSameRow, true)
        {
            DevelopmentMessage = "Knitting and transfer definitions not allowed in same row";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Each supplied tuple is appended without conversion, unlike the Position
                // overloads, which build the tuple themselves.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing instead of skipping means a null argument leaves PinPositions empty,
                // not merely unchanged.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
