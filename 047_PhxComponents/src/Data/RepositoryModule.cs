using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using JetBrains.Annotations;
using KnittingElements = Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data
{
    /// <summary>
    /// The <see cref="RepositoryModule"/> is a managed description of a knitting element in terms of database elements.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("RepositoryModule: {Name}, {ItemId}")]
    class RepositoryModule : RepositoryItemBase, IRepositoryModule
    {
        /// <summary>
        /// Set only by LoadMetaData and LoadMetaDataAsync, once a metadata reply carries no non-Ok
        /// response. The constructors and InitInternal leave it false. So even after the telegram
        /// constructor has filled the fields, the lazy getters below still fetch the metadata once.
        /// </summary>
        private bool isInitializedMetaData;

        /// <summary>
        /// Element type and subtype, either parsed by InitInternal or taken from the module in
        /// ExtractMetaData; WriteMetaData sends them back as enum names.
        /// </summary>
        private KnittingElements.ModuleTypes moduleType;
        private KnittingElements.ModuleSubTypes moduleSubType;
        /// <summary>
        /// Colour per region kind. It stays null until a Regions property arrives or
        /// ExtractMetaData rebuilds it, and until then the Regions getter returns null.
        /// </summary>
        private KnittingElementRegionInfoCache regionInfoCache;
        /// <summary>
        /// Row range groups per region kind. They travel through telegrams as XML under a root
        /// element named rrgc and stay null when no such property was received.
        /// </summary>
        private IRowRangeGrouperCache rowRangeGrouperCache;

        /// <summary>
        /// Null means the value is not known, and WriteMetaData then leaves the property out
        /// instead of writing an empty value. ExtractMetaData fills width from the needle count and
        /// the two heights from the row counts of the module state; fabricType follows the same
        /// null rule.
        /// </summary>
        private int? width;
        private int? visualRowHeight;
        private int? technicRowHeight;
        private FabricType? fabricType;

        /// <summary>
        /// Parsed from "True" or "False" text; any other text parses as false.
        /// </summary>
        private bool isRepetitionElement;
        private bool isMultiGauge;
        private bool isWarp;

        /// <summary>
        /// Plain strings, written to the telegram even when null, unlike the nullable numbers
        /// above.
        /// </summary>
        private string description;
        /// <summary>
        /// Dates travel as DateTime tick counts in decimal text. ExtractMetaData takes them from
        /// the first and the last modification history entries.
        /// </summary>
        private DateTime? dateLastModify;
        private DateTime? dateCreated;
        private string author;
        private string processor;
        private string appVersion;
        private string fileSchema;
        /// <summary>
        /// Holds the integer from the IsValid property. Boolean text there maps True to 1 and False
        /// to -1, and text that parses as neither leaves 0.
        /// </summary>
        private int validOfVersion;
        /// <summary>
        /// Raw PNG bytes, either Base64-decoded from a telegram or produced by ExtractMetaData. The
        /// ImageSource field beside each stream is decoded from these bytes on first access and is
        /// cleared on reload so it gets rebuilt.
        /// </summary>
        private byte[] thumbnailStream;
        private ImageSource thumbnail;
        /// <summary>
        /// For the fabric image, an empty array is kept as is but yields no ImageSource.
        /// </summary>
        private byte[] fabricThumbnailStream;
        private ImageSource fabricThumbnail;

        /// <summary>
        /// Sets the Name of the database module.
        /// </summary>
        /// <param name="value">The new name or null.</param>
        /// <returns>
        /// The result as one of <see cref="RepositoryProviderResult"/>
        /// </returns>
        #region RepositoryModule.SetName()
        public override RepositoryProviderResult SetName(string value)
        {
            // Captured once, so that the share checks below and the resynchronization after the
            // rename refer to the same repository kind.
            bool isShare = WritableRepositoryKind == RepositoryKind.Share;

            // Firmware and read-only elements cannot be renamed. This is checked before the name
            // itself is validated.
            if (IsFirmware || IsReadOnly)
                return RepositoryProviderResult.AccessDenied;

            // Null and empty names are refused, but a name made only of whitespace passes this
            // check.
            if (string.IsNullOrEmpty(value))
                return RepositoryProviderResult.InvalidName;

			// Compares against the other items of the containing directory using case-sensitive
			// string equality, so "Rib" and "rib" can exist side by side. The element itself is
			// excluded, so renaming to its own name is not reported as a duplicate.
			if (Directory.Items.Any(item => item.ItemId != itemId && item.Name == value))
                return RepositoryProviderResult.DuplicateName;

            // An unchanged name returns Ok at the end without sending any telegram.
            if (name != value)
            {
                // Stays null outside the share branch. In that case the content is fetched from
                // the repository only after the metadata update succeeded.
                IModuleData moduleData = null;
                // While the provider is synchronizing, the share file is not touched; only the
                // repository metadata changes.
                if (isShare && !Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    // Refreshes the provider's synchronization state. The out value is discarded,
                    // and only IsShareSynchonizeRequired is read afterwards.
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    // The share root and the element's relative share path are joined by plain
                    // string concatenation, so any separator between them must already be part of
                    // one of the two strings.
                    string sharePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    if (!File.Exists(sharePath))
                        return RepositoryProviderResult.Offline_OutOfSync;

                    // The share file is loaded and renamed in memory now. It is written back
                    // through SetModuleData only after the repository has accepted the new name.
                    moduleData = DependencyInjectionFactory.GetInstance<IModuleData>();
                    if (!moduleData.LoadFile(sharePath))
                        return RepositoryProviderResult.Error;

                    moduleData.MetaData.Name = value;
                }

                // The telegram carries only the id and the new name; all other stored metadata
                // stays as it is.
                Repository.Telegram telegram = new Repository.Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                {
                   [CommandParameter.ItemId] = itemId.ToString(),
                   [RepositoryItemProperties.Name] = value
                };
                // Blocks the calling thread on the provider task through Result.
                Repository.Telegram result = Provider.ExecuteSingle(RepositoryKind,telegram).Result;
                if (result.Response.HasValue)
                {
                    if (result.Response.Value == TelegramResponse.Ok)
                    {
                        // The field is updated before the content is fetched because
                        // GetKnittingElementData runs ImportMetaData, which copies this.Name into
                        // the module; otherwise the rewritten content would still carry the
                        // previous name.
                        name = value;
                        // Listeners receive the same telegram that was just executed.
                        SendBroadcast(telegram, this.RepositoryItemType);

                        if (isShare)
                        {
                            // Requests share resynchronization after the metadata change.
                            Provider.UpdateSynchonizeShareRepository();
                        }

                        // Reached in the non-share case, and also during synchronization, when no
                        // file copy was loaded above.
                        if (moduleData == null)
                        {
                            GetKnittingElementData(out moduleData);
                        }
                        if (moduleData != null)
                        {
                            // Rewrites the content, and for a share item also the file, so that
                            // the name inside the serialized module matches the new name. The
                            // result of this call does not change the Ok returned below.
                            SetModuleData(moduleData);
                        }

                        return RepositoryProviderResult.Ok;
                    }
                }

                // Also reached when the reply carries no response value at all.
                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }
        #endregion Set Name

        #region Move()
        /// <summary>
        /// Chooses one of four strategies from the repository kinds of the current and the target
        /// directory. Share to share moves the file and changes the parent index. A non-share
        /// source moving to a share, or a share source moving to Customer or Dalranix, re-creates
        /// the element in the target repository. Every other combination only changes the parent
        /// index.
        /// </summary>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // The as-cast means an item that exists but is not a directory is also reported as
            // DirectoryNotFound.
            RepositoryDirectory newTargetDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;

            if (newTargetDirectory == null)
                return RepositoryProviderResult.DirectoryNotFound;

            // The current parent decides the strategy in the dispatch below, and the
            // cross-repository moves need it to drop the item from its cache.
            RepositoryDirectory currentDirectory = GetParent();

            #region MoveFromShareToShare()
                // Moves the module file between share folders and then updates only the parent
                // index. Content and id stay unchanged.
                RepositoryProviderResult MoveFromShareToShare()
            {
                if (IsFirmware || IsReadOnly)
                    return RepositoryProviderResult.AccessDenied;

                // Moving into the current parent is a no-op that reports Ok.
                if (newParentId == ParentId)
                    return RepositoryProviderResult.Ok;

                // Stays empty while synchronization is running, because the file step is skipped;
                // SetShareFilePath then receives the empty string.
                string destinationPath = string.Empty;

                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    Provider.DoCheckShareSynchonizeRequired(out ulong _);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    RepositoryDirectory newShareDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;

                    if (newShareDirectory == null)
                        return RepositoryProviderResult.DirectoryNotFound;

                    string sourcePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // Path.GetFileName keeps only the file name of the relative share path, for
                    // example x.shmo from a\b\x.shmo. That name is appended to the target folder's
                    // share path.
                    destinationPath = newShareDirectory.GetSharePath(newShareDirectory) + Path.GetFileName(shareFilePath);

                    try
                    {
                        // File.Move fails when the destination file already exists. The resulting
                        // IOException lands in the general catch and gives Error, and at that
                        // point nothing in the repository has changed.
                        File.Move(sourcePath, destinationPath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Exceptions are mapped to results: access problems give AccessDenied,
                        // malformed or overlong paths give InvalidName, and anything else gives
                        // Error. The same mapping is repeated for every share file operation in
                        // this class.
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        // PathTooLongException derives from IOException, not ArgumentException, so
                        // it needs its own catch ahead of the general one.
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }

                // The item is detached from its current directory before it is attached to the
                // target. If unmounting fails, no mount is attempted.
                bool result = ((RepositoryDirectory)Directory).UnmountItem(this);
                if (result)
                {
                    result = newTargetDirectory.MountItem(this);
                }
                // ParentId is assigned whatever the outcome of the mount. The index telegram,
                // however, is only sent when both the unmount and the mount succeeded.
                ParentId = newParentId;
                if (result)
                {
                    // ChangeIndex records the new parent in the repository index; content and
                    // metadata are not resent.
                    Repository.Telegram telegram = new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = parentId.ToString()
                    };
                    Repository.Telegram setIndexResult = Provider.ExecuteSingle(RepositoryKind,telegram).Result;
                    if (setIndexResult.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, this.RepositoryItemType);
                        // The new relative share path is stored only after the index update
                        // succeeded.
                        SetShareFilePath(destinationPath);
                        Provider.UpdateSynchonizeShareRepository();
                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }
            #endregion MoveFromShareToShare()

            #region MoveFromCustomToShare()
            // Saves a copy of the element content as a new share file, removes the element from
            // its current repository, and adds it again under the same id in the share repository.
            // Afterwards this instance points at the share.
            RepositoryProviderResult MoveFromCustomToShare()
            {
                if (IsFirmware || IsReadOnly)
                    return RepositoryProviderResult.AccessDenied;

                if (newParentId == ParentId)
                    return RepositoryProviderResult.Ok;

                string destinationPath = string.Empty;

                // ModuleData reads the content from the current repository, so the clone must be
                // taken before the RemoveElement telegram below deletes that content. An element
                // that is missing or cannot be read returns NoModule.
                IModuleData moduleData = ModuleData?.PhxClone();
                if (moduleData == null)
                    return RepositoryProviderResult.NoModule;

                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    Provider.DoCheckShareSynchonizeRequired(out ulong _);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    // Despite its name, this is the target folder's share path, which forms the
                    // start of the new file's location.
                    string sourcePath = newTargetDirectory.GetSharePath(newTargetDirectory);

                    // Derives the share file name. For example, "rib.smf" becomes "rib.shmo",
                    // "rib.dat" becomes "rib.dat.shmo", and an empty path gives a new GUID plus
                    // ".shmo". The EndsWith tests ignore case but Replace does not, so "RIB.SMF"
                    // ends up as "RIB.SMF.shmo".
                    string fileName = Path.GetFileName(moduleData.MetaData.FilePath);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = Guid.NewGuid().ToString();
                    }
                    if (fileName.EndsWith(".smf", StringComparison.OrdinalIgnoreCase))
                    {
                        fileName = fileName.Replace(".smf", ".shmo");
                    }
                    if (!fileName.EndsWith(".shmo", StringComparison.OrdinalIgnoreCase))
                    {
                        fileName += ".shmo";
                    }

                    destinationPath = sourcePath + Path.GetFileName(shareFilePath) + fileName;

                    // Share files are always written with the latest storage schema, which is also
                    // the version ExtractMetaData records as fileSchema.
                    var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storageSchema.LoadLatestSchema();

                    try
                    {
                        // The clone records its new location before it is saved. A false return or
                        // any exception stops the move before the source repository is changed.
                        moduleData.MetaData.FilePath = destinationPath;
                        if (!moduleData.SaveFile(destinationPath, storageSchema, false))
                        {
                            return RepositoryProviderResult.Error;
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }

                // Removes the element content and then the index entry from the source repository.
                // A failure here does not stop the move; only the cleanup of the directory cache
                // depends on RemoveIndex succeeding.
                Repository.Telegram telegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = ItemId.ToString(),
                }).Result;
                if (telegram.Response == TelegramResponse.Ok)
                {
                    telegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = ItemId.ToString(),
                    }).Result;
                    if (telegram.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                }

                // Heirat
                RepositoryModule targetModule = new RepositoryModule(ItemId, Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = this.sortDescription
                };

                // The temporary module keeps the same ItemId, takes the target's kind and parent,
                // and copies the sort order. It stores content and all metadata in one AddElement
                // telegram, and any error it reports is returned unchanged.
                RepositoryProviderResult resultSet = targetModule.SetModuleInRepository(moduleData, true);
                if (resultSet != RepositoryProviderResult.Ok)
                    return resultSet;

                // AddIndex carries the index-only properties that WriteMetaData never writes:
                // parent, item type, read-only state, the three hidden flags and the sort
                // description.
                var smTelegram = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryModuleProperties.ItemId] = targetModule.ItemId.ToString(),
                    [RepositoryModuleProperties.RepositoryType] = targetModule.RepositoryItemType.ToString(),
                    [RepositoryModuleProperties.ParentId] = targetModule.ParentId.ToString(),
                    [RepositoryModuleProperties.IsReadOnly] = targetModule.IsReadOnly.ToString(),
                    [RepositoryModuleProperties.IsHiddenCps] = targetModule.IsHiddenCps.ToString(),
                    [RepositoryModuleProperties.IsHiddenCpsDesign] = targetModule.IsHiddenCpsDesign.ToString(),
                    [RepositoryModuleProperties.IsHiddenCpsLite] = targetModule.IsHiddenCpsLite.ToString(),
                    [RepositoryModuleProperties.SortDescription] = targetModule.SortDescription.ToString(),
                };

                // Sent to the target directory's repository, whereas the removals above went to
                // this item's current repository.
                var elementResult = Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, smTelegram).Result;

                if (elementResult.Response.HasValue)
                {
                    if (elementResult.Response.Value == TelegramResponse.Ok)
                    {
                        // Mounting first lets this instance take over the Directory that the mount
                        // gave the temporary module. From here on this instance represents the
                        // element in the target repository with an unchanged id.
                        newTargetDirectory.MountItem(targetModule);
                        ParentId = targetModule.ParentId;
                        RepositoryKind = targetModule.RepositoryKind;
                        Directory = targetModule.Directory;

                        // Broadcasts the AddIndex telegram as a knitting element change.
                        SendBroadcast(smTelegram, RepositoryItemType.KnittingElement);
                        targetModule.SetShareFilePath(destinationPath);
                        SetShareFilePath(destinationPath);
                        Provider.UpdateSynchonizeShareRepository();

                        // Tells other processes, by element id, that the stored element has
                        // changed.
                        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(moduleData.Id);

                        return RepositoryProviderResult.Ok;
                    }
                }

                return RepositoryProviderResult.Error;
            }
            #endregion MoveFromCustomToShare()

            #region MoveFromShareToCustom()
            // The reverse of the previous move: deletes the share file, removes element and index
            // from the share repository, and adds the content again in the Customer repository
            // under the same id.
            RepositoryProviderResult MoveFromShareToCustom()
            {
                if (IsFirmware || IsReadOnly)
                    return RepositoryProviderResult.AccessDenied;

                if (newParentId == ParentId)
                    return RepositoryProviderResult.Ok;

                // Cloned before RemoveElement for the same reason as in the custom-to-share move:
                // afterwards the repository no longer holds the content.
                IModuleData moduleData = ModuleData?.PhxClone();

                if (moduleData == null)
                    return RepositoryProviderResult.NoModule;

                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    Provider.DoCheckShareSynchonizeRequired(out ulong _);
                    if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    string sourcePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;

                    try
                    {
                        // File.Delete does not throw for a missing file, so a share file that is
                        // already gone does not stop the move. The clone's FilePath is cleared
                        // because the element no longer has a file.
                        File.Delete(sourcePath);
                        moduleData.MetaData.FilePath = string.Empty;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }


                Repository.Telegram telegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = ItemId.ToString(),
                }).Result;
                if (telegram.Response == TelegramResponse.Ok)
                {
                    telegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = ItemId.ToString(),
                    }).Result;
                    if (telegram.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }

                    // Resynchronization is requested as soon as the element has left the share,
                    // whether or not RemoveIndex succeeded.
                    Provider.UpdateSynchonizeShareRepository();
                }

                // Heirat
                RepositoryModule targetModule = new RepositoryModule(ItemId, Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = this.sortDescription
                };

                // The target kind is fixed to Customer here, even when the target directory
                // belongs to Dalranix. The new element and its index therefore both land in the
                // Customer repository.
                RepositoryProviderResult resultSet = targetModule.SetModuleInRepository(moduleData, true);
                if (resultSet != RepositoryProviderResult.Ok)
                    return resultSet;

                var smTelegram = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryModuleProperties.ItemId] = targetModule.ItemId.ToString(),
                    [RepositoryModuleProperties.RepositoryType] = targetModule.RepositoryItemType.ToString(),
                    [RepositoryModuleProperties.ParentId] = targetModule.ParentId.ToString(),
                    [RepositoryModuleProperties.IsReadOnly] = targetModule.IsReadOnly.ToString(),
                    [RepositoryModuleProperties.IsHiddenCps] = targetModule.IsHiddenCps.ToString(),
                    [RepositoryModuleProperties.IsHiddenCpsDesign] = targetModule.IsHiddenCpsDesign.ToString(),
                    [RepositoryModuleProperties.IsHiddenCpsLite] = targetModule.IsHiddenCpsLite.ToString(),
                    [RepositoryModuleProperties.SortDescription] = targetModule.SortDescription.ToString()

                };

                // Sent to Customer to match the kind the temporary module was created with.
                var elementResult = Provider.ExecuteSingle(RepositoryKind.Customer, smTelegram).Result;

                if (elementResult.Response.HasValue)
                {
                    if (elementResult.Response.Value == TelegramResponse.Ok)
                    {
                        // As in the custom-to-share move, mounting comes first so that this
                        // instance can take over the resulting Directory.
                        newTargetDirectory.MountItem(targetModule);
                        ParentId = targetModule.ParentId;
                        RepositoryKind = targetModule.RepositoryKind;
                        Directory = targetModule.Directory;

                        SendBroadcast(smTelegram, RepositoryItemType.KnittingElement);

                        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(moduleData.Id);

                        return RepositoryProviderResult.Ok;
                    }
                }

                return RepositoryProviderResult.Error;
            }
            #endregion MoveFromShareToCustom()

            // Checked only after the target lookup, so a missing target is reported before a
            // missing current parent.
            if (currentDirectory == null)
                return RepositoryProviderResult.DirectoryNotFound;

            // The kind checks run in this order. A share source with a target kind other than
            // Share, Customer or Dalranix falls through to the plain reindex at the end.
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share      &&
                currentDirectory.RepositoryKind   == RepositoryKind.Share)
            {
                return MoveFromShareToShare();
            }

            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share    &&
                currentDirectory.RepositoryKind   != RepositoryKind.Share)
            {
                return MoveFromCustomToShare();
            }

            // A Dalranix target is treated like Customer only when the source is a share.
            if ((newTargetDirectory.RepositoryKind == RepositoryKind.Customer    ||
                newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix) &&
                currentDirectory.RepositoryKind == RepositoryKind.Share)
            {
                return MoveFromShareToCustom();
            }

            // Plain move inside one repository: the same unmount, mount and ChangeIndex steps as
            // at the end of the share-to-share move, but without any file handling or share
            // resynchronization.
            RepositoryDirectory targetRepositoryDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;
            if (targetRepositoryDirectory != null)
            {
                bool result = ((RepositoryDirectory)Directory).UnmountItem(this);
                if (result)
                {
                    result = targetRepositoryDirectory.MountItem(this);
                }
                // As above, ParentId changes whatever the mount outcome; the index is updated only
                // after both directory steps succeeded.
                ParentId = newParentId;
                if (result)
                {
                    Repository.Telegram telegram = new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = ItemId.ToString(),
                        [RepositoryItemProperties.ParentId] = parentId.ToString()
                    };
                    Repository.Telegram setIndexResult = Provider.ExecuteSingle(RepositoryKind, telegram).Result;
                    if (setIndexResult.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, this.RepositoryItemType);
                        return RepositoryProviderResult.Ok;
                    }
                }
            }

            return RepositoryProviderResult.Error;
        }
        #endregion Move()

        #region RepositoryModule.ModuleData
        /// <summary>
        /// <para>The the module data deserialized from the stored knitting element.</para>
        /// </summary>
        #region ModuleData
        public IModuleData ModuleData
        {
            // Every read fetches content and metadata again, with two blocking round trips, and
            // deserializes a new instance. Callers that need the module more than once should keep
            // the result. Returns null on any failure.
            get
            {
                IModuleData module;
                if (GetKnittingElementData(out module) == RepositoryProviderResult.Ok)
                {
                    return module;
                }

                return null;
            }
        }
        #endregion ModuleData

        /// <summary>
        /// Awaited counterpart of GetKnittingElementData with the same steps. It returns only the
        /// module, or null when either reply is not Ok or deserialization fails.
        /// </summary>
        public async System.Threading.Tasks.Task<IModuleData> GetModuleDataAsync()
        {
            Repository.Telegram telegram = await Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = itemId.ToString()
            });
            if (telegram.Response.HasValue)
            {
                if (telegram.Response.Value == TelegramResponse.Ok)
                {
                    // The content of the first reply is kept here because the telegram variable is
                    // reused for the metadata reply.
                    string knittingElementAsString = telegram[CommandParameter.Content];
                    telegram = await Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = itemId.ToString()
                    });

                    // The property pattern is true only when the reply exists and carries a
                    // response value equal to Ok.
                    if (telegram?.Response is { } response &&
                        response == TelegramResponse.Ok)
                    {
                        // Refreshes this instance's fields from the metadata reply. InitInternal
                        // does not set isInitializedMetaData, so if metadata was never loaded, the
                        // ImportMetaData call below fetches it once more.
                        InitInternal(telegram);
                        var module = DependencyInjectionFactory.GetInstance<IModuleData>();
                        if (RepositoryItemBase.Deserialize(knittingElementAsString, module))
                        {
                            // Writes the repository name, description and thumbnails into the
                            // deserialized module.
                            this.ImportMetaData(module);
                            // Loads the template named by the module's row range mark table before
                            // the module is handed out.
                            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(module.TableRowRangeMark);
                            module.MetaData.SortIndexForToolWindowsInProject = 0; // All elements in db-explorer always homes to index 0 in Toolwindows/Project
                            return module;
                        }
                    }
                }
            }
            return null;
        }
        #endregion RepositoryModule.ModuleData

        #region RepositoryModule.SetModuleData()
        /// <summary>
        /// Sets the module data of the database module. 
        /// </summary>
        /// <param name="module">The <see cref="IModuleData">ModuleData</see> to be stored in the module.</param>
        /// <returns>
        /// The result. One of <see cref="RepositoryProviderResult"/>
        /// </returns>
        /// <remarks>
        /// <para>The <see cref="ModuleData"/> parameter might be a new created one or an exsting one. 
        /// </para>
        /// <para>In case the module data have been serialized from an exsting KE, the name will be changed 
        /// by this method regarding to the setting of the <see cref="Name"/> property.</para>
        /// </remarks>
        public RepositoryProviderResult SetModuleData(IModuleData module)
        {
            // The module's own Id must already be a known provider item; a module that was never
            // added to the repository gets NoModule. Unlike SetName and Remove, this method does
            // not check read-only or firmware state.
            if (Provider.GetItem(module.Id) == null)
                return RepositoryProviderResult.NoModule;

            // For share items, the share file is overwritten first and the repository copy
            // afterwards. Both steps require the share to be online and synchronized.
            if (WritableRepositoryKind == RepositoryKind.Share)
            {
                if (!Provider.IsSynchonizeInProgress)
                {
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);
                    if (Provider.IsShareOffline ||
                       (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress))
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    string sharePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // A missing file means the local view is behind the share. It is reported as
                    // Offline_OutOfSync, and no new file is created.
                    if (!File.Exists(sharePath))
                        return RepositoryProviderResult.Offline_OutOfSync;

                    var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storageSchema.LoadLatestSchema();

                    try
                    {
                        // A false return and any exception both end the call before the repository
                        // is touched.
                        if (!module.SaveFile(sharePath, storageSchema, false))
                        {
                            return RepositoryProviderResult.Error;
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }

                    // Resynchronization is requested right after the file write, before the
                    // repository update below.
                    Provider.UpdateSynchonizeShareRepository();
                }
            }

            // Called with addElement false, so the content and metadata of the existing element
            // are replaced.
            RepositoryProviderResult result = SetModuleInRepository(module, false);

            // Other processes are notified only when the repository update succeeded.
            if (result == RepositoryProviderResult.Ok)
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(module.Id);

            return result;
        }
        #endregion RepositoryModule.SetModuleData()

        /// <summary>
        /// Removes this database module.
        /// </summary>
        /// <returns>The result as <see cref="RepositoryProviderResult"/>.</returns>
        public override RepositoryProviderResult Remove()
        {
            // The same access rule as SetName: firmware and read-only elements are refused before
            // anything is deleted.
            if (IsFirmware || IsReadOnly)
                return RepositoryProviderResult.AccessDenied;

            // During synchronization only the repository entries are removed, and the share file
            // stays in place.
            if (WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
            {
                Provider.DoCheckShareSynchonizeRequired(out ulong _);
                if (Provider.IsShareOffline ||
                   (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }
                string sharePath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                // A missing share file is not treated as an error; removal continues with the
                // repository entries.
                if (File.Exists(sharePath))
                {
                    try
                    {
                        File.Delete(sharePath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return RepositoryProviderResult.AccessDenied;
                    }
                    catch (ArgumentException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (PathTooLongException)
                    {
                        return RepositoryProviderResult.InvalidName;
                    }
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }
            }

            // Sent to WritableRepositoryKind, the same kind whose share handling ran above.
            Repository.Telegram elementTelegram = Provider.ExecuteSingle(WritableRepositoryKind, new Repository.Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
            {
                [RepositoryDirectoryProperties.ItemId] = ItemId.ToString(),
            }).Result;

            // The element content is removed first. The index entry is removed only after that
            // succeeded, and only when both succeed do the broadcast, cache cleanup and
            // notification take place.
            if (elementTelegram.Response == TelegramResponse.Ok)
            {
                Repository.Telegram indexTelegram = new Repository.Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = ItemId.ToString(),
                };
                Repository.Telegram indexResult = Provider.ExecuteSingle(WritableRepositoryKind, indexTelegram).Result;
                if (indexResult.Response == TelegramResponse.Ok)
                {
                    // Listeners receive the RemoveIndex telegram as a knitting element change.
                    SendBroadcast(indexTelegram, RepositoryItemType.KnittingElement);

                    if (WritableRepositoryKind == RepositoryKind.Share)
                    {
                        Provider.UpdateSynchonizeShareRepository();
                    }

                    // The parent may not resolve; in that case only the cache step is skipped.
                    GetParent()?.RemoveItemFromCache(ItemId);

                    // Notifies other processes by the element id that the element is gone.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ItemId);

                    return RepositoryProviderResult.Ok;
                }
            }

            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Starts at -1 and keeps that value until metadata supplies a variant. A Variant property
        /// that fails to parse sets 0, because TryParse always assigns its out argument.
        /// </summary>
        private long variant = -1L;
        /// <summary>
        /// Stays Empty until a parsable colour arrives or ExtractMetaData copies the module's
        /// colour.
        /// </summary>
        private DataColor color = DataColor.Empty;

        #region RepositoryModule.RepositoryModule()
        /// <summary>
        /// Initializes the <see cref="RepositoryModule"/>.
        /// </summary>
        /// <param name="telegram">The <see cref="Repository.Telegram"/> containing all the properties for the <see cref="RepositoryModule"/>. They have to be set out of the <see cref="RepositoryModuleProperties"/>.</param>
        /// <param name="provider">The <see cref="RepositoryProvider"/> where the <see cref="RepositoryModule"/> will be mounted.</param>
        /// <param name="kind"></param>
        #region RepositoryModule(Telegram...)
        internal RepositoryModule(Repository.Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.KnittingElement, kind)
        {
            // The fields are filled from the telegram, but isInitializedMetaData stays false, so
            // the first lazy getter still fetches the full metadata from the provider.
            Provider = provider;
            this.InitInternal(telegram);
        }
        #endregion RepositoryModule(Telegram...)

        #region RepositoryModule(...)
        internal RepositoryModule(Guid moduleId, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.KnittingElement, kind)
        {
            // Only the id is known at this point. All metadata comes later, either lazily through
            // the getters or explicitly through LoadMetaData; the Move helpers fill it by storing
            // a module.
            Provider = provider;
            this.itemId = moduleId;
        }
        #endregion RepositoryModule(...)
        #endregion RepositoryModule.RepositoryModule()

        #region RepositoryModule.GetRawFileStream()
        /// <summary>
        /// Returns the stored element content as bytes, decoded from the Base64 Content property.
        /// Unlike ModuleData, it neither deserializes the content nor touches metadata. The output
        /// stays null on failure.
        /// </summary>
        public RepositoryProviderResult GetRawFileStream(out byte[] moduleAsFileStream)
        {
            moduleAsFileStream = null;
            Repository.Telegram response = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = itemId.ToString()
            }).Result;
            if (response.Response.HasValue)
            {
                if (response.Response.Value == TelegramResponse.Ok)
                {
                    // FromBase64String throws FormatException for invalid text, and that exception
                    // is not caught here.
                    moduleAsFileStream = System.Convert.FromBase64String(response[CommandParameter.Content]);
                    return RepositoryProviderResult.Ok;
                }
            }

            // A reply whose Reason parses to ParameterErrorNoContent means the element has no
            // content and is reported as NoModule. A missing reason or any other reason gives
            // Error.
            if (Enum.TryParse<ErrorReason>(response[ErrorParameter.Reason], out ErrorReason reason))
            {
                if (reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoModule;
                }
            }

            return RepositoryProviderResult.Error;
        }
        #endregion RepositoryModule.GetRawFileStream()

        #region RepositoryModule.ReloadMetaData()
        /// <summary>
        /// Metadata is reloaded only when the base reload succeeds. The decoded images are dropped
        /// so that the next Thumbnail or FabricThumbnail read decodes the fresh bytes.
        /// </summary>
        public override bool ReloadRepositoryData()
        {
            if (base.ReloadRepositoryData())
            {
                thumbnail = null;
                fabricThumbnail = null;
                return LoadMetaData();
            }
            return false;
        }
        #endregion RepositoryModule.ReloadMetaData()

        #region RepositoryModule.RepositoryModule()
        /// <summary>
        /// Stores the module data in the repository.
        /// </summary>
        /// <param name="value">The <see cref="IModuleData">ModuleData</see> to be stored in the module.</param>
        /// <param name="addElement"><c>True</c> to add element, <c>False</c> to set only.</param>
        /// <returns>
        /// The result. One of <see cref="RepositoryProviderResult"/>
        /// </returns>
        /// <remarks>
        /// <para>The <see cref="ModuleData"/> parameter might be a new created one or an exsting one. 
        /// </para>
        /// <para>In case the module data have been serialized from an exsting KE, the name will be changed 
        /// by this method regarding to the setting of the <see cref="Name"/> property.</para>
        /// </remarks>
        internal RepositoryProviderResult SetModuleInRepository(IModuleData value, bool addElement)
        {
            // A null value returns Ok without storing anything.
            if (value != null)
            {

                // Works on a clone, so the caller's module is not changed by the key reset or by
                // the colour pruning in ExtractMetaData. Only IsFromDb is set on the caller's
                // object, and only after success.
                IModuleData module = value.PhxClone();
                // Stored elements carry an empty key.
                module.Key = KeKey16.Empty;
                module.MetaData.IsFromDb = true;

                // Fills this instance's metadata fields from the clone and prunes unused colours
                // from the clone. It must therefore run before Serialize, or the stored content
                // would keep those colours.
                ExtractMetaData(module);

                string moduleAsFileStream = Serialize(module);

                #region Add Element and Index
                Repository.Telegram telegram;
                // Add path: a single AddElement telegram carries the content and every metadata
                // property, including this instance's ItemId. No broadcast is sent here; the Move
                // helpers broadcast their AddIndex telegram instead.
                if (addElement)
                {
                    Repository.Telegram command = new Repository.Telegram(TelegramCommand.AddElement, Guid.NewGuid())
                    {
                        [CommandParameter.Content] = moduleAsFileStream,
                    };
                    WriteMetaData(ref command);
                    telegram = Provider.ExecuteSingle(RepositoryKind, command).Result;
                }
                else
                {
                    // Update path: the content is sent first, and the metadata only if the content
                    // was accepted.
                    telegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.SetElementContent, Guid.NewGuid())
                    {
                        [RepositoryModuleProperties.ItemId] = ItemId.ToString(),
                        [CommandParameter.Content] = moduleAsFileStream
                    }).Result;

                    if (telegram.Response.HasValue)
                    {
                        if (telegram.Response.Value == TelegramResponse.Ok)
                        {
                            Repository.Telegram command = new Repository.Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                            {
                                [RepositoryModuleProperties.ItemId] = ItemId.ToString()
                            };
                            WriteMetaData(ref command);
                            // The telegram now holds the metadata reply. The result check below
                            // therefore judges the last step performed: either the rejected
                            // content update or the metadata update.
                            telegram = Provider.ExecuteSingle(RepositoryKind, command).Result;

                            if (telegram.Response.HasValue)
                            {
                                if (telegram.Response.Value == TelegramResponse.Ok)
                                {
                                    // A broadcast happens only on the update path, and only after
                                    // a successful metadata write.
                                    SendBroadcast(command, RepositoryItemType.KnittingElement);
                                }
                            }
                        }
                    }
                }
                #endregion Add Element and Index

                #region Check Result
                // Ok marks the caller's module as coming from the database. An AccessDenied reason
                // gives AccessDenied, while any other reason, or a reply without a response value,
                // gives Error.
                if (telegram.Response.HasValue)
                {
                    if (telegram.Response.Value == TelegramResponse.Ok)
                    {
                        value.MetaData.IsFromDb = true;
                        return RepositoryProviderResult.Ok;
                    }

                    if (Enum.TryParse<ErrorReason>(telegram[ErrorParameter.Reason], out var reason))
                    {
                        if (reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }
                    }

                    return RepositoryProviderResult.Error;
                }
                #endregion Check Result

                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }
        #endregion RepositoryModule.RepositoryModule()

        #region GetKnittingElementData()
        /// <summary>
        /// Synchronous load used by ModuleData and SetName: content reply, then metadata reply,
        /// then InitInternal, deserialization and ImportMetaData. A ParameterErrorNoContent reason
        /// gives NoModule; every other failure gives Error and leaves the module null.
        /// </summary>
        RepositoryProviderResult GetKnittingElementData(out IModuleData module)
        {
            module = null;
            Repository.Telegram response = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = itemId.ToString()
            }).Result;
            Repository.Telegram setElementMetaData;
            string knittingElementAsString;
            // Metadata is requested only when content exists; otherwise the content reply's reason
            // decides the result.
            if (response.Response.HasValue && response.Response.Value == TelegramResponse.Ok)
            {
                knittingElementAsString = response[CommandParameter.Content];
                setElementMetaData = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = itemId.ToString()
                }).Result;
            }
            else
            {
                if (Enum.TryParse<ErrorReason>(response[ErrorParameter.Reason], out ErrorReason reason))
                {
                    if (reason == ErrorReason.ParameterErrorNoContent)
                    {
                        return RepositoryProviderResult.NoModule;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // Always assigned at this point, since the else branch has returned; the check only
            // guards against a null reply.
            if (setElementMetaData != null)
            {
                if (setElementMetaData.Response.HasValue)
                {
                    if (setElementMetaData.Response.Value == TelegramResponse.Ok)
                    {
                        InitInternal(setElementMetaData);
                        module = DependencyInjectionFactory.GetInstance<IModuleData>();
                        if (RepositoryItemBase.Deserialize(knittingElementAsString, module))
                        {
                            ImportMetaData(module);
                            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(module.TableRowRangeMark);
                            module.MetaData.SortIndexForToolWindowsInProject = 0; // All elements in db-explorer always homes to index 0 in Toolwindows/Project
                            return RepositoryProviderResult.Ok;
                        }
                        // A deserialization failure resets the out value and then falls through to
                        // the reason check of the metadata reply, which decides between NoModule
                        // and Error.
                        module = null;
                    }

                    if (Enum.TryParse<ErrorReason>(setElementMetaData[ErrorParameter.Reason], out ErrorReason reason))
                    {
                        if (reason == ErrorReason.ParameterErrorNoContent)
                        {
                            return RepositoryProviderResult.NoModule;
                        }
                    }
                    return RepositoryProviderResult.Error;
                }
            }

            return RepositoryProviderResult.Error;
        }
        #endregion GetKnittingElementData()

        #region RepositoryModule.Init()
        /// <summary>
        /// Called through the base type. It delegates to InitInternal and so never reports false.
        /// </summary>
        internal override bool Init(Repository.Telegram telegram)
        {
            return this.InitInternal(telegram);
        }
        #endregion RepositoryModule.Init()

        public bool IsInitializedMetaData
        {
            get { return this.isInitializedMetaData; }
        }

        #region RepositoryModule.InitInternal()
        /// <summary>
        /// Initializes the <see cref="RepositoryModule"/>.
        /// </summary>
        /// <param name="telegram">The <see cref="Repository.Telegram"/> containing all the properties for the <see cref="RepositoryModule"/>. They have to be set out of the <see cref="RepositoryModuleProperties"/>.</param>
        /// <returns>
        /// <c>True</c>.
        /// </returns>
        #region InitInternal()
        internal bool InitInternal(Repository.Telegram telegram)
        {
            // Walks every value of RepositoryModuleProperties and handles only those present in
            // the telegram. Absent properties leave their field unchanged, so a telegram that
            // carries just a few properties updates just those fields.
            foreach (RepositoryModuleProperties parameter in Enum.GetValues(typeof(RepositoryModuleProperties)))
            {
                if (telegram[parameter] == null)
                    continue;

                switch (parameter)
                {
                    // On failure, TryParse still assigns its out argument, so a malformed ItemId
                    // or ParentId leaves Guid.Empty in the field. Continue and break behave the
                    // same here, because nothing follows the switch in the loop.
                    case RepositoryModuleProperties.ItemId:
                        if (Guid.TryParse(telegram[RepositoryModuleProperties.ItemId], out itemId))
                            continue;
                        break;
                    case RepositoryModuleProperties.ParentId:
                        if (Guid.TryParse(telegram[RepositoryModuleProperties.ParentId], out parentId))
                            continue;
                        break;
                    case RepositoryModuleProperties.IsHiddenCps:
                        // bool.TryParse yields false for anything other than "True" or "False" in
                        // any casing, so an unparsable value clears the flag. The same holds for
                        // the other boolean properties below.
                        bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCps], out bool isHiddenForCps);
                        this.IsHiddenCps = isHiddenForCps;
                        break;
                    case RepositoryModuleProperties.ShareFilePath:
                        // Relative path below the share root, used by every share file operation
                        // in this class.
                        shareFilePath = telegram[RepositoryModuleProperties.ShareFilePath];
                        break;
                    case RepositoryModuleProperties.IsHiddenCpsDesign:
                    {
                        bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCpsDesign], out bool isHiddenForCpsDesign);
                        this.IsHiddenCpsDesign = isHiddenForCpsDesign;
                        break;
                    }
                    case RepositoryModuleProperties.IsHiddenCpsLite:
                    {
                        bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCpsLite], out bool isHiddenForCpsLite);
                        this.IsHiddenCpsLite = isHiddenForCpsLite;
                        break;
                    }
                    case RepositoryModuleProperties.RecycleSourceId:
                        // Only a non-empty, valid GUID replaces recycleSourceId. The local itemId
                        // declared here shadows the field, so the element's own id is not touched.
                        if (!string.IsNullOrEmpty(telegram[RepositoryModuleProperties.RecycleSourceId]))
                        {
                            if (Guid.TryParse(telegram[RepositoryModuleProperties.RecycleSourceId], out var itemId))
                            {
                                recycleSourceId = itemId;
                            }
                        }

                        break;
                    case RepositoryModuleProperties.Name:
                        name = telegram[RepositoryModuleProperties.Name];
                        break;
                        #region kee
                    case RepositoryModuleProperties.KnittingElementType:
                        // The same out-argument behaviour applies: an unknown type name leaves the
                        // default enum value in moduleType. Enum.TryParse also accepts numeric
                        // text.
                        if (Enum.TryParse(telegram[RepositoryModuleProperties.KnittingElementType], out moduleType))
                            continue;
                        else
                            break;
                    case RepositoryModuleProperties.KnittingElementSubType:
                        if (Enum.TryParse(telegram[RepositoryModuleProperties.KnittingElementSubType], out moduleSubType))
                            continue;
                        // else
                        // {
                            // if (telegram[RepositoryModuleProperties.KnittingElementSubType] == nameof(KnittingElements.ModuleSubTypes.JacquardNetEndNetTransfer))
                            // {
                                // moduleType = KnittingElements.ModuleTypes.AdvancedJacquard;
                                // moduleSubType = KnittingElements.ModuleSubTypes.AdvancedJacquardNetEndNetTransfer;
                            // }
                            // else if (telegram[RepositoryModuleProperties.KnittingElementSubType] == nameof(KnittingElements.ModuleSubTypes.OrnamentalStitchJacquard))
                            // {
                                // moduleSubType = KnittingElements.ModuleSubTypes.AdvancedOrnamentalStitchJacquard;
                            // }
                        // } (other version: the Advanced module types and subtypes are not in this version)
                        break;
                    case RepositoryModuleProperties.Regions:
                        // Parsed by the same cache type whose ToString output WriteMetaData sends,
                        // so the two formats must stay in step.
                        if (!string.IsNullOrEmpty(telegram[RepositoryModuleProperties.Regions]))
                            this.regionInfoCache = KnittingElementRegionInfoCache.Parse(telegram[RepositoryModuleProperties.Regions]);
                        break;
                    case RepositoryModuleProperties.RowRangeGrouperCache:
                        if (!string.IsNullOrEmpty(telegram[RepositoryModuleProperties.RowRangeGrouperCache]))
                        {
                            // XElement.Parse throws XmlException on malformed text, and that
                            // exception is not caught here.
                            var rrgc = System.Xml.Linq.XElement.Parse(telegram[RepositoryModuleProperties.RowRangeGrouperCache]);
                            var cache = DependencyInjectionFactory.GetInstance<IRowRangeGrouperCache>();
                            cache.Load(rrgc);
                            this.rowRangeGrouperCache = cache;
                        }
                        break;
                    case RepositoryModuleProperties.Width:
                        // Parsed into a local so that a bad number keeps the previous value
                        // instead of clearing it. The two row heights and the fabric type follow
                        // the same rule.
                        if (int.TryParse(telegram[RepositoryModuleProperties.Width], out var width))
                        {
                            this.width = width;
                        }
                        break;
                    case RepositoryModuleProperties.VisualRowHeight:
                        if (int.TryParse(telegram[RepositoryModuleProperties.VisualRowHeight], out var visualRowHeight))
                        {
                            this.visualRowHeight = visualRowHeight;
                        }
                        break;
                    case RepositoryModuleProperties.TechnicRowHeight:
                        if (int.TryParse(telegram[RepositoryModuleProperties.TechnicRowHeight], out var technicRowHeight))
                        {
                            this.technicRowHeight = technicRowHeight;
                        }
                        break;
                    case RepositoryModuleProperties.FabricType:
                        if (Enum.TryParse(telegram[RepositoryModuleProperties.FabricType], out FabricType fabricType))
                        {
                            this.fabricType = fabricType;
                        }
                        break;
                    #endregion kee
                    case RepositoryModuleProperties.Description:
                        description = telegram[RepositoryModuleProperties.Description];
                        break;
                    case RepositoryModuleProperties.Thumbnail:
                        // Base64 decoding throws FormatException on invalid text, which is not
                        // caught here; the fabric thumbnail below behaves the same way.
                        thumbnailStream = System.Convert.FromBase64String(telegram[RepositoryModuleProperties.Thumbnail]);
                        break;
                    case RepositoryModuleProperties.FabricThumbnail:
                        fabricThumbnailStream = System.Convert.FromBase64String(telegram[RepositoryModuleProperties.FabricThumbnail]);
                        break;
                    case RepositoryModuleProperties.DateLastModify:
                        // Ticks are read as a signed 64-bit count; for example, "0" gives
                        // DateTime.MinValue. The DateTime constructor throws for counts outside
                        // its range, such as negative values.
                        if (long.TryParse(telegram[RepositoryModuleProperties.DateLastModify], out long resultTicks))
                        {
                            this.dateLastModify = new DateTime(resultTicks);
                        }
                        break;
                    case RepositoryModuleProperties.DateCreated:
                        if (long.TryParse(telegram[RepositoryModuleProperties.DateCreated], out long dateCreatedTicks))
                        {
                            this.dateCreated = new DateTime(dateCreatedTicks);
                        }
                        break;
                    case RepositoryModuleProperties.Author:
                        author = telegram[RepositoryModuleProperties.Author];
                        break;
                    case RepositoryModuleProperties.Processor:
                        processor = telegram[RepositoryModuleProperties.Processor];
                        break;
                    case RepositoryModuleProperties.AppVersion:
                        appVersion = telegram[RepositoryModuleProperties.AppVersion];
                        break;
                    case RepositoryModuleProperties.FileSchema:
                        fileSchema = telegram[RepositoryModuleProperties.FileSchema];
                        break;
                    case RepositoryModuleProperties.IsValid:
                        {
                            // Accepts a number or a boolean: "3" gives 3, "True" gives 1 and
                            // "False" gives -1. Any other text leaves 0, because the failed int
                            // parse has already assigned it.
                            if (!int.TryParse(telegram[RepositoryModuleProperties.IsValid], out this.validOfVersion))
                            {
                                if (bool.TryParse(telegram[RepositoryModuleProperties.IsValid], out var isValid))
                                    this.validOfVersion = isValid ? 1 : -1;
                            }

                            break;
                        }
                    case RepositoryModuleProperties.Variant:
                        // A failed parse stores 0, replacing the -1 start value.
                        long.TryParse(telegram[RepositoryModuleProperties.Variant], out this.variant);
                        break;
                    case RepositoryModuleProperties.Color:
                        try
                        {

                            // Any exception from FromHex is swallowed. In that case color is not
                            // assigned and keeps whatever value it held before.
                            this.color = DataColor.FromHex(telegram[RepositoryModuleArrangeElementProperties.Color]);
                        }
                        catch
                        {
                            // default (Color.Empty) on error.
                        }
                        break;
                    case RepositoryModuleProperties.SortDescription:
                        {
                            // Only a valid unsigned 32-bit number replaces sortDescription; for
                            // example, "-1" or "4294967296" keep the old value.
                            if (uint.TryParse(telegram[RepositoryModuleProperties.SortDescription], out uint sortTicks))
                                this.sortDescription = sortTicks;
                        }
                        break;
                    case RepositoryModuleProperties.IsMultiGauge:
                        bool.TryParse(telegram[RepositoryModuleProperties.IsMultiGauge], out bool isMultiGauge);
                        this.isMultiGauge = isMultiGauge;
                        break;
                    case RepositoryModuleProperties.IsRepetitionElement:
                        bool.TryParse(telegram[RepositoryModuleProperties.IsRepetitionElement], out bool isRepetitionElement);
                        this.isRepetitionElement = isRepetitionElement;
                        break;
                    case RepositoryModuleProperties.IsWarp:
                        bool.TryParse(telegram[RepositoryModuleProperties.IsWarp], out bool isWarp);
                        this.isWarp = isWarp;
                        break;
                    case RepositoryModuleProperties.IsReadOnly:
                            // Read-only state is taken from the telegram on every init, so a
                            // metadata reload can set or lift the lock that SetName, Move and
                            // Remove check.
                            bool.TryParse(telegram[RepositoryModuleProperties.IsReadOnly], out bool isReadOnly);
                            IsReadOnly = isReadOnly;
                            break;
                }
            }

            // Always true: parse problems are either absorbed per property or thrown.
            return true;
        }
        #endregion InitInternal()
        #endregion RepositoryModule.Init()

        /// <summary>
        /// Performs the same fetch as LoadMetaData, but awaited and without clearing the decoded
        /// thumbnails.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> LoadMetaDataAsync()
        {
            System.Threading.Tasks.Task<Repository.Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = itemId.ToString()
                });
                await resultTelegram;
                Repository.Telegram result = resultTelegram.Result;
                // A reply without a response value is handled like Ok: the flag is set and
                // InitInternal parses whatever the reply holds.
                if (result.Response.HasValue)
                {
                    if (result.Response.Value != TelegramResponse.Ok)
                        return false;
                }

                isInitializedMetaData = true;
                return InitInternal(resultTelegram.Result);
        }

        /// <summary>
        /// Blocking fetch behind every lazy getter. When the reply is not Ok, it returns false and
        /// leaves isInitializedMetaData false, so each later getter call repeats the round trip.
        /// </summary>
        public bool LoadMetaData()
        {
            // Drops the decoded images so they are rebuilt from the bytes this reload brings.
            thumbnail = null;
            fabricThumbnail = null;
            System.Threading.Tasks.Task<Repository.Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = itemId.ToString()
            });
            // Wait blocks the calling thread until the provider replies, so every lazy getter
            // blocks on its first use.
            resultTelegram.Wait();
            Repository.Telegram result = resultTelegram.Result;
            if (result.Response.HasValue)
            {
                if (result.Response.Value != TelegramResponse.Ok)
                    return false;
            }
            isInitializedMetaData = true;
            return InitInternal(resultTelegram.Result);
        }

        #region RepositoryModule.WriteMetaData()
        /// <summary>
        /// Writes properties to a <see cref="Repository.Telegram"/>.
        /// </summary>
        /// <param name="telegram">Reference to the target <see cref="Repository.Telegram"/>.</param>
        /// <returns>True if it was able to write the properties, otherwise False.</returns>
        #region WriteMetaData(Telegram &telegram)
        internal bool WriteMetaData(ref Repository.Telegram telegram)
        {
            // Returns false only for a null telegram. Properties without a case here, such as
            // ParentId, ShareFilePath, the hidden flags, IsReadOnly and SortDescription, are not
            // written; the Move helpers pass those in their AddIndex telegram.
            if (telegram != null)
            {
                foreach (RepositoryModuleProperties parameter in Enum.GetValues(typeof(RepositoryModuleProperties)))
                {
                    switch (parameter)
                    {
                        case RepositoryModuleProperties.ItemId:
                            // Always written, so an AddElement telegram carries this instance's
                            // id.
                            telegram[RepositoryModuleProperties.ItemId] = itemId.ToString();
                            break;
                        case RepositoryModuleProperties.Name:
                            telegram[RepositoryModuleProperties.Name] = name;
                            break;
                            #region kee
                        case RepositoryModuleProperties.KnittingElementType:
                            telegram[RepositoryModuleProperties.KnittingElementType] = this.moduleType.ToString();
                            break;
                        case RepositoryModuleProperties.KnittingElementSubType:
                            telegram[RepositoryModuleProperties.KnittingElementSubType] = this.moduleSubType.ToString();
                            break;
                        case RepositoryModuleProperties.Regions:
                            // Object-valued and nullable properties are skipped when unset, which
                            // leaves any value already present in the telegram untouched.
                            if (regionInfoCache != null)
                                telegram[RepositoryModuleProperties.Regions] = regionInfoCache.ToString();
                            break;
                        case RepositoryModuleProperties.RowRangeGrouperCache:
                            if (rowRangeGrouperCache != null)
                            {
                                // The root element name rrgc is what InitInternal later receives
                                // back through XElement.Parse.
                                var rrgc = new System.Xml.Linq.XElement("rrgc");
                                rowRangeGrouperCache.Save(rrgc);
                                telegram[RepositoryModuleProperties.RowRangeGrouperCache] = rrgc.ToString();
                            }
                            break;
                        case RepositoryModuleProperties.Width:
                            if (width.HasValue)
                            {
                                telegram[RepositoryModuleProperties.Width] = width.Value.ToString();
                            }
                            break;
                        case RepositoryModuleProperties.VisualRowHeight:
                            if (visualRowHeight.HasValue)
                            {
                                telegram[RepositoryModuleProperties.VisualRowHeight] = visualRowHeight.Value.ToString();
                            }
                            break;
                        case RepositoryModuleProperties.TechnicRowHeight:
                            if (technicRowHeight.HasValue)
                            {
                                telegram[RepositoryModuleProperties.TechnicRowHeight] = technicRowHeight.Value.ToString();
                            }
                            break;
                        case RepositoryModuleProperties.FabricType:
                            if (fabricType.HasValue)
                            {
                                telegram[RepositoryModuleProperties.FabricType] = fabricType.Value.ToString();
                            }
                            break;
                            #endregion kee
                        case RepositoryModuleProperties.Description:
                            telegram[RepositoryModuleProperties.Description] = description;
                            break;
                        case RepositoryModuleProperties.Thumbnail:
                            if (thumbnailStream != null)
                            {
                                telegram[RepositoryModuleProperties.Thumbnail] = Convert.ToBase64String(thumbnailStream);
                            }
                            break;
                        case RepositoryModuleProperties.FabricThumbnail:
                            // Unlike Thumbnail, an absent fabric thumbnail is explicitly written
                            // as null.
                            if (fabricThumbnailStream != null)
                            {
                                telegram[RepositoryModuleProperties.FabricThumbnail] = Convert.ToBase64String(fabricThumbnailStream);
                            }
                            else
                            {
                                telegram[RepositoryModuleProperties.FabricThumbnail] = null;
                            }
                            break;
                        case RepositoryModuleProperties.DateLastModify:
                            if (dateLastModify.HasValue)
                            {
                                // Stored as a decimal tick count, the form InitInternal parses
                                // back.
                                telegram[RepositoryModuleProperties.DateLastModify] = dateLastModify.Value.Ticks.ToString();
                            }
                            break;
                        case RepositoryModuleProperties.DateCreated:
                            if (dateCreated.HasValue)
                            {
                                telegram[RepositoryModuleProperties.DateCreated] = dateCreated.Value.Ticks.ToString();
                            }
                            break;
                        case RepositoryModuleProperties.Author:
                            telegram[RepositoryModuleProperties.Author] = author;
                            break;
                        case RepositoryModuleProperties.Processor:
                            telegram[RepositoryModuleProperties.Processor] = processor;
                            break;
                        case RepositoryModuleProperties.IsValid:
                            // Written as an integer, so a boolean value read earlier goes back out
                            // as 1 or -1.
                            telegram[RepositoryModuleProperties.IsValid] = this.validOfVersion.ToString();
                            break;
                        case RepositoryModuleProperties.Variant:
                            telegram[RepositoryModuleProperties.Variant] = variant.ToString();
                            break;
                        case RepositoryModuleProperties.Color:
                            // Uses the hex form that DataColor.FromHex reads back in InitInternal.
                            telegram[RepositoryModuleProperties.Color] = color.ToHex();
                            break;
                        case RepositoryModuleProperties.AppVersion:
                            telegram[RepositoryModuleProperties.AppVersion] = appVersion;
                            break;
                        case RepositoryModuleProperties.FileSchema:
                            telegram[RepositoryModuleProperties.FileSchema] = fileSchema;
                            break;
                        case RepositoryModuleProperties.IsMultiGauge:
                            telegram[RepositoryModuleProperties.IsMultiGauge] = isMultiGauge.ToString();
                            break;
                        case RepositoryModuleProperties.IsRepetitionElement:
                            telegram[RepositoryModuleProperties.IsRepetitionElement] = isRepetitionElement.ToString();
                            break;
                        case RepositoryModuleProperties.IsWarp:
                            telegram[RepositoryModuleProperties.IsWarp] = isWarp.ToString();
                            break;
                    }
                }
                return true;
            }
            return false;
        }
        #endregion WriteMetaData(Telegram &telegram)
        #endregion RepositoryModule.WriteMetaData()

        #region RepositoryModule.ModuleType
        /// <summary>
        /// Gets the <see cref="Phx.Components.Data.PatternData.KnittingElements.ModuleTypes"/> of the <see cref="RepositoryModule"/>.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region ModuleType
        public KnittingElements.ModuleTypes ModuleType
        {
            // This getter and the ones below load metadata on first use when it has not been
            // loaded yet. While loading keeps failing, every read retries the blocking fetch.
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return moduleType;
            }
        }
        #endregion ModuleType
        #endregion RepositoryModule.ModuleType

        #region RepositoryModule.ModuleSubType
        /// <summary>
        /// Gets the <see cref="Phx.Components.Data.PatternData.KnittingElements.ModuleSubTypes"/> of the <see cref="RepositoryModule"/>.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region ModuleSubType
        public KnittingElements.ModuleSubTypes ModuleSubType
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return moduleSubType;
            }
        }
        #endregion ModuleSubType
        #endregion RepositoryModule.ModuleSubType

        public IEnumerable<KeyValuePair<KnittingElements.ModuleRegionKind, DataColor>> Regions
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                // Null when no region information was received or extracted.
                return regionInfoCache?.Regions;
            }
        }

        [CanBeNull]
        public IRowRangeGrouperCache RowRangeGrouperCache
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                // May be null, as marked, when no grouping was received or extracted.
                return rowRangeGrouperCache;
            }
        }

        public int? Width
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return width;
            }
        }

        public int? VisualRowHeight
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return visualRowHeight;
            }
        }

        public int? TechnicRowHeight
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return technicRowHeight;
            }
        }

        public FabricType? FabricType
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return fabricType;
            }
        }


        #region RepositoryModule.Description
        /// <summary>
        /// Gets the description of the <see cref="RepositoryModule"/>.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region Description
        public string Description
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return description;
            }
        }
        #endregion Description
        #endregion RepositoryModule.Description

        #region RepositoryModule.Thumbnail
        /// <summary>
        /// Get the <see cref="ImageSource"/> of the thumbnail.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
        #region Thumbnail
        public ImageSource Thumbnail
        {
            // Decodes the first PNG frame once and caches it until the next reload; with no bytes
            // it returns null. The decoder reads from a MemoryStream over the stored array.
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                if (this.thumbnailStream != null)
                {
                    if (thumbnail == null)
                    {
                        var pngBitmapDecoder = new System.Windows.Media.Imaging.PngBitmapDecoder(new MemoryStream(this.thumbnailStream), System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
                        this.thumbnail = pngBitmapDecoder.Frames[0];
                    }
                }
                return thumbnail;
            }
        }
        #endregion Thumbnail

        public byte[] ThumbnailStream
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                    // Returns the stored array itself, so changes made by a caller affect this
                    // instance.
                    return this.thumbnailStream;
            }
        }
        #endregion RepositoryModule.Thumbnail

        #region RepositoryModule.FabricThumbnail
        /// <summary>
        /// Get the <see cref="ImageSource"/> of the fabric thumbnail.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
        #region FabricThumbnail
        public ImageSource FabricThumbnail
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                if (this.fabricThumbnailStream != null)
                {
                    // An empty array gives no image instead of a decoder call.
                    if (this.fabricThumbnailStream.Length > 0 && fabricThumbnail == null)
                    {
                        var pngBitmapDecoder = new System.Windows.Media.Imaging.PngBitmapDecoder(new MemoryStream(this.fabricThumbnailStream), System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
                        this.fabricThumbnail = pngBitmapDecoder.Frames[0];
                    }
                }
                return fabricThumbnail;
            }
        }
        #endregion FabricThumbnail

        public byte[] FabricThumbnailStream
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return this.fabricThumbnailStream;
            }
        }
        #endregion RepositoryModule.FabricThumbnail

        #region RepositoryModule.DateLastModify
        /// <summary>
        /// Gets the date of the last modify.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region DateLastModify
        public DateTime? DateLastModify
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return dateLastModify;
            }
        }
        #endregion DateLastModify
        #endregion RepositoryModule.DateLastModify

        #region RepositoryModule.DateCreated
        /// <summary>
        /// Gets the date the element was created.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region DateCreated
        public DateTime? DateCreated
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return dateCreated;
            }
        }
        #endregion DateCreated
        #endregion RepositoryModule.DateCreated

        #region RepositoryModule.Author
        /// <summary>
        /// Gets the author of the <see cref="RepositoryModule"/>.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region Author
        public string Author
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return author;
            }
        }
        #endregion Author
        #endregion RepositoryModule.Author

        #region RepositoryModule.Processor
        /// <summary>
        /// Gets the processor of the last modification of the <see cref="RepositoryModule"/>.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region Processor
        public string Processor
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return processor;
            }
        }
        #endregion Processor
        #endregion RepositoryModule.Processor

        #region RepositoryModule.AppVersion
        /// <summary>
        /// Gets the application version the element was created.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region AppVersion
        public string AppVersion
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return appVersion;
            }
        }
        #endregion AppVersion
        #endregion RepositoryModule.AppVersion

        #region RepositoryModule.FileSchema
        /// <summary>
        /// Gets the File-Schema the element is created with.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region FileSchema
        public string FileSchema
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return fileSchema;
            }
        }
        #endregion FileSchema
        #endregion RepositoryModule.FileSchema

        #region RepositoryModule.ValidOfVersion
        /// <summary>
        /// Gets the saving state of the file (v1, v2, v3 storage)
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region ValidOfVersion
        public int ValidOfVersion
        {
            // 1 or -1 when the stored value was a boolean, otherwise the stored integer, and 0
            // when nothing parsed.
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();
                return validOfVersion;
            }
        }
        #endregion ValidOfVersion
        #endregion RepositoryModule.ValidOfVersion

        #region RepositoryModule.Variant
        /// <summary>
        /// Gets the <see cref="Variant"/> of the <see cref="RepositoryModule"/>.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region Variant
        public long Variant
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                return variant;
            }
        }
        #endregion Variant
        #endregion RepositoryModule.Variant


        public DataColor Color
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                return color;
            }
        }


        #region RepositoryModule.RepetitionType
        /// <summary>
        /// Gets whether the <see cref="RepositoryModule"/> is a repetition element.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region RepetitionType
        public bool IsRepetitionElement
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                return isRepetitionElement;
            }
        }
        #endregion RepetitionType
        #endregion RepositoryModule.RepetitionType

        #region RepositoryModule.MultiGauge
        /// <summary>
        /// Gets whether the <see cref="RepositoryModule"/> is a multi gauge element.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region MultiGauge
        public bool IsMultiGauge
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                return isMultiGauge;
            }
        }
        #endregion MultiGauge
        #endregion RepositoryModule.MultiGauge

        #region RepositoryModule.IsWarp
        /// <summary>
        /// Gets whether the <see cref="RepositoryModule"/> is a warp element.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        #region IsWarp
        public bool IsWarp
        {
            get
            {
                if (!isInitializedMetaData)
                    LoadMetaData();

                return isWarp;
            }
        }
        #endregion IsWarp
        #endregion RepositoryModule.IsWarp

        public override string Name
        {
            get
            {
                // Reading Name can therefore trigger a repository fetch; ImportMetaData reads it
                // through this getter.
                if (!isInitializedMetaData)
                    LoadMetaData();
                return this.name;
            }
        }

        /// <summary>
        /// Derives this instance's metadata fields from a module that is about to be stored, and
        /// prepares the module itself. It runs the element check, records regions, sizes, flags and
        /// history, creates a thumbnail when the module has none, drops colour table entries the
        /// module does not use, and clears the module's modified state.
        /// </summary>
        private void ExtractMetaData(IModuleData moduleData)
        {

            /* OPZ-3407, 3454 : check for false values that apears as black row in documenteditor.
             *                  - false value creates additional height for empty rows.
             *                  
            */

            var checkKE = DependencyInjectionFactory.GetInstance<IKECheck>();
            // The check runs on the module before any value is read, so sizes and rows are taken
            // from the checked module.
            checkKE.Module = moduleData;
            {
                checkKE.Check(true);
            }


            // The latest schema version is recorded as fileSchema, matching the schema used for
            // share file writes.
            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();

            KnittingElementRegionInfoCache newRegionInfoCache = new KnittingElementRegionInfoCache();

            // Regions keep the order of StateData.Regions, and the new cache replaces the old one
            // entirely.
            foreach (IModuleRegionData region in moduleData.StateData.Regions)
            {
                newRegionInfoCache.Add(region.RegionKind, region.Color);
            }
            regionInfoCache = newRegionInfoCache;

            if (moduleData.StateData.Rows.Any(row => false /* !row.IsDefault(ControlDataKind.All): other version, no such kind here */))
            {
                IModuleRegionHost regionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                regionHost.Module = moduleData;

                var rowRangeGrouperCache = DependencyInjectionFactory.GetInstance<IRowRangeGrouperCache>();

                foreach (KnittingElements.ModuleRegionKind kind in moduleData.StateData.Regions.Select(region => region.RegionKind))
                {
                    var rowRangeGrouper = DependencyInjectionFactory.GetInstance<IRowRangeGrouper>();
                    rowRangeGrouper.CreateRowRangeGroups(regionHost.GetRegionizedModule(kind));
                    rowRangeGrouperCache.Add(kind, rowRangeGrouper);
                }

                this.rowRangeGrouperCache = rowRangeGrouperCache;
            }

            // Firmware elements are stored with an empty name.
            name = moduleData.MetaData.IsFirmware ? string.Empty : moduleData.MetaData.Name;
            moduleType = moduleData.ModuleType;
            moduleSubType = moduleData.ModuleSubType;

            fabricType = moduleData.MetaData.FabricType;

            // A visual row height is kept only for JacquardElement modules. Other types get null,
            // which WriteMetaData omits.
            visualRowHeight = moduleData.ModuleType == KnittingElements.ModuleTypes.JacquardElement
               ? moduleData.StateData.GetNrOfVisualRows()
               : default(int?);

            // The technical row count and the needle count become the height and the width.
            technicRowHeight = moduleData.StateData.NrOfTechnicalRows;
            width = moduleData.StateData.NrOfNeedles;

            description = moduleData.MetaData.Description;
            validOfVersion = moduleData.MetaData.ValidOfVersion;
            variant = moduleData.MetaData.Variant;
            color = moduleData.MetaData.Color;

            isMultiGauge = false /* moduleData.ModuleSubType == KnittingElements.ModuleSubTypes.SepararateDoubleJacquard: other version, no such member here */ ||
                                          false /* moduleData.ModuleSubType == KnittingElements.ModuleSubTypes.JacquardNetEndNetTransfer: other version, no such member here */ ||
                                          false /* moduleData.ModuleSubType == KnittingElements.ModuleSubTypes.JacquardDoubleGauge: other version, no such member here */ ||
                                          false /* moduleData.ModuleSubType == KnittingElements.ModuleSubTypes.OrnamentalStitchJacquard: other version, no such member here */;

            isRepetitionElement = moduleData.MetaData.IsRepetition;
            isWarp = false;

            fileSchema = storageSchema.SchemaVersion;

            fabricThumbnailStream = moduleData.MetaData.Thumbnail.ThumbnailDataFabric;

            // The first history entry gives the creation date and author; the last gives the last
            // change date, processor and application version. With a single entry both come from
            // it, and an empty history keeps the previous values.
            if (moduleData.MetaData.ModificationHistory.Length > 0)
            {
                IModificationHistoryItem history = moduleData.MetaData.ModificationHistory.First();
                if (history != null)
                {
                    dateCreated = history.Timestamp;
                    author = history.Processor;
                }

                history = moduleData.MetaData.ModificationHistory.Last();
                if (history != null)
                {
                    dateLastModify = history.Timestamp;
                    processor = history.Processor;
                    appVersion = history.Version;
                }
            }

            // Thumbnail rendering creates WPF bitmaps, so it runs on the UI dispatcher thread, or
            // directly when there is no dispatcher or the caller is already on it. Invoke is
            // synchronous, so the fields are set by the time ExtractMetaData continues.
            if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
            {
                _loadContinue();
            }
            else
            {
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(_loadContinue));
            }

            void _loadContinue()
            {
                // A thumbnail that already exists in the module is used as is.
                thumbnailStream = moduleData.MetaData.Thumbnail.ThumbnailData;

                if (thumbnailStream == null)
                {
                    // Loads the template for the project's colour table before rendering, then
                    // draws the first region at 64 by 64. A module without regions makes First
                    // throw.
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(moduleData.PatternProject.TableColor);
                    IModuleRegionHost regionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                    regionHost.Module = moduleData;
                    System.Windows.Media.Imaging.BitmapSource bitmap = regionHost.GetRegionizedModule(moduleData.StateData.Regions.First().RegionKind).StateData.CreateThumbnail(new Dimension<int>(64, 64));
                    if (bitmap != null)
                    {
                        var pngBitmapEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                        // Encoded as interlaced PNG, the format the Thumbnail getter decodes.
                        pngBitmapEncoder.Interlace = System.Windows.Media.Imaging.PngInterlaceOption.On;
                        pngBitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));

                        using (MemoryStream stream = new MemoryStream())
                        {
                            pngBitmapEncoder.Save(stream);
                            thumbnailStream = stream.GetBuffer();
                        }
                    }
                }

                IUsedInformation usedInformation = moduleData.UsedInformation;
                // The keys are copied to an array first so entries can be removed while iterating.
                // Every colour the module does not use is dropped before serialization, which
                // keeps the stored content smaller.
                foreach (Key16 key in moduleData.PatternProject.TableColor.Keys.ToArray())
                {
                    if (!usedInformation.IsTableKeyUsed(PatternData.Tables.TableKind.Color, key))
                    {
                        moduleData.PatternProject.TableColor.Remove(key);
                    }
                }
            }

            // Resets the project's modified state after the pruning above, so the stored module
            // does not appear as changed.
            moduleData.PatternProject.ResetModify();
        }

        /// <summary>
        /// Copies the repository metadata into a freshly deserialized module so that it shows the
        /// repository's name, description and thumbnails. Data change events are disabled
        /// meanwhile, and the previous setting is restored afterwards.
        /// </summary>
        private void ImportMetaData(IModuleData moduleData)
        {
            if (moduleData != null)
            {
                bool oldDataChangeState = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;

                // Metadata must be loaded so that Name and Description below return stored values;
                // their getters would trigger the same load.
                if (!isInitializedMetaData)
                    LoadMetaData();

                moduleData.MetaData.Name = this.Name;
                moduleData.MetaData.Description = this.Description;
                moduleData.MetaData.Thumbnail.ThumbnailData = this.thumbnailStream;
                moduleData.MetaData.Thumbnail.ThumbnailDataFabric = this.fabricThumbnailStream;
                // Marks the module as coming from the database and resets its modified state, so
                // the values copied here do not show up as user edits.
                moduleData.MetaData.IsFromDb = true;

                moduleData.PatternProject.ResetModify();
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = oldDataChangeState;
            }
        }
    }
}
