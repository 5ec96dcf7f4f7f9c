/*
 * Keeps a pattern project's color parameter table in step with the color keys an order uses.
 * Update first drops empty non-technic entries and refreshes the used information of every
 * expanded state. It then adds default-filled entries for keys reported as used, for technic
 * colors that come from a sintral function, and for pattern colors used in an expanded state,
 * expanding plating and multi-system colors into their member keys. RemoveUnusedColors works the
 * other way and deletes entries whose key is gone from the color table or is found in no state,
 * recolor table, plating or multi-system color, or technic color. CreateItemWithDefaults builds
 * every new entry, with defaults picked by key.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data {
    public class UpdateColorParameterTable : IUpdateColorParameterTable {
        private readonly bool enableProtectionKnotSelection = true;
        /// <summary>
        /// Both bytes are 255, so 255 * 256 + 255 = 65535. RemoveUnusedColors never removes the
        /// entry with this key.
        /// </summary>
        private const ushort DefaultKey = 255 * 256 + 255;

        /// <summary>
        ///Add new color parameter to the Table if the key isn't in the table
        /// </summary>
        /// <param name="orderData"></param>
        public void Update(IOrderData orderData) {
            // There are no null checks here, so orderData, its pattern collection and the pattern
            // project must all be set.
            IPatternProjectData patternProjectData = orderData.PatternCollection.PatternProject;

            ITableRefColor colorTable = patternProjectData.TableColor;
            var colorParameterTable = patternProjectData.TableColorParameter;
            var ycTable = orderData.TableYc;
            ITableRefMultiSystemColor multiSystemTable = patternProjectData.TableMultiSystemColor;
            ITableRefPlatingColor platingTable = patternProjectData.TablePlatingColor;
            // The checker is resolved from the factory on every call, not stored in a field.
            IUsedFlagChecker usedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();

            // This cleanup runs before anything is added. An entry removed here for being empty
            // comes back with fresh defaults if one of the passes below finds its key used.
            RemovePatternColorsWithoutData(colorParameterTable);

            //ExpandedState has to be updated to get correct Yc and Colors
            foreach (var item in orderData.SinglePatterns) {
                // The refresh has to come before the used-key query and the color scan below,
                // because both read UsedInformation. Patterns with no expanded state are skipped.
                var state = item.ExpandedState;
                if (state != null) {
                    state.UpdateUsedInformation();
                }
            }

            // Each used key that has no entry gets a new one. The ContainsKey check keeps a key
            // from being added twice.
            var usedKeys = usedFlagChecker.GetUsedConfigurationYcColorsAndTechnicYarns(patternProjectData, orderData, false);
            foreach (var item in usedKeys) {
                if (!colorParameterTable.ContainsKey(item)) {
                    var colorParameterItem = CreateItemWithDefaults(colorParameterTable, item);
                    colorParameterTable.AddEmpty(colorParameterItem);
                }
            }


            // Only technic colors flagged as produced by a sintral function are added in this
            // pass. A new entry whose key equals 208 gets the clamp kind ClampOnStartEnd.
            var DummyOnKey = (Key16)(ushort)208;
            foreach (var item in ycTable.TableTechnicColor.Where(item => item.IsFromSintralFunction)) {
                var key = item.Key;
                if (!colorParameterTable.ContainsKey(key)) {
                    var colorParameterItem = CreateItemWithDefaults(colorParameterTable, key);
                    if (colorParameterItem.Key.Key == DummyOnKey.Key) {
                        colorParameterItem.Clamp.Kind = ClampKind.ClampOnStartEnd;
                    }
                    colorParameterTable.AddEmpty(colorParameterItem);
                }
            }

            // Keys are gathered here and added only after the scan. A key reached through several
            // plating or multi-system colors, or several patterns, is listed once.
            var colorKeysToAdd = new List<Key16>();
            // Color table keys that already have an entry are skipped, and so are the six excluded
            // color types. A remaining key counts only if some pattern's expanded state uses it.
            foreach (var item in colorTable) {
                if (!colorParameterTable.ContainsKey(item.Key)) {
                    TableColorTypes tableColorTypes = ColorTableKeyExtension.GetTableColorType(item.Key);
                    if (tableColorTypes != TableColorTypes.SpecialColor
                        && tableColorTypes != TableColorTypes.DefinitionColor
                        && tableColorTypes != TableColorTypes.JacquardColor
                        && tableColorTypes != TableColorTypes.MultiSystemYcColor
                        && tableColorTypes != TableColorTypes.PlatingYcColor
                        && tableColorTypes != TableColorTypes.PlaceHolderColor) {
                        // Note: Orders has been created or manipulated from other projects
                        // -> ColorParameterTable is broken

                        foreach (var pattern in orderData.SinglePatterns) {
                            var expandedState = pattern.ExpandedState;
                            if (expandedState != null && expandedState.UsedInformation.IsTableKeyUsed(TableKind.Color, item.Key)) {
                                // A plating color is not added itself; its member color keys are
                                // added instead. The break leaves the pattern loop, because the
                                // members do not change from one pattern to the next.
                                if (tableColorTypes == TableColorTypes.PlatingColor) {
                                    foreach (var platingKey in platingTable[item.Key].ColorKeys) {
                                        if (!colorParameterTable.ContainsKey(platingKey) && !colorKeysToAdd.Contains(platingKey)) {
                                            colorKeysToAdd.Add(platingKey);
                                        }
                                    }
                                    break;
                                } else if (tableColorTypes == TableColorTypes.MultiSystemColor) {
                                    // The members of a multi-system color are added in place of
                                    // the color. A member that is itself a plating color is
                                    // expanded one level further into its own member keys.
                                    foreach (var multiSystemKey in multiSystemTable[item.Key].ColorKeys) {
                                        if (ColorTableKeyExtension.GetTableColorType(multiSystemKey) == TableColorTypes.PlatingColor) {
                                            foreach (var platingItemKey in platingTable[multiSystemKey].ColorKeys) {
                                                if (!colorParameterTable.ContainsKey(platingItemKey) && !colorKeysToAdd.Contains(multiSystemKey)) {
                                                    colorKeysToAdd.Add(platingItemKey);
                                                }
                                            }
                                        } else {
                                            if (!colorParameterTable.ContainsKey(multiSystemKey) && !colorKeysToAdd.Contains(multiSystemKey)) {
                                                colorKeysToAdd.Add(multiSystemKey);

                                            }
                                        }
                                    }
                                    break;
                                } else {
                                    // Any other type adds its own key. There is no break, so the
                                    // remaining patterns are still visited, but the Contains
                                    // checks keep the key in the list only once.
                                    if (!colorParameterTable.ContainsKey(item.Key) && !colorKeysToAdd.Contains(item.Key)) {
                                        colorKeysToAdd.Add(item.Key);
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // This checks the table again before adding, so a key listed earlier that already has
            // an entry is left alone.
            foreach (var item in colorKeysToAdd) {
                if (!colorParameterTable.ContainsKey(item)) {
                    var colorParameterItem = CreateItemWithDefaults(colorParameterTable, item);
                    colorParameterTable.AddEmpty(colorParameterItem);
                }
            }

            if (enableProtectionKnotSelection) {
                return;
            }
            var protectionKnotKeys = new HashSet<Key16>();
            foreach (var patternData in orderData.SinglePatterns) {
                if (patternData.Configuration.ProtectionRowColorKey.Key != Key16.Empty.Key) {
                    if (colorKeysToAdd.Contains(patternData.Configuration.ProtectionRowColorKey)) {
                        continue;
                    }
                    protectionKnotKeys.Add(patternData.Configuration.ProtectionRowColorKey);
                }
                if (patternData.Configuration.ProtectionRowColor2Key.Key != Key16.Empty.Key) {
                    if (!colorKeysToAdd.Contains(patternData.Configuration.ProtectionRowColor2Key)) {
                        protectionKnotKeys.Add(patternData.Configuration.ProtectionRowColor2Key);
                    }
                }
            }
            foreach (var key in protectionKnotKeys) {
                if (colorParameterTable.ContainsKey(key)) {
                    // Protect Knot 
                    colorParameterTable[key].KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = null;
                }
            }
        }

        /// <summary>
        /// Removes unused colors in the <paramref name="colorParameterTable"/>. Including Sintral-Colors.
        /// </summary>
        /// <param name="colorTable">The color table.</param>
        /// <param name="colorParameterTable">The color parameter table.</param>
        /// <param name="ycTableRef">The table reference from <see cref="IOrderData.TableYc"/>.</param>
        public void RemoveUnusedColors(ITableRefColor colorTable, ITableRefColorParameter colorParameterTable, ITableRefYc ycTableRef) {
            // colorTable is used before the null check below, so it must not be null.
            ITableRefMultiSystemColor multiSystemTable = colorTable.PatternProject.TableMultiSystemColor;
            ITableRefPlatingColor platingTable = colorTable.PatternProject.TablePlatingColor;

            // With no yc table or no order, nothing is removed.
            if (ycTableRef == null || ycTableRef.Order == null) {
                return;
            }

            // Usage is checked against the single patterns of every order in the pattern
            // collection, not only those of ycTableRef.Order.
            var patterns = new List<ISinglePatternData>();
            foreach (var order in ycTableRef.Order.PatternCollection.Orders) {
                foreach (var pattern in order.SinglePatterns) {
                    patterns.Add(pattern);
                }
            }

            // The table is copied before the loop, so entries can be removed while iterating.
            foreach (ITableItemRefColorParameter colorParameterItem in colorParameterTable.ToList()) {
                if (colorParameterItem.Key.Key == DefaultKey) {
                    continue;//Don't change defaults
                }

                //Check Color if color exists
                if (!colorTable.ContainsKey(colorParameterItem.Key)) {
                    colorParameterTable.Remove(colorParameterItem);
                    continue; //Color doesn't exists so no need to continue check
                }

                //Check if colour is used in pattern or expandedState
                bool useColor = false;
                // A key counts as used if any pattern's design state or expanded state uses it. If
                // that pattern's order has no recolor slim state, the pattern's yc state is
                // checked as well.
                foreach (var pattern in patterns) {
                    if (pattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.Color, colorParameterItem.Key)) {
                        useColor = true;
                        break;
                    }

                    var expandedState = pattern.ExpandedState;
                    if (expandedState != null && expandedState.UsedInformation.IsTableKeyUsed(TableKind.Color, colorParameterItem.Key)) {
                        useColor = true;
                        break;
                    }

                    if (pattern.Order.RecolorSlimState == null) {
                        var binding = pattern.YcState;
                        if (binding != null && binding.UsedInformation.IsTableKeyUsed(TableKind.Color, colorParameterItem.Key)) {
                            useColor = true;
                            break;
                        }
                    }
                }

                //sintral
                if (!useColor) {
                    // A key still unused is looked up in each order's recolor slim state. A match
                    // counts as a sintral color and keeps the entry, with one exception. For
                    // multi-system yc and plating yc colors, the key is rebuilt from its main
                    // number with 0 as the last part. If the recolor table maps that key to an
                    // assigned yarn color, the match does not count.
                    foreach (var orderItem in ycTableRef.Order.PatternCollection.Orders) {
                        var recolorSlimState = orderItem.RecolorSlimState;
                        if (recolorSlimState != null && recolorSlimState.UsedInformation.IsTableKeyUsed(TableKind.Color, colorParameterItem.Key)) {
                            bool isSintralColor = true;
                            // Plating colors and any type not listed keep isSintralColor true, so
                            // a match in the recolor state is enough to keep them.
                            switch (ColorTableKeyExtension.GetTableColorType(colorParameterItem.Key)) {
                                case TableColorTypes.PlatingColor:
                                    break;
                                case TableColorTypes.MultiSystemYcColor:
                                case TableColorTypes.PlatingYcColor:
                                    var platingKey = ColorTableKeyExtension.CreateColorKey(colorParameterItem.Key,
                                        ColorTableKeyExtension.GetColorKeyMainNumber(colorParameterItem.Key), 0);
                                    if (recolorSlimState.TableYcRecolor.TryGetValue(platingKey, out var ycItem)) {
                                        if (ycItem.AssignedYarnColor.Key != Key16.Empty.Key) {
                                            isSintralColor = false;
                                        }
                                    }
                                    break;
                            }

                            if (isSintralColor) {
                                useColor = true;
                                break;
                            }
                        }
                    }
                }

                if (!useColor) {
                    //Condition above makes sure that all System- and Plating-Colors aren't used in config
                    foreach (var item in multiSystemTable) {
                        foreach (var colorItem in item.ColorKeys) {
                            if (ColorTableKeyExtension.GetTableColorType(colorItem) == TableColorTypes.PlatingColor) {
                                foreach (var platingItem in platingTable[colorItem].ColorKeys) {
                                    if (colorParameterItem.Key.Key == platingItem.Key) {
                                        useColor = true;
                                        break;
                                    }
                                }

                                continue;
                            }
                            if (colorParameterItem.Key.Key == colorItem.Key) {
                                useColor = true;
                                break;
                            }
                        }
                    }
                    foreach (var platingItem in platingTable) {
                        foreach (var colorKey in platingItem.ColorKeys) {
                            if (colorParameterItem.Key.Key == colorKey.Key) {
                                useColor = true;
                                break;
                            }
                        }
                    }
                }

                if (!useColor) {
                    //Check if color is yarn colors
                    if (ycTableRef.ContainsKey(colorParameterItem.Key)) {
                        // A key found in the yc table is kept, without the final check, when the
                        // technic color assigned to it as yarn carrier comes from a sintral
                        // function.
                        var item = ycTableRef.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == colorParameterItem.Key.Key);
                        if (item != null && item.IsFromSintralFunction) {
                            continue;
                        }
                    }

                    //Check if color is color from technic
                    if (ycTableRef.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key != Key16.Empty.Key
                        && item.Key.Key == (byte)colorParameterItem.Key.Key) == null) {
                        colorParameterTable.Remove(colorParameterItem);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the specified <paramref name="itemsToRemove"/>.
        /// </summary>
        /// <param name="colorParameterTable">The color parameter table.</param>
        /// <param name="itemsToRemove">The items to remove.</param>
        public void RemoveColors(ITableRefColorParameter colorParameterTable, IList<ITableItemRefColorParameter> itemsToRemove) {
            // The list is copied before the loop, so it is not enumerated while the table changes.
            // Each item is removed from the table by its key.
            foreach (var item in itemsToRemove.ToList()) {
                colorParameterTable.Remove(item.Key);
            }
        }

        /// <summary>
        /// Removes pattern colors when color is empty
        /// </summary>
        /// <param name="colorParameterTable">The color parameter table.</param>
        private void RemovePatternColorsWithoutData(ITableRefColorParameter colorParameterTable) {
            // The table is copied so entries can be removed during the loop. Technic colors stay
            // even when empty; every other empty entry is removed.
            foreach (var colorParameterItem in colorParameterTable.ToList()) {
                var colorKeyType = colorParameterItem.Key.GetTableColorType();
                if (colorKeyType != TableColorTypes.TechnicColor && colorParameterItem.IsEmpty) {
                    colorParameterTable.Remove(colorParameterItem.Key);
                }
            }
        }

        /// <summary>
        /// The new item is created by the table and given its key, but not added. Every caller
        /// passes it to AddEmpty itself.
        /// </summary>
        private ITableItemRefColorParameter CreateItemWithDefaults(ITableRefColorParameter colorParameterTable, Key16 keyForNewItem) {
            ITableItemRefColorParameter newItem = colorParameterTable.CreateItem();
            newItem.Key = keyForNewItem;

            // Defaults are applied only when GetColorKeyMainNumber returns the key unchanged. Keys
            // 208 and 211 get ClampOnStartEnd.
            if (ColorTableKeyExtension.GetColorKeyMainNumber(keyForNewItem) == keyForNewItem.Key) {
                switch (keyForNewItem.Key) {
                    case 208:
                    case 211:
                    {
                        newItem.Clamp.Kind = ClampKind.ClampOnStartEnd;
                    }
                    break;
                    // These keys get empty knitting elements for knit-in, knit-out, and the begin
                    // and end binding or knot. Keys not listed keep whatever CreateItem set.
                    case 201:
                    case 202:
                    case 205:
                    case 206:
                    case 207:
                    case 209:
                    case 210:
                    case 212:
                    {
                        newItem.KnitIn.KnittingElement = KeKey16.Empty;
                        newItem.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = KeKey16.Empty;
                        newItem.KnitOut.KnittingElement = KeKey16.Empty;
                        newItem.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = KeKey16.Empty;
                    }
                    break;
                }
            }

            return newItem;
        }
    }
}
