using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorTableKeyExtension;

namespace Phx.Components.Technic {
    #region Publicly used types and extensions

    /// <summary>
    /// Static helpers that classify a colour key and report whether its member colours are valid.
    /// Every check returns a ColorKind value; callers test it with IsOk.
    /// </summary>
    internal static class ColorChecker {
        #region Enums
        /// <summary>
        /// This enum contains all kinds of valid (not erroneous) results for the color check:
        /// </summary>
        internal enum ColorKind {
            OK,
            MsOkMagazinOrYC,
            MsOkYarnColor,
            MsOkPlatingYarnColors,
            MsOkPlatingYcColors,
            Plating,

            MSErrorWrongNumberOfColors,
            MSErrorDifferentYarnColors,
            MsErrorSameMagazinOrYcColorMoreThanOnce,
            MsErrorPlatingWrong,
            MsErrorWrongColorCombination,
            MsErrorWrongYCForMachine,
            PtErrorWrongNumberOfColors,
            PtErrorIdenticalColors,
            PtErrorWrongColorCombination,
            PtErrorWrongYCForMachine,
            KWErrorYarnColorNotAllowed,
            KWErrorYarnColorNotAllowedInPlatingColor,
            KWErrorMultisystemColorNotAllowed
        }

        /// <summary>
        /// Only OK, Plating and the four MsOk values count as success. All error kinds return false.
        /// </summary>
        internal static bool IsOk(this ColorKind kind) {
            switch (kind) {
                case ColorKind.OK:
                case ColorKind.MsOkMagazinOrYC:
                case ColorKind.MsOkYarnColor:
                case ColorKind.MsOkPlatingYarnColors:
                case ColorKind.MsOkPlatingYcColors:
                case ColorKind.Plating:
                    return true;
                default:
                    // error:
                    return false;
            }
        }
        #endregion

