/*
 * Decides whether a jacquard's colours can change without breaking the colour-count limits of its
 * knitting element. Both checks first find the jacquard and its paired partner (sub number 0 or
 * 1), then read front colour indices from a state's needle grid inside a jacquard area. They split
 * the main colours found between the area being redrawn and the rest, add jacquard colours that
 * were not found plus the drawing colours, and compare the total with the minimum and maximum from
 * GetColorCountFromKe. The work-area variant scans only the current State with a given area; the
 * pattern variant finds the area in each state to check and keeps colours from other states apart.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections;
using System.Diagnostics.Metrics;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
    /// <summary>
    /// Checks whether the jacquard can be updated within the given work area of the current state.
    /// </summary>
    public bool CanUpdateJacquardInStateWorkArea(
        Key16 jacquardTableKey,
        BitArray[] jacquardWorkArea,
        HashSet<Key16> drawingColors,
        BitArray[] updateArea,
        out HashSet<Key16> colorsInJacquardInCurrentState,
        out HashSet<Key16> colorsInJacquardInOtherStates,
        out JacquardErrorState errorState,
        IStateDataBase[]? statesToCheck = null)
    {
        // Is DrawingColor different in subnumber ?
        drawingColors.Any(delegate (Key16 colorKey)
        {
            ushort mainNumber, subNumber;
            colorKey.GetColorKeyMainAndSubNumber(out mainNumber, out subNumber);
            return subNumber != 0;
        });

        // Colors are mapped to main colors
        HashSet<Key16> convertedDrawingColors = drawingColors
            .Select((Key16 colorKey) =>
                new Key16(colorKey.GetColorKeyMainNumber())
                ).ToHashSet();

        // Out parameters are assigned before the early returns, so a false result always comes
        // with empty colour sets.
        colorsInJacquardInCurrentState = new HashSet<Key16>();
        colorsInJacquardInOtherStates = new HashSet<Key16>();

        // Early false returns keep UndefinedError; only the count checks set a specific error.
        errorState = JacquardErrorState.UndefinedError;

        if (!IsInitialized)
        {
            return false;
        }
        if (!tableJacquard.ContainsKey(jacquardTableKey))
        {
            return false;
        }

        // Only the main number is used, so the sub number of the given key does not change which
        // pair is built.
        JacquardTableKeyExtension.GetJacquardMainAndSubNumber(jacquardTableKey, out ushort jacMainNumber, out ushort _);

        // A jacquard can exist as a pair with sub numbers 0 and 1. When the sub-1 key is in the
        // table, the partner of the given key is checked too: for a given sub-0 key the B key is
        // added, otherwise the A key is added.
        Key16 jacquardKeyA = JacquardTableKeyExtension.CreateJacquardKey(jacquardTableKey, jacMainNumber, 0);
        Key16 jacquardKeyB = JacquardTableKeyExtension.CreateJacquardKey(jacquardTableKey, jacMainNumber, 1);

        List<Key16> jacquardKeys = new List<Key16> { jacquardTableKey };

        if (tableJacquard.ContainsKey(jacquardKeyB))
        {
            if (jacquardKeyA.Key == jacquardTableKey.Key)
            {
                jacquardKeys.Add(jacquardKeyB);
            }
            else
            {
                jacquardKeys.Add(jacquardKeyA);
            }
        }

        HashSet<Key16> colorsInCurrentState = new HashSet<Key16>();
        HashSet<Key16> colorsInUpdateArea = new HashSet<Key16>();

        // Rows are copied to an array for index access; jacquardWorkArea and updateArea must have
        // at least NrOfRows entries with NrOfNeedles bits each.
        IRowData[] rows = State.Rows.ToArray();

        for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
        {
            INeedleDataColorIndexFront rowColors =
                rows[rowIndex].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront /* other version: DrawingColorIndexFront */);
            for (int colIndex = 0; colIndex < State.NrOfNeedles; colIndex++)
            {
                Key16 colorMainKey = new(rowColors[colIndex].GetColorKeyMainNumber());

                // Cells outside the jacquard work area are skipped, and so are colours whose main
                // key is zero or less.
                if (!jacquardWorkArea[rowIndex].Get(colIndex) || colorMainKey.Key <= 0)
                {
                    continue;
                }

                // The same main colour can land in both sets when it appears both inside and
                // outside the update area.
                if (updateArea[rowIndex].Get(colIndex))
                {
                    colorsInUpdateArea.Add(colorMainKey);
                }
                else
                {
                    colorsInCurrentState.Add(colorMainKey);
                }
            }
        }

        List<Key16> colorsInJacquardWhereLocationInPatternIsChanging =
            [.. colorsInUpdateArea.Union(colorsInCurrentState)];

        foreach (Key16 jacquardTableItemKey in jacquardKeys)
        {
            ITableItemRefJacquard jacquardTableItem = tableJacquard[jacquardTableItemKey];

            // Jacquard colours that no scanned cell shows still count. For example, a sequence of
            // {1,2,5} with {1,2} found adds 5. A colour found only inside the update area drops
            // out, because it is being painted over.
            List<Key16> colorsInJacquardNotFoundBySearch =
                jacquardTableItem.ColorSequence1Items
                .Select((IJacquardColorItemRef jacColor) => jacColor.ColorKey)
                .ToList().Except(colorsInJacquardWhereLocationInPatternIsChanging)
                .ToList();

            // Example: current {1,2}, not found {5} and drawing {7} give four colours; with a
            // maximum of 3 the result is MaximumColors.
            List<Key16> colorsInCurrentStateWithAdditionalColors =
                [.. colorsInCurrentState, .. colorsInJacquardNotFoundBySearch, .. convertedDrawingColors];

            // With two keys, this is reassigned on each pass, so on success it holds the set from
            // the last key checked.
            colorsInJacquardInCurrentState = colorsInCurrentStateWithAdditionalColors.ToHashSet();

            // The allowed range depends on the item's knitting element and picture side, so each
            // key of a pair is checked against its own limits.
            GetColorCountFromKe(jacquardTableItem.JacquardKnittingElement, jacquardTableItem.PictureSide, out int minColorCount, out int maxColorCount);

            if (colorsInJacquardInCurrentState.Count < minColorCount)
            {
                errorState = JacquardErrorState.MinimumColors;
                return false;
            }
            if (colorsInJacquardInCurrentState.Count > maxColorCount)
            {
                errorState = JacquardErrorState.MaximumColors;
                return false;
            }
        }

        // Runs only after every key has passed both limits.
        TestStateForNotExistingJacquardsInTable(State, "CanUpdateJacquardInStateWorkArea");

        errorState = JacquardErrorState.NoError;
        return true;
    }

    public bool DoConsiderPendingForm { get; set; }

    /// <summary>
    /// The single pattern comes first, then the pattern element metadata, and the enum's default
    /// when neither is set (another version's Unknown).
    /// </summary>
    public KnittingTechnology KnittingTechnologyOfTarget => singlePattern?.KnittingTechnology ?? patternElementData?.MetaData.KnittingTechnology ?? default /* other version: KnittingTechnology.Unknown */;

    /// <summary>
    /// A design state takes precedence over a pattern element state; both checks scan this state
    /// and compare against it.
    /// </summary>
    private IStateDataBase State => designState != null ? designState : patternElementState;

    public bool CanUpdateJacquardInPattern(
        Key16 jacquardTableKey,
        HashSet<Key16> drawingColors,
        BitArray[] updateArea,
        out HashSet<Key16> colorsInJacquardInCurrentState,
        out HashSet<Key16> colorsInJacquardInOtherStates,
        out JacquardErrorState errorState,
        IStateDataBase[]? statesToCheck = null)
    {
        // Is DrawingColor different in subnumber ?
        drawingColors.Any(delegate (Key16 colorKey)
        {
            ushort mainNumber, subNumber;
            colorKey.GetColorKeyMainAndSubNumber(out mainNumber, out subNumber);
            return subNumber != 0;
        });

        // Colors are mapped to main colors
        HashSet<Key16> convertedDrawingColors = drawingColors
            .Select((Key16 colorKey) =>
                new Key16(colorKey.GetColorKeyMainNumber())
                ).ToHashSet();

        colorsInJacquardInCurrentState = new HashSet<Key16>();
        colorsInJacquardInOtherStates = new HashSet<Key16>();

        errorState = JacquardErrorState.UndefinedError;

        if (!IsInitialized)
        {
            return false;
        }
        // When the caller gives no states, they are looked up from the needle area of the jacquard
        // before the table check.
        if (statesToCheck == null)
        {
            statesToCheck = GetStatesWithJacquardInNeedleArea(jacquardTableKey);
        }

        if (!tableJacquard.ContainsKey(jacquardTableKey))
        {
            return false;
        }

        JacquardTableKeyExtension.GetJacquardMainAndSubNumber(jacquardTableKey, out ushort jacMainNumber, out ushort _);

        Key16 jacquardKeyA = JacquardTableKeyExtension.CreateJacquardKey(jacquardTableKey, jacMainNumber, 0);
        Key16 jacquardKeyB = JacquardTableKeyExtension.CreateJacquardKey(jacquardTableKey, jacMainNumber, 1);

        List<Key16> jacquardKeys = new List<Key16> { jacquardTableKey };

        if (tableJacquard.ContainsKey(jacquardKeyB))
        {
            if (jacquardKeyA.Key == jacquardTableKey.Key)
            {
                jacquardKeys.Add(jacquardKeyB);
            }
            else
            {
                jacquardKeys.Add(jacquardKeyA);
            }
        }

        var colorsInOtherStates = new HashSet<Key16>();
        var colorsInCurrentState = new HashSet<Key16>();
        var colorsInUpdateArea = new HashSet<Key16>();

        // Per jacquard key, the states in which its area was found, each state listed once.
        Dictionary<Key16, List<IStateDataBase>> jacStatesStatesWhereKeJacExists = new();

        bool jacquardWasFound = false;

        foreach (IStateDataBase state in statesToCheck)
        {
            foreach (Key16 jacMainKey in jacquardKeys)
            {
                if (!jacStatesStatesWhereKeJacExists.ContainsKey(jacMainKey))
                {
                    jacStatesStatesWhereKeJacExists[jacMainKey] = new List<IStateDataBase>();
                }

                // A null area means the key has no jacquard area in that state, and that state is
                // skipped for that key.
                BitArray[]? jacArea = GetJacquardAreaFromJacquard(new HashSet<Key16>() { jacMainKey }, state, false);

                if (jacArea != null)
                {
                    jacquardWasFound = true;

                    if (!jacStatesStatesWhereKeJacExists[jacMainKey].Contains(state))
                    {
                        jacStatesStatesWhereKeJacExists[jacMainKey].Add(state);
                    }
                    IRowData[] rows = state.Rows.ToArray();

                    for (int rowIndex = 0; rowIndex < state.NrOfRows; rowIndex++)
                    {
                        INeedleDataColorIndexFront rowColors =
                            rows[rowIndex].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront /* other version: DrawingColorIndexFront */);
                        for (int colIndex = 0; colIndex < state.NrOfNeedles; colIndex++)
                        {
                            Key16 colorMainKey = new(rowColors[colIndex].GetColorKeyMainNumber());

                            if (!jacArea[rowIndex].Get(colIndex) || colorMainKey.Key <= 0)
                            {
                                continue;
                            }
                            // Colours from any state other than State go to colorsInOtherStates
                            // without the update-area split, because updateArea refers to the
                            // current State's grid.
                            if (state != State)
                            {
                                colorsInOtherStates.Add(colorMainKey);
                                continue;
                            }

                            if (updateArea[rowIndex].Get(colIndex))
                            {
                                colorsInUpdateArea.Add(colorMainKey);
                            }
                            else
                            {
                                colorsInCurrentState.Add(colorMainKey);
                            }
                        }
                    }
                }
            }
        }

        // If no checked state holds any area of the jacquard or its partner, the result is false
        // with UndefinedError.
        if (!jacquardWasFound)
        {
            return false;
        }

        foreach (Key16 jacquardTableItemKey in jacquardKeys)
        {
            ITableItemRefJacquard jacquardTableItem = tableJacquard[jacquardTableItemKey];

            List<Key16> colorsInJacquardWhereLocationInPatternIsChanging =
                [.. colorsInUpdateArea.Union(colorsInCurrentState)];

            List<Key16> colorsInJacquard =
                jacquardTableItem.ColorSequence1Items
                .Select((IJacquardColorItemRef jacColor) => jacColor.ColorKey)
                .ToList();

            List<Key16> colorsInJacquardNotFoundBySearch =
                colorsInJacquard.Except(colorsInJacquardWhereLocationInPatternIsChanging)
                .ToList();

            List<Key16> colorsInCurrentStateWithAdditionalColors =
                [.. colorsInCurrentState, .. colorsInJacquardNotFoundBySearch, .. convertedDrawingColors];

            // Colours from other states are returned only through the out parameter and are not
            // counted against the limits.
            List<Key16> colorsInOtherStatesWithAdditionalColors = [.. colorsInOtherStates];

            colorsInJacquardInCurrentState = colorsInCurrentStateWithAdditionalColors.ToHashSet();
            colorsInJacquardInOtherStates = colorsInOtherStatesWithAdditionalColors.ToHashSet();

            GetColorCountFromKe(jacquardTableItem.JacquardKnittingElement, jacquardTableItem.PictureSide, out int minColorCount, out int maxColorCount);

            if (colorsInJacquardInCurrentState.Count < minColorCount)
            {
                // Too few colours can still be reported as too many. Example: current {1},
                // jacquard {2,3,4}, minimum 2, maximum 3; the union has four colours, so the error
                // is MaximumColors rather than MinimumColors.
                if (colorsInJacquardInCurrentState.Union(colorsInJacquard).Count() > maxColorCount)
                {
                    errorState = JacquardErrorState.MaximumColors;
                }
                else
                {
                    errorState = JacquardErrorState.MinimumColors;
                }
                return false;
            }
            if (colorsInJacquardInCurrentState.Count > maxColorCount)
            {
                errorState = JacquardErrorState.MaximumColors;
                return false;
            }
        }

        // Runs only after every key has passed both limits.
        TestStateForNotExistingJacquardsInTable(State, "CanUpdateJacquardInPattern");

        errorState = JacquardErrorState.NoError;
        return true;
    }

    public IStateDataBase WorkingSourceState { get; set; }

    private HashSet<Key16> actCreatedJacKeys = new();

    private HashSet<Key16> actNewCreatedJacKeys = new();

    private KeTile actJacTile;

    private Position<int> actOffset;

    private JacquardPictureSide actPictureSide;

    private ITableItemRefJacquard actTableItemFromVM;

    private JacquardUseColors actUseColors;

    private System.Windows.Rect boundingRect;

    private List<Key16>? colors;

    /// <summary>
    /// Design state, used in preference to patternElementState when set.
    /// </summary>
    private IDesignStateData? designState;

    private UnionKeKeyOrId idJacquard;

    private bool isUpdated;

    private bool isWorkingAreaExplicitSet;

    private bool isWorkingAreaInPattern;

    private IPatternElementData? patternElementData;

    /// <summary>
    /// Fallback state for State when no design state is set.
    /// </summary>
    private IPatternElementStateData? patternElementState;

    private IPatternProjectData? patternProjectData;

    private IRegionizedModuleData regionizedKeJac;

    private IRegionizedModuleData regionizedKeNetBackNarrower;

    private KeTile actTileNetBackNarrower;

    private ISinglePatternData? singlePattern;

    /// <summary>
    /// Jacquard table keyed by Key16. Both checks use it for existence tests and to read each
    /// item's colour sequence, knitting element and picture side.
    /// </summary>
    private ITableRefJacquard tableJacquard;

    private BitArray[]? workingArea;
    private List<JacInfo> jacInfoOfRow;
    private IRegionizedModuleData? lastDataBaseModule;
}
