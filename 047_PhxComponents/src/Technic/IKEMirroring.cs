using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Technic
{
    /// <summary>Module mirroring interface.</summary>
    [Guid("11BBB178-2639-4000-9D1E-3CC0499E25A8")]
    public interface IKEMirroring
    {
        /// <summary>Mirrors the KE geometry in a region.</summary>
        /// <param name="moduleData">The module to mirror. Must not be null.</param>
        /// <param name="regionKind">The region kind too mirror. Must be front or rear.</param>
        void MirrorKE(IModuleData moduleData, ModuleRegionKind regionKind);

        /// <summary>
        /// Mirrors the KE geometry in a region in such a way that the resulting
        /// region contains and the same elements as the given source region.
        /// 
        /// If you want to preserve the unmodified presence of dropping equipment (e.g. DE_Interlocked, DE_Destructed)
        /// please use the other overload, which allows to specify the regionKind to be mirrored explicitly.
        /// </summary>
        /// <param name="regionKind">The region kind to resultingly get the mirrored content of the sourceRegionKind.  Must not be null. Must be front or rear.</param>
        /// <param name="sourceRegionKind">The region kind to get the content from. If given, regionKind and sourceRegionKind must be different.</param>
        /// <param name="moduleData">The module to mirror. Must not be null.</param>
        void MirrorKE(IModuleData moduleData, ModuleRegionKind regionKind, ModuleRegionKind? sourceRegionKind);
    }
}
