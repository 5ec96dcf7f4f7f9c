/*
 * Creates the evidence message for an inlay position, corrected through YCI, that collides with
 * the needle selection of the current system. Each of the three constructors hands
 * EvidenceMessageKind.STG, this message's kind and true to the base. Each then fills the same
 * development text, context and back-reference lists. Callers choose a constructor by whether they
 * hold one selection query or many, and one pin or a list of pins with optional control data
 * kinds.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystemMessage : EvidenceMessage
{
    /// <summary>
    /// With one query and an optional pin, a missing pin simply means the pin list gets no entry
    /// from this constructor.
    /// </summary>
    public STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystemMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystem, true)
    {
        if (pinPosition.HasValue)
        {
            // The Position's X and Y are copied into a tuple whose control data kind is null.
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es  zu einer Kollision mit der Nadelauswahl des aktuellen Systems kommt.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// Each query in the list is added in enumeration order through the ForEach extension; the
    /// single Position always yields one pin entry.
    /// </summary>
    public STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystemMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystem, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es  zu einer Kollision mit der Nadelauswahl des aktuellen Systems kommt.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystemMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystem, true)
    {


        this.DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es  zu einer Kollision mit der Nadelauswahl des aktuellen Systems kommt.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // Tuples are added unchanged, so their X may be null and their control data kind is kept;
        // a null list clears the pin back-references instead.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            this.BackReferencePins.PinPositions.Clear();
        }
    }

}
