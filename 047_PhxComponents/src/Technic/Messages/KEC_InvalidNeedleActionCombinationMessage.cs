using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Warning for a needle action that makes the pattern unknittable. The base arguments and the text
/// are duplicated across the three constructors and must match.
/// </summary>
public sealed class KEC_InvalidNeedleActionCombinationMessage : EvidenceMessage
{
    #region Constructor

    /// <summary>
    /// Creates new instance of KEC_InvalidNeedleActionCombinationMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQuery">XPath query to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_InvalidNeedleActionCombinationMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_InvalidNeedleActionCombination,
        true)
    {
        // A null position adds no pin. The selection query then carries the whole reference.
        if (pinPosition.HasValue)
        {
            // Kind is null because Position<uint> supplies only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates new instance of KEC_InvalidNeedleActionCombinationMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">XPath queryList to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_InvalidNeedleActionCombinationMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_InvalidNeedleActionCombination,
        true)
    {
        // Because the parameter is non-nullable, exactly one pin is added in every case.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates new instance of KEC_InvalidNeedleActionCombinationMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">list of XPathes to select elements responsible for the origin of message.</param>
    /// <param name="pinPositions">list of pin positions which are the origin of message.</param>
    public KEC_InvalidNeedleActionCombinationMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_InvalidNeedleActionCombination,
        true)
    {
        DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Null is allowed for the pin list. Every tuple in a non-null list is added with its own
        // X, which may be null, and its own Kind.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // This leaves no pin positions on the message at all, regardless of what the base
            // constructor set.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion Constructor
}
