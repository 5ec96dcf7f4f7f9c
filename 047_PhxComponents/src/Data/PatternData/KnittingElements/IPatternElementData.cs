using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Stable COM Guid; keep it unchanged.
/// </summary>
[Guid("BCADF701-35B0-4F61-8BB0-096A53019BA1")]
public interface IPatternElementData : IKnittingElementBaseData, IFormDataTablePresenter, IPhxCloneable<IPatternElementData>
{
    event EventHandler<EventArgs<PatternElementDataProperties>> Changed;

    [NotNull]
    IPatternElementCollection Collection { get; }

    /// <summary>
    /// Sets all data from targetModule to sourceModule
    /// </summary>
    /// <param name="targetPatternElement"></param>
    void CopyTo(IPatternElementData targetPatternElement);

    /// <summary>
    /// Returns a new element holding this element's data, unlike CopyTo, which fills an existing
    /// target.
    /// </summary>
    IPatternElementData CreateCopy();

    /// <summary>
    /// First usage : "GetStitchAdaptingModuleData" in KnittingElementUtil to get Modulekind
    /// </summary>
    [NotNull]
    ITableRefRowRangeMark TableRowRangeMark { get; }

    /// <summary>
    /// TRUE wenn das Abbild ein jacquardElement darstellt.
    /// </summary>
    bool IsMcJacquard { get; }

    /// <summary>
    /// Tells whether any row range marks are in use.
    /// </summary>
    bool HasUsedRowRangeMarks { get; }

    [NotNull]
    IPatternElementStateData StateData { get; }

    /// <summary>
    /// Not marked NotNull, unlike the metadata of modules and arrangements.
    /// </summary>
    IPatternElementMetaData MetaData { get; }

    /// <summary>
    /// Null when the element has no form information.
    /// </summary>
    [CanBeNull]
    IFormInfoCenter FormInfoCenter { get; }

    /// <summary>
    /// Null unless diamond data exists; RemoveDiamondData disposes it and clears it.
    /// </summary>
    [CanBeNull]
    IDiamondData DiamondData { get; }

    Key16 Key { get; set; }

    /// <summary>
    /// Erzeugt die PatternElement
    /// Wird für verschiedene PatternElementTypen in eigenen PatternElementData Implementierungsklassen unterstützt.
    /// Wird gerufen von PatternElementCollection.CreatePatternElement()
    /// </summary>
    void CreatePatternElement(int nrOfNeedles, int nrOfRows);

    /// <summary>
    /// Counterpart to CreatePatternElement that sets up diamond data.
    /// </summary>
    void CreateDiamondPatternElement(int nrOfNeedles, int nrOfRows);

    /// <summary>
    /// DiamondData dispose and remove
    /// </summary>
    void RemoveDiamondData();

    /// <summary>
    /// Read-only change flag kept by the implementation.
    /// </summary>
    bool IsChanged { get; }

    IPredefinedDistortionCollection PredefinedDistortionCollection { get; }
}
