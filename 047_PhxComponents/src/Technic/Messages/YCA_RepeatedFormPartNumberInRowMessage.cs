/*
 * Parameterless evidence message raised when the same form part color occurs more than once in a
 * row, as its German development text says; it carries only back-reference pins. One constructor
 * builds a single pin from a position, and the other copies a tuple sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_RepeatedFormPartNumberInRowMessage : EvidenceMessage
{
    public YCA_RepeatedFormPartNumberInRowMessage(Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_RepeatedFormPartNumberInRow, true)
    {
        // The single-position pin takes X from pinPosition.X as a nullable value and has no
        // control data kind.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Die selbe Formteilfarbe wurde mehr als einmal in einer Zeile gefunden";
    }

    public YCA_RepeatedFormPartNumberInRowMessage(
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_RepeatedFormPartNumberInRow, true)
    {
        // A null sequence is not an error; the pin list is simply cleared.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Die selbe Formteilfarbe wurde mehr als einmal in einer Zeile gefunden";
    }
}
