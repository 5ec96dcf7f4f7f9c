using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Stable COM Guid; keep it unchanged.
/// </summary>
[Guid("0CF61E62-1A89-42E6-BF9B-6EC63281B7EE")]
public interface IModuleData : IRegionizedModuleData, IPhxCloneable<IModuleData>
{
    event EventHandler<EventArgs<ModuleDataProperties>> Changed;

    /// <summary>
    /// Default knitting layer
    /// </summary>
    /// <param name="nrOfNeedles"></param>
    /// <param name="nrOfRows"></param>
    /// <param name="technology">KnittingTechnology</param>
    void Create(int nrOfNeedles, int nrOfRows, KnittingTechnology technology);

    /// <summary>
    /// The overloads with a Guid set the id explicitly; the others leave it to the implementation.
    /// </summary>
    void Create(Guid newId, int nrOfNeedles, int nrOfRows, KnittingTechnology technology);

    /// <summary>
    /// Create with defined knitting layer
    /// </summary>
    /// <param name="nrOfNeedles"></param>
    /// <param name="nrOfRows"></param>
    /// <param name="knittingLayer"></param>
    void Create(int nrOfNeedles, int nrOfRows, KwLayer knittingLayer);

    /// <summary>
    /// Uses the given knitting layer instead of the default one chosen from the technology.
    /// </summary>
    void Create(Guid newId, int nrOfNeedles, int nrOfRows, KwLayer knittingLayer);

    /// <summary>
    /// MetaData
    /// </summary>
    [NotNull]
    IModuleMetaData MetaData { get; }
    
    /// <summary>
    /// ChildrenStateData
    /// </summary>
    IModuleStateData StateData { get; }

    /// <summary>
    /// Sets all data from targetModule to sourceModule
    /// </summary>
    /// <param name="targetModule"></param>
    void CopyTo([NotNull] IModuleData targetModule);

    /// <summary>
    /// Create data for design editor.
    /// Fabric kind is kept but reduced to base kind.
    /// In case of transfer with cast off, the casting off modules are replaced depending on the height.
    /// </summary>
    /// <returns></returns>
    [NotNull]
    IModuleData CreateCopyForEditor();

    /// <summary>
    /// First usage : "GetStitchAdaptingModuleData" in KnittingElementUtil to get Modulekind
    /// </summary>
    [NotNull]
    ITableRefRowRangeMark TableRowRangeMark { get; }

    /// <summary>
    /// Tells whether any row range marks are in use.
    /// </summary>
    bool HasUsedRowRangeMarks { get; }

    IPredefinedDistortionCollection PredefinedDistortionCollection { get; }

    /// <summary>
    /// Both cast-off delay properties have their own entries in ModuleDataProperties for change
    /// notification.
    /// </summary>
    bool IsCastOffDelayedForBindOffModules { get; set; }
    /// <summary>
    /// A byte, so the delay is limited to 0 through 255 pattern rows.
    /// </summary>
    byte CastOffDelayedPatternRows { get; set; }
}
