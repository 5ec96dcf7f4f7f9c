/*
 * Represents a single machine entry in the repository and keeps its metadata, its stored content
 * and, for share items, a file on disk in step with each other. Every read and write goes through
 * telegrams sent with Provider.ExecuteSingle, and most calls block on the returned task. Metadata
 * fields load lazily the first time a getter runs, or are copied from machine data by
 * ExtractMetaData before they are written back with WriteMetaData. Renames, moves, content updates
 * and removals on a share item first check the share's sync state and change the file on disk,
 * then update the repository, and on success broadcast the change and update the share sync state.
 * Move picks one of three transfer paths, or a plain reparent, from the repository kinds of the
 * current and target directories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.Repository;
using static Phx.Components.Infrastructure.ApplicationSettings;

namespace Phx.Components.Data
{
    /// <summary>
    /// Implements <see cref="IRepositoryMachine"/>
    /// </summary>
    [DebuggerDisplay("RepositoryMachine: {Name}, {ItemId}")]
    internal class RepositoryMachine : RepositoryItemBase, IRepositoryMachine
    {
        #region fields

        /// <summary>
        /// Set to true at the start of LoadMetaData and LoadMetaDataAsync, before the request is
        /// sent, so a failed load still counts as done and the lazy getters do not ask again.
        /// </summary>
        bool isInitializedMetaData = false;
        /// <summary>
        /// The fields from here to configurationTemplateKwFileName cache the machine metadata;
        /// InitInternal fills them from a telegram, ExtractMetaData fills them from machine data,
        /// and WriteMetaData copies them back into a telegram.
        /// </summary>
        string fileSchema;
        string annotation;
        int componentType = 0;
        string cpu;
        int cpuVersion = 0;
        int dkNo = 0;
        double nbWidth = 0.0;
        string ipAddress;
        /// <summary>
        /// Snapshot of ipAddress taken by CheckOnlineStatus when it is called with updateData true;
        /// later checks without updateData ping this value, not the current field.
        /// </summary>
        string ipAddressOfLastCheck = string.Empty;
        int onlineId = 0;
        int dalranixMachineID = 0;
        /// <summary>
        /// Stays null until InitInternal sees a SupportedYcTypes entry or ExtractMetaData runs;
        /// WriteMetaData loops over it, and SetMachineInRepository calls ExtractMetaData first so
        /// the list is set before that happens.
        /// </summary>
        IReadOnlyCollection<YcType> supportedYcTypes = null;
        int sysCount = 0;
        double sysDistance = 0;
        bool tandem = false;
        int ycTrackCount = 0;
        string configurationTemplate;
        string configurationTemplateFileName;
        string configurationTemplateKw;
        string configurationTemplateKwFileName;
        /// <summary>
        /// Snapshot of onlineId cut to ushort by CheckOnlineStatus; a value of 0 makes the status
        /// NotConfigured.
        /// </summary>
        ushort knitLanIdOfLastCheck = 0;
        #endregion //fields

        #region constructors

        /// <summary>
        /// Copies any metadata present in the telegram into the fields right away, but
        /// isInitializedMetaData stays false, so the first lazy getter still asks the repository
        /// for the full metadata.
        /// </summary>
        internal RepositoryMachine(Telegram telegram, RepositoryProvider provider, RepositoryKind kind) : base(RepositoryItemType.Machine, kind)
        {
            Provider = provider;
            InitInternal(telegram);
        }

        /// <summary>
        /// Only the id is set here; every metadata field keeps its default until a getter triggers
        /// LoadMetaData or some other call runs InitInternal.
        /// </summary>
        internal RepositoryMachine(Guid MachineId, RepositoryProvider provider, RepositoryKind kind) : base(RepositoryItemType.Machine, kind)
        {
            Provider = provider;
            itemId = MachineId;
        }
        #endregion //constructors

        #region methods
        /// <summary>
        /// Sets the Name of the RepositoryMachine.
        /// </summary>
        /// <param name="value">The new name.</param>
        /// <returns><see cref="RepositoryProviderResult"/></returns>
        public override RepositoryProviderResult SetName(string value)
        {
            // Share items keep their content in a file under the share root as well as in the
            // repository, so a rename on a share item has to update the file and its name on disk
            // too.
            bool isShare = WritableRepositoryKind == RepositoryKind.Share;
            string newFileFam = string.Empty;

            // Protection is checked before the name, so a firmware or read-only item returns
            // AccessDenied even when the new name is empty.
            if (IsFirmware || IsReadOnly) return RepositoryProviderResult.AccessDenied;
            if (string.IsNullOrEmpty(value)) return RepositoryProviderResult.InvalidName;

            // Only siblings in the same directory are compared, the item itself is skipped, and
            // the string comparison is case-sensitive, so "Knit" and "knit" do not count as
            // duplicates.
            if (Directory.Items.Any(item => item.ItemId != itemId && item.Name == value)) return RepositoryProviderResult.DuplicateName;

            // When the name is unchanged no request is sent and the method returns Ok.
            if (name != value)
            {
                IMachineData machineData = null;

                // While a sync is running the disk steps are skipped and only the repository
                // telegram below is sent.
                if (isShare && Provider.IsSynchonizeInProgress == false)
                {
                    // share
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;
                    // The call refreshes IsShareSynchonizeRequired, which the next line reads; the
                    // hash it returns is not used here.
                    ulong dbHash;
                    Provider.DoCheckShareSynchonizeRequired(out dbHash);
                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    // The new file keeps the old folder and takes the new name with the .shmc
                    // extension; for example root "S:\" with shareFilePath "Mc\Old.shmc" and value
                    // "New" gives "S:\Mc\Old.shmc" and then "S:\Mc\New.shmc".
                    string newTempPath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    newFileFam = newTempPath.Substring(0, newTempPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase)) + @"\" + value + ".shmc";

                    // A file that is missing on disk means the local index no longer matches the
                    // share, so the rename stops before anything is changed.
                    if (File.Exists(newTempPath) == false)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    // load file
                    machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
                    // The name stored inside the file is changed and saved to the old path first,
                    // and only then is the file moved, so the renamed file already carries the new
                    // name.
                    if (machineData.LoadFile(newTempPath) == false)
                        return RepositoryProviderResult.Error;

                    try
                    {
                        // change name in file
                        machineData.Attrib.BaseData.TypeName = value;
                        // save file
                        if (machineData.SaveFile(newTempPath) == false)
                            return RepositoryProviderResult.Error;

                        name = value;
                        // rename file
                        File.Move(newTempPath, newFileFam);
                    }
                    catch
                    {
                        // Any exception from setting the name, saving or moving the file becomes a
                        // plain Error; this includes a move whose target file already exists.
                        return RepositoryProviderResult.Error;
                    }
                }

                // Only the id and the new name are sent; the other metadata stays as it is in the
                // repository.
                Telegram telegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid())
                {
                    [CommandParameter.ItemId] = this.itemId.ToString(),
                    [RepositoryItemProperties.Name] = value
                };
                // ExecuteSingle returns a task and Wait blocks the calling thread until the
                // repository answers.
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                resultTelegram.Wait();
                Telegram result = resultTelegram.Result;
                // A result without a response value falls through to Error in the same way as a
                // refusal.
                if (result.Response.HasValue)
                {
                    if (result.Response.Value == TelegramResponse.Ok)
                    {
                        name = value;

                        SendBroadcast(telegram, RepositoryItemType);
                        
                        // When the share branch did not run, machineData is still null, so the
                        // content is read from the repository; that read also refreshes the fields
                        // and copies Name into the content's TypeName.
                        if (machineData == null)
                            GetMachineData(out machineData);
                        // Records the renamed file path for share items so later calls build their
                        // paths from the new file name.
                        if (isShare)
                            SetShareFilePath(newFileFam);
                        // Writes the content back so the stored TypeName matches the new name; for
                        // share items SetMachineData also saves the file again.
                        if (machineData != null)
                            SetMachineData(machineData); 

                        if (isShare)
                        {
                            Provider.UpdateSynchonizeShareRepository();
                        }

                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }

        /// <summary>
        /// Gets the name of this machine, loading the meta data if required.
        /// </summary>
        public override string Name
        {
            // Lazy getter: the first read loads the metadata from the repository, and later reads
            // return the cached field.
            get
            {
                if (isInitializedMetaData == false)
                    LoadMetaData();
                return name;
            }
        }

        /// <summary>
        /// Moves this <see cref="RepositoryMachine"/> in shared repository to a new <see cref="RepositoryDirectory"/> in share repository
        /// or a new repository.
        /// </summary>
        /// <returns>A <see cref="RepositoryProviderResult"/> that shows the result.</returns>
        /// <param name="newParentId">The id of the new parent directory.</param>
        public override RepositoryProviderResult Move(Guid newParentId)
        {
            // The target is looked up through the provider; an id that does not resolve to a
            // RepositoryDirectory returns DirectoryNotFound before any other check.
            RepositoryDirectory newTargetDirectory = Provider.GetItem(newParentId) as RepositoryDirectory;
            if (newTargetDirectory == null)
                return RepositoryProviderResult.DirectoryNotFound;
            // GetParent can return null; that case is checked after the local functions, just
            // before one of them is chosen.
            RepositoryDirectory currentDirectory = this.GetParent();
            
            // Moves within the share: the file is moved on disk, the item is moved between the
            // in-memory directories, and the repository index is updated with a ChangeIndex
            // telegram.
            RepositoryProviderResult MoveFromShareToShare()
            {
                if (this.IsFirmware || this.IsReadOnly) return RepositoryProviderResult.AccessDenied;
                // Moving to the current parent is a no-op that reports Ok.
                if (newParentId == ParentId) return RepositoryProviderResult.Ok;

                string newFilePath = string.Empty;

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;
                    ulong dbHash;
                    Provider.DoCheckShareSynchonizeRequired(out dbHash);
                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    RepositoryDirectory dir = Provider.GetItem(newParentId) as RepositoryDirectory;
                    if (dir == null)
                        return RepositoryProviderResult.DirectoryNotFound;

                    string oldPath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    // The file keeps its name and is placed under the target directory's share
                    // path.
                    newFilePath = dir.GetSharePath(dir) + Path.GetFileName(this.shareFilePath);
                    try
                    {
                        // File.Move exceptions are mapped: no permission gives AccessDenied, bad
                        // or too long paths give InvalidName, and anything else gives Error.
                        File.Move(oldPath, newFilePath);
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

                // The item is taken out of its current directory first, and it is mounted into the
                // target only when that works, so it never sits in both at once.
                bool ok = ((RepositoryDirectory)Directory).UnmountItem(this);
                if (ok)
                    ok = newTargetDirectory.MountItem(this);

                this.ParentId = newParentId;

                if (ok)
                {
                    // ChangeIndex carries only the item id and the new parentId, which the
                    // repository uses to re-point its index entry.
                    Telegram telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = this.itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = this.parentId.ToString()
                    };
                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                    resultTelegram.Wait();
                    TelegramResponse? response = resultTelegram.Result.Response;

                    if (response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, RepositoryItemType);

                        // Records the moved file path, then updates the share sync state so the
                        // change counts as synchronized.
                        SetShareFilePath(newFilePath);
                        Provider.UpdateSynchonizeShareRepository();

                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // Moves a machine from a non-share repository into the share: the content is saved as
            // a file in the share, removed from the old repository, and added again as a new
            // element in the target kind under the same id.
            RepositoryProviderResult MoveFromCustomToShare()
            {
                if (this.IsFirmware || this.IsReadOnly) return RepositoryProviderResult.AccessDenied;
                if (newParentId == ParentId) return RepositoryProviderResult.Ok;

                string newFilePath = string.Empty;

                // The getter reads content and metadata from the repository; null means nothing
                // could be read, and NoMachine is returned before any change is made.
                IMachineData machineData = this.MachineData;
                if (machineData == null)
                    return RepositoryProviderResult.NoMachine;

                Telegram telegram;
                RepositoryMachine repoMachine;
                RepositoryProviderResult result;

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;
                    ulong dbHash;
                    Provider.DoCheckShareSynchonizeRequired(out dbHash);
                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    string targetDir = newTargetDirectory.GetSharePath(newTargetDirectory);
                    // The file name comes from the machine's TypeName with any folder part removed
                    // and made file-system compatible; an empty result becomes a new Guid, so the
                    // file still gets a unique name.
                    string fileName = Path.GetFileName(machineData.Attrib.BaseData.TypeName).MakeWindowsFileSystemCompatibleFilename();
                    if (string.IsNullOrEmpty(fileName)) fileName = Guid.NewGuid().ToString();
                    // EndsWith ignores case but Replace does not, so "Mc.smd" becomes "Mc.shmc"
                    // while "Mc.SMD" is left as it is and the next line turns it into
                    // "Mc.SMD.shmc".
                    if (fileName.EndsWith(".smd", StringComparison.OrdinalIgnoreCase)) fileName = fileName.Replace(".smd", ".shmc");
                    if (fileName.EndsWith(".shmc", StringComparison.OrdinalIgnoreCase) == false) fileName += ".shmc";
                    newFilePath = targetDir + Path.GetFileName(this.shareFilePath) + fileName;

                    try
                    {
                        // The file is written before anything in the repository changes, so a
                        // failed save leaves the machine where it was.
                        if (machineData.SaveFile(newFilePath) == false)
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
                    catch (Exception)
                    {
                        return RepositoryProviderResult.Error;
                    }
                }

                // RemoveElement is sent first, and RemoveIndex and the cache removal follow only
                // when it succeeds; a failure here does not stop the move, which goes on to add
                // the new element.
                telegram = new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                };
                Task<Telegram> result1 = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                result1.Wait();
                TelegramResponse? response1 = result1.Result.Response;

                if (response1 == TelegramResponse.Ok)
                {
                    telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                    };
                    Task<Telegram> resultTelegram0 = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                    resultTelegram0.Wait();
                    response1 = resultTelegram0.Result.Response;
                    if (response1 == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                }

                // A new instance with the same id in the target's repository kind is built to
                // carry the data, and it keeps the sort order of the old item.
                repoMachine = new RepositoryMachine(this.ItemId, Provider, newTargetDirectory.RepositoryKind)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };
                // With addElement true this sends one AddElement telegram holding both the
                // serialized content and the metadata taken from machineData.
                result = repoMachine.SetMachineInRepository(machineData, true);
                if (result != RepositoryProviderResult.Ok)
                    return result;

                // The index entry needs the item id, type, parent and the flags for sorting and
                // visibility, because AddElement on its own does not place the item in a
                // directory.
                Telegram telegramIndex = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryMachineProperties.ItemId] = repoMachine.ItemId.ToString(),
                    [RepositoryMachineProperties.RepositoryType] = repoMachine.RepositoryItemType.ToString(),
                    [RepositoryMachineProperties.ParentId] = repoMachine.ParentId.ToString(),
                    [RepositoryMachineProperties.IsReadOnly] = repoMachine.IsReadOnly.ToString(),
                    [RepositoryMachineProperties.IsHiddenCps] = repoMachine.IsHiddenCps.ToString(),
                    [RepositoryMachineProperties.IsHiddenCpsDesign] = repoMachine.IsHiddenCpsDesign.ToString(),
                    [RepositoryMachineProperties.IsHiddenCpsLite] = repoMachine.IsHiddenCpsLite.ToString(),
                    [RepositoryMachineProperties.SortDescription] = repoMachine.SortDescription.ToString()
                };
                // Sent to the target's repository kind, not this item's current kind.
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, telegramIndex);
                resultTelegram.Wait();
                Telegram telegramIndexResult = resultTelegram.Result;
                if (telegramIndexResult.Response.HasValue)
                {
                    if (telegramIndexResult.Response.Value == TelegramResponse.Ok)
                    {
                        // The new instance goes into the directory's cache, and the location
                        // values are copied onto this instance so callers still holding it see the
                        // new parent, kind and directory.
                        newTargetDirectory.MountItem(repoMachine);
                        this.ParentId = repoMachine.ParentId;
                        this.RepositoryKind = repoMachine.RepositoryKind;
                        this.Directory = repoMachine.Directory;

                        SendBroadcast(telegramIndex, RepositoryItemType.Machine);

                        repoMachine.SetShareFilePath(newFilePath);
                        SetShareFilePath(newFilePath);
                        Provider.UpdateSynchonizeShareRepository();

                        // Tells other processes that the machine with this data id changed, so
                        // their views can refresh.
                        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(machineData.Id);

                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // Moves a machine from the share into the Customer repository: the share file is
            // deleted, the element and its index are removed from the share repository, and the
            // content is added again under the same id.
            RepositoryProviderResult MoveFromShareToCustom()
            {
                if (this.IsFirmware || this.IsReadOnly) return RepositoryProviderResult.AccessDenied;
                if (newParentId == ParentId) return RepositoryProviderResult.Ok;

                // The content has to be read before the file and element are removed, because it
                // is the only copy carried into the new repository.
                IMachineData machineData = this.MachineData;
                if (machineData == null)
                    return RepositoryProviderResult.NoMachine;

                Telegram telegramH;
                RepositoryMachine repoMachine;
                RepositoryProviderResult result;

                if (Provider.IsSynchonizeInProgress == false)
                {
                    if (Provider.IsShareOffline)
                        return RepositoryProviderResult.Offline_OutOfSync;
                    ulong dbHash;
                    Provider.DoCheckShareSynchonizeRequired(out dbHash);
                    if (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false)
                        return RepositoryProviderResult.Offline_OutOfSync;

                    string oldPath = Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
                    try
                    {
                        // File.Delete does not throw when the file is already gone, so only access
                        // or path problems stop the move here.
                        File.Delete(oldPath);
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

                Telegram telegram = new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                };
                Task<Telegram> result1 = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                result1.Wait();

                TelegramResponse? response1 = result1.Result.Response;

                if (response1 == TelegramResponse.Ok)
                {
                    telegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                    {
                        [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                    };
                    Task<Telegram> resultTelegram0 = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                    resultTelegram0.Wait();
                    response1 = resultTelegram0.Result.Response;

                    if (response1 == TelegramResponse.Ok)
                    {
                        currentDirectory.RemoveItemFromCache(ItemId);
                    }
                    // Runs whenever RemoveElement succeeded, whatever RemoveIndex returned, so the
                    // share sync state reflects the removal.
                    Provider.UpdateSynchonizeShareRepository();
                }

                // The new element always goes into RepositoryKind.Customer, even when the target
                // directory reports Dalranix as its kind.
                repoMachine = new RepositoryMachine(this.ItemId, Provider, RepositoryKind.Customer)
                {
                    ParentId = newTargetDirectory.ItemId,
                    SortDescription = sortDescription
                };

                result = repoMachine.SetMachineInRepository(machineData, true);
                if (result != RepositoryProviderResult.Ok)
                    return result;

                Telegram telegramIndex = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
                {
                    [RepositoryMachineProperties.ItemId] = repoMachine.ItemId.ToString(),
                    [RepositoryMachineProperties.RepositoryType] = repoMachine.RepositoryItemType.ToString(),
                    [RepositoryMachineProperties.ParentId] = repoMachine.ParentId.ToString(),
                    [RepositoryMachineProperties.IsReadOnly] = repoMachine.IsReadOnly.ToString(),
                    [RepositoryMachineProperties.IsHiddenCps] = repoMachine.IsHiddenCps.ToString(),
                    [RepositoryMachineProperties.IsHiddenCpsDesign] = repoMachine.IsHiddenCpsDesign.ToString(),
                    [RepositoryMachineProperties.IsHiddenCpsLite] = repoMachine.IsHiddenCpsLite.ToString(),
                    [RepositoryMachineProperties.SortDescription] = repoMachine.SortDescription.ToString(),
                };
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind.Customer, telegramH = telegramIndex);
                resultTelegram.Wait();
                Telegram telegramResult = resultTelegram.Result;
                if (telegramResult.Response.HasValue)
                {
                    if (telegramResult.Response.Value == TelegramResponse.Ok)
                    {
                        // As in the move into the share, the new instance is mounted and this
                        // instance takes over its parent, kind and directory.
                        newTargetDirectory.MountItem(repoMachine);
                        this.ParentId = repoMachine.ParentId;
                        this.RepositoryKind = repoMachine.RepositoryKind;
                        this.Directory = repoMachine.Directory;

                        SendBroadcast(telegramIndex, RepositoryItemType.Machine);

                        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(machineData.Id);

                        return RepositoryProviderResult.Ok;
                    }
                }
                return RepositoryProviderResult.Error;
            }

            // The local functions above only run after this point, so a missing current directory
            // returns DirectoryNotFound before any of them can use it.
            if (currentDirectory == null)
                return RepositoryProviderResult.DirectoryNotFound;

            // Share to share moves the file; non-share to share and share to Customer or Dalranix
            // copy the content between repositories; every other pairing goes to the plain
            // reparent below.
            if ((newTargetDirectory.RepositoryKind == RepositoryKind.Share) && (currentDirectory.RepositoryKind == RepositoryKind.Share))
                return MoveFromShareToShare();

            else if ((newTargetDirectory.RepositoryKind == RepositoryKind.Share) && (currentDirectory.RepositoryKind != RepositoryKind.Share))
                return MoveFromCustomToShare();

            else if ((newTargetDirectory.RepositoryKind == RepositoryKind.Customer) || (newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix))
            {
                // A move from Customer or Dalranix into Customer or Dalranix falls through to the plain
                // reparent below.
                if (currentDirectory.RepositoryKind == RepositoryKind.Share)
                    return MoveFromShareToCustom();
            }

            // The plain reparent changes only the in-memory directories and the index entry; no
            // file and no content are touched.
            if (Provider.GetItem(newParentId) is RepositoryDirectory directory)
            {
                // As in the share-to-share move, unmounting has to succeed before mounting into
                // the new directory is tried.
                bool ok = ((RepositoryDirectory)this.Directory).UnmountItem(this);
                if (ok)
                    ok = directory.MountItem(this);
                this.ParentId = newParentId;

                if (ok)
                {
                    Telegram telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = this.itemId.ToString(),
                        [RepositoryItemProperties.ParentId] = this.parentId.ToString()
                    };
                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(this.RepositoryKind, telegram);
                    resultTelegram.Wait();
                    // The change is broadcast only when the index update is confirmed with Ok.
                    if (resultTelegram.Result.Response == TelegramResponse.Ok)
                    {
                        SendBroadcast(telegram, this.RepositoryItemType);

                        return RepositoryProviderResult.Ok;
                    }
                }
            }

            // Reached when the target is not a directory, when unmounting or mounting fails, or
            // when the index update is not Ok.
            return RepositoryProviderResult.Error;
        }
        
        /// <summary>
        /// Gets the <see cref="IMachineData"/> object representing this machine.
        /// </summary>
        public IMachineData MachineData
        {
            get
            {
                // Each read sends two blocking requests and deserializes the content again, so
                // callers that need the data more than once should keep the returned object.
                if (GetMachineData(out IMachineData data) == RepositoryProviderResult.Ok)
                    return data;
                else return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="IMachineData"/> object representing this machine asynchronously.
        /// </summary>
        public async Task<IMachineData> GetMachineDataAsync()
        {
            string rawContent;
            // Works like GetMachineData but awaits the requests instead of blocking; every
            // failure, including missing content, comes back as null with no reason given.
            Telegram telegramResult = await this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() });
            if (telegramResult.Response.HasValue && telegramResult.Response.Value == TelegramResponse.Ok)
            {
                rawContent = telegramResult[CommandParameter.Content];
                Telegram resultMetaData = await this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() });
                if (resultMetaData != null && resultMetaData.Response.HasValue && resultMetaData.Response.Value == TelegramResponse.Ok)
                {
                    // The fields are refreshed from the metadata before the content is
                    // deserialized, so ImportMetaData copies the current repository name into the
                    // content's TypeName.
                    this.InitInternal(resultMetaData);

                    IMachineData result = DependencyInjectionFactory.GetInstance<IMachineData>();
                    if (RepositoryItemBase.Deserialize(rawContent, result))
                    {
                        this.ImportMetaData(result);
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets this <see cref="IMachineData"/>object.
        /// </summary>
        /// <param name="machineData">The machine data to store.</param>
        public RepositoryProviderResult SetMachineData(IMachineData machineData)
        {
            // The provider has to know an item with the data's own Id, which is not necessarily
            // this instance's itemId; otherwise NoMachine is returned and nothing is written.
            if (Provider.GetItem(machineData.Id) == null)
                return RepositoryProviderResult.NoMachine;

            bool isShare = WritableRepositoryKind == RepositoryKind.Share;

            // For share items the file is written first and the repository after it; while a sync
            // is running only the repository is updated.
            if (isShare && Provider.IsSynchonizeInProgress == false)
            {
                ulong dbHash;
                Provider.DoCheckShareSynchonizeRequired(out dbHash);
                // The sync check refreshes the flags; an offline share or a pending sync stops the
                // write before any change.
                if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false))
                    return RepositoryProviderResult.Offline_OutOfSync;

                string shPath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                // A missing share file means the local state is out of step with the share, so the
                // content is not written to a new file.
                if (File.Exists(shPath) == false)
                    return RepositoryProviderResult.Offline_OutOfSync;
                
                // update schema
                DependencyInjectionFactory.GetInstance<IStorageSchema>().LoadLatestSchema();
                
                // save file to share
                try
                {
                    // SaveFile is given the full path under the share root; a false return or any
                    // exception maps to a result value and skips the repository write.
                    if (machineData.SaveFile(shPath) == false)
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
                catch (Exception)
                {
                    return RepositoryProviderResult.Error;
                }

                Provider.UpdateSynchonizeShareRepository();
            }

            // With addElement false this sends SetElementContent and then SetElementMetaData, with
            // the metadata taken from machineData just before.
            RepositoryProviderResult result = SetMachineInRepository(machineData, false);

            if (result == RepositoryProviderResult.Ok)
            {
                if (isShare)
                    Provider.UpdateSynchonizeShareRepository();

                // Other processes are notified only after the repository write succeeded.
                DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(machineData.Id);
            }

            return result;
        }

        /// <summary>
        /// Removes this instance.
        /// </summary>
        public override RepositoryProviderResult Remove()
        {
            // Firmware and read-only machines cannot be removed, whatever repository they live in.
            if (IsFirmware || IsReadOnly) return RepositoryProviderResult.AccessDenied;

            // For a writable share item the file is deleted before the repository entries; the
            // sync check comes first so an offline share or pending sync leaves everything as it
            // was.
            if (WritableRepositoryKind == RepositoryKind.Share && Provider.IsSynchonizeInProgress == false)
            {
                ulong dbHash;
                Provider.DoCheckShareSynchonizeRequired(out dbHash);
                if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && Provider.IsSynchonizeInProgress == false))
                    return RepositoryProviderResult.Offline_OutOfSync;

                string oldPath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
                // A file that is already gone is not an error here, so removing the repository
                // entries can still go ahead.
                if (File.Exists(oldPath))
                {
                    try
                    {
                        File.Delete(oldPath);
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

            // Removal targets WritableRepositoryKind; the element is removed first, and its index
            // entry only after the element removal returns Ok.
            Telegram telegram = new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
            {
                [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
            };
            Task<Telegram> resultTelegram = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
            resultTelegram.Wait();
            TelegramResponse? response = resultTelegram.Result.Response;
            
            if (response == TelegramResponse.Ok)
            {
                Telegram telegramIndex = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
                {
                    [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
                };
                resultTelegram = Provider.ExecuteSingle(WritableRepositoryKind, telegramIndex);
                resultTelegram.Wait();
                response = resultTelegram.Result.Response;

                if (response == TelegramResponse.Ok)
                {
                    // The broadcast, the share sync update, the cache removal and the
                    // inter-process notice all need both removals to return Ok.
                    SendBroadcast(telegramIndex, RepositoryItemType.Machine);

                    if (WritableRepositoryKind == RepositoryKind.Share)
                        Provider.UpdateSynchonizeShareRepository();

                    // GetParent can return null, in which case there is no cached directory to
                    // update.
                    GetParent()?.RemoveItemFromCache(ItemId);

                    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ItemId);

                    return RepositoryProviderResult.Ok;
                }
            }
            
            return RepositoryProviderResult.Error;
        }

        /// <summary>
        /// Gets the file related to this instance.
        /// </summary>
        /// <param name="machineAsFileStream">The raw file content.</param>
        public RepositoryProviderResult GetRawFileStream(out byte[] machineAsFileStream)
        {
            // The out value stays null on every failure path.
            machineAsFileStream = null;

            Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
            resultTelegram.Wait();
            Telegram resultTelegram1 = resultTelegram.Result;

            if (resultTelegram1.Response.HasValue && resultTelegram1.Response.Value == TelegramResponse.Ok)
            {
                // The content travels as Base64 text in the telegram; Convert.FromBase64String
                // throws FormatException if the text is not valid Base64.
                machineAsFileStream = Convert.FromBase64String(resultTelegram1[CommandParameter.Content]);
                return RepositoryProviderResult.Ok;
            }
            else if (Enum.TryParse<ErrorReason>(resultTelegram1[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.ParameterErrorNoContent)
                return RepositoryProviderResult.NoMachine;
            return RepositoryProviderResult.Error;
        }

        public override bool ReloadRepositoryData()
        {
            // The && means LoadMetaData runs only when the base reload succeeded, and the result
            // is true only when both succeed.
            bool result = base.ReloadRepositoryData();
            result = result && LoadMetaData();
            return result;
        }
        #region helper Methods
        
        
        internal RepositoryProviderResult SetMachineInRepository(IMachineData machineData, bool addElement)
        {
            // A null machineData returns Ok without sending anything.
            if(machineData != null)
            {
                // The fields are refreshed from machineData before serializing, so WriteMetaData
                // sends values that match the content being stored.
                ExtractMetaData(machineData);
                string rawSetContent = RepositoryItemBase.Serialize(machineData);
                Telegram telegramContent, telegramContentResult;
                // Adding sends content and metadata in one AddElement telegram; updating sends
                // SetElementContent and then SetElementMetaData, and the metadata is sent only if
                // the content update returned Ok.
                if (addElement)
                {
                    telegramContent = new Telegram(TelegramCommand.AddElement, Guid.NewGuid()) { [CommandParameter.Content] = rawSetContent };
                    // WriteMetaData copies the freshly extracted fields into the AddElement
                    // telegram next to the content.
                    WriteMetaData(ref telegramContent);

                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegramContent);
                    resultTelegram.Wait();
                    telegramContentResult = resultTelegram.Result;
                }
                else
                {
                    Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid()) { [RepositoryMachineProperties.ItemId] = this.ItemId.ToString(), [CommandParameter.Content] = rawSetContent });
                    resultTelegram.Wait();
                    telegramContentResult = resultTelegram.Result;

                    if (telegramContentResult.Response.HasValue && telegramContentResult.Response.Value == TelegramResponse.Ok)
                    {
                        Telegram telegramMetaData = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid()) { [RepositoryMachineProperties.ItemId] = this.ItemId.ToString() };
                        WriteMetaData(ref telegramMetaData);

                        resultTelegram = Provider.ExecuteSingle(RepositoryKind, telegramMetaData);
                        resultTelegram.Wait();
                        telegramContentResult = resultTelegram.Result;
                        if (telegramContentResult.Response.HasValue)
                        {
                            if (telegramContentResult.Response.Value == TelegramResponse.Ok)
                            {
                                // Only the metadata update is broadcast here; the AddElement path
                                // leaves broadcasting to its callers.
                                SendBroadcast(telegramMetaData, RepositoryItemType);
                            }
                        }
                    }
                }

                // The mapped result comes from the last telegram sent, which for an update is the
                // metadata response if the content step succeeded and the content response if it
                // did not.
                if (telegramContentResult.Response.HasValue)
                {
                    if (telegramContentResult.Response.Value == TelegramResponse.Ok)
                        return RepositoryProviderResult.Ok;
                    else if (Enum.TryParse<ErrorReason>(telegramContentResult[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.AccessDenied)
                        return RepositoryProviderResult.AccessDenied;
                    return RepositoryProviderResult.Error;
                }

                return RepositoryProviderResult.Error;
            }
            return RepositoryProviderResult.Ok;
        }

        private RepositoryProviderResult GetMachineData(out IMachineData machineData)
        {
            machineData = null;

            string rawContent;
            // Blocks on .Result; the content is fetched first and the metadata only when the
            // content request succeeds.
            Telegram result = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() }).Result;
            Telegram resultMetaData;
            if (result.Response.HasValue && result.Response.Value == TelegramResponse.Ok)
            {
                rawContent = result[CommandParameter.Content];
                resultMetaData = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() }).Result;
            }
            else
            {
                // A missing content entry, reported with the ParameterErrorNoContent reason, is
                // told apart from other failures so callers can return NoMachine.
                if (Enum.TryParse<ErrorReason>(result[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.ParameterErrorNoContent)
                    return RepositoryProviderResult.NoMachine;
                return RepositoryProviderResult.Error;
            }

            if (resultMetaData != null && resultMetaData.Response.HasValue)
            {
                if (resultMetaData.Response.Value == TelegramResponse.Ok)
                {
                    // Refreshes the cached fields from the metadata before deserializing, so
                    // ImportMetaData writes the repository name into the new data.
                    this.InitInternal(resultMetaData);

                    machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
                    if (RepositoryItemBase.Deserialize(rawContent, machineData))
                    {
                        ImportMetaData(machineData);

                        return RepositoryProviderResult.Ok;
                    }
                    // A deserialize failure clears the out value; the metadata response that
                    // follows was Ok and carries no reason, so the result is normally Error.
                    machineData = null;
                }
                if (Enum.TryParse<ErrorReason>(resultMetaData[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.ParameterErrorNoContent)
                    return RepositoryProviderResult.NoMachine;
            }
            return RepositoryProviderResult.Error;
        }
        #region meta data

        internal override bool Init(Telegram telegram)
        {
            // The base class hook delegates to the same field loading as the telegram constructor.
            return InitInternal(telegram);
        }

        public bool IsInitializedMetaData { get { return isInitializedMetaData; } }

        /// <summary>
        /// Goes through every RepositoryMachineProperties value and applies only those present in
        /// the telegram, so a partial telegram leaves the other fields untouched; it always returns
        /// true.
        /// </summary>
        internal bool InitInternal(Telegram telegram)
        {
            foreach (RepositoryMachineProperties prop in Enum.GetValues(typeof(RepositoryMachineProperties)))
            {
                if (telegram[prop] != null)
                {
                    switch (prop)
                    {
                        // Guid.TryParse writes its out argument even on failure, so an unparsable
                        // ItemId or ParentId sets the field to Guid.Empty instead of keeping the
                        // old value.
                        case RepositoryMachineProperties.ItemId: if (Guid.TryParse(telegram[RepositoryMachineProperties.ItemId], out itemId)) { } break;
                        case RepositoryMachineProperties.ParentId: if (Guid.TryParse(telegram[RepositoryMachineProperties.ParentId], out parentId)) { } break;
                        // RecycleSourceId is assigned only when the text is non-empty and parses,
                        // so its old value otherwise stays.
                        case RepositoryMachineProperties.RecycleSourceId: if (!string.IsNullOrEmpty(telegram[RepositoryMachineProperties.RecycleSourceId])) { if (Guid.TryParse(telegram[RepositoryMachineProperties.RecycleSourceId], out Guid n)) recycleSourceId = n; } break;
                        case RepositoryMachineProperties.Name: name = telegram[RepositoryMachineProperties.Name]; break;
                        case RepositoryMachineProperties.ShareFilePath: shareFilePath = telegram[RepositoryDirectoryProperties.ShareFilePath]; break;
                        case RepositoryMachineProperties.FileSchema: fileSchema = telegram[RepositoryMachineProperties.FileSchema]; break;
                        // Numeric fields such as SortDescription keep their previous value when
                        // the text does not parse.
                        case RepositoryMachineProperties.SortDescription: if (uint.TryParse(telegram[RepositoryMachineProperties.SortDescription], out uint o)) sortDescription = o; break;
                        // bool.TryParse sets false on failure, so a flag with unparsable text ends
                        // up false rather than unchanged.
                        case RepositoryMachineProperties.IsHiddenCps: bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCps], out bool p); IsHiddenCps = p; break;
                        case RepositoryMachineProperties.IsHiddenCpsDesign: bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCpsDesign], out bool q); IsHiddenCpsDesign = q; break;
                        case RepositoryMachineProperties.IsHiddenCpsLite: bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCpsLite], out bool r); IsHiddenCpsLite = r; break;
                        case RepositoryMachineProperties.IsReadOnly: bool.TryParse(telegram[RepositoryMachineProperties.IsReadOnly], out bool s); IsReadOnly = s; break;

                        case RepositoryMachineProperties.Annotation:
                            annotation = telegram[RepositoryMachineProperties.Annotation];
                            break;
                        case RepositoryMachineProperties.ComponentType:
                            if (int.TryParse(telegram[RepositoryMachineProperties.ComponentType], out int ct))
                                componentType = ct;
                            break;
                        case RepositoryMachineProperties.CPU:
                            cpu = telegram[RepositoryMachineProperties.CPU];
                            break;
                        case RepositoryMachineProperties.CPUVersion:
                            if (int.TryParse(telegram[RepositoryMachineProperties.CPUVersion], out int cpuVersion))
                                this.cpuVersion = cpuVersion;
                            break;
                        case RepositoryMachineProperties.DkNo:
                            if (int.TryParse(telegram[RepositoryMachineProperties.DkNo], out int dkNo))
                                this.dkNo = dkNo;
                            break;
                        case RepositoryMachineProperties.NBWidth:
                            // Doubles are read with the invariant culture and allow thousands
                            // separators, so "1,234.5" gives 1234.5 whatever the machine's locale;
                            // WriteMetaData writes them in the same culture.
                            if (double.TryParse(telegram[RepositoryMachineProperties.NBWidth], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double nbWidth))
                                this.nbWidth = nbWidth;
                            break;
                        case RepositoryMachineProperties.DalranixMachineID:
                            if (int.TryParse(telegram[RepositoryMachineProperties.DalranixMachineID], out int dalranixMachineID))
                                this.dalranixMachineID = dalranixMachineID;
                            break;
                        case RepositoryMachineProperties.IPAddress:
                            ipAddress = telegram[RepositoryMachineProperties.IPAddress];
                            break;
                        case RepositoryMachineProperties.OnlineId:
                            if (int.TryParse(telegram[RepositoryMachineProperties.OnlineId], out int onlineId))
                                this.onlineId = onlineId;
                            break;
                        case RepositoryMachineProperties.SupportedYcTypes:
                            string supAsString = telegram[RepositoryMachineProperties.SupportedYcTypes];
                            if (supAsString != null)
                            {
                                // The list is stored as names separated by ';'; name matching
                                // ignores case, and an entry that does not parse is still added as
                                // default(YcType), so an empty string gives one default entry.
                                string[] supAsStringArray = supAsString.Split(';');
                                List<YcType> supList = new List<YcType>();
                                foreach (string item in supAsStringArray)
                                {
                                    Enum.TryParse<YcType>(item, true, out YcType typ);
                                    supList.Add(typ);
                                }
                                supportedYcTypes = supList;
                            }
                            break;
                        case RepositoryMachineProperties.SysCount:
                            if (int.TryParse(telegram[RepositoryMachineProperties.SysCount], out int sysCount))
                                this.sysCount = sysCount;
                            break;
                        case RepositoryMachineProperties.SysDistance:
                            if (double.TryParse(telegram[RepositoryMachineProperties.SysDistance], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double sysDistance))
                                this.sysDistance = sysDistance;
                            break;
                        case RepositoryMachineProperties.Tandem:
                            bool.TryParse(telegram[RepositoryMachineProperties.Tandem], out bool tandem);
                            this.tandem = tandem;
                            break;
                        case RepositoryMachineProperties.YcTrackCount:
                            if (int.TryParse(telegram[RepositoryMachineProperties.YcTrackCount], out int ycTrackCount))
                                this.ycTrackCount = ycTrackCount;
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplate:
                            configurationTemplate = telegram[RepositoryMachineProperties.ConfigurationTemplate];
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplateFileName:
                            configurationTemplateFileName = telegram[RepositoryMachineProperties.ConfigurationTemplateFileName];
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplateKw:
                            configurationTemplateKw = telegram[RepositoryMachineProperties.ConfigurationTemplateKw];
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplateKwFileName:
                            configurationTemplateKwFileName = telegram[RepositoryMachineProperties.ConfigurationTemplateKwFileName];
                            break;
                        default:
                            break;
                    }
                }
            }
            return true;
        }

        public async Task<bool> LoadMetaDataAsync()
        {
            // The flag is set before the request, so a failed load counts as done and the lazy
            // getters do not ask again.
            isInitializedMetaData = true;
            {

                Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
                // The task has already finished after the await, so reading .Result afterwards
                // does not block.
                await resultTelegram;
                Telegram resultTelegram1 = resultTelegram.Result;

                // A response with no value is not treated as a failure: the telegram is passed on
                // to InitInternal, which applies whatever properties it holds.
                if (resultTelegram1.Response.HasValue)
                {
                    if (resultTelegram1.Response.Value != TelegramResponse.Ok)
                        return false;
                }

                return InitInternal(resultTelegram.Result);
            }
        }

        public bool LoadMetaData()
        {
            isInitializedMetaData = true;
            {

                // Unlike LoadMetaDataAsync, this blocks on .Result until the repository answers.
                Task<Telegram> resultTelegram = Provider.ExecuteSingle(RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = itemId.ToString() });
                Telegram resultTelegram1 = resultTelegram.Result;

                if (resultTelegram1.Response.HasValue)
                {
                    if (resultTelegram1.Response.Value != TelegramResponse.Ok)
                        return false;
                }

                return InitInternal(resultTelegram.Result);
            }
        }
        /// <summary>
        /// Each getter below triggers one blocking LoadMetaData on first use if the metadata has
        /// not been loaded yet, then returns the cached field.
        /// </summary>
        public string FileSchema { get { if (isInitializedMetaData == false) LoadMetaData(); return fileSchema; } }
        public string Annotation { get { if (isInitializedMetaData == false) LoadMetaData(); return annotation; } }
        public int ComponentType { get { if (isInitializedMetaData == false) LoadMetaData(); return componentType; } }
        public string CPU { get { if (isInitializedMetaData == false) LoadMetaData(); return cpu; } }
        public int CPUVersion { get { if (isInitializedMetaData == false) LoadMetaData(); return cpuVersion; } }
        public int DkNo { get { if (isInitializedMetaData == false) LoadMetaData(); return dkNo; } }
        public double NBWidth { get { if (isInitializedMetaData == false) LoadMetaData(); return nbWidth; } }
        public int DalranixMachineID { get { if (isInitializedMetaData == false) LoadMetaData(); return dalranixMachineID; } }
        public string IPAddress { get { if (isInitializedMetaData == false) LoadMetaData(); return ipAddress; } }
        public int OnlineId { get { if (isInitializedMetaData == false) LoadMetaData(); return onlineId; } }
        public IReadOnlyCollection<YcType> SupportedYcTypes { get { if (isInitializedMetaData == false) LoadMetaData(); return supportedYcTypes; } }
        public int SysCount { get { if (isInitializedMetaData == false) LoadMetaData(); return sysCount; } }
        public double SysDistance { get { if (isInitializedMetaData == false) LoadMetaData(); return sysDistance; } }
        public bool Tandem { get { if (isInitializedMetaData == false) LoadMetaData(); return tandem; } }
        public int YcTrackCount { get { if (isInitializedMetaData == false) LoadMetaData(); return ycTrackCount; } }
        public string ConfigurationTemplate { get { if (isInitializedMetaData == false) LoadMetaData(); return configurationTemplate; } }
        public string ConfigurationTemplateFileName { get { if (isInitializedMetaData == false) LoadMetaData(); return configurationTemplateFileName; } }
        public string ConfigurationTemplateKw { get { if (isInitializedMetaData == false) LoadMetaData(); return configurationTemplateKw; } }
        public string ConfigurationTemplateKwFileName { get { if (isInitializedMetaData == false) LoadMetaData(); return configurationTemplateKwFileName; } }

        private void ExtractMetaData(IMachineData machineData)
        {
            // The latest storage schema is loaded so its version can be stamped as the fileSchema
            // of the data being stored.
            IStorageSchema storage = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storage.LoadLatestSchema();

            name = machineData.Attrib.BaseData.TypeName;
            fileSchema = storage.SchemaVersion;
            annotation = machineData.Attrib.BaseData.Annotations;
            cpu = machineData.Attrib.BaseData.CPU;
            cpuVersion = machineData.Attrib.BaseData.CPUVersion;
            dkNo = machineData.Attrib.BaseData.DkNo;
            dalranixMachineID = machineData.Attrib.BaseData.DalranixMcId;
            ipAddress = machineData.Attrib.Online.IpAddr;
            onlineId = machineData.Attrib.Online.SelanNumber;
            sysCount = machineData.Attrib.System.SysCount;
            sysDistance = machineData.Attrib.System.SysDistance;
            // Both the template and the template file name fields take the same file name property
            // from the data, and the Kw pair works the same way.
            configurationTemplate = machineData.Attrib.BaseData.FileNameConfigurationTemplate;
            configurationTemplateFileName = machineData.Attrib.BaseData.FileNameConfigurationTemplate;
            configurationTemplateKw = machineData.Attrib.BaseData.FileNameKwConfigurationTemplate;
            configurationTemplateKwFileName = machineData.Attrib.BaseData.FileNameKwConfigurationTemplate;
            componentType = machineData.Attrib.BaseData.ComponentType;
            nbWidth = machineData.Attrib.NeedleBed.Width;
            tandem = machineData.Attrib.Tandem.IsEnabled;
            ycTrackCount = machineData.Attrib.TrackYcConfig.TrackCount;
            List<YcType> types = new List<YcType>();
            // The supported yarn carrier entries are reduced to their YcType values, which
            // WriteMetaData later joins with ';'.
            foreach (var item in machineData.Attrib.SupportedYc.AllSupportedYcTypes)
            {
                types.Add(item.YcType);
            }
            supportedYcTypes = types;
        }

        private void ImportMetaData(IMachineData machineData)
        {
            if (machineData != null)
            {
                // Data change events are switched off while TypeName is set so this internal write
                // does not raise them, and the previous setting is restored afterwards.
                bool isEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                // The Name getter would also trigger the load; the explicit check makes sure the
                // name comes from the repository before it is copied into the content.
                if (isInitializedMetaData == false)
                    LoadMetaData();
                machineData.Attrib.BaseData.TypeName = Name;

                ApplicationConfiguration.IsDataChangeEventEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Writes a fixed set of metadata fields into the telegram; enum values such as ParentId,
        /// ShareFilePath, SortDescription, IsReadOnly and the IsHidden flags match no case and are
        /// left out. Returns false only for a null telegram.
        /// </summary>
        internal bool WriteMetaData(ref Telegram telegram)
        {
            if (telegram != null)
            {
                foreach (RepositoryMachineProperties prop in Enum.GetValues(typeof(RepositoryMachineProperties)))
                {
                    switch (prop)
                    {
                        case RepositoryMachineProperties.ItemId: telegram[RepositoryMachineProperties.ItemId] = itemId.ToString(); break;
                        case RepositoryMachineProperties.Name: telegram[RepositoryMachineProperties.Name] = name; break;
                        case RepositoryMachineProperties.FileSchema: telegram[RepositoryMachineProperties.FileSchema] = fileSchema; break;
                        
                        case RepositoryMachineProperties.ConfigurationTemplate:
                            telegram[RepositoryMachineProperties.ConfigurationTemplate] = configurationTemplate;
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplateFileName:
                            telegram[RepositoryMachineProperties.ConfigurationTemplateFileName] = configurationTemplateFileName;
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplateKw:
                            telegram[RepositoryMachineProperties.ConfigurationTemplateKw] = configurationTemplateKw;
                            break;
                        case RepositoryMachineProperties.ConfigurationTemplateKwFileName:
                            telegram[RepositoryMachineProperties.ConfigurationTemplateKwFileName] = configurationTemplateKwFileName;
                            break;
                        case RepositoryMachineProperties.ComponentType:
                            telegram[RepositoryMachineProperties.ComponentType] = componentType.ToString();
                            break;
                        case RepositoryMachineProperties.CPU:
                            telegram[RepositoryMachineProperties.CPU] = cpu;
                            break;
                        case RepositoryMachineProperties.CPUVersion:
                            telegram[RepositoryMachineProperties.CPUVersion] = cpuVersion.ToString();
                            break;
                        case RepositoryMachineProperties.DkNo:
                            telegram[RepositoryMachineProperties.DkNo] = dkNo.ToString();
                            break;
                        case RepositoryMachineProperties.NBWidth:
                            // Doubles are written with the invariant culture so InitInternal can
                            // parse them back in any locale.
                            telegram[RepositoryMachineProperties.NBWidth] = nbWidth.ToString(CultureInfo.InvariantCulture);
                            break;
                        case RepositoryMachineProperties.DalranixMachineID:
                            telegram[RepositoryMachineProperties.DalranixMachineID] = dalranixMachineID.ToString();
                            break;
                        case RepositoryMachineProperties.SupportedYcTypes:
                            string cArray = string.Empty;
                            // Joins the values with ';', for example two values X and Y give
                            // "X;X;" before the trim is applied; more precisely "X;Y;" becomes
                            // "X;Y", and an empty list gives an empty string.
                            foreach (var item in supportedYcTypes)
                            {
                                cArray += item.ToString();
                                cArray += ";";
                            }
                            cArray = cArray.TrimEnd(';');
                            telegram[RepositoryMachineProperties.SupportedYcTypes] = cArray;
                            break;
                        case RepositoryMachineProperties.SysCount:
                            telegram[RepositoryMachineProperties.SysCount] = sysCount.ToString();
                            break;
                        case RepositoryMachineProperties.SysDistance:
                            telegram[RepositoryMachineProperties.SysDistance] = sysDistance.ToString(CultureInfo.InvariantCulture);
                            break;
                        case RepositoryMachineProperties.Tandem:
                            telegram[RepositoryMachineProperties.Tandem] = tandem.ToString();
                            break;
                        case RepositoryMachineProperties.YcTrackCount:
                            telegram[RepositoryMachineProperties.YcTrackCount] = ycTrackCount.ToString();
                            break;
                        case RepositoryMachineProperties.Annotation:
                            telegram[RepositoryMachineProperties.Annotation] = annotation;
                            break;
                        case RepositoryMachineProperties.IPAddress:
                            telegram[RepositoryMachineProperties.IPAddress] = ipAddress;
                            break;
                        case RepositoryMachineProperties.OnlineId:
                            telegram[RepositoryMachineProperties.OnlineId] = onlineId.ToString();
                            break;
                    }
                }
                return true;
            }
            return false;
        }
        #endregion //meta data
        
        #endregion //helper methods
        
        /// <summary>
        /// Checks online status of this <see cref="IRepositoryMachine"/>.
        /// </summary>
        /// <returns><see cref="OnlineStatus"/></returns>
        public async Task<OnlineStatus> CheckOnlineStatus(bool updateData)
        {
            // With updateData true the address and online id are taken from the metadata as a
            // snapshot; without it the last snapshot is used, and before any snapshot is taken the
            // result is NotConfigured.
            if (updateData)
            {
                if (isInitializedMetaData == false)
                    await LoadMetaDataAsync();
                this.ipAddressOfLastCheck = this.ipAddress;
                // The int is cut to 16 bits; in the default unchecked context 70000 becomes 4464,
                // and 65536 becomes 0, which reads as NotConfigured.
                this.knitLanIdOfLastCheck = (ushort)this.onlineId;
            }

            if (string.IsNullOrEmpty(ipAddressOfLastCheck) || knitLanIdOfLastCheck == 0)
                return OnlineStatus.NotConfigured;

            // Only a successful ping reply counts as Online; a timeout, an unreachable host or an
            // exception all give Offline.
            return (await RepositoryMachine.PingIpAsync(ipAddressOfLastCheck)) == true ? OnlineStatus.Online : OnlineStatus.Offline;
        }
        
        /// <summary>
        /// Waits up to timeoutMs milliseconds, 1000 by default, for the reply; every exception, for
        /// example from an empty or unresolvable host, is turned into false.
        /// </summary>
        internal static async Task<bool> PingIpAsync(string host, int timeoutMs = 1000)
        {
            // The using declaration disposes the Ping when the method returns, after the awaited
            // reply.
            using var ping = new Ping();
            try
            {
                var reply = await ping.SendPingAsync(host, timeoutMs);
                return reply.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }
        #endregion //methods
    }
}
