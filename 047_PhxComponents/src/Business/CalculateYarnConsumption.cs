/*
 * Estimates how much yarn a knitting pattern uses, in two stages. CalculateYarnLength walks every
 * knit row of a technic state and builds one combined front/rear needle selection per row. It then
 * sums the yarn path of each yarn carrier between its fixation points, using the needle pitch, a
 * per-bed-type table and stitch lengths from the stitch-length table, and stores the totals in
 * metres, with zero weight, in the pattern's YarnConsumption. The public consumption methods read
 * those lengths back, map each YC to a design color and then to yarns through the yarn-to-color
 * table, and weigh each yarn from its quality and unit. The three table fields are shared state:
 * each public consumption method sets them from its pattern before the private helpers read them.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds the needle-bed type codes and lookup table used for the length calculation, plus the
    /// yarn-weighing helpers. The weighing helpers keep their tables in instance fields, so each
    /// public consumption method sets up the state that the private steps use.
    /// </summary>
    internal class CalculateYarnConsumption : ICalculateYarnConsumption
    {
        /// <summary>
        /// These three tables are assigned at the start of GetYarnConsumption,
        /// GetColorConsumptionForYcWithoutYarnDefiniton and GetYcAndYarnConsumption.
        /// GetYarnInformation and CalculateYarnWeight read them, so those helpers only work after
        /// one of these methods has set them from the current pattern. CalculateYarnLength does not
        /// use them.
        /// </summary>
        private ITableRefYarn yarnTable;
        private ITableRefYarnToColorAssignment yarnToColorTable;
        private ITableRefYc tableYc;

        /// <summary>
        /// Needle-bed type codes returned by GetNeedleBedType and kept in
        /// needle_bed_geometry.NeedleBedType. They run without gaps from 0 to 57, and each code is
        /// an index into nadelabstand_arr, which has exactly 58 entries. A new code therefore needs
        /// a matching array entry at the same position. ErrechneUebergangMcSw also switches on a
        /// few of these codes to pick a correction factor.
        /// </summary>
        public const int E3_N3 = 0;
        public const int E35_N35 = 1;
        public const int E4_N4 = 2;
        public const int E4_N5 = 3;
        public const int E4_N7 = 4;
        public const int E4_N8 = 5;
        public const int E5_N4 = 6;
        public const int E5_N5 = 7;
        public const int E5_N7 = 8;
        public const int E5_N8 = 9;
        public const int E7_N5 = 10;
        public const int E7_N7 = 11;
        public const int E7_N8 = 12;
        public const int E8_N7 = 13;
        public const int E8_N8 = 14;
        public const int E10_N10 = 15;
        public const int E10_N12 = 16;
        public const int E12_N10 = 17;
        public const int E12_N12 = 18;
        public const int E14_N12 = 19;
        public const int E14_N14 = 20;
        public const int E16_N16 = 21;
        public const int E18_N18 = 22;
        public const int E20_N20 = 23;
        public const int E10_N5 = 24;
        public const int E12_N10_K8 = 25;
        public const int E14_N10 = 26;
        public const int E_RIB = 27;
        public const int E7_N4 = 28;
        public const int E5_N3 = 29;
        public const int E8_N5 = 30;
        public const int E16_N14 = 31;
        public const int E18_N12 = 32;
        public const int E14_N10_S = 33;
        public const int E12_N10_K8_S = 34;
        public const int E5_N3_C = 35;
        public const int E3K5P2_TCS = 36;
        public const int E5P2_TCS = 37;
        public const int E6P2_TCS = 38;
        public const int E7P2_TCS = 39;
        public const int E8P2_TCS = 40;
        public const int E9P2_TCS = 41;
        public const int E10_5ZOLL = 42;
        public const int E7_N3 = 43;
        public const int E3_N2 = 44;
        public const int E18_N16 = 45;
        public const int E4_N3L = 46;
        public const int E3_N3G = 47;
        public const int E4_N4G = 48;
        public const int E9P2_NE8P2 = 49;
        public const int E5P2_N8 = 50;
        public const int E20_N16_KW = 51;
        public const int E12_N10_K10 = 52;
        public const int E20_N16_MG = 53;
        public const int E352_N5_MG = 54;
        public const int E20_N12_L_MG = 55;
        public const int E20_N12_L_KW = 56;
        public const int E9P2_NE8P2_KW = 57;

        public bool CalculateWeightPerYarn(string lengthPerYarnCarrier, ISinglePatternData singlePattern)
        {
            return true;
        }

        /// <summary>
        /// Returns the total length and weight per yarn key across all YCs of the pattern. A YC
        /// whose color resolves to no yarn adds nothing to this result;
        /// GetColorConsumptionForYcWithoutYarnDefiniton reports those YCs instead.
        /// </summary>
        public IDictionary<Key16, YarnConsumptionValue> GetYarnConsumption(ISinglePatternData singlePattern)
        {
            // The shared tables are reset from this pattern before CalculateWeight runs, because
            // its helpers read the fields and not the pattern.
            this.tableYc = singlePattern.Order.TableYc;
            this.yarnTable = singlePattern.PatternProject.TableYarn;
            this.yarnToColorTable = singlePattern.PatternProject.TableYarnToColorAssignment;
            IDictionary<Key16, YarnConsumptionValue> weightOfEachYarnDic = new ConcurrentDictionary<Key16, YarnConsumptionValue>();

            IList<YcDataForWeightCalc> ycDataForCalc = this.CalculateYcYarnDataFromPattern(singlePattern);
            // CalculateWeight returns a plain Dictionary whose keys are unique, so Add never meets
            // a duplicate while the entries are copied into the concurrent dictionary that is
            // returned.
            foreach (KeyValuePair<Key16, YarnConsumptionValue> pair in this.CalculateWeight(ycDataForCalc))
            {
                weightOfEachYarnDic.Add(pair.Key, pair.Value);
            }

            return weightOfEachYarnDic;
        }

        /// <summary>
        /// Reports the YCs that ended up without any yarn. Each entry is keyed by the YC key rather
        /// than a yarn key and carries weight 0 and the YC's measured length. YCs of length 0 are
        /// included here, unlike in GetYcAndYarnConsumption.
        /// </summary>
        public IDictionary<Key16, YarnConsumptionValue> GetColorConsumptionForYcWithoutYarnDefiniton(ISinglePatternData singlePattern)
        {
            this.tableYc = singlePattern.Order.TableYc;
            this.yarnTable = singlePattern.PatternProject.TableYarn;
            this.yarnToColorTable = singlePattern.PatternProject.TableYarnToColorAssignment;
            IDictionary<Key16, YarnConsumptionValue> weightOfEachYarnDic = new ConcurrentDictionary<Key16, YarnConsumptionValue>();

            IList<YcDataForWeightCalc> ycDataForCalc = this.CalculateYcYarnDataFromPattern(singlePattern);
            // The returned totals are discarded, but the call is still needed: GetYarnInformation
            // runs inside it and fills YarnDataPerYcs, and the emptiness test below relies on that
            // list.
            this.CalculateWeight(ycDataForCalc);
            foreach (YcDataForWeightCalc data in ycDataForCalc)
            {
                if (!data.YarnDataPerYcs.Any())
                {
                    YarnConsumptionValue val;
                    val.Weight = 0d;
                    val.Length = data.LengthInUnitMeter;
                    weightOfEachYarnDic.Add(data.YcKey, val);
                }
            }
            return weightOfEachYarnDic;
        }

        /// <summary>
        /// Builds one report row per YC-and-yarn pair. A YC with no yarns but a positive length
        /// gives a single row with an empty yarn key and zero weight. A YC with yarns gives one row
        /// per yarn, and that row's Length and Weight are the totals of that yarn over all YCs, not
        /// this YC's share. Example: yarn A used by YC 3 for 5 m and by YC 4 for 2 m, one thread
        /// each, gives two rows that both show 7 m.
        /// </summary>
        public IList<YarnConsumptionForReport> GetYcAndYarnConsumption(ISinglePatternData singlePattern)
        {
            this.tableYc = singlePattern.Order.TableYc;
            this.yarnTable = singlePattern.PatternProject.TableYarn;
            this.yarnToColorTable = singlePattern.PatternProject.TableYarnToColorAssignment;
            IList<YarnConsumptionForReport> yarnConsumption = new List<YarnConsumptionForReport>();

            IList<YcDataForWeightCalc> ycDataForCalc = this.CalculateYcYarnDataFromPattern(singlePattern);
            Dictionary<Key16, YarnConsumptionValue> yarnWeightValues = this.CalculateWeight(ycDataForCalc);
            foreach (YcDataForWeightCalc data in ycDataForCalc)
            {
                // A YC with no yarns and zero length is left out of the report entirely.
                if (!data.YarnDataPerYcs.Any() && data.LengthInUnitMeter > 0)
                {
                    YarnConsumptionForReport yarnConsumptionItem = new YarnConsumptionForReport();
                    yarnConsumptionItem.YcKey = data.YcKey;
                    yarnConsumptionItem.DesignColorKey = data.DesignColorKey;
                    yarnConsumptionItem.YarnKey = Key16.Empty; 
                    yarnConsumptionItem.Length = data.LengthInUnitMeter;
                    yarnConsumptionItem.Weight = 0;
                    yarnConsumption.Add(yarnConsumptionItem);
                    continue;
                }

                foreach (var yarnData in data.YarnDataPerYcs)
                {
                    if (yarnWeightValues.ContainsKey(yarnData.YarnKey))
                    {
                        YarnConsumptionForReport yarnConsumptionItem = new YarnConsumptionForReport()
                        {
                            YcKey = data.YcKey,
                            DesignColorKey = data.DesignColorKey,
                            YarnKey = yarnData.YarnKey,
                            Length = yarnWeightValues[yarnData.YarnKey].Length,
                            Weight = yarnWeightValues[yarnData.YarnKey].Weight
                        };

                        // nur für den Progress-Report
                        if (this.yarnTable.TryGetValue(yarnData.YarnKey, out ITableItemRefYarn tableItem))
                        {
                            // Unit, vendor and producer are filled only when the yarn key is found
                            // in the yarn table; otherwise these properties keep their defaults.
                            yarnConsumptionItem.WeightType = tableItem.QualityUnit;
                            yarnConsumptionItem.Vendor = tableItem.Vendor;
                            yarnConsumptionItem.Producer = tableItem.Producer;
                        }

                        yarnConsumption.Add(yarnConsumptionItem);
                    }
                }
            }
            return yarnConsumption;
        }

        /// <summary>
        /// Converts a yarn's quality into grams per metre for the whole plied yarn. Both switches
        /// must list the same units. The first folds the thread count into qualityValue, and the
        /// second applies the unit's conversion to that value.
        /// </summary>
        public double GetGrammPerMeter(ITableItemRefYarn currentYarn)
        {
            double qualityValue;
            double quality = currentYarn.Quality;
            // A zero quality or a zero thread count returns early with 1.0, so such a yarn is
            // weighed at one gram per metre of length instead of by its unit.
            if (quality.Equals(0.0) || currentYarn.ThreadsInYarn == 0)
            {
                return 1.0;
            }
            // In the count units, which grow with fineness (Nm, Nec), the plied count is divided
            // by the thread count; in the weight units (tex, dtex, den) it is multiplied. The
            // quality value therefore expresses the whole yarn.
            switch (currentYarn.QualityUnit)
            {
                case YarnQualityUnit.NM: // Tex (other version's name; its formula 1/q is Nm's)
                case YarnQualityUnit.NEC: // Sizo (other version's name; factor 1.6934 is Nec's)
                // case YarnQualityUnit.Iso: (other version: no unit of this enum)
                    qualityValue = currentYarn.Quality / currentYarn.ThreadsInYarn;
                    break;
                case YarnQualityUnit.TEX: // Denier (other version's name; its formula q/1000 is tex)
                case YarnQualityUnit.DTEX: // Nm (other version's name; its formula q/10000 is dtex)
                case YarnQualityUnit.DEN: // Dn (other version's name; q/9000 is den, a weight)
                    // Example for tex: quality 20 with 2 threads gives qualityValue 40.
                    qualityValue = currentYarn.Quality * currentYarn.ThreadsInYarn;
                    break;
                // Any other unit (NEW) throws, so every yarn that gets weighed must carry one of
                // these five units.
                default:
                    throw new ArgumentOutOfRangeException(nameof(currentYarn));
            }
            double grammPerMeter;
            switch (currentYarn.QualityUnit)
            {
                case YarnQualityUnit.NM: // Tex
                    // Example for Nm: quality 20 with 2 threads -> qualityValue 10 -> 0.1 g/m.
                    grammPerMeter = 1.0 / qualityValue;
                    break;
                case YarnQualityUnit.TEX: // Denier
                    // Example: 40 tex gives 40 / 1000 = 0.04 g/m.
                    grammPerMeter = qualityValue / 1000.0;
                    break;
                case YarnQualityUnit.DTEX: // Nm
                    // Example: 167 dtex with one thread gives 167 / 10000 = 0.0167 g/m.
                    grammPerMeter = qualityValue / 10000.0;
                    break;
                // Example: Nec 30 with one thread gives 1 / (30 × 1.6934) ≈ 0.0197 g/m.
                case YarnQualityUnit.NEC: // Sizo
                    // One Nec is 1.6934 m per gram.
                    grammPerMeter = 1.0 / (qualityValue * 1.6934);
                    break;
                // case YarnQualityUnit.Iso: (other version: no unit of this enum)
                //     grammPerMeter = (1.0 / qualityValue) * 0.516073;
                //     break;
                case YarnQualityUnit.DEN: // Dn
                    // Example for den: quality 150 with 1 thread -> 150 / 9000 ≈ 0.0167 g/m.
                    grammPerMeter = qualityValue / 9000.0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(currentYarn));
            }

            return grammPerMeter;
        }

        /// <summary>
        /// Resolves the yarns of one YC and appends them to its YarnDataPerYcs. It first settles
        /// the design color. If the YC is used by a design color and has an assigned yarn color,
        /// that color's main number is used. Otherwise the key of a used technic color whose
        /// assigned carrier is this YC is used, and with neither the YC gets no yarns. It then
        /// looks up yarn-to-color assignments by that color and, failing that, by the YC key. The
        /// list is appended to and never cleared, so running this twice on the same record would
        /// duplicate its yarns.
        /// </summary>
        private void GetYarnInformation(YcDataForWeightCalc ycDataForWeightCalc)
        {
            // An empty YC key, or a YC that is not in the YC table, leaves the yarn list empty.
            // Such YCs later count as having no yarn definition.
            if (ycDataForWeightCalc.YcKey.Key == Key16.Empty.Key)
            {
                return;
            }
            if (!this.tableYc.TryGetValue(ycDataForWeightCalc.YcKey, out ITableItemRefYc ycTableItem))
            {
                return;
            }

            if (!ycTableItem.YcData.IsUsedByDesignColor || ycTableItem.AssignedYarnColor.Key == Key16.Empty.Key)
            {
                // The technic color is matched by comparing its assigned carrier key with this
                // YC's key. A missing or unused match ends the lookup, and the YC gets no yarns.
                ITableItemRefTechnicColor techColor = ycTableItem.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == ycTableItem.Key.Key);
                if (techColor != null && techColor.IsUsed)
                {
                    ycDataForWeightCalc.DesignColorKey.Key = techColor.Key.Key;
                }
                else
                {
                    return;
                }
            }
            else
            {
                ycDataForWeightCalc.DesignColorKey.Key = ycTableItem.AssignedYarnColor.GetColorKeyMainNumber();
            }

            // Only the low byte of each assignment key is compared with the low byte of the color
            // key, and entries with an empty yarn key are ignored. Sub-item entries take
            // precedence: the other entries are used only when no sub-item matches. Example: a
            // color with two sub-items, viscose and cotton, yields those two yarns even if a main
            // entry also names a yarn.
            IEnumerable<ITableItemRefYarnToColorAssignment> tableObjects = yarnToColorTable.Where(sm => (byte)sm.Key.Key == (byte)ycDataForWeightCalc.DesignColorKey.Key && sm.YarnKey.Key != Key16.Empty.Key && sm.IsSubItem);
            if (!tableObjects.Any())
            {
                tableObjects = yarnToColorTable.Where(sm => (byte)sm.Key.Key == (byte)ycDataForWeightCalc.DesignColorKey.Key && sm.YarnKey.Key != Key16.Empty.Key && !sm.IsSubItem);
            }

            if (tableObjects.Any())
            {
                foreach (ITableItemRefYarnToColorAssignment yarnPerColorAssignment in tableObjects)
                {
                    YarnDataPerYc itemYarnData = new YarnDataPerYc();

                    itemYarnData.YarnKey = yarnPerColorAssignment.YarnKey;
                    // A ThreadCount of 0 or less is raised to 1, so every resolved yarn counts at
                    // least once; for example 0 becomes 1 and 3 stays 3. The count later
                    // multiplies both the weight and the length.
                    if (yarnPerColorAssignment.ThreadCount <= 1)
                        itemYarnData.ThreadCount = 1;
                    else
                        itemYarnData.ThreadCount = yarnPerColorAssignment.ThreadCount;

                    ycDataForWeightCalc.YarnDataPerYcs.Add(itemYarnData);
                }
            }
            else
            {
                // Fallback used when no assignment matches the design color: the same
                // sub-item-first lookup is repeated with the low byte of the YC key.
                IEnumerable<ITableItemRefYarnToColorAssignment> tableObjects2 = yarnToColorTable.Where(sm => (byte)sm.Key.Key == (byte)ycDataForWeightCalc.YcKey.Key && sm.YarnKey.Key != Key16.Empty.Key && sm.IsSubItem);
                if (!tableObjects2.Any())
                {
                    tableObjects2 = yarnToColorTable.Where(sm => (byte)sm.Key.Key == (byte)ycDataForWeightCalc.YcKey.Key && sm.YarnKey.Key != Key16.Empty.Key && !sm.IsSubItem);
                }

                if (tableObjects2.Any())
                {
                    foreach (ITableItemRefYarnToColorAssignment yarnPerColorAssignment in tableObjects2)
                    {
                        YarnDataPerYc itemYarnData = new YarnDataPerYc();

                        itemYarnData.YarnKey = yarnPerColorAssignment.YarnKey;
                        if (yarnPerColorAssignment.ThreadCount <= 1)
                            itemYarnData.ThreadCount = 1;
                        else
                            itemYarnData.ThreadCount = yarnPerColorAssignment.ThreadCount;

                        ycDataForWeightCalc.YarnDataPerYcs.Add(itemYarnData);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the weight of one thread of each resolved yarn over the YC's full length; the
        /// thread count is applied later in CalculateWeight. Example: 0.02 g/m over 5 m gives 0.1
        /// g. Each yarn key must be in the yarn table and carry a unit that GetGrammPerMeter
        /// accepts, because that method throws for any other unit.
        /// </summary>
        private void CalculateYarnWeight(YcDataForWeightCalc ycDataForWeightCalc)
        {
            foreach (YarnDataPerYc item in ycDataForWeightCalc.YarnDataPerYcs)
            {
                ITableItemRefYarn yarnTableItem = this.yarnTable[item.YarnKey];
                double grammPerMeter = this.GetGrammPerMeter(yarnTableItem);
                item.WeightInUnitGramm = grammPerMeter * ycDataForWeightCalc.LengthInUnitMeter;
            }
        }

        /// <summary>
        /// Berechnet nach den definierten Gewichten oder Metriken
        /// Beispiel:
        /// YC: 3    Farbe: 11   Menge: 5m
        /// Die Farbe 11 besteht aus 2 Garnen -> 1x Viskose + 1x Baumwolle
        /// Berechnet wird, jeweils 5m von der Viskose und der Baumwolle
        /// </summary>
        private Dictionary<Key16, YarnConsumptionValue> CalculateWeight(IList<YcDataForWeightCalc> ycDataForCalc)
        {
            // Every YC is resolved to its yarns before any weighing starts, and weighing finishes
            // before the aggregation below reads WeightInUnitGramm.
            foreach (YcDataForWeightCalc ycDataForWeightCalc in ycDataForCalc)
            {
                this.GetYarnInformation(ycDataForWeightCalc);
            }
            foreach (YcDataForWeightCalc ycDataForWeightCalc in ycDataForCalc)
            {
                // YCs without yarns are skipped, so their lengths never reach the per-yarn totals.
                if (ycDataForWeightCalc.YarnDataPerYcs.Any())
                {
                    this.CalculateYarnWeight(ycDataForWeightCalc);
                }
            }
            // Totals are kept per yarn key, so a yarn shared by several YCs collects all of them.
            // Example: YC 3 with 5 m and a yarn of 0.02 g/m at 2 threads adds 0.2 g and 10 m.
            // Another YC using the same yarn for 3 m at 1 thread raises the total to 0.26 g and 13
            // m.
            var weightOfEachYarnDictionary = new Dictionary<Key16, YarnConsumptionValue>();

            foreach (YcDataForWeightCalc ycDataForWeightCalc in ycDataForCalc)
            {
                foreach (YarnDataPerYc yarnDataChild in ycDataForWeightCalc.YarnDataPerYcs)
                {
                    if (weightOfEachYarnDictionary.ContainsKey(yarnDataChild.YarnKey))
                    {
                        // YarnConsumptionValue is filled field by field without new, so it is a
                        // struct and val is a copy. The copy must be stored back after the change,
                        // otherwise the totals would not grow.
                        YarnConsumptionValue val = weightOfEachYarnDictionary[yarnDataChild.YarnKey];
                        val.Weight += (yarnDataChild.WeightInUnitGramm * yarnDataChild.ThreadCount);
                        val.Length += (ycDataForWeightCalc.LengthInUnitMeter * yarnDataChild.ThreadCount);
                        weightOfEachYarnDictionary[yarnDataChild.YarnKey] = val;
                    }
                    else
                    {
                        YarnConsumptionValue val;
                        val.Weight = yarnDataChild.WeightInUnitGramm * yarnDataChild.ThreadCount;
                        val.Length = ycDataForWeightCalc.LengthInUnitMeter * yarnDataChild.ThreadCount;
                        weightOfEachYarnDictionary.Add(yarnDataChild.YarnKey, val);
                    }
                }
            }

            return weightOfEachYarnDictionary;
        }

        /// <summary>
        /// Creates one working record per entry in the pattern's YarnConsumption color values,
        /// which CalculateYarnLength stores. Each key is taken as the YC key and each stored length
        /// as metres. The design color is preset from the YC table when the YC is listed there, and
        /// GetYarnInformation may overwrite it later.
        /// </summary>
        private IList<YcDataForWeightCalc> CalculateYcYarnDataFromPattern(ISinglePatternData singlePattern)
        {
            var weightCalcData = new List<YcDataForWeightCalc>();
            foreach (KeyValuePair<Key16, YarnConsumptionValue> item in singlePattern.YarnConsumption.GetColorValueDictionary())
            {
                var data = new YcDataForWeightCalc()
                {
                    YcKey = item.Key,
                    LengthInUnitMeter = item.Value.Length
                };
                if (singlePattern.Order.TableYc.TryGetValue(data.YcKey, out ITableItemRefYc tableItem))
                {
                    data.DesignColorKey = tableItem.AssignedYarnColor;
                }

                weightCalcData.Add(data);
            }

            return weightCalcData;
        }

        /// <summary>
        /// Computes the yarn length of every yarn carrier over all knit rows of the technic state.
        /// It then replaces the pattern's YarnConsumption with these lengths in metres and zero
        /// weight. It returns false, leaving the consumption unchanged, when no machine data is
        /// found, and true otherwise.
        /// </summary>
        public bool CalculateYarnLength(Data.PatternData.State.ITechnicStateData technicState)
        {
            var machineData = technicState.FindMachineData();
            if (machineData == null)
            {
                return false;
            }
            GaugeElement gaugeElement = GaugeDefinition.Find(machineData.Attrib.Gauges.GaugeId);
            bool isInterlock = false; // technicState.PatternProject.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.Interlock (other version)
            // isInterlock is fixed to false. As a result, isMg depends only on the gauge string
            // containing both '.' and '2', and GetNeedleBedType receives false for its isKw
            // argument on every call from here.
            bool isMg = !isInterlock && (gaugeElement.Gauge.Contains('.') && gaugeElement.Gauge.Contains('2'));
            // The needle-hook gauge is looked up separately. It enters the calculation only
            // through the bed type chosen together with the bed gauge.
            GaugeElement strikerGaugeElement = GaugeDefinition.Find((byte)machineData.Attrib.Gauges.NeedleHookGaugeId);

            needle_bed_geometry needleDataForLengthCalc = new needle_bed_geometry();
            // Only the bed gauge's needles per inch sets the pitch used by every distance below.
            this.setup_geometry(gaugeElement.NeedlesPerInch, ref needleDataForLengthCalc);
            byte nadelbettNadelabstandArtId;
            // For gauge ids 3 and 1 the needles per inch is multiplied by 10 before the cast to
            // byte, so a fractional value such as 3.5 becomes 35 and matches case 35 in
            // GetNeedleBedType. For other ids any fraction is cut off by the cast; for example 7
            // stays 7.
            if (gaugeElement.Id == 3 || gaugeElement.Id == 1)
            {
                nadelbettNadelabstandArtId = (byte)(gaugeElement.NeedlesPerInch * 10);
            }
            else
            {
                nadelbettNadelabstandArtId = (byte)gaugeElement.NeedlesPerInch;
            }
            byte nadelKopfNadelabstandArtId;
            if (strikerGaugeElement.Id == 3 || strikerGaugeElement.Id == 1)
            {
                nadelKopfNadelabstandArtId = (byte)(strikerGaugeElement.NeedlesPerInch * 10);
            }
            else
            {
                nadelKopfNadelabstandArtId = (byte)strikerGaugeElement.NeedlesPerInch;
            }

            // A PscType above 0, both the second-stitch-length and reclaiming flags, and a system
            // distance below 5.1 select the spring-plate, TCS and 5-inch variants in
            // GetNeedleBedType.
            bool isGefederteNiederhalteplatine = machineData.Attrib.NeedleBed.PscType > 0;
            bool isTCSMachine = machineData.Attrib.System.IsSecondStitchLength && machineData.Attrib.System.IsReclaiming;
            bool is5Zoll = machineData.Attrib.System.SysDistance < 5.1;

            needleDataForLengthCalc.NeedleBedType = this.GetNeedleBedType(nadelbettNadelabstandArtId, nadelKopfNadelabstandArtId, isInterlock, isMg, isGefederteNiederhalteplatine, isTCSMachine, is5Zoll);
            ITableRefStitchLength stitchLengthTable = technicState.SinglePattern.PatternProject.TableStitchLength;
            const double constCalculateYarnLengthForRib = 0.0;
            const double constCalculateYarnLengthValueForNoKnitRow = 0.0;
            // Both stitch lengths start at 0 and are only replaced in rows that carry a
            // stitch-length key. A row without a key therefore reuses the value from the last row
            // that had one.
            double actStLenMicromForFront = constCalculateYarnLengthForRib;
            double actStLenMicromForRear = constCalculateYarnLengthValueForNoKnitRow;
            // Caches the converted stitch length per table key for this call. Front and rear share
            // the cache, so a key used on both beds is converted only once.
            IDictionary<Key16, double> stitchLengthTableMMDictionary = new Dictionary<Key16, double>();
            IDictionary<Key16, double> yarnLengthPerColorDictionary = new Dictionary<Key16, double>();
            var cycleTable = technicState.SinglePattern.PatternProject.TableCycle;
            // Without a pattern collection the stitch lengths are read as Np values.
            var isStitchLengthInMM = technicState.PatternProject.PatternCollection?.PatternConfiguration.IsStitchLengthInMM ?? false;

            for (int rowIndex = 0; rowIndex < technicState.NrOfRows; rowIndex++)
            {
                IRowData currentRow = technicState.GetRowByIndex(rowIndex);
                // Rows that are not knit rows add no length.
                if (currentRow.IsKnitRow)
                {
                    IControlDataStitchLengthFront actYcStLenFrontData = currentRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                    IControlDataStitchLengthRear actYcStLenRearData = currentRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                    if (actYcStLenFrontData.Key.HasValue)
                    {
                        if (!stitchLengthTableMMDictionary.ContainsKey(actYcStLenFrontData.Key.Value))
                        {
                            actStLenMicromForFront = GetMMForCurrentNp(actYcStLenFrontData.Key.Value, stitchLengthTable, gaugeElement.Id, machineData, isStitchLengthInMM, technicState.SinglePattern.Key);
                            stitchLengthTableMMDictionary.Add(actYcStLenFrontData.Key.Value, actStLenMicromForFront);
                        }
                        else
                        {
                            actStLenMicromForFront = stitchLengthTableMMDictionary[actYcStLenFrontData.Key.Value];
                        }
                    }
                    if (actYcStLenRearData.Key.HasValue)
                    {
                        if (!stitchLengthTableMMDictionary.ContainsKey(actYcStLenRearData.Key.Value))
                        {
                            actStLenMicromForRear = GetMMForCurrentNp(actYcStLenRearData.Key.Value, stitchLengthTable, gaugeElement.Id, machineData, isStitchLengthInMM, technicState.SinglePattern.Key);
                            stitchLengthTableMMDictionary.Add(actYcStLenRearData.Key.Value, actStLenMicromForRear);
                        }
                        else
                        {
                            actStLenMicromForRear = stitchLengthTableMMDictionary[actYcStLenRearData.Key.Value];
                        }
                    }


                    /* Bei einer Maschine mit geteilten Stichlängen ist die Fadenlänge im ShogunProgress fehlerhaft, weil eigentlich pro
                    Reihe eine andere Fadenlänge in der Matrix auftaucht. Wir hatten uns auf eine Berechnung verständigt, bei der wir
                    für jede YC die Stichlänge pro Reihe bestimmen. Das kompliziertere Einbeziehen jeder Nadel in die Berechnung war
                    nicht sinnvoll, weil sowieso die Durchführung des Prozesses (2 Faden auf den Nadeln per Fujitsu und 1 Faden im
                    Bereich der geteilten Stichlängen) immer zu Ungleichmäßigkeiten in der Fadenlänge pro Nadel führt.
                    */
                    double actStLenMicromReduceByHead = actStLenMicromForFront - (2 * needleDataForLengthCalc.d_NeedleDistanceHalf);
                    // Like the front value on the previous line, the rear stitch length is reduced
                    // by one full needle pitch (twice the half distance) to give the head length
                    // added at each fixation point. Example: at 7 needles per inch the pitch is
                    // about 3.629, so a stitch length of 5.0 leaves about 1.371.
                    double actStLenMicromReduceByHead2 = actStLenMicromForRear - (2 * needleDataForLengthCalc.d_NeedleDistanceHalf);

                    // Half racking of the rear bed switches ErrechneUebergangMcSw to its
                    // half-offset formula for crossings between the beds.
                    bool isHalbVersatzForTCS = false;
                    if (currentRow.GetOrDefault(ControlDataKind.RackingRearType) is IControlDataRackingRearType rackingRearType)
                    {
                        if (rackingRearType.RackingType.HasValue)
                        {
                            if (rackingRearType.RackingType.Value == RackingTypeKind.Half)
                            {
                                isHalbVersatzForTCS = true;
                            }
                        }
                    }
                    // Combined selection for this row: front needles sit at even slots and rear
                    // needles at odd slots, with the rear shifted by the racking value.
                    NeedleActionId[] needleSelectionNotStitchTuck = CalcNeedleSelection(currentRow);
                    IControlDataYcs tableYcValues = currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                    IControlDataCycles cyclesData = currentRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                    // Row repeat factor. When cycles are not automatic, the positive values of all
                    // RowHeightCycle entries are multiplied together; for example 2 and 3 give 6.
                    // Other cycle kinds, zero or negative values and unknown keys leave the factor
                    // unchanged.
                    int pociCycleRepeatInRow = 1;
                    if (!cyclesData.IsAuto)
                    {
                        foreach (var cycleKey in cyclesData.Keys)
                        {
                            if (cycleTable.TryGetValue(cycleKey, out var cycleItem) && cycleItem.CycleBehavior == CycleBehaviorType.RowHeightCycle)
                            {
                                var cycleActValue = cycleItem.GetValue(technicState.SinglePattern);
                                if (cycleActValue > 0)
                                {
                                    pociCycleRepeatInRow *= cycleActValue;
                                }
                            }
                        }
                    }
                    foreach (IControlDataYc tableYcElement in tableYcValues)
                    {
                        // The needle positions are doubled to index the interleaved selection, so
                        // the search runs from the left needle's front slot to the right needle's
                        // front slot.
                        double stitchLengthForCurrentYcInRow = GetYarnLengthForYcInRow(ref needleSelectionNotStitchTuck, 2 * tableYcElement.ColorPosLeftNeedle, 2 * tableYcElement.ColorPosRightNeedle, ref needleDataForLengthCalc, actStLenMicromReduceByHead, actStLenMicromReduceByHead2, isHalbVersatzForTCS);
                        //Faden um die erste und letzte Nadel wird auch einbezogen
                        stitchLengthForCurrentYcInRow += 3 * needleDataForLengthCalc.d_NeedleDistanceHalf;
                        // Example: a row length of 100 with a half distance of 1.814 becomes
                        // 105.443 after the edge allowance, and 632.66 with a repeat factor of 6.
                        stitchLengthForCurrentYcInRow *= pociCycleRepeatInRow;
                        // The first row for a color key creates its entry at 0 so that the
                        // addition below has a value to add to.
                        if (!yarnLengthPerColorDictionary.ContainsKey(tableYcElement.YcColorKey))
                        {
                            yarnLengthPerColorDictionary.Add(tableYcElement.YcColorKey, 0.0);
                        }
                        yarnLengthPerColorDictionary[tableYcElement.YcColorKey] += stitchLengthForCurrentYcInRow;
                    }
                }
            }
            // Clear runs only after every row has been processed, so the old entries, including
            // colors that no longer appear, are dropped only once the new totals are ready.
            technicState.SinglePattern.YarnConsumption.Clear();
            foreach (KeyValuePair<Key16, double> yarnLengthPerColorItem in yarnLengthPerColorDictionary)
            {
                YarnConsumptionValue val;
                val.Weight = 0.0;
                // The pitch is in millimetres (25.4 per inch), so dividing the row sums by 1000
                // stores metres; for example 632.66 becomes about 0.633.
                val.Length = yarnLengthPerColorItem.Value / 1000.0;
                technicState.SinglePattern.YarnConsumption.SetColorValues(yarnLengthPerColorItem.Key, val);
            }

            return true;
        }

        /// <summary>
        /// Ermittelt in der Stichlängen-Tabelle einem Wert für einen Np-Wert
        /// </summary>
        /// <param name="key">der Key auf den Eintrag in der Tabelle</param>
        /// <param name="stitchLengthTable">die Stichlängen Tabelle</param>
        /// <param name="gaugeDefNeedleBedId">der Teilung für die der Wert in der Tabelle gesucht wird</param>
        /// <param name="machineData">die aktuelle Maschine, wird benötigt weil in der Stichlängen Tabelle der Np Wert im 100 MM und die Tabelle die MM Wert hat</param>
        /// <param name="isStitchLengthInMM">ist diese True, so das die Stichlänge in MM angegeben ist</param>
        /// <returns>bei nicht vorhanden eines Wertes wird 0 geliefert.</returns>
        private double GetMMForCurrentNp(Key16 key, ITableRefStitchLength stitchLengthTable, byte gaugeDefNeedleBedId, IMachineData machineData, bool isStitchLengthInMM, Key16 singplePatternkey)
        {
            var currentStitchLengthTableItem = stitchLengthTable[key];
            double actStitchLength = 0.0;
            IStitchLengthGaugeNpMmValue gaugeNpMmValue;
            // A node tied to the current single pattern overrides the main node. Within the chosen
            // node, the value for the bed gauge id is used, or else the first value; First throws
            // when the node has no values at all.
            var nodeStitchLength = currentStitchLengthTableItem.Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == singplePatternkey.Key);
            if (nodeStitchLength != null)
            {
                gaugeNpMmValue = nodeStitchLength.GaugeNpMmValues.FirstOrDefault(it => it.GaugeId == gaugeDefNeedleBedId) ??
                                 nodeStitchLength.GaugeNpMmValues.First();
            }
            else
            {
                gaugeNpMmValue = currentStitchLengthTableItem.MainNode.GaugeNpMmValues.
                    FirstOrDefault(it => it.GaugeId == gaugeDefNeedleBedId);
                if (gaugeNpMmValue == null)
                {
                    gaugeNpMmValue = currentStitchLengthTableItem.MainNode.GaugeNpMmValues.First();
                }
            }

            if (gaugeNpMmValue != null)
            {
                // In Np mode only the Np value counts. It is looked up in the machine's stitch cam
                // table, and the entry's MM is divided by 100. Without an Np value the result
                // stays 0.
                if (!isStitchLengthInMM)
                {
                    if (gaugeNpMmValue.NpValue.HasValue)
                    {
                        StitchCamItem valCam = machineData.Attrib.StitchLength.SearchWithNp(gaugeNpMmValue.NpValue.Value);
                        actStitchLength = valCam.MM / 100.0;
                    }
                }
                else
                {
                    // In mm mode, a stored mm value above 0.1 is divided by 100 directly; for
                    // example 450 gives 4.5. A smaller or missing mm value falls back to the
                    // machine's Np lookup, and without an Np value the result stays 0.
                    if (gaugeNpMmValue.MmValue.HasValue && gaugeNpMmValue.MmValue.Value > 0.1)
                    {
                        actStitchLength = gaugeNpMmValue.MmValue.Value / 100.0;
                    }
                    else
                    {
                        if (gaugeNpMmValue.NpValue.HasValue)
                        {
                            actStitchLength = machineData.Attrib.StitchLength.SearchWithNp(gaugeNpMmValue.NpValue.Value).MM / 100.0;
                        }
                    }
                }
            }
            return actStitchLength;
        }

        //Berechnung für den berechneten Garnverbrauch -> TCS Geräte -> Übergang von Hälfte zu Hälfte Versatz: m-Kanonenwert m = Anzahl Nadeln, Kanonenwert ist fix je Maschine
        //da aber die Nadel nach dem Bogentransfer im Abstand von 2 Nadelbreiten hergestellt wird -> m-KanonenWert = Anzahl Nadel + 0,5 (halbe Nadelbreite)
        private static double ErrechneUebergangMcSw(short nadeln, bool halbVersatz, double needlePerInch, int NAdelBettType)
        {
            double dNadelabstand = 25.4 / needlePerInch;
            double fNadelAnzahl;
            double kanonenWert = 1.0;
            // Only bed types 11, 17, 18 and 20 change the factor; every other type, including 19,
            // keeps 1.0.
            switch (NAdelBettType)
            {
                case 0:
                    kanonenWert = 1.0;
                    break;
                case 11:
                    kanonenWert = 1.13;
                    break;
                case 17:
                    kanonenWert = 0.97;
                    break;
                case 18:
                    kanonenWert = 0.97;
                    break;
                case 20:
                    kanonenWert = 1.04;
                    break;
                case 19:
                    break;
            }

            // With half racking and no horizontal offset, only the table term remains.
            if (halbVersatz)
            {
                if (nadeln > 0)
                {
                    return kanonenWert * Math.Sqrt(Math.Pow(nadelabstand_arr[NAdelBettType] / 10000f, 2) + Math.Pow(nadeln * dNadelabstand, 2));
                }
                else
                {
                    return kanonenWert * (nadelabstand_arr[NAdelBettType] / 10000f);
                }
            }
            else
            {
                // Example without half racking, at 7 needles per inch and nadeln 1: the horizontal
                // leg is 1.5 × 3.629 ≈ 5.443.
                fNadelAnzahl = nadeln + 0.5;
                return kanonenWert * Math.Sqrt(Math.Pow(nadelabstand_arr[NAdelBettType] / 10000f, 2) + Math.Pow(fNadelAnzahl * dNadelabstand, 2));
            }
        }

        /// <summary>
        /// Maps the bed fineness and the needle-hook fineness, in the form CalculateYarnLength
        /// produces them, plus the machine flags to one of the bed-type codes. A hook fineness not
        /// listed falls back to a default chosen for that bed. A bed fineness not listed returns
        /// E7_N7.
        /// </summary>
        internal int GetNeedleBedType(byte nadelbettFeinheit, byte nadelKopfFeinheit, bool isKw, bool isMg, bool isGefederteNiederhalteplatine, bool isTCS_Machine, bool is5Zoll)
        {
            switch (nadelbettFeinheit)
            {
                case 3:
                    switch (nadelKopfFeinheit)
                    {
                        case 2: return E3_N2;
                        case 3:
                            if (isGefederteNiederhalteplatine)
                                return E3_N3G;
                            else
                                return E3_N3;
                        default: return E3_N3;
                    }

                case 35:
                    {
                        switch (nadelKopfFeinheit)
                        {
                            case 5: if (isMg || isKw) return E352_N5_MG; else return E35_N35;
                            // The case label is the constant E5_N3_C, whose value 35 is compared
                            // with the hook fineness, so this branch matches a hook fineness of
                            // 35.
                            case E5_N3_C: if (isTCS_Machine) return E3K5P2_TCS; else return E35_N35;
                            default: return E35_N35;
                        }
                    }
                case 4:
                    switch (nadelKopfFeinheit)
                    {
                        case 3: return E4_N3L;
                        case 4:
                            {
                                if (isGefederteNiederhalteplatine)
                                    return E4_N4G;
                                else
                                    return E4_N4;
                            }
                        case 5: return E4_N5;
                        case 7: return E4_N7;
                        case 8: return E4_N8;
                        default: return E4_N4;
                    }
                case 5:
                    switch (nadelKopfFeinheit)
                    {
                        case 3:
                            if (isKw || isMg)
                                return E5_N3_C;
                            else
                                return E5_N3;
                        case 4: return E5_N4;
                        case 5: return E5_N5;
                        case 7: return E5_N7;
                        case 8: return E5_N8;
                        default: return E5_N5;
                    }
                case 7:
                    switch (nadelKopfFeinheit)
                    {
                        case 3: return E7_N3;
                        // For bed 7 with hook 4, the TCS check comes first, then the 5-inch check,
                        // and only then the plain type.
                        case 4:
                            if (isTCS_Machine)
                                return E3K5P2_TCS;
                            else
                            {
                                if (is5Zoll)
                                    return E10_5ZOLL;
                                else
                                    return E7_N4;
                            }
                        case 5: if (isMg || isKw) return E352_N5_MG; else return E7_N5;
                        case 7: return E7_N7;
                        case 8: return E7_N8;
                        case 35:
                            if (isTCS_Machine)
                                return E3K5P2_TCS;
                            else
                                return E7_N8;
                        default: return E7_N7;
                    }
                case 8:
                    switch (nadelKopfFeinheit)
                    {
                        case 5: return E8_N5;
                        case 7: return E8_N7;
                        case 8: return E8_N8;
                        default: return E8_N7;
                    }
                case 10:
                    switch (nadelKopfFeinheit)
                    {
                        case 5:
                            if (isTCS_Machine)
                                return E5P2_TCS;
                            else
                            {
                                if (is5Zoll)
                                    return E10_5ZOLL;
                                else
                                    return E10_N5;
                            }
                        case 8: return E5P2_N8;
                        case 10: return E10_N10;
                        case 12: return E10_N12;
                        default: return E10_N10;
                    }
                case 12:
                    switch (nadelKopfFeinheit)
                    {
                        // For bed 12 with hook 8, a TCS machine is decided before the MG/KW check;
                        // bed 14 with hook 10 below follows the same order.
                        case 8:
                            if (isTCS_Machine)
                            {
                                return E6P2_TCS;
                            }
                            if (isMg || isKw)
                                return E12_N10_K8_S;
                            else
                                return E12_N10_K8;
                        case 10:
                            if (isMg || isKw)
                                return E12_N10_K10;
                            else
                                return E12_N10;
                        case 12: return E12_N12;
                        default: return E12_N10_K10;
                    }
                case 14:
                    switch (nadelKopfFeinheit)
                    {
                        case 10:
                            if (isTCS_Machine)
                            {
                                return E7P2_TCS;
                            }
                            if (isMg || isKw)
                                return E14_N10_S;
                            else
                                return E14_N10;
                        case 12: return E14_N12;
                        case 14: return E14_N14;
                        default: return E14_N12;
                    }
                case 16:
                    switch (nadelKopfFeinheit)
                    {
                        case 14:
                            if (isTCS_Machine) return E8P2_TCS; else return E16_N14;
                        case 16: return E16_N16;
                        // Bed 16 with a hook fineness not listed falls back to E14_N12.
                        default: return E14_N12;
                    }
                case 18:
                    switch (nadelKopfFeinheit)
                    {
                        case 12:
                            if (isTCS_Machine)
                                return E9P2_TCS;
                            else
                            {
                                if (isMg || isKw)
                                    return E9P2_NE8P2_KW;
                                else
                                    return E18_N12;
                            }
                        case 14: return E9P2_NE8P2;
                        case 16: return E18_N16;
                        case 18: return E18_N18;
                        default: return E18_N16;
                    }
                case 20:
                    switch (nadelKopfFeinheit)
                    {
                        case 12:
                            // For bed 20 with hook 12 or 16, the MG variant is chosen when isMg is
                            // set and the KW variant otherwise, whatever isKw is.
                            if (isMg) return E20_N12_L_MG; else return E20_N12_L_KW;
                        case 16:
                            if (isMg)
                                return E20_N16_MG;
                            else
                                return E20_N16_KW;
                        case 20: return E20_N20;
                        default: return E20_N20;
                    }
            }
            return E7_N7;
        }

        /// <summary>
        /// Berechnung der Nadelabstände/bzw. Versätze für "normale" und MC-Breiten (Mittlerer Abstand)
        /// Aufruf der Berechnungsfunktion nach dem setzen der Variablen f_NeedlesPerInch (Anzahl der Nadeln auf Zoll
        /// c_GaugeDef->fNeedlesPerInch)
        /// </summary>
        internal bool setup_geometry(double needlesPerInch, ref needle_bed_geometry nbGeometry)
        {
            // Stores the needles per inch and half the needle pitch in millimetres. Example: 7
            // needles per inch gives a pitch of 3.629 and a half distance of 1.814. NeedleBedType
            // is left unchanged for the caller to set, and the method returns true on every call.
            nbGeometry.f_NeedlesPerInch = needlesPerInch;
            double dSchrittweite_nadeln = 25.4 / needlesPerInch;
            nbGeometry.d_NeedleDistanceHalf = dSchrittweite_nadeln / 2;
            return true;
        }

        /// <summary>
        /// Builds an interleaved selection twice as long as the front selection. Slot 2k holds
        /// front needle k and slot 2k+1 holds rear needle k minus the racking value, each reduced
        /// to Stitch, Tuck or Float. Example: with racking 2, slot 11 takes rear needle 3. Rear
        /// slots whose shifted index falls outside the row are never written and keep the enum's
        /// default value.
        /// </summary>
        internal NeedleActionId[] CalcNeedleSelection(IRowData row)
        {
            // Without a known racking value the rear bed is not shifted.
            sbyte actDirection = 0;
            // needle position change for TCS machines only
            if ((row.GetOrDefault(ControlDataKind.RackingRearValue) is IControlDataRackingRearValue isTcsPositionCtrl) && !isTcsPositionCtrl.IsUnknown)
            {
                if (isTcsPositionCtrl.Value.HasValue)
                    actDirection = isTcsPositionCtrl.Value.Value;
            }
            INeedleDataNeedleAction needleSelectionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleAction needleSelectionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

            // The front selection's length sets the row width; the rear selection is read only at
            // indices inside that width.
            int numberNeeldeSelection = needleSelectionFront.Length;
            var needleSelectionArray = new NeedleActionId[numberNeeldeSelection * 2];
            for (int selPos = 0, buildIndex = 0; selPos < numberNeeldeSelection; selPos++, buildIndex += 2)
            {
                switch (needleSelectionFront[selPos])
                {
                    case NeedleActionId.Stitch:
                    // case NeedleActionId.BoardDown: (other version)
                    // case NeedleActionId.BoardEmptyDown: (other version)
                    // case NeedleActionId.StitchBufferIncrement: (other version)
                    // case NeedleActionId.StitchBufferDecrement: (other version)
                        needleSelectionArray[buildIndex] = NeedleActionId.Stitch;
                        break;
                    case NeedleActionId.Tuck:
                    // case NeedleActionId.KnitWoolLate: (other version)
                        needleSelectionArray[buildIndex] = NeedleActionId.Tuck;
                        break;
                    default:
                        needleSelectionArray[buildIndex] = NeedleActionId.Float;
                        break;
                }
                int acutalSelPosRear = selPos - actDirection;
                if (acutalSelPosRear >= 0 && acutalSelPosRear < numberNeeldeSelection)
                {
                    switch (needleSelectionRear[acutalSelPosRear])
                    {
                        case NeedleActionId.Stitch:
                        // case NeedleActionId.BoardDown: (other version)
                        // case NeedleActionId.BoardEmptyDown: (other version)
                        // case NeedleActionId.StitchBufferIncrement: (other version)
                        // case NeedleActionId.StitchBufferDecrement: (other version)
                            needleSelectionArray[buildIndex + 1] = NeedleActionId.Stitch;
                            break;
                        case NeedleActionId.Tuck:
                        // case NeedleActionId.KnitWoolLate: (other version)
                            needleSelectionArray[buildIndex + 1] = NeedleActionId.Tuck;
                            break;
                        default:
                            needleSelectionArray[buildIndex + 1] = NeedleActionId.Float;
                            break;
                    }
                }
            }

            return needleSelectionArray;
        }

        /// <summary>
        /// Berechnungsfunktion für den Fadenverbrauch einer YC in einer Reihe für 1m
        /// </summary>
        internal double GetYarnLengthForYcInRow(
            ref NeedleActionId[] needleSelectionNotStitchTuck,
            int leftPosOfArray,
            int rightPosOfArray, ref needle_bed_geometry needleAndBedGeometry,
            double stitchHeadLengthFront,
            double stitchHeadLengthRear,
            bool halfRacking)
        {
            // Walks from the first non-Float slot in the range to each following non-Float slot
            // and sums the segment lengths between these fixation points; Float slots only add
            // distance. It returns 0 when either bound is at or past the end of the array, or when
            // no slot in the range is knitted.
            double stitchLength = 0.0;
            int maxLengthOfStitchArray = needleSelectionNotStitchTuck.Length;
            int firstStitchPosOfNadelauswahlArray = int.MinValue; // ggls. auf das am weitesten links liegende, gesetzte Element zeigen

            if (leftPosOfArray >= maxLengthOfStitchArray || rightPosOfArray >= maxLengthOfStitchArray) return stitchLength;
            // durch den Nadelauswahl-Vektor: Startpunkt der zu untersuchenenden Spalte ist ein gesetztes Element im Vektor
            for (int acPosInArray = leftPosOfArray; acPosInArray <= rightPosOfArray; acPosInArray++)
            {
                if (needleSelectionNotStitchTuck[acPosInArray] != NeedleActionId.Float)
                {
                    firstStitchPosOfNadelauswahlArray = acPosInArray;
                    break;
                }
            }
            if (firstStitchPosOfNadelauswahlArray == int.MinValue) return stitchLength; // Kein gestricktes Element vorhanden
            // Only the first segment adds the head length of its starting point. Later segments
            // add only the head at their end, so each fixation point is counted once.
            bool firstConnectionInArray = true;
            int fromStitchPos = firstStitchPosOfNadelauswahlArray;
            int toStitchPos = firstStitchPosOfNadelauswahlArray;
            // When left and right are equal, toStitchPos is never advanced. A single knitted slot
            // then makes one call with equal start and end, which adds just its head length, and
            // the loop ends after that pass.
            for (int loopPos = firstStitchPosOfNadelauswahlArray; loopPos <= rightPosOfArray; loopPos++)
            {
                // Wenn zwischen den Maschen ein 0 Element rein kommt, müssen wie hier die neuen Positionen herausfinden
                if (leftPosOfArray != rightPosOfArray)
                {
                    while ((++toStitchPos <= rightPosOfArray) && needleSelectionNotStitchTuck[toStitchPos] == NeedleActionId.Float) ;
                }
                if (toStitchPos > rightPosOfArray) //Bei kleinen Knirsen -> schneller finde
                    break;
                if (needleSelectionNotStitchTuck[toStitchPos] != NeedleActionId.Float)
                {
                    // Even slots are front needles and odd slots are rear needles, so parity
                    // chooses between the front and rear head length.
                    double fromStitchHeadLength = (fromStitchPos % 2 == 0) ? stitchHeadLengthFront : stitchHeadLengthRear;
                    double toStitchHeadLength = (toStitchPos % 2 == 0) ? stitchHeadLengthFront : stitchHeadLengthRear;
                    double stitchLengthBetweenFixPoints = GetYarnLengthBetweenFixationPoints(ref needleAndBedGeometry,
                        fromStitchPos, toStitchPos,
                        needleSelectionNotStitchTuck[fromStitchPos],
                        needleSelectionNotStitchTuck[toStitchPos],
                        fromStitchHeadLength, toStitchHeadLength, firstConnectionInArray, halfRacking);
                    stitchLength += stitchLengthBetweenFixPoints;
                }
                firstConnectionInArray = false;
                fromStitchPos = toStitchPos;
            }
            return stitchLength;
        }

        /// <summary>
        /// Garnverbrauch für die Strecke zwischen zwei Fixationspunkten berechnen
        /// </summary>
        private static double GetYarnLengthBetweenFixationPoints(ref needle_bed_geometry needleAndBedGeometry,
            int fromNeedleIndex, int toNeedleIndex, NeedleActionId fromNeedleAction, NeedleActionId toNeedleAction,
            double fromStitchHeadLength, double toStitchHeadLength, bool firstConnection, bool halfRacking)
        {
            // In the selection built by CalcNeedleSelection, a fixation point that is not Stitch
            // is a Tuck and counts 0.9876 of its head length. The end head is added only when the
            // end lies to the right of the start, so a call with equal indices adds at most the
            // start head.
            double stitchLength = 0;
            // first fixation point -> needles Knit/Punkt -> Adding stitch head length
            if (firstConnection)
            {
                stitchLength += fromNeedleAction == NeedleActionId.Stitch ? fromStitchHeadLength : fromStitchHeadLength * 0.9876; //Punkt
            }
            //second fixation -> Needle Knit/Punkt  -> Adding stitch head length
            if (toNeedleIndex > fromNeedleIndex)
            {
                stitchLength += toNeedleAction == NeedleActionId.Stitch ? toStitchHeadLength : toStitchHeadLength * 0.9876; //Punkt
            }
            // sewingCam is the distance in interleaved slots; two slots make one needle pitch.
            int sewingCam = toNeedleIndex - fromNeedleIndex;
            // Same parity means both points lie on one bed, and each slot adds half a pitch; for
            // example slot 0 to slot 4 adds 4 half distances, which is two pitches. For a
            // crossing, (sewingCam - 1) / 2, cut to a whole number, gives the needle offset: slot
            // 0 to slot 3 is 1 needle and slot 0 to slot 1 is 0.
            if ((fromNeedleIndex % 2 == 0 && toNeedleIndex % 2 == 0) ||
                (fromNeedleIndex % 2 != 0 && toNeedleIndex % 2 != 0))
            {
                // both in front or rear
                stitchLength += sewingCam * needleAndBedGeometry.d_NeedleDistanceHalf;
            }
            else
            {
                // move between front to rear and vice versa
                double sw = ErrechneUebergangMcSw((short)((sewingCam - 1) / 2.0),
                    halfRacking,
                    needleAndBedGeometry.f_NeedlesPerInch,
                    needleAndBedGeometry.NeedleBedType);
                stitchLength += sw;
            }

            return stitchLength;
        }

        /// <summary>
        /// Per-bed-type values, indexed by the bed-type codes: 58 entries for codes 0 to 57.
        /// ErrechneUebergangMcSw divides the selected value by 10000 and uses it as one leg of a
        /// bed crossing.
        /// </summary>
        internal static int[] nadelabstand_arr =
        {
            85600, 85600, 100000, 85600, 85600, 85600,
            62595, 62595, 62595, 62595,
            55470, 55470, 55470,
            49400, 49400,
            34655, 34655,
            38500, 34000, 33600, 28327, 22200, 18300, 18300,
            61025, 40920, 34655, 29393, 64000, 76500, 49400, 22600, 17700,
            41000, 46500, 76000, 55470, 40000, 40000, 34655, 22200, 17700,
            34655, 49000, 110000, 18300, 113500, 113500, 113500, 21770,
            48257, 17500, 36220, 17300, 63125, 17300, 20000, 22323
        };

        /// <summary>
        /// One yarn of a YC: its key, how many threads it runs with (at least 1 once resolved) and
        /// the weight of a single thread over the YC's length.
        /// </summary>
        internal class YarnDataPerYc
        {
            internal Key16 YarnKey = Key16.Empty;
            internal int ThreadCount = 1;
            internal double WeightInUnitGramm = 0.0;
        }

        /// <summary>
        /// Working record for one YC through the weighing steps: its length in metres from
        /// YarnConsumption, the YC key, the design color key settled by GetYarnInformation and the
        /// yarns resolved for it.
        /// </summary>
        internal class YcDataForWeightCalc
        {
            internal string SintralYcName = "";
            internal double LengthInUnitMeter = 0.0;
            internal Key16 YcKey = Key16.Empty;
            internal Key16 DesignColorKey = Key16.Empty;
            internal IList<YarnDataPerYc> YarnDataPerYcs = new List<YarnDataPerYc>();
        }

        /// <summary>
        /// Geometrieinformationen einer Maschine
        /// Berechnung der Nadelabstände/bzw. Versätze für "normale" und MC-Breiten (Mittlerer Abstand)
        /// </summary>
        internal struct needle_bed_geometry
        {
            /// <summary>
            /// This struct is passed by ref, so setup_geometry's assignments and the bed type set
            /// afterwards land in the caller's copy. The two distance fields feed every length
            /// calculation, and NeedleBedType selects the nadelabstand_arr entry and the factor in
            /// ErrechneUebergangMcSw.
            /// </summary>
            public double f_NeedlesPerInch; // auch aus den Maschinen-Daten
            public double d_NeedleDistanceHalf; // Nadelabstand halbiert
            public int NeedleBedType;
        }
    }
}
