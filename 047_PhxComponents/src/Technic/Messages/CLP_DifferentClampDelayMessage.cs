/*
 * Builds a CLP evidence message reporting that different clamp delays are given for one yarn
 * carrier. The carrier is stored both as a named parameter and as a property, and the message
 * records the pins it refers back to, either one position or a caller-supplied sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class CLP_DifferentClampDelayMessage : EvidenceMessage
{
    public CLP_DifferentClampDelayMessage(string YarnCarrier, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_DifferentClampDelay, false)
    {
        // ToString on a string returns the same string, so a null carrier throws here before any
        // state is set.
        AddParameter("YarnCarrier", YarnCarrier.ToString());
        this.YarnCarrier = YarnCarrier;
        BackReferencePins.PinPositions.Add(item: (pinPosition.X, pinPosition.Y, ControlDataKind: null));
        // The doubled braces in the interpolated string leave a literal {0} in the text, and
        // YarnCarrier is the only parameter added.
        DevelopmentMessage = $"In der Farbparametertabelle sind für Fadenführer {{0}} unterschiedliche Klemmverzögerungen angegeben.";
    }

    public CLP_DifferentClampDelayMessage(string YarnCarrier, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
       : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_DifferentClampDelay, false)
    {
        AddParameter("YarnCarrier", YarnCarrier.ToString());
        this.YarnCarrier = YarnCarrier;
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence empties the pin list instead of appending to it.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = $"In der Farbparametertabelle sind für Fadenführer {{0}} unterschiedliche Klemmverzögerungen angegeben.";
    }

    public string YarnCarrier { get; private set; }
}
