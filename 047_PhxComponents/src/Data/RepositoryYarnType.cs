using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.Data
{
    /// <summary>
    /// Showing Name in the debugger evaluates the property, which sends a metadata request when
    /// metadata has not been loaded yet.
    /// </summary>
    [DebuggerDisplay("RepositoryYarnType: {Name}, {ItemId}")]
    internal  class RepositoryYarnType : RepositoryItemBase, IRepositoryYarnType
    {
        /// <summary>
        /// Set to true only by LoadMetaData and LoadMetaDataAsync once a response arrives that is
        /// Ok or carries no response value; every lazy getter checks it, and a failed load leaves
        /// it false so the next read tries again.
        /// </summary>
        private bool isInitializedMetaData = false;

        /// <summary>
        /// These metadata fields mirror telegram properties: InitInternal and ExtractMetaData fill
        /// them, WriteMetaData sends them, and the lazy getters below return them.
        /// </summary>
        private string description = null;
        private string composition = null;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0052:Ungelesene private Member entfernen", Justification = "In Zukunft könnte das relevant sein")]
        private DateTime? dateLastModify = null;
        private DateTime? dateCreated = null;
        private string author = null;
        private string processor = null;
        private string appVersion = null;

        /// <summary>
        /// Filled from the IsValid property; older boolean values are mapped to 1 or -1, and 0
        /// remains when nothing could be parsed.
        /// </summary>
        private int validOfVersion = 0;
        /// <summary>
        /// Stays -1 until a telegram or yarn data supplies a value; a telegram value that does not
        /// parse sets it to 0.
        /// </summary>
        private long variant = -1;
        private DataColor color = DataColor.Empty;

        /// <summary>
        /// Uncompressed PNG bytes; on the wire they travel compressed and Base64-encoded.
        /// </summary>
        byte[] thumbnailStream = null;
        /// <summary>
        /// Decoded image cached from thumbnailStream by the Thumbnail getter; LoadMetaData and
        /// ReloadRepositoryData clear it so the next read decodes again.
        /// </summary>
        ImageSource thumbnail = null;

        /// <summary>
        /// Checks run in this order: firmware or read-only gives AccessDenied, null or empty gives
        /// InvalidName, a sibling with the same name gives DuplicateName, and an unchanged name
        /// returns Ok without sending anything. Only after the repository accepts the
        /// SetElementMetaData telegram is the cached name changed and the yarn content saved again
        /// under the new name.
        /// </summary>
        public override RepositoryProviderResult SetName(string value)
        {
            // Uses WritableRepositoryKind, not RepositoryKind, to decide whether the share file on
            // disk must be changed as well.
            bool shareRepositoryAccess = WritableRepositoryKind == RepositoryKind.Share;

            if (IsFirmware || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            if (string.IsNullOrEmpty(value))
            {
                return RepositoryProviderResult.InvalidName;
            }

            // The string comparison is ordinal and case-sensitive, so renaming to "cotton" next to
            // a sibling "Cotton" passes; the item itself is excluded by its ItemId so it never
            // counts as its own duplicate.
            if (Directory.Items.Any(item => item.ItemId != this.itemId && item.Name == value))
            {
                return RepositoryProviderResult.DuplicateName;
            }

            // An equal name ends the call with Ok and no telegram, so this path never touches the
            // share file or the repository.
            if (this.name != value)
            {
                IYarnTypeData yarnType = null;

                // While a synchronization is running, the file on disk is not read at all and only
                // the repository metadata is changed.
                if (shareRepositoryAccess && Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // Called before IsShareSynchonizeRequired is read; the timestamp it returns is
                    // discarded.
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);

                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // 1st modify file outside the repository... workaround as long as there is no share::setMetaData...
                    string shareFilePath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    // The relative share path is joined to the share root by plain concatenation;
                    // a file that is missing there is reported as out of sync rather than as an
                    // error.
                    if (System.IO.File.Exists(shareFilePath) == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The yarn loaded from the share file is kept so it can be saved with the new
                    // name after the repository has accepted the rename; on the non-share path it
                    // stays null here.
                    yarnType = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
                    if (yarnType.LoadFile(shareFilePath) == false)
                    {
                        return RepositoryProviderResult.Error;
                    }

                    // The new name is only set in memory; nothing is written to the file until the
                    // repository answers Ok below.
                    yarnType.MetaData.Name = value;
                }

                Telegram command = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                    .Add(CommandParameter.ItemId, this.itemId.ToString())
                    .Add(RepositoryItemProperties.Name, value);

                var task = this.Provider.ExecuteSingle(this.RepositoryKind, command);

                // Blocks the calling thread until the provider answers.
                task.Wait();
                var result = task.Result;

                // A missing response falls through to Error.
                if (result.Response != null)
                {
                    if (result.Response == TelegramResponse.Ok)
                    {
                        // The cached name changes only after the repository confirms, so a
                        // rejected rename leaves Name as it was.
                        this.name = value;

                        // Other listeners receive the same telegram that the repository accepted.
                        RepositoryItemBase.SendBroadcast(command, RepositoryItemType);

                        if (shareRepositoryAccess)
                        {
                            Provider.UpdateSynchonizeShareRepository();
                        }

                        // On the non-share path the content is fetched again; GetYarnTypeData
                        // copies Name into the loaded data through ImportMetaData, and since name
                        // was already set above, the reloaded yarn carries the new name.
                        if (yarnType == null)
                        {
                            if (GetYarnTypeData(out yarnType) != RepositoryProviderResult.Ok) // Reload YarnTypeData in case of concurrent access
                            {
                                yarnType = null;
                            }
                        }

                        if (yarnType != null)
                        {
                            // SetYarnTypeData writes the share file when needed and sends content
                            // and metadata; its result does not change what this method returns.
                            SetYarnTypeData(yarnType);  // Save YarnTypeData with new name
                        }

                        if (shareRepositoryAccess)
                        {
                            Provider.UpdateSynchonizeShareRepository();
                        }

                        return RepositoryProviderResult.Ok;
                    }
                    else if (Enum.TryParse<ErrorReason>(result[ErrorParameter.Reason], out ErrorReason reason))
                    {
                        // AccessDenied is the only error reason mapped here; every other reason,
                        // or an unparsable one, ends as Error.
                        if (reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }
                    }
                }
                return RepositoryProviderResult.Error;
            }
            else
            {
                return RepositoryProviderResult.Ok;
            }
        }

        /// <summary>
        /// Returns the cached name, loading metadata first if it has not been loaded; when loading
        /// fails the old field value is returned.
        /// </summary>
        public override string Name
        {
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.name;
            }
            //set... inherited
        }

        /// <summary>
        /// Resolves the target directory and the current parent, then selects a routine from the
        /// two repository kinds; the local functions capture newParentId, newTargetDirectory and
        /// currentDirectory from this scope.
        /// </summary>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // The target must resolve to a RepositoryDirectory; any other item or an unknown id
            // gives DirectoryNotFound.
            if (Provider.GetItem(newParentId) is not RepositoryDirectory newTargetDirectory)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            // Can be null; that case is checked below, after the local functions, before any
            // routine runs.
            RepositoryDirectory currentDirectory = GetParent();

            // Moves the yarn file on disk from one share directory to another, then moves the item
            // between the in-memory directories and sends ChangeIndex with the new parent.
            RepositoryProviderResult MoveFromShareToShare()
            {
                if (IsFirmware || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }

                // Moving into the current parent is reported as success and nothing is sent.
                if (newParentId == this.ParentId)
                {
                    return RepositoryProviderResult.Ok;  // No change
                }

                // Stays empty while a synchronization is in progress, because the file step is
                // skipped and this value is what SetShareFilePath later receives.
                string newShareFilePath = string.Empty;

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // 1st modify file outside the repository... workaround as long as there is no share::setMetaData...
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);

                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The same target is looked up again here, so a directory removed meanwhile
                    // gives DirectoryNotFound.
                    var newtargetShareDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;
                    if (newtargetShareDirectory == null)
                    {
                        return RepositoryProviderResult.DirectoryNotFound;
                    }

                    string shareFilePath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    // The file keeps its name: a relative path ending in yarn1.shyf moves to
                    // yarn1.shyf under the target directory's share path.
                    newShareFilePath = newtargetShareDirectory.GetSharePath(newtargetShareDirectory) + Path.GetFileName(this.shareFilePath);
                    try
                    {
                        // File.Move raises IOException when the destination already exists, which
                        // the general catch below turns into Error.
                        System.IO.File.Move(shareFilePath, newShareFilePath);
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

                // The item is unmounted from its current directory before being mounted in the
                // target; if unmounting fails, mounting is not tried.
                bool result = ((RepositoryDirectory)Directory).UnmountItem(this);

                if (result)
                {
                    result = newTargetDirectory.MountItem(this);
                }

                // ParentId is assigned whether or not the mount steps succeeded, and before the
                // repository has answered.
                this.ParentId = newParentId;
                if (result)
                {
                    // ChangeIndex is sent only when both unmount and mount succeeded.
                    Telegram command = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                        .Add(CommandParameter.ItemId, this.itemId.ToString())
                        .Add(RepositoryItemProperties.ParentId, this.parentId.ToString());

                    var task = this.Provider.ExecuteSingle(this.RepositoryKind, command);

                    task.Wait();
                    var result2 = task.Result;
                    if (result2.Response == TelegramResponse.Ok)
                    {
                        RepositoryItemBase.SendBroadcast(command, RepositoryItemType);
                        // Records the full path built above as the item's new share location.
                        this.SetShareFilePath(newShareFilePath);
                        // Refreshes the share synchronization state after both the file and the
                        // index have changed.
                        Provider.UpdateSynchonizeShareRepository();
                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // Copies a non-share yarn into a share directory: the clone is saved as a .shyf file,
            // the old element and index entry are removed, and a new item with the same ItemId is
            // added in the target's repository kind.
            RepositoryProviderResult MoveFromCustomToShare()
            {
                if (IsFirmware || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }

                if (newParentId == this.ParentId)
                {
                    return RepositoryProviderResult.Ok;  // No change
                }

                string newShareFilePath = string.Empty;
                // Reading YarnType fetches and deserializes the content from the repository; any
                // failure yields null, which is reported as NoYarnType.
                IYarnTypeData clonedYarnTypeData = this.YarnType?.PhxClone();

                if (clonedYarnTypeData == null)
                {
                    return RepositoryProviderResult.NoYarnType;
                }

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // 1st modify file outside the repository... workaround as long as there is no share::setMetaData...
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);

                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    string shareRootDirectory = newTargetDirectory.GetSharePath(newTargetDirectory);
                    // The file name comes from the clone's own FilePath; with no name a new GUID
                    // is used instead.
                    string fileName = Path.GetFileName(clonedYarnTypeData.MetaData.FilePath);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = Guid.NewGuid().ToString();
                    }
                    // Examples: "Wool.syf" becomes "Wool.shyf", "Wool" becomes "Wool.shyf", and
                    // "Wool.shyf" is kept unchanged.
                    if (fileName.EndsWith(".syf", StringComparison.OrdinalIgnoreCase)) fileName = fileName.Replace(".syf", ".shyf");
                    if (fileName.EndsWith(".shyf", StringComparison.OrdinalIgnoreCase) == false) fileName += ".shyf";
                    // The path is built from the target directory's share path, the file-name part
                    // of this item's shareFilePath and the derived name.
                    newShareFilePath = shareRootDirectory + Path.GetFileName(this.shareFilePath) + fileName;
                    IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    // The latest storage schema is loaded before the file is written so that
                    // SaveFile gets it.
                    storageSchema.LoadLatestSchema();
                    try
                    {
                        // 1st modify file outside the repository... workaround as long as there is no share::setContent...
                        clonedYarnTypeData.MetaData.FilePath = newShareFilePath;
                        // The clone's FilePath is pointed at the new file before saving, so both
                        // the saved file and the content added to the repository later carry that
                        // path.
                        if (clonedYarnTypeData.SaveFile(newShareFilePath, storageSchema, false) == false)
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

                // Remove from old directory
                var removeElementTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                    .Add(RepositoryDirectoryProperties.ItemId, this.ItemId.ToString()));

                // Removal uses this item's old RepositoryKind; RemoveIndex is only sent when
                // RemoveElement succeeded, and the cache is only cleared when both succeeded,
                // while the add below runs in either case.
                removeElementTask.Wait();
                if (removeElementTask.Result.Response == TelegramResponse.Ok)
                {
                    Telegram telegram;
                    var removeIndexTask = this.Provider.ExecuteSingle(this.RepositoryKind, telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                        .Add(RepositoryDirectoryProperties.ItemId, this.ItemId.ToString()));

                    removeIndexTask.Wait();
                    if (removeIndexTask.Result.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(this.ItemId);
                    }
                }

                // Keeps the same ItemId and sort order but belongs to the target directory's
                // repository kind.
                var newRepositoryYarnType = new RepositoryYarnType(this.ItemId, Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = this.sortDescription
                };

                // With addElement true this sends one AddElement telegram holding content and all
                // metadata; a failure here is returned as is.
                var setYarnTypeResult = newRepositoryYarnType.SetYarnTypeInRepository(clonedYarnTypeData, true);
                if (setYarnTypeResult != RepositoryProviderResult.Ok)
                {
                    return setYarnTypeResult;
                }

                // Add to new directory
                var addTelegram = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                    .Add(RepositoryYarnTypeProperties.ItemId, newRepositoryYarnType.ItemId.ToString())
                    .Add(RepositoryYarnTypeProperties.RepositoryType, newRepositoryYarnType.RepositoryItemType.ToString())
                    .Add(RepositoryYarnTypeProperties.ParentId, newRepositoryYarnType.ParentId.ToString())
                    .Add(RepositoryYarnTypeProperties.IsReadOnly, newRepositoryYarnType.IsReadOnly.ToString())
                    .Add(RepositoryYarnTypeProperties.IsHiddenCps, newRepositoryYarnType.IsHiddenCps.ToString())
                    .Add(RepositoryYarnTypeProperties.IsHiddenCpsDesign, newRepositoryYarnType.IsHiddenCpsDesign.ToString())
                    .Add(RepositoryYarnTypeProperties.IsHiddenCpsLite, newRepositoryYarnType.IsHiddenCpsLite.ToString())
                    .Add(RepositoryYarnTypeProperties.SortDescription, newRepositoryYarnType.SortDescription.ToString());

                // The index entry is added in the target's repository kind and uses the new item's
                // flags, which are the defaults of a freshly built item.
                var addTask = this.Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, addTelegram);

                addTask.Wait();
                var result = addTask.Result;
                if (result.Response != null)
                {
                    if (result.Response == TelegramResponse.Ok)
                    {
                        newTargetDirectory.MountItem(this);
                        // Listeners get the AddIndex telegram typed as YarnType.
                        RepositoryItemBase.SendBroadcast(addTelegram, RepositoryItemType.YarnType);
                        newRepositoryYarnType.SetShareFilePath(newShareFilePath);
                        Provider.UpdateSynchonizeShareRepository();

                        // Raise Event (looks for old converted yarn in editor)
                        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(clonedYarnTypeData.Id);

                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // Turns a share yarn into a Customer item: deletes the share file, clears the clone's
            // FilePath, removes the old element and index entry, and adds the clone as a new item
            // with the same ItemId.
            RepositoryProviderResult MoveFromShareToCustom()
            {
                if (IsFirmware || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }

                // Moving into the current parent is reported as success and nothing is changed.
                if (newParentId == this.ParentId)
                {
                    return RepositoryProviderResult.Ok;  // No change
                }

                // A yarn whose content cannot be fetched cannot be moved this way and gives
                // NoYarnType.
                IYarnTypeData clonedYarnTypeData = this.YarnType?.PhxClone();

                if (clonedYarnTypeData == null)
                {
                    return RepositoryProviderResult.NoYarnType;
                }

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }


                    // 1st modify file outside the repository... workaround as long as there is no share::setContent...
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);

                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    string oldShareFilePath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

                    try
                    {
                        // File.Delete does not throw when the file does not exist, so a file that
                        // is already gone still lets the move continue.
                        System.IO.File.Delete(oldShareFilePath);
                        // Cleared so the data stored in the Customer repository no longer points
                        // at the deleted share file.
                        clonedYarnTypeData.MetaData.FilePath = string.Empty;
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

                // Remove from old directory
                var removeElementTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                    .Add(RepositoryDirectoryProperties.ItemId, this.ItemId.ToString()));

                removeElementTask.Wait();
                if (removeElementTask.Result.Response == TelegramResponse.Ok)
                {
                    Telegram telegram;
                    var removeIndexTask = this.Provider.ExecuteSingle(this.RepositoryKind, telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                        .Add(RepositoryDirectoryProperties.ItemId, this.ItemId.ToString()));

                    removeIndexTask.Wait();
                    if (removeIndexTask.Result.Response == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(this.ItemId);
                    }
                    // The share state is refreshed once the element has been removed, even if
                    // removing the index entry failed.
                    Provider.UpdateSynchonizeShareRepository();
                }

                // Even when the target directory is Dalranix, the new item and its index entry are
                // created in RepositoryKind.Customer.
                var newRepositoryYarnType = new RepositoryYarnType(this.ItemId, Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = this.sortDescription
                };

                var setYarnTypeResult = newRepositoryYarnType.SetYarnTypeInRepository(clonedYarnTypeData, true);
                if (setYarnTypeResult != RepositoryProviderResult.Ok)
                {
                    return setYarnTypeResult;
                }

                // Add to new directory
                var addTelegram = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                    .Add(RepositoryYarnTypeProperties.ItemId, newRepositoryYarnType.ItemId.ToString())
                    .Add(RepositoryYarnTypeProperties.RepositoryType, newRepositoryYarnType.RepositoryItemType.ToString())
                    .Add(RepositoryYarnTypeProperties.ParentId, newRepositoryYarnType.ParentId.ToString())
                    .Add(RepositoryYarnTypeProperties.IsReadOnly, newRepositoryYarnType.IsReadOnly.ToString())
                    .Add(RepositoryYarnTypeProperties.IsHiddenCps, newRepositoryYarnType.IsHiddenCps.ToString())
                    .Add(RepositoryYarnTypeProperties.IsHiddenCpsDesign, newRepositoryYarnType.IsHiddenCpsDesign.ToString())
                    .Add(RepositoryYarnTypeProperties.IsHiddenCpsLite, newRepositoryYarnType.IsHiddenCpsLite.ToString())
                    .Add(RepositoryYarnTypeProperties.SortDescription, newRepositoryYarnType.SortDescription.ToString());

                // The index entry goes to the Customer repository, matching where the element was
                // added.
                var addTask = this.Provider.ExecuteSingle(RepositoryKind.Customer, addTelegram);

                addTask.Wait();
                var result = addTask.Result;
                if (result.Response != null)
                {
                    if (result.Response == TelegramResponse.Ok)
                    {
                        newTargetDirectory.MountItem(this);
                        RepositoryItemBase.SendBroadcast(addTelegram, RepositoryItemType.YarnType);

                        // Raise Event (looks for old converted yarn in editor)
                        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(clonedYarnTypeData.Id);

                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // A missing current parent stops every move kind before any file or repository change
            // is made.
            if (currentDirectory == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            // Share to share moves the file; non-share to share copies into the share; share to
            // Customer or Dalranix copies out of it. Every other pair, for example Customer to
            // Dalranix, falls through to the common code below.
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share &&
                currentDirectory.RepositoryKind == RepositoryKind.Share)
            {
                return MoveFromShareToShare();
            }
            else if (newTargetDirectory.RepositoryKind == RepositoryKind.Share &&
                currentDirectory.RepositoryKind != RepositoryKind.Share)
            {
                return MoveFromCustomToShare();
            }
            else if (newTargetDirectory.RepositoryKind == RepositoryKind.Customer ||
                newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix)
            {
                if (currentDirectory.RepositoryKind == RepositoryKind.Share)
                {
                    return MoveFromShareToCustom();
                }
            }

            // New common Code...
            if (Provider.GetItem(newParentId) is RepositoryDirectory targetDirectory)
            {
                bool result = ((RepositoryDirectory)Directory).UnmountItem(this);

                if (result)
                {
                    result = targetDirectory.MountItem(this);
                }

                // As in the share-to-share routine, ParentId changes even when unmount or mount
                // failed.
                this.ParentId = newParentId;
                if (result)
                {
                    Telegram command = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                        .Add(CommandParameter.ItemId, this.itemId.ToString())
                        .Add(RepositoryItemProperties.ParentId, this.parentId.ToString());

                    var task = this.Provider.ExecuteSingle(this.RepositoryKind, command);

                    task.Wait();
                    var result2 = task.Result;
                    if (result2.Response == TelegramResponse.Ok)
                    {
                        RepositoryItemBase.SendBroadcast(command, RepositoryItemType);
                        return RepositoryProviderResult.Ok;
                    }
                }
            }
            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Each read sends a GetElementContent request and deserializes a fresh object, nothing is
        /// cached, so changes to the returned object must be saved with SetYarnTypeData.
        /// </summary>
        public IYarnTypeData YarnType
        {
            get
            {
                if (GetYarnTypeData(out IYarnTypeData yarnType) == RepositoryProviderResult.Ok)
                {
                    return yarnType;
                }
                return null;
            }
        }

        /// <summary>
        /// Saves changed yarn data for this item: for a share item the file on disk is overwritten
        /// first, then the repository content and metadata are replaced, and other processes are
        /// notified on success. The yarn must not be null, and its Id has to match an item the
        /// provider knows.
        /// </summary>
        public RepositoryProviderResult SetYarnTypeData(IYarnTypeData yarnType)
        {
            // The lookup uses the yarn data's own Id, not this item's ItemId.
            if (Provider.GetItem(yarnType.Id) == null)
            {
                return RepositoryProviderResult.NoYarnType;
            }

            bool shareRepositoryAccess = WritableRepositoryKind == RepositoryKind.Share;

            if (shareRepositoryAccess && Provider.IsSynchonizeInProgress == false)
            {
                // 1st modify file outside the repository... workaround as long as there is no share::setMetaData...
                Provider.DoCheckShareSynchonizeRequired(out ulong _ /*timestamp*/);
                // && binds tighter than ||, so this reads as offline, or (sync required and no
                // sync in progress).
                if (Provider.IsShareOffline || Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }
                string shareFilePath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                // The share file has to exist already; this method only overwrites it and never
                // creates it.
                if (System.IO.File.Exists(shareFilePath) == false)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                // The latest storage schema is loaded before the file is written so that SaveFile
                // gets it.
                IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storageSchema.LoadLatestSchema();
                try
                {
                    if (yarnType.SaveFile(shareFilePath, storageSchema, false) == false)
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

            // With addElement false the content is replaced first and the metadata second.
            var result = SetYarnTypeInRepository(yarnType, false);

            // The other processes are notified only after a successful save.
            if (result == RepositoryProviderResult.Ok)
            {
                // Raise Event (looks for old converted yarn in editor)
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(yarnType.Id);
            }

            return result;
        }

        /// <summary>
        /// Deletes the yarn for good: removes the share file when there is one, then the repository
        /// element and then its index entry, and broadcasts and clears the parent's cache only when
        /// both succeed.
        /// </summary>
        public override RepositoryProviderResult Remove()
        {
            if (IsFirmware || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            if (WritableRepositoryKind == RepositoryKind.Share && Provider.IsSynchonizeInProgress == false)
            {
                Provider.DoCheckShareSynchonizeRequired(out ulong _); // 1st modify file outside the repository... workaround as long as there is no share::remove...

                if (Provider.IsShareOffline || Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                {
                    return RepositoryProviderResult.Offline_OutOfSync;
                }

                string shareFilePath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                // A share file that is already missing is not an error here, unlike in SetName and
                // SetYarnTypeData.
                if (System.IO.File.Exists(shareFilePath))
                {
                    try
                    {
                        System.IO.File.Delete(shareFilePath);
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

            // Both removal telegrams go to WritableRepositoryKind, whereas Move sends them to
            // RepositoryKind.
            var removeElementTask = Provider.ExecuteSingle(WritableRepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                .Add(RepositoryDirectoryProperties.ItemId, this.ItemId.ToString()));

            removeElementTask.Wait();

            // RemoveIndex is only tried after the element itself was removed.
            if (removeElementTask.Result.Response == TelegramResponse.Ok)
            {
                Telegram removeTelegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    .Add(RepositoryDirectoryProperties.ItemId, this.ItemId.ToString());
                var removeIndexTask = Provider.ExecuteSingle(WritableRepositoryKind, removeTelegram);

                removeIndexTask.Wait();

                if (removeIndexTask.Result.Response == TelegramResponse.Ok)
                {
                    RepositoryItemBase.SendBroadcast(removeTelegram, RepositoryItemType.YarnType);
                    if (WritableRepositoryKind == RepositoryKind.Share)
                    {
                        Provider.UpdateSynchonizeShareRepository();
                    }
                    // The parent may be null, in which case only the cache step is skipped and the
                    // result is still Ok.
                    GetParent()?.RemoveItemFromCache(this.ItemId);
                    return RepositoryProviderResult.Ok;
                }
            }
            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Creates a new instance of RepositoryYarnType from telegram data.
        /// </summary>
        /// <param name="telegram">The telegram containing the data.</param>
        /// <param name="provider">The repository provider.</param>
        /// <param name="kind">The repository kind.</param>
        internal RepositoryYarnType(Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.YarnType, kind)
        {
            // Fields present in the telegram are filled at once, but isInitializedMetaData stays
            // false, so the first lazy getter still loads metadata from the repository.
            this.Provider = provider;
            InitInternal(telegram);
        }

        /// <summary>
        /// Creates a new instance of RepositoryYarnType with the specified yarn type ID.
        /// </summary>
        /// <param name="yarnTypeId">The ID of the yarn type.</param>
        /// <param name="provider">The repository provider.</param>
        /// <param name="kind">The repository kind.</param>
        internal RepositoryYarnType(Guid yarnTypeId, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.YarnType, kind)
        {
            this.Provider = provider;
            // Only the id is known; metadata comes later from LoadMetaData, or from
            // ExtractMetaData when the item is written with SetYarnTypeInRepository.
            this.itemId = yarnTypeId;
        }

        /// <summary>
        /// Gets the raw file stream of the yarn type.
        /// </summary>
        /// <param name="yarnTypeAsFileStream">The output parameter to store the file stream.</param>
        /// <returns>The result of the operation.</returns>
        public RepositoryProviderResult GetRawFileStream(out byte[] yarnTypeAsFileStream)
        {
            // Returns the stored content bytes without deserializing them; the output stays null
            // whenever the result is not Ok.
            yarnTypeAsFileStream = null;
            var task = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
                .Add(CommandParameter.ItemId, this.itemId.ToString()));

            task.Wait();
            var telegram = task.Result;
            if (telegram.Response.HasValue && telegram.Response.Value == TelegramResponse.Ok)
            {
                // The repository sends the content as Base64; the decoded bytes are returned as
                // they are.
                yarnTypeAsFileStream = Convert.FromBase64String(telegram[CommandParameter.Content]);
                return RepositoryProviderResult.Ok;
            }
            else if (Enum.TryParse<ErrorReason>(telegram[ErrorParameter.Reason], out ErrorReason reason))
            {
                // ParameterErrorNoContent means the element has no content and maps to NoYarnType;
                // any other reason is Error.
                if (reason == ErrorReason.ParameterErrorNoContent)
                {
                    return RepositoryProviderResult.NoYarnType;
                }
            }
            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Reloads the repository data for the yarn type.
        /// </summary>
        /// <returns>True if the repository data is successfully reloaded; otherwise, false.</returns>
        public override bool ReloadRepositoryData()
        {
            // Only after the base reload succeeds is the thumbnail cache cleared and the metadata
            // loaded again; the result is that of LoadMetaData.
            if (base.ReloadRepositoryData())
            {
                this.thumbnail = null;
                return LoadMetaData();
            }

            return false;
        }

        /// <summary>
        /// Stores yarn data in the repository: with addElement true as a new element carrying
        /// content and metadata in one telegram, otherwise as a content replacement followed by a
        /// metadata update. A null value sends nothing and returns Ok.
        /// </summary>
        internal RepositoryProviderResult SetYarnTypeInRepository(IYarnTypeData value, bool addElement)
        {
            if (value != null)
            {
                // Works on a clone so the caller's object keeps its key and its selected color
                // variant.
                IYarnTypeData valueCopy = value.PhxClone();
                valueCopy.Key = Key16.Empty;
                valueCopy.YarnColorCollectionData.ResetSelectedColorVariant();

                // Overwrites this item's cached metadata fields, including the thumbnail, with
                // values from the copy before any telegram is sent, so they stay changed even when
                // the repository rejects the write.
                ExtractMetaData(valueCopy);

                string content = Serialize(valueCopy);

                Telegram telegram;
                if (addElement)
                {
                    telegram = new Telegram(TelegramCommand.AddElement, Guid.NewGuid())
                        .Add(CommandParameter.Content, content);
                    // WriteMetaData also adds this item's ItemId, which the AddElement telegram
                    // otherwise would not carry.
                    WriteMetaData(telegram);

                    var task = this.Provider.ExecuteSingle(this.RepositoryKind, telegram);

                    task.Wait();
                    telegram = task.Result;
                }
                else
                {
                    var task = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid())
                        .Add(RepositoryYarnTypeProperties.ItemId, this.ItemId.ToString())
                        .Add(CommandParameter.Content, content));

                    task.Wait();
                    telegram = task.Result;

                    // If replacing the content fails, no metadata telegram is sent and the content
                    // response decides the result below.
                    if (telegram.Response.HasValue)
                    {
                        if (telegram.Response.Value == TelegramResponse.Ok)
                        {
                            Telegram metaDataTelegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                              .Add(RepositoryYarnTypeProperties.ItemId, this.ItemId.ToString());

                            WriteMetaData(metaDataTelegram);

                            var task3 = this.Provider.ExecuteSingle(this.RepositoryKind, metaDataTelegram);

                            task3.Wait();
                            // From here on the metadata response replaces the content response, so
                            // the result below reflects the metadata step.
                            telegram = task3.Result;
                            if (telegram.Response.HasValue)
                            {
                                if (telegram.Response.Value == TelegramResponse.Ok)
                                {
                                    // Only the metadata telegram is broadcast; the content change
                                    // is not broadcast.
                                    RepositoryItemBase.SendBroadcast(metaDataTelegram, RepositoryItemType);
                                }
                            }
                        }
                    }
                }

                // Checks whichever response was received last; AccessDenied is the only error
                // reason with its own result.
                if (telegram.Response.HasValue)
                {
                    if (telegram.Response.Value == TelegramResponse.Ok)
                    {
                        return RepositoryProviderResult.Ok;
                    }
                    else if (Enum.TryParse<ErrorReason>(telegram[ErrorParameter.Reason], out ErrorReason reason))
                    {
                        if (reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }
                    }
                    return RepositoryProviderResult.Error;
                }
                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Fetches content and metadata in two requests, refreshes the cached fields from the
        /// metadata, and deserializes the content into a fresh IYarnTypeData whose metadata is then
        /// overwritten from this item.
        /// </summary>
        private RepositoryProviderResult GetYarnTypeData(out IYarnTypeData yarnType)
        {
            yarnType = null;
            var task =  Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
                .Add(CommandParameter.ItemId, this.itemId.ToString()));

            task.Wait();
            var telegram = task.Result;
            string content;
            Telegram telegramMetadata;

            // The metadata request is only sent once the content request has succeeded.
            if (telegram.Response.HasValue && telegram.Response.Value == TelegramResponse.Ok)
            {
                content = telegram[CommandParameter.Content];

                var task2 = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                .Add(CommandParameter.ItemId, this.itemId.ToString()));

                task2.Wait();
                telegramMetadata = task2.Result;
            }
            else
            {
                // ParameterErrorNoContent means no yarn is stored and maps to NoYarnType; any
                // other reason is Error.
                if (Enum.TryParse<ErrorReason>(telegram[ErrorParameter.Reason], out ErrorReason reason))
                {
                    if (reason == ErrorReason.ParameterErrorNoContent)
                    {
                        return RepositoryProviderResult.NoYarnType;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // A null metadata telegram, or one without a response value, ends as Error.
            if (telegramMetadata != null)
            {
                if (telegramMetadata.Response.HasValue)
                {
                    if (telegramMetadata.Response.Value == TelegramResponse.Ok)
                    {
                        // Init refreshes the fields but does not set isInitializedMetaData, so the
                        // ImportMetaData call below can send a third request if metadata had not
                        // been loaded yet.
                        this.Init(telegramMetadata);

                        yarnType = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
                        // When deserialization fails, control falls through to the reason check
                        // below, which reads the Ok metadata response.
                        if (RepositoryItemBase.Deserialize(content, yarnType))
                        {
                            ImportMetaData(ref yarnType);
                            // Sort index 0 is set on every load, so a value stored in the content
                            // is never handed out.
                            yarnType.MetaData.SortIndexForToolWindowsInProject = 0; // Always reset the sort index...
                            return RepositoryProviderResult.Ok;
                        }
                    }

                    if (Enum.TryParse<ErrorReason>(telegramMetadata[ErrorParameter.Reason], out ErrorReason reason))
                    {
                        if (reason == ErrorReason.ParameterErrorNoContent)
                        {
                            return RepositoryProviderResult.NoYarnType;
                        }
                    }
                    return RepositoryProviderResult.Error;
                }
            }

            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Used by LoadMetaData, LoadMetaDataAsync and GetYarnTypeData to apply a metadata
        /// response.
        /// </summary>
        internal override bool Init(Telegram telegram)
        {
            return InitInternal(telegram);
        }

        /// <summary>
        /// Tells callers whether the lazy getters can answer without a repository request.
        /// </summary>
        public bool IsInitializedMetaData
        {
            get
            {
                return this.isInitializedMetaData;
            }
        }

        /// <summary>
        /// Applies every RepositoryYarnTypeProperties value that is present in the telegram; absent
        /// properties leave their fields unchanged, so a partial telegram updates only what it
        /// carries. Always returns true, also when values fail to parse.
        /// </summary>
        internal bool InitInternal(Telegram telegram)
        {
            foreach (RepositoryYarnTypeProperties property in Enum.GetValues(typeof(RepositoryYarnTypeProperties)))
            {
                if (telegram[property] != null)
                {
                    switch (property)
                    {
                        case RepositoryYarnTypeProperties.ItemId:
                            // Guid.TryParse writes Guid.Empty to the output on failure, so an
                            // unparsable id replaces the current one with Guid.Empty; the same
                            // holds for the parent id below.
                            Guid.TryParse(telegram[RepositoryYarnTypeProperties.ItemId], out this.itemId);
                            break;
                        case RepositoryYarnTypeProperties.ParentId:
                            Guid.TryParse(telegram[RepositoryYarnTypeProperties.ParentId], out this.parentId);
                            break;
                        case RepositoryYarnTypeProperties.IsHiddenCps:
                            // An unparsable flag value is read as false.
                            bool.TryParse(telegram[RepositoryYarnTypeProperties.IsHiddenCps], out bool isHiddenCps);
                            IsHiddenCps = isHiddenCps;
                            break;
                        case RepositoryYarnTypeProperties.IsHiddenCpsDesign:
                            bool.TryParse(telegram[RepositoryYarnTypeProperties.IsHiddenCpsDesign], out bool isHiddenCpsDesign);
                            IsHiddenCpsDesign = isHiddenCpsDesign;
                            break;
                        case RepositoryYarnTypeProperties.IsHiddenCpsLite:
                            bool.TryParse(telegram[RepositoryYarnTypeProperties.IsHiddenCpsLite], out bool isHiddenCpsLite);
                            IsHiddenCpsLite = isHiddenCpsLite;
                            break;
                        case RepositoryYarnTypeProperties.IsReadOnly:
                            bool.TryParse(telegram[RepositoryYarnTypeProperties.IsReadOnly], out bool isReadOnly);
                            IsReadOnly = isReadOnly;
                            break;
                        case RepositoryYarnTypeProperties.RecycleSourceId:
                            // Only a non-empty, valid GUID replaces the recycle source; anything
                            // else keeps the previous value.
                            if (string.IsNullOrEmpty(telegram[RepositoryYarnTypeProperties.RecycleSourceId]) == false && Guid.TryParse(telegram[RepositoryYarnTypeProperties.RecycleSourceId], out Guid recycleSource))
                            {
                                this.recycleSourceId = recycleSource;
                            }
                            break;
                        case RepositoryYarnTypeProperties.Name:
                            this.name = telegram[RepositoryYarnTypeProperties.Name];
                            break;
                        case RepositoryYarnTypeProperties.ShareFilePath:
                            this.shareFilePath = telegram[RepositoryYarnTypeProperties.ShareFilePath];
                            break;
                        case RepositoryYarnTypeProperties.Composition:
                            this.composition = telegram[RepositoryYarnTypeProperties.Composition];
                            break;
                        case RepositoryYarnTypeProperties.Description:
                            this.description = telegram[RepositoryYarnTypeProperties.Description];
                            break;
                        case RepositoryYarnTypeProperties.Thumbnail:
                            // Base64-decoded and then decompressed, the reverse of WriteMetaData;
                            // invalid Base64 throws FormatException. The cached decoded image is
                            // not cleared here.
                            this.thumbnailStream = CompressionHelper.Decompress(Convert.FromBase64String(telegram[RepositoryYarnTypeProperties.Thumbnail]));
                            break;
                        case RepositoryYarnTypeProperties.DateLastModify:
                            // An unparsable value keeps the previous date; a parsed value is read
                            // as ticks, matching WriteMetaData.
                            if (long.TryParse(telegram[RepositoryYarnTypeProperties.DateLastModify], out long dateLastModify))
                            {
                                this.dateLastModify = new DateTime(dateLastModify);
                            }
                            break;
                        case RepositoryYarnTypeProperties.DateCreated:
                            if (long.TryParse(telegram[RepositoryYarnTypeProperties.DateCreated], out long dateCreated))
                            {
                                this.dateCreated = new DateTime(dateCreated);
                            }
                            break;
                        case RepositoryYarnTypeProperties.Author:
                            this.author = telegram[RepositoryYarnTypeProperties.Author];
                            break;
                        case RepositoryYarnTypeProperties.Processor:
                            this.processor = telegram[RepositoryYarnTypeProperties.Processor];
                            break;
                        case RepositoryYarnTypeProperties.AppVersion:
                            this.appVersion = telegram[RepositoryYarnTypeProperties.AppVersion];
                            break;
                        case RepositoryYarnTypeProperties.IsValid:

                            // Examples: "3" gives 3, "True" gives 1, "False" gives -1, and "abc"
                            // gives 0, because the failed int parse has already written 0 to the
                            // field.
                            if (int.TryParse(telegram[RepositoryYarnTypeProperties.IsValid], out this.validOfVersion) == false)
                            {
                                // fix due to bool value
                                if (bool.TryParse(telegram[RepositoryYarnTypeProperties.IsValid], out bool isValid))
                                {
                                    this.validOfVersion = isValid ? 1 : -1;
                                }
                            }
                            break;
                        case RepositoryYarnTypeProperties.Variant:
                            // A value that does not parse sets variant to 0, not back to -1.
                            long.TryParse(telegram[RepositoryYarnTypeProperties.Variant], out this.variant);
                            break;
                        case RepositoryYarnTypeProperties.Color:
                            {
                                try
                                {
                                    // An invalid hex string is ignored and the previous color is
                                    // kept.
                                    this.color = DataColor.FromHex(telegram[RepositoryYarnTypeProperties.Color]);
                                }
                                catch { }
                            }
                            break;
                        case RepositoryYarnTypeProperties.SortDescription:
                            // An unparsable value keeps the previous sort description.
                            if (uint.TryParse(telegram[RepositoryYarnTypeProperties.SortDescription], out uint sd))
                            {
                                this.sortDescription = sd;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True: if loading Metadata was  successful
        ///
        /// Method loads the yarn's metadata, which may includes the composition and thumbnail. This method is  invoked 
        /// explicitly instead of being done so in getters/setters, and moreover makes methods like getComposition() and 
        /// getThumbnail() obsolete.
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> LoadMetaDataAsync()
        {
            // Get column name and value via CommandParamater Itemid
            var task = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                .Add(CommandParameter.ItemId, this.itemId.ToString()));
            // Awaited instead of blocked on, the only request in this type that does not wait
            // synchronously.
            await task;
            Telegram response = task.Result;
            // A response without a value counts as success; only an explicit non-Ok response gives
            // false and leaves the flag unset.
            if (response.Response.HasValue == true)
            {
                if (response.Response != TelegramResponse.Ok)
                {
                    return false;
                }
            }
            // The flag is set before Init applies the fields.
            this.isInitializedMetaData = true;

            return Init(task.Result);
        }

        /// <summary>
        /// Blocking counterpart of LoadMetaDataAsync that also clears the cached thumbnail first,
        /// so it is decoded again from the new stream.
        /// </summary>
        public bool LoadMetaData()
        {
            this.thumbnail = null;

            var task = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                .Add(CommandParameter.ItemId, this.itemId.ToString()));
            task.Wait();

            Telegram response = task.Result;
            // As in the async version, only an explicit non-Ok response counts as failure.
            if (response.Response.HasValue == true)
            {
                if (response.Response != TelegramResponse.Ok)
                {
                    return false;
                }
            }
            this.isInitializedMetaData = true;

            return Init(task.Result);
        }


        /// <summary>
        /// Gets the description of the RepositoryYarnType.
        /// </summary>
        public string Description
        {
            // Read-only: there is no setter, so the description changes only through telegrams or
            // ExtractMetaData.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.description;
            }
            // ohne edit
        }

        /// <summary>
        /// Gets the textual composition of the RepositoryYarnType.
        /// </summary>
        public string Composition
        {
            // Loads metadata on first access and returns the cached composition.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.composition;
            }
        }

        /// <summary>
        /// Gets the thumbnail of the RepositoryYarnType (intended for visual representation). The thumbnail is stored png formated.
        /// </summary>
        public ImageSource Thumbnail
        {
            // Decodes the PNG bytes into an image on first use after each metadata load and
            // returns that cached image; it is null when no thumbnail bytes are known.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                if (this.thumbnailStream != null && this.thumbnail == null)
                {
                    // Only the first frame of the PNG is used.
                    PngBitmapDecoder pngFile = new PngBitmapDecoder(new MemoryStream(this.thumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    this.thumbnail = pngFile.Frames[0];
                    // Freezing makes the image immutable, which lets WPF use it on threads other
                    // than the one that created it.
                    this.thumbnail.Freeze();
                }
                return this.thumbnail;
            }
        }

        public byte[] ThumbnailStream
        {
            // Returns the raw PNG bytes as cached, without decoding them.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.thumbnailStream;
            }
        }

        public DateTime? DateLastModify
        {
            // Loads metadata on first access; a missing date stays null.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.dateLastModify;
            }
        }

        public DateTime? DateCreated
        {
            // Loads metadata on first access; a missing date stays null.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.dateCreated;
            }
        }

        public string Author
        {
            // Loads metadata on first access and returns the cached author.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.author;
            }
        }

        public string Processor
        {
            // Loads metadata on first access and returns the cached processor.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.processor;
            }
        }

        public string AppVersion
        {
            // Loads metadata on first access and returns the cached application version.
            get
            {
                // lazy Loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return this.appVersion;
            }
        }

        public int ValidOfVersion
        {
            // Loads metadata on first access; see the field for the 1, -1 and 0 values.
            get
            {
                // lazy loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }

                return this.validOfVersion;
            }
        }

        public long Variant
        {
            // Loads metadata on first access; -1 is kept until a value arrives.
            get
            {
                // lazy loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }

                return this.variant;
            }
        }

        public DataColor Color
        {
            // Loads metadata on first access; DataColor.Empty is kept until a color arrives.
            get
            {
                // lazy loading
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }

                return this.color;
            }
        }

        /// <summary>
        /// Copies name, description, composition, variant and color from the yarn data into this
        /// item, derives dates, author, processor and version from the modification history, and
        /// renders a new thumbnail. The first history entry gives the creation date and author, the
        /// last gives the modification date, processor and version; with one entry both come from
        /// that entry.
        /// </summary>
        private void ExtractMetaData(IYarnTypeData yarnType)
        {
            this.name = yarnType.MetaData.Name;
            this.description = yarnType.MetaData.Description;
            this.composition = yarnType.MetaData.Composition;
            this.variant = yarnType.MetaData.Variant;
            this.color = yarnType.MetaData.Color;

            // Both dates start as the current time; the history, if present, replaces them below.
            this.dateLastModify = DateTime.Now;
            this.dateCreated = DateTime.Now;
            this.author = string.Empty;
            this.processor = string.Empty;
            this.appVersion = string.Empty;

            if (yarnType.MetaData.ModificationHistory.Count > 0)
            {
                var entry = yarnType.MetaData.ModificationHistory.First();
                if (entry != null)
                {
                    this.dateCreated = entry.Timestamp;
                    // The author is taken from the first entry's Processor value.
                    this.author = entry.Processor;
                }

                entry = yarnType.MetaData.ModificationHistory.Last();
                if (entry != null)
                {
                    this.dateLastModify = entry.Timestamp;
                    this.processor = entry.Processor;
                    this.appVersion = entry.Version;
                }
            }
            else
            {
                // With an empty history the modification date is the default DateTime while the
                // creation date stays the current time.
                this.dateLastModify = new DateTime();
                this.processor = string.Empty;
                this.appVersion = string.Empty;
            }

            // Rendering is sent to the UI thread with a blocking Invoke when a UI dispatcher
            // exists and the current thread is not its thread; otherwise, including when no
            // dispatcher is set, it runs right here.
            if (ApplicationSettings.UIDispatcher is object && ApplicationSettings.UIDispatcher.CheckAccess() == false)
            {
                ApplicationSettings.UIDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    var renderer = DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();
                    // Renders a 64 by 64 bitmap of the yarn.
                    var bitmap = renderer.CreateBitmapSource(64, 64, yarnType, -1);
                    // When no bitmap is produced, thumbnailStream keeps its previous value.
                    if (bitmap is object)
                    {
                        var pngFile = new PngBitmapEncoder();
                        // The thumbnail is saved as interlaced PNG.
                        pngFile.Interlace = PngInterlaceOption.On;
                        pngFile.Frames.Add(BitmapFrame.Create(bitmap));
                        using (var memoryStreamImage = new MemoryStream())
                        {
                            pngFile.Save(memoryStreamImage);
                            this.thumbnailStream = memoryStreamImage.GetBuffer();
                        }
                    }
                }));
            }
            else
            {
                var renderer = DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();
                var bitmap = renderer.CreateBitmapSource(64, 64, yarnType, -1);
                // Same rendering as above, on the current thread.
                if (bitmap is object)
                {
                    var pngFile = new PngBitmapEncoder();
                    pngFile.Interlace = PngInterlaceOption.On;
                    pngFile.Frames.Add(BitmapFrame.Create(bitmap));
                    using (var memoryStreamImage = new MemoryStream())
                    {
                        pngFile.Save(memoryStreamImage);
                        this.thumbnailStream = memoryStreamImage.GetBuffer();
                    }

                }
            }

        }
        /// <summary>
        /// Writes this item's name, description and composition into the yarn data and marks it as
        /// coming from the repository; data change events are switched off meanwhile and their
        /// previous setting is put back afterwards. Null data is left alone.
        /// </summary>
        private void ImportMetaData(ref IYarnTypeData yarnTypeData)
        {
            if (yarnTypeData != null)
            {
                // The previous setting is saved so it can be restored rather than forced on.
                bool enabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
                if (this.isInitializedMetaData == false)
                {
                    LoadMetaData();
                }

                // Name is read through its property, which returns the name cached on this item.
                yarnTypeData.MetaData.Name = Name;
                yarnTypeData.MetaData.Description = this.Description;
                yarnTypeData.MetaData.Composition = this.Composition;
                yarnTypeData.MetaData.IsFromDb = true;
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = enabled;
                // thumbnail ignored
            }
        }

        /// <summary>
        /// Writes this item's metadata fields into the telegram and returns true; a null telegram
        /// gives false. Properties without a case here, such as ParentId, ShareFilePath,
        /// SortDescription and the hidden and read-only flags, are left as the telegram already has
        /// them.
        /// </summary>
        internal bool WriteMetaData(Telegram telegram)
        {
            if (telegram != null)
            {
                foreach (RepositoryYarnTypeProperties property in Enum.GetValues(typeof(RepositoryYarnTypeProperties)))
                {
                    switch (property)
                    {
                        case RepositoryYarnTypeProperties.ItemId:
                            telegram[RepositoryYarnTypeProperties.ItemId] = this.itemId.ToString();
                            break;
                        case RepositoryYarnTypeProperties.Name:
                            telegram[RepositoryYarnTypeProperties.Name] = this.name;
                            break;
                        case RepositoryYarnTypeProperties.Description:
                            telegram[RepositoryYarnTypeProperties.Description] = this.description;
                            break;
                        case RepositoryYarnTypeProperties.Composition:
                            telegram[RepositoryYarnTypeProperties.Composition] = this.composition;
                            break;
                        case RepositoryYarnTypeProperties.Thumbnail:
                            if (this.thumbnailStream != null)
                            {
                                // Compressed and then Base64-encoded, the reverse of InitInternal;
                                // a null stream adds nothing.
                                telegram[RepositoryYarnTypeProperties.Thumbnail] = Convert.ToBase64String(CompressionHelper.Compress(this.thumbnailStream));
                            }
                            break;
                        case RepositoryYarnTypeProperties.DateLastModify:
                            if (this.dateLastModify.HasValue)
                            {
                                // Written as ticks so InitInternal can parse it back with
                                // long.TryParse.
                                telegram[RepositoryYarnTypeProperties.DateLastModify] = this.dateLastModify.Value.Ticks.ToString();
                            }
                            break;
                        case RepositoryYarnTypeProperties.DateCreated:
                            if (this.dateCreated.HasValue)
                            {
                                telegram[RepositoryYarnTypeProperties.DateCreated] = this.dateCreated.Value.Ticks.ToString();
                            }
                            break;
                        case RepositoryYarnTypeProperties.Author:
                            telegram[RepositoryYarnTypeProperties.Author] = this.author;
                            break;
                        case RepositoryYarnTypeProperties.Processor:
                            telegram[RepositoryYarnTypeProperties.Processor] = this.processor;
                            break;
                        case RepositoryYarnTypeProperties.IsValid:
                            // Always written as an integer, so a value first read as a boolean
                            // comes back as "1" or "-1".
                            telegram[RepositoryYarnTypeProperties.IsValid] = this.validOfVersion.ToString();
                            break;
                        case RepositoryYarnTypeProperties.Variant:
                            telegram[RepositoryYarnTypeProperties.Variant] = this.variant.ToString();
                            break;
                        case RepositoryYarnTypeProperties.Color:
                            // Hex form that InitInternal reads back with DataColor.FromHex.
                            telegram[RepositoryYarnTypeProperties.Color] = this.color.ToHex();
                            break;
                        case RepositoryYarnTypeProperties.AppVersion:
                            telegram[RepositoryYarnTypeProperties.AppVersion] = this.appVersion;
                            break;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
