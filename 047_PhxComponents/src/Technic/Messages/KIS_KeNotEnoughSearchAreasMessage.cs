using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that a knitting element does not contain the correct number of search areas.
/// </summary>
public sealed class KIS_KeNotEnoughSearchAreasMessage : EvidenceMessage
{
    /// <summary>
    /// Der Name des Strickelements.
    /// </summary>
    public string keName { get; private set; }

    
    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement</param>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIS_KeNotEnoughSearchAreasMessage(string keName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNotEnoughSearchAreas, true)
    {
        // A null keName throws NullReferenceException at ToString, before the pin is added.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;
        // This overload records no selection query and sets no Context; only the pin links the
        // message back to the pattern.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Das Strickelement {0} enthält nicht die korrekte Anzahl an Suchbereichen";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement</param>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIS_KeNotEnoughSearchAreasMessage(string keName, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNotEnoughSearchAreas, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Null empties the pin list rather than adding nothing; an empty sequence adds nothing and
        // clears nothing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        // The single placeholder {0} pairs with the one parameter, keName.
        DevelopmentMessage = "Das Strickelement {0} enthält nicht die korrekte Anzahl an Suchbereichen";
    }

}
