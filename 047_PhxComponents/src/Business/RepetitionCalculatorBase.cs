using System.Collections.Generic;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions.UI;
using System.Drawing;
using CartesianRectangle = System.Drawing.Rectangle;

#nullable enable

namespace Phx.Components.Business;

public abstract class RepetitionCalculatorBase
{
    protected readonly ISearchQueryBuilder SearchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    internal List<EvidenceMessage> Messages { get; } = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="RepetitionCalculatorBase"/> class.
    /// </summary>
    /// <param name="keData">KnittingElement Daten im Dauerdurchlauf.</param>
    /// <param name="peData">PatternElement Daten.</param>
    /// <param name="isDesign">wenn <see langword="true" /> dann wird der designBereich verwendet.</param>
    /// <param name="regionKind">der zu benutzende Region.</param>
    protected RepetitionCalculatorBase(IModuleData? keData, IPatternElementData? peData, bool isDesign, ModuleRegionKind? regionKind)
    {
        SourceModuleData = keData;
        SourcePatternElementData = peData;
        IsDesign = isDesign;
        KeRegionKind = regionKind;

        if (SourceModuleData is not null)
        {
            SourceModuleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
            SourceModuleRegionHost.Module = keData!;

            // A given region kind selects that region, otherwise the active one is used. IsDesign
            // switches to the design variant in both cases.
            if (regionKind.HasValue)
            {
                SourceRegionizedModuleData = isDesign
                    ? SourceModuleRegionHost?.GetRegionizedDesignModule(regionKind.Value)
                    : SourceModuleRegionHost?.GetRegionizedModule(regionKind.Value);
            }
            else
            {
                SourceRegionizedModuleData = isDesign
                    ? SourceModuleRegionHost?.GetActiveRegionizedDesignModule()
                    : SourceModuleRegionHost?.GetActiveRegionizedModule();
            }

            // The target starts as a clone of the whole module but carries the key of the selected
            // regionized module.
            TargetModule = SourceModuleRegionHost!.Module.PhxClone();
            TargetModule.Key = SourceRegionizedModuleData!.Key;
        }

        // Without pattern element state, the size comes from the module's region, chosen the same
        // way as SourceRegionizedModuleData.
        IStateDataBase? state = SourcePatternElementData?.StateData;
        if (state is null)
        {
            var mrh = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
            mrh.Module = SourceModuleData!;

            if (regionKind.HasValue)
            {
                state = isDesign ? mrh.GetRegionizedDesignModule(regionKind.Value)?.StateData : mrh.GetRegionizedModule(regionKind.Value)?.StateData;
            }
            else
            {
                state = isDesign ? mrh.GetActiveRegionizedDesignModule().StateData : mrh.GetActiveRegionizedModule().StateData;
            }
        }

        if (state is not null)
        {
            // When module data is given, the height counts only design rows; for a pattern element
            // alone it is the full row count. The width is always the needle count.
            RepetitionElementDrawingSize = new Size(
                state.NrOfNeedles,
                SourceModuleData is null ? state.NrOfRows : state.Rows.Count(a => a.IsDesignRow));
        }
    }

    /// <summary>
    /// Gets the drawing size of the repeat element.
    /// </summary>
    /// <value>
    /// The size of the repetition element drawing.
    /// </value>
    public Size RepetitionElementDrawingSize { get; }

    /// <summary>
    /// Gets or sets the increasing step size.
    /// </summary>
    /// <value>
    /// The increasing step size.
    /// </value>
    public Dimension<int> IncreasingStepSize { get; protected set; }

