/*
 * Describes a yarn area of a pattern state. It keeps two separate polygon lists, one for display
 * and one for design, row ranges in technic and design rows, a design color key and a set of Yc or
 * magazin keys. Changes come through three events: one names a scalar property by
 * YarnAreaDataProperties, and the other two report additions to and removals from the polygon and
 * key collections.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Phx.Components.Data.PatternData.State;

public interface IYarnAreaData :
    IDataContractRef,
    IDataContract
{
    /// <summary>
    /// The event argument names which of the YarnAreaDataProperties values changed.
    /// </summary>
    event EventHandler<EventArgs<YarnAreaDataProperties>> Changed;

    event EventHandler<EventArgs<YarnAreaPolygonCollectionChangeType, IYarnAreaPolygon>> YarnAreaPolygonCollectionChanged;

    event EventHandler<EventArgs<YcOrMagazinKeyCollectionChangeType, Key16>> YcOrMagazinKeyCollectionChanged;

    /// <summary>
    /// Only for Display -> if zero no Polygons available for Display
    /// </summary>
    uint YarnAreaIdForDisplay { get; }

    /// <summary>
    /// Only for Edit -> if zero no Polygon editing possible, only detail matching
    /// </summary>
    uint YarnAreaIdForEdit { get; }

    [CanBeNull]
    IRecolorSlimStateData RecolorSlimStateData { get; }

    Key16 DesignColorKey { get; set; }

    [NotNull]
    IYarnAreaPolygon AddYarnAreaPolygon(Point[] points);

    [NotNull]
    IYarnAreaPolygon[] YarnAreaPolygons { get; }

    void ClearYarnAreaPolygons();

    [NotNull]
    IYarnAreaPolygon AddYarnAreaDesignPolygon(Point[] points);

    [NotNull]
    IYarnAreaPolygon[] YarnAreaDesignPolygons { get; }

    void ClearYarnAreaDesignPolygons();

    uint FirstRowIndex { get; set; }
    uint LastRowIndex { get; set; }
    int FirstNeedlePosInStartRow { get; set; }

    uint FirstDesignRow { get; set; }
    uint LastDesignRow { get; set; }

    /// <summary>
    /// Through this interface the key set changes only through these two methods, since
    /// YcOrMagazinKeys is exposed read-only.
    /// </summary>
    void AddYcOrMagazinKey(Key16 ycOrMagazinKey);
    void RemoveYcOrMagazinKey(Key16 ycOrMagazinKey);

    [NotNull]
    IReadOnlyCollection<Key16> YcOrMagazinKeys { get; }

    [Browsable(false)]
    [Obsolete("Not supported")]
    YElement Save([NotNull] IStorageSchema schema, YElement targetNode);

    [Browsable(false)]
    [Obsolete("Not supported")]
    bool Load([NotNull] YElement node);
}
