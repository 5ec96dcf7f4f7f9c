/*
 * Groups the inputs and results of a KA attribute search as settable properties only, with no
 * methods: the search, repeat and attribute rows, the column, the keys and the visual row go in,
 * while the members suffixed Out hold what was found.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public interface IKASearchAttributs
    {
        IRowData KaSearchRowData { get; set; }
        IRowData KaRepeatRowData { get; set; }
        IRowData KaAttributRowData { get; set; }
        int Column { get; set; }
        INeedleDataKeKey KeKey { get; set; }
        INeedleDataSourceRow SrcRow { get; set; }
        INeedleDataShapeLineKeyBottomRw LineKeyBottomLength { get; set; }

        KeKey16 ModKey { get; set; }
        int VisualRow { get; set; }
        int LengthNarrowingWidening { get; set; }
        ShapeNarrowingLook ShapeLyingOut { get; set; }
        AttribSide SideOut { get; set; }
        byte CoverWidthOut { get; set; }
        int ColSearchOut { get; set; }
        int LenSearchOut { get; set; }
        int ColRepeatOut { get; set; }
        int LenRepeatOut { get; set; }
        CompareAttribut ComparisonOut { get; set; }
        UInt16 DistanceAttributeValueOut { get; set; }
        byte AttribNeck { get; set; }
        int KnittingElementTypes { get; set; }
        KwMasterAndDocking KwMasterDockingOut { get; set; }
        AttribGroup GroupOut { get; set; }
        /// <summary>
        /// LayerInOut is the one member named as both an input to the search and a result of it.
        /// </summary>
        KwLayer LayerInOut { get; set; }
    }
}