        #region Check Methods
        /// <summary>
        /// Checks the given color and returns the result.
        /// </summary>
        /// <remarks>Unfinished colors (marked as new colors) are not checked at all. Wrong YC colors from here are not compatible with the current machine. That is
        /// because every time the machine changes the pattern is loaded new and then the table is translated. In that case the initial translated yc colors show up
        /// wrong even if they are translated to the right yc colors.
        /// So in practice this error only shows up when the colors are created after the pattern is loaded. In that case the message can be important to inform the user
        /// what to do. </remarks>
        /// <param name="order">The order that stores the tables or color tables that should be checked.</param>
        /// <param name="colorKey">The color key that should be checked.</param>
        /// <param name="KWMode">If true, yarn colors and multisystem colors are not allowed.</param>
        /// <param name="wrongYcNames">For the wrong Yc colors in multisystem and plating colors.</param>
        /// <returns>The checkresult, wrongYcNames can be NULL or have content depending on the result.</returns>
        internal static ColorKind CheckMemberColors(IOrderData order, Key16 colorKey, bool KWMode, out string wrongYcNames) {
            // Stays null unless a yarn carrier check fails. When one fails, it holds the
            // comma-separated names of the carriers that failed.
            wrongYcNames = null;
            TableColorTypes type = colorKey.GetTableColorType();
            Key16[] msColorKeys = null;
            Key16[] ptColorKeys = null;
            // Each case fills at most one of msColorKeys or ptColorKeys. The check further down
            // picks its branch by whether msColorKeys is null.
            switch (type) {
                case TableColorTypes.None:
                case TableColorTypes.YarnCarrierColor:
                case TableColorTypes.MagazinColor:
                case TableColorTypes.TechnicColor:
                case TableColorTypes.SpecialColor:
                case TableColorTypes.JacquardColor:
                    // single color that is always ok!
                    return ColorKind.OK;

                case TableColorTypes.YarnColor:
                    if (KWMode) { return ColorKind.KWErrorYarnColorNotAllowed; }
                    return ColorKind.OK;

                case TableColorTypes.PlatingYcColor:
                    // Without a RecolorSlimState, ptColorKeys stays null and the plating branch
                    // returns without checking any members.
                    if (order.RecolorSlimState != null) {
                        ptColorKeys = order.RecolorSlimState.TablePlatingYarnCarrierRecolor[colorKey].NonZeroYcColorKeys.ToArray(); // OK
                    } // else: not available anyway
                    break;

                case TableColorTypes.PlatingColor:
                    ITableRefPlatingColor TblPt = order.PatternCollection.PatternProject.TablePlatingColor;
                    if (TblPt.ContainsKey(colorKey)) {
                        ptColorKeys = TblPt[colorKey].ColorKeys.ToArray();
                    } else {
                        // An unknown key becomes an empty member list. That gives zero members,
                        // which the range check below reports as PtErrorWrongNumberOfColors.
                        ptColorKeys = new Key16[0]; // Number of member colors = 0 => NonEmptyPlatingColorMembers = 0
                    }
                    break;

                case TableColorTypes.MultiSystemColor:
                    if (KWMode) { return ColorKind.KWErrorMultisystemColorNotAllowed; }

                    ITableRefMultiSystemColor TblMs = order.PatternCollection.PatternProject.TableMultiSystemColor;
                    if (TblMs.ContainsKey(colorKey)) {
                        msColorKeys = TblMs[colorKey].ColorKeys.ToArray();
                    } else {
                        // An unknown key gives zero members, which the range check below reports
                        // as MSErrorWrongNumberOfColors.
                        msColorKeys = new Key16[0]; // Number of member colors = 0 => NonEmptyMultiSystemColorMembers = 0
                    }
                    break;

                case TableColorTypes.MultiSystemYcColor:
                    if (KWMode) { return ColorKind.KWErrorMultisystemColorNotAllowed; }
                    // If there is no recolor state, msColorKeys stays null, so this key falls
                    // through to the plating branch.
                    if (order.RecolorSlimState != null) {
                        msColorKeys = order.RecolorSlimState.TableMultiSystemYarnCarrierRecolor[colorKey].NonZeroYcOrPlatingYcColorKeys.ToArray(); // OK
                    }
                    break;

                default: // should never happen actually.
                    break;
            }
            if (msColorKeys != null) {
                // ====================================
                //       check Multisystem color
                // ====================================

                int numberOfMembers = NumberOfValidColors(msColorKeys);

                // A mixed colour needs 2 to 6 non-empty members. Empty keys are not counted, so
                // the array may be longer than that.
                if (numberOfMembers < 2 || numberOfMembers > 6) {
                    return ColorKind.MSErrorWrongNumberOfColors;
                }

                // the current check:
                // all member colors must be either yarn or all must be magazine/yc/technik alone:
                // -> that means: if two colors are different then no mixed colors are used, and depending on the machine the right value will be used
                // translated colors will give even more advanced colors - no need to check every possible value!

                wrongYcNames = FindInvalidYcMemberColors(order, msColorKeys);
                // The yarn carrier check runs before the type checks, so a carrier that fails on
                // this machine is reported ahead of any combination error.
                if (wrongYcNames != null && wrongYcNames.Length > 0) {
                    return ColorKind.MsErrorWrongYCForMachine;
                }
                // This second pass checks the carriers inside plating members one level down, so a
                // bad carrier nested in a plating member is also caught.
                wrongYcNames = FindInvalidYcMemberColorsOfMSPlatingColor(order, msColorKeys);
                if (wrongYcNames != null && wrongYcNames.Length > 0) {
                    return ColorKind.MsErrorWrongYCForMachine;
                }

                // check if all colors are yarn colors:
                if (ContainsOnlyYarnColors(msColorKeys)) {
                    // Members that are all yarn colours must be one identical yarn colour. Mixing
                    // different yarns is reported as an error.
                    if (AllValidColorsAreIdentical(msColorKeys)) {
                        return ColorKind.MsOkYarnColor;
                    }
                    return ColorKind.MSErrorDifferentYarnColors;
                }
                if (ContainlsOnlyMagazinOrYcOrTechnikColors(msColorKeys)) {
                    // Carrier, magazine and technic members must each be distinct. Duplicates are
                    // compared by their main number, so recolor bits are ignored.
                    if (ContainsEveryValidColorOnlyOnce(msColorKeys)) {
                        return ColorKind.MsOkMagazinOrYC;
                    }
                    return ColorKind.MsErrorSameMagazinOrYcColorMoreThanOnce;
                }

                // Case  1:  Only yarncolors
                // Case  2:  No plating colors but Y and M or all Y and all M (for this case no YC check here!)
                // OK: 1 or 2

                // Case  4:  Only plating with valid colors and with melange colors
                // Case  5:  Only plating with valid colors but no melange colors
                // OK: 4 or 5

                if (ContainlsOnlyPlatingColors(msColorKeys)) {
                    // A plating-only mix is valid in two forms. The first is the same plating
                    // colour repeated, where its members are yarn colours only.
                    if (AllValidColorsAreIdentical(msColorKeys) && FirstValidColorContainsOnlyYarnColors(order, msColorKeys)) {
                        return ColorKind.MsOkPlatingYarnColors;
                    }
                    // The second form is distinct plating colours that each hold the same number
                    // of distinct carrier or magazine members.
                    if (ContainsEveryValidColorOnlyOnce(msColorKeys) && AllColorsContainTheSameNumberOfYcOrMagazinColors(order, msColorKeys)) {
                        return ColorKind.MsOkPlatingYcColors;
                    }
                    return ColorKind.MsErrorPlatingWrong;
                }

                // all other combinations are illegal:
                // -> melange in melange
                // -> melange in plating
                // -> magazine in melange
                return ColorKind.MsErrorWrongColorCombination;
            } else {
                // ====================================
                //         check Plating color
                // ====================================

                if (ptColorKeys == null) {
                    return ColorKind.OK; // member colors not available, nothing to check
                }
                int numberOfMembers = NumberOfValidColors(ptColorKeys);
                // A plating colour needs 1 to 8 non-empty members.
                if (numberOfMembers < 1 || numberOfMembers > 8) {
                    return ColorKind.PtErrorWrongNumberOfColors;
                }
                // The type check runs before the carrier and duplicate checks, so nested mixed or
                // plating members are reported as a wrong combination first.
                if (!ContainsOnlyValidPlatingColorMembers(ptColorKeys)) {
                    return ColorKind.PtErrorWrongColorCombination;
                }
                wrongYcNames = FindInvalidYcMemberColors(order, ptColorKeys);
                if (wrongYcNames != null && wrongYcNames.Length > 0) {
                    return ColorKind.PtErrorWrongYCForMachine;
                }
                if (!ContainsEveryColorOnlyOnce(ptColorKeys)) {
                    return ColorKind.PtErrorIdenticalColors;
                }
                // In KW mode any yarn member is rejected. Checking for melange alone would let
                // metallic yarn through.
                if ((KWMode) && (ContainsYarnColor(ptColorKeys))) { // We cannot use Kw mode check contains melange because this doesn't catch metallic yarn
                    return ColorKind.KWErrorYarnColorNotAllowedInPlatingColor; // -> maybe this should be allowed without quantities, but at command level we have to block jacquard without care for Metallic yarn
                }
                return ColorKind.Plating;
            }
        }

