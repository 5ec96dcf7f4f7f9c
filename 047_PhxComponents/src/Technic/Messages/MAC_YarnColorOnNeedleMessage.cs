/*
 * Builds a MAC evidence message reporting a needle action that carries a yarn color. It follows
 * the same pattern as the other MAC messages: a fixed kind is passed to the base constructor and a
 * fixed development text is set afterwards. The caller's context is held weakly, and locations are
 * given as pins and selection queries.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class MAC_YarnColorOnNeedleMessage : EvidenceMessage
{
    /// <summary>
    /// Use this overload when a check has one selection query and may or may not know a pin;
    /// passing null leaves the pin list untouched.
    /// </summary>
    public MAC_YarnColorOnNeedleMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_YarnColorOnNeedle, true)
    {
        if (pinPosition.HasValue)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        this.DevelopmentMessage = "A NeedleAction with yarn color was found!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Requires a position, so exactly one pin is added, followed by every query in the list.
    /// </summary>
    public MAC_YarnColorOnNeedleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_YarnColorOnNeedle, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "A NeedleAction with yarn color was found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public MAC_YarnColorOnNeedleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_YarnColorOnNeedle, true)
    {
        this.DevelopmentMessage = "A NeedleAction with yarn color was found!";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // Entries are added as given, keeping any control data kind the caller supplied.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
