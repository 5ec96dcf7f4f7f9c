using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Warning that one pattern row uses the same colour more than once. All three constructors pass
/// the same kind flags, check kind and flag to the base and set the same text, so a change to one
/// belongs in all three.
/// </summary>
public sealed class KEC_MultipleUseOfColorInVisRowMessage : EvidenceMessage
{
    #region Constructor

    /// <summary>
    /// Creates new instance of KEC_MultipleUseOfColorInVisRowMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQuery">XPath query to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_MultipleUseOfColorInVisRowMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_MultipleUseOfColorInVisRow,
        true)
    {
        // A missing pin position is allowed. The message then points to its origin only through
        // the selection query.
        if (pinPosition.HasValue)
        {
            // Kind stays null because a single Position carries only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Pro Musterreihe im Muster darf jede Farbe nur einmal verwendet werden.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates new instance of KEC_MultipleUseOfColorInVisRowMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">XPath queryList to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_MultipleUseOfColorInVisRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_MultipleUseOfColorInVisRow,
        true)
    {
        // This overload takes a non-nullable position, so it always adds exactly one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Pro Musterreihe im Muster darf jede Farbe nur einmal verwendet werden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates new instance of KEC_MultipleUseOfColorInVisRowMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">list of XPathes to select elements responsible for the origin of message.</param>
    /// <param name="pinPositions">list of pin positions which are the origin of message.</param>
    public KEC_MultipleUseOfColorInVisRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_MultipleUseOfColorInVisRow,
        true)
    {
        DevelopmentMessage = "Pro Musterreihe im Muster darf jede Farbe nur einmal verwendet werden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null pin list is accepted. An empty list simply adds nothing.
        if (pinPositions != null)
        {
            // Tuples are added as given, including a null X and their Kind.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // The message ends up with no pin back-references, whatever the base constructor left
            // there.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion Constructor
}
