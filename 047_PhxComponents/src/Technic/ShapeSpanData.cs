/*
 * Holds one shape span with its two piece numbers, plus the bind-off and set-out-of-shape spans
 * that belong to it. It also has two master flags, which start true on both sides, and a temporary
 * piece number that starts at zero.
 */
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic
{
    public class ShapeSpanData
    {
        public (PhxSpan<int> Span, byte MultiPieceNumber, byte KwPieceNumber) ShapeSpan;
        public bool IsMasterLeft;
        public bool IsMasterRight;
        public List<PhxSpan<int>> BindOffSpans;
        public List<PhxSpan<int>> SetOutOfShapeSpans;

        public byte TmpSubFabricPieceNumber;

        public ShapeSpanData()
        {
            ShapeSpan = default;
            IsMasterLeft = true;
            IsMasterRight = true;
            BindOffSpans = [];
            SetOutOfShapeSpans = [];

            TmpSubFabricPieceNumber = 0;
        }
    }
}
