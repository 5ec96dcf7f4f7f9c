/*
 * Defines the KEC check messages: each is a sealed EvidenceMessage whose constructors do all the
 * work. Every constructor passes the KEC category, the class's own KECheckMessageKind and true to
 * the base, sets a fixed German DevelopmentMessage, and records back references to the state
 * selection queries and pin positions involved. Most classes offer three constructor shapes: one
 * query with an optional position, a list of queries with one required position, or a list of
 * queries with a prepared sequence of pin tuples. The subtype message takes pins only, and the
 * needle-count message also records a multiple as a parameter. No members other than constructors
 * and one property are defined here.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Reports that the regions do not all start at the same position with a valid needle action, as
/// the message text states.
/// </summary>
public sealed class KEC_InvalidRegionStartPosMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form: a null pinPosition leaves the pin list untouched, so a message can point
    /// at a selection without marking a pin.
    /// </summary>
    public KEC_InvalidRegionStartPosMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidRegionStartPos, true)
    {
        // The tuple's third element is the ControlDataKind? slot, and default makes it null. For
        // example, position (3, 7) is stored as (3, 7, null).
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Alle Regions müssen auf der selben Position mit einer gültigen Nadelaktion beginnen";
        // The caller's context object is wrapped through a target-typed new, whose type is the
        // Context property's own type.
        Context = new(context);
        // Exactly one query is appended here, while the other two constructors append a whole
        // list.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// List form with a required position: Position&lt;uint&gt; is not nullable here, so exactly
    /// one pin is always added, before the queries are appended.
    /// </summary>
    public KEC_InvalidRegionStartPosMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidRegionStartPos, true)
    {
        // X is converted from uint to the tuple's uint? slot, so a pin added this way never has a
        // null X.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Alle Regions müssen auf der selben Position mit einer gültigen Nadelaktion beginnen";
        Context = new(context);
        // Each query is passed to SelectionQueries.Add in enumeration order. The sequence is
        // enumerated once here, so the caller must not pass null.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuple form: callers that already hold pin tuples, possibly with a null X or a set
    /// ControlDataKind, pass them through unchanged.
    /// </summary>
    public KEC_InvalidRegionStartPosMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidRegionStartPos, true)
    {
        DevelopmentMessage = "Alle Regions müssen auf der selben Position mit einer gültigen Nadelaktion beginnen";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence clears the pin list instead of adding to it, so the message ends with no
        // pins at all. A non-null but empty sequence adds nothing and leaves the list as it was.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports a needle count that is not the required multiple of the first "all needles" region. The
/// required factor travels with the message.
/// </summary>
public sealed class KEC_InvalidUsedNeedleCntMessage : EvidenceMessage
{
    /// <summary>
    /// Holds the factor passed to the constructor. It has a private setter and is assigned only
    /// during construction.
    /// </summary>
    public int Multiple { get; private set; }

    /// <summary>
    /// Same three shapes as the other messages, each with the factor as an extra first parameter.
    /// The factor is both stored and added as a text parameter.
    /// </summary>
    public KEC_InvalidUsedNeedleCntMessage(int Multiple, object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidUsedNeedleCnt, true)
    {
        // The factor is stored under the name "Multiple" as invariant-free ToString text. For
        // example, 2 becomes "2". This is the only parameter any message in this document adds.
        AddParameter("Multiple", Multiple.ToString());
        // The constructor parameter shares the property's name, so this. is needed to reach the
        // property rather than assign the parameter to itself.
        this.Multiple = Multiple;

        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        // The {0} placeholder in the text marks where the factor belongs. The text itself is
        // stored unformatted.
        DevelopmentMessage = "Die Anzahl der verwendeten Nadeln muss zur ersten Region 'alle Nadeln' genau das {0}-fache betragen";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Like the single-query form but with a required position and a query list. The factor is
    /// recorded before any back reference.
    /// </summary>
    public KEC_InvalidUsedNeedleCntMessage(int Multiple, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidUsedNeedleCnt, true)
    {
        AddParameter("Multiple", Multiple.ToString());
        this.Multiple = Multiple;

        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Die Anzahl der verwendeten Nadeln muss zur ersten Region 'alle Nadeln' genau das {0}-fache betragen";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuple form. The factor is recorded first, so it is present even when pinPositions is null
    /// and the pin list gets cleared.
    /// </summary>
    public KEC_InvalidUsedNeedleCntMessage(int Multiple, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidUsedNeedleCnt, true)
    {
        AddParameter("Multiple", Multiple.ToString());
        this.Multiple = Multiple;

        DevelopmentMessage = "Die Anzahl der verwendeten Nadeln muss zur ersten Region 'alle Nadeln' genau das {0}-fache betragen";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Null clears the pins. Otherwise each tuple is appended as given, including any null X or
        // non-null ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports that too many repeat needle ranges are defined, using the same three constructor shapes
/// as the region-start message.
/// </summary>
public sealed class KEC_TooManyRepeatRangesMessage : EvidenceMessage
{
    /// <summary>
    /// An absent pinPosition still yields a message with its context and one selection query.
    /// </summary>
    public KEC_TooManyRepeatRangesMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_TooManyRepeatRanges, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Es sind zu viele Wiederhol-Nadel-Bereiche definiert";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The single position is required and stored with a null ControlDataKind, followed by every
    /// query from the list.
    /// </summary>
    public KEC_TooManyRepeatRangesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_TooManyRepeatRanges, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Es sind zu viele Wiederhol-Nadel-Bereiche definiert";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Null pin sequence clears the pins. Otherwise the tuples are copied one by one after the
    /// queries are recorded.
    /// </summary>
    public KEC_TooManyRepeatRangesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_TooManyRepeatRanges, true)
    {
        DevelopmentMessage = "Es sind zu viele Wiederhol-Nadel-Bereiche definiert";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports that a module of type "Technik" has no subtype set. Unlike the others, it carries no
/// context object and no selection queries, only pins.
/// </summary>
public sealed class KEC_SubTypeMissingMessage : EvidenceMessage
{
    /// <summary>
    /// Records exactly one pin, built from the position with a null ControlDataKind. Context and
    /// SelectionQueries are not touched.
    /// </summary>
    public KEC_SubTypeMissingMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_SubTypeMissing, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Module vom Typ 'Technik' benötigen einen gesetzten Untertyp";
    }

    /// <summary>
    /// Pins are handled before the message text here, unlike the other tuple constructors. Neither
    /// step depends on the other.
    /// </summary>
    public KEC_SubTypeMissingMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_SubTypeMissing, true)
    {
        // As elsewhere, null empties the pin list and a sequence appends each tuple in order.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();

        DevelopmentMessage = "Module vom Typ 'Technik' benötigen einen gesetzten Untertyp";
    }
}

/// <summary>
/// Reports a needle action that is not allowed in a function column.
/// </summary>
public sealed class KEC_InvalidNeedleActionInFunctionColumnMessage : EvidenceMessage
{
    /// <summary>
    /// The pin is added before Context and the query are set. None of these steps reads another, so
    /// the order carries no meaning.
    /// </summary>
    public KEC_InvalidNeedleActionInFunctionColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInFunctionColumn, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        // The $ prefix has no interpolation holes, so the resulting string is identical to the
        // plain literal used by the sibling constructors.
        DevelopmentMessage = $"Unzulässige Nadelaktion in Funktionsspalte";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Required position plus query list: the result has exactly one pin and as many queries as the
    /// list yields.
    /// </summary>
    public KEC_InvalidNeedleActionInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInFunctionColumn, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Unzulässige Nadelaktion in Funktionsspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuple form for function-column needle actions. Passing null for pinPositions leaves the
    /// message with queries but no pins.
    /// </summary>
    public KEC_InvalidNeedleActionInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInFunctionColumn, true)
    {
        DevelopmentMessage = "Unzulässige Nadelaktion in Funktionsspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports a colour that is not allowed in a function column.
/// </summary>
public sealed class KEC_InvalidColorInFunctionColumnMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form: the pin is skipped when pinPosition is null, and the query is always
    /// added even if it is null.
    /// </summary>
    public KEC_InvalidColorInFunctionColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorInFunctionColumn, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Unzulässige Farbe in Funktionsspalte";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The position is mandatory here, so callers without a position must use the single-query or
    /// tuple form instead.
    /// </summary>
    public KEC_InvalidColorInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorInFunctionColumn, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Unzulässige Farbe in Funktionsspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pins come from the caller's tuples, or the list is cleared when null is passed.
    /// </summary>
    public KEC_InvalidColorInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorInFunctionColumn, true)
    {
        DevelopmentMessage = "Unzulässige Farbe in Funktionsspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports a needle action that is not allowed in a repeat column. It mirrors the function-column
/// message apart from its kind and text.
/// </summary>
public sealed class KEC_InvalidNeedleActionInRepeatColumnMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form with an optional pin, as in the other message classes.
    /// </summary>
    public KEC_InvalidNeedleActionInRepeatColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInRepeatColumn, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Unzulässige Nadelaktion in Wiederholspalte";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// One fixed pin plus all listed queries, with the pin's ControlDataKind left null.
    /// </summary>
    public KEC_InvalidNeedleActionInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInRepeatColumn, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Unzulässige Nadelaktion in Wiederholspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuple form. The queries are recorded before the pins are copied or cleared.
    /// </summary>
    public KEC_InvalidNeedleActionInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInRepeatColumn, true)
    {
        DevelopmentMessage = "Unzulässige Nadelaktion in Wiederholspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports a yarn colour not allowed in comb-thread modules, where the text says only worsted yarns
/// are permitted.
/// </summary>
public sealed class KEC_InvalidColorUsedMessage : EvidenceMessage
{
    /// <summary>
    /// Builds the message for one selection query, adding a pin only when a position is given.
    /// </summary>
    public KEC_InvalidColorUsedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorUsed, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        // The rule text is repeated verbatim in all three constructors, so a wording change must
        // be made in each.
        DevelopmentMessage = "Unzulässige Farbe verwendet: in Kammfadenmodulen sind nur Kammgarne zulässig";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The position is required, and the queries come from an enumerable that must not be null.
    /// </summary>
    public KEC_InvalidColorUsedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorUsed, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Unzulässige Farbe verwendet: in Kammfadenmodulen sind nur Kammgarne zulässig";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuple form with the same null-clears behaviour as every other tuple constructor in this
    /// document.
    /// </summary>
    public KEC_InvalidColorUsedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidColorUsed, true)
    {
        DevelopmentMessage = "Unzulässige Farbe verwendet: in Kammfadenmodulen sind nur Kammgarne zulässig";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Reports a symbol that is not allowed in a repeat column.
/// </summary>
public sealed class KEC_InvalidSymbolInRepeatColumnMessage : EvidenceMessage
{
    /// <summary>
    /// The context is wrapped and the single query appended regardless of whether a pin is
    /// recorded.
    /// </summary>
    public KEC_InvalidSymbolInRepeatColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatColumn, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Unzulässiges Symbol in Wiederholspalte";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Adds one pin from the required position, then appends the listed queries in enumeration
    /// order.
    /// </summary>
    public KEC_InvalidSymbolInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatColumn, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Unzulässiges Symbol in Wiederholspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuple form: passing null for pinPositions yields a message with context and queries but an
    /// empty pin list.
    /// </summary>
    public KEC_InvalidSymbolInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataReferencedOrAdded)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatColumn, true)
    {
        DevelopmentMessage = "Unzulässiges Symbol in Wiederholspalte";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Each supplied tuple is added as-is, so any ControlDataKind the caller set is kept rather
        // than replaced with null.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
