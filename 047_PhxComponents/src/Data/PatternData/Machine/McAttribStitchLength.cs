using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Data transfer object for machine config attribute stitchLength.
    /// </summary>
    class McAttribStitchLength : IMcAttribStitchLength, IDataContract
    {
        /// <summary>
        /// Gets the nps and mms.
        /// </summary>
        readonly List<StitchCamItem> stitchCamItems = new List<StitchCamItem>();

        /// <summary>
        /// Constructor for json-reader.
        /// </summary>
        /// <param name="jsonMcDb">The json adapter.</param>
        /// <param name="gaugeId">The id of knit gauge.</param>
        /// <param name="needleHookGaugeId">The id of the needle hook gauge.</param>
        public McAttribStitchLength(JsonMcDbReader jsonMcDb, byte gaugeId, int needleHookGaugeId)
        {
            // Gauge ids are first turned into gauge names through the density table, because the
            // gauge list is matched by name.
            JsonTableGaugeDensity gaugeDensity = jsonMcDb.DalranixTables.TableGaugeDensity;
            JsonGauges gauges = jsonMcDb.Stollmachine.Gauges;

            string gaugeName = null;
            string needleHookGaugeName = null;
            foreach (JsonTableItemGaugeDensity gaugeItem in gaugeDensity.GaugeDensity)
            {
                // The checks are not exclusive, so one entry can give both names; with duplicate
                // ids the last match wins.
                if (gaugeItem.GaugeID == gaugeId)
                {
                    gaugeName = gaugeItem.Gauge;
                }
                if (gaugeItem.GaugeID == needleHookGaugeId)
                {
                    needleHookGaugeName = gaugeItem.Gauge;
                }
            }

            JsonGauge currentGauge = null;
            JsonNeedleHookGauge currentNeedleHookGauge = null;
            foreach (JsonGauge gauge in gauges.Gauges)
            {
                // The needle hook gauge is only looked up inside the matched knit gauge, so a hook
                // gauge under another gauge is never picked.
                if (gauge.Gauge == gaugeName)
                {
                    currentGauge = gauge;
                    foreach (JsonNeedleHookGauge needleHookGauge in gauge.NeedleHookGauges)
                    {
                        if (needleHookGauge.Gauge == needleHookGaugeName)
                        {
                            currentNeedleHookGauge = needleHookGauge;
                        }
                    }
                }
            }

            // take first gauge if no gauge found
            if (currentGauge == null && currentNeedleHookGauge == null)
            {
                // First() throws when the database has no gauges, or when the first gauge has no
                // needle hook gauges.
                currentGauge = gauges.Gauges.First();
                currentNeedleHookGauge = currentGauge.NeedleHookGauges.First();
            }
            // take first needleHookGauge if the gauge was found but not the needle hook gauge
            if (currentGauge != null && currentNeedleHookGauge == null)
            {
                currentNeedleHookGauge = currentGauge.NeedleHookGauges.First();
            }

            // The NP range string of the chosen needle hook gauge selects which stitch-length
            // table rows are used.
            string npRange = currentNeedleHookGauge.NP;
            foreach (JsonTableItemStichLength stitchLength in jsonMcDb.DalranixTables.TableStichLength.NpRanges)
            {
                // Every range with a matching NP string adds its values, so duplicate ranges add
                // duplicate items; with no match the list stays empty.
                if (stitchLength.NP == npRange)
                {
                    foreach (JsonTableItemStichLengthValue stitchLengthValue in stitchLength.Values)
                    {
                        // Values are kept in tenths as ushort, e.g. NP 12.5 becomes 125 and 8.3 mm
                        // becomes 83; the cast drops any further fraction.
                        StitchCamItem stitchCamItem = new StitchCamItem()
                        {
                            NP = (ushort)(stitchLengthValue.NP * 10),
                            MM = (ushort)(stitchLengthValue.LowMM * 10)
                        };
                        stitchCamItems.Add(stitchCamItem);
                    }
                }
            }
        }

        /// <summary>
        /// Gets min and max values.
        /// </summary>
        /// <returns>The min and max values.</returns>
        public StitchCamMinMax MinMaxValues()
        {
            // With an empty table both results are default items, with zero NP and MM.
            if (!stitchCamItems.Any())
                return default;

            // Min and max are taken from the first and last entries, which assumes the table is in
            // ascending order.
            return new StitchCamMinMax()
            {
                Min = new StitchCamItem()
                {
                    NP = stitchCamItems.First().NP,
                    MM = stitchCamItems.First().MM
                },
                Max = new StitchCamItem()
                {
                    NP = stitchCamItems.Last().NP,
                    MM = stitchCamItems.Last().MM
                }
            };
        }

        /// <summary>
        /// Searches the mt value for given np.
        /// </summary>
        /// <param Name="np">The given NP.</param>
        /// <returns>The mt-value.</returns>
        public StitchCamItem SearchWithNp(ushort np)
        {
            if (!stitchCamItems.Any())
                return default;

            int centeredIndex = 0;
            // Values outside the table range are clamped to the first or last entry.
            if (np <= stitchCamItems.First().NP)
                centeredIndex = 0;
            else if (np >= stitchCamItems.Last().NP)
                centeredIndex = stitchCamItems.Count - 1;
            else
            {
                // The binary search assumes NP values ascend; unsorted data gives a wrong result.
                int lower = 0;
                int upper = stitchCamItems.Count - 1;

                while (lower <= upper)
                {
                    if (lower == upper)
                    {
                        centeredIndex = lower;
                        break;
                    }
                    else if (upper - lower == 1)
                    {
                        // With two candidates left it picks the lower one only if it is at least
                        // np; otherwise it takes the upper, so a value between them rounds up to
                        // the higher NP.
                        centeredIndex = stitchCamItems[lower].NP >= np ? lower : upper;
                        break;
                    }

                    centeredIndex = lower + (upper - lower) / 2;
                    if (stitchCamItems[centeredIndex].NP == np)
                        break;

                    // The bounds move to the midpoint rather than past it, so the midpoint stays a
                    // candidate; the two-element case above ends the loop.
                    if (stitchCamItems[centeredIndex].NP > np)
                        upper = centeredIndex;
                    else
                        lower = centeredIndex;
                }
            }
            return stitchCamItems[centeredIndex];
        }

        /// <summary>
        /// Searches the value for given millimeter.
        /// </summary>
        /// <param Name="mm">The given millimeter.</param>
        /// <returns>The mt-value.</returns>
        public StitchCamItem SearchWithMillimeter(ushort mm)
        {
            if (!stitchCamItems.Any())
                return default;

            int centeredIndex = 0;
            // Values outside the table range are clamped to the end entries; the search below
            // assumes MM values ascend.
            if (mm <= stitchCamItems.First().MM)
                centeredIndex = 0;
            else if (mm >= stitchCamItems.Last().MM)
                centeredIndex = stitchCamItems.Count - 1;
            else
            {
                int lower = 0;
                int upper = stitchCamItems.Count - 1;

                while (lower <= upper)
                {
                    if (lower == upper)
                    {
                        centeredIndex = lower;
                        break;
                    }
                    else if (upper - lower == 1)
                    {
                        // A millimetre value between two entries resolves to the higher one, as in
                        // the NP search.
                        centeredIndex = stitchCamItems[lower].MM >= mm ? lower : upper;
                        break;
                    }

                    centeredIndex = lower + (upper - lower) / 2;
                    if (stitchCamItems[centeredIndex].MM == mm)
                        break;

                    if (stitchCamItems[centeredIndex].MM > mm)
                        upper = centeredIndex;
                    else
                        lower = centeredIndex;
                }
            }
            return stitchCamItems[centeredIndex];
        }

        /// <summary>
        /// Copies content to IMcAttribStitchLength target.
        /// </summary>
        /// <param Name="destination"></param>
        public void CopyTo(IMcAttribStitchLength destination)
        {
            if (destination == null)
                return;

            McAttribStitchLength target = (McAttribStitchLength)destination;
            // The target's list is cleared first, so it ends up holding only this table's entries.
            target.stitchCamItems.Clear();
            foreach (StitchCamItem item in stitchCamItems)
            {
                // New items are built so that the target does not share entries with this table.
                target.stitchCamItems.Add(new StitchCamItem()
                {
                    MM = item.MM,
                    NP = item.NP
                });
            }
        }

        /// <summary>
        /// Saves Attribute or data-transfer objects to file or sql database.
        /// </summary>
        /// <param Name="schema">The target storage schema.</param>
        /// <param Name="targetNode">YElement to write</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Returning null writes no stitch-length data to the pattern file.
            return null;
        }

        /// <summary>
        /// Loads Attribute or data-transfer objects from file or sql.
        /// </summary>
        /// <param Name="node">YElement from file or sql</param>
        /// <returns>false if some part was not saved or was not readable</returns>
        public bool Load(YElement node)
        {
            return true;
        }

        private enum XTagNames { v };
    }
}
