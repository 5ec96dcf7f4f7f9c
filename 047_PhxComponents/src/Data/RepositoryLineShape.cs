/*
 * Represents one line-shape entry in a repository and talks to the repository provider by sending
 * command telegrams and usually blocking on the returned task. Metadata such as name, description,
 * thumbnail, dates, author, processor, app version and file schema is loaded lazily. The getters
 * call LoadMetaData on first use, and InitInternal copies the telegram's values into the fields.
 * Writes run the other way: ExtractMetaData fills the fields from a shape collection, and
 * WriteMetaData copies them into an outgoing telegram. For items on the share, the mutating
 * operations check that the share is online and in sync, change the file under the share root,
 * send the telegrams and then refresh share synchronization. Move picks one of three local
 * routines by source and target repository kind, or otherwise re-parents the item in place.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory;
using Phx;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using System.Windows.Threading;

namespace Phx.Components.Data
{
    /// <summary>
    /// Repository item of a line shape.
    /// </summary>
    [DebuggerDisplay("RepositoryLineShape: {Name}, {ItemId}")]
    class RepositoryLineShape : RepositoryItemBase, IRepositoryLineShape
    {
        #region Fields

        /// <summary>
        /// Set to true only by LoadMetaData and LoadMetaDataAsync, once the metadata response is
        /// not an explicit failure. InitInternal alone does not set it, so an item built from a
        /// telegram still reloads its metadata the first time a lazy getter is used.
        /// </summary>
        private bool isInitializedMetaData = false;

        /// <summary>
        /// Filled by InitInternal from the Description key, or by ExtractMetaData from the shape
        /// collection's metadata. It is read back by the Description getter and by WriteMetaData.
        /// </summary>
        private string description;

        /// <summary>
        /// Both dates stay null until a metadata telegram carries a parsable tick count or
        /// ExtractMetaData reads them from the modification history. WriteMetaData leaves a null
        /// date out of the outgoing telegram instead of sending an empty value.
        /// </summary>
        private DateTime? dateLastModify;
        private DateTime? dateCreated;
        private string author;
        private string processor;
        private string appVersion;
        private string fileSchema;

        /// <summary>
        /// Holds the PNG bytes as stored in the repository. The decoded thumbnail is built from
        /// them on demand and cached. LoadMetaData and ReloadRepositoryData set the cached image
        /// back to null so that it is decoded again from fresh bytes.
        /// </summary>
        private byte[] thumbnailStream;
        private ImageSource thumbnail;

        #endregion


        #region Public members

        /// <summary>
        /// Sets item name to provided as parameter name string.
        /// </summary>
        /// <param name="value">Item name to set.</param>
        public override RepositoryProviderResult SetName(string value)
        {
            // The checks run in a fixed order: access rights, an empty name, a duplicate among the
            // siblings, and then an unchanged name. The unchanged case returns Ok without any
            // server call. The share kind is captured once, so later steps all use the same
            // decision.
            bool isShare = this.WritableRepositoryKind == RepositoryKind.Share;

            if (IsFirmware || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            if (String.IsNullOrEmpty(value))
            {
                return RepositoryProviderResult.InvalidName;
            }

            // This item is left out by its id, so only siblings in the same directory can clash.
            // The comparison is an exact string equality, so names that differ only in case are
            // treated as different.
            var existingItem = this.Directory.Items.Where(x => x.ItemId != this.itemId).FirstOrDefault(x => x.Name == value);

            if (existingItem != null)
            {
                return RepositoryProviderResult.DuplicateName;
            }

            if (this.name != value)
            {
                IShapeCollection shapeCollection = null;

                // While a synchronization is running, the share file is not touched. The rename is
                // then only sent as a metadata telegram, and shapeCollection stays null.
                if (isShare && !this.Provider.IsSynchonizeInProgress)
                {
                    if (this.Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // This refreshes IsShareSynchonizeRequired, which is read on the next line.
                    // The out value is not used here.
                    this.Provider.DoCheckShareSynchonizeRequired(out var major);

                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The share root and the item's stored relative path are joined by plain
                    // string concatenation, with no separator added. The relative path therefore
                    // has to carry whatever separator the root expects.
                    var shareFilePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

                    if (!File.Exists(shareFilePath))
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // share => set the new name in the metadata of the shape collection
                    shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();

                    // If the share file cannot be loaded, the method returns Error before any
                    // telegram is sent, so the repository still holds the old name.
                    if (!shapeCollection.LoadFile(shareFilePath))
                    {
                        return RepositoryProviderResult.Error;
                    }

                    shapeCollection.MetaData.Name = value;
                }

                // The metadata telegram carries only the item id and the new name. Other metadata
                // fields are not part of this request.
                var telegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid());
                telegram[CommandParameter.ItemId] = this.itemId.ToString();
                telegram[RepositoryItemProperties.Name] = value;

                var m = this.Provider.ExecuteSingle(this.RepositoryKind, telegram);
                // Wait blocks the calling thread until the provider answers, so SetName runs
                // synchronously.
                m.Wait();
                var resultTelegram = m.Result;
                // A null response counts as a failure, the same as a non-Ok one. The cached name
                // changes only after the server has accepted the rename.
                if (resultTelegram.Response != null && resultTelegram.Response == TelegramResponse.Ok)
                {
                    this.name = value;
                    SendBroadcast(telegram, RepositoryItemType);

                    if (isShare)
                    {
                        this.Provider.UpdateSynchonizeShareRepository();
                    }

                    // For items not on the share, the stored content is read back through
                    // GetShapeData. That call runs InitInternal, which picks up the server's new
                    // name, and ImportMetaData, which copies that name into the collection. When
                    // SetShapeData writes the collection, the embedded name then matches the new
                    // item name.
                    if (shapeCollection == null)
                    {
                        GetShapeData(out shapeCollection);
                    }
                    if (shapeCollection != null)
                    {
                        // The result of SetShapeData is not checked. Once the metadata rename has
                        // succeeded, the method reports Ok.
                        SetShapeData(shapeCollection);
                    }

                    if (isShare)
                    {
                        this.Provider.UpdateSynchonizeShareRepository();
                    }

                    return RepositoryProviderResult.Ok;
                }

                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Gets item name as string. Call GetMetaData if not yet initialized. 
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.name;
            }
        }

        /// <summary>
        /// Moves an item to a new parent directory.
        /// </summary>
        /// <param name="newParentId">GUID of new parent item.</param>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // The result is null when the id is unknown or names an item that is not a
            // RepositoryDirectory.
            var newTargetDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;

            if (newTargetDirectory == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            // The current directory is captured before the local routines are declared. Two of
            // them use it to evict this item from its cache, and it is checked for null below
            // before any routine runs.
            var currentDirectory = this.GetParent();

            // Moves the item's file between two share directories, moves the in-memory entry to
            // the target directory, and then updates the parent in the index with a ChangeIndex
            // telegram.
            RepositoryProviderResult MoveFromShareToShare()
            {
                if (IsFirmware || IsReadOnly) { return RepositoryProviderResult.AccessDenied; }
                // Moving to the current parent is a no-op that reports success.
                if (newParentId == ParentId) { return RepositoryProviderResult.Ok; }

                // share to share
                string newShareFilePath = string.Empty;

                // While a synchronization is running, the file move is skipped. newShareFilePath
                // then stays empty, and that empty value is what SetShareFilePath receives later.
                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    this.Provider.DoCheckShareSynchonizeRequired(out var major);

                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    var newTargetShareDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;

                    if (newTargetShareDirectory == null)
                    {
                        return RepositoryProviderResult.DirectoryNotFound;
                    }

                    string currentFilePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // The target path is the target directory's share path plus only the file name
                    // of the current relative path. For example, a share path of S\B\ and a
                    // relative path of \A\x.shsl give S\B\x.shsl.
                    newShareFilePath = newTargetShareDirectory.GetSharePath(newTargetShareDirectory) + System.IO.Path.GetFileName(shareFilePath);

                    // Exceptions are mapped as follows: UnauthorizedAccessException gives
                    // AccessDenied, ArgumentException and PathTooLongException give InvalidName,
                    // and anything else gives Error. In each case the method returns before the
                    // in-memory tree or the index is touched.
                    try
                    {
                        File.Move(currentFilePath, newShareFilePath);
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

                // The item is mounted in the target directory only if unmounting from the current
                // one worked. ParentId is assigned in either case.
                bool success = ((RepositoryDirectory)this.Directory).UnmountItem(this);
                if (success) { success = newTargetDirectory.MountItem(this); }
                this.ParentId = newParentId;

                if (success)
                {
                    var telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid());
                    telegram[CommandParameter.ItemId] = itemId.ToString();
                    telegram[RepositoryItemProperties.ParentId] = parentId.ToString();
                    var m = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                    m.Wait();
                    var resultTelegram = m.Result;
                    if (resultTelegram.Response != null && resultTelegram.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, RepositoryItemType);
                        // The stored share path is updated only after the index change is
                        // confirmed. Share synchronization is then refreshed so the provider sees
                        // the new file location.
                        this.SetShareFilePath(newShareFilePath);
                        this.Provider.UpdateSynchonizeShareRepository();
                        return RepositoryProviderResult.Ok;
                    }
                }

                return RepositoryProviderResult.Error;
            }

            // Moves an item into the share. The item is removed from its source repository and
            // recreated with the same ItemId in the target directory's repository kind. Its
            // content is saved as a share file first.
            RepositoryProviderResult MoveFromCustomToShare()
            {
                if (IsFirmware || IsReadOnly) { return RepositoryProviderResult.AccessDenied; }
                if (newParentId == ParentId) { return RepositoryProviderResult.Ok; }

                string newShareFilePath = string.Empty;

                // ShapeData reads the content and metadata with two blocking telegrams. A null
                // result, caused by unreadable content, returns NoLineShape before anything has
                // been changed.
                IShapeCollection shapeCollection = this.ShapeData?.PhxClone();

                if (shapeCollection == null)
                {
                    return RepositoryProviderResult.NoLineShape;
                }

                if (!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    this.Provider.DoCheckShareSynchonizeRequired(out var major);

                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    string shareDir = newTargetDirectory.GetSharePath(newTargetDirectory);
                    // The file name comes from the collection's stored FilePath. For example,
                    // a.slsf becomes a.shsl, abc becomes abc.shsl, and an empty name becomes a new
                    // GUID followed by .shsl.
                    string newFileName = System.IO.Path.GetFileName(shapeCollection.MetaData.FilePath);

                    if (string.IsNullOrEmpty(newFileName))
                    {
                        newFileName = Guid.NewGuid().ToString();
                    }

                    if (newFileName.EndsWith(".slsf", StringComparison.OrdinalIgnoreCase))
                    {
                        newFileName = newFileName.Replace(".slsf", ".shsl");
                    }
                    if (!newFileName.EndsWith(".shsl", StringComparison.OrdinalIgnoreCase))
                    {
                        newFileName += ".shsl";
                    }

                    // The path is the target share directory, then the file name of the item's
                    // current share path, then the new file name. When the current share path is
                    // empty or null, Path.GetFileName yields nothing, and the result is just the
                    // directory plus the new file name.
                    newShareFilePath = shareDir + System.IO.Path.GetFileName(shareFilePath) + newFileName;

                    // The latest storage schema is loaded so that the new share file is saved in
                    // the newest format.
                    var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storageSchema.LoadLatestSchema();

                    try { 
                        // FilePath is set on the cloned collection before saving, so the saved
                        // file records its own share location.
                        shapeCollection.MetaData.FilePath = newShareFilePath;
                        if (!shapeCollection.SaveFile(newShareFilePath, storageSchema))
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


                // The item is removed from the source repository's element store and then from its
                // index. These results only decide whether the cache entry is dropped; the move
                // goes on to recreate the item either way.
                var response = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() });
                if (response.Result.Response == TelegramResponse.Ok)
                {
                    response = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() });
                    if (response.Result.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(this.ItemId);
                    }
                }

                // The replacement item keeps this ItemId but belongs to the target directory's
                // repository kind. It takes over the target parent and the current sort
                // description.
                var newRepoItem = new RepositoryLineShape(this.ItemId, Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };

                // With addElement set to true, the content and all metadata are sent to the target
                // repository in one AddElement telegram.
                var result = newRepoItem.SetLineShapeInRepository(shapeCollection, true);
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }

                // Registers the new item in the target index. The boolean flags are written with
                // ToString as True or False, which bool.TryParse in InitInternal reads back.
                var t2 = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryLineShapeProperties.ItemId] = newRepoItem.ItemId.ToString(),
                    [RepositoryLineShapeProperties.RepositoryType] = newRepoItem.RepositoryItemType.ToString(),
                    [RepositoryLineShapeProperties.ParentId] = newRepoItem.ParentId.ToString(),
                    [RepositoryLineShapeProperties.IsReadOnly] = newRepoItem.IsReadOnly.ToString(),
                    [RepositoryLineShapeProperties.IsHiddenCps] = newRepoItem.IsHiddenCps.ToString(),
                    [RepositoryLineShapeProperties.IsHiddenCpsDesign] = newRepoItem.IsHiddenCpsDesign.ToString(),
                    [RepositoryLineShapeProperties.IsHiddenCpsLite] = newRepoItem.IsHiddenCpsLite.ToString(),
                    [RepositoryLineShapeProperties.SortDescription] = newRepoItem.sortDescription.ToString(),
                };

                var m = this.Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, t2);
                m.Wait();
                var g = m.Result;
                if (g.Response != null && g.Response == TelegramResponse.Ok)
                {
                    // After the index accepts the item, this instance takes over the parent, kind
                    // and directory of the recreated item, so existing references to it see the
                    // move.
                    newTargetDirectory.MountItem(newRepoItem);
                    ParentId = newRepoItem.ParentId;
                    RepositoryKind = newRepoItem.RepositoryKind;
                    Directory = newRepoItem.Directory;

                    SendBroadcast(t2, RepositoryItemType.LineShape);

                    // Both the recreated item and this instance get the new share path, so
                    // whichever one later works with the file uses the same location.
                    newRepoItem.SetShareFilePath(newShareFilePath);

                    this.SetShareFilePath(newShareFilePath);

                    this.Provider.UpdateSynchonizeShareRepository();

                    // The inter-process notice uses the shape collection's Id, so that other
                    // process learns the content has changed.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(shapeCollection.Id); //Informiere PatternEngine

                    return RepositoryProviderResult.Ok;
                }

                return RepositoryProviderResult.Error;
            }

            // Moves an item out of the share. The share file is deleted, and the item is recreated
            // with the same ItemId in the Customer repository kind. This applies whatever the
            // target directory's kind is.
            RepositoryProviderResult MoveFromShareToCustom()
            {
                if (IsFirmware || IsReadOnly) { return RepositoryProviderResult.AccessDenied; }
                if (newParentId == ParentId) { return RepositoryProviderResult.Ok; }

                // The content is cloned before the share file is deleted, so the data survives the
                // deletion. If the content cannot be read, the method returns NoLineShape and
                // nothing is deleted.
                IShapeCollection shapeCollection = this.ShapeData?.PhxClone();

                if (shapeCollection == null)
                {
                    return RepositoryProviderResult.NoLineShape;
                }

                if(!Provider.IsSynchonizeInProgress)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    this.Provider.DoCheckShareSynchonizeRequired(out var major);

                    if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The share file is deleted, and the path is cleared so the local copy does not
                    // point to the share.
                    string shareFile = Provider.ShareRepository.ShareRootDirectory + shareFilePath;

                    try { 
                        // File.Delete does not throw when the file is already missing, so a share
                        // file that is already gone does not stop the move.
                        File.Delete(shareFile);
                        shapeCollection.MetaData.FilePath = string.Empty;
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

                // The item is removed from the share's element store and index, and share
                // synchronization is refreshed. As in the move into the share, the method
                // continues to recreate the item even if these removals fail.
                var response = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() });
                if (response.Result.Response == TelegramResponse.Ok)
                {
                    response = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() });
                    if (response.Result.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(this.ItemId);
                    }

                    this.Provider.UpdateSynchonizeShareRepository();
                }

                // The replacement item is always created in the Customer kind. Both the AddElement
                // telegram sent through SetLineShapeInRepository and the AddIndex telegram below
                // go to that kind.
                var newRepoItem = new RepositoryLineShape(this.ItemId, Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };

                var result = newRepoItem.SetLineShapeInRepository(shapeCollection, true);
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }

                var t2 = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryLineShapeProperties.ItemId] = newRepoItem.ItemId.ToString(),
                    [RepositoryLineShapeProperties.RepositoryType] = newRepoItem.RepositoryItemType.ToString(),
                    [RepositoryLineShapeProperties.ParentId] = newRepoItem.ParentId.ToString(),
                    [RepositoryLineShapeProperties.IsReadOnly] = newRepoItem.IsReadOnly.ToString(),
                    [RepositoryLineShapeProperties.IsHiddenCps] = newRepoItem.IsHiddenCps.ToString(),
                    [RepositoryLineShapeProperties.IsHiddenCpsDesign] = newRepoItem.IsHiddenCpsDesign.ToString(),
                    [RepositoryLineShapeProperties.IsHiddenCpsLite] = newRepoItem.IsHiddenCpsLite.ToString(),
                    [RepositoryLineShapeProperties.SortDescription] = newRepoItem.sortDescription.ToString(),
                };

                var m = this.Provider.ExecuteSingle(RepositoryKind.Customer, t2);
                m.Wait();
                var g = m.Result;
                if (g.Response != null && g.Response == TelegramResponse.Ok)
                {
                    newTargetDirectory.MountItem(newRepoItem);
                    ParentId = newRepoItem.ParentId;
                    RepositoryKind = newRepoItem.RepositoryKind;
                    Directory = newRepoItem.Directory;

                    SendBroadcast(t2, RepositoryItemType.LineShape);

                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(shapeCollection.Id); //Informiere PatternEngine

                    return RepositoryProviderResult.Ok;
                }

                return RepositoryProviderResult.Error;
            }

            // The routines are chosen by repository kind. Share to share uses
            // MoveFromShareToShare. Any non-share source into a share uses MoveFromCustomToShare.
            // A share source into a Customer or Dalranix target uses MoveFromShareToCustom. Every
            // other combination, such as Customer to Customer, falls through to the plain
            // re-parent below.
            if (currentDirectory == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind == RepositoryKind.Share)
            {
                return MoveFromShareToShare();
            }
            else if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind != RepositoryKind.Share)
            {
                return MoveFromCustomToShare();
            }
            else if((newTargetDirectory.RepositoryKind == RepositoryKind.Customer || newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix))
            {
                if (currentDirectory.RepositoryKind == RepositoryKind.Share)
                {
                    return MoveFromShareToCustom();
                }    
            }

            // The plain re-parent does no file work and no share refresh. It moves the in-memory
            // entry and then sends ChangeIndex, which is all that is needed when no share file is
            // involved.
            var targetDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;

            if (targetDirectory != null)
            {
                // As in the share-to-share routine, the item is mounted in the new directory only
                // if unmounting worked, and the parent id is assigned before the server has
                // confirmed anything.
                bool success = ((RepositoryDirectory)this.Directory).UnmountItem(this);
                if (success) { success = targetDirectory.MountItem(this); }
                this.ParentId = newParentId;

                if (success)
                {
                    var telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid());
                    telegram[CommandParameter.ItemId] = itemId.ToString();
                    telegram[RepositoryItemProperties.ParentId] = parentId.ToString();
                    var m = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                    m.Wait();
                    var resultTelegram = m.Result;
                    if ((resultTelegram.Response != null) && resultTelegram.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, RepositoryItemType);
                        return RepositoryProviderResult.Ok;
                    }
                }
            }

            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Gets ShapeCollection data stored into repository task run sync or asynchronously.
        /// </summary>
        public IShapeCollection ShapeData
        {
            // Each read calls GetShapeData, which sends two blocking telegrams and returns a new
            // collection every time. Any failure reason collapses to null.
            get
            {
                if (GetShapeData(out IShapeCollection shapeData) == RepositoryProviderResult.Ok)
                {
                    return shapeData;
                }

                return null;
            }
        }

        /// <summary>
        /// This is the awaited version of GetShapeData. It does not tell apart missing content and
        /// other errors; both return null.
        /// </summary>
        async public Task<IShapeCollection> GetShapeDataAsync()
        {
            var telegram = await Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });

            string lineShapeAsString;

            if (telegram.Response != null && telegram.Response == TelegramResponse.Ok)
            {
                lineShapeAsString = telegram[CommandParameter.Content];

                // Metadata is requested only after the content was read successfully, so a missing
                // element causes a single round trip.
                telegram = await Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
            }
            else
            {
                return null;
            }

            if (telegram != null && telegram.Response != null && telegram.Response == TelegramResponse.Ok)
            {
                // InitInternal refreshes the cached fields before ImportMetaData copies the name
                // and description into the collection. InitInternal does not mark the metadata as
                // loaded, so ImportMetaData may still fetch it a third time.
                InitInternal(telegram);

                var shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();

                if (Deserialize(lineShapeAsString, shapeCollection)) //Erweitert um LineShapeMetaData laden
                {
                    ImportMetaData(shapeCollection);

                    return shapeCollection;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets ShapeCollection data into repository.
        /// </summary>
        public RepositoryProviderResult SetShapeData(IShapeCollection shapeCollection)
        {
            // The collection's Id is looked up as a repository item id. An unknown Id returns
            // NoLineShape before anything is written to the share or the repository.
            if(Provider.GetItem(shapeCollection.Id) == null)
            {
                return RepositoryProviderResult.NoLineShape;
            }

            // Share items have their file saved first. Other kinds go straight to the repository
            // write below.
            if (this.WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
            {
                this.Provider.DoCheckShareSynchonizeRequired(out var major);

                // Because && binds tighter than ||, this means: offline, or synchronization
                // required while none is running.
                if (this.Provider.IsShareOffline || this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                var shareFilePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

                // Only an existing share file is overwritten here. New share files are created by
                // MoveFromCustomToShare.
                if (!File.Exists(shareFilePath))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storageSchema.LoadLatestSchema();

                try
                {
                    if (!shapeCollection.SaveFile(shareFilePath, storageSchema))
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

                // Synchronization is refreshed after the file save and before the repository
                // update. If the repository write below then fails, the share file already holds
                // the new content.
                this.Provider.UpdateSynchonizeShareRepository();
            }

            // The item's cached metadata is refreshed from the collection during this write. The
            // other process is notified only when the write succeeds.
            var result = SetLineShapeInRepository(shapeCollection);

            if (result == RepositoryProviderResult.Ok)
            {
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(shapeCollection.Id); //Informiere PatternEngine
            }

            return result;
        }


        /// <summary>
        /// Removes element task of repository.
        /// </summary>
        public override RepositoryProviderResult Remove()
        {
            // Firmware and read-only items cannot be removed. This check runs before any file or
            // server work.
            if (IsFirmware || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            if (this.WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
            {
                this.Provider.DoCheckShareSynchonizeRequired(out var major);

                if (this.Provider.IsShareOffline || this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                var shareFilePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

                // A missing share file is not an error. Removal then goes on with the repository
                // entries only.
                if (File.Exists(shareFilePath))
                {
                    try
                    {
                        File.Delete(shareFilePath);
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

            // Both removal telegrams target WritableRepositoryKind, not RepositoryKind. The index
            // entry is removed only after the element removal succeeds.
            var m = Provider.ExecuteSingle(this.WritableRepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.itemId.ToString() });
            m.Wait();
            var resultRemove = m.Result;
            if (resultRemove.Response != null && resultRemove.Response == TelegramResponse.Ok)
            {
                var command = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.itemId.ToString() };
                var index = this.Provider.ExecuteSingle(this.WritableRepositoryKind, command);
                index.Wait();
                var indexResult = index.Result;
                if (indexResult.Response != null && indexResult.Response == TelegramResponse.Ok)
                {
                    SendBroadcast(command, RepositoryItemType.LineShape);
                    if (this.WritableRepositoryKind == RepositoryKind.Share)
                    {
                        this.Provider.UpdateSynchonizeShareRepository();
                    }

                    // The parent may already be gone, so its cache is updated only when it exists.
                    // The other process is then notified with this item's id.
                    GetParent()?.RemoveItemFromCache(this.ItemId);

                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(this.ItemId); //Informiere PatternEngine

                    return RepositoryProviderResult.Ok;
                }
            }

            return RepositoryProviderResult.Error;
        }
        #endregion


        #region internal members

        /// <summary>
        /// Item initialisation with telegram information.
        /// </summary>
        /// <param name="telegram">Information from server.</param>
        internal RepositoryLineShape(Telegram telegram, RepositoryProvider provider, RepositoryKind kind) : base(RepositoryItemType.LineShape, kind)
        {
            // Provider has to be set before InitInternal. The metadata stays marked as not loaded,
            // so the first lazy getter still asks the server.
            this.Provider = provider;
            this.InitInternal(telegram);
        }

        /// <summary>
        /// Only the id and provider are known after this constructor. All metadata is fetched the
        /// first time a getter is used, and SetLineShapeInRepository can supply the content.
        /// </summary>
        internal RepositoryLineShape(Guid LineShapeId, RepositoryProvider provider, RepositoryKind kind) : base(RepositoryItemType.LineShape, kind)
        {
            this.Provider = provider;
            this.itemId = LineShapeId;
        }

        /// <summary>
        /// Returns the stored content as Base64-decoded bytes, without deserializing it. If the
        /// server reports ParameterErrorNoContent, the result is NoLineShape. A missing or unknown
        /// reason fails Enum.TryParse and gives Error.
        /// </summary>
        public RepositoryProviderResult GetRawFileStream(out byte[] shapeAsFileStream)
        {
            shapeAsFileStream = null;
            var m = Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() });
            m.Wait();
            var telegram = m.Result;
            if (telegram.Response != null && telegram.Response == TelegramResponse.Ok)
            {
                shapeAsFileStream = Convert.FromBase64String(telegram[CommandParameter.Content]);
                return RepositoryProviderResult.Ok;
            }
            else
            {
                ErrorReason reason;
                if (Enum.TryParse(telegram[ErrorParameter.Reason], out reason) && reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoLineShape;
                }

                return RepositoryProviderResult.Error;
            }
        }

        /// <summary>
        /// The base reload runs first. Only when it succeeds are the cached image dropped and the
        /// metadata fetched again, and the result of that fetch is what the method returns.
        /// </summary>
        public override bool ReloadRepositoryData()
        {
            var base_ = base.ReloadRepositoryData();
            if (base_)
            {
                this.thumbnail = null;
                var meta = this.LoadMetaData();
                return meta;
            }

            return false;
        }

        /// <summary>
        /// Overloaded method to set external value into the shape collection format.
        /// </summary>
        /// <param name="value">Shape collection stream of shape data.</param>
        /// <returns>Result string of write operation.</returns>
        internal RepositoryProviderResult SetLineShapeInRepository(IShapeCollection value, bool addElement = false)
        {
            // A null collection is treated as nothing to write, so the method returns Ok without
            // sending anything.
            if (value != null)
            {
                // ExtractMetaData works on this clone, so resetting the project's modified state
                // and building the thumbnail view model do not touch the caller's collection.
                IShapeCollection shape = value.PhxClone(); // just serializing pattern without guid change

                ExtractMetaData(shape);

                var str = RepositoryItemBase.Serialize(shape);

                Telegram telegram;
                // When adding, a single AddElement telegram carries both the content and the
                // metadata. When updating, two telegrams are sent: SetElementContent, then
                // SetElementMetaData only if the content was accepted. Only the update path
                // broadcasts.
                if (addElement)
                {
                    var addTelegram = new Telegram(TelegramCommand.AddElement, Guid.NewGuid()) { [CommandParameter.Content] = str };
                    WriteMetaData(ref addTelegram);
                    var r2 = Provider.ExecuteSingle(this.RepositoryKind, addTelegram);
                    r2.Wait();
                    telegram = r2.Result;
                }
                else
                {
                    var t = Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid())
                    {
                        [RepositoryLineShapeProperties.ItemId] = this.ItemId.ToString(),
                        [CommandParameter.Content] = str
                    });
                    t.Wait();
                    telegram = t.Result;

                    if (telegram.Response != null)
                    {
                        if (telegram.Response == TelegramResponse.Ok)
                        {
                            var metaDataTelegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                            {
                                [RepositoryLineShapeProperties.ItemId] = this.ItemId.ToString()
                            };
                            WriteMetaData(ref metaDataTelegram);
                            var metaDataTask = Provider.ExecuteSingle(this.RepositoryKind, metaDataTelegram);
                            metaDataTask.Wait();
                            telegram = metaDataTask.Result;
                            if (telegram.Response != null)
                            {
                                if (telegram.Response == TelegramResponse.Ok)
                                {
                                    SendBroadcast(metaDataTelegram, RepositoryItemType);
                                }
                            }
                        }
                    }
                }

                // The last response received decides the result. An AccessDenied reason maps to
                // AccessDenied, and a null response or any other reason maps to Error.
                if (telegram.Response != null)
                {
                    if (telegram.Response == TelegramResponse.Ok)
                    {
                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        ErrorReason reason;
                        if (Enum.TryParse(telegram[ErrorParameter.Reason], out reason) && reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }
                        else
                        {
                            return RepositoryProviderResult.Error;
                        }
                    }
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }

            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Content and metadata are fetched one after the other. Only a successful content response
        /// leads to the metadata request. ParameterErrorNoContent on either response gives
        /// NoLineShape, and every other failure gives Error.
        /// </summary>
        private RepositoryProviderResult GetShapeData(out IShapeCollection shapeData)
        {
            shapeData = null;
            var m = Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
            m.Wait();
            var telegram = m.Result;
            Telegram metaData;
            string data;

            if (telegram.Response != null && telegram.Response == TelegramResponse.Ok)
            {
                data = telegram[CommandParameter.Content];
                var d = Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
                d.Wait();
                metaData = d.Result;
                
            }
            else
            {
                ErrorReason reason;
                if (Enum.TryParse(telegram[ErrorParameter.Reason], out reason) && reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoLineShape;
                }

                return RepositoryProviderResult.Error;
            }

            // If the metadata call succeeds but deserialization fails, shapeData is reset to null.
            // The code then checks the Ok metadata telegram for an error reason, and without one
            // it returns Error.
            if (metaData != null && metaData.Response != null)
            {
                if (metaData.Response == TelegramResponse.Ok)
                {
                    // IShapeCollection erst darnach, da MetaData wichtig sind
                    InitInternal(metaData);

                    shapeData = DependencyInjectionFactory.GetInstance<IShapeCollection>();

                    if (RepositoryItemBase.Deserialize(data, shapeData))
                    {
                        ImportMetaData(shapeData); //Änderung für Nicht shapeCollection gespeicherte MetaData

                        return RepositoryProviderResult.Ok;
                    }

                    shapeData = null;
                }

                ErrorReason reason;
                if (Enum.TryParse(metaData[ErrorParameter.Reason], out reason) && reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoLineShape;
                }

                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Virual function initializes the item and overwrites values stored in it.
        /// </summary>
        /// <param name="telegram">Information from server.</param>
        internal override bool Init(Telegram telegram)
        {
            // Delegates to InitInternal, so the base type's initialization path and the
            // constructors fill this item's fields the same way.
            return this.InitInternal(telegram);
        }
        #endregion


        #region Public static data

        /// <summary>
        /// Lets callers tell whether reading a metadata getter will cause a blocking server round
        /// trip.
        /// </summary>
        public bool IsInitializedMetaData => this.isInitializedMetaData;

        #endregion


        #region Internal static data

        /// <summary>
        /// Initializes the repository item with provided as parameter telegram. No called functions are 
        /// performed as the GetMetaData function.
        /// </summary>
        /// <param name="telegram">Protocol buffer.</param>
        internal bool InitInternal(Telegram telegram)
        {
            // Every enum value is checked, but only keys present in the telegram are applied. A
            // partial telegram therefore updates only the fields it carries and leaves the others
            // as they were. The method always returns true.
            var propertyNames = Enum.GetValues(typeof(RepositoryLineShapeProperties));

            foreach (RepositoryLineShapeProperties propertyName in propertyNames)
            {
                if (telegram[propertyName] != null)
                {
                    switch (propertyName)
                    {
                        case RepositoryLineShapeProperties.ItemId:
                            // Guid.TryParse writes Guid.Empty into the field when parsing fails,
                            // so an unreadable id clears itemId instead of keeping the old value.
                            if (!Guid.TryParse(telegram[RepositoryLineShapeProperties.ItemId], out this.itemId))
                            {
                                break;
                            }
                            break;
                        case RepositoryLineShapeProperties.ParentId:
                            // The parent id, like the item id, becomes Guid.Empty when parsing
                            // fails.
                            Guid.TryParse(telegram[RepositoryLineShapeProperties.ParentId], out this.parentId);
                            break;
                        case RepositoryLineShapeProperties.IsHiddenCps:
                            // bool.TryParse gives false for any text other than True or False,
                            // ignoring case. An unreadable flag therefore shows the item as not
                            // hidden.
                            bool.TryParse(telegram[RepositoryLineShapeProperties.IsHiddenCps], out bool isHiddenCps);
                            IsHiddenCps = isHiddenCps;
                            break;
                        case RepositoryLineShapeProperties.IsHiddenCpsDesign:
                            bool.TryParse(telegram[RepositoryLineShapeProperties.IsHiddenCpsDesign], out bool isHiddenCpsDesign);
                            IsHiddenCpsDesign = isHiddenCpsDesign;
                            break;
                        case RepositoryLineShapeProperties.IsHiddenCpsLite:
                            bool.TryParse(telegram[RepositoryLineShapeProperties.IsHiddenCpsLite], out bool isHiddenCpsLite);
                            IsHiddenCpsLite = isHiddenCpsLite;
                            break;
                        case RepositoryLineShapeProperties.ShareFilePath:
                            shareFilePath = telegram[RepositoryLineShapeProperties.ShareFilePath];
                            break;
                        case RepositoryLineShapeProperties.IsReadOnly:
                            // As with the hidden flags, an unreadable value makes the item
                            // writable.
                            bool.TryParse(telegram[RepositoryLineShapeProperties.IsReadOnly], out bool isReadOnly);
                            IsReadOnly = isReadOnly;
                            break;
                        case RepositoryLineShapeProperties.RecycleSourceId:
                            // Unlike the ids above, the recycle source changes only on a valid
                            // GUID. An empty or unreadable value keeps the previous one.
                            if (!String.IsNullOrEmpty(telegram[RepositoryLineShapeProperties.RecycleSourceId]))
                            {
                                if (Guid.TryParse(telegram[RepositoryLineShapeProperties.RecycleSourceId], out Guid value))
                                {
                                    recycleSourceId = value;
                                }
                            }
                            break;
                        case RepositoryLineShapeProperties.Name:
                            this.name = telegram[RepositoryLineShapeProperties.Name];
                            break;
                        case RepositoryLineShapeProperties.Description:
                            this.description = telegram[RepositoryLineShapeProperties.Description];
                            break;
                        case RepositoryLineShapeProperties.Thumbnail:
                            // Convert.FromBase64String throws a FormatException on text that is
                            // not valid Base64. This is the only key here whose bad value raises
                            // an exception instead of being skipped.
                            this.thumbnailStream = Convert.FromBase64String(telegram[RepositoryLineShapeProperties.Thumbnail]);
                            break;
                        case RepositoryLineShapeProperties.DateLastModify:
                            // Dates are sent as DateTime tick counts. A value that is not a number
                            // leaves the previous date unchanged.
                            if (long.TryParse(telegram[RepositoryLineShapeProperties.DateLastModify], out long ticksLastModify))
                            {
                                this.dateLastModify = new DateTime(ticksLastModify);
                            }
                            break;
                        case RepositoryLineShapeProperties.DateCreated:
                            if (long.TryParse(telegram[RepositoryLineShapeProperties.DateCreated], out long ticksCreated))
                            {
                                this.dateCreated = new DateTime(ticksCreated);
                            }
                            break;
                        case RepositoryLineShapeProperties.Author:
                            this.author = telegram[RepositoryLineShapeProperties.Author];
                            break;
                        case RepositoryLineShapeProperties.Processor:
                            this.processor = telegram[RepositoryLineShapeProperties.Processor];
                            break;
                        case RepositoryLineShapeProperties.AppVersion:
                            this.appVersion = telegram[RepositoryLineShapeProperties.AppVersion];
                            break;
                        case RepositoryLineShapeProperties.FileSchema:
                            this.fileSchema = telegram[RepositoryLineShapeProperties.FileSchema];
                            break;
                        case RepositoryLineShapeProperties.SortDescription:
                            // A sort value that is negative, too large or not a number is ignored,
                            // and the previous sortDescription is kept.
                            if (uint.TryParse(telegram[RepositoryLineShapeProperties.SortDescription], out uint sor))
                            {
                                sortDescription = sor;                           
                            }

                            break;
                        default:
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This is the awaited counterpart of LoadMetaData. Unlike LoadMetaData, it does not reset
        /// the cached image.
        /// </summary>
        public async Task<bool> LoadMetaDataAsync()
        {
            var telegram = Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
            await telegram;
            var resultTelegram = telegram.Result;
            if (resultTelegram.Response != null)
            {
                // Only an explicit non-Ok response counts as failure. A null response still marks
                // the metadata as loaded and is passed to InitInternal.
                if (resultTelegram.Response != TelegramResponse.Ok)
                {
                    return false;
                }
            }

            this.isInitializedMetaData = true;

            return InitInternal(telegram.Result);
        }

        public bool LoadMetaData()
        {
            // The cached image is dropped first, so the Thumbnail getter decodes the bytes that
            // this load may replace.
            this.thumbnail = null;
            var m = Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
            m.Wait();
            var telegram = m.Result;
            if (telegram.Response != null)
            {
                if (telegram.Response != TelegramResponse.Ok)
                {
                    return false;
                }
            }

            this.isInitializedMetaData = true;

            return InitInternal(m.Result);
        }

        /// <summary>
        /// This and the following getters share one rule: the first read loads the metadata. If
        /// that load fails, the flag stays false and every later read tries the server again.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.description;
            }

        }

        public ImageSource Thumbnail
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                // The decoded image is cached until a reload clears it. With no stored bytes, the
                // getter returns null.
                if (this.thumbnailStream != null && this.thumbnail == null)
                {
                    // The image is read as PNG from the stored bytes, and its first frame becomes
                    // the thumbnail.
                    PngBitmapDecoder bitmapDecoder = new PngBitmapDecoder(new MemoryStream(this.thumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnDemand);
                    this.thumbnail = bitmapDecoder.Frames[0];
                }

                return this.thumbnail;
            }
        }

        public byte[] ThumbnailStream
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.thumbnailStream;
            }
        }

        public DateTime? DateLastModify
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.dateLastModify;
            }
        }

        public DateTime? DateCreated
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.dateCreated;
            }
        }

        public string Author
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.author;
            }
        }

        public string Processor
        {
            get
            {
                if (this.isInitializedMetaData == false)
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
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.appVersion;
            }
        }

        public string FileSchema
        {
            get
            {
                if (this.isInitializedMetaData == false)
                {
                    this.LoadMetaData();
                }

                return this.fileSchema;
            }
        }
        #endregion

        #region private task 

        /// <summary>
        /// Fills this item's fields from a shape collection before it is written to the repository.
        /// The name and description come from the collection's metadata, and the schema version
        /// comes from the latest storage schema.
        /// </summary>
        private void ExtractMetaData(IShapeCollection shapeData)
        {
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();

            name = shapeData.MetaData.Name;
            description = shapeData.MetaData.Description;
            fileSchema = storageSchema.SchemaVersion;

            // The first history entry gives the creation date and the author, which is taken from
            // that entry's Processor. The last entry gives the modify date, processor and version.
            // With one entry, both roles come from the same item. An empty history keeps the
            // earlier values.
            if (shapeData.MetaData.ModificationHistory.Length > 0)
            {
                IModificationHistoryItem firstItem = shapeData.MetaData.ModificationHistory.First();
                if (firstItem != null)
                {
                    this.dateCreated = firstItem.Timestamp;
                    this.author = firstItem.Processor;
                }

                IModificationHistoryItem lastItem = shapeData.MetaData.ModificationHistory.Last();
                if (lastItem != null)
                {
                    this.dateLastModify = lastItem.Timestamp;
                    this.processor = lastItem.Processor;
                    this.appVersion = lastItem.Version;
                }
            }

            // Builds a temporary view model so that raster information can be computed for its
            // first single shape. It then renders a 64 by 64 thumbnail of the collection's first
            // single shape and stores it as interlaced PNG bytes.
            void innerAction()
            {
                var shapeCollectionViewModel = ViewModel.Factory.GetTemporaryPatternProjectViewModel(shapeData.PatternProject);
                var rasterCollection = shapeCollectionViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault();

                if (rasterCollection != null)
                {
                    DependencyInjectionFactory.GetInstance<IShapingLineShape>().SingleShapeBusiness.CalculateRasterInformation(rasterCollection);
                }

                // First throws if the collection has no single shapes, because LINQ's First needs
                // at least one element.
                var b = shapeData.GetSingleShapesOfAllGroups().First().CreateThumbnail(new Dimension<int>(64, 64));
                if (b != null)
                {
                    var encoder = new PngBitmapEncoder()
                    {
                        Interlace = PngInterlaceOption.On
                    };
                    encoder.Frames.Add(BitmapFrame.Create(b));
                    using (var stream = new MemoryStream())
                    {
                        encoder.Save(stream);
                        this.thumbnailStream = stream.GetBuffer();
                    }
                }
            }

            // thumbnail creation needs the UI thread

            if (ApplicationSettings.UIDispatcher != null && !ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Invoke is synchronous, so the thumbnail bytes are set before ExtractMetaData
                // goes on. With no dispatcher, or when already on the UI thread, the work runs
                // directly.
                ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, (Action)innerAction);
            }
            else
            {
                innerAction();
            }

            // The clone's project is marked unmodified after the view model work, so the
            // extraction does not leave it flagged as changed.
            shapeData.PatternProject.ResetModify();
        }

        /// <summary>
        /// Copies the item's repository name and description into a loaded collection, so the
        /// collection matches the index even if its embedded metadata differs.
        /// </summary>
        private void ImportMetaData(IShapeCollection shapeData)
        {
            if (shapeData == null) return;

            // Data-change events are switched off while the metadata is assigned, and the previous
            // setting is restored afterwards. Because the project's modified state is also reset,
            // the import does not count as a user edit.
            var dataChange = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            if (this.isInitializedMetaData == false)
            {
                this.LoadMetaData();
            }

            shapeData.MetaData.Name = Name;
            shapeData.MetaData.Description = Description;

            shapeData.PatternProject.ResetModify();

            ApplicationConfiguration.IsDataChangeEventEnabled = dataChange;
        }

        /// <summary>
        /// Writes only the item id, name, description, thumbnail, dates, author, processor, app
        /// version and file schema. The hidden flags, read-only flag, parent, share path, recycle
        /// source and sort order fall into the default branch and are not sent.
        /// </summary>
        internal bool WriteMetaData(ref Telegram telegram)
        {
            if (telegram != null)
            {
                var propertyNames = Enum.GetValues(typeof(RepositoryLineShapeProperties));

                foreach (RepositoryLineShapeProperties propertyName in propertyNames)
                {
                    switch (propertyName)
                    {
                        case RepositoryLineShapeProperties.ItemId:
                            telegram[RepositoryLineShapeProperties.ItemId] = itemId.ToString();
                            break;
                        case RepositoryLineShapeProperties.Name:
                            telegram[RepositoryLineShapeProperties.Name] = this.name;
                            break;
                        case RepositoryLineShapeProperties.Description:
                            telegram[RepositoryLineShapeProperties.Description] = this.description;
                            break;
                        case RepositoryLineShapeProperties.Thumbnail:
                            // The thumbnail and the two dates are added only when they are set.
                            // Other text fields are assigned even when null.
                            if (this.thumbnailStream != null)
                            {
                                telegram[RepositoryLineShapeProperties.Thumbnail] = Convert.ToBase64String(this.thumbnailStream);
                            }
                            break;
                        case RepositoryLineShapeProperties.DateLastModify:
                            if (this.dateLastModify != null)
                            {
                                telegram[RepositoryLineShapeProperties.DateLastModify] = this.dateLastModify.Value.Ticks.ToString();
                            }
                            break;
                        case RepositoryLineShapeProperties.DateCreated:
                            if (this.dateCreated != null)
                            {
                                telegram[RepositoryLineShapeProperties.DateCreated] = this.dateCreated.Value.Ticks.ToString();
                            }
                            break;
                        case RepositoryLineShapeProperties.Author:
                            telegram[RepositoryLineShapeProperties.Author] = this.author;
                            break;
                        case RepositoryLineShapeProperties.Processor:
                            telegram[RepositoryLineShapeProperties.Processor] = this.processor;
                            break;
                        case RepositoryLineShapeProperties.AppVersion:
                            telegram[RepositoryLineShapeProperties.AppVersion] = this.appVersion;
                            break;
                        case RepositoryLineShapeProperties.FileSchema:
                            telegram[RepositoryLineShapeProperties.FileSchema] = this.fileSchema;
                            break;
                        default:
                            break;
                    }
                }

                return true;
            }

            // A null telegram is the only case that returns false. Otherwise the telegram is
            // filled in place and true is returned.
            return false;
        }
        #endregion

    }
}
