using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Phx.Components.Business;

/// <summary>
/// One knitting element tile, bounded by start and end position ids, with its kind, number and
/// per-row information.
/// </summary>
public interface IKeTileItem 
{
  Position<uint> EndPositionId { get; }
  
  KeTileKind KeTileKind { get; }
  
  int Number { get; }
  
  IReadOnlyList<KeTileRowInfo> KeTileRowInfos { get; }
  
  Position<uint> StartPositionId { get; }
}

/// <summary>
/// Handles the UI element lists for KeTile data
/// </summary>
[Guid("85BD3E35-CE3B-46AE-B972-815C577E0DD2")]
public interface IKeTiles 
{
    /// <summary>
    /// Recalculates KE frame data.
    /// </summary>
    /// <param name="ke">KE data.</param>
    void CalculateUiFrames( [NotNull] IModuleData ke );
    
    /// <summary>
    /// Annotated as never null, so callers may enumerate it without a null check.
    /// </summary>
    [NotNull]
    IReadOnlyList<IKeTileItem> AllKeTiles { get; }
}
