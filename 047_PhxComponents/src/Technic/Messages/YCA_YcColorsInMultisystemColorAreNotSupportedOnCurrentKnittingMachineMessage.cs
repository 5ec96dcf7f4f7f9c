/*
 * Evidence message raised when yarn carrier colors that the current knitting machine does not
 * support are used inside a multisystem color. It carries two string parameters, the multisystem
 * color and the yarn carrier colors, both also kept as properties, plus back-reference pins. The
 * two constructors share base kinds, parameters and template and differ only in whether pins come
 * from one position or a tuple sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_YcColorsInMultisystemColorAreNotSupportedOnCurrentKnittingMachineMessage : EvidenceMessage
{
    public YCA_YcColorsInMultisystemColorAreNotSupportedOnCurrentKnittingMachineMessage(string MultiSystemColor, string YcColors, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YcColorsInMultisystemColorAreNotSupportedOnCurrentKnittingMachine, true)
    {
        // MultiSystemColor is added before YcColors, matching the order of {0} and {1} in the
        // template; either being null throws NullReferenceException.
        AddParameter(nameof(MultiSystemColor), MultiSystemColor.ToString());
        AddParameter(nameof(YcColors), YcColors.ToString());
        this.MultiSystemColor = MultiSystemColor;
        this.YcColors = YcColors;
        // X is widened to uint? and the control data kind is left null for this single pin.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Ungültige Fadenführerfarben werden innerhalb einer Multisystemfarbe verwendet. Multisystem: {0}, YCs:{1}";
    }

    public YCA_YcColorsInMultisystemColorAreNotSupportedOnCurrentKnittingMachineMessage(
        string MultiSystemColor, string YcColors, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YcColorsInMultisystemColorAreNotSupportedOnCurrentKnittingMachine, true)
    {
        AddParameter(nameof(MultiSystemColor), MultiSystemColor.ToString());
        AddParameter(nameof(YcColors), YcColors.ToString());
        this.MultiSystemColor = MultiSystemColor;
        this.YcColors = YcColors;
        // Null pins clear the list; the tuple contents and duplicates are not checked.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Ungültige Fadenführerfarben werden innerhalb einer Multisystemfarbe verwendet. Multisystem: {0}, YCs:{1}";
    }

    public string MultiSystemColor { get; private set; }

    public string YcColors { get; private set; }
}
