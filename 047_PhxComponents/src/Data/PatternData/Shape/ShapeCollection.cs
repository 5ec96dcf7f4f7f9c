/*
 * Holds the shape data of one pattern project: a list of shape sizes, each with single shapes,
 * plus metadata, grading, an image pool and print layouts, and reads and writes them as versioned
 * XML elements. Size edits go through AddShapeSize and RemoveShapeSizeWithUnsedShapes. These keep
 * UniqueKeys in step, record transaction tasks, publish a ShapeDataChangedMessage and fire
 * ShapeSizesCollectionChanged, and Process replays those tasks for undo and redo. SetModified
 * raises a watermark and forwards to the owning project unless a load or clone is active. The file
 * paths serialize the project to Project.xml and a meta block with a generated thumbnail, zip the
 * working directory, and extract such an archive again before loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using Phx.Framework;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Implements IShapeCollection plus the data-contract, cleanup, used-information and
    /// modify-enqueue roles. The constructor decides the owning project: the parameterless one
    /// builds its own PatternProjectData and draws a fresh Id, the other joins an existing project
    /// and leaves Id empty until Load or the Id setter fills it.
    /// </summary>
    internal class ShapeCollection : IShapeCollection, IDataContractRef, IDataContract, ICleanup, IUsedInformationPresenter, IModifyEnqueue
    {
        /// <summary>
        /// Keys of registered single shapes. AddShapeSize adds each key and throws on a repeat,
        /// RemoveShapeSizeWithUnsedShapes drops the keys of the removed size, and Load clears the
        /// set and rebuilds it from a merged size.
        /// </summary>
        internal HashSet<Key16> UniqueKeys { get; } = new HashSet<Key16>();

        private readonly UsedInformation usedInformation;

        private readonly PatternProjectData patternProject;

        private readonly ShapeCollectionMetaData metaData;

        private readonly ImagePool imagePool;

        /// <summary>
        /// Shape sizes in insertion order; index 0 is the size whose single shapes feed the
        /// generated thumbnail in CreateMatrixImage.
        /// </summary>
        private readonly List<ShapeSizeData> shapeSizes = new List<ShapeSizeData>();

        /// <summary>
        /// Not readonly because Load sets it to null when the grading element fails to load.
        /// </summary>
        private GradingData grading;

        /// <summary>
        /// Change counter raised by SetModified, written as attribute p0 by Save and read back by
        /// Load, so its value survives a save and load.
        /// </summary>
        private ulong modificationWatermark;

        /// <summary>
        /// The id field initializer runs before this body, so Guid.Empty is replaced by a new Guid
        /// here. Each sub-object receives this collection as owner; PhxClone uses this constructor
        /// to get a copy with its own project object.
        /// </summary>
        public ShapeCollection()
        {
            id = Guid.NewGuid();
            usedInformation = new UsedInformation(this);
            patternProject = new PatternProjectData(this);
            metaData = new ShapeCollectionMetaData(this);
            imagePool = new ImagePool(this);
            grading = new GradingData(this);
        }

        /// <summary>
        /// Unlike the parameterless constructor, no new Guid is drawn: id stays Guid.Empty until it
        /// is set or loaded.
        /// </summary>
        public ShapeCollection(PatternProjectData patternProject)
        {
            this.usedInformation = new UsedInformation(this);
            this.patternProject = patternProject;
            metaData = new ShapeCollectionMetaData(this);
            imagePool = new ImagePool(this);
            grading = new GradingData(this);
        }

        public void Cleanup()
        {
            if (false /* patternProject.ProjectKind == PatternProjectKind.ShapeFromKnittingWear: other version, no such kind here */ || false /* patternProject.ProjectKind == PatternProjectKind.MatrixShape: other version, no such kind here */)
            {
                if (Directory.Exists(WorkingDirectory))
                {
                    DirectoryEx.DeleteLockedDirectory(WorkingDirectory);
                }
            }

            // Cleanup ends by removing the owning project's subscription from the EventAggregator.
            EventAggregator.Unsubscribe(patternProject);
        }

        /// <summary>
        /// Handler store for ShapeSizesCollectionChanged; the event's add and remove accessors
        /// forward to it and FireShapeSizesCollectionChangedEvent raises it.
        /// </summary>
        private readonly WeakEvent shapeSizesCollectionChangedEvent = new WeakEvent();

        public event EventHandler<EventArgs<ShapeSizesChangeType, IShapeSizeData>> ShapeSizesCollectionChanged
        {
            add => this.shapeSizesCollectionChangedEvent.Add(value);
            remove => this.shapeSizesCollectionChangedEvent.Remove(value);
        }

        #region Implementation of IShapeCollection

        public ulong ModificationWatermark => this.modificationWatermark;

        /// <summary>
        /// Explicit interface members hand out the interface types, while the internal properties
        /// next to them give code in this assembly the concrete types.
        /// </summary>
        IPatternProjectData IShapeCollection.PatternProject => patternProject;
        internal PatternProjectData PatternProject => this.patternProject;

        IShapeCollectionMetaData IShapeCollection.MetaData => this.metaData;

        internal ShapeCollectionMetaData MetaData => this.metaData;

        IUsedInformation IUsedInformationPresenter.UsedInformation => this.usedInformation;

        [NotNull]
        internal UsedInformation UsedInformation => this.usedInformation;

        private readonly List<DefaultLayout> printLayouts = new List<DefaultLayout>();

        public IReadOnlyList<IDefaultLayout> PrintLayouts => this.printLayouts;

        /// <summary>
        /// Removes only the first layout whose PaperId equals paperId; if none matches, the list is
        /// unchanged, and further layouts with the same paper id stay.
        /// </summary>
        public void ResetPrintLayout(string paperId)
        {
            var layout = this.printLayouts.FirstOrDefault(a => a.PaperId == paperId);
            if (layout != null)
            {
                this.printLayouts.Remove(layout);
            }
        }

        /// <summary>
        /// The new layout is already in PrintLayouts when returned, so Save writes it as an s6
        /// element even if the caller never fills it in.
        /// </summary>
        public IDefaultLayout CreatePrintLayout()
        {
            var layout = new DefaultLayout(this);

            this.printLayouts.Add(layout);

            return layout;
        }

        public IImagePool ImagePool => this.imagePool;

        private Guid id = Guid.Empty;

        public Guid Id
        {
            get => this.id;
            // Assigning the current Guid again does nothing; only a real change calls SetModified.
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    SetModified();
                }
            }
        }

        /// <summary>
        /// A null argument draws a new Guid. The value goes through the Id setter, so the
        /// collection is marked modified unless a load or clone is active, and an IdChanged entry
        /// is appended to the modification history.
        /// </summary>
        public void ChangeIdentity(Guid? newGuid = null)
        {
            this.Id = newGuid ?? Guid.NewGuid();
            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.IdChanged));
        }

        /// <summary>
        /// While IoStatus reports a load or clone, neither the watermark nor the project's modified
        /// state changes, so reading data back is not counted as an edit. Otherwise each call
        /// raises the watermark by one, e.g. from 4 to 5, and marks the project modified.
        /// </summary>
        public void SetModified()
        {
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                this.modificationWatermark++;
                patternProject.SetModified();
            }
        }

        #endregion

        #region Used Management

        /// <summary>
        /// A key value of 0 means no reference: a non-zero old key is released and a non-zero new
        /// key registered with UsedInformation for source. Passing the same key as old and new
        /// removes and re-adds it, so the reference remains.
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

        /// <summary>
        /// Same remove-then-add pattern as UpdateModuleUsed, applied to color arrangement
        /// references.
        /// </summary>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            if (oldValue.Key.Key != 0)
            {
                this.usedInformation.RemoveColorArrangementReference(oldValue.Key, source);
            }
            if (newValue.Key.Key != 0)
            {
                this.usedInformation.AddColorArrangementReference(newValue.Key, source);
            }
        }

        /// <summary>
        /// Same remove-then-add pattern, applied to module arrangement references.
        /// </summary>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            if (oldValue.Key.Key != 0)
            {
                this.usedInformation.RemoveModuleArrangementReference(oldValue.Key, source);
            }
            if (newValue.Key.Key != 0)
            {
                this.usedInformation.AddModuleArrangementReference(newValue.Key, source);
            }
        }

        /// <summary>
        /// The union can hold an id instead of a key, so IsKey is checked as well; only non-zero
        /// key values count as pattern element references.
        /// </summary>
        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            if (oldValue.IsKey && oldValue.Key.Key != 0)
            {
                this.usedInformation.RemovePatternElementReference(oldValue.Key, source);
            }
            if (newValue.IsKey && newValue.Key.Key != 0)
            {
                this.usedInformation.AddPatternElementReference(newValue.Key, source);
            }
        }

        /// <summary>
        /// Zero is tested on the inner key value, but the whole YarnKey is passed on to
        /// UsedInformation.
        /// </summary>
        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        {
            if (oldValue.Key.Key != 0)
            {
                this.usedInformation.RemoveYarnElementReference(oldValue, source);
            }
            if (newValue.Key.Key != 0)
            {
                this.usedInformation.AddYarnElementReference(newValue, source);
            }
        }

        /// <summary>
        /// targetTableKind selects the table whose references change; both the old and the new key
        /// are treated under that same kind.
        /// </summary>
        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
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

        #endregion

        #region Grading

        IGradingData IShapeCollection.Grading => this.grading;


        [NotNull]
        internal GradingData Grading => this.grading;

        #endregion

        #region Localized

        public bool IsLocalized => true /* patternProject.ProjectKind != PatternProjectKind.MatrixShape: other version, no such kind here */ &&
                                   true /* patternProject.ProjectKind != PatternProjectKind.ShapeFromKnittingWear: other version, no such kind here */;

        #endregion

        #region Shape creation

        /// <summary>
        /// Makes sure the locked working directory exists before anything is written there, then
        /// records a Created history entry. The project's SetModified is called directly, so the
        /// collection's own watermark is not raised by this step.
        /// </summary>
        public void CreateShape()
        {
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
            patternProject.SetModified();
        }

        /// <summary>
        /// Same steps as CreateShape, except FabricType is set to Kw before the history entry is
        /// recorded.
        /// </summary>
        public void CreateShapeKw()
        {
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.FabricType = FabricType.Kw;

            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
            patternProject.SetModified();
        }

        public void CreateGradientShape()
        {
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
            patternProject.SetModified();
        }

        /// <summary>
        /// Same steps as CreateShape, except the history entry is classified as Imported.
        /// </summary>
        public void CreateImportShape()
        {
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Imported));
            patternProject.SetModified();
        }

        public void CreateRasterFormShape()
        {
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
            patternProject.SetModified();
        }

        #endregion

        /// <summary>
        /// Deep copy by serialization: the project is saved into an in-memory Clone element with
        /// the latest schema and loaded into the project of a new ShapeCollection. The transaction
        /// is paused first so this work is not recorded, and it is resumed only when
        /// PauseTransaction returned true.
        /// </summary>
        public virtual IShapeCollection PhxClone()
        {
            var pause = TransactionManagerInstance.PauseTransaction();

            var schema = new StorageSchema();
            schema.LoadLatestSchema();

            var xml = new YElement("Clone");
            this.PatternProject.Save(schema, xml);

            // The parameterless constructor gives the copy its own PatternProjectData, so the copy
            // and the source share no project object.
            var shapeCollection = new ShapeCollection();
            shapeCollection.PatternProject.Load(xml);

            if (pause)
            {
                TransactionManagerInstance.ResumeTransaction();
            }
            return shapeCollection;
        }

        private void FireShapeSizesCollectionChangedEvent(ShapeSizesChangeType changeType, IShapeSizeData item)
        {
            this.shapeSizesCollectionChangedEvent.FireEvent(this, new EventArgs<ShapeSizesChangeType, IShapeSizeData>(changeType, item));
        }

        /// <summary>
        /// Replays recorded tasks. For shape sizes, Undo of Added removes the size and Undo of
        /// Removed adds it back, while any other processType repeats the recorded step. Pattern
        /// elements work the same way, with tuple Item1 as the key to remove and Item2 as the
        /// element to add. A Property of neither enum type, or a null value, is ignored, and an
        /// unknown member of either enum throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is ShapeSizesChangeType changeKind)
            {
                switch (changeKind)
                {
                    case ShapeSizesChangeType.Added:
                        if (dataTaskRef is IDataTaskRef<IShapeSizeData> dataTaskRefShapeSize && dataTaskRefShapeSize.NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // Removal is refused, and nothing changes, if any single shape of
                                // that size is marked as used in the project.
                                this.RemoveShapeSizeWithUnsedShapes(dataTaskRefShapeSize.NewValue);
                            }
                            else
                            {
                                this.AddShapeSize(dataTaskRefShapeSize.NewValue);
                            }
                        }
                        break;
                    case ShapeSizesChangeType.Removed:
                        if (dataTaskRef is IDataTaskRef<IShapeSizeData> dataTaskRefShapeSize2 && dataTaskRefShapeSize2.OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.AddShapeSize(dataTaskRefShapeSize2.OldValue);
                            }
                            else
                            {
                                this.RemoveShapeSizeWithUnsedShapes(dataTaskRefShapeSize2.OldValue);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is ShapePatternElementChangeType changeType)
            {
                switch (changeType)
                {
                    case ShapePatternElementChangeType.Added:
                        if (dataTaskRef is IDataTaskRef<Tuple<Key16, PatternElementData>> dataTaskRefValue && dataTaskRefValue.NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                patternProject.PatternElementCollection.RemovePatternElement(dataTaskRefValue.NewValue.Item1);
                            }
                            else
                            {
                                patternProject.PatternElementCollection.AddPatternElement(dataTaskRefValue.NewValue.Item2);
                            }
                        }
                        break;
                    case ShapePatternElementChangeType.Removed:
                        if (dataTaskRef is IDataTaskRef<Tuple<Key16, PatternElementData>> dataTaskRefValue1 && dataTaskRefValue1.OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                patternProject.PatternElementCollection.AddPatternElement(dataTaskRefValue1.OldValue.Item2);
                            }
                            else
                            {
                                patternProject.PatternElementCollection.RemovePatternElement(dataTaskRefValue1.OldValue.Item1);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Records old and new value under property only when a transaction manager instance exists
        /// and, by its method, only while a transaction is open.
        /// </summary>
        void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Paths below are built by appending file names to this string, so it is expected to end
        /// with a directory separator.
        /// </summary>
        public string WorkingDirectory => this.patternProject.WorkingDirectory;

        /// <summary>
        /// Its save path writes Project.xml and metablock.xml into the working directory, deletes
        /// leftover per-element XML files, zips every file except those named lock and copies the
        /// archive over fileName. A failure while building the XML or during the zip and copy steps
        /// gives false; success resets the project's modified state.
        /// </summary>
        public bool SaveFile(string fileName, IStorageSchema schema)
        {
            if (true /* patternProject.ProjectKind != PatternProjectKind.MatrixShape: other version, no such kind here */ &&
                true /* patternProject.ProjectKind != PatternProjectKind.PhxStandardShape: other version, no such kind here */ &&
                true /* patternProject.ProjectKind != PatternProjectKind.ShapeFromKnittingWear: other version, no such kind here */)
            {
                return false;
            }

            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            // Recorded before serializing, so this Changed entry is part of the saved history and
            // of the meta block's last-entry fields.
            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));

            YDocument xDoc = new YDocument();
            xDoc.WriteHeader();

            try
            {
                // Serialization errors are caught and turned into false; at this point no file in
                // the working directory has been written yet.
                xDoc.Root.Add(patternProject.Save(schema, new YElement("Shape")));
            }
            catch
            {
                return false;
            }

            var xmlFilePath = this.WorkingDirectory + "Project" + ".xml";
            xDoc.Save(xmlFilePath, YElementSaveFormat.Normal);

            // The meta block is built against the same schema and carries the first and last
            // history entries, one node per single shape and a thumbnail.
            this.CreateMetaBlock(schema).Save(WorkingDirectory + "metablock.xml");

            // Per-element XML files left in the working directory are removed so they are not
            // packed into the archive with Project.xml and the meta block.
            Directory.GetFiles(this.WorkingDirectory, "KnittingElement*.xml").ForEach(File.Delete);
            Directory.GetFiles(this.WorkingDirectory, "PatternElementData*.xml").ForEach(File.Delete);
            Directory.GetFiles(this.WorkingDirectory, "TableData*.xml").ForEach(File.Delete);
            Directory.GetFiles(this.WorkingDirectory, "ShapeData.xml").ForEach(File.Delete);

            try
            {
                // Create archive
                string zipFilePath = Path.GetTempFileName();
                // GetTempFileName creates an empty file, and ZipFile.Open in Create mode refuses
                // an existing file, so that file is deleted first.
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }
                using (ZipArchive zipArchive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    // Files whose name without extension is lock are left out, e.g. lock or
                    // lock.tmp; all other files become flat entries named by file name only.
                    string[] files = Directory.GetFiles(this.WorkingDirectory)
                                              .Where(name => Path.GetFileNameWithoutExtension(name) != "lock")
                                              .ToArray();
                    foreach (string fileNameInArchive in files)
                    {
                        zipArchive.CreateEntryFromFile(fileNameInArchive, Path.GetFileName(fileNameInArchive), CompressionLevel.Fastest);
                    }
                }

                // Move file to final destination
                if (File.Exists(fileName))
                {
                    // With the Backup feature on, the existing file is renamed to fileName.bak
                    // after any older .bak is deleted; otherwise the existing file is deleted
                    // before the copy.
                    if (Features.IsFeatureEnabled(FeatureKind.Backup))
                    {
                        if (File.Exists(fileName + ".bak"))
                            File.Delete(fileName + ".bak");
                        File.Move(fileName, fileName + ".bak");
                    }
                    else
                    {
                        File.Delete(fileName);
                    }
                }

                // The copy is retried on IOException: failures 1 to 9 each sleep 100 ms and the
                // tenth rethrows into the outer catch, so the total wait before giving up is at
                // most 900 ms.
                int count = 0;
                while (true)
                {
                    try
                    {
                        File.Copy(zipFilePath, fileName, true);
                        break;
                    }
                    catch (IOException)
                    {
                        count++;
                        if (count >= 10)
                            throw;

                        Thread.Sleep(100);
                    }
                }
                // The temporary archive is deleted with the same ten-attempt retry; a failure here
                // also ends in the outer catch and false, although fileName has already been
                // written.
                count = 0;
                while (true)
                {
                    try
                    {
                        File.Delete(zipFilePath);
                        break;
                    }
                    catch (IOException)
                    {
                        count++;
                        if (count >= 10)
                            throw;

                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return false;
            }

            // Reached only after the archive is in place, so the project counts as unmodified only
            // after every step of the save succeeded.
            this.patternProject.ResetModify();

            return true;
        }


        /// <summary>
        /// Saves the current shape collection as a file stream in the specified stream
        /// </summary>
        /// <param name="schema">IStorageSchema object</param>
        /// <param name="stream">Stream object</param>
        /// <param name="createMetaBlock">bool value specifying whether to create Meta Block</param>
        /// <param name="addHistory">bool value specifying whether to add history</param>
        /// <returns>
        /// Boolean value
        /// </returns>
        public bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
        {
            if (true /* patternProject.ProjectKind != PatternProjectKind.MatrixShape: other version, no such kind here */ && true /* patternProject.ProjectKind != PatternProjectKind.ShapeFromKnittingWear: other version, no such kind here */ && true /* patternProject.ProjectKind != PatternProjectKind.PhxStandardShape: other version, no such kind here */)
            {
                return false;
            }

            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            // History is added only when both flags are true; without a meta block no Changed
            // entry is recorded at all.
            if (createMetaBlock && addHistory)
            {
                metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
            }

            YDocument xDoc = new YDocument();
            xDoc.WriteHeader();
            // Unlike SaveFile, serialization errors here are not caught and reach the caller as
            // exceptions.
            xDoc.Root.Add(patternProject.Save(schema, new YElement("Shape")));
            string filePath = this.WorkingDirectory + "Project" + ".xml";
            xDoc.Save(filePath, YElementSaveFormat.Normal);

            // With createMetaBlock false, a metablock.xml already present in the working directory
            // is not rewritten and still goes into the archive.
            if (createMetaBlock)
            {
                this.CreateMetaBlock(schema).Save(WorkingDirectory + "metablock.xml");
            }

            Directory.GetFiles(this.WorkingDirectory, "KnittingElementData*.xml")
                     .ForEach(File.Delete);
            Directory.GetFiles(this.WorkingDirectory, "PatternElementData*.xml")
                     .ForEach(File.Delete);
            Directory.GetFiles(this.WorkingDirectory, "TableData*.xml")
                     .ForEach(File.Delete);
            Directory.GetFiles(this.WorkingDirectory, "ShapeData.xml")
                     .ForEach(File.Delete);

            // The archive is finished when the ZipArchive is disposed, which writes its central
            // directory, and only then are the bytes taken; ToArray still works on the closed
            // MemoryStream. The caller's stream is written at its current position and is neither
            // rewound nor closed.
            using (var memoryStream = new MemoryStream())
            {
                using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create))
                {
                    string[] files = Directory.GetFiles(this.WorkingDirectory)
                                              .Where(name => Path.GetFileNameWithoutExtension(name) != "lock")
                                              .ToArray();
                    foreach (string fileNameInArchive in files)
                    {
                        archive.CreateEntryFromFile(fileNameInArchive,
                                                    Path.GetFileName(fileNameInArchive),
                                                    CompressionLevel.Fastest);
                    }
                }

                byte[] buffer = memoryStream.ToArray();
                stream.Write(buffer, 0, buffer.Length);

                return true;
            }
        }

        /// <summary>
        /// Loads a shape file (the zip archive that SaveFile writes) into this empty collection;
        /// a missing file gives false.
        /// </summary>
        public bool LoadFile(string filename)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            using (var stream = File.OpenRead(filename))
            {
                return this.LoadFromFileStream(stream);
            }
        }

        /// <summary>
        /// Load shape details from the Stream
        /// </summary>
        /// <param name="stream">Stream object</param>
        ///
        ///  <returns>
        /// Boolean value
        ///  </returns>
        public bool LoadFromFileStream(Stream stream)
        {
            // The working directory is created here without checking whether it already exists.
            DirectoryEx.CreateLockedDirectory(this.WorkingDirectory);

            // The stream is rewound before the archive is read, so it must be seekable and the
            // caller's position is ignored.
            stream.Seek(0, SeekOrigin.Begin);

            using (var zipArchive = new ZipArchive(stream))
            {
                foreach (var entry in zipArchive.Entries)
                {
                    // entry.Name is only the last segment of the entry path, so folders inside the
                    // archive are flattened into the working directory; IsInsideDirectory then
                    // skips names that still resolve elsewhere, such as a bare "..".
                    var destinationPath = this.WorkingDirectory + entry.Name;
                    if (!IsInsideDirectory(this.WorkingDirectory, destinationPath))
                    {
                        continue;
                    }

                    // A file of the same name already in the working directory is overwritten.
                    entry.ExtractToFile(destinationPath, true);
                }

                var xDoc = YDocument.Load(this.WorkingDirectory + "Project" + ".xml");
                // On failure this method clears IoStatus.IsLoadingOrCloningActive itself, which
                // lets SetModified take effect again; the success path leaves the flag untouched.
                if (!patternProject.Load(xDoc.Root))
                {
                    IoStatus.IsLoadingOrCloningActive = false;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Resolves both paths to full paths and compares them case-insensitively by prefix. A
        /// separator is appended to the base first, so with base work, work/a.xml passes but
        /// workshop/a.xml does not. Empty inputs stand for the current directory.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Saves to a fixed name in the temp directory with an extension chosen by project kind,
        /// e.g. LineShapes gives shape.slsf and any kind not listed gives shape.dalranix. A
        /// shape.rec file beside it receives metaData.FilePath, and the temp file name is returned.
        /// </summary>
        public string SaveTopLevelDataOnFailure()
        {
            // Create temporary file path
            string fileName = ApplicationSettings.Directories.TempDirectory + "shape";
            switch (patternProject.ProjectKind)
            {
                case PatternProjectKind.LineShapes:
                    fileName += ".slsf";
                    break;

                case PatternProjectKind.LineShapesKw:
                    fileName += ".slsfkw";
                    break;

                case PatternProjectKind.RasterForms:
                    fileName += ".srf";
                    break;

                case PatternProjectKind.GradingShapes:
                    fileName += ".sgsf";
                    break;

                default:
                    fileName += ".dalranix";
                    break;
            }

            // A fresh schema instance is taken from the dependency container and brought to the
            // latest version before saving.
            IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            schema.LoadLatestSchema();

            this.SaveFile(fileName, schema);

            // Save temporary file path to recovery file
            File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "shape" + ".rec", metaData.FilePath);

            return fileName;
        }

        /// <summary>
        /// Writes this collection into targetNode according to the schema's dataset001 version.
        /// Versions 2 and 3 write the watermark as p0 and the same children: s0 metadata, s1
        /// grading, one s2 per size, s4 only when the image pool is not empty, one s6 per layout.
        /// Version 3 adds the Id as p1. A version of -1 returns null without touching targetNode;
        /// any other version throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset001];
            if (version == -1)
            {
                return null;
            }

            switch (version)
            {
                case 2:
                    targetNode.SetAttributeValue("p0", this.modificationWatermark);
                    targetNode.Add(this.metaData.Save(schema, new YElement("s0")));
                    targetNode.Add(this.grading.Save(schema, new YElement("s1")));
                    foreach (var shapeSize in this.shapeSizes)
                    {
                        targetNode.Add(shapeSize.Save(schema, new YElement("s2")));
                    }
                    if (!this.imagePool.IsEmpty)
                    {
                        targetNode.Add(this.imagePool.Save(schema, new YElement("s4")));
                    }
                    foreach (var layout in this.printLayouts)
                    {
                        targetNode.Add(layout.Save(schema, new YElement("s6")));
                    }

                    // The v attribute is what Load reads through VersionAttribute to choose its
                    // branch.
                    targetNode.SetAttributeValue("v", 2);
                    break;
                case 3:
                    targetNode.SetAttributeValue("p0", this.modificationWatermark);
                    targetNode.SetAttributeValue("p1", this.id);

                    targetNode.Add(this.metaData.Save(schema, new YElement("s0")));
                    targetNode.Add(this.grading.Save(schema, new YElement("s1")));
                    foreach (var shapeSize in this.shapeSizes)
                    {
                        targetNode.Add(shapeSize.Save(schema, new YElement("s2")));
                    }
                    if (!this.imagePool.IsEmpty)
                    {
                        targetNode.Add(this.imagePool.Save(schema, new YElement("s4")));
                    }
                    foreach (var layout in this.printLayouts)
                    {
                        targetNode.Add(layout.Save(schema, new YElement("s6")));
                    }

                    targetNode.SetAttributeValue("v", 3);
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            return targetNode;
        }


        /// <summary>
        /// Reads a node written by Save; UniqueKeys is cleared first. Version 3 takes the Id from
        /// p1, while version 2 has none and takes the Id of the first single shape of the first
        /// size after all elements are read. A version of -1 is reported as a wrong node and gives
        /// false; any other unsupported version is reported, with no attributes or elements read.
        /// </summary>
        public bool Load(YElement node)
        {
            string schemaVersion = string.Empty;
            bool schemaVersionConversionIsEnabled = false;
            this.UniqueKeys.Clear();

            switch (node.VersionAttribute())
            {
                case int v3 when v3 == -1:
                    // Error
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);

                    return false;

                case int v2 when v2 == 2:
                    // Attribute loop: v has already been used, p0 restores the watermark (a bad
                    // value is reported but loading goes on), mssv and schema decide whether this
                    // release can read the node, and any other attribute only produces a warning.
                    for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            case XmlKind.v:
                                continue;

                            case XmlKind.p0:
                                // Ignore Error
                                if (!node.AttribIteratorValue(out this.modificationWatermark))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                }
                                continue;

                            // Two checks run in turn: IsPossibleToLoad on the requested value,
                            // skipped once schema has enabled conversion, and then the numeric
                            // schema version against the latest one.
                            case XmlKind.mssv:
                                // Error
                                if (node.AttribIteratorValue(out var minimumRequestedSchemaVersion))
                                {
                                    if (!schemaVersionConversionIsEnabled &&
                                        !StorageSchema.IsPossibleToLoad(minimumRequestedSchemaVersion))
                                    {
                                        // Error
                                        FileReportWriter.AddError(node.Name.LocalName, "mssv", ErrorType.OnlyForNewerRelease, minimumRequestedSchemaVersion, true);

                                        return false;
                                    }

                                    var ss = new StorageSchema();
                                    // "mssv" holds a software version such as "1.0.0", checked
                                    // above. Here the file's schema version is compared with the
                                    // newest one; it is known only once "schema" has been read.
                                    var requestedVersionValue = schemaVersion.Length == 0 ? 0 : double.Parse(schemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                    var latestSchemaVersionValue = double.Parse(ss.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                    if (requestedVersionValue > latestSchemaVersionValue)
                                    {
                                        // Error
                                        FileReportWriter.AddError(node.Name.LocalName, "mssv", ErrorType.OnlyForNewerRelease, minimumRequestedSchemaVersion, true);

                                        return false;
                                    }
                                }

                                continue;

                            // Accepted are any version of 6.5 or above and 3.0 as it is; 3.1 is
                            // accepted with conversion enabled, and anything else below 6.5, e.g.
                            // 5.0, is rejected as unsupported. Parsing uses the invariant culture,
                            // so a decimal dot is required and a non-numeric string throws
                            // FormatException.
                            case XmlKind.schema:
                                // Error
                                if (node.AttribIteratorValue(out schemaVersion))
                                {
                                    if (double.Parse(schemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5 &&
                                        string.CompareOrdinal(schemaVersion, "3.0") != 0)
                                    {
                                        if (string.CompareOrdinal(schemaVersion, "3.1") != 0)
                                        {
                                            // Error
                                            FileReportWriter.AddError(node.Name.LocalName, "schema", ErrorType.VersionUnsupported);

                                            return false;
                                        }

                                        schemaVersionConversionIsEnabled = true;
                                    }

                                    this.PatternProject.MetaData.LoadedSchemaVersion = schemaVersion;
                                    IoStatus.CurrentLoadingSchemaVersion = schemaVersion;
                                }

                                continue;


                            default:
                                // Warning
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute, WarningType.ValueIgnored);
                                break;
                        }
                    }


                    // Element loop: each known child goes to its loader, and a false from any of
                    // them ends the whole load with false; unknown elements only add a warning.
                    for (var kind = node.ElementIteratorXmlKindFirst(out var element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.s0:
                                if (!this.metaData.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XmlKind.s1:
                                if (!this.grading.Load(element))
                                {
                                    // Grading is dropped on failure, so after a failed load the
                                    // Grading property returns null.
                                    this.grading = null;

                                    return false;
                                }
                                break;

                            // A loaded size with a new Id is appended; one whose Id is already
                            // present is merged into the existing size instead of being added
                            // twice.
                            case XmlKind.s2:
                                var loadingSize = new ShapeSizeData(this);
                                if (!loadingSize.Load(element))
                                {
                                    return false;
                                }

                                if (this.shapeSizes.All(siSh => siSh.Id != loadingSize.Id))
                                {
                                    // shape size does not exists
                                    if (loadingSize.SortIndex == 0)
                                    {
                                        loadingSize.SortIndex = this.shapeSizes.Count;
                                    }
                                    this.shapeSizes.Add(loadingSize);
                                }
                                else
                                {
                                    // shape size exists >> add new single shape
                                    var currentSize = this.shapeSizes.First(size => size.Id == loadingSize.Id);
                                    foreach (var loadingSingleShape in loadingSize.SingleShapes)
                                    {
                                        // Single shapes are matched by the numeric value of
                                        // FabricPieceKey; a match is merged row by row, any other
                                        // loaded shape is added to the size.
                                        if (currentSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == loadingSingleShape.FabricPieceKey.Key))
                                        {
                                            // merge single shape
                                            ISingleShapeData currentSingleShape = currentSize.SingleShapes.First(siSh => siSh.FabricPieceKey.Key == loadingSingleShape.FabricPieceKey.Key);

                                            // currentShapeTable and currentShapeMarkerTable belong
                                            // to the loaded shape, while shapeTable and
                                            // shapeMarkerTable belong to the shape already in the
                                            // size.
                                            var currentShapeTable = loadingSingleShape.TableShapeLine;
                                            var currentShapeMarkerTable = loadingSingleShape.TableShapeMark;

                                            var shapeTable = currentSingleShape.TableShapeLine;
                                            var shapeMarkerTable = currentSingleShape.TableShapeMark;

                                            foreach (var currentEntry in currentShapeTable)
                                            {
                                                var newEntry = currentEntry.PhxClone();
                                                // Existing rows receive the loaded values directly.
                                                // Missing rows are created first.
                                                if (!shapeTable.TryGetValue(newEntry.Key, out var existingEntry))
                                                {
                                                    existingEntry = shapeTable.CreateItem();
                                                    existingEntry.Key = newEntry.Key;
                                                    shapeTable.Add(existingEntry);
                                                }

                                                // The loaded row's values are copied into the
                                                // existing or newly created row, so the row object
                                                // already in the table is kept.
                                                newEntry.CopyTo(existingEntry, false);
                                            }

                                            // xx becomes the first key, in the existing shape's
                                            // line order, whose line lies on the right half, or
                                            // stays Key16.Empty when there is none.
                                            var xx = Key16.Empty; // Sorted
                                            foreach (var shapeLineKey in currentSingleShape.BaseShapeElement.ShapeLineKeys)
                                            {
                                                if (currentSingleShape.TableShapeLine.TryGetValue(shapeLineKey, out var shapeLine) &&
                                                    shapeLine.LineLocationForMainLine == LineLocation.RightHalf)
                                                {
                                                    xx.Key = shapeLineKey.Key;
                                                    break;
                                                }
                                            }
                                            // Only loaded line keys that now have a row in the
                                            // merged table are placed: left-half lines go to
                                            // InsertShapeLineKey together with xx, all other lines
                                            // are passed to AddShapeLineKey.
                                            foreach (Key16 shapeLineKey in loadingSingleShape.BaseShapeElement.ShapeLineKeys)
                                            {
                                                if (currentSingleShape.TableShapeLine.TryGetValue(shapeLineKey, out var shapeLine))
                                                {
                                                    if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                                                    {
                                                        // at first for left Half
                                                        currentSingleShape.BaseShapeElement.InsertShapeLineKey(shapeLineKey, xx);
                                                    }
                                                    else
                                                    {
                                                        // at last for Right half
                                                        currentSingleShape.BaseShapeElement.AddShapeLineKey(shapeLineKey);
                                                    }
                                                }
                                            }

                                            // Marks are merged without a pre-made row: an existing
                                            // mark takes the loaded values, an absent one is added
                                            // as a clone of the loaded mark.
                                            foreach (var currentMark in currentShapeMarkerTable)
                                            {
                                                if (shapeMarkerTable.TryGetValue(currentMark.Key, out var existingMark))
                                                {
                                                    currentMark.CopyTo(existingMark, false);
                                                }
                                                else
                                                {
                                                    shapeMarkerTable.Add(currentMark.PhxClone());
                                                }
                                            }

                                            continue;
                                        }

                                        // UniqueKeys is empty while AddSingleShape runs and is
                                        // rebuilt after the loop.
                                        this.UniqueKeys.Clear();
                                        currentSize.AddSingleShape(loadingSingleShape);
                                    }

                                    // After the merge, UniqueKeys holds the keys of this size's
                                    // single shapes only, e.g. keys 1, 2 and 5 of the merged size,
                                    // and no keys from other sizes.
                                    this.UniqueKeys.Clear();
                                    foreach (var shape in currentSize.SingleShapes)
                                    {
                                        this.UniqueKeys.Add(shape.Key);
                                    }
                                }
                                continue;

                            case XmlKind.s4:
                                if (!this.imagePool.Load(element))
                                {
                                    return false;
                                }

                                break;

                            // Loaded layouts are appended after any layouts already in the list.
                            case XmlKind.s6:
                                var layout = new DefaultLayout(this);
                                if (!layout.Load(element))
                                {
                                    return false;
                                }

                                this.printLayouts.Add(layout);

                                break;

                            default:
                                // Warning
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // With no sizes, no shapes in the first size or a null Id, the current Id
                    // stays. The field is set directly, so SetModified is not called.
                    var firstSize = this.shapeSizes.FirstOrDefault();
                    if (firstSize != null && firstSize.SingleShapes.FirstOrDefault()?.Id is Guid guid)
                    {
                        this.id = guid;
                    }
                    break;


                // Version 3 follows the same steps as version 2, with p1 supplying the collection
                // Id and no Id taken from the shapes afterwards.
                case int v3 when v3 == 3:
                    for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            case XmlKind.v:
                                continue;

                            case XmlKind.p0:
                                // Ignore Error
                                if (!node.AttribIteratorValue(out this.modificationWatermark))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                }
                                continue;

                            case XmlKind.mssv:
                                // Error
                                if (node.AttribIteratorValue(out var minimumRequestedSchemaVersion))
                                {
                                    // As in version 2, conversion lets IsPossibleToLoad be skipped
                                    // only when schema was read earlier in this attribute loop.
                                    if (!schemaVersionConversionIsEnabled &&
                                        !StorageSchema.IsPossibleToLoad(minimumRequestedSchemaVersion))
                                    {
                                        // Error
                                        FileReportWriter.AddError(node.Name.LocalName, "mssv", ErrorType.OnlyForNewerRelease, minimumRequestedSchemaVersion, true);

                                        return false;
                                    }

                                    var ss = new StorageSchema();
                                    var requestedVersionValue = schemaVersion.Length == 0 ? 0 : double.Parse(schemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                    var latestSchemaVersionValue = double.Parse(ss.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                    if (requestedVersionValue > latestSchemaVersionValue)
                                    {
                                        // Error
                                        FileReportWriter.AddError(node.Name.LocalName, "mssv", ErrorType.OnlyForNewerRelease, minimumRequestedSchemaVersion, true);

                                        return false;
                                    }
                                }

                                continue;

                            // p1 must parse as a Guid; a failed parse is reported as an invalid
                            // value and loading continues, with TryParse having set id to
                            // Guid.Empty.
                            case XmlKind.p1:
                                // Ignore Error
                                if (node.AttribIteratorValue(out var shapeFabricMatrixGuidString))
                                {
                                    if (Guid.TryParse(shapeFabricMatrixGuidString, out this.id))
                                    {
                                        continue;
                                    }
                                }

                                FileReportWriter.AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                continue;

                            case XmlKind.schema:
                                // Error
                                if (node.AttribIteratorValue(out schemaVersion))
                                {
                                    if (double.Parse(schemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5 &&
                                        string.CompareOrdinal(schemaVersion, "3.0") != 0)
                                    {
                                        if (string.CompareOrdinal(schemaVersion, "3.1") != 0)
                                        {
                                            // Error
                                            FileReportWriter.AddError(node.Name.LocalName, "schema", ErrorType.VersionUnsupported);

                                            return false;
                                        }

                                        schemaVersionConversionIsEnabled = true;
                                    }
                                    this.PatternProject.MetaData.LoadedSchemaVersion = schemaVersion;
                                    IoStatus.CurrentLoadingSchemaVersion = schemaVersion;
                                }

                                continue;


                            default:
                                // Warning
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute, WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (var kind = node.ElementIteratorXmlKindFirst(out var element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.s0:
                                if (!this.metaData.Load(element))
                                {
                                    return false;
                                }
                                break;

                            case XmlKind.s1:
                                if (!this.grading.Load(element))
                                {
                                    this.grading = null;

                                    return false;
                                }
                                break;

                            case XmlKind.s2:
                                var loadingSize = new ShapeSizeData(this);
                                if (!loadingSize.Load(element))
                                {
                                    return false;
                                }

                                // Sizes are appended or merged exactly as in version 2.
                                if (this.shapeSizes.All(siSh => siSh.Id != loadingSize.Id))
                                {
                                    // shape size does not exists
                                    if (loadingSize.SortIndex == 0)
                                    {
                                        loadingSize.SortIndex = this.shapeSizes.Count;
                                    }
                                    this.shapeSizes.Add(loadingSize);
                                }
                                else
                                {
                                    // shape size exists >> add new single shape
                                    var currentSize = this.shapeSizes.First(size=> size.Id == loadingSize.Id);
                                    foreach (var loadingSingleShape in loadingSize.SingleShapes)
                                    {
                                        if (currentSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == loadingSingleShape.FabricPieceKey.Key))
                                        {
                                            // merge single shape
                                            ISingleShapeData currentSingleShape = currentSize.SingleShapes.First(siSh => siSh.FabricPieceKey.Key == loadingSingleShape.FabricPieceKey.Key);

                                            var currentShapeTable = loadingSingleShape.TableShapeLine;
                                            var currentShapeMarkerTable = loadingSingleShape.TableShapeMark;

                                            var shapeTable = currentSingleShape.TableShapeLine;
                                            var shapeMarkerTable = currentSingleShape.TableShapeMark;

                                            foreach (var currentEntry in currentShapeTable)
                                            {
                                                var newEntry = currentEntry.PhxClone();
                                                if (!shapeTable.TryGetValue(newEntry.Key, out var existingEntry))
                                                {
                                                    existingEntry = shapeTable.CreateItem();
                                                    existingEntry.Key = newEntry.Key;
                                                    shapeTable.Add(existingEntry);
                                                }

                                                newEntry.CopyTo(existingEntry, false);
                                            }

                                            Key16 xx; // Sorted
                                            xx = Key16.Empty;
                                            foreach (Key16 shapeLineKey in currentSingleShape.BaseShapeElement.ShapeLineKeys)
                                            {
                                                if (currentSingleShape.TableShapeLine.TryGetValue(shapeLineKey, out var shapeLine) &&
                                                                                                                    shapeLine.LineLocationForMainLine == LineLocation.RightHalf)
                                                {
                                                    xx.Key = shapeLineKey.Key;
                                                    break;
                                                }
                                            }
                                            foreach (Key16 shapeLineKey in loadingSingleShape.BaseShapeElement.ShapeLineKeys)
                                            {
                                                if (currentSingleShape.TableShapeLine.TryGetValue(shapeLineKey, out var shapeLine) )
                                                {
                                                    if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                                                    {
                                                        // at first for left Half
                                                        currentSingleShape.BaseShapeElement.InsertShapeLineKey(shapeLineKey, xx);
                                                    }
                                                    else
                                                    {
                                                        // at last for Right half
                                                        currentSingleShape.BaseShapeElement.AddShapeLineKey(shapeLineKey);
                                                    }
                                                }
                                            }

                                            foreach (var currentEntry in currentShapeMarkerTable)
                                            {
                                                if (shapeMarkerTable.TryGetValue(currentEntry.Key, out var existingEntry))
                                                {
                                                    currentEntry.CopyTo(existingEntry, false);
                                                }
                                                else
                                                {
                                                    shapeMarkerTable.Add(currentEntry.PhxClone());
                                                }
                                            }

                                            continue;
                                        }

                                        this.UniqueKeys.Clear();
                                        currentSize.AddSingleShape(loadingSingleShape);
                                    }

                                    this.UniqueKeys.Clear();
                                    foreach (var shape in currentSize.SingleShapes)
                                    {
                                        this.UniqueKeys.Add(shape.Key);
                                    }
                                }

                                continue;

                            case XmlKind.s4:
                                if (!this.imagePool.Load(element))
                                {
                                    return false;
                                }

                                break;

                            case XmlKind.s6:
                                var layout = new DefaultLayout(this);
                                if (!layout.Load(element))
                                {
                                    return false;
                                }

                                this.printLayouts.Add(layout);

                                break;

                            default:
                                // Warning
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;

                // Versions other than -1, 2 and 3 are reported as unsupported, and no attributes
                // or elements are read.
                default:
                    // Error
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Name of the ShapeData.xml file that both save methods delete from the working directory
        /// before zipping.
        /// </summary>
        public static string TemporaryFileName => "ShapeData" + ".xml";

        /// <summary>
        /// Converts a WPF BitmapSource into a GDI+ Bitmap by copying its pixels through an
        /// unmanaged buffer.
        /// </summary>
        public static Bitmap BitmapSourceToBitmap(BitmapSource srs)
        {
            int width = srs.PixelWidth;
            int height = srs.PixelHeight;
            // Stride is width times whole bytes per pixel, without row padding: width 100 at 32
            // bits per pixel gives 100 * ((32 + 7) / 8) = 400 bytes.
            int stride = width * ((srs.Format.BitsPerPixel + 7) / 8);
            // The buffer holds height * stride bytes, e.g. 50 * 400 = 20000 for a 100 by 50 image,
            // and the finally block frees it whether copying succeeds or throws.
            IntPtr ptr = Marshal.AllocHGlobal(height * stride);
            Bitmap bmp;
            try
            {
                srs.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptr, height * stride, stride);
                // The wrapping Bitmap reads the unmanaged buffer as 32bpp PArgb whatever the source
                // format is. A managed copy is returned, so the buffer can be released here.
                using (var wrapper = new Bitmap(width, height, stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ptr))
                {
                    bmp = new Bitmap(wrapper);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bmp;
        }

        /// <summary>
        /// Column and row count of a thumbnail grid.
        /// </summary>
        private readonly struct IndexPosition
        {
            public readonly int x;
            public readonly int y;

            public IndexPosition(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Indexed by the number of collected thumbnails, 0 to 12, giving columns (x) and rows (y)
        /// for CreateMatrixImage; e.g. index 5 gives 3 columns and 2 rows.
        /// </summary>
        private static readonly IndexPosition[] imagePositionResolver = new[]
        {
            new IndexPosition(1,1), new IndexPosition(1,1), new IndexPosition(2,1), new IndexPosition(2,2), new IndexPosition(2,2),
            new IndexPosition(3,2), new IndexPosition(3,3), new IndexPosition(4,3), new IndexPosition(4,3), new IndexPosition(4,3),
            new IndexPosition(4,3), new IndexPosition(4,3), new IndexPosition(4,3)
        };

        /// <summary>
        /// Writes a PNG preview of the first shape size into ms. Stored thumbnail data, when
        /// present, is written unchanged instead, and with no sizes nothing is written.
        /// </summary>
        private void CreateMatrixImage(Stream ms)
        {
            if (this.shapeSizes.Count == 0)
            {
                return;
            }

            var images = new List<BitmapSource>();

            if (this.metaData.Thumbnail.ThumbnailData != null)
            {
                ms.Write(this.metaData.Thumbnail.ThumbnailData);
                return;
            }

            var singleshapes = this.shapeSizes[0].SingleShapes;

            foreach (var singleShape in singleshapes)
            {
                // The requested thumbnail size shrinks with the number of single shapes: 1 shape
                // gets 1280, 2 or 3 get 640, 4 or more get 320 pixels square.
                int size = 1280;
                if (singleshapes.Count >= 4)
                {
                    size = 320;
                }
                else if (singleshapes.Count >= 2)
                {
                    size = 640;
                }
                // Shapes whose thumbnail is null are skipped, and collection stops at 12 images,
                // the last index the position table covers.
                var image = ((ISingleShapeData)singleShape).CreateThumbnail(new Dimension<int>(size, size));
                if (image != null)
                {
                    images.Add(image);
                }

                if (images.Count == 12)
                    break;
            }

            if (this.shapeSizes.Count == 0)
            {
                return;
            }

            var ipr = imagePositionResolver[images.Count];
            // Tile width uses the same thresholds on the images actually collected, so it can
            // differ from the requested size when some thumbnails were null; DrawImage then scales
            // each image to the tile.
            int width = 1280;
            if (images.Count >= 4)
            {
                width = 320;
            }
            else if (images.Count >= 2)
            {
                width = 640;
            }
            // The canvas is columns times tile width by rows times tile width, e.g. 5 images give
            // 3 * 320 by 2 * 320 = 960 by 640 pixels; with no images it is an empty 1280 square.
            var bitmap = new Bitmap(ipr.x * width, ipr.y * width, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var g = Graphics.FromImage(bitmap);
            // SourceCopy replaces destination pixels, alpha included, instead of blending onto
            // them.
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

            {
                int y = 0, x = 0;
                // Tiles fill row by row: x counts columns and wraps to the next row at ipr.x, so 5
                // images land at (0,0), (1,0), (2,0), (0,1) and (1,1).
                foreach (var bitmapImage in images)
                {
                    using (var sourceBitmap = BitmapSourceToBitmap(bitmapImage))
                    {
                        g.DrawImage(sourceBitmap, x * width, y * width, width, width);
                    }

                    x++;
                    if (x >= ipr.x)
                    {
                        x = 0;
                        y++;
                    }
                }

            }
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Builds the summary stored beside Project.xml: schema and lock names, description, fabric
        /// type, application name, first and last history entries, one node per single shape with
        /// fabric piece name, size name, width and height, and a thumbnail.
        /// </summary>
        private ShapeMetaBlock CreateMetaBlock(IStorageSchema schema)
        {
            var shapeMetaBlock = new ShapeMetaBlock
            {
                FileSchema = schema.SchemaVersion,
                StreamLock = SchemaLock.StoryStreamLockName,
                Description = this.metaData.Description,
                FabricType = this.metaData.FabricType,
                IsGradingShape = false /* patternProject.ProjectKind == PatternProjectKind.ShapeFromKnittingWear: other version, no such kind here */
            };

            shapeMetaBlock.Application = "CREATE PLUS";

            // With an empty history the first and last fields stay unset.
            IModificationHistoryItem firstModificationHistoryItem = this.metaData.ModificationHistory.FirstOrDefault();
            if (firstModificationHistoryItem != null)
            {
                shapeMetaBlock.FirstProcessor = firstModificationHistoryItem.Processor;
                shapeMetaBlock.FirstTimestamp = firstModificationHistoryItem.Timestamp;
                shapeMetaBlock.FirstVersion = firstModificationHistoryItem.Version;
                shapeMetaBlock.FirstModification = firstModificationHistoryItem.Modification;
            }

            IModificationHistoryItem lastModificationHistoryItem = this.metaData.ModificationHistory.LastOrDefault();
            if (lastModificationHistoryItem != null)
            {
                shapeMetaBlock.LastProcessor = lastModificationHistoryItem.Processor;
                shapeMetaBlock.LastTimestamp = lastModificationHistoryItem.Timestamp;
                shapeMetaBlock.LastVersion = lastModificationHistoryItem.Version;
                shapeMetaBlock.FirstModification = lastModificationHistoryItem.Modification;
            }

            // Every single shape of every size gets a node, in size order and then shape order.
            foreach (var shapeSize in this.shapeSizes)
            {
                foreach (var ss in shapeSize.SingleShapes)
                {
                    shapeMetaBlock.AddSingleShapeMetaNode(ss.TableItemFabricPiece.Name, shapeSize.Name, ss.Width, ss.Height);
                }
            }

            if (false /* patternProject.ProjectKind == PatternProjectKind.ShapeFromKnittingWear: other version, no such kind here */)
            {
                if (this.grading.GradingDefinition.ImageSource1 != null)
                {
                    shapeMetaBlock.Thumbnail = this.grading.GradingDefinition.ImageSource1.ImageAsJpeg();
                    return shapeMetaBlock;
                }

                if (this.grading.GradingDefinition.ImageSource2 != null)
                {
                    shapeMetaBlock.Thumbnail = this.grading.GradingDefinition.ImageSource2.ImageAsJpeg();
                    return shapeMetaBlock;
                }
            }

            // A thumbnail that is not user-defined is produced by CreateMatrixImage, which itself
            // prefers stored thumbnail data; a user-defined one is decoded and re-encoded as JPEG,
            // and a user-defined thumbnail without data leaves the field unset.
            if (!this.metaData.Thumbnail.IsUserDefined)
            {
                using (var ms = new MemoryStream())
                {
                    this.CreateMatrixImage(ms);

                    shapeMetaBlock.Thumbnail = ms.ToArray();
                }
            }
            else if (this.metaData.Thumbnail.ThumbnailData != null)
            {
                using (var ms = new MemoryStream(this.metaData.Thumbnail.ThumbnailData))
                {
                    shapeMetaBlock.Thumbnail = Image.FromStream(ms).ImageAsJpeg();
                }
            }

            return shapeMetaBlock;
        }

        #region shape size/single shape methods

        /// <summary>
        /// The shape is not added to any size, and its key is derived from shapes already in sizes,
        /// so two calls before either shape is added return the same key.
        /// </summary>
        public ISingleShapeData CreateNewSingleShape()
        {
            return new SingleShapeData(this) {Key = this.GetUniqueSingleShapeKey()};
        }

        /// <summary>
        /// The raster form is only created with the project as owner; it is not added to the
        /// pattern element collection here.
        /// </summary>
        public IPatternElementData CreateNewRasterForm()
        {
            return new PatternElementData(this.patternProject);
        }

        /// <summary>
        /// Returns null when size is not one of this collection's sizes; otherwise the new shape
        /// with a fresh key is added to that size.
        /// </summary>
        public ISingleShapeData CreateNewSingleShape(IShapeSizeData size)
        {
            if (this.shapeSizes.Contains(size))
            {
                var singleShape = new SingleShapeData(this) { Key = this.GetUniqueSingleShapeKey() };
                ((ShapeSizeData)size).AddSingleShape(singleShape);

                return singleShape;
            }
            return null;
        }

        /// <summary>
        /// A null or empty name leaves the size's default name. The size goes through AddShapeSize,
        /// so it is recorded as a transaction task, announced and listed in ShapeSizes on return.
        /// </summary>
        public IShapeSizeData CreateShapeSize(string name = null)
        {
            var shapeSize = new ShapeSizeData(this);

            if (!string.IsNullOrEmpty(name))
            {
                shapeSize.Name = name;
            }

            AddShapeSize(shapeSize);

            return shapeSize;
        }

        /// <summary>
        /// Removes a size only if it belongs to this collection and the project marks none of its
        /// single shapes as used; otherwise nothing changes and false is returned. The task is
        /// recorded before the list changes, so Process can add the same size object back on undo.
        /// </summary>
        public bool RemoveShapeSizeWithUnsedShapes(IShapeSizeData shapeSize)
        {
            if (shapeSizes.Contains(shapeSize) &&
                shapeSize.SingleShapes.All(singleShape => !this.patternProject.UsedInformation.IsSingleShapeUsed(singleShape.Key)))
            {
                this.AddTransactionTask(shapeSize, default(IShapeSizeData), ShapeSizesChangeType.Removed);

                this.shapeSizes.Remove((ShapeSizeData)shapeSize);
                foreach (var singleShape in shapeSize.SingleShapes)
                {
                    // The removed shapes' keys leave UniqueKeys, so the same size can later be
                    // added again without a duplicate-key error.
                    this.UniqueKeys.Remove(singleShape.Key);
                }

                // The aggregator message depends on configuration, while the local event is fired
                // on each removal.
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new ShapeDataChangedMessage(this, ShapeDataChangedMessage.ChangeKind.ShapeSizeRemoved, shapeSize));
                }
                FireShapeSizesCollectionChangedEvent(ShapeSizesChangeType.Removed, shapeSize);
                return true;
            }
            return false;
        }

        ISingleShapeData IShapeCollection.GetSingleShape(Key16 key)
        {
            return this.GetSingleShape(key);
        }


        /// <summary>
        /// Searches all sizes in list order, comparing the numeric key value, and returns the first
        /// match or null.
        /// </summary>
        [CanBeNull]
        internal SingleShapeData GetSingleShape(Key16 key)
        {
            return this.GetSingleShapesOfAllGroups().FirstOrDefault(s => s.Key.Key == key.Key);
        }

        IReadOnlyList<IShapeSizeData> IShapeCollection.ShapeSizes => this.shapeSizes;

        internal IReadOnlyList<ShapeSizeData> ShapeSizes => this.shapeSizes;

        /// <summary>
        /// Returns null when no size has this id.
        /// </summary>
        public IShapeSizeData GetShapeSize(Guid id)
        {
            return this.shapeSizes.FirstOrDefault(s => s.Id == id);
        }

        IEnumerable<ISingleShapeData> IShapeCollection.GetSingleShapesOfAllGroups()
        {
            return this.GetSingleShapesOfAllGroups();
        }

        /// <summary>
        /// Lazy iterator over all sizes' shapes; adding or removing sizes while it is being
        /// enumerated makes the List enumerator throw InvalidOperationException.
        /// </summary>
        [NotNull]
        internal IEnumerable<SingleShapeData> GetSingleShapesOfAllGroups()
        {
            foreach (var size in this.shapeSizes)
            {
                foreach (var singleShape in size.SingleShapes)
                {
                    yield return singleShape;
                }
            }
        }

        /// <summary>
        /// Finds the smallest free key from 1 upward. Keys are sorted and ushort.MaxValue is
        /// appended as an end marker, then count walks 1, 2, 3 and stops at the first key that
        /// differs: keys 1, 2 and 4 give the list 1, 2, 4, 65535 and the result 3. With no shapes
        /// the marker differs from 1, so 1 is returned.
        /// </summary>
        public Key16 GetUniqueSingleShapeKey()
        {
            var keys = this.GetSingleShapesOfAllGroups().OrderBy(s => s.Key).Select(s => s.Key).ToList();
            keys.Add(new Key16(ushort.MaxValue));

            {
                ushort count = 1;
                foreach (var key in keys)
                {
                    if (key.Key != count)
                    {
                        return new Key16(count);
                    }

                    count++;
                }
            }

            // Reached only when every key from 1 to 65534 is taken and the end marker matches
            // count 65535.
            throw new Exception("There is no free key anymore");
        }

        /// <summary>
        /// The size is appended before its keys are checked: a key already in UniqueKeys throws
        /// ArgumentException, and by then the size is in the list and the keys before it are
        /// registered. On success the step is recorded as an Added task, announced when enabled and
        /// the local event fired.
        /// </summary>
        private void AddShapeSize(IShapeSizeData shapeSize)
        {
            this.shapeSizes.Add((ShapeSizeData)shapeSize);
            foreach (var singleShape in shapeSize.SingleShapes)
            {
                if (!this.UniqueKeys.Add(singleShape.Key))
                {
                    throw new ArgumentException("Unique key already exists!");
                }
            }

            this.AddTransactionTask(default(IShapeSizeData), shapeSize, ShapeSizesChangeType.Added);

            if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                EventAggregator.Publish(new ShapeDataChangedMessage(this, ShapeDataChangedMessage.ChangeKind.ShapeSizeAdded, shapeSize));
            }
            FireShapeSizesCollectionChangedEvent(ShapeSizesChangeType.Added, shapeSize);
        }

        #endregion

#region BackCall

#pragma warning disable 1591
        /// <summary>
        /// Name of the native library the import below binds to; the platform resolves the function
        /// when it is first called.
        /// </summary>
        private const string DllName = "Dalranix.Cps.Runtime.dll";

        [DllImport(DllName)]
        private static extern int DeCryptGksFile([In, Out] byte[] data);

#pragma warning restore 1591

#endregion BackCall
    }
}
