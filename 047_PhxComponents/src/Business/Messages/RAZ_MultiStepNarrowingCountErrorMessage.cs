/*
 * Builds a RAZ-kind evidence message reporting that the summed counts set up for a multi-step
 * narrowing do not equal the required count. Both counts become string parameters and int
 * properties. Back reference pins come from one position or from a sequence. The two constructors
 * record the same parameters in the same order and differ only in how the pin list is filled.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_MultiStepNarrowingCountErrorMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a cumulated multi narrowing error message
    /// </summary>
    /// <param name="PresetCount">Prepared knit ovelaps</param>
    /// <param name="RequiredCount">Required ovelaps</param>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_MultiStepNarrowingCountErrorMessage(int PresetCount, int RequiredCount, Position<uint> pinPosition):
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingCountError, false)
    {
        // The keys come from nameof. For PresetCount 3 and RequiredCount 5, the message gets
        // "PresetCount"="3" and then "RequiredCount"="5".
        AddParameter(nameof(PresetCount), PresetCount.ToString());
        // Added after PresetCount. The development text names the preset sum as {0} and the
        // required count as {1}.
        AddParameter(nameof(RequiredCount), RequiredCount.ToString());

        this.PresetCount = PresetCount;
        this.RequiredCount = RequiredCount;
        // A bare position has no kind, so the single tuple gets a null Kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The text keeps its {0} and {1} placeholders; this class does not format them.
        DevelopmentMessage = "Die Summe der Überdeckweiten {0} passt nicht zur benötigten Anzahl {1} beim mehrstufigen Mindern";
    }

    /// <summary>
    /// Same parameters as the single-position form, but the pins are copied from the caller's
    /// tuples as given.
    /// </summary>
    public RAZ_MultiStepNarrowingCountErrorMessage(int PresetCount, int RequiredCount, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions):
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingCountError, false)
    {
        AddParameter(nameof(PresetCount), PresetCount.ToString());
        AddParameter(nameof(RequiredCount), RequiredCount.ToString());

        this.PresetCount = PresetCount;
        this.RequiredCount = RequiredCount;
 
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // On null input no pins are added and the list is cleared.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Die Summe der Überdeckweiten {0} passt nicht zur benötigten Anzahl {1} beim mehrstufigen Mindern";

    }
    /// <summary>
    /// Stores the int as passed. The parameter holds its string form.
    /// </summary>
    public int PresetCount { get; private set; }

    /// <summary>
    /// Stores the int as passed, alongside the "RequiredCount" string parameter.
    /// </summary>
    public int RequiredCount { get; private set; }
}
