using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Writes the machine setup (.setx) of the table entries a knit program uses: one "_X-DATA_"
    /// section per table, each entry an element named by the section and the entry's setup index
    /// ("NP3") with Value and Comment attributes, as ImportSetup2File reads them back. The root
    /// carries the file version and SD_b_BO_SetupNPInMM (stitch lengths in millimetres or not).
    /// </summary>
    internal sealed class CreateSetup2
    {
        private static readonly CultureInfo CultureInfoForSave = CultureInfo.InvariantCulture;

        /// <summary>
        /// The sections this writer knows, in the order the setup editor saves them.
        /// </summary>
        private static readonly Setup2Element[] AllElements =
        {
            Setup2Element.RS, Setup2Element.MSECIND, Setup2Element.PNP, Setup2Element.WMF, Setup2Element.NP, Setup2Element.NPS,
        };

        private readonly IReadOnlyDictionary<TableKind, HashSet<Key16>> usedTableData;

        private IPatternProjectData patternProject;
        // null: the project's own values (main nodes) are written, not a single pattern's.
        private ISinglePatternData singlePattern;
        private bool isStitchLengthInMM;

        public CreateSetup2(IReadOnlyDictionary<TableKind, HashSet<Key16>> usedTableData)
        {
            this.usedTableData = usedTableData;
        }

        /// <summary>
        /// Writes the setup of the single pattern's knit program (KnitProgram.SetupFileName in the
        /// project's working directory): the entries the pattern's rows use and those marked for
        /// the setup.
        /// </summary>
        public void Generate(ITechnicStateData state, ISinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;
            patternProject     = singlePattern.Order.PatternCollection.PatternProject;
            isStitchLengthInMM = singlePattern.Configuration.IsStitchLengthInMM;

            var setupDocument = CreateDocument(AllElements, inSetupToo: true);
            setupDocument.Save(Path.Combine(patternProject.WorkingDirectory, singlePattern.KnitProgram.SetupFileName));
        }

        /// <summary>
        /// Builds a setup of the project's table values for the given sections, with the entries
        /// whose keys the constructor was given.
        /// </summary>
        public XDocument Generate(IPatternCollection patternCollection, Setup2Element[] elements)
        {
            singlePattern      = null;
            patternProject     = patternCollection.PatternProject;
            isStitchLengthInMM = false;

            return CreateDocument(elements, inSetupToo: false);
        }

        private XDocument CreateDocument(IEnumerable<Setup2Element> elements, bool inSetupToo)
        {
            var root = new XElement("Setup");
            root.SetAttributeValue("FileVersion", 3);
            root.SetAttributeValue("SD_b_BO_SetupNPInMM", isStitchLengthInMM ? "1" : "0");

            foreach (var element in AllElements.Intersect(elements))
            {
                XElement section = element switch
                {
                    Setup2Element.RS      => SaveCycles(inSetupToo),
                    Setup2Element.MSECIND => SaveCarriageSpeed(inSetupToo),
                    Setup2Element.PNP     => SaveReclaiming(inSetupToo),
                    Setup2Element.WMF     => SaveTakeDownMain(inSetupToo),
                    Setup2Element.NP      => SaveStitchLength(inSetupToo),
                    _                     => SaveStitchLengthSecond(inSetupToo),
                };

                if (section.HasElements)
                {
                    root.Add(section);
                }
            }

            return new XDocument(root);
        }

        private bool IsUsed(TableKind tableKind, Key16 key)
        {
            return usedTableData.TryGetValue(tableKind, out var keys) && keys.Contains(key);
        }

        private static XElement Entry(string name, ushort index, string value, string description)
        {
            var element = new XElement(name + index.ToString(CultureInfoForSave));
            element.SetAttributeValue("Value", value);
            element.SetAttributeValue("Comment", TranslationManager.GetTextByGID(description));
            return element;
        }

        private string Description(string mainNodeDescription, System.Func<ISinglePatternData, string> getDescription)
        {
            return singlePattern == null ? mainNodeDescription : getDescription(singlePattern);
        }

        // Cycle switches: "RS<index>", the cycle count as is.
        private XElement SaveCycles(bool inSetupToo)
        {
            var section = new XElement("_RS-DATA_");
            foreach (var item in patternProject.TableCycle.Where(e => e.ItemType == TableItemCycleType.CycleSwitch && e.RSIndex.HasValue && IsUsed(TableKind.Cycle, e.Key)).OrderBy(e => e.RSIndex))
            {
                var value = singlePattern == null ? item.MainNode.Value : item.GetValue(singlePattern);
                section.Add(Entry("RS", item.RSIndex.Value, value?.ToString(CultureInfoForSave), Description(item.MainNode.Description, item.GetDescription)));
            }
            return section;
        }

        // Indexed carriage speeds: "MSEC<index>", m/s with two decimals (stored in hundredths).
        private XElement SaveCarriageSpeed(bool inSetupToo)
        {
            var section = new XElement("_MSECIND-DATA_");
            foreach (var item in patternProject.TableCarriageSpeed.Where(e => e.ItemType == TableItemCarriageSpeedType.Index && e.MsecIndex.HasValue && ((inSetupToo && e.IsInSetup) || IsUsed(TableKind.CarriageSpeed, e.Key))).OrderBy(e => e.MsecIndex))
            {
                var speed = singlePattern == null ? item.MainNode.Speed : item.GetSpeed(singlePattern);
                section.Add(Entry("MSEC", item.MsecIndex.Value, (speed / 100.0)?.ToString("0.00", CultureInfoForSave), Description(item.MainNode.Description, item.GetDescription)));
            }
            return section;
        }

        // Reclaiming: "PNP<index>", one decimal (stored in tenths).
        private XElement SaveReclaiming(bool inSetupToo)
        {
            var section = new XElement("_PNP-DATA_");
            foreach (var item in patternProject.TableReclaiming.Where(e => e.PnpIndex.HasValue && ((inSetupToo && e.IsInSetup) || IsUsed(TableKind.Reclaiming, e.Key))).OrderBy(e => e.PnpIndex))
            {
                var value = singlePattern == null ? item.MainNode.Value : item.GetValue(singlePattern);
                section.Add(Entry("PNP", item.PnpIndex.Value, (value / 10.0)?.ToString("0.0", CultureInfoForSave), Description(item.MainNode.Description, item.GetDescription)));
            }
            return section;
        }

        // Main take-down: "WMF<index>", nine fields "min,value,minNeedles,maxNeedles,impulse,
        // turnBack,stopMotion,blocking,comb". The reader takes a WMN entry (minimum and maximum)
        // from a minimum above 0 and a plain WM value from a minimum of 0.
        private XElement SaveTakeDownMain(bool inSetupToo)
        {
            var section = new XElement("_WMF-DATA_");
            foreach (var item in patternProject.TableTakeDownMain.Where(e => !e.IsDirectValue && e.WMFIndex.HasValue && ((inSetupToo && (e.IsInSetup || e.IsUsedInSintralFunction)) || IsUsed(TableKind.TakeDownMain, e.Key))).OrderBy(e => e.WMFIndex))
            {
                var node = item.MainNode;
                var sp = singlePattern;
                bool isWmn = (sp == null ? node.Type : item.GetType(sp)) == WMNType.WMN;
                ushort? min = isWmn ? (sp == null ? node.MinValue : item.GetMinValue(sp)) : (ushort)0;
                ushort? value = isWmn ? (sp == null ? node.MaxValue : item.GetMaxValue(sp)) : (sp == null ? node.Value : item.GetValue(sp));

                var fields = new object[]
                {
                    (min / 10.0)?.ToString("0.0", CultureInfoForSave),
                    (value / 10.0)?.ToString("0.0", CultureInfoForSave),
                    sp == null ? node.MinNeedles : item.GetMinNeedles(sp),
                    sp == null ? node.MaxNeedles : item.GetMaxNeedles(sp),
                    sp == null ? node.Impulse : item.GetImpulse(sp),
                    sp == null ? node.TurnBack : item.GetTurnBack(sp),
                    sp == null ? node.StopMotionControl : item.GetStopMotionControl(sp),
                    sp == null ? node.BlockingControl : item.GetBlockingControl(sp),
                    sp == null ? node.CombControl : item.GetCombControl(sp),
                };
                section.Add(Entry("WMF", item.WMFIndex.Value, string.Join(",", fields), Description(node.Description, item.GetDescription)));
            }
            return section;
        }

        // Stitch lengths: "NP<index>", two decimals (stored in hundredths), in millimetres when
        // the root says so.
        private XElement SaveStitchLength(bool inSetupToo)
        {
            var section = new XElement("_NP-DATA_");
            var gaugeId = patternProject.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;
            foreach (var item in patternProject.TableStitchLength.Where(e => !e.IsDirectValue && e.NpIndex.HasValue && ((inSetupToo && e.IsInSetup) || IsUsed(TableKind.StitchLength, e.Key))).OrderBy(e => e.NpIndex))
            {
                ushort? value = singlePattern == null
                    ? item.MainNode.GaugeNpMmValues.FirstOrDefault(v => v.GaugeId == gaugeId)?.NpValue
                    : isStitchLengthInMM ? item.GetMmValue(singlePattern) : item.GetNpValue(singlePattern);
                section.Add(Entry("NP", item.NpIndex.Value, (value / 100.0)?.ToString("0.00", CultureInfoForSave), Description(item.MainNode.Description, item.GetDescription)));
            }
            return section;
        }

        // Second stitch lengths: "NPS<index>", one decimal (stored in tenths). The used keys are
        // those of the stitch length set, as in the knit program's data section.
        private XElement SaveStitchLengthSecond(bool inSetupToo)
        {
            var section = new XElement("_NPS-DATA_");
            foreach (var item in patternProject.TableStitchLengthSecond.Where(e => !e.IsDirectValue && e.NpsIndex.HasValue && ((inSetupToo && e.IsInSetup) || IsUsed(TableKind.StitchLength, e.Key))).OrderBy(e => e.NpsIndex))
            {
                var value = singlePattern == null ? item.MainNode.Value : item.GetValue(singlePattern);
                section.Add(Entry("NPS", item.NpsIndex.Value, (value / 10.0)?.ToString("0.0", CultureInfoForSave), Description(item.MainNode.Description, item.GetDescription)));
            }
            return section;
        }
    }
}
