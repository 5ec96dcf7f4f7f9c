/*
 * Evidence message reporting that a magazine color, given as Mag, passes a separation symbol. The
 * value is stored both as a named parameter and in the Mag property. Pins are attached from a
 * single position or from a tuple sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_MagazinColorPassesSeparationSymbolMessage : EvidenceMessage
{
    public YCA_MagazinColorPassesSeparationSymbolMessage(string Mag, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_MagazinColorPassesSeparationSymbol, true)
    {
        // Mag.ToString() on a string returns the same text, but a null Mag throws
        // NullReferenceException.
        AddParameter(nameof(Mag), Mag.ToString());
        this.Mag = Mag;
        // X is widened to uint? for the tuple and the kind slot stays null.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Magazin color ({0}) passes Separation Symbol";
    }

    public YCA_MagazinColorPassesSeparationSymbolMessage(string Mag,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_MagazinColorPassesSeparationSymbol, true)
    {
        AddParameter(nameof(Mag), Mag.ToString());
        this.Mag = Mag;
        // With a null sequence the pin list is cleared; otherwise every supplied tuple is added,
        // duplicates included.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Magazin color ({0}) passes Separation Symbol";
    }

    public string Mag { get; private set; }
}
