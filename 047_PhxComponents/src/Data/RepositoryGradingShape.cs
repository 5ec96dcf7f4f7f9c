/*
 * Represents one grading shape stored in a repository and keeps its cached metadata in step with
 * the repository and, for share items, with a file under the share root. Every read and write is
 * sent as a Telegram through Provider.ExecuteSingle, and callers block on the returned task except
 * in the two async loaders. Metadata fields are filled lazily by LoadMetaData on first getter
 * access and refreshed by InitInternal from any metadata reply. Before a save, ExtractMetaData
 * derives them from the shape content instead. Share operations first check offline and
 * synchronization state, then touch the share file, then the repository, and finally call
 * UpdateSynchonizeShareRepository and broadcast the change.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using static Phx.Components.ViewModelFactory.ViewModel;
using Telegram = Phx.Components.Data.Repository.Telegram;
using TelegramResponse = Phx.Components.Data.Repository.TelegramResponse;

namespace Phx.Components.Data
{
    /// <summary>
    /// A grading shape entry in a repository directory. The same ItemId identifies it in the
    /// repository, in the index and in broadcasts; moving between repository kinds recreates the
    /// element under that ItemId rather than giving it a new id.
    /// </summary>
    [DebuggerDisplay("RepositoryGradingShape: {Name}, {ItemId}")]
    internal class RepositoryGradingShape : RepositoryItemBase, IRepositoryGradingShape
    {
        #region Variables

        /// <summary>
        /// Set to true only after a metadata reply that is not an explicit failure; every lazy
        /// getter calls LoadMetaData while it is false, so a failed load is tried again on the next
        /// access.
        /// </summary>
        private bool isInitializedMetaData;

        /// <summary>
        /// Cached metadata fields. They are filled from a metadata reply by InitInternal or from
        /// shape content by ExtractMetaData, and sent back to the repository by WriteMetaData; the
        /// dates travel as tick counts.
        /// </summary>
        private string description;
        private DateTime? dateLastModify;
        private DateTime? dateCreated;
        private string author;
        private string processor;
        private string appVersion;
        private string fileSchema;
        /// <summary>
        /// PNG-encoded thumbnail bytes, carried as Base64 text in the Thumbnail property of
        /// metadata telegrams.
        /// </summary>
        private byte[] thumbnailStream;
        /// <summary>
        /// Decoded image built from thumbnailStream on first access; while it is non-null the
        /// Thumbnail getter returns it without decoding again, and LoadMetaData and
        /// ReloadRepositoryData clear it.
        /// </summary>
        private ImageSource thumbnail;
        #endregion

        #region IRepositoryItemBase

        /// <summary>
        /// Renames the item in the repository and rewrites the stored shape so its content carries
        /// the new name. Checks run in this order: access, empty name, duplicate among the
        /// directory's other items, then unchanged name, which returns Ok without sending any
        /// telegram. The duplicate test uses string equality, so 'Shape A' and 'shape a' can both
        /// exist in one directory.
        /// </summary>
        public override RepositoryProviderResult SetName(String value)
        {
            // Captured before any change, so the share steps below follow the writable kind the
            // item had on entry.
            bool isChangingShareElement = WritableRepositoryKind == RepositoryKind.Share;
            if (IsFirmware
                || IsReadOnly)
            {
                // Firmware and read-only items are never renamed.
                return RepositoryProviderResult.AccessDenied;
            }
            if (string.IsNullOrEmpty(value))
            {
                // Null and empty names are rejected; a name made only of spaces passes this test.
                return RepositoryProviderResult.InvalidName;
            }

            // Items are compared by ItemId as well, so the item's own current name never counts as
            // a duplicate.
            if (Directory.Items.Any(item => (item.ItemId != itemId) && (item.Name == value)) == true)
            {
                return RepositoryProviderResult.DuplicateName;
            }

            if (name != value)
            {
                // Stays null unless the share file is loaded below; a null value later makes the
                // method fetch the shape from the repository instead.
                IShapeCollectionGrading shapeCollectionGrading = null;

                // check offline synchonize changes
                if (isChangingShareElement == true && Provider.IsSynchonizeInProgress == false)
                {
                    // An offline share refuses the rename instead of changing the repository while
                    // the share file cannot be updated.
                    if (Provider.IsShareOffline == true)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // Read from file if lock times tell us the the local file is the last one
                    Provider.DoCheckShareSynchonizeRequired(out ulong _);
                    // DoCheckShareSynchonizeRequired refreshes IsShareSynchonizeRequired; a
                    // pending synchronization means the local state may be stale, so the rename
                    // stops here.
                    if (Provider.IsShareSynchonizeRequired == true &&
                        Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }
                    // The path is built by plain string concatenation of the share root and the
                    // stored shareFilePath; no separator is added here.
                    var fileName = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    if (File.Exists(fileName) == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }
                    // For share items the shape is loaded from the share file and renamed in
                    // memory; SetShapeData later writes this copy back to the same file.
                    shapeCollectionGrading = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
                    if (shapeCollectionGrading.LoadFile(fileName) == false)
                    {
                        // Fails before any repository change when the share file cannot be loaded.
                        return RepositoryProviderResult.Error;
                    }
                    shapeCollectionGrading.MetaData.Name = value;
                }

                // Only the item id and name are sent; the other stored metadata is left as it is.
                Telegram telegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                {
                    { CommandParameter.ItemId, itemId.ToString() },
                    { RepositoryItemProperties.Name, value }
                };

                // Blocks the calling thread until the provider answers.
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegram);
                resultTelegram.Wait();

                // The cached name changes only after the repository accepts the telegram, so a
                // rejected rename leaves Name as it was.
                if (resultTelegram.Result.Response is TelegramResponse.Ok)
                {
                    // send event
                    name = value;
                    // Broadcasts the sent telegram so listeners learn the new name.
                    SendBroadcast(telegram, RepositoryItemType);

                    if (isChangingShareElement == true)
                    {
                        // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                        Provider.UpdateSynchonizeShareRepository();
                    }
                    // Because name was already set above, GetShapeData's ImportMetaData copies the
                    // new name into the loaded shape before SetShapeData saves it.
                    if (shapeCollectionGrading == null)
                    {
                        // take grading shape from repository
                        GetShapeData(out shapeCollectionGrading);
                    }
                    // SetShapeData runs on every successful rename that has shape data, so the stored
                    // content keeps the same name as the metadata. Its own result is not returned.
                    if (shapeCollectionGrading != null)
                    {
                        SetShapeData(shapeCollectionGrading);
                    }

                    // Update share structure after DCFiles content.
                    if (isChangingShareElement == true)
                    {
                        // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                        Provider.UpdateSynchonizeShareRepository();
                    }
                    return RepositoryProviderResult.Ok;
                }
                else
                {
                    // A rejected telegram maps to Error; the provider's reason is not passed on.
                    return RepositoryProviderResult.Error;
                }
            }

            // Reached only when the requested name equals the current one.
            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Loads metadata once on first read; if that load fails, the value set at construction or
        /// by the last InitInternal call is returned.
        /// </summary>
        public override string Name
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return name;
            }
        }

        /// <summary>
        /// Moves the item under newParentId. Local functions handle moves that touch the share:
        /// share to share moves the file, other kinds to share copy the content into a new share
        /// file, and share to Customer or Dalranix deletes the share file and recreates the element
        /// in the Customer repository. Every other combination only remounts the item and sends
        /// ChangeIndex.
        /// </summary>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // The target must resolve to a RepositoryDirectory; an unknown id or another item type
            // yields DirectoryNotFound.
            if (Provider.GetItem(newParentId) is not RepositoryDirectory newTargetDirectory)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }
            // Captured before any remount, so the local functions can still remove the item from
            // its original parent's cache.
            var currentDirectory = GetParent();

            // Keeps the same repository element and moves only the share file into the target
            // directory's share path, keeping the file name.
            RepositoryProviderResult MoveFromShareToShare()
            {
                if (IsFirmware
                    || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }
                // A move into the current parent returns Ok before any file or repository work.
                if (Equals(newParentId, ParentId))
                {
                    // move into the same directory, ignore this
                    return RepositoryProviderResult.Ok;
                }

                // Stays empty unless the share file is moved below.
                var newShareFile = string.Empty;
                bool done;
                // While a synchronization is running the file move is skipped and newShareFile
                // keeps its empty value for the path update further down.
                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline == true)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }
                    // Read from file if lock times tell us the the local file is the last one
                    Provider.DoCheckShareSynchonizeRequired(out var _);
                    if (Provider.IsShareSynchonizeRequired == true &&
                        Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // Looked up again inside the share branch with the same directory type check
                    // as at the start of Move.
                    if (Provider.GetItem(newParentId) is not RepositoryDirectory newTargetDir)
                    {
                        return RepositoryProviderResult.DirectoryNotFound;
                    }

                    var sourceFileName = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // Only the file name part of shareFilePath is kept and appended to the
                    // target's share path, so a stored path ending in 'x.shsg' becomes
                    // GetSharePath(target) followed by 'x.shsg'.
                    newShareFile = newTargetDir.GetSharePath(newTargetDir) + Path.GetFileName(shareFilePath);
                    // File exceptions are mapped to results: UnauthorizedAccessException to
                    // AccessDenied, ArgumentException and PathTooLongException to InvalidName,
                    // anything else to Error. Nothing in the repository has changed yet when these
                    // return.
                    try
                    {
                        // move file from old directory (currentDirectory) to new one (newTargetDirectory).
                        File.Move(sourceFileName, newShareFile);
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

                // remove item from old directory (file name in cache) and create new one in new target DC (parentDirectory).
                done = ((RepositoryDirectory)Directory).UnmountItem(this);
                // MountItem runs only when UnmountItem succeeded; otherwise done stays false and
                // the function ends with Error.
                if (done == true)
                {
                    done = newTargetDirectory.MountItem(this);
                }
                ParentId = newParentId;

                if (done == true)
                {
                    // ChangeIndex carries the item id and parentId to the repository index; the
                    // share file path and share counter are updated only after it succeeds.
                    Telegram telegramChangeIndex = new(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        { CommandParameter.ItemId, itemId.ToString() },
                        { RepositoryItemProperties.ParentId, parentId.ToString() }
                    };

                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegramChangeIndex);
                    resultTelegram.Wait();
                    if (resultTelegram.Result.Response is TelegramResponse.Ok)
                    {
                        // send event
                        SendBroadcast(telegramChangeIndex, RepositoryItemType);
                        // update local share file path
                        SetShareFilePath(newShareFile);
                        // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                        Provider.UpdateSynchonizeShareRepository();

                        // Ok only when unmount, mount and the index change all succeeded.
                        return RepositoryProviderResult.Ok;
                    }
                }
                // Returned when unmount, mount or ChangeIndex did not succeed.
                return RepositoryProviderResult.Error;
            }

            // Copies the shape content out of the current repository into a new share file,
            // removes the element from the source repository, and recreates it under the same
            // ItemId in the share repository.
            RepositoryProviderResult MoveFromCustomToShare()
            {
                if (IsFirmware
                    || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }
                if (Equals(newParentId, ParentId))
                {
                    // move into the same directory, ignore this
                    return RepositoryProviderResult.Ok;
                }

                var newShareFile = string.Empty;

                // load grading data (DataContainerFile) from custom source
                var gradingShapeToMove = ShapeData?.PhxClone();
                // ShapeData returns null on any load failure, so missing or unreadable content
                // stops the move before any change is made.
                if (gradingShapeToMove == null)
                {
                    // Covers every load failure here, since ShapeData maps all of them to null.
                    return RepositoryProviderResult.NoGradingShape;
                }

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline == true)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }
                    // Read from file if lock times tell us the the local file is the last one
                    Provider.DoCheckShareSynchonizeRequired(out var _);
                    if (Provider.IsShareSynchonizeRequired == true &&
                        Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // get new target path
                    var shareDirectory = newTargetDirectory.GetSharePath(newTargetDirectory);
                    // The share file name comes from the shape's stored file path. A name ending
                    // in '.sgsf' has that part replaced by '.shsg', and a name without '.shsg'
                    // gets it appended, so 'abc.sgsf' and 'abc' both become 'abc.shsg'.
                    var shareFileName = Path.GetFileName(gradingShapeToMove.MetaData.FilePath);
                    if (string.IsNullOrEmpty(shareFileName))
                    {
                        // A new Guid gives a unique file name when the shape has no stored path.
                        shareFileName = Guid.NewGuid().ToString();
                    }
                    if (shareFileName.EndsWith(".sgsf", StringComparison.OrdinalIgnoreCase))
                    {
                        shareFileName = shareFileName.Replace(".sgsf", ".shsg");
                    }
                    if (!shareFileName.EndsWith(".shsg", StringComparison.OrdinalIgnoreCase))
                    {
                        shareFileName += ".shsg";
                    }

                    newShareFile = shareDirectory + Path.GetFileName(shareFilePath) + shareFileName;

                    // save grading data (DataContainerFile) from custom source to share
                    var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storageSchema.LoadLatestSchema();
                    try
                    {
                        gradingShapeToMove.MetaData.FilePath = newShareFile;
                        if (gradingShapeToMove.SaveFile(newShareFile, storageSchema) == false)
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

                // remove grading from custom source
                Task<Telegram> removeElementTask = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    { RepositoryDirectoryProperties.ItemId, ItemId.ToString() },
                });
                removeElementTask.Wait();
                // The index entry is removed only after the element itself is gone, and the old
                // parent's cache is cleared only when both removals succeed.
                if (removeElementTask.Result.Response is TelegramResponse.Ok)
                {
                    Telegram telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        { RepositoryDirectoryProperties.ItemId, ItemId.ToString() },
                    };
                    Task<Telegram> removeIndexTask = Provider.ExecuteSingle(RepositoryKind, telegram);
                    removeIndexTask.Wait();
                    if (removeIndexTask.Result.Response is TelegramResponse.Ok)
                    {
                        // remove grading from its current parent
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                }

                // create new grading element in share
                var cloneInNewDirectory = new RepositoryGradingShape(ItemId, Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };
                // A fresh item with the same ItemId in the target kind writes content and metadata
                // through one AddElement telegram; its own cached fields are filled by
                // ExtractMetaData during that call.
                var result = cloneInNewDirectory.SetGradingShapeInRepository(gradingShapeToMove, true);
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }
                // AddIndex registers the new element in the target repository's index with its
                // parent, type, read-only and hidden flags and sort order.
                Telegram addIndex = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    { RepositoryGradingShapeProperties.ItemId, cloneInNewDirectory.ItemId.ToString() },
                    { RepositoryGradingShapeProperties.RepositoryType, cloneInNewDirectory.RepositoryItemType.ToString() },
                    { RepositoryGradingShapeProperties.ParentId, cloneInNewDirectory.ParentId.ToString() },
                    { RepositoryGradingShapeProperties.IsReadOnly, cloneInNewDirectory.IsReadOnly.ToString() },
                    { RepositoryGradingShapeProperties.IsHiddenCps, cloneInNewDirectory.IsHiddenCps.ToString() },
                    { RepositoryGradingShapeProperties.IsHiddenCpsDesign, cloneInNewDirectory.IsHiddenCpsDesign.ToString() },
                    { RepositoryGradingShapeProperties.IsHiddenCpsLite, cloneInNewDirectory.IsHiddenCpsLite.ToString() },
                    { RepositoryGradingShapeProperties.SortDescription, cloneInNewDirectory.SortDescription.ToString() }
                };

                // Sent to the target directory's kind, where the clone now lives, not to this
                // item's old kind.
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, addIndex);
                resultTelegram.Wait();
                if (resultTelegram.Result.Response is TelegramResponse.Ok)
                {
                    // Mount item in new target directory
                    ((RepositoryDirectory)newTargetDirectory).MountItem(cloneInNewDirectory);

                    // This instance takes over the clone's parent, kind and directory, so this
                    // object now reports the new location.
                    ParentId = cloneInNewDirectory.ParentId;
                    RepositoryKind = cloneInNewDirectory.RepositoryKind;
                    Directory = cloneInNewDirectory.Directory;

                    // send event
                    SendBroadcast(addIndex, RepositoryItemType.GradingShape);

                    // Clone and original both get the new share path, so whichever object is used
                    // next finds the file.
                    cloneInNewDirectory.SetShareFilePath(newShareFile);
                    // update local share file path
                    SetShareFilePath(newShareFile);

                    // Update share structure after DCFiles content.
                    // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                    Provider.UpdateSynchonizeShareRepository();

                    // shape collection grading in ShapeCollection changed, the clone set the changed date correctly
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(gradingShapeToMove.Id);

                    return RepositoryProviderResult.Ok;
                }

                return RepositoryProviderResult.Error;
            }

            // Deletes the share file and recreates the element under the same ItemId in the
            // Customer repository from a cloned copy of its content.
            RepositoryProviderResult MoveFromShareToCustom()
            {
                if (IsFirmware
                    || IsReadOnly)
                {
                    return RepositoryProviderResult.AccessDenied;
                }
                if (Equals(newParentId, ParentId))
                {
                    // move into the same directory, ignore this
                    return RepositoryProviderResult.Ok;
                }

                // load grading data (DataContainerFile) from share
                var gradingShapeToMove = ShapeData?.PhxClone();
                if (gradingShapeToMove == null)
                {
                    return RepositoryProviderResult.NoGradingShape;
                }

                // While a synchronization is running the share file is left in place and only the
                // repository entries are moved.
                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline == true)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }
                    // Read from file if lock times tell us the the local file is the last one
                    Provider.DoCheckShareSynchonizeRequired(out var _);
                    if (Provider.IsShareSynchonizeRequired == true &&
                        Provider.IsSynchonizeInProgress == false)
                    {
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    // The file path is cleared once the file is deleted, so the copy stored in the
                    // custom repository holds no share path.
                    string fileName = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    try
                    {
                        // remove grading from share
                        File.Delete(fileName);
                        gradingShapeToMove.MetaData.FilePath = string.Empty;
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

                // remove grading from share
                Task<Telegram> removeElementTask = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    { RepositoryDirectoryProperties.ItemId, ItemId.ToString() },
                });
                removeElementTask.Wait();
                // The share counter is updated whenever RemoveElement succeeds, also when
                // RemoveIndex then fails.
                if (removeElementTask.Result.Response is TelegramResponse.Ok)
                {
                    Telegram telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        { RepositoryDirectoryProperties.ItemId, ItemId.ToString() },
                    };
                    Task<Telegram> removeIndexTask = Provider.ExecuteSingle(RepositoryKind, telegram);
                    removeIndexTask.Wait();
                    if (removeIndexTask.Result.Response is TelegramResponse.Ok)
                    {
                        // remove grading from its current parent
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                    // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                    Provider.UpdateSynchonizeShareRepository();
                }

                // create new grading element (but in custom repository)
                var cloneInNewDirectory = new RepositoryGradingShape(ItemId, Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };
                // The clone stores content and metadata through AddElement in the Customer
                // repository; its result is returned directly when it is not Ok.
                var result = cloneInNewDirectory.SetGradingShapeInRepository(gradingShapeToMove, true);
                if (result != RepositoryProviderResult.Ok)
                {
                    return result;
                }
                Telegram addIndex = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    { RepositoryGradingShapeProperties.ItemId, cloneInNewDirectory.ItemId.ToString() },
                    { RepositoryGradingShapeProperties.RepositoryType, cloneInNewDirectory.RepositoryItemType.ToString() },
                    { RepositoryGradingShapeProperties.ParentId, cloneInNewDirectory.ParentId.ToString() },
                    { RepositoryGradingShapeProperties.IsReadOnly, cloneInNewDirectory.IsReadOnly.ToString() },
                    { RepositoryGradingShapeProperties.IsHiddenCps, cloneInNewDirectory.IsHiddenCps.ToString() },
                    { RepositoryGradingShapeProperties.IsHiddenCpsDesign, cloneInNewDirectory.IsHiddenCpsDesign.ToString() },
                    { RepositoryGradingShapeProperties.IsHiddenCpsLite, cloneInNewDirectory.IsHiddenCpsLite.ToString() },
                    { RepositoryGradingShapeProperties.SortDescription, cloneInNewDirectory.SortDescription.ToString() }
                };

                // The index entry goes to the Customer repository, the same kind the clone was
                // created in.
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind.Customer, addIndex);
                resultTelegram.Wait();
                if (resultTelegram.Result.Response is TelegramResponse.Ok)
                {
                    ((RepositoryDirectory)newTargetDirectory).MountItem(cloneInNewDirectory);

                    // As in the move to the share, this object adopts the clone's location; no
                    // share file path is set, since the item no longer lives in the share.
                    ParentId = cloneInNewDirectory.ParentId;
                    RepositoryKind = cloneInNewDirectory.RepositoryKind;
                    Directory = cloneInNewDirectory.Directory;

                    // send event
                    SendBroadcast(addIndex, RepositoryItemType.GradingShape);

                    // shape collection grading in ShapeCollection changed, the clone set the changed date correctly
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(gradingShapeToMove.Id);

                    return RepositoryProviderResult.Ok;
                }

                return RepositoryProviderResult.Error;
            }

            // Checked only after the local functions are defined; an item whose parent cannot be
            // found is not moved.
            if (currentDirectory == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }
            // Dispatch by source and target kind: both share, target share only, or target
            // Customer or Dalranix from a share source; everything else falls through to a plain
            // remount below.
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind == RepositoryKind.Share)
            {
                return MoveFromShareToShare();
            }
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind != RepositoryKind.Share)
            {
                return MoveFromCustomToShare();
            }
            if (newTargetDirectory.RepositoryKind == RepositoryKind.Customer || newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix)
            {
                if (currentDirectory.RepositoryKind == RepositoryKind.Share)
                {
                    return MoveFromShareToCustom();
                }
            }

            // Plain move outside the share: the element stays in its repository and only its
            // parent link and index entry change.
            if (Provider.GetItem(newParentId) is RepositoryDirectory newParentDirectory)
            {
                // remove item from old directory and create new one in new parent
                bool done = ((RepositoryDirectory)Directory).UnmountItem(this);
                if (done == true)
                {
                    done = newParentDirectory.MountItem(this);
                }
                ParentId = newParentId;

                if (done == true)
                {
                    Telegram telegramChangeIndex = new(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        { CommandParameter.ItemId, itemId.ToString() },
                        { RepositoryItemProperties.ParentId, parentId.ToString() }
                    };

                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegramChangeIndex);
                    resultTelegram.Wait();
                    if (resultTelegram.Result.Response is TelegramResponse.Ok)
                    {
                        // send event
                        SendBroadcast(telegramChangeIndex, RepositoryItemType);
                        return RepositoryProviderResult.Ok;
                    }
                }
            }
            return RepositoryProviderResult.Error;
        }

        #endregion

        #region IRepositoryGradingShape

        /// <summary>
        /// Fetches and deserializes the full shape on every read with blocking calls; any failure,
        /// including NoGradingShape, gives null.
        /// </summary>
        public IShapeCollectionGrading ShapeData
        {
            get
            {
                if (GetShapeData(out var shapeData) == RepositoryProviderResult.Ok)
                {
                    return shapeData;
                }

                return null;
            }
        }

        /// <summary>
        /// Non-blocking counterpart of GetShapeData: content first, then metadata, which also
        /// refreshes this item's cached fields through InitInternal. Every failure returns null,
        /// without the NoGradingShape distinction.
        /// </summary>
        public async Task<IShapeCollectionGrading> GetShapeDataAsync()
        {
            Telegram result = await Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                { CommandParameter.ItemId, itemId.ToString() }
            });

            string gradingShapeAsString;
            if (result.Response is TelegramResponse.Ok)
            {
                gradingShapeAsString = result[CommandParameter.Content];

                result = await Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    { CommandParameter.ItemId, itemId.ToString() }
                });
            }
            else
            {
                return null;
            }
            if (result?.Response is TelegramResponse.Ok)
            {
                InitInternal(result);
                var shapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
                // ImportMetaData runs only after successful deserialization and writes this item's
                // Name and Description into the shape.
                if (Deserialize(gradingShapeAsString, shapeData))
                {
                    ImportMetaData(shapeData);
                    return shapeData;
                }
            }
            return null;
        }

        /// <summary>
        /// Saves shape content for this item. For share items the share file is rewritten first,
        /// then the repository content and metadata; on success other processes are told through
        /// IInterProcessData.
        /// </summary>
        public RepositoryProviderResult SetShapeData(IShapeCollectionGrading shapeCollection)
        {
            // The shape's own Id has to resolve to an existing repository item, otherwise nothing
            // is written.
            if (Provider.GetItem(shapeCollection.Id) == null)
            {
                return RepositoryProviderResult.NoGradingShape;
            }
            if (WritableRepositoryKind == RepositoryKind.Share)
            {
                // save grading data (DataContainerFile) into share
                if (Provider.IsSynchonizeInProgress == false)
                {
                    // check offline synchonize changes
                    // Read from file if lock times tell us the the local file is the last one
                    Provider.DoCheckShareSynchonizeRequired(out var _);
                    // && binds tighter than ||, so this reads offline OR (synchronization required
                    // AND none running); inside this branch none is running, so either flag alone
                    // blocks the save.
                    if (Provider.IsShareOffline == true || Provider.IsShareSynchonizeRequired == true && Provider.IsSynchonizeInProgress == false)
                    {
                        // cannot save, database changed, please start frm with file > open
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    var fileName = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // A missing share file is reported as out of sync here instead of being
                    // created.
                    if (File.Exists(fileName) == false)
                    {
                        // cannot save, database changed, please start frm with file > open
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }
                    // Each save loads the latest schema, so the file is written in the newest
                    // schema version.
                    var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storageSchema.LoadLatestSchema();
                    try
                    {
                        if (shapeCollection.SaveFile(fileName, storageSchema) == false)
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
                    // Update share structure after DCFiles content.
                    // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                    Provider.UpdateSynchonizeShareRepository();
                }
            }
            // While a synchronization is running the share file step above is skipped and only the
            // repository is updated.
            var result = SetGradingShapeInRepository(shapeCollection, false);
            if (result == RepositoryProviderResult.Ok)
            {
                // Other processes are notified only after the repository accepted both content and
                // metadata.
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(shapeCollection.Id);
            }
            return result;
        }

        /// <summary>
        /// Deletes the share file when present, then removes the element and its index entry from
        /// the writable repository, clears it from the parent cache and notifies other processes.
        /// </summary>
        public override RepositoryProviderResult Remove()
        {
            if (IsFirmware
                || IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }
            if (WritableRepositoryKind == RepositoryKind.Share)
            {
                if (Provider.IsSynchonizeInProgress == false)
                {
                    // Read from file if lock times tell us the the local file is the last one
                    Provider.DoCheckShareSynchonizeRequired(out var _);
                    if (Provider.IsShareOffline == true || Provider.IsShareSynchonizeRequired == true && Provider.IsSynchonizeInProgress == false)
                    {
                        // cannot save, database changed, please start frm with file > open
                        return RepositoryProviderResult.Offline_OutOfSync;
                    }

                    var fileName = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                    // A missing share file is not an error; removal continues with the repository
                    // entries.
                    if (File.Exists(fileName) == true)
                    {
                        try
                        {
                            File.Delete(fileName);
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
            }

            // Both removal telegrams use WritableRepositoryKind rather than RepositoryKind.
            Task<Telegram> task = Provider.ExecuteSingle(WritableRepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
            {
                { RepositoryDirectoryProperties.ItemId, ItemId.ToString() },
            });
            task.Wait();
            // The broadcast, share update and cache removal all need both RemoveElement and
            // RemoveIndex to succeed; otherwise the method returns Error.
            if (task.Result.Response is TelegramResponse.Ok)
            {
                Telegram telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                {
                    { RepositoryDirectoryProperties.ItemId, ItemId.ToString() },
                };
                Task<Telegram> removeIndexTask = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
                removeIndexTask.Wait();
                if (removeIndexTask.Result.Response is TelegramResponse.Ok)
                {
                    SendBroadcast(telegram, RepositoryItemType.GradingShape);
                    if (WritableRepositoryKind == RepositoryKind.Share)
                    {
                        // Increment share counter (checksum), broadcast to all metadata, write into share structure.
                        Provider.UpdateSynchonizeShareRepository();
                    }

                    // remove grading from its current parent
                    GetParent()?.RemoveItemFromCache(ItemId);

                    // Notifies with this item's id, since the element itself no longer exists.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ItemId);
                    return RepositoryProviderResult.Ok;
                }
            }
            return RepositoryProviderResult.Error;
        }

        #endregion

        #region Construction

        /// <summary>
        /// Builds an item from an index or metadata telegram; each property present in it is copied
        /// into the fields, and the others keep their defaults.
        /// </summary>
        internal RepositoryGradingShape(Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.GradingShape, kind)
        {
            Provider = provider;
            InitInternal(telegram);
        }

        /// <summary>
        /// Builds an item from its id only; name and the other metadata are fetched on first getter
        /// access through LoadMetaData.
        /// </summary>
        internal RepositoryGradingShape(Guid GradingShapeId, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.GradingShape, kind)
        {
            Provider = provider;
            itemId = GradingShapeId;
        }

        /// <summary>
        /// Returns the stored content as bytes without deserializing it. A reply whose Reason
        /// parses to ParameterErrorNoContent yields NoGradingShape; any other failure yields Error
        /// and leaves the array null.
        /// </summary>
        public RepositoryProviderResult GetRawFileStream(out byte[] shapeAsFileStream)
        {
            shapeAsFileStream = null;

            Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                { CommandParameter.ItemId, itemId.ToString() }
            });

            resultTelegram.Wait();

            var result = resultTelegram.Result;

            if (result.Response is TelegramResponse.Ok)
            {
                // Content arrives as Base64 text; for example 'AAEC' decodes to the bytes 0, 1, 2.
                shapeAsFileStream = Convert.FromBase64String(result[CommandParameter.Content]);
                return RepositoryProviderResult.Ok;
            }
            // An absent or unknown Reason fails Enum.TryParse and falls through to Error.
            if (Enum.TryParse(result[ErrorParameter.Reason], out ErrorReason reason) == true &&
                reason == ErrorReason.ParameterErrorNoContent)
            {
                return RepositoryProviderResult.NoGradingShape;
            }

            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Runs the base reload first; only when it succeeds is the cached image dropped and
        /// metadata fetched again, and that fetch's result is returned.
        /// </summary>
        public override bool ReloadRepositoryData()
        {
            if (base.ReloadRepositoryData() == true)
            {
                thumbnail = null;
                return LoadMetaData();
            }
            return false;
        }

        /// <summary>
        /// Writes a shape into the repository. addElement true sends one AddElement telegram
        /// carrying content and metadata; false sends SetElementContent and then
        /// SetElementMetaData, broadcasting only when both succeed. A null shape sends nothing and
        /// returns Ok.
        /// </summary>
        internal RepositoryProviderResult SetGradingShapeInRepository(IShapeCollectionGrading value, bool addElement)
        {
            if (value != null)
            {
                // extract meta data from shape
                var shapeToSave = value.PhxClone();
                // ExtractMetaData, including its ResetModify call, works on the object PhxClone
                // returned; this item's cached fields change even if the send later fails.
                ExtractMetaData(shapeToSave);
                string shapeAsString = Serialize(shapeToSave);
                Telegram telegram;

                if (addElement == true)
                {
                    // add new element
                    Telegram addElementTelegram = new(TelegramCommand.AddElement, Guid.NewGuid())
                    {
                        { CommandParameter.Content, shapeAsString }
                    };

                    // WriteMetaData adds ItemId and the metadata keys to the same telegram, next
                    // to Content.
                    WriteMetaData(ref addElementTelegram);

                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, addElementTelegram);
                    resultTelegram.Wait();
                    telegram = resultTelegram.Result;
                }
                else
                {
                    // overwrite old data
                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid())
                    {
                        { RepositoryGradingShapeProperties.ItemId, ItemId.ToString() },
                        { CommandParameter.Content, shapeAsString },
                    });
                    resultTelegram.Wait();
                    telegram = resultTelegram.Result;

                    if (telegram.Response is TelegramResponse.Ok)
                    {
                        // Metadata is sent only after the content was accepted, so a failed
                        // content write leaves the stored metadata untouched.
                        Telegram telegram2 = new(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                        {
                            { RepositoryGradingShapeProperties.ItemId, ItemId.ToString() },
                        };

                        WriteMetaData(ref telegram2);

                        Task<Telegram> resultTelegram2 = Provider.ExecuteSingle(RepositoryKind, telegram2);
                        resultTelegram2.Wait();
                        telegram = resultTelegram2.Result;
                        if (telegram.Response is TelegramResponse.Ok)
                        {
                            SendBroadcast(telegram2, RepositoryItemType);
                        }
                    }
                }

                // Result mapping: Ok to Ok, a failure whose Reason parses to AccessDenied to
                // AccessDenied, everything else, including a reply with no Response value, to
                // Error.
                if (telegram.Response is TelegramResponse.Ok)
                {
                    return RepositoryProviderResult.Ok;
                }
                else if (telegram.Response.HasValue &&
                    Enum.TryParse(telegram[ErrorParameter.Reason], out ErrorReason reason) == true &&
                    reason == ErrorReason.AccessDenied)
                {
                    return RepositoryProviderResult.AccessDenied;
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }

            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Blocking loader behind ShapeData and SetName: content first, then metadata. The metadata
        /// reply refreshes this item's cached fields through InitInternal before the content is
        /// deserialized into a new IShapeCollectionGrading.
        /// </summary>
        private RepositoryProviderResult GetShapeData(out IShapeCollectionGrading shapeData)
        {
            shapeData = null;
            Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
            {
                { CommandParameter.ItemId, itemId.ToString() }
            });
            resultTelegram.Wait();
            var result = resultTelegram.Result;
            if (result.Response is TelegramResponse.Ok)
            {
                var gradingShapeAsString = result[CommandParameter.Content];
                var metaDataTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    { CommandParameter.ItemId, itemId.ToString() }
                });
                metaDataTelegram.Wait();
                // A metadata reply without a Response value goes straight to Error.
                if (metaDataTelegram.Result?.Response.HasValue == true)
                {
                    var result2 = metaDataTelegram.Result;
                    if (result2.Response is TelegramResponse.Ok)
                    {
                        InitInternal(result2);
                        shapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
                        if (Deserialize(gradingShapeAsString, shapeData))
                        {
                            ImportMetaData(shapeData);
                            return RepositoryProviderResult.Ok;
                        }
                        // A shape that fails to deserialize is dropped, so the out value is never
                        // a partly filled object.
                        shapeData = null;
                    }

                    // Reached after a failed metadata reply or a failed deserialization; only a
                    // Reason of ParameterErrorNoContent turns into NoGradingShape.
                    if (Enum.TryParse(result2[ErrorParameter.Reason], out ErrorReason reason) == true &&
                        reason == ErrorReason.ParameterErrorNoContent)
                    {
                        return RepositoryProviderResult.NoGradingShape;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            else if (Enum.TryParse(result[ErrorParameter.Reason], out ErrorReason reason) == true &&
                reason == ErrorReason.ParameterErrorNoContent)
            {
                return RepositoryProviderResult.NoGradingShape;
            }
            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Returns true in every case, because InitInternal never reports failure.
        /// </summary>
        internal override bool Init(Telegram telegram)
        {
            return InitInternal(telegram);
        }

        /// <summary>
        /// True once LoadMetaData or LoadMetaDataAsync has applied a metadata reply.
        /// </summary>
        public bool IsInitializedMetaData => isInitializedMetaData;

        /// <summary>
        /// Walks every RepositoryGradingShapeProperties value and copies each property present in
        /// the telegram into its field; absent keys leave fields untouched. Returns true in every
        /// case.
        /// </summary>
        internal bool InitInternal(Telegram telegram)
        {
            foreach (RepositoryGradingShapeProperties prop in Enum.GetValues(typeof(RepositoryGradingShapeProperties)))
            {
                if (telegram[prop] != null)
                {
                    switch (prop)
                    {
                        case RepositoryGradingShapeProperties.ItemId:
                            // Guid.TryParse writes Guid.Empty to its out argument on failure, so
                            // an unparsable id replaces itemId with Guid.Empty; the same holds for
                            // parentId below.
                            Guid.TryParse(telegram[RepositoryGradingShapeProperties.ItemId], out itemId);
                            break;
                        case RepositoryGradingShapeProperties.ParentId:
                            Guid.TryParse(telegram[RepositoryGradingShapeProperties.ParentId], out parentId);
                            break;
                        case RepositoryGradingShapeProperties.IsHiddenCps:
                            // Boolean.TryParse accepts 'True' or 'false' in any letter case; any
                            // other text yields false.
                            Boolean.TryParse(telegram[RepositoryGradingShapeProperties.IsHiddenCps], out bool isHidden);
                            IsHiddenCps = isHidden;
                            break;
                        case RepositoryGradingShapeProperties.IsHiddenCpsDesign:
                            Boolean.TryParse(telegram[RepositoryGradingShapeProperties.IsHiddenCpsDesign], out bool isHiddenDesign);
                            IsHiddenCpsDesign = isHiddenDesign;
                            break;
                        case RepositoryGradingShapeProperties.IsHiddenCpsLite:
                            Boolean.TryParse(telegram[RepositoryGradingShapeProperties.IsHiddenCpsLite], out bool isHiddenLite);
                            IsHiddenCpsLite = isHiddenLite;
                            break;
                            case RepositoryGradingShapeProperties.ShareFilePath:
                            shareFilePath = telegram[RepositoryGradingShapeProperties.ShareFilePath];
                            break;
                        case RepositoryGradingShapeProperties.IsReadOnly:
                            Boolean.TryParse(telegram[RepositoryGradingShapeProperties.IsReadOnly], out bool isReadOnly);
                            IsReadOnly = isReadOnly;
                            break;
                        case RepositoryGradingShapeProperties.RecycleSourceId:
                            // Unlike the ids above, an empty or unparsable value keeps the
                            // previous recycleSourceId.
                            if (string.IsNullOrEmpty(telegram[RepositoryGradingShapeProperties.RecycleSourceId]) == false &&
                                Guid.TryParse(telegram[RepositoryGradingShapeProperties.RecycleSourceId], out var newRecycleSourceId))
                            {
                                recycleSourceId = newRecycleSourceId;
                            }
                            break;
                        case RepositoryGradingShapeProperties.Name:
                            name = telegram[RepositoryGradingShapeProperties.Name];
                            break;
                        case RepositoryGradingShapeProperties.Description:
                            description = telegram[RepositoryGradingShapeProperties.Description];
                            break;
                        case RepositoryGradingShapeProperties.Thumbnail:
                            // Text that is not valid Base64 makes Convert.FromBase64String throw a
                            // FormatException out of InitInternal.
                            thumbnailStream = Convert.FromBase64String(telegram[RepositoryGradingShapeProperties.Thumbnail]);
                            break;
                        case RepositoryGradingShapeProperties.DateLastModify:
                            // Dates are tick counts, the format WriteMetaData sends; text such as
                            // 'abc' fails long.TryParse and leaves dateLastModify unchanged, and
                            // new DateTime(long) yields DateTimeKind.Unspecified.
                            if (long.TryParse(telegram[RepositoryGradingShapeProperties.DateLastModify], out long dateLast))
                                dateLastModify = new DateTime(dateLast);
                            break;
                        case RepositoryGradingShapeProperties.DateCreated:
                            if (long.TryParse(telegram[RepositoryGradingShapeProperties.DateCreated], out long dateCreat))
                                dateCreated = new DateTime(dateCreat);
                            break;
                        case RepositoryGradingShapeProperties.Author:
                            author = telegram[RepositoryGradingShapeProperties.Author];
                            break;
                        case RepositoryGradingShapeProperties.Processor:
                            processor = telegram[RepositoryGradingShapeProperties.Processor];
                            break;
                        case RepositoryGradingShapeProperties.AppVersion:
                            appVersion = telegram[RepositoryGradingShapeProperties.AppVersion];
                            break;
                        case RepositoryGradingShapeProperties.FileSchema:
                            fileSchema = telegram[RepositoryGradingShapeProperties.FileSchema];
                            break;
                        case RepositoryGradingShapeProperties.SortDescription:
                            // Kept only when the text parses as an unsigned 32-bit value: '7' sets
                            // 7, while '-1' leaves sortDescription unchanged.
                            if (UInt32.TryParse(telegram[RepositoryGradingShapeProperties.SortDescription], out uint uintValue))
                            {
                                sortDescription = uintValue;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Async counterpart of LoadMetaData; unlike it, this does not clear the cached thumbnail
        /// image.
        /// </summary>
        public async Task<bool> LoadMetaDataAsync()
        {
            var resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
            {
                { CommandParameter.ItemId, itemId.ToString() }
            });
            await resultTelegram;
            var result = resultTelegram.Result;
            // Only an explicit non-Ok response counts as failure; a reply whose Response has no
            // value still marks metadata loaded and is applied.
            if (result.Response.HasValue &&
                result.Response.Value != TelegramResponse.Ok)
            {
                return false;
            }

            // The flag is set before InitInternal, which cannot fail, so the lazy getters stop
            // loading after this call.
            isInitializedMetaData = true;
            return InitInternal(resultTelegram.Result);
        }

        /// <summary>
        /// Blocking metadata load used by the lazy getters. The decoded thumbnail is cleared first,
        /// so new thumbnailStream bytes are decoded on the next access.
        /// </summary>
        public bool LoadMetaData()
        {
            thumbnail = null;

            Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind,
                new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                {
                    { CommandParameter.ItemId, itemId.ToString() }
                });

            resultTelegram.Wait();
            var result = resultTelegram.Result;
            if (result.Response.HasValue &&
                result.Response.Value != TelegramResponse.Ok)
            {
                return false;
            }

            isInitializedMetaData = true;
            return InitInternal(resultTelegram.Result);
        }

        /// <summary>
        /// Same lazy pattern as Name: one LoadMetaData attempt while not initialized, then the
        /// cached field.
        /// </summary>
        public string Description
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return description;
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                // Decoding happens once per cached image, and the first PNG frame becomes the
                // ImageSource; a null thumbnailStream gives a null Thumbnail.
                if ((thumbnailStream != null) &&
                    (thumbnail == null))
                {
                    var decode = new PngBitmapDecoder(new MemoryStream(thumbnailStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    thumbnail = decode.Frames[0];
                }
                return thumbnail;
            }
        }

        /// <summary>
        /// Returns the raw PNG bytes without decoding; null when no thumbnail was received or
        /// generated.
        /// </summary>
        public byte[] ThumbnailStream
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return thumbnailStream;
            }
        }

        /// <summary>
        /// Rebuilt from the ticks sent by WriteMetaData, so the value carries no DateTimeKind
        /// information.
        /// </summary>
        public DateTime? DateLastModify
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return dateLastModify;
            }
        }

        public DateTime? DateCreated
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return dateCreated;
            }
        }

        /// <summary>
        /// Author, Processor, AppVersion and FileSchema follow the same lazy pattern; after
        /// ExtractMetaData they hold values from the shape's history and the latest schema rather
        /// than from a repository reply.
        /// </summary>
        public string Author
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return author;
            }
        }

        public string Processor
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return processor;
            }
        }

        public string AppVersion
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return appVersion;
            }
        }

        public string FileSchema
        {
            get
            {
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                return fileSchema;
            }
        }

        /// <summary>
        /// Derives the cached metadata from shape content before a save: name and description from
        /// the shape, schema version from the latest storage schema, creation data from the first
        /// history entry and modification data from the last. It then renders a 64 by 64 PNG
        /// thumbnail and resets the project's modify state.
        /// </summary>
        private void ExtractMetaData(IShapeCollectionGrading shapeData)
        {
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();

            name = shapeData.MetaData.Name;
            description = shapeData.MetaData.Description;
            fileSchema = storageSchema.SchemaVersion;

            // With one history entry, first and last are the same item, so the created and
            // last-modified dates match; with none, the date and person fields keep their previous
            // values.
            if (shapeData.MetaData.ModificationHistory.Length > 0)
            {
                IModificationHistoryItem historyItem = shapeData.MetaData.ModificationHistory.First();
                if (historyItem != null)
                {
                    dateCreated = historyItem.Timestamp;
                    // The author is taken from the Processor of the first history entry.
                    author = historyItem.Processor;
                }

                historyItem = shapeData.MetaData.ModificationHistory.Last();
                if (historyItem != null)
                {
                    dateLastModify = historyItem.Timestamp;
                    processor = historyItem.Processor;
                    appVersion = historyItem.Version;
                }
            }

            // generate thumbnail
            Action generateThumbnail = () =>
            {
                // A temporary view model is built so that raster information of the first single
                // shape can be calculated before rendering.
                var patternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(shapeData.PatternProject);
                var singeShapeViewModel = patternProjectViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault();
                if (singeShapeViewModel != null)
                {
                    DependencyInjectionFactory.GetInstance<IShapingGrading>().SingleShapeBusiness.CalculateRasterInformation(singeShapeViewModel);
                }
                // The thumbnail is rendered from the first single shape across all groups, at 64
                // by 64 pixels.
                var thumb = shapeData.GetSingleShapesOfAllGroups().First().CreateThumbnail(new Dimension<int>(64, 64));
                if (thumb != null)
                {
                    var encoder = new PngBitmapEncoder() { Interlace = PngInterlaceOption.On };
                    encoder.Frames.Add(BitmapFrame.Create(thumb));
                    using MemoryStream ms = new MemoryStream();
                    encoder.Save(ms);
                    thumbnailStream = ms.GetBuffer();
                }
            };
            // WPF imaging and view models run on the UI thread: directly when there is no
            // dispatcher or the caller already owns it, otherwise through Invoke.
            if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
            {
                generateThumbnail();
            }
            else
            {
                // Invoke blocks until the UI thread has run the action, so thumbnailStream is set
                // before ExtractMetaData continues.
                ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, generateThumbnail);
            }

            // Save() on shape does reset modify states of shape, datacontainerfile, layout and all shape collection's single shapes.
            // If modify states are not reset then ApplicationSettings.RepositoryProvider.WritableRepository.ExecuteSecure(this.RepositoryKind)
            // saving would cause exception missing DCFiles file.
            shapeData.PatternProject.ResetModify();
        }

        /// <summary>
        /// Copies this item's Name and Description into a loaded shape with data-change events
        /// turned off, so the copy raises no change events, then restores the previous event
        /// setting.
        /// </summary>
        private void ImportMetaData(IShapeCollectionGrading shapeData)
        {
            if (shapeData != null)
            {
                bool bkp_changeFlag = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;

                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
                // This load happens while events are still off; the Name and Description getters
                // below then read the cached fields.
                if (isInitializedMetaData == false)
                {
                    LoadMetaData();
                }
                shapeData.MetaData.Name = Name;
                shapeData.MetaData.Description = Description;

                // Save() on shape does reset modify states of shape, datacontainerfile, layout and all shape collection's single shapes.
                // If modify states are not reset then ApplicationSettings.RepositoryProvider.WritableRepository.ExecuteSecure(this.RepositoryKind)
                // saving would cause exception missing DCFiles file.
                shapeData.PatternProject.ResetModify();
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = bkp_changeFlag;
            }
        }

        /// <summary>
        /// Writes the metadata fields into the telegram under their property keys. Name,
        /// Description, Author, Processor, AppVersion and FileSchema are always written, even when
        /// null; Thumbnail and the dates only when set. Parent, flags and sort order are not
        /// written here. Returns false only for a null telegram.
        /// </summary>
        internal bool WriteMetaData(ref Telegram telegram)
        {
            if (telegram != null)
            {
                foreach (RepositoryGradingShapeProperties prop in Enum.GetValues(typeof(RepositoryGradingShapeProperties)))
                {
                    switch (prop)
                    {
                        case RepositoryGradingShapeProperties.ItemId:
                            telegram[RepositoryGradingShapeProperties.ItemId] = itemId.ToString();
                            break;
                        case RepositoryGradingShapeProperties.Name:
                            telegram[RepositoryGradingShapeProperties.Name] = name;
                            break;
                        case RepositoryGradingShapeProperties.Description:
                            telegram[RepositoryGradingShapeProperties.Description] = description;
                            break;
                        case RepositoryGradingShapeProperties.Thumbnail:
                            if (thumbnailStream != null)
                                telegram[RepositoryGradingShapeProperties.Thumbnail] = Convert.ToBase64String(thumbnailStream);
                            break;
                        case RepositoryGradingShapeProperties.DateLastModify:
                            // Ticks are written as decimal text so that InitInternal's
                            // long.TryParse can read them back.
                            if (dateLastModify != null)
                                telegram[RepositoryGradingShapeProperties.DateLastModify] = dateLastModify.Value.Ticks.ToString();
                            break;
                        case RepositoryGradingShapeProperties.DateCreated:
                            if (dateCreated != null)
                                telegram[RepositoryGradingShapeProperties.DateCreated] = dateCreated.Value.Ticks.ToString();
                            break;
                        case RepositoryGradingShapeProperties.Author:
                            telegram[RepositoryGradingShapeProperties.Author] = author;
                            break;
                        case RepositoryGradingShapeProperties.Processor:
                            telegram[RepositoryGradingShapeProperties.Processor] = processor;
                            break;
                        case RepositoryGradingShapeProperties.AppVersion:
                            telegram[RepositoryGradingShapeProperties.AppVersion] = appVersion;
                            break;
                        case RepositoryGradingShapeProperties.FileSchema:
                            telegram[RepositoryGradingShapeProperties.FileSchema] = fileSchema;
                            break;
                    }
                }
                return true;
            }
            return false;
        }
        #endregion
    }
}
