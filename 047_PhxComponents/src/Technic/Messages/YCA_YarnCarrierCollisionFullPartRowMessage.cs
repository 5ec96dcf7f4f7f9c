/*
 * Evidence message for a yarn carrier collision when knitting over the full width, where carrier
 * FDF1 stands in the way of carrier FDF2. Both identifiers are registered as named parameters and
 * kept as properties. Pins come from one position or from a tuple sequence, and the template holds
 * {0} and {1}.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_YarnCarrierCollisionFullPartRowMessage : EvidenceMessage
{
    public YCA_YarnCarrierCollisionFullPartRowMessage(string FDF1, string FDF2, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollisionFullPartRow, true)
    {
        // FDF1 is added before FDF2; a null in either throws NullReferenceException before the
        // properties are set.
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        // One pin from the position, X widened to uint? and control data kind null.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Fadenführer ({0}) steht Fadenführer ({1}) beim Stricken über die volle Breite im Weg";
    }

    public YCA_YarnCarrierCollisionFullPartRowMessage(string FDF1, string FDF2,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierCollisionFullPartRow, true)
    {
        AddParameter(nameof(FDF1), FDF1.ToString());
        AddParameter(nameof(FDF2), FDF2.ToString());
        this.FDF1 = FDF1;
        this.FDF2 = FDF2;
        // Pins are copied as given, so an empty sequence leaves no pins and a null one clears the
        // list.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Fadenführer ({0}) steht Fadenführer ({1}) beim Stricken über die volle Breite im Weg";
    }

    public string FDF1 { get; private set; }

    public string FDF2 { get; private set; }
}
