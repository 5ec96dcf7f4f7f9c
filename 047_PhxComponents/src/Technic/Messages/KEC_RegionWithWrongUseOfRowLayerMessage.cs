using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Warning for a region that contains rows with the wrong row layer. All constructors must pass the
/// same base arguments and text, because they are written out three times.
/// </summary>
public sealed class KEC_RegionWithWrongUseOfRowLayerMessage : EvidenceMessage
{
    #region Constructor

    /// <summary>
    /// Creates new instance of KEC_RegionWithWrongUseOfRowLayerMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQuery">XPath query to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_RegionWithWrongUseOfRowLayerMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer,
        true)
    {
        // When no position is given, the message refers to its origin only through the selection
        // query.
        if (pinPosition.HasValue)
        {
            // Kind is null since a plain Position has no control data kind.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "In Region sind Reihen mit falscher Reihenlage vorhanden.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates new instance of KEC_RegionWithWrongUseOfRowLayerMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">XPath queryList to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_RegionWithWrongUseOfRowLayerMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer,
        true)
    {
        // A non-nullable position means this overload always records exactly one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "In Region sind Reihen mit falscher Reihenlage vorhanden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates new instance of KEC_RegionWithWrongUseOfRowLayerMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">list of XPathes to select elements responsible for the origin of message.</param>
    /// <param name="pinPositions">list of pin positions which are the origin of message.</param>
    public KEC_RegionWithWrongUseOfRowLayerMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_RegionWithWrongUseOfRowLayer,
        true)
    {
        DevelopmentMessage = "In Region sind Reihen mit falscher Reihenlage vorhanden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list is tolerated. An empty list adds nothing and does not clear.
        if (pinPositions != null)
        {
            // Each tuple keeps its nullable X and its Kind as passed in.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Ensures the message carries no pin references, whatever the base constructor added.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion Constructor
}
