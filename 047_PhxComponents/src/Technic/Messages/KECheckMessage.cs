/*
 * Defines sealed evidence messages for the KEC check, one class per KECheckMessageKind value, each
 * passing EvidenceMessageKind.KEC, its own kind and true to the EvidenceMessage base. Every
 * constructor fills state held by the base: a fixed DevelopmentMessage text and the back-reference
 * pin positions. All classes but the first also fill a Context wrapper and the back-reference
 * selection queries. Those classes offer three overloads: one query with an optional single pin, a
 * query list with one required pin, and a query list with an optional sequence of pin tuples.
 * Single positions are stored as (X, Y, null) tuples, so they carry no ControlDataKind.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Region-row message built from pins only; unlike every other class here it takes no context and
/// no selection query.
/// </summary>
public sealed class KEC_RegionRowMismatchMessage : EvidenceMessage
{
    /// <summary>
    /// Turns the one position into a single pin tuple whose kind is null.
    /// </summary>
    public KEC_RegionRowMismatchMessage(
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RegionRowMismatch, true)
    {
        // The tuple widens X from uint to uint?, so a pin built from a Position always has a
        // non-null x.
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = $"Associated rows of region are equal";
    }

    /// <summary>
    /// Accepts ready-made pin tuples, which may have a null x and a ControlDataKind, and copies
    /// them in enumeration order.
    /// </summary>
    public KEC_RegionRowMismatchMessage(
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RegionRowMismatch, true)
    {
        // A null sequence is not an error. Instead of adding anything, the pin list is cleared,
        // which also drops any pins the base constructor may have placed there, so the message
        // ends with no pins.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else       
            BackReferencePins.PinPositions.Clear();

        DevelopmentMessage = $"Associated rows of region are equal";
    }

  
}

/// <summary>
/// Message for the row-count comparison between design and technical rows; its three overloads
/// differ only in how the queries and pins arrive.
/// </summary>
public sealed class KEC_CountDesignRowsGreaterCountTechnicRowsMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form. pinPosition is a nullable value, so passing null yields a message with
    /// one query and no pin.
    /// </summary>
    public KEC_CountDesignRowsGreaterCountTechnicRowsMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows, true)
    {
        // Value is read only after the null check, because reading Value of an empty nullable
        // throws.
        if(pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"The quantity of design rows is higher than the quantity of technical rows!";
        // Wraps the caller's object in a new instance of the Context property's type rather than
        // storing the object directly.
        Context = new(context);
        // This overload adds exactly one selection query.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// List form with a required position. Because Position&lt;uint&gt; is not nullable here, a
    /// call that passes a query list and a null pin binds to the tuple-sequence overload below.
    /// </summary>
    public KEC_CountDesignRowsGreaterCountTechnicRowsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"The quantity of design rows is higher than the quantity of technical rows!";
        Context = new(context);
        // Queries are appended one at a time in enumeration order; a list of three strings adds
        // three entries.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Tuple form. It adds the queries before the pins, and a null pinPositions clears the pin list
    /// instead of adding to it.
    /// </summary>
    public KEC_CountDesignRowsGreaterCountTechnicRowsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_CountDesignRowsGreaterCountTechnicRows, true)
    {
        DevelopmentMessage = $"The quantity of design rows is higher than the quantity of technical rows!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Each tuple is added unchanged, so an entry such as (null, 5, kind) keeps both its null x
        // and its kind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Message for a visual row in which no design row was found, with the same three-overload shape as
/// the row-count message.
/// </summary>
public sealed class KEC_NoDesignRowInVisualRowMessage : EvidenceMessage
{
    public KEC_NoDesignRowInVisualRowMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRowInVisualRow, true)
    {
        // With a null position no pin is added, but the query and context are still stored below.
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        // The development text is fixed for the class and does not include the context or the
        // queries.
        DevelopmentMessage = $"Keine Designreihe in Musterreihe gefunden!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Always produces exactly one pin, built from the given position with a null kind.
    /// </summary>
    public KEC_NoDesignRowInVisualRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRowInVisualRow, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Keine Designreihe in Musterreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// When pinPositions is null, this message carries its queries and context but no pins.
    /// </summary>
    public KEC_NoDesignRowInVisualRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRowInVisualRow, true)
    {
        DevelopmentMessage = $"Keine Designreihe in Musterreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Message for the case of more than one design row in one visual row; it differs from the
/// no-design-row message only in kind and text.
/// </summary>
public sealed class KEC_MultiDesignRowInVisualRowMessage : EvidenceMessage
{
    public KEC_MultiDesignRowInVisualRowMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultiDesignRowInVisualRow, true)
    {
        // Only a present position becomes a pin, with x widened to uint? and kind set to null.
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"Mehr als 1 Designreihe in Musterreihe gefunden!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The pin is added before the text, context and queries; none of these steps reads another, so
    /// their order has no effect on the result.
    /// </summary>
    public KEC_MultiDesignRowInVisualRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultiDesignRowInVisualRow, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Mehr als 1 Designreihe in Musterreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Pin tuples from the caller keep their own kind values, unlike the single-position overloads,
    /// which always store a null kind.
    /// </summary>
    public KEC_MultiDesignRowInVisualRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultiDesignRowInVisualRow, true)
    {
        DevelopmentMessage = $"Mehr als 1 Designreihe in Musterreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // The null branch clears the pin list rather than leaving it as the base constructor set
        // it up.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Message for design symbols found in a technical row, built the same way as the other KEC
/// messages.
/// </summary>
public sealed class KEC_DesignSymbolInTechnicRowMessage : EvidenceMessage
{
    public KEC_DesignSymbolInTechnicRowMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignSymbolInTechnicRow, true)
    {
        // A null position skips the pin, so the message can point at its selection query alone.
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"Designsymbole in Technikreihe gefunden!";
        Context = new(context);
        // The one query string is appended to the selection queries.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);

    }

    /// <summary>
    /// The position is required here; two queries and one position give two selection queries and
    /// one pin.
    /// </summary>
    public KEC_DesignSymbolInTechnicRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignSymbolInTechnicRow, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Designsymbole in Technikreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Queries go in first, then pins; a null pin sequence empties the pin list.
    /// </summary>
    public KEC_DesignSymbolInTechnicRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignSymbolInTechnicRow, true)
    {
        DevelopmentMessage = $"Designsymbole in Technikreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Message for needle actions found with a yarn color; only its kind and text differ from the
/// classes above.
/// </summary>
public sealed class KEC_YarnColorOnNeedleMessage : EvidenceMessage
{
    public KEC_YarnColorOnNeedleMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_YarnColorOnNeedle, true)
    {
        // Value is unwrapped only when a position is present.
        if(pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"Nadelaktionen mit Garnfarbe gefunden!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Builds one pin from the position, with a null kind, plus one query per list entry.
    /// </summary>
    public KEC_YarnColorOnNeedleMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_YarnColorOnNeedle, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Nadelaktionen mit Garnfarbe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Accepts pin tuples with optional x and kind; when the sequence is null, the pin list ends up
    /// empty.
    /// </summary>
    public KEC_YarnColorOnNeedleMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_YarnColorOnNeedle, true)
    {
        DevelopmentMessage = $"Nadelaktionen mit Garnfarbe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}

/// <summary>
/// Message for a visual row in which no technical row was found, the technical counterpart of the
/// no-design-row message.
/// </summary>
public sealed class KEC_NoTechnicRowInVisualRowMessage : EvidenceMessage
{
    public KEC_NoTechnicRowInVisualRowMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoTechnicRowInVisualRow, true)
    {
        // A missing position is allowed; only the pin is skipped.
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"Keine Technikreihe in Musterreihe gefunden!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Both the query list and the position are required by the signature here.
    /// </summary>
    public KEC_NoTechnicRowInVisualRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoTechnicRowInVisualRow, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Keine Technikreihe in Musterreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Tuple overload; a null pinPositions clears the pins after the queries are added.
    /// </summary>
    public KEC_NoTechnicRowInVisualRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoTechnicRowInVisualRow, true)
    {
        DevelopmentMessage = $"Keine Technikreihe in Musterreihe gefunden!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Message for an incomplete connection sequence; its text states that each sequence needs two
/// connection symbols and that the second one with the same background color is missing.
/// </summary>
public sealed class KEC_ConnectionPointNotCompleteMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form; a null position gives a message without a pin.
    /// </summary>
    public KEC_ConnectionPointNotCompleteMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointNotComplete, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"Jede Anschlusssequenz muss aus 2 Anschlusssymbolen bestehen. Es fehlt das zweite Anschlusssymbol mit derselben Hintergrundfarbe!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Stores exactly one pin, taken from the required position.
    /// </summary>
    public KEC_ConnectionPointNotCompleteMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointNotComplete, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Jede Anschlusssequenz muss aus 2 Anschlusssymbolen bestehen. Es fehlt das zweite Anschlusssymbol mit derselben Hintergrundfarbe!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Copies the caller's tuples in order, keeping any null x and kind values.
    /// </summary>
    public KEC_ConnectionPointNotCompleteMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointNotComplete, true)
    {
        DevelopmentMessage = $"Jede Anschlusssequenz muss aus 2 Anschlusssymbolen bestehen. Es fehlt das zweite Anschlusssymbol mit derselben Hintergrundfarbe!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Message for a connection sequence whose background color was already used; its text says every
/// sequence needs a different background color.
/// </summary>
public sealed class KEC_ConnectionPointNewColorRequiredMessage : EvidenceMessage
{
    /// <summary>
    /// The pin is added only when a position is given; the context and the single query are always
    /// stored.
    /// </summary>
    public KEC_ConnectionPointNewColorRequiredMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointNewColorRequired, true)
    {
        if (pinPosition is not null)
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = $"Jede Sequenz muss eine andere Hintergrundfarbe enthalten. Diese Farbe wurde bereits verwendet!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Each list entry becomes one selection query, next to a single pin from the position.
    /// </summary>
    public KEC_ConnectionPointNewColorRequiredMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointNewColorRequired, true)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = $"Jede Sequenz muss eine andere Hintergrundfarbe enthalten. Diese Farbe wurde bereits verwendet!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Tuple form; the queries are added first, and a null pin sequence leaves the message without
    /// pins.
    /// </summary>
    public KEC_ConnectionPointNewColorRequiredMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? x, uint y, ControlDataKind? kind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointNewColorRequired, true)
    {
        DevelopmentMessage = $"Jede Sequenz muss eine andere Hintergrundfarbe enthalten. Diese Farbe wurde bereits verwendet!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
