/*
 * Corrects automatic widening form symbols in a knitting pattern. For each widening found in the
 * shape-border data, it walks toward lower row indices and shifts needle data and form symbols
 * until a rule from a fixed table of 30 rules accepts the border situation. Start gathers
 * shape-border module info for a row range, InitData builds the BorderHelper and the rule table,
 * and GetWidenigInfos turns the symbols into WideningInfo records and pairs those of opposite
 * layers at one border point. ProcessWidenigInfos then applies the rules, changing rows in place
 * through CorrectShapeBorder and SetFormSymbols and collecting AKZ messages where no correction is
 * possible. The stages must run in this order, because each reads fields the previous one fills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic;

/// <summary>
///  Korrektur automatische Zuwachsformen im Rüttelgestrick
/// </summary>
public class ProcessUnitKwAutomaticWideningCorrection : ProcessUnitExpandedBase, IProcessUnitKwAutomaticWideningCorrection
{
    /// <summary>  Art der Zunahme  </summary> 
    private enum WideningType
    {
        /// <summary>No corrections are necessary.</summary>
        WideningNoCorrection = 0,

        /// <summary>  Standardzunahme  </summary>
        WideningStandard = 1,

        /// <summary>  Standardzunahme Offene Kante </summary>
        WideningStandardOpenEdge = 2, 

        /// <summary>  Splitzunahme</summary>
        WideningSplit = 3,

        /// <summary>  Pfropf-Zunahme </summary>
        WideningPlug = 4,
    }

    /// <summary>  Datenfelder zuwachsen  </summary>
    private readonly NeedleDataKind[] needleData = new NeedleDataKind[] { NeedleDataKind.KeTransferWidening, NeedleDataKind.FormFlagsWidening };

    /// <summary>  Datenfelder Flags  </summary>
    private readonly NeedleDataKind[] needleDataFlags = new NeedleDataKind[] { NeedleDataKind.FormFlagsWidening };

    /// <summary>  Datenfelder zuwachsen Rückseite </summary>
    private readonly NeedleDataKind[] needleDataDel = new NeedleDataKind[] { NeedleDataKind.KeTransferWidening, NeedleDataKind.KeNeedlebedMarkingWidening, NeedleDataKind.FormFlagsKnitting, NeedleDataKind.FormFlagsWidening, NeedleDataKind.FormFlagsMarking, NeedleDataKind.FormFlagsNeedlebed, NeedleDataKind.FormFlagsMachine, NeedleDataKind.KeMachineWidening, NeedleDataKind.KeMachineMarking, NeedleDataKind.KeNeedlebedWidening, NeedleDataKind.RapportBorderAutomaticWidening, NeedleDataKind.KeMachineSymbolCalculation, NeedleDataKind.KeNeedlebedSymbolCalculation };

    // Sammelt Infos als Punkte innerhalb eines Corrections-Prozesses. => erst alle Bereiche einsammeln, danach setzen.
    private List<List<List<WideningInfo>>> listWidenigInfos;

    /// <summary>Erzeugt die Suchabfragen für die Fehlermeldungen.</summary>
    readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

    /// <summary>  Hilfklasse für allgemeine Bordure-Abfragen  </summary>
    private BorderHelper borderHelper;

    /// <summary>Fehlermeldungsliste für die AKZ.</summary>
    private List<EvidenceMessage> AkzMessageList = new List<EvidenceMessage>();

    /// <summary>  Liste der Änderungsregeln wird initial gefüllt und ist Konstant.</summary>
    private KwAutomaticWideningRule[] wideningRules = null!;

    /// <summary>
    /// Created anew on each Start call for the requested row range; GetFormModuleInfos ends the run
    /// if the factory yields null.
    /// </summary>
    private IShapeBorder shapeBorder;
    /// <summary>
    /// Nested per row entry, then per symbol group, then the IFormSymbols of that group; nulls at
    /// the outer two levels are tolerated and handled in GetWidenigInfos.
    /// </summary>
    private IList<IList<IList<IFormSymbols>>> symbolsList;
    public IStateDataBase StateDataBase { get; set; }

    /// <summary>
    /// Reports the name of the AKZ message kind, the same kind the correction-not-possible messages
    /// are matched by.
    /// </summary>
    public override string UnitAbbreviation
    {
        get => EvidenceMessageKind.AKZ.ToString();
    }

    public override void Start()
    {
        // Covers every row of the state, from index 0 to the last one.
        Start(0, State.NrOfRows - 1);
    }

    /// <summary>
    /// Runs the whole correction for one row range. Each stage returns early when it has nothing to
    /// do, so AddMessage is only reached when at least one non-null row entry was collected.
    /// </summary>
    public void Start(int fromRowIndex, int toRowIndex)
    {
        Trace.WriteLine("ProcessUnitKwAutomaticWideningCorrection started...");

        // Stops when the factory yields no shape border or it reports no module rows.
        if (!GetFormModuleInfos(fromRowIndex, toRowIndex))
            return;
        // Must come before GetWidenigInfos, which asks borderHelper for each info's lower border
        // row.
        InitData();
        // Stops when every row entry of symbolsList was null.
        if (!GetWidenigInfos())
            return;
        ProcessWidenigInfos();
        // The message list is a field that processing only appends to, and it is handed over in
        // full here.
        AddMessage(AkzMessageList);
    }

    /// <summary>
    /// Returns a fresh BorderHelper for the given state, separate from the borderHelper field that
    /// InitData sets.
    /// </summary>
    public IBorderHelper GetIBorderHelper(IStateDataBase state)
    {
        return new BorderHelper(state);
    }

    private bool GetFormModuleInfos(int fromRowIndex, int toRowIndex)
    {
        // The factory receives the state, the single pattern and both row bounds.
        shapeBorder = DependencyInjectionFactory.GetInstance<IShapeBorder>(this.State, this.SinglePattern, fromRowIndex, toRowIndex);
        if (shapeBorder == null)
            return false;
        // The result is kept in symbolsList for GetWidenigInfos.
        symbolsList = shapeBorder.GetFormModuleInformation(true);
        // An empty result means there is nothing to correct.
        return 0 < symbolsList.Count;
    }

    private bool GetWidenigInfos()
    {
        // Rebuilt on every run, so infos from an earlier Start call do not carry over.
        listWidenigInfos = new List<List<List<WideningInfo>>>();
        // Reverses the outer order, so the last entry of symbolsList becomes index 0; pairing and
        // processing both work in this reversed order.
        var actRows = symbolsList.Reverse().ToArray();
        for (int rowIndex = 0; rowIndex < actRows.Length; rowIndex++)
        {
            // Null row entries are dropped entirely instead of being kept as placeholders.
            if (null != (actRows[rowIndex]))
            {
                // Controls the layer filter below: false until the first group of this row entry
                // has been handled, true for all later groups.
                bool hasNullListBefore = false;
                List<List<WideningInfo>> listWideningInfo = new List<List<WideningInfo>>();
                foreach (var item in actRows[rowIndex])
                {
                    if (null == item)
                    {
                        // A null group still flips the filter and keeps a null slot, so slot
                        // positions stay aligned with the source groups.
                        hasNullListBefore = true;
                        listWideningInfo.Add(null);
                        continue;
                    }
                    // Stays null when no symbol of the group passes the filter, and that null is
                    // then stored as the group's slot.
                    List<WideningInfo> infos = null;
                    foreach (var item1 in item)
                    {
                        var first = item1.ListFormSymbolEntry.FirstOrDefault();
                        // A symbol set without entries yields no info; otherwise its first entry
                        // supplies border position, side, subtype and layer.
                        if (first == null)
                            continue;
                        // The first group keeps only symbols whose first entry is not Layer2, and
                        // every later group keeps only Layer2 symbols. Example: groups [L1 set,
                        // Layer2 set] keep both, while [Layer2 set, L1 set] keep neither.
                        if ((hasNullListBefore == false && KwLayer.Layer2 == first.Layer) || (hasNullListBefore == true && KwLayer.Layer2 != first.Layer))
                            continue;
                        // Row and ActRowData start equal, as do BorderPos and ActBorderPos; only
                        // the Act values move later. CompleteWidth sums all entry widths (entries
                        // of width 1, 2 and 2 give 5) and is the span that CorrectShapeBorder
                        // clears.
                        WideningInfo info = new WideningInfo() { FormSymbols = item1, Row = item1.Row, ActRowData = item1.Row, BorderPos = first.BorderPos, ActBorderPos = first.BorderPos, LowerBorderRow = borderHelper.GetLowerBorder(item1.Row, first.BorderPos, first.Side), CompleteWidth = item1.ListFormSymbolEntry.Sum(a => a.Width), Side = first.Side, Type = first.ModuleSubType, Layer = first.Layer, Nr = item1.FormNr };
                        if (infos == null)
                            infos = new List<WideningInfo>();
                        infos.Add(info);
                    }
                    // Also set after a non-null group, so only the first group of a row entry uses
                    // the non-Layer2 filter.
                    hasNullListBefore = true;
                    listWideningInfo.Add(infos);
                }
                // One entry per non-null row entry, even when all of its slots are null.
                listWidenigInfos.Add(listWideningInfo);
            }
        }
        // Pairing must happen before processing, because ProcessWidenigInfos decides its layer
        // handling by whether InfoOther is set.
        CheckCorrespondingWideningInfos();
        return listWidenigInfos.Any();

    }
    /// <summary>Prüft die Sammelliste auf Einträge, die zusammengehören.</summary>
    private void CheckCorrespondingWideningInfos()
    {
        // für alle Infoelemente einmal auf das entsprechend anstehende Element des anderen Layers prüfen.
        var parentInfos = listWidenigInfos.ToArray();
        // For each unpaired info, scans its own row entry and all later ones for the first
        // unpaired info on the other layer at the same border position and side, and links the
        // two. Example: an L1 info and a Layer2 info, both at border position 40 on the right
        // side, become partners. Earlier row entries are not searched, but earlier groups of the
        // same entry are.
        for (int parentPos = 0; parentPos < parentInfos.Length; parentPos++)
        {
            // GetWidenigInfos adds only non-null row entries, so this check just guards.
            if (null == parentInfos[parentPos])
                continue;

            List<List<WideningInfo>> firstWidenigInfo = parentInfos[parentPos];
            for (int firstPos = 0; firstPos < firstWidenigInfo.Count; firstPos++)
            {
                List<WideningInfo> widenigInfoList = firstWidenigInfo.ElementAt(firstPos);
                // Null slots stand for groups that produced no info.
                if (null == widenigInfoList)
                    continue;

                foreach (WideningInfo info in widenigInfoList)
                {
                    // Already linked from an earlier search; links are set on both sides, so there
                    // is nothing left to do.
                    if (null != info.InfoOther)
                        continue;
                    // bDone ends the search after a link. bCanceled ends it without one, which
                    // leaves the info unpaired so that it is later processed with layer checks.
                    bool bDone = false;
                    bool bCanceled = false;
                    // Starts at the current row entry, so candidates in this entry and in every
                    // later one are considered.
                    for (int childIndex = parentPos; childIndex < parentInfos.Length; childIndex++)
                    {
                        if (null == parentInfos[childIndex])
                            continue;

                        List<List<WideningInfo>> secondWidenigInfo = parentInfos[childIndex];
                        for (int secondPos = 0; secondPos < secondWidenigInfo.Count; secondPos++)
                        {
                            // Skips only the info's own group; other groups of the same row entry
                            // are candidates.
                            if (parentPos == childIndex && firstPos == secondPos)
                                continue;
                            List<WideningInfo> widenigInfoOtherList = secondWidenigInfo.ElementAt(secondPos);
                            if (null == widenigInfoOtherList)
                                continue;

                            foreach (WideningInfo infoOther in widenigInfoOtherList)
                            {
                                // A candidate already linked elsewhere is not taken again, so each
                                // info gets at most one partner.
                                if (null != infoOther.InfoOther)
                                    continue;

                                // The first candidate on the opposite layer with the same border
                                // position and side wins.
                                if (infoOther.BorderPos == info.BorderPos && infoOther.Layer != info.Layer && infoOther.Side == info.Side)
                                {
                                    info.InfoOther = infoOther;
                                    infoOther.InfoOther = info;
                                    bDone = true;
                                    break;
                                }
                                // gleiche Position oder gleiche Nummer im gleichen Layer: nicht eindeutig
                                if ((infoOther.BorderPos == info.BorderPos && infoOther.Layer == info.Layer && infoOther.Side == info.Side) ||
                                    (infoOther.Nr == info.Nr && infoOther.Layer == info.Layer && infoOther.Side == info.Side))
                                {
                                    // Same layer and side, with either the same border position or
                                    // the same form number, makes the match ambiguous, so this
                                    // info's search stops without a partner.
                                    bCanceled = true;
                                    break;
                                }
                            }
                            if (bDone | bCanceled)// stop for safty reasons by conflicting WideningInfos. 
                                break;
                        }
                        if (bDone | bCanceled)// abbrechen, Suche nach korrespondierender WideningInfo wird nicht funktionieren 
                            break;
                    }
                }
            }
        }
    }

    /// <summary>Widening-Korrekturen im Prozeßablauf durchführen.</summary>
    private void ProcessWidenigInfos()
    {
        // Visits every info once in the reversed row order. An info already handled as another's
        // partner is skipped, because both are marked processed together at the end.
        foreach (List<List<WideningInfo>> listFirst in listWidenigInfos)
        {
            if (null == listFirst)
                continue;
            foreach (List<WideningInfo> listSecond in listFirst)
            {
                if (null == listSecond)
                    continue;
                foreach (var info in listSecond)
                {
                    if (null == info)
                        continue;
                    if (true == info.IsProcessed)
                        continue;

                    // Initiale Bestimmungen
                    bool hasConsiderLayer = (null == info.InfoOther);
                    // hasConsiderLayer is true only for unpaired infos. It is passed to
                    // GetBorderInfo and decides in GetPreviousRow whether only rows of the same
                    // layer count. The border is measured at the working row against the lower
                    // border row.
                    BorderInfo actBorder= borderHelper.GetBorderInfo(info.ActRowData, info.LowerBorderRow, info.BorderPos, info.Side, info.Type, hasConsiderLayer);
                    // A private copy filtered by subtype; the RemoveAll further down drops groups
                    // only from this copy, never from wideningRules.
                    List<KwAutomaticWideningRule> ruleListWorking = wideningRules.Where(a => a.type == info.Type).ToList();
                    // Becomes true when a rule resolves the widening; the failure paths leave the
                    // loop with break instead.
                    bool bWideningCorrectionDone = false;
                    // Rückwärtsschleife durch den Bereich vom BorderPoint zur unteren BorderRow.
                    while (false == bWideningCorrectionDone)
                    {
                        // die erste Startregel suchen, die zutrifft; trifft keine zu, dann ist hasRule NULL
                        var hasRule = ruleListWorking.FirstOrDefault(r => r.first && info.RuleCanApplied(r, actBorder));
                        // Only start rules are tried here, and when several apply, their order in
                        // wideningRules decides which one is used.
                        if (null == hasRule)
                        {
                            // With layer awareness this is the next lower row of the same layer at
                            // BorderPos, otherwise simply the previous row.
                            var actRowData = GetPreviousRow(info, hasConsiderLayer);
                            // With no lower row left, the loop ends without a message, and the
                            // info is still marked processed below.
                            if (null == actRowData)
                                break;
                            // Solange die untere Bordurenreihe nicht erreicht ist, Kontur korrigieren und eine Reihe tiefer weitersuchen.
                            if (actRowData.RowIndex > info.LowerBorderRow.RowIndex)
                            {
                                // The current row is corrected by the measured step before moving
                                // down, so every row passed over gets its widening shifted.
                                CorrectShapeBorder(info.ActRowData, info, actBorder.Step);
                                info.ActRowData = actRowData;
                                // Recomputed for the new row; CorrectShapeBorder has already
                                // refreshed borderHelper's arrays for the row it changed.
                                actBorder = borderHelper.GetBorderInfo(info.ActRowData, info.LowerBorderRow, info.BorderPos, info.Side, info.Type, hasConsiderLayer);
                                continue;
                            }

                            // Fehlermeldung: Korrektur nicht möglich
                            (uint?, uint, ControlDataKind?) pinArea = (State.GetColumnByIndex(info.ActBorderPos).ColumnId, info.ActRowData.RowId, null);
                            // Pin and search point use the column id at ActBorderPos and the row
                            // id of the current working row.
                            string searchPoint = searchSyntaxGenerator.SearchPointById(State.GetColumnByIndex(info.ActBorderPos).ColumnId, info.ActRowData.RowId);
                            // All failures share one message with the AKZ short sign and code 100,
                            // and each further failure point is appended to it.
                            var hasAkzMessage = AkzMessageList.FirstOrDefault(i => (int)EvidenceMessageKind.AKZ == (int)i.ShortSign && 100 == i.MessageCode);
                            if (null != hasAkzMessage)
                            {
                                // An identical pin tuple is added only once, and its query is
                                // added together with it.
                                if (false == hasAkzMessage.PinPositions.Contains(pinArea))
                                {
                                    hasAkzMessage.PinPositions.Add(pinArea);
                                    hasAkzMessage.SelectionQueries.Add(searchPoint);
                                }
                            }
                            else
                            {
                                var pinCollection = new List<(uint?, uint, ControlDataKind?)>() { pinArea };
                                var searchCollection = new List<string> { searchPoint };
                                // The first failure creates the message with one pin and one
                                // query.
                                var akzMessage = new AKZ_CorrectionNotPossibleMessage(State, searchCollection, pinCollection);
                                AkzMessageList.Add(akzMessage);
                            }
                            // Even on failure the form symbols are written into the working row,
                            // ignoring the layer, for the info and any partner.
                            SetWideningInfo(info, true);
                            break;
                        }
                        else
                        {
                            // Every group-0 rule in the table is a start rule, so a matching
                            // group-0 rule always ends the correction in the branch below.
                            var ruleOther = ruleListWorking.FirstOrDefault(r => false == r.first && r.groupNr == hasRule.groupNr);
                            // hat keine andere Rule in der GroupNr
                            if (null == ruleOther)
                            {
                                // Nothing is rewritten when the info is still at its original row.
                                if (info.ActRowData != info.Row)
                                    SetWideningInfo(info);

                                bWideningCorrectionDone = true;
                                break;
                            }

                            // definierte max. Zunahme kleiner als der Schritt: Kontur korrigieren
                            if (hasRule.maxStep < actBorder.Step)
                            {
                                // Example: with maxStep 1 and a measured step of 2, the working
                                // row is corrected by 1 and ActBorderPos moves one needle outward.
                                CorrectShapeBorder(info.ActRowData, info, hasRule.maxStep);
                                // Die ActBorderPos um die max. Zunahme verschieben
                                if (AttribSide.LeftSide == info.Side)
                                {
                                    // The left side moves toward lower columns and the right side
                                    // toward higher ones; the partner is given the same
                                    // ActBorderPos.
                                    info.ActBorderPos = info.ActBorderPos - hasRule.maxStep;
                                    if (null != info.InfoOther)
                                        info.InfoOther.ActBorderPos = info.ActBorderPos;
                                }

                                if (AttribSide.RightSide == info.Side)
                                {
                                    info.ActBorderPos = info.ActBorderPos + hasRule.maxStep;
                                    if (null != info.InfoOther)
                                        info.InfoOther.ActBorderPos = info.ActBorderPos;
                                }
                            }

                            // Ab der Mitte zwischen unterer BorderRow und aktueller Reihe abwechselnd nach oben und unten
                            // nach einer Reihe suchen, in der die Folgeregel der Gruppe anwendbar ist.
                            IRowData nextRow = ((IStateDataBase)State).GetPreviousRow(info.ActRowData);
                            // The search for a follow-rule row starts midway between the lower
                            // border row and the row below the working row. Example: lower border
                            // row 10 and nextRow 20 give actRow 15 and prevRow 14; actRow then
                            // climbs through 15 to 18 while prevRow descends through 14 to 10, one
                            // step each in turn.
                            IRowData lastRow = info.LowerBorderRow;
                            IRowData actRow = State.GetRowByIndex(lastRow.RowIndex + (nextRow.RowIndex - lastRow.RowIndex) / 2);
                            IRowData prevRow = ((IStateDataBase)State).GetPreviousRow(actRow);
                            bool hasRuleFound = false;
                            // Ends when a row fits or both directions are used up.
                            while (false == hasRuleFound && (null != actRow || null != prevRow))
                            {
                                if (null != actRow)
                                {
                                    // Candidate rows are measured without layer awareness, whether
                                    // or not the info is paired.
                                    BorderInfo borderInfoAct = borderHelper.GetBorderInfo(actRow, info.LowerBorderRow, info.BorderPos, info.Side, info.Type, false);
                                    if (info.RuleCanApplied(ruleOther, borderInfoAct))
                                    {
                                        // On a match, every row above the found one, starting at
                                        // nextRow, gets the start rule's maxStep correction. With
                                        // the example above and a match at 15, that covers rows 20
                                        // down to 16.
                                        for (IRowData item1 = nextRow; null != item1 && actRow.RowIndex < item1.RowIndex; item1 = ((IStateDataBase)State).GetPreviousRow(item1))
                                            CorrectShapeBorder(item1, info, hasRule.maxStep);
                                        // Symbols are written twice: first at the old working row
                                        // and shifted ActBorderPos, then, after resetting to the
                                        // found row and the original BorderPos, into that row.
                                        SetWideningInfo(info, false);
                                        info.ActRowData = actRow;
                                        info.ActBorderPos = info.BorderPos;
                                        if (null != info.InfoOther)
                                            info.InfoOther.ActBorderPos = info.ActBorderPos;
                                        SetWideningInfo(info, false);
                                        hasRuleFound = true;
                                        break;
                                    }
                                    // Climbing stops one row below nextRow, so the upward search
                                    // never reaches the row just corrected.
                                    actRow = ((IStateDataBase)State).GetNextRow(actRow);
                                    if (null != actRow)
                                        if (actRow.RowIndex >= nextRow.RowIndex - 1) // auf die AktBorderrow + KEIN Umrundung am Ende!
                                            actRow = null;
                                }

                                if (null != prevRow && false == hasRuleFound)
                                {
                                    // Same handling as the upward branch but descending; prevRow
                                    // only moves on when its row does not fit.
                                    BorderInfo borderInfo = borderHelper.GetBorderInfo(prevRow, info.LowerBorderRow, info.BorderPos, info.Side, info.Type, false);
                                    if (info.RuleCanApplied(ruleOther, borderInfo))
                                    {
                                        for (IRowData item1 = nextRow; null != item1 && prevRow.RowIndex < item1.RowIndex; item1 = ((IStateDataBase)State).GetPreviousRow(item1))
                                            CorrectShapeBorder(item1, info, hasRule.maxStep);
                                        SetWideningInfo(info, false);
                                        info.ActRowData = prevRow;
                                        info.ActBorderPos = info.BorderPos;
                                        if (null != info.InfoOther)
                                            info.InfoOther.ActBorderPos = info.ActBorderPos;
                                        SetWideningInfo(info, false);
                                        hasRuleFound = true;
                                        break;
                                    }
                                    else // Diese Zeile nicht anwendbar, weiter zur nächsten Zeile.
                                    {
                                        prevRow = ((IStateDataBase)State).GetPreviousRow(prevRow);
                                    }
                                }

                                // Oberhalb der aktuellen Reihe nicht weitersuchen
                                if (null != actRow && actRow.RowIndex > nextRow.RowIndex)
                                    actRow = null;
                                // Unterhalb der unteren BorderRow nicht weitersuchen
                                if (null != prevRow && prevRow.RowIndex < lastRow.RowIndex)
                                    prevRow = null;
                            }

                            // When no row in the range fits the follow rule, the whole group is
                            // dropped from the working list and the outer loop retries the
                            // remaining start rules on the unchanged border. Once none is left,
                            // the no-rule path moves down a row.
                            if (true == hasRuleFound)
                            {
                                bWideningCorrectionDone = true;
                            }
                            else
                            {
                                // Regeln dieser Gruppe verwerfen und mit den übrigen weitersuchen.
                                ruleListWorking.RemoveAll(r => (r.groupNr == hasRule.groupNr));
                            }

                        }
                    }
                    // Marking the partner here keeps it from being processed again from its own
                    // slot.
                    info.IsProcessed = true;
                    if (null != info.InfoOther)
                        info.InfoOther.IsProcessed = true;
                }
            }
        }
    }

    /// <summary>
    ///  Widening aktualisieren  
    /// </summary>
    /// <param name="info"></param>
    /// <param name="hasIgnoreLayer"></param>
    private void SetWideningInfo(WideningInfo info, bool hasIgnoreLayer = false)
    {
        // hasIgnoreLayer == true: Widening und InfoOther werden unabhängig vom Layer in die ActRow gesetzt.

        if (hasIgnoreLayer)
        {
            // Layer-independent mode, used after a failed correction: both the info and its
            // partner go into the info's working row.
            SetFormSymbols(info.ActRowData, info);
            if (null != info.InfoOther)
                SetFormSymbols(info.ActRowData, info.InfoOther!);
            return;
        }

        // Problemreihe bearbeiten
        var layer = borderHelper.GetLayer();
        // The layer of the working row at the shifted border position decides which of the pair
        // belongs in this row.
        KwLayer actLayer = layer[info.ActRowData.RowIndex][info.ActBorderPos];
        if (actLayer == info.Layer)
        {
            // The info's own layer is present, so it is written here. The partner then goes into
            // the nearest lower row whose layer at ActBorderPos is the partner's, searching no
            // lower than the partner's lower border row.
            SetFormSymbols(info.ActRowData, info);
            if (null != info.InfoOther)
            {
                for (int idx = info.ActRowData.RowIndex - 1; 0 <= idx && idx >= info.InfoOther.LowerBorderRow.RowIndex; --idx)
                {
                    if (info.InfoOther.Layer == borderHelper.GetLayer()[idx][info.ActBorderPos])
                    {
                        // The partner is only written below its own ActRowData.
                        // ProcessWidenigInfos never reassigns that for a partner, so it is the
                        // partner's original row; otherwise nothing is written for the partner.
                        if (idx >= info.InfoOther.ActRowData.RowIndex)
                            break;
                        var nextRow = State.GetRowByIndex(idx);
                        SetFormSymbols(nextRow, info.InfoOther);
                        // Only the first row with the matching layer is used.
                        return;
                    }
                }
            }
        }
        else
        {
            // The working row carries the other layer. A partner of that layer is written here,
            // and the info moves to the nearest lower row of its own layer within its lower border
            // range.
            if (null != info.InfoOther && actLayer == info.InfoOther.Layer)
                SetFormSymbols(info.ActRowData, info.InfoOther!);

            // If no such row exists down to the lower border row or index 0, the info is not
            // written at all.
            for (int idx = (info.ActRowData.RowIndex - 1); 0 <= idx && idx >= info.LowerBorderRow.RowIndex; --idx)
            {
                if (info.Layer == borderHelper.GetLayer()[idx][info.ActBorderPos])
                {
                    if (idx >= info.ActRowData.RowIndex)
                        break;
                    var nextRow = State.GetRowByIndex(idx);
                    SetFormSymbols(nextRow, info);
                    return;
                }
            }
        }
    }

    /// <summary>Widening-Formsymbole für JEDE Row-Nadelzeile überprüfen/aktualisieren
    /// HINWEIS: Nachbarschaftsabfrage links/rechts der Fromsymbole prüfen
    /// </summary>
    /// <param name="row"></param>
    /// <param name="info"></param>
    private void SetFormSymbols(IRowData row, WideningInfo info)
    {
        // Writes the info's form symbols into both stitch layers of one row. Pass one uses
        // FormFlagsKnitting and KeKnittingWidening16 for L1 entries; pass two uses the Base1
        // variants for Layer2 entries.
        KwLayer layerSet = KwLayer.L1;
        for (int index = 0; index < 2; index++)
        {
            NeedleDataKind flag = layerSet == KwLayer.Layer2 ? NeedleDataKind.FormFlagsKnittingBase1 : NeedleDataKind.FormFlagsKnitting;
            NeedleDataKind key = layerSet == KwLayer.Layer2 ? NeedleDataKind.KeKnittingWidening16Base1 : NeedleDataKind.KeKnittingWidening16;

            var needleColumnDataFlags = row.GetOrDefault<INeedleDataBase<FormFlags>>(flag).GetWriteable();
            var needleColumnDataStiche = row.GetOrDefault<INeedleDataBase<KeKey16>>(key).GetWriteable();
            // If either writeable column is null, that layer is skipped.
            if (null != needleColumnDataFlags && null != needleColumnDataStiche)
            {
                // The direct arrays are indexed by column and are closed and stored back below.
                FormFlags[] flags = needleColumnDataFlags.OpenDirectData();
                KeKey16[] stiche = needleColumnDataStiche.OpenDirectData();

                // Offset between the shifted and the original border position; the symbols move by
                // this many columns.
                var columnDiff = (info.ActBorderPos - info.BorderPos);
                // An odd offset is adjusted. If the column at ActBorderPos belongs to the info's
                // layer, the offset grows by one away from zero (-1 becomes -2, 3 becomes 4);
                // otherwise it becomes 0 and the symbols stay in place.
                if (0 != (columnDiff & 1)) // Prüfung zwischen ungerade und nicht ungerade (bits)
                {
                    if (borderHelper.GetColLayer()[info.ActBorderPos] == info.Layer)
                        columnDiff += (columnDiff < 0) ? -1 : +1; // Um eine Nadel verschieben, da FormSymbol in der anderen Stichlage
                    else
                        columnDiff = 0;
                }
                var list = info.FormSymbols.ListFormSymbolEntry;
                foreach (IFormSymbols.IFormSymbolEntry item in list)
                {
                    // Each pass only writes entries of its own layer.
                    if (layerSet == item.Layer)
                    {
                        // Targets outside the array are dropped.
                        if (0 <= item.ColumnMark + columnDiff && (item.ColumnMark + columnDiff) < flags.Length)
                        {
                            // Only columns on the widened side of ActBorderPos are written: at or
                            // right of it for the left side, at or left of it for the right side.
                            // Example: left side with BorderPos and ActBorderPos both 39 and marks
                            // at 38 and 40; only 40 is written.
                            if ((AttribSide.LeftSide == info.Side && item.ColumnMark + columnDiff >= info.ActBorderPos) ||
                                (AttribSide.RightSide == info.Side && item.ColumnMark + columnDiff <= info.ActBorderPos))
                            {
                                // Only the overlap width and the stepping direction are taken from
                                // the symbol's flags and encoded into the existing flag value.
                                flags[item.ColumnMark + columnDiff] = FormFlagsEncoder.SetWideningOverlapWidth(flags[item.ColumnMark + columnDiff], FormFlagsEncoder.GetWideningOverlapWidth(item.SymbolFormFlags));
                                flags[item.ColumnMark + columnDiff] = FormFlagsEncoder.SetWideningSteppingDirection(flags[item.ColumnMark + columnDiff], FormFlagsEncoder.GetWideningSteppingDirection(item.SymbolFormFlags));
                                // The key column receives the symbol's FormModulKey.
                                stiche[item.ColumnMark + columnDiff] = item.FormModulKey;
                            }
                        }
                    }
                }
                // Closed and stored back even when no entry changed.
                needleColumnDataFlags.CloseDirectData(true);
                row.Set(flag, needleColumnDataFlags);
                needleColumnDataStiche.CloseDirectData(true);
                row.Set(key, needleColumnDataStiche);
            }
            // The second pass handles Layer2.
            layerSet = KwLayer.Layer2;
        }
    }
    /// <summary>
    /// Working record for one widening. The original row and border position stay fixed while
    /// ActRowData and ActBorderPos follow the correction, and InfoOther links to the partner on the
    /// other layer.
    /// </summary>
    internal class WideningInfo
    {
        /// <summary>
        /// Set on both sides by CheckCorrespondingWideningInfos; null means the info is handled
        /// alone, with layer checks.
        /// </summary>
        public WideningInfo InfoOther = null;
        /// <summary>
        /// Set for both partners once either of them is processed.
        /// </summary>
        public bool IsProcessed = false;
        public IFormSymbols FormSymbols = null;
        /// <summary>
        /// Row is where the symbols were found, ActRowData is the row currently being corrected,
        /// and LowerBorderRow is the limit the row search may not pass.
        /// </summary>
        public IRowData Row = null, ActRowData = null, LowerBorderRow = null;
        /// <summary>
        /// BorderPos comes from the first symbol entry. ActBorderPos moves with maxStep corrections
        /// and returns to BorderPos when a follow-rule row is found. CompleteWidth is the summed
        /// symbol width.
        /// </summary>
        public int BorderPos = 0, ActBorderPos = 0, CompleteWidth = 0;
        public AttribSide Side;
        public ModuleSubTypes Type = new ModuleSubTypes();
        public KwLayer Layer = KwLayer.L1;
        /// <summary>
        /// The form number, used together with layer and side to detect ambiguous pairs.
        /// </summary>
        public byte Nr = 0;

        /// <summary>Prüft einzelne Bedingungen.</summary>
        /// <param name="hasCondition">Bedingung(en) für Anwendung der Regel.</param>
        /// <param name="isCondition">Zu prüfende Bedingung.</param>
        /// <returns></returns>
        public bool RuleCanApplied(KwAutomaticWideningRule hasCondition, BorderInfo isCondition)
        {
            // Each nullable rule field that is set must equal the measured value, and a set field
            // never equals a null measurement; for example, isBorderOpen false rejects a border
            // whose IsBorderOpen is null.
            if (null == hasCondition || null == isCondition)
                return false;
            // Type is always compared, and so is side further down.
            if (hasCondition.type != isCondition.Type)
                return false;

            if (hasCondition.dirRowGreater.HasValue && hasCondition.dirRowGreater != isCondition.DirRowGreater)
                return false;

            if (hasCondition.layerRowGreater.HasValue && hasCondition.layerRowGreater != isCondition.LayerRowGreater)
                return false;

            // layerRowSmaller is compared with the measured Layer of the row itself.
            if (hasCondition.layerRowSmaller.HasValue && hasCondition.layerRowSmaller != isCondition.Layer)
                return false;

            if (hasCondition.side != isCondition.Side)
                return false;

            if (hasCondition.isBorderOpen.HasValue && hasCondition.isBorderOpen != isCondition.IsBorderOpen)
                return false;


            // Group-0 rules need the step to equal maxStep exactly, so a split rule with maxStep 2
            // fails for step 1. Grouped rules accept any step up to twice maxStep, so maxStep 1
            // allows step 2, which ProcessWidenigInfos first corrects by 1.
            if (0 == hasCondition.groupNr)
            {
                if (hasCondition.maxStep != isCondition.Step)
                    return false;
            }
            else if (isCondition.Step > hasCondition.maxStep * 2)
                return false;

            if (hasCondition.rowGreaterKnits.HasValue && hasCondition.rowGreaterKnits != isCondition.IsKnittingRowGreater)
                return false;

            if (hasCondition.rowSmallerKnits.HasValue && hasCondition.rowSmallerKnits != isCondition.IsKnitting)
                return false;

            if (hasCondition.shapeMiddleOpen.HasValue && hasCondition.shapeMiddleOpen != isCondition.IsShapeMiddleOpen)
                return false;

            if (hasCondition.nextKnitRowDownIsOtherLayer.HasValue && hasCondition.nextKnitRowDownIsOtherLayer != isCondition.IsNextKnitRowDownOtherLayer)
                return false;

            if (hasCondition.dirNextKnitRowUpSameLayer.HasValue && hasCondition.dirNextKnitRowUpSameLayer != isCondition.DirNextKnitRowUpSameLayer)
                return false;

            // A rule with sequences needs a measured sequence equal to one of them.
            if (hasCondition.layerSequenceRowGreater != null && (null == isCondition.LayerSequenceRowGreater || !MatchSequence(hasCondition.layerSequenceRowGreater, isCondition.LayerSequenceRowGreater)))
                return false;

            return true;
        }
    }

    /// <summary>
    /// Measured border situation of one row, returned by borderHelper.GetBorderInfo and compared
    /// field by field in RuleCanApplied. A null field counts as unknown and fails any rule that
    /// sets the corresponding field.
    /// </summary>
    public record BorderInfo
    {
        // Diese Werte sorgen dafür, dass eine Regel gilt (auch) eine Zeile unterhalb des Gutknitstandes.
        public Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes Type { get; set; }
        public CarriageDirection? DirRowGreater { get; set; } = null;
        public KwLayer? LayerRowGreater { get; set; }
        public CarriageDirection? Dir { get; set; }
        public KwLayer? Layer { get; set; }
        public int LayerChanged { get; set; } = 0;
        public AttribSide Side { get; set; }
        public bool? IsBorderOpen { get; set; } = null;
        public int BorderPos { get; set; } = 0;
        /// <summary>
        /// Widening width at this row; ProcessWidenigInfos also passes it to CorrectShapeBorder
        /// when no start rule applies.
        /// </summary>
        public int Step { get; set; } = 0;
        public bool? IsKnittingRowGreater { get; set; } = null;       // ist die Zeile ins GutKnitStand oder drüber?
        public bool? IsKnitting { get; set; }
        public bool? IsShapeMiddleOpen { get; set; }   // gehört zur Regel offene Mitte?
        public bool? IsNextKnitRowDownOtherLayer { get; set; }
        public CarriageDirection? DirNextKnitRowUpSameLayer { get; set; }
        public int[] LayerSequenceRowGreater { get; set; }
    }

    /// <summary>Prüft ob zwei Sequenzen identisch sind</summary>
    /// <param name="reference">Array references for the Rule</param>
    /// <param name="value">Action array</param>
    /// <returns>true: eine der Referenzsequenzen ist mit value identisch.</returns>
    private static bool MatchSequence(int[][] reference, int[] value)
    {
        // Null on either side gives false.
        if (null == reference || null == value)
            return false;
        // Null reference entries are skipped, and the result is true at the first element-wise
        // equal one. Example: value {0,1,1,0} matches the fourth array set in rules 4 to 11. An
        // empty value never matches, because the comparison sits inside a loop over value.
        for (int index = 0; index < reference.Length; index++)
            if (null != reference[index])
            {
                for (int index1 = 0; index1 < value.Length; index1++)
                    if (reference[index].SequenceEqual(value))
                        return true;
            }
        return false;
    }

    /// <summary>Initialisiert die Daten.</summary>
    private void InitData()
    {
        // A new BorderHelper per run binds the current State, while the rule table is kept across
        // runs.
        borderHelper = new BorderHelper(State);
        CreateWideningRules();
    }

    /// <summary>Korrigert Schilkontur</summary>
    /// <param name="row"></param>
    /// <param name="info"></param>
    /// <param name="step"></param>
    private void CorrectShapeBorder(IRowData row, WideningInfo info, int step)
    {
        // A null row or info leaves everything unchanged.
        if (null == row || null == info)
            return;

        // Aktuelle Row, dabei die Zunahme entsprechend verschieben.
        int stepCount = Math.Abs(step);
        int needleSource = 0;
        int needleTarget = 0;
        int needleDel = 0;

        // For a pair, the larger of the two widths is used for clearing.
        var completeWidth = info.CompleteWidth;
        if (null != info.InfoOther)
            completeWidth = Math.Max(completeWidth, info.InfoOther.CompleteWidth);

        // Left side example: BorderPos 50 with step 1 gives source 51, target 49 and clear start
        // 50; step 2 gives source 50 and target 48. All positions derive from BorderPos, not
        // ActBorderPos, and any side other than left or right returns without change.
        if (AttribSide.LeftSide == info.Side)
        {
            needleSource = info.BorderPos + (stepCount % 2);// Verschiebung um 1 bei ungerader Step Verschiebung.
            needleTarget = info.BorderPos - stepCount;
            // On the left side, the flags alone are first copied from BorderPos to the target,
            // before the widening data copy below.
            needleDel = info.BorderPos;
            // In ActRow der aktuellen Zeile die Daten kopieren.
            row.CopyNeedles(info.BorderPos, needleTarget, stepCount, needleDataFlags, ConsiderRacking.None, row);
        }
        else if (AttribSide.RightSide == info.Side)
        {
            // Right side example: BorderPos 50 gives source 49 and target 51 for both step 1 and
            // step 2. With CompleteWidth 3, clearing starts at 48, which is BorderPos minus the
            // width plus one.
            needleSource = (info.BorderPos - stepCount + 1) - (stepCount % 2);// Verschiebung um 1 bei ungerader Step Verschiebung.
            needleTarget = info.BorderPos + 1;
            needleDel = info.BorderPos - completeWidth + 1;
        }
        else
            return;
        // Copies the widening transfer and flag data for stepCount needles from source to target
        // within the same row.
        row.CopyNeedles(needleSource, needleTarget, stepCount, needleData, ConsiderRacking.None, row);
        // Then clears the needleDataDel kinds over the range given by needleDel and completeWidth.
        row.ClearNeedles(needleDel, completeWidth, false, needleDataDel);
        // Refreshes borderHelper's arrays from the changed row before the next GetBorderInfo call.
        borderHelper.UpdateArrays(row);
    }

    /// <summary>
    ///  Bestimmt die vorherige Reihe, bei Layerberücksichtigung die vorherige Reihe im gleichen Layer.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="hasConsiderLayer"></param>
    /// <returns></returns>
    private IRowData? GetPreviousRow(WideningInfo info, bool hasConsiderLayer)
    {
        if (null == info?.ActRowData)
            return null;

        // BorderPos must lie within the layer table's column count, which is taken from row 0.
        if (info.BorderPos < 0 || info.BorderPos >= borderHelper.GetLayerColLength(0))
            return null;

        // The layer to match is the one at the working row and the original BorderPos.
        KwLayer actLayer = borderHelper.GetLayer()[info.ActRowData.RowIndex][info.BorderPos];
        var lastRow = ((IStateDataBase)State).GetPreviousRow(info.ActRowData);
        if (null == lastRow)
            return null;
        // Walks down row by row; without layer awareness, the first previous row is returned at
        // once. Example: layers L1, Layer2 and L1 at rows 12, 11 and 10 with working row 12 give
        // row 10.
        do
        {
            // Prüfen ob Layer mit in der Regel zählt
            if (false == hasConsiderLayer || actLayer == borderHelper.GetLayer()[lastRow.RowIndex][info.BorderPos])
                return lastRow;
            lastRow = ((IStateDataBase)State).GetPreviousRow(lastRow);
            if (null == lastRow)
                return null;
        } while (true);
    }

    /// <summary>  Erstellt Array Änderungsregeln  </summary>
    private void CreateWideningRules()
    {
        if (null != wideningRules)// Nur einmal erzeugen.
            return;

        // Thirty rules, each with every field set explicitly. ProcessWidenigInfos filters them by
        // type and takes the first applicable start rule, so array order is priority within a
        // type.
        wideningRules = new KwAutomaticWideningRule[30];
        for (int index = 0; index < wideningRules.Length; index++)
            wideningRules[index] = new KwAutomaticWideningRule();

        // Standardzunahme, 
        // - mit Transferwechsel 
        // - außer Okante
        wideningRules[0].type = ModuleSubTypes.WideningKwStandard;
        // Group 1 start rule: right side, Dir1 and Layer2 above, knitting above, open middle and a
        // border that is not open.
        wideningRules[0].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[0].layerRowGreater = KwLayer.Layer2;
        wideningRules[0].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[0].side = AttribSide.RightSide;
        wideningRules[0].minLayerChanged = null;
        wideningRules[0].isBorderOpen = false;
        wideningRules[0].groupNr = 1;
        wideningRules[0].first = true;

        wideningRules[0].ruleNr = 0;
        wideningRules[0].hasMiddle = false;
        // maxStep 1 in a numbered group lets the rule apply for steps up to 2.
        wideningRules[0].maxStep = 1;
        wideningRules[0].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[0].rowSmallerKnits = null;    // andere beliebig
        wideningRules[0].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[0].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[0].dirNextKnitRowUpSameLayer = null;

        wideningRules[0].layerSequenceRowGreater = null;

        // Folgeregel Gruppe 1
        wideningRules[1].type = ModuleSubTypes.WideningKwStandard;
        // Follow rule for group 1: same side and direction but L1 above. It is only searched for
        // in rows between the lower border row and the working row.
        wideningRules[1].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[1].layerRowGreater = KwLayer.L1;
        wideningRules[1].layerRowSmaller = null;
        wideningRules[1].side = AttribSide.RightSide;
        wideningRules[1].minLayerChanged = null;
        wideningRules[1].isBorderOpen = false;
        wideningRules[1].groupNr = 1;
        wideningRules[1].first = false;

        wideningRules[1].ruleNr = 1;
        wideningRules[1].hasMiddle = true;
        wideningRules[1].maxStep = 1;
        wideningRules[1].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[1].rowSmallerKnits = null;    // andere beliebig
        wideningRules[1].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[1].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[1].dirNextKnitRowUpSameLayer = null;

        wideningRules[1].layerSequenceRowGreater = null;

        // Standardzunahme, mit Transferwechsel 
        // - außer Okante
        wideningRules[2].type = ModuleSubTypes.WideningKwStandard;
        // Group 2 mirrors group 1 for the left side with Dir2, starting on L1 and following on
        // Layer2.
        wideningRules[2].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[2].layerRowGreater = KwLayer.L1;
        wideningRules[2].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[2].side = AttribSide.LeftSide;
        wideningRules[2].minLayerChanged = null;
        wideningRules[2].isBorderOpen = false;
        wideningRules[2].groupNr = 2;
        wideningRules[2].first = true;

        wideningRules[2].ruleNr = 2;
        wideningRules[2].hasMiddle = false;
        wideningRules[2].maxStep = 1;
        wideningRules[2].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[2].rowSmallerKnits = null;    // andere beliebig
        wideningRules[2].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[2].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[2].dirNextKnitRowUpSameLayer = null;

        wideningRules[2].layerSequenceRowGreater = null;

        // Folgeregel Gruppe 2
        wideningRules[3].type = ModuleSubTypes.WideningKwStandard;
        // Follow rule for group 2, which differs from its start rule only in the layer above.
        wideningRules[3].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[3].layerRowGreater = KwLayer.Layer2;
        wideningRules[3].layerRowSmaller = null;
        wideningRules[3].side = AttribSide.LeftSide;
        wideningRules[3].minLayerChanged = null;
        wideningRules[3].isBorderOpen = false;
        wideningRules[3].groupNr = 2;
        wideningRules[3].first = false;

        wideningRules[3].ruleNr = 3;
        wideningRules[3].hasMiddle = true;
        wideningRules[3].maxStep = 1;
        wideningRules[3].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[3].rowSmallerKnits = null;    // andere beliebig
        wideningRules[3].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[3].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[3].dirNextKnitRowUpSameLayer = null;

        wideningRules[3].layerSequenceRowGreater = null;

        // Standardzunahme, 
        // - mit Transferwechsel 
        // - außer Okante
        wideningRules[4].type = ModuleSubTypes.WideningKwStandard;
        // Groups 3 to 6 need a closed middle and a layer sequence above that equals one of four
        // arrays. Group 3 starts on the right with Dir2 and Layer2 above.
        wideningRules[4].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[4].layerRowGreater = KwLayer.Layer2;
        wideningRules[4].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[4].side = AttribSide.RightSide;
        wideningRules[4].minLayerChanged = 2;
        wideningRules[4].isBorderOpen = false;
        wideningRules[4].groupNr = 3;
        wideningRules[4].first = true;

        wideningRules[4].ruleNr = 4;
        wideningRules[4].hasMiddle = false;
        wideningRules[4].maxStep = 1;
        wideningRules[4].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[4].rowSmallerKnits = null;    // andere beliebig
        wideningRules[4].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[4].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[4].dirNextKnitRowUpSameLayer = null;

        // Every rule of groups 3 to 6 uses these same four arrays.
        wideningRules[4].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Folgeregel Gruppe 3
        wideningRules[5].type = ModuleSubTypes.WideningKwStandard;
        // The follow rule for group 3 switches to Dir1 and L1 above.
        wideningRules[5].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[5].layerRowGreater = KwLayer.L1;
        wideningRules[5].layerRowSmaller = null;
        wideningRules[5].side = AttribSide.RightSide;
        wideningRules[5].minLayerChanged = 2;
        wideningRules[5].isBorderOpen = false;
        wideningRules[5].groupNr = 3;
        wideningRules[5].first = false;

        wideningRules[5].ruleNr = 5;
        wideningRules[5].hasMiddle = true;
        wideningRules[5].maxStep = 1;
        wideningRules[5].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[5].rowSmallerKnits = null;    // andere beliebig
        wideningRules[5].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[5].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[5].dirNextKnitRowUpSameLayer = null;

        wideningRules[5].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Standardzunahme, 
        // ohne Transferwechsel 
        // - außer Okante
        wideningRules[6].type = ModuleSubTypes.WideningKwStandard;
        // Group 4 start rule: left side, Dir1 and L1 above.
        wideningRules[6].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[6].layerRowGreater = KwLayer.L1;
        wideningRules[6].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[6].side = AttribSide.LeftSide;
        wideningRules[6].minLayerChanged = 2;
        wideningRules[6].isBorderOpen = false;
        wideningRules[6].groupNr = 4;
        wideningRules[6].first = true;

        wideningRules[6].ruleNr = 6;
        wideningRules[6].hasMiddle = false;
        wideningRules[6].maxStep = 1;
        wideningRules[6].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[6].rowSmallerKnits = null;    // andere beliebig
        wideningRules[6].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[6].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[6].dirNextKnitRowUpSameLayer = null;

        wideningRules[6].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Folgeregel Gruppe 4
        wideningRules[7].type = ModuleSubTypes.WideningKwStandard;
        // Follow rule for group 4 with Dir2 and Layer2 above.
        wideningRules[7].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[7].layerRowGreater = KwLayer.Layer2;
        wideningRules[7].layerRowSmaller = null;
        wideningRules[7].side = AttribSide.LeftSide;
        wideningRules[7].minLayerChanged = 2;
        wideningRules[7].isBorderOpen = false;
        wideningRules[7].groupNr = 4;
        wideningRules[7].first = false;

        wideningRules[7].ruleNr = 7;
        wideningRules[7].hasMiddle = true;
        wideningRules[7].maxStep = 1;
        wideningRules[7].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[7].rowSmallerKnits = null;    // andere beliebig
        wideningRules[7].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[7].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[7].dirNextKnitRowUpSameLayer = null;

        wideningRules[7].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Standardzunahme, 
        // - ohne Transferwechsel 
        // - außer Okante
        wideningRules[8].type = ModuleSubTypes.WideningKwStandard;
        // Group 5 start rule tests the same conditions as rule 4, which comes earlier in the
        // array. It is therefore only reached after group 3 has been dropped for lack of a follow
        // row.
        wideningRules[8].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[8].layerRowGreater = KwLayer.Layer2;
        wideningRules[8].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[8].side = AttribSide.RightSide;
        wideningRules[8].minLayerChanged = 2;
        wideningRules[8].isBorderOpen = false;
        wideningRules[8].groupNr = 5;
        wideningRules[8].first = true;

        wideningRules[8].ruleNr = 8;
        wideningRules[8].hasMiddle = false;
        wideningRules[8].maxStep = 1;
        wideningRules[8].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[8].rowSmallerKnits = null;    // andere beliebig
        wideningRules[8].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[8].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[8].dirNextKnitRowUpSameLayer = null;

        wideningRules[8].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Folgeregel Gruppe 5
        wideningRules[9].type = ModuleSubTypes.WideningKwStandard;
        // The follow rule for group 5 leaves the direction above untested.
        wideningRules[9].dirRowGreater = null;
        wideningRules[9].layerRowGreater = KwLayer.L1;
        wideningRules[9].layerRowSmaller = null;
        wideningRules[9].side = AttribSide.RightSide;
        wideningRules[9].minLayerChanged = 2;
        wideningRules[9].isBorderOpen = false;
        wideningRules[9].groupNr = 5;
        wideningRules[9].first = false;

        wideningRules[9].ruleNr = 9;
        wideningRules[9].hasMiddle = true;
        wideningRules[9].maxStep = 1;
        wideningRules[9].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[9].rowSmallerKnits = null;    // andere beliebig
        wideningRules[9].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[9].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[9].dirNextKnitRowUpSameLayer = null;

        wideningRules[9].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Standardzunahme, 
        // - ohne Transferwechsel 
        // - außer Okante
        wideningRules[10].type = ModuleSubTypes.WideningKwStandard;
        // Group 6 start rule: left side, Dir2 and L1 above, closed middle.
        wideningRules[10].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[10].layerRowGreater = KwLayer.L1;
        wideningRules[10].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[10].side = AttribSide.LeftSide;
        wideningRules[10].minLayerChanged = 2;
        wideningRules[10].isBorderOpen = false;
        wideningRules[10].groupNr = 6;
        wideningRules[10].first = true;

        wideningRules[10].ruleNr = 10;
        wideningRules[10].hasMiddle = false;
        wideningRules[10].maxStep = 1;
        wideningRules[10].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[10].rowSmallerKnits = null;    // andere beliebig
        wideningRules[10].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[10].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[10].dirNextKnitRowUpSameLayer = null;

        wideningRules[10].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };

        // Folgeregel Gruppe 6
        wideningRules[11].type = ModuleSubTypes.WideningKwStandard;
        // The follow rule for group 6 also leaves the direction untested and expects Layer2 above.
        wideningRules[11].dirRowGreater = null;
        wideningRules[11].layerRowGreater = KwLayer.Layer2;
        wideningRules[11].layerRowSmaller = null;
        wideningRules[11].side = AttribSide.LeftSide;
        wideningRules[11].minLayerChanged = 2;
        wideningRules[11].isBorderOpen = false;
        wideningRules[11].groupNr = 6;
        wideningRules[11].first = false;

        wideningRules[11].ruleNr = 11;
        wideningRules[11].hasMiddle = true;
        wideningRules[11].maxStep = 1;
        wideningRules[11].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[11].rowSmallerKnits = null;    // andere beliebig
        wideningRules[11].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[11].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[11].dirNextKnitRowUpSameLayer = null;

        wideningRules[11].layerSequenceRowGreater = new[] { new[] { 1, 0, 1, 0 }, new[] { 0, 1, 0, 1 }, new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 } };


        // Splitzunahmen
        wideningRules[12].type = ModuleSubTypes.WideningKwSplit;
        // Split rules are group 0 with maxStep 2, so they match only a measured step of exactly 2
        // and end the correction without a follow search. Border openness, knitting above and the
        // middle are not tested.
        wideningRules[12].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[12].layerRowGreater = KwLayer.Layer2;
        wideningRules[12].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[12].side = AttribSide.RightSide;
        wideningRules[12].minLayerChanged = null;
        wideningRules[12].isBorderOpen = null;
        wideningRules[12].groupNr = 0;
        wideningRules[12].first = true;

        wideningRules[12].ruleNr = 12;
        wideningRules[12].hasMiddle = false;
        wideningRules[12].maxStep = 2;
        wideningRules[12].rowGreaterKnits = null;   // beliebig
        wideningRules[12].rowSmallerKnits = null;    // andere beliebig
        wideningRules[12].shapeMiddleOpen = null;    // beliebig
        wideningRules[12].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[12].dirNextKnitRowUpSameLayer = CarriageDirection.Dir2;

        wideningRules[12].layerSequenceRowGreater = null;

        // Splitzunahmen
        wideningRules[13].type = ModuleSubTypes.WideningKwSplit;
        // Rules 12 and 13 differ only in the layer above.
        wideningRules[13].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[13].layerRowGreater = KwLayer.L1;
        wideningRules[13].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[13].side = AttribSide.RightSide;
        wideningRules[13].minLayerChanged = null;
        wideningRules[13].isBorderOpen = null;
        wideningRules[13].groupNr = 0;
        wideningRules[13].first = true;

        wideningRules[13].ruleNr = 13;
        wideningRules[13].hasMiddle = false;
        wideningRules[13].maxStep = 2;
        wideningRules[13].rowGreaterKnits = null;   // beliebig
        wideningRules[13].rowSmallerKnits = null;    // andere beliebig
        wideningRules[13].shapeMiddleOpen = null;    // beliebig
        wideningRules[13].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[13].dirNextKnitRowUpSameLayer = CarriageDirection.Dir2;

        wideningRules[13].layerSequenceRowGreater = null;

        // Splitzunahmen
        wideningRules[14].type = ModuleSubTypes.WideningKwSplit;
        // Left-side split rules check Dir1, both above and for the next knitting row up in the
        // same layer.
        wideningRules[14].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[14].layerRowGreater = KwLayer.Layer2;
        wideningRules[14].layerRowSmaller = null;
        wideningRules[14].side = AttribSide.LeftSide;
        wideningRules[14].minLayerChanged = null;
        wideningRules[14].isBorderOpen = null;
        wideningRules[14].groupNr = 0;
        wideningRules[14].first = true;

        wideningRules[14].ruleNr = 14;
        wideningRules[14].hasMiddle = false;
        wideningRules[14].maxStep = 2;
        wideningRules[14].rowGreaterKnits = null;   // beliebig
        wideningRules[14].rowSmallerKnits = null;    // andere beliebig
        wideningRules[14].shapeMiddleOpen = null;    // beliebig
        wideningRules[14].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[14].dirNextKnitRowUpSameLayer = CarriageDirection.Dir1;

        wideningRules[14].layerSequenceRowGreater = null;

        // Splitzunahmen
        wideningRules[15].type = ModuleSubTypes.WideningKwSplit;
        // Left-side counterpart of rule 13, with L1 above.
        wideningRules[15].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[15].layerRowGreater = KwLayer.L1;
        wideningRules[15].layerRowSmaller = null;
        wideningRules[15].side = AttribSide.LeftSide;
        wideningRules[15].minLayerChanged = null;
        wideningRules[15].isBorderOpen = null;
        wideningRules[15].groupNr = 0;
        wideningRules[15].first = true;

        wideningRules[15].ruleNr = 15;
        wideningRules[15].hasMiddle = false;
        wideningRules[15].maxStep = 2;
        wideningRules[15].rowGreaterKnits = null;   // beliebig

        wideningRules[15].rowSmallerKnits = null;    // andere beliebig
        wideningRules[15].shapeMiddleOpen = null;    // beliebig
        wideningRules[15].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[15].dirNextKnitRowUpSameLayer = CarriageDirection.Dir1;

        wideningRules[15].layerSequenceRowGreater = null;

        // Pfropfzunahmen
        wideningRules[16].type = ModuleSubTypes.WideningKwPlug;
        // Plug rules are also group 0 with maxStep 2. Rules 16 and 17 check Layer2 above, knitting
        // above and a closed middle, but not the direction.
        wideningRules[16].dirRowGreater = null;
        wideningRules[16].layerRowGreater = KwLayer.Layer2;
        wideningRules[16].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[16].side = AttribSide.LeftSide;
        wideningRules[16].minLayerChanged = null;
        wideningRules[16].isBorderOpen = null;
        wideningRules[16].groupNr = 0;
        wideningRules[16].first = true;

        wideningRules[16].ruleNr = 16;
        wideningRules[16].hasMiddle = false;
        wideningRules[16].maxStep = 2;
        wideningRules[16].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[16].rowSmallerKnits = null;    // andere beliebig
        wideningRules[16].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[16].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[16].dirNextKnitRowUpSameLayer = null;

        wideningRules[16].layerSequenceRowGreater = null;

        // Pfropfen
        wideningRules[17].type = ModuleSubTypes.WideningKwPlug;
        // Right-side counterpart of rule 16.
        wideningRules[17].dirRowGreater = null;
        wideningRules[17].layerRowGreater = KwLayer.Layer2;
        wideningRules[17].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[17].side = AttribSide.RightSide;
        wideningRules[17].minLayerChanged = null;
        wideningRules[17].isBorderOpen = null;
        wideningRules[17].groupNr = 0;
        wideningRules[17].first = true;

        wideningRules[17].ruleNr = 17;
        wideningRules[17].hasMiddle = false;
        wideningRules[17].maxStep = 2;
        wideningRules[17].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[17].rowSmallerKnits = null;    // andere beliebig
        wideningRules[17].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[17].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[17].dirNextKnitRowUpSameLayer = null;

        wideningRules[17].layerSequenceRowGreater = null;

        // Pfropfen
        wideningRules[18].type = ModuleSubTypes.WideningKwPlug;
        // Rules 18 and 19 test the direction above instead of the layer, together with an open
        // middle.
        wideningRules[18].dirRowGreater = CarriageDirection.Dir2;
        wideningRules[18].layerRowGreater = null;
        wideningRules[18].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[18].side = AttribSide.LeftSide;
        wideningRules[18].minLayerChanged = null;
        wideningRules[18].isBorderOpen = null;
        wideningRules[18].groupNr = 0;
        wideningRules[18].first = true;

        wideningRules[18].ruleNr = 18;
        wideningRules[18].hasMiddle = false;
        wideningRules[18].maxStep = 2;
        wideningRules[18].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[18].rowSmallerKnits = null;    // andere beliebig
        wideningRules[18].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[18].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[18].dirNextKnitRowUpSameLayer = null;

        wideningRules[18].layerSequenceRowGreater = null;

        // Pfropfen
        wideningRules[19].type = ModuleSubTypes.WideningKwPlug;
        // Right-side counterpart of rule 18, with Dir1 above.
        wideningRules[19].dirRowGreater = CarriageDirection.Dir1;
        wideningRules[19].layerRowGreater = null;
        wideningRules[19].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[19].side = AttribSide.RightSide;
        wideningRules[19].minLayerChanged = null;
        wideningRules[19].isBorderOpen = null;
        wideningRules[19].groupNr = 0;
        wideningRules[19].first = true;

        wideningRules[19].ruleNr = 19;
        wideningRules[19].hasMiddle = false;
        wideningRules[19].maxStep = 2;
        wideningRules[19].rowGreaterKnits = true;   // immer Standardzunahmereihen die gestrickt werden
        wideningRules[19].rowSmallerKnits = null;    // andere beliebig
        wideningRules[19].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[19].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[19].dirNextKnitRowUpSameLayer = null;

        wideningRules[19].layerSequenceRowGreater = null;

        // Pfropfzunahmen	Setzen am BorderPoint
        wideningRules[20].type = ModuleSubTypes.WideningKwPlug;
        // Rules 20 to 23 require an open border and test the direction of the next knitting row up
        // in the same layer. Rules 20 and 21 have a closed middle, 22 and 23 an open one.
        wideningRules[20].dirRowGreater = null;
        wideningRules[20].layerRowGreater = null;
        wideningRules[20].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[20].side = AttribSide.LeftSide;
        wideningRules[20].minLayerChanged = null;
        wideningRules[20].isBorderOpen = true;
        wideningRules[20].groupNr = 0;
        wideningRules[20].first = true;

        wideningRules[20].ruleNr = 20;
        wideningRules[20].hasMiddle = false;
        wideningRules[20].maxStep = 2;
        wideningRules[20].rowGreaterKnits = null;   // beliebig
        wideningRules[20].rowSmallerKnits = null;    // andere beliebig
        wideningRules[20].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[20].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[20].dirNextKnitRowUpSameLayer = CarriageDirection.Dir2;

        wideningRules[20].layerSequenceRowGreater = null;

        // Pfropfen
        wideningRules[21].type = ModuleSubTypes.WideningKwPlug;
        // Right side, with Dir1 for the next knitting row up.
        wideningRules[21].dirRowGreater = null;
        wideningRules[21].layerRowGreater = null;
        wideningRules[21].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[21].side = AttribSide.RightSide;
        wideningRules[21].minLayerChanged = null;
        wideningRules[21].isBorderOpen = true;
        wideningRules[21].groupNr = 0;
        wideningRules[21].first = true;

        wideningRules[21].ruleNr = 21;
        wideningRules[21].hasMiddle = false;
        wideningRules[21].maxStep = 2;
        wideningRules[21].rowGreaterKnits = null;   // beliebig
        wideningRules[21].rowSmallerKnits = null;    // andere beliebig
        wideningRules[21].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[21].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[21].dirNextKnitRowUpSameLayer = CarriageDirection.Dir1;

        wideningRules[21].layerSequenceRowGreater = null;

        // Pfropfen
        wideningRules[22].type = ModuleSubTypes.WideningKwPlug;
        // Left side with an open middle.
        wideningRules[22].dirRowGreater = null;
        wideningRules[22].layerRowGreater = null;
        wideningRules[22].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[22].side = AttribSide.LeftSide;
        wideningRules[22].minLayerChanged = null;
        wideningRules[22].isBorderOpen = true;
        wideningRules[22].groupNr = 0;
        wideningRules[22].first = true;

        wideningRules[22].ruleNr = 22;
        wideningRules[22].hasMiddle = false;
        wideningRules[22].maxStep = 2;
        wideningRules[22].rowGreaterKnits = null;   // beliebig
        wideningRules[22].rowSmallerKnits = null;    // andere beliebig
        wideningRules[22].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[22].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[22].dirNextKnitRowUpSameLayer = CarriageDirection.Dir2;

        wideningRules[22].layerSequenceRowGreater = null;

        // Pfropfen
        wideningRules[23].type = ModuleSubTypes.WideningKwPlug;
        // Right side with an open middle.
        wideningRules[23].dirRowGreater = null;
        wideningRules[23].layerRowGreater = null;
        wideningRules[23].layerRowSmaller = null;     // unabhängig gleiches Layer gilt auch NULL als Layer1
        wideningRules[23].side = AttribSide.RightSide;
        wideningRules[23].minLayerChanged = null;
        wideningRules[23].isBorderOpen = true;
        wideningRules[23].groupNr = 0;
        wideningRules[23].first = true;

        wideningRules[23].ruleNr = 23;
        wideningRules[23].hasMiddle = false;
        wideningRules[23].maxStep = 2;
        wideningRules[23].rowGreaterKnits = null;   // beliebig
        wideningRules[23].rowSmallerKnits = null;    // andere beliebig
        wideningRules[23].shapeMiddleOpen = true;    // offene Mitte
        wideningRules[23].nextKnitRowDownIsOtherLayer = null;      // untere Reihe andere Layer?
        wideningRules[23].dirNextKnitRowUpSameLayer = CarriageDirection.Dir1;

        wideningRules[23].layerSequenceRowGreater = null;

        // Wellenzunahmen
        // Hin- und Zurück
        wideningRules[24].type = ModuleSubTypes.WideningKwStandardOpenEdge;
        // Open-edge rules test the layer of the measured row itself instead of the row above:
        // Layer2 for the left side and L1 for the right. They need knitting in that row, the next
        // knitting row down on the other layer, and a closed middle.
        wideningRules[24].dirRowGreater = null;
        wideningRules[24].layerRowGreater = null;
        wideningRules[24].layerRowSmaller = KwLayer.Layer2;
        wideningRules[24].side = AttribSide.LeftSide;
        wideningRules[24].minLayerChanged = null;
        wideningRules[24].isBorderOpen = false;
        wideningRules[24].groupNr = 0;
        wideningRules[24].first = true;

        wideningRules[24].ruleNr = 24;
        wideningRules[24].hasMiddle = false;
        wideningRules[24].maxStep = 2;
        wideningRules[24].rowGreaterKnits = null;  // Keine Abhängikeit von der oberen Reihe
        wideningRules[24].rowSmallerKnits = true;  // in Unterreihe gestrickt
        wideningRules[24].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[24].nextKnitRowDownIsOtherLayer = true;      // untere Reihe anderes Layer
        wideningRules[24].dirNextKnitRowUpSameLayer = null;

        wideningRules[24].layerSequenceRowGreater = null;

        // Hin- und Zurück
        wideningRules[25].type = ModuleSubTypes.WideningKwStandardOpenEdge;
        // Right-side counterpart with L1 in the measured row.
        wideningRules[25].dirRowGreater = null;
        wideningRules[25].layerRowGreater = null;
        wideningRules[25].layerRowSmaller = KwLayer.L1;
        wideningRules[25].side = AttribSide.RightSide;
        wideningRules[25].minLayerChanged = null;
        wideningRules[25].isBorderOpen = false;
        wideningRules[25].groupNr = 0;
        wideningRules[25].first = true;

        wideningRules[25].ruleNr = 25;
        wideningRules[25].hasMiddle = false;
        wideningRules[25].maxStep = 2;
        wideningRules[25].rowGreaterKnits = null;   // beliebig
        wideningRules[25].rowSmallerKnits = true;    // in Unterreihe gestrickt
        wideningRules[25].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[25].nextKnitRowDownIsOtherLayer = true;      // untere Reihe andere Layer?
        wideningRules[25].dirNextKnitRowUpSameLayer = null;
        wideningRules[25].layerSequenceRowGreater = null;

        // Hin- und Zurück
        wideningRules[26].type = ModuleSubTypes.WideningKwStandardOpenEdge;
        // Left side again with Layer2 in the measured row and a border that is not open.
        wideningRules[26].dirRowGreater = null;
        wideningRules[26].layerRowGreater = null;
        wideningRules[26].layerRowSmaller = KwLayer.Layer2;
        wideningRules[26].side = AttribSide.LeftSide;
        wideningRules[26].minLayerChanged = null;
        wideningRules[26].isBorderOpen = false;
        wideningRules[26].groupNr = 0;
        wideningRules[26].first = true;

        wideningRules[26].ruleNr = 26;
        wideningRules[26].hasMiddle = false;
        wideningRules[26].maxStep = 2;
        wideningRules[26].rowGreaterKnits = null;   // beliebig
        wideningRules[26].rowSmallerKnits = true;    // in Unterreihe gestrickt
        wideningRules[26].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[26].nextKnitRowDownIsOtherLayer = true;      // untere Reihe andere Layer?
        wideningRules[26].dirNextKnitRowUpSameLayer = null;
        wideningRules[26].layerSequenceRowGreater = null;

        // Hin- und Zurück
        wideningRules[27].type = ModuleSubTypes.WideningKwStandardOpenEdge;
        // Right side again with L1 in the measured row and a border that is not open.
        wideningRules[27].dirRowGreater = null;
        wideningRules[27].layerRowGreater = null;
        wideningRules[27].layerRowSmaller = KwLayer.L1;
        wideningRules[27].side = AttribSide.RightSide;
        wideningRules[27].minLayerChanged = null;
        wideningRules[27].isBorderOpen = false;
        wideningRules[27].groupNr = 0;
        wideningRules[27].first = true;

        wideningRules[27].ruleNr = 27;
        wideningRules[27].hasMiddle = false;
        wideningRules[27].maxStep = 2;
        wideningRules[27].rowGreaterKnits = null;   // beliebig
        wideningRules[27].rowSmallerKnits = true;    // in Unterreihe gestrickt
        wideningRules[27].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[27].nextKnitRowDownIsOtherLayer = true;      // untere Reihe andere Layer?
        wideningRules[27].dirNextKnitRowUpSameLayer = null;
        wideningRules[27].layerSequenceRowGreater = null;

        // Hin- und Zurück
        wideningRules[28].type = ModuleSubTypes.WideningKwStandardOpenEdge;
        // Rules 28 and 29 repeat the open-edge conditions for an open border.
        wideningRules[28].dirRowGreater = null;
        wideningRules[28].layerRowGreater = null;
        wideningRules[28].layerRowSmaller = KwLayer.Layer2;
        wideningRules[28].side = AttribSide.LeftSide;
        wideningRules[28].minLayerChanged = null;
        wideningRules[28].isBorderOpen = true;
        wideningRules[28].groupNr = 0;
        wideningRules[28].first = true;

        wideningRules[28].ruleNr = 28;
        wideningRules[28].hasMiddle = false;
        wideningRules[28].maxStep = 2;
        wideningRules[28].rowGreaterKnits = null;   // beliebig
        wideningRules[28].rowSmallerKnits = true;    // in Unterreihe gestrickt
        wideningRules[28].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[28].nextKnitRowDownIsOtherLayer = true;      // untere Reihe andere Layer?
        wideningRules[28].dirNextKnitRowUpSameLayer = null;
        wideningRules[28].layerSequenceRowGreater = null;

        // Hin- und Zurück
        wideningRules[29].type = ModuleSubTypes.WideningKwStandardOpenEdge;
        // Right-side open-border rule with L1 in the measured row; it is the last rule tried for
        // this type.
        wideningRules[29].dirRowGreater = null;
        wideningRules[29].layerRowGreater = null;
        wideningRules[29].layerRowSmaller = KwLayer.L1;
        wideningRules[29].side = AttribSide.RightSide;
        wideningRules[29].minLayerChanged = null;
        wideningRules[29].isBorderOpen = true;
        wideningRules[29].groupNr = 0;
        wideningRules[29].first = true;

        wideningRules[29].ruleNr = 29;
        wideningRules[29].hasMiddle = false;
        wideningRules[29].maxStep = 2;
        wideningRules[29].rowGreaterKnits = null;   // beliebig
        wideningRules[29].rowSmallerKnits = true;    // in Unterreihe gestrickt
        wideningRules[29].shapeMiddleOpen = false;    // geschlossene Mitte
        wideningRules[29].nextKnitRowDownIsOtherLayer = true;      // untere Reihe andere Layer?
        wideningRules[29].dirNextKnitRowUpSameLayer = null;

        wideningRules[29].layerSequenceRowGreater = null;
    }
}
