/*
 * Evidence message stating that yarn colors are not allowed in a knit-and-wear pattern, naming the
 * offending color. Each constructor registers the color as a named parameter and keeps it in
 * ColorName. It then attaches pins and sets a template with one {0} placeholder.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_KWErrorYarnColorsNotAllowedInKWPatternMessage : EvidenceMessage
{
    public YCA_KWErrorYarnColorsNotAllowedInKWPatternMessage(string ColorName, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_KWErrorYarnColorsNotAllowedInKWPattern, true)
    {
        // ColorName.ToString() throws NullReferenceException for a null name, so construction
        // fails before any pin is attached.
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        // A single position becomes one pin tuple whose X is widened to uint? and whose kind is
        // left null.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Yarn Colors are not supported in Knit and Wear Patterns. Color: {0}";
    }

    public YCA_KWErrorYarnColorsNotAllowedInKWPatternMessage(string ColorName,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_KWErrorYarnColorsNotAllowedInKWPattern, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        // With a null sequence the pins are cleared; otherwise each supplied tuple is passed to
        // PinPositions.Add as given.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Yarn Colors are not supported in Knit and Wear Patterns. Color: {0}";
    }

    public string ColorName { get; private set; }
}
