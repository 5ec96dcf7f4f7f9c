using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Maps technic colors where possible.
    /// As result every instance is only valid for one usage in your pattern project.
    /// Use one mapper for every usage of the technic colors within one pattern project.
    /// </summary>
    public class TechnicColorMapper
    {
        /// <summary>
        /// The color table also leads to the pattern project, whose used-key information decides
        /// which free magazine keys are still available.
        /// </summary>
        private readonly ITableRefColor tableRefColor;
        /// <summary>
        /// Remembers which free magazine key each technic color got, so repeated calls for the same
        /// color return the same key and two colors never share one.
        /// </summary>
        private readonly Dictionary<TechnicColors, ushort> usedFreeMagazinColors = new Dictionary<TechnicColors, ushort>();

        public TechnicColorMapper([NotNull] ITableRefColor colorTable)
        {
            this.tableRefColor = colorTable;
        }

        /// <summary>
        /// Returns the color reference that should be used instead of a state colored by technic colors.
        /// </summary>
        /// <param name="color"></param>
        /// <returns>color key or <see cref="Key16.Empty"/> for unmatching colors</returns>
        public Key16 GetTechnicReplaceColor(TechnicColors color)
        {
            // Listed technic colors map to fixed keys; every other color takes a key from the free
            // magazine range instead.
            switch (color)
            {
                // ...ribbon
                case TechnicColors.TechnicColorRibThread1:
                    return new Key16(203);

                case TechnicColors.TechnicColorRibThread2:
                    return new Key16(204);

                // ..protection
                case TechnicColors.TechnicColorProtectionThread1:
                    return new Key16(206);

                // ...drawv
                case TechnicColors.TechnicColorDrawThread1:
                    return new Key16(210);

                case TechnicColors.TechnicColorDrawThread2:
                    return new Key16(207);

                // ...comb
                case TechnicColors.TechnicColorCombThread1:
                    return new Key16(211);

                case TechnicColors.TechnicColorCombThread2:
                    return new Key16(208);

                // ...elastic
                case TechnicColors.TechnicColorElasticThread1:
                    return new Key16(212);

                // ..plush
                case TechnicColors.TechnicColorRibThread5:
                    return new Key16(215);

                default:

                    // Already used?
                    if (usedFreeMagazinColors.TryGetValue(color, out ushort value))
                    {
                        return new Key16(value);
                    }

                    // Search for an arbitrary color within free magazin
                    for (ushort magazinColor = 129;
                        magazinColor <= 168;
                        magazinColor++)
                    {
                        // Copied into a local so the lambda captures this iteration's value rather
                        // than the loop variable.
                        ushort currentColor = magazinColor;

                        // Skip used free colors
                        if (usedFreeMagazinColors.Values.All(a => a != currentColor) &&
                            !this.tableRefColor.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.Color, new Key16(magazinColor)))
                        {
                            usedFreeMagazinColors.Add(color, magazinColor);
                            return new Key16(magazinColor);
                        }
                    }

                    // Reached only when all 40 magazine keys are taken; debug builds stop here,
                    // release builds return the empty key.
                    Debug.Assert(false);

                    // No color found.
                    return Key16.Empty;
            }
        }
    }
}
