/*
 * Evidence message reporting that a yarn carrier on a locked position is used, with the position
 * given as the string Yc. The value is registered as a named parameter and exposed through Yc.
 * Pins mark where in the pattern the use occurs.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_YarnCarrierOnLockedPositionUsedMessage : EvidenceMessage
{
    public YCA_YarnCarrierOnLockedPositionUsedMessage(string Yc, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierOnLockedPositionUsed, true)
    {
        // Yc is a string, so ToString returns it unchanged; a null Yc throws here.
        AddParameter(nameof(Yc), Yc.ToString());
        this.Yc = Yc;
        // The single pin keeps the position's coordinates and leaves the control data kind null.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Yarn Carrier Position ({0}) is locked. The Yarn Carrier therefore can not be used";
    }

    public YCA_YarnCarrierOnLockedPositionUsedMessage(string Yc,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierOnLockedPositionUsed, true)
    {
        AddParameter(nameof(Yc), Yc.ToString());
        this.Yc = Yc;
        // Null input clears the pin list; otherwise each tuple is handed to PinPositions.Add.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Yarn Carrier Position ({0}) is locked. The Yarn Carrier therefore can not be used";
    }

    public string Yc { get; private set; }
}
