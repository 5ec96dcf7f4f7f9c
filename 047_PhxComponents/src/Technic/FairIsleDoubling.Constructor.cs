using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    // Written: the constructor is in no piece of the class. It sets the read-only fields the pieces
    // read and never set: the error lists, the tiles and inserted rows (cleared and filled per
    // range), the search query builder and the two inserters the pieces configure apart, and the
    // needle data kinds copied by CreateKnittingElement (the kinds of DataKindsMask).
    public partial class FairIsleDoubling
    {
        // KwLayer.Undefined of another version: the per-file "no layer" mark.
        private const KwLayer NoLayer = (KwLayer)0xFE;

        // NeedleDataKind.All of another version: every needle data kind (a mask, never stored).
        private const NeedleDataKind AllNeedleDataKinds = (NeedleDataKind)~0L;

        // The labels another version gives an edge's border options in memory (never written to
        // state or needle data). Three loops label the options in the same order - first, second,
        // inner, last: GetShapeBorderOptionsOfRow StartRange/MinorStart/MinorEnd/Ende,
        // InsertDoublingDj TM_SELVEDGE/TM_SELVEDGE_NEAR/TM_PATTERNAREA/TM_OUTSIDEFORMSRC, InsertDoubling
        // LeftOuter/LeftInner/RightInner/RightOuter - and InsertDataDj compares them with each other,
        // so one label per place: the first and last as the first loop writes them (StartRange,
        // EndRange), the two middle ones per-file marks.
        private const NeedleRangeMark FirstBorderMark = NeedleRangeMark.StartRange;
        private const NeedleRangeMark SecondBorderMark = (NeedleRangeMark)0xF0;
        private const NeedleRangeMark InnerBorderMark = (NeedleRangeMark)0xF1;
        private const NeedleRangeMark LastBorderMark = NeedleRangeMark.EndRange;

        public FairIsleDoubling()
        {
            errorList = new List<EvidenceMessage>();
            FairIsleDoublingErrorList = new List<EvidenceMessage>();
            AllInsertedRows = new HashSet<IRowData>();
            tiles = new List<KeTileExt>();
            insertedRows = new List<InsertRowInfo>();
            searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
            keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            ik = DependencyInjectionFactory.GetInstance<IKEInsert>();
            dataKinds = Enum.GetValues<NeedleDataKind>().Where(kind => (DataKindsMask & kind) != 0).ToArray();
        }
    }
}
