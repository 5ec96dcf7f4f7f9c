/*
 * Collects the positioned KnittingElementInstance objects of one module, carriage directions keyed
 * by an int, and its connection point infos. The instance list reference is readonly, but its
 * contents can change.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class SortRowsKeData
    {
        public readonly IList<KnittingElementInstance> KePositionInstanceList = new List<KnittingElementInstance>();
        public Dictionary<int, CarriageDirection?> KeCarriageDirections = [];
        public IRegionizedModuleData Ke;
        public IEnumerable<IConnectionPointInfo> KeConnectionPointInfos;
    }
}
