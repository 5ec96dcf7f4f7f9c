/*
 * Builds an ORD evidence message saying that a named knitting element cannot be entered. The name
 * is kept both as a message parameter and as a readable property. The three constructors share
 * this step and then differ in how the back-references are filled: a single query with an optional
 * position, a query list with one required position, or a query list with an optional sequence of
 * typed pins.
 */
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using EvidenceMessage = Phx.Components.Infrastructure.EvidenceMessage;
using Position = Phx.Components.Data.Position<uint>;

namespace Phx.Components.Business.Messages;

public sealed class ORD_InvalidKnittingElementMessage : EvidenceMessage
{
    public ORD_InvalidKnittingElementMessage(string KnittingElementName, object context, string selectionQuery, Position? pinPosition)
        : base(EvidenceMessageKind.ORD, OrderManagementMessageKind.ORD_InvalidKnittingElement)
    {
        // The name is added under the key KnittingElementName before anything else; it must not be
        // null, because ToString is called on it.
        AddParameter("KnittingElementName", KnittingElementName.ToString());
        this.KnittingElementName = KnittingElementName;

        if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));

        // The {0} placeholder is the slot for the single parameter added above.
        DevelopmentMessage = "Das Strickelement{0} kann nicht eingetragen werden.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public ORD_InvalidKnittingElementMessage(string KnittingElementName, object context, IEnumerable<string> selectionQueryList, Position pinPosition)
    : base(EvidenceMessageKind.ORD, OrderManagementMessageKind.ORD_InvalidKnittingElement)
    {
        AddParameter("KnittingElementName", KnittingElementName.ToString());
        this.KnittingElementName = KnittingElementName;
        // This overload always records exactly one pin, with no control-data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Das Strickelement{0} kann nicht eingetragen werden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public ORD_InvalidKnittingElementMessage(string KnittingElementName, object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Type)>? pinPositions)
    : base(EvidenceMessageKind.ORD, OrderManagementMessageKind.ORD_InvalidKnittingElement)
    {
        AddParameter("KnittingElementName", KnittingElementName.ToString());
        this.KnittingElementName = KnittingElementName;

        DevelopmentMessage = "Das Strickelement{0} kann nicht eingetragen werden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A supplied pin sequence is copied tuple by tuple and ends the constructor; a null one
        // clears the pin list.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            return;
        }

        BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// Set only by the constructors, this holds the same string that was passed in and added as the
    /// parameter.
    /// </summary>
    public string KnittingElementName { get; private set; }
}
