using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Warning that fill segments of the same group share a width. The base arguments and the text
/// repeat in every constructor and must stay identical.
/// </summary>
public sealed class KEC_InvalidWidthOfFillSegmentsMessage : EvidenceMessage
{
    #region Constructor

    /// <summary>
    /// Creates new instance of KEC_InvalidWidthOfFillSegmentsMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQuery">XPath query to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_InvalidWidthOfFillSegmentsMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_InvalidWidthOfFillSegments,
        true)
    {
        // A null position is valid. The selection query then identifies the offending segments on
        // its own.
        if (pinPosition.HasValue)
        {
            // Position has no control data kind, so Kind is null.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Fill-Segmente derselben Gruppe dürfen nicht dieselbe Breite haben";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates new instance of KEC_InvalidWidthOfFillSegmentsMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">XPath queryList to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_InvalidWidthOfFillSegmentsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_InvalidWidthOfFillSegments,
        true)
    {
        // The position here is non-nullable, so exactly one pin is added every time.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Fill-Segmente derselben Gruppe dürfen nicht dieselbe Breite haben";
        Context = new(context);
        // The queries are added in list order. With an empty list the message has no selection.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates new instance of KEC_InvalidWidthOfFillSegmentsMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">list of XPathes to select elements responsible for the origin of message.</param>
    /// <param name="pinPositions">list of pin positions which are the origin of message.</param>
    public KEC_InvalidWidthOfFillSegmentsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_InvalidWidthOfFillSegments,
        true)
    {
        DevelopmentMessage = "Fill-Segmente derselben Gruppe dürfen nicht dieselbe Breite haben";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null pin list is accepted. An empty one adds nothing and does not clear anything.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Leaves the message with an empty pin set, whatever the base constructor put in it.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion Constructor
}
