/*
 * Evidence message reporting that a yarn carrier, identified by FDF, passes a separation symbol;
 * it mirrors the magazine-color variant with a different recolor kind. FDF is registered as a
 * parameter and stored in the FDF property. Pins are attached from one position or from a
 * sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_YarnCarrierPassesSeparationSymbolMessage : EvidenceMessage
{
    public YCA_YarnCarrierPassesSeparationSymbolMessage(string FDF, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierPassesSeparationSymbol, true)
    {
        // A null FDF throws NullReferenceException on ToString before anything is stored.
        AddParameter(nameof(FDF), FDF.ToString());
        this.FDF = FDF;
        // One pin is added with X and Y from the position and a null control data kind.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Yarn Carrier ({0}) passes Separation Symbol";
    }

    public YCA_YarnCarrierPassesSeparationSymbolMessage(string FDF,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierPassesSeparationSymbol, true)
    {
        AddParameter(nameof(FDF), FDF.ToString());
        this.FDF = FDF;
        // A null sequence clears the pins rather than throwing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Yarn Carrier ({0}) passes Separation Symbol";
    }

    public string FDF { get; private set; }
}
