using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;

namespace Phx.Components.Business;

/// <summary>
/// Data for one single stroke, can be used to build up values without need for allocation for every stroke
/// </summary>
internal struct RowDataForStrokeBuilding
{
    /// <summary>
    /// Init sets this and InsideShapeSpans to null, so readers must null-check before use.
    /// </summary>
    public IList<Key16> Colors;
    public sbyte RackingRearNeedles;
    public int RowIndex;
    public IRowData Row;
    public int FirstSelectedNeedle;
    public int LastSelectedNeedle;
    public int KnittingColorOrShapeAreas;
    public IReadOnlyList<PhxSpan<int>> InsideShapeSpans;

    public void Init()
    {
        Colors = null;
        RackingRearNeedles = 0;
        // -1 marks "no row yet"; the selected-needle bounds below use the same sentinel, so valid
        // indices must be zero or more.
        RowIndex = -1;
        Row = null;
        FirstSelectedNeedle = -1;
        LastSelectedNeedle = -1;
        KnittingColorOrShapeAreas = 0;
        InsideShapeSpans = null;
    }
}

internal class StrokeData
{
    internal IList<RowDataForStrokeBuilding> RowDatas = [];

    public void Init()
    {
        // The list instance is kept and only emptied, so references held elsewhere see the cleared
        // contents.
        RowDatas.Clear();
    }
}
