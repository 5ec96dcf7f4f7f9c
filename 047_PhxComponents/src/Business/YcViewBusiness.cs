/*
 * Renames, exchanges and regroups yarn-carrier (YC) and magazin colors throughout the pattern
 * data. It also checks and carries out moves, swaps and combinations of YC slots.
 * ChangeYcColorInWholePatternProject walks every state, table, shape and configuration of a
 * pattern project and rewrites each color key through GetChangedOrOriginalColorKey or, for needle
 * arrays, ChangeColorInArray; both keep the sub-number of shaded keys and add missing shades to
 * the color table. The slot methods are meant to be preceded by the Can… checks, which compare
 * track fixation with the target base position. The RailControlSet… methods then copy table items
 * while keeping each slot's static data, and reset SEN2–SEN4 data when needed. The yarn-area
 * queries map between yarn areas, YC and magazin keys, technic colors and the plating or
 * multi-system clusters of the order's recolor state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Docking.RailControl;
using Phx.Tools;
using Phx.Translation;
using Phx.Components.Infrastructure;
using TechnicColors = Phx.Components.Data.PatternData.Tables.ColorRanges.TechnicColors;

namespace Phx.Components.Business
{
    /// <summary>
    /// Apart from allRegionsRecolor, keeps no state between calls. Each method reads and writes
    /// only the project, order, table or state it is given, plus services fetched from
    /// DependencyInjectionFactory.
    /// </summary>
    internal class YcViewBusiness : IYcViewBusiness, ICleanup
    {
        /// <summary>
        /// Optional recolor helper, set by Init and cleared by Cleanup. While it is non-null, yarn
        /// area assignments, carrier replacements, moved technic colors, YC property changes and
        /// knit-in/knit-out updates are passed on to it. While it is null, ChangeYcForPlatingColor,
        /// SetYcDefinitionColorToYarnAreas and ReplaceYarnCarriers instead recalculate knit-in and
        /// knit-out marks for each single pattern through IMarkKnitInAndKnitOut.
        /// </summary>
        private IAllRegionsRecolor allRegionsRecolor;

        #region ChangeColorsForMultipieceKnitting

        /// <summary>
        /// Gives the two pieces of a multipiece knit separate threads. Needles below
        /// firstNeedleOfRightPiece form the left piece, all others the right piece. A first pass
        /// over all rows collects, per piece, the distinct main numbers of technic and magazin
        /// colors on front and rear needles. Technic colors are then remapped per piece through the
        /// replace matrix. Magazin colors found in both pieces get a free magazin color in the
        /// right piece only, so the two pieces no longer share that thread.
        /// </summary>
        public void ChangeColorsForMultipieceKnitting(IStateDataBase state, IOrderData order, int firstNeedleOfRightPiece)
        {
            // Technic color main numbers seen in each piece, kept free of duplicates by the
            // Contains checks below.
            var lYcColorsInLeftPiece = new List<Key16>();
            var lYcColorsInRightPiece = new List<Key16>();

            // Magazin color main numbers seen in each piece, kept free of duplicates in the same
            // way.
            var lmaColorsInLeftPiece = new List<Key16>();
            var lmaColorsInRightPiece = new List<Key16>();

            foreach (var stateRow in state.Rows)
            {
                // Front and rear occurrences are joined only to learn whether the row holds any
                // color. Rows without any are skipped before the per-needle scan, which would
                // otherwise read every needle for nothing.
                var lAllColorOccurences = stateRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.ToList();
                lAllColorOccurences.AddRange(stateRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences.ToList());
                if (lAllColorOccurences.Any())
                {
                    // Both buffers are indexed by needle position and read from 0 to NrOfNeedles-1
                    // below.
                    stateRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var frontColors);
                    stateRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var rearColors);

                    for (int lNeedlePos = 0; lNeedlePos < state.NrOfNeedles; lNeedlePos++)
                    {
                        // Example: with firstNeedleOfRightPiece = 100, needles 0–99 belong to the
                        // left piece and needles 100 and up to the right piece. The same split is
                        // used later as the needle ranges passed to ChangeYcColorInState.
                        var isLeftPiece = lNeedlePos < firstNeedleOfRightPiece;
                        // Part 1 reads the front buffer and part 2 the rear buffer of the same
                        // needle.
                        for (int lNeedlePart = 1;
                            lNeedlePart <= 2;
                            lNeedlePart++) // first front then rear:
                        {

                            var lCurrentNeedleKey = lNeedlePart == 1 ? frontColors[lNeedlePos] : rearColors[lNeedlePos];
                            // Skipping here only saves work: the Contains checks below would keep
                            // the lists free of duplicates anyway.
                            if (lCurrentNeedleKey.Key == Key16.Empty.Key || //beim Rear/Hinten-Zylinder kann auch Leer möglich sein
                                (lNeedlePart == 2 && lCurrentNeedleKey.Key == frontColors[lNeedlePos].Key))//bei sequenziellem rechts-links-Stricken können vorne+hinten gleich belegt sein  --> wenn Belegung vorne bereits bearbeitet wurde, muss hinten nix mehr gemacht werden
                                continue;

                            // Only magazin and technic colors are collected; yarn-carrier colors
                            // and all other types are neither counted nor changed by this method.
                            switch (lCurrentNeedleKey.GetTableColorType())
                            {
                                case TableColorTypes.MagazinColor:
                                    if (isLeftPiece)
                                    {
                                        // Keys are cut to their main number before the check, so
                                        // all shades of one color count as a single entry.
                                        if (!lmaColorsInLeftPiece.Contains((Key16)lCurrentNeedleKey.GetColorKeyMainNumber()))
                                            lmaColorsInLeftPiece.Add((Key16)lCurrentNeedleKey.GetColorKeyMainNumber());
                                    }
                                    else
                                    {
                                        if (!lmaColorsInRightPiece.Contains((Key16)lCurrentNeedleKey.GetColorKeyMainNumber()))
                                            lmaColorsInRightPiece.Add((Key16)lCurrentNeedleKey.GetColorKeyMainNumber());
                                    }
                                    break;

                                case TableColorTypes.TechnicColor:

                                    if (isLeftPiece)
                                    {
                                        if (!lYcColorsInLeftPiece.Contains((Key16)lCurrentNeedleKey.GetColorKeyMainNumber()))
                                            lYcColorsInLeftPiece.Add((Key16)lCurrentNeedleKey.GetColorKeyMainNumber());
                                    }
                                    else
                                    {
                                        if (!lYcColorsInRightPiece.Contains((Key16)lCurrentNeedleKey.GetColorKeyMainNumber()))
                                            lYcColorsInRightPiece.Add((Key16)lCurrentNeedleKey.GetColorKeyMainNumber());
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // Pool of free magazin main numbers shared by the rest of this call.
            // GetTechnicReplaceColor and the magazin loop both take from its front and remove what
            // they take, so one free color is handed out at most once.
            IList<Key16> lUnusedMainColors =
                GetUnUsedMagazinMainColors(order.PatternProject, order);
            // Left-piece technic colors use column 1 of the replace matrix. A color is only
            // rewritten when the matrix or the pool yields a different key.
            foreach (var lColor in lYcColorsInLeftPiece)
            {
                var lReplaceColor =
                    GetTechnicReplaceColor((TechnicColors)lColor.GetColorKeyMainNumber(), true, lUnusedMainColors);
                if (lColor.Key != lReplaceColor.Key)
                {
                    // ignoreCaRows is true, so rows with a CA control entry keep their colors. The
                    // needle range 0..firstNeedleOfRightPiece-1 limits the change to the left
                    // piece. changeYcColor is false, so YC definition arrays stay as they are.
                    ChangeYcColorInState(state, order.PatternProject.TableColor, lColor, lReplaceColor, false, true, 0,
                        firstNeedleOfRightPiece - 1, false);
                }
            }

            // Right-piece technic colors use column 2 of the matrix and the needle range
            // firstNeedleOfRightPiece..NrOfNeedles-1.
            foreach (var lColor in lYcColorsInRightPiece)
            {
                var lReplaceColor =
                    GetTechnicReplaceColor((TechnicColors)lColor.GetColorKeyMainNumber(), false, lUnusedMainColors);
                if (lColor.Key != lReplaceColor.Key)
                {
                    ChangeYcColorInState(state, order.PatternProject.TableColor, lColor, lReplaceColor, false, true,
                        firstNeedleOfRightPiece, state.NrOfNeedles - 1, false);
                }
            }

            IDictionary<Key16, Key16> checkMaColorSourceAndTargetNeedles = new Dictionary<Key16, Key16>();

            // Only magazin colors present in both pieces are split. The left piece keeps the color
            // and the right piece receives the next free one. Once the pool is empty, the
            // remaining shared colors stay unchanged.
            foreach (var lColor in lmaColorsInRightPiece)
            {
                if (lmaColorsInLeftPiece.Contains(lColor) && lUnusedMainColors.Any())
                {
                    var lReplaceColor = lUnusedMainColors.First();
                    lUnusedMainColors.Remove(lReplaceColor);
                    // Here ignoreCaRows is false, so CA rows of the right piece are recolored as
                    // well, unlike the technic color pass above.
                    ChangeYcColorInState(state, order.PatternProject.TableColor, lColor, lReplaceColor, false, false,
                        firstNeedleOfRightPiece, state.NrOfNeedles - 1, false);
                    checkMaColorSourceAndTargetNeedles.Add(lColor, lReplaceColor);
                }
            }

            // Called once, after every rewrite has been stored in the rows, so the refresh and the
            // transaction client see the final colors.
            state.ForceUpdate();
            state.UpdateTransactionClient();
        }
        /// <summary>
        /// Looks up the technic color in column 0 of the matrix and returns column 1 for the left
        /// piece or column 2 for the right piece. If the color is not in the matrix or the chosen
        /// entry is 0, the first free magazin color is taken from the shared pool and removed from
        /// it. With an empty pool, Key16.Empty is returned. Example: TechnicColorRibThread1 gives
        /// RibThread3 on the left and RibThread1 itself on the right. RibThread3 has 0 on the left,
        /// so it takes a magazin color there.
        /// </summary>
        private static Key16 GetTechnicReplaceColor(TechnicColors color, bool forLeftPiece, IList<Key16> unusedMagazinColors)
        {
            TechnicColors[,] lReplaceColorMatrix =
            {
                {
                    TechnicColors.TechnicColorRibThread1, TechnicColors.TechnicColorRibThread3,
                    TechnicColors.TechnicColorRibThread1
                },
                {
                    TechnicColors.TechnicColorRibThread2, TechnicColors.TechnicColorRibThread4,
                    TechnicColors.TechnicColorRibThread2
                },
                {
                    TechnicColors.TechnicColorRibThread3, 0,
                    TechnicColors.TechnicColorRibThread3
                },
                {
                    TechnicColors.TechnicColorRibThread4, 0,
                    TechnicColors.TechnicColorRibThread4
                },
                {
                    TechnicColors.TechnicColorRibThread5, TechnicColors.TechnicColorRibThread7,
                    TechnicColors.TechnicColorRibThread5
                },
                {
                    TechnicColors.TechnicColorRibThread6, TechnicColors.TechnicColorRibThread8,
                    TechnicColors.TechnicColorRibThread6
                },
                {
                    TechnicColors.TechnicColorRibThread7, 0,
                    TechnicColors.TechnicColorRibThread7
                },
                {
                    TechnicColors.TechnicColorRibThread8, 0,
                    TechnicColors.TechnicColorRibThread8
                },
                {
                    TechnicColors.TechnicColorProtectionThread1, TechnicColors.TechnicColorProtectionThread2,
                    TechnicColors.TechnicColorProtectionThread1
                },
                {
                    TechnicColors.TechnicColorProtectionThread2, 0,
                    TechnicColors.TechnicColorProtectionThread2
                },
                {
                    TechnicColors.TechnicColorDrawThread1, TechnicColors.TechnicColorDrawThread1,
                    TechnicColors.TechnicColorDrawThread2
                },
                {
                    TechnicColors.TechnicColorDrawThread2, 0,
                    TechnicColors.TechnicColorDrawThread2
                },
                {
                    TechnicColors.TechnicColorCombThread1, TechnicColors.TechnicColorCombThread1,
                    TechnicColors.TechnicColorCombThread2
                },
                {
                    TechnicColors.TechnicColorCombThread2, 0,
                    TechnicColors.TechnicColorCombThread2
                },
                {
                    TechnicColors.TechnicColorElasticThread1, TechnicColors.TechnicColorElasticThread2,
                    TechnicColors.TechnicColorElasticThread1
                },
                {
                    TechnicColors.TechnicColorElasticThread2, 0,
                    TechnicColors.TechnicColorElasticThread2
                },

            };

            // 0 means no replacement found. Column 0 holds each technic color once, so at most one
            // row of the matrix can match.
            ushort lReplaceColorKey = 0;
            for (int i = 0; i < lReplaceColorMatrix.GetLength(0); i++)
            {
                if (lReplaceColorMatrix[i, 0] == color)
                {
                    if (forLeftPiece)
                        lReplaceColorKey = (ushort)lReplaceColorMatrix[i, 1];
                    else
                        lReplaceColorKey = (ushort)lReplaceColorMatrix[i, 2];
                }
            }

            if (lReplaceColorKey != 0)
                return new Key16(lReplaceColorKey);

            // The pool list is changed here, which is how the caller sees which magazin colors are
            // already taken.
            if (unusedMagazinColors.Any())
            {
                var lReturnColor = unusedMagazinColors.First();
                unusedMagazinColors.Remove(lReturnColor);
                return lReturnColor;
            }
            else
                return Key16.Empty;
        }

        /// <summary>
        /// Returns the magazin main numbers (129–168) of the project color table that no single
        /// pattern of the order uses. The used information of every design state is refreshed
        /// first, so the check reads current usage. A main number counts as unused only if none of
        /// its table entries is used: a used shade removes the main number again even when another,
        /// unused shade has added it.
        /// </summary>
        private static IList<Key16> GetUnUsedMagazinMainColors(IPatternProjectData patternProject, IOrderData order)
        {
            IList<Key16> lmaColorsUnused = new List<Key16>();

            foreach (var lSiPaData in order.SinglePatterns)
            {
                lSiPaData.DesignState.UpdateUsedInformation();
            }

            foreach (var lColorItem in patternProject.TableColor)
            {
                var mainNumber = lColorItem.Key.GetColorKeyMainNumber();
                // 129..168 is the magazin range; the slot checks further down search the same
                // range.
                if (mainNumber >= 129 && mainNumber <= 168) //magazin colors
                {
                    var colorType = false;
                    foreach (var lSiPaData in order.SinglePatterns)
                    {
                        if (lSiPaData.DesignState.UsedInformation.IsTableKeyUsed(TableKind.Color,
                            lColorItem.Key))
                            colorType = true;
                    }

                    // colorType is true when any single pattern uses this table entry.
                    if (colorType)
                    {
                        if (lmaColorsUnused.Contains((Key16)mainNumber))
                            lmaColorsUnused.Remove((Key16)mainNumber);
                    }
                    else
                    {
                        if (!lmaColorsUnused.Contains((Key16)mainNumber))
                            lmaColorsUnused.Add((Key16)mainNumber);
                    }
                }
            }

            return lmaColorsUnused;
        }

        #endregion

        #region YC-Farbenstufe-Editor

        /// <summary>
        /// Replaces sourceYcColor by targetYcColor everywhere in the pattern project, or exchanges
        /// both when exchangeColors is true. The method covers arrangement, module and pattern
        /// element states, plating, multi-system, color parameter, jacquard and shape tables,
        /// protection row colors, yci tables, design and finishing states, and each order's YC,
        /// plating and multi-system YC tables. Both keys must be YC or magazin keys without a
        /// sub-number, else ArgumentOutOfRangeException is thrown. usedInformation is only updated
        /// for a plain replace.
        /// </summary>
        public void ChangeYcColorInWholePatternProject(IPatternProjectData patternProject, Key16 sourceYcColor,
            Key16 targetYcColor, bool exchangeColors, bool moveTechnicalColorToNewYc,
            IDictionary<Key16, bool> usedInformation)
        {
            // A null project, a missing pattern collection or an empty source or target key ends
            // the call without any change.
            if (patternProject?.PatternCollection == null || sourceYcColor.Key == Key16.Empty.Key ||
                targetYcColor.Key == Key16.Empty.Key)
                return;

            // YC 8-Bit-Farben, Technikfarben & Magazinfarben besitzen ein 17. Bit = 1, welches ignoriert werden soll
            targetYcColor.GetColorKeyMainAndSubNumber(out var tgtColNumber, out var tgtTgtSubNumber);
            // A key with a sub-number is a shade rather than a base color and is refused; callers
            // must pass base keys.
            if (tgtTgtSubNumber > 0)
                throw new ArgumentOutOfRangeException();
            sourceYcColor.GetColorKeyMainAndSubNumber(out var srcColNumber, out var srcSubNumber);
            if (srcSubNumber > 0)
                throw new ArgumentOutOfRangeException();

            //targetYcColor darf nur Farbe sein, welche im DesignState nicht genutzt wird (weder als Flächenfarbe, noch in Strickzeilen). ycColor kann aber auch von Technik-Farbe.
            if (targetYcColor.GetTableColorType() != TableColorTypes.YarnCarrierColor &&
                targetYcColor.GetTableColorType() != TableColorTypes.MagazinColor)
                throw new ArgumentOutOfRangeException();
            if (sourceYcColor.GetTableColorType() != TableColorTypes.YarnCarrierColor &&
                sourceYcColor.GetTableColorType() != TableColorTypes.MagazinColor)
                throw new ArgumentOutOfRangeException();

            // The recolor-state check runs before any data is touched. If an order has a recolor
            // state, a warning is shown and the project is left completely unchanged.
            foreach (var order in patternProject.PatternCollection.Orders)
            {
                if (order.RecolorSlimState != null)
                {
                    ResourceString rsTitle = TranslationManager.Translation["ChangeYcColorsNotPossibleWhileFctYcTsActivTitle"];
                    string dialogTitle = rsTitle.ToString();
                    ResourceString rsContent = TranslationManager.Translation["ChangeYcColorsNotPossibleWhileFctYcIsActivContent"];
                    PhxMessageBox.Show(rsContent.ToString(), dialogTitle, MessageBoxButton.OK,
                       MessageBoxImage.Warning);
                    return;
                }

            }

            ITableRefColor colorTable = patternProject.TableColor;

            // Arrangement states are rewritten in place. Modules and pattern elements below are
            // instead recolored on an edit-mode copy that then replaces the original.
            foreach (var item in patternProject.ColorArrangementCollection.ColorArrangements)
                ChangeYcColorInState(item.StateData, colorTable, sourceYcColor, targetYcColor, exchangeColors);
            foreach (var item in patternProject.ModuleArrangementCollection.ModuleArrangements)
                ChangeYcColorInState(item.StateData, colorTable, sourceYcColor, targetYcColor, exchangeColors);

            foreach (var lModKey in patternProject.ModuleCollection.ModuleKeys)
            {
                // Each module is copied into the edit-mode collection and recolored there. It is
                // then written back with ReplaceModule and removed from edit mode again, so the
                // edit-mode collection ends as it was.
                var module = patternProject.ModuleCollection.GetModuleRegionHost(lModKey).Module;
                var newModule = patternProject.ModuleCollectionInEditMode.CreateCopyOfModule(module);
                if (newModule != null) //null when interrupted
                {
                    ChangeYcColorInState(newModule.StateData, colorTable, sourceYcColor, targetYcColor, exchangeColors);
                }

                patternProject.ModuleCollection.ReplaceModule(newModule, true);
                patternProject.ModuleCollectionInEditMode.RemoveModule(newModule);
            }

            foreach (var lPeKey in patternProject.PatternElementCollection.PatternElementKeys)
            {
                // Same copy, recolor, replace and remove sequence as for modules; here
                // ReplacePatternElement receives false where ReplaceModule receives true.
                var patternElement = patternProject.PatternElementCollection.GetPatternElement(lPeKey);
                var newPatternElement =
                    patternProject.PatternElementCollectionInEditMode.CreateCopyOfPatternElement(patternElement);
                if (newPatternElement != null) //null when interrupted
                {
                    ChangeYcColorInState(newPatternElement.StateData, colorTable, sourceYcColor, targetYcColor,
                        exchangeColors);
                }

                patternProject.PatternElementCollection.ReplacePatternElement(newPatternElement, false);
                patternProject.PatternElementCollectionInEditMode.RemovePatternElement(newPatternElement);
            }

            // Plating and multi-system color entries are written only where the key actually
            // changes, so untouched entries see no setter call.
            foreach (var platingColorItem in patternProject.TablePlatingColor)
            {
                for (int i = 0; i < platingColorItem.NumberOfColors; i++)
                {
                    var currentColorKey = platingColorItem.GetColorKey(i);
                    var newColorKey =
                        GetChangedOrOriginalColorKey(currentColorKey, sourceYcColor, targetYcColor, exchangeColors,
                            colorTable);
                    if (currentColorKey.Key != newColorKey.Key)
                        platingColorItem.SetColorKey(i, newColorKey);
                }
            }

            foreach (var msColorItem in patternProject.TableMultiSystemColor)
            {
                for (int i = 0; i < msColorItem.NumberOfColors; i++)
                {
                    var currentColorKey = msColorItem.GetColorKey(i);
                    var newColorKey =
                        GetChangedOrOriginalColorKey(currentColorKey, sourceYcColor, targetYcColor, exchangeColors,
                            colorTable);
                    if (currentColorKey.Key != newColorKey.Key)
                        msColorItem.SetColorKey(i, newColorKey);
                }
            }

            // The loop runs over a snapshot, because entries are created and removed while it
            // runs.
            // The original data of every entry is kept, so an exchange copies the data as it was
            // before the loop and not data that has already been overwritten.
            var originalColorParameters = patternProject.TableColorParameter.ToDictionary(item => item.Key, item => item.PhxClone());
            // Example of replacing A by B when B already has an entry: A's original data are
            // copied onto B's entry, then A's entry is removed. In an exchange, both entries stay
            // and each receives the other's original data. The snapshot in originalColorParameters
            // is what makes the second copy read A's and B's data as they were before the loop.
            foreach (var colorParameter in patternProject.TableColorParameter.ToList())
            {
                var colorParameterColor = GetChangedOrOriginalColorKey(colorParameter.Key, sourceYcColor,
                    targetYcColor, exchangeColors, colorTable);
                if (colorParameterColor.Key != colorParameter.Key.Key)
                {
                    // A target with no entry yet gets a new one, filled from the source's original
                    // data.
                    if (!patternProject.TableColorParameter.ContainsKey(colorParameterColor))
                    {
                        var copyOfOriginalColorParameter = patternProject.TableColorParameter.CreateItem(
                            colorParameterColor);
                        originalColorParameters[colorParameter.Key].CopyTo(copyOfOriginalColorParameter);
                        
                    }
                    else
                    {
                        originalColorParameters[colorParameter.Key].CopyTo(patternProject.TableColorParameter[colorParameterColor]);

                    }
                    // For a plain replace the source entry is removed. ContainsKey guards against
                    // removing an entry that is already gone.
                    if (!exchangeColors)
                    {
                        if (patternProject.TableColorParameter.ContainsKey(colorParameter.Key))
                        {
                            patternProject.TableColorParameter.Remove(colorParameter);
                        }
                    }
                }
            }

            // Each jacquard item has two color sequences and a pickup block color; all three are
            // mapped the same way.
            foreach (var jacquardItem in patternProject.TableJacquard)
            {
                foreach (var colorItem in jacquardItem.ColorSequence1Items)
                {
                    var newColorKey = GetChangedOrOriginalColorKey(colorItem.ColorKey, sourceYcColor, targetYcColor,
                        exchangeColors, colorTable);
                    if (colorItem.ColorKey.Key != newColorKey.Key)
                        colorItem.ColorKey = newColorKey;
                }

                foreach (var colorItem in jacquardItem.ColorSequence2Items)
                {
                    var newColorKey = GetChangedOrOriginalColorKey(colorItem.ColorKey, sourceYcColor, targetYcColor,
                        exchangeColors, colorTable);
                    if (colorItem.ColorKey.Key != newColorKey.Key)
                        colorItem.ColorKey = newColorKey;
                }

                var newColorKeyPb = GetChangedOrOriginalColorKey(jacquardItem.NetPickupBlockColorKey, sourceYcColor,
                    targetYcColor, exchangeColors, colorTable);
                if (jacquardItem.NetPickupBlockColorKey.Key != newColorKeyPb.Key)
                    jacquardItem.NetPickupBlockColorKey = newColorKeyPb;
            }

            // Shapes are optional; without a shape collection the fill, border and range colors
            // are not touched.
            if (patternProject.ShapeCollection != null)
            {
                foreach (var singleShape in patternProject.ShapeCollection.GetSingleShapesOfAllGroups())
                {
                    var newColorKeyS = GetChangedOrOriginalColorKey(singleShape.FillColorKey, sourceYcColor,
                        targetYcColor, exchangeColors, colorTable);
                    if (singleShape.FillColorKey.Key != newColorKeyS.Key)
                        singleShape.FillColorKey = newColorKeyS;
                    foreach (var shapeElement in singleShape.AllShapeElements)
                    {
                        var newColorKeyFill = GetChangedOrOriginalColorKey(shapeElement.FillOptionsRef.FillColorKey,
                            sourceYcColor, targetYcColor, exchangeColors, colorTable);
                        if (shapeElement.FillOptionsRef.FillColorKey.Key != newColorKeyFill.Key)
                            shapeElement.FillOptionsRef.FillColorKey = newColorKeyFill;
                        var newColorKeyBorder = GetChangedOrOriginalColorKey(shapeElement.FillOptionsRef.BorderColorKey,
                            sourceYcColor, targetYcColor, exchangeColors, colorTable);
                        if (shapeElement.FillOptionsRef.BorderColorKey.Key != newColorKeyBorder.Key)
                            shapeElement.FillOptionsRef.BorderColorKey = newColorKeyBorder;
                    }

                    foreach (var rangeAttributeItem in singleShape.RangeAttributeItems)
                    {
                        var newColorKeyR = GetChangedOrOriginalColorKey(rangeAttributeItem.ColorKey, sourceYcColor,
                            targetYcColor, exchangeColors, colorTable);
                        if (rangeAttributeItem.ColorKey.Key != newColorKeyR.Key)
                            rangeAttributeItem.ColorKey = newColorKeyR;
                    }
                }
            }

            // The project-wide protection row colors are changed first. Single patterns are
            // changed below only where they override the property, so inherited values follow the
            // project-wide change.
            var newProtectionRowKey1 = GetChangedOrOriginalColorKey(patternProject.PatternCollection.PatternConfiguration.ProtectionRowColorKey, sourceYcColor, targetYcColor, exchangeColors, colorTable);
            if (patternProject.PatternCollection.PatternConfiguration.ProtectionRowColorKey.Key != newProtectionRowKey1.Key)
                patternProject.PatternCollection.PatternConfiguration.ProtectionRowColorKey = newProtectionRowKey1;
            var newProtectionRowKey2 = GetChangedOrOriginalColorKey(patternProject.PatternCollection.PatternConfiguration.ProtectionRowColor2Key, sourceYcColor, targetYcColor, exchangeColors, colorTable);
            if (patternProject.PatternCollection.PatternConfiguration.ProtectionRowColor2Key.Key != newProtectionRowKey2.Key)
                patternProject.PatternCollection.PatternConfiguration.ProtectionRowColor2Key = newProtectionRowKey2;
            foreach (var order in patternProject.PatternCollection.Orders)
            {
                foreach (var singlePattern in order.SinglePatterns)
                {
                    // GetNoneInheritProperties lists the properties that are set locally on this
                    // single pattern.
                    var currentProperties = singlePattern.Configuration.GetNoneInheritProperties();
                    if (currentProperties.Contains(ConfigurationProperties.ProtectionRowColorKey))
                    {
                        var newProtectionRowKeySi = GetChangedOrOriginalColorKey(singlePattern.Configuration.ProtectionRowColorKey, sourceYcColor, targetYcColor, exchangeColors, colorTable);
                        if (singlePattern.Configuration.ProtectionRowColorKey.Key != newProtectionRowKeySi.Key)
                            singlePattern.Configuration.ProtectionRowColorKey = newProtectionRowKeySi;
                    }
                    if (currentProperties.Contains(ConfigurationProperties.ProtectionRowColor2Key))
                    {
                        var newProtectionRowKeySi2 = GetChangedOrOriginalColorKey(singlePattern.Configuration.ProtectionRowColor2Key, sourceYcColor, targetYcColor, exchangeColors, colorTable);
                        if (singlePattern.Configuration.ProtectionRowColor2Key.Key != newProtectionRowKeySi2.Key)
                            singlePattern.Configuration.ProtectionRowColor2Key = newProtectionRowKeySi2;
                    }
                }
            }
            
            // Yci values are moved only when the source is a YC color, since
            // GetCurrentYarnCarrierNumberForYciTable returns 0 for any other type and the block
            // would do nothing.
            if (sourceYcColor.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                //wenn die YC-Farbe vollständig verdrängt werden soll (z.B. beim Löschen der YC-Farbe ), auch die Zuordnung in den ES-Tables (Rail-YCs) löschen
                foreach (var ycItem in patternProject.TableYci)
                {
                    foreach (var lOrder in patternProject.PatternCollection.Orders)
                    {
                        //YC-Nummern beim Wechseln der YC-Farbe umlagern (z.B. Die vorher YC-Farbe am YC-Nr 2 liegt, soll nach dem Wechseln am YC-Nr-5 liegen
                        var lAktuelleYCNr = GetCurrentYarnCarrierNumberForYciTable(lOrder.TableYc, sourceYcColor);
                        var lNeueYCNr = GetCurrentYarnCarrierNumberForYciTable(lOrder.TableYc, targetYcColor);
                        if (lAktuelleYCNr != 0 && lNeueYCNr != 0)
                        {
                            foreach (var singlePattern in lOrder.OrderedSinglePatterns)
                            {
                                // Each yci node belongs to one single pattern; single patterns
                                // without a node are skipped.
                                var yciItem =
                                    ycItem.Nodes.FirstOrDefault(a =>
                                        a.SinglePatternKey.Key == singlePattern.Key.Key);
                                if (yciItem != null)
                                {
                                    if (yciItem.ExistsValue(lAktuelleYCNr))
                                    {
                                        // Target number still free: the source values are moved
                                        // there and the source number is removed.
                                        if (!yciItem.ExistsValue(lNeueYCNr))
                                        {
                                            var lCopyItem = yciItem.CreateValue(lNeueYCNr);
                                            yciItem[lAktuelleYCNr].CopyTo(lCopyItem);
                                            yciItem.RemoveValue(lAktuelleYCNr);
                                        }
                                        else if (!exchangeColors)
                                        {
                                            yciItem[lAktuelleYCNr].CopyTo(yciItem[lNeueYCNr]);
                                            yciItem.RemoveValue(lAktuelleYCNr);
                                        }
                                        else if (exchangeColors)
                                        {
                                            // Exchange with both numbers occupied: number 63 holds
                                            // the target's values while the two are swapped, then
                                            // it is removed. If 63 is already in use, no swap
                                            // takes place.
                                            if (!yciItem.ExistsValue(63))
                                            {
                                                var lCopyItemTemp = yciItem.CreateValue(63);
                                                yciItem[lNeueYCNr].CopyTo(lCopyItemTemp);
                                                yciItem[lAktuelleYCNr].CopyTo(yciItem[lNeueYCNr]);
                                                lCopyItemTemp.CopyTo(yciItem[lAktuelleYCNr]);
                                                yciItem.RemoveValue(63);
                                            }
                                        }
                                    }
                                    else if (exchangeColors && yciItem.ExistsValue(lNeueYCNr))
                                    {
                                        var lCopyItem = yciItem.CreateValue(lAktuelleYCNr);
                                        yciItem[lNeueYCNr].CopyTo(lCopyItem);
                                        yciItem.RemoveValue(lNeueYCNr);
                                    }
                                }
                            }

                            // The main node of the yci item follows the same four cases as the
                            // per-pattern nodes above.
                            if (ycItem.MainNode.ExistsValue(lAktuelleYCNr))
                            {
                                if (!ycItem.MainNode.ExistsValue(lNeueYCNr))
                                {
                                    var lCopyItem = ycItem.MainNode.CreateValue(lNeueYCNr);
                                    ycItem.MainNode[lAktuelleYCNr].CopyTo(lCopyItem);
                                    ycItem.MainNode.RemoveValue(lAktuelleYCNr);
                                }
                                else if (!exchangeColors)
                                {
                                    ycItem.MainNode[lAktuelleYCNr].CopyTo(ycItem.MainNode[lNeueYCNr]);
                                    ycItem.MainNode.RemoveValue(lAktuelleYCNr);
                                }
                                else if (exchangeColors)
                                {
                                    if (!ycItem.MainNode.ExistsValue(63))
                                    {
                                        var lCopyItemTemp = ycItem.MainNode.CreateValue(63);
                                        ycItem.MainNode[lNeueYCNr].CopyTo(lCopyItemTemp);
                                        ycItem.MainNode[lAktuelleYCNr].CopyTo(ycItem.MainNode[lNeueYCNr]);
                                        lCopyItemTemp.CopyTo(ycItem.MainNode[lAktuelleYCNr]);
                                        ycItem.MainNode.RemoveValue(63);
                                    }
                                }
                            }
                            else if (exchangeColors && ycItem.MainNode.ExistsValue(lNeueYCNr))
                            {
                                var lCopyItem = ycItem.MainNode.CreateValue(lAktuelleYCNr);
                                ycItem.MainNode[lNeueYCNr].CopyTo(lCopyItem);
                                ycItem.MainNode.RemoveValue(lNeueYCNr);
                            }
                        }
                    }
                }
            }

            // Design and finishing states of every single pattern are recolored here, after the
            // shared tables above.
            foreach (var order in patternProject.PatternCollection.Orders)
            {
                foreach (var singlePattern in order.SinglePatterns)
                {
                    ChangeYcColorInState(singlePattern.DesignState, colorTable, sourceYcColor, targetYcColor,
                        exchangeColors);

                    ChangeYcColorInState(singlePattern.DesignState.FinishingState, colorTable, sourceYcColor,
                        targetYcColor, exchangeColors);
                }

                // Rail data are moved only when both keys have a row in this order's YC table.
                if (order.TableYc.ContainsKey(sourceYcColor) && order.TableYc.ContainsKey(targetYcColor))
                {
                    var oldItem = order.TableYc[sourceYcColor];
                    var newItem = order.TableYc[targetYcColor];
                    var technicTable = order.TableTechnicColor; //shorthand

                    var origSourceExtendedColorsWithKeys = new Dictionary<Key16, Key16>();
                    foreach (var technicColorItem in technicTable.Where(item => item.AssignedYarnCarrierKey.Key == sourceYcColor.Key || item.AssignedYarnCarrierKey.Key == targetYcColor.Key))
                    {
                        origSourceExtendedColorsWithKeys.Add(technicColorItem.Key, technicColorItem.AssignedYarnCarrierKey);
                    }

                    // A plain replace moves the source slot onto the target; an exchange swaps the
                    // two. moveTechnicalColorToNewYc decides whether the technic colors assigned
                    // to the slot go along (complete slot object) or only the carrier data move.
                    if (!exchangeColors)
                    {
                        if (moveTechnicalColorToNewYc)
                        {
                            RailControlSetCompleteYcSlotObject(oldItem, newItem, order, SlotEditType.Move);
                        }
                        else
                        {
                            RailControlSetYarnCarrier(oldItem, newItem, order, SlotEditType.Move);
                        }
                        // After the move, the target row names its own key as assigned yarn color;
                        // in an exchange, both rows do.
                        newItem.AssignedYarnColor = newItem.Key;
                    }
                    else
                    {
                        if (moveTechnicalColorToNewYc)
                        {
                            RailControlSetCompleteYcSlotObject(oldItem, newItem, order, SlotEditType.Swap);
                        }
                        else
                        {
                            RailControlSetYarnCarrier(oldItem, newItem, order, SlotEditType.Swap);
                        }
                        newItem.AssignedYarnColor = newItem.Key;
                        oldItem.AssignedYarnColor = oldItem.Key;
                    }
                }

                // The order's plating and multi-system YC tables reference YC keys per color index
                // and are remapped like the color tables.
                foreach (var item in order.TablePlatingYarnCarrier)
                {
                    for (int i = 0; i < item.NumberOfColors; i++)
                    {
                        var currentYcKey = item.GetYcColorKey(i);
                        var newYcKey = GetChangedOrOriginalColorKey(currentYcKey, sourceYcColor, targetYcColor,
                            exchangeColors, colorTable);
                        if (currentYcKey.Key != newYcKey.Key)
                            item.SetYcColorKey(i, newYcKey);
                    }
                }

                foreach (var item in order.TableMultiSystemYarnCarrier)
                {
                    for (int i = 0; i < item.NumberOfColors; i++)
                    {
                        var currentYcKey = item.GetYcOrPlatingColorKey(i);
                        var newYcKey = GetChangedOrOriginalColorKey(currentYcKey, sourceYcColor, targetYcColor,
                            exchangeColors, colorTable);
                        if (currentYcKey.Key != newYcKey.Key)
                            item.SetYcOrPlatingColorKey(i, newYcKey);

                    }
                }
            }

            // Single patterns with a registered expanded state are rebuilt at once, so the
            // expanded view reflects the new colors.
            var updateExpandedStateService = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>();
            foreach (var order in patternProject.PatternCollection.Orders)
            {
                foreach (var singlePattern in order.SinglePatterns)
                {
                    if (updateExpandedStateService.IsRegisteredExpandedState(singlePattern))
                    {
                        updateExpandedStateService.UpdateNow(singlePattern);
                    }
                }
            }
            // In an exchange both colors stay in use, so the usage map is left alone. A replace
            // frees the source and marks the target as used.
            if (!exchangeColors)
            {
                usedInformation[sourceYcColor] = false;
                usedInformation[targetYcColor] = true;
            }
        }

        /// <summary>
        /// Rewrites color keys in the front and rear ColorIndex arrays of every row, and with
        /// changeYcColor also the YC definition arrays. firstNeedlePos and lastNeedlePos bound the
        /// needle range; a negative value in either one selects the whole row. With ignoreCaRows,
        /// rows that have a CA control key are left out. The state's used information is refreshed
        /// at the end, even when nothing changed. A null state is ignored.
        /// </summary>
        private void ChangeYcColorInState(IStateDataBase state, ITableRefColor colorTable, Key16 sourceYcColor,
            Key16 targetYcColor, bool exchangeColors, bool ignoreCaRows = false, int firstNeedlePos = -1,
            int lastNeedlePos = -1, bool changeYcColor = false
        )
        {
            if (state == null)
                return;

            // ChangeColorInArray compares only the low byte of each key, the main number, so the
            // keys are cut to a byte here.
            var sourceYcColorByte = (byte)sourceYcColor.GetColorKeyMainNumber();
            var targetYcColorByte = (byte)targetYcColor.GetColorKeyMainNumber();

            if (firstNeedlePos < 0 || lastNeedlePos < 0)
            {
                // lastNeedlePos becomes -1, which ChangeColorInArray turns into the last index of
                // each array.
                firstNeedlePos = 0;
                lastNeedlePos = firstNeedlePos - 1;
            }

            foreach (var stateRow in state.Rows)
            {
                //no color change for CA-rows:
                if (ignoreCaRows)
                {
                    // A row counts as a CA row when its CA control data has a non-null key.
                    var lCARowKey = stateRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key;
                    if (lCARowKey != null)
                        continue;
                }

                // Writable copies are taken. They reach the row only through Set below, and only
                // when the front or the rear array changed.
                var currentFrontColorKeys = stateRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var currentRearColorKeys = stateRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                var wasChangedInFront =
                    ChangeColorInArray(currentFrontColorKeys, firstNeedlePos, lastNeedlePos, colorTable, sourceYcColorByte, targetYcColorByte, sourceYcColor, targetYcColor, exchangeColors);
                var wasChangedInRear = ChangeColorInArray(currentRearColorKeys, firstNeedlePos, lastNeedlePos, colorTable, sourceYcColorByte, targetYcColorByte, sourceYcColor, targetYcColor, exchangeColors);

                // Both arrays are written back together, even when only one of them changed.
                if (wasChangedInFront | wasChangedInRear)
                {
                    stateRow.Set(NeedleDataKind.ColorIndexFront, currentFrontColorKeys);
                    stateRow.Set(NeedleDataKind.ColorIndexRear, currentRearColorKeys);
                }

                //used when Recolor-State is YC-File, Yci-File etc: Changes YC-color in YCDEF-NDLs:
                if (changeYcColor)
                {
                    // Same needle range and the same mapping as for the color index arrays.
                    var currentYcDefinitionFrontColors = stateRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                    var currentYcDefinitionRearColors = stateRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                    var wasChangedInFrontYcDef = ChangeColorInArray(currentYcDefinitionFrontColors, firstNeedlePos,
                        lastNeedlePos,
                        colorTable, sourceYcColorByte, targetYcColorByte, sourceYcColor, targetYcColor, exchangeColors);
                    var wasChangedInRearYcDef = ChangeColorInArray(currentYcDefinitionRearColors, firstNeedlePos, lastNeedlePos, colorTable, sourceYcColorByte, targetYcColorByte, sourceYcColor, targetYcColor, exchangeColors);

                    if (wasChangedInFrontYcDef | wasChangedInRearYcDef)
                    {
                        stateRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, currentYcDefinitionFrontColors);
                        stateRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, currentYcDefinitionRearColors);
                    }
                }
            }

            state.UpdateUsedInformation();
        }

        /// <summary>
        /// Maps every key in the needle range. A key whose low byte equals the source main number
        /// gets the target main number; in an exchange, target keys get the source main number. The
        /// sub-number is kept; exact matches receive the full target or source key. Shades built
        /// this way are added to the color table afterwards if missing. Returns whether any needle
        /// changed. Example: source 5, target 9: a key with main 5 and sub-number 2 becomes main 9
        /// with sub-number 2.
        /// </summary>
        private bool ChangeColorInArray(INeedleDataBaseRw<Key16> needleArrayRw, int firstNeedlePos, int lastNeedlePos,
            ITableRefColor colorTable, byte sourceYcMainColorByte, byte targetYcMainColorByte,
            Key16 sourceYcColor, Key16 targetYcColor, bool exchangeColors)
        {
            bool wasChanged = false;
            // pilot is only used as the instance on which CreateColorKey is called.
            Key16 pilot = Key16.Empty;
            IList<Key16> lNewColorsCreated = new List<Key16>(); //needed to create missing colorTableItems at end
            // A negative end means the whole array, from firstNeedlePos to its last index.
            if (lastNeedlePos < 0)
                lastNeedlePos = needleArrayRw.Length - 1;

            for (int i = firstNeedlePos; i <= lastNeedlePos; i++)
            {
                //if current color is Landmusterfarbe etc.
                if ((byte)needleArrayRw[i].Key == sourceYcMainColorByte)
                {
                    if (needleArrayRw[i].Key != sourceYcColor.Key)
                    {
                        //column and subColumn of original color shall be
                        //written as is ( i.e. for B-Shade colors) only the first 8 Bits shall be modified (MainColor-Number)
                        needleArrayRw[i].GetColorKeyMainAndSubNumber(out var colNumber, out var subColNumber);
                        needleArrayRw[i] = pilot.CreateColorKey((ushort)targetYcMainColorByte, subColNumber);

                        if (!lNewColorsCreated.Contains(needleArrayRw[i]))
                            lNewColorsCreated.Add(needleArrayRw[i]);
                    }
                    else
                        needleArrayRw[i] = targetYcColor;

                    wasChanged = true;
                }

                //if exchange is true and if current color is a landmusterfarbe...
                else if (exchangeColors && (byte)needleArrayRw[i].Key == targetYcMainColorByte)
                {
                    if (needleArrayRw[i].Key != targetYcColor.Key)
                    {
                        //column and subColumn of original color shall be
                        //written as is ( i.e. for B-Shade colors) only the first 8 Bits shall be modified (MainColor-Number)
                        needleArrayRw[i].GetColorKeyMainAndSubNumber(out var colNumber, out var subColNumber);
                        needleArrayRw[i] = pilot.CreateColorKey((ushort)sourceYcMainColorByte, subColNumber);

                        if (!lNewColorsCreated.Contains(needleArrayRw[i]))
                            lNewColorsCreated.Add(needleArrayRw[i]);
                    }
                    else
                        needleArrayRw[i] = sourceYcColor;

                    wasChanged = true;
                }
            }

            // New shades are created after the loop, once per distinct key, and only when the
            // table lacks them.
            foreach (var key in lNewColorsCreated)
            {
                //Add new created colors, if they dont exist:
                if (!colorTable.ContainsKey(key))
                {
                    CreateNewColor(colorTable, key);
                }
            }

            return wasChanged;
        }

        /// <summary>
        /// Adds a table entry for a shade of an existing main color. Its RGB value is derived from
        /// the main color's RGB and the sub-number through DataColor.GetRgbColorForSubColor. The
        /// main color entry must already be in the table, since colorTable[main] is read.
        /// </summary>
        private void CreateNewColor(ITableRefColor colorTable, Key16 newColorKey)
        {
            newColorKey.GetColorKeyMainAndSubNumber(out var colorNumberNew, out var subColNumberNew);
            var currentMainColor = colorTable[(Key16)colorNumberNew];
            var newItem = colorTable.CreateItem();
            newItem.Key = newColorKey;
            newItem.ItemColor = DataColor.GetRgbColorForSubColor(currentMainColor.ItemColor, subColNumberNew);
            colorTable.Add(newItem);
        }

        /// <summary>
        /// Same mapping as ChangeColorInArray, for a single key. Empty stays empty. The source main
        /// number becomes the target and, in an exchange, the target becomes the source, keeping
        /// the sub-number. A shade created this way is added to the color table at once. Keys of
        /// any other main number are returned unchanged.
        /// </summary>
        private Key16 GetChangedOrOriginalColorKey(Key16 originalColor, Key16 sourceYcColor, Key16 targetYcColor,
            bool exchangeColors, ITableRefColor colorTable)
        {
            if (originalColor.Key == Key16.Empty.Key)
                return Key16.Empty;

            var newColorKey = originalColor;

            // Stays 0 for exact matches and unrelated keys, so the table check below only runs for
            // shades.
            ushort subColNumberNew = 0;

            //if landmusterfarbe erste Farbe
            if ((byte)originalColor.Key == (byte)sourceYcColor.Key
            ) //0: Technikfarben haben 16. Bit auf 1 gesetzt; alle anderen Systemfarben: 16. Bit = 0
            {
                if (originalColor.Key != sourceYcColor.Key)
                {
                    originalColor.GetColorKeyMainAndSubNumber(out var colNumber, out subColNumberNew);
                    newColorKey = newColorKey.CreateColorKey((ushort)(byte)targetYcColor.Key, subColNumberNew);
                }
                else
                    newColorKey = targetYcColor;
            }
            //if exchange and landmusterfarbe zweite Farbe
            else if (exchangeColors && (byte)originalColor.Key == (byte)targetYcColor.Key)
            {
                if (originalColor.Key != targetYcColor.Key)
                {
                    originalColor.GetColorKeyMainAndSubNumber(out var colNumber, out subColNumberNew);
                    newColorKey = newColorKey.CreateColorKey((ushort)(byte)sourceYcColor.Key, subColNumberNew);
                }
                else
                    newColorKey = sourceYcColor;
            }

            if (subColNumberNew > 0)
            {
                //Die Subspalte wurde geändert --> Prüfen, ob Farbe noch in Farbtabelle vorhanden ist, sonst am Ende hinzufügen
                if (!colorTable.ContainsKey(newColorKey))
                {
                    CreateNewColor(colorTable, newColorKey);
                }
            }

            return newColorKey;
        }

        /// <summary>
        /// This method returns the current number of the yarn carrier (1..48) for
        /// the given yc color and the given yc-table.
        /// If the yarn color is no yarn carrier or this yarn carrier is not defined
        /// in the specified yc-table then 0 is returned.
        /// </summary>
        /// <param name="ycTable">
        /// The yc-table in which the YC-nr for the given yarn color will be searched.
        /// </param>
        /// <param name="targetYcColor">
        /// The target yarn color for which the yarn carrier should be returned.
        /// </param>
        /// <returns>
        /// 0, if yarn carrier is not defined in the given yc-table.
        /// (0,48]: current yarn carrier number in the given yc-table.
        /// </returns>
        private byte GetCurrentYarnCarrierNumberForYciTable(ITableRefYc ycTable, Key16 targetYcColor)
        {
            if (targetYcColor.GetTableColorType() != TableColorTypes.YarnCarrierColor
                || !ycTable.ContainsKey(targetYcColor))
                return 0;

            // Counts the used items on the same track that come before the target in table order;
            // that count is the target's position on its track.
            byte currentBaseYCNumber = 0;
            foreach (var ycItem in ycTable)
            {
                if (ycItem.Key.Key == targetYcColor.Key)
                    break;
                if (ycItem.Track == ycTable[targetYcColor].Track && ycItem.IsUsed)
                    currentBaseYCNumber++;
            }

            // Four numbers per track. Example: track 3 with two used items before the target gives
            // (3 - 1) * 4 + 2 + 1 = 11.
            return (byte)(((ycTable[targetYcColor].Track - 1) * 4) + currentBaseYCNumber + 1);
        }

        /// <summary>
        /// Returns, per YC and magazin color of the color table, whether it is used in the project
        /// or by a shape color. While any order has a recolor state, a warning is shown and null is
        /// returned. The project is made independent first, so this query also changes the project
        /// before any usage is read.
        /// </summary>
        public IDictionary<Key16, bool> GetUsedYcColorsFromWholePatternProject(IPatternProjectData patternProject)
        {
            IDictionary<Key16, bool> usedYcColorsDict;
            if (patternProject.PatternCollection != null)
            {
                foreach (var order in patternProject.PatternCollection.Orders)
                {
                    if (order.RecolorSlimState != null)
                    {
                        ResourceString rsTitle = TranslationManager.Translation["ChangeYcColorsNotPossibleWhileFctYcTsActivTitle"];
                        string dialogTitle = rsTitle.ToString();
                        ResourceString rsContent = TranslationManager.Translation["ChangeYcColorsNotPossibleWhileFctYcIsActivContent"];
                        PhxMessageBox.Show(rsContent.ToString(), dialogTitle, MessageBoxButton.OK,
                           MessageBoxImage.Warning);
                        return null;
                    }

                }
            }

            //prevent a source color that is not used any more in all patterns is being used once more, after making the files independent and check the usage
            var dependency = DependencyInjectionFactory.GetInstance<IIndependency>();
            dependency.MakeIndependent(patternProject);
            usedYcColorsDict = new Dictionary<Key16, bool>();
            foreach (var colorItem in patternProject.TableColor)
            {
                // Only YC and magazin entries are listed; technic and other colors are not part of
                // the result.
                if (colorItem.ColorType == TableColorTypes.YarnCarrierColor ||
                    colorItem.ColorType == TableColorTypes.MagazinColor)
                {
                    var colKey = (Key16)colorItem.Key.GetColorKeyMainNumber();
                    // Use is recorded under the main-number key, so a used shade marks its main
                    // number as used.
                    if (!usedYcColorsDict.ContainsKey(colKey))
                        usedYcColorsDict.Add(colorItem.Key, false);
                    if (patternProject.UsedInformation.IsTableKeyUsed(TableKind.Color, colorItem.Key))
                        usedYcColorsDict[colKey] = true;
                }
            }

            // Without shapes the result comes from the color table usage alone.
            if (patternProject.ShapeCollection == null)
                return usedYcColorsDict;

            // Shape fill, border and range colors also count as use; their shades are folded to
            // the main number. Setting through the indexer adds the key if it is not yet present.
            foreach (var singleShape in patternProject.ShapeCollection.GetSingleShapesOfAllGroups())
            {
                if (IsYcOrMagazinColor(singleShape.FillColorKey))
                    usedYcColorsDict[(Key16)singleShape.FillColorKey.GetColorKeyMainNumber()] = true;
                foreach (var shapeElement in singleShape.AllShapeElements)
                {
                    if (IsYcOrMagazinColor(shapeElement.FillOptionsRef.FillColorKey))
                        usedYcColorsDict[(Key16)shapeElement.FillOptionsRef.FillColorKey.GetColorKeyMainNumber()] = true;
                    if (IsYcOrMagazinColor(shapeElement.FillOptionsRef.BorderColorKey))
                        usedYcColorsDict[(Key16)shapeElement.FillOptionsRef.BorderColorKey.GetColorKeyMainNumber()] = true;
                }

                foreach (var rangeAttributeItem in singleShape.RangeAttributeItems)
                {
                    if (IsYcOrMagazinColor(rangeAttributeItem.ColorKey))
                        usedYcColorsDict[(Key16)rangeAttributeItem.ColorKey.GetColorKeyMainNumber()] = true;
                }
            }

            return usedYcColorsDict;
        }

        private bool IsYcOrMagazinColor(Key16 colorKey)
        {
            var colorType = colorKey.GetTableColorType();
            if (colorType != TableColorTypes.YarnCarrierColor && colorType != TableColorTypes.MagazinColor)
                return false;
            return true;
        }

        /// <summary>
        /// Checks that no two used, tracked carriers share the same SEN2 slot, and, when senCount
        /// is above 2 or 3, the same SEN3 or SEN4 slot. A carrier with no slot for a level is
        /// recorded under its own key instead, so it only clashes with a carrier whose slot key
        /// equals that key. Returns true at once when senCount is below 2.
        /// </summary>
        public bool IsSen2ToSen4DataConsistent(ITableRefYc yctable, int senCount)
        {
            //only the sen2 data needs to be checked
            var sen2Nodes = new List<Key16>();
            var sen3Nodes = new List<Key16>();
            var sen4Nodes = new List<Key16>();

            if (senCount < 2)
                return true;

            // Only items in use with a track greater than 0 take part.
            var usedItems = yctable.Where(a => a.IsUsed && a.Track > 0);
            foreach (ITableItemRefYc ycItem in usedItems)
            {
                // Each key is the slot key built from rail and base position, or Empty when that
                // level has no slot.
                var item2ColorKey = GetYcKeyForSen(2, ycItem);
                var item3ColorKey = GetYcKeyForSen(3, ycItem);
                var item4ColorKey = GetYcKeyForSen(4, ycItem);

                // Example: two carriers both on rail 2, base position L for SEN2 both give key 70,
                // and the second one returns false.
                if (item2ColorKey.Key == Key16.Empty.Key)
                {
                    if (sen2Nodes.Contains(ycItem.Key))
                        return false;
                    else
                        sen2Nodes.Add(ycItem.Key);
                }
                else
                {
                    //bei verwendeten YC-Farben können zwei verschiedene Slots für ein SEN vergeben sein
                    if (sen2Nodes.Contains(item2ColorKey))
                        return false;
                    else
                        sen2Nodes.Add(item2ColorKey);
                }


                if (senCount > 2)
                {
                    if (item3ColorKey.Key == Key16.Empty.Key)
                    {
                        if (sen3Nodes.Contains(ycItem.Key))
                            return false;
                        else
                            sen3Nodes.Add(ycItem.Key);
                    }
                    else //bei verwendeten YC-Farben können zwei verschiedene Slots für ein SEN vergeben sein
                    {
                        if (sen3Nodes.Contains(item3ColorKey))
                            return false;
                        else
                            sen3Nodes.Add(item3ColorKey);
                    }
                }

                if (senCount > 3)
                {
                    if (item4ColorKey.Key == Key16.Empty.Key)
                    {
                        if (sen4Nodes.Contains(ycItem.Key))
                            return false;
                        else
                            sen4Nodes.Add(ycItem.Key);
                    }
                    else
                    {
                        if (sen4Nodes.Contains(item4ColorKey))
                            return false;
                        else
                            sen4Nodes.Add(item4ColorKey);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Clears SEN2–SEN4 rail and base position on every used item with a track; unused or
        /// trackless items keep theirs.
        /// </summary>
        public void ResetSen2ToSen4Data(ITableRefYc yctable)
        {
            //ResetSenData:
            var usedItems = yctable.Where(a => a.IsUsed && a.Track > 0);
            foreach (ITableItemRefYc ycItem in usedItems)
            {
                InitYcItemSen2To4Data(ycItem); //also set Sens to default
            }
        }

        /// <summary>
        /// An undefined base position or rail 0 means no slot for that level and gives Key16.Empty;
        /// a senNumber other than 2–4 also gives Empty.
        /// </summary>
        private Key16 GetYcKeyForSen(int senNumber, ITableItemRefYc item)
        {
            if (senNumber == 2 && item.BasePositionSEN2 != BasePosition.Undefined && item.RailInSEN2 > 0)
                return GetYcKeyForRailAndBasePos(item.BasePositionSEN2, item.RailInSEN2);
            if (senNumber == 3 && item.BasePositionSEN3 != BasePosition.Undefined && item.RailInSEN3 > 0)
                return GetYcKeyForRailAndBasePos(item.BasePositionSEN3, item.RailInSEN3);
            if (senNumber == 4 && item.BasePositionSEN4 != BasePosition.Undefined && item.RailInSEN4 > 0)
                return GetYcKeyForRailAndBasePos(item.BasePositionSEN4, item.RailInSEN4);
            return Key16.Empty;
        }

        /// <summary>
        /// Builds a slot key as 61 + rail * 4 plus 0, 1, 2 or 3 for LL, L, R or RR. The other cases
        /// add their offset and then return through the LL case. Example: rail 3, base position R
        /// gives 61 + 12 + 2 = 75. Any other base position gives Key16.Empty.
        /// </summary>
        private Key16 GetYcKeyForRailAndBasePos(BasePosition basePos, byte rail)
        {
            ushort keyValue = (ushort)(61 + (rail * 4));
            switch (basePos)
            {
                case BasePosition.LL:
                    return (Key16)keyValue;
                case BasePosition.L:
                    keyValue++;
                    goto case BasePosition.LL;
                case BasePosition.R:
                    keyValue += 2;
                    goto case BasePosition.LL;
                case BasePosition.RR:
                    keyValue += 3;
                    goto case BasePosition.LL;
                default:
                    return Key16.Empty;
            }
        }

        #endregion

        public bool CanSetYcDefinitionColorToYarnAreas(Key16 ycDefinitionColor, IList<uint> yarnAreasToSet, [NotNull] IRecolorSlimStateData recolorSlimState)
        {
            return false;

        }
        /// <summary>
        /// Until this is called, or after Cleanup, the forwarding paths fall back to per-pattern
        /// knit-in/knit-out recalculation.
        /// </summary>
        public void Init(IAllRegionsRecolor business)
        {
            allRegionsRecolor = business;
        }
        /// <summary>
        /// Reduces the yarn areas to their display ids and delegates to the id-based overload.
        /// </summary>
        public bool CanSetYcDefinitionColorToYarnAreas(ITableItemRefColor ycDefinitionColor, IReadOnlyList<IYarnAreaData> yarnAreasToSet, IRecolorSlimStateData recolorSlimState)
        {
            var lAreaIds = new List<uint>();
            foreach (var t in yarnAreasToSet)
            {
                lAreaIds.Add(t.YarnAreaIdForDisplay);
            }
            return CanSetYcDefinitionColorToYarnAreas(ycDefinitionColor.Key, lAreaIds, recolorSlimState);
        }

        #region YC-DragDrop in SlotLayout-Editor

        /// <summary>
        /// used in YC-View, YC-Slot Editor for drag/drop YC correctly.
        /// </summary>
        public bool CanCompleteYcSlotObjectMovedToPosition(ITableItemRefYc sourceItem, ITableItemRefYc targetItem, IOrderData order)
        {
            // Carrier data are checked before technic colors; the first check that fails decides.
            if (!CanYarncarrierOfYcSlotObjectMovedToPosition(sourceItem, targetItem, order))
            {
                return false;
            }
            if (!CanTechnicColorOfYcSlotObjectMovedToPosition(sourceItem, targetItem, order))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether technic colors of sourceYcItem may follow a move to targetYcItem. The
        /// same item (by reference) or a missing recolor state is refused. With technikColorKey 0,
        /// every technic color assigned to the source must accept the target base position;
        /// otherwise only the given one, which must exist. A last check refuses when
        /// IsFromSintralFunction is set both on a technic color assigned to the target and on one
        /// assigned to the source.
        /// </summary>
        public bool CanTechnicColorOfYcSlotObjectMovedToPosition(ITableItemRefYc sourceYcItem, ITableItemRefYc targetYcItem, IOrderData order, ushort technikColorKey = 0)
        {
            if (sourceYcItem == targetYcItem || order.RecolorSlimState == null)
                return false;

            //bestehende Fixierungen überprüfen:
            if (technikColorKey == 0)
            {
                // Technic colors are found in sourceYcItem.TableTechnicColor by their assigned
                // carrier key.
                foreach (var sourceTechnikColorItem in sourceYcItem.TableTechnicColor.Where(item => item.AssignedYarnCarrierKey.Key == sourceYcItem.Key.Key))
                {
                    if (!IsTrackFixationCompatibleForTechnicYarn(targetYcItem.BasePosition, sourceTechnikColorItem))
                        return false;
                }
            }
            else
            {
                // A single technic color is looked up by its full key; a key missing from the
                // table refuses the move.
                var sourceTechnikColorItem = sourceYcItem.TableTechnicColor.FirstOrDefault(item => item.Key.Key == technikColorKey);
                if (sourceTechnikColorItem != null)
                {
                    if (!IsTrackFixationCompatibleForTechnicYarn(targetYcItem.BasePosition, sourceTechnikColorItem))
                        return false;
                }
                else
                {
                    return false;
                }
            }
            //wenn Technikfarben zwischen ycItem und sintralYc getauscht werden soll, dann ist dies verboten, wenn sich die Technikfarbe bereits im QSLFile, Sinkerfile oder bei den SplitPoints etc befindet!
            //--> CA und auch GetUsedInformation zu speziell !
            var technikSyncItemExistingInSourceItem = false;
            var technikSyncItemExistingInTargetItem = false;

            if (technikColorKey == 0)
            {
                // Flag for a technic color assigned to the target carrier with
                // IsFromSintralFunction set; with a given technikColorKey it stays false, so the
                // last check only refuses for key 0.
                foreach (var sourceTechnikColorItem in sourceYcItem.TableTechnicColor.Where(item => item.AssignedYarnCarrierKey.Key == targetYcItem.Key.Key))
                {
                    if (sourceTechnikColorItem.IsFromSintralFunction)
                    {
                        technikSyncItemExistingInSourceItem = true;
                        break;
                    }
                }
            }

            if (technikColorKey == 0)
            {
                // Flag for a technic color assigned to the source carrier with
                // IsFromSintralFunction set.
                foreach (var sourceTechnikColorItem in sourceYcItem.TableTechnicColor.Where(item => item.AssignedYarnCarrierKey.Key == sourceYcItem.Key.Key))
                {
                    if (sourceTechnikColorItem.IsFromSintralFunction)
                    {
                        technikSyncItemExistingInTargetItem = true;
                        break;
                    }
                }
            }
            else
            {
                // Reached only with a non-zero key that the earlier lookup found, so the indexer
                // finds the entry.
                if (sourceYcItem.TableTechnicColor[(Key16)technikColorKey].AssignedYarnCarrierKey.Key == sourceYcItem.Key.Key
                    && sourceYcItem.TableTechnicColor[(Key16)technikColorKey].IsFromSintralFunction)
                {
                    technikSyncItemExistingInTargetItem = true;
                }
            }

            if (technikSyncItemExistingInTargetItem && technikSyncItemExistingInSourceItem)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// A carrier move is refused onto the same item, without a recolor state, when both
        /// carriers are used in the recolor state, or when the source's fixation forbids the target
        /// base position.
        /// </summary>
        public bool CanYarncarrierOfYcSlotObjectMovedToPosition(ITableItemRefYc sourceItem, ITableItemRefYc targetItem, IOrderData order)
        {
            if (sourceItem == targetItem || order.RecolorSlimState == null)
                return false;
            //as drag 'n drop is used only one new itemYc can occur as changed item
            //==> if a item is forbidden because of Track-pattern --> set it marked Forbidden or just take another one

            //only if yc is used in UDF (both), it can only be moved on a yc with the same slot property
            //according to track+side of the target Slot
            //if one is not used in UDR, the move can be done previous to check fixation because no data are affected

            if (order.RecolorSlimState.UsedInformation.IsTableKeyUsed(TableKind.Color, sourceItem.Key) &&
                order.RecolorSlimState.UsedInformation.IsTableKeyUsed(TableKind.Color, targetItem.Key))
                return false;

            // Reached only when at most one of the two carriers is used; the source's fixation is
            // then compared with the target slot.
            if (!IsTrackFixationCompatibleForYcData(sourceItem, targetItem.BasePosition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Technic colors are checked first, then the carrier; both must accept the magazin
        /// position.
        /// </summary>
        public bool CanCompleteYcSlotObjectMovedToMagazin(ITableItemRefYc sourceItem, BasePosition positionInMagazin, IOrderData order)
        {
            if (!CanTechnicColorOfYcSlotObjectMovedToMagazin(sourceItem, positionInMagazin, order))
            {
                return false;
            }
            if (!CanYarncarrierOfYcSlotObjectMovedToMagazin(sourceItem, positionInMagazin, order))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the first technic color assigned to the source is checked for fixation; a source
        /// without one passes. The move also needs a free magazin color in the recolor state.
        /// </summary>
        public bool CanTechnicColorOfYcSlotObjectMovedToMagazin(ITableItemRefYc sourceItem, BasePosition positionInMagazin, IOrderData order)
        {
            if (sourceItem == null || order.RecolorSlimState == null)
                return false;

            //bestehende Fixierungen / SE_TS etc überprüfen:
            var sourceTechnikColorItem = order.RecolorSlimState.TableTechnicColorRecolor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == sourceItem.Key.Key);
            if (!IsTrackFixationCompatibleForTechnicYarn(positionInMagazin, sourceTechnikColorItem))
            {
                return false;
            }

            //Check if there is at least one free MA-colors
            var magazinColors = new Key16();
            // Tries magazin numbers from 168 down to 129; the first one not used in the recolor
            // state ends the search. The found key only tells whether any was free.
            for (int i = 168; i >= 129; i--)
            {
                if (order.RecolorSlimState.UsedInformation.IsTableKeyUsed(TableKind.Color, (Key16)i) == false)
                {
                    magazinColors = (Key16)i;
                    break;
                }
            }
            if (magazinColors.Key == (ushort)Key16.Empty.Key) //nothing found
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Refused without a source or recolor state, when no magazin number 129–168 is free in the
        /// recolor state, or when the source's fixation forbids the magazin position.
        /// </summary>
        public bool CanYarncarrierOfYcSlotObjectMovedToMagazin(ITableItemRefYc sourceItem, BasePosition positionInMagazin, IOrderData order)
        {
            if (sourceItem == null || order.RecolorSlimState == null)
                return false;

            //Check if there is at least one free MA-colors
            var magazinColors = new Key16();
            for (int i = 168; i >= 129; i--)
            {
                if (order.RecolorSlimState.UsedInformation.IsTableKeyUsed(TableKind.Color, (Key16)i) == false)
                {
                    magazinColors = (Key16)i;
                    break;
                }
            }
            if (magazinColors.Key == (ushort)Key16.Empty.Key) //nothing found
            {
                return false;
            }

            //Track-Fixierung der Farben prüfen
            if (!IsTrackFixationCompatibleForYcData(sourceItem, positionInMagazin))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Technic colors of the item to remove are checked first, then the carriers.
        /// </summary>
        public bool CanCompleteYcSlotObjectsBeCombined(ITableItemRefYc firstAndFurtherExistingYcOrMagazinItem, ITableItemRefYc secondToRemoveYcOrMagazinItem, IOrderData order)
        {
            if (!CanTechnicColorOfYcSlotObjectsBeCombined(firstAndFurtherExistingYcOrMagazinItem, secondToRemoveYcOrMagazinItem, order))
            {
                return false;
            }

            if (!CanYarncarrierOfYcSlotObjectsBeCombined(firstAndFurtherExistingYcOrMagazinItem, secondToRemoveYcOrMagazinItem, order))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// The item to remove hands its technic colors to the remaining item. So each of them (or
        /// only technikColorKey, which must exist) must accept the remaining item's base position.
        /// </summary>
        public bool CanTechnicColorOfYcSlotObjectsBeCombined(ITableItemRefYc firstAndFurtherExistingYcOrMagazinItem, ITableItemRefYc secondToRemoveYcOrMagazinItem, IOrderData order, ushort technikColorKey = 0)
        {
            if (technikColorKey == 0)
            {
                foreach (var sourceTechnikColorItem in secondToRemoveYcOrMagazinItem.TableTechnicColor.Where(item => item.AssignedYarnCarrierKey.Key == secondToRemoveYcOrMagazinItem.Key.Key))
                {
                    if (!IsTrackFixationCompatibleForTechnicYarn(firstAndFurtherExistingYcOrMagazinItem.BasePosition, sourceTechnikColorItem))
                        return false;
                }
            }
            else
            {
                var sourceTechnikColorItem = secondToRemoveYcOrMagazinItem.TableTechnicColor.FirstOrDefault(item => item.Key.Key == technikColorKey);
                if (sourceTechnikColorItem != null)
                {
                    if (!IsTrackFixationCompatibleForTechnicYarn(firstAndFurtherExistingYcOrMagazinItem.BasePosition, sourceTechnikColorItem))
                        return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Refuses when neither carrier has a technic color in the first item's technic table while
        /// both have assigned yarn colors that differ. Such carriers serve only plating or similar
        /// colors and cannot be merged without losing one of those colors. Otherwise the fixation
        /// of the item to remove must accept the remaining item's base position.
        /// </summary>
        public bool CanYarncarrierOfYcSlotObjectsBeCombined(ITableItemRefYc firstAndFurtherExistingYcOrMagazinItem, ITableItemRefYc secondToRemoveYcOrMagazinItem, IOrderData order)
        {
            //There should be no yarn carriers, that have not been used (no assigned technical colors, no Design State Colors)
            //These Items should only be used by Plating Colors etc.
            var firstItemTechnicTable = firstAndFurtherExistingYcOrMagazinItem.TableTechnicColor;
            var technicalColorDefinedInFirstItem =
                firstItemTechnicTable.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == firstAndFurtherExistingYcOrMagazinItem.Key.Key);
            var technicalColorDefinedInSecondItem =
                firstItemTechnicTable.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == secondToRemoveYcOrMagazinItem.Key.Key);
            //first item is also allowed to be used by plating etc
            if (technicalColorDefinedInFirstItem == null && technicalColorDefinedInSecondItem == null && firstAndFurtherExistingYcOrMagazinItem.AssignedYarnColor.Key != Key16.Empty.Key && secondToRemoveYcOrMagazinItem.AssignedYarnColor.Key != Key16.Empty.Key && firstAndFurtherExistingYcOrMagazinItem.AssignedYarnColor.Key != secondToRemoveYcOrMagazinItem.AssignedYarnColor.Key)
            {
                return false;
            }

            //Track-Fixierung der Farben prüfen
            if (!IsTrackFixationCompatibleForYcData(secondToRemoveYcOrMagazinItem, firstAndFurtherExistingYcOrMagazinItem.BasePosition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both directions are checked for technic colors, then for carrier data.
        /// </summary>
        public bool CanCompleteYcSlotObjectsBeSwapped(ITableItemRefYc firstYcOrMagazinItem, ITableItemRefYc secondYcOrMagazinItem, IOrderData order)
        {
            if (!CanTechnicColorOfYcSlotObjectsBeSwapped(firstYcOrMagazinItem, secondYcOrMagazinItem, order))
            {
                return false;
            }
            if (!CanYarncarrierOfYcSlotObjectsBeSwapped(firstYcOrMagazinItem, secondYcOrMagazinItem, order))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first technic color assigned to each carrier must accept the other carrier's base
        /// position; a carrier without a technic color passes.
        /// </summary>
        public bool CanTechnicColorOfYcSlotObjectsBeSwapped(ITableItemRefYc firstYcOrMagazinItem, ITableItemRefYc secondYcOrMagazinItem, IOrderData order)
        {
            if (firstYcOrMagazinItem == secondYcOrMagazinItem || order.RecolorSlimState == null)
                return false;
            //bestehende Fixierungen überprüfen:
            var technicItemTable = order.RecolorSlimState.TableTechnicColorRecolor;
            var technicColorItem1 =
                technicItemTable.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == firstYcOrMagazinItem.Key.Key);
            var technicColorItem2 =
                technicItemTable.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == secondYcOrMagazinItem.Key.Key);

            if (!IsTrackFixationCompatibleForTechnicYarn(secondYcOrMagazinItem.BasePosition, technicColorItem1))
            {
                return false;
            }
            if (!IsTrackFixationCompatibleForTechnicYarn(firstYcOrMagazinItem.BasePosition, technicColorItem2))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The fixation of each carrier must accept the other carrier's base position.
        /// </summary>
        public bool CanYarncarrierOfYcSlotObjectsBeSwapped(ITableItemRefYc firstYcOrMagazinItem, ITableItemRefYc secondYcOrMagazinItem, IOrderData order)
        {
            if (!IsTrackFixationCompatibleForYcData(firstYcOrMagazinItem, secondYcOrMagazinItem.BasePosition))
            {
                return false;
            }
            if (!IsTrackFixationCompatibleForYcData(secondYcOrMagazinItem, firstYcOrMagazinItem.BasePosition))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Recomputes fixation in the recolor state. Every carrier is first set NotFixed; unused
        /// carriers also release all their technic colors, used carriers only their unused ones.
        /// Then every YC that is the design color of a yarn area, or that sits in one of the first
        /// 8 plating or first 4 multi-system color slots, is set FixedTrackAndSide and flagged as
        /// used by a design color. Without yarn areas nothing changes.
        /// </summary>
        public void UpdateYcTableFixedType(IRecolorSlimStateData recolorSlimState)
        {
            if (recolorSlimState != null)
            {
                var yarnAreas = recolorSlimState.GetAllYarnAreaData();
                if (yarnAreas.Any())
                {
                    //first turn all ycs and technic's to not fixed
                    foreach (var ycItem in recolorSlimState.TableYcRecolor)
                    {
                        if (!ycItem.IsUsed)
                        {
                            ycItem.YcData.YcColorStateFixed = FixedType.NotFixed;
                            foreach (var technicItem in recolorSlimState.TableTechnicColorRecolor
                                .Where(item => item.AssignedYarnCarrierKey.Key == ycItem.Key.Key))
                            {
                                technicItem.TechnicColorStateFixed = FixedType.NotFixed;
                            }
                            continue;
                        }

                        ycItem.YcData.YcColorStateFixed = FixedType.NotFixed;
                        if (!ycItem.YcData.IsUsed)
                        {
                            ycItem.YcData.YcColorStateFixed = FixedType.NotFixed;
                        }
                        foreach (var technicItem in recolorSlimState.TableTechnicColorRecolor
                            .Where(item => item.AssignedYarnCarrierKey.Key == ycItem.Key.Key))
                        {
                            if (!technicItem.IsUsed)
                            {
                                    technicItem.TechnicColorStateFixed = FixedType.NotFixed;
                            }
                        }
                    }

                    // Magazin and technic design colors are left out, so only YC carriers become
                    // fixed.
                    var ycAndMagazinColorsUsed = new List<Key16>();
                    foreach (var yarnArea in recolorSlimState.GetAllYarnAreaData())
                    {
                        if (yarnArea.DesignColorKey.Key != Key16.Empty.Key)
                        {
                            var designColor = yarnArea.DesignColorKey;
                            if (designColor.GetTableColorType() == TableColorTypes.YarnCarrierColor) //only ycs are allowed to be fixed
                                ycAndMagazinColorsUsed.Add(designColor);
                        }
                    }

                    foreach (var ycAndMagazinColor in ycAndMagazinColorsUsed)
                    {
                        // The key is cut to its low byte, the main number, to address the carrier
                        // row.
                        recolorSlimState.TableYcRecolor[(Key16)(byte)ycAndMagazinColor.Key].YcData.YcColorStateFixed = FixedType.FixedTrackAndSide;
                        recolorSlimState.TableYcRecolor[(Key16)(byte)ycAndMagazinColor.Key].YcData.IsUsedByDesignColor = true;
                    }
                    foreach (var platingItem in recolorSlimState.TablePlatingYarnCarrierRecolor)
                    {
                        // Plating items are read through color indexes 0–7.
                        for (int colorIndex = 0; colorIndex < 8; colorIndex++)
                        {
                            var colorKey = platingItem.GetColorAndYpiKey(colorIndex).Item1;
                            if (colorKey.Key != Key16.Empty.Key
                                && colorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor) //only ycs are allowed to be fixed)
                            {
                                recolorSlimState.TableYcRecolor[(Key16)(byte)colorKey.Key].YcData.YcColorStateFixed = FixedType.FixedTrackAndSide;
                                recolorSlimState.TableYcRecolor[(Key16)(byte)colorKey.Key].YcData.IsUsedByDesignColor = true;
                            }
                        }
                    }
                    foreach (var msItem in recolorSlimState.TableMultiSystemYarnCarrierRecolor)
                    {
                        // Multi-system items are read through color indexes 0–3.
                        for (int colorIndex = 0; colorIndex < 4; colorIndex++)
                        {
                            var colorKey = msItem.GetColor(colorIndex);
                            if (colorKey.Key != Key16.Empty.Key
                                && colorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor) //only ycs are allowed to be fixed)
                            {
                                recolorSlimState.TableYcRecolor[(Key16)(byte)colorKey.Key].YcData.YcColorStateFixed = FixedType.FixedTrackAndSide;
                                recolorSlimState.TableYcRecolor[(Key16)(byte)colorKey.Key].YcData.IsUsedByDesignColor = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the carrier of a plating color inside its yarn areas, if any exist. Knit-in and
        /// knit-out are then updated through the recolor helper, or per single pattern when none is
        /// set.
        /// </summary>
        public void ChangeYcForPlatingColor(Key16 platingYcColor, Key16 oldYcOrMagazinColor, Key16 newYcOrMagazinColor, IRecolorSlimStateData recolorSlimState)
        {
            if (recolorSlimState.GetAllYarnAreaData().Any())
            {
                ChangeYcForContainerColor(platingYcColor, oldYcOrMagazinColor, newYcOrMagazinColor, recolorSlimState);

            }
            if (allRegionsRecolor != null)
            {
                allRegionsRecolor.UpdateKnitInAndOut();
            }
            else
            {
                var markKnit = DependencyInjectionFactory.GetInstance<IMarkKnitInAndKnitOut>();
                foreach (var singlePattern in recolorSlimState.Order.SinglePatterns)
                {
                    markKnit.RecalculateDuringRecolor(singlePattern);
                }
            }
        }

        /// <summary>
        /// Same as ChangeYcForPlatingColor, except that knit-in and knit-out are always
        /// recalculated per single pattern, even when a recolor helper is set.
        /// </summary>
        public void ChangeYcForMsColor(Key16 msYcColor, Key16 oldYcOrMagazinColor, Key16 newYcOrMagazinColor, IRecolorSlimStateData recolorSlimState)
        {
            if (recolorSlimState.GetAllYarnAreaData().Any())
            {
                ChangeYcForContainerColor(msYcColor, oldYcOrMagazinColor, newYcOrMagazinColor, recolorSlimState);

            }
            var markKnit = DependencyInjectionFactory.GetInstance<IMarkKnitInAndKnitOut>();
            foreach (var singlePattern in recolorSlimState.Order.SinglePatterns)
            {
                markKnit.RecalculateDuringRecolor(singlePattern);
            }
        }

        /// <summary>
        /// For each yarn area of the old carrier, rows are scanned from the area's first needle for
        /// the first non-empty front or rear definition key. If that key is the container color,
        /// the area gets the new carrier in place of the old one. If it is another key, the rest of
        /// this area is skipped and the next area is taken. A row with no definition key from that
        /// needle on goes on to the next row.
        /// </summary>
        private void ChangeYcForContainerColor(Key16 containerYcColor, Key16 oldYcOrMagazinColor, Key16 newYcOrMagazinColor, IRecolorSlimStateData recolorSlimState)
        {
            var recolorNeedleCount = recolorSlimState.NrOfNeedles;
            // ToList takes a snapshot, since the loop changes the carriers of the areas it
            // iterates.
            foreach (var yarnArea in recolorSlimState.GetYcYarnAreaData(oldYcOrMagazinColor).ToList())
            {
                //for each Yarnarea of newYc, which newYc is included: add newYc
                for (uint currentRow = yarnArea.FirstRowIndex; currentRow <= yarnArea.LastRowIndex; currentRow++)
                {
                    var rowData = recolorSlimState.GetRowByIndex((int)currentRow);
                    var currentFrontDefinitionColors = rowData.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
                    var currentRearDefinitionColors = rowData.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
                    bool? isOldKey = null;
                    // Front is checked before rear at each needle, so a front key wins when both
                    // are set.
                    for (var j = yarnArea.FirstNeedlePosInStartRow; j < recolorNeedleCount; j++)
                    {
                        if (currentFrontDefinitionColors[j].Key != Key16.Empty.Key)
                        {
                            if (currentFrontDefinitionColors[j].Key == containerYcColor.Key)
                            {
                                isOldKey = true;
                                break;
                            }

                            isOldKey = false;
                            break;
                        }

                        if (currentRearDefinitionColors[j].Key != Key16.Empty.Key)
                        {
                            if (currentRearDefinitionColors[j].Key == containerYcColor.Key)
                            {
                                isOldKey = true;
                                break;
                            }

                            isOldKey = false;
                            break;
                        }
                    }

                    if (isOldKey != null)
                    {
                        if ((bool)isOldKey == false)
                            break;
                        // After these three calls, the area lists the new carrier in place of the
                        // old one.
                        yarnArea.RemoveYcOrMagazinKey(oldYcOrMagazinColor);
                        yarnArea.RemoveYcOrMagazinKey(newYcOrMagazinColor);
                        yarnArea.AddYcOrMagazinKey(newYcOrMagazinColor);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a carrier's fixation allows a slot position. FixedTrackAndSide refuses
        /// every position. FixedLeft refuses right-side positions and Undefined; FixedRight refuses
        /// left-side positions and Undefined. Any other fixation allows every position.
        /// </summary>
        private static bool IsTrackFixationCompatibleForYcData([NotNull] ITableItemRefYc sourceFixation, BasePosition slotPosition)
        {
            if (sourceFixation.YcData.YcColorStateFixed == FixedType.FixedTrackAndSide)
            {
                return false;
            }
            if (sourceFixation.YcData.YcColorStateFixed == FixedType.FixedLeft)
            {
                if (slotPosition == BasePosition.R || slotPosition == BasePosition.RR
                                                   || slotPosition == BasePosition.RRR || slotPosition == BasePosition.RRRR
                                                   || slotPosition == BasePosition.Right || slotPosition == BasePosition.Undefined)
                {
                    return false;
                }
            }
            if (sourceFixation.YcData.YcColorStateFixed == FixedType.FixedRight)
            {
                if (slotPosition == BasePosition.L || slotPosition == BasePosition.LL
                                                   || slotPosition == BasePosition.LLL || slotPosition == BasePosition.LLLL
                                                   || slotPosition == BasePosition.Left || slotPosition == BasePosition.Undefined)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as IsTrackFixationCompatibleForYcData, read from the technic color's own
        /// fixation; a missing technic color allows every position.
        /// </summary>
        private static bool IsTrackFixationCompatibleForTechnicYarn(BasePosition slotPosition, [CanBeNull] ITableItemRefTechnicColor sourceTechnikColorItem)
        {
            if (sourceTechnikColorItem == null)
                return true;
            var sourceFixation = sourceTechnikColorItem.TechnicColorStateFixed;
            if (sourceFixation == FixedType.FixedTrackAndSide)
            {
                return false;
            }
            if (sourceFixation == FixedType.FixedLeft)
            {
                if (slotPosition == BasePosition.R || slotPosition == BasePosition.RR
                                                   || slotPosition == BasePosition.RRR || slotPosition == BasePosition.RRRR
                                                   || slotPosition == BasePosition.Right || slotPosition == BasePosition.Undefined)
                {
                    return false;
                }
            }
            if (sourceFixation == FixedType.FixedRight)
            {
                if (slotPosition == BasePosition.L || slotPosition == BasePosition.LL
                                                   || slotPosition == BasePosition.LLL || slotPosition == BasePosition.LLLL
                                                   || slotPosition == BasePosition.Left || slotPosition == BasePosition.Undefined)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Drops the recolor helper; the forwarding paths fall back to local recalculation
        /// afterwards.
        /// </summary>
        public void Cleanup()
        {
            allRegionsRecolor = null;
        }
        public bool CanEditYcPlatingOrMsColor()
        {
            return false;
        }


        /// <summary>
        /// Passes the property change on only when a recolor helper is set; otherwise nothing
        /// happens.
        /// </summary>
        public void UpdateYcItemProperty(ITableItemRefYc changedItem, TableItemRefYcProperties changedProperty)
        {
            allRegionsRecolor?.UpdateYcItemProperty(changedItem, changedProperty);
        }

        /// <summary>
        /// Returns the other yarn areas that share a carrier with the given ones, also through
        /// technic, plating and multi-system clusters; the given areas themselves are removed.
        /// Missing inputs or a missing recolor state give an empty list.
        /// </summary>
        public IList<uint> GetYarnAreasForSameYc(IList<uint> yarnAreas, ISinglePatternData singlePattern)
        { 
            if (singlePattern == null || yarnAreas == null || !yarnAreas.Any() || singlePattern.Order.RecolorSlimState == null)
            {
                return new List<uint>();
            }

            var ycsAndMagazinsOfSelectedYarnAreaData = GetYcOrMagazinKeysBasedOnYarnAreas(yarnAreas, singlePattern);
            // The private overload returns a new list, so removing the given ids from it leaves
            // the caller's list untouched.
            var allYarnAreaIdsToCheck = GetYarnAreasForYc(ycsAndMagazinsOfSelectedYarnAreaData, singlePattern.Order);
            foreach (var yarnArea in yarnAreas)
            {
                if (allYarnAreaIdsToCheck.Contains(yarnArea))
                    allYarnAreaIdsToCheck.Remove(yarnArea);
            }
            return allYarnAreaIdsToCheck;
        }

        /// <summary>
        /// Collects the YC and magazin keys behind the given yarn areas. The recolor state's
        /// default yarn area value is dropped first. Each area's keys are resolved through
        /// GetYcOrMagazinKeysForYcDefinitionColors, so technic, plating and multi-system keys
        /// become their carriers. The result has no duplicates.
        /// </summary>
        public IList<Key16> GetYcOrMagazinKeysBasedOnYarnAreas(IList<uint> yarnAreas, ISinglePatternData singlePattern)
        {
            IList<Key16> ycsAndMagazins = new List<Key16>();
            if (singlePattern == null || yarnAreas == null || !yarnAreas.Any() ||
                singlePattern.Order.RecolorSlimState == null)
            {
                return ycsAndMagazins;
            }
            var recolorSlimState = singlePattern.Order.RecolorSlimState;
            // Works on a copy, so the caller's list keeps the default value.
            var yarnAreasWithoutYarnAreaLevel = new List<uint>(yarnAreas);
            foreach (var yarnArea in yarnAreasWithoutYarnAreaLevel.ToArray())
            {
                if (recolorSlimState != null &&
                    recolorSlimState.DefaultNeedleData.DefaultYarnAreaValue == yarnArea)
                {
                    yarnAreasWithoutYarnAreaLevel.Remove(yarnArea);
                }
            }

            foreach (var yarnAreaId in yarnAreasWithoutYarnAreaLevel)
            {
                var selectedYarnAreaData =
                    singlePattern.Order.RecolorSlimState.GetYarnAreaData(yarnAreaId);
                if (selectedYarnAreaData != null)
                {
                    foreach (var ycOrMagazinKey in selectedYarnAreaData.YcOrMagazinKeys)
                    {
                        foreach (var ycsOrMagazinKey in GetYcOrMagazinKeysForYcDefinitionColors(ycOrMagazinKey,
                            recolorSlimState.TableYcRecolor,
                            recolorSlimState.TablePlatingYarnCarrierRecolor,
                            recolorSlimState.TableMultiSystemYarnCarrierRecolor))
                        {
                            if (!ycsAndMagazins.Contains(ycsOrMagazinKey))
                            {
                                ycsAndMagazins.Add(ycsOrMagazinKey);
                            }
                        }
                    }
                }
            }

            return ycsAndMagazins;
        }

        /// <summary>
        /// Returns the color parameter keys (design colors) of the given yarn areas. Plating and
        /// multi-system design colors are replaced by the colors they contain; other design colors
        /// are taken as they are. The default yarn area value and areas without a design color are
        /// skipped, and duplicates are dropped.
        /// </summary>
        public IList<Key16> GetColorParameterKeysForYc(IList<uint> yarnAreas, ISinglePatternData singlePattern)
        {
            IList<Key16> colors = new List<Key16>();
            if (singlePattern == null || yarnAreas == null || !yarnAreas.Any() ||
                singlePattern.Order.RecolorSlimState == null)
            {
                return colors;
            }
            var recolorSlimState = singlePattern.Order.RecolorSlimState;
            var yarnAreasWithoutYarnAreaLevel = new List<uint>(yarnAreas);
            foreach (var yarnArea in yarnAreasWithoutYarnAreaLevel.ToArray())
            {
                if (recolorSlimState != null &&
                    recolorSlimState.DefaultNeedleData.DefaultYarnAreaValue == yarnArea)
                {
                    yarnAreasWithoutYarnAreaLevel.Remove(yarnArea);
                }
            }

            foreach (var yarnAreaId in yarnAreasWithoutYarnAreaLevel)
            {
                var selectedYarnAreaData =
                    singlePattern.Order.RecolorSlimState.GetYarnAreaData(yarnAreaId);
                if (selectedYarnAreaData != null && selectedYarnAreaData.DesignColorKey.Key != Key16.Empty.Key)
                {
                    var colorKeyDesign = selectedYarnAreaData.DesignColorKey;
                    var currentColorType = colorKeyDesign.GetTableColorType();
                    if (currentColorType == TableColorTypes.PlatingColor ||
                        currentColorType == TableColorTypes.MultiSystemColor)
                    {
                        foreach (var colorItem in GetColorParameterKeysForDesignContainerColorKey(colorKeyDesign,
                                     singlePattern))
                        {
                            if (!colors.Contains(colorItem))
                            {
                                colors.Add(colorItem);
                            }
                        }
                        continue;
                    }
                    if (!colors.Contains(colorKeyDesign))
                    {
                        colors.Add(colorKeyDesign);
                    }
                }
            }

            return colors;
        }

        /// <summary>
        /// Checks its inputs and delegates to the private overload on the order's recolor state.
        /// </summary>
        public IList<uint> GetYarnAreasForYc(IList<Key16> ycOrMagazinKeys, IOrderData orderData)
        {
            IList<uint> yarnAreaIds = new List<uint>();
            if (orderData == null || ycOrMagazinKeys == null || !ycOrMagazinKeys.Any() ||
                orderData.RecolorSlimState == null)
            {
                return yarnAreaIds;
            }

            var recolorSlimState = orderData.RecolorSlimState;
            return GetYarnAreasForYc(ycOrMagazinKeys, recolorSlimState);
        }

        /// <summary>
        /// After the same input checks, delegates to the private GetColorParameterKeysForYc on the
        /// recolor state.
        /// </summary>
        public IList<Key16> GetDesignColorKeysForYc(IList<Key16> ycOrMagazinKeys, IOrderData orderData)
        {
            IList<Key16> designColors = new List<Key16>();
            if (orderData == null || ycOrMagazinKeys == null || !ycOrMagazinKeys.Any() ||
                orderData.RecolorSlimState == null)
            {
                return designColors;
            }

            return GetColorParameterKeysForYc(ycOrMagazinKeys, orderData.RecolorSlimState);
        }

        /// <summary>
        /// Returns the display ids of all yarn areas whose design color is in the given list. The
        /// list is first widened with every plating and multi-system color that contains one of its
        /// colors.
        /// </summary>
        public IList<uint> GetYarnAreasForColorParameterColors(IList<Key16> colorParameterColor,
            ISinglePatternData singlePattern)
        {
            IList<uint> yarnAreaIds = new List<uint>();
            if (singlePattern == null || colorParameterColor == null || !colorParameterColor.Any() ||
                singlePattern.Order.RecolorSlimState == null)
            {
                return yarnAreaIds;
            }

            var orderData = singlePattern.Order;
            var tablePlatingColors = orderData.PatternCollection.PatternProject.TablePlatingColor;
            var tableMsColors = orderData.PatternCollection.PatternProject.TableMultiSystemColor;
            IList<Key16> extendedColorParameterKeyList =
                GetExtendedDesignColorListContainerColors(colorParameterColor, tablePlatingColors, tableMsColors);
            foreach (var yarnArea in singlePattern.Order.RecolorSlimState.GetAllYarnAreaData())
            {
                if (yarnArea.DesignColorKey.Key != Key16.Empty.Key)
                {
                    var designColorKey = yarnArea.DesignColorKey;
                    if (extendedColorParameterKeyList.Contains(designColorKey))
                    {
                        if (!yarnAreaIds.Contains(yarnArea.YarnAreaIdForDisplay))
                        {
                            yarnAreaIds.Add(yarnArea.YarnAreaIdForDisplay);
                        }
                    }
                }
            }

            return yarnAreaIds;
        }

        /// <summary>
        /// Resolves design colors to carriers in three steps. First, plating and multi-system YC
        /// slots whose color matches. Second, the carrier assigned to each technic design color.
        /// Third, the carriers of every yarn area whose design color is listed, resolved through
        /// their clusters. Duplicates are dropped.
        /// </summary>
        public IList<Key16> GetYcOrMagazinKeysForDesignColors(IList<Key16> designCol, ISinglePatternData singlePattern)
        {
            IList<Key16> ycsAndMagazins = new List<Key16>();
            if (singlePattern == null || designCol == null || !designCol.Any() ||
                singlePattern.Order.RecolorSlimState == null)
            {
                return ycsAndMagazins;
            }

            var tableYc = singlePattern.Order.RecolorSlimState.TableYcRecolor;
            var tablePlatingYc = singlePattern.Order.RecolorSlimState.TablePlatingYarnCarrierRecolor;
            var tableMscYc = singlePattern.Order.RecolorSlimState.TableMultiSystemYarnCarrierRecolor;

            foreach (var clusterKey in GetYcOrMagazinColorsForDesignColorsFromPlatingAndMs(designCol, tablePlatingYc, tableMscYc))
            {
                if (!ycsAndMagazins.Contains(clusterKey))
                {
                    ycsAndMagazins.Add(clusterKey);
                }
            }

            foreach (var colorKey in designCol)
            {
                if (colorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    ITableItemRefYc ycItem = null;
                    // A technic color without an assigned carrier adds nothing.
                    var technicColorItem = tableYc.TableTechnicColor.FirstOrDefault(item => item.Key.Key == colorKey.Key);
                    if (technicColorItem != null && technicColorItem.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                    {
                        ycItem = tableYc[technicColorItem.AssignedYarnCarrierKey];
                    }

                    if (ycItem != null && !ycsAndMagazins.Contains(ycItem.Key))
                    {
                        ycsAndMagazins.Add(ycItem.Key);
                    }
                }
            }

            foreach (var yarnArea in singlePattern.Order.RecolorSlimState.GetAllYarnAreaData())
            {
                if (yarnArea.DesignColorKey.Key != Key16.Empty.Key)
                {
                    var designColorKey = yarnArea.DesignColorKey;
                    if (designCol.Contains(designColorKey))
                    {
                        foreach (var ycOrMagazinKey in yarnArea.YcOrMagazinKeys)
                        {
                            foreach (var clusterKey in GetYcOrMagazinKeysForYcDefinitionColors(ycOrMagazinKey, tableYc,
                                         tablePlatingYc, tableMscYc))
                            {
                                if (!ycsAndMagazins.Contains(clusterKey))
                                {
                                    ycsAndMagazins.Add(clusterKey);
                                }
                            }
                        }
                    }
                }
            }

            return ycsAndMagazins;
        }

        /// <summary>
        /// Widens the given carriers to their technic colors, then to plating YC items holding any
        /// of these, then to multi-system items holding any of those. Returns the display ids of
        /// the yarn areas of every key in the final set. Example: carrier A with technic color T,
        /// plating item P holding T, and multi-system item M holding P give the areas of A, T, P
        /// and M.
        /// </summary>
        private IList<uint> GetYarnAreasForYc(IList<Key16> ycOrMagazinKeys, IRecolorSlimStateData recolorSlimState)
        {
            IList<uint> yarnAreaIds = new List<uint>();
            var tableYc = recolorSlimState.TableYcRecolor;
            var tablePlatingYc = recolorSlimState.TablePlatingYarnCarrierRecolor;
            var tableMscYc = recolorSlimState.TableMultiSystemYarnCarrierRecolor;
            IList<Key16> allTypesOfParentClusterYc = new List<Key16>(ycOrMagazinKeys);
            //get all ycs in toChangeYcMainColor
            foreach (var currentYcColor in ycOrMagazinKeys)
            {
                // Sub-number 0 gives the base key, which is what technic colors are matched
                // against.
                var currentTechnicBaseYc = currentYcColor.CreateColorKey(currentYcColor.GetColorKeyMainNumber(), 0);
                foreach (var technicYarnColors in tableYc.TableTechnicColor
                             .Where(item => item.AssignedYarnCarrierKey.Key == currentTechnicBaseYc.Key))
                {
                    allTypesOfParentClusterYc.Add(technicYarnColors.Key);
                }
            }

            IList<Key16>
                platingClusters =
                    new List<Key16>(allTypesOfParentClusterYc); //1. Stufe Plating: wenn Plating einer überg YC zugeordnet
            foreach (var platingItem in tablePlatingYc)
            {
                if (!platingClusters.Contains(platingItem.Key))
                {
                    // One pass over the plating table adds each item that holds a carrier or
                    // technic color from the list above.
                    if (platingItem.NonZeroYcColorKeys.Any(yc => allTypesOfParentClusterYc.Contains(yc)))
                    {
                        platingClusters.Add(platingItem.Key);
                    }
                }
            }

            IList<Key16>
                msClusters = new List<Key16>(platingClusters); //1. Stufe MS: wenn MS einer überg YC zugeordnet ist
            foreach (var msItem in tableMscYc)
            {
                if (!msClusters.Contains(msItem.Key))
                {
                    //if ms item contains plating color which is already contained in plating Clusters add the ms Item!
                    if (msItem.NonZeroYcOrPlatingYcColorKeys.Any(yc => platingClusters.Contains(yc)))
                    {
                        msClusters.Add(msItem.Key);
                    }
                }
            }

            foreach (var cluster in msClusters)
            {
                foreach (var yarnArea in recolorSlimState.GetYcYarnAreaData(cluster).ToList())
                {
                    if (!yarnAreaIds.Contains(yarnArea.YarnAreaIdForDisplay))
                    {
                        yarnAreaIds.Add(yarnArea.YarnAreaIdForDisplay);
                    }
                }
            }

            return yarnAreaIds;
        }

        /// <summary>
        /// returns the cluster ycs of the given yc definition color.
        /// </summary>
        /// <param name="ycDefinitionColor">
        /// The ycDefinition color, which is either a yc or a multisystem or plating yc color or mag color
        /// </param>
        /// <returns>IEnumerable of ycs</returns>
        private IEnumerable<Key16> GetYcOrMagazinKeysForYcDefinitionColors(Key16 ycDefinitionColor,
            ITableRefYc tableYc,
            ITableRefPlatingYarnCarrier tablePlatingYc, ITableRefMultiSystemYarnCarrier tableMscYc)
        {
            // YC and magazin keys yield themselves. A technic key yields its assigned carrier when
            // the YC table has it. Plating and multi-system YC keys recurse into their non-empty
            // members, so multi-system, plating and YC chains unfold to carriers. Other types
            // yield nothing. The plating and multi-system indexers expect the key to exist. The
            // sequence is lazy: every enumeration repeats the lookups.
            switch (ycDefinitionColor.GetTableColorType())
            {
                case TableColorTypes.YarnCarrierColor:
                case TableColorTypes.MagazinColor:
                    yield return ycDefinitionColor;
                    break;
                case TableColorTypes.TechnicColor:
                    ITableItemRefYc ycKey = null;
                    //look for technic-->yc definition to set also the color of the mother yc and the plating ycs of the mother yc
                    var clusterTechnicColorsForYc = tableYc.TableTechnicColor.FirstOrDefault(item => item.Key.Key == ycDefinitionColor.Key);
                    if (clusterTechnicColorsForYc != null && clusterTechnicColorsForYc.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                    {
                        if (tableYc.ContainsKey(clusterTechnicColorsForYc.AssignedYarnCarrierKey))
                        {
                            ycKey = tableYc[clusterTechnicColorsForYc.AssignedYarnCarrierKey];
                        }
                    }
                    if (ycKey != null)
                    {
                        yield return ycKey.Key;
                    }
                    break;
                case TableColorTypes.PlatingYcColor:
                    var platingRecord = tablePlatingYc[ycDefinitionColor];
                    foreach (var colorKeyInPlating in platingRecord.NonZeroYcColorKeys)
                    {
                        if (colorKeyInPlating.Key != Key16.Empty.Key)
                        {
                            var colorKeys = GetYcOrMagazinKeysForYcDefinitionColors(colorKeyInPlating, tableYc,
                                tablePlatingYc, tableMscYc); //recursion
                            foreach (var colorKey in colorKeys)
                                yield return colorKey;
                        }
                    }

                    break;
                case TableColorTypes.MultiSystemYcColor:
                    var msRecord = tableMscYc[ycDefinitionColor];
                    foreach (var colorKeyInMs in msRecord.NonZeroYcOrPlatingYcColorKeys)
                    {
                        if (colorKeyInMs.Key != Key16.Empty.Key)
                        {
                            var colorKeys = GetYcOrMagazinKeysForYcDefinitionColors(colorKeyInMs, tableYc,
                                tablePlatingYc, tableMscYc); //recursion
                            foreach (var colorKey in colorKeys)
                                yield return colorKey;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Colors in the platingColors or multiSystemColors may contain desigColors: if they do let them also be a designColor
        /// </summary>
        private IList<Key16> GetExtendedDesignColorListContainerColors(IList<Key16> designColors,
            ITableRefPlatingColor platingColorTable, ITableRefMultiSystemColor multiSystemColorTable)
        {
            // Starts from a copy of the input. Each plating item, then each multi-system item, is
            // added once if any of its colors is already in the list. Because plating items are
            // added before the multi-system pass, a multi-system item holding such a plating color
            // is added too.
            IList<Key16> extendedColors = new List<Key16>(designColors);
            foreach (var platingItem in platingColorTable)
            {
                foreach (var colorKeyInPlating in platingItem.ColorKeys)
                {
                    if (colorKeyInPlating.Key != Key16.Empty.Key && extendedColors.Contains(colorKeyInPlating))
                    {
                        if (extendedColors.Contains(platingItem.Key))
                            break;
                        extendedColors.Add(platingItem.Key);
                        break;
                    }
                }
            }

            foreach (var msItem in multiSystemColorTable)
            {
                foreach (var colorKeyInMs in msItem.ColorKeys)
                {
                    if (colorKeyInMs.Key != Key16.Empty.Key && extendedColors.Contains(colorKeyInMs))
                    {
                        if (extendedColors.Contains(msItem.Key))
                            break;
                        extendedColors.Add(msItem.Key);
                        break;
                    }
                }
            }

            return extendedColors;
        }

        /// <summary>
        /// Collects the design colors used with the given carriers: their technic colors, the
        /// plating and multi-system colors paired with a slot whose YC is one of these carriers or
        /// technic colors, and the design colors of all yarn areas of each. Only the technic and
        /// yarn-area parts skip duplicates.
        /// </summary>
        private IList<Key16> GetColorParameterKeysForYc(IList<Key16> ycOrMagazinKeys,
            IRecolorSlimStateData recolorSlimState)
        {
            IList<Key16> designColors = new List<Key16>();
            var tableYc = recolorSlimState.TableYcRecolor;
            var tablePlatingYc = recolorSlimState.TablePlatingYarnCarrierRecolor;
            var tableMscYc = recolorSlimState.TableMultiSystemYarnCarrierRecolor;
            IList<Key16> allTypesOfParentClusterYc = new List<Key16>(ycOrMagazinKeys);
            //get all ycs in toChangeYcMainColor
            foreach (var currentYcColor in ycOrMagazinKeys)
            {
                var currentTechnicBaseYc = currentYcColor.CreateColorKey(currentYcColor.GetColorKeyMainNumber(), 0);
                foreach (var technicYarnColors in tableYc.TableTechnicColor
                             .Where(item => item.AssignedYarnCarrierKey.Key == currentTechnicBaseYc.Key))
                {
                    allTypesOfParentClusterYc.Add(technicYarnColors.Key);
                    if (!designColors.Contains(technicYarnColors.Key))
                        designColors.Add(technicYarnColors.Key);
                }
            }

            foreach (var platingItem in tablePlatingYc)
            {
                // Plating slot n pairs YcColorNKey with the color of ColorAndYpiNKey.
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor1Key))
                    designColors.Add(platingItem.ColorAndYpi1Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor2Key))
                    designColors.Add(platingItem.ColorAndYpi2Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor3Key))
                    designColors.Add(platingItem.ColorAndYpi3Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor4Key))
                    designColors.Add(platingItem.ColorAndYpi4Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor5Key))
                    designColors.Add(platingItem.ColorAndYpi5Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor6Key))
                    designColors.Add(platingItem.ColorAndYpi6Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor7Key))
                    designColors.Add(platingItem.ColorAndYpi7Key.Item1);
                if (allTypesOfParentClusterYc.Contains(platingItem.YcColor8Key))
                    designColors.Add(platingItem.ColorAndYpi8Key.Item1);
            }

            foreach (var msItem in tableMscYc)
            {
                // Multi-system slot n pairs YcOrPlatingYcColorNKey with GetColor(n - 1).
                if (allTypesOfParentClusterYc.Contains(msItem.YcOrPlatingYcColor1Key))
                    designColors.Add(msItem.GetColor(0));
                if (allTypesOfParentClusterYc.Contains(msItem.YcOrPlatingYcColor2Key))
                    designColors.Add(msItem.GetColor(1));
                if (allTypesOfParentClusterYc.Contains(msItem.YcOrPlatingYcColor3Key))
                    designColors.Add(msItem.GetColor(2));
                if (allTypesOfParentClusterYc.Contains(msItem.YcOrPlatingYcColor4Key))
                    designColors.Add(msItem.GetColor(3));
                if (allTypesOfParentClusterYc.Contains(msItem.YcOrPlatingYcColor5Key))
                    designColors.Add(msItem.GetColor(4));
                if (allTypesOfParentClusterYc.Contains(msItem.YcOrPlatingYcColor6Key))
                    designColors.Add(msItem.GetColor(5));
            }

            foreach (var cluster in allTypesOfParentClusterYc)
            {
                foreach (var yarnArea in recolorSlimState.GetYcYarnAreaData(cluster))
                {
                    if (yarnArea.DesignColorKey.Key != Key16.Empty.Key)
                    {
                        var designColorKey = yarnArea.DesignColorKey;
                        if (!designColors.Contains(designColorKey))
                        {
                            designColors.Add(designColorKey);
                        }
                    }
                }
            }

            return designColors;
        }

        /// <summary>
        /// Getting the  type of color below the given cluster (i.e. plating, multitsystem, yc or technic yarn etc)
        /// </summary>
        private IList<Key16> GetYcOrMagazinColorsForDesignColorsFromPlatingAndMs(
           IList<Key16> designColors,
           ITableRefPlatingYarnCarrier tablePlatingYc, ITableRefMultiSystemYarnCarrier tableMscYc)
        {
            // For each design color, every plating slot (8) and multi-system slot (6) holding it
            // contributes that slot's YC or plating YC key, once.
            IList<Key16> clusterList = new List<Key16>();
            foreach (var designColor in designColors)
            {
                foreach (var platingItem in tablePlatingYc)
                {
                    //plating itself contains directly the design color
                    if (platingItem.ColorAndYpi1Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor1Key)) clusterList.Add(platingItem.YcColor1Key);
                    }

                    if (platingItem.ColorAndYpi2Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor2Key)) clusterList.Add(platingItem.YcColor2Key);
                    }

                    if (platingItem.ColorAndYpi3Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor3Key)) clusterList.Add(platingItem.YcColor3Key);
                    }

                    if (platingItem.ColorAndYpi4Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor4Key)) clusterList.Add(platingItem.YcColor4Key);
                    }

                    if (platingItem.ColorAndYpi5Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor5Key)) clusterList.Add(platingItem.YcColor5Key);
                    }

                    if (platingItem.ColorAndYpi6Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor6Key)) clusterList.Add(platingItem.YcColor6Key);
                    }

                    if (platingItem.ColorAndYpi7Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor7Key)) clusterList.Add(platingItem.YcColor7Key);
                    }

                    if (platingItem.ColorAndYpi8Key.Item1.Key == designColor.Key)
                    {
                        if (!clusterList.Contains(platingItem.YcColor8Key)) clusterList.Add(platingItem.YcColor8Key);
                    }
                }

                foreach (var msItem in tableMscYc)
                {
                    if (msItem.GetColor(0).Key == designColor.Key)
                    {
                        if (!clusterList.Contains(msItem.YcOrPlatingYcColor1Key))
                            clusterList.Add(msItem.YcOrPlatingYcColor1Key);
                    }

                    if (msItem.GetColor(1).Key == designColor.Key)
                    {
                        if (!clusterList.Contains(msItem.YcOrPlatingYcColor2Key))
                            clusterList.Add(msItem.YcOrPlatingYcColor2Key);
                    }

                    if (msItem.GetColor(2).Key == designColor.Key)
                    {
                        if (!clusterList.Contains(msItem.YcOrPlatingYcColor3Key))
                            clusterList.Add(msItem.YcOrPlatingYcColor3Key);
                    }

                    if (msItem.GetColor(3).Key == designColor.Key)
                    {
                        if (!clusterList.Contains(msItem.YcOrPlatingYcColor4Key))
                            clusterList.Add(msItem.YcOrPlatingYcColor4Key);
                    }

                    if (msItem.GetColor(4).Key == designColor.Key)
                    {
                        if (!clusterList.Contains(msItem.YcOrPlatingYcColor5Key))
                            clusterList.Add(msItem.YcOrPlatingYcColor5Key);
                    }

                    if (msItem.GetColor(5).Key == designColor.Key)
                    {
                        if (!clusterList.Contains(msItem.YcOrPlatingYcColor6Key))
                            clusterList.Add(msItem.YcOrPlatingYcColor6Key);
                    }
                }
            }

            return clusterList;
        }
        /// <summary>
        /// Expands a plating or multi-system color into its distinct non-empty member colors,
        /// looked up in the project tables of the single pattern's design state. Other types and
        /// unknown keys give an empty list.
        /// </summary>
        private IList<Key16> GetColorParameterKeysForDesignContainerColorKey(Key16 platingOrMsColorKey, ISinglePatternData singlePattern)
        {
            IList<Key16> colorKeys = new List<Key16>();
            TableColorTypes colorKeyType = platingOrMsColorKey.GetTableColorType();
            if (colorKeyType == TableColorTypes.MultiSystemColor)
            {
                var msColorItem =
                    singlePattern.DesignState.PatternProject.TableMultiSystemColor.FirstOrDefault(a =>
                        a.Key.Key == platingOrMsColorKey.Key);
                if (msColorItem != null)
                {
                    foreach (var colorKey in msColorItem.ColorKeys)
                    {
                        if (!colorKeys.Contains(colorKey) && colorKey.Key != Key16.Empty.Key)
                        {
                            colorKeys.Add(colorKey);
                        }
                    }
                }
            }
            if (colorKeyType == TableColorTypes.PlatingColor)
            {
                var platingItem =
                    singlePattern.DesignState.PatternProject.TablePlatingColor.FirstOrDefault(a =>
                        a.Key.Key == platingOrMsColorKey.Key);
                if (platingItem != null)
                {
                    foreach (var colorKey in platingItem.ColorKeys)
                    {
                        if (!colorKeys.Contains(colorKey) && colorKey.Key != Key16.Empty.Key)
                        {
                            colorKeys.Add(colorKey);
                        }
                    }
                }
            }

            return colorKeys;
        }


        /// <summary>
        /// Moves each source carrier onto its paired magazin target. The side of each source's base
        /// position is noted first, then the carriers are moved. Next, all YC keys are remapped in
        /// tables, states and yarn areas. Finally, each target gets the noted side as base
        /// position.
        /// </summary>
        public void MoveYcSlotObjectsToMagazin(List<(ITableItemRefYc, ITableItemRefYc)> itemsToMove, IOrderData order)
        {
            Dictionary<Key16, Key16> lYcReplaceDict = new Dictionary<Key16, Key16>();
            // Kept in the order of itemsToMove, so index i below matches pair i.
            IList<BasePosition> basePositions = new List<BasePosition>();
            foreach (var tuple in itemsToMove)
            {
                var sourceItem = tuple.Item1;
                var targetItem = tuple.Item2;

                //Store base position and set track to undefined to prevent conflict
                switch (sourceItem.BasePosition)
                {
                    case BasePosition.L:
                    case BasePosition.LL:
                    case BasePosition.LLL:
                    case BasePosition.LLLL:
                    case BasePosition.Left:
                        basePositions.Add(BasePosition.Left);
                        break;

                    case BasePosition.R:
                    case BasePosition.RR:
                    case BasePosition.RRR:
                    case BasePosition.RRRR:
                    case BasePosition.Right:
                        basePositions.Add(BasePosition.Right);
                        break;
                    default:
                        basePositions.Add(BasePosition.Undefined);
                        break;
                }

                // Returns the target's former used flag.
                bool MovedItemUsed = RailControlSetYarnCarrier(sourceItem, targetItem, order, SlotEditType.Move);
                // Dictionary.Add throws on a duplicate key, so each source, and each used target,
                // may appear in only one pair.
                lYcReplaceDict.Add(sourceItem.Key, targetItem.Key);
                if (MovedItemUsed)
                {
                    // A target that was in use is mapped back to the source, so the two are
                    // exchanged in the states rather than merged.
                    lYcReplaceDict.Add(targetItem.Key, sourceItem.Key);
                }
            }

            // true includes yarn areas with technic design colors in the remap.
            ReplaceYarnCarriers(lYcReplaceDict, order, true);

            for (int i = 0; i < itemsToMove.Count; i++)
            {
                var target = itemsToMove[i].Item2;
                var basePosition = basePositions[i];
                // Set to Undefined first, then to the noted side, so a source without a side
                // leaves the target undefined.
                target.BasePosition = BasePosition.Undefined;
                if (basePosition != BasePosition.Undefined)
                {
                    target.BasePosition = basePosition;
                }
            }
        }

        /// <summary>
        /// Moves, swaps or exchanges a whole slot object: carrier data plus the technic colors
        /// assigned to it. Static data (base position, machine validity, SEN2–SEN4) stay with each
        /// slot. Afterwards SEN data are reset when inconsistent or when both keys are YC colors,
        /// and the yarn areas of moved technic colors follow. Returns true for a swap, for a move
        /// only when both carriers were used, otherwise false. Without a table on the moved item,
        /// nothing happens.
        /// </summary>
        public bool RailControlSetCompleteYcSlotObject(ITableItemRefYc movedYcTableItem, ITableItemRefYc destinationYcTableItem, IOrderData order, SlotEditType slotEditType)
        {
            var alsoExchangeUsedFlag = false;
            if (movedYcTableItem.Table == null)
                return false;
            var technicTable = movedYcTableItem.Table.TableTechnicColor;
            // True when any technic color is assigned to the destination carrier; only the
            // exchange branch reads it.
            var movedItemHasTechnicColorDefined =
                technicTable.FirstOrDefault(colorItem => colorItem.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key) != null;

            // Snapshot of the technic colors of both carriers and their original assignments. It
            // is taken before any reassignment, so the loops below can still tell which carrier
            // each color came from.
            IDictionary<Key16, Key16> technicColorAndYarnCarrierList = new Dictionary<Key16, Key16>();
            foreach (var technicColorItem in technicTable.Where(item => item.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key || item.AssignedYarnCarrierKey.Key == movedYcTableItem.Key.Key))
            {
                technicColorAndYarnCarrierList.Add(technicColorItem.Key, technicColorItem.AssignedYarnCarrierKey);
            }

            if (slotEditType == SlotEditType.Move)
            {
                var destinationItemHasTechnicColorDefined = technicTable.FirstOrDefault(colorItem => colorItem.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key && colorItem.IsUsed) != null;
                var movedItemHasTechnicColorDefinedIsUsed = technicTable.FirstOrDefault(colorItem => colorItem.AssignedYarnCarrierKey.Key == movedYcTableItem.Key.Key && colorItem.IsUsed) != null;
                var movedItemHasTechnicColorDefinedNoMatterIfUsed = technicTable.FirstOrDefault(colorItem => colorItem.AssignedYarnCarrierKey.Key == movedYcTableItem.Key.Key) != null;
                alsoExchangeUsedFlag = (destinationYcTableItem.YcData.IsUsed && movedYcTableItem.YcData.IsUsed);
                // Only the moved carrier's technic color is in use while the destination carrier
                // itself is used. In that case just the technic color moves, and the method
                // returns false early without touching carrier or SEN data.
                if (movedItemHasTechnicColorDefinedIsUsed && destinationItemHasTechnicColorDefined == false && destinationYcTableItem.YcData.IsUsed && movedYcTableItem.YcData.IsUsed == false)
                {
                    //special case: only the technic color of the moved item is used, the other ones are not used but leave their assigned yarn slot
                    //move the technic Color without updating the movedYCTableitem:
                    RailControlSetTechnicColor(movedYcTableItem, destinationYcTableItem, order, 0);  //without the yarnareas
                    return alsoExchangeUsedFlag;
                }

                // The clone keeps the moved data, because the moved item is reset on the next
                // lines.
                var movedYcTableItemCopy = movedYcTableItem.PhxClone();
                CopyYcItemWithoutStaticData(movedYcTableItemCopy, destinationYcTableItem);
                InitYcItemWithoutStaticData(movedYcTableItem, false);  //reset all data except: BasePosition, Flag for using in machine, Sen2-Sen4-Data (BasePosition + Rail); //setting flag needed here because otherwise the smallest yarn carrier would have a different value than all others!
                // The destination's technic colors are unhooked first, as the comment below
                // explains; then the moved carrier's technic colors point at the destination.
                foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == destinationYcTableItem.Key.Key))
                {
                    technicTable[technicItem.Key].AssignedYarnCarrierKey = Key16.Empty;  //needed to reset the assigned ccyarn carrier because the otherwise the ycTableItem might not be overwritten but reordered (see Set-Methods TableItemRefYc):
                }

                foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == movedYcTableItemCopy.Key.Key))
                {
                    technicTable[technicItem.Key].AssignedYarnCarrierKey = destinationYcTableItem.Key; //yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.
                }
                // When the destination had used technic colors, or the moved carrier had none, the
                // destination's technic colors are hooked back to it.
                if (destinationItemHasTechnicColorDefined || movedItemHasTechnicColorDefinedNoMatterIfUsed == false)
                {
                    foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == destinationYcTableItem.Key.Key))
                    {
                        technicTable[technicItem.Key].AssignedYarnCarrierKey = technicItem.Value;//yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.

                    }
                }
                // Reset clears the moved item's carrier data. If the destination had no used
                // technic color, the moved item is initialised again while keeping its static
                // data.
                movedYcTableItem.YcData.Reset();
                if (destinationItemHasTechnicColorDefined == false)
                {
                    InitYcItemWithoutStaticData(movedYcTableItem, false);
                }
            }
            else if (slotEditType == SlotEditType.Swap)
            {
                // A swap always exchanges the used flag.
                alsoExchangeUsedFlag = true;
                // Both items are cloned before either is overwritten, so each side receives the
                // other's original data.
                var copyOfDestYcItem = destinationYcTableItem.PhxClone();

                var movedYcItemCopy = movedYcTableItem.PhxClone();
                CopyYcItemWithoutStaticData(movedYcItemCopy, destinationYcTableItem);
                CopyYcItemWithoutStaticData(copyOfDestYcItem, movedYcTableItem);
                // The loops compare against the snapshot values, so each technic color moves once:
                // the destination's to the moved carrier, the moved carrier's to the destination.
                foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == destinationYcTableItem.Key.Key))
                {
                    technicTable[technicItem.Key].AssignedYarnCarrierKey = movedYcTableItem.Key; //yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.
                }
                foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == movedYcTableItem.Key.Key))
                {
                    technicTable[technicItem.Key].AssignedYarnCarrierKey = destinationYcTableItem.Key; //yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.
                }
            }
            else
            {
                //just YC-exchange
                var movedItemOldAssignedYCColorKey = movedYcTableItem.AssignedYarnColor;
                // Exchange mode: the moved item is cleared, and the destination keeps its assigned
                // yarn color or, if it had none, takes the moved item's color.
                var movedYcTableItemCopy = movedYcTableItem.PhxClone();
                var destinationCopyOfAssignedYCColorKey = destinationYcTableItem.AssignedYarnColor;

                InitYcItemWithoutStaticData(movedYcTableItem, false);
                // Technic colors move to the destination only when none were assigned to it.
                if (movedItemHasTechnicColorDefined == false)
                {
                    //remove all technicalColor references to destination (if destination Yarn Carrier was the original yarncarrier and should gets only a plating or color parameter connection to the moved ycItem)
                    foreach (var technicItem in technicTable.Where(item => item.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key))
                    {
                        technicItem.AssignedYarnCarrierKey = Key16.Empty;
                    }

                    foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == movedYcTableItemCopy.Key.Key))
                    {
                        technicTable[technicItem.Key].AssignedYarnCarrierKey = destinationYcTableItem.Key; //yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.
                    }
                }

                destinationYcTableItem.AssignedYarnColor = destinationCopyOfAssignedYCColorKey.Equals(Key16.Empty)
                    ? movedItemOldAssignedYCColorKey
                    : destinationCopyOfAssignedYCColorKey;
            }
            // SEN data are checked only for the first ordered single pattern's configuration: no
            // clamp, comb usage other than Comb, and more than one SEN. First() throws on an order
            // without single patterns.
            var firstSiPaOrder = order.OrderedSinglePatterns.First();
            if (firstSiPaOrder != null && !firstSiPaOrder.Configuration.UseClamp && firstSiPaOrder.Configuration.CombUsage is not CombUsage.Comb &&  firstSiPaOrder.Configuration.SensUsed > 1)
            {
                // An inconsistent table is reset. A consistent one is reset too when both keys are
                // YC colors, so SEN slots are cleared after a move between YC slots.
                if (!IsSen2ToSen4DataConsistent(movedYcTableItem.Table, firstSiPaOrder.Configuration.SensUsed))
                {
                    //Reset sen2 data
                    ResetSen2ToSen4Data(movedYcTableItem.Table);
                }
                else if (destinationYcTableItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor &&
                         movedYcTableItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    ResetSen2ToSen4Data(destinationYcTableItem.Table);
                }
            }
            UpdateYarnAreasForMovedTechnikColor(movedYcTableItem, destinationYcTableItem, order);
            return alsoExchangeUsedFlag;
        }

        /// <summary>
        /// Moves technic colors to the destination carrier without touching carrier data: all of
        /// the moved carrier's technic colors (technikColorKey 0) or only the given one. Unused
        /// technic colors on the destination are unhooked first. The yarn areas follow, then SEN
        /// data are checked as in RailControlSetCompleteYcSlotObject.
        /// </summary>
        public void RailControlSetTechnicColor(ITableItemRefYc movedYcTableItem, ITableItemRefYc destinationYcTableItem, IOrderData order,
            ushort technikColorKey = 0)
        {
            if (movedYcTableItem == null || movedYcTableItem.Table == null)
                return;
            var technicTable = movedYcTableItem.Table.TableTechnicColor;
            IDictionary<Key16, Key16> technicColorAndYarnCarrierList = new Dictionary<Key16, Key16>();
            if (technikColorKey == 0)
            {
                foreach (var technicColorItem in technicTable.Where(item => item.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key || item.AssignedYarnCarrierKey.Key == movedYcTableItem.Key.Key))
                {
                    technicColorAndYarnCarrierList.Add(technicColorItem.Key, technicColorItem.AssignedYarnCarrierKey);
                }
            }
            else
            {
                foreach (var technicColorItem in technicTable.Where(item => item.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key || item.AssignedYarnCarrierKey.Key == technikColorKey))
                {
                    technicColorAndYarnCarrierList.Add(technicColorItem.Key, technicColorItem.AssignedYarnCarrierKey);
                }
            }

            foreach (var technicItem in technicTable.Where(item =>
                         item.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key && item.IsUsed == false))
            {
                technicItem.AssignedYarnCarrierKey = Key16.Empty;  //needed to reset the assigned ccyarn carrier because the otherwise the ycTableItem might not be overwritten but reordered (see Set-Methods TableItemRefYc):
            }

            if (technikColorKey == 0)
            {
                foreach (var technicItem in technicColorAndYarnCarrierList.Where(item => item.Value.Key == movedYcTableItem.Key.Key))
                {
                    technicTable[technicItem.Key].AssignedYarnCarrierKey = destinationYcTableItem.Key; //yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.
                }
            }
            else
            {
                // The indexer expects technikColorKey to exist in the technic table.
                technicTable[(Key16)technikColorKey].AssignedYarnCarrierKey = destinationYcTableItem.Key; //yarn carrier might be used by other colors (i.e. plating or MS). if yarn carrier is used by technic, change the technic color to destinationYcItem Key.
            }
            UpdateYarnAreasForMovedTechnikColor(movedYcTableItem, destinationYcTableItem, order, technikColorKey);
            var firstSiPaOrder = order.OrderedSinglePatterns.First();
            if (firstSiPaOrder != null && !firstSiPaOrder.Configuration.UseClamp && firstSiPaOrder.Configuration.CombUsage is not CombUsage.Comb && firstSiPaOrder.Configuration.SensUsed > 1)
            {
                if (!IsSen2ToSen4DataConsistent(movedYcTableItem.Table, firstSiPaOrder.Configuration.SensUsed))
                {
                    //Reset sen2 data
                    ResetSen2ToSen4Data(movedYcTableItem.Table);
                    // Returns right after the reset; the YC-to-YC reset below applies only to a
                    // consistent table.
                    return;
                }
                if (destinationYcTableItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor &&
                         movedYcTableItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    ResetSen2ToSen4Data(destinationYcTableItem.Table);
                }
            }
        }

        /// <summary>
        /// Moves or exchanges only carrier data. A move swaps all non-static data of the two items
        /// and returns the destination's former used flag. Any other edit type clears the moved
        /// item and gives the destination the moved item's assigned yarn color, unless that was
        /// empty. Without a recolor state, returns false and changes nothing.
        /// </summary>
        public bool RailControlSetYarnCarrier(ITableItemRefYc movedYcTableItem, ITableItemRefYc destinationYcTableItem, [NotNull] IOrderData order, SlotEditType slotEditType)
        {
            var alsoExchangeUsedFlag = false;
            if (order.RecolorSlimState == null)
                return false;
            if (slotEditType == SlotEditType.Move)
            {
                alsoExchangeUsedFlag = destinationYcTableItem.YcData.IsUsed;
                // Both clones are taken before either CopyYcItemWithoutStaticData call, so the
                // second copy still reads the destination's old data.
                var copyOfDestYcItem = destinationYcTableItem.PhxClone();
                var movedYcTableItemCopy = movedYcTableItem.PhxClone();
                CopyYcItemWithoutStaticData(movedYcTableItemCopy, destinationYcTableItem);
                CopyYcItemWithoutStaticData(copyOfDestYcItem, movedYcTableItem);
            }
            else
            {
                var movedItemOldAssignedYCColorKey = movedYcTableItem.AssignedYarnColor;
                var destinationCopyOfAssignedYCColorKey = destinationYcTableItem.AssignedYarnColor;
                InitYcItemWithoutStaticData(movedYcTableItem, false);
                destinationYcTableItem.AssignedYarnColor = movedItemOldAssignedYCColorKey.Equals(Key16.Empty)
                    ? destinationCopyOfAssignedYCColorKey
                    : movedItemOldAssignedYCColorKey;
            }
            var firstSiPaOrder = order.OrderedSinglePatterns.First();
            // Same SEN check as in the other RailControl methods, but run on the destination
            // table.
            if (firstSiPaOrder != null && !firstSiPaOrder.Configuration.UseClamp && firstSiPaOrder.Configuration.CombUsage is not CombUsage.Comb && firstSiPaOrder.Configuration.SensUsed > 1)
            {
                if (!IsSen2ToSen4DataConsistent(destinationYcTableItem.Table, firstSiPaOrder.Configuration.SensUsed))
                {
                    //Reset sen2 data
                    ResetSen2ToSen4Data(destinationYcTableItem.Table);
                }                
                else if (destinationYcTableItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor &&
                         movedYcTableItem.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    ResetSen2ToSen4Data(destinationYcTableItem.Table);
                }
            }
            UpdateYarnAreasForMovedTechnikColor(movedYcTableItem, destinationYcTableItem, order);
            return alsoExchangeUsedFlag;
        }

        /// <summary>
        /// Copies all data from sourceItem to targetItem, then restores the target's base position
        /// and machine validity. Unless initSen2To4Data is set, the target's SEN2–SEN4 data are
        /// restored too; with it, both items get cleared SEN data. Sending modifications to
        /// out-of-date is switched off for the copy and switched on again afterwards.
        /// </summary>
        public void CopyYcItemWithoutStaticData(ITableItemRefYc sourceItem, ITableItemRefYc targetItem, bool initSen2To4Data = false)
        {
            IoStatus.IsSendModificationToOutOfDate = false;
            // The clone is taken before CopyTo, because CopyTo overwrites the fields that are
            // restored from it.
            var itemCopy = targetItem.PhxClone();
            sourceItem.CopyTo(targetItem);
            targetItem.BasePosition = itemCopy.BasePosition;
            targetItem.IsValidForCurrentMachine = itemCopy.IsValidForCurrentMachine;
            if (initSen2To4Data)
            {
                InitYcItemSen2To4Data(targetItem);
                InitYcItemSen2To4Data(sourceItem); //only to improve response time -> not sending data

            }
            else
            {
                targetItem.BasePositionSEN2 = itemCopy.BasePositionSEN2;
                targetItem.BasePositionSEN3 = itemCopy.BasePositionSEN3;
                targetItem.BasePositionSEN4 = itemCopy.BasePositionSEN4;
                targetItem.RailInSEN2 = itemCopy.RailInSEN2;
                targetItem.RailInSEN3 = itemCopy.RailInSEN3;
                targetItem.RailInSEN4 = itemCopy.RailInSEN4;
            }
            IoStatus.IsSendModificationToOutOfDate = true;
        }

        /// <summary>
        /// Resets every field, then restores base position and machine validity from a clone taken
        /// beforehand. Unless initSen2To4Data is set, the SEN2–SEN4 data are restored as well.
        /// </summary>
        public void InitYcItemWithoutStaticData(ITableItemRefYc sourceItem, bool initSen2To4Data)
        {
            //never remove static data except: BasePosition, Flag for using in machine
            //initSen2To4Data to only clear sen2-sen4-data if the pattern is really changed; when only the data are  moved, just move the item and not init (as dirty flag cant be set, because the sourceItem ist taken
            // while the destination item shall get its original data)
            var itemCopy = sourceItem.PhxClone();
            sourceItem.Reset();
            sourceItem.BasePosition = itemCopy.BasePosition;
            sourceItem.IsValidForCurrentMachine = itemCopy.IsValidForCurrentMachine;
            if (!initSen2To4Data)
            {
                sourceItem.BasePositionSEN2 = itemCopy.BasePositionSEN2;
                sourceItem.BasePositionSEN3 = itemCopy.BasePositionSEN3;
                sourceItem.BasePositionSEN4 = itemCopy.BasePositionSEN4;
                sourceItem.RailInSEN2 = itemCopy.RailInSEN2;
                sourceItem.RailInSEN3 = itemCopy.RailInSEN3;
                sourceItem.RailInSEN4 = itemCopy.RailInSEN4;
            }
        }
        /// <summary>
        /// Rail 0 with an Undefined base position is the no-slot state that GetYcKeyForSen maps to
        /// Key16.Empty.
        /// </summary>
        public void InitYcItemSen2To4Data(ITableItemRefYc sourceItem)
        {
            sourceItem.RailInSEN2 = 0;
            sourceItem.RailInSEN3 = 0;
            sourceItem.RailInSEN4 = 0;
            sourceItem.BasePositionSEN2 = BasePosition.Undefined;
            sourceItem.BasePositionSEN3 = BasePosition.Undefined;
            sourceItem.BasePositionSEN4 = BasePosition.Undefined;
        }
        //ONLY TO BE USED IN STATE EDITOR : Doesn't switch current ycColorFixed settings
        public bool SetYcDefinitionColorToYarnAreas(Key16 ycDefinitionColor, IList<uint> yarnAreasToSet, [NotNull] IRecolorSlimStateData recolorSlimState)
        {
            //gets all yarnarea ids of selected template
            foreach (var selectedArea in yarnAreasToSet.ToArray())
            {
                // yarnAreasToSet is widened in place with every area that shares an edit id with a
                // selected one, so the caller's list changes. The loop runs over an array copy
                // because the list grows meanwhile.
                var selectedAreaData =
                    recolorSlimState.GetYarnAreaData(selectedArea);
                if (selectedAreaData != null)
                {
                    var editId = selectedAreaData.YarnAreaIdForEdit;
                    foreach (var yarnareaAndTemplate in recolorSlimState.GetAllYarnAreaData()
                                 .Where(area => area.YarnAreaIdForEdit == editId))
                    {
                        if (!yarnAreasToSet.Contains(yarnareaAndTemplate.YarnAreaIdForDisplay))
                        {
                            yarnAreasToSet.Add(yarnareaAndTemplate.YarnAreaIdForDisplay);
                        }
                    }
                }
            }
            // The widened list is checked; on refusal the method returns false with the list
            // already widened.
            if (!CanSetYcDefinitionColorToYarnAreas(ycDefinitionColor, yarnAreasToSet, recolorSlimState))
            {
                return false;
            }

            // The carriers to assign: the key itself for YC and magazin, the assigned carrier for
            // a technic key (false if it has none), the resolved members for plating and
            // multi-system YC keys. Other types are refused.
            IList<Key16> clusterList = new List<Key16>();
            var colorType = ycDefinitionColor.GetTableColorType();
            switch (colorType)
            {
                case TableColorTypes.YarnCarrierColor:
                case TableColorTypes.MagazinColor:
                    clusterList.Add(ycDefinitionColor);
                    break;

                case TableColorTypes.TechnicColor:
                    ITableItemRefYc lycKey = null;
                    var technicBaseColor =
                        recolorSlimState.TableTechnicColorRecolor.FirstOrDefault(
                            item => item.Key.Key == ycDefinitionColor.Key);
                    if (technicBaseColor != null && technicBaseColor.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                    {
                        lycKey = recolorSlimState.TableYcRecolor[technicBaseColor.AssignedYarnCarrierKey];
                    }

                    if (lycKey == null)
                        return false;
                    clusterList.Add(lycKey.Key);
                    break;
                case TableColorTypes.PlatingYcColor:
                case TableColorTypes.MultiSystemYcColor:
                    clusterList = GetYcOrMagazinKeysForYcDefinitionColors(ycDefinitionColor,
                        recolorSlimState.TableYcRecolor,
                        recolorSlimState.TablePlatingYarnCarrierRecolor,
                        recolorSlimState.TableMultiSystemYarnCarrierRecolor).ToList();
                    break;
                default:
                    return false;
            }

            var recolorNeedleCount = recolorSlimState.NrOfNeedles;
            // startRow starts high and endRow at 0, so Min and Max over the areas give the covered
            // span. Example: areas spanning rows 10–20 and 15–40 give 10–40. With no known area,
            // start exceeds end and SetNeedleData writes nothing.
            uint startRow = int.MaxValue;
            uint endRow = 0;
            foreach (var yarnAreaId in yarnAreasToSet)
            {
                var selectedYarnArea = recolorSlimState.GetYarnAreaData(yarnAreaId);
                if (selectedYarnArea != null)
                {
                    startRow = Math.Min(selectedYarnArea.FirstRowIndex, startRow);
                    endRow = Math.Max(selectedYarnArea.LastRowIndex, endRow);
                }
            }
            SetNeedleData(recolorSlimState, yarnAreasToSet, startRow, endRow, recolorNeedleCount, ycDefinitionColor);

            // The recolor design state, when present, is written over all its rows with its own
            // needle count.
            if (recolorSlimState.Order.RecolorDesignState != null)
            {
                startRow = 0;
                endRow = (uint)(recolorSlimState.Order.RecolorDesignState.NrOfRows - 1);
                recolorNeedleCount = recolorSlimState.Order.RecolorDesignState.NrOfNeedles;
                SetNeedleData(recolorSlimState.Order.RecolorDesignState, yarnAreasToSet, startRow, endRow, recolorNeedleCount, ycDefinitionColor);
            }
            //alle alten YC-Stufenfarben aus yarnAreas löschen, und alle im selected color cluster hinzufügen
            IList<Key16> allOldYcsOrMagazinKeys = new List<Key16>();
            // Only the first known area may set the carriers' assigned yarn color, and only when
            // that area has a design color.
            var setYcColorToFirstYarnAreaOnly = true;
            foreach (var yarnAreaId in yarnAreasToSet)
            {
                var selectedYarnArea = recolorSlimState.GetYarnAreaData(yarnAreaId);
                if (selectedYarnArea != null)
                {

                    // Copied to a list, because the keys are removed while being iterated.
                    var zwKeysToDelete = selectedYarnArea.YcOrMagazinKeys.ToList();
                    foreach (var yaKey in zwKeysToDelete)
                    {
                        selectedYarnArea.RemoveYcOrMagazinKey(yaKey);
                        if (!allOldYcsOrMagazinKeys.Contains(yaKey))
                            allOldYcsOrMagazinKeys.Add(yaKey);
                    }

                    foreach (var ycClusterItem in clusterList)
                    {
                        selectedYarnArea.AddYcOrMagazinKey(ycClusterItem);
                        if (setYcColorToFirstYarnAreaOnly && selectedYarnArea.DesignColorKey.Key != Key16.Empty.Key)
                        {
                            //before setting new color of complex Color, set the 'simple' color of its parent for leavins interweaving, also if the complete design color is not used within the pattern
                            recolorSlimState.TableYcRecolor[ycClusterItem].AssignedYarnColor = selectedYarnArea.DesignColorKey;
                            recolorSlimState.TableYcRecolor[ycClusterItem].YcData.IsUsedByDesignColor = true;
                        }
                    }

                    setYcColorToFirstYarnAreaOnly = false;
                }
            }

            // With a recolor helper, it receives the distinct edit ids of the areas; otherwise
            // knit marks are recalculated per single pattern.
            if (allRegionsRecolor != null)
            {
                IList<uint> replaceYarnAreaIdForEdit = new List<uint>();
                foreach (var yarnAreaId in yarnAreasToSet)
                {
                    var yarnAreaData = recolorSlimState.GetYarnAreaData(yarnAreaId);
                    if (yarnAreaData != null && !replaceYarnAreaIdForEdit.Contains(yarnAreaData.YarnAreaIdForEdit))
                    {
                        replaceYarnAreaIdForEdit.Add(yarnAreaData.YarnAreaIdForEdit);
                    }
                }
                allRegionsRecolor.SetYcDefinitionColorToYarnAreas(ycDefinitionColor, replaceYarnAreaIdForEdit);
                allRegionsRecolor.UpdateKnitInAndOut();
            }
            else
            {
                var markKnit = DependencyInjectionFactory.GetInstance<IMarkKnitInAndKnitOut>();
                foreach (var singlePattern in recolorSlimState.Order.SinglePatterns)
                {
                    markKnit.RecalculateDuringRecolor(singlePattern);
                }
            }
            // Used information is refreshed before the old carriers are checked, so a carrier
            // still used elsewhere keeps its design color flag.
            recolorSlimState.Order.RecolorSlimState.UpdateUsedInformation();
            var lCurrentUsed = recolorSlimState.Order.RecolorSlimState.UsedInformation;
            foreach (var lyc in allOldYcsOrMagazinKeys)
            {
                if (lyc.GetTableColorType() == TableColorTypes.MagazinColor || lyc.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    if (!lCurrentUsed.IsTableKeyUsed(TableKind.Color, lyc))
                    {
                        recolorSlimState.TableYcRecolor[lyc].YcData.IsUsedByDesignColor = false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Replaces YC and magazin keys by their mapped keys in the plating and multi-system YC
        /// tables, in the YC definition arrays and YC control data of each affected state, and in
        /// the yarn areas. With a recolor state, its recolor tables and the recolor slim and design
        /// states are used. Otherwise the order's tables and each single pattern's technic and YC
        /// states are used.
        /// </summary>
        public void ReplaceYarnCarriers(Dictionary<Key16, Key16> ycOrMagazinMainNumbersToChange, IOrderData order, bool includeYarnAreasWithTechnicalColors)
        {
            var recolorSlimState = order.RecolorSlimState;
            var recolorSlimStateMode = false;
            ITableRefPlatingYarnCarrier lPlatingTable;
            ITableRefMultiSystemYarnCarrier lMsTable;
            if (recolorSlimState != null)
            {
                recolorSlimStateMode = true;
                lPlatingTable = recolorSlimState.TablePlatingYarnCarrierRecolor;
                lMsTable = recolorSlimState.TableMultiSystemYarnCarrierRecolor;
            }
            else
            {
                lPlatingTable = order.TablePlatingYarnCarrier;
                lMsTable = order.TableMultiSystemYarnCarrier;
            }

            #region Platingfarben, MS-Farben

            //alle Yc-Farben in Plating und MS ersetzen (nur notwendig in z.B. YcFedder, weil da die Artikelfarben aktiv den Platings zugeordnet werden. 
            //Implementation: unschön, aber schnell und funktionsfähig: zusätzlicher typsicherer Dict wäre elegantere Möglichkeit
            foreach (var plating in lPlatingTable.Where(it => it.NonZeroYcColorKeys.Any()))
            {
                // Each member key found in the mapping is written to the first slot that still
                // holds that key.
                foreach (var colorInPlating in plating.NonZeroYcColorKeys)
                {
                    if (ycOrMagazinMainNumbersToChange.ContainsKey(colorInPlating))
                    {
                        //now switch the old Yc(not null) with the new one (UsedInformationColor has been set before)
                        if (colorInPlating.Key == plating.YcColor1Key.Key)
                        {
                            plating.YcColor1Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor2Key.Key)
                        {
                            plating.YcColor2Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor3Key.Key)
                        {
                            plating.YcColor3Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor4Key.Key)
                        {
                            plating.YcColor4Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor5Key.Key)
                        {
                            plating.YcColor5Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor6Key.Key)
                        {
                            plating.YcColor6Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor7Key.Key)
                        {
                            plating.YcColor7Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                        else if (colorInPlating.Key == plating.YcColor8Key.Key)
                        {
                            plating.YcColor8Key = ycOrMagazinMainNumbersToChange[colorInPlating];
                        }
                    }
                }
            }

            //alle Yc-Farben in MS ersetzen
            foreach (var msColor in lMsTable.Where(it => it.NonZeroYcOrPlatingYcColorKeys.Any()))
            {
                // Same slot-by-slot rewrite for the six YC or plating YC slots of each
                // multi-system item.
                foreach (var colorInMs in msColor.NonZeroYcOrPlatingYcColorKeys)
                {
                    if (ycOrMagazinMainNumbersToChange.ContainsKey(colorInMs))
                    {
                        //now switch the old Yc(not null) with the new one (UsedInformationColor has been set before)
                        if (colorInMs.Key == msColor.YcOrPlatingYcColor1Key.Key)
                        {
                            msColor.YcOrPlatingYcColor1Key = ycOrMagazinMainNumbersToChange[colorInMs];
                        }
                        else if (colorInMs.Key == msColor.YcOrPlatingYcColor2Key.Key)
                        {
                            msColor.YcOrPlatingYcColor2Key = ycOrMagazinMainNumbersToChange[colorInMs];
                        }
                        else if (colorInMs.Key == msColor.YcOrPlatingYcColor3Key.Key)
                        {
                            msColor.YcOrPlatingYcColor3Key = ycOrMagazinMainNumbersToChange[colorInMs];
                        }
                        else if (colorInMs.Key == msColor.YcOrPlatingYcColor4Key.Key)
                        {
                            msColor.YcOrPlatingYcColor4Key = ycOrMagazinMainNumbersToChange[colorInMs];
                        }
                        else if (colorInMs.Key == msColor.YcOrPlatingYcColor5Key.Key)
                        {
                            msColor.YcOrPlatingYcColor5Key = ycOrMagazinMainNumbersToChange[colorInMs];
                        }
                        else if (colorInMs.Key == msColor.YcOrPlatingYcColor6Key.Key)
                        {
                            msColor.YcOrPlatingYcColor6Key = ycOrMagazinMainNumbersToChange[colorInMs];
                        }
                    }
                }
            }

            #endregion

            // States to rewrite: in recolor mode the recolor slim state and, if present, the
            // recolor design state; otherwise the technic and YC states that exist for each single
            // pattern.
            var lListOfStatesToReplaceYarnCarrierColors = new List<IStateDataBase>();
            if (recolorSlimStateMode)
            {
                lListOfStatesToReplaceYarnCarrierColors.Add(recolorSlimState);
                if (order.RecolorDesignState != null)
                {
                    lListOfStatesToReplaceYarnCarrierColors.Add(order.RecolorDesignState);
                }
            }
            else
            {
                foreach (var singlePattern in order.SinglePatterns)
                {
                    if (singlePattern.IsTechnicStateExisting)
                    {
                        lListOfStatesToReplaceYarnCarrierColors.Add(singlePattern.TechnicState);
                    }

                    if (singlePattern.IsYcStateExisting)
                    {
                        lListOfStatesToReplaceYarnCarrierColors.Add(singlePattern.YcState);
                    }
                }
            }

            // States are processed in parallel. Each iteration writes only to its own state and
            // its own flag array, and the mapping is only read.
            Parallel.ForEach(lListOfStatesToReplaceYarnCarrierColors, currentState =>
            {
                var recolorNeedleCount = currentState.NrOfNeedles;

                var defaultDataValues = currentState.DefaultNeedleData;
                var hasPilotChanged = false;
                var newPilotValue = Key16.Empty;
                // When the state's default front color is mapped, rows without their own YC
                // definition arrays get a new array filled with the new value.
                if (ycOrMagazinMainNumbersToChange.Keys.Contains(defaultDataValues.DefaultColorIndexFrontValue))
                {
                    newPilotValue = ycOrMagazinMainNumbersToChange[defaultDataValues.DefaultColorIndexFrontValue];
                    hasPilotChanged = true;
                }
                //in allen NDL und CNT-Farben ersetzten
                var listOfRows = currentState.Rows.ToArray(); //readonly, für foreach, keine Änderung anwenden
                // Indexed by key value; a true entry means the mapping holds that exact key.
                bool[] lColActive = new bool[0x0000FFFF]; //bool-Array statt HashSet aus Performancegründen

                foreach (var lColInKeyFromChangeDictionary in ycOrMagazinMainNumbersToChange.Keys)
                {
                    lColActive[lColInKeyFromChangeDictionary.Key] = true;
                }

                foreach (var stateRow in listOfRows)
                {
                    //switching YCDEF-NDL:
                    if (stateRow.UsedNeedleData.Contains(NeedleDataKind.YcDefinitionColorKeyFront))
                    {
                        var ycDefiF = stateRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                        for (int i = 0; i < recolorNeedleCount; i++)
                        {
                            // Only flagged needles are mapped. The flag uses the full key, so a
                            // shade whose own key is not in the mapping stays.
                            if (lColActive[ycDefiF[i].Key])
                                ycDefiF[i] = ycOrMagazinMainNumbersToChange[ycDefiF[i]];
                        }

                        stateRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefiF);
                    }
                    else if (hasPilotChanged)
                    {
                        // Create makes a new array in which every needle gets the new default
                        // value.
                        var ycDefFront = stateRow.Create<INeedleDataYcDefinitionColorKeyFrontRw>(NeedleDataKind.YcDefinitionColorKeyFront);
                        for (int i = 0; i < recolorNeedleCount; i++)
                            ycDefFront[i] = newPilotValue;
                        stateRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefFront);
                    }

                    //switching YCDEFREAR-NDL:
                    if (stateRow.UsedNeedleData.Contains(NeedleDataKind.YcDefinitionColorKeyRear))
                    {
                        var ycDefiR = stateRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                        for (int i = 0; i < recolorNeedleCount; i++)
                        {
                            if (lColActive[ycDefiR[i].Key])
                                ycDefiR[i] = ycOrMagazinMainNumbersToChange[ycDefiR[i]];
                        }

                        stateRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefiR);
                    }
                    else if (hasPilotChanged)
                    {
                        var ycDefRear = stateRow.Create<INeedleDataYcDefinitionColorKeyRearRw>(NeedleDataKind.YcDefinitionColorKeyRear);
                        for (int i = 0; i < recolorNeedleCount; i++)
                            ycDefRear[i] = newPilotValue;
                        stateRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefRear);
                    }

                    #region YC-Table-ControlData

                    // YC control data are touched only outside recolor mode. Matching entries are
                    // collected first, then removed, then added back with the new key, so the
                    // collection is not changed while it is being enumerated.
                    if (recolorSlimStateMode == false && stateRow.UsedControlData.Contains(ControlDataKind.Ycs)) //YC-table
                    {
                        var yc = stateRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        var copiedYcs1 = new List<IControlDataYcRw>();
                        var copiedYcs2 = new List<IControlDataYcRw>();
                        foreach (var colorToChange in yc.Where(item =>
                                     ycOrMagazinMainNumbersToChange.Keys.Contains(item.YcColorKey)))
                        {
                            var it2 = yc.GetYC(colorToChange.YcColorKey).GetWriteable();
                            copiedYcs2.Add(it2);

                            //get back in slimmode...
                            var it = yc.GetYC(colorToChange.YcColorKey).GetWriteable();
                            it.YcColorKey = ycOrMagazinMainNumbersToChange[colorToChange.YcColorKey];

                            copiedYcs1.Add(it);
                        }

                        foreach (var item in copiedYcs2)
                        {
                            yc.Remove(item);
                        }

                        foreach (var item in copiedYcs1)
                        {
                            yc.Add(item);
                        }

                        stateRow.Set(ControlDataKind.Ycs, yc);
                    }

                    #endregion
                }

            });

            if (recolorSlimStateMode)
            {
                if (recolorSlimState.GetAllYarnAreaData().Any())
                {
                    // The areas of every source key are captured before any area changes. Example:
                    // for A→B and B→C, the areas of B are read before A's areas receive B, so each
                    // area moves once.
                    Dictionary<Key16, List<IYarnAreaData>> parentGroupsToIgnore =
                        new Dictionary<Key16, List<IYarnAreaData>>();
                    foreach (var keyValuePair in ycOrMagazinMainNumbersToChange)
                    {
                        var sourceKey = keyValuePair.Key;
                        var yarnAreas = recolorSlimState.GetYcYarnAreaData(sourceKey).ToList();
                        parentGroupsToIgnore[sourceKey] = yarnAreas;
                    }
                    foreach (var keyValuePair in ycOrMagazinMainNumbersToChange)
                    {
                        var sourceKey = keyValuePair.Key;
                        var targetKey = keyValuePair.Value;
                        var ignoreSourceKeyItems = parentGroupsToIgnore[sourceKey];
                        foreach (var ycItemToCheck in ignoreSourceKeyItems)
                        {
                            // Without includeYarnAreasWithTechnicalColors, areas whose design
                            // color is a technic color keep their carrier.
                            if (includeYarnAreasWithTechnicalColors == false) //when palting-changes are made
                            {
                                var designColor = ycItemToCheck.DesignColorKey; //if designColor is itself a plating...
                                if (designColor.Key == Key16.Empty.Key ||
                                    designColor.GetTableColorType() !=
                                    TableColorTypes.TechnicColor) //-> don't change plating, because the source-plating has be changed previously.
                                {
                                    ycItemToCheck.RemoveYcOrMagazinKey(sourceKey);
                                    ycItemToCheck.AddYcOrMagazinKey(targetKey);
                                }
                            }
                            else
                            {
                                ycItemToCheck.RemoveYcOrMagazinKey(sourceKey);
                                ycItemToCheck.AddYcOrMagazinKey(targetKey);
                            }
                        }
                    }
                }
            }

            // Knit-in and knit-out are updated only in recolor mode, through the helper or per
            // single pattern.
            if (order.RecolorSlimState != null)
            {
                if (allRegionsRecolor != null)
                {
                    allRegionsRecolor.ReplaceYarnCarriers(ycOrMagazinMainNumbersToChange);
                    allRegionsRecolor.UpdateKnitInAndOut();
                }
                else
                {

                    var markKnit = DependencyInjectionFactory.GetInstance<IMarkKnitInAndKnitOut>();
                    foreach (var singlePattern in order.SinglePatterns)
                    {
                        markKnit.RecalculateDuringRecolor(singlePattern);
                    }
                }
            }

            // Usage is refreshed last, after all states and yarn areas hold the new keys.
            recolorSlimState?.UpdateUsedInformation();
        }

        /// <summary>
        /// Moves yarn areas of technic colors from the moved carrier to the destination. With
        /// technikColorKey, areas whose design main number equals that key's main number move. With
        /// 0, areas whose design main number equals the key of any technic color now assigned to
        /// the destination move. Callers run it after reassigning the technic colors, so those
        /// include the moved ones. A set recolor helper is told about the move too.
        /// </summary>
        private void UpdateYarnAreasForMovedTechnikColor(ITableItemRefYc movedYcTableItem,
            ITableItemRefYc destinationYcTableItem, IOrderData order, ushort technikColorKey = 0)
        {
            if (order != null && order.RecolorSlimState != null)
            {
                var recolorSlimState = order.RecolorSlimState;
                if (recolorSlimState.GetAllYarnAreaData().Any())
                {
                    // Snapshot of the moved carrier's areas, taken before any keys are swapped.
                    var yarnAreasOfMovedTechnicColor = recolorSlimState.GetYcYarnAreaData(movedYcTableItem.Key).ToList();
                    if (technikColorKey != 0)
                    {
                        foreach (var yarnArea in yarnAreasOfMovedTechnicColor)
                        {
                            if (yarnArea.DesignColorKey.GetColorKeyMainNumber() == ((Key16)technikColorKey).GetColorKeyMainNumber())
                            {
                                yarnArea.RemoveYcOrMagazinKey(movedYcTableItem.Key);
                                yarnArea.AddYcOrMagazinKey(destinationYcTableItem.Key);
                            }
                        }
                    }
                    else
                    {
                        foreach (var technicColorOfMovedYc in recolorSlimState.TableTechnicColorRecolor.Where(item => item.AssignedYarnCarrierKey.Key == destinationYcTableItem.Key.Key))
                        {
                            var technicColor = technicColorOfMovedYc.Key;
                            foreach (var yarnArea in yarnAreasOfMovedTechnicColor)
                            {
                                if (yarnArea.DesignColorKey.GetColorKeyMainNumber() == technicColor.Key)
                                {
                                    yarnArea.RemoveYcOrMagazinKey(movedYcTableItem.Key);
                                    yarnArea.AddYcOrMagazinKey(destinationYcTableItem.Key);
                                }
                            }
                        }
                    }
                }
                allRegionsRecolor?.UpdateYarnAreasForMovedTechnikcColor(movedYcTableItem.Key, destinationYcTableItem.Key);
            }
        }

        /// <summary>
        /// Writes ycDefinitionColor into the YC definition arrays of the given areas within the row
        /// range. For each row and each listed area, it reads the front definition key at the
        /// area's first needle, then replaces every front needle of that area holding the same key.
        /// The rear needle is the same index in a plain row. In a racking row it is the index minus
        /// the racking value, and it is skipped when outside 0..needleCount-1.
        /// </summary>
        private void SetNeedleData(IStateDataBase recolorSlimState, IList<uint> yarnAreasToSet, uint startRowIndex,
            uint endRowIndex, int needleCount, Key16 ycDefinitionColor)
        {
            for (uint i = startRowIndex; i <= endRowIndex; i++)
            {
                var currentRow = recolorSlimState.GetRowByIndex((int)i);
                // Occurrences lists the area ids present in the row; only rows containing a
                // selected area are touched.
                foreach (var areaId in currentRow.GetOrDefault<INeedleDataYarnArea>(NeedleDataKind.YarnArea).Occurrences)
                {
                    if (yarnAreasToSet.Contains(areaId))
                    {
                        var yarnAreaIds = currentRow.GetOrDefault<INeedleDataYarnArea>(NeedleDataKind.YarnArea);
                        var currentFrontColor = Key16.Empty;
                        var currentFrontDefinitionColors = currentRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                        var currentRearDefinitionColors = currentRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                        // A null racking value marks a row without racking, where front and rear
                        // indexes match.
                        var lControlData = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

                        //find color
                        for (int j = 0; j < needleCount; j++)
                        {
                            // Only needles that held the area's first front key are changed, so
                            // other keys inside the same area stay.
                            if (yarnAreaIds[j] == areaId)
                            {
                                currentFrontColor = currentFrontDefinitionColors[j];
                                break;
                            }
                        }

                        for (int j = 0; j < needleCount; j++)
                        {
                            if (currentFrontDefinitionColors[j].Key == currentFrontColor.Key && yarnAreaIds[j] == areaId)
                            {
                                currentFrontDefinitionColors[j] = ycDefinitionColor;
                                if (lControlData.Value == null)
                                    currentRearDefinitionColors[j] = ycDefinitionColor;

                                else
                                {
                                    //Handelt sich um eine Racking-Zeile --> Also muss zuerst die Startindizes berechnet werden.
                                    int shift = j - lControlData.Value.Value; //Differnz von Index im NDL-Feld und Rackingswert

                                    //Set only, if the opposite needle is also in specified range:
                                    //The state-editor can handle the case that no rear definition color is set
                                    if (shift >= 0 && shift < needleCount)
                                        currentRearDefinitionColors[shift] = ycDefinitionColor;
                                }
                            }
                        }
                        // Both arrays are written back for every matching area, even when only one
                        // changed.
                        currentRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, currentFrontDefinitionColors);
                        currentRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, currentRearDefinitionColors);
                    }
                }
            }

        }
    }
}
