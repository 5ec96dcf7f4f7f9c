using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that the carriage direction in a knitting element does not match the yarn feeder's base position.
/// </summary>
public sealed class KIS_WrongCarriageDirInKeToBasePositionMessage : EvidenceMessage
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
    public KIS_WrongCarriageDirInKeToBasePositionMessage(string keName, object context, string selectionQuery, Position<uint>? pinPosition = null)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongCarriageDirInKeToBasePosition, true)
    {
        // Calling ToString on a null keName throws NullReferenceException, so nothing else is
        // recorded for a null name.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;
        // The position is optional: without it the message has a selection query but no pin. Pins
        // added here carry a null control data kind.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // One placeholder, {0}; keName is the only parameter added for it.
        DevelopmentMessage = "Die Schlittenrichtung im Strickelement {0} passt nicht zur Grundstellung des Fadenführers";
        // A weak reference lets the context be collected while the message lives on, so readers
        // must expect TryGetTarget to fail.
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
    public KIS_WrongCarriageDirInKeToBasePositionMessage(string keName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongCarriageDirInKeToBasePosition, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;
        // Position<uint> cannot be null in this overload, so exactly one pin is always added.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Die Schlittenrichtung im Strickelement {0} passt nicht zur Grundstellung des Fadenführers";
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
    public KIS_WrongCarriageDirInKeToBasePositionMessage(string keName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongCarriageDirInKeToBasePosition, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        DevelopmentMessage = "Die Schlittenrichtung im Strickelement {0} passt nicht zur Grundstellung des Fadenführers";
        Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence clears the pin list instead of leaving it untouched; an empty one adds
        // no pins. A literal null for this argument picks this overload, since the single-position
        // overload takes a non-nullable struct.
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
