/*
 * Rewrites the key references stored in one state so that they point into the target project's
 * tables instead of the source project's. For every row, each keyed control data kind is read and
 * skipped when its key is zero. Otherwise the key is passed with both projects' tables to the
 * matching Localize…TableItem method and written back through a writeable value only if the
 * numeric key changed. Key lists such as cycles and sintral print are patched slot by slot. Needle
 * data arrays take two passes: their distinct occurrences are localized first, which fills a
 * mapping dictionary on the instance, and then every cell is replaced through that dictionary.
 * Columns follow after all rows, for column cycles only. This method never clears the
 * dictionaries, so entries added for one row are still there for later rows.
 */
namespace Phx.Components.Business.Localizing
{
    using System.Linq;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;
    using Phx.Extensions;

    /// <summary>
    /// Provides the 'Localizé' process used to convert all KeIds in a
    /// pattern from one project Knitting Element collection to another.
    /// </summary>
    internal partial class Localizer : ILocalizer
    {
        /// <summary>
        /// Rewrites every table, arrangement and knitting-element key in the rows and columns of
        /// the state from sourceProject to targetProject. The mapping dictionaries on this instance
        /// are filled and read along the way, so they must stay alive for the whole call.
        /// </summary>
        private void LocalizeItemsOfState(
            IStateDataBase state,
            IPatternProjectData sourceProject,
            IPatternProjectData targetProject,
            ISinglePatternData? targetSinglePattern = null)
        {
            // A source state that belongs to no single pattern, and a call without a target single
            // pattern, both pass Key16.Empty. The table localizers then resolve entries at project
            // level.
            var sourceSinglePatternKey = (state as ISinglePatternStateDataBase)?.SinglePattern.Key ?? Key16.Empty;
            // The two single-pattern keys are independent. A source state that belongs to a single
            // pattern still gets Key16.Empty as the target key when no targetSinglePattern is
            // passed.
            var targetSinglePatternKey = targetSinglePattern?.Key ?? Key16.Empty;


            // Each row is handled in a fixed order: single-key control data first, with the key
            // lists for cycles and sintral print among them, then the needle arrays. The kinds are
            // independent of each other, except that the stitch length control data and the needle
            // stitch length arrays both go through LocalizeStitchLengthTableItem.
            foreach (var rowData in state.Rows)
            {
                #region ---- control data carriage speed
                                // GetOrDefault lets the value be read without checking first
                                // whether the row holds it. The key test below alone decides
                                // whether anything is done.
                                var carriageSpeedWithoutCheckedKey = rowData.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);

                // A key of zero means no table entry is referenced, and such an entry is skipped.
                // A missing Key is treated as Key16.Empty.
                if ((carriageSpeedWithoutCheckedKey.Key ?? Key16.Empty) is var carriageSpeedKey && carriageSpeedKey.Key != 0)
                {
                    // Example: a row that references carriage speed entry 5, whose counterpart in
                    // the target table is entry 9, gets 9. If the counterpart is also 5, the row
                    // is left as it is.
                    var mappedKey = this.LocalizeCarriageSpeedTableItem(
                                        sourceProject.TableCarriageSpeed,
                                        targetProject.TableCarriageSpeed,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        carriageSpeedKey);

                    // The row is written only when the key changes, so entries that already match
                    // the target are left untouched.
                    if (mappedKey.Key != carriageSpeedKey.Key)
                    {
                        // These three steps always go together: GetWriteable, SetKey with the
                        // mapped key, and Set under the same ControlDataKind. The change reaches
                        // the row only through Set.
                        var buf = carriageSpeedWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.CarriageSpeed,
                            buf);
                    }
                }
                #endregion

                #region ---- control data racking correction
                // Racking correction follows the carriage speed steps with its own table pair. A
                // row whose racking key is zero keeps it, even when other kinds of the same row
                // are remapped.
                var rackingCorrectionWithoutCheckedKey = rowData.GetOrDefault<IControlDataRackingCorrection>(
                                                             ControlDataKind.RackingCorrection);

                // The null-coalescing keeps the pattern variable non-null, so
                // rackingCorrectionKey.Key can be read whatever the row holds.
                if ((rackingCorrectionWithoutCheckedKey.Key ?? Key16.Empty) is var rackingCorrectionKey && rackingCorrectionKey.Key != 0)

                {
                    var mappedKey = this.LocalizeRackingCorrectionTableItem(
                                        sourceProject.TableRackingCorrection,
                                        targetProject.TableRackingCorrection,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        rackingCorrectionKey);

                    // Only the numeric Key is compared. A mapped key that has the same number but
                    // differs in some other part is not written.
                    if (mappedKey.Key != rackingCorrectionKey.Key)
                    {
                        var buf = rackingCorrectionWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.RackingCorrection,
                            buf);
                    }
                }
                #endregion

                #region ---- control data presser foot correction
                // Presser foot correction uses its own table pair. Its result does not depend on
                // the racking correction mapping above.
                var presserFootCorrectionWithoutCheckedKey = rowData.GetOrDefault<IControlDataPresserFootCorrection>(
                                                                 ControlDataKind.PresserFootCorrection);

                if ((presserFootCorrectionWithoutCheckedKey.Key ?? Key16.Empty) is var presserFootCorrectionKey
                    && presserFootCorrectionKey.Key != 0)

