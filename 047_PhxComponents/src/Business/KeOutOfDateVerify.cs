/*
 * Decides whether locally held pattern data lags behind the copy stored in the repository: color
 * arrangements, knitting element modules, module arrangements, pattern elements, yarn textures and
 * yarn types. Each single-item check looks up the item's id through the repository provider and
 * follows a link to its target. A missing item, or one anywhere under the recycle bin, is treated
 * as not coming from the database. Otherwise the check compares variant numbers, with a
 * creation-date fallback for every kind except yarn, and writes the outcome into the item's
 * metadata flags. Collection checks run the single check per item, keep the hits in a lock-guarded
 * list per kind and expose it as a snapshot array; the Begin methods run the same collection
 * checks on a task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds one result list per kind of item. Each list is cleared and refilled by every
    /// collection check of that kind, so a caller reading an OutOfDate property sees the hits of
    /// whichever check of that kind held the lock last.
    /// </summary>
    internal class KeOutOfDateVerify : IKeOutOfDateVerify
    {
        /// <summary>
        /// Returns true only when the repository copy is newer. It returns false both when the item
        /// is current and when it is missing or in the recycle bin, so callers must read
        /// MetaData.IsFromDb to tell these cases apart. On the missing and recycle-bin paths,
        /// IsOutOfDate keeps whatever value it had before.
        /// </summary>
        public bool IsColorArrangementInDatabaseOutOfDate(IColorArrangementData ca)
        {
            // The provider is fetched from the dependency injection factory on every call rather
            // than held in a field.
            IRepositoryProvider repos = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryColorArrangement repoCa = null;

            // The lookup result may be the item itself or a link pointing at it; any other type,
            // including null, leaves repoCa null and is handled as a missing item.
            IRepositoryItemBase repoBase = repos.GetItem(ca.Id);
            switch (repoBase)
            {
                // A link whose target is not a color arrangement also ends as null through the as
                // cast, and so counts as missing.
                case IRepositoryLink link:
                    {
                        repoCa = link.TargetItem as IRepositoryColorArrangement;
                        break;
                    }
                case IRepositoryColorArrangement ma:
                    {
                        repoCa = ma;
                        break;
                    }
            }

            if (repoCa == null)
            {
                // Das ColorArrangement existiert nicht mehr in der Datenbank.
                ca.MetaData.IsFromDb = false;
                return false;
            }

            // Walks from the item's own directory up through every parent until a directory has no
            // parent, so the recycle bin is found whether it is the direct folder or any higher
            // ancestor.
            for (IRepositoryDirectory pa = repoCa.Directory; pa != null; pa = pa.Directory)
            {
                if (pa.ItemId == ConstantId.RecycleBinId)
                {
                    // Das ColorArrangement liegt im Papierkorb und wird daher nicht weiter verwendet
                    ca.MetaData.IsFromDb = false;
                    return false;
                }
            }

            // Example: a local variant of 3 against a repository variant of 5 gives true at once.
            // With both at 5 the comparison gives false, and because 5 is below 100000 the
            // creation-date check below still runs.
            long localVariant = ca.MetaData.Variant;
            bool verificationResult = (repoCa.Variant > localVariant);
            // The fallback applies only while the local variant is below 100000; from that value
            // upward, a higher repository variant is the only way to be reported out of date.
            if (!verificationResult && localVariant < 100000L)
            {
                // Uses the first Created entry in the local modification history; without one, or
                // without a repository creation date, the variant comparison stands.
                var createModification = ca.MetaData.ModificationHistory.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
                if ((createModification != null) && (repoCa.DateCreated != null))
                {
                    DateTime createModificationTimestamp = createModification.Timestamp;
                    // Example: equal variants, a local Created entry at 10:00 and a repository
                    // creation date of 11:00 on the same day give true, because the repository
                    // date is later; a repository date of 10:00 or earlier leaves false.
                    if (repoCa.DateCreated.Value > createModificationTimestamp )
                    {
                        verificationResult = true;
                    }
                }
            }

            // Both flags are set together only on this path, after the item was found outside the
            // recycle bin.
            ca.MetaData.IsFromDb = true;
            ca.MetaData.IsOutOfDate = verificationResult;

            return verificationResult;
        }


        /// <summary>
        /// Hits of the last color arrangement check. The list is also the lock object, so a running
        /// check and a read of OutOfDateColorArrangements never overlap.
        /// </summary>
        private readonly List<IColorArrangementData> outOfDateColorArrangements = new List<IColorArrangementData>();

        /// <summary>
        /// Returns true if at least one arrangement is out of date, and false for an empty
        /// collection. Each checked arrangement also has its metadata flags updated as a side
        /// effect.
        /// </summary>
        public bool AreColorArrangementsInDatabaseOutOfDate(IColorArrangementCollection colorArrangementCollection)
        {
            // The lock is held for the whole pass, so concurrent checks of color arrangements run
            // one after the other and the later one's results replace the earlier ones.
            lock (outOfDateColorArrangements)
            {
                outOfDateColorArrangements.Clear();
                // Iterates over an array copy made by ToArray, so the loop works on the items
                // present when the pass started.
                foreach (IColorArrangementData ca in colorArrangementCollection.ColorArrangements.ToArray())
                {
                    if (IsColorArrangementInDatabaseOutOfDate(ca))
                    {
                        outOfDateColorArrangements.Add(ca);
                    }
                }
                return outOfDateColorArrangements.Count > 0;
            }
        }

        /// <summary>
        /// Enumerates outdated color arrangements which were detected by the last call to <see cref="AreColorArrangementsInDatabaseOutOfDate"/>.
        /// </summary>
        public IColorArrangementData[] OutOfDateColorArrangements
        {
            get
            {
                lock (outOfDateColorArrangements)
                {
                    // Returns a new array, so the caller can enumerate it while a later check
                    // clears and refills the list.
                    return outOfDateColorArrangements.ToArray();
                }
            }
        }

        /// <summary>
        /// Runs the collection check through Task.Factory.StartNew. The result list is shared with
        /// synchronous calls, so the pass that takes the lock last decides what
        /// OutOfDateColorArrangements returns.
        /// </summary>
        public Task<bool> BeginAreColorArrangementsInDatabaseOutOfDate(IColorArrangementCollection colorArrangementCollection)
        {
            return Task.Factory.StartNew(() => { return this.AreColorArrangementsInDatabaseOutOfDate(colorArrangementCollection); });
        }


        /// <summary>
        /// Follows the same steps as the color arrangement check, with two differences for start
        /// elements. A minimized start is looked up by its stored original id instead of the module
        /// id, and its stored original variant can replace the metadata variant in the comparison.
        /// </summary>
        public bool IsKnittingElementInDatabaseOutOfDate(IModuleRegionHost host)
        {
            IRepositoryProvider repos = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryModule repoModule = null;

            // The lookup by module id runs for every module, including a minimized start, whose
            // result here is not used.
            IRepositoryItemBase repoBase = repos.GetItem(host.Module.Id);

            // Non-start modules resolve a direct module or a link target the same way the other
            // item kinds do.
            if(host.Module.ModuleType != ModuleTypes.StartElement)
            {
                switch (repoBase)
                {
                    case IRepositoryLink link:
                        {
                            repoModule = link.TargetItem as IRepositoryModule;
                            break;
                        }
                    case IRepositoryModule ma:
                        {
                            repoModule = ma;
                            break;
                        }
                }

                if (repoModule == null)
                {
                    // Das KnittingElement existiert nicht mehr in der Datenbank.
                    host.Module.MetaData.IsFromDb = false;
                    return false;
                }
            }
            else
            {
                // The cast requires every module of type StartElement to implement
                // IStartModuleData; any other module of that type throws InvalidCastException
                // here.
                IStartModuleData startModule = (IStartModuleData)host.Module;

                if (startModule.IsMinimizedStart)
                {
                    // The original id is looked up directly. A link stored under this id is not
                    // followed, so it fails the as cast and counts as missing.
                    repoModule = repos.GetItem(startModule.MinimizedStartOriginalId) as IRepositoryModule;

                    if (repoModule == null)
                    {
                        // Das KnittingElement existiert nicht mehr in der Datenbank.
                        host.Module.MetaData.IsFromDb = false;
                        return false;
                    }
                }
                else
                {
                    // A start element that is not minimized is resolved from the module id like
                    // any other module.
                    switch (repoBase)
                    {
                        case IRepositoryLink link:
                            {
                                repoModule = link.TargetItem as IRepositoryModule;
                                break;
                            }
                        case IRepositoryModule ma:
                            {
                                repoModule = ma;
                                break;
                            }
                    }

                    if (repoModule == null)
                    {
                        // Das KnittingElement existiert nicht mehr in der Datenbank.
                        host.Module.MetaData.IsFromDb = false;
                        return false;
                    }
                }
            }

            // From here on, all module types share the recycle bin walk and the variant
            // comparison.
            for (IRepositoryDirectory pa = repoModule.Directory; pa != null; pa = pa.Directory)
            {
                if (pa.ItemId == ConstantId.RecycleBinId)
                {
                    // Das KnittingElement liegt im Papierkorb und wird daher nicht weiter verwendet
                    host.Module.MetaData.IsFromDb = false;
                    return false;
                }
            }
            
            long localVariant = host.Module.MetaData.Variant;

            if(host.Module.ModuleType == ModuleTypes.StartElement)
            {
                IStartModuleData startModule = (IStartModuleData)host.Module;
                // The original variant is used only when the original id is set; a minimized start
                // with an empty original id keeps its metadata variant.
                if(startModule.IsMinimizedStart && startModule.MinimizedStartOriginalId != Guid.Empty)
                {
                    localVariant = startModule.MinimizedStartOriginalVariant;
                }
            }

            // Example: a minimized start with metadata variant 9 and original variant 4, checked
            // against repository variant 6, yields true, because 6 is compared with 4.
            bool verificationResult = (repoModule.Variant > localVariant);
            // The 100000 threshold reads the chosen local variant, but the Created timestamp still
            // comes from the module's own modification history.
            if (!verificationResult && localVariant < 100000L)
            {
                var createModification = host.Module.MetaData.ModificationHistory.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
                if ((createModification != null) && (repoModule.DateCreated != null))
                {
                    DateTime createModificationTimestamp = createModification.Timestamp;
                    if (repoModule.DateCreated.Value > createModificationTimestamp)
                    {
                        verificationResult = true;
                    }
                }
            }

            host.Module.MetaData.IsFromDb = true;
            host.Module.MetaData.IsOutOfDate = verificationResult;

            return verificationResult;
        }

        /// <summary>
        /// Hits of the last knitting element check, and the lock object shared with
        /// OutOfDateKnittingElementHosts.
        /// </summary>
        private readonly List<IModuleRegionHost> outOfDateKnittingElementHosts = new List<IModuleRegionHost>();

        /// <summary>
        /// Collects the hosts rather than the modules, so callers receive the region host of each
        /// outdated module. The host list is copied with ToArray before the loop.
        /// </summary>
        public bool AreKnittingElementsInDatabaseOutOfDate(IModuleCollection moduleCollection)
        {
            lock (outOfDateKnittingElementHosts)
            {
                outOfDateKnittingElementHosts.Clear();
                foreach (IModuleRegionHost host in moduleCollection.ModuleRegionHosts.ToArray())
                {
                    if (IsKnittingElementInDatabaseOutOfDate(host))
                    {
                        outOfDateKnittingElementHosts.Add(host);
                    }
                }
                return outOfDateKnittingElementHosts.Count > 0;
            }
        }

        /// <summary>
        /// Enumerates outdated KnittingElementHosts which were detected by the last call to <see cref="AreKnittingElementsInDatabaseOutOfDate"/>.
        /// </summary>
        public IModuleRegionHost[] OutOfDateKnittingElementHosts
        {
            get
            {
                lock (outOfDateKnittingElementHosts)
                {
                    return outOfDateKnittingElementHosts.ToArray();
                }
            }
        }

        public Task<bool> BeginAreKnittingElementsInDatabaseOutOfDate(IModuleCollection moduleCollection)
        {
            return Task.Factory.StartNew(() => { return this.AreKnittingElementsInDatabaseOutOfDate(moduleCollection); });
        }


        /// <summary>
        /// Applies the same lookup, recycle bin walk, variant comparison and creation-date fallback
        /// as the color arrangement check, here to module arrangements. The pattern variable is
        /// named ma2 because ma is already the parameter.
        /// </summary>
        public bool IsModuleArrangementInDatabaseOutOfDate(IModuleArrangementData ma)
        {
            IRepositoryProvider repos = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryModuleArrangement repoMa = null;

            IRepositoryItemBase repoBase = repos.GetItem(ma.Id);
            switch (repoBase)
            {
                case IRepositoryLink link:
                    {
                        repoMa = link.TargetItem as IRepositoryModuleArrangement;
                        break;
                    }
                case IRepositoryModuleArrangement ma2:
                    {
                        repoMa = ma2;
                        break;
                    }
            }

            if (repoMa == null)
            {
                // Das ModuleArrangement existiert nicht mehr in der Datenbank.
                ma.MetaData.IsFromDb = false;
                return false;
            }

            for (IRepositoryDirectory pa = repoMa.Directory; pa != null; pa = pa.Directory)
            {
                if (pa.ItemId == ConstantId.RecycleBinId)
                {
                    // Das ModuleArrangement liegt im Papierkorb und wird daher nicht weiter verwendet
                    ma.MetaData.IsFromDb = false;
                    return false;
                }
            }

            long localVariant = ma.MetaData.Variant;
            bool verificationResult = (repoMa.Variant > localVariant);
            // As in the other checks, the creation-date fallback is skipped once the repository
            // variant is already higher or the local variant reaches 100000.
            if (!verificationResult && localVariant < 100000L)
            {
                var createModification = ma.MetaData.ModificationHistory.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
                if ((createModification != null) && (repoMa.DateCreated != null))
                {
                    DateTime createModificationTimestamp = createModification.Timestamp;
                    if (repoMa.DateCreated.Value > createModificationTimestamp)
                    {
                        verificationResult = true;
                    }
                }
            }

            ma.MetaData.IsFromDb = true;
            ma.MetaData.IsOutOfDate = verificationResult;

            return verificationResult;
        }

        /// <summary>
        /// Hits of the last module arrangement check, and the lock object for
        /// OutOfDateModuleArrangements.
        /// </summary>
        private readonly List<IModuleArrangementData> outOfDateModuleArrangements = new List<IModuleArrangementData>();

        /// <summary>
        /// Returns true when any arrangement is out of date, updating each arrangement's metadata
        /// flags while it checks.
        /// </summary>
        public bool AreModuleArrangementsInDatabaseOutOfDate(IModuleArrangementCollection moduleArrangementCollection)
        {
            lock (outOfDateModuleArrangements)
            {
                outOfDateModuleArrangements.Clear();
                foreach (IModuleArrangementData ma in moduleArrangementCollection.ModuleArrangements.ToArray())
                {
                    if (IsModuleArrangementInDatabaseOutOfDate(ma))
                    {
                        outOfDateModuleArrangements.Add(ma);
                    }
                }
                return outOfDateModuleArrangements.Count > 0;
            }
        }

        /// <summary>
        /// Enumerates outdated module arrangements which were detected by the last call to <see cref="AreModuleArrangementsInDatabaseOutOfDate"/>.
        /// </summary>
        public IModuleArrangementData[] OutOfDateModuleArrangements
        {
            get
            {
                lock (outOfDateModuleArrangements)
                {
                    return outOfDateModuleArrangements.ToArray();
                }
            }
        }

        public Task<bool> BeginAreModuleArrangementsInDatabaseOutOfDate(IModuleArrangementCollection moduleArrangementCollection)
        {
            return Task.Factory.StartNew(() => { return this.AreModuleArrangementsInDatabaseOutOfDate(moduleArrangementCollection); });
        }


        /// <summary>
        /// Applies the same steps to pattern elements. It returns true only for a found,
        /// non-recycled element whose repository variant is higher, or, when the local variant is
        /// below 100000, whose repository creation date is later than the local Created entry.
        /// </summary>
        public bool IsPatternElementInDatabaseOutOfDate(IPatternElementData pe)
        {
            IRepositoryProvider repos = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryPatternElement repoPe = null;

            IRepositoryItemBase repoBase = repos.GetItem(pe.Id);
            switch (repoBase)
            {
                case IRepositoryLink link:
                    {
                        repoPe = link.TargetItem as IRepositoryPatternElement;
                        break;
                    }
                case IRepositoryPatternElement pe2:
                    {
                        repoPe = pe2;
                        break;
                    }
            }

            if (repoPe == null)
            {
                // Das PatternElement existiert nicht mehr in der Datenbank.
                pe.MetaData.IsFromDb = false;
                return false;
            }

            for (IRepositoryDirectory pa = repoPe.Directory; pa != null; pa = pa.Directory)
            {
                if (pa.ItemId == ConstantId.RecycleBinId)
                {
                    // Das PatternElement liegt im Papierkorb und wird daher nicht weiter verwendet
                    pe.MetaData.IsFromDb = false;
                    return false;
                }
            }

            long localVariant = pe.MetaData.Variant;
            bool verificationResult = (repoPe.Variant > localVariant);
            if (!verificationResult && localVariant < 100000L)
            {
                var createModification = pe.MetaData.ModificationHistory.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
                if ((createModification != null) && (repoPe.DateCreated != null))
                {
                    DateTime createModificationTimestamp = createModification.Timestamp;
                    if (repoPe.DateCreated.Value > createModificationTimestamp)
                    {
                        verificationResult = true;
                    }
                }
            }

            pe.MetaData.IsFromDb = true;
            pe.MetaData.IsOutOfDate = verificationResult;

            return verificationResult;
        }

        /// <summary>
        /// Hits of the last pattern element check, and the lock object for
        /// OutOfDatePatternElements.
        /// </summary>
        private readonly List<IPatternElementData> outOfDatePatternElements = new List<IPatternElementData>();

        /// <summary>
        /// Called by BeginArePatternElementsInDatabaseOutOfDate even though the two names differ in
        /// number.
        /// </summary>
        public bool ArePatternElementInDatabaseOutOfDate(IPatternElementCollection patternElementCollection)
        {
            lock (outOfDatePatternElements)
            {
                outOfDatePatternElements.Clear();
                foreach (IPatternElementData pe in patternElementCollection.PatternElements.ToArray())
                {
                    if (IsPatternElementInDatabaseOutOfDate(pe))
                    {
                        outOfDatePatternElements.Add(pe);
                    }
                }

                return outOfDatePatternElements.Count > 0;
            }
        }

        /// <summary>
        /// Enumerates outdated pattern elements which were detected by the last call to <see cref="ArePatternElementInDatabaseOutOfDate"/>.
        /// </summary>
        public IPatternElementData[] OutOfDatePatternElements
        {
            get
            {
                lock (outOfDatePatternElements)
                {
                    return outOfDatePatternElements.ToArray();
                }
            }
        }

        public Task<bool> BeginArePatternElementsInDatabaseOutOfDate(IPatternElementCollection patternElementCollection)
        {
            return Task.Factory.StartNew(() => { return this.ArePatternElementInDatabaseOutOfDate(patternElementCollection); });
        }


        /// <summary>
        /// Unlike the checks above, yarn textures have no creation-date fallback: an equal or lower
        /// repository variant always gives false, whatever the local variant or history.
        /// </summary>
        public bool IsYarnTextureInDatabaseOutOfDate(IYarnTextureData yarnTextureData)
        {
            IRepositoryProvider repos = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryYarnTexture repoYarnTexture = null;

            IRepositoryItemBase repoBase = repos.GetItem(yarnTextureData.Id);
            switch (repoBase)
            {
                case IRepositoryLink link:
                    {
                        repoYarnTexture = link.TargetItem as IRepositoryYarnTexture;
                        break;
                    }
                case IRepositoryYarnTexture yt:
                    {
                        repoYarnTexture = yt;
                        break;
                    }
            }

            if (repoYarnTexture == null)
            {
                // Das YarnElement existiert nicht mehr in der Datenbank.
                yarnTextureData.MetaData.IsFromDb = false;
                return false;
            }

            for (IRepositoryDirectory pa = repoYarnTexture.Directory; pa != null; pa = pa.Directory)
            {
                if (pa.ItemId == ConstantId.RecycleBinId)
                {
                    // Das YarnElement liegt im Papierkorb und wird daher nicht weiter verwendet
                    yarnTextureData.MetaData.IsFromDb = false;
                    return false;
                }
            }

            long localVariant = yarnTextureData.MetaData.Variant;
            // Example: a local variant of 7 against a repository variant of 7 gives false, and
            // against 8 gives true.
            bool verificationResult = (repoYarnTexture.Variant > localVariant);

            yarnTextureData.MetaData.IsFromDb = true;
            yarnTextureData.MetaData.IsOutOfDate = verificationResult;

            return verificationResult;
        }

        /// <summary>
        /// Works like the yarn texture check except for where the directory walk stops.
        /// </summary>
        public bool IsYarnTypeInDatabaseOutOfDate(IYarnTypeData yarnTypeData)
        {
            IRepositoryProvider repos = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            IRepositoryYarnType repoYarnType = null;

            IRepositoryItemBase repoBase = repos.GetItem(yarnTypeData.Id);
            switch (repoBase)
            {
                case IRepositoryLink link:
                    {
                        repoYarnType = link.TargetItem as IRepositoryYarnType;
                        break;
                    }
                case IRepositoryYarnType yt:
                    {
                        repoYarnType = yt;
                        break;
                    }
            }

            if (repoYarnType == null)
            {
                // Das YarnElement existiert nicht mehr in der Datenbank.
                yarnTypeData.MetaData.IsFromDb = false;
                return false;
            }

            // The walk stops at the directory whose id is RootId instead of at a missing parent,
            // so the root itself is never compared with the recycle bin id. If the item sits
            // directly in the root, the loop body does not run at all.
            for (IRepositoryDirectory pa = repoYarnType.Directory; pa.ItemId != ConstantId.RootId; pa = pa.Directory)
            {
                if (pa.ItemId == ConstantId.RecycleBinId)
                {
                    // Das YarnElement liegt im Papierkorb und wird daher nicht weiter verwendet
                    yarnTypeData.MetaData.IsFromDb = false;
                    return false;
                }
            }

            long localVariant = yarnTypeData.MetaData.Variant;
            bool verificationResult = (repoYarnType.Variant > localVariant);

            yarnTypeData.MetaData.IsFromDb = true;
            yarnTypeData.MetaData.IsOutOfDate = verificationResult;

            return verificationResult;
        }

        /// <summary>
        /// Dispatches by runtime type. Any element that is neither a yarn texture nor a yarn type
        /// returns false without its metadata being touched.
        /// </summary>
        public bool IsYarnElementInDatabaseOutOfDate(IYarnBaseElementData host)
        {
            switch (host)
            {
                case IYarnTextureData yarnTextureData:
                    return IsYarnTextureInDatabaseOutOfDate(yarnTextureData);
                case IYarnTypeData yarnTypeData:
                    return IsYarnTypeInDatabaseOutOfDate(yarnTypeData);
            }
            return false;
        }

        /// <summary>
        /// Hits of the last yarn check across all four yarn lists, and the lock object for
        /// OutOfDateYarnElements.
        /// </summary>
        private readonly List<IYarnBaseElementData> outOfDateYarnElements = new List<IYarnBaseElementData>();

        /// <summary>
        /// Checks yarn types, textures, carriers and platings in that order and appends hits in the
        /// same order. An element listed in more than one of these collections is added once for
        /// each list where it is found out of date.
        /// </summary>
        public bool AreYarnElementInDatabaseOutOfDate(IYarnElementCollection yarnElementCollection)
        {
            lock (outOfDateYarnElements)
            {
                outOfDateYarnElements.Clear();
                // Unlike the other collection checks, the yarn lists are enumerated directly,
                // without first taking an array copy.
                foreach (var host in yarnElementCollection.YarnTypes)
                {
                    if (IsYarnElementInDatabaseOutOfDate(host))
                    {
                        outOfDateYarnElements.Add(host);
                    }
                }

                foreach (var host in yarnElementCollection.YarnTextures)
                {
                    if (IsYarnElementInDatabaseOutOfDate(host))
                    {
                        outOfDateYarnElements.Add(host);
                    }
                }

                // Carriers and platings go through the same dispatch, so only those that are also
                // yarn textures or yarn types can be reported.
                foreach (var host in yarnElementCollection.YarnCarriers)
                {
                    if (IsYarnElementInDatabaseOutOfDate(host))
                    {
                        outOfDateYarnElements.Add(host);
                    }
                }

                foreach (var host in yarnElementCollection.YarnPlatings)
                {
                    if (IsYarnElementInDatabaseOutOfDate(host))
                    {
                        outOfDateYarnElements.Add(host);
                    }
                }

                return outOfDateYarnElements.Count > 0;
            }
        }

        /// <summary>
        /// Snapshot of the hits from the last AreYarnElementInDatabaseOutOfDate call, copied under
        /// the lock.
        /// </summary>
        public IYarnBaseElementData[] OutOfDateYarnElements
        {
            get
            {
                lock (outOfDateYarnElements)
                {
                    return outOfDateYarnElements.ToArray();
                }
            }
        }

        /// <summary>
        /// Task wrapper for the yarn check; it shares the result list with synchronous calls.
        /// </summary>
        public Task<bool> BeginAreYarnElementsInDatabaseOutOfDate(IYarnElementCollection yarnElementCollection)
        {
            return Task.Factory.StartNew(() => { return this.AreYarnElementInDatabaseOutOfDate(yarnElementCollection); });
        }
    }
}
