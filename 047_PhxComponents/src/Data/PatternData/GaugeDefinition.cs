using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MachineDbCryptTool;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// The gauges known to the program, looked up by gauge id. The code base ships no gauge list of
    /// its own: the gauges are the entries (GaugeID, Gauge, Density = needles per inch) of the gauge
    /// table of the machine database, table_gaugedensity.mdat in the json folder of the database
    /// directory, the same table the machine attributes (McAttribGauges) take their gauge names and
    /// densities from, read through its process-wide cache on first use; without a database there are no gauges
    /// and every lookup gives null.
    /// </summary>
    public static class GaugeDefinition
    {
        private static IReadOnlyList<GaugeElement> gaugeElements;

        /// <summary>
        /// All gauges in the order of the gauge table.
        /// </summary>
        public static IReadOnlyList<GaugeElement> GaugeElements => gaugeElements ??= ReadGaugeTable();

        /// <summary>
        /// Sort order of each gauge id in the gauge table, for the lists shown to the user.
        /// </summary>
        internal static IReadOnlyDictionary<byte, int> SortOrders { get; private set; } = new Dictionary<byte, int>();

        /// <summary>
        /// The gauge with the id, or null if the gauge table has no such gauge.
        /// </summary>
        public static GaugeElement Find(byte gaugeId)
        {
            return GaugeElements.FirstOrDefault(e => e.Id == gaugeId);
        }

        private static IReadOnlyList<GaugeElement> ReadGaugeTable()
        {
            var elements = new List<GaugeElement>();
            var sortOrders = new Dictionary<byte, int>();
            string directory = Path.Combine(ApplicationSettings.Directories.DatabaseDirectory, "json");
            if (File.Exists(Path.Combine(directory, "table_gaugedensity.mdat")))
            {
                var table = JsonDalranixTables.ReadGaugeDensity(directory);
                foreach (var item in table.GaugeDensity ?? new List<JsonTableItemGaugeDensity>())
                {
                    elements.Add(new GaugeElement((byte)item.GaugeID, item.Gauge, item.Density));
                    sortOrders[(byte)item.GaugeID] = item.SortOrder;
                }
            }

            SortOrders = sortOrders;
            return elements;
        }
    }
}
