using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// The search criteria an ISearchQueryParser searches with: per needle data kind, the value
    /// the needle data must hold.
    /// </summary>
    public class SearchParameter
    {
        public Dictionary<NeedleDataKind, object> NeedleDataSearchCriteria { get; } = new Dictionary<NeedleDataKind, object>();
    }
}
