/*
 * Reports a Jacquard entry in a color arrangement that cannot be found in the table, identified by
 * arrangement name, row and column. Both constructors use the ECA kind and set three formatting
 * parameters, three matching properties and the development text. Neither sets a context or
 * selection queries. The constructors differ only in pin input: one always adds a single pin with
 * a null ControlDataKind, and the other takes a pin list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;
public sealed class ECA_JacEntryNotFoundMessage : EvidenceMessage
{
    public ECA_JacEntryNotFoundMessage(string CaName, int CaRowNumber, int CaColumn, Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_JacEntryNotFound, true)
    {
        // Parameters are added in placeholder order: CaName for {0}, CaRowNumber for {1} and
        // CaColumn for {2}. For example, row 3 and column 7 become "3" and "7".
        AddParameter("CaName", CaName.ToString());
        AddParameter("CaRowNumber", CaRowNumber.ToString());
        AddParameter("CaColumn", CaColumn.ToString());
        this.CaName = CaName;
        this.CaRowNumber = CaRowNumber;
        this.CaColumn = CaColumn;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage =
            "In einem Color-Arrangement befindet sich ein Jacquard-Eintrag, der in der Tabelle nicht gefunden wird! \nCa: {0} Reihe: {1} Spalte: {2}";
    }

    public ECA_JacEntryNotFoundMessage(string CaName, int CaRowNumber, int CaColumn,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_JacEntryNotFound, true)
    {
        AddParameter("CaName", CaName.ToString());
        AddParameter("CaRowNumber", CaRowNumber.ToString());
        AddParameter("CaColumn", CaColumn.ToString());
        this.CaName = CaName;
        this.CaRowNumber = CaRowNumber;
        this.CaColumn = CaColumn;
        // With a null list the pin collection is cleared; otherwise each tuple is appended
        // unchanged.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();

        DevelopmentMessage =
            "In einem Color-Arrangement befindet sich ein Jacquard-Eintrag, der in der Tabelle nicht gefunden wird! \nCa: {0} Reihe: {1} Spalte: {2}";
    }

    public string CaName { get; private set; }
    public int CaRowNumber { get; private set; }
    public int CaColumn { get; private set; }
}
