using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that a knitting element contains colors for which no yarn feeder is found.
/// </summary>
public sealed class KIS_ColorInKeYarnfeederNotFoundMessage : EvidenceMessage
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
    public KIS_ColorInKeYarnfeederNotFoundMessage(string keName, object context, string selectionQuery, Position<uint>? pinPosition = null)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_ColorInKeYarnfeederNotFound, true)
    {
        // keName.ToString() throws NullReferenceException on a null name, so a null keName fails
        // here before any pin or query is recorded.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Without a position the message carries no pin, only the selection query. A pin added
        // here always has a null control data kind.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // The text has one placeholder, {0}, and keName is the only parameter added.
        DevelopmentMessage = "Das Strickelement {0} enthält Farben, für die kein Fdf gefunden wird";
        // Held weakly, so the message does not keep the context alive; the target may be gone by
        // the time the message is read.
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
    public KIS_ColorInKeYarnfeederNotFoundMessage(string keName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_ColorInKeYarnfeederNotFound, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Position<uint> is a non-nullable struct in this overload, so exactly one pin is always
        // recorded.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Das Strickelement {0} enthält Farben, für die kein Fdf gefunden wird";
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
    public KIS_ColorInKeYarnfeederNotFoundMessage(string keName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_ColorInKeYarnfeederNotFound, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        DevelopmentMessage = "Das Strickelement {0} enthält Farben, für die kein Fdf gefunden wird";
        Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence empties the pin list instead of adding nothing; an empty sequence adds
        // no pins and leaves the list as it was.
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
