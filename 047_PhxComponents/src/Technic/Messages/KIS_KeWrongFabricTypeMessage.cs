using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that a knitting element does not match the current fabric type.
/// </summary>
public sealed class KIS_KeWrongFabricTypeMessage : EvidenceMessage
{
    /// <summary>
    /// Der Name des Strickelements.
    /// </summary>
    public string keName { get; private set; }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement.</param>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIS_KeWrongFabricTypeMessage(string keName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeWrongFabricType, false)
    {
        // Unlike most knit-in messages here, this one passes false as the base's third argument. A
        // null keName throws NullReferenceException at ToString.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Only the pin ties this message to the pattern; its control data kind is left null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // One placeholder, {0}, for the single keName parameter.
        DevelopmentMessage = "Strickelement '{0}' entspricht nicht der aktuellen Musterart!";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement.</param>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIS_KeWrongFabricTypeMessage(string keName, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeWrongFabricType, false)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Null empties the pin list; an empty sequence adds nothing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Strickelement '{0}' entspricht nicht der aktuellen Musterart!";
    }
}
