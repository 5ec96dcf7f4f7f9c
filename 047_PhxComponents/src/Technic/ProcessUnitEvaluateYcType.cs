/*
 * Works out yarn carrier (YC) types, swing flags, clamp-open settings and YCI/YPI values for the
 * rows of a pattern, then finishes per-track type assignment, engaging widths and overruns. Start
 * pulls tables and helpers, then runs the steps in a fixed order: predefined types, tracks without
 * swivel, swivel per row, final types per track, engaging width and overruns. A step that returns
 * false ends the run, and its problems have already been added as messages. SetYcType is the
 * single write path for types; it records each type in usedYcTypesPerTrack, which
 * GetDefinedYcTypeNormal and GetDefinedYcTypeIntarsia read. It also keeps the overrun calculator's
 * saved checkpoint in step with type changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic;

/// <summary>
/// Evalute the YC-Types of a pattern.
/// </summary>
public class ProcessUnitEvaluateYcType : ProcessUnitTechnicBase, IProcessUnitEvaluateYcType
{
    /// <summary>
    /// YC states taken from the overrun calculator once it is initialized;
    /// SchwenkenOfUndefinedSituation indexes it by color key, so a key missing here throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<Key16, YcStateContainer> stateDict;

    /// <summary>
    /// Tracks that hold a used carrier whose type cannot swing (normal, plating, U plus/minus or
    /// inlay types); a track listed here makes a swing request a conflict and clears an existing
    /// swing.
    /// </summary>
    private readonly IList<byte> trackWithoutSwivel = new List<byte>();

    /// <summary>
    /// Single design colors already handled by EvaluateClampOpenByFpm; a color is added before its
    /// checks run, so each color is examined at most once per instance, whatever the outcome.
    /// </summary>
    private readonly IList<ushort> openClampSingleColorEvaluated = new List<ushort>();

    private ITableRefYc ycTable;
    private ITableRefColorParameter fpmTable;
    private ITableRefYci tableYci;
    private ITableRefPlatingColor tablePlating;
    private ITableRefPlatingYarnCarrier tablePlatingYc;
    private ITableRefColor tableColor;

    /// <summary>
    /// Track count from the machine's track configuration; it bounds the valid track range in
    /// SaveUsedYcTypePerTrack and the track loops in EvaluateFinalYcTypes.
    /// </summary>
    private int trackCnt;
    /// <summary>
    /// True when the machine supports the autarkic type; it switches Automatic to Autarkic, enables
    /// YCI evaluation and skips final per-track typing.
    /// </summary>
    private bool isAdfMachine;
    private bool isWarpMc;

    private bool isIntarsiaYcAllowed;
    private bool isRadialYcAllowed;

    /// <summary>
    /// Last explicit YCI key found before the first evaluated row, so a run that starts mid-pattern
    /// carries it forward; Key16.Empty otherwise.
    /// </summary>
    private Key16 yciKeyAtBeginning;

    /// <summary>
    /// Per track, the distinct types recorded so far, in the order first seen;
    /// SaveUsedYcTypePerTrack never adds null or a duplicate.
    /// </summary>
    private readonly Dictionary<int, IList<YcType?>> usedYcTypesPerTrack = new();
    /// <summary>
    /// Cabinet width per supported type, stored as twice the configured width rounded up; SetYcType
    /// looks it up for each type it applies.
    /// </summary>
    private readonly Dictionary<YcType, int> cabinetWidths = new();
    /// <summary>
    /// The three arrays are indexed by module key and filled by FindAndSaveSpecialModules; keys
    /// outside their length are treated as not flagged by every reader.
    /// </summary>
    private bool[] isKeKnitInArray;
    private bool[] isKeTechnicArray;
    private bool[] isKeFancyStitchArray;

    /// <summary>
    /// Abbreviation of this technical processing unit.
    /// </summary>
    public override string UnitAbbreviation => EvidenceMessageKind.YCT.ToString();

    private IProcessUnitOverrunCalculator overrunCalculator;
    private IProcessUnitCollisionPrevention collisionPrevention;
    /// <summary>
    /// Last swing decision per YC color key, written after each YC state is evaluated in
    /// EvaluateSwivel.
    /// </summary>
    private readonly Dictionary<Key16, bool> wasYcSwinging = new();
    private IProcessUnitSharedMethods sharedMethods;
    private ISortRowsCommonFunctions sortRowsMethods;

    /// <summary>
    /// Builds the rectangle search strings attached to swivel conflict messages.
    /// </summary>
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    private IEnumerable<ITableItemRefPlatingColor> usedPlatingColors;
    private IEnumerable<ITableItemRefPlatingYarnCarrier> usedPlatingColorsYc;
    /// <summary>
    /// Per YC color key, the rows and column spans where a swing request could not be honoured;
    /// EvaluateSwivel returns false while it holds any entry, and Start turns each entry into one
    /// message.
    /// </summary>
    private Dictionary<Key16, List<(int RowIndex, PhxSpan<int> Span)>> wrongPredefinedYCTypesBySwivel;

    /// <inheritdoc/>
    public override void Start()
    {
        // Evaluates every row, from index 0 to the last row.
        this.Start(0, this.State.NrOfRows - 1);
    }

    /// <summary>
    /// Runs the full evaluation for the given row range; fromRowIndex also sets the YCI carry-in on
    /// autarkic machines and limits the clamp history check.
    /// </summary>
    public void Start(int fromRowIndex, int toRowIndex)
    {
        this.ycTable = this.Order.TableYc;
        this.fpmTable = this.PatternProject.TableColorParameter;
        this.tablePlating = this.PatternProject.TablePlatingColor;
        this.tablePlatingYc = this.Order.TablePlatingYarnCarrier;
        this.tableColor = this.PatternProject.TableColor;
        this.tableYci = this.PatternProject.TableYci;

        // The calculator is initialized before bindings are switched on, and its current YC state
        // is read only after this setup.
        this.overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
        this.overrunCalculator.Init(this.State);
        this.overrunCalculator.Initialize();
        this.overrunCalculator.IsCalculateBindings = true;

        this.collisionPrevention = DependencyInjectionFactory.GetInstance<IProcessUnitCollisionPrevention>();
        this.collisionPrevention.Init(this.State);
        this.collisionPrevention.Initialize();

        this.stateDict = this.overrunCalculator.GetCurrentYcState();
        this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

        this.sharedMethods.State = this.State;
        // YC ranges are computed for every row, not only for the requested range; EvaluateSwivel
        // reads them from each row's "YcColorRanges" metadata.
        this.sharedMethods.ComputeYcRangesOfRows(0, this.State.NrOfRows - 1, true);

        // An unknown gauge id stops the run with an exception before any type is touched.
        if (GaugeDefinition.Find(this.MachineData.Attrib.Gauges.GaugeId) == null)
        {
            throw new Exception("Invalid gauge id found!");
        }

        this.trackCnt = this.MachineData.Attrib.TrackYcConfig.TrackCount;
        this.isAdfMachine = this.MachineData.Attrib.SupportedYc.IsYcTypeAutarc;
        // Warp machine means at least one supported type is one of the three warp autarkic types;
        // it only matters for tracks 5 to 8 in EvaluatePredefinedYcTypes.
        this.isWarpMc = this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(supportedYc => supportedYc.YcType is YcType.AutarcWarp1Inch or YcType.AutarcWarp2Inch or YcType.AutarcWarpHole);
        this.isIntarsiaYcAllowed = this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(tmpYc => tmpYc.YcType is YcType.Intarsia1 or YcType.Intarsia2);
        this.isRadialYcAllowed = this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(tmpYc => tmpYc.YcType is YcType.RIFX);

        this.yciKeyAtBeginning = Key16.Empty;
        // The YCI carry-in is looked up only on autarkic machines and only when the range does not
        // start at the first row.
        if (this.isAdfMachine && fromRowIndex > 0)
        {
            this.yciKeyAtBeginning = this.GetYciKeyAtBeginning(fromRowIndex);
        }

        this.FindAndSaveSpecialModules();

        // Plating colors that exist in the color table and whose key is used as a yarn carrier
        // key; the query is deferred, so it is re-evaluated each time the sequence below is
        // enumerated.
        this.usedPlatingColors = this.tablePlating.Where(platingColor => this.tableColor.ContainsKey(platingColor.Key) && this.SinglePattern.UsedInformation.IsTableKeyUsed(TableKind.YarnCarrier, platingColor.Key));
        // Plating YC entries whose plating color matches one of the used plating colors;
        // EvaluatePredefinedYcTypes reads their weft flags.
        this.usedPlatingColorsYc = this.tablePlatingYc.Where(_ => this.usedPlatingColors.Any(platingColor => platingColor.Key.Key == _.PlatingColorKey.Key));

        this.wrongPredefinedYCTypesBySwivel = new Dictionary<Key16, List<(int RowIndex, PhxSpan<int> Span)>>();

        // Null entries are skipped; a type listed twice would make Dictionary.Add throw. Example:
        // width 1.3 gives Math.Ceiling(2.6) = 3.
        foreach (var tmpYc in this.MachineData.Attrib.SupportedYc.PossibleYcTypes)
        {
            if (tmpYc == null)
            {
                continue;
            }

            var width = (int)Math.Ceiling(tmpYc.Width * 2);

            this.cabinetWidths.Add(tmpYc.YcType, width);
        }

        // Each step depends on the types settled by the one before, so the order must stay as
        // written; the first false result ends Start without the later steps.
        if (!this.EvaluatePredefinedYcTypes())
        {
            return;
        }

        if (!this.EvaluateTracksWithNoSwivel())
        {
            return;
        }

        // The sort helper is prepared here because GetSchwenken calls IsAnySameYarnfeederUsed
        // while EvaluateSwivel runs; pattern spans by stitch length and connection point modules
        // are turned off before Initialize.
        this.sortRowsMethods = DependencyInjectionFactory.GetInstance<ISortRowsCommonFunctions>();
        this.sortRowsMethods.StateData = this.State;
        this.sortRowsMethods.DoPatternSpansByStitchLengthExtraRow = false;
        this.sortRowsMethods.DoPatternSpansByConnectionPointModules = false;
        this.sortRowsMethods.Initialize(false);
        if (!this.EvaluateSwivel(fromRowIndex, toRowIndex))
        {
            // Only swivel conflicts are reported here; a false result with no recorded conflict
            // returns silently.
            if(this.wrongPredefinedYCTypesBySwivel.Any())
            {
                foreach (KeyValuePair<Key16, List<(int RowIndex, PhxSpan<int> Span)>> ycInfo in this.wrongPredefinedYCTypesBySwivel)
                {
                    var ycItem = this.ycTable.FirstOrDefault(tmpYc => tmpYc.Key.Key == ycInfo.Key.Key);
                    // The location stays empty when the YC is missing from the table, which is the
                    // case EvaluateSwivel records when it stops early. Otherwise it joins the two
                    // ToString results, so track 3 with base position 12 gives "312".
                    var yaLocation = "";
                    if (ycItem != null)
                    {
                        yaLocation = ycItem.Track.ToString() + ycItem.BasePosition.ToString();
                    }
                    IList<(uint? PosX, uint PosY, ControlDataKind? Kind)> ycProblemPositions = new List<(uint? LeftX, uint PosY, ControlDataKind? Kind)>();
                    List<string> ycProblemPositionsAsSearchString = new List<string>();

                    // Each recorded span becomes one highlight: its first column gives the X and Y
                    // position ids, and the column id of its last column closes a one-row
                    // rectangle.
                    foreach (var rowWithHighlight in ycInfo.Value)
                    {
                        (int RowIndex, PhxSpan<int> Span) tmpRowHighlightInfo = rowWithHighlight;

                        Position<uint> firstPosition = this.State.GetPositionIdsAtIndex(tmpRowHighlightInfo.Span.Start, tmpRowHighlightInfo.RowIndex);
                        uint leftXofLastModule = this.State.GetColumnByIndex(tmpRowHighlightInfo.Span.Start + tmpRowHighlightInfo.Span.Count - 1).ColumnId;
                        ycProblemPositions.Add((firstPosition.X, firstPosition.Y, null));
                        ycProblemPositionsAsSearchString.Add(searchSyntaxGenerator.SearchRectangleById(firstPosition.X, firstPosition.Y, leftXofLastModule, firstPosition.Y));
                    }
                    var newError = new YCT_WrongPredefinedYCTypeBySwivelMessage(yaLocation, this.State, ycProblemPositionsAsSearchString, ycProblemPositions);
                    AddMessage(newError);
                }
            }
            return;
        }

        if (!this.EvaluateFinalYcTypes())
        {
            return;
        }

        this.CheckEngagingWidth();

        this.CalculateOverrunnings();
    }

    /// <summary>
    /// Radial machines skip this step, leaving the list empty so no track blocks swing there; the
    /// method returns true on both paths.
    /// </summary>
    private bool EvaluateTracksWithNoSwivel()
    {
        if (this.isRadialYcAllowed)
        {
            return true;
        }

        // Only carriers used in the pattern count; each of their tracks is appended to
        // trackWithoutSwivel.
        foreach (var yc in (IEnumerable<ITableItemRefYc>)this.ycTable.Where((Func<ITableItemRefYc, bool>)(yc => this.State.UsedYarnCarriers.Contains(yc.Key) && (yc.YarnCarrierType == YcType.Normal || yc.YarnCarrierType == YcType.PlatingDoubleArms || yc.YarnCarrierType == YcType.PlatingDoubleEylet || yc.YarnCarrierType == YcType.UPlusMinus || yc.YarnCarrierType == YcType.InlayThread || yc.YarnCarrierType == YcType.InlayThreadQt1 || yc.YarnCarrierType == YcType.InlayThreadQt2 || yc.YarnCarrierType == YcType.InlayThreadQt3))).ToHashSet<ITableItemRefYc, byte>(yc => yc.Track))
        {
            trackWithoutSwivel.Add(yc.Track);
        }

        return true;
    }

    /// <summary>
    /// Evalute the YC-Types in a range of rows.
    /// </summary>
    /// <param name="fromRowIndex">Start evaluation at this row.</param>
    /// <param name="toRowIndex">End evaluation at this row.</param>
    private bool EvaluateSwivel(int fromRowIndex, int toRowIndex)
    {
        // The YCI key carried from row to row; explicit YCI rows replace it.
        var yciKey = this.yciKeyAtBeginning;
        var isYciValueChanged = false;
        for (var index = fromRowIndex; index <= toRowIndex; index++)
        {
            var row = this.State.GetRowByIndex(index);

            if (this.isAdfMachine)
            {
                // An explicit YCI row sets the carried key, with a null key read as Key16.Empty.
                var yciData = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
                if (!yciData.IsAuto)
                {
                    var yciKeyTmp = yciData.Key;
                    yciKey = yciKeyTmp ?? Key16.Empty;
                }

                // Set YCI value if it has changed.
                else if (isYciValueChanged)
                {
                    var yciDataW = yciData.GetWriteable();
                    yciDataW.SetKey(yciKey);
                    row.Set(ControlDataKind.Yci, yciDataW);
                }

                // Reset before this row's YC states are evaluated; EvaluateYci may set it again,
                // and the value is then read at the next row.
                isYciValueChanged = false;
            }

            // Non-knit rows and rows without YC states are skipped after the YCI carry step, so
            // the carried key keeps moving through them.
            if (!row.IsKnitRow || row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).Count == 0)
            {
                continue;
            }

            var yarnCarriersChanged = false;
            // Direct cast; a row without this metadata entry, or with another value type, throws
            // here.
            var ycRangeList = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges").Value;
            var ycStates = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            var ycPreset = row.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
            var knittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
            var isJacquard = knittingSystem == KnittingSystem.Jacquard;
            
            var ypiInstruction = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction;
            var isDefinedAsNormalYarn = ypiInstruction.HasValue && ypiInstruction.Value == YpiInstructionKind.NormalYarn;
            // setYpi and indexForEngagingWidth are per row and shared by reference across every
            // EvaluateYci call for this row's YC states.
            var setYpi = false;
            var indexForEngagingWidth = 0;
            
            foreach (var ycState in ycStates)
            {
                // A YC state is matched to the range whose main YC color equals its color key;
                // states without a range are ignored.
                var ycRange = ycRangeList.FirstOrDefault(ycr => ycr.SingleMainYcColor == ycState.YcColorKey.Key);
                if (ycRange == null)
                {
                    continue;
                }

                // Brings the overrun calculator up to this row before the state is judged, so
                // collision checks see current data.
                this.CalculateOverrunnings(row.RowIndex);

                var ycrw = ycState.GetWriteable();
                
                // Each distinct single design color in the range is checked once; any change marks
                // the row for write-back.
                foreach (var singleColor in ycRange.UsedColors.ToHashSet(uc => uc.SingleDesignColor).Select(uc => uc.SingleDesignColor))
                {
                    if (this.EvaluateClampOpenByFpm(singleColor, fromRowIndex, ref ycrw))
                    {
                        yarnCarriersChanged = true;
                    }
                }

                // A YC that is not in the table is recorded as a conflict and ends the whole
                // evaluation at once, leaving later rows and YC states unprocessed.
                var yc = this.ycTable.FirstOrDefault(tmpYc => tmpYc.Key.Key == ycState.YcColorKey.Key);

                if (yc == null)
                {
                    if (!this.wrongPredefinedYCTypesBySwivel.ContainsKey(ycState.YcColorKey))
                    {
                        this.wrongPredefinedYCTypesBySwivel.Add(ycState.YcColorKey, new List<(int RowIndex, PhxSpan<int> Span)>());
                    }
                    this.wrongPredefinedYCTypesBySwivel[ycState.YcColorKey].Add((row.RowIndex, ycRange.Span));
                    return false;
                }

                var swingEntered = false;
                var platingErrorEntered = false;

                // For autarkic types, the plating entry of the color at the end of the range in
                // its own direction is checked: the last used color for left to right, the first
                // otherwise.
                if (yc.YarnCarrierType == YcType.Autarkic || yc.YarnCarrierType == YcType.AutarcWarp1Inch || yc.YarnCarrierType == YcType.AutarcWarp2Inch || yc.YarnCarrierType == YcType.AutarcWarpHole)
                {
                    var directionColor = this.sharedMethods.IsDirectionLeftToRight(ycRange.Direction) ? ycRange.UsedColors.Last().DesignColor : ycRange.UsedColors.First().DesignColor;
                    var directionColorYci = this.sharedMethods.IsDirectionLeftToRight(ycRange.Direction) ? ycRange.UsedColors.Last().YcDefinitionColor : ycRange.UsedColors.First().YcDefinitionColor;
                    if (((Key16)directionColorYci).GetTableColorType() == TableColorTypes.PlatingYcColor)
                    {
                        var platingColor = this.tablePlating[directionColor];
                        var platingYc = this.tablePlatingYc[directionColorYci];

                        // ycIndex pairs each non-empty plating color with the next non-empty key
                        // of the plating YC entry. Example: colors [A, 0, B] and YC keys [0, X, Y]
                        // pair A with X and B with Y.
                        var ycIndex = 0;
                        for (var i = 0; i < platingColor.NumberOfColors; i++)
                        {
                            if (platingColor.GetColorKey(i).Key == 0)
                            {
                                continue;
                            }

                            var ycKey = Key16.Empty;
                            // Empty YC slots are skipped; running out of slots on the last one
                            // throws. If ycIndex is already past the end, the loop does not run
                            // and ycKey stays Empty.
                            for (; ycIndex < platingYc.NumberOfColors; ycIndex++)
                            {
                                ycKey = platingYc.GetYcColorKey(ycIndex);
                                if (ycKey.Key != Key16.Empty.Key)
                                {
                                    break;
                                }

                                if (ycIndex == platingYc.NumberOfColors - 1)
                                {
                                    throw new Exception("Amount of Items in Plating- and PlatingYc-Entry not conform!");
                                }
                            }

                            var ypi = platingColor.GetYpiKey(i);
                            var flags = platingColor.GetWeftYarnFlags(i);

                            // A slot with neither a YPI key nor weft flags is consumed without
                            // marking anything.
                            if (ypi.Key == Key16.Empty.Key && (int)flags == 0)
                            {
                                ycIndex++;
                                continue;
                            }

                            // For a weft slot the main number comes from the YC key, or from the
                            // assigned carrier of a technic color when that is non-zero; a match
                            // with this range's main color marks the YC as weft.
                            if ((int)flags != 0)
                            {
                                var mainNumber = ycKey.GetColorKeyMainNumber();

                                if (ycKey.GetTableColorType() == TableColorTypes.TechnicColor)
                                {
                                    var testData = this.ycTable.TableTechnicColor[ycKey];
                                    var ycInPlating = testData.AssignedYarnCarrierKey;

                                    if (ycInPlating.Key != 0)
                                    {
                                        mainNumber = ycInPlating.Key;
                                    }
                                }

                                if (mainNumber == ycRange.SingleMainYcColor)
                                {
                                    swingEntered = true;
                                }

                                // Any weft or YPI slot marks plating, which later sets
                                // IsPlatingAutarc on a swinging YC.
                                platingErrorEntered = true;
                            }
                            else if (ypi.Key != Key16.Empty.Key)
                            {
                                platingErrorEntered = true;
                            }

                            ycIndex++;
                        }
                    }
                }

                // The color for the swing flags is taken at the end of the range in the row's
                // carriage direction, which may differ from the range direction used above; it
                // stays null with no used colors or another direction.
                ushort? singleColorOfFirstOrLastColumn = null;
                SwingYc? definedWeftYarnFlags = null;

                var directionI = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                if (ycRange.UsedColors.Any())
                {
                    if (this.sharedMethods.IsDirectionLeftToRight(directionI.CarriageDirectionInstruction))
                    {
                        singleColorOfFirstOrLastColumn = ycRange.UsedColors.Last().SingleDesignColor;
                    }
                    else if (this.sharedMethods.IsDirectionRightToLeft(directionI.CarriageDirectionInstruction))
                    {
                        singleColorOfFirstOrLastColumn = ycRange.UsedColors.First().SingleDesignColor;
                    }
                }

                if (singleColorOfFirstOrLastColumn.HasValue)
                {
                    var singleColor = this.fpmTable[singleColorOfFirstOrLastColumn.Value];
                    definedWeftYarnFlags = singleColor.YarnCarrier.GetSwing();
                }

                // A YC already set to swing is cleared by the first matching reason: no intarsia
                // support, preset not swing, a no-swivel track, swing flags that forbid this
                // direction, a type that cannot swing, or Jacquard.
                if (ycrw.IsSwing)
                {
                    if (!this.isIntarsiaYcAllowed)
                    {
                        ycrw.IsSwing = false;
                        yarnCarriersChanged = true;
                    }
                    else if (ycPreset.IsSwing == false)
                    {
                        ycrw.IsSwing = false;
                        yarnCarriersChanged = true;
                    }
                    else if (this.trackWithoutSwivel.Contains(yc.Track))
                    {
                        ycrw.IsSwing = false;
                        yarnCarriersChanged = true;
                    }
                    else if (definedWeftYarnFlags.GetValueOrDefault() == SwingYc.Not || definedWeftYarnFlags.GetValueOrDefault() == SwingYc.Right && this.sharedMethods.IsDirectionLeftToRight(directionI.CarriageDirectionInstruction) || definedWeftYarnFlags.GetValueOrDefault() == SwingYc.Left && this.sharedMethods.IsDirectionRightToLeft(directionI.CarriageDirectionInstruction))
                    {
                        ycrw.IsSwing = false;
                        yarnCarriersChanged = true;
                    }
                    else if (yc.YarnCarrierType != YcType.NotAssigned &&
                             yc.YarnCarrierType != YcType.Intarsia1 &&
                             yc.YarnCarrierType != YcType.Intarsia2 &&
                             yc.YarnCarrierType != YcType.RIFX &&
                             yc.YarnCarrierType != YcType.Autarkic &&
                             yc.YarnCarrierType != YcType.AutarcWarp1Inch &&
                             yc.YarnCarrierType != YcType.AutarcWarp2Inch &&
                             yc.YarnCarrierType != YcType.AutarcWarpHole)
                    {
                        ycrw.IsSwing = false;
                        yarnCarriersChanged = true;
                    }
                    else if (isJacquard)
                    {
                        ycrw.IsSwing = false;
                        yarnCarriersChanged = true;
                    }

                    // A swing that survives gives an unassigned YC an intarsia type; an already
                    // typed YC with a plating slot is marked as plating autarkic instead.
                    if (ycrw.IsSwing)
                    {
                        if (yc.YarnCarrierType == YcType.NotAssigned)
                        {
                            this.SetYcType(yc, this.GetDefinedYcTypeIntarsia(yc.Track));
                        }
                        else if (platingErrorEntered)
                        {
                            ycrw.IsPlatingAutarc = true;
                            yarnCarriersChanged = true;
                        }
                    }

                    // The weft flag is set whether or not swing survived.
                    if (swingEntered)
                    {
                        ycrw.IsWeft = true;
                        yarnCarriersChanged = true;
                    }

                    this.wasYcSwinging[ycrw.YcColorKey] = ycrw.IsSwing;
                    // YCI evaluation runs only on autarkic machines and only for YC states not
                    // marked outside.
                    if (this.isAdfMachine && !ycrw.IsOutside)
                    {
                        this.EvaluateYci(row, ycRange, ycrw.IsSwing, ref isYciValueChanged, ref setYpi, ref indexForEngagingWidth);
                    }
                }
                else
                {
                    // For a YC that is not swinging, swing is turned on only outside Jacquard
                    // rows, either by an explicit preset or by the automatic rules below.
                    var enableSwing = false;
                    if (!isJacquard)
                    {
                        if (ycPreset.IsSwing)
                        {
                            // A swing preset on a type that cannot swing, or on a no-swivel track,
                            // is recorded as a conflict. The break leaves the loop over this row's
                            // YC states, but later rows are still evaluated and the row write-back
                            // below still runs.
                            if (yc.YarnCarrierType != YcType.NotAssigned &&
                                yc.YarnCarrierType != YcType.Intarsia1 &&
                                yc.YarnCarrierType != YcType.Intarsia2 &&
                                yc.YarnCarrierType != YcType.RIFX &&
                                yc.YarnCarrierType != YcType.Autarkic &&
                                yc.YarnCarrierType != YcType.AutarcWarp1Inch &&
                                yc.YarnCarrierType != YcType.AutarcWarp2Inch && 
                                yc.YarnCarrierType != YcType.AutarcWarpHole)
                            {
                                if (!this.wrongPredefinedYCTypesBySwivel.ContainsKey(ycState.YcColorKey))
                                {
                                    this.wrongPredefinedYCTypesBySwivel.Add(ycState.YcColorKey, new List<(int RowIndex, PhxSpan<int> Span)>());
                                }
                                this.wrongPredefinedYCTypesBySwivel[ycState.YcColorKey].Add((row.RowIndex, ycRange.Span));
                                break;
                            }

                            if (this.trackWithoutSwivel.Contains(yc.Track))
                            {
                                if (!this.wrongPredefinedYCTypesBySwivel.ContainsKey(ycState.YcColorKey))
                                {
                                    this.wrongPredefinedYCTypesBySwivel.Add(ycState.YcColorKey, new List<(int RowIndex, PhxSpan<int> Span)>());
                                }
                                this.wrongPredefinedYCTypesBySwivel[ycState.YcColorKey].Add((row.RowIndex, ycRange.Span));
                                break;
                            }
                            else
                            {
                                // On non-autarkic machines a preset swing assigns the intarsia
                                // type for the track; autarkic machines keep the existing type.
                                if (!this.isAdfMachine)
                                {
                                    this.SetYcType(yc, this.GetDefinedYcTypeIntarsia(yc.Track));
                                }
                            }

                            enableSwing = true;
                        }
                        else if (ycPreset.IsSwing != false && !this.trackWithoutSwivel.Contains(yc.Track))
                        {
                            if (yc.YarnCarrierType != YcType.NotAssigned &&
                                yc.YarnCarrierType != YcType.Intarsia1 &&
                                yc.YarnCarrierType != YcType.Intarsia2 &&
                                yc.YarnCarrierType != YcType.RIFX &&
                                yc.YarnCarrierType != YcType.Autarkic &&
                                yc.YarnCarrierType != YcType.AutarcWarp1Inch &&
                                yc.YarnCarrierType != YcType.AutarcWarp2Inch && 
                                yc.YarnCarrierType != YcType.AutarcWarpHole)
                            {
                                enableSwing = false;
                            }
                            else
                            {
                                // Null or Automatic flags defer to GetSchwenken unless the YC is
                                // weft or the row's YPI is normal yarn. Left enables only left to
                                // right, Right only right to left, LeftAndRight always. Any other
                                // value leaves swing off.
                                switch (definedWeftYarnFlags)
                                {
                                    case null:
                                    case SwingYc.Automatic:
                                        if (swingEntered || isDefinedAsNormalYarn)
                                        {
                                            enableSwing = false;
                                        }
                                        else
                                        {
                                            enableSwing = this.GetSchwenken(directionI, ycState, ycRange, row);
                                        }

                                        break;

                                    case SwingYc.Left:
                                        if (!this.sharedMethods.IsDirectionLeftToRight(directionI.CarriageDirectionInstruction))
                                        {
                                            break;
                                        }

                                        enableSwing = true;
                                        break;

                                    case SwingYc.Right:
                                        if (!this.sharedMethods.IsDirectionRightToLeft(directionI.CarriageDirectionInstruction))
                                        {
                                            break;
                                        }

                                        enableSwing = true;
                                        break;

                                    case SwingYc.LeftAndRight:
                                        enableSwing = true;
                                        break;
                                }
                            }
                        }
                    }

                    // Enabling swing mirrors the path above: NotAssigned gets the intarsia type,
                    // an existing type with a plating slot gets IsPlatingAutarc.
                    if (enableSwing)
                    {
                        ycrw.IsSwing = true;
                        if (yc.YarnCarrierType == YcType.NotAssigned)
                        {
                            this.SetYcType(yc, this.GetDefinedYcTypeIntarsia(yc.Track));
                        }
                        else if (platingErrorEntered)
                        {
                            ycrw.IsPlatingAutarc = true;
                        }

                        yarnCarriersChanged = true;
                    }

                    if (swingEntered)
                    {
                        ycrw.IsWeft = true;
                        yarnCarriersChanged = true;
                    }

                    this.wasYcSwinging[ycrw.YcColorKey] = ycrw.IsSwing;

                    if (this.isAdfMachine && !ycrw.IsOutside)
                    {
                        this.EvaluateYci(row, ycRange, ycrw.IsSwing, ref isYciValueChanged, ref setYpi, ref indexForEngagingWidth);
                    }
                }
            }

            // Changed YC data is written back to the row, and overruns are recalculated for it so
            // that later rows and collision checks see the new state.
            if (yarnCarriersChanged)
            {
                row.Set(ControlDataKind.Ycs, ycStates.GetWriteable());
                this.CalculateOverrunnings(row.RowIndex);
            }

            // A plating swing found in EvaluateYci sets the row's YPI to key 900.
            if (setYpi)
            {
                var ypiDataW = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).GetWriteable();
                ypiDataW.SetKey(new Key16(900));
                row.Set(ControlDataKind.Ypi, ypiDataW);
            }
        }

        // Success only if no swivel conflict was recorded in any row.
        return !this.wrongPredefinedYCTypesBySwivel.Any();
    }

    /// <summary>
    /// Decides automatic swing from the neighbour at the end of the range in carriage direction; if
    /// no rule sets a result, the null result counts as swing.
    /// </summary>
    private bool GetSchwenken(IControlDataCarriageDirection carDir, IControlDataYc yc, YcRangeInfo ycrInfo, IRowData row)
    {
        bool? result = null;

        var shapeSpans = row.GetInsideShapeSpans().ToList();

        // Only check if modules / spickels / running feeders are left
        if (this.sharedMethods.IsDirectionLeftToRight(carDir.CarriageDirectionInstruction))
        {
            // At a border, swing is considered only if a shape span starts at or right of the
            // range end. Example: range start 10, count 5 needs a shape span starting at column 15
            // or later; otherwise there is no swing.
            if (ycrInfo.RightNeighbor.isBorder)
            {
                if (shapeSpans.Any(tmpShapeSpan => tmpShapeSpan.Start >= ycrInfo.Span.Start + ycrInfo.Span.Count))
                {
                    result = this.SchwenkenOfUndefinedSituation(carDir, yc, row.RowIndex);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // The KE key at the range's last column is checked; the flag is true when that key
                // is beyond the array or not marked as a fancy stitch module, and only then are
                // the rules below applied.
                row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var ke);
                var keKey = ke[ycrInfo.Span.Start + ycrInfo.Span.Count - 1].Key;
                var isRightNeighborFancyStitch = !(keKey >= this.isKeFancyStitchArray.Length ? false : this.isKeFancyStitchArray[(int)keKey]);

                if (isRightNeighborFancyStitch)
                {
                    // A spickel neighbour stops swing. An empty neighbour color, a connection
                    // point or a shared yarn feeder leads to the undefined-situation check.
                    // Otherwise a transfer above stops swing, and if there is none the result
                    // stays null, which means swing.
                    if (ycrInfo.RightNeighbor.isSpickel)
                    {
                        result = false;
                    }
                    else if (
                        ycrInfo.RightNeighbor.ycDefinitionColor == Key16.Empty.Key ||
                        ycrInfo.IsConnectionPoint ||
                        this.sortRowsMethods.IsAnySameYarnfeederUsed(ycrInfo.RightNeighbor.ycDefinitionColor, ycrInfo.SingleMainYcColor, out _, out _))
                    {
                        result = this.SchwenkenOfUndefinedSituation(carDir, yc, row.RowIndex);
                    }
                    else if (this.IsTransferAtPosAbove(carDir, yc, row.RowIndex))
                    {
                        result = false;
                    }
                }
            }
        }

        // Only check if modules / spickels / running feeders are left

        if (this.sharedMethods.IsDirectionRightToLeft(carDir.CarriageDirectionInstruction))
        {
            if (ycrInfo.LeftNeighbor.isBorder)
            {
                // At the left border, swing is considered only if some shape span ends at or
                // before the range start.
                if (shapeSpans.Any(tmpShapeSpan => tmpShapeSpan.Start + tmpShapeSpan.Count <= ycrInfo.Span.Start))
                {
                    result = this.SchwenkenOfUndefinedSituation(carDir, yc, row.RowIndex);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var ke);
                var keKey = ke[ycrInfo.Span.Start].Key;
                var isLeftNeighborFancyStitch = !(keKey >= this.isKeFancyStitchArray.Length ? false : this.isKeFancyStitchArray[(int)keKey]);

                if (isLeftNeighborFancyStitch)
                {
                    if (ycrInfo.LeftNeighbor.isSpickel)
                    {
                        result = false;
                    }
                    else if (
                        ycrInfo.LeftNeighbor.ycDefinitionColor == Key16.Empty.Key ||
                        ycrInfo.IsConnectionPoint ||
                        this.sortRowsMethods.IsAnySameYarnfeederUsed(ycrInfo.LeftNeighbor.ycDefinitionColor, ycrInfo.SingleMainYcColor, out _, out _))
                    {
                        result = this.SchwenkenOfUndefinedSituation(carDir, yc, row.RowIndex);
                    }
                    else if (this.IsTransferAtPosAbove(carDir, yc, row.RowIndex))
                    {
                        result = false;
                    }
                }
            }
        }

        return result == null || result.Value;
    }

    /// <summary>
    /// Handle the situation that no type is defined for a YC.
    /// </summary>
    /// <param name="carDir">Instruction of carriage direction.</param>
    /// <param name="yc">YC state.</param>
    /// <param name="currentRowIndex">Index of the current row.</param>
    private bool SchwenkenOfUndefinedSituation(IControlDataCarriageDirection carDir, IControlDataYc yc, int currentRowIndex)
    {
        // With a transfer above, there is no swing. Otherwise rows above are scanned until the YC
        // is used again.
        if (this.IsTransferAtPosAbove(carDir, yc, currentRowIndex))
        {
            return false;
        }

        var ycState = this.stateDict[yc.YcColorKey];
        for (var i = currentRowIndex + 1; i < this.State.NrOfRows; i++)
        {
            var row = this.State.GetRowByIndex(i);
            if (row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetYC(yc.YcColorKey) != null)
            {
                // When the YC appears again on an autarkic machine, swing requires an automatic
                // presser foot and the same yarn direction as that next use; on other machines the
                // answer is no swing.
                if (this.isAdfMachine)
                {
                    if (!row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFoot).IsAuto)
                    {
                        return false;
                    }

                    var dirND = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                    return this.sharedMethods.IsSameYarnDirection(carDir.CarriageDirectionInstruction, dirND.CarriageDirectionInstruction);
                }

                return false;
            }

            // For each row in between, the overrun calculator is advanced to that row before the
            // collision check; a needle raise in the YC's check range means swing.
            this.overrunCalculator.Start(i, i);
            this.collisionPrevention.GetRangeToCheck(row, yc.YcColorKey, ycState, out var checkRange);
            if (this.collisionPrevention.CheckNeedleRaise(row, checkRange, out _, out _, true))
            {
                return true;
            }
        }

        // No later use and no needle raise up to the last row means no swing.
        return false;
    }

    /// <summary>
    /// Calculate overruns for rows.
    /// </summary>
    /// <param name="currentRowIndex">The number row.</param>
    private void CalculateOverrunnings(int currentRowIndex = -1)
    {
        // -1 stands for the last row. The saved state is a checkpoint after the previous row,
        // which SetYcType also restores and re-saves.
        if (currentRowIndex == -1)
        {
            currentRowIndex = this.State.Rows.Last().RowIndex;
        }

        // If the calculator has already reached this row, it restores the checkpoint and reruns
        // the previous row, or reruns from row 0 if restore fails, then saves. Example: last
        // processed 7 and row 5 restore, run 4, save, then run 5.
        if (this.overrunCalculator.LastProcessedRowIndex >= currentRowIndex)
        {
            if (!this.overrunCalculator.RestoreState())
            {
                this.overrunCalculator.Start(0, currentRowIndex - 1);
            }
            else
            {
                this.overrunCalculator.Start(currentRowIndex - 1, currentRowIndex - 1);
            }

            this.overrunCalculator.SaveState();
        }
        else
        {
            // If it lags by more than one row, only the previous row is run and saved. Example:
            // last 7, row 10 runs 9, saves, then runs 10; last 9, row 10 just runs 10 without
            // saving.
            if (currentRowIndex > 0 && this.overrunCalculator.LastProcessedRowIndex < currentRowIndex - 1)
            {
                this.overrunCalculator.Start(currentRowIndex - 1, currentRowIndex - 1);
                this.overrunCalculator.SaveState();
            }
        }

        this.overrunCalculator.Start(currentRowIndex, currentRowIndex);
    }

    /// <summary>
    /// Check if the YC will not stitch (transfer) at a position above it.
    /// </summary>
    /// <param name="carDir">Instruction of carriage direction.</param>
    /// <param name="yc">YC state.</param>
    /// <param name="currentRowIndex">Index of the current row.</param>
    private bool IsTransferAtPosAbove(IControlDataCarriageDirection carDir, IControlDataYc yc, int currentRowIndex)
    {
        // Walks the rows above until the YC is used again and looks at one needle: the YC's right
        // needle for RightToLeft or RightPasses, its left needle for Left or LeftLeftToRight.
        for (var i = currentRowIndex + 1; i < this.State.NrOfRows; i++)
        {
            var row = this.State.GetRowByIndex(i);
            if (row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetYC(yc.YcColorKey) != null)
            {
                break;
            }

            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var nafBuffer);
            row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var narBuffer);
            // The rear needle is offset by the rear racking value, 0 when unset. Example: needle
            // 40 with racking 2 reads rear index 38. An out-of-range rear index leaves the rear
            // action as Not.
            var rackingPosR = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

            var naFront = NeedleActionId.Not;
            var naRear = NeedleActionId.Not;

            switch (carDir.CarriageDirectionInstruction)
            {
                case CarriageDirection.RightToLeft:
                case CarriageDirection.RightPasses:
                    naFront = nafBuffer[(int)yc.ColorPosRightNeedle];
                    if (yc.ColorPosRightNeedle - rackingPosR >= 0 && yc.ColorPosRightNeedle - rackingPosR < narBuffer.Length)
                    {
                        naRear = narBuffer[yc.ColorPosRightNeedle - rackingPosR];
                    }

                    break;
                case CarriageDirection.Left:
                case CarriageDirection.LeftLeftToRight:
                    naFront = nafBuffer[(int)yc.ColorPosLeftNeedle];
                    if (yc.ColorPosLeftNeedle - rackingPosR >= 0 && yc.ColorPosLeftNeedle - rackingPosR < narBuffer.Length)
                    {
                        naRear = narBuffer[yc.ColorPosLeftNeedle - rackingPosR];
                    }

                    break;
            }

            // The first row with a transfer gives true; a stitch or tuck found first gives false;
            // other directions read no needle and keep scanning.
            if (naFront.IsTransfer() || naRear.IsTransfer())
            {
                return true;
            }

            if (naFront.IsStitch() || naFront.IsTuck() || naRear.IsStitch() || naRear.IsTuck())
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Evaluate the clamp open instructions defined by FPM.
    /// </summary>
    /// <param name="singleColor">Single color from state.</param>
    /// <param name="firstRowIndex">Index of first row.</param>
    /// <param name="ycRw">YcState to change.</param>
    private bool EvaluateClampOpenByFpm(ushort singleColor, int firstRowIndex, ref IControlDataYcRw ycRw)
    {
        // Adds a clamp from the FPM entry only for ClampOpenAfterRows colors, not used in the
        // front color index of any row before firstRowIndex, and only when no rotary, short
        // rotating or active clamp is already set.
        if (this.openClampSingleColorEvaluated.Contains(singleColor))
        {
            return false;
        }

        this.openClampSingleColorEvaluated.Add(singleColor);

        var fpmEntry = this.fpmTable[singleColor];

        if (fpmEntry.Clamp.GetOpen() != ClampOpen.ClampOpenAfterRows)
        {
            return false;
        }

        if (this.State.Rows.Any(row => row.RowIndex < firstRowIndex && row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Contains(singleColor)))
        {
            return false;
        }

        if (ycRw.Clamp is ClampInstruction.RotaryInside or ClampInstruction.ShortRotatingAfterRows or ClampInstruction.ClampActive)
        {
            return false;
        }

        var yarnCarriersChanged = false;
        // Offset 0 makes the clamp active at once; a positive offset sets short rotating with that
        // row offset, and the byte cast keeps the low eight bits, so 260 becomes 4. A negative
        // offset changes nothing.
        if (fpmEntry.Clamp.GetOpenRowOffset() == 0)
        {
            ycRw.Clamp = ClampInstruction.ClampActive;
            ycRw.ClampOffsetRow = 0;
            yarnCarriersChanged = true;
        }
        else if (fpmEntry.Clamp.GetOpenRowOffset() > 0)
        {
            ycRw.Clamp = ClampInstruction.ShortRotatingAfterRows;
            ycRw.ClampOffsetRow = (byte)fpmEntry.Clamp.GetOpenRowOffset();
            yarnCarriersChanged = true;
        }

        return yarnCarriersChanged;
    }

    /// <summary>
    /// Evaluate which YC-Types are predefined in processing-table.
    /// </summary>
    private bool EvaluatePredefinedYcTypes()
    {
        // Only carriers used in the pattern take part in predefined type evaluation.
        var usedYcs = this.ycTable.Where(yc => this.State.UsedYarnCarriers.Contains(yc.Key)).ToList();

        // On autarkic machines, each Automatic YC becomes Autarkic, except tracks 5 to 8 on warp
        // machines, which stay Automatic; the rest of the evaluation is skipped.
        if (this.isAdfMachine)
        {
            foreach (var yc in usedYcs.Where(yc => yc.YarnCarrierType == YcType.Automatic))
            {
                if (!this.isWarpMc || yc.Track < 5 || yc.Track > 8)
                {
                    this.SetYcType(yc, YcType.Autarkic);
                }
            }

            return true;
        }

        // With exactly one supported type, every Automatic YC gets that type.
        if (this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Count == 1)
        {
            var automaticYCs = usedYcs.Where(yc => yc.YarnCarrierType == YcType.Automatic);
            var ycType = this.MachineData.Attrib.SupportedYc.PossibleYcTypes.First().YcType;
            foreach (var yc in automaticYCs)
            {
                this.SetYcType(yc, ycType);
            }
        }

        // Types already set, Automatic included, are recorded per track so the type lookups can
        // prefer them.
        foreach (var yc in usedYcs.Where(yc => yc.YarnCarrierType != YcType.NotAssigned).ToArray())
        {
            this.SaveUsedYcTypePerTrack(yc.Track, yc.YarnCarrierType);
        }

        var isThereAWrongYcTypeEntered = false;
        // Weft flags of used plating YC entries set the type of an unassigned YC, for example Weft
        // gives InlayThread and FixedWeft the normal type for its track. An unknown flag throws.
        foreach (var yc in usedYcs)
        {
            foreach (var platingYc in this.usedPlatingColorsYc)
            {
                foreach (var (mainNumber, flags) in platingYc.GetColorAndWeftYarnFlags())
                {
                    if (mainNumber.Key != yc.Key.Key || (int)flags == 0)
                    {
                        continue;
                    }

                    if (yc.YarnCarrierType == YcType.NotAssigned)
                    {
                        switch (flags)
                        {
                            case WeftYarnFlags.Weft:
                                this.SetYcType(yc, YcType.InlayThread);
                                break;
                            case WeftYarnFlags.FixedWeft:
                                this.SetYcType(yc, this.GetDefinedYcTypeNormal(yc.Track));
                                break;
                            case WeftYarnFlags.Qw:
                                this.SetYcType(yc, YcType.InlayThreadQw);
                                break;
                            case WeftYarnFlags.Qt1:
                                this.SetYcType(yc, YcType.InlayThreadQt1);
                                break;
                            case WeftYarnFlags.Qt2:
                                this.SetYcType(yc, YcType.InlayThreadQt2);
                                break;
                            case WeftYarnFlags.Qt3:
                                this.SetYcType(yc, YcType.InlayThreadQt3);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    else if (
                        flags == WeftYarnFlags.Weft && yc.YarnCarrierType != YcType.InlayThread ||
                        flags == WeftYarnFlags.Qw && yc.YarnCarrierType != YcType.InlayThreadQw ||
                        flags == WeftYarnFlags.Qt1 && yc.YarnCarrierType != YcType.InlayThreadQt1 ||
                        flags == WeftYarnFlags.Qt2 && yc.YarnCarrierType != YcType.InlayThreadQt2 ||
                        flags == WeftYarnFlags.Qt3 && yc.YarnCarrierType != YcType.InlayThreadQt3)
                    {
                        var err = new YCT_WrongPredefinedYCTypeMessage(yc.Key.Key);
                        this.AddMessage(err);
                        isThereAWrongYcTypeEntered = true;
                    }
                }
            }
        }

        // Transfer rows are skipped. In other rows the YPI instruction is mapped to an inlay type,
        // and instructions without a case leave Automatic as the target type.
        foreach (var row in this.State.Rows)
        {
            if (row.IsTransferRow)
            {
                continue;
            }

            var ypiData = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
            var ycTypeNormal = YcType.Automatic;
            if (ypiData.YpiInstruction != YpiInstructionKind.IgnoreYpi)
            {
                switch (ypiData.YpiInstruction)
                {
                    case YpiInstructionKind.NormalYarn:
                        ycTypeNormal = YcType.InlayThread;
                        break;
                    case YpiInstructionKind.NormalIntarsiaQw:
                        ycTypeNormal = YcType.InlayThreadQw;
                        break;
                    case YpiInstructionKind.Yarn1Single:
                        ycTypeNormal = YcType.InlayThreadQt1;
                        break;
                    case YpiInstructionKind.Yarn2Single:
                        ycTypeNormal = YcType.InlayThreadQt2;
                        break;
                    case YpiInstructionKind.Yarn3Single:
                        ycTypeNormal = YcType.InlayThreadQt3;
                        break;
                }

                if (ycTypeNormal != YcType.NotAssigned)
                {
                    foreach (var ycState in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                    {
                        var ycItem = this.ycTable.FirstOrDefault(tmpYc => tmpYc.Key.Key == ycState.YcColorKey.Key);
                        if (ycItem == null)
                        {
                            continue;
                        }

                        // Every YC of the row that is in the table gets the target type if
                        // unassigned; a different preset type is reported as wrong.
                        if (ycItem.YarnCarrierType == YcType.NotAssigned)
                        {
                            this.SetYcType(ycItem, ycTypeNormal);
                        }
                        else
                        {
                            if (ycItem.YarnCarrierType != ycTypeNormal)
                            {
                                var err = new YCT_WrongPredefinedYCTypeMessage(ycItem.Key.Key);
                                this.AddMessage(err);
                                isThereAWrongYcTypeEntered = true;
                            }
                        }
                    }
                }
            }
        }

        // Machines with intarsia carriers keep unassigned YCs open for the swivel step; otherwise
        // every remaining unassigned YC gets the normal type for its track.
        if (this.isIntarsiaYcAllowed)
        {
            return !isThereAWrongYcTypeEntered;
        }

        foreach (var yc in usedYcs)
        {
            if (yc.YarnCarrierType == YcType.NotAssigned)
            {
                this.SetYcType(yc, this.GetDefinedYcTypeNormal(yc.Track));
            }
        }

        return !isThereAWrongYcTypeEntered;
    }

    /// <summary>
    /// Update YC-Type in order to the used YC-Types in per track.
    /// </summary>
    /// <param name="track">Track to change.</param>
    private void UpdateYcTypesOfTrack(int track)
    {
        // Radial machines are left unchanged. Autarkic machines get Autarkic; otherwise the
        // track's recorded types decide, with Intarsia1 first, then Intarsia2, then a lone
        // Normal2, InlayThread or InlayThreadQw, while a lone Qt type leaves the track untouched.
        if (this.isRadialYcAllowed)
        {
            return;
        }

        YcType? updateYcType;
        if (this.isAdfMachine)
        {
            updateYcType = YcType.Autarkic;
        }
        else
        {
            if (!this.usedYcTypesPerTrack.ContainsKey(track))
            {
                return;
            }

            if (this.usedYcTypesPerTrack[track].Contains(YcType.Intarsia1))
            {
                updateYcType = YcType.Intarsia1;
            }
            else if (this.usedYcTypesPerTrack[track].Contains(YcType.Intarsia2))
            {
                updateYcType = YcType.Intarsia2;
            }
            else if (this.usedYcTypesPerTrack[track].Count == 1 && (this.usedYcTypesPerTrack[track].Contains(YcType.Normal2) || this.usedYcTypesPerTrack[track].Contains(YcType.InlayThread) || this.usedYcTypesPerTrack[track].Contains(YcType.InlayThreadQw)))
            {
                updateYcType = this.usedYcTypesPerTrack[track].First();
            }
            else if (this.usedYcTypesPerTrack[track].Count == 1 && (this.usedYcTypesPerTrack[track].Contains(YcType.InlayThreadQt1) || this.usedYcTypesPerTrack[track].Contains(YcType.InlayThreadQt2) || this.usedYcTypesPerTrack[track].Contains(YcType.InlayThreadQt3)))
            {
                return;
            }
            else
            {
                if (this.isAdfMachine)
                {
                    updateYcType = YcType.Autarkic;
                }
                else
                {
                    updateYcType = this.GetDefinedYcTypeNormal(track);
                }
            }
        }

        // Only used YCs on this track that are still Automatic receive the chosen type.
        var ycs = this.ycTable
            .Where(yc => this.State.UsedYarnCarriers.Contains(yc.Key) && yc.Track == track && yc.YarnCarrierType == YcType.Automatic);

        foreach (var yc in ycs)
        {
            this.SetYcType(yc, updateYcType);
        }
    }

    private bool EvaluateFinalYcTypes()
    {
        if (this.isAdfMachine)
        {
            return true;
        }

        // Tracks are numbered from 1 to trackCnt inclusive.
        for (var tmpTrack = 1; tmpTrack <= this.trackCnt; tmpTrack++)
        {
            this.UpdateYcTypesOfTrack(tmpTrack);
        }

        var isValid = false;
        var counter = 0;
        // The repair loop runs at most trackCnt * 4 + 1 checks. Example: 8 tracks stop after 33
        // checks, even if a conflict remains.
        var maxCounter = this.trackCnt * 4;
        while (!isValid)
        {
            isValid = this.sharedMethods.CheckTrackAssignment(out var errType, out var errorTrack, out var yc1, out var yc2);
            if (!isValid)
            {
                switch (errType)
                {
                    case CheckTrackAssignmentErrorKind.noConflict:
                        isValid = true;
                        break;

                    // An invalid type on a track is replaced on yc1 by the normal type for that
                    // track.
                    case CheckTrackAssignmentErrorKind.invalidTypeOnTrack:
                        this.SetYcType(yc1, this.GetDefinedYcTypeNormal(errorTrack));
                        break;

                    case CheckTrackAssignmentErrorKind.ycTypeConflict:
                        // In a type conflict, yc1's type wins if it is Intarsia1, Intarsia2, RIFX
                        // or Normal2, otherwise yc2's. It is applied to every table YC on the
                        // track, used or not.
                        YcType? ycType;
                        if (yc1.YarnCarrierType == YcType.Intarsia1 || yc1.YarnCarrierType == YcType.Intarsia2 || yc1.YarnCarrierType == YcType.RIFX || yc1.YarnCarrierType == YcType.Normal2)
                        {
                            ycType = yc1.YarnCarrierType;
                        }
                        else
                        {
                            ycType = yc2.YarnCarrierType;
                        }

                        foreach (var yc in this.ycTable.Where(yc => yc.Track == errorTrack))
                        {
                            this.SetYcType(yc, ycType);
                        }

                        break;

                    case CheckTrackAssignmentErrorKind.trackOrderConflict:
                        // The intarsia type is taken for the reported track before that track is
                        // moved one step toward the middle. Example: with 8 tracks, track 2 moves
                        // to 3 and track 6 moves to 5. Used YCs on the new track get that type.
                        ycType = this.GetDefinedYcTypeIntarsia(errorTrack);
                        errorTrack = errorTrack < this.trackCnt / 2 ? errorTrack + 1 : errorTrack - 1;
                        foreach (var yc in this.ycTable.Where(yc => yc.Track == errorTrack && yc.IsUsed))
                        {
                            this.SetYcType(yc, ycType);
                        }

                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            counter++;

            if (counter > maxCounter)
            {
                break;
            }
        }

        // Holds the YCs contained in UsedYarnCarriers; both loops below type only those still
        // Automatic.
        var notUsedYcList = this.ycTable.Where(yc => this.State.UsedYarnCarriers.Contains(yc.Key)).ToList();
        // Left half, from trackCnt / 2 down to 1: a YC becomes intarsia when track tmpTrack - 1
        // already carries an intarsia-like type. Example: with 8 tracks, track 3 looks at track 2;
        // track 1 always becomes normal.
        for (int tmpTrack = this.trackCnt / 2; tmpTrack > 0; tmpTrack--)
        {
            foreach (var yc in notUsedYcList.Where(yc => yc.Track == tmpTrack && yc.YarnCarrierType == YcType.Automatic))
            {
                if (this.isRadialYcAllowed)
                {
                    this.SetYcType(yc, this.GetDefinedYcTypeNormal(tmpTrack));
                    continue;
                }

                YcType? ycType;
                if (tmpTrack > 1)
                {
                    if (notUsedYcList.Any(tmpYc => tmpYc.Track == tmpTrack - 1 && (tmpYc.YarnCarrierType == YcType.Intarsia1 || tmpYc.YarnCarrierType == YcType.Intarsia2 || tmpYc.YarnCarrierType == YcType.RIFX || tmpYc.YarnCarrierType == YcType.Normal2)))
                    {
                        ycType = this.GetDefinedYcTypeIntarsia(tmpTrack);
                    }
                    else
                    {
                        ycType = this.GetDefinedYcTypeNormal(tmpTrack);
                    }
                }
                else
                {
                    ycType = this.GetDefinedYcTypeNormal(tmpTrack);
                }

                this.SetYcType(yc, ycType);
            }
        }

        // Right half, from trackCnt / 2 + 1 up: the outer neighbour is tmpTrack + 1, and the last
        // track always becomes normal; radial machines always get the normal type.
        for (int tmpTrack = this.trackCnt / 2 + 1; tmpTrack <= this.trackCnt; tmpTrack++)
        {
            foreach (var yc in notUsedYcList.Where(yc => yc.Track == tmpTrack && yc.YarnCarrierType == YcType.Automatic))
            {
                if (this.isRadialYcAllowed)
                {
                    this.SetYcType(yc, this.GetDefinedYcTypeNormal(tmpTrack));
                    continue;
                }

                YcType? ycType;
                if (tmpTrack < this.trackCnt)
                {
                    if (notUsedYcList.Any(tmpYc => tmpYc.Track == tmpTrack + 1 && (tmpYc.YarnCarrierType == YcType.Intarsia1 || tmpYc.YarnCarrierType == YcType.Intarsia2 || tmpYc.YarnCarrierType == YcType.RIFX || tmpYc.YarnCarrierType == YcType.Normal2)))
                    {
                        ycType = this.GetDefinedYcTypeIntarsia(tmpTrack);
                    }
                    else
                    {
                        ycType = this.GetDefinedYcTypeNormal(tmpTrack);
                    }
                }
                else
                {
                    ycType = this.GetDefinedYcTypeNormal(tmpTrack);
                }

                this.SetYcType(yc, ycType);
            }
        }

        return true;
    }

    /// <summary>
    /// Gets a yc-type (Nromal) defined by usage or by machine settings.
    /// </summary>
    /// <param name="track">Track to get the yc-type.</param>
    private YcType? GetDefinedYcTypeNormal(int track)
    {
        // Prefers a normal-family type already on this track, then the first one on any track in
        // dictionary order, then the first normal-family type the machine supports; null if none,
        // which SetYcType ignores.
        if (this.usedYcTypesPerTrack.ContainsKey(track))
        {
            var definedByUsage = this.usedYcTypesPerTrack[track].FirstOrDefault(tmpType => tmpType == YcType.Normal || tmpType == YcType.Normal2 || tmpType == YcType.RNF || tmpType == YcType.RNFX);
            if (definedByUsage != null)
            {
                return definedByUsage;
            }
        }

        var ycTypeDefinedOnOtherTrack = this.usedYcTypesPerTrack.SelectMany(t => t.Value).Where(tmpType => tmpType == YcType.Normal || tmpType == YcType.Normal2 || tmpType == YcType.RNF || tmpType == YcType.RNFX).ToArray();
        if (ycTypeDefinedOnOtherTrack.Any())
        {
            return ycTypeDefinedOnOtherTrack.First();
        }

        var definedByMachineSettings = this.MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(tmpYc => tmpYc.YcType == YcType.Normal || tmpYc.YcType == YcType.Normal2 || tmpYc.YcType == YcType.RNF || tmpYc.YcType == YcType.RNFX)?.YcType;

        return definedByMachineSettings;
    }

    /// <summary>
    /// Gets a yc-type (Intarsia) defined by usage or by machine settings.
    /// </summary>
    /// <param name="track">Track to get the yc-type.</param>
    private YcType? GetDefinedYcTypeIntarsia(int track)
    {
        // Same order for the intarsia family; then the machine's drive type chooses Intarsia1 or
        // Intarsia2 if supported, then RIFX, else null.
        if (this.usedYcTypesPerTrack.ContainsKey(track))
        {
            var definedByUsage = this.usedYcTypesPerTrack[track].FirstOrDefault(tmpType => tmpType == YcType.Intarsia1 || tmpType == YcType.Intarsia2 || tmpType == YcType.RIFX);
            if (definedByUsage != null)
            {
                return definedByUsage;
            }
        }

        var ycTypeDefinedOnOtherTrack = this.usedYcTypesPerTrack.SelectMany(t => t.Value).Where(tmpType => tmpType == YcType.Intarsia1 || tmpType == YcType.Intarsia2 || tmpType == YcType.RIFX).ToArray();
        if (ycTypeDefinedOnOtherTrack.Any())
        {
            return ycTypeDefinedOnOtherTrack.First();
        }

        if (this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType1)
        {
            if (this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(tmpYc => tmpYc.YcType == YcType.Intarsia1))
            {
                return YcType.Intarsia1;
            }
        }

        if (this.MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType2)
        {
            if (this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(tmpYc => tmpYc.YcType == YcType.Intarsia2))
            {
                return YcType.Intarsia2;
            }
        }

        if (this.MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(tmpYc => tmpYc.YcType == YcType.RIFX))
        {
            return YcType.RIFX;
        }

        return null;
    }

    /// <summary>
    /// Sets the YC-Type and updates all states and used YC-Type dictionary.
    /// </summary>
    /// <param name="ycInTable">YC state of the table</param>
    /// <param name="type">New YC-Type.</param>
    private void SetYcType(ITableItemRefYc ycInTable, YcType? type)
    {
        if (type == null)
        {
            return;
        }

        var ycType = type.Value;
        // A null item leads to a new table item. The cabinet width lookup throws if the type is
        // not among the machine's supported types.
        var yc = ycInTable ?? this.ycTable.CreateItem();
        yc.SetTypeAndCabinetWidth(ycType, this.cabinetWidths[ycType]);

        // If the checkpoint can be restored, the type change is applied to it and saved again, so
        // reruns from the checkpoint see the new type; otherwise only the current state changes.
        if (this.overrunCalculator.RestoreState())
        {
            this.overrunCalculator.ChangeYarnCarrierType(yc.Key, ycType);
            this.overrunCalculator.SaveState();
        }
        else
        {
            this.overrunCalculator.ChangeYarnCarrierType(yc.Key, ycType);
        }

        this.SaveUsedYcTypePerTrack(yc.Track, type);
    }

    /// <summary>
    /// Saves the used YC-Types per track.
    /// </summary>
    /// <param name="track">Track number.</param>
    /// <param name="type">YC-Type.</param>
    private void SaveUsedYcTypePerTrack(int track, YcType? type)
    {
        // Tracks outside 1 to trackCnt and null types are ignored; an already recorded type is not
        // added twice.
        if (track <= 0 || track > this.trackCnt)
        {
            return;
        }

        if (type == null)
        {
            return;
        }

        if (!this.usedYcTypesPerTrack.ContainsKey(track))
        {
            IList<YcType?> typeList = new List<YcType?> { type };
            this.usedYcTypesPerTrack.Add(track, typeList);
        }
        else
        {
            if (!this.usedYcTypesPerTrack[track].Contains(type))
            {
                this.usedYcTypesPerTrack[track].Add(type);
            }
        }
    }

    /// <summary>
    /// Checks the engaging width for the used YC and corrects the value if there is any problem.
    /// </summary>
    private void CheckEngagingWidth()
    {
        // Used YCs typed NotAssigned or Autarkic, and types the machine does not list, are left
        // untouched.
        var mcAttrib = this.State.FindMachineData()?.Attrib;
        if (mcAttrib == null)
        {
            return;
        }

        var allowedYcTyes = mcAttrib.SupportedYc.PossibleYcTypes.ToList();
        foreach (var yc in this.ycTable)
        {
            if (!yc.IsUsed)
            {
                continue;
            }

            if (yc.YarnCarrierType is YcType.NotAssigned or YcType.Autarkic)
            {
                continue;
            }

            var caePossibleYc = allowedYcTyes.FirstOrDefault(x => x.YcType == yc.YarnCarrierType);
            if (caePossibleYc == null)
            {
                continue;
            }

            // For U plus/minus types each side is handled alone: 0 takes the default width if one
            // is set, other values are clamped into the min to max range when both exist. Example:
            // min 10, max 40, value 55 gives 40.
            if (yc.YarnCarrierType is YcType.UPlusMinus or YcType.BMSUPlusMinus)
            {
                if (yc.EngagingWidthLeft == 0)
                {
                    if (caePossibleYc.EngagingWidth.HasValue)
                    {
                        yc.EngagingWidthLeft = (short)caePossibleYc.EngagingWidth.Value;
                    }
                }
                else
                {
                    if (caePossibleYc.EngagingWidthMin.HasValue && caePossibleYc.EngagingWidthMax.HasValue && ((yc.EngagingWidthLeft < caePossibleYc.EngagingWidthMin.GetValueOrDefault() && caePossibleYc.EngagingWidthMin.HasValue) || (yc.EngagingWidthLeft > caePossibleYc.EngagingWidthMax.GetValueOrDefault() && caePossibleYc.EngagingWidthMax.HasValue)))
                    {
                        yc.EngagingWidthLeft = Math.Max((short)caePossibleYc.EngagingWidthMin.Value, yc.EngagingWidthLeft);
                        yc.EngagingWidthLeft = Math.Min((short)caePossibleYc.EngagingWidthMax.Value, yc.EngagingWidthLeft);
                    }
                }

                if (yc.EngagingWidthRight == 0)
                {
                    if (caePossibleYc.EngagingWidth.HasValue)
                    {
                        yc.EngagingWidthRight = (short)caePossibleYc.EngagingWidth.Value;
                    }
                }
                else
                {
                    if (caePossibleYc.EngagingWidthMin.HasValue && caePossibleYc.EngagingWidthMax.HasValue && ((yc.EngagingWidthRight < caePossibleYc.EngagingWidthMin.GetValueOrDefault() && caePossibleYc.EngagingWidthMin.HasValue) || (yc.EngagingWidthRight > caePossibleYc.EngagingWidthMax.GetValueOrDefault() && caePossibleYc.EngagingWidthMax.HasValue)))
                    {
                        yc.EngagingWidthRight = Math.Max((short)caePossibleYc.EngagingWidthMin.Value, yc.EngagingWidthRight);
                        yc.EngagingWidthRight = Math.Min((short)caePossibleYc.EngagingWidthMax.Value, yc.EngagingWidthRight);
                    }
                }
            }
            else
            {
                // Every other type gets the default width on both sides, or 0 when no default is
                // configured.
                yc.EngagingWidthLeft = yc.EngagingWidthRight = (short)caePossibleYc.EngagingWidth!.GetValueOrDefault();
            }
        }
    }

    private Key16 GetYciKeyAtBeginning(int fromRowIndex)
    {
        // Walks back from the row before fromRowIndex and returns the first explicit YCI key
        // found; Key16.Empty if none.
        for (var i = fromRowIndex - 1; i >= 0; i--)
        {
            var yciData = this.State.GetRowByIndex(i).GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
            if (!yciData.IsAuto)
            {
                yciData.GetWriteable();
                if (yciData.Key != null)
                {
                    return yciData.Key.Value;
                }
            }
        }

        return Key16.Empty;
    }

    /// <summary>
    /// Check the Knitting stitch for each NF-needle 
    /// and set YCI in case of plating     
    /// </summary>
    private void EvaluateYci(IRowData row, YcRangeInfo ycRange, bool isSwing, ref bool isYciValueChanged, ref bool setYpi, ref int indexForEngagingWidth)
    {
        int ycNumber;
        row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keBuffer);

        var isJustKnittingType = false;
        // Proceeds only if every column in the range has a non-zero technic stitch module key
        // within the arrays and at least one of them is a knit-in module.
        for (var i = ycRange.Span.Start; i < ycRange.Span.Start + ycRange.Span.Count; i++)
        {
            var stitchType = keBuffer[i].Key;
            if (stitchType == 0 || stitchType >= this.isKeKnitInArray.Length || stitchType >= this.isKeTechnicArray.Length || !this.isKeTechnicArray[(int)stitchType])
            {
                return;
            }

            if (this.isKeKnitInArray[(int)stitchType])
            {
                isJustKnittingType = true;
            }
        }

        if (!isJustKnittingType)
        {
            return;
        }

        row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var naFrontBuffer);
        row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var naRearBuffer);
        var naFrontPart = naFrontBuffer.Skip(ycRange.Span.Start).Take(ycRange.Span.Count);
        var naRearPart = naRearBuffer.Skip(ycRange.Span.Start).Take(ycRange.Span.Count);

        // If any front or rear needle in the range does something other than float or tuck, the
        // row gets YCI item 20 handling, unless the YCI was already changed for this row.
        if (!naFrontPart.All(na => na.IsFloat() || na.IsTuck()) || !naRearPart.All(na => na.IsFloat() || na.IsTuck()))
        {
            if (isYciValueChanged)
            {
                return;
            }

            var refYciItem = this.tableYci.FirstOrDefault(x => x.YciIndex == 20);

            if (refYciItem == null || !this.tablePlatingYc.ContainsKey(ycRange.UsedColors.First().YcDefinitionColor))
            {
                return;
            }

            // That handling needs a plating YC entry for the first used color with more than one
            // non-zero YC key. The YC number is added once to this pattern's node, which is
            // created on first use, and the row YCI is set to key 2000.
            var countOfYc = this.tablePlatingYc[ycRange.UsedColors.First().YcDefinitionColor].NonZeroYcColorKeys.Count();
            if (countOfYc <= 1)
            {
                return;
            }

            var ycItemYci = this.ycTable[ycRange.SingleMainYcColor];

                this.sharedMethods.GetYcNumberAndNameOfYcItem(this.State, ycItemYci, out ycNumber);

                var yciNode = refYciItem.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == this.SinglePattern.Key.Key);
                if (yciNode == null)
                {
                    yciNode = refYciItem.CreateNode(this.SinglePattern);

                    refYciItem.AddNode(yciNode);
                }

                if (yciNode.Values.All(value => value.YarnCarrierNumber != ycNumber))
                {
                    yciNode.CreateValue((byte)ycNumber);
                }

                if (!isYciValueChanged)
                {
                    var ycData = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).GetWriteable();
                    ycData.SetKey(new Key16(2000));
                    row.Set(ControlDataKind.Yci, ycData);
                    isYciValueChanged = true;
                }

            return;
        }

        // The float-or-tuck case applies only to a swinging YC whose end needle tucks, front or
        // rear: the first column for right to left, the last column otherwise.
        if (!isSwing)
        {
            return;
        }

        var ndIndex = this.sharedMethods.IsDirectionRightToLeft(ycRange.Direction) ? ycRange.Span.Start : (ycRange.Span.Start + ycRange.Span.Count - 1);
        if (!naFrontBuffer[ndIndex].IsTuck() && !naRearBuffer[ndIndex].IsTuck())
        {
            return;
        }

        var refYciItemPY = this.tableYci.FirstOrDefault(x => x.YciIndex == 19);
        if (refYciItemPY == null)
        {
            return;
        }

        // A non-plating definition color needs its own YC table entry; its YC number is added once
        // to this pattern's node of YCI item 19, with engaging width -50.
        var ycDefinitionColor = (Key16)ycRange.UsedColors.First().YcDefinitionColor;
        if (!this.tablePlatingYc.ContainsKey(ycDefinitionColor))
        {
            if (!this.ycTable.ContainsKey(ycDefinitionColor))
            {
                return;
            }

            var ycItem = this.ycTable[ycDefinitionColor];
            this.sharedMethods.GetYcNumberAndNameOfYcItem(this.State, ycItem, out ycNumber);

            var pelotColor = refYciItemPY.Nodes.FirstOrDefault(knot => knot.SinglePatternKey.Key == this.SinglePattern.Key.Key);

            if (pelotColor == null)
            {
                pelotColor = refYciItemPY.CreateNode(this.SinglePattern);
                refYciItemPY.AddNode(pelotColor);
            }

            if (pelotColor.Values.All(value => value.YarnCarrierNumber != ycNumber))
            {
                pelotColor.CreateValue((byte)ycNumber).EngagingWidth = -50;
            }
        }
        else
        {
            // A plating definition color marks the row for the YPI key. Widths come from {-50,
            // -150} for two YC keys and {-50, -100, -150} for any other count.
            setYpi = true;

            var ycColorKeysInPlating = this.tablePlatingYc[ycDefinitionColor].NonZeroYcColorKeys.ToList();
            var typeOfColor = this.tablePlatingYc[ycDefinitionColor].ColorAndYpiKeys.FirstOrDefault(e => e.Item1.Key == ycDefinitionColor.Key);

            var engagingWidthListForTwoColors = new short[] { -50, -150 };
            var engagingWidthListForThreeColors = new short[] { -50, -100, -150 };
            var ewl = ycColorKeysInPlating.Count == 2 ? engagingWidthListForTwoColors : engagingWidthListForThreeColors;

            var ycItemPY = this.ycTable[ycRange.SingleMainYcColor];
            this.sharedMethods.GetYcNumberAndNameOfYcItem(this.State, ycItemPY, out ycNumber);

            var pelotColor = refYciItemPY.Nodes.FirstOrDefault(knot => knot.SinglePatternKey.Key == this.SinglePattern.Key.Key);

            if (pelotColor == null)
            {
                pelotColor = refYciItemPY.CreateNode(this.SinglePattern);
                refYciItemPY.AddNode(pelotColor);
            }

            // indexForEngagingWidth advances across this row's calls. Example: a three-color
            // plating gives -50, then -100, then -150, and a fourth new value gets no width. An
            // entry whose YPI key is 1 gets none.
            if (pelotColor.Values.All(value => value.YarnCarrierNumber != ycNumber))
            {
                var newPeDrive = pelotColor.CreateValue((byte)ycNumber);

                if (typeOfColor.Item2.Key != 1 && indexForEngagingWidth < ewl.Length)
                {
                    newPeDrive.EngagingWidth = ewl[indexForEngagingWidth++];
                }
            }
        }

        // The row YCI is set to key 1900 only once per row; isYciValueChanged then blocks later
        // overwrites in this row and triggers the carry restore on the next automatic row.
        if (!isYciValueChanged)
        {
            var ycData = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).GetWriteable();
            ycData.SetKey(new Key16(1900));
            row.Set(ControlDataKind.Yci, ycData);
            isYciValueChanged = true;
        }
    }

    private void FindAndSaveSpecialModules()
    {
        // Records three flags per module key from the module region hosts; Dictionary.Add throws
        // if two hosts share a module key.
        var motifDict = new Dictionary<int, bool>();
        var technicStitchDict = new Dictionary<int, bool>();
        var fancyStitchDict = new Dictionary<int, bool>();

        var maxKey = 0;

        foreach (var mrh in this.State.FindModulesDataPresenter().ModuleRegionHosts)
        {
            maxKey = Math.Max(maxKey, (int)mrh.Module.Key.Key);

            motifDict.Add((int)mrh.Module.Key.Key, mrh.Module.ModuleSubType == ModuleSubTypes.KnitIn);
            technicStitchDict.Add((int)mrh.Module.Key.Key, mrh.Module.ModuleType == ModuleTypes.TechnicStitch);
            fancyStitchDict.Add((int)mrh.Module.Key.Key, mrh.Module.ModuleSubType == ModuleSubTypes.FancyStitch);
        }

        // Arrays are sized to the largest key + 1, and keys with no module stay false. Example:
        // keys 3 and 7 give arrays of length 8.
        this.isKeKnitInArray = new bool[maxKey + 1];
        foreach (var pair in motifDict)
        {
            this.isKeKnitInArray[pair.Key] = pair.Value;
        }

        this.isKeTechnicArray = new bool[maxKey + 1];
        foreach (var pair in technicStitchDict)
        {
            this.isKeTechnicArray[pair.Key] = pair.Value;
        }

        this.isKeFancyStitchArray = new bool[maxKey + 1];
        foreach (var pair in fancyStitchDict)
        {
            this.isKeFancyStitchArray[pair.Key] = pair.Value;
        }
    }
}