                {
                    var mappedKey = this.LocalizePresserFootCorrectionTableItem(
                                        sourceProject.TablePresserFootCorrection,
                                        targetProject.TablePresserFootCorrection,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        presserFootCorrectionKey);

                    if (mappedKey.Key != presserFootCorrectionKey.Key)
                    {
                        var buf = presserFootCorrectionWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.PresserFootCorrection,
                            buf);
                    }
                }
                #endregion

                #region ---- control data reclaiming front
                // The front value is written back under ReclaimingFront only. The rear block below
                // writes ReclaimingRear, so each side is changed independently.
                var reclaimingWithoutCheckedKey = rowData.GetOrDefault<IControlDataReclaimingFront>(
                                                      ControlDataKind.ReclaimingFront);

                if ((reclaimingWithoutCheckedKey.Key ?? Key16.Empty) is var reclaimingKey && reclaimingKey.Key != 0)

                {
                    var mappedKey = this.LocalizeReclaimingTableItem(
                                        sourceProject.TableReclaiming,
                                        targetProject.TableReclaiming,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        reclaimingKey);

                    if (mappedKey.Key != reclaimingKey.Key)
                    {
                        var buf = reclaimingWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.ReclaimingFront,
                            buf);
                    }
                }
                #endregion

                #region ---- control data reclaiming rear
                var reclaimingRearWithoutCheckedKey = rowData.GetOrDefault<IControlDataReclaimingRear>(
                                                          ControlDataKind.ReclaimingRear);

                if ((reclaimingRearWithoutCheckedKey.Key ?? Key16.Empty) is var reclaimingRearKey && reclaimingRearKey.Key != 0)

                {
                    // Front and rear reclaiming share one table, so both are mapped through the
                    // same localizer.
                    var mappedKey = this.LocalizeReclaimingTableItem(
                                        sourceProject.TableReclaiming,
                                        targetProject.TableReclaiming,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        reclaimingRearKey);

                    if (mappedKey.Key != reclaimingRearKey.Key)
                    {
                        var buf = reclaimingRearWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.ReclaimingRear,
                            buf);
                    }
                }
                #endregion

                #region ---- control data stitch length front
                // Front and rear stitch length, and the needle stitch length arrays further down,
                // all map against TableStitchLength of both projects.
                var stitchLengthFrontWithoutCheckedKey = rowData.GetOrDefault<IControlDataStitchLengthFront>(
                                                             ControlDataKind.StitchLengthFront);

                if ((stitchLengthFrontWithoutCheckedKey.Key ?? Key16.Empty) is var stitchLengthFrontKey && stitchLengthFrontKey.Key != 0)

                {
                    // Example: with stitch length entry 3 mapped to 8 here, a needle stitch length
                    // cell holding 3 in this row becomes 8 as well, provided
                    // _mappingStitchLengthKey holds that pair.
                    var mappedKey = this.LocalizeStitchLengthTableItem(
                                        sourceProject.TableStitchLength,
                                        targetProject.TableStitchLength,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        stitchLengthFrontKey);

                    if (mappedKey.Key != stitchLengthFrontKey.Key)
                    {
                        var buf = stitchLengthFrontWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.StitchLengthFront,
                            buf);
                    }
                }
                #endregion

                #region ---- control data stitch length rear
                var stitchLengthRearWithoutCheckedKey = rowData.GetOrDefault<IControlDataStitchLengthRear>(
                                                            ControlDataKind.StitchLengthRear);

                if ((stitchLengthRearWithoutCheckedKey.Key ?? Key16.Empty) is var stitchLengthRearKey && stitchLengthRearKey.Key != 0)

                {
                    var mappedKey = this.LocalizeStitchLengthTableItem(
                                        sourceProject.TableStitchLength,
                                        targetProject.TableStitchLength,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        stitchLengthRearKey);

                    if (mappedKey.Key != stitchLengthRearKey.Key)
                    {
                        var buf = stitchLengthRearWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.StitchLengthRear,
                            buf);
                    }
                }
                #endregion

                #region ---- control data stitch length second front
                // The second stitch length kinds use TableStitchLengthSecond, a table separate
                // from TableStitchLength. The same numeric key in both tables is therefore mapped
                // independently in each.
                var stitchLengthSecondFrontWithoutCheckedKey = rowData.GetOrDefault<IControlDataStitchLengthSecondFront>(
                                                                   ControlDataKind.StitchLengthSecondFront);

                if ((stitchLengthSecondFrontWithoutCheckedKey.Key ?? Key16.Empty) is var stitchLengthSecondFrontKey
                    && stitchLengthSecondFrontKey.Key != 0)

                {
                    var mappedKey = this.LocalizeStitchLengthSecondTableItem(
                                        sourceProject.TableStitchLengthSecond,
                                        targetProject.TableStitchLengthSecond,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        stitchLengthSecondFrontKey);

                    if (mappedKey.Key != stitchLengthSecondFrontKey.Key)
                    {
                        var buf = stitchLengthSecondFrontWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.StitchLengthSecondFront,
                            buf);
                    }
                }
                #endregion

                #region ---- control data stitch length second rear
                var stitchLengthSecondRearWithoutCheckedKey = rowData.GetOrDefault<IControlDataStitchLengthSecondRear>(
                                                                  ControlDataKind.StitchLengthSecondRear);

                if ((stitchLengthSecondRearWithoutCheckedKey.Key ?? Key16.Empty) is var stitchLengthSecondRearKey
                    && stitchLengthSecondRearKey.Key != 0)

                {
                    var mappedKey = this.LocalizeStitchLengthSecondTableItem(
                                        sourceProject.TableStitchLengthSecond,
                                        targetProject.TableStitchLengthSecond,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        stitchLengthSecondRearKey);

                    if (mappedKey.Key != stitchLengthSecondRearKey.Key)
                    {
                        var buf = stitchLengthSecondRearWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.StitchLengthSecondRear,
                            buf);
                    }
                }
                #endregion

                #region ---- control data cycles
                // Cycles hold a list of keys rather than one key, so there is no presence test.
                // GetWriteable and Keys run for every row, and the row is written only when at
                // least one slot changed.
                var cyclesWithoutCheckedKey = rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                var buf3 = cyclesWithoutCheckedKey.GetWriteable();
                var keysArray = buf3.Keys;
                // Declared inside the row loop, so the flag starts out false for every row.
                var isModifiedC = false;

                // The loop reads keys from the read-only instance and writes into the writeable
                // copy. For duplicate keys, each pass replaces the first slot that still holds the
                // old value, so every duplicate is remapped in turn.
                foreach (var key in cyclesWithoutCheckedKey.Keys)
                {
                    // Zero entries are not localized and stay at their positions in the list.
                    if (key.Key != 0)
                    {
                        // Example: keys [3, 0, 3] with 3 mapped to 7. The first 3 turns slot 0
                        // into 7. The 0 is skipped. The second 3 finds slot 0 already holding 7,
                        // so slot 2 becomes 7, giving [7, 0, 7].
                        var mappedKey = this.LocalizeCycleTableItem(
                                            sourceProject.TableCycle,
                                            targetProject.TableCycle,
                                            sourceSinglePatternKey,
                                            targetSinglePatternKey,
                                            key);

                        if (mappedKey.Key != key.Key)
                        {
                            for (var i = 0; i < keysArray.Length; i++)
                            {
                                if (keysArray[i].Key == key.Key)
                                {
                                    // This relies on mapped keys never equalling another
                                    // unprocessed source key. If they did, a later pass could
                                    // overwrite an already mapped slot.
                                    keysArray[i] = mappedKey;
                                    isModifiedC = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // The writeable buffer is rebuilt from the array only when a slot changed. Rows
                // with no changed cycle key keep their original data.
                if (isModifiedC)
                {
                    // Clear runs before the re-add because keysArray is the buffer's Keys. This
                    // assumes Keys returns a separate array, since otherwise Clear would empty
                    // what is being re-added.
                    buf3.Clear();
                    // The keys are added back in array order, so unchanged and mapped keys keep
                    // their positions.
                    EnumerableTExtension.ForEach(keysArray, buf3.Add);
                    rowData.Set(ControlDataKind.Cycles, buf3);
                }
                #endregion

                #region ---- control data take down auxiliary
                // Take-down auxiliary and take-down main use separate tables,
                // TableTakeDownAuxiliary and TableTakeDownMain, and separate row kinds.
                var takeDownAuxiliaryWithoutCheckedKey = rowData.GetOrDefault<IControlDataTakeDownAuxiliary>(
                                                             ControlDataKind.TakeDownAuxiliary);

                if ((takeDownAuxiliaryWithoutCheckedKey.Key ?? Key16.Empty) is var takeDownAuxiliaryKey
                    && takeDownAuxiliaryKey.Key != 0)

                {
                    // Take-down auxiliary passes both single-pattern keys like the other keyed
                    // tables, and it stores the result through SetKey.
                    var mappedKey = this.LocalizeTakeDownAuxiliaryTableItem(
                                        sourceProject.TableTakeDownAuxiliary,
                                        targetProject.TableTakeDownAuxiliary,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        takeDownAuxiliaryKey);

                    if (mappedKey.Key != takeDownAuxiliaryKey.Key)
                    {
                        var buf = takeDownAuxiliaryWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.TakeDownAuxiliary,
                            buf);
                    }
                }
                #endregion

                #region ---- control data take down main
                var takeDownMainWithoutCheckedKey = rowData.GetOrDefault<IControlDataTakeDownMain>(
                                                        ControlDataKind.TakeDownMain);

                if ((takeDownMainWithoutCheckedKey.Key ?? Key16.Empty) is var takeDownMainKey && takeDownMainKey.Key != 0)

                {
                    var mappedKey = this.LocalizeTakeDownMainTableItem(
                                        sourceProject.TableTakeDownMain,
                                        targetProject.TableTakeDownMain,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        takeDownMainKey);

                    if (mappedKey.Key != takeDownMainKey.Key)
                    {
                        var buf = takeDownMainWithoutCheckedKey.GetWriteable();

                        // Unlike the other tables, take-down main stores through SetKeyOrValue
                        // with the raw numeric key.
                        buf.SetKeyOrValue(mappedKey.Key);

                        rowData.Set(
                            ControlDataKind.TakeDownMain,
                            buf);
                    }
                }
                #endregion

                #region ---- control data needle bed distance
                // The value is read once and used both for the key test and for GetWriteable.
                var needleBedDistance = rowData.GetOrDefault<IControlDataNeedleBedDistance>(
                                            ControlDataKind.NeedleBedDistance);

                if ((needleBedDistance.Key ?? Key16.Empty) is var needleBedDistanceKey && needleBedDistanceKey.Key != 0)

                {
                    // Needle bed distance is mapped without single-pattern keys, unlike the tables
                    // above, so its entries are matched only between the two project tables.
                    var mappedKey = this.LocalizeNeedleBedDistanceTableItem(
                                        sourceProject.TableNeedleBedDistance,
                                        targetProject.TableNeedleBedDistance,
                                        needleBedDistanceKey);

                    // Example: source entry 2 matched to target entry 6 gives 6 in every row that
                    // references 2, whichever single pattern the state belongs to, because no
                    // single-pattern key reaches this localizer.
                    if (mappedKey.Key != needleBedDistanceKey.Key)
                    {
                        var buf = needleBedDistance.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.NeedleBedDistance,
                            buf);
                    }
                }
                #endregion

                #region ---- control data sintral print
                // Sintral print is a key list like cycles and uses the same slot replacement, with
                // its own buf2 buffer and isModified flag.
                var sintralPrintWithoutCheckedKey = rowData.GetOrDefault<IControlDataSintralPrint>(
                                                        ControlDataKind.SintralPrint);
                var buf2 = sintralPrintWithoutCheckedKey.GetWriteable();
                // keysArray is reused from the cycles block and from here on holds buf2's keys.
                // The cycles data has already been stored by then, when it changed.
                keysArray = buf2.Keys;

                var isModified = false;

                foreach (var key in sintralPrintWithoutCheckedKey.Keys)
                {
                    if (key.Key != 0)
                    {
                        // Sintral print entries are also matched without single-pattern keys.
                        var mappedKey = this.LocalizeSintralPrintTableItem(
                                            sourceProject.TableSintralPrint,
                                            targetProject.TableSintralPrint,
                                            key);

                        if (mappedKey.Key != key.Key)
                        {
                            for (var i = 0; i < keysArray.Length; i++)
                            {
                                if (keysArray[i].Key == key.Key)
                                {
                                    keysArray[i] = mappedKey;
                                    isModified = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // The list is rebuilt and the row written only when a slot changed. A list whose
                // keys are all zero or all unchanged leaves the sintral print data as read.
                if (isModified)
                {
                    buf2.Clear();
                    EnumerableTExtension.ForEach(keysArray, buf2.Add);
                    rowData.Set(ControlDataKind.SintralPrint, buf2);
                }
                #endregion

                #region ---- control data row sintral function
                // Row sintral function calls map against TableRowSintralFunctionCall and, like
                // needle bed distance and sintral print, without single-pattern keys.
                var rowSintralFunctionWithoutCheckedKey = rowData.GetOrDefault<IControlDataSintralFunction>(
                                                              ControlDataKind.SintralFunction);

                if ((rowSintralFunctionWithoutCheckedKey.Key ?? Key16.Empty) is var rowSintralFunctionKey
                    && rowSintralFunctionKey.Key != 0)

                {
                    var mappedKey = this.LocalizeRowSintralFunctionTableItem(
                                        sourceProject.TableRowSintralFunctionCall,
                                        targetProject.TableRowSintralFunctionCall,
                                        rowSintralFunctionKey);

                    if (mappedKey.Key != rowSintralFunctionKey.Key)
                    {
                        var buf = rowSintralFunctionWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.SintralFunction,
                            buf);
                    }
                }
                #endregion

                #region ---- control data yci
                // The Yci, Ycli, Ydi and Ypi kinds each map against their own project table with
                // both single-pattern keys and store the result through SetKey, in the same three
                // steps as carriage speed.
                var yciWithoutCheckedKey = rowData.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);

                if ((yciWithoutCheckedKey.Key ?? Key16.Empty) is var yciKey && yciKey.Key != 0)

                {
                    var mappedKey = this.LocalizeYciTableItem(
                                        sourceProject.TableYci,
                                        targetProject.TableYci,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        yciKey);

                    if (mappedKey.Key != yciKey.Key)
                    {
                        var buf = yciWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.Yci,
                            buf);
                    }
                }
                #endregion

                #region ---- control data ycli
                var ycliWithoutCheckedKey = rowData.GetOrDefault<IControlDataYcli>(
                                                ControlDataKind.Ycli);

                if ((ycliWithoutCheckedKey.Key ?? Key16.Empty) is var ycliKey && ycliKey.Key != 0)

                {
                    var mappedKey = this.LocalizeYcliTableItem(
                                        sourceProject.TableYcli,
                                        targetProject.TableYcli,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        ycliKey);

                    if (mappedKey.Key != ycliKey.Key)
                    {
                        var buf = ycliWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.Ycli,
                            buf);
                    }
                }
                #endregion

                #region ---- control data ydi
                var ydiWithoutCheckedKey = rowData.GetOrDefault<IControlDataYdi>(
                                               ControlDataKind.Ydi);

                if ((ydiWithoutCheckedKey.Key ?? Key16.Empty) is var ydiKey && ydiKey.Key != 0)

                {
                    var mappedKey = this.LocalizeYdiTableItem(
                                        sourceProject.TableYdi,
                                        targetProject.TableYdi,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        ydiKey);

                    if (mappedKey.Key != ydiKey.Key)
                    {
                        var buf = ydiWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.Ydi,
                            buf);
                    }
                }
                #endregion

                #region ---- control data ypi
                // Ypi is the last single-key control data kind of the row. The needle data arrays
                // follow.
                var ypiWithoutCheckedKey = rowData.GetOrDefault<IControlDataYpi>(
                                               ControlDataKind.Ypi);

                if ((ypiWithoutCheckedKey.Key ?? Key16.Empty) is var ypiKey && ypiKey.Key != 0)

                {
                    var mappedKey = this.LocalizeYpiTableItem(
                                        sourceProject.TableYpi,
                                        targetProject.TableYpi,
                                        sourceSinglePatternKey,
                                        targetSinglePatternKey,
                                        ypiKey);

                    if (mappedKey.Key != ypiKey.Key)
                    {
                        var buf = ypiWithoutCheckedKey.GetWriteable();

                        buf.SetKey(mappedKey);

                        rowData.Set(
                            ControlDataKind.Ypi,
                            buf);
                    }
                }
                #endregion

                #region ---- needle data color front
                // Rows where the front color array is still default are skipped entirely.
                // Otherwise the distinct keys from Occurrences are localized first, and then every
                // cell of the array is rewritten through _mappingColorKey.
                if (!rowData.IsDefault(NeedleDataKind.ColorIndexFront))
                {
                    // ToArray takes a snapshot of the occurrences before the same data is fetched
                    // again as writeable below.
                    foreach (var key in rowData
                                        .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                        .Occurrences
                                        .ToArray())
                    {
                        if (key.Key != 0)
                        {
                            // The returned key is not used here. The call only records the
                            // source-to-target pair in _mappingColorKey for the cell rewrite
                            // below.
                            this.LocalizeColorTableItem(
                                sourceProject.TableColor,
                                targetProject.TableColor,
                                sourceSinglePatternKey,
                                targetSinglePatternKey,
                                key);
                        }
                    }

                    var designHandleBuf = rowData
                                         .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                         .GetWriteable();

                    // OpenDirectData gives access to the cell array of the writeable buffer. The
                    // cells are changed in place, committed by CloseDirectData(true) and only then
                    // stored with Set, so this order has to stay.
                    var keysArray3 = designHandleBuf.OpenDirectData();

                    // Example: cells [1, 1, 0, 2] with _mappingColorKey holding 1 to 5 and 2 to 2
                    // become [5, 5, 0, 2].
                    for (var i = 0; i < keysArray3.Length; i++)
                    {
                        // _mappingColorKey is filled by the LocalizeColorTableItem calls above. A
                        // cell whose key has no mapping, including zero, is written back
                        // unchanged.
                        keysArray3[i] = this._mappingColorKey.ContainsKey(keysArray3[i])
                                            ? this._mappingColorKey[keysArray3[i]]
                                            : keysArray3[i];
                    }

                    // The changed array is committed with CloseDirectData, and Set then stores the
                    // buffer in the row. Both steps run even when no cell changed.
                    designHandleBuf.CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ColorIndexFront, designHandleBuf);
                }
                #endregion

                #region ---- needle data color rear
                // The rear array uses the same TableColor and _mappingColorKey as the front. A
                // color key that appears on both sides is therefore rewritten to the same value in
                // both arrays.
                if (!rowData.IsDefault(NeedleDataKind.ColorIndexRear))
                {
                    foreach (var key in rowData
                                        .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                        .Occurrences
                                        .ToArray())
                    {
                        if (key.Key != 0)
                        {
                            this.LocalizeColorTableItem(
                                sourceProject.TableColor,
                                targetProject.TableColor,
                                sourceSinglePatternKey,
                                targetSinglePatternKey,
                                key);
                        }
                    }

                    var designHandleBuf = rowData
                                         .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                         .GetWriteable();

                    var keysArray3 = designHandleBuf.OpenDirectData();

                    for (var i = 0; i < keysArray3.Length; i++)
                    {
                        keysArray3[i] = this._mappingColorKey.ContainsKey(keysArray3[i])
                                            ? this._mappingColorKey[keysArray3[i]]
                                            : keysArray3[i];
                    }

                    designHandleBuf.CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ColorIndexRear, designHandleBuf);
                }
                #endregion


                #region ---- needle data stitch length front
                // Needle stitch length arrays are rewritten through _mappingStitchLengthKey, never
                // through _mappingColorKey, even when the numeric keys coincide.
                if (!rowData.IsDefault(NeedleDataKind.StitchLengthIndexFront))
                {
                    foreach (var key in rowData
                                        .GetOrDefault<INeedleDataStitchLengthIndexFront>(
                                            NeedleDataKind.StitchLengthIndexFront)
                                        .Occurrences
                                        .ToArray())
                    {
                        if (key.Key != 0)
                        {
                            // Needle stitch-length cells fill the same _mappingStitchLengthKey as
                            // the front and rear control data. A key that was already mapped
                            // earlier in this row maps to the same target.
                            this.LocalizeStitchLengthTableItem(
                                sourceProject.TableStitchLength,
                                targetProject.TableStitchLength,
                                sourceSinglePatternKey,
                                targetSinglePatternKey,
                                key);
                        }
                    }

                    var designHandleBuf = rowData
                                         .GetOrDefault<INeedleDataStitchLengthIndexFront>(
                                             NeedleDataKind.StitchLengthIndexFront)
                                         .GetWriteable();

                    var keysArray3 = designHandleBuf.OpenDirectData();

                    // A cell holding a stitch length key that was mapped through the control data
                    // earlier in this row, or in an earlier row, is replaced here too, because the
                    // dictionary keeps those entries.
                    for (var i = 0; i < keysArray3.Length; i++)
                    {
                        keysArray3[i] = this._mappingStitchLengthKey.ContainsKey(keysArray3[i])
                                            ? this._mappingStitchLengthKey[keysArray3[i]]
                                            : keysArray3[i];
                    }

                    designHandleBuf.CloseDirectData(true);

                    rowData.Set(NeedleDataKind.StitchLengthIndexFront, designHandleBuf);
                }
                #endregion

                #region ---- needle data stitch length rear
                // The rear stitch length array repeats the front steps, reading and storing
                // NeedleDataKind.StitchLengthIndexRear.
                if (!rowData.IsDefault(NeedleDataKind.StitchLengthIndexRear))
                {
                    foreach (var key in rowData
                                        .GetOrDefault<INeedleDataStitchLengthIndexRear>(
                                            NeedleDataKind.StitchLengthIndexRear)
                                        .Occurrences
                                        .ToArray())
                    {
                        if (key.Key != 0)
                        {
                            this.LocalizeStitchLengthTableItem(
                                sourceProject.TableStitchLength,
                                targetProject.TableStitchLength,
                                sourceSinglePatternKey,
                                targetSinglePatternKey,
                                key);
                        }
                    }

                    var designHandleBuf = rowData
                                         .GetOrDefault<INeedleDataStitchLengthIndexRear>(
                                             NeedleDataKind.StitchLengthIndexRear)
                                         .GetWriteable();

                    var keysArray3 = designHandleBuf.OpenDirectData();

                    for (var i = 0; i < keysArray3.Length; i++)
                    {
                        keysArray3[i] = this._mappingStitchLengthKey.ContainsKey(keysArray3[i])
                                            ? this._mappingStitchLengthKey[keysArray3[i]]
                                            : keysArray3[i];
                    }

                    designHandleBuf.CloseDirectData(true);

                    rowData.Set(NeedleDataKind.StitchLengthIndexRear, designHandleBuf);
                }
                #endregion


                // Jacquard needle data is localized only for these state kinds. The jacquard table
                // pass at the end uses the same set.
                if (false /* state.StateKind is StateKind.Garment or StateKind.Jacquard or StateKind.FreePreview: other version */)
                {
                    #region ---- needle data jacquard front
                    if (!rowData.IsDefault(NeedleDataKind.JacquardKey))
                    {
                        foreach (var key in rowData
                                            .GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
                                            .Occurrences
                                            .ToArray())
                        {
                            if (key.Key != 0)
                            {
                                this.LocalizeJacquardTableItem(
                                    sourceProject.TableJacquard,
                                    targetProject.TableJacquard,
                                    key.UnFlaggedKey);
                            }
                        }

                        var designHandleBuf = rowData
                                             .GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
                                             .GetWriteable();

                        var keysArray3 = designHandleBuf.OpenDirectData();

                        for (var i = 0; i < keysArray3.Length; i++)
                        {
                            // The lookup uses UnFlaggedKey because the jacquard mapping is keyed
                            // without flags. Using the flagged value would miss every net-needle
                            // cell.
                            if (this._mappingJacquardKey.TryGetValue(
                                    keysArray3[i].UnFlaggedKey,
                                    out var mappedJacquardKeKey))
                            {
                                // Only the numeric key is taken from the mapping. The net-needle
                                // flag of the stored value is carried over, so a flagged cell
                                // stays flagged after remapping.
                                keysArray3[i] = new JKey16(mappedJacquardKeKey.Key, keysArray3[i].IsNetNeedle);
                            }
                        }

                        designHandleBuf.CloseDirectData(true);

                        rowData.Set(NeedleDataKind.JacquardKey, designHandleBuf);
                    }
                    #endregion
                }


                // Arrangements and module needle data are handled only for garment and jacquard
                // states. FreePreview is left out here.
                if (false /* state.StateKind is StateKind.Garment or StateKind.Jacquard: other version */)
                {
                    #region ---- control data color arrangement
                    var colorArrangementKey = rowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA);

                    if ((colorArrangementKey.Key ?? Key16.Empty) is var colorArrangement && colorArrangement.Key != 0)
                    {
                        var originalValue =
                            sourceProject.ColorArrangementCollection.GetColorArrangement(colorArrangement);

                        // An arrangement key that is not found in the source collection is left
                        // unchanged.
                        if (originalValue != null)
                        {
                            var localizedValue = this.LocalizeLocalizedColorArrangement(
                                                     originalValue,
                                                     targetProject.ColorArrangementCollection);

                            // A null localized value, meaning no target arrangement was produced,
                            // leaves the row key as it is.
                            if (localizedValue != null && localizedValue.Key.Key != colorArrangement.Key)
                            {
                                var buf = colorArrangementKey.GetWriteable();

                                buf.SetKey(localizedValue.Key);

                                rowData.Set(
                                    ControlDataKind.CA,
                                    buf);
                            }
                        }
                    }
                    #endregion

                    #region ---- control data module arrangement
                    var moduleArrangementKey = rowData.GetOrDefault<IControlDataMa>(
                                                   ControlDataKind.MA);

                    if ((moduleArrangementKey.Key ?? Key16.Empty) is var moduleArrangement && moduleArrangement.Key != 0)
                    {
                        var originalValue =
                            sourceProject.ModuleArrangementCollection.GetModuleArrangement(moduleArrangement);

                        if (originalValue != null)
                        {
                            var localizedValue = this.LocalizeLocalizedModuleArrangement(
                                                     originalValue,
                                                     targetProject.ModuleArrangementCollection);

                            if (localizedValue != null && localizedValue.Key.Key != moduleArrangement.Key)
                            {
                                var buf = moduleArrangementKey.GetWriteable();

                                buf.SetKey(localizedValue.Key);

                                rowData.Set(
                                    ControlDataKind.MA,
                                    buf);
                            }
                        }
                    }
                    #endregion

                    #region ---- needle data module ke
                    if (!rowData.IsDefault(NeedleDataKind.KeKey))
                    {
                        foreach (var key in rowData
                                            .GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                            .Occurrences
                                            .ToArray())
                        {
                            if (key.Key != 0)
                            {
                                // Module keys are resolved without their flags. The cell rewrite
                                // below, however, looks up the stored flagged value directly in
                                // _mappingKnittingElementKey.
                                var originalValue =
                                    sourceProject.ModuleCollection.GetModuleRegionHost(key.UnFlaggedKey)?.Module;

                                if (originalValue != null)
                                {
                                    this.LocalizeLocalizedKnittingElement(
                                        originalValue,
                                        targetProject.ModuleCollection);
                                }
                            }
                        }

                        var designHandleBuf = rowData
                                             .GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                             .GetWriteable();

                        var keysArray3 = designHandleBuf.OpenDirectData();

                        for (var i = 0; i < keysArray3.Length; i++)
                        {
                            // A cell is replaced only when its exact stored key is in the mapping.
                            // All other cells keep their value.
                            if (this._mappingKnittingElementKey.ContainsKey(keysArray3[i]))
                            {
                                keysArray3[i] = this._mappingKnittingElementKey[keysArray3[i]];
                            }
                        }

                        designHandleBuf.CloseDirectData(true);

                        rowData.Set(NeedleDataKind.KeKey, designHandleBuf);
                    }
                    #endregion

                    #region ---- needle data form module front
                    if (!rowData.IsDefault(NeedleDataKind.FormModuleKey))
                    {
                        foreach (var key in rowData
                                            .GetOrDefault<INeedleDataFormModuleKey>(
                                                NeedleDataKind.FormModuleKey)
                                            .Occurrences
                                            .ToArray())
                        {
                            if (key.Key != 0)
                            {
                                var originalValue =
                                    sourceProject.ModuleCollection.GetModuleRegionHost(key.UnFlaggedKey)?.Module;

                                if (originalValue != null)
                                {
                                    this.LocalizeLocalizedKnittingElement(
                                        originalValue,
                                        targetProject.ModuleCollection);
                                }
                            }
                        }

                        var designHandleBuf = rowData
                                             .GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                                             .GetWriteable();

                        var keysArray3 = designHandleBuf.OpenDirectData();

                        for (var i = 0; i < keysArray3.Length; i++)
                        {
                            if (this._mappingKnittingElementKey.ContainsKey(keysArray3[i]))
                            {
                                keysArray3[i] = this._mappingKnittingElementKey[keysArray3[i]];
                            }
                        }

                        designHandleBuf.CloseDirectData(true);

                        rowData.Set(NeedleDataKind.FormModuleKey, designHandleBuf);
                    }
                    #endregion

                    #region ---- needle data form module level1 front
                    if (!rowData.IsDefault(NeedleDataKind.FormModuleKeyL1))
                    {
                        foreach (var key in rowData
                                            .GetOrDefault<INeedleDataFormModuleKeyL1>(
                                                NeedleDataKind.FormModuleKeyL1)
                                            .Occurrences
                                            .ToArray())
                        {
                            if (key.Key != 0)
                            {
                                var originalValue =
                                    sourceProject.ModuleCollection.GetModuleRegionHost(key.UnFlaggedKey)?.Module;

                                if (originalValue != null)
                                {
                                    this.LocalizeLocalizedKnittingElement(
                                        originalValue,
                                        targetProject.ModuleCollection);
                                }
                            }
                        }

                        var designHandleBuf = rowData
                                             .GetOrDefault<INeedleDataFormModuleKeyL1>(
                                                 NeedleDataKind.FormModuleKeyL1)
                                             .GetWriteable();

                        var keysArray3 = designHandleBuf.OpenDirectData();

                        for (var i = 0; i < keysArray3.Length; i++)
                        {
                            if (this._mappingKnittingElementKey.ContainsKey(keysArray3[i]))
                            {
                                keysArray3[i] = this._mappingKnittingElementKey[keysArray3[i]];
                            }
                        }

                        designHandleBuf.CloseDirectData(true);

                        rowData.Set(NeedleDataKind.FormModuleKeyL1, designHandleBuf);
                    }
                    #endregion
                }
            }

            // Column cycles use the same in-place duplicate-safe rewrite as the row cycles.
            foreach (var column in state.Columns)
            {
                #region ---- control data column cycle
                // Columns are visited only after every row. Only ColumnCycles is localized here,
                // against TableColumnCycle with both single-pattern keys.
                var cyclesWithoutCheckedKeyC = column.GetOrDefault<IControlDataColumnCycles>(
                                                   ControlDataKind.ColumnCycles);

                // GetWriteable runs for every column, but Set is called only when a slot changed.
                var buf3 = cyclesWithoutCheckedKeyC.GetWriteable();

                var keysArray = buf3.Keys;

                var isModified = false;

                // Example: column keys [4, 4] where 4 maps to 4 leave isModified false, so the
                // column is not written.
                foreach (var key in cyclesWithoutCheckedKeyC.Keys)
                {
                    if (key.Key != 0)
                    {
                        var mappedKey = this.LocalizeColumnCycleTableItem(
                                            sourceProject.TableColumnCycle,
                                            targetProject.TableColumnCycle,
                                            sourceSinglePatternKey,
                                            targetSinglePatternKey,
                                            key);

                        if (mappedKey.Key != key.Key)
                        {
                            for (var i = 0; i < keysArray.Length; i++)
                            {
                                if (keysArray[i].Key == key.Key)
                                {
                                    keysArray[i] = mappedKey;
                                    isModified = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (isModified)
                {
                    // Clear, re-add in array order, then Set, the same steps as for the row
                    // cycles.
                    buf3.Clear();
                    EnumerableTExtension.ForEach(keysArray, buf3.Add);
                    column.Set(ControlDataKind.ColumnCycles, buf3);
                }
                #endregion
            }

            switch (state.StateKind)
            {
                // (other version: StateKind holds no Garment, Jacquard or FreePreview; the whole arm is out)
                // case StateKind.Garment or StateKind.Jacquard or StateKind.FreePreview:
                // {
                //     // This runs after all rows are processed, so _mappingJacquardKey holds every
                //     // jacquard entry referenced anywhere in the state. Each mapped target table
                //     // item then has its knitting-element references rewritten to target module
                //     // keys.
                //     foreach (var targetTableItemKey in this._mappingJacquardKey.Keys)
                //     {
                //         var mappedTargetTableItemKey = this._mappingJacquardKey[targetTableItemKey];
                //         // The item is read from the target table under its mapped key. The fields
                //         // below are therefore the target item's own references, which still point
                //         // at source modules and are looked up in sourceProject.ModuleCollection.
                //         var targetTableItem = targetProject.TableJacquard[mappedTargetTableItemKey];
                //         var sourceJacKe = targetTableItem.JacquardKnittingElement;
                //         var sourceNetBackNarrowerKe = targetTableItem.NetBackNarrowerKnittingElement;
                //         var sourceNetEndBlockJacKe = targetTableItem.NetEndBlockKnittingElement;
                //         var sourceNetPickUpBlockKe = targetTableItem.NetPickupBlockKnittingElement;
                //         var sourceNetPickUpIntarisaKe = targetTableItem.NetPickupIntarsiaKnittingElement;

                //         // When the source module is found, it is localized first, so that
                //         // _mappingKnittingElementKey contains its entry before the lookup below
                //         // reads it.
                //         var moduleDataJac = sourceProject.ModuleCollection.GetModuleRegionHost(
                //                                 sourceJacKe.Key)?.Module;

                //         if (moduleDataJac != null)
                //         {
                //             this.LocalizeLocalizedKnittingElement(moduleDataJac, targetProject.ModuleCollection);
                //         }

                //         // Jacquard are added to targetProject TC ahead of time
                //         var sourceTargetJacKeKey = this._mappingKnittingElementKey.Keys.FirstOrDefault(
                //                                        k => k.Key == sourceJacKe.Key.Key);

                //         // The lookup key is found by comparing only the numeric Key, so a key
                //         // stored with a different flag or mirror state still matches.
                //         // FirstOrDefault returns the default key when nothing matches, and
                //         // TryGetValue then fails, so the field is left unchanged.
                //         if (this._mappingKnittingElementKey.TryGetValue(sourceTargetJacKeKey, out var localizedTargetJacKeKey))
                //         {
                //             // Use UnFlaggedKey to avoid the new UnionKeKeyOrId
                //             // copying the mirrorKind from the sourceTargetJacKeKey
                //             // which coming from _mappingKnittingElementKey might
                //             // have a different mirror state than sourceJacKe
                //             targetTableItem.JacquardKnittingElement = new UnionKeKeyOrId(
                //                 localizedTargetJacKeKey.UnFlaggedKey,
                //                 sourceJacKe.KnittingTechnology,
                //                 sourceJacKe.MirrorKind);
                //         }

                //         // An empty net back narrower reference is skipped. A lookup for it would
                //         // otherwise match whatever entry carries the empty key value.
                //         if (!sourceNetBackNarrowerKe.IsEmpty)
                //         {
                //             var moduleDataNBN = sourceProject.ModuleCollection.GetModuleRegionHost(
                //                                     sourceNetBackNarrowerKe.Key)?.Module;

                //             if (moduleDataNBN != null)
                //             {
                //                 this.LocalizeLocalizedKnittingElement(
                //                     moduleDataNBN,
                //                     targetProject.ModuleCollection);
                //             }

                //             // Jacquard are added to targetProject TC ahead of time
                //             var sourceTargetArrowEndNoptBlockKnKeyKey = this._mappingKnittingElementKey.Keys
                //                                                         .FirstOrDefault(
                //                                                             k => k.Key
                //                                                                  == sourceNetBackNarrowerKe.Key.Key);

                //             if (this._mappingKnittingElementKey.TryGetValue(
                //                     sourceTargetArrowEndNoptBlockKnKeyKey,
                //                     out var localizedTargetNetBackNarrowerKey))
                //             {
                //                 // The technology and mirror kind come from the main jacquard
                //                 // element, not from the net element, so all net elements of an
                //                 // item share the jacquard element's settings.
                //                 targetTableItem.NetBackNarrowerKnittingElement = new UnionKeKeyOrId(
                //                     localizedTargetNetBackNarrowerKey.UnFlaggedKey,
                //                     sourceJacKe.KnittingTechnology,
                //                     sourceJacKe.MirrorKind);
                //             }
                //         }

                //         // Only a value that is a key is remapped. An entry that holds an id
                //         // instead of a key is left as it is.
                //         if (sourceNetEndBlockJacKe.HasValue)
                //         {
                //             if (sourceNetEndBlockJacKe.Value.IsKey)
                //             {
                //                 var moduleDataNetEndBlockJacKe = sourceProject.ModuleCollection.GetModuleRegionHost(
                //                                                      sourceNetEndBlockJacKe.Value.Key)?.Module;

                //                 if (moduleDataNetEndBlockJacKe != null)
                //                 {
                //                     this.LocalizeLocalizedKnittingElement(
                //                         moduleDataNetEndBlockJacKe,
                //                         targetProject.ModuleCollection);
                //                 }

                //                 // Jacquard are added to targetProject TC ahead of time
                //                 var sourceTargetNetEndBlockJacKeKey = this._mappingKnittingElementKey.Keys
                //                                                       .FirstOrDefault(
                //                                                           k => k.Key
                //                                                                == sourceNetEndBlockJacKe.Value.Key.Key);

                //                 if (this._mappingKnittingElementKey.TryGetValue(
                //                         sourceTargetNetEndBlockJacKeKey,
                //                         out var localizedTargetNetEndBlockJacKeKey))
                //                 {
                //                     targetTableItem.NetEndBlockKnittingElement = new UnionKeKeyOrId(
                //                         localizedTargetNetEndBlockJacKeKey.UnFlaggedKey,
                //                         sourceJacKe.KnittingTechnology,
                //                         sourceJacKe.MirrorKind);
                //                 }
                //             }
                //         }

                //         if (sourceNetPickUpBlockKe.HasValue)
                //         {
                //             if (sourceNetPickUpBlockKe.Value.IsKey)
                //             {
                //                 var moduleDataNetPickUpBlockKe = sourceProject.ModuleCollection.GetModuleRegionHost(
                //                                                      sourceNetPickUpBlockKe.Value.Key)?.Module;

                //                 if (moduleDataNetPickUpBlockKe != null)
                //                 {
                //                     this.LocalizeLocalizedKnittingElement(
                //                         moduleDataNetPickUpBlockKe,
                //                         targetProject.ModuleCollection);
                //                 }

                //                 // Jacquard are added to targetProject TC ahead of time
                //                 var sourceTargetNetPickUpBlockKeKey = this._mappingKnittingElementKey.Keys
                //                                                       .FirstOrDefault(
                //                                                           k => k.Key
                //                                                                == sourceNetPickUpBlockKe.Value.Key.Key);

                //                 if (this._mappingKnittingElementKey.TryGetValue(
                //                         sourceTargetNetPickUpBlockKeKey,
                //                         out var localizedTargetNetPickUpBlocKeKey))
                //                 {
                //                     targetTableItem.NetPickupBlockKnittingElement = new UnionKeKeyOrId(
                //                         localizedTargetNetPickUpBlocKeKey.UnFlaggedKey,
                //                         sourceJacKe.KnittingTechnology,
                //                         sourceJacKe.MirrorKind);
                //                 }
                //             }
                //         }

                //         if (sourceNetPickUpIntarisaKe.HasValue)
                //         {
                //             if (sourceNetPickUpIntarisaKe.Value.IsKey)
                //             {
                //                 var moduleDataNetPickUpIntarisaKe =
                //                     sourceProject.ModuleCollection.GetModuleRegionHost(
                //                         sourceNetPickUpIntarisaKe.Value.Key)?.Module;

                //                 if (moduleDataNetPickUpIntarisaKe != null)
                //                 {
                //                     this.LocalizeLocalizedKnittingElement(
                //                         moduleDataNetPickUpIntarisaKe,
                //                         targetProject.ModuleCollection);
                //                 }

                //                 // Jacquard are added to targetProject TC ahead of time
                //                 var sourceTargetNetPickUpIntarisaKeKey = this._mappingKnittingElementKey.Keys
                //                                                          .FirstOrDefault(
                //                                                              k => k.Key
                //                                                                   == sourceNetPickUpIntarisaKe.Value
                //                                                                               .Key
                //                                                                               .Key);

                //                 if (this._mappingKnittingElementKey.TryGetValue(
                //                         sourceTargetNetPickUpIntarisaKeKey,
                //                         out var localizedTargetNetPickUpIntarisaKe))
                //                 {
                //                     targetTableItem.NetPickupIntarsiaKnittingElement = new UnionKeKeyOrId(
                //                         localizedTargetNetPickUpIntarisaKe.UnFlaggedKey,
                //                         sourceJacKe.KnittingTechnology,
                //                         sourceJacKe.MirrorKind);
                //                 }
                //             }
                //         }
                //     }

                //     break;
                // }
            }
        }
    }
}
