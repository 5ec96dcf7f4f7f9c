/*
 * Produces the evidence message for a needle bed on which no configured system can knit the
 * not-sunken tuck action. Unlike the other messages here it takes a needle bed name, stores it in
 * the Needlebed property and registers it as the named parameter "Needlebed" before anything else
 * is set. The rest follows the shared three-constructor pattern of text, context, selection
 * queries and pin back-references.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_NoSystemIsConfiguredForNotSunkenTuckMessage : EvidenceMessage
{
    /// <summary>
    /// Raw needle bed name passed to the constructor; only the constructors set it.
    /// </summary>
    public string Needlebed { get; private set; }
    public STG_NoSystemIsConfiguredForNotSunkenTuckMessage(string Needlebed, object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenTuck, true)
    {
        // Needlebed.ToString() is called on the argument, so a null name throws a
        // NullReferenceException here, before any pin, text or query is set.
        AddParameter("Needlebed", Needlebed.ToString());
        this.Needlebed = Needlebed;

        if (pinPosition.HasValue)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // The text contains a {0} placeholder, and Needlebed is the only parameter this message
        // adds.
        this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion nicht kulierter Fang auf dem Nadelbett {0} stricken.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public STG_NoSystemIsConfiguredForNotSunkenTuckMessage(string Needlebed, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenTuck, true)
    {
        AddParameter("Needlebed", Needlebed.ToString());
        this.Needlebed = Needlebed;

        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion nicht kulierter Fang auf dem Nadelbett {0} stricken.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// Same parameter handling as the other constructors, then the query list and the tuple pin
    /// list; a null pin list leaves PinPositions emptied.
    /// </summary>
    public STG_NoSystemIsConfiguredForNotSunkenTuckMessage(string Needlebed, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenTuck, true)
    {
        AddParameter("Needlebed", Needlebed.ToString());
        this.Needlebed = Needlebed;

        this.DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion nicht kulierter Fang auf dem Nadelbett {0} stricken.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            this.BackReferencePins.PinPositions.Clear();
        }
    }

}
