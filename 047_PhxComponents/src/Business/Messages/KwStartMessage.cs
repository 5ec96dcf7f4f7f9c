using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Represents an evidence message used to report that no suitable end segment 
/// for the short tubular was found in the start module.
/// </summary>
public sealed class KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage : EvidenceMessage
{
    /// <inheritdoc cref="KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage"/>
    /// <param name="Width">The required width of the suitable end segment (without excess width) in the starting module.</param>
    /// <param name="context">The context in which the message is used, typically the context of the start module.</param>
    /// <param name="selectionQuery">A selection query, mostly for navigation purposes, used to identify relevant parts of the program.</param>
    /// <param name="pinPosition">A position marker, offering navigation to its location.</param>
    public KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage(int Width, object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartNoCompatibleEndSegmentForShortTube, false)
    {
        // Parameters are added in the order of the placeholders in DevelopmentMessage, so Width
        // fills {0}.
        AddParameter(nameof(Width), Width.ToString());
        this.Width = Width;
        // A null pin position adds no pin, and the message still carries the selection query for
        // navigation.
        if (pinPosition.HasValue)
        {
            // The tuple's third element, the control data kind, is left null because a plain
            // position carries none.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        DevelopmentMessage = "No suitable end segment with width {0} (without excess width) in start module for short tubular found.";
        // The context is held weakly, so the message does not keep the start module context alive.
        // Readers must handle a target that has already been collected.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <inheritdoc cref="KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage.KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage(int, object, string, Position{uint}?)"/>
    /// <param name="selectionQueryList">A list of selection queries, used for navigation and identifying relevant parts of the program.</param>
    public KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage(
        int Width,
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartNoCompatibleEndSegmentForShortTube, false)
    {
        // Same formatting rule as the single-query overload: Width is the only parameter and fills
        // {0}.
        AddParameter(nameof(Width), Width.ToString());
        this.Width = Width;
        // Position<uint> is not nullable here, so this overload always adds exactly one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "No suitable end segment with width {0} (without excess width) in start module for short tubular found.";
        Context = new WeakReference<object>(context);
        // Every query is added in sequence order. An empty sequence adds none, and duplicates are
        // kept.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <inheritdoc cref="KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage.KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage(int, object, IEnumerable{string}, Position{uint})"/>
    /// <param name="pinPositions">Position markers, offering navigation to their locations.</param>
    public KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage(
        int Width,
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartNoCompatibleEndSegmentForShortTube, false)
    {
        // Width is added as the only parameter so that it fills {0} in the template below.
        AddParameter(nameof(Width), Width.ToString());
        this.Width = Width;
        DevelopmentMessage = "No suitable end segment with width {0} (without excess width) in start module for short tubular found.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A non-null sequence is appended as given, with its control data kinds kept. An empty
        // sequence adds no pins.
        if (pinPositions != null)
        {
            pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            // Returning here skips the Clear below, so the pins just added are kept.
            return;
        }
        // A null sequence clears any pins already in the list, so the message offers no pin
        // navigation at all.
        BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// Gets the required width of the suitable end segment (without excess width) in the starting module.
    /// </summary>
    /// <value> 
    /// The required width of the suitable end segment (without excess width) in the starting module.
    /// </value>
    public int Width { get; private set; }
}

/// <summary>
/// Represents an evidence message used to report that the row difference in the start module between the first row of the tubular module and the baseline is too small.
/// </summary>
public sealed class KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage : EvidenceMessage
{
    /// <inheritdoc cref="KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage"/>
    /// <param name="StartModuleName">The name of the start module.</param>
    /// <param name="TubularName">The name of the short tube module.</param>
    /// <param name="context">The context in which the message is used, typically the context of the start module.</param>
    /// <param name="selectionQuery">A selection query, mostly for navigation purposes, used to identify relevant parts of the program.</param>
    /// <param name="pinPosition">A position marker, offering navigation to its location.</param>
    public KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage(string StartModuleName, string TubularName, object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaseline, false)
    {
        // Parameter order must match the template: the start module name fills {0} and the tube
        // name fills {1}. Swapping these two calls swaps the names in the text.
        AddParameter(nameof(StartModuleName), StartModuleName.ToString());
        AddParameter(nameof(TubularName), TubularName.ToString());
        this.StartModuleName = StartModuleName;
        this.TubularName = TubularName;
        // Without a pin position the message is still reachable through its selection query.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        DevelopmentMessage = "Error when inserting the start: {0} The row difference between {1} and the baseline is too small.";
        // The context is held weakly, so the message does not extend the context's lifetime.
        // Readers must handle a target that has already been collected.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <inheritdoc cref="KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage.KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage(string, string, object, string, Position{uint}?)"/>
    /// <param name="selectionQueryList">A list of selection queries, used for navigation and identifying relevant parts of the program.</param>
    public KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage(
        string StartModuleName,
        string TubularName,
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaseline, false)
    {
        // The start module name is added first, for {0}, and the tube name second, for {1}.
        AddParameter(nameof(StartModuleName), StartModuleName.ToString());
        AddParameter(nameof(TubularName), TubularName.ToString());
        this.StartModuleName = StartModuleName;
        this.TubularName = TubularName;
        // This overload takes a non-nullable position, so exactly one pin with no control data
        // kind is added.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Error when inserting the start: {0} The row difference between {1} and the baseline is too small.";
        Context = new WeakReference<object>(context);
        // The queries are added in sequence order, and duplicates are not removed.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <inheritdoc cref="KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage.KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage(string, string, object, IEnumerable{string}, Position{uint})"/>
    /// <param name="pinPositions">Position markers, offering navigation to their locations.</param>
    public KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage(
    string StartModuleName,
    string TubularName,
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
    : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaseline, false)
    {
        // The order of these calls decides which name fills {0} and which fills {1} in the
        // template.
        AddParameter(nameof(StartModuleName), StartModuleName.ToString());
        AddParameter(nameof(TubularName), TubularName.ToString());
        this.StartModuleName = StartModuleName;
        this.TubularName = TubularName;
        DevelopmentMessage = "Error when inserting the start: {0} The row difference between {1} and the baseline is too small.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Pins from a non-null sequence are added with their own control data kinds. An empty
        // sequence adds nothing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            // This return keeps the added pins from being removed by the Clear below.
            return;
        }
        // A null sequence empties the pin list instead of adding to it.
        BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// Gets the name of the start module.
    /// </summary>
    /// <value>
    /// The name of the start module.
    /// </value>
    public string StartModuleName { get; private set; }

    /// <summary>
    /// Gets the name of the short tube module.
    /// </summary>
    /// <value>
    /// The name of the short tube module.
    /// </value>
    public string TubularName { get; private set; }
}
