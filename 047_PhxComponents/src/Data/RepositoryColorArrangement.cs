/*
 * Represents one color arrangement stored in a repository and mirrors its metadata in local
 * fields. All database work goes through telegrams sent with Provider.ExecuteSingle for a
 * repository kind, and most methods block on the returned task. Reads are lazy: each metadata
 * getter calls LoadMetaData while isInitializedMetaData is false, and InitInternal parses the
 * reply into the fields. Writes go the other way: SetColorArrangementInRepository clones the data,
 * ExtractMetaData fills the fields from the clone, and WriteMetaData copies them into the outgoing
 * telegram. Share items also keep a file under ShareRootDirectory plus shareFilePath. Operations
 * on them check the offline and synchronise state before touching that file, and call
 * UpdateSynchonizeShareRepository after the database accepts the change.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Phx.Components.Data
{
    /// <summary>
    /// A color arrangement from repository.
    /// </summary>
    [DebuggerDisplay("RepositoryColorArrangement: {Name}, {ItemId}")]
    internal class RepositoryColorArrangement : RepositoryItemBase, IRepositoryColorArrangement
    {
        #region Public Methods

        /// <summary>
        /// Set name of item.
        /// The Write permission is needed.
        /// If item is a firmware element, or item is readonly the operation doesn't work.
        /// </summary>
        /// <param name="value">The name.</param>
        /// <returns>An boolean value indicating the result of operation.</returns>
        public override RepositoryProviderResult SetName(string value)
        {
            // Captured once at the start and used twice: to decide whether the share file must be
            // loaded and renamed, and whether the share repository is synchronised after the
            // database accepts the new name.
            bool isShare = this.WritableRepositoryKind == RepositoryKind.Share;

            // check for firmware element and readonly.
            if (this.IsFirmware || this.IsReadOnly)
            {
                // Firmware and read-only items are rejected before the name is validated, so they
                // get AccessDenied even for an empty name.
                return RepositoryProviderResult.AccessDenied;
            }

            // check valid name
            if (string.IsNullOrEmpty(value))
            {
                // Only null and "" are rejected here; a name made only of spaces passes this check
                // and goes on to the duplicate test.
                return RepositoryProviderResult.InvalidName;
            }

            // check duplicate name.
            if (this.Directory.Items.Any(item => item.ItemId != this.itemId && item.Name == value))
            {
                // has same name in directroy.
                return RepositoryProviderResult.DuplicateName;
            }

            //New Name?
            // with objects
            if (this.name != value)
            {
                // Stays null unless the share branch below loads the share file. In that case the
                // null test after the database update reads the content back from the database
                // instead, so the stored content also carries the new name.
                IColorArrangementData ca = null;

                // the share filepath for this object, for currentlocal.
                // only for share.
                if (isShare && !this.Provider.IsSynchonizeInProgress)
                {
                    // check for offline and rename is forbidden
                    if (this.Provider.IsShareOffline)
                    {
                        // Offline is reported before any file or database change, so nothing has
                        // been renamed when this result comes back.
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // check for synchonise is needed
                    this.Provider.DoCheckShareSynchonizeRequired(out ulong lastShareVersion);
                    // DoCheckShareSynchonizeRequired refreshes IsShareSynchonizeRequired; the
                    // version it returns is not used here. A share that still needs synchronising
                    // blocks the rename with the same result as being offline.
                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // the share filepath for this object, for currentlocal.
                    string shareFilePathLocal = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    // Root and relative path are joined by plain string concatenation, with no
                    // separator inserted, so the stored shareFilePath is used exactly as
                    // InitInternal or SetShareFilePath left it.
                    if (!File.Exists(shareFilePathLocal))
                    {
                        // A share file that is missing locally is reported as out of sync rather
                        // than as an error.
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // rename in file
                    ca = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                    // Loads into a fresh instance from the dependency container, so the file's
                    // content, not the database copy, becomes the object that is renamed and
                    // written back.
                    if (!ca.LoadFile(shareFilePathLocal))
                    {
                        // A load failure ends the rename before the database is touched.
                        return RepositoryProviderResult.Error;
                    }

                    // Only the in-memory object is renamed here; it reaches the share file later
                    // through SetColorArrangementData, and only if the database accepts the new
                    // name.
                    ca.MetaData.Name = value;
                }

                // with databse
                Telegram sendTelegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = this.itemId.ToString(),
                    [RepositoryItemProperties.Name] = value
                };

                // write tom db
                Task<Telegram> dbTask = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
                // Blocks the calling thread until the provider answers; SetName has no
                // asynchronous form.
                dbTask.Wait();
                Telegram resultTelegram = dbTask.Result;

                // Response is nullable, and a reply without a value counts as failure just like a
                // non-Ok value.
                if ((resultTelegram.Response.HasValue) && (resultTelegram.Response.Value == TelegramResponse.Ok))
                {
                    // with objects - store new name
                    this.name = value;

                    // send broadcast
                    SendBroadcast(sendTelegram, this.RepositoryItemType);

                    // with share repository - update share
                    if (isShare)
                    {
                        // Synchronises the share once right after the metadata change, before the
                        // content is rewritten below.
                        this.Provider.UpdateSynchonizeShareRepository();
                    }

                    // if for project elements - set colorData to new name
                    if (ca == null)
                    {
                        // GetColorArrangementData reads the content and the metadata again. Its
                        // InitInternal call re-reads the name from the database, which by now
                        // holds the new value, and ImportMetaData copies that name into ca.
                        this.GetColorArrangementData(out ca);
                    }

                    // Set CA with renamed MetaData
                    if (ca != null)
                    {
                        // SetColorArrangementData rewrites the share file when this is a share
                        // item and no synchronisation is running, writes the content and metadata
                        // to the database, and flags the element as changed for other processes.
                        this.SetColorArrangementData(ca);
                    }

                    // with share repository - update share
                    if (isShare)
                    {
                        // Runs a second share synchronisation after the content write, so the
                        // share repository also reflects the rewritten file.
                        this.Provider.UpdateSynchonizeShareRepository();
                    }

                    // Ok is returned even when SetColorArrangementData failed or ca stayed null,
                    // because its result is not checked.
                    return RepositoryProviderResult.Ok;
                }
                else
                {
                    // The database refused the name or gave no response; the local name is
                    // unchanged, but for a share item ca was already renamed in memory only.
                    return RepositoryProviderResult.Error;
                }
            }

            // Same name as before: Ok without any database call or broadcast.
            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Gets the name of item.
        /// If necessary (e.g. metadata not init) the data loaded from database.
        /// </summary>
        public override string Name
        {
            get
            {
                // If LoadMetaData fails, the flag stays false, so every later read of Name repeats
                // the blocking database request.
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.name;
            }
        }

        /// <summary>
        /// Move item to another folder.
        /// If newTargetDirectory is a lokal directory and the current directory is repository, 
        /// than move item from repository to  customer, lokal direcotry and delete source item in Repository. A Ppc-File will created if necessary.
        /// If newTargetDirectory is a repository directory and the current directory is repository local (customer) than move item from lokal directory to repository and delete the helper ppc-file,.
        /// If item is a firmware elemet than this method not use.
        /// </summary>
        /// <param name="newParentId">Id of the directory to move to.</param>
        /// <returns>An RepositoryProviderResult indicating the result of operation.</returns>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // newDirectory exist?
            if (!(this.Provider.GetItem(newParentId) is RepositoryDirectory newTargetDirectory))
            {
                // The target must resolve to a RepositoryDirectory; an unknown id or an item of
                // another type gives DirectoryNotFound.
                return RepositoryProviderResult.DirectoryNotFound;
            }

            // get current directory
            RepositoryDirectory? currentDirectory = this.GetParent();
            // A missing parent also yields DirectoryNotFound, because the source kind decides
            // which move path below is taken.
            if (currentDirectory == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            //directories in Local and share
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind == RepositoryKind.Share)
            {
                // Share to share moves the file inside the share and only re-indexes the item in
                // the database.
                return MoveFromShareToShare();
            }

            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind != RepositoryKind.Share)
            {
                // Any non-share source, for example Customer, moving into a share: the content is
                // copied into a new share file and re-added there.
                return MoveFromCustomToShare();
            }

            //directories in share and local
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Customer || newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix)
            {
                // Share source into Customer or Dalranix: the share file is deleted and the
                // content is re-added to the local repository.
                if (currentDirectory.RepositoryKind == RepositoryKind.Share)
                {
                    return MoveFromShareToCustom();
                }
            }

            // All remaining combinations, such as Customer to Customer, are index-only moves:
            // unmount from the old directory, mount in the new one, then send ChangeIndex.
            if (Provider.GetItem(newParentId) is RepositoryDirectory directory)
            {
                // Move our selves from our parent
                bool sucessfull = ((RepositoryDirectory)this.Directory).UnmountItem(this);
                // The item is mounted in the new directory only if it was unmounted from the old
                // one first.
                if (sucessfull)
                {
                    // Mount ourself to our new parent
                    sucessfull = directory.MountItem(this);
                }

                //set new parentId in local objects
                this.ParentId = newParentId;

                // The ChangeIndex telegram is sent only when both the unmount and the mount
                // succeeded.
                if (sucessfull)
                {
                    // execute the telegram.
                    Telegram sendTelegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = this.itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = this.parentId.ToString(),
                    };

                    Task<Telegram> task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
                    // A nullable Response compared with Ok is false when no value came back, and
                    // that case falls through to Error.
                    task.Wait();

                    // get result                    
                    if (task.Result.Response == TelegramResponse.Ok)
                    {
                        // and than send broadcast telegramm to other elements
                        SendBroadcast(sendTelegram, this.RepositoryItemType);
                        // The broadcast reuses the ChangeIndex telegram, so other listeners
                        // receive the same item id and parent id that were written.
                        return RepositoryProviderResult.Ok;
                    }
                }
            }

            // Reached when the target lookup, the unmount, the mount or the database update fails.
            return RepositoryProviderResult.Error;

            // moving share to share
            RepositoryProviderResult MoveFromShareToShare()
            {
                // check for firmware element and readonly.
                if (this.IsFirmware || this.IsReadOnly)
                {
                    // The local move functions repeat the firmware and read-only check, because
                    // Move itself does not perform it.
                    return RepositoryProviderResult.AccessDenied;
                }

                // parent id should be unique.
                if (newParentId == this.ParentId)
                {
                    // Moving into the current parent is a no-op that reports Ok.
                    return RepositoryProviderResult.Ok;
                }

                // check for offline and rename is forbidden
                string shareNewPathWithFileName = string.Empty;
                // The file is moved only outside a synchronisation. During one, only the directory
                // tree and the database index change, and shareNewPathWithFileName stays empty.
                if (!this.Provider.IsSynchonizeInProgress)
                {
                    if (this.Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // check for synchonise is needed
                    this.Provider.DoCheckShareSynchonizeRequired(out ulong shareLastVersion);
                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // new parent id exist?
                    RepositoryDirectory shareParentDirectory = this.Provider.GetItem(newParentId) as RepositoryDirectory;
                    // The target is resolved again as a RepositoryDirectory, here to build its
                    // share path.
                    if (shareParentDirectory == null)
                    {
                        return RepositoryProviderResult.DirectoryNotFound;
                    }

                    // check for file rights
                    string shareCurrentFilePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    // New path = the target directory's share path + the file name part of the
                    // current relative share path; GetSharePath receives the directory itself as
                    // its argument.
                    shareNewPathWithFileName = shareParentDirectory.GetSharePath(shareParentDirectory) + Path.GetFileName(this.shareFilePath);
                    // File.Move exceptions are mapped to results: UnauthorizedAccessException
                    // gives AccessDenied, ArgumentException and PathTooLongException give
                    // InvalidName, and any other exception gives Error. In each case the database
                    // is left untouched.
                    try
                    {
                        // first create new element in share and than remove source.
                        File.Move(shareCurrentFilePath, shareNewPathWithFileName);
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

                // remove me from old directory
                bool successful = ((RepositoryDirectory)this.Directory).UnmountItem(this);

                // add me to new directory
                if (successful)
                {
                    // Mounts into newTargetDirectory, which was captured from the enclosing Move.
                    successful = newTargetDirectory.MountItem(this);
                }

                //set new parentId in local objects
                this.ParentId = newParentId;

                // The database index is updated only after the local directory tree has changed.
                if (successful)
                {
                    // execute the telegram.
                    Telegram sendTelegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = this.itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = this.parentId.ToString(),
                    };

                    // Uses this item's current RepositoryKind, which is still Share in this path.
                    Task<Telegram> task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
                    task.Wait();

                    // get result                    
                    if (task.Result.Response == TelegramResponse.Ok)
                    {
                        // and than send broadcast telegramm to other elements
                        SendBroadcast(sendTelegram, this.RepositoryItemType);

                        // set new path as attributes of this repositoryItem.
                        this.SetShareFilePath(shareNewPathWithFileName);

                        // and write the objects for this user if somebody else is connected
                        this.Provider.UpdateSynchonizeShareRepository();

                        // Before this, the new path is stored on the item; it is the empty string
                        // when the file step was skipped during a synchronisation.
                        return RepositoryProviderResult.Ok;
                    }
                }

                // Reached when the unmount, the mount or the ChangeIndex request fails; by then
                // the file has already been moved in the share.
                return RepositoryProviderResult.Error;
            }

            // moving custom to share
            RepositoryProviderResult MoveFromCustomToShare()
            {
                // check for firmware element and readonly.
                if (this.IsFirmware || this.IsReadOnly)
                {
                    // Same firmware and read-only gate as the other move paths.
                    return RepositoryProviderResult.AccessDenied;
                }


                // parent id should be unique.
                if (newParentId == this.ParentId)
                {
                    // No-op for an unchanged parent.
                    return RepositoryProviderResult.Ok;
                }

                // clone the color arrangement
                IColorArrangementData ca = this.ColorArrangementData?.PhxClone();
                // ColorArrangementData issues two blocking reads, and PhxClone works on a copy.
                // The result is null when the content is missing or cannot be deserialised, which
                // gives NoColorArrangement.
                if (ca == null)
                {
                    return RepositoryProviderResult.NoColorArrangement;
                }

                // Stays empty when a synchronisation is running, because the share file is then
                // not written.
                string shareNewPathWithFileName = string.Empty;
                // The share file is written only outside a synchronisation; the database steps
                // below run in either case.
                if (!this.Provider.IsSynchonizeInProgress)
                {
                    if (this.Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // check for synchonise is needed
                    this.Provider.DoCheckShareSynchonizeRequired(out ulong shareLastVersion);
                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // new parent id exist?
                    string shareParentDirectory = newTargetDirectory.GetSharePath(newTargetDirectory);

                    // get name for new path.
                    string fileName = Path.GetFileName(ca.MetaData.FilePath);
                    // Content without a stored file path gets a new GUID string as its base file
                    // name.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = Guid.NewGuid().ToString();
                    }

                    // is in extensions scaf or shca? than rename extension
                    if (fileName.EndsWith(".scaf", StringComparison.OrdinalIgnoreCase))
                    {
                        // Replace is case-sensitive while EndsWith ignores case. "a.scaf" becomes
                        // "a.shca", but "a.SCAF" passes this test unchanged and then gets ".shca"
                        // appended below, giving "a.SCAF.shca".
                        fileName = fileName.Replace(".scaf", ".shca");
                    }

                    // Ensures the extension: "pattern" becomes "pattern.shca", and "pattern.shca"
                    // or "pattern.SHCA" stay as they are.
                    if (!fileName.EndsWith(".shca", StringComparison.OrdinalIgnoreCase))
                    {
                        fileName += ".shca";
                    }

                    // get complete new share path.
                    shareNewPathWithFileName = shareParentDirectory + Path.GetFileName(this.shareFilePath) + fileName;
                    // The latest storage schema is loaded and passed to SaveFile, so the share
                    // file is written in that schema.
                    var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    schema.LoadLatestSchema();

                    // write file in share
                    try
                    {
                        // write exist file
                        ca.MetaData.FilePath = shareNewPathWithFileName;
                        // The clone's FilePath is set before saving, so the written file records
                        // its own share location.
                        if (!ca.SaveFile(shareNewPathWithFileName, schema, false))
                        {

                            // SaveFile reported failure; the local database entry has not been
                            // removed yet.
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

                // delete element in local repository                  
                Task<Telegram> dbTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                });

                // The element and then its index are removed from the old repository. The cache
                // entry is dropped only when both succeed, and the move continues whatever these
                // two results are.
                dbTask.Wait();
                if (dbTask.Result.Response == TelegramResponse.Ok)
                {
                    // delete index in local repository
                    dbTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                    });

                    dbTask.Wait();
                    if (dbTask.Result.Response == TelegramResponse.Ok)
                    {
                        // Drops the item from the old directory's cache so it is no longer listed
                        // there.
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                }

                // write it to share.
                RepositoryColorArrangement cs = new RepositoryColorArrangement(this.ItemId, this.Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = this.sortDescription
                };

                // write ppc file in share
                RepositoryProviderResult result = cs.SetColorArrangementInRepository(ca, true);
                // A new object with the same ItemId but the target kind writes the cloned content
                // with AddElement. Any non-Ok result, such as AccessDenied, is returned unchanged.
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }

                // set values as telegram.
                Telegram cas = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryColorArrangementProperties.ItemId] = cs.ItemId.ToString(),
                    [RepositoryColorArrangementProperties.RepositoryType] = cs.RepositoryItemType.ToString(),
                    [RepositoryColorArrangementProperties.ParentId] = cs.ParentId.ToString(),
                    [RepositoryColorArrangementProperties.IsReadOnly] = cs.IsReadOnly.ToString(),
                    [RepositoryColorArrangementProperties.IsHiddenCps] = cs.IsHiddenCps.ToString(),
                    [RepositoryColorArrangementProperties.IsHiddenCpsDesign] = cs.IsHiddenCpsDesign.ToString(),
                    [RepositoryColorArrangementProperties.IsHiddenCpsLite] = cs.IsHiddenCpsLite.ToString(),
                    [RepositoryColorArrangementProperties.SortDescription] = cs.SortDescription.ToString()
                };

                //write index item.
                Task<Telegram> indexTask = this.Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, cas);
                // AddIndex registers the new object under the target directory with its index
                // flags and sort order.
                indexTask.Wait();
                Telegram resultIndexTelegram = indexTask.Result;

                // Only a present Ok response completes the move; otherwise Error, even though the
                // content was already added.
                if ((resultIndexTelegram.Response.HasValue) && (resultIndexTelegram.Response.Value == TelegramResponse.Ok))
                {
                    // mount it in repository
                    newTargetDirectory.MountItem(cs);
                    // This instance takes over the new object's parent, kind and directory, so
                    // existing references to it now describe the share copy.
                    this.ParentId = cs.ParentId;
                    this.RepositoryKind = cs.RepositoryKind;
                    this.Directory = cs.Directory;
                    // The broadcast carries the AddIndex telegram and names the type explicitly as
                    // ColorArrangement.
                    SendBroadcast(cas, RepositoryItemType.ColorArrangement);

                    // inform share shortcut
                    cs.SetShareFilePath(shareNewPathWithFileName);

                    // inform my own
                    this.SetShareFilePath(shareNewPathWithFileName);

                    // and write the objects for this user if somebody else is connected
                    this.Provider.UpdateSynchonizeShareRepository();

                    // set element changed so other pd load this ca and knows there is a change.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ca.Id);
                    // The changed flag is set from the cloned data's Id, so other processes reload
                    // this element.
                    return RepositoryProviderResult.Ok;
                }

                // The index was not added; the content may already exist in the target repository.
                return RepositoryProviderResult.Error;
            }

            // moving share to custom           
            RepositoryProviderResult MoveFromShareToCustom()
            {
                // check for firmware element and readonly.
                if (this.IsFirmware || this.IsReadOnly)
                {
                    // Same firmware and read-only gate as the other move paths.
                    return RepositoryProviderResult.AccessDenied;
                }

                // parent id should be unique.
                if (newParentId == this.ParentId)
                {
                    // No-op for an unchanged parent.
                    return RepositoryProviderResult.Ok;
                }

                // clone the color arrangement
                IColorArrangementData ca = this.ColorArrangementData?.PhxClone();
                // The content is cloned before the share file is deleted; without content the move
                // is refused and nothing is deleted.
                if (ca == null)
                {
                    return RepositoryProviderResult.NoColorArrangement;
                }

                // The path is taken from the share path of this item, not from the loaded content's
                // metadata.
                string shareCurrentPath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                // The share file is deleted only outside a synchronisation.
                if (!this.Provider.IsSynchonizeInProgress)
                {
                    if (this.Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // check for synchonise is needed
                    this.Provider.DoCheckShareSynchonizeRequired(out ulong shareLastVersion);
                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // delete source element
                    try
                    {
                        // delete file in share
                        File.Delete(shareCurrentPath);
                        // The clone's FilePath is cleared so the local copy holds no reference to
                        // the deleted share file.
                        ca.MetaData.FilePath = string.Empty;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Deletion errors use the same mapping as the file steps in the other move
                        // paths, and no database change has been made yet.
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

                // delete element in share repository                  
                Task<Telegram> dbTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                });

                // RemoveElement and RemoveIndex go to this item's current kind, which is Share
                // here.
                dbTask.Wait();
                if (dbTask.Result.Response == TelegramResponse.Ok)
                {
                    // delete index in share repository
                    dbTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                    });

                    // The cache entry needs both removals to succeed, while the share
                    // synchronisation below runs once RemoveElement alone succeeded.
                    dbTask.Wait();
                    if (dbTask.Result.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }

                    // remove locally in share
                    this.Provider.UpdateSynchonizeShareRepository();
                }

                // write it to custom.
                RepositoryColorArrangement cs = new RepositoryColorArrangement(this.ItemId, this.Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = this.sortDescription
                };

                // write ppc file in custom
                RepositoryProviderResult result = cs.SetColorArrangementInRepository(ca, true);
                // The new object is always created with RepositoryKind.Customer, and AddElement
                // writes the clone there; a failure result is passed straight back.
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }

                // set values as telegram.
                Telegram cas = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryColorArrangementProperties.ItemId] = cs.ItemId.ToString(),
                    [RepositoryColorArrangementProperties.RepositoryType] = cs.RepositoryItemType.ToString(),
                    [RepositoryColorArrangementProperties.ParentId] = cs.ParentId.ToString(),
                    [RepositoryColorArrangementProperties.IsReadOnly] = cs.IsReadOnly.ToString(),
                    [RepositoryColorArrangementProperties.IsHiddenCps] = cs.IsHiddenCps.ToString(),
                    [RepositoryColorArrangementProperties.IsHiddenCpsDesign] = cs.IsHiddenCpsDesign.ToString(),
                    [RepositoryColorArrangementProperties.IsHiddenCpsLite] = cs.IsHiddenCpsLite.ToString(),
                    [RepositoryColorArrangementProperties.SortDescription] = cs.SortDescription.ToString()
                };

                //write index item.
                Task<Telegram> indexTask = this.Provider.ExecuteSingle(RepositoryKind.Customer, cas);
                // AddIndex is sent to RepositoryKind.Customer explicitly, matching the kind of the
                // new object.
                indexTask.Wait();
                Telegram resultIndexTelegram = indexTask.Result;

                if ((resultIndexTelegram.Response.HasValue) && (resultIndexTelegram.Response.Value == TelegramResponse.Ok))
                {
                    // mount it in new directory
                    newTargetDirectory.MountItem(cs);
                    // As in the move into a share, this instance adopts the new object's parent,
                    // kind and directory.
                    this.ParentId = cs.ParentId;
                    this.RepositoryKind = cs.RepositoryKind;
                    this.Directory = cs.Directory;
                    SendBroadcast(cas, RepositoryItemType.ColorArrangement);

                    // set element changed so other pd load this ca and knows there is a change.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ca.Id);
                    // Other processes are told that the element changed, so they reload it from
                    // its new place.
                    return RepositoryProviderResult.Ok;
                }

                // The index write failed after the share file and the share entries were already
                // removed.
                return RepositoryProviderResult.Error;
            }
        }

        /// <summary>
        /// Gets the associated color aka pattern object.
        /// </summary>
        /// <returns>A RepositoryProviderResult indicating the result of operation.</returns>
        /// <remarks>
        /// Attention! If you have many requests from this object, use the synchon methode
        /// <see cref= "GetColorArrangementData(out IColorArrangementData ca)"/> insteard of async cause of high number of events.
        /// </remarks>
        public IColorArrangementData ColorArrangementData
        {
            get
            {
                IColorArrangementData colorArrangement;
                // Any non-Ok result, NoColorArrangement or Error alike, becomes null. Each read
                // performs two blocking database calls and returns a new instance.
                RepositoryProviderResult result = this.GetColorArrangementData(out colorArrangement);
                if (result == RepositoryProviderResult.Ok)
                {
                    return colorArrangement;
                }

                return null;
            }
        }

        /// <summary>
        /// Async counterpart of GetColorArrangementData: it awaits the two telegrams instead of
        /// blocking and returns null instead of a result code.
        /// </summary>
        public async Task<IColorArrangementData?> GetColorArrangementDataAsync()
        {
            // send read PPC module Telegram
            Telegram sendTelegram = new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = this.itemId.ToString()
            };

            // wait for responds
            Telegram resultTelegram = await this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
            // Assigned only in the Ok branch; every other path returns before it is read.
            string colorArrangementAsString;

            // check for error
            if ((resultTelegram.Response.HasValue) && (resultTelegram.Response.Value == TelegramResponse.Ok))
            {
                // Deserialize
                colorArrangementAsString = resultTelegram[CommandParameter.Content];

                //Gets MetaData
                sendTelegram = new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = this.itemId.ToString()
                };

                // wait for responds
                resultTelegram = await this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
            }
            else
            {
                // A failed content read ends here, before the metadata is requested.
                return null;
            }

            // The metadata reply must be present and Ok; otherwise null, even though the content
            // was read.
            if ((resultTelegram != null) && (resultTelegram.Response.HasValue) && (resultTelegram.Response.Value == TelegramResponse.Ok))
            {
                // Refreshes this item's fields from the metadata, so ImportMetaData below copies
                // current values into the new object.
                this.InitInternal(resultTelegram);

                IColorArrangementData ca = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                // Deserialise fills the instance from the dependency container with the content
                // string; a false result gives null.
                if (Deserialize(colorArrangementAsString, ca))
                {
                    this.ImportMetaData(ca);
                    // The project sort index is reset to 0 on every freshly loaded copy.
                    ca.MetaData.SortIndexForToolWindowsInProject = 0;
                    return ca;
                }
            }

            // Reached when the metadata reply failed or the content could not be deserialised.
            return null;
        }

        /// <summary>
        /// Sets the associated color Arrangement aka pattern object.
        /// The Write permission is needed.
        /// If item is readonly the operation doesn't work.
        /// </summary>
        /// <param name="ca">The CA object.</param>
        /// <returns>A RepositoryProviderResult indicating the result of operation.</returns>
        /// <remarks>
        /// Attention! If you have many requests from this object, use the synchon methode
        /// <see cref= "SetColorArrangementData(IColorArrangementData the value)"/> insteard of async cause of high number of events.
        /// </remarks>
        public RepositoryProviderResult SetColorArrangementData(IColorArrangementData ca)
        {
            // The lookup uses the data's own Id, not this item's ItemId, and data unknown to the
            // provider is refused.
            if (this.Provider.GetItem(ca.Id) == null)
            {
                return RepositoryProviderResult.NoColorArrangement;
            }

            // store values for share repository
            if ((this.WritableRepositoryKind == RepositoryKind.Share) && !this.Provider.IsSynchonizeInProgress)
            {
                // check for synchonise is needed
                this.Provider.DoCheckShareSynchonizeRequired(out ulong lastShareVersion);
                // Offline and sync-required states are tested together and both give
                // Offline_OutOfSync before any file is written.
                if (this.Provider.IsShareOffline || (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // the share filepath for this object
                string shareFilePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                // The existing share file is overwritten, never created, so a missing file stops
                // the write.
                if (!File.Exists(shareFilePath))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // The latest storage schema is loaded fresh for each write.
                IStorageSchema sche = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                sche.LoadLatestSchema();

                // SaveFile errors follow the usual mapping: UnauthorizedAccessException gives
                // AccessDenied, ArgumentException and PathTooLongException give InvalidName, and
                // anything else gives Error; the database is not touched.
                try
                {
                    // write exist file and write it as new ppc
                    if (!ca.SaveFile(shareFilePath, sche, false))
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

                // the write the Objects for this user if somebody else is connected
                this.Provider.UpdateSynchonizeShareRepository();
            }

            // addElement false updates an existing entry: SetElementContent first, then
            // SetElementMetaData.
            RepositoryProviderResult result = this.SetColorArrangementInRepository(ca, false);
            if (result == RepositoryProviderResult.Ok)
            {
                // Other processes are flagged only when the database write succeeded; a share file
                // written above stays written either way.
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ca.Id);
            }

            return result;
        }

        /// <summary>
        /// Remove item from repository.
        /// The Write permission is needed.
        /// If item is a firmware element, or item is readonly the operation doesn't work.
        /// </summary>
        /// <returns>An boolean value indicating the result of operation.</returns>
        public override RepositoryProviderResult Remove()
        {
            // check for firmware element and readonly.
            if (this.IsFirmware || this.IsReadOnly)
            {
                // Firmware and read-only items cannot be removed.
                return RepositoryProviderResult.AccessDenied;
            }

            // check for share repository deletion.
            if (this.WritableRepositoryKind == RepositoryKind.Share && !this.Provider.IsSynchonizeInProgress)
            {
                // check for synchonise is needed
                this.Provider.DoCheckShareSynchonizeRequired(out ulong lastShareVersion);
                // A share item is removed only when the share is online and synchronised, unless a
                // synchronisation is running.
                if (this.Provider.IsShareOffline || (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // the share filepath for this object
                string shareFilePathLocal = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

                // delete my item as file in repository.
                if (File.Exists(shareFilePathLocal))
                {
                    try
                    {
                        // A share file that is already missing is not an error; the database
                        // removal still follows.
                        File.Delete(shareFilePathLocal);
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

            // delete normal from repository.
            Task<Telegram> dbTask = this.Provider.ExecuteSingle(this.WritableRepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
            {
                [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
            });

            // Removal uses WritableRepositoryKind, while the move paths use RepositoryKind. The
            // element goes first, then its index, and the second request is sent only if the first
            // succeeded.
            dbTask.Wait();
            if (dbTask.Result.Response == TelegramResponse.Ok)
            {
                //remove index
                Telegram sendTelegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                };

                dbTask = this.Provider.ExecuteSingle(this.WritableRepositoryKind, sendTelegram);

                dbTask.Wait();
                // Only the RemoveIndex telegram is broadcast, and only when both removals
                // succeeded.
                if (dbTask.Result.Response == TelegramResponse.Ok)
                {
                    // and than send broadcast telegramm to other elements
                    SendBroadcast(sendTelegram, RepositoryItemType.ColorArrangement);

                    // and write the objects for this user if somebody else is connected
                    if (this.WritableRepositoryKind == RepositoryKind.Share)
                    {
                        // The share is synchronised only for share items, so other users drop the
                        // removed entry.
                        this.Provider.UpdateSynchonizeShareRepository();
                    }

                    // remove element from cache in directory.
                    this.GetParent()?.RemoveItemFromCache(ItemId);

                    // set repository changed so other pd load this pp and knows there is a change.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ItemId);

                    // The cache entry is dropped and other processes are flagged with this item's
                    // id before Ok is returned.
                    return RepositoryProviderResult.Ok;
                }
            }

            // Either removal request failed; for share items the file may already be gone.
            return RepositoryProviderResult.Error;
        }
        #endregion Public Methods

        #region Private Members
        /// <summary>
        /// Set only by a successful LoadMetaData or LoadMetaDataAsync. InitInternal alone does not
        /// set it, so an item built from an index telegram still loads on the first metadata read.
        /// </summary>
        private bool isInitializedMetaData;
        /// <summary>
        /// Filled from StateData.NrOfNeedles in ExtractMetaData; null means the value is left out
        /// of outgoing telegrams.
        /// </summary>
        private int? width;
        /// <summary>
        /// Filled from StateData.NrOfRows in ExtractMetaData; null means the value is left out of
        /// outgoing telegrams.
        /// </summary>
        private int? height;
        private string description;
        /// <summary>
        /// Sent over the telegrams as DateTime ticks in both directions.
        /// </summary>
        private DateTime? dateLastModify;
        private DateTime? dateCreated;
        private string author;
        private string processor;
        private string appVersion;
        private string fileSchema;
        /// <summary>
        /// Holds the IsValid value: a number as received, or 1 and -1 when the source held the
        /// legacy true and false.
        /// </summary>
        private int validOfVersion;
        private PatternData.FabricType? fabricType;
        private bool isWarp;
        /// <summary>
        /// PNG bytes as stored in the database; Thumbnail decodes them on demand.
        /// </summary>
        private byte[] thumbnailStream;
        /// <summary>
        /// Decoded image cached from thumbnailStream; cleared by LoadMetaData and
        /// ReloadRepositoryData so it is decoded again.
        /// </summary>
        private ImageSource thumbnail;
        /// <summary>
        /// Starts at -1, which the Variant documentation treats as undefined.
        /// </summary>
        private long variant = -1;
        private DataColor color = DataColor.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryColorArrangement"/> class.
        /// </summary>
        /// <param name="telegram">A telegram containint index data.</param>
        /// <param name="provider">provider object.</param>
        /// <param name="kind">The repository kind.</param>
        internal RepositoryColorArrangement(Telegram telegram, RepositoryProvider provider, RepositoryKind kind) 
            : base(RepositoryItemType.ColorArrangement, kind)
        {
            this.Provider = provider;

            // Provider is set before InitInternal parses the index telegram into the fields.
            this.InitInternal(telegram);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryColorArrangement"/> class.
        /// </summary>
        /// <param name="colorArrangementId">The id of the color arrangement.</param>
        /// <param name="provider">provider object.</param>
        /// <param name="kind">The repository kind.</param>
        internal RepositoryColorArrangement(Guid colorArrangementId, RepositoryProvider provider, RepositoryKind kind) 
            : base(RepositoryItemType.ColorArrangement, kind)
        {
            this.Provider = provider;
            // Only the id is set; all metadata stays empty until a load, InitInternal or
            // ExtractMetaData fills it.
            this.itemId = colorArrangementId;          
        }

        #endregion //Constructors

        #region Public Methods      

        /// <summary>
        /// Gets ColorArrangement data as raw file bytes.
        /// </summary>
        /// <returns>A RepositoryProviderResult indicating the result of operation.</returns>
        public RepositoryProviderResult GetRawFileStream(out byte[]? caAsFileStream)
        {
            // Cleared first, so every non-Ok path leaves the out value null.
            caAsFileStream = null;

            // send read PPC module Telegram
            Telegram sendTelegram = new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = this.itemId.ToString()
            };

            // wait for responds
            Task<Telegram> task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
            // Blocks until the content read answers.
            task.Wait();
            Telegram resultTelegram = task.Result;

            // check for error
            if ((resultTelegram.Response.HasValue) && (resultTelegram.Response.Value == TelegramResponse.Ok))
            {
                // Deserialize
                caAsFileStream = Convert.FromBase64String(resultTelegram[CommandParameter.Content]);

                // The content is the base64 text of the file, and Convert.FromBase64String throws
                // FormatException if it is not valid base64.
                return RepositoryProviderResult.Ok;
            }

            ErrorReason reason;
            // A ParameterErrorNoContent reason means the element has no stored content, which is
            // reported separately from other errors.
            if (Enum.TryParse(resultTelegram[ErrorParameter.Reason], out reason) && (reason == ErrorReason.ParameterErrorNoContent))
            {
                return RepositoryProviderResult.NoColorArrangement;
            }

            return RepositoryProviderResult.Error;
        }

        public override bool ReloadRepositoryData()
        {
            // Metadata is reloaded only if the base reload succeeded, and its result becomes the
            // return value.
            if (base.ReloadRepositoryData())
            {
                // The cached image is dropped so Thumbnail decodes the reloaded bytes.
                this.thumbnail = null;
                return this.LoadMetaData();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the color arrangement data.
        /// </summary>
        /// <param name="value">The colorarrangement object.</param>
        /// <param name="addElement">A value indicating whether to add the element.</param>
        /// <returns>A RepositoryProviderResult indicating the result of operation.</returns>
        internal RepositoryProviderResult SetColorArrangementInRepository(IColorArrangementData value, bool addElement)
        {
            // A null value writes nothing and still reports Ok.
            if (value != null)
            {
                // clone ca for store
                IColorArrangementData ca = value.PhxClone();
                // The clone is stored with an empty key and marked as coming from the database;
                // the caller's object is not changed until the write succeeds.
                ca.Key = Key16.Empty;
                ca.MetaData.IsFromDb = true;

                // extract meta data and set it on cloned.
                this.ExtractMetaData(ca);

                // serialize class for repository writing.
                string serializedClass = Serialize(ca);

                // write colorfull in database.
                Telegram result;
                // true adds a new element with AddElement, whose telegram carries the content and
                // all metadata; false updates content and metadata of the existing element.
                if (addElement)
                {
                    Telegram sendTelegram = new Telegram(TelegramCommand.AddElement, Guid.NewGuid())
                    {
                        [CommandParameter.Content] = serializedClass
                    };

                    // WriteMetaData adds this item's fields, just refreshed by ExtractMetaData,
                    // including the ItemId.
                    this.WriteMetaData(ref sendTelegram);

                    // execute the telegram.
                    Task<Telegram> task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
                    // Blocks until the add request answers.
                    task.Wait();

                    result = task.Result;
                }
                else
                {
                    // write colorfull in database.
                    Task<Telegram> task = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid())
                    {
                        [RepositoryColorArrangementProperties.ItemId] = this.ItemId.ToString(),
                        [CommandParameter.Content] = serializedClass
                    });

                    // Blocks until the content update answers.
                    task.Wait();
                    result = task.Result;

                    // Metadata is sent only after the content was accepted, and the broadcast only
                    // after the metadata was accepted too.
                    if (result.Response.HasValue && result.Response.Value == TelegramResponse.Ok)
                    {
                        // send broadcast telegram to update all local phxs.
                        Telegram sendTelegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                        {
                            [RepositoryColorArrangementProperties.ItemId] = this.ItemId.ToString()
                        };

                        // write meta data into database and send broadcast if command ok.
                        this.WriteMetaData(ref sendTelegram);

                        // execute the telegram.
                        task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
                        task.Wait();
                        // result now holds the metadata reply, so the final check reflects the
                        // last request that was sent.
                        result = task.Result;
                        if (result.Response.HasValue && result.Response.Value == TelegramResponse.Ok)
                        {
                            SendBroadcast(sendTelegram, this.RepositoryItemType);
                        }                      
                    }
                }

                // A reply without a value falls through to Error.
                if (result.Response.HasValue)
                {
                    // Only on success is the caller's own object marked as coming from the
                    // database.
                    if (result.Response.Value == TelegramResponse.Ok)
                    {
                        // mark element as from ppc for further usage.
                        value.MetaData.IsFromDb = true;
                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        // get errorrason of result.
                        ErrorReason reason;
                        // AccessDenied is the only error reason mapped to its own result; all
                        // other reasons give Error.
                        if (Enum.TryParse(result[ErrorParameter.Reason], out reason) && reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }

                        return RepositoryProviderResult.Error;
                    }
                }

                // The last reply had no Response value.
                return RepositoryProviderResult.Error;
            }

            // Null input: nothing was written.
            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Gets ColorArrangement data.
        /// </summary>
        /// <param name="ca">The colorarrangement object.</param>
        /// <returns>A RepositoryProviderResult indicating the result of operation.</returns>
        private RepositoryProviderResult GetColorArrangementData(out IColorArrangementData? ca)
        {
            // Null on every path except a successful deserialise.
            ca = null;

            // send read PPC module Telegram
            Telegram sendTelegram = new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                [CommandParameter.ItemId] = this.itemId.ToString()
            };

            // wait for responds
            Task<Telegram> task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
            // Blocks until the content read answers.
            task.Wait();
            Telegram resultTelegram = task.Result;
            // Assigned only in the Ok branch, which is the only branch that reaches the metadata
            // check.
            string colorArrangementAsString;
            Telegram metaTelegram;

            // check for error
            if ((resultTelegram.Response.HasValue) && (resultTelegram.Response.Value == TelegramResponse.Ok))
            {
                // Deserialize
                colorArrangementAsString = resultTelegram[CommandParameter.Content];

                //Gets MetaData
                sendTelegram = new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = this.itemId.ToString()
                };

                // wait for responds
                task = this.Provider.ExecuteSingle(this.RepositoryKind, sendTelegram);
                task.Wait();
                // The metadata is requested only after the content arrived, and both replies are
                // needed to build the object.
                metaTelegram = task.Result;
            }
            else
            {
                ErrorReason reason;
                // Missing content is reported as NoColorArrangement; any other content error gives
                // Error.
                if (Enum.TryParse(resultTelegram[ErrorParameter.Reason], out reason) && (reason == ErrorReason.ParameterErrorNoContent))
                {
                    return RepositoryProviderResult.NoColorArrangement;
                }

                return RepositoryProviderResult.Error;
            }

            // A metadata reply without a Response value gives Error.
            if ((metaTelegram != null) && (metaTelegram.Response.HasValue))
            {
                if (metaTelegram.Response.Value == TelegramResponse.Ok)
                {
                    // Refreshes this item's fields from the metadata before ImportMetaData copies
                    // Name and Description into the new object.
                    this.InitInternal(metaTelegram);

                    ca = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                    // Deserialise fills the new instance from the content string; on success the
                    // project sort index is reset to 0.
                    if (Deserialize(colorArrangementAsString, ca))
                    {
                        this.ImportMetaData(ca);
                        ca.MetaData.SortIndexForToolWindowsInProject = 0;
                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        // A failed deserialise discards the instance and falls through to the
                        // metadata reply's error reason, although that reply itself was Ok.
                        ca = null;
                    }
                }

                ErrorReason reason;
                if (Enum.TryParse(metaTelegram[ErrorParameter.Reason], out reason) && (reason == ErrorReason.ParameterErrorNoContent))
                {
                    return RepositoryProviderResult.NoColorArrangement;
                }

                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Error;
        }

        internal override bool Init(Telegram telegram)
        {
            // Init simply delegates to InitInternal, so it returns true whatever the telegram
            // contains.
            return this.InitInternal(telegram);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the metadeta is initialized and is loaded from database.
        /// </summary>
        public bool IsInitializedMetaData
        {
            get
            {
                // Reports the flag only and never triggers a load.
                return this.isInitializedMetaData;
            }
        }
        #endregion //Properties

        #region LocaleMethods
        /// <summary>
        /// Initializes the complet interlal object with arguments.
        /// </summary>
        /// <param name="telegram">Metadata for object.</param>
        internal bool InitInternal(Telegram telegram)
        {
            // Walks every property value and handles only those the telegram carries (non-null).
            // Absent properties keep their current values, so a partial telegram updates only what
            // it holds.
            foreach (RepositoryColorArrangementProperties property in Enum.GetValues(typeof(RepositoryColorArrangementProperties)))
            {
                if (telegram[property] != null)
                {
                    switch (property)
                    {
                        case RepositoryColorArrangementProperties.ItemId:
                            // On a parse failure Guid.TryParse writes Guid.Empty into itemId, so a
                            // malformed id replaces the old one.
                            Guid.TryParse(telegram[RepositoryColorArrangementProperties.ItemId], out this.itemId);
                            break;

                        case RepositoryColorArrangementProperties.ParentId:
                            // A malformed parent id likewise becomes Guid.Empty.
                            Guid.TryParse(telegram[RepositoryColorArrangementProperties.ParentId], out this.parentId);
                            break;
                        case RepositoryColorArrangementProperties.IsHiddenCps:
                            bool value;
                            // An unparsable flag becomes false, because bool.TryParse sets its out
                            // value to false on failure.
                            bool.TryParse(telegram[RepositoryColorArrangementProperties.IsHiddenCps], out value);
                            this.IsHiddenCps = value;
                            break;

                        case RepositoryColorArrangementProperties.IsHiddenCpsDesign:
                            bool isHiddenCpsDesignValue;
                            bool.TryParse(telegram[RepositoryColorArrangementProperties.IsHiddenCpsDesign], out isHiddenCpsDesignValue);
                            this.IsHiddenCpsDesign = isHiddenCpsDesignValue;
                            break;

                        case RepositoryColorArrangementProperties.IsHiddenCpsLite:
                            bool isHiddenCpsLiteValue;
                            bool.TryParse(telegram[RepositoryColorArrangementProperties.IsHiddenCpsLite], out isHiddenCpsLiteValue);
                            this.IsHiddenCpsLite = isHiddenCpsLiteValue;
                            break;

                        case RepositoryColorArrangementProperties.ShareFilePath:
                            // Stored as given; share paths are later built as ShareRootDirectory
                            // plus this string.
                            this.shareFilePath = telegram[RepositoryColorArrangementProperties.ShareFilePath];
                            break;

                        case RepositoryColorArrangementProperties.IsReadOnly:
                            bool isReadOnly;
                            bool.TryParse(telegram[RepositoryColorArrangementProperties.IsReadOnly], out isReadOnly);
                            this.IsReadOnly = isReadOnly;
                            break;

                        case RepositoryColorArrangementProperties.RecycleSourceId:
                            Guid recSource;

                            // An empty or malformed value keeps the previous recycleSourceId;
                            // continue moves on to the next property.
                            if (string.IsNullOrEmpty(telegram[RepositoryColorArrangementProperties.RecycleSourceId]) || !Guid.TryParse(telegram[RepositoryColorArrangementProperties.RecycleSourceId], out recSource))
                            {
                                continue;
                            }

                            this.recycleSourceId = recSource;
                            break;

                        case RepositoryColorArrangementProperties.Name:
                            this.name = telegram[RepositoryColorArrangementProperties.Name];
                            break;

                        case RepositoryColorArrangementProperties.Width:
                            int width;
                            // An unparsable width keeps the previous value instead of clearing it.
                            if (!int.TryParse(telegram[RepositoryColorArrangementProperties.Width], out width))
                            {
                                continue;
                            }

                            this.width = width;
                            break;

                        case RepositoryColorArrangementProperties.Height:
                            int height;
                            // An unparsable height keeps the previous value.
                            if (!int.TryParse(telegram[RepositoryColorArrangementProperties.Height], out height))
                            {
                                continue;
                            }

                            this.height = height;
                            break;

                        case RepositoryColorArrangementProperties.Description:
                            this.description = telegram[RepositoryColorArrangementProperties.Description];
                            break;

                        case RepositoryColorArrangementProperties.FabricType:
                            PatternData.FabricType fabrictype;
                            // An unknown fabric name keeps the previous value.
                            if (!Enum.TryParse(telegram[RepositoryColorArrangementProperties.FabricType], out fabrictype))
                            {
                                continue;
                            }

                            this.fabricType = fabrictype;
                            break;

                        case RepositoryColorArrangementProperties.IsWarp:
                            bool isWarp;
                            bool.TryParse(telegram[RepositoryColorArrangementProperties.IsWarp], out isWarp);
                            this.isWarp = isWarp;
                            break;

                        case RepositoryColorArrangementProperties.Thumbnail:
                            // Convert.FromBase64String throws FormatException on invalid text, and
                            // that exception leaves InitInternal.
                            this.thumbnailStream = Convert.FromBase64String(telegram[RepositoryColorArrangementProperties.Thumbnail]);
                            break;

                        case RepositoryColorArrangementProperties.DateLastModify:
                            long lastmod;
                            // Ticks as written by WriteMetaData; an unparsable value keeps the
                            // previous date.
                            if (!long.TryParse(telegram[RepositoryColorArrangementProperties.DateLastModify], out lastmod))
                            {
                                continue;
                            }

                            // new DateTime(long) throws ArgumentOutOfRangeException for ticks
                            // outside the DateTime range.
                            this.dateLastModify = new DateTime(lastmod);
                            break;

                        case RepositoryColorArrangementProperties.DateCreated:
                            long date;
                            if (!long.TryParse(telegram[RepositoryColorArrangementProperties.DateCreated], out date))
                            {
                                continue;
                            }

                            this.dateCreated = new DateTime(date);
                            break;

                        case RepositoryColorArrangementProperties.Author:
                            this.author = telegram[RepositoryColorArrangementProperties.Author];
                            break;

                        case RepositoryColorArrangementProperties.Processor:
                            this.processor = telegram[RepositoryColorArrangementProperties.Processor];
                            break;

                        case RepositoryColorArrangementProperties.AppVersion:
                            this.appVersion = telegram[RepositoryColorArrangementProperties.AppVersion];
                            break;

                        case RepositoryColorArrangementProperties.FileSchema:
                            this.fileSchema = telegram[RepositoryColorArrangementProperties.FileSchema];
                            break;

                        // A number such as "2" is stored directly, and the legacy "True" or
                        // "False" become 1 or -1. A failed int.TryParse has already set
                        // validOfVersion to 0, so text that is neither number nor bool leaves 0.
                        case RepositoryColorArrangementProperties.IsValid:
                            // get bool directly; this is legacy
                            if (!int.TryParse(telegram[RepositoryColorArrangementProperties.IsValid], out this.validOfVersion))
                            {
                                // get bool convert it (yes=1/ no=-1)
                                bool isvalid;
                                if (!bool.TryParse(telegram[RepositoryColorArrangementProperties.IsValid], out isvalid))
                                {
                                    continue;
                                }

                                this.validOfVersion = isvalid ? 1 : -1;
                            }

                            break;
                        case RepositoryColorArrangementProperties.Variant:
                            // A failed parse sets variant to 0, not back to -1.
                            long.TryParse(telegram[RepositoryColorArrangementProperties.Variant], out this.variant);
                            break;
                        case RepositoryColorArrangementProperties.Color:
                            try
                            {
                                // Any exception from FromHex is swallowed, leaving the previous
                                // color in place.
                                this.color = DataColor.FromHex(telegram[RepositoryModuleArrangeElementProperties.Color]);
                            }
                            catch
                            {

                            }

                            break;
                        case RepositoryColorArrangementProperties.SortDescription:
                            // An unparsable sort order keeps the previous value.
                            if (uint.TryParse(telegram[RepositoryColorArrangementProperties.SortDescription], out uint sortDescription))
                            {
                                this.sortDescription = sortDescription;
                            }

                            break;
                    }
                }
            }

            // Always true, so callers' results depend only on the response checks made before
            // this.
            return true;
        }
        #endregion

        /// <summary>
        /// Async counterpart of LoadMetaData, except that it does not clear the cached thumbnail.
        /// </summary>
        public async Task<bool> LoadMetaDataAsync()
        {
            // wait for responds
            System.Threading.Tasks.Task<Telegram> task = this.Provider.ExecuteSingle(
                this.RepositoryKind,
                new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = this.itemId.ToString()
                });

            await task;
            Telegram resultTelegram = task.Result;

            // Only a present non-Ok response fails. A reply without a Response value counts as
            // success and is parsed.
            if ((resultTelegram.Response.HasValue) && (resultTelegram.Response.Value != TelegramResponse.Ok))
            {
                return false;
            }

            // The flag is set before parsing, so the lazy getters stop requesting the metadata
            // from here on.
            this.isInitializedMetaData = true;

            // The awaited task has completed, so Result here returns at once.
            return this.InitInternal(task.Result);
        }

        public bool LoadMetaData()
        {
            // Re-Set Cached Thumbnail
            this.thumbnail = null;

            // Same request as LoadMetaDataAsync, but blocking.
            Task<Telegram> task = this.Provider.ExecuteSingle(
                this.RepositoryKind,
                new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = this.itemId.ToString()
                });

            // Blocks the calling thread, which includes every first read of a lazy metadata
            // property.
            task.Wait();
            Telegram resultTelegram = task.Result;

            // As in the async form, a reply without a value is treated as success.
            if ((resultTelegram.Response.HasValue) && (resultTelegram.Response.Value != TelegramResponse.Ok))
            {
                return false;
            }

            // Set before parsing; with InitInternal always returning true, a successful reply
            // always yields true.
            this.isInitializedMetaData = true;

            return this.InitInternal(task.Result);
        }

        /// <summary>
        /// Number of needles, taken from StateData.NrOfNeedles when the data is written, and null
        /// until known.
        /// </summary>
        public int? Width
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.width;
            }
        }
        /// <summary>
        /// Number of rows, taken from StateData.NrOfRows when the data is written, and null until
        /// known.
        /// </summary>
        public int? Height
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.height;
            }
        }

        public string Description
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.description;
            }        
        }

        /// <summary>
        /// Null when the telegram carried no fabric type or an unknown one.
        /// </summary>
        public FabricType? FabricType
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.fabricType;
            }        
        }

        public bool IsWarp
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.isWarp;
            }
        }

        /// <summary>
        /// Lazily decoded PNG image; null when no thumbnail bytes are known.
        /// </summary>
        public ImageSource Thumbnail
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                // Decodes only when bytes exist and no image is cached, so repeated reads reuse
                // one decoded frame.
                if ((this.thumbnailStream != null) && (this.thumbnail == null))
                {
                    // Decodes the stored PNG bytes from a memory stream, keeping their pixel
                    // format.
                    PngBitmapDecoder pngDecoder = new PngBitmapDecoder(new MemoryStream(this.thumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    // The first frame is the thumbnail image.
                    this.thumbnail = pngDecoder.Frames[0];
                }

                return this.thumbnail;
            }
        }

        /// <summary>
        /// Raw PNG bytes as stored, and the same array that WriteMetaData encodes as base64.
        /// </summary>
        public byte[] ThumbnailStream
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.thumbnailStream;
            }
        }

        /// <summary>
        /// Timestamp of the last modification history entry when the data was written.
        /// </summary>
        public DateTime? DateLastModify
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.dateLastModify;
            }
        }
      
        /// <summary>
        /// Timestamp of the first modification history entry when the data was written.
        /// </summary>
        public DateTime? DateCreated
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.dateCreated;
            }
        }

        /// <summary>
        /// Taken from the Processor of the first history entry, while the Processor property below
        /// comes from the last one.
        /// </summary>
        public string Author
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.author;
            }     
        }

        /// <summary>
        /// Processor of the last modification history entry.
        /// </summary>
        public string Processor
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.processor;
            }
        }

        public string AppVersion
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.appVersion;
            }
        }

        /// <summary>
        /// Schema version recorded from the latest loaded storage schema at write time.
        /// </summary>
        public string FileSchema
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.fileSchema;
            }
        }

        /// <summary>
        /// 1 or -1 for the legacy bool form, the number as sent otherwise, and 0 when the value
        /// could not be read.
        /// </summary>
        public int ValidOfVersion
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.validOfVersion;
            }
        }

        /// <summary>
        /// Gets the variant of the colorarrangement. A variant of -1 is undefined. A variant between 0 and Int32.Max is defined and the machine van be light barrier.
        /// </summary>
        public long Variant
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.variant;
            }
        }

        /// <summary>
        /// Color.Empty until a color is loaded or extracted.
        /// </summary>
        public DataColor Color
        {
            get
            {
                if (!this.isInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                return this.color;
            }
        }

        #region privateMethods
        /// <summary>
        /// Extracts metadata from ca and store it local.
        /// </summary>
        /// <param name="ca">The color arrengement object</param>
        private void ExtractMetaData(IColorArrangementData ca)
        {
            IColorArrangementData finalca = ca;
            // The checker runs over the data before any metadata is read from it.
            ICACheck checker = DependencyInjectionFactory.GetInstance<ICACheck>();
            checker.ColorArrangement = finalca;
            checker.Check(true);
            IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // Loaded so the current schema version can be recorded as fileSchema.
            schema.LoadLatestSchema();

            // Firmware data is stored with an empty name.
            this.name = finalca.MetaData.IsFirmware ? string.Empty : finalca.MetaData.Name;
            this.height = finalca.StateData.NrOfRows;
            this.width = finalca.StateData.NrOfNeedles;
            this.description = finalca.MetaData.Description;
            this.fabricType = finalca.MetaData.FabricType;
            this.validOfVersion = finalca.MetaData.ValidOfVersion;
            this.variant = finalca.MetaData.Variant;
            this.color = finalca.MetaData.Color;
            this.isWarp = finalca.IsWarpSupported;
            this.fileSchema = schema.SchemaVersion;

            // create data of version history ubsed data of database.
            if (finalca.MetaData.ModificationHistory.Length > 0)
            {
                // With a single history entry, first and last are the same, so the created and
                // last-modified dates match.
                IModificationHistoryItem firstModification = finalca.MetaData.ModificationHistory.First();
                if (firstModification != null)
                {
                    this.dateCreated = firstModification.Timestamp;
                    this.author = firstModification.Processor;
                }

                // The last entry supplies the modification date, processor and application
                // version.
                IModificationHistoryItem lastModification = finalca.MetaData.ModificationHistory.Last();
                if (lastModification != null)
                {
                    this.dateLastModify = lastModification.Timestamp;
                    this.processor = lastModification.Processor;
                    this.appVersion = lastModification.Version;
                }
            }

            // for phx application and not on pd
            if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Stored thumbnail bytes are reused as they are; the rendering below runs only
                // when there are none.
                this.thumbnailStream = finalca.MetaData.Thumbnail.ThumbnailData;
                if (this.thumbnailStream == null)
                {
                    // Loads the template for the clone's color table before the preview is
                    // rendered.
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(finalca.PatternProject.TableColor);
                    // Renders a 128 by 128 preview from the state data.
                    BitmapSource data = finalca.StateData.CreateThumbnail(new Dimension<int>(128, 128));
                    if (data != null)
                    {
                        // The preview is encoded as an interlaced PNG.
                        PngBitmapEncoder encoder = new PngBitmapEncoder()
                        {
                            Interlace = PngInterlaceOption.On
                        };

                        encoder.Frames.Add(BitmapFrame.Create(data));

                        using (MemoryStream stream = new MemoryStream())
                        {
                            encoder.Save(stream);
                            // The bytes are taken from the stream's buffer after the encoder has
                            // written the PNG.
                            this.thumbnailStream = stream.GetBuffer();
                        }
                    }

                    // Only on this rendering path, color table keys the data does not use are
                    // removed from the clone before it is serialised.
                    IUsedInformation uinfo = finalca.UsedInformation;

                    // ToArray takes a snapshot of the keys, so entries can be removed while
                    // looping.
                    foreach (Key16 key in finalca.PatternProject.TableColor.Keys.ToArray())
                    {
                        if (!uinfo.IsTableKeyUsed(TableKind.Color, key))
                        {
                            finalca.PatternProject.TableColor.Remove(key);
                        }
                    }
                }
            }
            else
            {
                // for pd load & store data internal.
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.thumbnailStream = finalca.MetaData.Thumbnail.ThumbnailData;
                    if (this.thumbnailStream == null)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(finalca.PatternProject.TableColor);
                        var data = finalca.StateData.CreateThumbnail(new Dimension<int>(128, 128));
                        if (data != null)
                        {
                            PngBitmapEncoder encoder = new PngBitmapEncoder()
                            {
                                Interlace = PngInterlaceOption.On
                            };

                            encoder.Frames.Add(BitmapFrame.Create(data));

                            using (MemoryStream stream = new MemoryStream())
                            {
                                encoder.Save(stream);
                                this.thumbnailStream = stream.GetBuffer();
                            }
                        }

                        IUsedInformation uinfo = finalca.UsedInformation;

                        foreach (Key16 key in finalca.PatternProject.TableColor.Keys.ToArray())
                        {
                            if (!uinfo.IsTableKeyUsed(TableKind.Color, key))
                            {
                                finalca.PatternProject.TableColor.Remove(key);
                            }
                        }
                    }
                }));
            }

            // Clears the clone's modified state, so the changes made here do not mark it as
            // edited.
            finalca.PatternProject.ResetModify();
        }

        /// <summary>
        /// Imports the MetaData.
        /// </summary>
        /// <param name="ca">a reference to CA object.</param>
        private void ImportMetaData(IColorArrangementData ca)
        {
            if(ca != null)
            {
                // Data change events are turned off while the metadata is copied and then restored
                // to their earlier setting.
                bool changeEvent = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;

                if(!this.isInitializedMetaData)
                {
                    // Ensures Name and Description hold database values before they are copied.
                    this.LoadMetaData();
                }
                
                // The repository's name and description replace those stored in the content.
                ca.MetaData.Name = this.Name;
                ca.MetaData.Description = this.Description;
                // Regenerates the thumbnail on the loaded object.
                ca.UpdateThumbnail();
              
                ca.MetaData.IsFromDb = true;
        
                // Clears the modified state, so the import does not count as a user edit.
                ca.PatternProject.ResetModify();

                // Restores the earlier event setting rather than forcing it back on.
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = changeEvent;
            }
        }

        /// <summary>
        /// Create a telegram from my meta data.
        /// </summary>
        /// <returns>A Telegram containg values.</returns>
        internal bool WriteMetaData(ref Telegram telegram)
        {
            // A null telegram returns false, and any other telegram returns true.
            if (telegram != null)
            {
                // Nullable fields are written only when set, and string fields are written even
                // when null. Of the properties InitInternal reads, ParentId, the three IsHidden
                // flags, ShareFilePath, IsReadOnly, RecycleSourceId and SortDescription are not
                // written here.
                foreach (RepositoryColorArrangementProperties property in Enum.GetValues(typeof(RepositoryColorArrangementProperties)))
                {
                    switch (property)
                    {
                        case RepositoryColorArrangementProperties.ItemId:
                            telegram[RepositoryColorArrangementProperties.ItemId] = this.itemId.ToString();
                            break;

                        case RepositoryColorArrangementProperties.Name:
                            telegram[RepositoryColorArrangementProperties.Name] = this.name;
                            break;

                        case RepositoryColorArrangementProperties.Width:
                            if (this.width.HasValue)
                            {
                                telegram[RepositoryColorArrangementProperties.Width] = this.width.Value.ToString();
                            }

                            break;

                        case RepositoryColorArrangementProperties.Height:
                            if (this.height.HasValue)
                            {
                                telegram[RepositoryColorArrangementProperties.Height] = this.height.Value.ToString();
                            }

                            break;

                        case RepositoryColorArrangementProperties.Description:
                            telegram[RepositoryColorArrangementProperties.Description] = this.description;
                            break;

                        case RepositoryColorArrangementProperties.FabricType:
                            if (this.fabricType.HasValue)
                            {
                                telegram[RepositoryColorArrangementProperties.FabricType] = this.fabricType.Value.ToString();
                            }

                            break;

                        case RepositoryColorArrangementProperties.IsWarp:
                            telegram[RepositoryColorArrangementProperties.IsWarp] = this.isWarp.ToString();
                            break;

                        case RepositoryColorArrangementProperties.Thumbnail:
                            if (this.thumbnailStream != null)
                            {
                                telegram[RepositoryColorArrangementProperties.Thumbnail] = Convert.ToBase64String(this.thumbnailStream);
                            }

                            break;

                        case RepositoryColorArrangementProperties.DateLastModify:
                            if (this.dateLastModify.HasValue)
                            {
                                // Written as ticks, which InitInternal turns back into a DateTime.
                                telegram[RepositoryColorArrangementProperties.DateLastModify] = this.dateLastModify.Value.Ticks.ToString();
                            }

                            break;

                        case RepositoryColorArrangementProperties.DateCreated:
                            if (this.dateCreated.HasValue)
                            {
                                telegram[RepositoryColorArrangementProperties.DateCreated] = this.dateCreated.Value.Ticks.ToString();
                            }

                            break;

                        case RepositoryColorArrangementProperties.Author:
                            telegram[RepositoryColorArrangementProperties.Author] = this.author;
                            break;

                        case RepositoryColorArrangementProperties.Processor:
                            telegram[RepositoryColorArrangementProperties.Processor] = this.processor;
                            break;

                        case RepositoryColorArrangementProperties.IsValid:
                            // Always written in the numeric form, which InitInternal parses first.
                            telegram[RepositoryColorArrangementProperties.IsValid] = this.validOfVersion.ToString();
                            break;

                        case RepositoryColorArrangementProperties.Variant:
                            telegram[RepositoryColorArrangementProperties.Variant] = this.variant.ToString();
                            break;

                        case RepositoryColorArrangementProperties.Color:
                            // Hex text that InitInternal turns back into a color with FromHex.
                            telegram[RepositoryColorArrangementProperties.Color] = this.color.ToHex();
                            break;

                        case RepositoryColorArrangementProperties.AppVersion:
                            telegram[RepositoryColorArrangementProperties.AppVersion] = this.appVersion;
                            break;

                        case RepositoryColorArrangementProperties.FileSchema:
                            telegram[RepositoryColorArrangementProperties.FileSchema] = this.fileSchema;
                            break;
                    }
                }

                return true;
            }

            return false;
        }
        #endregion //privateMethods
    }
}
