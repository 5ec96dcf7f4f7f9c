/*
 * Holds the yarn-area and yarn-carrier-area model of one order across all its single patterns, and
 * runs the passes that derive carrier assignments, substitutions, part numbers, cross-part
 * equivalences and the automatic knit-in-opposite-side flag. Per-color span entries point into
 * YarnAreas by YAIndex, each YarnArea points into YcAreas by YcAreaIndex, and a YcArea may point
 * to an entry of SortedYcAreas through SortedYcArea; several methods walk that chain. The recolor
 * tables reached through ColorFactory.order drive which YcAreas exist and which carrier each gets.
 * Part numbers must be on the sorted areas before the side calculations compare them.
 */
namespace Phx.Components.Technic
{
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Instances are either built with a pattern count and filled by later passes, or created empty by
/// CreateArray and populated from a sequential stream by Read.
/// </summary>
class SpansOfOrder
{
    /// <summary>
    /// Its OrderedSinglePatterns supply the per-pattern row index arrays used when part numbers are
    /// computed; Read replaces it with its argument.
    /// </summary>
    internal Phx.Components.Data.PatternData.Pattern.IOrderData Order;
    /// <summary>
    /// One entry per single pattern; the constructor allocates the slots but leaves them null,
    /// while Read fills each one from a stream link.
    /// </summary>
    internal SpansOfSinglePattern[] SpansOfSinglePattern;
    /// <summary>
    /// Reached as ColorFactory.order to get the yarn carrier table and the technic color table that
    /// the carrier-assignment passes read.
    /// </summary>
    internal ColorFactory ColorFactory;
    internal ColorFactory ColorFactoryOfDesignColors;
    /// <summary>
    /// Holds all yarn areas in the order, accros all patterns with possibly different knit directions.
    /// Know, that the locations of the yarn areas are given per pattern in the lest of <see cref="SpansOfSinglePattern"/>.
    /// The index values in the spans of a single pattern refere to <see cref="YarnAreas"/>.
    /// </summary>

    internal YarnArea[] YarnAreas;
    /// <summary>
    /// Growable list of yarn carrier areas; new areas are appended and receive the list count at
    /// creation as their first constructor argument, and SubstituteYCAreaByTechnicColor uses a
    /// position in this list and an area's YcAreaIndex interchangeably.
    /// </summary>
    internal List<YcArea> YcAreas;

    internal Phx.Components.Data.Key16[] WarpYcColors;
    /// <summary>
    /// Reduced set reached from YcAreas through each area's SortedYcArea link; the side
    /// calculations size their arrays by its length and index them with a sorted area's
    /// YcAreaIndex, so that index must equal the area's position here. DeleteSortedYcAreas sets it
    /// to null.
    /// </summary>
    internal YcArea[] SortedYcAreas;
    /// <summary>
    /// Per-color groups of user-interface yarn areas; UpdateYcOfUIYarnAreas uses only the area
    /// arrays, and a null value means there is nothing to update.
    /// </summary>
    internal (int ycAreaIndex, UiYarnAreaCore[] uiYarnAreasCollection)[] uiYarnAreasByColor;

    /// <summary>
    /// Largest part count of any single pattern, set by
    /// CalculateNumPartsInOrderAndPartNumbersOfSortedYcAreas; a value above 1 selects the multipart
    /// side calculation.
    /// </summary>
    internal int numPartsInOrder;
    /// <summary>
    /// Object id delivered by the version header in Read.
    /// </summary>
    internal int _ObjId;



    /// <summary>
    /// Allocates numPatterns empty slots for the per-pattern spans; YarnAreas, YcAreas and the
    /// sorted data stay null until other passes set them.
    /// </summary>
    internal SpansOfOrder(Phx.Components.Data.PatternData.Pattern.IOrderData order, ColorFactory colorFactory, ColorFactory colorFactoryOfDesignColors, int numPatterns)
    {
        Order = order;
        ColorFactory = colorFactory;
        ColorFactoryOfDesignColors = colorFactoryOfDesignColors;
        SpansOfSinglePattern = new SpansOfSinglePattern[numPatterns];
    }
    /// <summary>
    /// Used by CreateArray so that every element exists before Read fills it.
    /// </summary>
    internal SpansOfOrder()
    {
    }

    /// <summary>
    /// Only version 1 carries payload, so for any other version just Order and _ObjId change and
    /// every other field keeps its previous value. The payload order is fixed: the count of pattern
    /// links, that many pattern links, then the ColorFactory link followed by the design-color
    /// ColorFactory link.
    /// </summary>
    internal void Read(Phx.Components.Infrastructure.SequentialIO.TypedReader r, ImportArrays a, Phx.Components.Data.PatternData.Pattern.IOrderData order)
    {
        Order = order;
        int localVersion = -1;
        r.ReadVersionHeader(423884252, out localVersion, out _ObjId);
        if (localVersion == 1)
        {
            // A count of zero yields an empty pattern array, and the factory links are still read
            // after it.
            long numberOfLinks =  r.ReadLinkCount();
            SpansOfSinglePattern = new SpansOfSinglePattern[numberOfLinks];
            for (long i = 0; i < numberOfLinks; i++)
            {
                SpansOfSinglePattern[i] = Phx.Components.Technic.SpansOfSinglePattern.ReadLink(r, a);
            }
            // The two factory links sit back to back in the stream, so swapping these reads would
            // swap the factories.
            ColorFactory = ColorFactory.ReadLink(r, a);
            ColorFactoryOfDesignColors = ColorFactory.ReadLink(r, a);
        }
    }

    /// <summary>
    /// Returns an array whose elements are all fresh parameterless instances, never null, so
    /// callers can call Read on each; a size of zero gives an empty array.
    /// </summary>
    internal static SpansOfOrder[] CreateArray(int nrOfElements)
    {
        SpansOfOrder[] a = new SpansOfOrder[nrOfElements];
        for (int i = 0; i < a.Length; i++)
        {
            a[i] = new SpansOfOrder();
        }
        return a;
    }

    /// <summary>
    /// Update the YcAreas assigned to the technic yarns. This function must be include after creating the YcAreas
    /// It iterate over all tablejobitems which are assigned to an enduser technic color.
    /// Then take this color and its bound yarn carrier from the table and write the case-intended yarn carrier to the YarnAreas.
    /// </summary>

