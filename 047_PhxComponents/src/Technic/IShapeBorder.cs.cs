using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic;

/// <summary>
/// Interface for ProcessUnitCalcShape class,
/// to Calculate the Shape of a Pattern
/// </summary>
[Guid("F2DF725E-9D9C-4136-B392-6465D50B5AA5")]
public interface IShapeBorder
{
    /// <summary>
    /// definition of known form types.
    /// </summary>
    enum FormType : byte
    {
        /// <summary>
        /// undefined form type
        /// </summary>
        Undefined,

        /// <summary>
        /// main part/body form of pattern
        /// </summary>
        Body,

        /// <summary>
        /// left sleeve
        /// </summary>
        SleeveLeft,

        /// <summary>
        /// right sleeve
        /// </summary>
        SleeveRight,

        /// <summary>
        /// collar
        /// </summary>
        Collar,

        /// <summary>
        /// start
        /// </summary>
        Start
    }

    /// <summary>
    /// Sets a flag if the symbols in the shape KE do not have widening or narrowing symbols.
    /// </summary>
    ModuleTypes ShapeBorderModuleKind
    {
        // Typed as ModuleTypes rather than bool, so it can hold more than a single on/off flag.
        get;
        set;
    }
    
    bool IsRecognitionNoStep
    {
        get;
        set;
    }

    bool HasOnlyMoveBindOffSymbols
    {
        get;
        set;
    }

    /// <summary>
    /// Get FormSymbol and Overlap informations, if ShapeBorderType is not checked before use'IsFormModuleTypeSupported'
    /// </summary>
    void GetSymbolInformations();

    /// <summary>
    /// move form symbols in shape borders to know inside and outside borders
    /// </summary>
    /// <param name="isFirstCall">
    /// This is the first call for this Row.
    /// </param>
    bool MoveFormSymbols(bool isFirstCall);

    /// <summary>
    /// Separate the inside shape spans due to moving symbols, ke and ref color.
    /// </summary>
    /// <param name="iRd">The actual row</param>
    /// <param name="moduleType">module type that should separate</param>
    /// <param name="spList">List of intervals, to all sections of the grind.</param>
    /// <param name="sFlags">flags of current space - whether it's inside or outside.</param>
    /// <param name="hasDoL1">do module flag must be set for module splitting</param>
    void SeparateInsideShapeSpans(IRowData iRd, ref List<(PhxSpan<int> span, byte fabric, byte subfabric)> spList, ModuleTypes moduleType, FormFlags sFlags, IStateDataBase sState, ISinglePatternData sPattern, bool hasDoL1);

    /// <summary>
    /// get 3-dim list of form module infromations.
    /// </summary>
    IList<IList<IList<IFormSymbols>>> GetFormModuleInformation(bool isSubTypeWideningCorrection);
}
