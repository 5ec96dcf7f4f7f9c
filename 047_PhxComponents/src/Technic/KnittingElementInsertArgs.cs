using System.Collections.Generic;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    /// <summary>
    /// What <see cref="IKnittingElementInsert.InsertKnittingElementsWithKeInsert"/> inserts and where:
    /// the knitting element, the hit positions (row to needle spans, or row to needle to mask for
    /// masked points), which data kinds are written and the values that override the element's own
    /// (colour, stitch lengths, shape flags) or delete them.
    /// </summary>
    public class KnittingElementInsertArgs
    {
        public IRegionizedModuleData ModuleData { get; set; }

        public Dictionary<int, List<PhxSpan<int>>> HitSpans { get; set; } = new Dictionary<int, List<PhxSpan<int>>>();

        public Dictionary<int, Dictionary<int, bool[,]>> HitOverlaidPositionsWithMask { get; set; }

        public bool IsMaskPoints { get; set; }

        public ParallelOptions ParallelOptions { get; set; } = new ParallelOptions();

        public bool HasWriteXYSrcOffsetData { get; set; }

        public bool IsActiveDrawing { get; set; }

        public EdgingType Edging { get; set; } = EdgingType.Exact;

        public bool IsInsertModeNeedleActions { get; set; }

        public bool IsInsertModeColors { get; set; }

        public bool IsInsertModeStitchLength { get; set; }

        public bool IsInsertModeShapeBorderOption { get; set; }

        public bool IsInsertModeControlData { get; set; }

        public ITableItemRefColor ColorItem { get; set; }

        public ITableItemRefStitchLength StitchLengthFront { get; set; }

        public ITableItemRefStitchLength StitchLengthRear { get; set; }

        public bool IsDeleteStitchLengthFront { get; set; }

        public bool IsDeleteStitchLengthRear { get; set; }

        public ITableItemRefStitchLengthSecond StitchLengthSecondFront { get; set; }

        public ITableItemRefStitchLengthSecond StitchLengthSecondRear { get; set; }

        public bool IsDeleteStitchLengthSecondFront { get; set; }

        public bool IsDeleteStitchLengthSecondRear { get; set; }

        public FormFlags? ShapeFlag { get; set; }

        public FormFlags? ShapeFlagL1 { get; set; }

        public bool IsDeleteAttributeShapeNeedleData { get; set; }
    }
}
