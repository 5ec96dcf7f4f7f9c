using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that no matching area in a knitting element was found for an area in the pattern.
/// </summary>
public sealed class KIS_CorrespondingKePositionNotFoundMessage : EvidenceMessage
{
    /// <summary>
    /// Der Name des Strickelements.
    /// </summary>
    public string keName { get; private set; }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement</param>
    /// <param name="context">The message context.</param>
    /// <param name="selectionQuery">Die selectionQuery des Fadenführers</param>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIS_CorrespondingKePositionNotFoundMessage(string keName, object context, string selectionQuery, Position<uint>? pinPosition = null)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_CorrespondingKePositionNotFound, true)
    {
        // A null keName throws NullReferenceException here. The name is stored unchanged after
        // being added as the "keName" parameter.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // With no position the message links back only through the selection query. The tuple's
        // third element, the control data kind, is null.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // The text holds one placeholder, {0}, matching the single keName parameter.
        DevelopmentMessage = "für einen Bereich im Muster konnte kein passender Bereich im Strickelement {0} gefunden werden";
        // Only a weak reference is kept, so the context can be collected before the message is
        // shown.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement</param>
    /// <param name="context">The message context.</param>
    /// <param name="selectionQueryList">Die selectionQuery des Fadenführers</param>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIS_CorrespondingKePositionNotFoundMessage(string keName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_CorrespondingKePositionNotFound, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // The position is a non-nullable struct here, so one pin is always recorded.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "für einen Bereich im Muster konnte kein passender Bereich im Strickelement {0} gefunden werden";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement</param>
    /// <param name="context">The message context.</param>
    /// <param name="selectionQueryList">Die selectionQuery des Fadenführers</param>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIS_CorrespondingKePositionNotFoundMessage(string keName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_CorrespondingKePositionNotFound, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        DevelopmentMessage = "für einen Bereich im Muster konnte kein passender Bereich im Strickelement {0} gefunden werden";
        Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Null pinPositions clears the pin list; an empty sequence simply adds nothing. A null
        // literal for this argument binds to this overload, because the Position<uint> overload
        // cannot accept null.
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
