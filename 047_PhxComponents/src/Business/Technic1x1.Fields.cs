using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    /// <summary>
    /// The fields and the element record the pieces use and no file holds, written from their
    /// uses: the design and project of the running conversion, the region and column bounds the
    /// steps share, the collected messages and the per-element key record.
    /// </summary>
    internal partial class Technic1x1 : ITechnic1x1
    {
        private readonly List<EvidenceMessage> errorMessages = new List<EvidenceMessage>();

        private readonly List<KeInfo> keData = new List<KeInfo>();

        private IDesignStateData designState;

        private IPatternProjectData patternProjectData;

        private int firstRowOfRegion;

        private int lastRowOfRegion;

        private int firstColumnInside;

        private int lastColumnInside;

        private int leftConnectionColumn;

        private int rightConnectionColumn;

        private bool is1x1UnevenWidth;

        /// <inheritdoc />
        public bool IsCreateRegionsInKnittingElements { get; set; }

        /// <inheritdoc />
        public IReadOnlyList<EvidenceMessage> ErrorMessages => errorMessages;

        /// <summary>
        /// One knitting element of the design: its key and region before the conversion, the
        /// key and region it gets, and the design hotspot offsets of both regions.
        /// </summary>
        private sealed class KeInfo
        {
            public KeKey16 key;
            public KeKey16 newKey;
            public ModuleRegionKind regionKind;
            public ModuleRegionKind regionKindNew;
            public int hotspotOffsetXDesign;
            public int hotspotOffsetXDesignNew;
        }
    }
}
