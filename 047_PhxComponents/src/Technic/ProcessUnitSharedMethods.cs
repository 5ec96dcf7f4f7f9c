/*
 * Holds helpers that process units share. They expand color keys into single colors and resolve a
 * color's main number or assigned yarn carrier. They also find the block of consecutive rows that
 * belongs to one CA entry, and collect the table entries that a range of rows refers to. Services
 * are fetched from DependencyInjectionFactory when an instance is created. State, the color tables
 * and rowRangesOfCa live on the instance and are read by these methods. Ranges stored in
 * rowRangesOfCa are returned later without reading the rows again, so they reflect State as it was
 * when first found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Utility methods defined for reusability and share-ability between different ProcessTasks/-Units
    /// </summary>
    public partial class ProcessUnitSharedMethods : IProcessUnitSharedMethods
    {
        #region | Nested classes |

        #region | SpanComparer |

        /// <summary>
        /// Orders spans by Start alone and ignores Count, so spans (4, 3) and (4, 9) compare as
        /// equal and (2, 5) sorts before both.
        /// </summary>
        private sealed class SpanComparer : IComparer<PhxSpan<int>>
        {
            #region | Methods |

            /// <summary>
            /// Returns 1, -1 or 0 by comparing only the two Start values.
            /// </summary>
            public int Compare(PhxSpan<int> s1, PhxSpan<int> s2)
            {
                if (s1.Start > s2.Start) return 1;
                if (s1.Start < s2.Start) return -1;

                return 0;
            }

            #endregion
        }

        #endregion

        #endregion

        #region | Fields |

        /// <summary>
        /// Maps a Guid to a pair of NeedleActionId values, kept per instance.
        /// </summary>
        private readonly Dictionary<Guid, (NeedleActionId, NeedleActionId)> needleActions = new();

        /// <summary>
        /// Field initializers like this one resolve their service from DependencyInjectionFactory
        /// before the constructor body runs, once per instance.
        /// </summary>
        private readonly IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

        /// <summary>
        /// Per-instance lookup from Key16 to IModuleData.
        /// </summary>
        private readonly Dictionary<Key16, IModuleData> dictKeDatas = new();

        private readonly ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

        /// <summary>
        /// Query builder resolved once per instance, like the other injected services.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        /// <summary>
        /// Buffered <see cref="IModuleData"/>.
        /// </summary>
        private readonly Dictionary<ushort, IRegionizedModuleData> keData = new();

        #endregion

        #region | Constructors and Destructor |

        /// <summary>
        /// Initialize a new instance of <see cref="ProcessUnitSharedMethods"/> class.
        /// </summary>
        public ProcessUnitSharedMethods()
        {
        }

        #endregion

        /// <summary>
        /// Expands one color key into the single color keys it is made of. The key's table color
        /// type picks the table that is read. Plating and plating-YC entries give their own key
        /// lists. Multi-system entries are walked key by key, and only their plating and plating-YC
        /// members are expanded one level further. Any other key is returned as it is. Duplicates
        /// are kept, so a color used by two members appears twice.
        /// </summary>
        private List<Key16> GetSingleColors(ushort actColor)
        {
            var colorKeys = new List<Key16>();

            // The ushort is cast to Key16 so its table color type can be read; the same cast is
            // used to index each table below.
            switch (((Key16)actColor).GetTableColorType())
            {
                case TableColorTypes.PlatingColor:
                    {
                        ITableItemRefPlatingColor platingColor = tablePlating[(Key16)actColor];
                        // A plating color gives all of its ColorKeys at once, with no further
                        // expansion.
                        colorKeys.AddRange(platingColor.ColorKeys.ToList());
                        break;
                    }

                case TableColorTypes.PlatingYcColor:
                    {
                        ITableItemRefPlatingYarnCarrier platingYc = tablePlatingYc[(Key16)actColor];
                        // Only the non-zero yarn carrier color keys of the plating-YC entry are
                        // taken.
                        colorKeys.AddRange(platingYc.NonZeroYcColorKeys.ToList());
                        break;
                    }

                case TableColorTypes.MultiSystemColor:
                    {
                        // Each member of a multi-system color is expanded at most one level. A
                        // member that is itself a multi-system key falls to the default branch and
                        // is added unexpanded.
                        foreach (Key16 singleColorKey in tableMultiSystem[(Key16)actColor].ColorKeys.ToArray())
                        {
                            switch (singleColorKey.GetTableColorType())
                            {
                                case TableColorTypes.PlatingYcColor:
                                    {
                                        ITableItemRefPlatingYarnCarrier platingYc = tablePlatingYc[singleColorKey];
                                        colorKeys.AddRange(platingYc.NonZeroYcColorKeys.ToList());
                                        // Inside the foreach, continue leaves the inner switch and
                                        // moves on to the next member key.
                                        continue;
                                    }

                                case TableColorTypes.PlatingColor:
                                    {
                                        ITableItemRefPlatingColor platingColor = tablePlating[singleColorKey];
                                        colorKeys.AddRange(platingColor.ColorKeys.ToList());
                                        continue;
                                    }

                                default:
                                    colorKeys.Add(singleColorKey);
                                    continue;
                            }
                        }

                        break;
                    }

                case TableColorTypes.MultiSystemYcColor:
                    {
                        // For a multi-system YC entry, only keys that are non-zero YC or
                        // plating-YC keys are walked. Only the plating-YC ones are expanded
                        // further.
                        foreach (Key16 singleColorKey in tableMultiSystemYc[(Key16)actColor].NonZeroYcOrPlatingYcColorKeys.ToArray())
                        {
                            if (singleColorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                ITableItemRefPlatingYarnCarrier platingYc = tablePlatingYc[singleColorKey];
                                colorKeys.AddRange(platingYc.NonZeroYcColorKeys.ToList());
                            }
                            else
                            {
                                colorKeys.Add(singleColorKey);
                            }
                        }
                        break;
                    }

                default:
                    // Keys of any other color type are already single colors, so the key itself is
                    // the only result.
                    colorKeys.Add((Key16)actColor);
                    break;
            }

            return colorKeys;
        }

        /// <summary>
        /// Resolves a single color to the number used as its main color. For a technic color, the
        /// assigned yarn carrier key of the TableTechnicColor entry is returned when it is
        /// non-zero. Otherwise the full key of the technic color is returned, not its main number.
        /// Every other color type returns GetColorKeyMainNumber.
        /// </summary>
        private ushort GetSingleMainColor(Key16 singleColor)
        {
            if (singleColor.GetTableColorType() == TableColorTypes.TechnicColor)
            {
                var colorKey = singleColor.GetColorKeyMainNumber();
                // An AssignedYarnCarrierKey of 0 means no yarn carrier is assigned, so the code
                // falls through to the color's own key.
                if (tableYc.TableTechnicColor[(Key16)colorKey].AssignedYarnCarrierKey.Key != 0)
                {
                    return tableYc.TableTechnicColor[(Key16)colorKey].AssignedYarnCarrierKey.Key;
                }
                return singleColor.Key;
            }

            return singleColor.GetColorKeyMainNumber();
        }

        /// <summary>
        /// Finds the inclusive block of rows around currentRowIndex that share the same manual CA
        /// key. It walks up and then down from that row, bounded by start flags and CA Y offsets.
        /// Each range found is stored in rowRangesOfCa, and a later call for any row inside it
        /// returns the stored span. Example: rows 4 to 6 carry the same key, row 4 is a start row,
        /// and row 3 is a non-start row with the same key. A call for row 6 yields Start 4, Count
        /// 3.
        /// </summary>
        private PhxSpan<int> GetCaRowRange(int currentRowIndex)
        {
            // The cache list is created on first use, so the method can be called before anything
            // has set it.
            if (rowRangesOfCa == null)
            {
                rowRangesOfCa = new List<PhxSpan<int>>();
            }

            // The first stored range with Start <= currentRowIndex < Start + Count wins. For Start
            // 4 and Count 3 that covers rows 4, 5 and 6.
            PhxSpan<int> result = rowRangesOfCa.FirstOrDefault(rowRange => rowRange.Start <= currentRowIndex && rowRange.Start + rowRange.Count > currentRowIndex);

            if (result != PhxSpan<int>.Empty)
            {
                return result;
            }

            IRowData rowData = State.GetRowByIndex(currentRowIndex);
            IControlDataCA caControlData = rowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
            Key16 caKey = caControlData.Key ?? Key16.Empty;

            // Automatic rows and rows without a valid CA key have no range. Empty is returned and
            // is not stored in the cache.
            if (caControlData.IsAuto || !caControlData.Key.IsKeyValid())
            {
                return PhxSpan<int>.Empty;
            }

            // ushort.MaxValue entries mark needles without an offset and are dropped. Only the
            // first remaining offset is used as the bound in both walks.
            var caOffsetsY = rowData.GetOrDefault<INeedleDataCaOffsetY>(NeedleDataKind.CaOffsetY).Occurrences.Where(offset => offset != ushort.MaxValue).ToList();

            // The span begins as just the current row and grows as neighbouring rows pass the
            // checks.
            result = new PhxSpan<int>(currentRowIndex, 1);
            // Tracks whether the row just below the examined one starts a CA, so a non-start row
            // above a start row ends the upward walk.
            bool wasStart = caControlData.IsStart;
            // Walks upward from the row just above the current one toward row 0.
            for (int index = currentRowIndex - 1; index >= 0; --index)
            {
                IRowData rowByIndex = State.GetRowByIndex(index);
                IControlDataCA controlData = rowByIndex.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                // The upward walk stops at an automatic row, an invalid key, a different CA key,
                // or a non-start row directly above a start row.
                if (controlData.IsAuto || !controlData.Key.IsKeyValid() || controlData.Key.Value.Key != caKey.Key || !controlData.IsStart && wasStart)
                {
                    break;
                }
                if (caOffsetsY.Count > 0)
                {
                    // Verify whether needle position is within needle position range of CA
                    var rowOffsetsY = rowByIndex.GetOrDefault<INeedleDataCaOffsetY>(NeedleDataKind.CaOffsetY).Occurrences.Where(offset => offset != ushort.MaxValue).ToList();
                    // Walking up, any valid offset on the row above that is at or beyond the
                    // current row's first offset ends the block. Example: a first offset of 10
                    // stops at a row holding 10 or 12.
                    if (rowOffsetsY.Any(tmpOffsetY => tmpOffsetY >= caOffsetsY.First())) break;
                }

                // Start takes the row's own RowIndex, and Count is measured back to
                // currentRowIndex, so the span always ends at the current row during this walk.
                result.Start = rowByIndex.RowIndex;
                result.Count = currentRowIndex - result.Start + 1;
                wasStart = controlData.IsStart;
            }
            // Walking down, isStart is true while the previous row was not a start row. A start
            // row that follows a non-start row opens a new CA block and ends this one. Consecutive
            // start rows stay in the same block.
            bool isStart = !caControlData.IsStart;
            // Walks downward until the last row of State.
            for (int index = currentRowIndex + 1; index < State.NrOfRows; ++index)
            {
                IRowData rowByIndex = State.GetRowByIndex(index);
                IControlDataCA controlData = rowByIndex.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                if (controlData.IsAuto || !controlData.Key.IsKeyValid() || controlData.Key.Value.Key != caKey.Key ||
                    controlData.IsStart && isStart)
                {
                    break;
                }

                if (caOffsetsY.Count > 0)
                {
                    // Verify whether needle position is within needle position range of CA
                    var rowOffsetsY = rowByIndex.GetOrDefault<INeedleDataCaOffsetY>(NeedleDataKind.CaOffsetY).Occurrences.Where(offset => offset != ushort.MaxValue).ToList();
                    // Walking down the bound is reversed. Any valid offset at or below the current
                    // row's first offset ends the block.
                    if (rowOffsetsY.Any(tmpOffsetY => tmpOffsetY <= caOffsetsY.First())) break;
                }

                // Only Count grows here; Start stays where the upward walk left it.
                result.Count = index - result.Start + 1;
                isStart = !controlData.IsStart;
            }

            // The finished range is cached even when it is just the single current row.
            rowRangesOfCa.Add(result);

            return result;
        }

        /// <summary>
        /// Get all table entries to export from state
        /// </summary>
        public IReadOnlyDictionary<TableKind, HashSet<Key16>> GetTableEntriesFromState(int fromRowIndex, int toRowIndex)
        {
            // Every kind listed below gets its own set, so the result has a key for each kind even
            // when that set stays empty.
            Dictionary<TableKind, HashSet<Key16>> dict = new Dictionary<TableKind, HashSet<Key16>>();
            var tablesWithStateDependency = new[]
            {
                TableKind.Color,
                TableKind.CarriageSpeed,
                TableKind.Cycle,
                TableKind.ColumnCycle,
                TableKind.RackingCorrection,
                TableKind.PresserFootCorrection,
                TableKind.Reclaiming,
                TableKind.RowSintralFunctionCall,
                TableKind.SintralPrint,
                TableKind.StitchLength,
                TableKind.StitchLengthGroup,
                // TableKind.TableStitchLengthAdjustment, (other version: no stitch length adjustment table here)
                TableKind.TakeDownAuxiliary,
                TableKind.TakeDownMain,
                TableKind.Yci,
                TableKind.Ydi,
                TableKind.Ypi,
                TableKind.Ycli,
                TableKind.FournisseurIndex,
            };

            // Both the parameter tables and the stitch length table at the end are read from this
            // same PatternProject reference.
            var ptjClone = State.PatternProject;

            foreach (TableKind tableKind in tablesWithStateDependency)
            {
                dict.Add(tableKind, new HashSet<Key16>());

                // Only parameter-based table kinds are filled here. Color, ColumnCycle,
                // PresserFootCorrection, RowSintralFunctionCall, SintralPrint, Yci, Ycli and
                // FournisseurIndex start empty and are filled only from the rows and columns.
                switch (tableKind)
                {
                    case TableKind.CarriageSpeed:
                    case TableKind.Cycle:
                    case TableKind.RackingCorrection:
                    case TableKind.Reclaiming:
                    case TableKind.StitchLengthGroup:
                    case TableKind.StitchLength:
                    // case TableKind.TableStitchLengthAdjustment: (other version)
                    case TableKind.TakeDownAuxiliary:
                    case TableKind.TakeDownMain:
                    case TableKind.Ydi:
                    case TableKind.Ypi:
                        // The cast assumes each of these kinds returns a parameter table. A
                        // missing table is skipped by the null check.
                        ITableRefParameterBase table = (ITableRefParameterBase)ptjClone.GetTable(tableKind);

                        if (table is not null)
                        {
                            foreach (ITableItemRefParameterBase item in table)
                            {
                                // Items flagged as used in a Sintral function are always exported,
                                // whatever rows are asked for.
                                if (item.IsUsedInSintralFunction)
                                {
                                    dict[tableKind].Add(item.Key);
                                }
                            }
                        }
                        break;
                }
            }

            // Plating color entries are looked up here to find the yarn carrier keys behind each
            // plating color used in a row.
            var taLast = State.PatternProject.TablePlatingColor;

            // fromRowIndex and toRowIndex are both inclusive. If from is greater than to, no rows
            // are read.
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData rowData = State.GetRowByIndex(rowIndex);
                // These look up the same two sets on every row; a HashSet keeps each key once
                // however many rows use it.
                var hsTableColor = dict[TableKind.Color];
                var hsTableYarnCarrier = dict[TableKind.Ypi];

                var needleFeedStateColors = rowData.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.ColorIndexFront).Occurrences;
                var needleStitchTransferColors = rowData.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.ColorIndexRear).Occurrences;

                // Front color occurrences with key 0 are skipped. Each plating color also pulls
                // its up to four non-zero Ypi keys into the Ypi set.
                foreach (Key16 colorKey in needleFeedStateColors)
                {
                    if (colorKey.Key != 0)
                    {
                        hsTableColor.Add(colorKey);
                        if (colorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                        {
                            ITableItemRefPlatingColor platingColor = taLast[colorKey];

                            if (platingColor.Ypi1Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi1Key);
                            }

                            if (platingColor.Ypi2Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi2Key);
                            }

                            if (platingColor.Ypi3Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi3Key);
                            }

                            if (platingColor.Ypi4Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi4Key);
                            }
                        }
                    }
                }

                // The rear color occurrences go through the same checks as the front ones, into
                // the same Color and Ypi sets.
                foreach (Key16 colorKey in needleStitchTransferColors)
                {
                    if (colorKey.Key != 0)
                    {
                        hsTableColor.Add(colorKey);
                        if (colorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                        {
                            ITableItemRefPlatingColor platingColor = taLast[colorKey];

                            if (platingColor.Ypi1Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi1Key);
                            }

                            if (platingColor.Ypi2Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi2Key);
                            }

                            if (platingColor.Ypi3Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi3Key);
                            }

                            if (platingColor.Ypi4Key.Key != 0)
                            {
                                hsTableYarnCarrier.Add(platingColor.Ypi4Key);
                            }
                        }
                    }
                }

                // Front and rear stitch length occurrences both feed the single StitchLength set,
                // and key 0 is skipped.
                HashSet<Key16> hsTableStitchLength0 = dict[TableKind.StitchLength];
                IReadOnlyCollection<Key16> needleStitchLength0 = rowData.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.StitchLengthIndexFront).Occurrences;
                IReadOnlyCollection<Key16> needleStitchLength1 = rowData.GetOrDefault<INeedleDataBase<Key16>>(NeedleDataKind.StitchLengthIndexRear).Occurrences;

                foreach (Key16 occurrence in needleStitchLength0)
                {
                    if (occurrence.Key != 0)
                    {
                        hsTableStitchLength0.Add(occurrence);
                    }
                }

                foreach (Key16 occurrence in needleStitchLength1)
                {
                    if (occurrence.Key != 0)
                    {
                        hsTableStitchLength0.Add(occurrence);
                    }
                }

                // For the control data keys below, only a null key is skipped, unlike the
                // per-needle occurrences. A non-null key is added whatever its value.
                Key16? tableElementKey = rowData.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.StitchLength].Add(tableElementKey.Value);
                }
                tableElementKey = rowData.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.StitchLength].Add(tableElementKey.Value);
                }

                // (other version: no stitch length adjustment table here)
                // tableElementKey = rowData.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key;
                // if (tableElementKey != null)
                // {
                // dict[TableKind.TableStitchLengthAdjustment].Add(tableElementKey.Value);
                // }
                // tableElementKey = rowData.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key;
                // if (tableElementKey != null)
                // {
                // dict[TableKind.TableStitchLengthAdjustment].Add(tableElementKey.Value);
                // }

                tableElementKey = rowData.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed).Key;

                if (tableElementKey != null)
                {
                    dict[TableKind.CarriageSpeed].Add(tableElementKey.Value);
                }

                // Take-down main and auxiliary keys go to their own separate sets.
                tableElementKey = rowData.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.TakeDownMain].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.TakeDownAuxiliary].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.Yci].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataYcli>(ControlDataKind.Ycli).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.Ycli].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.Ydi].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.Ypi].Add(tableElementKey.Value);
                }

                // Front and rear reclaiming keys share the one Reclaiming set.
                tableElementKey = rowData.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.Reclaiming].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.Reclaiming].Add(tableElementKey.Value);
                }

                // The row's Sintral function key is filed under RowSintralFunctionCall, not under
                // a parameter table kind.
                tableElementKey = rowData.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.RowSintralFunctionCall].Add(tableElementKey.Value);
                }

                // Print and cycle controls can hold several keys per row. Each non-zero key is
                // added.
                foreach (Key16 printKey in rowData.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).Keys)
                {
                    if (printKey.Key != 0)
                    {
                        dict[TableKind.SintralPrint].Add(printKey);
                    }
                }

                foreach (Key16 cycleKey in rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys)
                {
                    if (cycleKey.Key != 0)
                    {
                        dict[TableKind.Cycle].Add(cycleKey);
                    }
                }

                tableElementKey = rowData.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.RackingCorrection].Add(tableElementKey.Value);
                }

                tableElementKey = rowData.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection).Key;
                if (tableElementKey != null)
                {
                    dict[TableKind.PresserFootCorrection].Add(tableElementKey.Value);
                }

                // Fournisseur control data carries both an instruction and a key.
                IControlDataFournisseur controlData = rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                // A Fournisseur key is only exported when the instruction is Key (table mode).
                if (controlData.Instruction != null && controlData.Instruction == FournisseurInstructionKind.Key)
                {
                    if (controlData.Key != null)
                    {
                        dict[TableKind.FournisseurIndex].Add(controlData.Key.Value);
                    }
                }
            }

            // Column cycles are read from every column, 0 up to ColumnNumber - 1, whatever row
            // range was asked for. With ColumnNumber 5, columns 0 to 4 are read.
            for (int activeColumnIndex = 0; activeColumnIndex <= State.LastColumn.ColumnNumber - 1; ++activeColumnIndex)
            {
                IColumnData columnByIndex = State.GetColumnByIndex(activeColumnIndex);
                foreach (Key16 tableElementKey in columnByIndex.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles).Keys)
                {
                    if (tableElementKey.Key != 0)
                    {
                        dict[TableKind.ColumnCycle].Add(tableElementKey);
                    }
                }
            }

            // Get all stitch length groups
            foreach (Key16 tableElementKey in dict[TableKind.StitchLength])
            {
                if (tableElementKey.Key != 0)
                {
                    // Each non-zero stitch length key is looked up in TableStitchLength. A group
                    // key of 0 means the entry has no group and is not added.
                    Key16 itemStitchLengthGroupKey = ptjClone.TableStitchLength[tableElementKey].TableItemStitchLengthGroupKey;
                    if (itemStitchLengthGroupKey.Key != 0)
                    {
                        dict[TableKind.StitchLengthGroup].Add(itemStitchLengthGroupKey);
                    }
                }
            }

            // The result is returned through IReadOnlyDictionary, though the HashSet values inside
            // it can still be changed.
            return dict;
        }
    }
}
