#region Using Directives

using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

#endregion

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Change keys for IColorArrangementData; changes to MetaData are reported by that object's own
/// event.
/// </summary>
public enum ColorArrangementDataProperties
{
    Id,
    Key,
    NumberDesignRowsForStart,
    IsWarpSupported
}



/// <summary>
/// A fixed COM GUID for this contract; keep it unchanged.
/// </summary>
[Guid("847CFB65-0D8D-468C-B716-A3E593641EDF")]
public interface IColorArrangementData : IKnittingElementBaseData, IPhxCloneable<IColorArrangementData>
{
    event EventHandler<EventArgs<ColorArrangementDataProperties>> Changed;

    /// <summary>
    /// Builds the grid from a needle count and a row count; the overload also assigns the given Id.
    /// </summary>
    void Create(int nrOfNeedles, int nrOfRows);
    void Create(Guid newId, int nrOfNeedles, int nrOfRows);

    /// <summary>
    /// An unsigned value, so the number of start design rows cannot be negative.
    /// </summary>
    ushort NumberDesignRowsForStart { get; set; }

    bool IsWarpSupported { get; set; }

    /// <summary>
    /// Gets the colorArrangementMetaData instance.
    /// </summary>
    [NotNull]
    IColorArrangementMetaData MetaData { get; }

    /// <summary>
    /// Gets the colorArrangementCollection instance.
    /// </summary>
    [NotNull]
    IColorArrangementCollection Collection { get; }

    /// <summary>
    /// Gets the colorArrangementStateData instance.
    /// </summary>
    /// <value>The state data.</value>
    [NotNull]
    IColorArrangementStateData StateData { get; }
    /// <summary>
    /// The key under which the arrangement is stored in its Collection; it is separate from the
    /// Guid Id.
    /// </summary>
    Key16 Key { get; set; }

    /// <summary>
    /// Copies this arrangement into the target, which must not be null.
    /// </summary>
    void CopyTo([NotNull] IColorArrangementData targetColorArrangement);

    /// <summary>Gets the table row row mark instance.</summary>
    [NotNull]
    ITableRefRowRangeMark TableRowRangeMark { get; }

    /// <summary>
    /// Reports whether the TableRowRangeMark table holds any row range marks in use.
    /// </summary>
    bool HasUsedRowRangeMarks { get; }


    /// <summary>Used to convert CAs using fill-in loops and cleanup symbols for reasons of cleanup.</summary>
    void ConvertCaToTransparentNeedleActions();

    /// <summary>
    /// Converts the cleanup symbol ids together with their needle actions.
    /// </summary>
    void ConvertCaCleanupSymbolIdAndNeedleActions();
}