    /// <summary>
    /// Gets or sets the internal increasing step size.
    /// </summary>
    /// <value>
    /// The internal increasing step size.
    /// </value>
    protected Dimension<int> InternalIncreasingStepSize { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance is design element.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is design element; otherwise, <c>false</c>.
    /// </value>
    public bool IsDesign { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is valid.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
    /// </value>
    public bool IsValid { get; protected set; }

    /// <summary>
    /// Gets the ke region that should be edited.
    /// </summary>
    /// <value>
    /// The ke region.
    /// </value>
    public ModuleRegionKind? KeRegionKind { get; }

    /// <summary>
    /// Gets the calculated target module data.
    /// </summary>
    /// <value>
    /// The target module data.
    /// </value>
    public IModuleData? TargetModule { get; set; }

    /// <summary>
    /// Gets a value indicating whether repeat range vertically.
    /// </summary>
    /// <value>
    /// This is <see langword="true" /> if repeat vertical; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsRepeatVertical => IncreasingStepSize.Height != 0;

    /// <summary>
    /// Gets a value indicating whether repeat range horizontally.
    /// </summary>
    /// <value>
    /// This is <see langword="true" /> if repeat horizontal; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsRepeatHorizontal => IncreasingStepSize.Width != 0;

    /// <summary>
    /// Gets the state used to edit repeat range.
    /// </summary>
    /// <value>
    /// The state.
    /// </value>
    internal IStateDataBase State
        => (IStateDataBase?)SourceRegionizedModuleData?.StateData ?? SourcePatternElementData!.StateData;

    /// <summary>
    /// Gets the source module data.
    /// </summary>
    /// <value>
    /// The source module data.
    /// </value>
    protected IModuleData? SourceModuleData { get; set; }

    /// <summary>
    /// Gets the source module state hast to store and share the states of ke and pe typestate caches.
    /// </summary>
    /// <value>
    /// The source module state host.
    /// </value>
    protected IModuleRegionHost? SourceModuleRegionHost { get; }

    /// <summary>
    /// Gets the source pattern element data.
    /// </summary>
    /// <value>
    /// The source pattern element data.
    /// </value>
    protected IPatternElementData? SourcePatternElementData { get; set; }

    /// <summary>
    /// Gets the source repeat element.
    /// </summary>
    /// <value>
    /// The source repeat element.
    /// </value>
    protected IRegionizedModuleData? SourceRegionizedModuleData { get; }

    /// <summary>
    /// Creates the knitting element.
    /// </summary>
    /// <param name="repetitionFactor">The repetition factor.</param>
    /// <returns>
    /// The module data.
    /// </returns>
    public abstract IModuleData CreateKnittingElement(Dimension<int> repetitionFactor);

    /// <summary>
    /// Creates the pattern element.
    /// </summary>
    /// <param name="repetitionFactor">The repetition factor.</param>
    /// <returns>
    /// The pattern element data.
    /// </returns>
    public abstract IPatternElementData CreatePatternElement(Dimension<int> repetitionFactor);

    /// <summary>
    /// Gets the repetition from expansion.
    /// </summary>
    /// <param name="expansion">The expansion.</param>
    /// <returns>
    /// The position of the offset of the new ke or pe data.
    /// </returns>
    public abstract Position<int> GetRepetitionFromExpansion(Dimension<int> expansion);
    protected abstract bool Init(IStateDataBase state);

    /// <summary>
    /// With module data this returns the whole module state, not the regionized one. Otherwise it
    /// returns the pattern element state, or null when neither exists. The query list stays empty
    /// unless module data and a region kind are both given.
    /// </summary>
    protected IStateDataBase? GetSourceStateAndQuery(out List<string> queryList)
    {
        IStateDataBase? state = null;
        queryList = new List<string>();
        if (SourceModuleData is not null)
        {
            state = SourceModuleData.StateData;
            if (KeRegionKind.HasValue)
            {
                if (IsDesign)
                {
                    // Design mode builds one row query per design row of the region. When no
                    // region matches, the list is empty.
                    queryList = SourceModuleData!.StateData.Regions.FirstOrDefault(a => a.RegionKind == KeRegionKind.Value)
                        ?.Rows.Where(a => a.IsDesignRow)
                            .Select(a => SearchSyntaxGenerator.SearchRowByIndex(a.RowIndex))
                            .ToList()
                        ?? new List<string>();
                }
                else
                {
                    var region = SourceModuleData!.StateData.Regions.FirstOrDefault(a => a.RegionKind == KeRegionKind.Value);
                    var firstRow = region?.FirstRow;
                    var lastRow = region?.LastRow;
                    // Non-design mode builds a single query from the region's first to last row.
                    // Nothing is added when either end is missing.
                    if (firstRow is not null && lastRow is not null)
                    {
                        var query = SearchSyntaxGenerator.SearchRowsByIndex(firstRow.RowIndex, lastRow.RowIndex);
                        queryList.Add(query);
                    }
                }
            }
        }
        else if (SourcePatternElementData is not null)
        {
            state = SourcePatternElementData.StateData;
        }

        return state;
    }

    protected static void CopyStateDataRangeTo(IStateDataBase targetState, Position<int> targetPosition, IStateDataBase sourceState, CartesianRectangle sourceRect, Dimension<int> repetition = default, NeedleRangeMark copyRangeMark = NeedleRangeMark.None)
    {
        // Negative target positions and empty source rectangles are ignored without a message.
        if (targetPosition.X < 0 || targetPosition.Y < 0 || sourceRect.Width == 0 || sourceRect.Height == 0)
        {
            return;
        }

        // Only the all-zero repetition becomes 1 x 1. A repetition with one zero component copies
        // nothing in that direction.
        if (repetition == default(Dimension<int>))
        {
            repetition = new Dimension<int>(1, 1);
        }

        // The whole repeated block must fit inside the target, or nothing is copied at all.
        // Example: target X 2, source width 4 and repetition width 3 need 2 + 12 = 14 needles, so
        // a 12-needle target stays unchanged.
        if (targetPosition.X + (sourceRect.Width * repetition.Width) > targetState.NrOfNeedles ||
            targetPosition.Y + (sourceRect.Height * repetition.Height) > targetState.NrOfRows)
        {
            return;
        }

        var fabricPattern = false; // targetState.StateKind == StateKind.FabricPattern (other version: StateKind holds no fabric pattern)
        for (var index = 0; index < sourceRect.Height; index++)
        {
            var sourceRowIndex = sourceRect.Y + index;
            var sourceRow = sourceState.GetRowByIndex(sourceRowIndex);

            // Front and rear actions are always copied, even when the source row does not list
            // them as used, so the target's actions are replaced as well.
            var usedNeedleData = sourceRow.UsedNeedleData.ToHashSet();
            usedNeedleData.Add(NeedleDataKind.NeedleActionFront);
            usedNeedleData.Add(NeedleDataKind.NeedleActionRear);

            var rangeMarks = sourceRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks)!;
            var symbolIds = sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;

            for (var i = 0; i < repetition.Height; i++)
            {
                // Each source row repeats every sourceRect.Height rows. Example: target Y 10,
                // source height 3, index 1 and copy i 2 give row 10 + 1 + 6 = 17.
                var targetRowIndex = targetPosition.Y + index + (i * sourceRect.Height);
                var targetRow = targetState.GetRowByIndex(targetRowIndex);

                // The design-row flag and control data are written to every repeated target row,
                // not only the first.
                targetRow.IsDesignRow = sourceRow.IsDesignRow;
                sourceRow.CopyControlDataTo(targetRow);

                // The Kw layer is copied only when the source state is Kw.
                if (sourceState.IsStateKw)
                {
                    targetRow.Set(ControlDataKind.KwLayer, sourceRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.GetWriteable());
                }

                var transparencyRangeRw = (INeedleDataTransparencyRw)targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)!.GetWriteable();

                for (var j = 0; j < sourceRect.Width * repetition.Width; j++)
                {
                    // A range mark whose numeric value is 0 selects every needle; any other mark
                    // selects only needles carrying that same mark. Unselected needles keep their
                    // previous transparency.
                    if (copyRangeMark == rangeMarks[sourceRect.X + (j % sourceRect.Width)] || (byte)copyRangeMark == 0)
                    {
                        // In a fabric pattern only needles with a symbol become visible, and
                        // needles without one are made transparent. Other state kinds make every
                        // selected needle visible.
                        if (fabricPattern)
                        {
                            if ((ushort)symbolIds[sourceRect.X + (j % sourceRect.Width)] is not 0)
                            {
                                transparencyRangeRw[targetPosition.X + j] = NeedleTransparency.Auto;
                            }
                            else
                            {
                                transparencyRangeRw[targetPosition.X + j] = NeedleTransparency.Transparent;
                            }
                        }
                        else
                        {
                            transparencyRangeRw[targetPosition.X + j] = NeedleTransparency.Auto;
                        }
                    }
                }

                targetRow.Set(NeedleDataKind.Transparency, transparencyRangeRw);

                foreach (var kind in usedNeedleData)
                {
                    // NeedleTransparency, NeedleRangeMark and ActionEditRange shouldn't be copied
                    if (kind is not NeedleDataKind.NeedleRangeMarks /* and not NeedleDataKind.ActionEditRange (other version) */ and not NeedleDataKind.Transparency)
                    {
                        var needleData = sourceRow.GetOrDefault<INeedleDataBase>(kind)!;
                        var setReadableRangeData = targetRow.GetOrDefault<INeedleDataBase>(kind)!.GetWriteable();
                        for (var j = 0; j < repetition.Width; j++)
                        {
                            // Each horizontal copy lands one source width further right. Example:
                            // target X 2, width 4 and repetition width 3 write at needles 2, 6 and
                            // 10.
                            setReadableRangeData.CopyFrom(targetPosition.X + (j * sourceRect.Width), needleData, sourceRect.X, sourceRect.Width);
                        }

                        targetRow.Set(kind, setReadableRangeData);
                    }
                }
            }
        }
    }

