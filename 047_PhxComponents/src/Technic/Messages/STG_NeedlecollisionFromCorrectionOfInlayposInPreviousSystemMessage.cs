/*
 * Reports that a YCI-corrected inlay position collides, in a technique row, with the needle
 * selection of the previous system, and that one system is left free to resolve it. Unlike the
 * other messages in this folder, every constructor here passes false as the base's third argument;
 * what that flag controls is decided inside EvidenceMessage. Otherwise the three constructors
 * follow the shared pattern: fixed German text, wrapped context, selection queries and pin
 * positions recorded as back-references.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystemMessage : EvidenceMessage
{
    /// <summary>
    /// A null pinPosition adds no pin; the single selection query is added as given, with no null
    /// or empty check.
    /// </summary>
    public STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystemMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem, false)
    {
        if (pinPosition.HasValue)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // The text holds a line break (\n) before its second sentence, so it displays on two lines
        // wherever newlines are honored.
        this.DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es in einer Technikreihe zu einer Kollision mit der Nadelauswahl des vorherigen Systems kommt.\n Zur Problemlösung wird ein System frei gelassen.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// Pin entries are added before the development text and context; nothing in between reads
    /// them, so the order has no effect.
    /// </summary>
    public STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystemMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem, false)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es in einer Technikreihe zu einer Kollision mit der Nadelauswahl des vorherigen Systems kommt.\n Zur Problemlösung wird ein System frei gelassen.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystemMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem, false)
    {


        this.DevelopmentMessage = "Über YCI ist die Einlegeposition mindestens eines Fadenführers so weit korrigiert, dass es in einer Technikreihe zu einer Kollision mit der Nadelauswahl des vorherigen Systems kommt.\n Zur Problemlösung wird ein System frei gelassen.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // Passing null for the pin list clears any pin back-references rather than leaving them
        // untouched, while an empty list adds none.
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