    internal void StoreAssignedYarnCarriersAtTechnicColorsUsingYCTable()
    {
        Phx.Components.Data.PatternData.Tables.ITableRefYc yCTable = ColorFactory.order.RecolorSlimState.TableYcRecolor;
        // Each technic color entry whose carrier key differs from Key16.Empty writes that key to
        // every YcArea whose DesignColorKey equals the entry's key; entries without a carrier
        // leave their areas unchanged, so an index set earlier survives.
        foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefTechnicColor c in ColorFactory.order.RecolorSlimState.TableTechnicColorRecolor)
        {
            var designedTechnic = c;
            var referredDesignColorKey = designedTechnic.Key;
            if (designedTechnic.AssignedYarnCarrierKey.Key != Phx.Components.Data.Key16.Empty.Key)
            {
                // ToArray snapshots the matches first; if two table entries share a key, the later
                // entry's carrier wins.
                foreach (var yca in YcAreas.Where(a => a.DesignColorKey.Key == designedTechnic.Key.Key).ToArray())
                {
                    yca.AssignedYarnCarrierIndex = designedTechnic.AssignedYarnCarrierKey.Key;
                }
            }
        }
    }
    /// <summary>
    /// replace assigned YcArea with the corresponding Technic YcArea
    /// </summary>

