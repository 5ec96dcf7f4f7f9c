/*
 * Represents one module arrangement: a Guid and Key16 identity, metadata, needle and row state
 * data, reference-tracking information and a map from knitting element ids to keys, all held
 * inside a PatternProjectData that either exists for it alone or lists it in a collection. The Id
 * and Key setters record undo tasks and raise the weak Changed event, and the Key setter also
 * marks the project modified. Undo recording and the modified mark are skipped while
 * IoStatus.IsLoadingOrCloningActive is set, which the load, copy and clone paths set around their
 * work. Persistence has two layers: Save and Load write and read the versioned XML element, while
 * SaveFile, SaveAsFileStream, LoadFile and LoadFromFileStream wrap the whole project in a zip
 * built from the working directory. Thumbnails are rendered from the state data, at 128 by 128 for
 * the metadata and as a JPEG for the meta block written beside the project XML.
 */
using Phx.Components.PatternEngine.Checking;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Serialization;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI;
using Phx.Framework;
using Phx.Translation;

using static System.Xml.Linq.XmlKind;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Ties one module arrangement's identity to its project: id and key identify it, metaData and
/// stateData carry its content, usedInformation gathers the references its state makes, and
/// patternProject supplies the working directory, modified flag and collection membership that most
/// members consult.
/// </summary>
[DebuggerDisplay("MA: Name={MetaData.Name}, Key={Key}, Id={Id}")]
internal class ModuleArrangementData : IModuleArrangementData, ICleanup
{
    [NotNull]
    private readonly WeakEvent changedEvent = new WeakEvent();

    [NotNull]
    private readonly ModuleArrangementMetaData metaData;

    [NotNull]
    private readonly UsedInformation usedInformation;

    [NotNull]
    private readonly ModuleArrangementStateData stateData;

    /// <summary>
    /// Maps a knitting element Guid to its Key16; Save writes one n2 child per entry, Load reads
    /// them back and CopyTo copies them entry by entry. Setting an existing Guid overwrites its
    /// key, so each Guid holds one key while several Guids may share the same key.
    /// </summary>
    [NotNull]
    private readonly Dictionary<Guid, Key16> knittingElementAssignment = new();

    /// <summary>
    /// Either a project built for this instance by the parameterless constructor or the owning
    /// project passed in; its ProjectKind decides whether this arrangement counts as stand-alone,
    /// and the setter swaps it without touching collection registration or used information.
    /// </summary>
    [NotNull]
    private PatternProjectData patternProject;

    private Guid id;
    private Key16 key;

    /// <summary>
    /// Creates a fresh Guid, an empty key and a private PatternProjectData, then registers itself
    /// in that project's module arrangement collection; PhxClone relies on this to get an instance
    /// whose project can load serialized XML. The state's used information is added as a child of
    /// this instance's used information.
    /// </summary>
    public ModuleArrangementData()
    {
        this.id = Guid.NewGuid();
        this.key = Key16.Empty;

        this.metaData = new ModuleArrangementMetaData(this);
        this.metaData.Thumbnail.UpdateThumbnailRequest += this.OnUpdateThumbnailRequest;

        this.usedInformation = new UsedInformation(this);
        this.stateData = new ModuleArrangementStateData
        {
            Presenter = this
        };

        this.patternProject = new PatternProjectData(this);
        this.patternProject.ModuleArrangementCollection.AddModuleArrangement(this);
        this.usedInformation.AddChild(this.stateData.UsedInformation);
    }

    /// <summary>
    /// Attaches to an existing project without registering in its collection and without assigning
    /// an id, so id stays Guid.Empty until Create, Load, CopyTo or the Id setter supplies one.
    /// </summary>
    public ModuleArrangementData(PatternProjectData patternProject)
    {
        this.patternProject = patternProject;

        this.usedInformation = new UsedInformation(this);
        this.metaData = new ModuleArrangementMetaData(this);
        this.metaData.Thumbnail.UpdateThumbnailRequest += this.OnUpdateThumbnailRequest;

        this.stateData = new ModuleArrangementStateData
        {
            Presenter = this
        };

        this.usedInformation.AddChild(this.stateData.UsedInformation);
    }

    /// <summary>
    /// Reverses what construction set up: detaches the thumbnail handler, deletes the working
    /// directory only when the project is a module arrangement project, removes this used
    /// information from the project's and unsubscribes the project from the EventAggregator.
    /// </summary>
    public void Cleanup()
    {
        this.metaData.Thumbnail.UpdateThumbnailRequest -= this.OnUpdateThumbnailRequest;

        if (patternProject.ProjectKind == PatternProjectKind.ModuleArrangement && Directory.Exists(this.WorkingDirectory))
        {
            DirectoryEx.DeleteLockedDirectory(this.WorkingDirectory);
        }

        this.patternProject.UsedInformation.RemoveChild(this.UsedInformation);
        EventAggregator.Unsubscribe(this.patternProject);
    }

