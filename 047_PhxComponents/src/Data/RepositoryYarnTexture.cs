/*
 * Represents one yarn texture entry in a repository and talks to that repository only through the
 * provider, by sending telegrams and blocking on their results. Metadata such as name,
 * description, dates and thumbnail is cached in fields. These fields are filled from an init
 * telegram, or lazily by LoadMetaData the first time a getter runs, and are sent back by
 * WriteMetaData. Content is read by GetYarnTextureData and written by SetYarnTextureInRepository,
 * which first derives metadata and a thumbnail from the texture. When the share kind is involved,
 * rename, save, move and remove first check that the share is online and synchronized, then touch
 * the file under the share root, and then call UpdateSynchonizeShareRepository. Move chooses among
 * three local routines by the repository kinds of the current and target directories, or falls
 * back to a plain index change.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.Data.Repository;
using Phx.Components.Native;

namespace Phx.Components.Data;

/// <summary>
/// Repräsentiert das RepositoryYarnTexture-Element innerhalb des Repositories.
/// </summary>
[System.Diagnostics.DebuggerDisplay("RepositoryYarnTexture: {Name}, {ItemId}")]
internal class RepositoryYarnTexture : RepositoryItemBase, IRepositoryYarnTexture, IRepositoryItemBase
{
    /// <summary>
    /// Set by LoadMetaData or LoadMetaDataAsync unless the metadata request comes back with an
    /// explicit non-Ok response. Every metadata getter checks it and loads on first access, so a
    /// failed load is retried on each later access.
    /// </summary>
    private bool isInitializedMetaData;

    private string? _description;

    private string? _composition;

    /// <summary>
    /// Decoded image built lazily from thumbnailStream by the Thumbnail getter. LoadMetaData and
    /// ReloadRepositoryData set it to null so that it is decoded again from the current bytes.
    /// </summary>
    private System.Windows.Media.ImageSource thumbnail;

    /// <summary>
    /// PNG bytes of the thumbnail. They come either from the Thumbnail telegram field, decompressed
    /// in InitInternal, or from GenerateThumbnail. WriteMetaData compresses them and base64-encodes
    /// them on the way out.
    /// </summary>
    private byte[] thumbnailStream;

    private System.DateTime? dateLastModify;

    private System.DateTime? dateCreated;

    private string? _author;

    private string? _processor;

    private string? _appVersion;

    /// <summary>
    /// Filled from the IsValid field. A number is taken as is, a boolean true becomes 1 and false
    /// becomes -1. For example "3" gives 3 and "False" gives -1, while "x" gives 0 because
    /// int.TryParse writes 0 on failure and the bool parse also fails.
    /// </summary>
    private int validOfVersion;

    #region temp data

    /// <summary>
    /// Stays -1 until a Variant field is parsed in InitInternal or copied from the texture metadata
    /// by ExtractMetaData.
    /// </summary>
    private long variant = -1;

    /// <summary>
    /// Stays DataColor.Empty until a Color field parses or ExtractMetaData copies the texture's
    /// color.
    /// </summary>
    private DataColor color = DataColor.Empty;

    #endregion

    #region IRepositoryYarnTexture Members

    /// <summary>
    ///   Setzt den Namen des Items.
    /// </summary>
    /// <remarks>
    /// Verwenden Sie diese Methode, wenn der neue Name zum Zeitpunkt des Aufrufs bereits bekannt
    /// ist. <see cref="Name"/><br/>
    /// Der Aufruf dieser Methode sorgt zusätzlich dafür, dass der Broadcast ausgelöst wird. 
    /// Alternativ können Sie auch die Property <see cref="IRepositoryItemBase.Name"/> setzen.
    /// </remarks>
    /// <param name="value">Der neue Name</param>
    /// <returns>Das Ergebnis des Funktionsaufruf.</returns>
    public override RepositoryProviderResult SetName(string value)
    {
        // Read once, so that the share branch before the telegram and both synchronization updates
        // after it follow the same decision.
        var isShare = WritableRepositoryKind == RepositoryKind.Share;

        // Firmware and read-only items are refused before the name is validated or any repository
        // call is made.
        if (IsFirmware || IsReadOnly)
            return RepositoryProviderResult.AccessDenied;

        if (string.IsNullOrEmpty(value))
            return RepositoryProviderResult.InvalidName;

        // Name muss innerhalb der Kategorie eindeutig sein
        if (Directory.Items.Any(item => item.ItemId != itemId && item.Name == value))
            return RepositoryProviderResult.DuplicateName;

        // An unchanged name returns Ok without contacting the provider or touching the share file.
        if (name != value)
        {
            IYarnTextureData yarnTexture = null;

            // While a synchronization is running, the share checks and the file load are skipped.
            // yarnTexture then stays null and is fetched from the repository once the rename has
            // succeeded.
            if (isShare && !Provider.IsSynchonizeInProgress)
            {
                if (Provider.IsShareOffline)
                    return RepositoryProviderResult.Offline_OutOfSync;

                // Refreshes IsShareSynchonizeRequired, which the next line reads; the timeout out
                // value is not used.
                Provider.DoCheckShareSynchonizeRequired(out var timeout);
                if(Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // The absolute path is the share root and the stored relative shareFilePath joined
                // by plain string concatenation, with no separator added.
                var filePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                // file exists?
                if (!File.Exists(filePath))
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // Loads the share file so that its embedded metadata name can be changed;
                // SetYarnTextureData below writes it back to the same file.
                yarnTexture = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
                if (!yarnTexture.LoadFile(filePath))
                    return RepositoryProviderResult.Error;
                yarnTexture.MetaData.Name = value;
            }

            // Only the id and the new name are sent, so no other metadata field is changed by this
            // telegram.
            var telegram = new Telegram(TelegramCommand.SetElementMetaData, System.Guid.NewGuid())
            {
                [CommandParameter.ItemId] = itemId.ToString(),
                [RepositoryItemProperties.Name] = value
            };

            var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
            // Blocks the calling thread until the provider answers.
            resultTelegram.Wait();

            var resultTelegram2 = resultTelegram.Result;
            // A response without a value counts as failure, the same as an explicit error.
            if (resultTelegram2.Response.HasValue && resultTelegram2.Response.Value == TelegramResponse.Ok)
            {
                // The cached name is changed only after the repository accepted it, so on Error
                // the Name getter still returns the old value.
                name = value;

                SendBroadcast(telegram, RepositoryItemType);

                // Reports the metadata change to share synchronization before the content is
                // rewritten.
                if (isShare)
                {
                    Provider.UpdateSynchonizeShareRepository();
                }

                // For a non-share item, or during synchronization, the texture is read back from
                // the repository. ImportMetaData inside GetYarnTextureData copies the
                // already-updated Name into it, so that the following SetYarnTextureData stores
                // content whose metadata carries the new name.
                if (yarnTexture == null && GetYarnTextureData(out yarnTexture) != RepositoryProviderResult.Ok)
                    yarnTexture = null;
                if (yarnTexture != null)
                    SetYarnTextureData(yarnTexture);

                // Called a second time so that share synchronization also sees the file rewritten
                // by SetYarnTextureData.
                if (isShare)
                {
                    Provider.UpdateSynchonizeShareRepository();
                }

                return RepositoryProviderResult.Ok;
            }
            // Any response other than Ok leaves name, broadcast and share untouched.
            return RepositoryProviderResult.Error;
        }
        
        return RepositoryProviderResult.Ok;
    }

    /// <summary>
    /// ruft den Namen des YarnTextures ab (ggf. aus dem Repository nachladen)
    /// </summary>
    public override string Name
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return name;
        }
    }

    /// <summary>
    /// Verschieben
    /// </summary>
    /// <param name="newParentId">neuer Parent (Verzeichniss)</param>
    public override RepositoryProviderResult Move(Guid newParentId)
    {
        // YarnTexture-Verzeichnis ermitteln
        var newTargetDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;
        // The target must resolve to a RepositoryDirectory. An unknown id or an item of another
        // type gives DirectoryNotFound before any routine runs.
        if (newTargetDirectory == null)
        {
            return RepositoryProviderResult.DirectoryNotFound;
        }

        // May be null; it is checked below before any of the move routines is called.
        var currentDirectory = GetParent();

        // Share to share: moves the file inside the share, then remounts this instance in the
        // in-memory directory tree and sends ChangeIndex with the new parent. The item keeps its
        // id and stays in the same repository.
        RepositoryProviderResult MoveFromShareToShare()
        {
            if (IsFirmware || IsReadOnly) return RepositoryProviderResult.AccessDenied;
            // Moving into the current parent is a no-op that reports success.
            if (newParentId == ParentId) return RepositoryProviderResult.Ok;

            // Stays empty when the synchronization-in-progress case skips the file move.
            var newSharePath = string.Empty;

            if (!Provider.IsSynchonizeInProgress)
            {
                if (Provider.IsShareOffline)
                    return RepositoryProviderResult.Offline_OutOfSync;

                // Same online and synchronization gate as in SetName, run before the file is
                // touched.
                Provider.DoCheckShareSynchonizeRequired(out var timeout);
                if(Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // YarnTexture-Verzeichnis ermitteln
                var newShareDir = Provider.GetItem(newParentId) as RepositoryDirectory;
                if (newShareDir == null)
                {
                    return RepositoryProviderResult.DirectoryNotFound;
                }

                var oldFullPathFilename = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                // Target path is the directory's share path plus the file name of the current
                // share path. For example, a shareFilePath of "A\tex.shtf" gives "tex.shtf"
                // appended to the new directory's share path.
                newSharePath = newShareDir.GetSharePath(newShareDir) + Path.GetFileName(shareFilePath);

                // File-system errors become result codes: access problems give AccessDenied, bad
                // or overlong paths give InvalidName, and anything else gives Error. The
                // repository index has not been changed when these return.
                try
                {
                    File.Move(oldFullPathFilename, newSharePath); // Original löschen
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
                catch (System.Exception)
                {
                    return RepositoryProviderResult.Error;
                }
            }

            // Unmounts from the old directory and mounts into the new one only if the unmount
            // succeeded. The combined flag decides whether ChangeIndex is sent.
            var moveResult = ((RepositoryDirectory)Directory).UnmountItem(this);
            if (moveResult)
            {
                moveResult = newTargetDirectory.MountItem(this);
            }

            // Assigned whether or not the remount succeeded; only a successful remount goes on to
            // send ChangeIndex.
            ParentId = newParentId;

            if (moveResult)
            {
                var telegram = new Telegram(TelegramCommand.ChangeIndex, System.Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = itemId.ToString(),
                    [RepositoryItemProperties.ParentId] = parentId.ToString()
                };

                var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                resultTelegram.Wait();
                var resultTelegram2 = resultTelegram.Result;

                // Response is nullable, and comparing a null Response with Ok is false, so a
                // missing answer ends in Error.
                if (resultTelegram2.Response == TelegramResponse.Ok)
                {
                    SendBroadcast(telegram, this.RepositoryItemType);
                    // The new share location is recorded only after the repository index change
                    // succeeded.
                    SetShareFilePath(newSharePath);
                    Provider.UpdateSynchonizeShareRepository();
                    return RepositoryProviderResult.Ok;
                }
            }
            return RepositoryProviderResult.Error;
        }

        // Custom to share (any non-share source): writes the content as a new share file, removes
        // the element from the source repository, and recreates it in the target repository under
        // the same item id with its own AddElement and AddIndex.
        RepositoryProviderResult MoveFromCustomToShare()
        {
            if (IsFirmware || IsReadOnly) return RepositoryProviderResult.AccessDenied;
            if (newParentId == ParentId) return RepositoryProviderResult.Ok;

            var newSharePath = string.Empty;
            
            // Works on a clone of the current content. YarnTexture returns null on any load
            // failure, which ends the move with NoYarnTexture before anything is changed.
            var yarnTexture = YarnTexture?.PhxClone();
            if (yarnTexture == null)
            {
                return RepositoryProviderResult.NoYarnTexture;
            }

            if (!Provider.IsSynchonizeInProgress)
            {
                if (Provider.IsShareOffline)
                    return RepositoryProviderResult.Offline_OutOfSync;

                Provider.DoCheckShareSynchonizeRequired(out var timeout);
                if(Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                var newShareDirectoryPath = newTargetDirectory.GetSharePath(newTargetDirectory);

                // The file name comes from the texture's FilePath. A missing name becomes a new
                // GUID string, a ".sytf" ending is replaced by ".shtf", and a name not ending in
                // ".shtf" gets it appended. So "Wool.sytf" gives "Wool.shtf" and an empty name
                // gives "<guid>.shtf". Replace is case-sensitive while EndsWith is not, so
                // "Wool.SYTF" becomes "Wool.SYTF.shtf".
                var newShareFilename = Path.GetFileName(yarnTexture.MetaData.FilePath);
                if (string.IsNullOrEmpty(newShareFilename))
                {
                    newShareFilename = System.Guid.NewGuid().ToString();
                }

                if (newShareFilename.EndsWith(".sytf", StringComparison.OrdinalIgnoreCase))
                {
                    newShareFilename = newShareFilename.Replace(".sytf", ".shtf");
                }

                if (!newShareFilename.EndsWith(".shtf", StringComparison.OrdinalIgnoreCase))
                {
                    newShareFilename = newShareFilename + ".shtf";
                }
                // Concatenates the target directory's share path, the file name of this item's
                // current shareFilePath and the new file name.
                newSharePath = newShareDirectoryPath + Path.GetFileName(shareFilePath) + newShareFilename;

                // The latest storage schema is loaded so that SaveFile writes the share file in
                // that schema.
                var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storageSchema.LoadLatestSchema();

                try
                {
                    // FilePath in the clone is set before saving, so the stored content names its
                    // share location.
                    yarnTexture.MetaData.FilePath = newSharePath;
                    if (!yarnTexture.SaveFile(newSharePath, storageSchema, false))
                        return RepositoryProviderResult.Error;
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
                catch (System.Exception)
                {
                    return RepositoryProviderResult.Error;
                }
            }
            
            // remove yarn texture from old repository
            Telegram telegram;
            // Removes the content and then, if that worked, the index entry from the source
            // repository, and drops the item from the old directory's cache. The code goes on to
            // the add step whatever these removals return.
            var resultTelegram2 = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveElement, System.Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = ItemId.ToString() }).Result.Response;
            if (resultTelegram2 == TelegramResponse.Ok)
            {
                telegram = new Telegram(TelegramCommand.RemoveIndex, System.Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = ItemId.ToString() };
                resultTelegram2 = Provider.ExecuteSingle(RepositoryKind, telegram).Result.Response;
                if (resultTelegram2 == TelegramResponse.Ok)
                {
                    currentDirectory.RemoveItemFromCache(ItemId);
                }
            }

            // Move Data to new Folder
            var repositoryYarnTexture = new RepositoryYarnTexture(this.ItemId, Provider, newTargetDirectory.RepositoryKind)
            {
                ParentId = newTargetDirectory.ItemId,
                SortDescription = sortDescription
            };
            // The element was removed from the old repository above, so it is added as a new
            // element to the target repository; the share file has already been written.
            var result = repositoryYarnTexture.SetYarnTextureInRepository(yarnTexture, true);
            // Sends AddElement with content and metadata to the new object's repository kind. Any
            // failure result is returned as is, after the source removal has already happened.
            if (result != RepositoryProviderResult.Ok)
            {
                return result;
            }

            // Index entry built from the new object: id, item type, parent, the read-only and
            // hidden flags, and the sort description, all as strings.
            var telegram3 = new Telegram(TelegramCommand.AddIndex, System.Guid.NewGuid());
            // telegram5 and telegram3 refer to the same instance.
            var telegram5 = telegram3;
            telegram5[RepositoryYarnTextureProperties.ItemId] = repositoryYarnTexture.ItemId.ToString();
            telegram5[RepositoryYarnTextureProperties.RepositoryType] = repositoryYarnTexture.RepositoryItemType.ToString();
            telegram5[RepositoryYarnTextureProperties.ParentId] = repositoryYarnTexture.ParentId.ToString();
            telegram5[RepositoryYarnTextureProperties.IsReadOnly] = repositoryYarnTexture.IsReadOnly.ToString();
            telegram5[RepositoryYarnTextureProperties.IsHiddenCps] = repositoryYarnTexture.IsHiddenCps.ToString();
            telegram5[RepositoryYarnTextureProperties.IsHiddenCpsDesign] = repositoryYarnTexture.IsHiddenCpsDesign.ToString();
            telegram5[RepositoryYarnTextureProperties.IsHiddenCpsLite] = repositoryYarnTexture.IsHiddenCpsLite.ToString();
            telegram5[RepositoryYarnTextureProperties.SortDescription] = repositoryYarnTexture.SortDescription.ToString();

            // add
            var resultTelegram4 = Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, (telegram = telegram5)).Result;
            if (resultTelegram4.Response.HasValue && resultTelegram4.Response.Value == TelegramResponse.Ok)
            {
                // Mounts the existing instance into the target directory's tree, while the share
                // path below is stored on the new object.
                newTargetDirectory.MountItem(this);
                SendBroadcast(telegram, RepositoryItemType.YarnTexture);
                repositoryYarnTexture.SetShareFilePath(newSharePath);
                Provider.UpdateSynchonizeShareRepository();
                // Tells other processes through IInterProcessData that the texture with this id
                // changed.
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(yarnTexture.Id);

                return RepositoryProviderResult.Ok;
            }
            return RepositoryProviderResult.Error;
        }

        // Share to custom or Dalranix: deletes the share file, removes the element from the share
        // repository, and adds a copy under the same id to the Customer repository.
        RepositoryProviderResult MoveFromShareToCustom()
        {
            if (IsFirmware || IsReadOnly) return RepositoryProviderResult.AccessDenied;
            if (newParentId == ParentId) return RepositoryProviderResult.Ok;

            // Clone of the current content; null means it could not be loaded, and nothing has
            // been deleted yet at this point.
            var yarnTexture = YarnTexture?.PhxClone();
            if (yarnTexture == null)
            {
                return RepositoryProviderResult.NoYarnTexture;
            }

            if (!Provider.IsSynchonizeInProgress)
            {
                if (Provider.IsShareOffline)
                    return RepositoryProviderResult.Offline_OutOfSync;

                Provider.DoCheckShareSynchonizeRequired(out var timeout);
                if(Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // The share file is deleted before any repository change. File.Delete does not
                // throw for a missing file, and other I/O errors are mapped to result codes below.
                var Oldfile = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                try
                {
                    File.Delete(Oldfile); // Original löschen
                    // Clears FilePath so that the customer copy no longer refers to the share
                    // file.
                    yarnTexture.MetaData.FilePath = "";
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
                catch (System.Exception)
                {
                    return RepositoryProviderResult.Error;
                }
            }

            Telegram telegram;
            var resultTelegram2 = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveElement, System.Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = ItemId.ToString() }).Result.Response;
            if (resultTelegram2 == TelegramResponse.Ok)
            {
                telegram = new Telegram(TelegramCommand.RemoveIndex, System.Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = ItemId.ToString() };
                resultTelegram2 = Provider.ExecuteSingle(RepositoryKind, telegram).Result.Response;
                if (resultTelegram2 == TelegramResponse.Ok)
                {
                    currentDirectory.RemoveItemFromCache(ItemId);
                }
                // Synchronization is updated once RemoveElement succeeded, whatever the index
                // removal returned.
                Provider.UpdateSynchonizeShareRepository();
            }

            // Move Data to new Folder
            var repositoryYarnTexture = new RepositoryYarnTexture(this.ItemId, Provider, RepositoryKind.Customer)
            {
                ParentId = newTargetDirectory.ItemId,
                SortDescription = sortDescription
            };
            // Stores content and metadata as a new element in the Customer repository; a failure
            // is returned as is.
            var result = repositoryYarnTexture.SetYarnTextureInRepository(yarnTexture, true);
            if (result != RepositoryProviderResult.Ok)
            {
                return result;
            }

            var telegram3 = new Telegram(TelegramCommand.AddIndex, System.Guid.NewGuid());
            var telegram5 = telegram3;
            telegram5[RepositoryYarnTextureProperties.ItemId] = repositoryYarnTexture.ItemId.ToString();
            telegram5[RepositoryYarnTextureProperties.RepositoryType] = repositoryYarnTexture.RepositoryItemType.ToString();
            telegram5[RepositoryYarnTextureProperties.ParentId] = repositoryYarnTexture.ParentId.ToString();
            telegram5[RepositoryYarnTextureProperties.IsReadOnly] = repositoryYarnTexture.IsReadOnly.ToString();
            telegram5[RepositoryYarnTextureProperties.IsHiddenCps] = repositoryYarnTexture.IsHiddenCps.ToString();
            telegram5[RepositoryYarnTextureProperties.IsHiddenCpsDesign] = repositoryYarnTexture.IsHiddenCpsDesign.ToString();
            telegram5[RepositoryYarnTextureProperties.IsHiddenCpsLite] = repositoryYarnTexture.IsHiddenCpsLite.ToString();
            telegram5[RepositoryYarnTextureProperties.SortDescription] = repositoryYarnTexture.SortDescription.ToString();

            // add
            var resultTelegram4 = Provider.ExecuteSingle(RepositoryKind.Customer, (telegram = telegram5)).Result;
            if (resultTelegram4.Response.HasValue && resultTelegram4.Response.Value == TelegramResponse.Ok)
            {
                // Remounts this instance, broadcasts the AddIndex telegram and notifies other
                // processes, but only when AddIndex succeeded.
                newTargetDirectory.MountItem(this);

                SendBroadcast(telegram, RepositoryItemType.YarnTexture);
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(yarnTexture.Id);

                return RepositoryProviderResult.Ok;
            }
            return RepositoryProviderResult.Error;
        }

        // exit if something went wrong
        if (currentDirectory == null)
        {
            // Without a current directory none of the routines can run, so the method stops here.
            return RepositoryProviderResult.DirectoryNotFound;
        }

        // Dispatch: Share to Share and non-share to Share each have their own routine, and Share
        // to Customer or Dalranix uses MoveFromShareToCustom. Other pairs, such as Customer to
        // Customer, fall through to the plain index move below.
        if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind == RepositoryKind.Share) return MoveFromShareToShare();
        if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind != RepositoryKind.Share) return MoveFromCustomToShare();
        if (newTargetDirectory.RepositoryKind == RepositoryKind.Customer || newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix)
        {
            if (currentDirectory.RepositoryKind == RepositoryKind.Share) return MoveFromShareToCustom();
        }


        // YarnTexture-Verzeichnis ermitteln
        if (Provider.GetItem(newParentId) is RepositoryDirectory newDirectory)
        {
            // Within one repository only the in-memory tree and the index parent change; no
            // content is copied or rewritten.
            var moveResult = ((RepositoryDirectory)Directory).UnmountItem(this);
            if (moveResult)
            {
                moveResult = newDirectory.MountItem(this);
            }

            // Assigned before the ChangeIndex result is known; the telegram is sent only after a
            // successful remount.
            ParentId = newParentId;

            if (moveResult)
            {
                var telegram = new Telegram(TelegramCommand.ChangeIndex, System.Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = itemId.ToString(),
                    [RepositoryItemProperties.ParentId] = parentId.ToString()
                };

                var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                resultTelegram.Wait();
                var resultTelegram2 = resultTelegram.Result;

                // A missing response compares unequal to Ok and ends in Error.
                if (resultTelegram2.Response == TelegramResponse.Ok)
                {
                    SendBroadcast(telegram, this.RepositoryItemType);
                    return RepositoryProviderResult.Ok;
                }
            }
        }
        return RepositoryProviderResult.Error;
    }

    #endregion

    #region IRepositoryYarnTexture Members

    /// <summary>
    ///   Definiert die YarnTexture.
    /// </summary>
    public IYarnTextureData YarnTexture
    {
        // Each read runs GetYarnTextureData, which sends two telegrams and deserializes a fresh
        // instance. Any failure becomes null, so callers cannot tell a missing texture from an
        // error.
        get
        {
            if (GetYarnTextureData(out var yarnTextureData) == RepositoryProviderResult.Ok)
                return yarnTextureData;

            return null;
        }
    }

    /// <summary>
    ///   Ersetzt die YarnTexture.
    /// </summary>
    public RepositoryProviderResult SetYarnTextureData(IYarnTextureData yarnTexture)
    {
        // The texture's own Id, not this item's id, must resolve to a provider item, otherwise
        // NoYarnTexture is returned before anything is written.
        if (Provider.GetItem(yarnTexture.Id) == null)
            return RepositoryProviderResult.NoYarnTexture;

        // For the share kind, the existing file must be present and is overwritten with the latest
        // schema before the repository is updated. An I/O error returns before the repository is
        // touched.
        if (WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
        {
            Provider.DoCheckShareSynchonizeRequired(out var timeout);
            // An offline share, or a pending synchronization that is not running yet, gives
            // Offline_OutOfSync.
            if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress))
            {
                return RepositoryProviderResult.Offline_OutOfSync;
            }

            var filePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
            // file exists?
            if (!File.Exists(filePath))
            {
                return RepositoryProviderResult.Offline_OutOfSync;
            }

            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();

            try
            {
                if (!yarnTexture.SaveFile(filePath, storageSchema, false))
                    return RepositoryProviderResult.Error;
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
            catch (System.Exception)
            {
                return RepositoryProviderResult.Error;
            }
        }

        // Replaces the existing element's content and metadata (addElement false) in this item's
        // RepositoryKind.
        var repoProviderResult = SetYarnTextureInRepository(yarnTexture, false);

        // Other processes are notified only when the repository update succeeded.
        if(repoProviderResult == RepositoryProviderResult.Ok)
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(yarnTexture.Id);
        }
        return repoProviderResult;
    }

    #region delete

    /// <summary>
    /// Lösche das gesamte YarnTexture aus der Repository
    /// </summary>
    /// <returns>true wenn erfolgreich</returns>
    public override RepositoryProviderResult Remove()
    {
        // Firmware and read-only items cannot be removed.
        if (IsFirmware || IsReadOnly) return RepositoryProviderResult.AccessDenied;
        
        // For the share kind, the share file is deleted first. If it is already missing, removal
        // simply goes on with the repository.
        if (WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
        {
            Provider.DoCheckShareSynchonizeRequired(out var timeout);
            if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress))
            {
                return RepositoryProviderResult.Offline_OutOfSync;
            }

            // check if file exists
            var filePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath); // Original löschen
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
                catch (System.Exception)
                {
                    return RepositoryProviderResult.Error;
                }
            }
        }
        // Removes the content and then the index from the writable repository. Broadcast,
        // synchronization and cache removal happen only when both succeeded.
        var telegram0 = new Telegram(TelegramCommand.RemoveElement, System.Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = ItemId.ToString() };
        var resultTelegram2 = Provider.ExecuteSingle(WritableRepositoryKind, telegram0).Result.Response;
        if (resultTelegram2 == TelegramResponse.Ok)
        {
            var telegram = new Telegram(TelegramCommand.RemoveIndex, System.Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = ItemId.ToString() };
            resultTelegram2 = Provider.ExecuteSingle(WritableRepositoryKind, telegram).Result.Response;
            if (resultTelegram2 == TelegramResponse.Ok)
            {
                SendBroadcast(telegram, RepositoryItemType.YarnTexture);
                if (WritableRepositoryKind == RepositoryKind.Share)
                {
                    Provider.UpdateSynchonizeShareRepository();
                }
                // GetParent may return null, in which case no cache is updated.
                GetParent()?.RemoveItemFromCache(ItemId);

                return RepositoryProviderResult.Ok;
            }
        }


        return RepositoryProviderResult.Error;
    }

    #endregion of Delete

    #endregion

    #region Constructor

    /// <summary>
    ///   Constructor
    /// </summary>
    /// <param name="telegram">InittTelegramm</param>
    /// <param name="provider">RepositoryProvider</param>
    /// <param name="kind">RepositoryKind</param>
    internal RepositoryYarnTexture(Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
        : base(RepositoryItemType.YarnTexture, kind)
    {
        // Fills the cached fields from the telegram. isInitializedMetaData stays false, so the
        // first metadata getter still loads from the repository.
        this.Provider = provider;
        InitInternal(telegram);
    }

    /// <summary>
    ///   Constructor
    /// </summary>
    /// <param name="yarnTextureId">GUID of the YarnTexture to initianlize</param>
    /// <param name="provider">RepositoryProvider</param>
    /// <param name="kind">RepositoryKind</param>
    internal RepositoryYarnTexture(Guid yarnTextureId, RepositoryProvider provider, RepositoryKind kind)
        : base(RepositoryItemType.YarnTexture, kind)
    {
        // Only the id is set; all metadata is loaded on demand or written later through
        // SetYarnTextureInRepository.
        this.Provider = provider;
        itemId = yarnTextureId;
    }

    #endregion

    /// <summary>
    /// Liefert den Inhalt des Elements als Byte-Array.
    /// </summary>
    public RepositoryProviderResult GetRawFileStream(out byte[] caAsFileStream)
    {
        // Stays null for every result other than Ok.
        caAsFileStream = null;
        var telegram = new Telegram(TelegramCommand.GetElementContent, System.Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() };

        var response = Provider.ExecuteSingle(RepositoryKind, telegram);
        response.Wait();
        var telegramResult = response.Result;

        if (telegramResult.Response.HasValue && telegramResult.Response.Value == TelegramResponse.Ok)
        {
            // The element content travels base64-encoded in the Content parameter and is decoded
            // into raw bytes here.
            caAsFileStream =
                System.Convert.FromBase64String(telegramResult[CommandParameter.Content]);

            caAsFileStream =
                System.Convert.FromBase64String(telegramResult[CommandParameter.Content]);
            return RepositoryProviderResult.Ok;
        }

        // A ParameterErrorNoContent reason gets its own result code; every other failure,
        // including an unparsable reason, is Error.
        if (System.Enum.TryParse(telegramResult[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.ParameterErrorNoContent)
        {
            return RepositoryProviderResult.NoColorArrangement;
        }
        
        return RepositoryProviderResult.Error;
    }

    /// <summary>
    ///   Überschreibt die Methode <see cref="IRepositoryItemBase.ReloadRepositoryData"/>.
    /// </summary>
    public override bool ReloadRepositoryData()
    {
        // The base reload runs first. Only if it succeeds is the cached image dropped and the
        // metadata fetched again.
        if (base.ReloadRepositoryData())
        {
            // remove thumbnail from cache
            thumbnail = null;

            // The result is LoadMetaData's: false only for an explicit non-Ok response.
            return LoadMetaData();
        }

        return false;
    }

    /// <summary>
    /// Aktualisiert die Daten in der Repository
    /// </summary>
    /// <param name="value">neues YarnTexture</param>
    /// <returns>true bei erfolg</returns>
    internal RepositoryProviderResult SetYarnTextureInRepository(IYarnTextureData value, bool addElement)
    {
        // A null value returns Ok without sending any telegram.
        if (value != null)
        {
            // Works on a clone: the key is set to Key16.Empty and the selected color variant is
            // reset before serialization, so the caller's instance keeps both.
            var cleanYarnTexture = value.PhxClone();
            cleanYarnTexture.Key = Key16.Empty;
            cleanYarnTexture.YarnColorCollectionData.ResetSelectedColorVariant();
            // Apply Data to MetaData
            ExtractMetaData(cleanYarnTexture);

            // The serialized clone is what both the add path and the update path send as Content.
            var serializeElement = RepositoryItemBase.Serialize(cleanYarnTexture);


            Telegram telegram;

            // Add path: a single AddElement telegram carries the content and the full metadata. No
            // broadcast is sent here, so callers such as Move broadcast their own index telegram.
            if (addElement)
            {
                var telegram1 = new Telegram(TelegramCommand.AddElement, System.Guid.NewGuid());
                // telegram1, telegram2 and telegram all refer to the same instance, so
                // WriteMetaData fills the telegram that is sent.
                var telegram2 = telegram1;
                telegram2[CommandParameter.Content] = serializeElement;
                telegram = telegram2;

                WriteMetaData(telegram);
                telegram = Provider.ExecuteSingle(RepositoryKind, telegram1).Result;
            }
            else
            {
                // Update path: the content goes first, and the metadata is sent only if the
                // content was accepted. A broadcast follows only when the metadata telegram also
                // succeeded.
                var resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.SetElementContent, System.Guid.NewGuid()) { [RepositoryYarnTextureProperties.ItemId] = ItemId.ToString(), [CommandParameter.Content] = serializeElement });
                resultTelegram.Wait();
                telegram = resultTelegram.Result;

                if (telegram.Response.HasValue && telegram.Response.Value == TelegramResponse.Ok)
                {
                    var telegram2 = new Telegram(TelegramCommand.SetElementMetaData, System.Guid.NewGuid()) { [RepositoryYarnTextureProperties.ItemId] = ItemId.ToString() };
                    WriteMetaData(telegram2);

                    telegram = Provider.ExecuteSingle(RepositoryKind, telegram2).Result;

                    if (telegram.Response.HasValue && telegram.Response.Value == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram2, this.RepositoryItemType);
                    }
                }
            }

            // The outcome comes from the last telegram that was sent. An AccessDenied reason is
            // mapped to its own code, and a missing response or any other reason gives Error.
            if (telegram.Response.HasValue)
            {
                if (telegram.Response.Value == TelegramResponse.Ok)
                {
                    return RepositoryProviderResult.Ok;
                }

                if (System.Enum.TryParse(telegram[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.AccessDenied)
                {
                    return RepositoryProviderResult.AccessDenied;
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }
            return RepositoryProviderResult.Error;
        }
        return RepositoryProviderResult.Ok;
    }

    #region private methods

    /// <summary>
    /// Two requests: the content first, then the metadata. Init refreshes the cached fields from
    /// the metadata telegram before the content is deserialized and the metadata is imported into
    /// it.
    /// </summary>
    private RepositoryProviderResult GetYarnTextureData(out IYarnTextureData yarnTexture)
    {
        yarnTexture = null;

        var telegram = new Telegram(TelegramCommand.GetElementContent, System.Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() };

        var resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
        resultTelegram.Wait();
        var telegramResult = resultTelegram.Result;

        if (telegramResult.Response.HasValue && telegramResult.Response.Value == TelegramResponse.Ok)
        {
            var strYarnTexture = telegramResult[CommandParameter.Content];

            var telegram2 = new Telegram(TelegramCommand.GetElementMetaData, System.Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() };

            var telegram1 = Provider.ExecuteSingle(RepositoryKind, telegram2).Result;
            // Both a null telegram and a response without a value end in Error.
            if (telegram1 != null && telegram1.Response.HasValue)
            {
                if (telegram1.Response.Value == TelegramResponse.Ok)
                {
                    // Init updates the fields but does not set isInitializedMetaData, so
                    // ImportMetaData may still send its own metadata request.
                    Init(telegram1);

                    yarnTexture = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
                    if (Deserialize(strYarnTexture, yarnTexture))
                    {
                        ImportMetaData(ref yarnTexture);

                        // Sort index reset to 0 for every texture returned from here.
                        yarnTexture.MetaData.SortIndexForToolWindowsInProject = 0;
                        return RepositoryProviderResult.Ok;
                    }
                }

                // Reached both for a non-Ok metadata response and for an Ok response whose content
                // does not deserialize; only the Reason field decides the result code.
                if (System.Enum.TryParse(telegram1[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoYarnTexture;
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }

            return RepositoryProviderResult.Error;
        }

        // No YarnTexture available
        if (System.Enum.TryParse(telegramResult[ErrorParameter.Reason], out ErrorReason reason2) && reason2 == ErrorReason.ParameterErrorNoContent)
        {
            return RepositoryProviderResult.NoYarnTexture;
        }
        
        return RepositoryProviderResult.Error;
    }

    #endregion

    #region Meta Data

    /// <summary>
    /// Shared entry point for base-class initialization and for GetYarnTextureData, LoadMetaData
    /// and LoadMetaDataAsync.
    /// </summary>
    internal override bool Init(Telegram telegram)
    {
        return InitInternal(telegram);
    }

    /// <summary>
    /// Gibt an, ob die <see cref="IRepositoryYarnTexture.MetaData"/> initialisiert wurden.
    /// </summary>
    public bool IsInitializedMetaData => isInitializedMetaData;

    /// <summary>
    /// Walks every enum value and skips fields that are absent (null), so a partial telegram
    /// updates only what it carries. TryParse writes its default on failure, so a present but
    /// unparsable ItemId or ParentId becomes Guid.Empty and a bad flag becomes false. Always
    /// returns true.
    /// </summary>
    internal bool InitInternal(Telegram telegram)
    {
        foreach (RepositoryYarnTextureProperties property in System.Enum.GetValues(typeof(RepositoryYarnTextureProperties)))
        {
            if (telegram[property] is null)
                continue;

            switch (property)
            {
                case RepositoryYarnTextureProperties.ItemId:
                    System.Guid.TryParse(telegram[RepositoryYarnTextureProperties.ItemId], out itemId);
                    break;
                case RepositoryYarnTextureProperties.ParentId:
                    System.Guid.TryParse(telegram[RepositoryYarnTextureProperties.ParentId], out parentId);
                    break;
                case RepositoryYarnTextureProperties.IsHiddenCps:   
                    bool.TryParse(telegram[RepositoryYarnTextureProperties.IsHiddenCps], out var isHidenCps);
                    IsHiddenCps = isHidenCps;
                    break;
                case RepositoryYarnTextureProperties.IsHiddenCpsDesign:
                    bool.TryParse(telegram[RepositoryYarnTextureProperties.IsHiddenCpsDesign], out var isHidenCpsDesign);
                    IsHiddenCpsDesign = isHidenCpsDesign;
                    break;
                case RepositoryYarnTextureProperties.IsHiddenCpsLite:
                    bool.TryParse(telegram[RepositoryYarnTextureProperties.IsHiddenCpsLite], out var isHidenCpsLite);
                    IsHiddenCpsLite = isHidenCpsLite;
                    break;
                case RepositoryYarnTextureProperties.IsReadOnly:
                    bool.TryParse(telegram[RepositoryYarnTextureProperties.IsReadOnly], out var isReadOnly);
                    IsReadOnly = isReadOnly;
                    break;
                case RepositoryYarnTextureProperties.RecycleSourceId:
                    // Assigned only when non-empty and a valid GUID, so any other value keeps the
                    // previous recycleSourceId.
                    if(!string.IsNullOrEmpty(telegram[RepositoryYarnTextureProperties.RecycleSourceId]) && 
                        System.Guid.TryParse(telegram[RepositoryYarnTextureProperties.RecycleSourceId], out var recycleSourceId))
                    {
                        this.recycleSourceId = recycleSourceId;
                    }
                    break;
                case RepositoryYarnTextureProperties.Name:
                    name = telegram[RepositoryYarnTextureProperties.Name];
                    break;
                case RepositoryYarnTextureProperties.ShareFilePath:
                    shareFilePath = telegram[RepositoryYarnTextureProperties.ShareFilePath];
                    break;
                case RepositoryYarnTextureProperties.Description:
                    _description = telegram[RepositoryYarnTextureProperties.Description];
                    break;
                case RepositoryYarnTextureProperties.Composition:
                    _composition = telegram[RepositoryYarnTextureProperties.Composition];
                    break;
                case RepositoryYarnTextureProperties.Thumbnail:
                    // Reverses WriteMetaData's encoding: base64 decode, then decompress into PNG
                    // bytes.
                    thumbnailStream = CompressionHelper.Decompress(Convert.FromBase64String(telegram[RepositoryYarnTextureProperties.Thumbnail]));
                    break;
                case RepositoryYarnTextureProperties.DateLastModify:
                    // Inside the loop, continue works like break here. An unparsable value leaves
                    // the previous date, while a parsed value is read as ticks, so "0" gives
                    // DateTime.MinValue.
                    if (!long.TryParse(telegram[RepositoryYarnTextureProperties.DateLastModify], out var lastModify))
                        continue;
                    dateLastModify = new System.DateTime(lastModify);
                    break;
                case RepositoryYarnTextureProperties.DateCreated:
                    if (!long.TryParse(telegram[RepositoryYarnTextureProperties.DateCreated], out var created))
                        continue;
                    dateCreated = new System.DateTime(created);
                    break;
                case RepositoryYarnTextureProperties.Author:
                    _author = telegram[RepositoryYarnTextureProperties.Author];
                    break;
                case RepositoryYarnTextureProperties.Processor:
                    _processor = telegram[RepositoryYarnTextureProperties.Processor];
                    break;
                case RepositoryYarnTextureProperties.AppVersion:
                    _appVersion = telegram[RepositoryYarnTextureProperties.AppVersion];
                    break;
                case RepositoryYarnTextureProperties.IsValid:
                    // Accepts both the integer form written by WriteMetaData and a boolean form.
                    if (!int.TryParse(telegram[RepositoryYarnTextureProperties.IsValid], out validOfVersion))
                    {
                        if (bool.TryParse(telegram[RepositoryYarnTextureProperties.IsValid], out var validity))
                            validOfVersion = validity ? 1 : -1;
                    }
                    break;
                case RepositoryYarnTextureProperties.Variant:
                    // A failed parse leaves variant at 0, because long.TryParse writes 0.
                    long.TryParse(telegram[RepositoryYarnTextureProperties.Variant], out variant);
                    break;
                case RepositoryYarnTextureProperties.Color:
                    // Any exception from reading or parsing the color is swallowed, leaving the
                    // previous color.
                    try
                    {
                        color = DataColor.FromHex(telegram[RepositoryModuleArrangeElementProperties.Color]);
                    }
                    catch { }
                    break;
                case RepositoryYarnTextureProperties.SortDescription:
                    // A failed parse keeps the previous sortDescription.
                    if (uint.TryParse(telegram[RepositoryYarnTextureProperties.SortDescription], out var sortDescription))
                        this.sortDescription = sortDescription;
                    break;
            }
        }
        return true;
    }

    /// <summary>
    ///   Lädt die <see cref="IRepositoryYarnTexture.MetaData"/> nach.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> LoadMetaDataAsync()
    {
        // Awaits the provider instead of blocking, but otherwise follows LoadMetaData, except that
        // the cached image is not cleared.
        var resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, System.Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });

        await resultTelegram;

        var telegram = resultTelegram.Result;

        // Only an explicit non-Ok response returns false; a response without a value counts as
        // success.
        if (telegram.Response.HasValue && telegram.Response.Value != TelegramResponse.Ok)
            return false;

        // The flag is set before Init runs, and Init always returns true, so success here means
        // the metadata is considered loaded.
        isInitializedMetaData = true;

        return Init(resultTelegram.Result);
    }

    /// <summary>
    ///   Lädt die MetaData nach.
    /// </summary>
    public bool LoadMetaData()
    {
        // remove thumbnail from cache
        thumbnail = null;

        // Sends GetElementMetaData and blocks the calling thread until the answer arrives.
        var resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, System.Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
        resultTelegram.Wait();
        var telegram = resultTelegram.Result;

        // An explicit error keeps the flag false and the fields unchanged; a response without a
        // value is treated as loaded.
        if (telegram.Response.HasValue && telegram.Response.Value != TelegramResponse.Ok)
            return false;

        isInitializedMetaData = true;

        return Init(resultTelegram.Result);
    }

    /// <summary>
    /// Like the other metadata getters, it loads on first access. After a failed load each access
    /// sends another blocking request.
    /// </summary>
    public string Description
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return _description;
        }
    }

    /// <summary>
    /// Returns whatever the last metadata load or ExtractMetaData left; it may be null if the
    /// telegram never carried a Composition field.
    /// </summary>
    public string Composition
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return _composition;
        }
    }

    /// <summary>
    ///   Thumbnail des yarn texture
    /// </summary>
    /// <returns>ImageSource</returns>
    public ImageSource Thumbnail
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            // Decoded only when bytes exist and no image is cached; the PNG decoder reads from a
            // MemoryStream over the bytes and the first frame is used.
            if (thumbnailStream != null && thumbnail == null)
            {
                var decoder =
                    new PngBitmapDecoder(new MemoryStream(thumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                thumbnail = decoder.Frames[0];
            }
            return thumbnail;
        }
    }

    /// <summary>
    ///   Thumbnail des yarn texture
    /// </summary>
    /// <returns>thumbnailStream</returns>
    public byte[] ThumbnailStream
    {
        // Returns the cached byte array itself after an on-demand load.
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return thumbnailStream;
        }
    }

    /// <summary>
    ///   Änderungsdatum
    /// </summary>
    public DateTime? DateLastModify
    {
        // Filled from ticks in the telegram, or from the last history entry in ExtractMetaData.
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return dateLastModify;
        }
    }

    /// <summary>
    ///   Datum der Erstellung
    /// </summary>
    public DateTime? DateCreated
    {
        // Filled from ticks in the telegram, or from the first history entry in ExtractMetaData.
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return dateCreated;
        }
    }

    /// <summary>
    ///   Author
    /// </summary>
    /// <returns>Author der First Version</returns>
    public string Author
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return _author;
        }
    }

    /// <summary>
    ///   Prozessor des MetaData
    /// </summary>
    /// <returns>Prozessor der last Version</returns>
    public string Processor
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return _processor;
        }
    }

    /// <summary>
    ///   Application Version
    /// </summary>
    /// <returns>Die Version, mit der das YarnTexture erstellt oder zuletzt bearbeitet wurde. (2 Digits)</returns>
    public string AppVersion
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return _appVersion;
        }
    }

    /// <summary>
    /// Follows the IsValid rule described at the field: 1 or -1 from a boolean, the integer as
    /// sent, or 0 if unparsable.
    /// </summary>
    public int ValidOfVersion
    {
        get
        {
            // lade MetaData nach
            if (!isInitializedMetaData)
                LoadMetaData();

            return validOfVersion;
        }
    }

    /// <summary>
    /// Returns -1 until some metadata source has supplied a variant.
    /// </summary>
    public long Variant
    {
        get
        {
            if (!isInitializedMetaData)
                LoadMetaData();

            return variant;
        }
    }

    public DataColor Color
    {
        get
        {
            if (!isInitializedMetaData)
                LoadMetaData();

            return color;
        }
    }

    /// <summary>
    /// Copies metadata from the texture into the cached fields before serialization. Firmware
    /// textures get an empty name. Dates start at now and authorship fields start empty. The first
    /// history entry supplies creation date and author, and the last supplies modify date,
    /// processor and version, so a single-entry history fills all of them from that one entry.
    /// </summary>
    private void ExtractMetaData(IYarnTextureData yarnTexture)
    {
        // Apply Data to MetaData
        name = yarnTexture.MetaData.IsFirmware ? string.Empty : yarnTexture.MetaData.Name;
        _description = yarnTexture.MetaData.Description;
        _composition = yarnTexture.MetaData.Composition;
        variant = yarnTexture.MetaData.Variant;
        color = yarnTexture.MetaData.Color;

        dateLastModify = DateTime.Now;
        dateCreated = DateTime.Now;
        _author = string.Empty;
        _processor = string.Empty;
        _appVersion = string.Empty;


        // read MetaData
        if (yarnTexture.MetaData.ModificationHistory.Count > 0)
        {
            // Null entries are skipped, leaving the defaults set above.
            var itemFirst = yarnTexture.MetaData.ModificationHistory.First();
            if (itemFirst != null)
            {
                dateCreated = itemFirst.Timestamp;
                _author = itemFirst.Processor;
            }

            var itemLast = yarnTexture.MetaData.ModificationHistory.Last();
            if (itemLast != null)
            {
                dateLastModify = itemLast.Timestamp;
                _processor = itemLast.Processor;
                _appVersion = itemLast.Version;
            }
        }
        else
        {
            // With no history, DateLastModify becomes default DateTime (0 ticks) while DateCreated
            // keeps now.
            dateLastModify = new DateTime();
            _processor = string.Empty;
            _appVersion = string.Empty;
        }

        // Create Thumbnail
        if (UIDispatcher == null || UIDispatcher.CheckAccess())
        {
            GenerateThumbnail(yarnTexture);
            return;
        }

        // When a dispatcher exists and this is not its thread, the thumbnail is built on the
        // dispatcher thread through a blocking Invoke.
        UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => GenerateThumbnail(yarnTexture)));
    }

    /// <summary>
    /// Copies name, description and composition from the cached metadata into the texture and marks
    /// it IsFromDb. Data-change events are switched off during the copy and then restored to their
    /// previous state.
    /// </summary>
    private void ImportMetaData(ref IYarnTextureData yarnTextureData)
    {
        if (yarnTextureData != null)
        {
            // Apply Data to MetaData
            var eventState = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            // load MetaData
            if (!isInitializedMetaData)
                LoadMetaData();

            // The getters used here may send a metadata request if the metadata has not been
            // loaded yet.
            yarnTextureData.MetaData.Name = Name;
            yarnTextureData.MetaData.Description = Description;
            yarnTextureData.MetaData.Composition = Composition;
            yarnTextureData.MetaData.IsFromDb = true;

            ApplicationConfiguration.IsDataChangeEventEnabled = eventState;
        }
    }

    /// <summary>
    /// Writes the cached metadata into the given telegram. Fields not handled in the switch, such
    /// as ParentId, the flags, ShareFilePath and SortDescription, are not written by this method.
    /// Dates go out as ticks and the color as hex, matching what InitInternal parses. A null
    /// telegram returns false.
    /// </summary>
    internal bool WriteMetaData(Telegram telegram)
    {
        if (telegram == null)
            return false;

        foreach (RepositoryYarnTextureProperties property in Enum.GetValues(typeof(RepositoryYarnTextureProperties)))
        {
            switch (property)
            {
                case RepositoryYarnTextureProperties.ItemId:
                    telegram[RepositoryYarnTextureProperties.ItemId] = itemId.ToString();
                    break;
                case RepositoryYarnTextureProperties.Name:
                    telegram[RepositoryYarnTextureProperties.Name] = name;
                    break;
                case RepositoryYarnTextureProperties.Description:
                    telegram[RepositoryYarnTextureProperties.Description] = _description;
                    break;
                case RepositoryYarnTextureProperties.Composition:
                    telegram[RepositoryYarnTextureProperties.Composition] = _composition;
                    break;
                case RepositoryYarnTextureProperties.Thumbnail:
                    // The thumbnail and both dates are written only when set, so an absent value
                    // leaves that field out of the telegram.
                    if (thumbnailStream != null)
                        telegram[RepositoryYarnTextureProperties.Thumbnail] = Convert.ToBase64String(CompressionHelper.Compress(thumbnailStream));
                    break;
                case RepositoryYarnTextureProperties.DateLastModify:
                    if (dateLastModify != null)
                        telegram[RepositoryYarnTextureProperties.DateLastModify] = dateLastModify.Value.Ticks.ToString();
                    break;
                case RepositoryYarnTextureProperties.DateCreated:
                    if (dateCreated != null)
                        telegram[RepositoryYarnTextureProperties.DateCreated] = dateCreated.Value.Ticks.ToString();
                    break;
                case RepositoryYarnTextureProperties.Author:
                    telegram[RepositoryYarnTextureProperties.Author] = _author;
                    break;
                case RepositoryYarnTextureProperties.Processor:
                    telegram[RepositoryYarnTextureProperties.Processor] = _processor;
                    break;
                case RepositoryYarnTextureProperties.IsValid:
                    telegram[RepositoryYarnTextureProperties.IsValid] = validOfVersion.ToString();
                    break;
                case RepositoryYarnTextureProperties.Variant:
                    telegram[RepositoryYarnTextureProperties.Variant] = variant.ToString();
                    break;
                case RepositoryYarnTextureProperties.Color:
                    telegram[RepositoryYarnTextureProperties.Color] = color.ToHex();
                    break;
                case RepositoryYarnTextureProperties.AppVersion:
                    telegram[RepositoryYarnTextureProperties.AppVersion] = _appVersion;
                    break;
            }
        }
        return true;
    }

    #endregion

    /// <summary>
    /// Renders a 64 by 64 preview through IYarnThumbnailGenerator2, encodes it as interlaced PNG
    /// and stores the bytes in thumbnailStream. A null image leaves the previous bytes in place.
    /// </summary>
    private void GenerateThumbnail(IYarnTextureData yarnTexture)
    {
        // Create Thumbnail
        var thumbnailData = DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();

        // Generate bitmap source
        var imageSource = thumbnailData.CreateBitmapSource(64, 64, yarnTexture, -1);

        if (imageSource != null)
        {
            // convert to png
            var encoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
            encoder.Frames.Add(BitmapFrame.Create(imageSource));

            // make memorystream from png image
            using (var memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                // The underlying buffer of the stream becomes the thumbnail bytes that
                // WriteMetaData later compresses.
                thumbnailStream = memoryStream.GetBuffer();
            }
        }
    }
}
