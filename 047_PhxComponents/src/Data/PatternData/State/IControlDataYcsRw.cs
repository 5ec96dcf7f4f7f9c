using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Extensions;
using YAttribute = System.Xml.Linq.YAttribute;
using YElement = System.Xml.Linq.YElement;


namespace Phx.Components.Data.PatternData.State;

#region Interface Declaration

/// <summary>
/// Collection for YC control data. Indicator "IsAssigned"
/// </summary>
[Guid("CFC08DE1-95F7-4787-A6DA-61E848B245CD")]
public interface IControlDataYcsRw : IList< IControlDataYcRw >, IControlDataBaseRw
{
    /// <summary>
    /// Creates a new YC to be added to collection
    /// </summary>
    /// <returns>Created YC. (returns null if provided feature is invalid)</returns>
    IControlDataYcRw CreateYc();

    /// <summary>
    /// searches for color in YC = KwYcs
    /// </summary>
    IControlDataYc GetYC(Key16 colorId);

    /// <summary>
    /// The index is zero-based, the same as the IList indexer.
    /// </summary>
    IControlDataYc GetAt(int index);

    /// <summary>
    /// Unlike the IList overload, this accepts a read-only carrier entry.
    /// </summary>
    int IndexOf(IControlDataYc item);

    /// <summary>
    /// hohlt die Colors, die nicht ins Warpmoving gewandert sind (mit src-Row)
    /// </summary>
    IReadOnlyCollection<KeyValuePair<Key16, uint>> NotMovedYCs { get; }

    /// <summary>
    /// This records the color together with the uid of its source row, so the row can be found
    /// again later.
    /// </summary>
    void SetNotMovedYC(Key16 colorId, uint rowUid);

    /// <summary>
    /// Call this before each new warp-moving pass, so entries from the previous pass do not carry
    /// over.
    /// </summary>
    void ClearNotMovedYCs();

    /// <summary>
    /// This may be null, because positions are only present after SetYcBorderTrackingPosition has
    /// been called.
    /// </summary>
    [CanBeNull]
    IReadOnlyCollection<KeyValuePair<Key16, int>> YcBorderTrackingPositions { get; }

    /// <summary>
    /// This records a border tracking position for the given color key.
    /// </summary>
    void SetYcBorderTrackingPosition(Key16 colorId, int position);

    /// <summary>
    /// This drops all recorded border positions, so stale values are not read on the next pass.
    /// </summary>
    void ClearYcBorderTrackingPositions();
}

#endregion Interface Declaration
