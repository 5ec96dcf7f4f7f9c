/*
 * Evidence message reporting that yarn carrier fields of different form parts were merged, naming
 * the color concerned. Each constructor hands a fixed kind pair to the base and records ColorName
 * as both parameter and property. It then attaches pins and sets a one-placeholder template.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_YarnCarrierAreasOfDifferentPartsMergedMessage : EvidenceMessage
{
    public YCA_YarnCarrierAreasOfDifferentPartsMergedMessage(string ColorName, Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierAreasOfDifferentPartsMerged, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        // Position X is converted to uint? when placed in the tuple; Y stays uint and the kind
        // slot is null.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Fadenführerfelder von unterschiedlichen Formteilen wurden zusammengefasst : {0}";
    }

    public YCA_YarnCarrierAreasOfDifferentPartsMergedMessage(string ColorName,
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierAreasOfDifferentPartsMerged, true)
    {
        AddParameter(nameof(ColorName), ColorName.ToString());
        this.ColorName = ColorName;
        // Supplied tuples keep their own X, which may be null, and their own kind; a null sequence
        // clears the pins.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Fadenführerfelder von unterschiedlichen Formteilen wurden zusammengefasst : {0}";
    }

    public string ColorName { get; private set; }
}
