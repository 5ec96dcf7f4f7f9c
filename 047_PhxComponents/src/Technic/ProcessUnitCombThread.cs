/*
 * Builds a comb, or a knitting-piece transition, from a knitting element into the top of the
 * pattern held in State. Start does all the work in a fixed order. It reads the shape ranges of
 * row 0 into shapeRangeListState, picks the element id from the configuration or from machine
 * data, loads it into ke, and chooses a tile (actKeTile and insertRowList). It turns the tile's
 * search-and-repeat row into column insert instructions, then copies every separator row of the
 * tile into new rows inserted at index 0. Afterwards the colors of a neighbouring yarn carrier are
 * written into those rows and a carriage-direction unit runs over them. Problems are reported with
 * AddMessage and an early return, and several conditions return with no message at all.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Diagnostics;

namespace Phx.Components.Technic;

/// <summary>
///     Einbau von Kämmen in das eigentliche Strickmuster
///     Der Vorgang ist ein aufwendiger wenn es ein Umschlagkamm ist.
///     Dann müssen beim Einbau die einzelnen Sektionen "Umschlag" oder "Schlag" einzeln erkannt werden.
/// </summary>
public partial class ProcessUnitCombThread : ProcessUnitTechnicBase, IProcessUnitCombThread
{
    /// <summary>
    /// Used only to build the search link attached to CTH_PositionToCombHookNotPossibleMessage in
    /// EvaluateWidthReducedHook.
    /// </summary>
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    /// <summary>
    /// Element returned by GetKnittingElement in Start. Its StateData supplies the tiles, rows,
    /// colors and control data that the helpers and the insert loop read, so it must be set before
    /// GetCombThreadColorFromKe or GetRowRangesFromKe runs.
    /// </summary>
    private IRegionizedModuleData ke;
    /// <summary>
    /// Assigned at the top of Start(int, int) before any return, because
    /// GetColorOfYcNearCombThread, reached through GetGuidOfCombThread and IsHiddenCombThread,
    /// indexes it.
    /// </summary>
    private ITableRefYc tableYc;
    /// <summary>
    /// Holds one entry per row of actKeTile, in tile order, built by GetRowRangesFromKe. Separator
    /// rows are copied into the pattern, and the first SearchAndRepeat row gives the needle span
    /// scanned by GetSearchAndRepeatRowRanges.
    /// </summary>
    private List<RowRangeInfo> insertRowList;
    /// <summary>
    /// Created anew in Start before GetGuidOfCombThread runs, because IsHiddenCombThread writes
    /// probe colors and neighbour carrier data into it.
    /// </summary>
    private CombThreadInfo ctInfo;
    /// <summary>
    /// Tile of ke chosen by GetRowRangesFromKe. GetSearchAndRepeatRowRanges reads its RowList and
    /// SearchRowRanges.
    /// </summary>
    private KeTile actKeTile;
    /// <summary>
    /// Rebuilt on each Start from row 0. EvaluateWidthReducedHook writes widthReducedCombHook,
    /// GetSearchAndRepeatRowRanges writes searchRangeIndex, and GetColumnRangesFromKe reads both,
    /// so these calls must run in that order.
    /// </summary>
    private List<ShapeRangeInfoExt> shapeRangeListState;
    /// <summary>
    /// Receives the element that EvaluateWidthReducedHook loads once at least one inside range
    /// needs a reduced hook. The load result decides that method's return value.
    /// </summary>
    private IRegionizedModuleData keCastOff;
    /// <summary>
    /// Fetched freshly on each successful path, with IsTechnicMode set to true before any insert
    /// call.
    /// </summary>
    private IKEInsert keInsert;
    /// <summary>
    /// Fetched in Start with State assigned before GetShapeRangesInsideOutside or
    /// GetCombRepeatWidthReducedHook is called on it.
    /// </summary>
    private IProcessUnitSharedMethods sharedMethods;

    /// <summary>
    /// Uses the CTH enum name, the same prefix carried by the CTH_ message classes this unit adds.
    /// </summary>
    public override string UnitAbbreviation => EvidenceMessageKind.CTH.ToString();

    /// <summary>
    /// Runs the unit over the whole pattern, row 0 through NrOfRows - 1.
    /// </summary>
    public override void Start()
    {
        Start(0, State.NrOfRows - 1);
    }
    
    /// <summary>
    /// Steps: build the shape ranges, resolve and load the element, pick the tile, derive the
    /// column inserts, insert the separator rows at the top, set the carrier colors, run the
    /// carriage direction, and finally replace an id in the configuration with a key.
    /// </summary>
    public void Start(int fromRowIndex, int toRowIndex)
    {
        Stopwatch watch = new();
        watch.Start();

        tableYc = Order.TableYc;
        // CombUsage.None means no comb is wanted, so the unit leaves the pattern unchanged and
        // adds no message.
        if (Configuration.CombUsage == CombUsage.None)
            return;
        // A knitting-piece transition is built only in transition modules. Any other module
        // returns here, also without a message.
        if (!Configuration.IsKnittingPieceTransitionModule && Configuration.CombUsage == CombUsage.KnittingPieceTransition)
            return; // in Zwischenteilmodulen sind Einbauten von Verstärkungs- bzw. Endfäden nicht möglich

        // Cleared only once the unit really runs, so the two returns above keep whatever messages
        // were there before.
        ClearMessages();

        sharedMethods=DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        sharedMethods.State=State;

        // Shape aus Muster ermitteln
        shapeRangeListState = new List<ShapeRangeInfoExt>();
        // Shapes come from row 0 alone. Every later column position is measured against this first
        // row, before any rows are inserted.
        IEnumerable<ShapeRangeInfo> shapeRangeList = sharedMethods.GetShapeRangesInsideOutside(State.GetRowByIndex(0));
        int tmpPos = 0;
        // The Where is evaluated lazily and captures tmpPos, so raising tmpPos inside the loop
        // also hides later ranges that start before the new value. Example: with ranges of piece 1
        // at (10,5) and (18,7), the first pass sets tmpPos to 25, so the range at 18 and any gap
        // range between them are skipped.
        foreach (var shapeRange in shapeRangeList.Where(shapeRange => shapeRange.span.Start >= tmpPos))
        {
            // An outside range is stored unchanged, and tmpPos moves to its end so an overlapping
            // range starting earlier is not taken twice.
            if (shapeRange.outside)
            {
                ShapeRangeInfoExt entry = new()
                {
                    isOutside = true,
                    span = shapeRange.span,
                    searchRangeIndex = 0,
                    multiPieceNumber = shapeRange.multiPieceNumber,
                    widthReducedCombHook = 0
                };
                shapeRangeListState.Add(entry);
                tmpPos = shapeRange.span.Start + shapeRange.span.Count;
            }
            else
            {
                // ganze Textilie ermitteln zu diesem Shapebereich
                // --> externer Shape zu Shape mit gleicher multiPieceNumber, aber ohne den jeweiligen Span!!
                List<ShapeRangeInfo> listShapeInside = shapeRangeList
                    .Where(range => range.multiPieceNumber == shapeRange.multiPieceNumber).ToList();
                // Takes all ranges sharing this multiPieceNumber and spans from the first one's
                // start to the last one's end. Example: (10,5) and (18,7) give span (10,15), and
                // tmpPos becomes 25.
                int fromNeedleInside = listShapeInside.First().span.Start;
                tmpPos = listShapeInside.Last().span.Start + listShapeInside.Last().span.Count;
                ShapeRangeInfoExt entry = new()
                {
                    isOutside = false,
                    span = new PhxSpan<int>(fromNeedleInside, tmpPos - fromNeedleInside),
                    searchRangeIndex = 0,
                    multiPieceNumber = shapeRange.multiPieceNumber,
                    widthReducedCombHook = 0
                };
                shapeRangeListState.Add(entry);
            }
        }
        // With the SintralFunction comb the pattern receives no rows here. The branch only
        // evaluates the reduced hooks and prepares keInsert, and it returns early unless the
        // evaluation succeeds and at least one inside range got a hook above zero.
        if (Configuration.UsedCombThreadType == CombThreadType.SintralFunction && Configuration.CombUsage == CombUsage.Comb)
        {
            // Reduzierter Nadelzopf
            if (!EvaluateWidthReducedHook(out var res) || !res)
                return;

            keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            keInsert.IsTechnicMode = true;

            // Nadelgewinnung nach Kante Links und Rechts durchführen
            // declared nowhere (its rule is shown by no caller): SpecialActionForReducedCombHook();
        }
        else
        {
            // Must exist before GetGuidOfCombThread, since IsHiddenCombThread stores colors into
            // it.
            ctInfo = new CombThreadInfo();

            // Abhängig von der Fitting-Anzahl im Verband muss ein Kamm 1-fach oder 1/2-fach eingebaut werden
            UnionKeKeyOrId? combThreadId = GetGuidOfCombThread();
            // A null id comes from GetGuidOfCombThread when nothing is stored and the matching
            // path flag is false. The run then ends without a message, as it does for an empty id
            // just below.
            if (combThreadId == null)
            {
                return;
            }
            UnionKeKeyOrId combThred = (UnionKeKeyOrId)combThreadId;
            if (combThred.IsEmpty)
            {
                return;
            }
            (GetKnittingElementResult result, string knitElmName, IRegionizedModuleData kE) = GetKnittingElement(combThred);
            // Stored before the switch so the failure messages can use the element's name. Each
            // failure case adds one message and stops the run, and an enum value not listed throws
            // ArgumentOutOfRangeException.
            ke = kE;
            switch (result)
            {
                case GetKnittingElementResult.NotFound:
                    AddMessage(new CTH_KeNotInDbMessage(null));
                    return;
                case GetKnittingElementResult.RegionNotFound:
                    AddMessage(new CTH_KeRegionNotFoundMessage(ke == null ? "" : ke.MetaData.Name, null));
                    return;
                case GetKnittingElementResult.KeCheckFailed:
                    AddMessage(new CTH_KeCheckFailedMessage(ke == null ? "" : ke.MetaData.Name, null));
                    return;
                case GetKnittingElementResult.WrongFabricType:
                    AddMessage(new CTH_KeWrongFabricTypeMessage(ke == null ? "" : ke.MetaData.Name, null));
                    return;
                case GetKnittingElementResult.LocalizeFailed:
                    AddMessage(new CTH_KeLocalizeFailedMessage(ke == null ? "" : ke.MetaData.Name, null));
                    return;
                case GetKnittingElementResult.Success:
                case GetKnittingElementResult.SuccessAndLocalized:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // LeftToRight is kept unless the left comb color leads to a used yarn carrier on the
            // left side. The chosen direction selects the tile in GetRowRangesFromKe.
            CarriageDirection carriageDirectionOfKe = CarriageDirection.LeftToRight;

            // joints
            ctInfo.combThreadColorIndexL = Key16.Empty;
            // Reset because IsHiddenCombThread may have left probe colors in both fields.
            // GetCombThreadColorFromKe then fills them from the element's own technic colors.
            ctInfo.combThreadColorIndexR = Key16.Empty;
            GetCombThreadColorFromKe();
            // Follows the left comb color to its technic color entry and that entry's assigned
            // yarn carrier. If that carrier is used in State and IsYcLeft is true, the tile for
            // RightToLeft is used instead.
            if (ctInfo.combThreadColorIndexL.Key != 0)
            {
                ushort colKeyNumber = ctInfo.combThreadColorIndexL.GetColorKeyMainNumber();
                Key16 colRefKeyYarn = tableYc.TableTechnicColor[(Key16)colKeyNumber].AssignedYarnCarrierKey;
                if (colRefKeyYarn.Key != 0)
                {
                    if (State.UsedYarnCarriers.Contains(colRefKeyYarn))
                    {
                        ITableItemRefYc ycUsed = tableYc[colRefKeyYarn];
                        if (IsYcLeft(ycUsed))
                        {
                            carriageDirectionOfKe = CarriageDirection.RightToLeft;
                        }
                    }
                }
            }

            // Berechnung der Rand-Kämmen
            // Hier ist egal ob die Ausgangstextilie eine MI-Textilie ist !
            // da wir von der Shape-Region ausgehen!
            if (!EvaluateWidthReducedHook(out _))
            {
                // Ends the run only when EvaluateWidthReducedHook reports failure. Its out value
                // is ignored here because GetColumnRangesFromKe reads the hooks from
                // shapeRangeListState. The following GetRowRangesFromKe adds its own message when
                // it returns false.
                return;
            }
            // Anzahl hier 2!
            if (!GetRowRangesFromKe(MachineData.Attrib.Gauges.GaugeId, carriageDirectionOfKe))
            {
                // Message wird in der Funktion gesetzt
                return;
            }

            // Needs actKeTile, insertRowList and the hook values, so it runs after
            // GetRowRangesFromKe and EvaluateWidthReducedHook.
            List<InsertInfo> insertColList = GetColumnRangesFromKe().ToList();

            // wenn vorhanden, Farben vom Ya/Yc mit der MAschinnenkonfiguration vergleichen
            GetColorOfYcNearCombThread();
            // GetColorOfYcNearCombThread has just filled ycColorIndexL/R and the names when a
            // neighbour carrier exists. With more than one fabric piece both sides are checked
            // against the element. With one piece only the left side is checked, and only when a
            // left carrier color was found.
            bool hasTechnicColorNearYcLeft = false;
            bool hasTechnicColorNearYcRight = false;
            if (State.MultiFabricPieceCount > 1)
            {
                IsKeWithYcNearCombThread(ref hasTechnicColorNearYcLeft, ref hasTechnicColorNearYcRight);
                if (hasTechnicColorNearYcLeft == false && ctInfo.ycColorIndexL.Key != 0)
                {
                    AddMessage(new CTH_NoYcNearCombThreadMessage(ctInfo.ycNameL, null));
                    return;
                }
                if (hasTechnicColorNearYcRight == false && ctInfo.ycColorIndexR.Key != 0)
                {
                    AddMessage(new CTH_NoYcNearCombThreadMessage(ctInfo.ycNameR, null));
                    return;
                }
            }
            else
            {
                if (ctInfo.ycColorIndexL.Key != 0)
                {
                    IsKeWithYcNearCombThread(ref hasTechnicColorNearYcLeft, ref hasTechnicColorNearYcRight);
                    if (hasTechnicColorNearYcLeft == false && ctInfo.ycColorIndexL.Key != 0)
                    {
                        AddMessage(new CTH_NoYcNearCombThreadMessage(ctInfo.ycNameL, null));
                        return;
                    }
                }
            }
            // Only the number of separator rows is used, to size the rows inserted below. No
            // separator rows means nothing is inserted.
            List<RowRangeInfo> filteredInsertRowList = insertRowList.FindAll(row => row.symbol == SymbolId.Separator);
            int countInsert = filteredInsertRowList.Count;
            if (countInsert == 0)
            {
                return;
            }

            keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            keInsert.IsTechnicMode = true;

            // Nadelgewinnung nach Kante Links und Rechts durchführen
            // declared nowhere (its rule is shown by no caller): SpecialActionForReducedCombHook();

            // Im Muster einbauen
            // die Teilstücke wurden von unten nach oben geholt - zum Einbau diese in umgekehrter Reihenfolge füllen
            IRowData rowData = State.GetRowByIndex(0);
            // Read from row 0 before InsertRows moves that row down to index countInsert. Each new
            // row receives a PhxClone of this SourceRow and SourceNeedle data.
            INeedleDataSourceRow actDataSourceRow = rowData.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
            INeedleDataSourceNeedle actDataSourceNeedle = rowData.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);

            // Inserts countInsert rows at index 0, so the separator rows end up above the existing
            // pattern.
            IRowData[] added = State.InsertRows(0, countInsert, false, false, false);
            bool hasLoopingLengthValue = false /* other version: !rowData.IsDefault(NeedleDataKind.InstructionLoopingLength) */;

            for (int i = 0; i < added.Length; i++)
            {
                // OriginalLineNumber setzen
                added[i].Set(NeedleDataKind.SourceRow, actDataSourceRow.PhxClone());
                added[i].Set(NeedleDataKind.SourceNeedle, actDataSourceNeedle.PhxClone());
                if (hasLoopingLengthValue)
                {
                    // other version: added[i].Set(NeedleDataKind.InstructionLoopingLength, rowData.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.InstructionLoopingLength).PhxClone());
                }
            }
            // Index of the pattern row receiving the next separator row. After the loop it equals
            // countInsert.
            int actRowIndex = 0;
            Position<int> from = new(0, 0);
            Position<int> to = new (0, 0);
            // Only colors and needle actions are copied per column, while the control data mask
            // lists every ControlDataKind value.
            NeedleDataKind maskNd = GetMaskForNeedleData();
            ControlDataKind[] maskCd = GetMaskForControlData();

            // Walks the separator rows in tile order. from.Y is the element row and to.Y the new
            // pattern row, so the first separator lands in row 0, the next in row 1, and so on.
            foreach (RowRangeInfo row in insertRowList.Where(row => row.symbol == SymbolId.Separator))
            {
                from.Y = row.rowIndex;
                to.Y = actRowIndex;
                // Each InsertInfo copies length columns from element column fromPosKe to pattern
                // column toPosPattern, countInsert times. After the columns, the control data of
                // the whole element row is copied once into the same target row.
                foreach (InsertInfo ins in insertColList)
                {
                    from.X = ins.fromPosKe;
                    to.X = ins.toPosPattern;
                    keInsert.InsertTo(ke.StateData, State, from, to, ins.length, ins.countInsert, maskNd, false);
                }
                // Control-Zeilen hinzufügen
                keInsert.InsertControlDataTo(ke.StateData, State, from.Y, to.Y, maskCd, true);

                // für visualRowNumber in Insert-Zeile kopieren
                IRowData srcRow = ke.StateData.GetRowByIndex(from.Y);
                // The element's visual row number is taken first, and UpdateVisualRowNumbers
                // recomputes all of them after the loop.
                IRowData dstRow = State.GetRowByIndex(to.Y);
                dstRow.VisualRowNumber = srcRow.VisualRowNumber;

                // Eventuell gesetzte Farben aus Ya/Yc entfernen
                // 1. hat diese Zeile überhaupt Farben
                INeedleDataColorIndex colorIndexL = dstRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                // If either color index holds a technic color, every non-empty front color is
                // written into the front yarn carrier definition keys and every non-empty rear
                // color into the rear keys, column by column over the full needle width.
                INeedleDataColorIndex colorIndexR = dstRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                if (colorIndexL.Occurrences.Any(ci => ci.Key != Key16.Empty.Key && ci.GetTableColorType() == TableColorTypes.TechnicColor)
                    || colorIndexR.Occurrences.Any(ci => ci.Key != Key16.Empty.Key && ci.GetTableColorType() == TableColorTypes.TechnicColor))
                {
                    INeedleDataYcDefinitionColorKeyFrontRw colorYcL = dstRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                    INeedleDataYcDefinitionColorKeyRearRw colorYcR = dstRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                    bool hasColorYcL = false;
                    bool hasColorYcR = false;
                    for (int col = 0; col < State.NrOfNeedles; col++)
                    {
                        if (colorIndexL[col].Key != Key16.Empty.Key)
                        {
                            colorYcL[col] = colorIndexL[col];
                            hasColorYcL = true;
                        }
                        if (colorIndexR[col].Key != Key16.Empty.Key)
                        {
                            colorYcR[col] = colorIndexR[col];
                            hasColorYcR = true;
                        }
                    }
                    // A definition is written back only when at least one column was filled, so
                    // untouched rows keep their earlier value.
                    if (hasColorYcL)
                    {
                        dstRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, colorYcL);
                    }
                    if (hasColorYcR)
                    {
                        dstRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, colorYcR);
                    }
                }

                actRowIndex++;
            }

            // Called once after every separator row is placed, not inside the loop.
            State.UpdateVisualRowNumbers();

            // jetzt die Farbe des YA/YC in allen Zeilen eintragen
            SetColorOfYcNearCombThread(0, actRowIndex);

            // SetColorOfYcNearCombThread and the carriage-direction unit both get rows 0 through
            // actRowIndex, both bounds included by their filters. Any message from the
            // carriage-direction unit is passed on and stops the run before the configuration is
            // changed.
            IProcessUnitCarriageDirection carriageDir = DependencyInjectionFactory.GetInstance<IProcessUnitCarriageDirection>();
            carriageDir.Init(State);
            carriageDir.Start(0, actRowIndex);
            if (carriageDir.Messages.Any())
            {
                AddMessage(carriageDir.Messages);
                return;
            }
            // Wurde in der genutzten KE etwas geändert, dann die Key-Version in der Config ersetzen
            if (combThred.IsId is not true) return;

            // Only an element chosen by id is replaced. The new value keeps the id's
            // KnittingTechnology and MirrorKind but uses ke.Key.UnFlaggedKey, and it goes into the
            // same property that GetGuidOfCombThread read or wrote for this usage and piece count.
            UnionKeKeyOrId newKe = new UnionKeKeyOrId(ke.Key.UnFlaggedKey, combThred.KnittingTechnology, combThred.MirrorKind);
            if (Configuration.CombUsage == CombUsage.Comb)
            {
                if (State.MultiFabricPieceCount > 1)
                {
                    Configuration.ReplaceKeIdToKey(ConfigurationProperties.CombThreadTwoPartsKe, newKe);
                }
                else
                {
                    Configuration.ReplaceKeIdToKey(ConfigurationProperties.CombThreadOnePartKe, newKe);
                }
            }
            else
            {
                if (State.MultiFabricPieceCount > 1)
                {
                    Configuration.ReplaceKeIdToKey(ConfigurationProperties.KnittingPieceTransitionKe2Pieces, newKe);
                }
                else
                {
                    Configuration.ReplaceKeIdToKey(ConfigurationProperties.KnittingPieceTransitionKe, newKe);
                }
            }
        }
        watch.Stop();
    }

    /// <summary>
    /// Picks the first tile of ke whose attributes fit the machine gauge, and for non-tandem work
    /// also the carriage direction. It then lists that tile's rows. It returns false only after
    /// adding a CTH_NoGaugeMessage.
    /// </summary>
    private bool GetRowRangesFromKe(int gaugeId, CarriageDirection dir)
    {
        bool hasEntry = false;

        // Covers every row of the element, so all of its tiles are candidates.
        IReadOnlyList<KeTile> keTiles = ke.GetTilesOfKe(0,ke.StateData.NrOfRows - 1);

        foreach (KeTile keTile in keTiles)
        {
            if (keTile.AttribValues != null)
            {
                // In tandem mode with more than one piece the direction is not checked, and only
                // the gauge list has to contain gaugeId.
                if (State.MultiFabricPieceCount > 1 && MachineData.Attrib.Tandem.IsAvailable &&
                    MachineData.Attrib.Tandem.IsEnabled)
                {
                    // Tandem immer die mit Directions 0 u. 1!
                    // im Tab xADir steht aber in Directions:1
                    if (keTile.AttribValues.GaugeIdList.Contains(gaugeId))
                    {
                        actKeTile = keTile;
                        hasEntry = true;
                        break;
                    }
                }

                else if (keTile.AttribValues.Directions.Contains(dir) && keTile.AttribValues.GaugeIdList.Contains(gaugeId))
                {
                    // The first tile listing both dir and gaugeId wins, and later tiles are not
                    // examined.
                    actKeTile = keTile;
                    hasEntry = true;
                    break;
                }
            }
        }

        if (hasEntry == false)
        {
            // A transition element with exactly one tile is used even if its attributes do not
            // match.
            if (Configuration.CombUsage == CombUsage.KnittingPieceTransition && keTiles.Count == 1)
            {
                // für die Abnahmemuster sind dir. 0 u. 1 in einem Tile
                actKeTile = keTiles[0];
            }
            else
            {
                // The message names the gauge as "E" followed by the gauge value, for example
                // "E12" for a gauge of 12.
                GaugeElement ele = GaugeDefinition.Find((byte) gaugeId);
                if (ele != null)
                {
                    string gaugeStr = "E" + ele.Gauge;
                    AddMessage(new CTH_NoGaugeMessage(gaugeStr, ke?.MetaData.Name, null));
                    return false;
                }
            }
        }

        // Every tile row becomes an entry with the tile's FromNeedle and ToNeedle, so all entries
        // share one needle span and differ only in row index and symbol.
        insertRowList = new List<RowRangeInfo>();
        foreach (KeTile.RowData kRow in actKeTile.RowList)
        {
            RowRangeInfo entry = new()
            {
                rowIndex = kRow.RowIndex,
                fromNeedle = actKeTile.FromNeedle,
                toNeedle = actKeTile.ToNeedle,
                symbol = kRow.SymbolId
            };
            insertRowList.Add(entry);
        }

        return true;
    }
    
    /// <summary>
    /// Turns the search-and-repeat row of the tile into InsertInfo entries for every shape range.
    /// Inside ranges are handled first and outside ranges second, which sets the order in which
    /// InsertTo later processes them. It returns an empty list when row 0 has no inside shape.
    /// </summary>
    private IEnumerable<InsertInfo> GetColumnRangesFromKe()
    {
        List<InsertInfo> insertRangeList = new List<InsertInfo>();
        IRowData rowData = State.GetRowByIndex(0);
        if (rowData.GetInsideShapeSpans().Any() == false)
        {
            return insertRangeList;
        }
        // Must run before the loops. Besides returning the runs, it writes searchRangeIndex into
        // each shape range, and the loops match entries to ranges by that index.
        IList<SearchAndRepeatRowInfo> searchRepeatList = GetSearchAndRepeatRowRanges().ToList();
        // Up to three runs per search range are expected: left corner, filling, right corner. More
        // than three runs sharing one searchRangeIndex would index past this array.
        SearchAndRepeatRowInfo[] searchAndRepeatRowInfos = new SearchAndRepeatRowInfo[3];
        PhxSpan<int> span;
        foreach (ShapeRangeInfoExt shapeRange in shapeRangeListState)
        {
            if (shapeRange.isOutside == false)
            {
                int count = 0;
                foreach (SearchAndRepeatRowInfo entry in searchRepeatList.Where(entry => entry.searchRangeIndex == shapeRange.searchRangeIndex))
                {
                    searchAndRepeatRowInfos[count++] = entry;
                }

                // Eckenausbildung von innen
                span = shapeRange.span;
                // With at least three shape ranges, an inside span grows to the right by its hook.
                // Example: span (10,20) with hook 3 becomes (10,23).
                if (shapeRange.widthReducedCombHook > 0 && shapeRangeListState.Count >= 3 )
                {
                    // Innererer Bereich durch kleineren Nadelkompotent auffüllen!
                    span.Count += shapeRange.widthReducedCombHook;
                }

                // One run is laid from the left edge. Two runs whose first one has symbol 0 get
                // the repeat first and then the fixed corner at the left edge. Otherwise the first
                // run goes left and the second is aligned to the right end. Three runs place the
                // middle filling first, then the left corner, then the right corner aligned to the
                // end.
                if (count == 1)
                {
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                }
                else if (count == 2)
                {
                    if (searchAndRepeatRowInfos[0].symbol == 0)
                    {
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[1], span, true, insertRangeList);
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                    }
                    else
                    {
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[1], span, false, insertRangeList);
                    }
                }
                else if (count == 3)
                {
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[1], span, true, insertRangeList);
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[2], span, false, insertRangeList);
                }
            }
        }
        // Holds the hook of the last inside range seen in list order, so each outside range is
        // shifted by the inside range before it.
        int combHookForOutside = 0;

        // Eckenausbildung von außen
        foreach (ShapeRangeInfoExt shapeRange in shapeRangeListState)
        {
            if (shapeRange.isOutside)
            {
                int count = 0;
                foreach (SearchAndRepeatRowInfo entry in searchRepeatList.Where(entry =>
                             entry.searchRangeIndex == shapeRange.searchRangeIndex))
                {
                    searchAndRepeatRowInfos[count++] = entry;
                }

                span = shapeRange.span;
                // Trims the start of an outside span by the neighbour's hook so the two do not
                // overlap. Example: after an inside hook of 3, outside span (30,10) becomes
                // (33,7).
                if (combHookForOutside > 0 && shapeRangeListState.Count >= 3)
                {
                    // innere Kante=> die ggf. versetzte Kante der schmalen Fitting
                    span.Start = span.Start + combHookForOutside;
                    span.Count = span.Count - combHookForOutside;
                }

                if (count == 1)
                {
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                }
                else if (count == 2)
                {
                    if (searchAndRepeatRowInfos[0].symbol == 0)
                    {
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[1], span, true, insertRangeList);
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                    }
                    else
                    {
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                        ComputeInsertInfoForRange(searchAndRepeatRowInfos[1], span, false, insertRangeList);
                    }
                }
                else if (count == 3)
                {
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[1], span, true, insertRangeList);
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[0], span, true, insertRangeList);
                    ComputeInsertInfoForRange(searchAndRepeatRowInfos[2], span, false, insertRangeList);
                }
            }
            else
            {
                combHookForOutside = shapeRange.widthReducedCombHook;
            }
        }

        return insertRangeList;
    }

    /// <summary>
    /// Returns the element to use for the current usage and piece count. A non-empty value stored
    /// in the configuration wins. With nothing stored and the matching path flag false, it returns
    /// null. Otherwise it picks a ConstantId from machine data and state and writes it into the
    /// configuration.
    /// </summary>
    private UnionKeKeyOrId? GetGuidOfCombThread()
    {
        Guid combThreadGuid;
        if (Configuration.CombUsage == CombUsage.Comb)
        {
            if (State.MultiFabricPieceCount > 1)
            {
                if (!Configuration.CombThreadTwoPartsKe.IsEmpty)
                {
                    return Configuration.CombThreadTwoPartsKe;
                }
                if (Configuration.IsCombThreadTwoPartsKePathDalranix == false)
                {
                    return null;
                }
            }
            else
            {
                if (!Configuration.CombThreadOnePartKe.IsEmpty)
                {
                    return Configuration.CombThreadOnePartKe;
                }
                if (Configuration.IsCombThreadOnePartKePathDalranix == false)
                {
                    return null;
                }
            }
        }
        else
        {
            if (State.MultiFabricPieceCount > 1)
            {
                if (!Configuration.KnittingPieceTransitionKe2Pieces.IsEmpty)
                    return Configuration.KnittingPieceTransitionKe2Pieces;
                if (Configuration.IsKnittingPieceTransition2PiecesKePathDalranix == false)
                {
                    return null;
                }
            }
            else
            {
                if (!Configuration.KnittingPieceTransitionKe.IsEmpty)
                    return Configuration.KnittingPieceTransitionKe;
                if (Configuration.IsKnittingPieceTransitionKePathDalranix == false)
                {
                    return null;
                }
            }
        }
        // Transitions always use one constant. For combs the choice depends on the comb type,
        // needle preselection, the CPU string, piece count, tandem, second stitch length, the Kw
        // state and IsHiddenCombThread.
        if (Configuration.CombUsage == CombUsage.KnittingPieceTransition)
        {
            combThreadGuid = ConstantId.KnittingPieceTransitionForBeltTakeDown;
        }
        else
        {
            if (MachineData.Attrib.Comb.TypeId == CombType.CombSpecialClass ||
                 MachineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown)
            {
                if (MachineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown &&
                    MachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection)
                {
                    // Only this belt take-down case with preselection compares the CPU string. It
                    // selects between two constants for each piece count.
                    bool cpuKkc = MachineData.Attrib.BaseData.CPU == "KKC";
                    if (State.MultiFabricPieceCount > 1)
                    {
                        combThreadGuid = cpuKkc ? ConstantId.Combthread2PiecesType2CES : ConstantId.Combthread2PiecesType2BMS;
                    }
                    else
                    {
                        combThreadGuid = cpuKkc ? ConstantId.Combthread1PieceType2CES : ConstantId.Combthread1PieceType2BMS;
                    }
                }
                else if (State.MultiFabricPieceCount > 1)
                {
                    // IsHiddenCombThread is not just a test: it overwrites ctInfo's comb colors
                    // and may set the neighbour carrier data as a side effect.
                    combThreadGuid = IsHiddenCombThread()
                        ? ConstantId.Combthread2Pieces32Type2
                        : ConstantId.Combthread2PiecesType2;
                }
                else
                {
                    combThreadGuid = State.IsStateKw switch
                    {
                        true => ConstantId.Combthread1PieceType2Kw,
                        _ => IsHiddenCombThread()
                            ? ConstantId.Combthread1Piece32Type2
                            : ConstantId.Combthread1PieceType2
                    };
                }
            }
            else
            {
                if (State.MultiFabricPieceCount > 1)
                {
                    if (MachineData.Attrib.Tandem.IsAvailable && MachineData.Attrib.Tandem.IsEnabled)
                    {
                        combThreadGuid = IsHiddenCombThread()
                            ? ConstantId.Combthread2Pieces32Tandem
                            : ConstantId.Combthread2PiecesTandem;
                    }
                    else
                    {
                        if (MachineData.Attrib.System.IsSecondStitchLength)
                        {
                            combThreadGuid = ConstantId.Combthread2Piecesx30S;
                        }
                        else
                        {
                            combThreadGuid = IsHiddenCombThread()
                            ? ConstantId.Combthread2Pieces32
                            : ConstantId.Combthread2Pieces;
                        }
                    }
                }
                else
                {
                    if (MachineData.Attrib.System.IsSecondStitchLength)
                    {
                        // Kämme für EVS
                        combThreadGuid = State.IsStateKw ? ConstantId.Combthread1Piecex30SKw : ConstantId.Combthread1Piecex30S;
                    }
                    else
                    {
                        combThreadGuid = State.IsStateKw ? ConstantId.Combthread1PieceKw : IsHiddenCombThread()
                            ? ConstantId.Combthread1Piece32
                            : ConstantId.Combthread1Piece;
                    }
                }
            }
        }
        // Saved back into the configuration, so the next run returns this value from the first
        // block instead of choosing again.
        UnionKeKeyOrId combthread = new UnionKeKeyOrId(combThreadGuid /* other version: , KnittingTechnology.MultiFabric, MirrorKind.MirroredNotSet */);
        if (Configuration.CombUsage == CombUsage.Comb)
        {
            if (State.MultiFabricPieceCount > 1)
            {
                Configuration.CombThreadTwoPartsKe = combthread;
            }
            else
            {
                Configuration.CombThreadOnePartKe = combthread;
            }
        }
        else
        {
            if (State.MultiFabricPieceCount > 1)
            {
                Configuration.KnittingPieceTransitionKe2Pieces = combthread;
            }
            else
            {
                Configuration.KnittingPieceTransitionKe = combthread;
            }
        }

        return combthread;
    }

    /// <summary>
    /// true wenn mind. eine Farbe gesetzt werden konnte
    /// </summary>
    private bool GetColorOfYcNearCombThread()
    {
        // For each side with a comb color, follows its technic color to the assigned carrier. If
        // that carrier is used, it looks for another used carrier on the same track and the same
        // side. The first match in table order supplies ycColorIndexL/R and a name made of track
        // and base position. The color is the technic color assigned to that carrier, or the
        // carrier key when there is none.
        bool retVal = false;
        List<ITableItemRefYc> yTable = tableYc.Where(itm => State.UsedYarnCarriers.Contains(itm.Key)).ToList();
        if (ctInfo.combThreadColorIndexL.Key != 0)
        {
            // Textilfarbe in YarnCarriertable feststellen
            ushort colKeyNumber = ctInfo.combThreadColorIndexL.GetColorKeyMainNumber();
            Key16 colRefKeyYarn = tableYc.TableTechnicColor[(Key16)colKeyNumber].AssignedYarnCarrierKey;
            if (colRefKeyYarn.Key != 0 && State.UsedYarnCarriers.Contains(colRefKeyYarn))
            {
                ITableItemRefYc ycAssigned = tableYc[colRefKeyYarn];
                bool isLeft = IsYcLeft(ycAssigned);
                foreach (ITableItemRefYc tmpYc in yTable)
                {
                    // The assigned carrier itself is excluded, so only a different carrier on the
                    // same track and side counts as the neighbour.
                    if (ycAssigned.Key.Key != tmpYc.Key.Key 
                        && ycAssigned.Track == tmpYc.Track 
                        && isLeft == IsYcLeft(tmpYc))
                    {
                        ITableItemRefTechnicColor tmpCol = tableYc.TableTechnicColor.FirstOrDefault(technicColor => technicColor.AssignedYarnCarrierKey.Key == tmpYc.Key.Key);
                        ctInfo.ycColorIndexL = tmpCol?.Key ?? tmpYc.Key;
                        ctInfo.ycNameL = $"{tmpYc.Track}{tmpYc.BasePosition}";
                        retVal = true;
                        break;
                    }
                }
            }
        }

        if (ctInfo.combThreadColorIndexR.Key != 0)
        {
            // Textilfarbe in YarnCarriertable feststellen
            ushort colKeyNumber = ctInfo.combThreadColorIndexR.GetColorKeyMainNumber();
            Key16 colRefKeyYarn = tableYc.TableTechnicColor[(Key16)colKeyNumber].AssignedYarnCarrierKey;
            if (colRefKeyYarn.Key != 0 && State.UsedYarnCarriers.Contains(colRefKeyYarn))
            {
                ITableItemRefYc ycAssigned = tableYc[colRefKeyYarn];
                bool isLeft = IsYcLeft(ycAssigned);
                foreach (ITableItemRefYc tmpYc in yTable)
                {
                    if (ycAssigned.Key.Key != tmpYc.Key.Key 
                        && ycAssigned.Track == tmpYc.Track
                        && isLeft == IsYcLeft(tmpYc))
                    {
                        ITableItemRefTechnicColor tmpCol = tableYc.TableTechnicColor.FirstOrDefault(technicColor => technicColor.AssignedYarnCarrierKey.Key == tmpYc.Key.Key);
                        ctInfo.ycColorIndexR = tmpCol?.Key ?? tmpYc.Key;
                        ctInfo.ycNameR = $"{tmpYc.Track}{tmpYc.BasePosition}";
                        retVal = true;
                        break;
                    }
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// First finds, for each comb color, a column span in the yarn carrier definition colors of
    /// knit rows in the range. Then it fills those spans in every knit row with the neighbour
    /// carrier's color.
    /// </summary>
    private void SetColorOfYcNearCombThread(int fromRowIndex, int toRowIndex)
    {
        PhxSpan<int> spanL = PhxSpan<int>.Empty;
        PhxSpan<int> spanR = PhxSpan<int>.Empty;
        // Suche zuerst die Farbspanne im Muster

        // 1. Farbindex vom Kamm bzw. GarnTrager finden, dann die Start- und Endspalte feststellen
        foreach (IRowData row in State.Rows.Where(entry =>
                     entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex))
        {
            // Non-knit rows are skipped in both passes. A later row holding the color replaces the
            // span found in an earlier row, so the last such row decides.
            if (row.IsKnitRow == false)
                continue;

            IList<RowRange<Key16>> ranges =
                row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetRanges().ToList();
            if (ctInfo.combThreadColorIndexL.Key != 0)
            {
                foreach (var range in ranges.Where(entry => entry.Value.Key == ctInfo.combThreadColorIndexL.Key))
                {
                    spanL = range.Span;
                    break;
                }
            }
            if (ctInfo.combThreadColorIndexR.Key != 0)
            {
                foreach (var range in ranges.Where(entry => entry.Value.Key == ctInfo.combThreadColorIndexR.Key))
                {
                    spanR = range.Span;
                    break;
                }
            }
        }
        // 2. in allen Zeilen diese Bereiche mit den TextilGarnfarben ändern bzw. nur leere Felder füllen
        foreach (IRowData row in State.Rows.Where(entry => entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex))
        {
            if (row.IsKnitRow == false)
                continue;
            INeedleDataNeedleAction needleAction = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataColorIndexRw colorL = row .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            INeedleDataColorIndexRw colorR = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            INeedleDataYcDefinitionColorKeyFrontRw ychColorL = row .GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            INeedleDataYcDefinitionColorKeyRearRw ychColorR = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

            bool areTextileColors = false;
            // Checks the front colors of the span. A single yarn-type color of any of the listed
            // kinds leaves the row's span unchanged.
            for (int col = spanL.Start; col < spanL.Start + spanL.Count; col++)
            {
                TableColorTypes tct = new Key16 { Key = colorL[col].GetColorKeyMainNumber() }.GetTableColorType();
                if (tct == TableColorTypes.YarnColor ||
                    tct == TableColorTypes.YarnCarrierColor ||
                    tct == TableColorTypes.TechnicColor ||
                    tct == TableColorTypes.PlatingColor ||
                    tct == TableColorTypes.MultiSystemColor ||
                    tct == TableColorTypes.MagazinColor ||
                    tct == TableColorTypes.PlatingYcColor ||
                    tct == TableColorTypes.MultiSystemYcColor)
                {
                    areTextileColors = true;
                    break;
                }
            }
            if (!areTextileColors)
            {
                // Only needles with a non-zero front action get the carrier color, and it is
                // written to front and rear colors and to both definition keys. All four arrays
                // are then set back on the row.
                for (int col = spanL.Start; col < spanL.Start + spanL.Count; col++)
                {
                    if (needleAction[col] != 0)
                    {
                        colorL[col] = ctInfo.ycColorIndexL;
                        colorR[col] = ctInfo.ycColorIndexL;
                        ychColorL[col] = ctInfo.ycColorIndexL;
                        ychColorR[col] = ctInfo.ycColorIndexL;
                    }
                }
                row.Set(NeedleDataKind.ColorIndexFront, colorL);
                row.Set(NeedleDataKind.ColorIndexRear, colorR);
                row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ychColorL);
                row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ychColorR);
            }

            // The right span goes through the same check and fill with ycColorIndexR, and the test
            // reads colorL.
            areTextileColors = false;
            for (int col = spanR.Start; col < spanR.Start + spanR.Count; col++)
            {
                TableColorTypes tct = new Key16 { Key = colorL[col].GetColorKeyMainNumber() }.GetTableColorType();
                if (tct== TableColorTypes.YarnColor ||
                    tct == TableColorTypes.YarnCarrierColor ||
                    tct == TableColorTypes.TechnicColor ||
                    tct == TableColorTypes.PlatingColor ||
                    tct == TableColorTypes.MultiSystemColor ||
                    tct == TableColorTypes.MagazinColor ||
                    tct == TableColorTypes.PlatingYcColor ||
                    tct == TableColorTypes.MultiSystemYcColor)
                {
                    areTextileColors = true;
                    break;
                }
            }
            if (!areTextileColors)
            {
                for (int col = spanR.Start; col < spanR.Start + spanR.Count; col++)
                {
                    if (needleAction[col] != 0)
                    {
                        colorL[col] = ctInfo.ycColorIndexR;
                        colorR[col] = ctInfo.ycColorIndexR;
                        ychColorL[col] = ctInfo.ycColorIndexR;
                        ychColorR[col] = ctInfo.ycColorIndexR;
                    }
                }
                row.Set(NeedleDataKind.ColorIndexFront, colorL);
                row.Set(NeedleDataKind.ColorIndexRear, colorR);
                row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ychColorL);
                row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ychColorR);
            }
        }
    }

    /// <summary>
    /// Im Rapport von CastOff im Feinkamm ist eine Farbe Rot und Blau verwendet worden
    /// Hang daran Fabric darf nicht auf Rot oder Blau stehen
    /// </summary>
    private void IsKeWithYcNearCombThread(ref bool isYcNearCombThreadL, ref bool isYcNearCombThreadR)
    {
        // 1. Farbindex vom Kamm bzw. GarnTrager finden, dann die Start- und Endspalte feststellen
        PhxSpan<int> spanKeL = new();
        // Finds the column span of each comb color in the element's front colors, with the last
        // knit row containing it deciding. Then it scans the knit rows for knitting colors inside
        // those spans.
        PhxSpan<int> spanKeR = new();
        foreach (IRowData row in ke.StateData.Rows.Where(entry => entry.IsKnitRow))
        {
            IList<RowRange<Key16>> ranges =
                row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetRanges().ToList();
            if (ctInfo.combThreadColorIndexL.Key != 0)
            {
                foreach (var range in ranges.Where(entry => entry.Value.Key == ctInfo.combThreadColorIndexL.Key))
                {
                    spanKeL = range.Span;
                    break;
                }
            }
            if (ctInfo.combThreadColorIndexR.Key != 0)
            {
                foreach (var range in ranges.Where(entry => entry.Value.Key == ctInfo.combThreadColorIndexR.Key))
                {
                    spanKeR = range.Span;
                    break;
                }
            }
        }
        bool areTextileColorsL = false;
        bool areTextileColorsR = false;
        // 2. CastOff-Bereiche untersuchen, ob die Textilfarben im Muster sind
        foreach (IRowData row in ke.StateData.Rows.Where(entry => entry.IsKnitRow))
        {
            // areTextileColorsL/R are not reset per row. A flag is raised only by a row met before
            // the first row holding a knitting color in that span, and a span with Count 0 leaves
            // its flag untouched.
            INeedleDataColorIndexRw color = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            if (spanKeL.Count > 0)
            {
                for (int col = spanKeL.Start; col <= spanKeL.Start + spanKeL.Count; col++)
                {
                    if (new Key16 { Key = color[col].GetColorKeyMainNumber() }.IsKnittingColor())
                    {
                        areTextileColorsL = true;
                        break;
                    }
                }
                if (!areTextileColorsL)
                {
                    isYcNearCombThreadL = true;
                }
            }
            if (spanKeR.Count > 0)
            {
                for (int col = spanKeR.Start; col <= spanKeR.Start + spanKeR.Count; col++)
                {
                    if (new Key16 { Key = color[col].GetColorKeyMainNumber() }.IsKnittingColor())
                    {
                        areTextileColorsR = true;
                        break;
                    }
                }
                if (!areTextileColorsR)
                {
                    isYcNearCombThreadR = true;
                }
            }
        }
    }

    /// <summary>
    /// Five base positions count as left: L, Left, LL, LLL and LLLL. Every other value counts as
    /// right.
    /// </summary>
    private bool IsYcLeft(ITableItemRefYc item)
    {
        return item.BasePosition == BasePosition.L || item.BasePosition == BasePosition.Left || item.BasePosition == BasePosition.LL || item.BasePosition == BasePosition.LLL || item.BasePosition == BasePosition.LLLL;
    }

    /// <summary>
    /// Scans the element's knit rows for technic colors in the front color index. A color in a
    /// RightToLeft row becomes the left comb color and one in a LeftToRight row the right comb
    /// color.
    /// </summary>
    private void GetCombThreadColorFromKe()
    {
        // Each color key is taken once. Within a row, though, a new technic color overwrites the
        // field for that direction, so the last new one wins.
        HashSet<ushort> colCheckedList = new();
        foreach (IRowData row in ke.StateData.Rows.Where(entry => entry.IsKnitRow))
        {
            List<Key16> colList = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).Occurrences
                .Where(color => color.Key != 0).ToList();
            if (colList.Count == 0)
                continue;
            CarriageDirection? carriageDirectionOfKe = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
            foreach (Key16 keyCol in colList)
            {
                if (keyCol.GetTableColorType() != TableColorTypes.TechnicColor)
                {
                    continue;
                }

                if (colCheckedList.Contains(keyCol.Key))
                {
                    continue;
                }

                if (carriageDirectionOfKe == CarriageDirection.RightToLeft)
                {
                    ctInfo.combThreadColorIndexL = keyCol;
                }

                if (carriageDirectionOfKe == CarriageDirection.LeftToRight)
                {
                    ctInfo.combThreadColorIndexR = keyCol;
                }

                colCheckedList.Add(keyCol.Key);
            }

            // Stops after the first row where both sides are set. If the element lacks one
            // direction, that side stays empty and is skipped by the color helpers.
            if (ctInfo.combThreadColorIndexL.Key != Key16.Empty.Key &&
                ctInfo.combThreadColorIndexR.Key != Key16.Empty.Key)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Rapport bzw. Kammwert muss gespeichert werden!
    /// </summary>
    private IEnumerable<SearchAndRepeatRowInfo> GetSearchAndRepeatRowRanges()
    {
        // Splits the needle span of the tile's SearchAndRepeat row into runs where three things
        // stay constant: the color and symbol of the first SearchFirstLoop or FabricFetch row, and
        // the command symbol of the SearchAndRepeat row. Each run gives its start, length and
        // command, and whether it lies outside the shape.
        List<SearchAndRepeatRowInfo> searchRepeatList = new();
        RowRangeInfo row = insertRowList.FirstOrDefault(entry => entry.symbol == SymbolId.SearchAndRepeat);
        // Without a SearchAndRepeat row the list stays empty, so GetColumnRangesFromKe produces no
        // column inserts.
        if (row == null)
        {
            return searchRepeatList;
        }
        PhxSpan<int> spanNeedles = new() { Start = row.fromNeedle, Count = row.toNeedle - row.fromNeedle + 1,};
        IRowData srcRowData = ke.StateData.GetRowByIndex(
            actKeTile.RowList.First(entry => entry.SymbolId == SymbolId.SearchFirstLoop || entry.SymbolId == SymbolId.FabricFetch)
                .RowIndex);
        IRowData dstRowData =
            ke.StateData.GetRowByIndex(actKeTile.RowList.First(entry => entry.SymbolId == SymbolId.SearchAndRepeat).RowIndex);

        IList<SearchRowRange> searchRowRanges = actKeTile.SearchRowRanges;

        srcRowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront)
            .TryGetInternalBuffer(out Key16[] colIndex);
        srcRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
            .TryGetInternalBuffer(out SymbolId[] symCode);
        dstRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
            .TryGetInternalBuffer(out SymbolId[] cmd);

        int pos = spanNeedles.Start;
        SymbolId cmdId = cmd[pos];

        SymbolId symId = symCode[pos];
        Key16 colId = colIndex[pos];
        // i runs to one past toNeedle, so a change at that column closes the last run. Example:
        // commands 0,0,0,R,R,R,R over needles 5 to 11 yield runs (5,3) and (8,4).
        for (int i = spanNeedles.Start + 1; i <= spanNeedles.Start + spanNeedles.Count; i++)
        {
            if (colIndex[i].Key != colId.Key || cmd[i] != cmdId || symCode[i] != symId)
            {
                SearchAndRepeatRowInfo entry = new()
                {
                    fromPosKe = pos, length = i - pos, symbol = cmd[i - 1], isOutside = symCode[i - 1] == SymbolId.OutsideShape,
                };

                // The run is tagged with the index of the first search row range whose span, end
                // included, contains the column where it ended.
                if (searchRowRanges != null)
                {
                    for (int j = 0; j < searchRowRanges.Count; j++)
                    {
                        if (i >= searchRowRanges.ElementAt(j).Span.Start &&
                            i <= searchRowRanges.ElementAt(j).Span.Start + searchRowRanges.ElementAt(j).Span.Count)
                        {
                            entry.searchRangeIndex = j;
                            break;
                        }
                    }
                }

                searchRepeatList.Add(entry);
                // A Link command after a run ends the scan, so columns beyond it produce no runs.
                if (cmd[i] == SymbolId.Link)
                {
                    break;
                }

                pos = i;
                colId = colIndex[i];
                cmdId = cmd[i];
                symId = symCode[i];
            }
        }

        // Für die Textilien mit Umschlag- und Schlagkämmen müssen immer die 6 Kanten vorhanden sein
        if (shapeRangeListState.First().isOutside == false)
        {
            // When the first shape range is inside, leading outside runs are dropped and every
            // remaining index is lowered by one. Example: indices 0,1,2 for outside, inside,
            // outside become inside 0 and outside 1.
            for (int i = 0; i < searchRepeatList.Count; )
            {
                if (searchRepeatList[i].isOutside)
                {
                    searchRepeatList.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
            foreach (SearchAndRepeatRowInfo srep in searchRepeatList)
            {
                srep.searchRangeIndex--;
            }
        }
        // When the last shape range is inside, trailing outside runs are dropped and the indices
        // are left as they are.
        if (shapeRangeListState.Last().isOutside == false)
        {
            for (int i = searchRepeatList.Count - 1; i >= 0; i--)
            {
                if (searchRepeatList[i].isOutside)
                {
                    searchRepeatList.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
        }
        // Nun die Shapes noch mit Indzies versehen normale Lücken bleiben die, die von außen zuerst bearbeitet werden
        int index = 0;
        // Walks runs and shape ranges forward together. Each stretch of shape ranges with the same
        // inside or outside flag takes the searchRangeIndex of the first run that matches that
        // flag, and a run that does not match the current range is skipped.
        foreach (SearchAndRepeatRowInfo srep in searchRepeatList)
        {
            for (int i = index; i < shapeRangeListState.Count; i++)
            {
                if (srep.isOutside != shapeRangeListState[i].isOutside)
                {
                    break;
                }

                shapeRangeListState[i].searchRangeIndex = srep.searchRangeIndex;
                index++;
            }
        }
        return searchRepeatList;
    }

    /// <summary>
    /// Adds the InsertInfo entries that lay run srInfo into shapeSpan. Symbol 0 is a fixed piece
    /// placed once, and the four repeat symbols tile the span from different anchors.
    /// </summary>
    private void ComputeInsertInfoForRange(SearchAndRepeatRowInfo srInfo, PhxSpan<int> shapeSpan, bool toLeft, List<InsertInfo> insertRangeList)
    {
        InsertInfo newInsertInfo;
        // A fixed piece goes to the span start, or to its end when toLeft is false. Example: span
        // (10,20) with length 3 gives toPosPattern 27.
        if (srInfo.symbol == 0)
        {
            if (toLeft)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = srInfo.length, countInsert = 1, toPosPattern = shapeSpan.Start };
                insertRangeList.Add(newInsertInfo);
            }
            else
            {
                newInsertInfo = new InsertInfo
                {
                    fromPosKe = srInfo.fromPosKe,
                    length = srInfo.length,
                    countInsert = 1,
                    toPosPattern = shapeSpan.Start + shapeSpan.Count - srInfo.length,
                };
                insertRangeList.Add(newInsertInfo);
            }
            return;
        }

        int nrOfRepeats;
        // Full repeats from the span start, then the first columns of the repeat for the rest.
        // Example: count 10 and length 4 give 2 repeats at Start and 2 columns at Start+8.
        if (srInfo.symbol == SymbolId.RepeatFillingLeft)
        {
            nrOfRepeats = shapeSpan.Count / srInfo.length;
            int remain = shapeSpan.Count % srInfo.length; // Rapport = x * mult +  y
            if (nrOfRepeats > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = srInfo.length, countInsert = nrOfRepeats, toPosPattern = shapeSpan.Start };
                insertRangeList.Add(newInsertInfo);
            }
            if (remain > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = remain, countInsert = 1, toPosPattern = shapeSpan.Start + nrOfRepeats * srInfo.length };
                insertRangeList.Add(newInsertInfo);
            }
        }
        else if (srInfo.symbol == SymbolId.RepeatFillingRight)
        {
            int toPosPat = shapeSpan.Start;
            int count = shapeSpan.Count;
            // Aligns the repeat to absolute needle multiples of its length. Example: Start 10 and
            // length 4 give (3*4-10)%4 = 2, so the last 2 repeat columns fill 10-11 and full
            // repeats start at 12. Start 12 gives 0.
            int remainLeft = (((toPosPat / srInfo.length) + 1) * srInfo.length - shapeSpan.Start) % srInfo.length;
            remainLeft = Math.Min(remainLeft, shapeSpan.Count);
            if (remainLeft > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe + srInfo.length - remainLeft, length = remainLeft, countInsert = 1, toPosPattern = toPosPat };
                insertRangeList.Add(newInsertInfo);
                toPosPat += remainLeft;
                count -= remainLeft;
            }

            nrOfRepeats = count / srInfo.length;
            int remain = count % srInfo.length;
            if (nrOfRepeats > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = srInfo.length, countInsert = nrOfRepeats, toPosPattern = toPosPat };
                insertRangeList.Add(newInsertInfo);
            }
            if (remain > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = remain, countInsert = 1, toPosPattern = toPosPat + nrOfRepeats * srInfo.length };
                insertRangeList.Add(newInsertInfo);
            }
        }
        else if (srInfo.symbol == SymbolId.RepeatFillingRightReverse)
        {
            // Right-aligns the repeat to the span end. Example: count 10 and length 4 put the last
            // 2 repeat columns at Start and 2 full repeats at Start+2.
            nrOfRepeats = shapeSpan.Count / srInfo.length;
            int remain = shapeSpan.Count % srInfo.length; // Rapport = x * mult +  y
            if (remain > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe + srInfo.length - remain, length = remain, countInsert = 1, toPosPattern = shapeSpan.Start };
                insertRangeList.Add(newInsertInfo);
            }
            if (nrOfRepeats > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = srInfo.length, countInsert = nrOfRepeats, toPosPattern = shapeSpan.Start + remain };
                insertRangeList.Add(newInsertInfo);
            }
        }
        else if (srInfo.symbol == SymbolId.RepeatFillingLeftReverse)
        {
            int toPosPat = shapeSpan.Start;
            int count = shapeSpan.Count;
            // Aligns to the right end of the needle bed. Example: 100 needles, Start 10 and length
            // 4 give 90%4 = 2 leading columns, 4 repeats from 12, and 2 columns at 28.
            int remainRight = (State.NrOfNeedles - toPosPat) % srInfo.length;
            if (remainRight > 0)
            {
                newInsertInfo = new InsertInfo
                {
                    fromPosKe = srInfo.fromPosKe + srInfo.length - remainRight,
                    length = remainRight,
                    countInsert = 1,
                    toPosPattern = shapeSpan.Start
                };
                insertRangeList.Add(newInsertInfo);
                toPosPat += remainRight;
                count -= remainRight;
            }
            nrOfRepeats = count / srInfo.length;
            int remain = count % srInfo.length;
            if (nrOfRepeats > 0)
            {
                newInsertInfo = new InsertInfo {fromPosKe = srInfo.fromPosKe, length = srInfo.length, countInsert = nrOfRepeats, toPosPattern = toPosPat };
                insertRangeList.Add(newInsertInfo);
            }
            if (remain > 0)
            {
                newInsertInfo = new InsertInfo { fromPosKe = srInfo.fromPosKe, length = remain, countInsert = 1, toPosPattern = toPosPat + nrOfRepeats * srInfo.length };
                insertRangeList.Add(newInsertInfo);
            }
        }
    }

    /// <summary>
    /// Only front and rear colors and needle actions are copied per column by InsertTo.
    /// </summary>
    private NeedleDataKind GetMaskForNeedleData()
    {
        return NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear
               | NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear;
    }

    /// <summary>
    /// Every ControlDataKind value is passed, so control rows are copied in full.
    /// </summary>
    private ControlDataKind[] GetMaskForControlData()
    {
        return (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
    }

    /// <summary>
    /// lokale Farben verwenden um bestimmte Kammtypen auszublenden
    /// </summary>
    private bool IsHiddenCombThread()
    {
        // Puts fixed comb color keys into ctInfo and asks GetColorOfYcNearCombThread whether a
        // neighbour carrier exists. A true result selects the alternative constants in
        // GetGuidOfCombThread. The carrier data found here stays in ctInfo.
        if (State.MultiFabricPieceCount > 1)
        {
            if (MachineData.Attrib.Tandem.IsAvailable && MachineData.Attrib.Tandem.IsEnabled)
            {
                // Tandem mit oder ohne MagazinerFitting
                ctInfo.combThreadColorIndexL = new Key16 { Key = 208 };
                ctInfo.combThreadColorIndexR = new Key16 { Key = 211 };
                if (GetColorOfYcNearCombThread())
                {
                    return true;
                }
            }
            else
            {
                // 2 farbige Fitting ohne jeden YaYc
                ctInfo.combThreadColorIndexL = new Key16 { Key = 208 }; // Farbe 1221
                ctInfo.combThreadColorIndexR = new Key16 { Key = 0 }; // Farbe 1222
                if (GetColorOfYcNearCombThread())
                {
                    return true;
                }
            }
        }
        else
        {
            ctInfo.combThreadColorIndexL = new Key16 { Key = 208 }; // Farbe 1221
            ctInfo.combThreadColorIndexR = new Key16 { Key = 0 }; // Farbe 1222
            if (GetColorOfYcNearCombThread())
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// ggf. Kamm reduzieren wegen Überlauf innerhalb bzw. außerhalb des Fittings
    /// </summary>
    private bool EvaluateWidthReducedHook(out bool isReducedCombHook)
    {
        // Leaves every hook at 0 and returns true without a reduced hook for transitions, for comb
        // types other than the two special ones, when CanReducedCombHooks is false, when the
        // shared lookup fails, or when combRepeat is 0.
        isReducedCombHook = false;
        if (Configuration.CombUsage == CombUsage.KnittingPieceTransition)
        {
            return true;
        }

        if (MachineData.Attrib.Comb.TypeId != CombType.CombSpecialClass &&
            MachineData.Attrib.Comb.TypeId != CombType.CombForBeltTakeDown)
        {
            return true;
        }

        if (Configuration.CanReducedCombHooks == false)
        {
            // Nadeln fehlen am Rand über mehrere Reihen im geschlossenem Fitting => Muster generieren bis zur Reihe wo dieses Problem auftritt und Fehlermeldung
            return true;
        }

        int combRepeat = 0;
        int widthReducedHook = 0;
        if (sharedMethods.GetCombRepeatWidthReducedHook(MachineData.Attrib.Gauges.GaugeId,
                MachineData.Attrib.NeedleBed.Width, ref combRepeat, ref widthReducedHook) == false)
        {
            return true;
        }

        if (combRepeat == 0)
        {
            return true;
        }
        Dictionary<byte, int> combThreadReduce = new Dictionary<byte, int>();
        // berechne jetzt die Nadelverschiebung
        foreach (ShapeRangeInfoExt shapeRange in shapeRangeListState)
        {
            if (shapeRange.isOutside == false)
            {
                // The hook is measured from the right end of the inside span.
                int width = shapeRange.span.Count;
                int posStart = shapeRange.span.Start + width;
                // A repeat of 2 with an odd width always gives 1. Otherwise a width divisible by
                // the repeat gives 2, and any other width gives (width/repeat + 1)*repeat + 2 -
                // width. Example with repeat 4: width 12 gives 2, width 9 gives 5, width 11 gives
                // 3.
                if (combRepeat == 2 && width%2 == 1)
                {
                    shapeRange.widthReducedCombHook = 1;
                }
                else
                {
                    if (width % combRepeat == 0)
                    {
                        shapeRange.widthReducedCombHook = 2;
                    }
                    else
                    {
                        int val = width / combRepeat;
                        shapeRange.widthReducedCombHook = (val + 1) * combRepeat + 2 - width;
                    }
                    // A result equal to the repeat counts as the standard comb and becomes 0.
                    // Example: repeat 4 and width 10 give 4, which becomes 0.
                    if (shapeRange.widthReducedCombHook == combRepeat)
                    {
                        // Standardkamm
                        shapeRange.widthReducedCombHook = 0;
                    }
                    // Limits the hook to the needles left on the bed. Example: 100 needles and
                    // span (80,18) turn a hook of 5 into 2.
                    if (posStart + shapeRange.widthReducedCombHook >= State.NrOfNeedles)
                    {
                        shapeRange.widthReducedCombHook = State.NrOfNeedles - posStart;
                    }
                }
                // Keys are multiPieceNumber values, and Dictionary.Add throws when two inside
                // ranges share one.
                combThreadReduce.Add(shapeRange.multiPieceNumber, shapeRange.widthReducedCombHook);
            }
        }
        // Stored in the state metadata even when every value is 0.
        State.MetaData.SetCustomMetaData("ReducedCombHookByFabricPieces", new CustomMetaDataItem { Value = combThreadReduce });

        IEnumerable<ShapeRangeInfoExt> isWidthReducedHook = shapeRangeListState.Where(shapeRange => shapeRange.widthReducedCombHook > 0).ToList();
        if (isWidthReducedHook.Any() == false)
        {
            return true;
        }
        isReducedCombHook = true;

        foreach (var shapeRange in isWidthReducedHook)
        {
            // Any range whose span plus hook reaches the last needle is rejected. Example: span
            // (80,18) with hook 2 reaches 100 of 100, so a message is added and false is returned.
            if (shapeRange.span.Start + shapeRange.span.Count + shapeRange.widthReducedCombHook >=
                State.NrOfNeedles)
            {
                // Points the message at the last needle of the span in row 0 and links it through
                // a search by row id.
                uint col = State.GetColumnByIndex(shapeRange.span.Start + shapeRange.span.Count - 1).ColumnId;
                uint row = State.GetRowByIndex(0).RowId;
                string url = searchSyntaxGenerator.SearchRowById(row);
                AddMessage(new CTH_PositionToCombHookNotPossibleMessage(State, url, new Position<uint>(col, row)));
                return false;
            }
        }
        (GetKnittingElementResult result, string eleName, keCastOff) = GetKnittingElement(
            new UnionKeKeyOrId(Guid.Parse("FD06447E-AAF7-4f15-8C6F-0F79E7F17146")));
        // Same result handling as in Start, except that each failure returns false instead of
        // leaving Start directly.
        switch (result)
        {
            case GetKnittingElementResult.NotFound:
                AddMessage(new CTH_KeNotInDbMessage(null));
                return false;
            case GetKnittingElementResult.RegionNotFound:
                AddMessage(new CTH_KeRegionNotFoundMessage(keCastOff == null ? "" : keCastOff.MetaData.Name, null));
                return false;
            case GetKnittingElementResult.KeCheckFailed:
                AddMessage(new CTH_KeCheckFailedMessage(keCastOff == null ? "" : keCastOff.MetaData.Name, null));
                return false;
            case GetKnittingElementResult.WrongFabricType:
                AddMessage(new CTH_KeWrongFabricTypeMessage(keCastOff == null ? "" : keCastOff.MetaData.Name, null));
                return false;
            case GetKnittingElementResult.LocalizeFailed:
                AddMessage(new CTH_KeLocalizeFailedMessage(keCastOff == null ? "" : keCastOff.MetaData.Name, null));
                return false;
            case GetKnittingElementResult.Success:
            case GetKnittingElementResult.SuccessAndLocalized:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return true;
    }

    /// <summary>
    /// Rapport bzw. Kammwert
    /// </summary>
    private class RowRangeInfo
    {
        /// <summary>
        /// Row index inside the element's StateData. The insert loop uses it as the source row.
        /// </summary>
        public int rowIndex;

        /// <summary>
        /// fromNeedle and toNeedle come from the tile and are the same for every entry.
        /// </summary>
        public int fromNeedle;

        public int toNeedle;

        public SymbolId symbol;
    }

    /// <summary>
    /// One copy instruction: length element columns starting at fromPosKe, written countInsert
    /// times side by side from pattern column toPosPattern.
    /// </summary>
    private class InsertInfo
    {
        public int fromPosKe;

        public int length;

        public int countInsert;

        public int toPosPattern;
    }

    /// <summary>
    /// von wo bis wo suchen u. dann wiederholen
    /// </summary>
    private class SearchAndRepeatRowInfo
    {
        /// <summary>
        /// Start column of the run in the element and its width in needles.
        /// </summary>
        public int fromPosKe;

        public int length;

        /// <summary>
        /// Command of the run's last column. 0 marks a fixed piece, and the repeat symbols select a
        /// filling mode in ComputeInsertInfoForRange.
        /// </summary>
        public SymbolId symbol;

        /// <summary>
        /// True when the source row marks the run's last column as OutsideShape.
        /// </summary>
        public bool isOutside;

        /// <summary>
        /// Index of the search row range the run belongs to. It is shifted down by one when leading
        /// outside runs are dropped.
        /// </summary>
        public int searchRangeIndex;
    }

    /// <summary>
    /// Comb colors found in the element, or probe keys set by IsHiddenCombThread, together with the
    /// colors and names of the neighbouring carriers used by the color steps.
    /// </summary>
    private class CombThreadInfo
    {
        /// <summary>
        /// links im Muster
        /// </summary>
        public Key16 combThreadColorIndexL;
        /// <summary>
        /// rechts im Muster
        /// </summary>
        public Key16 combThreadColorIndexR;
        /// <summary>
        /// links des Kamms
        /// </summary>
        public Key16 ycColorIndexL;
        /// <summary>
        /// rechts des Kamms
        /// </summary>
        public Key16 ycColorIndexR;
        /// <summary>
        /// links des Kamms
        /// </summary>
        public string ycNameL;
        /// <summary>
        /// rechts des Kamms
        /// </summary>
        public string ycNameR;
    }

    /// <summary>
    /// One shape range of row 0. An inside entry covers a whole fabric piece from its first to its
    /// last range.
    /// </summary>
    private class ShapeRangeInfoExt
    {
        public bool isOutside;
        public int searchRangeIndex;
        public PhxSpan<int> span;
        public byte multiPieceNumber;
        /// <summary>
        /// Extra needles past the right end of an inside span. Set by EvaluateWidthReducedHook, it
        /// widens that span and shifts the next outside span in GetColumnRangesFromKe.
        /// </summary>
        public int widthReducedCombHook;
    }
}
