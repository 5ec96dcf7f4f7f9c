using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Technic.Resources;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_NoPlueschSysUsed"/>.</summary>
public sealed class STG_NoPlueschSysUsedMessage : EvidenceMessage
{
    /// <summary>Initializes a new instance of the <see cref="STG_NoPlueschSysUsedMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_NoPlueschSysUsedMessage(object context, string selectionQuery,                                                Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoPlueschSysUsed, true)
    {
        // A null position adds no pin. A given one keeps only X and Y.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // No parameter is added here, so this text has no placeholder.
        this.DevelopmentMessage = "Die Systemfunktion kann nicht ausgeführt werden:\n" +
                                  "Die aktuelle Maschine ist nicht für Plüsch oder devoré knit-Technik konfiguriert.";
        // The evaluated object is wrapped in whatever type Context declares.
        this.Context = new(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_NoPlueschSysUsedMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_NoPlueschSysUsedMessage(object                        context,
                                       System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                       Data.Position<uint>           pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoPlueschSysUsed, true)
    {
        // This overload cannot receive a null position, so it always adds one pin without a
        // ControlDataKind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Die Systemfunktion kann nicht ausgeführt werden:\n" +
                                  "Die aktuelle Maschine ist nicht für Plüsch oder devoré knit-Technik konfiguriert.";
        this.Context = new(context);
        // Queries are recorded in order, and a repeated query is recorded again.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>Initializes a new instance of the <see cref="STG_NoPlueschSysUsedMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_NoPlueschSysUsedMessage(object context,
                                       System.Collections.Generic.IEnumerable<string>
                                           selectionQueryList,
                                       System.Collections.Generic
                                              .IEnumerable<(uint? x, uint y, ControlDataKind? e)>?
                                           pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoPlueschSysUsed, true)
    {
        this.DevelopmentMessage = "Die Systemfunktion kann nicht ausgeführt werden:\n" +
                                  "Die aktuelle Maschine ist nicht für Plüsch oder devoré knit-Technik konfiguriert.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Pins are copied unchanged, null x and ControlDataKind included. A null sequence clears
        // the list, while an empty one leaves it as it was.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();
    }

}
