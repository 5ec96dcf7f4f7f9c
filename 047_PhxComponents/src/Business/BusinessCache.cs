/*
 * Holds one dictionary that maps object keys to sequences of objects. The constructor creates it
 * empty.
 */
namespace Phx.Components.Business;

using System.Collections.Generic;

using JetBrains.Annotations;

internal class BusinessCache : IBusinessCache
{
    #region constructors
    public BusinessCache()
    {
        RearrangeObjects = new Dictionary<object, IEnumerable<object>>();
    }
    #endregion

    #region properties
    /// <summary>
    /// Gets the rearrange objects.
    /// </summary>
    /// <value>The rearrange objects.</value>
    [NotNull]
    public IDictionary<object, IEnumerable<object>> RearrangeObjects
    {
        get;
        // Only the constructor assigns the dictionary, so callers can edit its entries but cannot
        // replace it.
        private set;
    }
    #endregion
}
