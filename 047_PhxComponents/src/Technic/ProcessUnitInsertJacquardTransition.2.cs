/*
 * Resolves the knitting element that serves as a jacquard transition for one range, reports any
 * problem as a deduplicated message, and inserts the matching tile. InsertTransition gets the
 * transition reference from the jacquard table item or from the configuration. It resolves that
 * reference either as a key, by regionized lookup, or as an Id, through the database and the
 * localizer, and it tries the other knitting technology when the reference fixes none. The results
 * are kept in the shared fields keTransition, colorKeyTransition and visualRowRanges before
 * InsertTransitionBlock or InsertTransitionIntarsia runs. Any failure returns before a tile is
 * inserted.
 */
using System.Linq;
using Phx.Components;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic.Messages;
using Phx.Translation;

namespace Phx.Components.Technic;

/// <summary>
/// Class ProcessUnitInsertJacquardTransition.
/// </summary>
public partial class ProcessUnitInsertJacquardTransition : ProcessUnitTechnicBase, IProcessUnitInsertJacquardTransition
{
    /// <summary>
    /// Insert JacquardTransition.
    /// </summary>
    /// <param name="rangeInfo">Info with every needed information about state of range.</param>
    private void InsertTransition(JacquardRangeInfo rangeInfo)
    {
        // For readablity
        bool isWholeStack = rangeInfo.IsWholeWidth;
        // A range flagged as below is handled as a transition above it, and this flag later picks
        // the pickup (start) element over the end element.
        bool isTransitionAbove = rangeInfo.IsBelow;

        // Get jacquard item or null if configured transition is a block.
        ITableItemRefJacquard jacquardItem = tableJacquard.ContainsKey(rangeInfo.JacKey.UnFlaggedKey) ? tableJacquard[rangeInfo.JacKey.UnFlaggedKey] : null;

        // Get transition ke key.
        if (!this.GetTransitionKeyOrIdFromJacquardItemOrConfiguration(isWholeStack, isTransitionAbove, jacquardItem, out var transitionkeUnionKeyOrId, out Key16 colorKeyTransition))
        {
            // No transition reference could be determined, so nothing is inserted.
            return;
        }

        //// If transition is made from a table, the additional data colorKeyTransition will be set. If not colorKeyTransition ist null.
        //// ConfigurationProperties.XxxYyyyyZzz_Key is allways a key and transitionKeyOrId may given a key too (such as JacquardXxxYyyyyZzzBlockId)
        var transitionKnittingTechnology = transitionkeUnionKeyOrId.KnittingTechnology ?? this.SinglePattern.KnittingTechnology;
        var transitionMirrorKind = transitionkeUnionKeyOrId.MirrorKind;

        if (transitionkeUnionKeyOrId.IsKey)
        {
            // Knitting ElementKey has been given, find regionized ke.
            this.keTransition = this.GetLocaleRegionizedKnittingElement(transitionkeUnionKeyOrId, transitionKnittingTechnology, transitionMirrorKind);

            // The fallback runs only when the reference leaves the technology open; an explicitly
            // given technology is never swapped for the other one.
            if (this.keTransition == null && transitionkeUnionKeyOrId.KnittingTechnology == null)
            {
                // If no ke has been found and node technology has been given, search ke for inverse node technology.
                var inverseKnittingTechnology = transitionKnittingTechnology == KnittingTechnology.AllNeedles ? KnittingTechnology.OneXOne : KnittingTechnology.AllNeedles;
                this.keTransition = this.GetLocaleRegionizedKnittingElement(transitionkeUnionKeyOrId, inverseKnittingTechnology, transitionMirrorKind);

                if (this.keTransition != null)
                {
                    // The search syntax for the substituted element's key is passed into the
                    // warning so the substitute can be found.
                    string[] parameters = [this.searchSyntaxGenerator.SearchKeKey(this.keTransition.Key)];

                    if (transitionKnittingTechnology == KnittingTechnology.AllNeedles)
                    {
                        IJT_KeVariant1x1InsteadOfAllMessage msgToStore = new(this.State, parameters, null);
                        // A warning of this type is added only if none exists yet, so many ranges
                        // with the same substitution produce a single entry.
                        if (!this.Messages.OfType<IJT_KeVariant1x1InsteadOfAllMessage>().Any())
                        {
                            this.AddMessage(msgToStore);
                        }
                    }
                    else if (transitionKnittingTechnology == KnittingTechnology.OneXOne)
                    {
                        IJT_KeVariantAllInsteadOf1x1Message msgToStore = new(this.State, parameters, null);
                        if (!this.Messages.OfType<IJT_KeVariantAllInsteadOf1x1Message>().Any())
                        {
                            this.AddMessage(msgToStore);
                        }
                    }
                }
            }

            // nothing found
            if (this.keTransition == null)
            {
                // The message names the technology that failed; the method returns without
                // inserting whether or not a message is added.
                if (transitionKnittingTechnology == KnittingTechnology.AllNeedles)
                {
                    IJT_KeVariantErrorAllNeedlesMessage msgToStore = new(null);
                    if (!this.Messages.OfType<IJT_KeVariantErrorAllNeedlesMessage>().Any())
                    {
                        this.AddMessage(msgToStore);
                        return;
                    }
                }
                else
                {
                    IJT_KeVariantError1x1Message msgToStore = new(null);
                    if (!this.Messages.OfType<IJT_KeVariantError1x1Message>().Any())
                    {
                        this.AddMessage(msgToStore);
                    }
                }

                return;
            }

            // A negative ValidOfVersion marks the element as invalid; the check matches by element
            // name, so each distinct invalid element is reported once.
            if (this.keTransition.MetaData.ValidOfVersion < 0)
            {
                IJT_LocalizedKeInvalidMessage message = new(this.keTransition.MetaData.Name, null);
                if (!this.Messages.OfType<IJT_LocalizedKeInvalidMessage>().Any(msg => msg.KeName == message.KeName))
                {
                    this.AddMessage(message);
                }

                return;
            }
        }
        else
        {
            // ID is given, get (localized) ke from Id.
            KeFromDbReturnValue result = this.sharedMethods.GetKeDataFromGuid(transitionkeUnionKeyOrId.Id, out IModuleData ke);
            if (result == KeFromDbReturnValue.KeIsFromM1)
            {
                IJT_UnsupportedM1ModuleMessage message = new(transitionkeUnionKeyOrId.Id, null);
                // Deduplicated per Substitude value, so different unsupported Ids are each
                // reported once.
                if (!this.Messages.OfType<IJT_UnsupportedM1ModuleMessage>().Any(msg => msg.Substitude == message.Substitude))
                {
                    this.AddMessage(message);
                }

                return;
            }
            else if (result == KeFromDbReturnValue.KeFoundButInvalid)
            {
                // The element is read again without validity checks only to get its name for the
                // message.
                IModuleData localeKe = this.sharedMethods.GetUncheckedKnittingElementFromDB(transitionkeUnionKeyOrId.Id);
                IJT_KeFoundInDbButInvalidMessage message = new(localeKe.MetaData.Name, null);
                if (!this.Messages.OfType<IJT_KeFoundInDbButInvalidMessage>().Any(a => a.KeName == message.KeName))
                {
                    this.AddMessage(message);
                }

                // No more checks needed.
                return;
            }
            else if (ke == null)
            {
                // Reached when the lookup returned neither the M1 nor the invalid code and still
                // gave no element.
                IJT_KeNotInDbMessage msgToStore = new(null);
                if (!this.Messages.OfType<IJT_KeNotInDbMessage>().Any())
                {
                    this.AddMessage(msgToStore);
                }

                return;
            }

            // The left region matching the technology is requested: AllNeedles maps to
            // RegionStandardLeft and every other technology maps to Region1x1L1Left.
            var type = transitionKnittingTechnology == KnittingTechnology.AllNeedles ? ModuleRegionKind.RegionStandardLeft : ModuleRegionKind.Region1x1L1Left;
            
            // If localizing gives no region host, the null-conditional calls leave keTransition
            // null and the error branch below reports it.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, this.State.FindModulesDataPresenter(), out IModuleRegionHost moduleRegionHost);
            this.keTransition = moduleRegionHost?.GetRegionizedModule(type);

            if (this.keTransition == null)
            {
                if (transitionkeUnionKeyOrId.KnittingTechnology == null)
                {
                    // Mirrors the key path: the other region kind is tried only when the reference
                    // leaves the technology open.
                    var inverseType = type == ModuleRegionKind.RegionStandardLeft ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
                    this.keTransition = moduleRegionHost?.GetRegionizedModule(inverseType);
                    if (this.keTransition != null)
                    {
                        string[] parameters = [this.searchSyntaxGenerator.SearchKeKey(this.keTransition.Key)];

                        if (type == ModuleRegionKind.RegionStandardLeft)
                        {
                            IJT_KeVariant1x1InsteadOfAllMessage msgToStore = new(this.State, parameters, null);
                            if (!this.Messages.OfType<IJT_KeVariant1x1InsteadOfAllMessage>().Any())
                            {
                                this.AddMessage(msgToStore);
                            }
                        }
                        else if (transitionKnittingTechnology == KnittingTechnology.OneXOne)
                        {
                            IJT_KeVariantAllInsteadOf1x1Message msgToStore = new(this.State, parameters, null);
                            if (!this.Messages.OfType<IJT_KeVariantAllInsteadOf1x1Message>().Any())
                            {
                                this.AddMessage(msgToStore);
                            }
                        }
                    }
                }
            }

            // nothing found
            if (this.keTransition == null)
            {
                // The error message is chosen by the requested region kind, which follows the same
                // technology test used to build it.
                if (type == ModuleRegionKind.RegionStandardLeft)
                {
                    IJT_KeVariantErrorAllNeedlesMessage msgToStore = new(null);
                    if (!this.Messages.OfType<IJT_KeVariantErrorAllNeedlesMessage>().Any())
                    {
                        this.AddMessage(msgToStore);
                        return;
                    }
                }
                else
                {
                    IJT_KeVariantError1x1Message msgToStore = new(null);
                    if (!this.Messages.OfType<IJT_KeVariantError1x1Message>().Any())
                    {
                        this.AddMessage(msgToStore);
                    }
                }

                return;
            }

            // Save transition ke to configuration, so it can be used when commiting this action group.
            if (isWholeStack)
            {
                if (isTransitionAbove)
                {
                    // A table item that has its own pickup element is updated in place; otherwise
                    // the configuration's block start default is rewritten.
                    if (jacquardItem != null && jacquardItem.NetPickupBlockKnittingElement != null)
                    {
                        jacquardItem.NetPickupBlockKnittingElement = new UnionKeKeyOrId(this.keTransition.Key.UnFlaggedKey, jacquardItem.NetPickupBlockKnittingElement?.KnittingTechnology, jacquardItem.NetPickupBlockKnittingElement?.MirrorKind);
                    }
                    else
                    {
                        var tmpKeRef = new UnionKeKeyOrId(this.keTransition.Key.UnFlaggedKey, this.Configuration.JacquardBlockStartKe.KnittingTechnology, this.Configuration.JacquardBlockStartKe.MirrorKind);
                        this.Configuration.ReplaceKeIdToKey(ConfigurationProperties.JacquardBlockStartKe, tmpKeRef);
                    }
                }
                else
                {
                    // Same rule for the end element: the table item's own entry if present, else
                    // the configuration's block end default.
                    if (jacquardItem != null && jacquardItem.NetEndBlockKnittingElement != null)
                    {
                        jacquardItem.NetEndBlockKnittingElement = new UnionKeKeyOrId(this.keTransition.Key.UnFlaggedKey, jacquardItem.NetEndBlockKnittingElement?.KnittingTechnology, jacquardItem.NetEndBlockKnittingElement?.MirrorKind);
                    }
                    else
                    {
                        var tmpKeRef = new UnionKeKeyOrId(this.keTransition.Key.UnFlaggedKey, this.Configuration.JacquardBlockEndKe.KnittingTechnology, this.Configuration.JacquardBlockEndKe.MirrorKind);
                        this.Configuration.ReplaceKeIdToKey(ConfigurationProperties.JacquardBlockEndKe, tmpKeRef);
                    }
                }
            }
            else
            {
                // For intarsia ranges only a transition above is written back; an intarsia
                // transition below changes nothing here.
                if (isTransitionAbove)
                {
                    if (jacquardItem != null && jacquardItem.NetPickupIntarsiaKnittingElement != null)
                    {
                        jacquardItem.NetPickupIntarsiaKnittingElement = new UnionKeKeyOrId(this.keTransition.Key.UnFlaggedKey, jacquardItem.NetPickupIntarsiaKnittingElement?.KnittingTechnology, jacquardItem.NetPickupIntarsiaKnittingElement?.MirrorKind);
                    }
                    else
                    {
                        var tmpKeRef = new UnionKeKeyOrId(this.keTransition.Key.UnFlaggedKey, this.Configuration.JacquardIntarsiaStartKe.KnittingTechnology, this.Configuration.JacquardIntarsiaStartKe.MirrorKind);
                        this.Configuration.ReplaceKeIdToKey(ConfigurationProperties.JacquardIntarsiaStartKe, tmpKeRef);
                    }
                }
            }
        }

        // This field is set only after an element was resolved, so any earlier return leaves its
        // previous value in place.
        this.colorKeyTransition = colorKeyTransition;

        // Get tile for given picture side and jacquard node type according to the Key type (block/intarsia) and transition directio (above/below).
        JacquardPictureSide pictureSide = this.tableJacquard[new Key16(rangeInfo.JacKey.Key)].PictureSide;

        KeTile tile = this.GetTileFromKe(pictureSide, rangeInfo.JacType, this.keTransition);
        if (tile == null)
        {
            // Resource names are built from the enum values; for example, side X and type Y give
            // JacquardPictureSide_X and KnittingElementSubTypes_Y.
            string n = $"JacquardPictureSide_{pictureSide}";
            string s = $"KnittingElementSubTypes_{rangeInfo.JacType}";

            string pictureSideString = TranslationManager.Translation[n].ToString();
            string keSubType = TranslationManager.Translation[s].ToString();

            IJT_KeVariantNotFoundErrorMessage message = new(pictureSideString, keSubType, null);
            // Deduplicated by the pair of picture side and subtype, so each missing combination is
            // reported once.
            if (!this.Messages.OfType<IJT_KeVariantNotFoundErrorMessage>().Any(a => a.KeSubType == message.KeSubType && a.PictureSide == message.PictureSide))
            {
                this.AddMessage(message);
            }

            return;
        }

        // Update ranges for searching
        this.visualRowRanges = this.State.GetVisualRowRanges(0, this.State.NrOfRows - 1);

        // Insert tile depending on type
        if (isWholeStack)
        {
            // Whole-width ranges get a block tile, and all other ranges go to the intarsia insert.
            this.InsertTransitionBlock(tile, rangeInfo);
        }
        else
        {
            this.InsertTransitionIntarsia(tile, rangeInfo);
        }
    }
}