    public event EventHandler<EventArgs<ModuleArrangementDataProperties>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    public KnittingElementTypes KnittingElementType => KnittingElementTypes.ModuleArrangement;

    IPatternProjectData IKnittingElementBaseData.PatternProject => patternProject;

    [NotNull]
    internal PatternProjectData PatternProject
    {
        get => this.patternProject;
        set => this.patternProject = value;
    }

    /// <summary>
    /// Adds or overwrites the key for keId; no undo task, Changed event or modified mark follows
    /// here.
    /// </summary>
    public void SetKnittingElementAssignment(Guid keId, Key16 keKey)
    {
        this.knittingElementAssignment[keId] = keKey;
    }

    /// <summary>
    /// A Guid with no entry yields Key16.Empty, so a missing entry looks the same as one stored
    /// with an empty key.
    /// </summary>
    public Key16 GetKnittingElementAssignment(Guid keId)
    {
        if (!knittingElementAssignment.TryGetValue(keId, out Key16 data))
        {
            return Key16.Empty;
        }
        return data;
    }

    /// <summary>
    /// Reverse lookup comparing only the Key field: it returns the first matching Guid in
    /// dictionary enumeration order, or Guid.Empty when nothing matches because FirstOrDefault then
    /// yields a default pair.
    /// </summary>
    public Guid GetKnittingElementAssignment(Key16 keKey)
    {
        return knittingElementAssignment.FirstOrDefault(item => item.Value.Key == keKey.Key).Key;
    }

    /// <summary>
    /// Snapshot array in map order; a key appears once per Guid that holds it, and later edits do
    /// not change an array already returned.
    /// </summary>
    public Key16[] KnittingElementAssignmentKeys => this.knittingElementAssignment.Values.ToArray();

    public void RemoveKnittingElementAssignment(Guid keId)
    {
        if (this.knittingElementAssignment.ContainsKey(keId))
        {
            this.knittingElementAssignment.Remove(keId);
        }
    }

    IUsedInformation IUsedInformationPresenter.UsedInformation => usedInformation;

    [NotNull]
    internal UsedInformation UsedInformation => usedInformation;

    /// <summary>
    /// True when the project exists for this arrangement alone; the file save methods and the
    /// working directory deletion in Cleanup act only in this case.
    /// </summary>
    public bool IsStandAlone => this.patternProject.ProjectKind == PatternProjectKind.ModuleArrangement;

    /// <summary>
    /// An arrangement held only in ModuleArrangementCollectionInEditMode is false here, which is
    /// why SetModified checks that list separately.
    /// </summary>
    public bool IsLocalAndAttached => !this.IsStandAlone && this.patternProject.ModuleArrangementCollection.ModuleArrangements.Any(ma => ma == this);

    [XmlIgnore]
    public bool IsInEditMode { get; set; }

    /// <summary>
    /// The setter records an undo task with the old and new Guid, fires Changed and, while the
    /// color is still empty, derives the color from the new Guid; unlike Key it does not mark the
    /// project modified. Assigning the current Guid does nothing.
    /// </summary>
    public Guid Id
    {
        get => this.id;
        internal set
        {
            if (this.id != value)
            {
                this.AddTransactionTask(this.id, value, ModuleArrangementDataProperties.Id);
                this.id = value;

                this.FireChangeEvent(ModuleArrangementDataProperties.Id);

                if (this.metaData.Color == DataColor.Empty)
                {
                    this.metaData.Color = value.ToColor();
                }
            }
        }
    }

    [XmlIgnore]
    public Key16 Key
    {
        get => this.key;
        set
        {
            // Only the Key field is compared, so assigning a Key16 equal in that field keeps the
            // old instance and raises nothing.
            if (this.key.Key != value.Key)
            {
                this.AddTransactionTask(this.key, value, ModuleArrangementDataProperties.Key);
                this.key = value;

                // The project is marked modified before Changed fires, so handlers run after the
                // modified mark is set.
                this.SetModified();

                this.FireChangeEvent(ModuleArrangementDataProperties.Key);
            }
        }
    }

    /// <summary>
    /// Marks the owning project modified when this arrangement is stand-alone, listed in the
    /// project's collection, or listed in its edit-mode collection; an arrangement matching none of
    /// these changes nothing. During load or clone it returns at once so reading data back does not
    /// flag the project as changed.
    /// </summary>
    public void SetModified()
    {
        if (IoStatus.IsLoadingOrCloningActive)
        {
            return;
        }

        if (this.IsStandAlone)
        {
            this.patternProject.SetModified();
        }

        if (this.IsLocalAndAttached)
        {
            this.patternProject.SetModified();
        }
        else if (this.patternProject.ModuleArrangementCollectionInEditMode.ModuleArrangements.Contains(this))
        {
            this.patternProject.SetModified();
        }
    }

