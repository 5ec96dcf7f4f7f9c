using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Technic.Resources;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_YcTypeQnotCompatibleWithSinker"/>.</summary>
public sealed class STG_YcTypeQnotCompatibleWithSinkerMessage: EvidenceMessage
{
    /// <summary>Initializes a new instance of the <see cref="STG_YcTypeQnotCompatibleWithSinkerMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_YcTypeQnotCompatibleWithSinkerMessage(object context, string selectionQuery,                                                     Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_YcTypeQnotCompatibleWithSinker, true)
    {
        // Without a position no pin is added. With one, the ControlDataKind slot stays null.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // No parameter is added in this class, so the text is shown as written.
        this.DevelopmentMessage = "Es wird ein Einstreifer und ein Fadenführertyp Q verwendet.\n" +
                                  "Dies ist nicht zulässig.";
        // Target-typed new wraps the evaluated object in the type of the Context property.
        this.Context = new(context);
        // Exactly one query is recorded.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_YcTypeQnotCompatibleWithSinkerMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_YcTypeQnotCompatibleWithSinkerMessage(object                        context,
                                                     System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                                     Data.Position<uint>           pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_YcTypeQnotCompatibleWithSinker, true)
    {
        // The non-nullable position means this overload always records one pin, with coordinates
        // only.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Es wird ein Einstreifer und ein Fadenführertyp Q verwendet.\n" +
                                  "Dies ist nicht zulässig.";
        this.Context = new(context);
        // Each query is added in enumeration order, and nothing here removes duplicates.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_YcTypeQnotCompatibleWithSinkerMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_YcTypeQnotCompatibleWithSinkerMessage(object context,
                                                     System.Collections.Generic.IEnumerable<string>
                                                         selectionQueryList,
                                                     System.Collections.Generic
                                                            .IEnumerable<(uint? x, uint y, ControlDataKind? e)>?
                                                         pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_YcTypeQnotCompatibleWithSinker, true)
    {
        this.DevelopmentMessage = "Es wird ein Einstreifer und ein Fadenführertyp Q verwendet.\n" +
                                  "Dies ist nicht zulässig.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Tuples are added as they come, so null x values and ControlDataKind entries are kept.
        // Null clears every existing pin, while an empty sequence changes nothing.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();

    }

}
