/*
 * Plain data holders for search, exchange and replace requests over pattern data, covering
 * control-data criteria, needle-data criteria and pattern-element constraints, plus the flags that
 * qualify them. Search and exchange each have an abstract constraint base. Its get-only
 * IsPatternElement flag is fixed by the concrete subclass constructor: true for the
 * pattern-element variant and false for the needle-data variant. The types hold no logic and need
 * no call order. Each result member is an ordinary settable property.
 */
using System.Collections;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

/// <summary>
/// Because this is a struct, reading a holder's PatternElementOptions property yields a copy. A
/// single flag therefore cannot be set through that property: read it into a local, change it and
/// assign it back. Its default value has every flag false.
/// </summary>
public struct PatternElementOptions
{
    public bool IsOptionColor { get; set; }
    public bool IsOptionNeedleAction { get; set; }
    public bool IsOptionShapeForm { get; set; }
    public bool IsOptionNotSunken { get; set; }
    public bool IsOptionStitchLength { get; set; }
    public bool IsOptionStitchLengthSecond { get; set; }
}

/// <summary>
/// Adds the IsFoundInDefaultRow and ResultRows slots that ReplaceControlData does not have.
/// </summary>
internal class ExchangeControlData
{
    public IControlDataBase ControlData { get; set; }
    public ControlDataKind Kind { get; set; }
    public bool IsDelete { get; set; }
    public bool IsFoundInDefaultRow { get; set; }
    public List<IRowData> ResultRows { get; set; }
}

internal class ExchangeNeedleData : ExchangeConstraint
{
    /// <summary>
    /// Passing false marks this as the needle-data variant of ExchangeConstraint.
    /// </summary>
    public ExchangeNeedleData() : base(false) { }
    public NeedleDataKind Kind { get; set; }
    public IRegionizedModuleData RegionizedModule { get; set; }
    public IPatternElementData PatternElement { get; set; }
    /// <summary>
    /// Reference-typed members like this list start as null, because nothing in these types
    /// allocates them.
    /// </summary>
    public List<Position<int>> KnittingElementPositions { get; set; }
    public int ValueFront { get; set; }
    public int ValueRear { get; set; }
    public bool CanReplaceKnittingElementMultiple { get; set; }
    public int KnittingElementOffsetX { get; set; }
    public int KnittingElementOffsetY { get; set; }
    public PatternElementOptions PatternElementOptions { get; set; }
    public FormFlags FormFlag { get; set; }
    public UnionKeyOrId ShapeFlagKeyOrId { get; set; }
}

internal abstract class ExchangeConstraint
{
    /// <summary>
    /// Protected, so only subclasses can construct it, and IsPatternElement cannot change after
    /// construction.
    /// </summary>
    protected ExchangeConstraint(bool isPatternElement)
    {
        IsPatternElement = isPatternElement;
    }
    public bool IsPatternElement { get; }
    /// <summary>
    /// Null until assigned, and its array size and bit layout are not fixed here.
    /// </summary>
    public BitArray[] ResultPositions { get; set; }
}

internal class ExchangeConstraintPatternElement : ExchangeConstraint
{
    /// <summary>
    /// Passing true marks this as the pattern-element variant.
    /// </summary>
    public ExchangeConstraintPatternElement() : base(true) { }
    public IPatternElementData PatternElement { get; set; }
    public PatternElementOptions PatternElementOptions { get; set; }
    public int CompleteHits { get; set; }
    public IList<Position<int>> FirstHits { get; set; }
    public int SearchHitCounter { get; set; }
}

internal class ReplaceControlData
{
    public IControlDataBase ControlData { get; set; }
    public ControlDataKind Kind { get; set; }
    public bool IsDelete { get; set; }
}

/// <summary>
/// Carries the same needle settings as ExchangeNeedleData but has no base class. It therefore lacks
/// IsPatternElement, ResultPositions and KnittingElementPositions.
/// </summary>
internal class ReplaceNeedleData
{
    public NeedleDataKind Kind { get; set; }
    public IRegionizedModuleData RegionizedModule { get; set; }
    public IPatternElementData PatternElement { get; set; }
    public int ValueFront { get; set; }
    public int ValueRear { get; set; }
    public bool CanReplaceKnittingElementMultiple { get; set; }
    public int KnittingElementOffsetX { get; set; }
    public int KnittingElementOffsetY { get; set; }
    public PatternElementOptions PatternElementOptions { get; set; }
    public FormFlags FormFlag { get; set; }
    public UnionKeyOrId ShapeFlagKeyOrId { get; set; }
}

internal class SearchConstraintControlData
{
    public IControlDataBase ControlData { get; set; }
    public bool IsDelete { get; set; }
    public bool IsInvers { get; set; }
    public ControlDataKind Kind { get; set; }
    public bool IsFoundInDefaultRow { get; set; }
    public List<IRowData> ResultRows { get; set; }
}

internal class SearchConstraintNeedleData : SearchConstraint
{
    /// <summary>
    /// Passing false marks this as the needle-data search variant.
    /// </summary>
    public SearchConstraintNeedleData() : base(false) { }
    public bool IsInverse { get; set; }
    public bool SearchCutModules { get; set; }
    public NeedleDataKind Kind { get; set; }
    public IRegionizedModuleData RegionizedModule { get; set; }
    public List<Position<int>> KnittingElementPositions { get; set; }
    public IPatternElementData PatternElement { get; set; }
    public PatternElementOptions PatternElementOptions { get; set; }
    public int ValueFront { get; set; }
    public int ValueRear { get; set; }
}

/// <summary>
/// Mirrors ExchangeConstraint member for member but is a separate type, so a search constraint
/// cannot be used where an ExchangeConstraint is expected.
/// </summary>
internal abstract class SearchConstraint
{
    protected SearchConstraint(bool isPatternElement)
    {
        IsPatternElement = isPatternElement;
    }
    public bool IsPatternElement { get; }
    public BitArray[] ResultPositions { get; set; }
}

internal class SearchConstraintPatternElement : SearchConstraint
{
    /// <summary>
    /// Passing true marks this as the pattern-element search variant.
    /// </summary>
    public SearchConstraintPatternElement() : base(true) { }
    public IPatternElementData PatternElement { get; set; }
    public PatternElementOptions PatternElementOptions { get; set; }
    public int CompleteHits { get; set; }
    public IList<Position<int>> FirstHits { get; set; }
    public int SearchHitCounter { get; set; }
}
