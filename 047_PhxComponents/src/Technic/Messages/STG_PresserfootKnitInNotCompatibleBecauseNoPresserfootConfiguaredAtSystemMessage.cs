using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem"/>.</summary>
public sealed class STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage: EvidenceMessage
{
    /// <summary>Initializes a new instance of the <see cref="STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage(object context, string selectionQuery,                                                                            Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem, true)
    {
        // A null position adds no pin at all. The third tuple item is null because this overload
        // has no ControlDataKind to attach to the pin.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // This class adds no parameters, so the development text has no placeholder to fill.
        this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\n" +
                                  "mit der Konfiguration der Stricksysteme.";
        // Target-typed new wraps the evaluated object in whatever type the Context property
        // declares.
        this.Context = new(context);
        // Exactly one selection query is recorded, exactly as passed.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage(object                             context,
                                                                                               System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                                                                               Data.Position<uint>                            pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem, true)
    {
        // Position is a non-nullable value here, so this overload always records exactly one pin,
        // with coordinates only.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\n" +
                                  "mit der Konfiguration der Stricksysteme.";
        this.Context = new(context);
        // Queries are added in enumeration order. Nothing here checks for duplicates, so a
        // repeated query is recorded twice.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage(object                                                          context,
                                                                                               System.Collections.Generic.IEnumerable<string>                          selectionQueryList,
                                                                                               System.Collections.Generic
                                                                                                     .IEnumerable<(uint? x, uint y, ControlDataKind? e)>?pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem, true)
    {
        this.DevelopmentMessage = "Die Einstrick-Einstreifer Anweisung ist nicht kompatibel\n" +
                                  "mit der Konfiguration der Stricksysteme.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Pins are added as given, including a null x or a set ControlDataKind. A null sequence
        // clears the pin list, dropping any pin present before this point. An empty sequence adds
        // nothing and leaves the list untouched.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();

    }

}
