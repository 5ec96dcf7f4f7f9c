/*
 * Declares one module arrangement, created from needle and row counts with an optional given Guid.
 * It belongs to an IModuleArrangementCollection, carries meta and state data, and maps knitting
 * element Guids to Key16 assignment keys in both directions. Changed reports changes to Id or Key.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements;

[Guid("C1067EC8-0034-4809-AC8C-80ACD3673F81")]
public interface IModuleArrangementData : IKnittingElementBaseData, IPhxCloneable<IModuleArrangementData>
{
    event EventHandler<EventArgs<ModuleArrangementDataProperties>> Changed;

    void Create(int nrOfNeedles, int nrOfRows);

    void Create(Guid newId, int nrOfNeedles, int nrOfRows);

    /// <summary>
    /// MetaData
    /// </summary>
    [NotNull]
    IModuleArrangementMetaData MetaData { get; }

    /// <summary>
    /// Parent
    /// </summary>
    [NotNull]
    IModuleArrangementCollection Collection { get; }

    /// <summary>
    /// Child StateData
    /// </summary>
    IModuleArrangementStateData StateData { get; }

    Key16 Key { get; set; }

    /// <summary>
    /// Assignments can be set, queried from either side, listed by key, and removed only by Guid.
    /// </summary>
    void SetKnittingElementAssignment(Guid keId, Key16 keKey);

    Key16 GetKnittingElementAssignment(Guid keId);

    Guid GetKnittingElementAssignment(Key16 keKey);

    Key16[] KnittingElementAssignmentKeys { get; }

    void RemoveKnittingElementAssignment(Guid keId);

    void CopyTo([NotNull] IModuleArrangementData targetModuleArrangement);
}
