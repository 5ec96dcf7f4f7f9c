using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Extensions;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.State;
#region Interface Declaration

/// <summary>
/// Collection for YC control data. Indicator "IsAssigned
/// </summary>
public interface IControlDataYcs : System.Collections.Generic.IEnumerable< IControlDataYc >, IControlDataBase
{
    // *********************************
    // Operations

    /// <summary>
    /// Creates a new YC to be added to collection
    /// </summary>
    /// <returns>Created YC. (returns null if provided feature is invalid)</returns>
    IControlDataYcRw CreateYc();

    /// <summary>
    /// searches in multicoloryarn relations for color
    /// </summary>
    IControlDataYc GetYC(Key16 colorId);

    /// <summary>
    /// The index is zero-based and runs up to Count minus 1.
    /// </summary>
    IControlDataYc GetAt(int index);

    /// <summary>
    /// This returns the position of the item in the collection.
    /// </summary>
    int IndexOf(IControlDataYc item);

    /// <summary>
    /// This is the number of carrier entries, and it is the upper bound for GetAt.
    /// </summary>
    int Count { get; }
    
    /// <summary>
    /// Each pair holds a color key and the uid of the source row for that color.
    /// </summary>
    IReadOnlyCollection<KeyValuePair<Key16, uint>> NotMovedYCs { get; }

    /// <summary>
    /// Callers must handle null here, because tracking positions may never have been set.
    /// </summary>
    [CanBeNull]
    IReadOnlyCollection<KeyValuePair<Key16, int>> YcBorderTrackingPositions { get; }

    /// <summary>
    /// The returned view has the list and mutator methods that this interface lacks.
    /// </summary>
    IControlDataYcsRw GetWriteable();
}

#endregion Interface Declaration
