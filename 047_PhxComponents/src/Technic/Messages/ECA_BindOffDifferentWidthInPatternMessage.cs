/*
 * Reports that a bind-off in a color arrangement cannot be applied across different widths in the
 * pattern, naming the arrangement and column. Each constructor passes the same ECA kind, message
 * kind and flag to EvidenceMessage. Each one then fills the formatting parameters, the CaName and
 * CaColumn properties, the development text, a weakly held context and the state-selection
 * queries. The three constructors differ only in how pins and queries arrive: one optional pin
 * with one query, one required pin with a query list, or a ready-made pin list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class ECA_BindOffDifferentWidthInPatternMessage : EvidenceMessage
{
    /// <summary>
    /// Only a pin position that has a value becomes a back-reference pin, so a null position leaves
    /// the message without a pin from this call.
    /// </summary>
    public ECA_BindOffDifferentWidthInPatternMessage(string CaName, int CaColumn, object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern, true)
    {
        // The two parameters are added in the same order as the template's {0} and {1}
        // placeholders, CaName first and then CaColumn. A null CaName throws on ToString before
        // anything is stored.
        AddParameter("CaName", CaName.ToString());
        AddParameter("CaColumn", CaColumn.ToString());
        this.CaName = CaName;
        this.CaColumn = CaColumn;
        if (pinPosition.HasValue)
        {
            // Pins built from a single Position carry a null ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht auf verschiedene Breiten im Muster angewendet werden! \nCa:{0}, Spalte im Ca: {1}";
        // A weak reference lets the context be collected while the message is still alive, so
        // readers of Context must handle a target that is gone.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public ECA_BindOffDifferentWidthInPatternMessage(string CaName, int CaColumn, object context,
        IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern, true)
    {
        AddParameter("CaName", CaName.ToString());
        AddParameter("CaColumn", CaColumn.ToString());
        this.CaName = CaName;
        this.CaColumn = CaColumn;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht auf verschiedene Breiten im Muster angewendet werden! \nCa:{0}, Spalte im Ca: {1}";
        Context = new System.WeakReference<object>(context);
        // Every query in the list is appended in enumeration order; an empty list adds none.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public ECA_BindOffDifferentWidthInPatternMessage(string CaName, int CaColumn, object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern, true)
    {
        AddParameter("CaName", CaName.ToString());
        AddParameter("CaColumn", CaColumn.ToString());
        this.CaName = CaName;
        this.CaColumn = CaColumn;
        DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht auf verschiedene Breiten im Muster angewendet werden! \nCa:{0}, Spalte im Ca: {1}";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null pin list clears BackReferencePins rather than simply adding nothing. A non-null
        // list is appended item by item with its ControlDataKind kept.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }

    public string CaName { get; private set; }
    public int CaColumn { get; private set; }
}
