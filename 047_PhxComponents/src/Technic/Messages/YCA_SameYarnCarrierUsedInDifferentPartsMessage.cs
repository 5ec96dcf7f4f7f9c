/*
 * Evidence message raised when the same yarn carrier or magazine color is used in several knit
 * parts within one knitting row, per its German development text. The color is registered as a
 * named parameter and exposed through ColorName. Pins locate the offending cells.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_SameYarnCarrierUsedInDifferentPartsMessage : EvidenceMessage
{
    public YCA_SameYarnCarrierUsedInDifferentPartsMessage(string ColorName, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_SameYarnCarrierUsedInDifferentParts, true)
    {
        // The parameter key is the literal "ColorName" from nameof, so renaming the constructor
        // parameter changes the key; a null color throws on ToString.
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Die selbe Fadenführer- oder Magazinfarbe wird in einer Strickzeile in meheren Strickteilen verwerndet: {0}";
    }

    public YCA_SameYarnCarrierUsedInDifferentPartsMessage(string ColorName,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_SameYarnCarrierUsedInDifferentParts, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        // A null pin sequence yields an empty pin list instead of an exception.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Die selbe Fadenführer- oder Magazinfarbe wird in einer Strickzeile in meheren Strickteilen verwerndet: {0}";
    }

    /// <summary>
    /// Set only inside the constructors, so it always holds the value registered as the parameter.
    /// </summary>
    public string ColorName { get; private set; }
}
