/*
 * Defines sealed precondition evidence messages, each of which passes the PRE message kind, its
 * own CheckPreConditionsMessageKind value and true to the EvidenceMessage base, then fills the
 * inherited back-reference collections. Every class except the knitting-element one has the same
 * three constructor shapes: one selection query with an optional pin, a list of queries with one
 * required pin, or a list of queries with a sequence of pin tuples. Pins built from a
 * Position<uint> always get a null Kind, while tuples from the caller are handed to Add unchanged.
 * A context object is held only through a WeakReference, so readers of Context must handle a
 * target that has been collected.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Reports the knitting-element precondition with pins only. Unlike the other messages here it
/// takes no context object and records no selection queries, so Context and
/// BackReferenceStateSelections stay as the base leaves them.
/// </summary>
public sealed class PRE_KnittingElementMissingMessage : EvidenceMessage
{
    /// <summary>
    /// Records exactly one pin. The Position&lt;uint&gt; is not nullable, so a pin is always added;
    /// its uint X is widened into the tuple's uint? slot, and Kind is null because a bare position
    /// carries no control-data kind.
    /// </summary>
    public PRE_KnittingElementMissingMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingElementMissing, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Internal error: Required module not found";
    }
    
    public PRE_KnittingElementMissingMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingElementMissing, true)
    {
        // A null sequence is not rejected. The else branch clears PinPositions, so the message
        // ends with no pins, even if the base constructor had placed some there.
        if (pinPositions != null)
        {
            // Each yielded tuple is passed to Add as it is, Kind included. For example, a caller
            // tuple (3, 7, someKind) keeps someKind, unlike pins built from a Position<uint>.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Internal error: Required module not found";
    }
}

/// <summary>
/// Precondition message for carriage directions combined with several inside areas. It links back
/// both to pins in the pattern and to state selection queries, and keeps the checking context only
/// weakly.
/// </summary>
public sealed class PRE_DirectionsWithMultiInsideAreasMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form. The pin is optional, so a null pinPosition yields a message that points
    /// only at the selection query.
    /// </summary>
    public PRE_DirectionsWithMultiInsideAreasMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DirectionsWithMultiInsideAreas, true)
    {
        if (pinPosition.HasValue)
        {
            // Value is read only after the HasValue check, because reading Value on an empty
            // nullable throws InvalidOperationException.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Carriage direction not allowed for multi inside areas";

        // Wrapping the context in a WeakReference means this message does not keep it alive. Code
        // reading Context must use TryGetTarget and cope with a false result.
        Context = new System.WeakReference<object>(context);
        // The query string is appended as given, with no null or duplicate check in this
        // constructor.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// List form with a required pin. Unlike the first constructor, pinPosition is not nullable, so
    /// exactly one pin is always recorded next to the queries from the list.
    /// </summary>
    public PRE_DirectionsWithMultiInsideAreasMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DirectionsWithMultiInsideAreas, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Carriage direction not allowed for multi inside areas";

        Context = new System.WeakReference<object>(context);
        // The Add method group is passed straight to ForEach, so each query is appended in
        // enumeration order. For example, a list of two queries adds two SelectionQueries entries.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Fully list-based form for a check that found several offending pins. The pin sequence may be
    /// null, which the code below handles instead of rejecting.
    /// </summary>
    public PRE_DirectionsWithMultiInsideAreasMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DirectionsWithMultiInsideAreas, true)
    {
        DevelopmentMessage = "Carriage direction not allowed for multi inside areas";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Only pinPositions is null-checked in this constructor; selectionQueryList above goes to
        // ForEach unchecked.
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
/// Precondition message tied to the ThreadDeliverYarnfeeder kind. The same German
/// DevelopmentMessage text is repeated in all three constructors, so any change to it must be made
/// in each one.
/// </summary>
public sealed class PRE_ThreadDeliverYarnfeederMessage : EvidenceMessage
{
    public PRE_ThreadDeliverYarnfeederMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ThreadDeliverYarnfeeder, true)
    {
        // With pinPosition null, this constructor still records the context and the single query,
        // leaving the message with an empty pin list.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'Schuss mit Umhängen' wird gleichzeitiges Stricken mit Fadenführer nicht empfohlen. Zum Verriegeln wird statt Umhängen dann Splitten verwendet.";

        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_ThreadDeliverYarnfeederMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ThreadDeliverYarnfeeder, true)
    {
        // Position<uint> is a struct and this parameter is not nullable, so the caller cannot omit
        // the pin. Whatever position is passed, including a default one, becomes one pin with a
        // null Kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Bei 'Schuss mit Umhängen' wird gleichzeitiges Stricken mit Fadenführer nicht empfohlen. Zum Verriegeln wird statt Umhängen dann Splitten verwendet.";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pins here come straight from the caller, so their Kind values may be non-null. This is the
    /// only constructor of this class that can carry a control-data kind per pin.
    /// </summary>
    public PRE_ThreadDeliverYarnfeederMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ThreadDeliverYarnfeeder, true)
    {
        DevelopmentMessage = "Bei 'Schuss mit Umhängen' wird gleichzeitiges Stricken mit Fadenführer nicht empfohlen. Zum Verriegeln wird statt Umhängen dann Splitten verwendet.";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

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
/// Precondition message for an invalid warp colour. Apart from its message kind and its German
/// DevelopmentMessage text, it follows the same three constructor shapes as the classes above.
/// </summary>
public sealed class PRE_WarpInvalidColorUsedMessage : EvidenceMessage
{
    /// <summary>
    /// A call such as new PRE_WarpInvalidColorUsedMessage(ctx, query, null) produces zero pins, one
    /// selection query and a weakly held ctx.
    /// </summary>
    public PRE_WarpInvalidColorUsedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed, true)
    {
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Kettfadentechnik: es wurde eine ungültige Farbe verwendet. Für Kettbewegungen sind aktuell nur Fadenführerfarben der Schienen 5 bis 8 zulässig.";

        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_WarpInvalidColorUsedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed, true)
    {
        // The pin is added before DevelopmentMessage, Context and the queries are set, and it
        // always gets a null Kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Kettfadentechnik: es wurde eine ungültige Farbe verwendet. Für Kettbewegungen sind aktuell nur Fadenführerfarben der Schienen 5 bis 8 zulässig.";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_WarpInvalidColorUsedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed, true)
    {
        DevelopmentMessage = "Kettfadentechnik: es wurde eine ungültige Farbe verwendet. Für Kettbewegungen sind aktuell nur Fadenführerfarben der Schienen 5 bis 8 zulässig.";

        Context = new System.WeakReference<object>(context);
        // Each query from the list is appended in order. A list of three queries gives three
        // SelectionQueries entries, independent of how many pins follow.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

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
/// Precondition message whose DevelopmentMessage says the width of the drawn warp movements must
/// match the warp guide used. Its constructors mirror those of the warp colour message.
/// </summary>
public sealed class PRE_WarpInvalidPositionCntMessage : EvidenceMessage
{
    public PRE_WarpInvalidPositionCntMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpInvalidPositionCnt, true)
    {
        // The nullable pin lets a check report a width mismatch that it can tie to a selection
        // query but not to a specific position.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Kettfadentechnik: die Breite der eingezeichneten Kettbewegungen muss zum verwendeten Kettfadenführer passen.";

        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_WarpInvalidPositionCntMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpInvalidPositionCnt, true)
    {
        // X and Y are copied from the struct one by one into a new tuple, so the message keeps no
        // link to the caller's Position value.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Kettfadentechnik: die Breite der eingezeichneten Kettbewegungen muss zum verwendeten Kettfadenführer passen.";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_WarpInvalidPositionCntMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpInvalidPositionCnt, true)
    {
        DevelopmentMessage = "Kettfadentechnik: die Breite der eingezeichneten Kettbewegungen muss zum verwendeten Kettfadenführer passen.";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // For example, pins (0, 4, null) and (1, 4, null) are both passed to Add, giving two
            // back-references to pattern positions in the order the sequence yields them.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Precondition message for rows with a vertical movement, tied to the AdfVerticalMove kind. As in
/// the other classes, true is always passed to the base together with the PRE kind.
/// </summary>
public sealed class PRE_AdfVerticalMoveMessage : EvidenceMessage
{
    public PRE_AdfVerticalMoveMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_AdfVerticalMove, true)
    {
        // The pin is optional here, as in every single-query constructor in this file.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "In Reihen mit vertikaler Fdf-Bewegung darf nur 'Flottung ohne Umhängen' enthalten sein.";

        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_AdfVerticalMoveMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_AdfVerticalMove, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "In Reihen mit vertikaler Fdf-Bewegung darf nur 'Flottung ohne Umhängen' enthalten sein.";

        // The WeakReference is created fresh in each constructor, so two messages built from the
        // same context hold separate weak references to it.
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_AdfVerticalMoveMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_AdfVerticalMove, true)
    {
        DevelopmentMessage = "In Reihen mit vertikaler Fdf-Bewegung darf nur 'Flottung ohne Umhängen' enthalten sein.";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // Caller tuples keep their own Kind, so pins from this constructor may differ in Kind
            // from those built from a Position<uint> by the other two.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}

/// <summary>
/// Precondition message for an S0 entry in a row that also has needle actions, tied to the
/// S0WithNeedleAction kind and built like the other classes here.
/// </summary>
public sealed class PRE_S0WithNeedleActionMessage : EvidenceMessage
{
    public PRE_S0WithNeedleActionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_S0WithNeedleAction, true)
    {
        if (pinPosition.HasValue)
        {
            // A pin, when given, gets a null Kind, just like the single-pin pins of the other
            // messages.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "In einer Reihe mit Strick- oder Umhängeaktionen ist S0 eingetragen, dies ist nicht zulässig!";

        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_S0WithNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_S0WithNeedleAction, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "In einer Reihe mit Strick- oder Umhängeaktionen ist S0 eingetragen, dies ist nicht zulässig!";

        Context = new System.WeakReference<object>(context);
        // Every query in the list is stored, but only the one pinPosition is recorded as a pin.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_S0WithNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_S0WithNeedleAction, true)
    {
        DevelopmentMessage = "In einer Reihe mit Strick- oder Umhängeaktionen ist S0 eingetragen, dies ist nicht zulässig!";

        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // Each tuple is forwarded to Add, so the pins follow the order in which the caller's
            // sequence yields them.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Without a pin sequence the message still carries its context and queries, so it
            // points at the state selections alone.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
