/*
 * Reports that a reference number in the current color arrangement has the wrong layer symbol,
 * recording the row and reference number. Both constructors pass false as the base flag and add
 * two parameters and two properties. They differ only in whether one pin or a pin list is given,
 * and neither sets a context.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class ECA_WrongLayerInCaMessage : EvidenceMessage
{
    public ECA_WrongLayerInCaMessage(int RowNumber, int RefNumber, Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_WrongLayerInCa, false)
    {
        // The parameters are added RowNumber first and RefNumber second, so the template's {1}
        // lines up with RefNumber and {0} is not used. For example, row 4 and reference 12 add "4"
        // then "12", and {1} corresponds to "12".
        AddParameter("RowNumber", RowNumber.ToString());
        AddParameter("RefNumber", RefNumber.ToString());
        this.RowNumber = RowNumber;
        this.RefNumber = RefNumber;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage =
            "The reference number {1} in current color arrangement has wrong layer symbol.";
    }

    public ECA_WrongLayerInCaMessage(int RowNumber, int RefNumber,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_WrongLayerInCa, false)
    {
        AddParameter("RowNumber", RowNumber.ToString());
        AddParameter("RefNumber", RefNumber.ToString());
        this.RowNumber = RowNumber;
        this.RefNumber = RefNumber;
        // A null list clears the pin collection; a list is copied in element by element.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();

        DevelopmentMessage =
            "The reference number {1} in current color arrangement has wrong layer symbol.";
    }

    public int RowNumber { get; private set; }
    public int RefNumber { get; private set; }
}
