using System.Collections.Immutable;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    public static class ModuleRegions
    {
        /// <summary>
        /// Indicates if this region kind is mirrored
        /// </summary>
        public static bool GetInfoIfRegionIdIsMirrored(ModuleRegionKind regionKind)
        {
            // Every kind that is not listed, including Tuck and Forward, counts as not mirrored.
            switch(regionKind)
            {
                default:
                    return false;

                // other version: case ModuleRegionKind.ForwardMirrored: (no such kind here)
                // other version: case ModuleRegionKind.TuckMirrored: (no such kind here)
                // other version: case ModuleRegionKind.Tuck2Mirrored: (no such kind here)
                // other version: case ModuleRegionKind.Forward2Mirrored: (no such kind here)
                    // return true;
            }
        }

        /// <summary>
        /// Gets the technology of <see cref="ModuleRegionKind"/>
        /// </summary>
        /// <param name="regionKind"></param>
        public static KnittingTechnology GetKnittingTechnologyInfo(ModuleRegionKind regionKind)
        {
            // Only the two Forward kinds map to Rk. Every other kind falls through to Kw,
            // including the layered kinds and any unlisted value.
            switch (regionKind)
            {
                // rk
                // other version: case ModuleRegionKind.Forward: (no such kind here)
                // other version: case ModuleRegionKind.ForwardMirrored: (no such kind here)
                    // return KnittingTechnology.Rk;

                default:
                    return KnittingTechnology.Kw;
            }
        }

        /// <summary>
        /// Gets the <see cref="MirrorKind"/> of <see cref="ModuleRegionKind"/>
        /// </summary>
        /// <param name="regionKind"></param>
        public static MirrorKind GetMirrorKindInfo(ModuleRegionKind regionKind)
        {
            // Unlike the Boolean check above, a kind that is not listed throws instead of counting
            // as not mirrored.
            switch (regionKind)
            {
                // original
                // other version: case ModuleRegionKind.Tuck: (no such kind here)
                // other version: case ModuleRegionKind.Forward: (no such kind here)
                // other version: case ModuleRegionKind.Tuck2: (no such kind here)
                // other version: case ModuleRegionKind.Forward2: (no such kind here)
                    // return MirrorKind.NotMirrored;

                // mirrored
                // other version: case ModuleRegionKind.TuckMirrored: (no such kind here)
                // other version: case ModuleRegionKind.ForwardMirrored: (no such kind here)
                // other version: case ModuleRegionKind.Tuck2Mirrored: (no such kind here)
                // other version: case ModuleRegionKind.Forward2Mirrored: (no such kind here)
                    // return MirrorKind.Mirrored;

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Each kind maps to its partner, so applying this twice gives back the original kind. A
        /// kind that is not listed throws.
        /// </summary>
        public static ModuleRegionKind GetMirroredRegionInfo(ModuleRegionKind regionKind)
        {
            switch (regionKind)
            {
                // other version: case ModuleRegionKind.Tuck: (no such kind here)
                    // return ModuleRegionKind.TuckMirrored;

                // other version: case ModuleRegionKind.TuckMirrored: (no such kind here)
                    // return ModuleRegionKind.Tuck;

                // other version: case ModuleRegionKind.Forward: (no such kind here)
                    // return ModuleRegionKind.ForwardMirrored;

                // other version: case ModuleRegionKind.ForwardMirrored: (no such kind here)
                    // return ModuleRegionKind.Forward;

                // other version: case ModuleRegionKind.Tuck2: (no such kind here)
                    // return ModuleRegionKind.Tuck2Mirrored;

                // other version: case ModuleRegionKind.Tuck2Mirrored: (no such kind here)
                    // return ModuleRegionKind.Tuck2;

                // other version: case ModuleRegionKind.Forward2: (no such kind here)
                    // return ModuleRegionKind.Forward2Mirrored;

                // other version: case ModuleRegionKind.Forward2Mirrored: (no such kind here)
                    // return ModuleRegionKind.Forward2;
            }
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// From the given region and knitting technology, calculates the regionKind. It didn't alter the mirrored info
        /// </summary>
        /// <param name="regionKind"></param>
        /// <param name="knittingTechnology"></param>
        public static ModuleRegionKind GetRegionKind(ModuleRegionKind regionKind, KnittingTechnology knittingTechnology)
        {
            // Only the first-layer kinds are handled, and the mirrored state is kept. A layered
            // kind such as Tuck2 throws for either technology.
            switch (knittingTechnology)
            {
                case KnittingTechnology.Kw:
                    switch (regionKind)
                    {
                        // other version: case ModuleRegionKind.Forward: (no such kind here)
                        // other version: case ModuleRegionKind.Tuck: (no such kind here)
                            // return ModuleRegionKind.Tuck;

                        // other version: case ModuleRegionKind.ForwardMirrored: (no such kind here)
                        // other version: case ModuleRegionKind.TuckMirrored: (no such kind here)
                            // return ModuleRegionKind.TuckMirrored;
                    }
                    break;

                case KnittingTechnology.Rk:
                    switch (regionKind)
                    {
                        // other version: case ModuleRegionKind.Forward: (no such kind here)
                        // other version: case ModuleRegionKind.Tuck: (no such kind here)
                            // return ModuleRegionKind.Forward;

                        // other version: case ModuleRegionKind.ForwardMirrored: (no such kind here)
                        // other version: case ModuleRegionKind.TuckMirrored: (no such kind here)
                            // return ModuleRegionKind.ForwardMirrored;
                    }
                    break;
            }
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// from the two common KwLayer and given region, calculates the regionKind. It didn't alter the mirrored info
        /// </summary>
        /// <param name="regionKind"></param>
        /// <param name="kwLayer"></param>
        public static ModuleRegionKind GetRegionKind(ModuleRegionKind regionKind, KwLayer kwLayer)
        {
            // Only the layered kinds are handled, and the mirrored state is kept. Any other layer
            // value or first-layer kind throws.
            if (false /* kwLayer == KwLayer.Bottom: other version, no such member here */)
            {
                switch (regionKind)
                {
                    // other version: case ModuleRegionKind.Tuck2: (no such kind here)
                    // other version: case ModuleRegionKind.Forward2: (no such kind here)
                        // return ModuleRegionKind.Tuck2;

                    // other version: case ModuleRegionKind.Tuck2Mirrored: (no such kind here)
                    // other version: case ModuleRegionKind.Forward2Mirrored: (no such kind here)
                        // return ModuleRegionKind.Tuck2Mirrored;
                }
            }
            else if (false /* kwLayer == KwLayer.Top: other version, no such member here */)
            {
                switch (regionKind)
                {
                    // other version: case ModuleRegionKind.Tuck2: (no such kind here)
                    // other version: case ModuleRegionKind.Forward2: (no such kind here)
                        // return ModuleRegionKind.Forward2;

                    // other version: case ModuleRegionKind.Tuck2Mirrored: (no such kind here)
                    // other version: case ModuleRegionKind.Forward2Mirrored: (no such kind here)
                        // return ModuleRegionKind.Forward2Mirrored;
                }
            }
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Converts a <see cref="ModuleRegionKind"/> to a <see cref="KwLayer"/>
        /// </summary>
        /// <param name="regionKind"></param>
        public static KwLayer GetKwLayerInfo(ModuleRegionKind regionKind)
        {
            // Only the four layered kinds have a layer. Tuck, Forward and their mirrored forms
            // throw.
            switch (regionKind)
            {
                // other version: case ModuleRegionKind.Tuck2: (no such kind here)
                // other version: case ModuleRegionKind.Tuck2Mirrored: (no such kind here)
                    // return KwLayer.Bottom;

                // other version: case ModuleRegionKind.Forward2: (no such kind here)
                // other version: case ModuleRegionKind.Forward2Mirrored: (no such kind here)
                    // return KwLayer.Top;
            }
            throw new System.NotImplementedException();
        }
    }
}
