/*
 * Reports, as a PRE evidence message, that the combined width of all parts exceeds the needle bed.
 * Both widths are stored as string parameters and as properties, along with the pin
 * back-references. Unlike the neighbouring messages, it sets no context or selection queries.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_MultiPieceFabricToWidthMessage : EvidenceMessage
{
    public PRE_MultiPieceFabricToWidthMessage(int TotalWidth, int NeedleBedWidth, Data.Position<uint> pinPosition) : 
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricToWidth, false)
    {
        // Parameters are added in the order of the {0} and {1} placeholders in the development
        // text, so widths of 250 and 200 become "250" and "200".
        AddParameter(nameof(TotalWidth), TotalWidth.ToString());
        AddParameter(nameof(NeedleBedWidth), NeedleBedWidth.ToString());

        this.TotalWidth = TotalWidth;
        this.NeedleBedWidth = NeedleBedWidth;

        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Breite aller Teile ({0} Nadeln) ist breiter als das Nadelbett ({1} Nadeln).";
    }

    public PRE_MultiPieceFabricToWidthMessage(int TotalWidth, int NeedleBedWidth, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricToWidth, false)
    {
        AddParameter(nameof(TotalWidth), TotalWidth.ToString());
        AddParameter(nameof(NeedleBedWidth), NeedleBedWidth.ToString());

        this.TotalWidth = TotalWidth;
        this.NeedleBedWidth = NeedleBedWidth;

        // With a null sequence, the pin list is cleared rather than filled.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();

        DevelopmentMessage = "Breite aller Teile ({0} Nadeln) ist breiter als das Nadelbett ({1} Nadeln).";
    }

    public int TotalWidth { get; private set; }
    public int NeedleBedWidth { get; private set; }
}
