using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Warning for a connection attribute that has no definition colour. The class name ends in
/// Message, unlike the file name. All three constructors must keep the same base arguments and
/// text.
/// </summary>
public sealed class KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage : EvidenceMessage
{
    #region Constructor

    /// <summary>
    /// Creates new instance of KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQuery">XPath query to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage(
        object context,
        string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_ConnectionSymbolWithoutDefinitionColorFound,
        true)
    {
        // The position is optional. When it is null, the message points to the affected elements
        // through the selection query alone.
        if (pinPosition.HasValue)
        {
            // Kind is left null because Position provides only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Es wurde ein Anschluss-Attribut ohne Definitionsfarbe gefunden.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates new instance of KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">XPath queryList to select elements responsible for the origin of message.</param>
    /// <param name="pinPosition">position of the pin which is the origin of message.</param>
    public KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_ConnectionSymbolWithoutDefinitionColorFound,
        true)
    {
        // This overload requires a position, so one pin is always added.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Es wurde ein Anschluss-Attribut ohne Definitionsfarbe gefunden.";
        Context = new(context);
        // Queries are appended in the order the list yields them. An empty list adds none.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates new instance of KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage.
    /// </summary>
    /// <param name="context">reference to context in which this message was produced.</param>
    /// <param name="selectionQueryList">list of XPathes to select elements responsible for the origin of message.</param>
    /// <param name="pinPositions">list of pin positions which are the origin of message.</param>
    public KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) : base(
        EvidenceMessageKind.KEC,
        KECheckMessageKind.KEC_ConnectionSymbolWithoutDefinitionColorFound,
        true)
    {
        DevelopmentMessage = "Es wurde ein Anschluss-Attribut ohne Definitionsfarbe gefunden.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null pin list is permitted. An empty list leaves the pins untouched.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Empties the pin set, so the message has no pin back-references, even ones from the
            // base constructor.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion Constructor
}
