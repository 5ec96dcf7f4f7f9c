/*
 * Reports a yarn carrier whose type does not agree with the swivel preset in the pattern, under
 * the YCT kind and the yarn-carrier evaluation message kind. Each constructor records the carrier
 * as parameter {0} and as the YarnCarrier property. Each then sets the text, stores the context
 * weakly and attaches selection queries. The three constructors differ in pin input: an optional
 * pin with one query, a required pin with a query list, or a pin list with a query list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class YCT_WrongPredefinedYCTypeBySwivelMessage : EvidenceMessage
{
    public YCT_WrongPredefinedYCTypeBySwivelMessage(string YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.YCT,
            ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongPredefinedYCTypeBySwivel, true)
    {
        // This is the only parameter, matching the template's {0}. A null YarnCarrier throws on
        // ToString before the property is set.
        AddParameter("YarnCarrier", YarnCarrier.ToString());
        this.YarnCarrier = YarnCarrier;
        // A missing position adds no pin, leaving the selection query and context as the only
        // back-references.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "The type of the yarn carrier does not confirm with the swivel preset in the pattern. Yarncarrier: {0}";
        // Held weakly, so the referenced object may be collected while the message lives.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public YCT_WrongPredefinedYCTypeBySwivelMessage(string YarnCarrier, object context,
        IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCT,
            ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongPredefinedYCTypeBySwivel, true)
    {
        AddParameter("YarnCarrier", YarnCarrier.ToString());
        this.YarnCarrier = YarnCarrier;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "The type of the yarn carrier does not confirm with the swivel preset in the pattern. Yarncarrier: {0}";
        Context = new System.WeakReference<object>(context);
        // Queries are appended in order; none are added for an empty list.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public YCT_WrongPredefinedYCTypeBySwivelMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.YCT,
            ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongPredefinedYCTypeBySwivel, true)
    {
        AddParameter("YarnCarrier", YarnCarrier.ToString());
        this.YarnCarrier = YarnCarrier;
        DevelopmentMessage = "The type of the yarn carrier does not confirm with the swivel preset in the pattern. Yarncarrier: {0}";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null pin list clears BackReferencePins; otherwise each tuple is appended as given.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }

    public string YarnCarrier { get; private set; }
}
