/*
 * Evidence message for two yarn carriers on one track whose left/right order conflicts with the
 * left/right order of the parts they knit. Both colors are stored as named parameters and as
 * properties. Pins come either from a single position or from a tuple sequence. The constructors
 * differ only in the pin source; kinds, parameters and development text are identical.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangementMessage : EvidenceMessage
{
    public YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangementMessage(string ColorName1, string ColorName2, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangement, true)
    {
        // Parameters are added in ColorName1, ColorName2 order, the same order as the {0}, {1}
        // placeholders in the template; a null in either name throws here.
        AddParameter(nameof(ColorName1), ColorName1.ToString());
        AddParameter(nameof(ColorName2), ColorName2.ToString());
        this.ColorName1 = ColorName1;
        this.ColorName2 = ColorName2;
        // One pin is built from the position's X and Y, with no control data kind.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "The left/right order of two yarn carriers on the same track is in conflic with the left/right order of the parts they are knitting: {0}, {1}";
    }

    public YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangementMessage(string ColorName1,
        string ColorName2, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangement, true)
    {
        AddParameter(nameof(ColorName1), ColorName1.ToString());
        AddParameter(nameof(ColorName2), ColorName2.ToString());
        this.ColorName1 = ColorName1;
        this.ColorName2 = ColorName2;
        // Null pins clear the list instead of throwing, leaving the message with no
        // back-reference.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "The left/right order of two yarn carriers on the same track is in conflic with the left/right order of the parts they are knitting: {0}, {1}";
    }

    public string ColorName1 { get; private set; }

    public string ColorName2 { get; private set; }
}