    internal void SubstituteYCColorByTechnicColor()
    {
        // First pass: the lowest-indexed area for each assigned carrier above 0 stays the
        // representative and every later area with the same carrier points to it. Example: areas
        // 2, 5 and 7 all carry 70, so 5 and 7 get SubstituteIndex 2; when the outer loop reaches 5
        // and 7 it skips them because their SubstituteIndex is no longer -1.
        for (int i = 0; i < YcAreas.Count; i++)
        {
            YcArea aor = YcAreas[i];
            if (aor.AssignedYarnCarrierIndex > 0 && aor.SubstituteIndex == -1)
            {
                for (int j = i + 1; j < YcAreas.Count; j++)
                {
                    YcArea aor2 = YcAreas[j];
                    if (aor2.AssignedYarnCarrierIndex == aor.AssignedYarnCarrierIndex)
                    {
                        aor2.SubstituteIndex = i;
                    }
                }
            }
        }
        // Second pass: each remaining representative redirects the first other area that is not a
        // technic color and whose ycOrMagazinKey equals the representative's carrier, so that
        // plain carrier area is replaced by the technic one; the break limits this to one area per
        // representative.
        for (int i = 0; i < YcAreas.Count; i++)
        {
            YcArea aor = YcAreas[i];
            if (aor.AssignedYarnCarrierIndex > 0 && aor.SubstituteIndex == -1)
            {
                for (int j = 0; j < YcAreas.Count; j++)
                {
                    if (i != j)
                    {
                        YcArea aor2 = YcAreas[j];
                        if (aor2.DesignColorKey.GetTableColorType() != Phx.Components.Data.PatternData.Tables.TableColorTypes.TechnicColor)
                        {
                            if (aor2.ycOrMagazinKey.Key == aor.AssignedYarnCarrierIndex)
                            {
                                aor2.SubstituteIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Redirects magazine-color areas to the technic-color area that uses the same carrier key.
    /// YcColorPerYcArea is read in parallel with YcAreas: its position j indexes YcAreas directly,
    /// so it must not be longer than YcAreas.Count.
    /// </summary>
    internal void SubstituteYCAreaByTechnicColor(int[] YcColorPerYcArea)
    {
        for (int i = 0; i < YcAreas.Count; i++)
        {
            YcArea aor = YcAreas[i];
            if (aor.DesignColorKey.GetTableColorType() == Phx.Components.Data.PatternData.Tables.TableColorTypes.TechnicColor)
            {
                if (aor.SubstituteIndex < 0)
                {
                    // The assigned carrier takes precedence and a negative value falls back to the
                    // area's own key; unlike SubstituteYCColorByTechnicColor, a key of 0 is still
                    // searched here.
                    int key = aor.AssignedYarnCarrierIndex;
                    if (key < 0)
                    {
                        key = aor.ycOrMagazinKey.Key;
                    }
                    if (key >= 0)
                    {

                        // Every matching position is redirected, not only the first, and a
                        // position equal to the technic area's own YcAreaIndex is skipped so it
                        // never points to itself.
                        for (int j = 0; j < YcColorPerYcArea.Length; j++)
                        {
                            if (YcColorPerYcArea[j] == key)
                            {
                                if (YcAreas[j].ycOrMagazinKey.GetTableColorType() == Phx.Components.Data.PatternData.Tables.TableColorTypes.MagazinColor)
                                {
                                    if (j != aor.YcAreaIndex)
                                    {
                                        YcAreas[j].SubstituteIndex = aor.YcAreaIndex;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// load the yc list and all tadj tables that are in use
    /// and create corresponded yc_area that cotains the new information with the proper DesignColorKeys
    /// </summary>
    /// <param name="patternProject"></param>

    internal void LoadAll_IsForceUseForMachine_AndAll_IsFromSintralFunction_YarnCarriers(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject)
    {
        // The list pairs each key that must end up with a YcArea with a flag marking it as coming
        // from a Sintral function. It starts with the configuration colors and technic yarns the
        // checker reports as used, all unflagged; with a null project it starts empty.
        var usedFlagChecker = DependencyInjectionFactory.GetInstance<Phx.Components.Business.IUsedFlagChecker>();
        var binsOrJacquardColorAreExpended = new List<(Phx.Components.Data.Key16 key, bool binsOrJacquardColorAreExpendet)>();
        if (patternProject is not null)
        {
            var result = usedFlagChecker.GetUsedConfigurationYcColorsAndTechnicYarns(patternProject, ColorFactory.order /* strict: true - other version: no strict mode here */);
            foreach (var itm in result)
            {
                binsOrJacquardColorAreExpended.Add((itm, false));
            }
        }

        //Gather all yc-areas. They include technic colors and yarn carrier colors.
        //Do not include magazine colors etc., because they are not mentioned in the configuration.
        //But, if they are in use throug technic colors, the program will crash, if they are not
        //included in the yc_areas.
        var yCTable = ColorFactory.order.RecolorSlimState.TableYcRecolor;
        var technicYarnColorTable = ColorFactory.order.RecolorSlimState.TableTechnicColorRecolor;
        // Flags every list entry whose key matches a technic color from a Sintral function,
        // duplicates included, and appends the key already flagged when the checker did not report
        // it.
        foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefTechnicColor typed in technicYarnColorTable)
        {
            if (typed.IsFromSintralFunction)
            {
                bool found = false;
                for (int i = 0; i < binsOrJacquardColorAreExpended.Count; i++)
                {
                    if (binsOrJacquardColorAreExpended[i].key.Key == typed.Key.Key)
                    {
                        found = true;
                        binsOrJacquardColorAreExpended[i] = (binsOrJacquardColorAreExpended[i].key, true);
                    }
                }
                if (!found)
                {
                    binsOrJacquardColorAreExpended.Add((typed.Key, true));
                }
            }
        }

        // Walks the carrier keys 65 through 128 inclusive, 64 keys in all, skipping keys missing
        // from the yarn carrier table. Each key handled below is removed from the list, so the
        // loop after this one sees only what is left over.
        for (ushort ycIndex = 65; ycIndex <= 128; ycIndex++)
        {
            if (yCTable.ContainsKey((Phx.Components.Data.Key16)ycIndex))
            {
                var ycEntry = yCTable[(Phx.Components.Data.Key16)ycIndex];
                // Technic colors whose assigned carrier is this table entry; an empty result sends
                // the key to the plain carrier branch below.
                var technicColorsOfYc = technicYarnColorTable.Where(a => a.AssignedYarnCarrierKey.Key == ycEntry.Key.Key).ToArray();

                var newJacquardColorFound = technicColorsOfYc.Any(a => a.IsFromSintralFunction);

                // alreadyExists marks a key the list holds and isSintral collects the flags of all
                // its entries. A technic color from a Sintral function forces both to true, which
                // takes effect as soon as the loop body runs once.
                bool alreadyExists = false;
                bool isSintral = false;
                for (int j = 0; j < binsOrJacquardColorAreExpended.Count; j++)
                {
                    if (binsOrJacquardColorAreExpended[j].key.Key == ycEntry.Key.Key)
                    {
                        alreadyExists = true;
                        isSintral |= binsOrJacquardColorAreExpended[j].binsOrJacquardColorAreExpendet;
                    }
                    if (newJacquardColorFound)
                    {
                        alreadyExists = true;
                        isSintral = true;
                    }
                }

                // Keys that are not forced for the machine, not from a Sintral function, not tied
                // to a Sintral technic color and not in the list get no YcArea here.
                if (ycEntry.IsForceUseForMachine || ycEntry.YcData.IsFromSintralFunction || newJacquardColorFound || alreadyExists)
                {
                    // newJacquardColorFound implies at least one technic color, so this branch is
                    // taken exactly when technic colors point at this carrier.
                    if (newJacquardColorFound || technicColorsOfYc.Length > 0)
                    {
                        // Only the first list entry with this key is removed; a duplicate entry
                        // would be handled again after the loop.
                        for (int j = 0; j < binsOrJacquardColorAreExpended.Count; j++)
                        {
                            if (binsOrJacquardColorAreExpended[j].key.Key == ycEntry.Key.Key)
                            {
                                binsOrJacquardColorAreExpended.RemoveAt(j);
                                break;
                            }
                        }
                        // Areas that already exist for any of these technic colors are reused; one
                        // new area per technic color is added only when none exists, so if some of
                        // the carrier's technic colors have areas and others do not, the missing
                        // ones are not created here.
                        List<YcArea> yact = YcAreas.Where(yca => technicColorsOfYc.Any(a => yca.DesignColorKey.Key == a.Key.Key)).ToList();
                        if (yact.Count == 0)
                        {
                            foreach (var tc in technicColorsOfYc)
                            {
                                yact.Add(new YcArea(YcAreas.Count, tc.Key));
                                yact.Last().ycOrMagazinKey = tc.Key;
                                YcAreas.Add(yact.Last());
                            }
                        }
                        // In this branch the Sintral usage bit follows the technic colors, not the
                        // carrier entry's own YcData flag.
                        if (ycEntry.IsForceUseForMachine)
                        {
                            foreach (var a in yact)
                            {
                                a.Usage |= YcAreaUsage.FromYcTableIsForceUseForMachine;
                            }
                        }
                        if (newJacquardColorFound)
                        {
                            foreach (var a in yact)
                            {
                                a.Usage |= YcAreaUsage.FromYcTableIsFromSintralFunction;
                            }
                        }
                        if (alreadyExists)
                        {
                            foreach (var a in yact)
                            {
                                a.Usage |= YcAreaUsage.FromUsedFlagChecker;
                            }
                        }
                        // Every area gets this carrier key, overwriting any earlier assignment;
                        // SubstituteYCColorByTechnicColor later groups areas by this value.
                        foreach (var a in yact)
                        {
                            a.AssignedYarnCarrierIndex = ycIndex;
                        }
                        if (isSintral)
                        {
                            foreach (var a in yact)
                            {
                                a.IsSintral = true;
                            }
                        }
                    }
                    else
                    {
                        // Plain carrier without technic colors: the area whose ycOrMagazinKey
                        // equals the carrier key is reused, or one is added with the carrier index
                        // as design key and the table entry's key as ycOrMagazinKey; usage bits
                        // then come from the table entry and the list.
                        YcArea? yac = YcAreas.FirstOrDefault(a => a.ycOrMagazinKey.Key == ycIndex);
                        if (yac == null)
                        {
                            yac = new YcArea(YcAreas.Count, (Phx.Components.Data.Key16)ycIndex);
                            yac.ycOrMagazinKey = ycEntry.Key;
                            YcAreas.Add(yac);
                        }
                        if (ycEntry.IsForceUseForMachine)
                        {
                            yac.Usage |= YcAreaUsage.FromYcTableIsForceUseForMachine;
                        }
                        if (ycEntry.YcData.IsFromSintralFunction)
                        {
                            yac.Usage |= YcAreaUsage.FromYcTableIsFromSintralFunction;
                        }
                        if (alreadyExists)
                        {
                            yac.Usage |= YcAreaUsage.FromUsedFlagChecker;
                        }
                        if (isSintral)
                        {
                            yac.IsSintral = true;
                        }
                        for (int j = 0; j < binsOrJacquardColorAreExpended.Count; j++)
                        {
                            if (binsOrJacquardColorAreExpended[j].key.Key == ycEntry.Key.Key)
                            {
                                binsOrJacquardColorAreExpended.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Leftover entries are keys outside 65 to 128, keys missing from the carrier table, or
        // duplicates. Carrier and magazine colors are matched by ycOrMagazinKey, technic colors by
        // DesignColorKey, and any other table color type is ignored.
        if (binsOrJacquardColorAreExpended.Count > 0)
        {
            foreach (var item in binsOrJacquardColorAreExpended)
            {
                Phx.Components.Data.PatternData.Tables.TableColorTypes typ = item.Item1.GetTableColorType();
                switch (typ)
                {
                    case Phx.Components.Data.PatternData.Tables.TableColorTypes.YarnCarrierColor:
                    case Phx.Components.Data.PatternData.Tables.TableColorTypes.MagazinColor:
                        var yc = YcAreas.FirstOrDefault(a => a.ycOrMagazinKey.Key == item.key.Key);
                        if (yc == null)
                        {
                            yc = new YcArea(YcAreas.Count, item.key);
                            yc.ycOrMagazinKey = item.key;
                            YcAreas.Add(yc);
                        }
                        // The usage bit and the Sintral flag are added whether the area was found
                        // or newly created.
                        yc.Usage |= YcAreaUsage.FromUsedFlagChecker;
                        if (item.binsOrJacquardColorAreExpendet)
                        {
                            yc.IsSintral = true;
                        }

                        break;
                    case Phx.Components.Data.PatternData.Tables.TableColorTypes.TechnicColor:
                        var yc2 = YcAreas.FirstOrDefault(a => a.DesignColorKey.Key == item.key.Key);
                        if (yc2 == null)
                        {
                            yc2 = new YcArea(YcAreas.Count, item.key);
                            yc2.ycOrMagazinKey = item.key;
                            YcAreas.Add(yc2);
                            // Only a newly created technic area takes its carrier from the technic
                            // color table entry with the same key; an area that already existed
                            // keeps its carrier index.
                            var director = technicYarnColorTable[item.key];
                            yc2.AssignedYarnCarrierIndex = director.AssignedYarnCarrierKey.Key;
                        }
                        yc2.Usage |= YcAreaUsage.FromUsedFlagChecker;
                        if (item.binsOrJacquardColorAreExpendet)
                        {
                            yc2.IsSintral = true;
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Breaks the link from every YcArea into the sorted set and drops the set, so passes that read
    /// SortedYcAreas, such as the part-number and side calculations, need it rebuilt before they
    /// run again.
    /// </summary>
    internal void DeleteSortedYcAreas()
    {
        var d = this;
        if (d != null)
        {
            if (d.YcAreas is not null)
            {
                foreach (var ycArea in d.YcAreas)
                {
                    ycArea.SortedYcArea = null;
                }
            }
            d.SortedYcAreas = null;
        }
    }

    /// <summary>
    /// Recounts from zero each time, so repeated calls give the same result. Example: yarn areas
    /// with YcAreaIndex 0, 0 and 2 give counts 2, 0 and 1; every YcAreaIndex must be a valid index
    /// into YcAreas.
    /// </summary>
    internal void SetYarnAreaCountsAtYcAreas()
    {
        foreach (YcArea designYcArea in YcAreas)
        {
            designYcArea.NumYarnAreasAssignedToThisYcArea = 0;
        }
        foreach (YarnArea yarnArea in YarnAreas)
        {
            YcAreas[yarnArea.YcAreaIndex].NumYarnAreasAssignedToThisYcArea++;
        }
    }

    /// <summary>
    /// pass through all yarns and update user interface yarn areas by setting the ycIndex to the original unsortet one,
    /// because duplicates might be filtert out.
    /// </summary>
    internal void UpdateYcOfUIYarnAreas()
    {
        if (uiYarnAreasByColor is not null)
        {
            foreach (var t in uiYarnAreasByColor)
            {
                for (int i = 0; i < t.uiYarnAreasCollection.Length; i++)
                {
                    var area = t.uiYarnAreasCollection[i];
                    // The key is reached by following YarnAreaIndex into YarnAreas, then
                    // YcAreaIndex into YcAreas, and taking that area's ycOrMagazinKey.
                    area.ycIndex = YcAreas[YarnAreas[area.YarnAreaIndex].YcAreaIndex].ycOrMagazinKey.Key;
                }
            }
        }
    }

    /// <summary>
    /// Gets per-pattern part numbers for the sorted areas from
    /// SpansOfSinglePattern.FindPartnumbersInSinglePattern, which receives this object, the pattern
    /// index and every ordered pattern's row index array. The order's part count is the largest
    /// count of any pattern, not a sum, and is 0 with no patterns. SortedYcAreas must be set and
    /// each returned array needs at least SortedYcAreas.Length entries.
    /// </summary>
    internal void CalculateNumPartsInOrderAndPartNumbersOfSortedYcAreas(List<Phx.Components.Infrastructure.EvidenceMessage> messages)
    {
        int[][] yaPerPattern = Order.OrderedSinglePatterns.Select(a => a.RowIndexsInRecolorSlimState).ToArray();
        int[] ycPartNumbers = new int[SortedYcAreas.Length];
        int numOfPartsInAll = 0;
        for (int patternIndex = 0; patternIndex < SpansOfSinglePattern.Length; patternIndex++)
        {
            Phx.Components.Technic.SpansOfSinglePattern.FindPartnumbersInSinglePattern(this, patternIndex, yaPerPattern, out int[] ycPartNumbersInPattern, out int numPartsInPattern, messages);
            numOfPartsInAll = Math.Max(numOfPartsInAll, numPartsInPattern);
            // Only positive numbers are copied, so a later pattern overwrites an earlier one while
            // a 0 never erases it. Example: pattern 0 gives 1, 0, 2 and pattern 1 gives 0, 3, 0,
            // so the merged result is 1, 3, 2.
            for (int ycIndexOfAllYc = 0; ycIndexOfAllYc < SortedYcAreas.Length; ycIndexOfAllYc++)
            {
                if (ycPartNumbersInPattern[ycIndexOfAllYc] > 0)
                {
                    ycPartNumbers[ycIndexOfAllYc] = ycPartNumbersInPattern[ycIndexOfAllYc];
                }
            }
        }

        numPartsInOrder = numOfPartsInAll;
        for (int i = 0; i < SortedYcAreas.Length; i++)
        {
            SortedYcAreas[i].partNumber = ycPartNumbers[i];
        }

        // übertrage nun die Partnumber auch in die gelesenen YcAreas, die ja die richtige Farbreihenfolge haben. Sie lassen sich über SortedYcArea verbinden. 
        for (int yaIndex = 0; yaIndex < YcAreas.Count; yaIndex++)
        {
            // An area without a sorted counterpart gets part 0.
            if (YcAreas[yaIndex].SortedYcArea is not null)
            {
                YcAreas[yaIndex].partNumber = YcAreas[yaIndex].SortedYcArea.partNumber;
            }
            else
            {
                YcAreas[yaIndex].partNumber = 0;
            }
        }


    }

    /// <summary>
    /// Compares only the pattern count and each pattern's spans. When the counts differ and doThrow
    /// is false, only the patterns present in both are compared.
    /// </summary>
    internal static void Chk4Differences(SpansOfOrder yNative, SpansOfOrder y2, bool doThrow, ref bool identical)
    {
        // Both pattern arrays must be non-null; GetLength(0) on these one-dimensional arrays is
        // their length.
        if (yNative.SpansOfSinglePattern.GetLength(0) != y2.SpansOfSinglePattern.GetLength(0))
        {
            DebugSupport.HandleDifference(doThrow, ref identical);
        }
        int nativeCount = Math.Min(yNative.SpansOfSinglePattern.GetLength(0), y2.SpansOfSinglePattern.GetLength(0));

        for (int spansIndex = 0; spansIndex < nativeCount; spansIndex++)
        {
            Phx.Components.Technic.SpansOfSinglePattern.Chk4Differences(yNative.SpansOfSinglePattern[spansIndex], y2.SpansOfSinglePattern[spansIndex], doThrow, ref identical);
        }
    }

    /// <summary>
    /// Uses &amp;= rather than a short-circuit, so every pattern's FindEquivalentSpans runs even
    /// after one has returned false; with no patterns the result is true.
    /// </summary>
    public bool FindEquivalentSpans(int distOfParts)
    {
        bool allSinglePatternsHaveEquivalentParts = true;
        foreach (var spansOfSinglePattern in SpansOfSinglePattern)
        {
            allSinglePatternsHaveEquivalentParts &= spansOfSinglePattern.FindEquivalentSpans(distOfParts);
        }
        return allSinglePatternsHaveEquivalentParts;
    }

    /// <summary>
    /// Pairs each yarn area with its counterpart in another part and mirrors the pairs onto YcAreas
    /// and SortedYcAreas. On success it returns true and one mask per pair; on failure every link
    /// is cleared again and masksOfEquivalentYcAreas stays null.
    /// </summary>
    public bool FindEquivalentYcAreas(out ulong[] masksOfEquivalentYcAreas)
    {
        bool allYcPerPartaAreRight = true;
        masksOfEquivalentYcAreas = null;

        // Links from a previous run are cleared first so that the null test below sees only pairs
        // found in this run.
        foreach (var ya in YarnAreas)
        {
            ya.EquivalentYarnAreaInOtherPart = null;
        }
        foreach (var yca in YcAreas)
        {
            yca.EquivalentYcAreaInOtherPart = null;
        }
        foreach (var yca in SortedYcAreas)
        {
            yca.EquivalentYcAreaInOtherPart = null;
        }
        // Find all pairs of YarnAreas that seem to be medthodical equivalent,
        // because the colors and the distance between the parts are the same.
        // We just check the first span of the first row of each yarn area.

        for (int yaIndex = 0; yaIndex < YarnAreas.Length; yaIndex++)
        {
            YarnArea ya = YarnAreas[yaIndex];
            // if we have not found an equivalent area for this one
            if (ya.EquivalentYarnAreaInOtherPart is null)
            {
                // The search uses the entry in the area's first span that belongs to this very
                // area, which requires every yarn area to have at least one span; without such an
                // entry the whole search fails and stops.
                LinkedYarnSegmentSpan.PerColorData? searchPerColorData = null;
                foreach (var d in ya.Spans[0].dataPerColor)
                {
                    if (d.YAIndex == yaIndex)
                    {
                        searchPerColorData = d;
                        break;
                    }
                }

                if (searchPerColorData is null)
                {
                    allYcPerPartaAreRight = false;
                    break;
                }

                // Technic colors are never paired and keep a null link.
                if (!searchPerColorData.ExpandedColor.Color.IsTechnic)
                {
                    // The counterpart comes from the link already stored on the per-color entry; a
                    // missing link fails the whole search.
                    var soughtPerColorData = searchPerColorData.equivalentPerColorDataOfOtherPart;
                    if (soughtPerColorData is null)
                    {
                        allYcPerPartaAreRight = false;
                        break;
                    }
                    int soughtIndex = soughtPerColorData.YAIndex;
                    YarnArea soughtYa = YarnAreas[soughtIndex];

                    // special care is needed for magazin colors, because they can hold speed incrred
                    if (searchPerColorData.ExpandedColor.Color.IsMagazin)
                    {
                        var soughtColor = soughtPerColorData.ExpandedColor.Color;
                        // For magazine colors both areas must have the same number of spans, and
                        // every span of this area must link to the same counterpart area with the
                        // same color.
                        if (ya.Spans.Length != soughtYa.Spans.Length)
                        {
                            allYcPerPartaAreRight = false;
                        }
                        else
                        {
                            foreach (var span in ya.Spans)
                            {
                                foreach (var cd in span.dataPerColor)
                                {
                                    if (cd.YAIndex == yaIndex)
                                    {

                                        var sought2 = cd.equivalentPerColorDataOfOtherPart;
                                        if (sought2 is null || sought2.ExpandedColor.Color != soughtColor || sought2.YAIndex != soughtIndex)
                                        {
                                            allYcPerPartaAreRight = false;
                                            goto loopEnd; // because of nested loop search above
                                        }
                                    }
                                }
                            }
                        }
                    }
                // After a failed magazine check the pair is still linked and the loop goes on; the
                // reset after the loop undoes those links.
                loopEnd:;
                    // Links are set in both directions, so the counterpart is skipped when the
                    // outer loop reaches it.
                    ya.EquivalentYarnAreaInOtherPart = soughtYa;
                    soughtYa.EquivalentYarnAreaInOtherPart = ya;

                    YcArea firstYca = YcAreas[ya.YcAreaIndex];
                    YcArea soughtYca = YcAreas[soughtYa.YcAreaIndex];
                    firstYca.EquivalentYcAreaInOtherPart = soughtYca;
                    soughtYca.EquivalentYcAreaInOtherPart = firstYca;
                    var firstSortedYca = firstYca.SortedYcArea;
                    var soughtSortedYca = soughtYca.SortedYcArea;
                    // Sorted areas are linked only when both YcAreas have one.
                    if (firstSortedYca is not null && soughtSortedYca is not null)
                    {
                        firstSortedYca.EquivalentYcAreaInOtherPart = soughtSortedYca;
                        soughtSortedYca.EquivalentYcAreaInOtherPart = firstSortedYca;

                    }
                }
            }
        }
        // sollte eine inkonsistenz auftreten, also ein YA zwar einen äquivalenten Teil
        // hat, Dieser selbst aber nicht, wird false zurückgegeben. Da dies als Ausahme nicht bemerkt wird, setzen wir alles zurück
        // Ein Beispiel ist eine 4 farbige Diagonale, die als 1 Links und 1 Rechts gestrickt wurde
        // in diesem Fall bekommen wir jeweils einen farbreine Teil mehr an den Teilgrenzen. Dann muss mit diesem Verfahren
        // hier auf äquivalente YcAreas verzichtet werden.
        // wann immer mehere Farben in einem Teil sind, wir der Substitute des YA nicht gefunden,
        if (!allYcPerPartaAreRight)
        {
            foreach (var ya in YarnAreas)
            {
                ya.EquivalentYarnAreaInOtherPart = null;
            }
            foreach (var yca in YcAreas)
            {
                yca.EquivalentYcAreaInOtherPart = null;
            }
            foreach (var yca in SortedYcAreas)
            {
                yca.EquivalentYcAreaInOtherPart = null;
            }
            return false;
        }

        // Each pair is recorded once, from the side with the lower YcAreaIndex, as a mask with the
        // two index bits set. Example: indices 3 and 7 give (1<<3)|(1<<7) = 8 + 128 = 136. C# uses
        // only the low six bits of a ulong shift count, so the bits are distinct only for indices
        // below 64.
        var equalYcs = new List<ulong>();
        foreach (var yca in SortedYcAreas)
        {
            if (yca.EquivalentYcAreaInOtherPart != null)
            {
                YcArea sortedSought = yca.EquivalentYcAreaInOtherPart;
                // we only have to mark the yc-area pairs, that should be exchange
                // when the order is knittet in reversed direction once.
                if (yca.YcAreaIndex < sortedSought.YcAreaIndex)
                {
                    ulong mask = (1UL << yca.YcAreaIndex) | (1UL << sortedSought.YcAreaIndex);
                    equalYcs.Add(mask);
                }
            }
        }
        masksOfEquivalentYcAreas = equalYcs.ToArray();
        return allYcPerPartaAreRight;
    }


    /// <summary>
    /// Bestimmt für jede sortierte YcArea, ob sie auf der gegenüberliegenden Seite gestrickt wird.
    /// Dazu wird die Anzahl der YcAreas desselben Teils links und rechts der Farbe gezählt. Ergibt dies keine Entscheidung,
    /// werden die Flags und die Schlittenrichtung des am weitesten links liegenden Spans herangezogen.
    /// </summary>
    /// <param name="leftRightSideRestrictionsAllowed"></param>
    internal void CalculateKnitInOppositeSide(bool leftRightSideRestrictionsAllowed)
    {
        var implicitKnitDirection = this;
        // Per sorted area the arrays hold the first and last occurrence found while scanning
        // patterns, rows and spans in order, plus a carrier position; a pattern index of -1 means
        // the area never occurred.
        int numberOfYcAreas = implicitKnitDirection.SortedYcAreas.Length;
        var patternIndicesOfMostLeftColor = new int[numberOfYcAreas];
        var rowIndicesOfMostLeftColor = new int[numberOfYcAreas];
        var patternIndicesOfMostRightColor = new int[numberOfYcAreas];
        var rowIndicesOfMostRightColor = new int[numberOfYcAreas];
        var mostLeftCarPosition = new int[numberOfYcAreas];
        var leftmostLinkedSinglePatternData = new LinkedYarnSegmentSpan.PerColorData[numberOfYcAreas];
        var rightmostLinkedSinglePatternData = new LinkedYarnSegmentSpan.PerColorData[numberOfYcAreas];
        for (int i = 0; i < numberOfYcAreas; i++)
        {
            patternIndicesOfMostLeftColor[i] = -1;
            patternIndicesOfMostRightColor[i] = -1;
            rowIndicesOfMostLeftColor[i] = -1;
            rowIndicesOfMostRightColor[i] = -1;
            mostLeftCarPosition[i] = 0;
            leftmostLinkedSinglePatternData[i] = null;
            rightmostLinkedSinglePatternData[i] = null;
        }
        int nrOfSinglePatterns = implicitKnitDirection.SpansOfSinglePattern.Length;
        for (int patternIndex = 0; patternIndex < nrOfSinglePatterns; patternIndex++)
        {
            var spansOfSinglePattern = implicitKnitDirection.SpansOfSinglePattern[patternIndex];
            int numberOfRows = spansOfSinglePattern.Length;
            for (int lineIndex = 0; lineIndex < numberOfRows; lineIndex++)
            {
                foreach (var linkedSinglePatternData in spansOfSinglePattern.LinkedColorRow(lineIndex))
                {
                    // look for a yarn area that is centrally colored, if there is one, we use it for finding the knit direction
                    // first we try plain yarn area indexes
                    {
                        foreach (var perColorDataEntry in linkedSinglePatternData.dataPerColor)
                        {
                            if (perColorDataEntry.YAIndex >= 0)
                            {

                                // Maps the entry to its sorted area through YarnArea and YcArea.
                                // The arrays are indexed by the sorted area's YcAreaIndex but read
                                // later by position in SortedYcAreas, so the two must agree;
                                // entries whose area has no sorted counterpart land in slot 0.
                                var i = implicitKnitDirection.YarnAreas[perColorDataEntry.YAIndex].YcAreaIndex;
                                var ycAoo3 = implicitKnitDirection.YcAreas[i].SortedYcArea;
                                // 0 is returned, when there is no short yc area
                                var shortIndex = ycAoo3 is not null ? ycAoo3.YcAreaIndex : 0;
                                if (shortIndex >= 0)
                                {
                                    // earlier entries are good only..
                                    if (patternIndicesOfMostLeftColor[shortIndex] < 0)
                                    {
                                        patternIndicesOfMostLeftColor[shortIndex] = patternIndex;
                                        rowIndicesOfMostLeftColor[shortIndex] = lineIndex;
                                        leftmostLinkedSinglePatternData[shortIndex] = perColorDataEntry;
                                    }
                                    // later entries are used in all cases
                                    patternIndicesOfMostRightColor[shortIndex] = patternIndex;
                                    rowIndicesOfMostRightColor[shortIndex] = lineIndex;
                                    rightmostLinkedSinglePatternData[shortIndex] = perColorDataEntry;
                                    // The position is overwritten at each occurrence, so it holds
                                    // the value of the last entry scanned. Carriers give their
                                    // PositionOnTrack; other colors give 1 without side
                                    // restrictions and 0 with them, and 0 later blocks the
                                    // count-based decision.
                                    if (perColorDataEntry.ExpandedColor.Color.IsYarnCarrier)
                                    {
                                        mostLeftCarPosition[shortIndex] = perColorDataEntry.ExpandedColor.Color.PositionOnTrack;
                                    }
                                    else
                                    {
                                        if (leftRightSideRestrictionsAllowed == false)
                                        {
                                            mostLeftCarPosition[shortIndex] = 1;
                                        }
                                        else
                                        {
                                            mostLeftCarPosition[shortIndex] = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        for (int yaIndex = 0; yaIndex < implicitKnitDirection.SortedYcAreas.Length; yaIndex++)
        {
            YcArea a3 = implicitKnitDirection.SortedYcAreas[yaIndex];
            a3.YcOrMagazinIsKnitInOpositeSide = false;
            // Only areas that occurred are decided and the rest keep false; with side restrictions
            // allowed, only areas whose design color is a yarn carrier color are decided.
            if (patternIndicesOfMostLeftColor[yaIndex] >= 0)
            {
                if ((leftRightSideRestrictionsAllowed == false) || (a3.DesignColorKey.GetTableColorType() == Phx.Components.Data.PatternData.Tables.TableColorTypes.YarnCarrierColor))
                {
                    // The row of the first occurrence is counted first; on a tie the row of the
                    // last occurrence is tried.
                    CalculateNumberOfYcAreasLeftAndRightOfGivenArea(patternIndicesOfMostLeftColor[yaIndex], rowIndicesOfMostLeftColor[yaIndex], a3, out int leftCount, out int rightCount);
                    if (leftCount == rightCount)
                    {
                        CalculateNumberOfYcAreasLeftAndRightOfGivenArea(patternIndicesOfMostRightColor[yaIndex], rowIndicesOfMostRightColor[yaIndex], a3, out leftCount, out rightCount);
                    }

                    // A negative position means the area is expected on the left. Example: left 2,
                    // right 0 and position -3 give (true == true), so the area is knit on the
                    // opposite side; with position 5 the same counts give (true == false), so it
                    // is not.
                    bool expectedLeftSide = (mostLeftCarPosition[yaIndex] < 0);
                    if ((leftCount != rightCount) && (mostLeftCarPosition[yaIndex] != 0))
                    {
                        bool isLeftColor = (leftCount > rightCount) == (expectedLeftSide);
                        a3.YcOrMagazinIsKnitInOpositeSide = isLeftColor;
                    }
                    else
                    {
                        // Numerically identical (our algorithm failed since there aren't enough areas on both sides),
                        // so let's compare evryting to colors
                        bool isLeftSide = false;
                        bool isRightSide = false;
                        // Only the first occurrence's parent span is inspected: in a full-part
                        // span a carriage moving left means right side and one moving right means
                        // left side; a separation on the right then means left side and one on the
                        // left means right side. If both sides end up set, the area stays false.
                        if (leftmostLinkedSinglePatternData[yaIndex] is not null)
                        {
                            var leftmostSoughtEntrySpansLinkedSinglePattern = leftmostLinkedSinglePatternData[yaIndex].LinkedParentSpan;
                            if ((leftmostSoughtEntrySpansLinkedSinglePattern.originalSpan.Flags & YarnSegmentSpan.SpanFlags.IsFullPartSpan) != 0)
                            {
                                var h = leftmostSoughtEntrySpansLinkedSinglePattern.CombinedCarriageDirection;
                                if (h == CarriageDirectionForExpand.toTheLeft)
                                {
                                    isRightSide = true;
                                }
                                if (h == CarriageDirectionForExpand.toTheRight)
                                {
                                    isLeftSide = true;
                                }
                            }
                            if ((leftmostSoughtEntrySpansLinkedSinglePattern.originalSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationRight) != 0)
                            {
                                isLeftSide = true;
                            }
                            if ((leftmostSoughtEntrySpansLinkedSinglePattern.originalSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationLeft) != 0)
                            {
                                isRightSide = true;
                            }
                        }

                        // Go on, and use colors with different borders //
                        if (isLeftSide != isRightSide)
                        {
                            // Here the color is not "clamped", because in a very small area the automatic knitting direction must be unambigous.
                            // If it's clamped here, then no warning is returend. In these cased the label and icons in the user interface combine.
                            // ...and the sketch/drawing does no longer match the result.
                            if (leftRightSideRestrictionsAllowed == false && isLeftSide)
                            {
                                a3.YcOrMagazinIsKnitInOpositeSide = true;
                            }
                            else if (isRightSide == expectedLeftSide)
                            {
                                // Sets the flag when the side found differs from the side expected
                                // from the carrier position: right side when a negative position
                                // expects left, or left side otherwise.
                                a3.YcOrMagazinIsKnitInOpositeSide = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans one row's spans in order and counts entries of other sorted areas sharing sYcArea's
    /// partNumber, before its first entry as left and after it as right. Entries count per
    /// occurrence and those without a sorted area are ignored. Example: part 1 areas A and B, then
    /// the target, then part 1 area C and part 2 area D give left 2 and right 1; if the target is
    /// absent, everything counts as left.
    /// </summary>
    private void CalculateNumberOfYcAreasLeftAndRightOfGivenArea(int patternIndex, int rowIndex, YcArea sYcArea, out int leftCount, out int rightCount)
    {
        var implicitKnitDirection = this;
        leftCount = 0;
        rightCount = 0;
        var spansOfSinglePattern = implicitKnitDirection.SpansOfSinglePattern[patternIndex];
        bool foundToSide = false;
        foreach (var linkedPatternSpan in spansOfSinglePattern.LinkedColorRow(rowIndex))
        {
            foreach (var cd in linkedPatternSpan.dataPerColor)
            {
                if (cd.YAIndex >= 0)
                {
                    int di = implicitKnitDirection.YarnAreas[cd.YAIndex].YcAreaIndex;
                    YcArea qq = implicitKnitDirection.YcAreas[di].SortedYcArea;
                    if (qq is not null)
                    {
                        if (qq == sYcArea) foundToSide = true;
                        // search area is still not found //
                        else if (qq.partNumber == sYcArea.partNumber)
                        {
                            if (foundToSide) rightCount++;
                            else leftCount++;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Same scan as CalculateKnitInOppositeSide, except that the stored position is always the
    /// color's PositionOnTrack and the decision below uses part numbers instead of that position.
    /// </summary>
    internal void CalculateKnitInOppositeSideMultipart()
    {
        var implicitKnitDirection = this;
        int numberOfYcAreas = implicitKnitDirection.SortedYcAreas.Length;
        var patternIndicesOfMostLeftColor = new int[numberOfYcAreas];
        var rowIndicesOfMostLeftColor = new int[numberOfYcAreas];
        var patternIndicesOfMostRightColor = new int[numberOfYcAreas];
        var rowIndicesOfMostRightColor = new int[numberOfYcAreas];
        var mostLeftCarPosition = new int[numberOfYcAreas];
        var leftmostLinkedSinglePatternData = new LinkedYarnSegmentSpan.PerColorData[numberOfYcAreas];
        var rightmostLinkedSinglePatternData = new LinkedYarnSegmentSpan.PerColorData[numberOfYcAreas];

        for (int i = 0; i < numberOfYcAreas; i++)
        {
            patternIndicesOfMostLeftColor[i] = -1;
            patternIndicesOfMostRightColor[i] = -1;
            rowIndicesOfMostLeftColor[i] = -1;
            rowIndicesOfMostRightColor[i] = -1;
            mostLeftCarPosition[i] = 0;
            leftmostLinkedSinglePatternData[i] = null;
            rightmostLinkedSinglePatternData[i] = null;
        }
        int nrOfSinglePatterns = implicitKnitDirection.SpansOfSinglePattern.Length;
        for (int patternIndex = 0; patternIndex < nrOfSinglePatterns; patternIndex++)
        {
            var spansOfSinglePattern = implicitKnitDirection.SpansOfSinglePattern[patternIndex];
            int numberOfRows = spansOfSinglePattern.Length;
            for (int lineIndex = 0; lineIndex < numberOfRows; lineIndex++)
            {
                foreach (var linkedPatternSpan in spansOfSinglePattern.LinkedColorRow(lineIndex))
                {
                    // look for a yarn area that is centrally colored, if there is one, we use it for finding the knit direction
                    // first we try plain yarn area indexes
                    foreach (var typedPerColorDataEntry in linkedPatternSpan.dataPerColor)
                    {
                        if (typedPerColorDataEntry.YAIndex >= 0)
                        {
                            int i = implicitKnitDirection.YarnAreas[typedPerColorDataEntry.YAIndex].YcAreaIndex;
                            var ycAoo3 = implicitKnitDirection.YcAreas[i].SortedYcArea;
                            // 0 is returned, when there is no short yc area
                            var shortIndex = (ycAoo3 is not null) ? ycAoo3.YcAreaIndex : 0;
                            if (shortIndex >= 0)
                            {
                                // earlier entries are good only..
                                if (patternIndicesOfMostLeftColor[shortIndex] < 0)
                                {
                                    patternIndicesOfMostLeftColor[shortIndex] = patternIndex;
                                    rowIndicesOfMostLeftColor[shortIndex] = lineIndex;
                                    leftmostLinkedSinglePatternData[shortIndex] = typedPerColorDataEntry;
                                }
                                // later entries are used in all cases
                                patternIndicesOfMostRightColor[shortIndex] = patternIndex;
                                rowIndicesOfMostRightColor[shortIndex] = lineIndex;
                                rightmostLinkedSinglePatternData[shortIndex] = typedPerColorDataEntry;
                                mostLeftCarPosition[shortIndex] = typedPerColorDataEntry.ExpandedColor.Color.PositionOnTrack;
                            }
                        }
                    }
                }
            }
        }

        for (int yaIndex = 0; yaIndex < implicitKnitDirection.SortedYcAreas.Length; yaIndex++)
        {
            var a = implicitKnitDirection.SortedYcAreas[yaIndex];
            a.YcOrMagazinIsKnitInOpositeSide = false;
            // A sorted area is decided only if at least one YcArea linked to it has a design color
            // that is not a technic color; areas backed only by technic colors keep false.
            bool dontUseTwoFarberKink = true;
            for (int aIndex = 0; aIndex < implicitKnitDirection.YcAreas.Count; aIndex++)
            {
                var a2 = implicitKnitDirection.YcAreas[aIndex];
                if (a2.SortedYcArea == a)
                {
                    if (Phx.Components.Data.PatternData.Tables.ColorTableKeyExtension.GetTableColorType(a2.DesignColorKey) != Phx.Components.Data.PatternData.Tables.TableColorTypes.TechnicColor)
                    {
                        dontUseTwoFarberKink = false;
                    }
                }
            }
            if (!dontUseTwoFarberKink)
            {
                bool left = false;
                bool right = false;

                // Side evidence is tried in stages, each only while neither side is known:
                // carriage direction of the first occurrence, then part-border flags of partial
                // spans at the first and last occurrence, then separation flags at both. Mappings
                // differ from the single-part version: a carriage moving left means left and a
                // separation on the right means right.
                if (leftmostLinkedSinglePatternData[yaIndex] != null)
                {
                    var h = leftmostLinkedSinglePatternData[yaIndex].LinkedParentSpan.CombinedCarriageDirection;
                    if (h == CarriageDirectionForExpand.toTheLeft)
                    {
                        left = true;
                    }
                    if (h == CarriageDirectionForExpand.toTheRight)
                    {
                        right = true;
                    }
                }
                if (right == false && left == false && leftmostLinkedSinglePatternData[yaIndex] != null)
                {
                    var s = leftmostLinkedSinglePatternData[yaIndex].LinkedParentSpan;
                    if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.IsFullPartSpan) == 0)
                    {
                        if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.EndsOnLeftBorderOfPart) != 0)
                        {
                            right = true;
                        }
                        if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.EndsOnRightBorderOfPart) != 0)
                        {
                            left = true;
                        }
                    }
                }
                if (right == false && left == false && rightmostLinkedSinglePatternData[yaIndex] != null)
                {
                    var s = rightmostLinkedSinglePatternData[yaIndex].LinkedParentSpan;
                    if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.IsFullPartSpan) == 0)
                    {
                        if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.EndsOnLeftBorderOfPart) != 0)
                        {
                            right = true;
                        }
                        if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.EndsOnRightBorderOfPart) != 0)
                        {
                            left = true;
                        }
                    }
                }
                if (right == false && left == false && leftmostLinkedSinglePatternData[yaIndex] != null)
                {
                    var s = leftmostLinkedSinglePatternData[yaIndex].LinkedParentSpan;
                    if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationRight) != 0)
                    {
                        right = true;
                    }
                    if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationLeft) != 0)
                    {
                        left = true;
                    }
                }
                if (right == false && left == false && rightmostLinkedSinglePatternData[yaIndex] != null)
                {
                    var s = rightmostLinkedSinglePatternData[yaIndex].LinkedParentSpan;
                    if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationRight) != 0)
                    {
                        right = true;
                    }
                    if ((s.originalSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationLeft) != 0)
                    {
                        left = true;
                    }
                }

                // A stage can set both sides, which counts as undecided. Example: right side in
                // part 1 gives false, right side in part 2 gives true, left side in part 1 gives
                // true.
                if (right != left)
                {
                    bool newValue = (right == (a.partNumber > 1));
                    a.YcOrMagazinIsKnitInOpositeSide = newValue;
                }
                else
                {
                    // patternIndicesOfMostLeftColor can still be -1 here when the sorted area was
                    // never seen in any row; then both counts stay 0.
                    int leftCount = 0;
                    int rightCount = 0;
                    if (patternIndicesOfMostLeftColor[yaIndex] >= 0)
                    {
                        CalculateNumberOfYcAreasLeftAndRightOfGivenArea(patternIndicesOfMostLeftColor[yaIndex], rowIndicesOfMostLeftColor[yaIndex], a, out leftCount, out rightCount);
                    }
                    // Without side evidence the count at the first occurrence decides: a tie flags
                    // only areas of part 1, otherwise the flag is set when (left > right) matches
                    // being in part 1. Example: part 2, left 3, right 1 gives (true == false), so
                    // false.
                    bool expectedLeftSide = a.partNumber == 1;
                    if (leftCount == rightCount)
                    {
                        bool b = (a.partNumber == 1);
                        a.YcOrMagazinIsKnitInOpositeSide = b;
                    }
                    else
                    {
                        bool b = ((leftCount > rightCount) == (expectedLeftSide));
                        a.YcOrMagazinIsKnitInOpositeSide = b;
                    }
                }
            }
        }
    }

    // recalculates the automatic knit in opposite side, because the restriction leftRightSideRestrictions may have changed.
    internal void RecalculateAutomaticKnitInOppiteSide(bool leftRightSideRestrictionsAllowed)
    {
        // Every pattern is asked with no early exit; if none wants the automatic side, flags from
        // an earlier run stay as they are. numPartsInOrder must already be set by the part-number
        // pass, because a value above 1 selects the multipart calculation.
        var impDir = this;
        bool useKnitInOppiteSide = false;
        foreach (Phx.Components.Technic.SpansOfSinglePattern x in impDir.SpansOfSinglePattern)
        {
            if (x.UseAutomaticKnitInOpositeSide())
            {
                useKnitInOppiteSide = true;
            }
        }
        if (useKnitInOppiteSide)
        {
            if (impDir.numPartsInOrder > 1)
            {
                impDir.CalculateKnitInOppositeSideMultipart();
            }
            else
            {
                impDir.CalculateKnitInOppositeSide(leftRightSideRestrictionsAllowed);
            }
        }
    }

    /// <summary>
    /// Every pattern's check runs even after a false result; with no patterns the result is true.
    /// </summary>
    internal bool CompareLinks()
    {
        bool r = true;
        foreach (var x in SpansOfSinglePattern)
        {
            r &= x.CompareLinks();
        }
        return r;
    }
}
}
