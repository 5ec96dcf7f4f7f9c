using System;
using System.Runtime.InteropServices;
using System.Windows.Media;

using JetBrains.Annotations;

#nullable enable

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Vectors
{
  /// <summary>
  /// Flag values are powers of two so they can be combined; OnlyViewMode is all four bits, 1|2|4|8
  /// = 15.
  /// </summary>
  [Flags]
  public enum VectorVariants : byte
  {
    Design = 1,
    KnittingElement = 2,
    Technic = 4,
    ColorArrangement = 8,
    OnlyViewMode = Design | KnittingElement | Technic | ColorArrangement,
    /// <summary>
    /// Symbols drawn one by one outside the raster, as the global status visualizer shows its
    /// needle range mark and warp symbols; no drawing branch tests it, so they are drawn as in
    /// the design view.
    /// </summary>
    LineEnds = 16,
    /// <summary>
    /// Single symbols drawn as the brushes of the symbol list's items (the symbol find and
    /// replace list); no drawing branch tests it, so they are drawn as in the design view.
    /// </summary>
    TherapySymbols = 32,
  }

  /// <summary>
  /// L0 and L1 are separate values, not flags, so a value selects one layer or None.
  /// </summary>
  public enum KwLayerVisualInfo : byte
  {
    None = 0,
    L0 = 1,
    L1 = 2,
  }


  /// <summary>
  /// Stable Guid for lookup across component boundaries; keep it unchanged when editing members.
  /// </summary>
  [Guid("61A1E4C8-0B98-4F02-8222-EC72638CC506")]
  public interface IKnitVectorCache2
  {
    /// <summary>
    /// Renders a symbol to a set of bitmaps with a set of zoom factors.
    /// </summary>
    byte[][] RenderSymbolsToZoomedBitmaps(SymbolId symbolId, VectorCacheDefinition definition, int color);

    /// <summary>
    /// Renders a system modificatoin from the front and rear to a set of bitmaps.
    /// </summary>
    byte[][] RenderSystemModificationsToZoomedBitmaps(SystemModificationKind systemModificationFront, SystemModificationKind systemModificationRear, VectorCacheDefinition definition, int color);

    /// <summary>
    /// Gets a symbol brush from the vector symbol cache.
    /// </summary>
    /// <param name="symbolId">The symbol id to request.</param>
    /// <param name="foreColor">The color of the knit symbol.</param>
    /// <param name="definition">The definition to use.</param>
    Brush GetSymbolBrush(SymbolId symbolId, Color foreColor, VectorCacheDefinition definition);

    /// <summary>
    /// Renders a small form to a set of bitmaps.
    /// </summary>
    /// <param name="formModuleType">The modul type.</param>
    /// <param name="kwLayer">The KK visual info to use.</param>
    /// <param name="formFlags">The form flags to use.</param>
    /// <param name="definition">The cache definition to use.</param>
    /// <param name="color">The color of the symbol.</param>
    byte[][] RenderSmallFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, VectorCacheDefinition definition, int color);

    /// <summary>
    /// Renders a big form to a set of bitmaps.
    /// </summary>
    /// <param name="formModuleType">The modul type.</param>
    /// <param name="kwLayer">The KK visual info to use.</param>
    /// <param name="formFlags">The form flags to use.</param>
    /// <param name="definition">The cache definition to use.</param>
    /// <param name="color">The color of the symbol.</param>
    byte[][] RenderBigFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, VectorCacheDefinition definition, int color);

    /// <summary>
    /// Renders a small raster form to a set of bitmaps.
    /// </summary>
    /// <param name="formModuleType">The modul type.</param>
    /// <param name="formFlags">The form flags to use.</param>
    /// <param name="definition">The cache definition to use.</param>
    /// <param name="color">The color of the symbol.</param>
    byte[][] RenderSmallRasterFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, FormFlags formFlags, VectorCacheDefinition definition, int color);

    /// <summary>
    /// Renders a big raster form to a set of bitmaps.
    /// </summary>
    /// <param name="formModuleType">The modul type.</param>
    /// <param name="formFlags">The form flags to use.</param>
    /// <param name="definition">The cache definition to use.</param>
    /// <param name="color">The color of the symbol.</param>
    byte[][] RenderBigRasterFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, FormFlags formFlags, VectorCacheDefinition definition, int color);

    /// <summary>
    /// Gets a form symbol brush from the vector symbol cache.
    /// </summary>
    /// <param name="formModuleType">The modul type.</param>
    /// <param name="kwLayer">The KK visual info to use.</param>
    /// <param name="formFlags">The form flags to use.</param>
    /// <param name="color">The symbol color.</param>
    Brush GetShapeSymbolBrush(ModuleTypes formModuleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, Color color);

    /// <summary>
    /// Setups the allocation symbol colors.
    /// </summary>
    /// <param name="colorSingleForL0">The color single for L0.</param>
    /// <param name="colorSingleForL1">The color single for L1.</param>
    /// <param name="colorMultiForL0">The color multi for L0.</param>
    /// <param name="colorMultiForL1">The color multi for L1.</param>
    void SetupAllocationSymbolColors(int colorSingleForL0, int colorSingleForL1, int colorMultiForL0, int colorMultiForL1);

    /// <summary>
    /// Reports whether SetupAllocationSymbolColors has run; allocation symbols depend on those four
    /// colors.
    /// </summary>
    bool IsSetupAllocationSymbolColors { get; }

    /// <summary>
    /// Nullable event, so it is null until a handler is attached and must be checked before
    /// raising.
    /// </summary>
    event EventHandler? AllocationSymbolsChangeRequired;

    /// <summary>
    /// Takes four allocation ids plus a VectorVariants value, which may combine several flags.
    /// </summary>
    byte[][] RenderAllocationSymbolsToZoomedBitmaps(NeedleAllocationId front, NeedleAllocationId rear, NeedleAllocationId frontAux, NeedleAllocationId frontRear, VectorVariants type);
  }
}
