/*
 * Defines the evidence messages the MA check raises for module-arrangement problems, each a sealed
 * EvidenceMessage passing the MAC kind, its own check kind and true to the base constructor. Most
 * classes take a context, held only through a WeakReference, together with selection queries and
 * pin positions given in one of three shapes, and fill the BackReferencePins and
 * BackReferenceStateSelections collections from the base. MAC_InvalidColumnCountMessage is the
 * exception: it records only pins and its text, with no context and no selection queries.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Raised when the module arrangement contains no technic row.
/// </summary>
public sealed class MAC_NoTechnicRowMessage : EvidenceMessage
{
    /// <summary>
    /// A null pinPosition adds no pin; position (2, 5) is stored as the triple (2, 5, null).
    /// </summary>
    public MAC_NoTechnicRowMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_NoTechnicRow, true)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "No technic row in Module Arrangement!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public MAC_NoTechnicRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_NoTechnicRow, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "No technic row in Module Arrangement!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Tuples from pinPositions are added unchanged; null clears the pin list, so the message then
    /// refers only to the selection queries.
    /// </summary>
    public MAC_NoTechnicRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_NoTechnicRow, true)
    {
        this.DevelopmentMessage = "No technic row in Module Arrangement!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Raised when the module arrangement's column number is below 1; it sets neither Context nor any
/// selection query, so consumers can locate it only through its pins.
/// </summary>
public sealed class MAC_InvalidColumnCountMessage : EvidenceMessage
{
    /// <summary>
    /// Exactly one pin is added, converted from (X, Y) to (X, Y, null).
    /// </summary>
    public MAC_InvalidColumnCountMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidColumnCount, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Column number in Module Arrangement must be >= 1!";
    }
    /// <summary>
    /// A null sequence clears the pin list and leaves the message without any back reference; the
    /// text is set after the pins in both branches.
    /// </summary>
    public MAC_InvalidColumnCountMessage(IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidColumnCount, true)
    {
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();

        this.DevelopmentMessage = "Column number in Module Arrangement must be >= 1!";
    }
}
/// <summary>
/// Raised when a visual row number in the module arrangement is wrong.
/// </summary>
public sealed class MAC_InvalidVisualRowNumberMessage : EvidenceMessage
{
    public MAC_InvalidVisualRowNumberMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidVisualRowNumber, true)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "Wrong Visual row number in Module Arrangement found!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// The position is required in this shape, so one pin is always added, and every listed query
    /// is appended in order.
    /// </summary>
    public MAC_InvalidVisualRowNumberMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidVisualRowNumber, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Wrong Visual row number in Module Arrangement found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public MAC_InvalidVisualRowNumberMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidVisualRowNumber, true)
    {
        this.DevelopmentMessage = "Wrong Visual row number in Module Arrangement found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
/// <summary>
/// Raised when no attribute row is found in the module arrangement; construction follows the same
/// three shapes as the other context-bearing MA messages.
/// </summary>
public sealed class MAC_AttributRowNotFoundMessage : EvidenceMessage
{
    public MAC_AttributRowNotFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_AttributRowNotFound, true)
    {
        if (pinPosition != null)
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));

        this.DevelopmentMessage = "No attribute row in Module Arrangement found!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public MAC_AttributRowNotFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_AttributRowNotFound, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "No attribute row in Module Arrangement found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Pins pass through as given, or the list is emptied when pinPositions is null.
    /// </summary>
    public MAC_AttributRowNotFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PatternId, uint PatternRowIndex, ControlDataKind? DataKind)>? pinPositions) : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_AttributRowNotFound, true)
    {
        this.DevelopmentMessage = "No attribute row in Module Arrangement found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }
}
