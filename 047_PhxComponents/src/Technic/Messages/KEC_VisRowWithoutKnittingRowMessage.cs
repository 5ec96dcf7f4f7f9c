using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Warning for a pattern row that has a design row but no knitting technic row. Each constructor
/// repeats the base arguments and the text, so keep the three in step.
/// </summary>
public sealed class KEC_VisRowWithoutKnittingRowMessage : EvidenceMessage
{
    #region Constructor

    /// <summary>
    /// Creates new instance of KEC_VisRowWithoutKnittingRowMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQuery">XPath query to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_VisRowWithoutKnittingRowMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_VisRowWithoutKnittingRow,
        true)
    {
        // Without a pin position the message is still valid and refers to its origin through the
        // selection query alone.
        if (pinPosition.HasValue)
        {
            // A single Position has no control data kind, so Kind is null.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Musterreihe mit Designreihe ist ohne strickende Technikreihe nicht zulässig.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates new instance of KEC_VisRowWithoutKnittingRowMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">XPath queryList to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_VisRowWithoutKnittingRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_VisRowWithoutKnittingRow,
        true)
    {
        // The position is not optional here, so one pin is always recorded.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Musterreihe mit Designreihe ist ohne strickende Technikreihe nicht zulässig.";
        Context = new(context);
        // Queries are added in list order. An empty list adds no selection.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates new instance of KEC_VisRowWithoutKnittingRowMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">list of XPathes to select elements responsible for the origin of message.</param>
    /// <param name="pinPositions">list of pin positions which are the origin of message.</param>
    public KEC_VisRowWithoutKnittingRowMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_VisRowWithoutKnittingRow,
        true)
    {
        DevelopmentMessage = "Musterreihe mit Designreihe ist ohne strickende Technikreihe nicht zulässig.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Only a null list takes the Clear branch. An empty list falls through to a loop that adds
        // nothing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // After this the pin set is empty, even if the base constructor filled it.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion Constructor
}
