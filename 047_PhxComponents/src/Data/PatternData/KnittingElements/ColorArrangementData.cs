/*
 * Holds one color arrangement: Guid id, Key16 key, start-row count and warp flag, plus meta data,
 * per-needle state data and table row range marks, all bound to a PatternProjectData that either
 * wraps it stand-alone or lists it in its collection. Setters record undo tasks, fire Changed and
 * pass the modified mark to the project, and Process replays those tasks through the same setters.
 * Save and Load map it to versioned XML and run conversion passes on older versions, while the
 * file and stream methods zip the project XML and a meta block through WorkingDirectory. The
 * IoStatus.IsLoadingOrCloningActive flag mutes undo recording and modified marking while it is
 * set.
 */
using Phx.Components.PatternEngine.Checking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI;
using Phx.Framework;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    /// <summary>
    /// The debugger shows the meta data name together with key and id, so two arrangements that
    /// share a name can still be told apart while stepping through collections.
    /// </summary>
    [DebuggerDisplay("CA: Name={MetaData.Name}, Key={Key}, Id={Id}")]
    internal class ColorArrangementData : IColorArrangementData
    {
        /// <summary>
        /// Created once in each constructor and never replaced, so the thumbnail handler attached
        /// to it stays valid until Cleanup detaches it.
        /// </summary>
        [NotNull]
        private readonly ColorArrangementMetaData metaData;

        /// <summary>
        /// Usage counters for modules and tables referenced from this arrangement; the state data's
        /// own UsedInformation is attached as a child, so both counts are seen through this node.
        /// </summary>
        [NotNull]
        private readonly UsedInformation usedInformation;

        /// <summary>
        /// Per-row, per-needle content of the arrangement; its Presenter is pointed back at this
        /// instance after creation, Create and load.
        /// </summary>
        [NotNull]
        private readonly ColorArrangementStateData stateData;

        /// <summary>
        /// Row range marks written as child node n2 and copied by CopyTo; on loading version 1 or 2
        /// data without marks, a template supplies them.
        /// </summary>
        [NotNull]
        private readonly TableRefRowRangeMark tableRowRangeMark;

        /// <summary>
        /// Backing store for the Changed event; FireChangeEvent is the only place that raises it.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Owning project; it decides IsStandAlone, supplies WorkingDirectory and receives the
        /// modified mark, so most file and state logic here depends on its ProjectKind.
        /// </summary>
        [NotNull]
        private PatternProjectData patternProject;

        /// <summary>
        /// Written directly by Create, CopyTo and LoadAttributes, bypassing the Id setter, so those
        /// paths record no undo task, fire no event and assign no color.
        /// </summary>
        private Guid id;
        /// <summary>
        /// Compared and serialized by its Key member only; zero means no key and is left out of the
        /// XML.
        /// </summary>
        private Key16 key;
        /// <summary>
        /// Zero is the default and is not written to XML, so a loaded node without t2 keeps
        /// whatever value the field held before.
        /// </summary>
        private ushort numberDesignRowsForStart;
        private bool isWarpSupported;

        /// <summary>
        /// Builds a fresh project around this arrangement and registers itself in that project's
        /// ColorArrangementCollection; PhxClone uses this for the stand-alone case before loading
        /// the saved XML into the new project.
        /// </summary>
        public ColorArrangementData()
        {
            id = Guid.NewGuid();
            key = Key16.Empty;
            metaData = new ColorArrangementMetaData(this);
            metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;
            usedInformation = new UsedInformation(this);
            stateData = new ColorArrangementStateData { Presenter = this };
            patternProject = new PatternProjectData(this);

            // Registering here is what makes IsLocalAndAttached find this instance in the
            // collection when the project is not stand-alone.
            patternProject.ColorArrangementCollection.AddColorArrangement(this);

            tableRowRangeMark = new TableRefRowRangeMark(this);

            // Links the state data's usage counts under this arrangement's counts; the second
            // constructor does the same.
            usedInformation.AddChild(stateData.UsedInformation);
        }

        /// <summary>
        /// Joins an existing project without adding itself to its collection and leaves id as
        /// Guid.Empty and key at its default until Create, CopyTo or Load sets them.
        /// </summary>
        public ColorArrangementData(PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
            tableRowRangeMark = new TableRefRowRangeMark(this);

            usedInformation = new UsedInformation(this);

            metaData = new ColorArrangementMetaData(this);
            metaData.Thumbnail.UpdateThumbnailRequest += OnUpdateThumbnailRequest;

            stateData = new ColorArrangementStateData { Presenter = this };
            usedInformation.AddChild(stateData.UsedInformation);

        }

        /// <summary>
        /// Detaches the thumbnail handler, removes the working directory only when the project is a
        /// stand-alone arrangement, unhooks this arrangement's usage counts from the project and
        /// unsubscribes the project from the EventAggregator.
        /// </summary>
        public void Cleanup()
        {
            metaData.Thumbnail.UpdateThumbnailRequest -= OnUpdateThumbnailRequest;

            // For an arrangement embedded in a larger project the working directory belongs to
            // that project, so it is kept.
            if (patternProject.ProjectKind == PatternProjectKind.ColorArrangement && Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.DeleteLockedDirectory(WorkingDirectory);
            }

            patternProject.UsedInformation.RemoveChild(UsedInformation);

            EventAggregator.Unsubscribe(patternProject);
        }

        #region Interface IColorArrangementData

        /// <summary>
        /// Occurs when [data changed].
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "EventHandler<EventArgs> is required because of performance reason")]
        public event EventHandler<EventArgs<ColorArrangementDataProperties>> Changed
        {
            // Handlers go into changedEvent and are called by FireChangeEvent with the property
            // that changed.
            add
            {
                changedEvent.Add(value);
            }
            remove
            {
                changedEvent.Remove(value);
            }
        }

        /// <summary>
        /// Gets the type of the knitting element.
        /// </summary>
        public KnittingElementTypes KnittingElementType => KnittingElementTypes.ColorArrangement;

        IPatternProjectData IKnittingElementBaseData.PatternProject => patternProject;

        [NotNull]
        internal PatternProjectData PatternProject
        {
            // Replacing the project raises no event, records no undo task and leaves the
            // collection registration and usage links untouched.
            get => patternProject;
            set => patternProject = value;
        }

        IUsedInformation IUsedInformationPresenter.UsedInformation => usedInformation;
        
        [NotNull]
        internal UsedInformation UsedInformation => usedInformation;

        /// <summary>
        /// All elements encapsulation need to change the EditMode flag to false
        /// </summary>
        public bool IsStandAlone => patternProject.ProjectKind == PatternProjectKind.ColorArrangement;

        /// <summary>
        /// The cast to object forces a reference comparison, so another arrangement with equal data
        /// is not mistaken for this instance.
        /// </summary>
        public bool IsLocalAndAttached => !IsStandAlone && patternProject.ColorArrangementCollection.ColorArrangements.Any(ca => (object)ca == this);

        /// <summary>
        /// Excluded from XmlSerializer output; setting it records no undo task and fires no event.
        /// </summary>
        [XmlIgnore]
        public bool IsInEditMode { get; set; }

        /// <summary>
        /// Gets the Id. (only GUID!)
        /// </summary>
        public Guid Id
        {
            get => id;
            // Setting a different Guid records an undo task, fires Changed and, when the meta data
            // color is still empty, derives a color from the new Guid; an equal value does
            // nothing.
            internal set
            {
                if (id != value)
                {
                    AddTransactionTask(id, value, ColorArrangementDataProperties.Id);
                    id = value;

                    // don't set modified. It could be possible that this change results from an identity change #9313
                    FireChangeEvent(ColorArrangementDataProperties.Id);

                    // Only an empty color is replaced, so a color chosen earlier survives an id
                    // change; ChangeIdentity sets the color itself when it wants it changed.
                    if (metaData.Color == DataColor.Empty)
                    {
                        metaData.Color = value.ToColor();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [XmlIgnore]
        public Key16 Key
        {
            get => key;
            // Only the numeric Key member decides equality, so assigning a Key16 with the same
            // number does nothing at all.
            set
            {
                if (key.Key != value.Key)
                {
                    AddTransactionTask(key, value, ColorArrangementDataProperties.Key);
                    key = value;

                    // SetModified comes before the event, so handlers already see the project
                    // marked as changed.
                    SetModified();
                    FireChangeEvent(ColorArrangementDataProperties.Key);
                }
            }
        }

        /// <summary>
        /// Gets the number design rows for the start.
        /// </summary>
        public ushort NumberDesignRowsForStart
        {
            get => numberDesignRowsForStart;
            // Records the undo task and fires Changed; this setter makes no SetModified call.
            set
            {
                if (numberDesignRowsForStart != value)
                {
                    AddTransactionTask(numberDesignRowsForStart, value, ColorArrangementDataProperties.NumberDesignRowsForStart);
                    numberDesignRowsForStart = value;
                    FireChangeEvent(ColorArrangementDataProperties.NumberDesignRowsForStart);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is warp supported.
        /// </summary>
        /// <value><c>true</c> if this instance is warp supported; otherwise, <c>false</c>.</value>
        public bool IsWarpSupported
        {
            get => isWarpSupported;
            // Records undo, marks the project modified and fires Changed, in that order, only when
            // the flag really flips.
            set
            {
                if (isWarpSupported != value)
                {
                    AddTransactionTask(isWarpSupported, value, ColorArrangementDataProperties.IsWarpSupported);
                    isWarpSupported = value;
                    SetModified();
                    FireChangeEvent(ColorArrangementDataProperties.IsWarpSupported);
                }
            }
        }

        /// <summary>
        /// Sets the modified.
        /// </summary>
        public void SetModified()
        {
            // While a load or clone is running nothing is marked, so reading a file leaves the
            // project unchanged.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                // A stand-alone arrangement marks its project here and then still runs the
                // edit-mode check below, because IsLocalAndAttached is false for it.
                if (IsStandAlone)
                {
                    patternProject.SetModified();
                }

                // An arrangement listed in a non-stand-alone project's collection marks that
                // project and stops, so the edit-mode check is skipped.
                if (IsLocalAndAttached)
                {
                    patternProject.SetModified();
                    return;
                }

                // if colorarrangement is in edit mode, mark design as modified
                if (patternProject.ColorArrangementCollectionInEditMode.ColorArrangements.Contains(this))
                {
                    // An arrangement that is only in the edit-mode collection marks the project;
                    // one that is in neither collection marks nothing.
                    patternProject.SetModified();
                }
            }
        }

        /// <summary>
        /// Updates the module used.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="source">The source as IDataElementRef object.</param>
        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            // A key of zero means no module, so a change from 0 to 5 only adds a reference to 5, a
            // change from 5 to 7 moves the count from 5 to 7, and 0 to 0 does nothing.
            if (oldValue.Key.Key != 0)
            {
                // decrease usage counter of oldValue
                usedInformation.RemoveModuleReference(oldValue.Key, source);
            }

            if (newValue.Key.Key != 0)
            {
                // increase usage counter of newValue
                usedInformation.AddModuleReference(newValue.Key, source);
            }
        }

        /// <summary>
        /// Updates the color arrangement used.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="source">The source.</param>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            // There are no colorarrangements inside a colorarrangement.
        }

        /// <summary>
        /// Updates the module arrangement used.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="source">The source.</param>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            // There are no modulearrangements inside a colorarrangement.
        }

        /// <summary>
        /// Updates the pattern element used.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="source">The source.</param>
        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
        }

        /// <summary>
        /// Updates the yarn element used.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="source">The source.</param>
        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        {
        }

        /// <summary>
        /// Updates the table used.
        /// </summary>
        /// <param name="oldKey">The old key.</param>
        /// <param name="newKey">The new key.</param>
        /// <param name="targetTableKind">Kind of the target table.</param>
        /// <param name="source">The source.</param>
        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            // Same rule as UpdateModuleUsed, but counts are kept per targetTableKind; for example,
            // replacing table key 3 by 0 only removes the reference to 3 in that kind.
            if (oldKey.Key != 0)
            {
                // decrease usage counter of oldValue
                usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
            }

            if (newKey.Key != 0)
            {
                // increase usage counter of newValue
                usedInformation.AddTableReference(targetTableKind, newKey, source);
            }
        }

        /// <summary>
        /// Always the project's main collection, even for an arrangement that is only in the
        /// edit-mode collection.
        /// </summary>
        public IColorArrangementCollection Collection => patternProject.ColorArrangementCollection;

        #endregion

        #region Interface IModuleArrangementElementDataBase

        /// <summary>
        /// The same metaData and stateData objects are handed out through the base interface, the
        /// color arrangement interface and the internal typed property, so changes through any view
        /// affect all.
        /// </summary>
        IKnittingElementMetaBaseData IKnittingElementBaseData.MetaData => metaData;

        IColorArrangementMetaData IColorArrangementData.MetaData => metaData;

        internal ColorArrangementMetaData MetaData => metaData;

        IStateDataBase IKnittingElementBaseData.StateData => stateData;

        IColorArrangementStateData IColorArrangementData.StateData => stateData;

        internal ColorArrangementStateData StateData => stateData;

        #endregion

        /// <summary>
        /// Creates the specified nr of knitting positions.
        /// </summary>
        /// <param name="nrOfNeedles">The nr of knitting positions.</param>
        /// <param name="nrOfRows">The nr of rows.</param>
        public void Create(int nrOfNeedles, int nrOfRows)
        {
            // Starts with a new Guid; the overload below sets up the state data and history.
            Create(Guid.NewGuid(), nrOfNeedles, nrOfRows);
            SetModified();
        }

        /// <summary>
        /// Assigns id straight to the field, so no undo task, no Changed event and no automatic
        /// color come from here, unlike the Id setter.
        /// </summary>
        public void Create(Guid newId, int nrOfNeedles, int nrOfRows)
        {
            id = newId;
            // Building the state grid first and then setting Presenter again binds the newly
            // created state data back to this arrangement.
            stateData.CreateStateData(nrOfNeedles, nrOfRows);
            stateData.Presenter = this;
            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
            // Variant gets the current time as a Windows file time, so each Create gives a new
            // variant value.
            metaData.Variant = DateTime.Now.ToFileTime();
            SetModified();
        }

        /// <summary>
        /// Clone color arrangement by saving colorarrangement and loading it to a new schema.
        /// </summary>
        /// <returns></returns>
        public IColorArrangementData PhxClone()
        {
            // Transactions are paused for the whole clone, so creating and filling the copy leaves
            // no undo entries; they resume before the copy's state changes are reset.
            TransactionManagerInstance.PauseTransaction();
            ColorArrangementData newCa;
            if (!IsStandAlone)
            {
                // An embedded arrangement is cloned inside the same project: a new entry of equal
                // size is created and filled by CopyTo, which also copies id and key.
                newCa = patternProject.ColorArrangementCollection.CreateColorArrangement();
                newCa.Create(stateData.NrOfNeedles, stateData.NrOfRows);
                CopyTo(newCa);
            }
            else
            {
                // A stand-alone arrangement is cloned by writing its whole project to an XML node
                // under the latest schema and loading that node into a new arrangement with its
                // own project.
                StorageSchema tmpSchema = new StorageSchema();
                tmpSchema.LoadLatestSchema();
                YElement xmlClone = new YElement("Clone");
                // Usage counts are refreshed before saving so the saved XML carries current
                // reference information.
                StateData.UpdateUsedInformation(); //Update UsedInformation to save it.
                patternProject.Save(tmpSchema, xmlClone);
                newCa = new ColorArrangementData();
                newCa.PatternProject.Load(xmlClone);    //switch to LoadingState = true
                newCa.StateData.UpdateUsedInformation();
            }

            TransactionManagerInstance.ResumeTransaction();
            // The copy's state starts with no recorded changes, whichever branch created it.
            newCa.StateData.ResetChanges();
            return newCa;
        }

        /// <summary>
        /// Copies the contents to specified target color arrangement.
        /// </summary>
        /// <param name="targetColorArrangement">The target color arrangement.</param>
        void IColorArrangementData.CopyTo(IColorArrangementData targetColorArrangement)
        {
            // Sets the loading flag around the copy, so the target's setters record no undo tasks
            // and do not mark any project as modified.
            IoStatus.IsLoadingOrCloningActive = true;
            CopyTo((ColorArrangementData)targetColorArrangement);
            StateData.UpdateUsedInformation();
            IoStatus.IsLoadingOrCloningActive = false;
        }

        /// <summary>
        /// Copies the contents to specified target color arrangement.
        /// </summary>
        public void CopyTo([NotNull] ColorArrangementData targetColorArrangement)
        {
            // State content goes first and the target's usage counts are rebuilt from it before
            // ids are copied.
            stateData.CopyContent(targetColorArrangement.stateData, true);
            targetColorArrangement.stateData.UpdateUsedInformation();
            targetColorArrangement.stateData.Id = stateData.Id;
            // Id and key are written to the target's fields, so they change without undo tasks or
            // events, while the next two values go through the setters and can fire Changed on the
            // target.
            targetColorArrangement.id = id;
            targetColorArrangement.key = key;
            targetColorArrangement.NumberDesignRowsForStart = numberDesignRowsForStart;
            targetColorArrangement.IsWarpSupported = isWarpSupported;
            tableRowRangeMark.CopyTo(targetColorArrangement.tableRowRangeMark);
            metaData.CopyTo(targetColorArrangement.metaData);
            // Marks the target's thumbnail dirty so its picture is rebuilt from the copied state.
            targetColorArrangement.UpdateThumbnail();
        }

        ITableRefRowRangeMark IColorArrangementData.TableRowRangeMark => tableRowRangeMark;

        /// <summary>
        /// Typed access to the same marks object exposed through ITableRefRowRangeMark.
        /// </summary>
        [NotNull]
        internal TableRefRowRangeMark TableRowRangeMark => tableRowRangeMark;
        
        /// <summary>
        /// Determines whether this instance has used row range marks.
        /// </summary>
        public bool HasUsedRowRangeMarks => stateData.Rows.Any(rowData => !rowData.IsDefault(ControlDataKind.RowRangeMarks));

        /// <summary>
        /// Gives the arrangement a new identity: provenance flags are cleared, Id is replaced (undo
        /// task and Changed event), Variant and history are updated, and the color is optionally
        /// derived from the new id.
        /// </summary>
        public void ChangeIdentity(bool changeColor = true, Guid? newGuid = null)
        {
            metaData.Name = metaData.Name; // add old name/id  to list of other used names
            metaData.IsFirmware = false;
            metaData.IsFromDb = false;
            metaData.IsOutOfDate = false;
            metaData.IsHiddenCps = false;
            metaData.IsHiddenCpsDesign = false;
            if (!changeColor)
            {
                // When the caller wants to keep the color but the repository already holds an item
                // with the current id, the color is forced to change.
                IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
                if (repositoryProvider.GetItem(id) != null)
                {
                    // because the item cannot be saved in the database with the Id (GUID) from database, we must reset the Id.  
                    changeColor = true;
                }
            }
            // Uses the given Guid if one was passed, otherwise a new one; passing the current id
            // leaves Id unchanged because the setter ignores equal values.
            Id = newGuid != null ? (Guid)newGuid : Guid.NewGuid();
            metaData.Variant = DateTime.Now.ToFileTime();
            metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.IdChanged));
            if (changeColor)
            {
                // Reads the id field, which the setter above has already updated, so the color
                // matches the new identity; with changeColor false and no repository item the old
                // color stays.
                metaData.Color = id.ToColor();
            }
        }

        /// <summary>
        /// Changes the identity. Used by MA Element Editor
        /// </summary>
        public void ChangeIdentityByLocalEdit()
        {
            // A lighter identity change: a new Guid and Variant only, with no history entry, no
            // flag resets and no forced color.
            Id = Guid.NewGuid();
            metaData.Variant = DateTime.Now.ToFileTime();
        }

        public void UpdateThumbnail()
        {
            // Only marks the thumbnail dirty; the picture itself is made in
            // OnUpdateThumbnailRequest when the thumbnail raises its request.
            metaData.Thumbnail.SetDirty();
        }

        /// <summary>
        /// Renders the current state data to a 128 by 128 bitmap and stores its bytes as the meta
        /// data thumbnail; the renderer is disposed when done.
        /// </summary>
        private void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
        {
            using (var thumb = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>())
            {
                thumb.SetStateAndFilter(stateData, null);
                WriteableBitmap bmp = thumb.CreateThumbnail(128, 128);
                metaData.Thumbnail.ThumbnailData = bmp.ToByteArray();
            }
        }

        /// <summary>
        /// Raises changedEvent with this instance as sender and the changed property as argument.
        /// </summary>
        private void FireChangeEvent(ColorArrangementDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<ColorArrangementDataProperties>(property));
        }

        /// <summary>
        /// Restores the specified memento.
        /// </summary>
        /// <param name="dataTaskRef">The memento.</param>
        /// <param name="processType">Type of the revert process.</param>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Task references for other property types are ignored, while an unknown
            // ColorArrangementDataProperties value throws.
            if (dataTaskRef.Property is ColorArrangementDataProperties property)
            {
                switch (property)
                {
                    case ColorArrangementDataProperties.Id:
                        // Undo takes OldValue, any other process type takes NewValue; for example,
                        // a Key change from 5 to 7 is undone by setting Key back to 5 through the
                        // normal setter.
                        Id = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    case ColorArrangementDataProperties.Key:
                        Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case ColorArrangementDataProperties.NumberDesignRowsForStart:
                        NumberDesignRowsForStart = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case ColorArrangementDataProperties.IsWarpSupported:
                        IsWarpSupported = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Nothing is recorded when the state data does not allow undo, during load or clone,
            // or when no transaction manager instance exists.
            if (stateData.IsUndoAbility && !IoStatus.IsLoadingOrCloningActive)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        /// <summary>
        /// Gets the working directory.
        /// </summary>
        public string WorkingDirectory => patternProject.WorkingDirectory;

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="isModifyHistory">if set to <c>true</c> the modification history is extended.</param>
        /// <returns></returns>
        public bool SaveFile(string fileName, IStorageSchema schema, bool isModifyHistory)
        {
            // Check if colorarrangement is a stand alone element
            if (patternProject.ProjectKind != PatternProjectKind.ColorArrangement)
            {
                // Only a stand-alone arrangement owns its file; an embedded one is saved as part
                // of its project and returns false here.
                return false;
            }

            // If not create Directory
            if (!Directory.Exists(WorkingDirectory))
            {
                // The working directory is the staging area: Project.xml and metablock.xml are
                // written there and then zipped, so it must exist before anything is saved.
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            // Save History
            if (isModifyHistory)
            {
                // Saving with isModifyHistory adds a Changed entry before the XML is built, so the
                // entry is part of the written file.
                metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
            }

            // The arrangement counts as a file item from now on, even if a later step of this save
            // fails.
            metaData.IsFromDb = false;
            // Set xml document
            YDocument doc = new YDocument();
            doc.WriteHeader();
            // Add CA
            try
            {
                // A failure while building the project XML returns false before any file on disk
                // is touched.
                doc.Root.Add(patternProject.Save(schema, new YElement("CA")));
            }
            catch
            {
                return false;
            }

            // save project to working directory
            string projectInfoPathname = WorkingDirectory + "Project.xml";
            // WorkingDirectory is joined by plain concatenation, so it must end with a path
            // separator for the file to land inside it.
            doc.Save(projectInfoPathname);
            // Save metablock
            CreateMetaBlock(schema).Save(WorkingDirectory + "metablock.xml");

            // save working directory to file name
            try
            {
                #region if file exists and feature is enabled the file is backupped

                // With the backup feature on, the old file becomes fileName.bak, replacing an
                // older backup; otherwise the old file is simply deleted before the new archive is
                // written.
                if (File.Exists(fileName))
                {
                    if (Features.IsFeatureEnabled(FeatureKind.CaFileBackup))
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

                #endregion

                // FileMode.Create truncates or creates the file, and every top-level file of the
                // working directory except those named lock is added under its bare file name.
                using (FileStream stream = File.Open(fileName, FileMode.Create))
                {
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
                    {
                        // Filter the lock-File
                        foreach (string file in Directory.GetFiles(WorkingDirectory).Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
                        {
                            // Fastest compression is used for each entry; subdirectories of the
                            // working directory are not included because only GetFiles is used.
                            archive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any file or zip error is traced and reported as false, and the project stays
                // marked as modified.
                Trace.TraceError(e.ToString());
                return false;
            }
            
            // The modified mark is cleared only after the archive was written completely.
            patternProject.ResetModify();
            
            return true;
        }

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="stream">The stream what the file is saved in.</param>
        /// <param name="createMetaBlock">if set to <c>true</c> [create meta block].</param>
        /// <param name="addHistory">save doesn't change Modification History.</param>
        /// <returns></returns>
        public bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
        {
            // Check if colorarrangement is a stand alone element
            if (patternProject.ProjectKind != PatternProjectKind.ColorArrangement)
            {
                // Same stand-alone rule as SaveFile; errors after this point are not caught and
                // reach the caller.
                return false;
            }

            // If not create Directory
            if (!Directory.Exists(WorkingDirectory))
            {
                DirectoryEx.CreateLockedDirectory(WorkingDirectory);
            }

            // Save History
            if (createMetaBlock && addHistory)
            {
                // A history entry is added only when both a meta block is written and history is
                // wanted, so addHistory alone has no effect without createMetaBlock.
                metaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
            }

            // Set xml document
            YDocument doc = new YDocument();
            doc.WriteHeader();
            // Add CA
            doc.Root.Add(patternProject.Save(schema, new YElement("CA")));

            // save project to working directory
            string projectInfoPathname = WorkingDirectory + "Project.xml";
            // Project.xml is rewritten in the working directory on every call, so the archive
            // below always holds the current project.
            doc.Save(projectInfoPathname);
            
            // Save metablock
            if (createMetaBlock)
            {
                // Without a meta block request, a metablock.xml already in the working directory
                // from an earlier save is still zipped, since every file there except lock is
                // taken.
                CreateMetaBlock(schema).Save(WorkingDirectory + "metablock.xml");
            }

            // The archive is built in memory so that disposing ZipArchive writes its central
            // directory before the bytes are taken; the target stream then gets the complete
            // archive in one write.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(memoryStream, ZipArchiveMode.Create))
                {
                    // Filter the lock-File
                    foreach (string file in Directory.GetFiles(WorkingDirectory).Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
                    }
                }

                // Unlike SaveFile, this method does not reset the project's modified mark.
                var array = memoryStream.ToArray();
                stream.Write(array, 0, array.Length); 
                return true;
            }
        }

        /// <summary>
        /// Loads the specified project.
        /// </summary>
        /// <returns></returns>
        public bool LoadFile(string filename)
        {
            // A missing file returns false before the working directory is created or touched.
            if (!File.Exists(filename))
            {
                return false;
            }

            // Every archive entry is extracted by its bare name into the working directory,
            // overwriting files of the same name, so folder paths inside the archive are
            // flattened.
            DirectoryEx.CreateLockedDirectory(WorkingDirectory);

            using (ZipArchive archive = ZipFile.OpenRead(filename))
            {
                foreach (ZipArchiveEntry zipArchiveEntry in archive.Entries)
                {
                    zipArchiveEntry.ExtractToFile(WorkingDirectory + zipArchiveEntry.Name, true);
                }
            }

            var projectInfoPathname = WorkingDirectory + "Project.xml";

            // An archive without Project.xml is not a valid arrangement file; the extracted files
            // stay in the working directory.
            if (!File.Exists(projectInfoPathname))
            {
                return false;
            }

            // The loading flag suppresses undo tasks and modified marking. It is cleared again on
            // every way out, an exception thrown during load included.
            IoStatus.IsLoadingOrCloningActive = true;

            try
            {
            // A failed project load clears the flag and returns false; the finally block below
            // clears it again on that path and on exceptions.
            if (!patternProject.Load(YDocument.Load(projectInfoPathname).Root))
            {
                IoStatus.IsLoadingOrCloningActive = false;
                return false;
            }

            // Usage counts are rebuilt from the loaded state data, because the load itself ran
            // with undo and modified marking muted.
            stateData.UpdateUsedInformation();

            // In normal start-up the loaded file is checked and named; in recovery mode only the
            // original file path is restored.
            if (!StartupArguments.IsOption(StartOptions.Recovery))
            {
                StorageSchema storageSchema = new StorageSchema();
                // Both version strings are parsed with invariant culture, allowing a sign and a
                // decimal point; for example, a file at 4.2 read by software whose latest schema
                // is 4.1 gets a warning message, but loading still succeeds.
                if (storageSchema.LoadSchema(patternProject.MetaData.LoadedSchemaVersion))
                {
                    if (double.Parse(patternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(storageSchema.LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                    {
                        //Schema version is newer than Schema version of current SW.
                        EvidenceMessageOutput message = new EvidenceMessageOutput(string.Format(TranslationManager.Translation["PatternProject_MsgBox_LoadNewerSchema"].ToString(), patternProject.MetaData.LoadedSchemaVersion), false);
                        patternProject.AddOutputMessage(message);
                    }
                }

                // The name follows the file name when the file comes from a new path and is not an
                // .shca file; loading Red.scaf from another folder, for example, renames the
                // arrangement to Red.
                if (metaData.FilePath != filename && Path.GetExtension(filename).ToLower() != ".shca")
                {
                    metaData.Name = Path.GetFileNameWithoutExtension(filename);
                }

                // FilePath and IsFromDb are set after naming, so the path comparison above uses
                // the previous path.
                metaData.FilePath = filename;
                metaData.IsFromDb = false;

                // Loading successfully -> RevertState.Changed = false
                patternProject.ResetModify();
            }
            else
            {
                // The recovery file written by SaveTopLevelDataOnFailure holds the original path,
                // so the recovered arrangement points back to the file it came from.
                string recPathname = ApplicationSettings.Directories.TempDirectory + "colorarrangement" + ".rec";
                if (File.Exists(recPathname))
                    metaData.FilePath = File.ReadAllText(recPathname);
            }
            }
            finally
            {
                IoStatus.IsLoadingOrCloningActive = false;
            }

            return true;
        }

        /// <summary>
        /// Loads the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public bool LoadFromFileStream(Stream stream)
        {
            // The working directory is created even though this method reads Project.xml straight
            // from the archive and extracts nothing to disk.
            DirectoryEx.CreateLockedDirectory(WorkingDirectory);

            // The stream is rewound first, so it must support seeking and may already have been
            // read or written.
            stream.Seek(0, SeekOrigin.Begin);
            using (ZipArchive archive = new ZipArchive(stream))
            {
                // Only Project.xml is used; a meta block or other entries in the archive are
                // ignored, and when there is no Project.xml entry nothing is loaded and the method
                // still returns true.
                ZipArchiveEntry projectInfoEntry = archive.Entries.FirstOrDefault(entry => entry.Name == "Project.xml");
                if (projectInfoEntry != null)
                {
                    Stream projectEntrySteam = projectInfoEntry.Open();

                    IoStatus.IsLoadingOrCloningActive = true;

                    try
                    {
                    if (!patternProject.Load(YDocument.Load(projectEntrySteam).Root))
                    {
                        IoStatus.IsLoadingOrCloningActive = false;
                        return false;
                    }

                    // Usage counts are rebuilt from the loaded state before the loading flag is
                    // cleared in the finally block.
                    stateData.UpdateUsedInformation();
                    }
                    finally
                    {
                        IoStatus.IsLoadingOrCloningActive = false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Saves the top level data on failure.
        /// </summary>
        public string SaveTopLevelDataOnFailure()
        {
            // Saves to a fixed temporary colorarrangement.scaf under the latest schema without a
            // history entry and writes the current file path to colorarrangement.rec, which
            // LoadFile reads back in recovery mode.
            IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            schema.LoadLatestSchema();

            string directory = ApplicationSettings.Directories.TempDirectory;
            string projectFilename = directory + "colorarrangement" + ".scaf";
            SaveFile(projectFilename, schema, false);
            File.WriteAllText(ApplicationSettings.Directories.TempDirectory + "colorarrangement" + ".rec", metaData.FilePath);

            return projectFilename;
        }

        /// <summary>
        /// Saves the color arrangement into the specified node.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="targetNode">The target node.</param>
        /// <returns>The target node or null if nothing was written.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema that does not know this data set returns -1, and then nothing is written
            // and null is returned.
            int version = schema[StorageDataIdentifier.dataset317];
            if (version == -1)
            {
                return null;
            }

            // Schema and minimal software version attributes are written only for a stand-alone
            // arrangement, because an embedded one is covered by its project's root node.
            if (patternProject.ProjectKind == PatternProjectKind.ColorArrangement)
            {
                targetNode.SetAttributeValue("schema", schema.SchemaVersion);
                targetNode.SetAttributeValue("mssv", schema.MinimalSupportedSoftwareVersion);
            }

            // With firmware editing rights a firmware arrangement has its default control data
            // reset to transparent before writing; this changes the live state data, not only the
            // output.
            if (AccessSecurity.IsRightGranted(SecurityRights.EditFirmware) && metaData.IsFirmware)
            {
                stateData.DefaultControlData.ResetAllToTransparent();
            }

            switch (version)
            {
                // Versions 3 and 4 share one layout; default values are left out, so for example a
                // key of 0 writes no t1 and an arrangement without warp support writes no t3.
                case 3:
                case 4:
                    if (id != Guid.Empty)
                    {
                        targetNode.SetAttributeValue("t0", id);
                    }

                    if (key.Key != 0)
                    {
                        targetNode.SetAttributeValue("t1", (int)key.Key);
                    }

                    if (numberDesignRowsForStart != 0)
                    {
                        targetNode.SetAttributeValue("t2", (int)numberDesignRowsForStart);
                    }

                    if (isWarpSupported)
                    {
                        targetNode.SetAttributeValue("t3", isWarpSupported);
                    }

                    // Meta data and state data are always added as n0 and n1; row range marks are
                    // added as n2 only when there is at least one.
                    targetNode.Add(metaData.Save(schema, new YElement("n0")));
                    targetNode.Add(stateData.Save(schema, new YElement("n1")));

                    if (tableRowRangeMark.Count > 0)
                    {
                        YElement rowRangeMarkNode = tableRowRangeMark.Save(schema, new YElement("n2"));
                        targetNode.Add(rowRangeMarkNode);
                    }

                    // The version attribute v is written whenever anything else was written, which
                    // is what Load checks first.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    break;
                default:
                    // Any other version number from the schema is reported as an exception naming
                    // this type and the version.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // Since v accompanies any written content, a node without attributes here means
            // nothing was produced at all, and null tells the caller to skip it.
            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        bool IDataContract.Load(YElement node)
        {
            // The loading flag is set for the whole load so setters called while reading record no
            // undo tasks and do not mark the project.
            IoStatus.IsLoadingOrCloningActive = true;
            bool result = Load(node);
            IoStatus.IsLoadingOrCloningActive = false;
            return result;
        }

        /// <summary>
        /// Loads the color arrangement from the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        internal bool Load(YElement node)
        {
            // A missing version attribute is an error and returns false; versions 1 to 4 load the
            // same attributes and elements and differ only in the conversions that follow.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                case 2:
                    if (!LoadAttributes(node) || !LoadElements(node))
                    {
                        return false;
                    }

                    // Version 1 and 2 data may carry no row range marks; in that case a template
                    // fills them.
                    if (tableRowRangeMark.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(tableRowRangeMark);
                    }

                    // The transparent needle action pass runs before the cleanup pass for versions
                    // 1 and 2; version 3 gets only this pass, and version 4 none.
                    ConvertCaToTransparentNeedleActions();
                    ConvertCaCleanupSymbolIdAndNeedleActions();
                    break;
                case 3:
                    if (!LoadAttributes(node) || !LoadElements(node))
                    {
                        return false;
                    }

                    ConvertCaToTransparentNeedleActions();
                    break;
                case 4:
                    if (!LoadAttributes(node) || !LoadElements(node))
                    {
                        return false;
                    }
                    break;
                default:
                    // An unknown version is reported as a non-fatal error and the method returns
                    // true without having read anything from the node.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }

        private bool LoadAttributes(YElement node)
        {
            // Each attribute is read once; every handled case either continues or returns, so only
            // unknown attribute kinds reach the warning at the end of the loop.
            for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
            {
                switch (kind)
                {
                    // These are written by Save for versioning and stand-alone files and carry no
                    // arrangement data, so they are skipped.
                    case XmlKind.v:
                    case XmlKind.schema:
                    case XmlKind.mssv:
                        continue;
                    case XmlKind.t0:
                        // An unreadable or invalid GUID is fatal and returns false; Guid.TryParse
                        // sets id to Guid.Empty when parsing fails.
                        if (node.AttribIteratorValue(out string guidText) && Guid.TryParse(guidText, out id))
                        {
                            continue;
                        }

                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                        return false;
                    case XmlKind.t1:
                        // A bad key, row count or warp value is recorded as an error, but loading
                        // goes on, while a bad GUID stops it.
                        if (!node.AttribIteratorValue(out key))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    case XmlKind.t2:
                        if (!node.AttribIteratorValue(out numberDesignRowsForStart))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    case XmlKind.t3:
                        if (!node.AttribIteratorValue(out isWarpSupported))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                }

                // Unknown attributes are kept out of the data and noted as ignored values in the
                // file report.
                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
            }

            return true;
        }

        /// <summary>
        /// Child nodes are read in document order; any failing child aborts the whole load, and
        /// unknown nodes only add a warning.
        /// </summary>
        private bool LoadElements(YElement node)
        {
            YElement element;
            XmlKind kind = node.ElementIteratorXmlKindFirst(out element);
            for (; kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
            {
                switch (kind)
                {
                    case XmlKind.n0:
                        if (!metaData.Load(element))
                        {
                            return false;
                        }
                        continue;
                    case XmlKind.n1:
                        if (!stateData.Load(element))
                        {
                            return false;
                        }

                        // The loaded state data is bound to this arrangement again, as after
                        // Create.
                        stateData.Presenter = this;
                        continue;
                    case XmlKind.n2:
                        if (!tableRowRangeMark.Load(element))
                        {
                            return false;
                        }
                        continue;
                }

                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
            }

            return true;
        }

        /// <summary>
        /// Removes the color arrangement backup file.
        /// </summary>
        internal void RemoveColorArrangementBackupFile()
        {
            // The backup file name contains the current key, so only the file belonging to the key
            // in use now is deleted.
            if (File.Exists(WorkingDirectory + TemporaryFileName))
            {
                File.Delete(WorkingDirectory + TemporaryFileName);
            }
        }

        /// <summary>
        /// The key's string form is part of the name, so each key has its own backup file in the
        /// working directory.
        /// </summary>
        private string TemporaryFileName => "ColorArrangeElementData_" + key + ".xml";

        /// <summary>
        /// Creates the meta block.
        /// </summary>
        /// <returns></returns>
        private ColorArrangementMetaBlock CreateMetaBlock(IStorageSchema schema)
        {
            // Size comes from the state data and the schema version from the schema, so a meta
            // block always describes the arrangement as it is saved now.
            ColorArrangementMetaBlock metaBlock = new ColorArrangementMetaBlock
            {
                FileSchema = schema.SchemaVersion,
                StreamLock = Phx.Components.Data.PatternData.PatternProject.SchemaLock.StoryStreamLockName,
                Width = stateData.NrOfNeedles,
                Height = stateData.NrOfRows
            };

            metaBlock.Application = "CREATE PLUS";
            // The first and last history entries give the creation and last-change details; with
            // an empty history these fields stay unset.
            var first = metaData.ModificationHistory.FirstOrDefault();

            if (first != null)
            {
                metaBlock.FirstProcessor = first.Processor;
                metaBlock.FirstTimestamp = first.Timestamp;
                metaBlock.FirstVersion = first.Version;
                metaBlock.FirstModification = first.Modification;
            }

            var last = metaData.ModificationHistory.LastOrDefault();

            if (last != null)
            {
                metaBlock.LastProcessor = last.Processor;
                metaBlock.LastTimestamp = last.Timestamp;
                metaBlock.LastVersion = last.Version;
                metaBlock.LastModification = last.Modification;
            }

            // Renders the state at 1000 by 1000, encodes it as interlaced PNG, reads it back
            // through System.Drawing and stores the result as JPEG data through ImageAsJpeg.
            void createThumbnail()
            {
                IRasterImageThumbnail thumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
                if (thumbnail != null)
                {
                    thumbnail.SetStateAndFilter(stateData, null);
                    WriteableBitmap bitmap = thumbnail.CreateThumbnail(1000, 1000);
                    PngBitmapEncoder encoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.On };
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    using (MemoryStream imageStream = new MemoryStream())
                    {
                        encoder.Save(imageStream);
                        imageStream.Seek(0, SeekOrigin.Begin);
                        metaBlock.Thumbnail = FileMetaBlock.ImageAsJpeg(System.Drawing.Image.FromStream(imageStream));
                    }

                    // The renderer is disposed here; if the dependency factory returns none, the
                    // meta block gets no rendered picture.
                    thumbnail.Dispose();
                }
            }

            // Three thumbnail sources in order: a user-defined thumbnail, else custom meta data
            // bytes under MetaBlockThumbnailForSaveToStream, else a fresh rendering of the state
            // data.
            if (!metaData.Thumbnail.IsUserDefined)
            {
                #region Image From CustomMetaData

                var customMetaData = this.MetaData.GetCustomMetaData("MetaBlockThumbnailForSaveToStream")?.Value as byte[];

                if (customMetaData != null)
                {
                    metaBlock.Thumbnail = customMetaData;
                }

                #endregion

                #region Image From ColorArrangment Data

                else
                {
                    // Rendering needs the UI thread: it runs directly when there is no dispatcher
                    // or the caller is already on that thread, otherwise Dispatcher.Invoke runs it
                    // there and waits for it to finish.
                    if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
                        createThumbnail();
                    else
                        ApplicationSettings.UIDispatcher.Invoke(new Action(createThumbnail));
                }

                #endregion 
            }
            else
            {
                // A user-defined thumbnail without data leaves the meta block without a picture;
                // one with data is re-encoded as JPEG whatever its stored size.
                if (metaData.Thumbnail.ThumbnailData != null)
                {
                    using (MemoryStream ms = new MemoryStream(metaData.Thumbnail.ThumbnailData))
                    {
                        // Dealing for different thumbnail size.
                        metaBlock.Thumbnail = FileMetaBlock.ImageAsJpeg(System.Drawing.Image.FromStream(ms));
                    }
                }
            }
            return metaBlock;
        }

        /// <summary>
        /// Converts the CA needle actions to new transparent needle actions.
        /// </summary>
        public void ConvertCaToTransparentNeedleActions()
        {
            // Without a repeat row or a search row the pass returns and leaves all rows unchanged;
            // the alternative excess width row is optional.
            ColorArrangementStateData stateData = StateData;
            // try to get repeat row
            IRowData repeatRow = stateData.Rows.FirstOrDefault(row => row.IsRepeatRow());
            if (repeatRow == null) 
            {
                return;
            }
            IRowData searchRow = stateData.Rows.FirstOrDefault(row => row.IsSearchRow());
            if (searchRow == null) 
            {
                return;
            }
            IRowData alternativeExcessWidthRow = stateData.Rows.FirstOrDefault(row => row.IsAlternativeExcessWidthRow());

            // The segment helper reports, per needle column, whether it belongs to a color,
            // reference or pattern border segment; the arrays are indexed by column below.
            ICASegments caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
            caSegments.Init(stateData.ColorArrangement);
            bool[] completeColorColumnInfos = caSegments.GetCompleteColorColumnInfos();
            bool[] completeReferenceColumnInfos = caSegments.GetCompleteReferenceColumnInfos();
            bool[] completePatternBorderColumnInfos = caSegments.GetCompletePatternBorderColumnInfos();
            SymbolId[] internalSymbolIdBufferRepeatRowOnly;
            // The repeat row's symbols are read once and checked by column later, whichever row is
            // being processed.
            repeatRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out internalSymbolIdBufferRepeatRowOnly);
            SymbolId[] repeatSymbolIds = new SymbolId[]
                { SymbolId.Symbol1_Rep_nm, SymbolId.Symbol1_Rep_unm, SymbolId.Symbol2_Rep_unm, SymbolId.Symbol3_Rep_nm, SymbolId.Symbol3_Rep_unm, SymbolId.Symbol4_Rep_unm};
            // A row with any of these symbols, or with any transfer needle action on either bed,
            // counts as a row with transfers.
            SymbolId[] symbolIdsForTransfer = new SymbolId[]
                {
                    SymbolId.Border_Knitting_L, 
                    SymbolId.Border_Knitting_R,
                    SymbolId.Border2_Knitting_L,
                    SymbolId.Border2_Knitting_R,
                    SymbolId.Warning_symbol_knitting_L_V3,
                    SymbolId.Warning_symbol_knitting_L2_V3,
                    SymbolId.Warning_symbol_knitting_L3_V3,
                    SymbolId.Warning_symbol_knitting_R_V3,
                    SymbolId.Warning_symbol_knitting_R2_V3,
                    SymbolId.Warning_symbol_knitting_R3_V3
                };

            foreach (IRowData rowData in stateData.Rows)
            {
                // get needle action operators
                // only call one of the member of NeedleDataKind.NeedleActionFront, NeedleDataKind.NeedleActionRear because both change the undo tasks.
                INeedleDataNeedleActionFrontRw needleActionFrontNew = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                NeedleActionId[] needleActionIdFront = needleActionFrontNew.OpenDirectData();
                INeedleDataNeedleActionRearRw needleActionRearNew = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                NeedleActionId[] needleActionIdRear = needleActionRearNew.OpenDirectData();

                // symbol id operator
                INeedleDataSymbolIdRw symbolNew = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                SymbolId[] needleSymbolIdBufferNew = symbolNew.OpenDirectData();

                // color operators
                rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorIndexFrontBuffer);
                rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colorIndexRearBuffer);
                
                // KE operators
                rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeyBuffer);

                // The repeat row itself is never changed by this pass.
                if (rowData.RowIndex != repeatRow.RowIndex)
                {
                    bool isSearchRow = rowData.RowIndex == searchRow.RowIndex;
                    bool isAlternativeExcessWidthRow = alternativeExcessWidthRow != null && rowData.RowIndex == alternativeExcessWidthRow.RowIndex;

                    // the search row, the alternative excess width row and rows without any transfer symbol or transfer needle action
                    bool rowHasNoTransferNeedleActions = isSearchRow || isAlternativeExcessWidthRow || (!needleSymbolIdBufferNew.Any(symbolId => symbolIdsForTransfer.Contains(symbolId)) && !needleActionIdFront.Any(action => action.IsTransfer()) && !needleActionIdRear.Any(action => action.IsTransfer()));
                    
                    // check if there are any multi color symbols other than 3000, so we know
                    // whether all symbols must be converted to symbol 3000 (per design on)
                    bool hasMulticolorSymbolIdExceptSymbol3000 = false;
                    // Counts converted symbols per reference column; used to decide whether a row
                    // carries more than one multicolor symbol.
                    Dictionary<SymbolId, ushort> multicolorSymbolCounter = new Dictionary<SymbolId, ushort>();

                    // First pass over the row's reference columns only; cells that are empty or
                    // DO_NOT_KNIT are skipped.
                    for (int column = 0; column < stateData.NrOfNeedles; column++)
                    {
                        if (completeReferenceColumnInfos[column])
                        {
                            int symbolColor = 0;
                            SymbolId convertedSymbolId = SymbolId.Empty;
                            if (needleSymbolIdBufferNew[column] != SymbolId.Empty && needleSymbolIdBufferNew[column] != SymbolId.DO_NOT_KNIT)
                            {
                                // Every error symbol in these ranges and single values counts as
                                // Symbol3000_Yarn_VI_Warning.
                                if ((needleSymbolIdBufferNew[column] >= SymbolId.ColorError_nm && needleSymbolIdBufferNew[column] <= SymbolId.WrongScaleError_nm) || (needleSymbolIdBufferNew[column] >= SymbolId.DesignNotSendingError_nm && needleSymbolIdBufferNew[column] <= SymbolId.MemUnitNotSenError_nm) || (needleSymbolIdBufferNew[column] >= SymbolId.StitchOverflowError_nm && needleSymbolIdBufferNew[column] <= SymbolId.NeedleFrontError_nm) || (needleSymbolIdBufferNew[column] >= SymbolId.NeedlesRemovedError_nm && needleSymbolIdBufferNew[column] <= SymbolId.CommunicationErrFeederPCConvSWError_nm) || (needleSymbolIdBufferNew[column] >= SymbolId.FeederNotConvincedError_nm && needleSymbolIdBufferNew[column] <= SymbolId.ChMemUnitNotSenError_nm) || (needleSymbolIdBufferNew[column] >= SymbolId.SleepModeError_nm && needleSymbolIdBufferNew[column] <= SymbolId.NotAllBlockRepEndsAtLaError_nm) || (needleSymbolIdBufferNew[column] == SymbolId.PlatternError_nm || needleSymbolIdBufferNew[column] == SymbolId.WrongColorError_nm || needleSymbolIdBufferNew[column] == SymbolId.WrongBlockError_nm || needleSymbolIdBufferNew[column] == SymbolId.DesignNotFoundError_nm))
                                {
                                    convertedSymbolId = SymbolId.Symbol3000_Yarn_VI_Warning;
                                }
                                else
                                {
                                    // A multicolor symbol is mapped by its offset from its range's
                                    // first symbol onto the Symbol3000 range; for example,
                                    // Symbol5000_Yarn_IIb_Warning plus 5 gives an offset of 5 and
                                    // counts as Symbol3000_Yarn_VI_Warning plus 5.
                                    if (needleSymbolIdBufferNew[column] >= SymbolId.Symbol3000_Yarn_VI_Warning && needleSymbolIdBufferNew[column] <= SymbolId.Symbol3999_Yarn_VI_Warning_plated)
                                    {
                                        symbolColor = (ushort)needleSymbolIdBufferNew[column] - (ushort)SymbolId.Symbol3000_Yarn_VI_Warning;
                                    }
                                    else if (needleSymbolIdBufferNew[column] >= SymbolId.Symbol5000_Yarn_IIb_Warning && needleSymbolIdBufferNew[column] <= SymbolId.Symbol5999_Yarn_IIb_Warning_plated)
                                    {
                                        symbolColor = (ushort)needleSymbolIdBufferNew[column] - (ushort)SymbolId.Symbol5000_Yarn_IIb_Warning;
                                    }
                        
                                    else if (needleSymbolIdBufferNew[column] >= SymbolId.Symbol7000_Yarn_VII_Warning && needleSymbolIdBufferNew[column] <= SymbolId.Symbol7999_Yarn_VII_Warning_plated)
                                    {
                                        symbolColor = (ushort)needleSymbolIdBufferNew[column] - (ushort)SymbolId.Symbol7000_Yarn_VII_Warning;
                                    }
                                    else if (needleSymbolIdBufferNew[column] >= SymbolId.Symbol9000_Yarn_9_Warning && needleSymbolIdBufferNew[column] <= SymbolId.Symbol_9999_Reserved)
                                    {
                                        symbolColor = (ushort)needleSymbolIdBufferNew[column] - (ushort)SymbolId.Symbol9000_Yarn_9_Warning;
                                    }
                                    else if (needleSymbolIdBufferNew[column] >= SymbolId.Symbol6000_Yarn_VI_PCO && needleSymbolIdBufferNew[column] <= SymbolId.Symbol6999_Yarn_VI_PCO_plated)
                                    {
                                        symbolColor = (ushort)needleSymbolIdBufferNew[column] - (ushort)SymbolId.Symbol6000_Yarn_VI_PCO;
                                    }
                                    else if (needleSymbolIdBufferNew[column] >= SymbolId.Symbol10000_Yarn_X_Warning && needleSymbolIdBufferNew[column] <= SymbolId.Symbol10999_Yarn_X_Warning_plated)
                                    {
                                        symbolColor = (ushort)needleSymbolIdBufferNew[column] - (ushort)SymbolId.Symbol10000_Yarn_X_Warning;
                                    }

                                    // An offset of zero, meaning the first symbol of any range, is
                                    // not counted at all, so only error symbols add to the
                                    // Symbol3000_Yarn_VI_Warning count.
                                    if (symbolColor != 0)
                                    {
                                        convertedSymbolId = (SymbolId)(ushort)((ushort)SymbolId.Symbol3000_Yarn_VI_Warning + symbolColor);
                                    }
                                }

                                if (convertedSymbolId != SymbolId.Empty)
                                {
                                    if (!multicolorSymbolCounter.ContainsKey(convertedSymbolId))
                                    {
                                        multicolorSymbolCounter.Add(convertedSymbolId, 1);
                                    }
                                    else
                                    {
                                        multicolorSymbolCounter[convertedSymbolId] += 1;
                                    }

                                    // The flag becomes true once two different converted symbols
                                    // were seen, or Symbol3000_Yarn_VI_Warning twice; for example,
                                    // offsets 2 and 4 set it, but offset 2 from two different
                                    // ranges gives one key counted twice and leaves it false.
                                    if (multicolorSymbolCounter.Count > 1)
                                    {
                                        hasMulticolorSymbolIdExceptSymbol3000 = true;
                                    }
                                    else if (multicolorSymbolCounter.ContainsKey(SymbolId.Symbol3000_Yarn_VI_Warning) && multicolorSymbolCounter[SymbolId.Symbol3000_Yarn_VI_Warning] > 1)
                                    {
                                        hasMulticolorSymbolIdExceptSymbol3000 = true;
                                    }

                                    if (hasMulticolorSymbolIdExceptSymbol3000)
                                    {
                                        // Once the flag is set no further column can change it, so
                                        // the scan stops early.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // true while the current reference segment carries a symbol
                    bool referenceSegmentHasSymbol = false;
                    
                    // declare all variables needed
                    bool frontNeedleActionChanged = false;
                    // Per-row change flags; each one decides whether its buffer is committed and
                    // written back to the row.
                    bool rearNeedleActionChanged = false;
                    bool symbolIdChanged = false;

                    // Second pass over every column of the row; column 0, the search row, the
                    // alternative excess width row and reference columns are handled before the
                    // remaining columns.
                    for (int column = 0; column < stateData.NrOfNeedles; column++)
                    {
                        if (column == 0)
                        {
                            // on column 0 set symbol 1602 except on the search row and the alternative excess width row.
                            if (!isSearchRow && !isAlternativeExcessWidthRow && needleSymbolIdBufferNew[column] != SymbolId.Symbol1602)
                            {
                                // Column 0 gets Symbol1602 on every processed row except the
                                // search row and the alternative excess width row.
                                needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                symbolIdChanged = true;
                            }
                        }
                        else if (isSearchRow)
                        {
                            // On the search row a cell keeps its symbol if it is Symbol2560, a
                            // pitch change direction, in the Symbol4200 to Symbol4231 range,
                            // already Symbol1602 or has a knitting element key; all other cells
                            // become Symbol1602.
                            if (needleSymbolIdBufferNew[column] != SymbolId.Symbol2560 && needleSymbolIdBufferNew[column] != SymbolId.PitchChangeDirectionLeft && needleSymbolIdBufferNew[column] != SymbolId.PitchChangeDirectionRight && (needleSymbolIdBufferNew[column] < SymbolId.Symbol4200 || needleSymbolIdBufferNew[column] > SymbolId.Symbol4231) && needleSymbolIdBufferNew[column] != SymbolId.Symbol1602 && keKeyBuffer[column].Key == KeKey16.Empty.Key)
                            {
                                needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                symbolIdChanged = true;
                            }
                        }
                        else if (isAlternativeExcessWidthRow)
                        {
                            // On the alternative excess width row only columns outside color
                            // segments are set to Symbol1602.
                            if (!completeColorColumnInfos[column] && needleSymbolIdBufferNew[column] != SymbolId.Symbol1602)
                            {
                                needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                symbolIdChanged = true;
                            }
                        }
                        else if (completeReferenceColumnInfos[column])
                        {
                            // A reference column with a symbol other than Symbol1602 marks the
                            // current segment as carrying a symbol; the following color columns
                            // read this flag.
                            referenceSegmentHasSymbol = needleSymbolIdBufferNew[column] != SymbolId.Empty && needleSymbolIdBufferNew[column] != SymbolId.Symbol1602;
                        }
                        else
                        {
                            if (!completeColorColumnInfos[column])
                            {
                                // Leaving the color segment ends the current reference segment, so
                                // the flag cannot carry over into a later color segment.
                                referenceSegmentHasSymbol = false;
                            }

                            if (completeColorColumnInfos[column])
                            {
                                if (referenceSegmentHasSymbol)
                                {
                                    if (false /* needleActionIdFront[column] == NeedleActionId.Transfer: other version, no such member here */ && false /* needleActionIdRear[column] == NeedleActionId.Transfer: other version, no such member here */)
                                    {
                                        if (colorIndexFrontBuffer[column].Key != Key16.Empty.Key && colorIndexRearBuffer[column].Key != Key16.Empty.Key)
                                        {
                                            needleActionIdFront[column] = NeedleActionId.Stitch;
                                            needleActionIdRear[column] = NeedleActionId.Stitch;
                                            frontNeedleActionChanged = true;
                                            rearNeedleActionChanged = true;
                                        }
                                        else if (repeatSymbolIds.Contains(internalSymbolIdBufferRepeatRowOnly[column]))
                                        {
                                            if (!stateData.IsStateKw && !rowHasNoTransferNeedleActions && hasMulticolorSymbolIdExceptSymbol3000)
                                            {
                                                needleActionIdFront[column] = NeedleActionId.Stitch;
                                                needleActionIdRear[column] = NeedleActionId.Stitch;
                                                frontNeedleActionChanged = true;
                                                rearNeedleActionChanged = true;
                                            }
                                            else if (hasMulticolorSymbolIdExceptSymbol3000 || multicolorSymbolCounter.Any(counter => counter.Value > 1))
                                            {
                                                needleActionIdFront[column] = NeedleActionId.Stitch;
                                                needleActionIdRear[column] = NeedleActionId.Stitch;
                                                frontNeedleActionChanged = true;
                                                rearNeedleActionChanged = true;
                                            }
                                        }
                                    }
                                }
                                else if (needleSymbolIdBufferNew[column] != SymbolId.Symbol1602)
                                {
                                    // A color column whose reference segment has no symbol gets
                                    // Symbol1602.
                                    needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                    symbolIdChanged = true;

                                    if (true /* needleActionIdFront[column] != NeedleActionId.Transparent: other version, no such member here */)
                                    {
                                        // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                                        frontNeedleActionChanged = true;
                                    }

                                    if (true /* needleActionIdRear[column] != NeedleActionId.Transparent: other version, no such member here */)
                                    {
                                        // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                                        rearNeedleActionChanged = true;
                                    }
                                }

                                // only one side knits -> set it back
                                if (needleActionIdFront[column] == NeedleActionId.Stitch ^ needleActionIdRear[column] == NeedleActionId.Stitch)
                                {
                                    if (needleActionIdFront[column] == NeedleActionId.Stitch)
                                    {
                                        // other version: needleActionIdFront[column] = NeedleActionId.Transfer; (no such action here)
                                        frontNeedleActionChanged = true;
                                    }
                                    else if (needleActionIdRear[column] == NeedleActionId.Stitch)
                                    {
                                        // other version: needleActionIdRear[column] = NeedleActionId.Transfer; (no such action here)
                                        rearNeedleActionChanged = true;
                                    }
                                }
                            }
                            else if (completePatternBorderColumnInfos[column])
                            {
                                if (false /* needleActionIdFront[column] == NeedleActionId.Transfer: other version, no such member here */ && false /* needleActionIdRear[column] == NeedleActionId.Transfer: other version, no such member here */)
                                {
                                    needleActionIdFront[column] = NeedleActionId.Stitch;
                                    needleActionIdRear[column] = NeedleActionId.Stitch;
                                    frontNeedleActionChanged = true;
                                    rearNeedleActionChanged = true;
                                }

                                // only one side knits -> set it back
                                if (needleActionIdFront[column] == NeedleActionId.Stitch ^ needleActionIdRear[column] == NeedleActionId.Stitch)
                                {
                                    if (needleActionIdFront[column] == NeedleActionId.Stitch)
                                    {
                                        // other version: needleActionIdFront[column] = NeedleActionId.Transfer; (no such action here)
                                        frontNeedleActionChanged = true;
                                    }
                                    else if (needleActionIdRear[column] == NeedleActionId.Stitch)
                                    {
                                        // other version: needleActionIdRear[column] = NeedleActionId.Transfer; (no such action here)
                                        rearNeedleActionChanged = true;
                                    }
                                }
                            }
                        }
                    }

                    // Each buffer is closed with its change flag, and only changed buffers are
                    // written back to the row.
                    needleActionFrontNew.CloseDirectData(frontNeedleActionChanged);
                    needleActionRearNew.CloseDirectData(rearNeedleActionChanged);
                    symbolNew.CloseDirectData(symbolIdChanged);

                    if (frontNeedleActionChanged)
                    {
                        rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFrontNew);
                    }

                    if (rearNeedleActionChanged)
                    {
                        rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRearNew);
                    }

                    if (symbolIdChanged)
                    {
                        rowData.Set(NeedleDataKind.SymbolId, symbolNew);
                    }
                }
            }
        }

        public void ConvertCaCleanupSymbolIdAndNeedleActions()
        {
            // Like the transparent pass, this pass needs a repeat row and a search row and
            // otherwise leaves all rows unchanged.
            ColorArrangementStateData stateData = StateData;
            if (stateData.Rows.FirstOrDefault(row => row.IsRepeatRow()) == null)
            {
                return;
            }
            IRowData searchRow = stateData.Rows.FirstOrDefault(row => row.IsSearchRow());
            if (searchRow == null)
            {
                return;
            }
            ICASegments caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
            caSegments.Init(stateData.ColorArrangement);
            bool[] completeColorColumnInfos = caSegments.GetCompleteColorColumnInfos();
            bool[] completePatternBorderColumnInfos = caSegments.GetCompletePatternBorderColumnInfos();

            // Unlike the transparent pass, every row is processed, including the repeat row, and
            // each row's kind is tested per column in this order: column 0, alternative excess
            // width row, repeat row, search row, then the remaining cells.
            foreach (IRowData rowData in stateData.Rows)
            {
                bool needleActionFrontDataChanged = false;
                bool needleActionRearDataChanged = false;
                bool symbolIdDataChanged = false;

                // get needle action operators
                // only call one of the member of NeedleDataKind.NeedleActionFront, NeedleDataKind.NeedleActionRear because both change the undo tasks.
                INeedleDataNeedleActionFrontRw needleActionFrontNew = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                // The needle action and symbol arrays are edited in place and committed only
                // through CloseDirectData and the Set calls after the column loop.
                NeedleActionId[] needleActionIdFront = needleActionFrontNew.OpenDirectData();
                INeedleDataNeedleActionRearRw needleActionRearNew = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                NeedleActionId[] needleActionIdRear = needleActionRearNew.OpenDirectData();

                // symbol id operator
                INeedleDataSymbolIdRw symbolNew = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                SymbolId[] needleSymbolIdBufferNew = symbolNew.OpenDirectData();

                // color operator
                INeedleDataColorIndexFrontRw colorIndexFrontRw = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                INeedleDataColorIndexRearRw colorIndexRearRw = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                for (int column = 0; column < stateData.NrOfNeedles; column++)
                {
                    if (column == 0)
                    {
                        // on column 0 reset all element.
                        if (true /* needleActionIdFront[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionFrontDataChanged = true;
                        }

                        if (true /* needleActionIdRear[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionRearDataChanged = true;
                        }

                        // Column 0 gets Symbol1602 only on rows whose index is greater than the
                        // search row's index.
                        if (rowData.RowIndex > searchRow.RowIndex && needleSymbolIdBufferNew[column] != SymbolId.Symbol1602)
                        {
                            needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                            symbolIdDataChanged = true;
                        }
                    }
                    else if (rowData.IsAlternativeExcessWidthRow())
                    {
                        // reset all element but symbol 1 on the alternative excess width row
                        if (true /* needleActionIdFront[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionFrontDataChanged = true;
                        }

                        if (true /* needleActionIdRear[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionRearDataChanged = true;
                        }

                        if (completeColorColumnInfos[column])
                        {
                            // On the alternative excess width row, color columns become
                            // DO_NOT_KNIT unless they hold a symbol from the
                            // PatternBorderCaAvoWi2701 to PatternBorderCaAvoWi2799 range; all
                            // other columns become Symbol1602.
                            if (needleSymbolIdBufferNew[column] != SymbolId.DO_NOT_KNIT && (needleSymbolIdBufferNew[column] < SymbolId.PatternBorderCaAvoWi2701 || needleSymbolIdBufferNew[column] > SymbolId.PatternBorderCaAvoWi2799))
                            {
                                needleSymbolIdBufferNew[column] = SymbolId.DO_NOT_KNIT;
                                symbolIdDataChanged = true;
                            }
                        }
                        else
                        {
                            if (needleSymbolIdBufferNew[column] != SymbolId.Symbol1602)
                            {
                                needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                symbolIdDataChanged = true;
                            }
                        }
                    }
                    else if (rowData.IsRepeatRow())
                    {
                        // reset all elements except symbol 1 on the repeat row
                        if (true /* needleActionIdFront[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionFrontDataChanged = true;
                        }

                        if (true /* needleActionIdRear[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionRearDataChanged = true;
                        }

                        // On the repeat row only empty cells are filled with DO_NOT_KNIT; existing
                        // symbols stay.
                        if (needleSymbolIdBufferNew[column] == SymbolId.Empty)
                        {
                            needleSymbolIdBufferNew[column] = SymbolId.DO_NOT_KNIT;
                            symbolIdDataChanged = true;
                        }
                    }
                    else if (rowData.IsSearchRow())
                    {
                        // reset all elements on the search row
                        if (true /* needleActionIdFront[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionFrontDataChanged = true;
                        }

                        if (true /* needleActionIdRear[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionRearDataChanged = true;
                        }

                        if (completeColorColumnInfos[column])
                        {
                            // On the search row a color column with no front and no rear color
                            // becomes DO_NOT_KNIT.
                            if (colorIndexFrontRw[column].Key == Key16.Empty.Key && colorIndexRearRw[column].Key == Key16.Empty.Key)
                            {
                                if (needleSymbolIdBufferNew[column] != SymbolId.DO_NOT_KNIT)
                                {
                                    needleSymbolIdBufferNew[column] = SymbolId.DO_NOT_KNIT;
                                    symbolIdDataChanged = true;
                                }
                            }
                            else
                            {
                                if (needleSymbolIdBufferNew[column] == SymbolId.Symbol1602)
                                {
                                    needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                    symbolIdDataChanged = true;
                                }
                            }
                        }
                        else
                        {
                            // On the search row a column outside color segments becomes Symbol1602
                            // unless it holds a pitch change direction symbol.
                            if (needleSymbolIdBufferNew[column] != SymbolId.Symbol1602 && needleSymbolIdBufferNew[column] != SymbolId.PitchChangeDirectionLeft && needleSymbolIdBufferNew[column] != SymbolId.PitchChangeDirectionRight)
                            {
                                needleSymbolIdBufferNew[column] = SymbolId.Symbol1602;
                                symbolIdDataChanged = true;
                            }
                        }
                    }
                    else if (needleSymbolIdBufferNew[column] == SymbolId.Empty)
                    {
                        // reset needle actions on symbol id is empty case and not complete.
                        if (false /* needleActionIdFront[column] == NeedleActionId.Transparent: other version, no such member here */ && false /* needleActionIdRear[column] == NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // in case that the symbol id cell ist empty we set a needle action on colored columns,
                            // on the other columns we set symbol 1.
                            if (completeColorColumnInfos[column])
                            {
                                // other version: needleActionIdFront[column] = NeedleActionId.Transfer; (no such action here)
                                needleActionFrontDataChanged = true;
                                // other version: needleActionIdRear[column] = NeedleActionId.Transfer; (no such action here)
                                needleActionRearDataChanged = true;
                            }
                            else
                            {
                                needleSymbolIdBufferNew[column] = SymbolId.DO_NOT_KNIT;
                                symbolIdDataChanged = true;
                            }
                        }
                        else if (!completeColorColumnInfos[column] && !completePatternBorderColumnInfos[column])
                        {
                            // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionFrontDataChanged = true;
                            // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionRearDataChanged = true;
                            // An empty cell outside both color and pattern border segments becomes
                            // DO_NOT_KNIT.
                            needleSymbolIdBufferNew[column] = SymbolId.DO_NOT_KNIT;
                            symbolIdDataChanged = true;
                        }
                    }
                    else if (needleSymbolIdBufferNew[column] == SymbolId.Symbol1602 && !completeColorColumnInfos[column] && !completePatternBorderColumnInfos[column])
                    {
                        // not complete -> set symbol 1
                        needleSymbolIdBufferNew[column] = SymbolId.DO_NOT_KNIT;
                        // A Symbol1602 cell outside both color and pattern border segments is
                        // changed to DO_NOT_KNIT.
                        symbolIdDataChanged = true;
                    }
                    else
                    {
                        // complete -> reset needle actions.
                        if (true /* needleActionIdFront[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdFront[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionFrontDataChanged = true;
                        }
                        if (true /* needleActionIdRear[column] != NeedleActionId.Transparent: other version, no such member here */)
                        {
                            // other version: needleActionIdRear[column] = NeedleActionId.Transparent; (no such action here)
                            needleActionRearDataChanged = true;
                        }
                    }
                }

                // As in the transparent pass, each buffer is closed with its flag, and only
                // flagged buffers replace the row's data.
                needleActionFrontNew.CloseDirectData(needleActionFrontDataChanged);
                needleActionRearNew.CloseDirectData(needleActionRearDataChanged);
                symbolNew.CloseDirectData(symbolIdDataChanged);

                if (needleActionFrontDataChanged)
                {
                    rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFrontNew);
                }

                if (needleActionRearDataChanged)
                {
                    rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRearNew);
                }

                if (symbolIdDataChanged)
                {
                    rowData.Set(NeedleDataKind.SymbolId, symbolNew);
                }
            }
        }
    }
}
