using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_DifferentFournisseurValuesInStrokeDetected"/>.</summary>
public sealed class STG_DifferentFournisseurValuesInStrokeDetectedMessage: EvidenceMessage
{
    /// <summary>Initializes a new instance of the <see cref="STG_DifferentFournisseurValuesInStrokeDetectedMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_DifferentFournisseurValuesInStrokeDetectedMessage(object context, string selectionQuery,                                                       Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_DifferentFournisseurValuesInStrokeDetected, true)
    {
        // A null position adds no pin. Otherwise only X and Y are stored, with no ControlDataKind.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // This class adds no parameter, so the text contains no placeholder.
        this.DevelopmentMessage = "Innerhalb eines Hubes wurden verschiedene Fournisseurwerte entdeckt";
        // The evaluated object is wrapped in the Context property's type through target-typed new.
        this.Context = new(context);
        // The single query is stored as passed.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_DifferentFournisseurValuesInStrokeDetectedMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_DifferentFournisseurValuesInStrokeDetectedMessage(object                        context,
                                                                 System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                                                 Data.Position<uint>           pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_DifferentFournisseurValuesInStrokeDetected, true)
    {
        // Because the position is non-nullable here, this overload always adds one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Innerhalb eines Hubes wurden verschiedene Fournisseurwerte entdeckt";
        this.Context = new(context);
        // Queries are added in order, and duplicates are kept.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_DifferentFournisseurValuesInStrokeDetectedMessage"/> class.</summary>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_DifferentFournisseurValuesInStrokeDetectedMessage(object context,
                                                                 System.Collections.Generic.IEnumerable<string>
                                                                     selectionQueryList,
                                                                 System.Collections.Generic
                                                                        .IEnumerable<(uint? x, uint y, ControlDataKind? e)>?
                                                                     pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_DifferentFournisseurValuesInStrokeDetected, true)
    {
        this.DevelopmentMessage = "Innerhalb eines Hubes wurden verschiedene Fournisseurwerte entdeckt";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Pins are taken as given, including null x values or a ControlDataKind. A null sequence
        // empties the pin list, whereas an empty sequence adds nothing and empties nothing.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();
    }

}
