/*
 * Normalizes the per-row control values of a knitting pattern (carriage speed, main take-down and
 * auxiliary take-down) so that each stroke, a run of rows that share a stroke number, ends up with
 * one consistent set of values, and fills strokes that have none. Start collects the stroke ranges
 * into StrokeRanges, and every later helper reads that list by position. It then runs a fixed
 * sequence of steps on the pattern state: give transfer rows a speed key, derive take-downs for
 * transfer rows, equalize each multi-row stroke, set W0 on empty S0 rows, and take values from the
 * following stroke for S0 strokes. After that it propagates turn-back W0 values and fills the
 * remaining strokes from earlier ones. Each step reads what the previous steps wrote, so the order
 * matters.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public class ProcessUnitEqualizeStrokeValues : ProcessUnitTechnicBase, IProcessUnitEqualizeStrokeValues
    {
        /// <summary>
        /// Stroke ranges found by the last Start call, in the order GetControlDataRanges returns
        /// them. The helpers treat a position in this list as a stroke index, and "previous" and
        /// "following" stroke both mean neighbours in this list. Every private helper that reads it
        /// needs Start to have assigned it first.
        /// </summary>
        internal List<ControlDataRange> StrokeRanges;

        /// <summary>
        /// Carriage-speed key written into transfer rows, both by MsecForTransferRows (rows with no
        /// speed entry) and by SetCarriageSpeedForTransferRows (rows whose speed is still
        /// automatic).
        /// </summary>
        readonly Key16 keySpeedTransfer = (Key16)100;

        /// <summary>
        /// Kinds whose single manual value is copied across all rows of a stroke by EqualizeValues.
        /// </summary>
        readonly ControlDataKind[] allControlDataToAdjust = 
        {
            ControlDataKind.CarriageSpeed,
            ControlDataKind.TakeDownAuxiliary,
            ControlDataKind.TakeDownMain,
            // ControlDataKind.DriveParameter, (other version)
            // ControlDataKind.DriveParameterKnitting, (other version)
            // ControlDataKind.DriveParameterTransfer (other version)
        };

        /// <summary>
        /// Kinds that FillStrokesWithoutValuesWithPreviousStrokeValues copies into a stroke that
        /// has no manual value, taking them from an earlier stroke. In the shown code this is the
        /// same three kinds as the other two arrays.
        /// </summary>
        readonly ControlDataKind[] allControlDataToFillStrokesWithPreviousStrokeValues = 
        {
            ControlDataKind.CarriageSpeed,
            ControlDataKind.TakeDownAuxiliary,
            ControlDataKind.TakeDownMain,
            // ControlDataKind.PositionMainYarnGuide (other version)
        };

        /// <summary>
        /// Kinds that EqualizeValues forces back to automatic in rows that IsAutarcRow reports,
        /// before it picks values for the rest of the stroke.
        /// </summary>
        readonly ControlDataKind[] allControlDataToResetInAutarcRow = 
        {
            ControlDataKind.CarriageSpeed,
            ControlDataKind.TakeDownAuxiliary,
            ControlDataKind.TakeDownMain,
            // ControlDataKind.DriveParameterKnitting, (other version)
            // ControlDataKind.DriveParameterTransfer, (other version)
            // ControlDataKind.PositionMainYarnGuide (other version)
        };

        /// <summary>
        /// Returns the enum member name as text.
        /// </summary>
        public override string UnitAbbreviation { get { return EvidenceMessageKind.UnitArtificialDenseOutputAreaSpeed.ToString(); } }

        /// <summary>
        /// Runs the whole pipeline over every row, from index 0 to NrOfRows - 1.
        /// </summary>
        public override void Start()
        {
            Start(0, State.NrOfRows - 1);
        }
        /// <summary>
        /// Runs the pipeline on the inclusive row range. It does nothing when the state holds no
        /// machine data. Running MsecForTransferRows before stroke collection and
        /// TakeDownForTransferRows before EqualizeValues is needed: the take-downs written into
        /// transfer rows are manual values, so equalization then spreads them across their stroke.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            var machineData = State.FindMachineData();
            if (machineData == null)
            {
                return;
            }

            // True only for machines with pre-selection needle selection. This flag changes how S0
            // strokes are filled in three later steps.
            var isBmsMachine = (machineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection);

            // Setze MSec-Parameter auf Ueberfuehrung
            MsecForTransferRows(fromRowIndex, toRowIndex);

            // Finde alle Stroke-Ranges im angegebenen Bereich [fromRowIndex, toRowIndex]
            StrokeRanges = State.GetControlDataRanges(ControlDataKind.StrokeNumber, fromRowIndex, toRowIndex).ToList();

            if (StrokeRanges == null)
            {
                return;
            }

            // Abzug fuer alle Ueberfuehrungsreihen, die in einem Strich zusammen mit Strickreihen liegen
            TakeDownForTransferRows(fromRowIndex, toRowIndex);

            #region Mehrfachangebot der Steuerzeichen vereinheitlichen

            // Strokes of a single row have nothing to equalize and are skipped.
            foreach (var stroke in StrokeRanges)
            {
                if (stroke.FromRow != stroke.ToRow)
                {
                    EqualizeValues(stroke.FromRow, stroke.ToRow);
                }
            }

            #endregion

            #region Abzuege für Strichstuecke setzen

            // Stuecke ohne Abzugswerte (S0) -> W0
            SetW0ForS0Strokes(fromRowIndex, toRowIndex, isBmsMachine);

            #endregion

            // Setze die Automatikwerte im angegeben Bereich [fromRowIndex, toRowIndex]
            FillS0StrokeTakeDownValuesFromFollowingStrokeValues(isBmsMachine);
            // Runs after the S0 fill, so take-down keys copied into S0 strokes are also seen by
            // the turn-back walk.
            SetTurnBack(fromRowIndex, toRowIndex);
            // This runs after equalization, so it only reaches transfer rows whose speed is still
            // automatic at this point.
            SetCarriageSpeedForTransferRows(fromRowIndex, toRowIndex);
            // Runs last, so every value written by the earlier steps counts as an existing stroke
            // value here and is not overwritten.
            FillStrokesWithoutValuesWithPreviousStrokeValues(isBmsMachine);
        }

        /// <summary>
        /// Makes all rows of one stroke share one value per kind. If any row carries auxiliary
        /// take-down key 500, every row of the stroke gets that key. Rows that IsAutarcRow reports
        /// are reset to automatic and are kept out of the copying. For each kind in
        /// allControlDataToAdjust, one manual source row is chosen and its value is cloned into the
        /// other rows.
        /// </summary>
        private void EqualizeValues(int fromRowIndex, int toRowIndex)
        {
            bool autarcStartfaden = false;

            // Suche nach dem MS500-Startfaden
            for (int i = fromRowIndex; i <= toRowIndex; i++)
            {
                var row = State.GetRowByIndex(i);
                if (!row.IsDefault(ControlDataKind.TakeDownAuxiliary))
                {
                    // GetWriteable is used here only to read the key; this first loop changes
                    // nothing.
                    var td = (IControlDataTakeDownAuxiliaryRw)row.GetOrDefault(ControlDataKind.TakeDownAuxiliary).GetWriteable();
                    if (td.Key != null)
                    {
                        if (td.Key.Value.Key == 500)
                        {
                            autarcStartfaden = true;
                            break;
                        }
                    }
                }
            }

            if (autarcStartfaden)
            {
                // Sets the key on every row of the stroke, including rows that had no auxiliary
                // entry before.
                for (int i = fromRowIndex; i <= toRowIndex; i++)
                {
                    var row = State.GetRowByIndex(i);
                    var td = (IControlDataTakeDownAuxiliaryRw)row.GetOrDefault(ControlDataKind.TakeDownAuxiliary).GetWriteable();
                    td.SetKey((Key16)500);
                    row.Set(ControlDataKind.TakeDownAuxiliary, td);
                }
            }

            // Setze alle Autarckopf-Werte im Bereich der jeweiligen Vereinheitlichung auf Automatik.
            for (int i = toRowIndex; i >= fromRowIndex; i--)
            {
                var row = State.GetRowByIndex(i);
                if (IsAutarcRow(row))
                {
                    foreach (var kind in allControlDataToResetInAutarcRow)
                    {
                        if (!row.GetOrDefault(kind).IsAuto)
                        {
                            var dataRw = row.GetOrDefault(kind).GetWriteable();
                            dataRw.IsAuto = true;
                            row.Set(kind, dataRw);
                        }
                    }
                }
            }

            // Maps each kind to the row whose manual value will be copied. Kinds with no manual
            // value anywhere in the stroke get no entry and stay untouched.
            var dictOfValidKindsAndRows = new Dictionary<ControlDataKind, IRowData>();

            // The walk runs bottom-up, so the first manual row found is the last one in the
            // stroke. A transfer or cast-off-loop-sink source is later replaced by a knit row
            // found higher up that has a manual value. Example: rows 10..13 with manual speed at
            // 13 (transfer) and 11 (knit) and auto at 10 and 12. Row 13 is taken first, then row
            // 11 replaces it, so row 11's value is copied to rows 10..13.
            for (int i = toRowIndex; i >= fromRowIndex; i--)
            {
                var row = State.GetRowByIndex(i);
                foreach (var kind in allControlDataToAdjust)
                {
                    if (!row.GetOrDefault(kind).IsAuto)
                    {
                        if (!dictOfValidKindsAndRows.Keys.Contains(kind))
                        {
                            dictOfValidKindsAndRows.Add(kind, row);
                        }
                        else if (dictOfValidKindsAndRows[kind].IsTransferRow || dictOfValidKindsAndRows[kind].IsCastOffLoopSinkRow)
                        {
                            if (row.IsKnitRow)
                            {
                                dictOfValidKindsAndRows[kind] = row;
                            }
                        }
                    }
                }
            }


            foreach (var entry in dictOfValidKindsAndRows)
            {
                for (int i = fromRowIndex; i <= toRowIndex; i++)
                {
                    var row = State.GetRowByIndex(i);
                    if (!IsAutarcRow(row))
                    {
                        // Each target row gets its own clone, so later edits to one row do not
                        // reach the source row.
                        var dataRw = (IControlDataBaseRw)entry.Value.GetOrDefault(entry.Key).PhxClone();
                        row.Set(entry.Key, dataRw);
                    }
                }
            }
        }

        /// <summary>
        /// On machines without pre-selection, and only when the configuration's empty-stroke
        /// take-down is W0, every S0 row with an automatic main take-down gets instruction W0 with
        /// key/value 1. A missing configuration makes the flag false, so nothing is written.
        /// Despite the name, the check is made per row, not per stroke.
        /// </summary>
        private void SetW0ForS0Strokes(int fromRowIndex, int toRowIndex, bool isBmsMachine)
        {
            var SetAbsolutTakeDownWhenS0andW0 = (State.FindConfigurationData()?.TakeDownInEmptyStrokes == TakeDownInEmptyStrokesKind.W0);
            for (int i = fromRowIndex; i <= toRowIndex; i++)
            {
                var row = State.GetRowByIndex(i);
                if (row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction == IControlDataEnums.KnittingSystem.S0)
                {
                    if (!isBmsMachine)
                    {
                        if (SetAbsolutTakeDownWhenS0andW0)
                        {
                            var td = (IControlDataTakeDownMainRw)row.GetOrDefault(ControlDataKind.TakeDownMain).GetWriteable();
                            if(td.IsAuto)
                            {
                                td.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.W0);
                                td.SetKeyOrValue(1);
                                row.Set(ControlDataKind.TakeDownMain, td);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when the row's knitting-system instruction is S0. A null row gives false.
        /// </summary>
        private bool IsS0Row(IRowData row)
        {
            if (row != null)
            {
                if (row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction == IControlDataEnums.KnittingSystem.S0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the main take-down table keys whose turn-back for the current pattern is
        /// positive. For every row in range that uses such a key, it walks forward through the
        /// following rows and sets W0 with key/value 1 on rows in other strokes. Those rows must
        /// either already hold a manual W0 or hold another turn-back key.
        /// </summary>
        private void SetTurnBack(int fromRowIndex, int toRowIndex)
        {
            // Setze die Keys fuer die Abzugstabelle mit TurnBack-Werten in ein Array
            List<Key16> validKeys = new List<Key16>();

            foreach (var takeDownEntry in PatternProject.TableTakeDownMain)
            {
                var TurnBack = takeDownEntry.GetTurnBack(SinglePattern);
                // A missing turn-back stays null, and a null compares as not greater than 0, so
                // such entries are left out.
                int? tb = (TurnBack == null) ? null : (int)TurnBack;

                if (tb > 0)
                {
                    validKeys.Add(takeDownEntry.Key);
                }
            }

            foreach (var validKey in validKeys)
            {
                // Finde Reihen zu diesem Value und setze den Wert ggf. auf absolut
                for (int it = fromRowIndex; it <= toRowIndex; it++)
                {
                    var row = State.GetRowByIndex(it);
                    var keyAndValue = (IControlDataTakeDownMain)row.GetOrDefault(ControlDataKind.TakeDownMain);
                    if (keyAndValue.Key != null)
                    {
                        if (keyAndValue.Key.Value.Key == validKey.Key)
                        {
                            // The stroke number of the starting row stays fixed for the whole
                            // walk. Rows later in that same stroke are passed over without change.
                            var strokeNumberCurrentRow = (IControlDataStrokeNumber)row.GetOrDefault(ControlDataKind.StrokeNumber);

                            var nextRow = row;
                            // The walk is not limited to toRowIndex. It ends at the last row or at
                            // the first row in another stroke that has no key or a key without
                            // turn-back.
                            while ((nextRow = State.GetNextRow(nextRow)) != null)
                            {
                                if (IsAutarcRow(nextRow))
                                {
                                    continue;
                                }
                                var takeDown = (IControlDataTakeDownMain)nextRow.GetOrDefault(ControlDataKind.TakeDownMain);
                                var strokeNumberNextRow = (IControlDataStrokeNumber)nextRow.GetOrDefault(ControlDataKind.StrokeNumber);

                                int? strokeNumberCurrent = strokeNumberCurrentRow.Number;
                                int? strokeNumberNext = strokeNumberNextRow.Number;
                                if (strokeNumberCurrent != strokeNumberNext)
                                {
                                    bool setNewValueUnconditionally = false;
                                    // A manual W0 is overwritten in all cases, and the overwrite
                                    // also resets its key/value to 1.
                                    if (!takeDown.IsAuto)
                                    {
                                        if (takeDown.TakeDownMainInstruction == IControlDataEnums.TakeDownMain.W0)
                                        {
                                            setNewValueUnconditionally = true;
                                        }
                                    }
                                    if (!setNewValueUnconditionally)
                                    {
                                        if (takeDown.Key == null)
                                        {
                                            break;
                                        }
                                        if (!validKeys.Contains(takeDown.Key.Value))
                                        {
                                            break;
                                        }
                                    }

                                    var tdrw = (IControlDataTakeDownMainRw)nextRow.GetOrDefault(ControlDataKind.TakeDownMain).GetWriteable();
                                    tdrw.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.W0);
                                    tdrw.SetKeyOrValue(1);
                                    nextRow.Set(ControlDataKind.TakeDownMain, tdrw);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transfer rows whose carriage speed is automatic get the transfer speed key; rows with a
        /// manual speed are left alone.
        /// </summary>
        private void SetCarriageSpeedForTransferRows(int fromRowIndex, int toRowIndex)
        {
            for (int i = fromRowIndex; i <= toRowIndex; i++)
            {
                var row = State.GetRowByIndex(i);
                if (row.IsTransferRow)
                {
                    var csr = (IControlDataCarriageSpeedRw)row.GetOrDefault(ControlDataKind.CarriageSpeed).GetWriteable();
                    if (csr.IsAuto)
                    {
                        csr.SetKey(keySpeedTransfer);
                        row.Set(ControlDataKind.CarriageSpeed, csr);
                    }
                }
            }
        }

        /// <summary>
        /// For each stroke and each kind in allControlDataToFillStrokesWithPreviousStrokeValues, a
        /// stroke with no manual value copies from the nearest earlier stroke. A stroke that does
        /// have a value gets its default entries stored explicitly. The counter stkcount keeps the
        /// list position of the current stroke so that the neighbour searches can use it.
        /// </summary>
        private void FillStrokesWithoutValuesWithPreviousStrokeValues(bool isBmsMachine)
        {
            int stkcount = 0;
            foreach (var stroke in StrokeRanges)
            {
                foreach (var kind in allControlDataToFillStrokesWithPreviousStrokeValues)
                {
                    bool strokeHasValues = false;
                    for (int i = stroke.FromRow; i <= stroke.ToRow; i++)
                    {
                        var row = State.GetRowByIndex(i);
                        // On pre-selection machines, an S0 row's main take-down counts as present
                        // when a later stroke's first knit row supplies one. This keeps such S0
                        // strokes from being overwritten with the previous stroke's value.
                        if (isBmsMachine && IsS0Row(row) && kind == ControlDataKind.TakeDownMain && GetRowWithValueFromFollowingKnittingStroke(kind, stkcount, true) != null)
                        {
                            strokeHasValues = true;
                            break;
                        }
                        if(!row.GetOrDefault(kind).IsAuto)
                        {
                            strokeHasValues = true;
                            break;
                        }
                    }

                    if (!strokeHasValues)
                    {
                        var rowWhereToTake = GetRowWithValueFromPreviousKnittingStroke(kind, stkcount);

                        if(rowWhereToTake != null)
                        {
                            for (int i = stroke.FromRow; i <= stroke.ToRow; i++)
                            {
                                var row = State.GetRowByIndex(i);
                                // A source that only holds the default entry leads to the kind
                                // being removed from the target rows, so the stroke mirrors the
                                // source's lack of a value.
                                if (rowWhereToTake.IsDefault(kind))
                                {
                                    row.Remove(kind);
                                }
                                else
                                {
                                    var dataRw = (IControlDataBaseRw)rowWhereToTake.GetOrDefault(kind).PhxClone();
                                    row.Set(kind, dataRw);
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        // The stroke keeps its own values; default entries are only written into
                        // the rows as explicit entries.
                        for (int i = stroke.FromRow; i <= stroke.ToRow; i++)
                        {
                            var row = State.GetRowByIndex(i);
                            if (row.IsDefault(kind))
                            {
                                var dataRw = row.GetOrDefault(kind).GetWriteable();
                                row.Set(kind, dataRw);
                            }
                        }
                    }
                }
                stkcount++;
            }
        }

        /// <summary>
        /// Walks the strokes from last to first. Each stroke whose rows are all S0 with automatic
        /// main take-down takes its main take-down from the next stroke, or has it removed when
        /// that source holds only the default. Because the walk goes backwards, a following S0
        /// stroke has already been filled when an earlier one looks at it. When the flag is false,
        /// the first row of that stroke is accepted as the source.
        /// </summary>
        private void FillS0StrokeTakeDownValuesFromFollowingStrokeValues(bool isBmsOrCesMachine)
        {
            for (int i = StrokeRanges.Count - 1; i >= 0; i--)
            {
                var stroke = StrokeRanges[i];

                // Pruefe ob S0-Strich ohne Abzuege
                bool IsS0WithoutAbzug = true;
                for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                {
                    var row = State.GetRowByIndex(j);
                    if (!IsS0Row(row))
                    {
                        IsS0WithoutAbzug = false;
                        break;
                    }
                    if (!row.GetOrDefault(ControlDataKind.TakeDownMain).IsAuto)
                    {
                        IsS0WithoutAbzug = false;
                        break;
                    }
                }

                // The flag stays true only when every row is S0 and none has a manual main
                // take-down.
                if (IsS0WithoutAbzug)
                {
                    IRowData rowWhereToTakeAbzug;
                    if (isBmsOrCesMachine)
                    {
                        // With the flag true only the first knit row of each following stroke is a
                        // candidate; otherwise the first row of the stroke is used.
                        rowWhereToTakeAbzug = GetRowWithValueFromFollowingKnittingStroke(ControlDataKind.TakeDownMain, i, true);
                    }
                    else
                    {
                        rowWhereToTakeAbzug = GetRowWithValueFromFollowingKnittingStroke(ControlDataKind.TakeDownMain, i, false);
                    }

                    if (rowWhereToTakeAbzug != null)
                    {
                        for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                        {
                            var row = State.GetRowByIndex(j);
                            if (rowWhereToTakeAbzug.IsDefault(ControlDataKind.TakeDownMain))
                            {
                                row.Remove(ControlDataKind.TakeDownMain);
                            }
                            else
                            {
                                var dataRw = (IControlDataBaseRw)rowWhereToTakeAbzug.GetOrDefault(ControlDataKind.TakeDownMain).PhxClone();
                                row.Set(ControlDataKind.TakeDownMain, dataRw);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each stroke whose main take-downs, or whose auxiliary take-downs, are all automatic,
        /// it fills the transfer and cast-off-loop-sink rows of that stroke. The value comes from a
        /// neighbouring row through SetValidTakeDown. Whether to search forward or backward depends
        /// on the strokes directly before and after.
        /// </summary>
        private void TakeDownForTransferRows(int fromRowIndex, int toRowIndex)
        {
            // Keeps only strokes that lie fully inside the given row range.
            var allStrokesInRange = StrokeRanges.Where(entry => entry.FromRow >= fromRowIndex && entry.ToRow <= toRowIndex);

            foreach (var stroke in allStrokesInRange)
            {
                // Durchsuche alle Reihen des Strichstuecks in der Abzugszeile nach Gueltigkeit -> flag
                bool AbzugListe = true;

                for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                {
                    var row = State.GetRowByIndex(j);
                    if (!row.GetOrDefault(ControlDataKind.TakeDownMain).IsAuto)
                    {
                        AbzugListe = false;
                        break;
                    }
                }

                // Durchsuche alle Reihen des Strichstuecks in der Abzuegezeile 2 nach Gueltigkeit -> flag2
                bool AbzugSonder = true;

                for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                {
                    var row = State.GetRowByIndex(j);

                    if (!row.GetOrDefault(ControlDataKind.TakeDownAuxiliary).IsAuto)
                    {
                        AbzugSonder = false;
                        break;
                    }
                }

                // Wenn flag || flag2
                if (AbzugListe || AbzugSonder)
                {
                    // Durchsuche das Ende des vorherigen Strickstuecks -> flag3
                    // Wenn Strickreihen gefunden werden, Abbruch der Suche -> flag3 = false
                    bool prevHasOnlyNonKnitRowsInBetween = true;
                    // Adjacent stroke only: null when no stroke ends exactly at the row before,
                    // and in that case the previous side counts as having no knit rows.
                    var prevStroke = StrokeRanges.FirstOrDefault(entry => entry.ToRow == stroke.FromRow - 1);
                    if (prevStroke != null)
                    {
                        for (int j = prevStroke.FromRow; j <= prevStroke.ToRow; j++)
                        {
                            var row = State.GetRowByIndex(j);
                            if (row.IsKnitRow)
                            {
                                prevHasOnlyNonKnitRowsInBetween = false;
                                break;
                            }
                        }
                    }

                    // Durchsuche den Anfang des naechsten Strichstuecks -> flag4
                    // Wenn Strickreihen mit Abzug gefunden werden, Abbruch der Suche -> flag4 = false
                    // Wenn Strickreihen ohne Abzug gefunden werden dann flag3 = false
                    bool nextHasOnlyNonKnitRowsInBetween = true;
                    bool nextHasAbzugListe = true;
                    bool nextKnitRowIsS0Sonder = true;
                    // Only the first knit row of the next stroke is inspected. If that stroke has
                    // no knit row, all three flags stay true.
                    var nextStroke = StrokeRanges.FirstOrDefault(entry => entry.FromRow == stroke.ToRow + 1);
                    if (nextStroke != null)
                    {
                        for (int j = nextStroke.FromRow; j <= nextStroke.ToRow; j++)
                        {
                            var row = State.GetRowByIndex(j);
                            if (row.IsKnitRow)
                            {
                                nextHasOnlyNonKnitRowsInBetween = false;

                                if (row.GetOrDefault(ControlDataKind.TakeDownMain).IsAuto)
                                {
                                    nextHasAbzugListe = false;
                                }

                                // An auxiliary value that is manual stops the scan with
                                // nextKnitRowIsS0Sonder still true; an automatic one sets it to
                                // false.
                                if (!row.GetOrDefault(ControlDataKind.TakeDownAuxiliary).IsAuto)
                                {
                                    break;
                                }

                                nextKnitRowIsS0Sonder = false;

                                break;
                            }
                        }
                    }

                    // Wenn flag4 sagt nein dann flag2 = false
                    bool conditionForSonderStillMet = true;

                    // The forward search is chosen when the previous stroke has no knit rows and
                    // the next stroke's first knit row has a manual main take-down.
                    if (!nextHasOnlyNonKnitRowsInBetween && nextHasAbzugListe && prevHasOnlyNonKnitRowsInBetween)
                    {
                        conditionForSonderStillMet = false;
                    }

                    // Wenn flag4 sagt nein dann flag = false
                    bool conditionForListeStillMet = true;

                    // Same rule for the auxiliary kind: the forward search is chosen when that
                    // knit row has a manual auxiliary take-down and the previous stroke has no
                    // knit rows.
                    if (!nextHasOnlyNonKnitRowsInBetween && nextKnitRowIsS0Sonder && prevHasOnlyNonKnitRowsInBetween)
                    {
                        conditionForListeStillMet = false;
                    }

                    // Setze alle Reihen des Strichstuecks auf den MS-Wert der Ueberfuehrung
                    if (AbzugListe)
                    {
                        for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                        {
                            var row = State.GetRowByIndex(j);

                            if (!row.IsTransferRow && !row.IsCastOffLoopSinkRow)
                            {
                                continue;
                            }

                            // The main take-down search direction comes from
                            // conditionForSonderStillMet, which was built from the next stroke's
                            // main take-down.
                            SetValidTakeDown(row, !conditionForSonderStillMet, true);
                        }
                    }

                    if (AbzugSonder)
                    {
                        for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                        {
                            var row = State.GetRowByIndex(j);

                            if (!row.IsTransferRow && !row.IsCastOffLoopSinkRow)
                            {
                                continue;
                            }

                            // The auxiliary search direction comes from conditionForListeStillMet,
                            // which was built from the next knit row's auxiliary take-down.
                            SetValidTakeDown(row, !conditionForListeStillMet, false);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Transfer rows that have no carriage-speed entry at all get the transfer speed key. This
        /// runs before any stroke work, so the equalization step sees these rows as having values.
        /// </summary>
        private void MsecForTransferRows(int fromRowIndex, int toRowIndex)
        {
            for (int i = fromRowIndex; i <= toRowIndex; i++)
            {
                var row = State.GetRowByIndex(i);
                if (row.IsTransferRow && row.IsDefault(ControlDataKind.CarriageSpeed))
                {
                    var csr = row.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed).GetWriteable();
                    csr.SetKey(keySpeedTransfer);
                    row.Set(ControlDataKind.CarriageSpeed, csr);
                }
            }
        }

        /// <summary>
        /// Copies a take-down into the row from the nearest row in the chosen direction (next when
        /// true, previous when false), for main when true and auxiliary when false. Automatic
        /// neighbours are skipped. The first neighbour with a manual value and a non-S0 knitting
        /// system supplies a clone. Reaching a neighbour that holds only the default entry removes
        /// the kind from the row and ends the search. If no row qualifies, the row keeps what it
        /// had.
        /// </summary>
        private void SetValidTakeDown(IRowData row, bool next, bool main)
        {
            if (main)
            {
                if (next)
                {
                    var nextRow = row;
                    while ((nextRow = State.GetNextRow(nextRow)) != null)
                    {
                        if (nextRow.IsDefault(ControlDataKind.TakeDownMain))
                        {
                            row.Remove(ControlDataKind.TakeDownMain);
                            break;
                        }

                        var ks = nextRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                        var td = (IControlDataTakeDownMainRw)nextRow.GetOrDefault(ControlDataKind.TakeDownMain).PhxClone();

                        // skip automatic values
                        if (td.IsAuto) continue;

                        if (ks.KnittingSystemInstruction.Value != IControlDataEnums.KnittingSystem.S0)
                        {
                            row.Set(ControlDataKind.TakeDownMain, td);
                            break;
                        }
                    }
                }
                else
                {
                    var previousRow = row;
                    while ((previousRow = State.GetPreviousRow(previousRow)) != null)
                    {
                        if (previousRow.IsDefault(ControlDataKind.TakeDownMain))
                        {
                            row.Remove(ControlDataKind.TakeDownMain);
                            break;
                        }

                        var ks = previousRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                        var td = (IControlDataTakeDownMainRw)previousRow.GetOrDefault(ControlDataKind.TakeDownMain).PhxClone();

                        // skip automatic values
                        if (td.IsAuto) continue;

                        // In this branch only, a neighbour whose knitting-system instruction is
                        // null is also passed over.
                        if (ks.KnittingSystemInstruction != null && ks.KnittingSystemInstruction != IControlDataEnums.KnittingSystem.S0)
                        {
                            row.Set(ControlDataKind.TakeDownMain, td);
                            break;
                        }
                    }
                }
            }
            else
            {
                if (next)
                {
                    var nextRow = row;
                    while ((nextRow = State.GetNextRow(nextRow)) != null)
                    {
                        if (nextRow.IsDefault(ControlDataKind.TakeDownAuxiliary))
                        {
                            row.Remove(ControlDataKind.TakeDownAuxiliary);
                            break;
                        }

                        var ks = nextRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                        var td = (IControlDataTakeDownAuxiliaryRw)nextRow.GetOrDefault(ControlDataKind.TakeDownAuxiliary).PhxClone();

                        // skip automatic values
                        if (td.IsAuto) continue;

                        if (ks.KnittingSystemInstruction.Value != IControlDataEnums.KnittingSystem.S0)
                        {
                            row.Set(ControlDataKind.TakeDownAuxiliary, td);
                            break;
                        }
                    }
                }
                else
                {
                    var previousRow = row;
                    while ((previousRow = State.GetPreviousRow(previousRow)) != null)
                    {
                        if (previousRow.IsDefault(ControlDataKind.TakeDownAuxiliary))
                        {
                            row.Remove(ControlDataKind.TakeDownAuxiliary);
                            break;
                        }

                        var ks = previousRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                        var td = (IControlDataTakeDownAuxiliaryRw)previousRow.GetOrDefault(ControlDataKind.TakeDownAuxiliary).PhxClone();

                        // skip automatic values
                        if (td.IsAuto) continue;

                        if (ks.KnittingSystemInstruction.Value != IControlDataEnums.KnittingSystem.S0)
                        {
                            row.Set(ControlDataKind.TakeDownAuxiliary, td);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the earlier strokes, nearest first, and looks only at the first knit row of
        /// each. It returns the first such row whose value is manual or only the default. Strokes
        /// without knit rows are skipped, and when nothing is found it returns null.
        /// </summary>
        private IRowData GetRowWithValueFromPreviousKnittingStroke(ControlDataKind kind, int strokeIndex)
        {
            for(int i= strokeIndex-1; i>= 0; i--)
            {
                var stroke = StrokeRanges[i];
                IRowData rowWithKnitting = null;

                for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                {
                    var row = State.GetRowByIndex(j);
                    if(row.IsKnitRow)
                    {
                        rowWithKnitting = row;
                        break;
                    }
                }
                if (rowWithKnitting != null)
                {
                    if(!rowWithKnitting.GetOrDefault(kind).IsAuto||rowWithKnitting.IsDefault(kind))
                    {
                        return rowWithKnitting;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the strokes after strokeIndex, nearest first. It takes the first knit row of
        /// each, or just the first row when searchOnlyForKnitingRows is false. It returns the first
        /// row whose value is manual or only the default, or null when none matches.
        /// </summary>
        private IRowData GetRowWithValueFromFollowingKnittingStroke(ControlDataKind kind, int strokeIndex,bool searchOnlyForKnitingRows)
        {
            for (int i = strokeIndex + 1; i < StrokeRanges.Count; i++)
            {
                var stroke = StrokeRanges[i];
                IRowData rowWithKnitting = null;

                for (int j = stroke.FromRow; j <= stroke.ToRow; j++)
                {
                    var row = State.GetRowByIndex(j);
                    if (!searchOnlyForKnitingRows || row.IsKnitRow)
                    {
                        rowWithKnitting = row;
                        break;
                    }
                }
                if (rowWithKnitting != null)
                {
                    // A default entry counts as a match so that callers can remove the kind from
                    // the target rows instead of skipping the fill.
                    if (!rowWithKnitting.GetOrDefault(kind).IsAuto || rowWithKnitting.IsDefault(kind))
                    {
                        return rowWithKnitting;
                    }
                }
            }
            return null;
        }

        private bool IsAutarcRow(IRowData row)
        {
            var knittingSystemCurrentRow = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            if (false /* knittingSystemCurrentRow.KnittingSystemInstruction == IControlDataEnums.KnittingSystem.Selvedge1Autarc: other version */ || false /* knittingSystemCurrentRow.KnittingSystemInstruction == IControlDataEnums.KnittingSystem.Selvedge2Autarc: other version */)
            {
                return true;
            }
            return false;
        }
    }
}