    /// <summary>
    /// Key value 0 means no module: for old 5 and new 0 only the reference to 5 is removed, for old
    /// 0 and new 7 only 7 is added, and when both are set the old reference is removed before the
    /// new one is added.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveModuleReference(oldValue.Key, source);
        }

        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddModuleReference(newValue.Key, source);
        }
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
    }

    /// <summary>
    /// Same pattern as UpdateModuleUsed, with the reference filed under the target table kind; a
    /// zero key on either side is skipped.
    /// </summary>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, Tables.TableKind targetTableKind, IDataContract source)
    {
        if (oldKey.Key != 0)
        {
            this.usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
        }

        if (newKey.Key != 0)
        {
            this.usedInformation.AddTableReference(targetTableKind, newKey, source);
        }
    }
    /// <summary>
    /// Returns the project's main collection even when the arrangement is held in the edit-mode
    /// collection.
    /// </summary>
    public IModuleArrangementCollection Collection => this.patternProject.ModuleArrangementCollection;

    IKnittingElementMetaBaseData IKnittingElementBaseData.MetaData => this.metaData;
    IModuleArrangementMetaData IModuleArrangementData.MetaData => this.metaData;

    [NotNull]
    internal ModuleArrangementMetaData MetaData => this.metaData;

    IStateDataBase IKnittingElementBaseData.StateData => this.stateData;
    IModuleArrangementStateData IModuleArrangementData.StateData => this.stateData;

    [NotNull]
    internal ModuleArrangementStateData StateData => this.stateData;

    public void Create(int nrOfNeedles, int nrOfRows)
    {
        this.Create(Guid.NewGuid(), nrOfNeedles, nrOfRows);
        this.SetModified();
    }

    /// <summary>
    /// Writes id directly instead of through the Id setter, so no undo task, Changed event or color
    /// derivation happens; the state is then sized nrOfNeedles by nrOfRows, a Created history entry
    /// is added and Variant is stamped with the current local time as a file-time value.
    /// </summary>
    public void Create(Guid newId, int nrOfNeedles, int nrOfRows)
    {
        this.id = newId;
        this.stateData.CreateStateData(nrOfNeedles, nrOfRows);
        // Presenter is reassigned after CreateStateData so the state refers back to this
        // arrangement.
        this.stateData.Presenter = this;

        this.metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));

        this.metaData.Variant = DateTime.Now.ToFileTime();

        this.SetModified();
    }

    /// <summary>
    /// Undo recording is paused while cloning. A non-stand-alone arrangement is cloned as a new
    /// entry in the same collection, sized like the source and then overwritten by CopyTo, so the
    /// clone carries the source's id and key. A stand-alone one is serialized with its whole
    /// project under the latest schema into a Clone element and loaded into a new instance that
    /// builds its own project. The clone's state changes are reset at the end.
    /// </summary>
    public IModuleArrangementData PhxClone()
    {
        TransactionManagerInstance.PauseTransaction();

        ModuleArrangementData moduleArrangement;
        if (!this.IsStandAlone)
        {
            moduleArrangement = this.patternProject.ModuleArrangementCollection.CreateModuleArrangement();
            moduleArrangement.Create(this.stateData.NrOfNeedles, this.stateData.NrOfRows);
            this.CopyTo(moduleArrangement);
        }
        else
        {
            var clonedSchema = new StorageSchema();
            clonedSchema.LoadLatestSchema();

            var currentElement = new YElement("Clone");
            // Used information is refreshed from the state before the project is written, and
            // again on the new instance after loading.
            this.StateData.UpdateUsedInformation();
            this.patternProject.Save(clonedSchema, currentElement);

            moduleArrangement = new ModuleArrangementData();
            moduleArrangement.PatternProject.Load(currentElement);
            moduleArrangement.StateData.UpdateUsedInformation();
        }

        TransactionManagerInstance.ResumeTransaction();
        moduleArrangement.StateData.ResetChanges();

        return moduleArrangement;
    }

    /// <summary>
    /// Sets the loading/cloning flag around the copy so setters reached inside skip undo tasks and
    /// modified marks; afterwards the source's used information is refreshed, the target's having
    /// been refreshed inside CopyTo.
    /// </summary>
    void IModuleArrangementData.CopyTo(IModuleArrangementData targetModuleArrangement)
    {
        IoStatus.IsLoadingOrCloningActive = true;
        this.CopyTo((ModuleArrangementData)targetModuleArrangement);
        this.StateData.UpdateUsedInformation();
        IoStatus.IsLoadingOrCloningActive = false;
    }

    /// <summary>
    /// Copies state content, then identity, assignments and metadata onto the target. id and key
    /// are written to the fields directly, so the target raises no Changed event and records no
    /// undo task. Assignments are merged: target entries for other Guids remain and entries for the
    /// same Guid are overwritten. The target thumbnail is marked dirty so it is rendered again from
    /// the copied state.
    /// </summary>
    public void CopyTo([NotNull] ModuleArrangementData targetModuleArrangement)
    {
        this.stateData.CopyContent(targetModuleArrangement.stateData, true);
        targetModuleArrangement.stateData.UpdateUsedInformation();
        targetModuleArrangement.stateData.Id = this.stateData.Id;

        targetModuleArrangement.id = this.id;
        targetModuleArrangement.key = this.key;

        foreach (var knittingElementAssignment in this.knittingElementAssignment)
        {
            targetModuleArrangement.SetKnittingElementAssignment(knittingElementAssignment.Key, knittingElementAssignment.Value);
        }

        this.metaData.CopyTo(targetModuleArrangement.metaData);
        targetModuleArrangement.UpdateThumbnail();
    }

    /// <summary>
    /// Gives the arrangement newGuid or a fresh Guid through the Id setter, so an undo task and
    /// Changed event follow, stamps a new Variant and logs an IdChanged entry. The origin flags are
    /// cleared first.
    /// </summary>
    public void ChangeIdentity(bool changeColor = true, Guid? newGuid = null)
    {
        this.metaData.Name = this.metaData.Name;

        // Reset things that are no longer valid.
        this.metaData.IsFirmware = false;
        this.metaData.IsFromDb = false;
        this.metaData.IsOutOfDate = false;
        this.metaData.IsHiddenCps = false;
        this.metaData.IsHiddenCpsDesign = false;

        // If the repository already holds an item under the current Guid, the color is recomputed
        // from the new Guid even when changeColor is false.
        if (!changeColor && DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(this.id) != null)
        {
            // The old guid is already in the database -> this is not good!
            changeColor = true;
        }

        this.Id = newGuid ?? Guid.NewGuid();

        this.metaData.Variant = DateTime.Now.ToFileTime();

        this.metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.IdChanged));

        // The Id setter derives a color only when none is set, so this explicit step is what
        // replaces an existing color.
        if (changeColor)
        {
            this.metaData.Color = this.id.ToColor();
        }
    }

    /// <summary>
    /// Changes only the Guid and Variant: the origin flags, history and color are left alone,
    /// except that the Id setter still fills a color that is empty.
    /// </summary>
    public void ChangeIdentityByLocalEdit()
    {
        this.Id = Guid.NewGuid();

        this.metaData.Variant = DateTime.Now.ToFileTime();
    }

    /// <summary>
    /// Only marks the thumbnail dirty; the bitmap is produced in OnUpdateThumbnailRequest when the
    /// thumbnail raises its request.
    /// </summary>
    public void UpdateThumbnail()
    {
        this.metaData.Thumbnail.SetDirty();
    }

    /// <summary>
    /// Renders the current state with no filter into a 128 by 128 image and stores its bytes as the
    /// metadata thumbnail; the using declaration disposes the renderer at method end.
    /// </summary>
    private void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
    {
        using var renderer = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
        renderer.SetStateAndFilter(this.stateData, null);
        var thumbnailImage = renderer.CreateThumbnail(128, 128);
        this.metaData.Thumbnail.ThumbnailData = thumbnailImage.ToByteArray();
    }

    private void FireChangeEvent(ModuleArrangementDataProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<ModuleArrangementDataProperties>(property));
    }

    /// <summary>
    /// Replays an undo or redo task through the same setters that recorded it: Undo applies
    /// OldValue, any other process type applies NewValue. A task whose property is not this enum is
    /// ignored, and a value other than Id or Key throws.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        if (dataTaskRef.Property is not ModuleArrangementDataProperties property)
        {
            return;
        }

        switch (property)
        {
            case ModuleArrangementDataProperties.Id:
                this.Id = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                break;
            case ModuleArrangementDataProperties.Key:
                this.Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Records nothing when the state has undo switched off or during load or clone; otherwise the
    /// task is added only if a transaction manager instance exists and a transaction is open.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        if (!this.stateData.IsUndoAbility || IoStatus.IsLoadingOrCloningActive)
        {
            return;
        }

        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// The file paths below are built by appending plain file names to this string, so it has to
    /// end with a directory separator.
    /// </summary>
    public string WorkingDirectory => this.patternProject.WorkingDirectory;

    /// <summary>
    /// Only a stand-alone project is written; otherwise false is returned without touching disk.
    /// The project XML and meta block go into the working directory, the previous target is moved
    /// to .bak or deleted, and every top-level file in the working directory except those named
    /// lock is zipped into fileName. The history entry and the IsFromDb reset happen before
    /// anything can fail, so they remain when false is returned. The modified mark is cleared only
    /// after the zip succeeds.
    /// </summary>
    public bool SaveFile(string fileName, IStorageSchema schema, bool isModifyHistory)
    {
        if (this.patternProject.ProjectKind != PatternProjectKind.ModuleArrangement)
        {
            return false;
        }

        if (!Directory.Exists(this.WorkingDirectory))
        {
            DirectoryEx.CreateLockedDirectory(this.WorkingDirectory);
        }

        if (isModifyHistory)
        {
            this.metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
        }

        this.metaData.IsFromDb = false;

        var doc = new YDocument();
        doc.WriteHeader();
        try
        {
            // A serialization exception returns false before Project.xml, the meta block or the
            // target file is written.
            doc.Root.Add(this.patternProject.Save(schema, new YElement("MA")));
        }
        catch
        {
            return false;
        }

        var filePath = this.WorkingDirectory + "Project" + ".xml";
        doc.Save(filePath);

        this.CreateMetaBlock(schema).Save(this.WorkingDirectory + "metablock.xml");

        try
        {
            // ZipFile.Open in Create mode fails on an existing file, so the old target is moved
            // aside or deleted first; an older .bak is removed before the move because File.Move
            // does not overwrite.
            if (File.Exists(fileName))
            {
                if (Features.IsFeatureEnabled(FeatureKind.ModuleArrangementFileBackup))
                {
                    if (File.Exists(fileName + ".bak"))
                    {
                        File.Delete(fileName + ".bak");
                    }

                    File.Move(fileName, fileName + ".bak");
                }
                else
                {
                    File.Delete(fileName);
                }
            }

            // Filtering on the name without extension leaves out any file called lock, whatever
            // its extension; Directory.GetFiles reads only the top level, and entries carry bare
            // file names.
            var filesToZip = from name in Directory.GetFiles(this.WorkingDirectory)
                             where Path.GetFileNameWithoutExtension(name) != "lock"
                             select name;
            using (ZipArchive archive = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                foreach (string sourceFile in filesToZip.ToArray())
                {
                    archive.CreateEntryFromFile(sourceFile, Path.GetFileName(sourceFile), CompressionLevel.Fastest);
                }
            }
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
            return false;
        }

        this.patternProject.ResetModify();

        return true;
    }

    /// <summary>
    /// Same layout as SaveFile, but the zip is built in memory and copied to stream, and no
    /// exception is caught. With createMetaBlock false both the history entry and writing
    /// metablock.xml are skipped, yet a metablock.xml already in the working directory is still
    /// zipped. The modified mark and IsFromDb are left unchanged.
    /// </summary>
    public bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
    {
        if (this.patternProject.ProjectKind != PatternProjectKind.ModuleArrangement)
        {
            return false;
        }

        if (!Directory.Exists(this.WorkingDirectory))
        {
            DirectoryEx.CreateLockedDirectory(this.WorkingDirectory);
        }

        if (createMetaBlock && addHistory)
        {
            this.metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
        }

        var doc = new YDocument();
        doc.WriteHeader();
        doc.Root.Add(this.patternProject.Save(schema, new YElement("MA")));

        var filePath = this.WorkingDirectory + "Project" + ".xml";
        doc.Save(filePath);

        if (createMetaBlock)
        {
            this.CreateMetaBlock(schema).Save(this.WorkingDirectory + "metablock.xml");
        }

        using var memoryStream = new MemoryStream();
        {
            var filesToZip = from name in Directory.GetFiles(this.WorkingDirectory)
                             where Path.GetFileNameWithoutExtension(name) != "lock"
                             select name;
            using ZipArchive archive = new ZipArchive(memoryStream, ZipArchiveMode.Create);
            {
                foreach (string sourceFile in filesToZip.ToArray())
                {
                    archive.CreateEntryFromFile(sourceFile, Path.GetFileName(sourceFile), CompressionLevel.Fastest);
                }
            }
        }

        // Copies the complete MemoryStream's data to the stream
        var byteArray = memoryStream.ToArray();
        // The bytes go in at the stream's current position, and the stream is neither flushed nor
        // rewound here.
        stream.Write(byteArray, 0, byteArray.Length);

        return true;
    }

    /// <summary>
    /// Extracts every archive entry into the working directory, overwriting same-named files, then
    /// loads Project.xml with the loading flag set so setters record no undo tasks or modified
    /// marks. Returns false when the file or Project.xml is missing or the project rejects the XML.
    /// Extraction uses entry.Name, the last path segment, so nested entries land flat in the
    /// working directory.
    /// </summary>
    public bool LoadFile(string filename)
    {
        if (!File.Exists(filename))
        {
            return false;
        }

        DirectoryEx.CreateLockedDirectory(this.WorkingDirectory);

        using (var archive = ZipFile.OpenRead(filename))
        {
            foreach (var entry in archive.Entries)
            {
                entry.ExtractToFile(this.WorkingDirectory + entry.Name, true);
            }
        }

        var xmlFileName = this.WorkingDirectory + "Project" + ".xml";
        if (!File.Exists(xmlFileName))
        {
            return false;
        }

        IoStatus.IsLoadingOrCloningActive = true;

        try
        {
        if (!this.patternProject.Load(YDocument.Load(xmlFileName).Root))
        {
            IoStatus.IsLoadingOrCloningActive = false;
            return false;
        }

        this.stateData.UpdateUsedInformation();

        if (!false /* StartupArguments.IsOption(StartOptions.OpenWithoutUpdateMaMetaData): other version, no such start option here */)
        {
            // check latest schema version
            {
                var schemaFirmware = new StorageSchema();
                if (schemaFirmware.LoadSchema(this.PatternProject.MetaData.LoadedSchemaVersion))
                {
                    // Both strings are parsed with invariant culture. When the loaded version is
                    // above the newest one the schema knows, for instance loaded 2.5 against 2.4,
                    // a warning message is added to the project and loading continues. The check
                    // runs only when LoadSchema accepts the loaded version.
                    double latestSchemaVersion = double.Parse(this.PatternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    double currentSchemaVersion = double.Parse(schemaFirmware.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

                    if (latestSchemaVersion > currentSchemaVersion)
                    {
                        var message = new EvidenceMessageOutput(string.Format(TranslationManager.Translation["PatternProject_MsgBox_LoadNewerSchema"].ToString(), this.PatternProject.MetaData.LoadedSchemaVersion), false);
                        this.PatternProject.AddOutputMessage(message);
                    }
                }
            }

            // The name follows the file only when the path differs from the stored one and the
            // extension, in any letter case, is not .shma: opening Border.smaf from a new location
            // renames the arrangement to Border.
            if (this.metaData.FilePath != filename && Path.GetExtension(filename).ToLower() != ".shma")
            {
                this.metaData.Name = Path.GetFileNameWithoutExtension(filename);
            }

            // ResetModify comes after these assignments so the changes made while loading do not
            // leave the project marked modified.
            this.metaData.FilePath = filename;
            this.metaData.IsFromDb = false;
            this.patternProject.ResetModify();
        }
        else
        {
            var modFileName = ApplicationSettings.Directories.TempDirectory + "ModuleArrangement" + ".rec";
            if (File.Exists(modFileName))
            {
                this.metaData.FilePath = File.ReadAllText(modFileName);
            }
        }
        }
        finally
        {
            IoStatus.IsLoadingOrCloningActive = false;
        }

        return true;
    }

    /// <summary>
    /// Rewinds the stream and reads only the entry named exactly Project.xml, straight from the
    /// archive; other entries are not extracted, and an archive without that entry returns true
    /// with nothing loaded. The stream has to be seekable, and ZipArchive disposes it when the
    /// using block ends.
    /// </summary>
    public bool LoadFromFileStream(Stream stream)
    {
        DirectoryEx.CreateLockedDirectory(this.WorkingDirectory);

        IoStatus.IsLoadingOrCloningActive = true;

        try
        {
        stream.Seek(0, SeekOrigin.Begin);
        using (var archive = new ZipArchive(stream))
        {
            var projectZipEntry = archive.Entries.FirstOrDefault(e => e.Name == "Project.xml");
            if (projectZipEntry != null)
            {
                var entryDataReader = projectZipEntry.Open();
                if (!this.patternProject.Load(YDocument.Load(entryDataReader).Root))
                {
                    IoStatus.IsLoadingOrCloningActive = false;
                    return false;
                }

                this.stateData.UpdateUsedInformation();
            }
        }
        }
        finally
        {
            IoStatus.IsLoadingOrCloningActive = false;
        }

        return true;
    }

    /// <summary>
    /// Saves to the temp folder with the latest schema and no history entry, then writes a .rec
    /// file holding the current FilePath; the .smaf path is returned whether or not SaveFile
    /// succeeded, and SaveFile writes nothing unless the project is stand-alone.
    /// </summary>
    public string SaveTopLevelDataOnFailure()
    {
        IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        storageSchema.LoadLatestSchema();
        var fileName = ApplicationSettings.Directories.TempDirectory + "ModuleArrangement" + ".smaf";
        this.SaveFile(fileName, storageSchema, false);
        File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "ModuleArrangement" + ".rec", this.metaData.FilePath);

        return fileName;
    }

    /// <summary>
    /// Returns null when the schema has no version for this data set. Version 2 writes id as t0 and
    /// key as t1 only when non-empty, one n2 element per assignment with the Guid in s1 and the key
    /// number in s2, then metadata as n0 and state as n1. v is added whenever anything was written,
    /// so the node is returned unless it stayed empty. Any other version throws
    /// VersionNotFoundException.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        var version = schema[StorageDataIdentifier.dataset324 /* ModuleArrangementData: chosen, the first free number after the module arrangement sets 319-323 */];
        if (version == -1)
        {
            return null;
        }

        // Only a stand-alone root carries the schema and minimal software version attributes,
        // which Load skips.
        if (this.patternProject.ProjectKind == PatternProjectKind.ModuleArrangement)
        {
            targetNode.SetAttributeValue("schema", schema.SchemaVersion);
            targetNode.SetAttributeValue("mssv", schema.MinimalSupportedSoftwareVersion);
        }

        // With the demo right granted, a firmware arrangement's control data is reset to
        // transparent in the live state before writing, so the change stays in memory after the
        // save.
        if (AccessSecurity.IsRightGranted(SecurityRights.DemoVisible) && this.metaData.IsFirmware)
        {
            this.stateData.DefaultControlData.ResetAllToTransparent();
        }

        switch (version)
        {
            case 2:
                if (this.id != Guid.Empty)
                {
                    targetNode.SetAttributeValue("t0", this.id);
                }

                if (key.Key != 0)
                {
                    targetNode.SetAttributeValue("t1", (int)key.Key);
                }

                foreach (var data in this.knittingElementAssignment)
                {
                    YElement element = new YElement("n2");
                    element.SetAttributeValue("s1", data.Key);
                    element.SetAttributeValue("s2", (int)data.Value.Key);

                    targetNode.Add(element);
                }

                targetNode.Add(this.metaData.Save(schema, new YElement("n0")));
                targetNode.Add(this.stateData.Save(schema, new YElement("n1")));

                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }
                break;

            default:
                throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
        }

        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Sets the loading/cloning flag around Load so setters reached while reading skip undo and
    /// modified handling.
    /// </summary>
    bool IDataContract.Load(YElement node)
    {
        IoStatus.IsLoadingOrCloningActive = true;
        var retValue = this.Load(node);
        IoStatus.IsLoadingOrCloningActive = false;
        return retValue;
    }

    /// <summary>
    /// Version 1 sets isSupportedVersion and then parses exactly like version 2. Values are merged
    /// into the current instance: assignments add to what the map already holds, and fields absent
    /// from the node keep their values. An unsupported version is reported, yet true is returned
    /// without reading anything.
    /// </summary>
    internal bool Load(YElement node)
    {
        // load the attributes of the ModuleArrangement
        bool isSupportedVersion = false;
        var version = node.VersionAttribute();
        switch (version)
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            case 1:
                isSupportedVersion = true;
                goto case 2;

            case 2:
                // Known attributes continue past the switch; any other attribute falls out of it
                // and gets a ValueIgnored warning.
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Unknown; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.v: continue;
                        case XmlKind.schema: continue;
                        case XmlKind.mssv: continue;
                        case XmlKind.t0:
                            if (node.AttribIteratorValue(out string guidData))
                            {
                                // Guid.TryParse writes into id directly, so a malformed t0 leaves
                                // id as Guid.Empty and stops the load with an error, while a
                                // malformed t1 is reported and loading goes on.
                                if (Guid.TryParse(guidData, out this.id))
                                {
                                    continue;
                                }
                            }
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            return false;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out this.key))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                            }
                            continue;
                    }
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                }

                for (var node1 = node.ElementIteratorXmlKindFirst(out YElement child); node1 != XmlKind.Unknown; node1 = node.ElementIteratorXmlKindNext(child))
                {
                    switch (node1)
                    {
                        case XmlKind.n0:
                            if (!this.metaData.Load(child))
                            {
                                return false;
                            }
                            continue;
                        case XmlKind.n1:
                            if (!this.stateData.Load(child))
                            {
                                return false;
                            }
                            this.stateData.Presenter = this;
                            continue;
                        // Attributes other than s1 and s2 are skipped without a warning; a bad s1
                        // only warns, an entry left with Guid.Empty is dropped, and a later entry
                        // with the same Guid replaces an earlier one.
                        case XmlKind.n2:
                            var keId = Guid.Empty;
                            var keKey = Key16.Empty;

                            for (var xmlKind = child.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Unknown; xmlKind = child.AttribIteratorXmlKindNext())
                            {
                                switch (xmlKind)
                                {
                                    case XmlKind.s1:
                                        if (child.AttribIteratorValue(out string guidData))
                                        {
                                            if (Guid.TryParse(guidData, out keId))
                                            {
                                                continue;
                                            }
                                        }
                                        FileReportWriter.AddWarning(node.Name.LocalName, node1, FileReport.WarningType.ValueIgnored);
                                        continue;
                                    case XmlKind.s2:
                                        if (!child.AttribIteratorValue(out keKey))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                        continue;
                                }
                            }

                            if (keId == Guid.Empty)
                            {
                                continue;
                            }

                            this.knittingElementAssignment[keId] = keKey;
                            continue;
                    }
                    FileReportWriter.AddWarning(node.Name.LocalName, node1, FileReport.WarningType.ValueIgnored);
                }

                if (isSupportedVersion)
                {
                    // all rows are used (grandfathering)
                    foreach (var rowData in this.stateData.Rows)
                    {
                        // other version: rowData.Set(NeedleDataKind.RowState, null); (no such kind here, so nothing to clear)
                    }
                }

                break;

            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }

        return true;
    }

    /// <summary>
    /// The file name is built from the current key, so a file named after an earlier key is not
    /// found here.
    /// </summary>
    internal void RemoveModuleArrangementBackupFile()
    {
        if (File.Exists(this.WorkingDirectory + TemporaryFileName))
        {
            File.Delete(this.WorkingDirectory + TemporaryFileName);
        }
    }

    private string TemporaryFileName => $"ModuleArrangeElementData_{this.key}.xml";

    /// <summary>
    /// Fills the meta block with the schema, the stream lock name and the needle by row size, plus
    /// the first and last modification history entries when history is not empty. Without a
    /// user-defined thumbnail, a byte array stored under custom metadata is used as is; otherwise
    /// the state is rendered at 1000 by 1000, encoded as interlaced PNG and converted to JPEG. A
    /// user-defined thumbnail is converted to JPEG from its stored bytes, and none is set when
    /// those bytes are null.
    /// </summary>
    private KnittingArrangementMetaBlock CreateMetaBlock(IStorageSchema schema)
    {
        var block = new KnittingArrangementMetaBlock
        {
            FileSchema = schema.SchemaVersion,
            StreamLock = Phx.Components.Data.PatternData.PatternProject.SchemaLock.StoryStreamLockName,
            Width = this.stateData.NrOfNeedles,
            Height = this.stateData.NrOfRows,
        };

        block.Application = "CREATE PLUS";

        var firstHistoryItem = metaData.ModificationHistory.FirstOrDefault();
        if (firstHistoryItem != null)
        {
            block.FirstProcessor = firstHistoryItem.Processor;
            block.FirstTimestamp = firstHistoryItem.Timestamp;
            block.FirstVersion = firstHistoryItem.Version;
            block.FirstModification = firstHistoryItem.Modification;
        }

        var lastHistoryItem = metaData.ModificationHistory.LastOrDefault();
        if (lastHistoryItem != null)
        {
            block.LastProcessor = lastHistoryItem.Processor;
            block.LastTimestamp = lastHistoryItem.Timestamp;
            block.LastVersion = lastHistoryItem.Version;
            block.LastModification = lastHistoryItem.Modification;
        }

        if (!this.metaData.Thumbnail.IsUserDefined)
        {
            if (MetaData.GetCustomMetaData("MetaBlockThumbnailForSaveToStream")?.Value is byte[] thumbnailData)
            {
                // Used by MA manager
                block.Thumbnail = (byte[])thumbnailData;
            }
            else
            {
                // The image conversion must be done in the UI thread (otherwise this cause parallel memory access problems)
                if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
                {
                    CreateMetaDataThumbnail();
                }
                else
                {
                    ApplicationSettings.UIDispatcher.Invoke(new Action(CreateMetaDataThumbnail));
                }
            }

            void CreateMetaDataThumbnail()
            {
                var renderer = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
                // A missing renderer leaves the block without a thumbnail.
                if (renderer != null)
                {
                    renderer.SetStateAndFilter(this.stateData, null);
                    var nvrImage = renderer.CreateThumbnail(1000, 1000);
                    var encoder = new PngBitmapEncoder
                    {
                        Interlace = PngInterlaceOption.On
                    };

                    encoder.Frames.Add(BitmapFrame.Create(nvrImage));
                    using (var stream2 = new MemoryStream())
                    {
                        encoder.Save(stream2);
                        stream2.Seek(0, SeekOrigin.Begin);
                        block.Thumbnail = System.Drawing.Image.FromStream(stream2).ImageAsJpeg();
                    }

                    renderer.Dispose();
                }
            }
        }
        else if (metaData.Thumbnail.ThumbnailData != null)
        {
            using (var stream = new MemoryStream(metaData.Thumbnail.ThumbnailData))
            {
                block.Thumbnail = System.Drawing.Image.FromStream(stream).ImageAsJpeg();
            }
        }

        return block;
    }
}
