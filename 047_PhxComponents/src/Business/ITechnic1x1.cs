/*
 * Declares a design-state check and two conversions, of a single pattern's design region and of
 * one module's region kind, each returning bool, beside a read-only EvidenceMessage list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Dalranix.Cps.System;

namespace Phx.Components.Business
{
    [Guid("E43C28F6-B75F-487E-B5FB-3B5DE5B9C496")]
    public interface ITechnic1x1
    {
        bool IsCreateRegionsInKnittingElements { get; set; }
        IReadOnlyList<EvidenceMessage> ErrorMessages { get; }

        bool Check1x1ToAllNeedles(IDesignStateData designStateData);
        bool ConvertDesignRegion(
            ISinglePatternData singlePattern,
            KnittingTechnology knittingTechnology,
            bool isShapeToPattern,
            bool isUnevenWidth);

        /// <summary>
        /// Takes both a target regionKind and an orgKind of the same ModuleRegionKind type.
        /// </summary>
        bool ConvertKnittingElementTo1x1Technic(IModuleData ke, ModuleRegionKind regionKind, ModuleRegionKind orgKind);
    }
}
