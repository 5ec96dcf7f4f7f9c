/*
 * Moves design yarn-carrier colors (indices 65..128) onto magazin colors (129..168) during
 * recolor. FindMagazinColorsForFdfColors builds a lookup from design index to target magazin
 * index. RecolorYarnCarriersToMagazin turns that lookup into from/to YC table items and skips any
 * source that a used technic color is assigned to. It passes the pairs to an IYcViewBusiness
 * resolved through dependency injection, then resets the carrier assignment of every YC area. The
 * full lookup array is returned to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    internal static class RecolorYarnCarriersToMagazinImplementation
    {
        /// <summary>
        /// Both ranges are inclusive: 40 magazin slots and 64 design carrier slots.
        /// </summary>
        private const ushort FirstMagazinColorIndex = 129;
        private const ushort LastMagazinColorIndex = 168;
        private const ushort FirstDesignColorIndex = 65;
        private const ushort LastDesignColorIndex = 128;

        internal static ushort[] RecolorYarnCarriersToMagazin(SpansOfOrder spansOfOrder, int[][] rowIndex, AllRegionRecolor allRegionRecolor)
        {
            IOrderData orderData = spansOfOrder.ColorFactory.order;
            IStateDataBase statePathData = orderData.RecolorSlimState;

            ushort[] fdfMagazinIndexArray = FindMagazinColorsForFdfColors(spansOfOrder.ColorFactory, false);

            List<(ushort sourceMagazinIndex, ushort targetMagazinIndex)> moveList = new List<(ushort sourceMagazinIndex, ushort targetMagazinIndex)>();

            // Zero marks "no target", since 0 is never a magazin index; for example, if design 70
            // maps to 129, the pair (70, 129) is added.
            for (int i = 0; i < fdfMagazinIndexArray.Length; i++)
            {
                if (fdfMagazinIndexArray[i] != 0)
                {
                    moveList.Add((sourceMagazinIndex: (ushort)i, targetMagazinIndex: fdfMagazinIndexArray[i]));
                }
            }

            IYcViewBusiness business = DependencyInjectionFactory.GetInstance<IYcViewBusiness>();
            business.Init(allRegionRecolor);

            List<(ITableItemRefYc fromItem, ITableItemRefYc toItem)> lstMove = new List<(ITableItemRefYc fromItem, ITableItemRefYc toItem)>();

            ITableRefYc yctable = spansOfOrder.ColorFactory.ycTable;
            ITableRefTechnicColor tctable = spansOfOrder.ColorFactory.tcTable;
            foreach (var item in moveList)
            {
                // A pair whose source or target key is missing from the YC table is dropped
                // without notice.
                if (yctable.ContainsKey(new Key16(item.sourceMagazinIndex)) && yctable.ContainsKey(new Key16(item.targetMagazinIndex)))
                {
                    //  Technic colors que l'on déplace
                    if (tctable.FirstOrDefault(a => a.AssignedYarnCarrierKey.Key == item.sourceMagazinIndex && a.IsUsed) == null)
                    {
                        // on en déduit la table des technic colors
                        ITableItemRefYc fromItem = yctable[new Key16(item.sourceMagazinIndex)];
                        ITableItemRefYc toItem = yctable[new Key16(item.targetMagazinIndex)];
                        lstMove.Add((fromItem: fromItem, toItem: toItem));
                    }
                }
            }

            business.MoveYcSlotObjectsToMagazin(lstMove, orderData);

            // Uses -1, the same value a new YcArea starts with, so every area is left without an
            // assigned carrier.
            foreach (var ycArea in spansOfOrder.YcAreas)
            {
                ycArea.AssignedYarnCarrierIndex = -1;
            }
            // Contains every computed mapping, including pairs skipped above by the table and
            // technic-color checks.
            return fdfMagazinIndexArray;
        }

        /// <summary>
        /// Routine calculates a remapping between fdfColors and magazinColors
        /// </summary>
        private static ushort[] FindMagazinColorsForFdfColors(ColorFactory colorFactory, bool moveTechnicColors)
        {
            // Sized so any ushort key can index it directly; only slots 65..128 are ever written.
            ushort[] fdfMagazinIndexArray = new ushort[65536];
            ITableRefYc ycTable = colorFactory.ycTable;

            // Starts one below 129 because the search loop increments before testing.
            ushort firstFreeColorIndex = FirstMagazinColorIndex - 1;
            // Flag for magazin index m is at m - 129.
            bool[] isMagazinIndexUsed = new bool[LastMagazinColorIndex - FirstMagazinColorIndex + 1];

            //First mark the magazins that are already used
            for (int i = FirstMagazinColorIndex; i <= LastMagazinColorIndex; i++)
            {
                Key16 usedColorKey = new Key16((ushort)i);
                // Magazins already in use are reserved first, so the free search below never hands
                // them out.
                if (ycTable[usedColorKey].IsUsed)
                {
                    isMagazinIndexUsed[i - FirstMagazinColorIndex] = true;
                }
            }

            //Then assign already existing magazins
            for (int i = FirstDesignColorIndex; i <= LastDesignColorIndex; i++)
            {
                Key16 colorKey = new Key16((ushort)i);
                ITableItemRefYc ycOrMagazinEntry = ycTable[colorKey];
                Key16 sintralColorKey = ycOrMagazinEntry.AssignedYarnColor;

                if (!YcEntryShouldBeMoved(ycOrMagazinEntry, moveTechnicColors))
                    continue;

                // First pass: a carrier whose assigned yarn color is already a magazin color keeps
                // that magazin, and marking it prevents the second pass from reusing it.
                if (ColorTableKeyExtension.GetTableColorType(sintralColorKey) == TableColorTypes.MagazinColor)
                {
                    fdfMagazinIndexArray[i] = sintralColorKey.Key;
                    isMagazinIndexUsed[sintralColorKey.Key - FirstMagazinColorIndex] = true;
                }
            }
            //Then assing fdf yc rows to free magazin indexes
            for (int i = FirstDesignColorIndex; i <= LastDesignColorIndex; i++)
            {
                Key16 colorKey = new Key16((ushort)i);
                ITableItemRefYc ycOrMagazinEntry = ycTable[colorKey];
                Key16 sintralColorKey = ycOrMagazinEntry.AssignedYarnColor;

                if (!YcEntryShouldBeMoved(ycOrMagazinEntry, moveTechnicColors))
                    continue;

                // Second pass: remaining eligible carriers receive the lowest free magazin in
                // increasing design order; with 129 and 131 taken, the first two such carriers get
                // 130 and 132.
                if (ColorTableKeyExtension.GetTableColorType(sintralColorKey) != TableColorTypes.MagazinColor && fdfMagazinIndexArray[i] == 0)
                {
                    //This fdf yc was not assigned to an already existing magazin. Find free magazin and assign it
                    do
                    {
                        firstFreeColorIndex++;
                    }
                    while (firstFreeColorIndex <= LastMagazinColorIndex && isMagazinIndexUsed[firstFreeColorIndex - FirstMagazinColorIndex]);
                    // Once 168 is passed, the loop stops and all later carriers stay at 0,
                    // unmapped.
                    if (firstFreeColorIndex > LastMagazinColorIndex)
                        break;
                    fdfMagazinIndexArray[i] = firstFreeColorIndex;
                }
            }

            return fdfMagazinIndexArray;
        }

        private static bool YcEntryShouldBeMoved(ITableItemRefYc ycEntry, bool moveTechnicColors)
        {
            // An entry is eligible only if it is used, not forced for the machine, not linked to a
            // technic color from a Sintral function, and its color state is NotFixed.
            if (!ycEntry.IsUsed)
                return false;

            // The lookup matches technic colors by assigned carrier key; its result matters only
            // for the Sintral-function test.
            ITableItemRefTechnicColor technicColor = ycEntry.Table.TableTechnicColor.FirstOrDefault(a => a.AssignedYarnCarrierKey.Key == ycEntry.Key.Key);

            if (ycEntry.IsForceUseForMachine)
                return false;

            if (technicColor != null && technicColor.IsFromSintralFunction)
                return false;

            if (ycEntry.YcData.YcColorStateFixed != FixedType.NotFixed /* YcColorStates.NoColor: the carrier's colour state is not fixed */)
                return false;

            return true;
        }
    }
}
