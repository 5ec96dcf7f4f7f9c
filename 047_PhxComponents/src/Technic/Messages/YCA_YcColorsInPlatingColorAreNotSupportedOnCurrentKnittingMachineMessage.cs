/*
 * Evidence message raised when yarn carrier colors not supported by the current knitting machine
 * are used inside a plating color. PlatingColor and YcColors become named parameters in that order
 * and are also kept as properties. Pins are attached from a single position or from a tuple
 * sequence. Apart from the recolor kind and template wording, it matches the multisystem variant.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachineMessage : EvidenceMessage
{
    public YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachineMessage(string PlatingColor, string YcColors, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachine, true)
    {
        // A null PlatingColor or YcColors throws NullReferenceException on ToString, so neither
        // property is set in that case.
        AddParameter(nameof(PlatingColor), PlatingColor.ToString());
        AddParameter(nameof(YcColors), YcColors.ToString());
        this.PlatingColor = PlatingColor;
        this.YcColors = YcColors;
        // The position's X is widened to uint? and the control data kind is left null for this
        // single pin.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Ungültige Fadenführerfarben werden innerhalb einer Platierfarbe verwendet. Plating: {0}, YCs: {1}";
    }

    public YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachineMessage(
        string PlatingColor, string YcColors, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachine, true)
    {
        AddParameter(nameof(PlatingColor), PlatingColor.ToString());
        AddParameter(nameof(YcColors), YcColors.ToString());
        this.PlatingColor = PlatingColor;
        this.YcColors = YcColors;
        // A null sequence clears the pin list instead of failing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Ungültige Fadenführerfarben werden innerhalb einer Platierfarbe verwendet. Plating: {0}, YCs: {1}";
    }

    public string PlatingColor { get; private set; }

    public string YcColors { get; private set; }
}