    protected static void CopyStateDataRangeTo(IStateDataBase targetState, Position<int> targetPos, IStateDataBase sourceState, CartesianRectangle sourceRect, NeedleRangeMark needleRangeMark)
        => CopyStateDataRangeTo(targetState, targetPos, sourceState, sourceRect, new Dimension<int>(1, 1), needleRangeMark);

    /// <summary>
    /// Pattern element states only get every needle fully transparent. Module states also have both
    /// actions set to Tuck, both colours emptied and symbols undefined. A state implementing both
    /// interfaces goes through both passes.
    /// </summary>
    protected static void SetAllPositionsTransparent(IStateDataBase targetState)
    {
        if (targetState is IPatternElementStateData pes)
        {
            for (var rowIndex = 0; rowIndex < pes.NrOfRows; rowIndex++)
            {
                var targetRow = pes.GetRowByIndex(rowIndex);
                var transparencyRangeRw = (INeedleDataTransparencyRw)targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)!.GetWriteable();
                transparencyRangeRw.Fill(0, transparencyRangeRw.Length, NeedleTransparency.FullyTransparent);
                targetRow.Set(NeedleDataKind.Transparency, transparencyRangeRw);
            }
        }

        if (targetState is IModuleStateData ms)
        {
            for (var rowIndex = 0; rowIndex < ms.NrOfRows; rowIndex++)
            {
                var targetRow = ms.GetRowByIndex(rowIndex);
                var transparencyRangeRw = (INeedleDataTransparencyRw)targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)!.GetWriteable();
                var frontActionRangeRw = (INeedleDataNeedleActionFrontRw)targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)!.GetWriteable();
                var rearActionRangeRw = (INeedleDataNeedleActionRearRw)targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)!.GetWriteable();

                var colorIndexFrontRangeRw = (INeedleDataColorIndexFrontRw)targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)!.GetWriteable();
                var colorIndexRearRangeRw = (INeedleDataColorIndexRearRw)targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)!.GetWriteable();

                var symbolIdRangeRw = (INeedleDataSymbolIdRw)targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.GetWriteable();

                transparencyRangeRw.Fill(0, transparencyRangeRw.Length, NeedleTransparency.FullyTransparent);
                frontActionRangeRw.Fill(0, frontActionRangeRw.Length, NeedleActionId.Tuck);
                rearActionRangeRw.Fill(0, rearActionRangeRw.Length, NeedleActionId.Tuck);
                colorIndexFrontRangeRw.Fill(0, colorIndexFrontRangeRw.Length, Key16.Empty);
                colorIndexRearRangeRw.Fill(0, colorIndexRearRangeRw.Length, Key16.Empty);
                symbolIdRangeRw.Fill(0, symbolIdRangeRw.Length, SymbolId.Undefined);

                targetRow.Set(NeedleDataKind.Transparency, transparencyRangeRw);
                targetRow.Set(NeedleDataKind.NeedleActionFront, frontActionRangeRw);
                targetRow.Set(NeedleDataKind.NeedleActionRear, rearActionRangeRw);

                targetRow.Set(NeedleDataKind.ColorIndexFront, colorIndexFrontRangeRw);
                targetRow.Set(NeedleDataKind.ColorIndexRear, colorIndexRearRangeRw);
                targetRow.Set(NeedleDataKind.SymbolId, symbolIdRangeRw);
            }
        }
    }

    /// <summary>
    /// Returns true when no needle with a zero range mark carries a front colour, rear colour or
    /// symbol. Otherwise it adds one message listing every such cell, each as a single-cell query,
    /// and returns false. Messages are only appended here, never cleared.
    /// </summary>
    protected bool CheckNoneNeedleRangeMarkAreasForTransparency(IStateDataBase stateData)
    {
        var result = false;
        List<string> queryList = new();
        List<(uint? RowId, uint ColumnId, ControlDataKind? ControlDataKind)> rowColumn = new();
        for (var rowIndex = 0; rowIndex < stateData.Rows.Count; rowIndex++)
        {
            var row = stateData.GetRowByIndex(rowIndex);

            row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks)!.TryGetInternalBuffer(out NeedleRangeMark[] rangeMarks);
            row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront)!.TryGetInternalBuffer(out Key16[] colorIndexFront);
            row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear)!.TryGetInternalBuffer(out Key16[] colorIndexRear);
            row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.TryGetInternalBuffer(out SymbolId[] symbolId);

            for (var needleIndex = 0; needleIndex < stateData.NrOfNeedles; needleIndex++)
            {
                if ((byte)rangeMarks[needleIndex] is 0
                    && (colorIndexFront[needleIndex].Key is not 0 || colorIndexRear[needleIndex].Key is not 0 || (ushort)symbolId[needleIndex] is not 0))
                {
                    result = true;

                    var columnId = stateData.GetColumnByIndex(needleIndex).ColumnId;
                    // The control data kind stays null because only needle data is checked.
                    rowColumn.Add((row.RowId, columnId, null));
                    queryList.Add(SearchSyntaxGenerator.SearchRectangleById(columnId, row.RowId, columnId, row.RowId));
                }
            }
        }

        if (result)
        {
            Messages.Add(new PER_NoTransparencyFoundOutsideOfRepeatRangeMessage(stateData, queryList, rowColumn));
            return false;
        }

        return true;
    }
}
