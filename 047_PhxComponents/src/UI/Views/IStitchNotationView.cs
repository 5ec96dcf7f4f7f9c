/*
 * Describes a stitch notation view that can save and restore its zoom and scroll values in a
 * dictionary keyed by StitchNotationPropertyType. It shares the positioning members of the fabric
 * and grading views, with the same argument orders.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.Views;

[Guid("5BB6A7F7-9B40-4EE2-BADA-D168AAEBC5B9")]
public interface IStitchNotationView : IHotKeyClient, ICleanup
{
    void Init (ISinglePatternStateDataBase singlePatternStateDataBase);
    /// <summary>
    /// The values are typed as object, so the compiler does not check the type stored under each
    /// key and readers must cast.
    /// </summary>
    IDictionary<StitchNotationPropertyType, object> GetValues (IDictionary<StitchNotationPropertyType, object> propertytValuesDictionary);
    void SetValues (IDictionary<StitchNotationPropertyType, object> propertytValuesDictionary);

    void CenterView (uint rowId, int needleIndex);

    void SyncMousePosition (int columnIndex, uint rowId);
    bool GetMouseOverStatePosition (out int columnIndex, out uint rowId);
    bool IsPositionVisible (uint rowId, int needleIndex);
}

/// <summary>
/// ZoomLevel, HScroll and VScroll have the implicit values 0, 1 and 2.
/// </summary>
public enum StitchNotationPropertyType
{
    ZoomLevel,
    HScroll,
    VScroll
}
