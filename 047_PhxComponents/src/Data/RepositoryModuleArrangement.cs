/*
 * Represents one module arrangement kept in a repository that is reached through
 * RepositoryProvider by sending Telegram requests and blocking on, or awaiting, the response.
 * Metadata is cached in private fields. InitInternal fills those fields from a response,
 * WriteMetaData copies them into a request, and the public getters call LoadMetaData on first use.
 * Content is fetched with GetElementContent and deserialized into a fresh IModuleArrangementData.
 * For share-kind items, a file under the share root is read, saved, moved or deleted after the
 * share synchronization state has been checked, and UpdateSynchonizeShareRepository is called
 * afterwards. Moves between share and non-share directories rebuild the item through
 * SetModuleArrangementInRepository and AddIndex, then broadcast the change and notify
 * IInterProcessData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.Infrastructure;
using System.Windows.Threading;
using System.Drawing.Imaging;

namespace Phx.Components.Data
{
  /// <summary>
  /// The debugger shows Name, whose getter can run LoadMetaData and so a blocking repository round
  /// trip while you inspect the object.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("RepositoryModuleArrangement: {Name}, {ItemId}")]
  class RepositoryModuleArrangement : RepositoryItemBase, IRepositoryModuleArrangement
  {
    #region Fields

    /// <summary>
    /// Set to true only by LoadMetaData or LoadMetaDataAsync. Every lazy getter checks it. The
    /// constructor fills fields through InitInternal without setting it, so the first getter call
    /// still reloads those fields from the repository.
    /// </summary>
    private bool isInitializedMetaData;

    /// <summary>
    /// Filled from StateData.NrOfNeedles in ExtractMetaData. It stays null until known, and
    /// WriteMetaData leaves it out of the telegram while it is null.
    /// </summary>
    private int? width;

    /// <summary>
    /// Filled from StateData.NrOfRows in ExtractMetaData. Like width, it is only written to a
    /// telegram when it has a value.
    /// </summary>
    private int? height;

    /// <summary>
    /// Starts as null because of the null-forgiving initializer. It is filled by InitInternal or
    /// ExtractMetaData and is written to telegrams even when still null.
    /// </summary>
    private string description = null!;

    /// <summary>
    /// Taken from the last ModificationHistory entry and sent as a Ticks string, which InitInternal
    /// turns back into a DateTime.
    /// </summary>
    private DateTime? dateLastModify;

    /// <summary>
    /// Taken from the first ModificationHistory entry's Timestamp.
    /// </summary>
    private DateTime? dateCreated;

    /// <summary>
    /// Holds the Processor of the first ModificationHistory entry, not a separate author field.
    /// </summary>
    private string author = null!;

    /// <summary>
    /// Holds the Processor of the last ModificationHistory entry.
    /// </summary>
    private string processor = null!;

    /// <summary>
    /// Holds the Version of the last ModificationHistory entry.
    /// </summary>
    private string appVersion = null!;

    /// <summary>
    /// Holds the SchemaVersion of the latest IStorageSchema loaded in ExtractMetaData.
    /// </summary>
    private string fileSchema = null!;

    /// <summary>
    /// Integer validity marker. InitInternal reads it as an int or, failing that, as a bool mapped
    /// to 1 or -1.
    /// </summary>
    private int validOfVersion;

    private FabricType? fabricType;

    /// <summary>
    /// PNG bytes of the preview image. Telegrams carry them as Base64.
    /// </summary>
    private byte[]? thumbnailStream;

    /// <summary>
    /// Decoded image built lazily from thumbnailStream by the Thumbnail getter. LoadMetaData and
    /// ReloadRepositoryData reset it to null so it is decoded again from fresh bytes.
    /// </summary>
    private ImageSource? thumbnail;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Checks run in this order: firmware or read-only access, an empty name, a name clash with a
    /// sibling, then an unchanged name, which returns Ok without any repository call. For a share
    /// item it then stages the rename in the share file. It sends SetElementMetaData and, once that
    /// succeeds, re-saves the arrangement so the stored content carries the new name.
    /// </summary>
    public override RepositoryProviderResult SetName(string value)
    {
      // Uses WritableRepositoryKind, not RepositoryKind, to decide whether the share file must be
      // kept in step.
      bool isShare = this.WritableRepositoryKind == RepositoryKind.Share;
      if (IsFirmware || IsReadOnly)
      {
        return RepositoryProviderResult.AccessDenied;
      }

      if (string.IsNullOrEmpty(value))
      {
        return RepositoryProviderResult.InvalidName;
      }

      // The item itself is skipped, so renaming to the current name passes this check and then
      // ends at the unchanged-name return. The comparison is an exact, case-sensitive string
      // match.
      if (this.Directory.Items.Any(item => item.ItemId != this.itemId && item.Name == value))
      {
        return RepositoryProviderResult.DuplicateName;
      }

      if (this.name != value)
      {
        IModuleArrangementData currentMA = null!;

        // While a synchronize is in progress the share file is not opened here, and currentMA is
        // loaded from the repository further down instead.
        if (isShare && !this.Provider.IsSynchonizeInProgress)
        {
          // update share file
          if (this.Provider.IsShareOffline)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          // The out value is discarded. The call is made for its side effect of refreshing
          // IsShareSynchonizeRequired, which the next line reads.
          this.Provider.DoCheckShareSynchonizeRequired(out ulong _);

          if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          // Plain string concatenation, so shareFilePath must already start with whatever
          // separator ShareRootDirectory lacks.
          string filePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

          if (!File.Exists(filePath))
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          // The name is changed only in memory here. It reaches disk when SetModuleArrangementData
          // below saves this instance back to the same share file.
          currentMA = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();

          if (!currentMA.LoadFile(filePath))
          {
            return RepositoryProviderResult.Error;
          }

          currentMA.MetaData.Name = value;
        }

        Telegram commandTelegram = new(TelegramCommand.SetElementMetaData, Guid.NewGuid())
        {
          [CommandParameter.ItemId] = this.itemId.ToString(),
          [RepositoryItemProperties.Name] = value
        };

        // Update DB 
        var result = this.Provider.ExecuteSingle(RepositoryKind, commandTelegram);
        // Blocks the calling thread until the provider answers.
        result.Wait();
        Telegram resultTelegram = result.Result;

        // A response without a value is treated the same as a failure.
        if (resultTelegram.Response.HasValue &&
            resultTelegram.Response == TelegramResponse.Ok)
        {
          // Update automatisch nur innerhalb Verzeichnis 
          this.name = value;

          // Update andere Verzeichnisse
          RepositoryItemBase.SendBroadcast(commandTelegram, this.RepositoryItemType);

          // Update ShareDirectory - nur wenn im Sharebereich
          if (isShare)
          {
            this.Provider.UpdateSynchonizeShareRepository();
          }

          // Adapt file share - resolve link between MA and KE
          if (currentMA == null)
          {
            // Used for non-share items, or during synchronization. GetModuleArrangementData runs
            // ImportMetaData, which copies the already-updated this.Name into the loaded data. If
            // loading fails, currentMA stays null and the re-save is skipped.
            this.GetModuleArrangementData(out currentMA);
          }
          if (currentMA != null)
          {
            // Passes through SetModuleArrangementInRepository, whose ExtractMetaData sets
            // this.name again from the data's MetaData.Name, which now holds the new value.
            this.SetModuleArrangementData(currentMA);
          }

          // Update ShareDirectory - nur wenn im Sharebereich
          if (isShare)
          {
            this.Provider.UpdateSynchonizeShareRepository();
          }

          return RepositoryProviderResult.Ok;
        }
        else
        {
          return RepositoryProviderResult.Error;
        }
      }

      // Reached only when value equals the current name.
      return RepositoryProviderResult.Ok;
    }

    /// <summary>
    /// Returns the cached name after a lazy metadata load. The value can come from InitInternal,
    /// ExtractMetaData or SetName.
    /// </summary>
    public override string Name
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }

        return this.name;
      }
    }

    /// <summary>
    /// Starts at -1 until metadata supplies a value. An unparsable Variant in a telegram sets it to
    /// 0, because long.TryParse writes 0 to its out target on failure.
    /// </summary>
    private long variant = -1;

    /// <summary>
    /// Kept as DataColor.Empty until metadata supplies a parsable hex colour.
    /// </summary>
    private DataColor color = DataColor.Empty;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Builds an item from a telegram that already holds its properties. InitInternal applies only
    /// the keys present, and metadata is still marked as not loaded.
    /// </summary>
    internal RepositoryModuleArrangement(Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
      : base(RepositoryItemType.ModuleArrangement, kind)
    {
      this.Provider = provider;
      this.InitInternal(telegram);
    }

    /// <summary>
    /// Builds an item from its id alone. Every other value comes from the repository on first
    /// property access or from a later InitInternal.
    /// </summary>
    internal RepositoryModuleArrangement(Guid moduleArrangementId, RepositoryProvider provider, RepositoryKind kind)
      : base(RepositoryItemType.ModuleArrangement, kind)
    {
      this.Provider = provider;
      this.itemId = moduleArrangementId;
    }

    /// <summary>
    /// Resolves the target directory and the current parent, then picks a strategy by their
    /// repository kinds. Share-to-share moves the file and re-indexes. Any non-share source into
    /// share writes a new share file and re-creates the element. Share into a non-share kind
    /// deletes the file and re-creates the element. Everything else only changes the parent index.
    /// </summary>
    public override RepositoryProviderResult Move(Guid newParentId)
    {
      var newTargetDirectory = this.Provider.GetItem(newParentId) as RepositoryDirectory;
      if (newTargetDirectory == null)
      {
        return RepositoryProviderResult.DirectoryNotFound;
      }

      // May be null. That case is rejected below before any of the local functions runs.
      var currentDirectory = this.GetParent();

      // Moves the share file on disk, then remounts the cached item, then sends ChangeIndex with
      // the new parent.
      RepositoryProviderResult MoveFromShareToShare()
      {
        if (this.IsFirmware || this.IsReadOnly)
        {
          return RepositoryProviderResult.AccessDenied;
        }

        // checkParent

        if (newParentId == this.ParentId)
        {
          return RepositoryProviderResult.Ok;
        }

        // Stays empty when a synchronize is in progress, since the file is then not moved. That
        // empty value is what reaches SetShareFilePath.
        string destinationFile = string.Empty;


        if (!this.Provider.IsSynchonizeInProgress)
        {
          if (this.Provider.IsShareOffline)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          this.Provider.DoCheckShareSynchonizeRequired(out ulong _);

          if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          var destRepoDir = this.Provider.GetItem(newParentId) as RepositoryDirectory;
          if (destRepoDir == null)
          {
            return RepositoryProviderResult.DirectoryNotFound;
          }

          var srcmacFile = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;

          // The file keeps its own name and only changes directory. For example, a shareFilePath
          // ending in "x.shma" goes to the target's share path followed by "x.shma".
          destinationFile = destRepoDir.GetSharePath(destRepoDir) + Path.GetFileName(this.shareFilePath);

          try
          {
            // File.Move raises an exception if the destination exists or the source is missing.
            // Those cases fall into the handlers below, with the catch-all mapping to Error.
            File.Move(srcmacFile, destinationFile);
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
        

        // Mounting into the target directory is attempted only if unmounting from the current one
        // worked.
        bool success = ((RepositoryDirectory)this.Directory!).UnmountItem(this);

        if (success)
        {
          success = newTargetDirectory.MountItem(this);
        }

        // Set before the telegram is built, because the ChangeIndex telegram reads this.parentId.
        this.ParentId = newParentId;

        if (success)
        {
          Telegram telegram = new(TelegramCommand.ChangeIndex, Guid.NewGuid())
          {
            [CommandParameter.ItemId] = this.itemId.ToString(),
            [RepositoryItemProperties.ParentId] = this.parentId.ToString()
          };

          var result = this.Provider.ExecuteSingle(this.RepositoryKind, telegram);
          result.Wait();

          var resultTelegram = result.Result;

          if (resultTelegram.Response == TelegramResponse.Ok)
          {
            RepositoryItemBase.SendBroadcast(telegram, this.RepositoryItemType);
            // Records the moved file's path on the item, after the index change has been
            // confirmed.
            this.SetShareFilePath(destinationFile);

            this.Provider.UpdateSynchonizeShareRepository();

            return RepositoryProviderResult.Ok;
          }
        }

        return RepositoryProviderResult.Error;
      }

      // Takes a clone of the content and writes it as a .shma file into the target share
      // directory. It then removes the element and its index from the current repository and
      // re-creates it with the same ItemId in the target's kind through AddElement and AddIndex.
      RepositoryProviderResult MoveFromCustomToShare()
      {
        if (this.IsFirmware || this.IsReadOnly)
        {
          return RepositoryProviderResult.AccessDenied;
        }

        if (newParentId == this.ParentId)
        {
          return RepositoryProviderResult.Ok;
        }

        string shaFilepath = string.Empty;

        // ModuleArrangementData makes two repository round trips and returns a new object. The
        // clone lets the FilePath change below stay off that object. A null result means the
        // content could not be loaded.
        var ma = this.ModuleArrangementData?.PhxClone();
        if (ma is null)
        {
          return RepositoryProviderResult.NoModuleArrangement;
        }

        if (!this.Provider.IsSynchonizeInProgress)
        {
          if (this.Provider.IsShareOffline)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          this.Provider.DoCheckShareSynchonizeRequired(out ulong _);

          if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          string destDir = newTargetDirectory.GetSharePath(newTargetDirectory);

          // The file name is derived from the arrangement's own FilePath. For example,
          // "Pattern.smaf" becomes "Pattern.shma", "Pattern" becomes "Pattern.shma", and an empty
          // path becomes a new GUID plus ".shma".
          string filename = Path.GetFileName(ma.MetaData.FilePath);
          if (string.IsNullOrEmpty(filename))
          {
            filename = Guid.NewGuid().ToString();
          }

          if(filename.EndsWith(".smaf", StringComparison.OrdinalIgnoreCase))
          {
            filename = filename.Replace(".smaf", ".shma");
          }

          if (!filename.EndsWith(".shma", StringComparison.OrdinalIgnoreCase))
          {
            filename += ".shma";
          }

          shaFilepath = destDir + Path.GetFileName(this.shareFilePath) + filename;
          
          var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
          // The file is written with the newest schema, whatever schema it was loaded with.
          storageSchema.LoadLatestSchema();

          try
          {
            // FilePath is set before saving so that the saved file records its own share location.
            ma.MetaData.FilePath = shaFilepath;
            if (!ma.SaveFile(shaFilepath, storageSchema))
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
        // The old element and then its index are removed. Whatever these two calls return, the
        // method goes on to add the new element. Only a successful RemoveIndex evicts the item
        // from the old directory's cache.
        var result = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() });
        result.Wait();

        if (result.Result.Response == TelegramResponse.Ok)
        {
          var requestTelegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() };
          result = this.Provider.ExecuteSingle(this.RepositoryKind, requestTelegram);
          result.Wait();

          if (result.Result.Response == TelegramResponse.Ok)
          {
            currentDirectory.RemoveItemFromCache(this.ItemId);
          }
        }

        // The new instance keeps the ItemId and sort order but belongs to the target directory and
        // its repository kind.
        var ma2ma = new RepositoryModuleArrangement(this.ItemId, this.Provider, newTargetDirectory.RepositoryKind) { ParentId = newTargetDirectory.ItemId, SortDescription = this.sortDescription };

        // With addElement true, this sends one AddElement telegram carrying both the content and
        // every metadata field from WriteMetaData.
        var resultStoreMA = ma2ma.SetModuleArrangementInRepository(ma , true);
        if (resultStoreMA != RepositoryProviderResult.Ok)
        {
          return resultStoreMA;
        }

        // AddIndex places the element under its parent, with its visibility flags, read-only state
        // and sort order taken from the new instance.
        Telegram request = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
        {
          [RepositoryModuleArrangeElementProperties.ItemId] = ma2ma.ItemId.ToString(),
          [RepositoryModuleArrangeElementProperties.RepositoryType] = ma2ma.RepositoryItemType.ToString(),
          [RepositoryModuleArrangeElementProperties.ParentId] = ma2ma.ParentId.ToString(),
          [RepositoryModuleArrangeElementProperties.IsReadOnly] = ma2ma.IsReadOnly.ToString(),
          [RepositoryModuleArrangeElementProperties.IsHiddenCps] = ma2ma.IsHiddenCps.ToString(),
          [RepositoryModuleArrangeElementProperties.IsHiddenCpsDesign] = ma2ma.IsHiddenCpsDesign.ToString(),
          [RepositoryModuleArrangeElementProperties.IsHiddenCpsLite] = ma2ma.IsHiddenCpsLite.ToString(),
          [RepositoryModuleArrangeElementProperties.SortDescription] = ma2ma.SortDescription.ToString()
        };

        result = this.Provider.ExecuteSingle(newTargetDirectory.RepositoryKind, request);
        result.Wait();

        Telegram resultTelegram = result.Result;

        if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
        {
          // This instance takes over the parent, kind and directory of the rebuilt one, so
          // references already held to it point at the new location.
          newTargetDirectory.MountItem(ma2ma);

          this.ParentId = ma2ma.ParentId;
          this.RepositoryKind = ma2ma.RepositoryKind;
          this.Directory = ma2ma.Directory;

          SendBroadcast(request, RepositoryItemType.ModuleArrangement);
          ma2ma.SetShareFilePath(shaFilepath);
          this.SetShareFilePath(shaFilepath);

          this.Provider.UpdateSynchonizeShareRepository();

          // Update new element id in common memory
          DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ma!.Id);

          return RepositoryProviderResult.Ok;
        }

        return RepositoryProviderResult.Error;
      }

      // Deletes the share file, removes the element and its index from the share repository, and
      // re-creates the element with the same ItemId as a customer-kind item under the target
      // directory.
      RepositoryProviderResult MoveFromShareToCustom()
      {
        if (this.IsFirmware || this.IsReadOnly)
        {
          return RepositoryProviderResult.AccessDenied;
        }

        // checkParent
        if (newParentId == this.ParentId)
        {
          return RepositoryProviderResult.Ok;
        }

        var ma = this.ModuleArrangementData?.PhxClone();
        if (ma is null)
        {
          return RepositoryProviderResult.NoModuleArrangement;
        }

        if (!this.Provider.IsSynchonizeInProgress)
        {
          if (this.Provider.IsShareOffline)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          this.Provider.DoCheckShareSynchonizeRequired(out ulong _);

          if (this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
          {
            return RepositoryProviderResult.Offline_OutOfSync;
          }

          // remove sha file
          string shaFilepath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
          try
          {
            File.Delete(shaFilepath);
            // The cloned data no longer lives in the share, so its file path is cleared before it
            // is stored again.
            ma.MetaData.FilePath = string.Empty;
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

        
        // remove ma from current directory
        var result = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid()) { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() });
        result.Wait();

        if (result.Result.Response == TelegramResponse.Ok)
        {
          Telegram requestTelegram = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
          { [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString() };

          result = this.Provider.ExecuteSingle(this.RepositoryKind, requestTelegram);
          result.Wait();

          if (result.Result.Response == TelegramResponse.Ok)
          {
            currentDirectory.RemoveItemFromCache(this.ItemId);
          }

          // Share synchronization is refreshed only when RemoveElement succeeded.
          this.Provider.UpdateSynchonizeShareRepository();
        }

        // Created with RepositoryKind.Customer, and the AddIndex request further down is sent to
        // that same kind.
        var ma2ma = new RepositoryModuleArrangement(this.ItemId, this.Provider, RepositoryKind.Customer) { ParentId = newTargetDirectory.ItemId, SortDescription = this.sortDescription };

        var resultStoreMA = ma2ma.SetModuleArrangementInRepository(ma, true);
        if (resultStoreMA != RepositoryProviderResult.Ok)
        {
          return resultStoreMA;
        }

        Telegram request = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
        {
          [RepositoryModuleArrangeElementProperties.ItemId] = ma2ma.ItemId.ToString(),
          [RepositoryModuleArrangeElementProperties.RepositoryType] = ma2ma.RepositoryItemType.ToString(),
          [RepositoryModuleArrangeElementProperties.ParentId] = ma2ma.ParentId.ToString(),
          [RepositoryModuleArrangeElementProperties.IsReadOnly] = ma2ma.IsReadOnly.ToString(),
          [RepositoryModuleArrangeElementProperties.IsHiddenCps] = ma2ma.IsHiddenCps.ToString(),
          [RepositoryModuleArrangeElementProperties.IsHiddenCpsDesign] = ma2ma.IsHiddenCpsDesign.ToString(),
          [RepositoryModuleArrangeElementProperties.IsHiddenCpsLite] = ma2ma.IsHiddenCpsLite.ToString(),
          [RepositoryModuleArrangeElementProperties.SortDescription] = ma2ma.SortDescription.ToString()
        };

        result = this.Provider.ExecuteSingle(RepositoryKind.Customer, request);
        result.Wait();

        Telegram resultTelegram = result.Result;

        if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
        {
          newTargetDirectory.MountItem(ma2ma);

          this.ParentId = ma2ma.ParentId;
          this.RepositoryKind = ma2ma.RepositoryKind;
          this.Directory = ma2ma.Directory;

          SendBroadcast(request, RepositoryItemType.ModuleArrangement);

          // Update new element id in common memory
          DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ma.Id);

          return RepositoryProviderResult.Ok;
        }

        return RepositoryProviderResult.Error;
      }

      // Checked only here, after the local functions are declared but before any of them runs,
      // since all three use currentDirectory.
      if (currentDirectory == null)
      {
        return RepositoryProviderResult.DirectoryNotFound;
      }

      // Both directories are share directories, so only the file location and the index change.
      if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind == RepositoryKind.Share)
      {
        return MoveFromShareToShare();
      }

      // Any non-share source moving into a share directory.
      if (newTargetDirectory.RepositoryKind == RepositoryKind.Share && currentDirectory.RepositoryKind != RepositoryKind.Share)
      {
        return MoveFromCustomToShare();
      }

      // Only share-to-customer and share-to-Dalranix need special handling here. Customer or Dalranix to
      // Customer or Dalranix falls through to the plain re-index below.
      if (newTargetDirectory.RepositoryKind == RepositoryKind.Customer || newTargetDirectory.RepositoryKind == RepositoryKind.Dalranix)
      {
        if (currentDirectory.RepositoryKind == RepositoryKind.Share)
        {
          return MoveFromShareToCustom();
        }
      }

      // Reached when neither directory is a share directory. The cached item is remounted and the
      // index is updated, with no file work and no content copy.
      var newParent = this.Provider.GetItem(newParentId) as RepositoryDirectory;
      if (newParent != null)
      {
        bool success = ((RepositoryDirectory)this.Directory!).UnmountItem(this);

        if (success)
        {
          success = newParent.MountItem(this);
        }

        // Set before the telegram is built, because ChangeIndex reads this.parentId.
        this.ParentId = newParentId;

        if (success)
        {
          Telegram telegram = new(TelegramCommand.ChangeIndex, Guid.NewGuid())
          {
            [CommandParameter.ItemId] = this.itemId.ToString(),
            [RepositoryItemProperties.ParentId] = this.parentId.ToString()
          };

          var result = this.Provider.ExecuteSingle(this.RepositoryKind, telegram);
          result.Wait();

          if (result.Result.Response == TelegramResponse.Ok)
          {
            RepositoryItemBase.SendBroadcast(telegram, this.RepositoryItemType);

            return RepositoryProviderResult.Ok;
          }
        }
      }

      return RepositoryProviderResult.Error;
    }

    /// <summary>
    /// Each read makes two blocking repository requests and returns a new instance. It returns null
    /// on any result other than Ok, including the no-content case.
    /// </summary>
    public IModuleArrangementData? ModuleArrangementData
    {
      get
      {
        if (this.GetModuleArrangementData(out var ma) == RepositoryProviderResult.Ok)
        {
          return ma;
        }

        return null;
      }
    }

    /// <summary>
    /// Non-blocking form of GetModuleArrangementData. It returns null instead of a result code, so
    /// "no content" and "error" cannot be told apart.
    /// </summary>
    public async Task<IModuleArrangementData?> GetModuleArrangementDataAsync()
    {
      var getMANewElementTelegram = new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() };

      var resultTelegram = await this.Provider.ExecuteSingle(this.RepositoryKind, getMANewElementTelegram);

      if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
      {
        // The content is read before resultTelegram is reused for the metadata response.
        var strMa = resultTelegram[CommandParameter.Content];
        var getMAMetaDataTelegram = new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() };
        resultTelegram = await this.Provider.ExecuteSingle(this.RepositoryKind, getMAMetaDataTelegram);

        if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
        {
          // The cached fields are refreshed first, because ImportMetaData copies Name and
          // Description from them into the new object.
          InitInternal(resultTelegram);

          var newMA = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
          if (RepositoryItemBase.Deserialize(strMa, newMA))
          {
            ImportMetaData(newMA);
            // A value of 0 is stored in every arrangement handed out from the repository.
            newMA.MetaData.SortIndexForToolWindowsInProject = 0;
            return newMA;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// ma.Id must resolve to some provider item. For share items, ma is saved into the existing
    /// share file before the repository content and metadata are replaced, and other processes are
    /// told of the change only when that succeeds.
    /// </summary>
    public RepositoryProviderResult SetModuleArrangementData(IModuleArrangementData ma)
    {
      if (this.Provider.GetItem(ma.Id) == null)
      {
        return RepositoryProviderResult.NoModuleArrangement;
      }

      // update if share repository
      if (this.WritableRepositoryKind == RepositoryKind.Share && !this.Provider.IsSynchonizeInProgress)
      {
        this.Provider.DoCheckShareSynchonizeRequired(out ulong _);

        // Because && binds tighter than ||, this reads as: offline, or (synchronize required and
        // none in progress).
        if (this.Provider.IsShareOffline || this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
        {
          return RepositoryProviderResult.Offline_OutOfSync;
        }

        var fileName = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
        // The share file must already exist. This method only overwrites it, and new share files
        // are created only when moving into a share directory.
        if (!File.Exists(fileName))
        {
          return RepositoryProviderResult.Offline_OutOfSync;
        }

        var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        schema.LoadLatestSchema();
        try
        {
          if (!ma.SaveFile(fileName, schema))
          {
            return RepositoryProviderResult.Error;
          }
        }
        catch (UnauthorizedAccessException )
        {
          return RepositoryProviderResult.AccessDenied;
        }
        catch (ArgumentException )
        {
          return RepositoryProviderResult.InvalidName;
        }
        catch (PathTooLongException)
        {
          return RepositoryProviderResult.InvalidName;
        }
        catch (Exception ) 
        { 
          return RepositoryProviderResult.Error; 
        }

        this.Provider.UpdateSynchonizeShareRepository();
      }

      var result = SetModuleArrangementInRepository(ma, false);
      if (result == RepositoryProviderResult.Ok)
      {
        // Update new element id in common memory
        DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ma.Id); 
      }
      return result;
    }

    /// <summary>
    /// Deletes the share file when one exists, then removes the element and its index. A share file
    /// that is already missing is not an error. Broadcasting, share sync, cache eviction and the
    /// inter-process notice happen only after both removals return Ok.
    /// </summary>
    public override RepositoryProviderResult Remove()
    {
      if (this.IsFirmware || this.IsReadOnly)
      {
        return RepositoryProviderResult.AccessDenied;
      }

      var telegram = new Telegram(TelegramCommand.RemoveElement, Guid.NewGuid())
      {
        [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
      };

      if (this.WritableRepositoryKind == RepositoryKind.Share && !this.Provider.IsSynchonizeInProgress)
      {
        this.Provider.DoCheckShareSynchonizeRequired(out ulong _);

        // Same precedence as in SetModuleArrangementData: offline, or (sync required and no sync
        // in progress).
        if (this.Provider.IsShareOffline || this.Provider.IsShareSynchonizeRequired && !this.Provider.IsSynchonizeInProgress)
        {
          return RepositoryProviderResult.Offline_OutOfSync;
        }

        // remove if file exists
        var filePath = this.Provider.ShareRepository.ShareRootDirectory + this.shareFilePath;
        if (File.Exists(filePath))
        {
          try
          {
            File.Delete(filePath);
          }
          catch (UnauthorizedAccessException )
          {
            return RepositoryProviderResult.AccessDenied;
          }
          catch (ArgumentException )
          {
            return RepositoryProviderResult.InvalidName;
          }
          catch (PathTooLongException)
          {
            return RepositoryProviderResult.InvalidName;
          }
          catch (Exception ) 
          { 
            return RepositoryProviderResult.Error; 
          }
        }
      }

      // Update DB 
      var result = this.Provider.ExecuteSingle(this.WritableRepositoryKind, telegram);
      result.Wait();
      var resultTelegram = result.Result;

      if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
      {
        var removeIndexTlg = new Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid())
        {
          [RepositoryDirectoryProperties.ItemId] = this.ItemId.ToString()
        };

        var result1 = this.Provider.ExecuteSingle(this.WritableRepositoryKind, removeIndexTlg);
        result1.Wait();
        resultTelegram = result1.Result;

        if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
        {
          // Only the RemoveIndex telegram is broadcast, so other directory instances drop the
          // entry.
          RepositoryItemBase.SendBroadcast(removeIndexTlg, RepositoryItemType.ModuleArrangement);

          // Update Common ShareDirectory - nur wenn im Sharebereich
          if (this.WritableRepositoryKind == RepositoryKind.Share)
          {
            this.Provider.UpdateSynchonizeShareRepository();
          }

          // Remove File from cache
          this.GetParent()?.RemoveItemFromCache(this.ItemId);

          // Update element id in common memory
          DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(this.ItemId);

          return RepositoryProviderResult.Ok;
        }
      }

      return RepositoryProviderResult.Error;
    }

    /// <summary>
    /// Returns the stored content as raw bytes decoded from the Base64 Content field, without
    /// deserializing it. maAsFileStream is null on every path except Ok.
    /// </summary>
    public RepositoryProviderResult GetRawFileStream(out byte[]? maAsFileStream)
    {
      maAsFileStream = null;

      var getMANewElementTelegram = new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() };
      var task = this.Provider.ExecuteSingle(this.RepositoryKind, getMANewElementTelegram);
      task.Wait();
      var resultTelegram = task.Result;

      if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
      {
        maAsFileStream = Convert.FromBase64String(resultTelegram[CommandParameter.Content]);
        return RepositoryProviderResult.Ok;
      }
      else if (Enum.TryParse(resultTelegram[ErrorParameter.Reason], out ErrorReason result) && result == ErrorReason.ParameterErrorNoContent)
      {
        return RepositoryProviderResult.NoModuleArrangement;
      }

      return RepositoryProviderResult.Error;
    }

    /// <summary>
    /// Only when the base class reload succeeds is the cached image dropped and the metadata
    /// fetched again. The result is then LoadMetaData's result.
    /// </summary>
    public override bool ReloadRepositoryData()
    {
      if (base.ReloadRepositoryData())
      {
        this.thumbnail = null;
        return this.LoadMetaData();
      }

      return false;
    }

    /// <summary>
    /// A null ma returns Ok without sending anything. Otherwise a prepared clone is serialized and
    /// either added as a new element in one telegram (addElement true) or used to replace the
    /// content and then the metadata of the existing element. The final response decides the
    /// result, with an AccessDenied reason mapped separately.
    /// </summary>
    internal RepositoryProviderResult SetModuleArrangementInRepository(IModuleArrangementData? ma, bool addElement)
    {
      Telegram? responseTelegram;

      if (ma != null)
      {
        // Working on a clone keeps the key reset, the thumbnail generation and the colour-table
        // pruning in ExtractMetaData off the caller's object.
        var maNew = ma.PhxClone();

        maNew.Key = Key16.Empty;
        maNew.MetaData.IsFromDb = true;
        // Must run before Serialize, because it can add a thumbnail, prune unused colour keys and
        // reset the modified state of the clone, and those changes belong in the stored content.
        this.ExtractMetaData(maNew);
        var strMa = RepositoryItemBase.Serialize(maNew);

        Telegram requestTelegram;

        if (addElement)
        {
          requestTelegram = new Telegram(TelegramCommand.AddElement, Guid.NewGuid())
          {
            [CommandParameter.Content] = strMa
          };

          // Adds every metadata field WriteMetaData knows, including ItemId, to the AddElement
          // request.
          this.WriteMetaData(ref requestTelegram);

          var responseTask = this.Provider.ExecuteSingle(this.RepositoryKind, requestTelegram);
          responseTask.Wait();
          responseTelegram = responseTask.Result;
        }
        else
        {
          var responseTask = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.SetElementContent, Guid.NewGuid()) { [RepositoryModuleArrangeElementProperties.ItemId] = this.ItemId.ToString(), [CommandParameter.Content] = strMa });
          responseTask.Wait();
          responseTelegram = responseTask.Result;

          // Metadata is sent only after the content update succeeded. The metadata broadcast
          // happens only if that second call also returns Ok.
          if (responseTelegram.Response.HasValue && responseTelegram.Response == TelegramResponse.Ok)
          {
            requestTelegram = new Telegram(TelegramCommand.SetElementMetaData, Guid.NewGuid()) { [RepositoryModuleArrangeElementProperties.ItemId] = this.ItemId.ToString() };
            this.WriteMetaData(ref requestTelegram);
            var responseTask2 = this.Provider.ExecuteSingle(this.RepositoryKind, requestTelegram);
            responseTask2.Wait();
            responseTelegram = responseTask2.Result;

            if (responseTelegram.Response.HasValue && responseTelegram.Response == TelegramResponse.Ok)
            {
              RepositoryItemBase.SendBroadcast(requestTelegram, this.RepositoryItemType);
            }
          }
        }

        if (responseTelegram.Response.HasValue)
        {
          if (responseTelegram.Response == TelegramResponse.Ok)
          {
            // Marks the caller's original object, not the clone, as stored in the repository.
            ma.MetaData.IsFromDb = true;

            return RepositoryProviderResult.Ok;
          }
          else if (Enum.TryParse(responseTelegram[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.AccessDenied)
          {
            return RepositoryProviderResult.AccessDenied;
          }
        }

        return RepositoryProviderResult.Error;
      }

      return RepositoryProviderResult.Ok;
    }

    /// <summary>
    /// Makes two requests, content first and then metadata. A content failure returns
    /// NoModuleArrangement for the no-content reason and Error otherwise. On success, the cached
    /// fields are refreshed, the content is deserialized into a new instance, Name and Description
    /// are imported into it, and its sort index is set to 0.
    /// </summary>
    private RepositoryProviderResult GetModuleArrangementData(out IModuleArrangementData? newMA)
    {
      newMA = null;

      var getMANewTelegram = new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() };
      var task = this.Provider.ExecuteSingle(this.RepositoryKind, getMANewTelegram);
      task.Wait();
      var resultTelegram = task.Result;
      
      Telegram? resultTelegram2;
      string strMa;
      if (resultTelegram.Response.HasValue && resultTelegram.Response == TelegramResponse.Ok)
      {
        strMa = resultTelegram[CommandParameter.Content];
        var getMAMetaDataTelegram = new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() };
        var task2 = this.Provider.ExecuteSingle(this.RepositoryKind, getMAMetaDataTelegram);
        // Reading Result blocks until the task finishes, just as Wait does elsewhere.
        resultTelegram2 = task2.Result;
      }
      else
      {
        if (Enum.TryParse(resultTelegram[ErrorParameter.Reason], out ErrorReason result) && result == ErrorReason.ParameterErrorNoContent)
        {
          return RepositoryProviderResult.NoModuleArrangement;
        }

        return RepositoryProviderResult.Error;
      }

      if (resultTelegram2 != null && resultTelegram2.Response.HasValue)
      {
        if (resultTelegram2.Response == TelegramResponse.Ok)
        {
          InitInternal(resultTelegram2);

          newMA = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
          if (RepositoryItemBase.Deserialize(strMa, newMA))
          {
            this.ImportMetaData(newMA);
            newMA.MetaData.SortIndexForToolWindowsInProject = 0;
            return RepositoryProviderResult.Ok;
          }

          // A deserialization failure leaves no partly filled instance in the out parameter.
          newMA = null;
        }

        // Reached with a non-Ok metadata response, or with an Ok response whose content failed to
        // deserialize. The Reason decides between NoModuleArrangement and Error.
        if (Enum.TryParse(resultTelegram2[ErrorParameter.Reason], out ErrorReason reason) && reason == ErrorReason.ParameterErrorNoContent)
        {
          return RepositoryProviderResult.NoModuleArrangement;
        }

        return RepositoryProviderResult.Error;
      }

      return RepositoryProviderResult.Error;
    }

    /// <summary>
    /// Base-class entry point for telegram initialisation. It uses the same parsing as the
    /// constructor.
    /// </summary>
    internal override bool Init(Telegram telegram)
    {
      return this.InitInternal(telegram);
    }

    public bool IsInitializedMetaData
    {
      get { return this.isInitializedMetaData; }
    }

    /// <summary>
    /// Walks every value of RepositoryModuleArrangeElementProperties and applies only keys present
    /// in the telegram, so a partial telegram updates only those fields. Values that fail to parse
    /// mostly leave the field unchanged. The exceptions are noted per case, and the method returns
    /// true in every case.
    /// </summary>
    internal bool InitInternal(Telegram telegram)
    {
      foreach (RepositoryModuleArrangeElementProperties property in Enum.GetValues(typeof(RepositoryModuleArrangeElementProperties)))
      {
        if (telegram[property] != null)
        {
          switch (property)
          {
            case RepositoryModuleArrangeElementProperties.ItemId:
              // On a parse failure Guid.TryParse writes Guid.Empty into itemId, and ParentId
              // behaves the same way below.
              Guid.TryParse(telegram[RepositoryModuleArrangeElementProperties.ItemId], out this.itemId);
              break;

            case RepositoryModuleArrangeElementProperties.ParentId:
              Guid.TryParse(telegram[RepositoryModuleArrangeElementProperties.ParentId], out this.parentId);
              break;

            case RepositoryModuleArrangeElementProperties.IsHiddenCps:
              // An unparsable value ends up as false, because bool.TryParse yields false on
              // failure.
              bool.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsHiddenCps], out bool isHiddenCps);
              this.IsHiddenCps = isHiddenCps;
              break;

            case RepositoryModuleArrangeElementProperties.IsHiddenCpsDesign:
              bool.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsHiddenCpsDesign], out bool isHiddenDesign);
              this.IsHiddenCpsDesign = isHiddenDesign;
              break;

            case RepositoryModuleArrangeElementProperties.IsHiddenCpsLite:
              bool.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsHiddenCpsLite], out bool isHiddenCpsLite);
              this.IsHiddenCpsLite = isHiddenCpsLite;
              break;

            case RepositoryModuleArrangeElementProperties.IsReadOnly:
              bool.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsReadOnly], out bool isReadOnly);
              this.IsReadOnly = isReadOnly;
              break;

            case RepositoryModuleArrangeElementProperties.RecycleSourceId:
              // An empty or invalid id keeps the previous recycleSourceId.
              if (string.IsNullOrEmpty(telegram[RepositoryModuleArrangeElementProperties.RecycleSourceId]) || !Guid.TryParse(telegram[RepositoryModuleArrangeElementProperties.RecycleSourceId], out Guid recycleSourceId))
              {
                break;
              }
              this.recycleSourceId = recycleSourceId;
              break;

            case RepositoryModuleArrangeElementProperties.Name:
              // Taken as-is, and the same holds for the other text fields. This is the value the
              // Name getter later returns.
              this.name = telegram[RepositoryModuleArrangeElementProperties.Name];
              break;

            case RepositoryModuleArrangeElementProperties.ShareFilePath:
              this.shareFilePath = telegram[RepositoryModuleArrangeElementProperties.ShareFilePath];
              break;

            case RepositoryModuleArrangeElementProperties.Width:
              // A non-numeric value keeps the previous width. Height works the same way.
              if (int.TryParse(telegram[RepositoryModuleArrangeElementProperties.Width], out var intWidth))
              {
                this.width = intWidth;
              }
              break;

            case RepositoryModuleArrangeElementProperties.Height:
              if (int.TryParse(telegram[RepositoryModuleArrangeElementProperties.Height], out var intHeight))
              {
                this.height = intHeight;
              }
              break;

            case RepositoryModuleArrangeElementProperties.Description:
              this.description = telegram[RepositoryModuleArrangeElementProperties.Description];
              break;

            case RepositoryModuleArrangeElementProperties.FabricType:
              if (!Enum.TryParse(telegram[RepositoryModuleArrangeElementProperties.FabricType], out FabricType fabricType))
              {
                break;
              }
              this.fabricType = fabricType;
              break;

            case RepositoryModuleArrangeElementProperties.Thumbnail:
              // Convert.FromBase64String throws FormatException on invalid Base64, and nothing in
              // this method catches it.
              this.thumbnailStream = Convert.FromBase64String(telegram[RepositoryModuleArrangeElementProperties.Thumbnail]);
              break;

            case RepositoryModuleArrangeElementProperties.DateLastModify:
              // Reads back the Ticks string written by WriteMetaData. The rebuilt DateTime has an
              // Unspecified kind.
              if (!long.TryParse(telegram[RepositoryModuleArrangeElementProperties.DateLastModify], out var lastModifyTicks))
              {
                break;
              }
              this.dateLastModify = new DateTime(lastModifyTicks);
              break;

            case RepositoryModuleArrangeElementProperties.DateCreated:
              if (!long.TryParse(telegram[RepositoryModuleArrangeElementProperties.DateCreated], out var dateCreatedTicks))
              {
                break;
              }
              this.dateCreated = new DateTime(dateCreatedTicks);
              break;

            case RepositoryModuleArrangeElementProperties.Author:
              this.author = telegram[RepositoryModuleArrangeElementProperties.Author];
              break;

            case RepositoryModuleArrangeElementProperties.Processor:
              this.processor = telegram[RepositoryModuleArrangeElementProperties.Processor];
              break;

            case RepositoryModuleArrangeElementProperties.AppVersion:
              this.appVersion = telegram[RepositoryModuleArrangeElementProperties.AppVersion];
              break;

            case RepositoryModuleArrangeElementProperties.FileSchema:
              this.fileSchema = telegram[RepositoryModuleArrangeElementProperties.FileSchema];
              break;

            case RepositoryModuleArrangeElementProperties.IsValid:
              // Accepts both an integer and a bool form. For example, "3" gives 3, "true" gives 1,
              // "false" gives -1, and "abc" gives 0 because the failed int parse writes 0.
              if (int.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsValid], out this.validOfVersion))
              {
                break;
              }

              if (bool.TryParse(telegram[RepositoryModuleArrangeElementProperties.IsValid], out bool isValid))
              {
                this.validOfVersion = isValid ? 1 : -1;
              }
              break;

            case RepositoryModuleArrangeElementProperties.Variant:
              // On failure the out target still receives 0, so an invalid Variant replaces -1 with
              // 0.
              if (long.TryParse(telegram[RepositoryModuleArrangeElementProperties.Variant], out this.variant))
              {
                break;
              }
              break;

            case RepositoryModuleArrangeElementProperties.Color:
              // Invalid hex keeps the previous colour, because the exception skips the assignment
              // and is swallowed.
              try
              {
                this.color = DataColor.FromHex(telegram[RepositoryModuleArrangeElementProperties.Color]);
              }
              catch {}
              break;
            case RepositoryModuleArrangeElementProperties.SortDescription:
              // A negative or non-numeric value fails uint parsing and keeps the previous sort
              // order.
              if (uint.TryParse(telegram[RepositoryModuleArrangeElementProperties.SortDescription], out var intSortDescription))
              {
                this.sortDescription = intSortDescription;
              }
              break;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Awaitable form of LoadMetaData. A response with no Response value is applied like a success,
    /// and only an explicit non-Ok response returns false.
    /// </summary>
    public async Task<bool> LoadMetaDataAsync()
    {
      var resultTelegram = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() });
      await resultTelegram;
      Telegram resultT = resultTelegram.Result;

      if (resultT.Response.HasValue &&
          resultT.Response != TelegramResponse.Ok)
      {
        return false;
      }

      // The flag is set before the fields are filled, and InitInternal itself returns true in
      // every case.
      this.isInitializedMetaData = true;  
      return this.InitInternal(resultTelegram.Result);
    }

    /// <summary>
    /// Clears the cached image first, so the Thumbnail getter decodes the freshly loaded bytes. It
    /// blocks on the metadata request, and a failed load leaves the flag false so the next getter
    /// tries again.
    /// </summary>
    public bool LoadMetaData()
    {
      this.thumbnail = null;

      var resultTelegram = this.Provider.ExecuteSingle(this.RepositoryKind, new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid()) { [CommandParameter.ItemId] = this.itemId.ToString() });
      resultTelegram.Wait();
      Telegram resultT = resultTelegram.Result;

      if (resultT.Response.HasValue &&
          resultT.Response != TelegramResponse.Ok)
      {
        return false;
      }

      this.isInitializedMetaData = true;
      return this.InitInternal(resultTelegram.Result);
    }

    /// <summary>
    /// If loading fails, the getter returns whatever width already holds, and the next access
    /// retries the load.
    /// </summary>
    public int? Width
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }

        return this.width;
      }
    }

    public int? Height
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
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
          LoadMetaData();
        }
        return this.description;
      }
    }

    public FabricType? FabricType
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.fabricType;
      }
    }

    /// <summary>
    /// Decodes the first PNG frame of thumbnailStream once and caches it. It returns null when
    /// there are no bytes, in spite of the non-nullable property type.
    /// </summary>
    public ImageSource Thumbnail
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }

        if (this.thumbnailStream != null && this.thumbnail == null)
        {
          // The stream is left open and referenced only by the decoder.
          var memoryStream = new MemoryStream(this.thumbnailStream);
          var bmpDeoder = new PngBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
          this.thumbnail = bmpDeoder.Frames[0];
        }
        return this.thumbnail!;
      }
    }

    /// <summary>
    /// Raw PNG bytes as loaded from the repository or generated in ExtractMetaData.
    /// </summary>
    public byte[]? ThumbnailStream
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }

        return this.thumbnailStream;
      }
    }

    public DateTime? DateLastModify
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.dateLastModify;
      }
    }

    public DateTime? DateCreated
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.dateCreated;
      }
    }

    public string Author
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.author;
      }
    }

    public string Processor
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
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
          LoadMetaData();
        }
        return this.appVersion;
      }
    }

    public string FileSchema
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.fileSchema;
      }
    }

    /// <summary>
    /// Read with the same lazy load as the other metadata getters. It is 0 when unset or
    /// unparsable.
    /// </summary>
    public int ValidOfVersion
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.validOfVersion;
      }
    }

    /// <summary>
    /// Returns -1 while no metadata has supplied a value.
    /// </summary>
    public long Variant
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.variant;
      }
    }

    public DataColor Color
    {
      get
      {
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }
        return this.color;
      }
    }

    /// <summary>
    /// Runs IMACheck.Check(true) on ma, loads the latest schema, and copies the arrangement's
    /// metadata into the cached fields. It generates a thumbnail if ma has none and finally clears
    /// ma's modified state. It is called only on the clone made in
    /// SetModuleArrangementInRepository, so ma is changed on purpose.
    /// </summary>
    private void ExtractMetaData(IModuleArrangementData ma)
    {
      var maStorageCheckProvider = DependencyInjectionFactory.GetInstance<IMACheck>();
      maStorageCheckProvider.ModuleArrangement = ma;
      maStorageCheckProvider.Check(true);

      var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
      schema.LoadLatestSchema();

      // Firmware arrangements are cached with an empty name.
      this.name = ma.MetaData.IsFirmware ? string.Empty : ma.MetaData.Name;
      this.height = ma.StateData.NrOfRows;
      this.width = ma.StateData.NrOfNeedles;
      this.description = ma.MetaData.Description;
      this.fabricType = ma.MetaData.FabricType;
      this.validOfVersion = ma.MetaData.ValidOfVersion;
      this.variant = ma.MetaData.Variant;
      this.color = ma.MetaData.Color;
      this.fileSchema = schema.SchemaVersion;

      // With a single history entry, First and Last are the same entry, so dateCreated equals
      // dateLastModify and author equals processor.
      if (ma.MetaData.ModificationHistory.Length != 0)
      {
        var firstModificationHistoryItem = ma.MetaData.ModificationHistory.First();
        if (firstModificationHistoryItem != null)
        {
          this.dateCreated = firstModificationHistoryItem.Timestamp;
          this.author = firstModificationHistoryItem.Processor;
        }
        var lastModificationHistoryItem = ma.MetaData.ModificationHistory.Last();
        if (lastModificationHistoryItem != null)
        {
          this.dateLastModify = lastModificationHistoryItem.Timestamp;
          this.processor = lastModificationHistoryItem.Processor;
          this.appVersion = lastModificationHistoryItem.Version;
        }
      }

      // The thumbnail work uses WPF imaging objects, so it is packed into a delegate that can be
      // run on the UI dispatcher.
      var action = () =>
      {
        this.thumbnailStream = ma.MetaData.Thumbnail.ThumbnailData;
        // Only when the stored metadata has no thumbnail is a 128 by 128 image rendered, with the
        // colour template loaded first, and encoded as interlaced PNG.
        if (this.thumbnailStream == null)
        {
          var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
          templateManager.LoadSpezificTemplate(ma.PatternProject.TableColor);
          var bmpSource = ma.StateData.CreateThumbnail(new Dimension<int>(128, 128));
          if (bmpSource is not null)
          {
            var encoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
            encoder.Frames.Add(BitmapFrame.Create(bmpSource));
            using var memoryStream = new MemoryStream();
            encoder.Save(memoryStream);
            this.thumbnailStream = memoryStream.GetBuffer();
          }

          // Also only in the no-thumbnail case, colour-table entries that the arrangement does not
          // use are removed. ToArray snapshots the keys so entries can be removed while the loop
          // runs.
          var usedInformation = ma.UsedInformation;
          foreach (var key16 in ma.PatternProject.TableColor.Keys.ToArray())
          {
            if (!usedInformation.IsTableKeyUsed( TableKind.Color, key16))
            {
              ma.PatternProject.TableColor.Remove(key16);
            }
          }
        }
      };
      
      // CheckAccess is false when the current thread is not the dispatcher's thread. Invoke then
      // runs the action there and waits for it to finish.
      if (ApplicationSettings.UIDispatcher is not null
        && !ApplicationSettings.UIDispatcher.CheckAccess())
      {
        ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, action);
      }
      else
      {
        action();
      }

      // Done last, so that the thumbnail and colour-table changes do not leave the clone marked as
      // modified.
      ma.PatternProject.ResetModify();

    }

    /// <summary>
    /// Copies the cached Name and Description into freshly deserialized data, rebuilds its
    /// thumbnail and marks it as coming from the repository. Data-change events are switched off
    /// meanwhile and then set back to their saved value. A null argument is ignored.
    /// </summary>
    private void ImportMetaData(IModuleArrangementData? ma)
    {
      if (ma != null)
      {
        bool isDataChangeEventEnabledSaved = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;

        // Ensures Name and Description come from the repository rather than from empty fields.
        if (!this.isInitializedMetaData)
        {
          LoadMetaData();
        }

        ma.MetaData.Name = this.Name;
        ma.MetaData.Description = this.Description;
        ma.UpdateThumbnail();
        ma.MetaData.IsFromDb = true;
        // Clears the modified state so the imported values do not count as user edits.
        ma.PatternProject.ResetModify();

        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabledSaved;
      }
    }

    /// <summary>
    /// Adds each cached metadata field to the telegram under its property key and returns true. It
    /// returns false for a null telegram. Nullable width, height, fabric type, thumbnail and dates
    /// are left out while they have no value, but text fields are written even when null. ParentId,
    /// visibility flags, read-only, recycle source, share path and sort order have no case here, so
    /// they are never written by this method.
    /// </summary>
    internal bool WriteMetaData(ref Telegram telegram)
    {
      if (telegram != null)
      {
        foreach (RepositoryModuleArrangeElementProperties property in Enum.GetValues(typeof(RepositoryModuleArrangeElementProperties)))
        {
          switch (property)
          {
            case RepositoryModuleArrangeElementProperties.ItemId:
              telegram[RepositoryModuleArrangeElementProperties.ItemId] = this.itemId.ToString();
              break;

            case RepositoryModuleArrangeElementProperties.Name:
              telegram[RepositoryModuleArrangeElementProperties.Name] = this.name;
              break;

            case RepositoryModuleArrangeElementProperties.Width:
              if (this.width.HasValue)
              {
                telegram[RepositoryModuleArrangeElementProperties.Width] = this.width.Value.ToString();
              }
              break;

            case RepositoryModuleArrangeElementProperties.Height:
              if (this.height.HasValue)
              {
                telegram[RepositoryModuleArrangeElementProperties.Height] = this.height.Value.ToString();
              }
              break;

            case RepositoryModuleArrangeElementProperties.Description:
              telegram[RepositoryModuleArrangeElementProperties.Description] = this.description;
              break;

            case RepositoryModuleArrangeElementProperties.FabricType:
              if (this.fabricType.HasValue)
              {
                telegram[RepositoryModuleArrangeElementProperties.FabricType] = this.fabricType.Value.ToString();
              }
              break;

            case RepositoryModuleArrangeElementProperties.Thumbnail:
              if (this.thumbnailStream != null)
              {
                telegram[RepositoryModuleArrangeElementProperties.Thumbnail] = Convert.ToBase64String(this.thumbnailStream);
              }
              break;

            case RepositoryModuleArrangeElementProperties.DateLastModify:
              if (this.dateLastModify.HasValue)
              {
                telegram[RepositoryModuleArrangeElementProperties.DateLastModify] = this.dateLastModify.Value.Ticks.ToString();
              }
              break;

            case RepositoryModuleArrangeElementProperties.DateCreated:
              if (this.dateCreated.HasValue)
              {
                telegram[RepositoryModuleArrangeElementProperties.DateCreated] = this.dateCreated.Value.Ticks.ToString();
              }
              break;

            case RepositoryModuleArrangeElementProperties.Author:
              telegram[RepositoryModuleArrangeElementProperties.Author] = this.author;
              break;

            case RepositoryModuleArrangeElementProperties.Processor:
              telegram[RepositoryModuleArrangeElementProperties.Processor] = this.processor;
              break;

            case RepositoryModuleArrangeElementProperties.IsValid:
              // Written as an integer string, which InitInternal reads back with its first,
              // integer parse.
              telegram[RepositoryModuleArrangeElementProperties.IsValid] = this.validOfVersion.ToString();
              break;

            case RepositoryModuleArrangeElementProperties.Variant:
              telegram[RepositoryModuleArrangeElementProperties.Variant] = this.variant.ToString();
              break;

            case RepositoryModuleArrangeElementProperties.Color:
              // Paired with DataColor.FromHex in InitInternal.
              telegram[RepositoryModuleArrangeElementProperties.Color] = this.color.ToHex();
              break;

            case RepositoryModuleArrangeElementProperties.AppVersion:
              telegram[RepositoryModuleArrangeElementProperties.AppVersion] = this.appVersion;
              break;

            case RepositoryModuleArrangeElementProperties.FileSchema:
              telegram[RepositoryModuleArrangeElementProperties.FileSchema] = this.fileSchema;
              break;

          }
        }
        return true;
      }
      return false;
    }

    #endregion Methods
  }
}
