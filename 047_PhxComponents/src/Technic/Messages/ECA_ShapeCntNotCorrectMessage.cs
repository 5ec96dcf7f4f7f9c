/*
 * Reports that the number of shape parts a color arrangement creates in one row is not unique,
 * keyed by row number. Both constructors store the row as a parameter and as a property, then
 * attach pins and the development text. Neither sets a context or selection queries.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class ECA_ShapeCntNotCorrectMessage : EvidenceMessage
{
    public ECA_ShapeCntNotCorrectMessage(int RowNumber, Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_ShapeCntNotCorrect, true)
    {
        // The development text has no placeholder, so the row number is carried only through this
        // parameter and the RowNumber property.
        AddParameter("RowNumber", RowNumber.ToString());
        this.RowNumber = RowNumber;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Amount of shape parts created by ca in one row must be unique.";
    }


    public ECA_ShapeCntNotCorrectMessage(int RowNumber,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_ShapeCntNotCorrect, true)
    {
        AddParameter("RowNumber", RowNumber.ToString());
        this.RowNumber = RowNumber;
        // A null list empties the pin collection; a non-null one is appended in order.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();

        DevelopmentMessage = "Amount of shape parts created by ca in one row must be unique.";
    }

    public int RowNumber { get; private set; }
}