        /// <summary>
        /// All colors contain a list of YCs or Magazin colors. For the colors to be valid this count must be the same for all YC or Magazin members of an mixed or plating color.
        /// </summary>
        private static bool AllColorsContainTheSameNumberOfYcOrMagazinColors(IOrderData order, Key16[] msColorKeys) {
            // This set collects carrier and magazine keys across all plating members, so one
            // carrier used in two members makes the check fail.
            HashSet<ushort> AllUsedYcOrMagazinColors = new HashSet<ushort>();
            // The value -1 means no member has been counted yet. The first counted member sets the
            // count that every later member must match.
            int countOfYcOrMagazinColorsInEveryColor = -1;
            ITableRefPlatingColor PlatingColorTable = order.PatternCollection.PatternProject.TablePlatingColor;
            // The recolor table is used when a recolor state exists. Otherwise the order's own
            // table is used. The other lookups below follow the same rule.
            ITableRefPlatingYarnCarrier PlatingYarnCarrierTable = order.RecolorSlimState != null ? order.RecolorSlimState.TablePlatingYarnCarrierRecolor : order.TablePlatingYarnCarrier;
            foreach (Key16 colorKey in msColorKeys) {
                if (colorKey.Key != Key16.Empty.Key) {
                    TableColorTypes type = colorKey.GetTableColorType();
                    Key16[] ptColorKeys;
                    switch (type) {
                        case TableColorTypes.PlatingYcColor:
                            ptColorKeys = PlatingYarnCarrierTable[colorKey].NonZeroYcColorKeys.ToArray();
                            break;
                        case TableColorTypes.PlatingColor:
                            ptColorKeys = PlatingColorTable[colorKey].ColorKeys.ToArray();
                            break;
                        default:
                            return false; //should not happen due to previous error check. 
                    }

                    int countOfYcOrMagazinColorsInPlating = 0;
                    foreach (Key16 memberColorKey in ptColorKeys) {
                        // Member lists end at the first empty key. Any keys after it are ignored.
                        if (memberColorKey.Key == Key16.Empty.Key) {
                            break;
                        }
                        ++countOfYcOrMagazinColorsInPlating;
                        TableColorTypes memberColorType = memberColorKey.GetTableColorType();
                        if (memberColorType == TableColorTypes.MagazinColor || memberColorType == TableColorTypes.YarnCarrierColor) {
                            if (!AllUsedYcOrMagazinColors.Add(memberColorKey.Key)) {
                                return false; // a yc color must only used in one color, otherwise you can not find it to program it.
                                              // So this case was already detected but it should be relatively safe to keep the check here.
                            }                                                   //(plus it does not break if we have an pattern error earlier than expected)
                        } else {
                            return false; // wrong color combination (already detected) or wrong yarn color for the jacquard.
                        }
                    }

                    // => all viable colors should contain the same number of colors so that they can programmed together.
                    if (countOfYcOrMagazinColorsInEveryColor < 0) {
                        countOfYcOrMagazinColorsInEveryColor = countOfYcOrMagazinColorsInPlating;
                    } else if (countOfYcOrMagazinColorsInEveryColor != countOfYcOrMagazinColorsInPlating) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Check for right machine yarn carrier with Multisystem colors. Only check the non empty color keys or the first color from the array if eall are empty.
        /// </summary>
        private static string FindInvalidYcMemberColorsOfMSPlatingColor(IOrderData order, Key16[] msColorKeys) {

            // This set stops a carrier used in several plating members from being named more than
            // once in the result.
            HashSet<ushort> yarnCarrierKeysAlreadceCheckedForMachine = new HashSet<ushort>();
            string wrongYcName = null;
            //We need the recoloring table because this is the colortable saved at the order, so it contains the recolored yarn colors with with user 
            //translations because they can not be translated + we can't translate metallic yarn what is often used. A metallic yarn can just be yarn, nothing else.
            //=> no extra check needed, done by pattern check color only tables.
            ITableRefPlatingColor PlatingColorTable = order.PatternCollection.PatternProject.TablePlatingColor;
            ITableRefPlatingYarnCarrier PlatingYarnCarrierTable = order.RecolorSlimState != null ? order.RecolorSlimState.TablePlatingYarnCarrierRecolor : order.TablePlatingYarnCarrier;
            ITableRefYc YctTable = order.RecolorSlimState != null ? order.RecolorSlimState.TableYcRecolor : order.TableYc;
            foreach (Key16 colorKey in msColorKeys) {
                if (colorKey.Key != Key16.Empty.Key) {
                    TableColorTypes type = colorKey.GetTableColorType();
                    Key16[] ptColorKeys = null;
                    switch (type) {
                        case TableColorTypes.PlatingYcColor:
                            ptColorKeys = PlatingYarnCarrierTable[colorKey].NonZeroYcColorKeys.ToArray();
                            break;
                        case TableColorTypes.PlatingColor:
                            ptColorKeys = PlatingColorTable[colorKey].ColorKeys.ToArray();
                            break;
                    }

                    if (ptColorKeys != null) {
                        foreach (Key16 memberColorKey in ptColorKeys) {
                            if (memberColorKey.Key == Key16.Empty.Key) {
                                break;
                            }
                            if (memberColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor) {
                                if (!YctTable[memberColorKey].IsValidForCurrentMachine) {
                                    if (yarnCarrierKeysAlreadceCheckedForMachine.Add(memberColorKey.Key)) { // only count once if the same yc is used multiple times.
                                        // The name is looked up by the low byte of the key only.
                                        string memberName = ColorFactory.GetNameForColorIndex(memberColorKey.Key & 0x00FF, YctTable);
                                        if (wrongYcName == null) {
                                            wrongYcName = memberName;
                                        } else {
                                            wrongYcName += ", " + memberName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return wrongYcName;
        }

        /// <summary>
        /// Returns if the first color in the list is a plating color with only yarn colors in it.
        /// </summary>
        private static bool FirstValidColorContainsOnlyYarnColors(IOrderData order, Key16[] msColorKeys) {
            ITableRefPlatingColor PlatingColorTable = order.PatternCollection.PatternProject.TablePlatingColor;
            ITableRefPlatingYarnCarrier PlatingYarnCarrierTable = order.RecolorSlimState != null ? order.RecolorSlimState.TablePlatingYarnCarrierRecolor : order.TablePlatingYarnCarrier;
            foreach (Key16 colorKey in msColorKeys) {
                if (colorKey.Key != Key16.Empty.Key) {
                    TableColorTypes type = colorKey.GetTableColorType();
                    Key16[] ptColorKeys;
                    switch (type) {
                        case TableColorTypes.PlatingYcColor:
                            ptColorKeys = PlatingYarnCarrierTable[colorKey].NonZeroYcColorKeys.ToArray();
                            break;
                        case TableColorTypes.PlatingColor:
                            ptColorKeys = PlatingColorTable[colorKey].ColorKeys.ToArray();
                            break;
                        default:
                            return false;
                    }
                    foreach (Key16 memberColorKey in ptColorKeys) {
                        if (memberColorKey.Key == Key16.Empty.Key) {
                            break;
                        }
                        if (memberColorKey.GetTableColorType() != TableColorTypes.YarnColor) {
                            return false;
                        }
                    }
                    // Only the first non-empty member is checked. The caller has already made sure
                    // that all valid members are identical.
                    return true;
                }
            }

            return true;
        }

        private static bool ContainsOnlyYarnColors(Key16[] colorKeys) {
            foreach (Key16 colorKey in colorKeys) {
                TableColorTypes TableTyp = colorKey.GetTableColorType();
                // This relies on the enum order: every type declared after YarnColor is rejected.
                // Reordering TableColorTypes would change the result.
                if (TableTyp > TableColorTypes.YarnColor) {
                    return false;
                }
            }
            return true;
        }

        private static bool ContainlsOnlyMagazinOrYcOrTechnikColors(Key16[] colorKeys) {
            foreach (Key16 colorKey in colorKeys) {
                TableColorTypes tableType = colorKey.GetTableColorType();
                switch (tableType) {
                    // None lets empty slots pass this check.
                    case TableColorTypes.None:
                    case TableColorTypes.YarnCarrierColor:
                    case TableColorTypes.MagazinColor:
                    case TableColorTypes.TechnicColor: // Yarn carrier, magazin, technik colors is ok, but not all other colors
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        private static bool ContainlsOnlyPlatingColors(Key16[] colorKeys) {
            foreach (Key16 colorKey in colorKeys) {
                TableColorTypes TableTyp = colorKey.GetTableColorType(); // only platiung colors are ok, but not all other colors
                switch (TableTyp) {
                    // None lets empty slots pass, so a mix of plating colours may still contain
                    // unused positions.
                    case TableColorTypes.None:
                    case TableColorTypes.PlatingYcColor:
                    case TableColorTypes.PlatingColor:
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        private static bool AllValidColorsAreIdentical(Key16[] colorKeys) {
            // The first non-empty key becomes the reference value. Empty keys are skipped, so an
            // all-empty array counts as identical.
            ushort key = Key16.Empty.Key;
            foreach (Key16 colorKey in colorKeys) {
                if (colorKey.Key != Key16.Empty.Key) {
                    if (key == Key16.Empty.Key) {
                        key = colorKey.Key;
                    } else {
                        if (key != colorKey.Key) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private static bool ContainsEveryValidColorOnlyOnce(Key16[] colorKeys) {

            // Each non-empty key is compared with all the keys before it. This costs O(n²), which
            // is fine for at most 6 members.
            for (int i = 1; i < colorKeys.Length; ++i) {
                ushort untestedColorKey = colorKeys[i].GetColorKeyMainNumber(); // remove recolor bits with multisystem color and remove color selector with multicolors.
                if (untestedColorKey != Key16.Empty.Key) {
                    for (int j = 0; j < i; ++j) {
                        ushort validColorKey = colorKeys[j].GetColorKeyMainNumber();
                        if (untestedColorKey == validColorKey) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private static bool ContainsEveryColorOnlyOnce(Key16[] colorKeys) {

            for (int i = 1; i < colorKeys.Length; ++i) {
                ushort untestedColorKey = colorKeys[i].Key;
                if (untestedColorKey != Key16.Empty.Key) {
                    TableColorTypes tableType = ((Key16)untestedColorKey).GetTableColorType();
                    switch (tableType) {
                        case TableColorTypes.YarnColor:
                        case TableColorTypes.YarnCarrierColor:
                        case TableColorTypes.MagazinColor:
                        case TableColorTypes.TechnicColor:
                            break; // all these colors are valid single colors with no subcolors - check them also!
                                   //  TableColorTypes.MagazinColor is actually not possible but in a case of a bug it should check the right behaviour.
                        case TableColorTypes.None:
                        case TableColorTypes.PlatingYcColor:
                        case TableColorTypes.PlatingColor:
                        case TableColorTypes.MultiSystemColor:
                        case TableColorTypes.MultiSystemYcColor:
                        case TableColorTypes.SpecialColor:
                        case TableColorTypes.JacquardColor:
                        default:
                            continue; // should not happen anyway because of previous error checks 
                    }
                    for (int j = 0; j < i; ++j) {
                        ushort validColorKey = colorKeys[j].Key;
                        // Only the low byte is compared. Two single colours of different types
                        // with the same index therefore count as duplicates.
                        if ((untestedColorKey & 0x00FF) == (validColorKey & 0x00FF)) {
                            return false;
                        }
                    }

                }
            }
            return true;
        }
        private static bool ContainsOnlyValidPlatingColorMembers(Key16[] colorKeys) {
            // Every member, including the first, has its type checked here.
            for (int i = 0; i < colorKeys.Length; ++i) {
                ushort untestedColorKey = colorKeys[i].Key;
                if (untestedColorKey != Key16.Empty.Key) {
                    TableColorTypes tableType = ((Key16)untestedColorKey).GetTableColorType();
                    switch (tableType) {
                        // Multisystem stuff in plating is not allowed:
                        case TableColorTypes.None:
                        case TableColorTypes.PlatingYcColor:
                        case TableColorTypes.PlatingColor:
                        case TableColorTypes.MultiSystemColor:
                        case TableColorTypes.MultiSystemYcColor:
                        case TableColorTypes.SpecialColor:
                        case TableColorTypes.JacquardColor:
                            return false;
                    }
                }
            }
            return true;
        }
        /// <returns>A string with all the yarn carrier names separated by comma that do not work on the used machine.
        /// The check should also include bigger machines over the only existing prototype 3 but in the moment only the prototype 3 / 4 with jacquard is used!</returns>
        private static string FindInvalidYcMemberColors(IOrderData order, Key16[] colorKeys) {
            string wrongYcNames = null;
            ITableRefYc YctTable = order.RecolorSlimState != null ? order.RecolorSlimState.TableYcRecolor : order.TableYc;

            foreach (Key16 colorKey in colorKeys) {
                if (colorKey.Key != Key16.Empty.Key) {
                    TableColorTypes tableType = colorKey.GetTableColorType();
                    if (tableType == TableColorTypes.YarnCarrierColor) {
                        // The key is rebuilt from its main number so that recolor bits do not
                        // affect the table lookup or the name.
                        Key16 key = new Key16 { Key = colorKey.GetColorKeyMainNumber() };
                        if (!YctTable[key].IsValidForCurrentMachine) {
                            string memberName = ColorFactory.GetNameForColorIndex(key.Key, YctTable);
                            if (wrongYcNames == null) {
                                wrongYcNames = memberName;
                            } else {
                                wrongYcNames += ", " + memberName;
                            }
                        }
                    }
                }
            }
            return wrongYcNames;
        }

        /// <summary>
        /// Counts the non empty color keys.
        /// </summary>
        private static int NumberOfValidColors(Key16[] colorKeys) {
            int numberOfMembers = 0;
            foreach (Key16 color in colorKeys) {
                if (color.Key != Key16.Empty.Key) {
                    ++numberOfMembers;
                }
            }
            return numberOfMembers;
        }

        /// <summary>
        /// Checks if two plating colors have illegal yc types at the same member colors. Based on the check at the PlatingColorTtable template link, but in this special
        /// case both added colors can be checked independent of the machines type, because the yc color semantics (named "K" for knitting in the intarsia check) also fit on the prototype.
        /// Only check if the first colors are used. More unused color positions are allowed but do not know what this colors could be if the semantics is different on different machines.
        /// One start point is also allowed.
        /// </summary>
        internal static bool CheckYcTypesAtIdentcialMemberColors(IOrderData order, Key16 ptColorKey1, Key16 ptColorKey2) {
            ITableRefPlatingColor TablePlatingColor = order.PatternCollection.PatternProject.TablePlatingColor;
            ITableItemRefPlatingColor tbtPtColor1 = TablePlatingColor[ptColorKey1];
            ITableItemRefPlatingColor tbtPtColor2 = TablePlatingColor[ptColorKey2];
            for (int i = 0; i < tbtPtColor1.NumberOfColors; ++i) {
                var currentColorRef1 = tbtPtColor1.GetColorAndWeftYarnFlags(i);
                Key16 matchColorKey = currentColorRef1.colorKey;
                WeftYarnFlags ycType1 = currentColorRef1.plattingDepth;
                for (int j = 0; j < tbtPtColor2.NumberOfColors; ++j) {
                    var currentColorRef2 = tbtPtColor2.GetColorAndWeftYarnFlags(j);
                    Key16 refColorKey = currentColorRef2.colorKey;
                    WeftYarnFlags ycType2 = currentColorRef2.plattingDepth;
                    // Two members clash only when they have the same non-empty key and both carry
                    // non-zero flags. A member with zero flags is never compared.
                    if ((matchColorKey.Key != Key16.Empty.Key) && (matchColorKey.Key == refColorKey.Key) && ycType1 != 0 && ycType2 != 0) {
                        if (ycType1 != ycType2) {      // for colors with the same dec. number, M color must have the same types
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Used in plating color to prevent Jacquard in Intarisa mode
        /// </summary>
        private static bool ContainsYarnColor(Key16[] colorKeys) {
            for (int i = 0; i < colorKeys.Length; ++i) {
                ushort untestedColorKey = colorKeys[i].Key;
                if (untestedColorKey != Key16.Empty.Key) {
                    TableColorTypes tableType = ((Key16)untestedColorKey).GetTableColorType();
                    switch (tableType) {
                        case TableColorTypes.YarnColor:
                            return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
    #endregion
}
