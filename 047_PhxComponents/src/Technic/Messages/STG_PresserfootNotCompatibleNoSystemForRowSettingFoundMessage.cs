using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound"/>.</summary>
public sealed class STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage: EvidenceMessage
{
    /// <summary>Initializes a new instance of the <see cref="STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage(object context, string selectionQuery,                                                                                     Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound, true)
    {
        // With no position, no pin is added. With one, only X and Y are kept and the
        // ControlDataKind slot is null.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // No parameter is added anywhere in this class, so the text is used without substitution.
        this.DevelopmentMessage = "Es konnte kein System mit einer geeigneten\n" +
                                  "Einstreifer-Konfiguration gefunden werden.";
        // The evaluated object is wrapped in the type of the Context property.
        this.Context = new(context);
        // The single query is stored without any change.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage(object                        context,
                                                                             System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                                                             Data.Position<uint>       pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound, true)
    {
        // This overload takes a non-nullable position, so it always adds exactly one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Es konnte kein System mit einer geeigneten\n" +
                                  "Einstreifer-Konfiguration gefunden werden.";
        this.Context = new(context);
        // Each query is added in order. No duplicate check happens here.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage(object context,
                                                                             System.Collections.Generic.IEnumerable<string>
                                                                                 selectionQueryList,
                                                                             System.Collections.Generic
                                                                                    .IEnumerable<(uint? x, uint y, ControlDataKind? e)>?
                                                                                 pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound, true)
    {
        this.DevelopmentMessage = "Es konnte kein System mit einer geeigneten\n" +
                                  "Einstreifer-Konfiguration gefunden werden.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Tuples go in unchanged, so a pin may carry a null x or a ControlDataKind. Passing null
        // clears every pin already in the list, while an empty sequence adds nothing and clears
        // nothing.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();
    }

}
