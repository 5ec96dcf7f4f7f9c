/*
 * Stepping preset holding integer step width and step height separately for narrowing and for
 * widening, with a Changed event and CopyTo.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

public interface ISteppingPresetRef : IDataContractRef
{
    event EventHandler<EventArgs<SteppingPresetRefProperties>> Changed;

    void CopyTo([NotNull] ISteppingPresetRef target);

    int StepWidthNarrowing { get; set; }

    int StepHeightNarrowing { get; set; }

    int StepWidthWidening { get; set; }

    int StepHeightWidening { get; set; }
}
