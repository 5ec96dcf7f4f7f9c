using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// The gauges that own modules and templates carry values for (one stitch length NP/mm value per
    /// gauge, the gauge choices of fabric pieces and grading descriptions). Nothing in the code base
    /// narrows them down, so they are all gauges of the gauge table (<see cref="GaugeDefinition"/>),
    /// in the table's sort order.
    /// </summary>
    public static class GaugeDefinitionForOwnModulesAndTemplates
    {
        public static IEnumerable<byte> GaugeIds => GetGaugeElements().Select(e => e.Id);

        public static IEnumerable<GaugeElement> GetGaugeElements()
        {
            var elements = GaugeDefinition.GaugeElements;
            return elements.OrderBy(e => GaugeDefinition.SortOrders.TryGetValue(e.Id, out int sortOrder) ? sortOrder : int.MaxValue);
        }

        /// <summary>
        /// The gauge with the id, or null if there is no such gauge.
        /// </summary>
        public static GaugeElement FindGaugeElement(byte gaugeId)
        {
            return GetGaugeElements().FirstOrDefault(e => e.Id == gaugeId);
        }
    }
}
