/*
 * Splits a color arrangement into segments, then lets callers remove, duplicate, insert and move
 * them, each call returning a status, and query column index and completeness arrays. The other
 * members take no arrangement, so they work on the one given to Init, which therefore has to be
 * called first.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    [Guid("6633E8B7-074E-47FF-B8F1-0F70446A505B")]
    public interface ICASegments
    {
        void Init([NotNull] IColorArrangementData ca);
        void EvaluateSegmentsByRepeatRowData(SymbolId[] symbolIds);

        [NotNull]
        IReadOnlyList<ICASegment> Segments { get; }

        /// <summary>
        /// A segment can be addressed by needle position, by index into Segments, or by the segment
        /// object itself; a bad index yields InvalidIndex.
        /// </summary>
        CASegmentsRemoveStatus RemoveSegmentAtNeedlePosition(int needlePosition);

        CASegmentsRemoveStatus RemoveSegment(int segmentIndex);

        CASegmentsRemoveStatus RemoveSegment([NotNull] ICASegment segment);

        CASegmentsCopyStatus DuplicateSegmentAtNeedlePosition(int needlePosition, bool insertAfter);

        /// <summary>
        /// With the defaults, this inserts a color segment one color column wide.
        /// </summary>
        CASegmentsInsertStatus InsertEmptySegmentAtNeedlePosition(int needlePosition, bool insertAfter,
                                                                  CaSegmentKind segmentKind = CaSegmentKind.ColorSegment, int cntColorColumns = 1);

        /// <summary>
        /// A bad target yields InvalidTargetPosition, and the index overload can also return
        /// InvalidIndex.
        /// </summary>
        CASegmentsMoveStatus MoveSegment([NotNull] ICASegment segment, int targetNeedlePosition);

        CASegmentsMoveStatus MoveSegment(int segmentIndex, int targetNeedlePosition);

        /// <summary>
        /// Color columns come back as spans, while the other getters return plain int indexes.
        /// </summary>
        PhxSpan<int>[] GetColorColumnIndexes();
        int[] GetReferenceColumnIndexes();
        int[] GetShapeColumnIndexes();
        int[] GetRepeatColumnIndexes();

        /// <summary>
        /// Each getter returns one bool array per segment kind.
        /// </summary>
        bool[] GetCompleteColorColumnInfos();
        bool[] GetCompletePatternBorderColumnInfos();
        bool[] GetCompleteReferenceColumnInfos();
        bool[] GetCompleteShapeColumnInfos();
        bool[] GetCompleteRepeatColumnInfos();
    }
}
