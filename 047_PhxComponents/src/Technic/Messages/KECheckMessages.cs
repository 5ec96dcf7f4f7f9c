/*
 * Defines the evidence messages the KE check raises for connection-point and delayed cast-off
 * problems, each a sealed EvidenceMessage that fixes its kind, its check kind and a boolean flag
 * through the base constructor. Every class offers the same three constructors: one selection
 * query with an optional pin, several queries with exactly one pin, or several queries with a
 * sequence of pin tuples. Each constructor sets the German DevelopmentMessage text, keeps the
 * caller's context only through a WeakReference, and appends to the BackReferencePins and
 * BackReferenceStateSelections collections that EvidenceMessage supplies.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Raised when the carriage directions do not match the connection symbol that is set; passes true
/// as the third base argument, as the other connection-point message does, while the three delayed
/// cast-off messages pass false.
/// </summary>
public sealed class KEC_ConnectionPointCarDirNotConformWithCpTypeMessage : EvidenceMessage
{
    /// <summary>
    /// A null pinPosition adds no pin, so the message carries only the selection query; a position
    /// such as (4, 12) is stored as the triple (4, 12, null), the same shape the tuple-sequence
    /// constructor adds.
    /// </summary>
    public KEC_ConnectionPointCarDirNotConformWithCpTypeMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType, true)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "Schlittenrichtungen passen nicht zu gesetztem Anschlusssymbol.";
        // Holding the context weakly lets it be collected while the message is still alive, so
        // anyone reading Context must check that the target still exists.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// Unlike the single-query form, the pin is required here, so exactly one pin is added; the
    /// queries are appended in the order the sequence yields them.
    /// </summary>
    public KEC_ConnectionPointCarDirNotConformWithCpTypeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Schlittenrichtungen passen nicht zu gesetztem Anschlusssymbol.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Tuples are added as given, keeping their PatternId and DataKind, whereas the position-based
    /// constructors always store null as the third element.
    /// </summary>
    public KEC_ConnectionPointCarDirNotConformWithCpTypeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointCarDirNotConformWithCpType, true)
    {
        this.DevelopmentMessage = "Schlittenrichtungen passen nicht zu gesetztem Anschlusssymbol.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence clears the pin list rather than leaving it untouched, so the message
        // ends with no pins; an empty sequence adds nothing.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Raised when the connection symbol does not fit the connection-point type; it uses the
/// KEC_ConnectionPointConstantDirWrongUse check kind and passes true to the base.
/// </summary>
public sealed class KEC_ConnectionPointConstantDirWrongUseMessage : EvidenceMessage
{
    /// <summary>
    /// Same pin handling as the other single-query constructors: with no position only the query is
    /// recorded, and position (X, Y) becomes (X, Y, null).
    /// </summary>
    public KEC_ConnectionPointConstantDirWrongUseMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse, true)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "Anschlusssymbol passt nicht zu Anschlusspunkttyp.";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public KEC_ConnectionPointConstantDirWrongUseMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Anschlusssymbol passt nicht zu Anschlusspunkttyp.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Null pinPositions empties the pin list, while a non-null sequence is appended entry by entry
    /// without conversion.
    /// </summary>
    public KEC_ConnectionPointConstantDirWrongUseMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointConstantDirWrongUse, true)
    {
        this.DevelopmentMessage = "Anschlusssymbol passt nicht zu Anschlusspunkttyp.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Raised when delayed cast-off is used but the function column carrying the row-offset insert-mode
/// symbol is absent; this message and the two that follow pass false as the base flag.
/// </summary>
public sealed class KEC_DelayedCastOffMissingFunctionColumnMessage : EvidenceMessage
{
    public KEC_DelayedCastOffMissingFunctionColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn, false)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "Für das verzögerte Abwerfen wird die Funktionsspalte benötigt mit dem Symbol 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen'.";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// The position is not nullable here, so a pin is always recorded alongside the listed queries.
    /// </summary>
    public KEC_DelayedCastOffMissingFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn, false)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Für das verzögerte Abwerfen wird die Funktionsspalte benötigt mit dem Symbol 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen'.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public KEC_DelayedCastOffMissingFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingFunctionColumn, false)
    {
        this.DevelopmentMessage = "Für das verzögerte Abwerfen wird die Funktionsspalte benötigt mit dem Symbol 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen'.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Differs from the missing-column message only in its check kind and text: the column exists, but
/// the insert-mode symbol for inserting after n pattern rows is absent from it.
/// </summary>
public sealed class KEC_DelayedCastOffMissingSymbolMessage : EvidenceMessage
{
    public KEC_DelayedCastOffMissingSymbolMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingSymbol, false)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "Für das verzögerte Abwerfen fehlt in der Funktionsspalte das  Symbol 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen'.";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public KEC_DelayedCastOffMissingSymbolMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingSymbol, false)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Für das verzögerte Abwerfen fehlt in der Funktionsspalte das  Symbol 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen'.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Pin tuples go in unchanged; null clears the pin list so no back reference to a pin remains.
    /// </summary>
    public KEC_DelayedCastOffMissingSymbolMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingSymbol, false)
    {
        this.DevelopmentMessage = "Für das verzögerte Abwerfen fehlt in der Funktionsspalte das  Symbol 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen'.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Covers the reverse case: the row-offset insert-mode symbol is used in the function column, but
/// the module properties do not have delayed cast-off selected.
/// </summary>
public sealed class KEC_DelayedCastOffMissingValueMessage : EvidenceMessage
{
    /// <summary>
    /// With a null position the message points only at the state selection named by selectionQuery.
    /// </summary>
    public KEC_DelayedCastOffMissingValueMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingValue, false)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "Bei Verwendung des Symbols 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen' in der Funktionsspalte muss in den Moduleigenschaften 'Verzögertes Abwerfen' ausgewählt sein.";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public KEC_DelayedCastOffMissingValueMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingValue, false)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Bei Verwendung des Symbols 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen' in der Funktionsspalte muss in den Moduleigenschaften 'Verzögertes Abwerfen' ausgewählt sein.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Pins are appended as given, or the list is cleared when pinPositions is null.
    /// </summary>
    public KEC_DelayedCastOffMissingValueMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DelayedCastOffMissingValue, false)
    {
        this.DevelopmentMessage = "Bei Verwendung des Symbols 'Einfügemodus mit Reihen-Offset, Einfügen nach n Musterreihen' in der Funktionsspalte muss in den Moduleigenschaften 'Verzögertes Abwerfen' ausgewählt sein.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
