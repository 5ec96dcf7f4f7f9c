/*
 * Supports project templates in three independent parts: an event aggregator message that carries
 * a shape collection, yarn carrier descriptions built from machine settings, and a parser that
 * reads template properties from file names. The two factory methods of YarnCarrierDescription
 * differ only in how they decide clamp use. Both map each carrier setting to a track, base
 * position, technic color key and carrier type. SetTechnicYarnPresets takes such descriptions and
 * links matching yarn carriers in a preset table to technic color entries. TemplateFileInfo.Parse
 * keeps no state and returns either a populated instance or null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Data
{   
    /// <summary>
    /// Event aggregator message that hands a shape collection to subscribers; only the constructor
    /// sets the collection.
    /// </summary>
    public class GksTemplateChangeMessage : IEventAggregatorMessage
    {
        public GksTemplateChangeMessage(PatternData.Shape.IShapeCollection shapeData)
        {
            ShapeData = shapeData;
        }

        public PatternData.Shape.IShapeCollection ShapeData { get; private set; }
    }

    /// <summary>
    /// Immutable description of one yarn carrier; the constructor is private, so instances come
    /// only from the factory methods below.
    /// </summary>
    public class YarnCarrierDescription
    {
        private YarnCarrierDescription(byte track, PatternData.Tables.BasePosition basePosition, Key16 technicColor, PatternData.Machine.YcType ycType)
        {
            Track = track;
            BasePosition = basePosition;
            TechnicColor = technicColor;
            YcType = ycType;
        }

        public byte Track { get; }

        public PatternData.Tables.BasePosition BasePosition { get; }

        public Key16 TechnicColor { get; }

        public PatternData.Machine.YcType YcType { get; }

        /// <summary>
        /// When a pattern collection exists, clamp use follows the pattern configuration; otherwise
        /// it follows whether the machine allows a clamp. In both cases at least one left or right
        /// clamp position must be configured.
        /// </summary>
        public static IEnumerable<YarnCarrierDescription> GetMachineDefinedYarnCarrierDescriptions(PatternData.Machine.IMachineData machineData, bool isKw)
        {
            var clampConfig = machineData.Attrib.Clamp.UsedConfig;
            var useClamp = false;
            if (machineData.PatternCollection != null)
            {
                useClamp = machineData.PatternCollection.PatternConfiguration.UseClamp && (clampConfig.CountClampPosLeft != 0 || clampConfig.CountClampPosRight != 0); 
            }
            else if(machineData.Attrib.Clamp.IsClampPossible)
            {
                if(clampConfig.CountClampPosLeft != 0 || clampConfig.CountClampPosRight != 0)
                {
                    useClamp = true;
                }
            }

            var ycSettings = machineData.Attrib.YcSettings.PossibleDalranixYcSettings(useClamp, isKw).ToList();

            if (isKw && (!machineData.Attrib.SupportedYc.IsYcTypeAutarc) && false /* other version: machineData.Attrib.BaseData.NeedleSelection == PatternData.Machine.McAttribNeedleSelection.Magnet (no magnet needle selection here) */)
            {
                foreach (var ycSetting in ycSettings)
                {
                    ycSetting.YcType = PatternData.Machine.YcType.Normal;
                }
            }

            // Each setting becomes a track of (YcID - 1) / 8 + 1, so ids 1 to 8 give track 1 and
            // id 9 gives track 2. YcGroundPositionID 1 and 2 become base position values 6 and 7,
            // and anything else becomes 0. The technic color key is YarnID + 1. The returned
            // sequence is lazy.
            return ycSettings.Select(x => new YarnCarrierDescription((byte)(((x.YcID - 1) / 8) + 1), (PatternData.Tables.BasePosition)(x.YcGroundPositionID == 1 ? 6 : x.YcGroundPositionID == 2 ? 7 : 0), new Key16((ushort)(x.YarnID + 1)), x.YcType));
        }

        /// <summary>
        /// Uses the same mapping as above, but clamp use comes only from the given comb and clamp
        /// data, still with at least one configured clamp position; the machine's pattern
        /// collection is not consulted.
        /// </summary>
        public static IEnumerable<YarnCarrierDescription> GetMachineDefinedYarnCarrierDescriptionsForShapeToPattern(PatternData.Machine.IMachineData machineData, bool isKw, PatternData.ICombAndClampData combAndClampData)
        {
            var clampConfig = machineData.Attrib.Clamp.UsedConfig;
            var useClamp = combAndClampData.UseClamp && (clampConfig.CountClampPosLeft != 0 || clampConfig.CountClampPosRight != 0);

            var ycSettings = machineData.Attrib.YcSettings.PossibleDalranixYcSettings(useClamp, isKw);

            if (isKw && (!machineData.Attrib.SupportedYc.IsYcTypeAutarc) && false /* other version: machineData.Attrib.BaseData.NeedleSelection == PatternData.Machine.McAttribNeedleSelection.Magnet (no magnet needle selection here) */)
            {
                foreach (var ycSetting in ycSettings)
                {
                    ycSetting.YcType = PatternData.Machine.YcType.Normal;
                }
            }

            return ycSettings.Select(x => new YarnCarrierDescription((byte)(((x.YcID -1 ) / 8) + 1), (PatternData.Tables.BasePosition)(x.YcGroundPositionID == 1 ? 6 : x.YcGroundPositionID == 2 ? 7 : 0), new Key16((ushort)(x.YarnID + 1)), x.YcType));
        }

        /// <summary>
        /// Does nothing when the table or the presets are null or empty. Otherwise every technic
        /// color entry is reset before any assignment, so entries without a matching preset keep
        /// only their reset state.
        /// </summary>
        public static void SetTechnicYarnPresets(IEnumerable<YarnCarrierDescription> technicYarnPresets, PatternData.Tables.ITableRefYc presetTableYc)
        {
            if (presetTableYc == null)
            {
                return;
            }

            if (technicYarnPresets == null)
            {
                return;
            }

            var presets = technicYarnPresets.ToArray();
            if (presets.Length == 0)
            {
                return;
            }

            var technicColorsTable = presetTableYc.TableTechnicColor;

            // An empty technic color table is first filled through the template manager resolved
            // from the dependency injection container.
            if (technicColorsTable.Count == 0)
            {
                var tempManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                tempManager.CreateItemsOfYcTable(presetTableYc, false);
            }

            foreach (var technicColorTableItem in technicColorsTable) 
            {
                technicColorTableItem.Reset();
            }

            foreach (var preset in presets)
            {
                var yarnCarrier = presetTableYc.FirstOrDefault(item => item.Track == preset.Track && item.BasePosition == preset.BasePosition);
                // Presets whose carrier (same track and base position, first match) or technic
                // color key is not found are skipped. If several presets share a technic color,
                // the last one processed wins.
                if (yarnCarrier != null && technicColorsTable.TryGetValue(preset.TechnicColor, out var technicItem))
                {
                    technicItem.AssignedYarnCarrierKey = yarnCarrier.Key;
                }
            }
        }
    }

    /// <summary>
    /// Describes a template file by the markers found in its name; all values are set by Parse.
    /// </summary>
    internal class TemplateFileInfo
    {
        private const string sufixDefault = "default";
        private const string sufixKw = "kw";
        private const string sufix1x1 = "1x1_";
        private const string sufixWithoutClamp = "_without_clamp";
        private const string sufixDk = "dk";
        private const string sufixGauge = "e";
        private const string sufixGlobalGauge = "ge";
        private const string sufixBeltTakeDown = "_B";
        private const string sufixBeltTakeDownWithComb = "_Bc";

        private TemplateFileInfo()
        {
        }

        /// <summary>
        /// Returns null for a null or empty name. For names starting with the default prefix only
        /// the flag checks run, and machine type, gauge and dk parsing are skipped.
        /// </summary>
        [CanBeNull]
        public static TemplateFileInfo Parse([NotNull] string fileName, [NotNull] string fileExtension)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // The flag checks are substring tests. The comb belt marker is tested before the
                // plain belt marker because the plain marker is contained in it.
                var tfi = new TemplateFileInfo
                {
                    FileName = fileName,
                    IsDefault = fileName.StartsWith(sufixDefault),
                    IsKw = fileName.StartsWith(sufixKw),
                    McTemplateType = McTemplateType.unspecific,
                    Is1x1 = fileName.Contains(sufix1x1),
                    BeltTakeDownType = fileName.Contains(sufixBeltTakeDownWithComb) ? BeltTakeDownType.Bc : fileName.Contains(sufixBeltTakeDown) ? BeltTakeDownType.B : BeltTakeDownType.None,
                    IsWithoutClamp = fileName.Contains(sufixWithoutClamp),
                };

                if (!tfi.IsDefault)
                {
                    // Every enum value except unspecific whose name occurs in the file name is
                    // assigned in turn, so the last match in Enum.GetValues order wins.
                    foreach (McTemplateType mc in Enum.GetValues(typeof(McTemplateType)))
                    {
                        if (mc != McTemplateType.unspecific && fileName.Contains(mc.ToString()))
                        {
                            tfi.McTemplateType = mc;
                        }
                    }

                    // All known markers and the extension are removed before splitting on
                    // underscores. The comb belt marker is removed before the plain one, so no
                    // stray 'c' remains. Outer underscores are trimmed so the edge items are not
                    // empty.
                    var items = fileName.Replace(sufixDefault, string.Empty).Replace(sufixKw, string.Empty).Replace(tfi.McTemplateType.ToString(), string.Empty).Replace(sufix1x1, string.Empty).Replace(sufixWithoutClamp, string.Empty).Replace(fileExtension, string.Empty).Replace(sufixBeltTakeDownWithComb, string.Empty).Replace(sufixBeltTakeDown, string.Empty).TrimEnd('_').TrimStart('_').Split('_');
                    if (items.Length > 0)
                    {
                       // With the 1x1 marker, a first item that begins with 'e' is kept whole as
                       // the gauge. Otherwise a first item that begins with 'dk' starts the dk
                       // list parsing.
                       if (tfi.Is1x1 && items.First().StartsWith(sufixGauge))
                       {
                           tfi.GaugeIdFor1x1 = items.First();
                       }
                       else if (items.First().StartsWith(sufixDk))
                       {
                           // For the remaining items dk, 3, e12, 5, ge7 the result is {3: {e12,
                           // e7}, 5: {e7}}. 'dk' is ignored, a number opens a dk entry, an e item
                           // joins the current dk, and a ge item with its leading g removed joins
                           // every dk seen so far.
                           var dkWithGaugeIds = new Dictionary<int, HashSet<string>>();
                           var currentDkId = -1;
                           items.ForEach(item =>
                           {
                               // Gauge items that come before the first dk number have no current
                               // entry and fall through to the later checks, where they are
                               // ignored.
                               if (item.StartsWith(sufixGauge) && currentDkId != -1)
                               {
                                   dkWithGaugeIds[currentDkId] ??= new HashSet<string>();
                                   dkWithGaugeIds[currentDkId].Add(item);
                               }
                               else if (item.StartsWith(sufixGlobalGauge))
                               {
                                   dkWithGaugeIds.Keys.ToArray().ForEach(dkId =>
                                   {
                                       dkWithGaugeIds[dkId] ??= new HashSet<string>();
                                       dkWithGaugeIds[dkId].Add(item.TrimStart('g'));
                                   });
                               }
                               else if(int.TryParse(item, out var parsedDkId))
                               {
                                   currentDkId = parsedDkId;
                                   // A repeated dk number resets its gauge set to null and
                                   // discards the gauges collected for it before. Adding the key
                                   // here ensures the ??= lookups above never hit a missing key.
                                   dkWithGaugeIds[currentDkId] = null;
                               }
                           });

                           // Stays null when no dk number was found.
                           tfi.DkWithGaugeIds = dkWithGaugeIds.Count > 0 ? dkWithGaugeIds : null;
                       }
                    }
                }

                return tfi;
            }

            return null;
        }

        public string FileName { get; private set; }

        public McTemplateType McTemplateType { get; private set; }

        public bool IsDefault { get; private init; }

        public bool Is1x1 { get; private init; }

        public bool IsWithoutClamp { get; private set; }

        public bool IsKw { get; private set; }

        public string GaugeIdFor1x1 { get; private set; }

        public BeltTakeDownType BeltTakeDownType { get; private set; }

        public Dictionary<int, HashSet<string>> DkWithGaugeIds { get; private set; }
    }
}
