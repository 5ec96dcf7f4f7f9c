/*
 * Holds the shared working state for building a form from a shape: the current shape, tables,
 * target pattern element, form, target size, mode flags and settings. It also gathers error
 * messages and can merge duplicates of them. It can time named steps and write each elapsed time
 * to the trace output. One instance is read and written across the steps of a run, while the mutex
 * is a single static instance shared by all of them.
 */
using System.Collections.Generic;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Diagnostics;
using System.Threading;
using Phx.Components.Data;

namespace Phx.Components.Business;

class DataReferences
{
    public static Mutex IoMutex { get; } = new Mutex();
    public FormSingleShape? CurrentRasterizeSingleShape { get; set; }
    public ISingleShapeData? CurrentSingleShape { get; set; }
    public FormAllocationTable? CurrentKeAndNaTable { get; set; }
    public IPatternElementData? CurrentTargetPatternElement { get; set; }

    public ITableRefFormBorderColor? TableBorderColor { get; set; }
    public ITableRefFormMarks? TableFormMarks { get; set; }

    /// <summary>
    /// Uses the null-forgiving operator, so CurrentTargetPatternElement must be set before this is
    /// read, or a NullReferenceException follows.
    /// </summary>
    public IFormInfoCenter FormInfoCenter => CurrentTargetPatternElement!.FormInfoCenter;

    public Form? CurrentForm { get; set; }

    /// <summary>
    /// True for every mode except Rasterize, including the default value of RasterFormMode.
    /// </summary>
    public bool IsKW => RasterFormMode != RasterFormMode.Rasterize;

    public int TargetWidth { get; set; }
    public int TargetHeight { get; set; }

    public bool IsLocalizeKnittingElementKeys { get; set; }

    /// <summary>
    /// Merges error messages that share a MessageCode into one entry, keeping the first message of
    /// each code. Its back-reference pin offsets and positions are replaced by those of all
    /// messages with that code, in list order. GroupBy keeps the order in which codes first appear,
    /// so codes A, B, A become two messages, A then B, and A carries both A entries' pins.
    /// </summary>
    public void CleanupErrorToOnlyOnce()
    {
        var grouppedMessage = ErrorMessages.GroupBy(message => message.MessageCode);
        var newErrorXrefs = new List<EvidenceMessage>();
        foreach (var messages in grouppedMessage)
        {
            var newmessage = messages.First();
            var newoffsetxrefs = new List<(int? PinValue, int OffsetX, ControlDataKind? ControlDataKind)>();
            var newHorizontalPosition = new List<(uint? PinValue, uint HorizontalPosition, ControlDataKind? ControlDataKind)>();

            foreach (var message in messages)
            {
                newoffsetxrefs.AddRange(message.Data.BackReferencePins.PinOffsets);
                newHorizontalPosition.AddRange(message.Data.BackReferencePins.PinPositions);
            }

            // The merged lists are built separately first and only then replace the kept message's
            // lists.
            newmessage.BackReferencePins.PinOffsets.Clear();
            newmessage.BackReferencePins.PinOffsets.AddRange(newoffsetxrefs);

            newmessage.BackReferencePins.PinPositions.Clear();
            newmessage.BackReferencePins.PinPositions.AddRange(newHorizontalPosition);

            newErrorXrefs.Add(newmessage);
        }
        ErrorMessages.Clear();
        ErrorMessages.AddRange(newErrorXrefs);
    }

    public FormCreationWorkingMode? CurrentWorkingMode { get; set; }

    public IPatternProjectData? PatternProjectData { get; set; }

    public bool Is1x1Technic { get; set; }

    public List<EvidenceMessage> ErrorMessages { get; } = new List<EvidenceMessage>();

    public RasterFormMode RasterFormMode { get; set; } = RasterFormMode.Rasterize;

    public bool IsGoreInLineOfShape { get; set; } = false;

    public bool IsTimeTracking { get; set; } = false;

    private readonly Dictionary<string, Stopwatch> timeTracking = new();

    public BooleanSwitch TraceSwitch { get; } = new BooleanSwitch("RasterizeShape", string.Empty);

    public void StartTimeTracking(string name)
    {
        if (this.IsTimeTracking)
        {
            // A new stopwatch replaces any earlier one under the same name, so restarting a name
            // discards its previous timing.
            this.timeTracking[name] = new();
            this.timeTracking[name].Start();
        }

    }
    public void StopTimeTracking(string name)
    {
        if (this.IsTimeTracking)
        {
            // Throws KeyNotFoundException if tracking is enabled but StartTimeTracking was never
            // called for this name while it was enabled.
            this.timeTracking[name].Stop();
            Trace.WriteLine("TimeTracking " + name + ": " + this.timeTracking[name].ElapsedMilliseconds.ToString());
        }
    }

    public int BaseMiddleX { get; set; }
    public Key16 FormPieceKey { get; set; }

    public Phx.Components.Data.PatternData.Config.IConfigurationData Configuration { get; set; }
}
