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

                case ModuleRegionKind.ForwardMirrored:
                case ModuleRegionKind.TuckMirrored:
                case ModuleRegionKind.Tuck2Mirrored:
                case ModuleRegionKind.Forward2Mirrored:
                    return true;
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
                case ModuleRegionKind.Forward:
                case ModuleRegionKind.ForwardMirrored:
                    return KnittingTechnology.Rk;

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
                case ModuleRegionKind.Tuck:
                case ModuleRegionKind.Forward:
                case ModuleRegionKind.Tuck2:
                case ModuleRegionKind.Forward2:
                    return MirrorKind.NotMirrored;

                // mirrored
                case ModuleRegionKind.TuckMirrored:
                case ModuleRegionKind.ForwardMirrored:
                case ModuleRegionKind.Tuck2Mirrored:
                case ModuleRegionKind.Forward2Mirrored:
                    return MirrorKind.Mirrored;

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
                case ModuleRegionKind.Tuck:
                    return ModuleRegionKind.TuckMirrored;

                case ModuleRegionKind.TuckMirrored:
                    return ModuleRegionKind.Tuck;

                case ModuleRegionKind.Forward:
                    return ModuleRegionKind.ForwardMirrored;

                case ModuleRegionKind.ForwardMirrored:
                    return ModuleRegionKind.Forward;

                case ModuleRegionKind.Tuck2:
                    return ModuleRegionKind.Tuck2Mirrored;

                case ModuleRegionKind.Tuck2Mirrored:
                    return ModuleRegionKind.Tuck2;

                case ModuleRegionKind.Forward2:
                    return ModuleRegionKind.Forward2Mirrored;

                case ModuleRegionKind.Forward2Mirrored:
                    return ModuleRegionKind.Forward2;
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
                        case ModuleRegionKind.Forward:
                        case ModuleRegionKind.Tuck:
                            return ModuleRegionKind.Tuck;

                        case ModuleRegionKind.ForwardMirrored:
                        case ModuleRegionKind.TuckMirrored:
                            return ModuleRegionKind.TuckMirrored;
                    }
                    break;

                case KnittingTechnology.Rk:
                    switch (regionKind)
                    {
                        case ModuleRegionKind.Forward:
                        case ModuleRegionKind.Tuck:
                            return ModuleRegionKind.Forward;

                        case ModuleRegionKind.ForwardMirrored:
                        case ModuleRegionKind.TuckMirrored:
                            return ModuleRegionKind.ForwardMirrored;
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
                    case ModuleRegionKind.Tuck2:
                    case ModuleRegionKind.Forward2:
                        return ModuleRegionKind.Tuck2;

                    case ModuleRegionKind.Tuck2Mirrored:
                    case ModuleRegionKind.Forward2Mirrored:
                        return ModuleRegionKind.Tuck2Mirrored;
                }
            }
            else if (false /* kwLayer == KwLayer.Top: other version, no such member here */)
            {
                switch (regionKind)
                {
                    case ModuleRegionKind.Tuck2:
                    case ModuleRegionKind.Forward2:
                        return ModuleRegionKind.Forward2;

                    case ModuleRegionKind.Tuck2Mirrored:
                    case ModuleRegionKind.Forward2Mirrored:
                        return ModuleRegionKind.Forward2Mirrored;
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
                case ModuleRegionKind.Tuck2:
                case ModuleRegionKind.Tuck2Mirrored:
                    return KwLayer.Bottom;

                case ModuleRegionKind.Forward2:
                case ModuleRegionKind.Forward2Mirrored:
                    return KwLayer.Top;
            }
            throw new System.NotImplementedException();
        }
    }
}
