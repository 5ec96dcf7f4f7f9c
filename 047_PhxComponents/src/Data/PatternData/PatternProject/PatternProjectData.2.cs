/*
 * Keeps a pattern project's repository-backed items in step with repository change messages,
 * supplies a lazily created temporary working directory, and writes the project to a YElement
 * tree. Handle finds the affected item by id among module hosts, pattern elements, color
 * arrangements or module arrangements, then sets its MetaData flags IsOutOfDate and IsFromDb
 * according to whether the item was changed, moved or removed. Save writes header attributes and
 * then every table and collection into child elements with fixed short tag names, and only dataset
 * version 15 is supported. The explicit IDataContract.Load wraps the class's own Load so that the
 * shared IoStatus flag reports an active load for exactly the duration of that call.
 */
using System;
using System.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.PatternProject {
    /// <summary>
    /// Represents the pattern project.
    /// </summary>
    internal partial class PatternProjectData :
        IPatternProjectData,
        IDataContract,
        IUsedInformationPresenter,
        IModifyEnqueue,
        IEventAggregatorConsumer<RepositoryItemBaseDataChangedMessage> {
        #region Members

        /// <summary>
        /// Called when the repository item has changed from outside, to update this pattern
        /// if necessary.
        /// <see cref="IEventAggregatorConsumer{TMessage}.Handle(TMessage)"/>
        /// </summary>
        public void Handle(RepositoryItemBaseDataChangedMessage message) {
            // Dispatches first on the kind of change and then on the repository item type. A kind
            // or item type that matches no case falls through to a plain return and leaves every
            // item untouched.
            switch (message.Kind) {
                case RepositoryItemBaseDataChangedMessage.ChangeKind.Changed:
                    switch (message.RepositoryItemType) {
                        case RepositoryItemType.KnittingElement:
                            // Item1 of RepositoryIds carries the id of the repository item. A
                            // module host is matched first by its own id.
                            ModuleRegionHost mrH = ModuleCollection.ModuleRegionHosts.FirstOrDefault(ke => ke.Id == message.RepositoryIds.Item1);
                            // When no host has that id directly, the id may belong to the original
                            // of a minimized start module. The search then checks each start
                            // module's MinimizedStartOriginalId, and the first match is used.
                            if (mrH == null) {
                                // Maybe an Start of a End-Start
                                mrH = ModuleCollection
                                    .ModuleRegionHosts
                                    .FirstOrDefault(module => module.Module is IStartModuleData startModule &&
                                                              startModule.MinimizedStartOriginalId == message.RepositoryIds.Item1);
                                if (mrH != null) {
                                    // For a Changed message, the matched module is flagged as out
                                    // of date and as coming from the database. If neither search
                                    // finds a host, nothing happens.
                                    mrH.Module.MetaData.IsOutOfDate = true;
                                    mrH.Module.MetaData.IsFromDb = true;
                                }
                            } else {
                                mrH.Module.MetaData.IsOutOfDate = true;
                                mrH.Module.MetaData.IsFromDb = true;
                            }

                            // Each item type returns right after its own update, so a message
                            // touches at most one item, the first match found by FirstOrDefault.
                            return;
                        case RepositoryItemType.PatternElement:
                            // Pattern elements are matched only by their own id; there is no
                            // second lookup like the one used for modules.
                            PatternElementData patternElementData =
                                PatternElementCollection.PatternElements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (patternElementData != null) {
                                patternElementData.MetaData.IsOutOfDate = true;
                                patternElementData.MetaData.IsFromDb = true;
                            }

                            return;
                        case RepositoryItemType.ColorArrangement:
                            ColorArrangementData colorArrangeData =
                                ColorArrangementCollection.ColorArrangements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (colorArrangeData != null) {
                                colorArrangeData.MetaData.IsOutOfDate = true;
                                colorArrangeData.MetaData.IsFromDb = true;
                            }

                            return;
                        case RepositoryItemType.ModuleArrangement:
                            ModuleArrangementData moduleArrangeData = ModuleArrangementCollection.ModuleArrangements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (moduleArrangeData != null) {
                                moduleArrangeData.MetaData.IsOutOfDate = true;
                                moduleArrangeData.MetaData.IsFromDb = true;
                            }

                            return;
                    }

                    return;
                // For a Moved message, Item2 is the id of the destination. IsFromDb becomes false
                // when the item was moved to the recycle bin and true for any other destination;
                // IsOutOfDate keeps its current value. For example, a destination equal to
                // ConstantId.RecycleBinId gives IsFromDb = false.
                case RepositoryItemBaseDataChangedMessage.ChangeKind.Moved:
                    switch (message.RepositoryItemType) {
                        case RepositoryItemType.KnittingElement:
                            ModuleRegionHost mrH = ModuleCollection.ModuleRegionHosts.FirstOrDefault(ke => ke.Id == message.RepositoryIds.Item1);
                            if (mrH == null) {
                                // Maybe an Start of a End-Start
                                mrH = ModuleCollection
                                    .ModuleRegionHosts
                                    .FirstOrDefault(module => module.Module is IStartModuleData startModule &&
                                                              startModule.MinimizedStartOriginalId == message.RepositoryIds.Item1);
                                if (mrH != null) {
                                    // This uses the same recycle-bin test as the direct id match
                                    // below, so a start module found through its original id is
                                    // flagged the same way.
                                    mrH.Module.MetaData.IsFromDb = message.RepositoryIds.Item2 != ConstantId.RecycleBinId;
                                }
                            } else {
                                mrH.Module.MetaData.IsFromDb = message.RepositoryIds.Item2 != ConstantId.RecycleBinId;
                            }

                            return;
                        case RepositoryItemType.PatternElement:
                            PatternElementData patternElementData =
                                PatternElementCollection.PatternElements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (patternElementData != null) {
                                patternElementData.MetaData.IsFromDb = message.RepositoryIds.Item2 != ConstantId.RecycleBinId;
                            }

                            return;
                        case RepositoryItemType.ColorArrangement:
                            ColorArrangementData colorArrangeData =
                                ColorArrangementCollection.ColorArrangements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (colorArrangeData != null) {
                                colorArrangeData.MetaData.IsFromDb = message.RepositoryIds.Item2 != ConstantId.RecycleBinId;
                            }

                            return;
                        case RepositoryItemType.ModuleArrangement:
                            ModuleArrangementData moduleArrangeData = ModuleArrangementCollection.ModuleArrangements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (moduleArrangeData != null) {
                                moduleArrangeData.MetaData.IsFromDb = message.RepositoryIds.Item2 != ConstantId.RecycleBinId;
                            }

                            return;
                    }

                    return;
                // For a Removed message, both flags are cleared on the matched item. It then
                // counts neither as stored in the database nor as out of date relative to it.
                case RepositoryItemBaseDataChangedMessage.ChangeKind.Removed:
                    switch (message.RepositoryItemType) {
                        case RepositoryItemType.KnittingElement:
                            ModuleRegionHost mrH = ModuleCollection.ModuleRegionHosts.FirstOrDefault(ke => ke.Id == message.RepositoryIds.Item1);
                            if (mrH == null) {
                                // Maybe an Start of a End-Start
                                mrH = ModuleCollection
                                    .ModuleRegionHosts
                                    .FirstOrDefault(module => module.Module is IStartModuleData startModule &&
                                                              startModule.MinimizedStartOriginalId == message.RepositoryIds.Item1);
                                if (mrH != null) {
                                    // Clearing IsOutOfDate here means a later Changed message for
                                    // the same id would set it again only if the item is still
                                    // found in the collection.
                                    mrH.Module.MetaData.IsFromDb = false;
                                    mrH.Module.MetaData.IsOutOfDate = false;
                                }
                            } else {
                                mrH.Module.MetaData.IsFromDb = false;
                                mrH.Module.MetaData.IsOutOfDate = false;
                            }

                            return;
                        case RepositoryItemType.PatternElement:
                            PatternElementData patternElementData =
                                PatternElementCollection.PatternElements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (patternElementData != null) {
                                patternElementData.MetaData.IsFromDb = false;
                                patternElementData.MetaData.IsOutOfDate = false;
                            }

                            return;
                        case RepositoryItemType.ColorArrangement:
                            ColorArrangementData colorArrangeData =
                                ColorArrangementCollection.ColorArrangements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (colorArrangeData != null) {
                                colorArrangeData.MetaData.IsFromDb = false;
                                colorArrangeData.MetaData.IsOutOfDate = false;
                            }

                            return;
                        case RepositoryItemType.ModuleArrangement:
                            ModuleArrangementData moduleArrangeData = ModuleArrangementCollection.ModuleArrangements.FirstOrDefault(elem => elem.Id == message.RepositoryIds.Item1);
                            if (moduleArrangeData != null) {
                                moduleArrangeData.MetaData.IsFromDb = false;
                                moduleArrangeData.MetaData.IsOutOfDate = false;
                            }

                            return;
                    }

                    return;
            }
        }

        /// <summary>
        /// Raises modifyChangedEvent with this project as sender and the given modify state wrapped
        /// in an EventArgs&lt;bool&gt;.
        /// </summary>
        private void FireModifyChangeEvent(bool modifyState) {
            modifyChangedEvent.FireEvent(this, new EventArgs<bool>(modifyState));
        }

        #endregion Members

        #region Properties

        /// <summary>
        /// Gets the working directory of the project; a new temporary directory is assigned on first access.
        /// </summary>
        public string WorkingDirectory {
            get {
                // The path is built on first access and cached in workingDirectory, so later reads
                // return the same string. It is the temp storage directory, a new GUID and a
                // trailing backslash. A null or empty cached value causes a new GUID path to be
                // generated. Only the path string is produced here.
                if (string.IsNullOrEmpty(workingDirectory)) {
                    workingDirectory = string.Concat(ApplicationSettings.Directories.TempStorage, Guid.NewGuid(), "\\");
                }

                return workingDirectory;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Called within the save process to store subject data
        /// </summary>
        /// <param name="schema">The <see cref="Data.PatternData.IStorageSchema"/>.</param>
        /// <param name="targetNode">The xml node to save to.</param>
        /// <returns>The return value.</returns>
        public YElement Save(IStorageSchema schema,
                             YElement targetNode) {
            // The schema indexer yields the version to use for this dataset. A value of -1 means
            // the schema does not include it, so nothing is written and the caller receives null
            // instead of the node.
            int version = schema[StorageDataIdentifier.dataset079];
            if (version == -1) {
                return null;
            }

            // Header attributes hold the dataset version, the schema version and the minimal
            // supported software version.
            targetNode.SetAttributeValue("v", version);
            targetNode.SetAttributeValue("schema", schema.SchemaVersion);
            targetNode.SetAttributeValue("mssv", schema.MinimalSupportedSoftwareVersion);
            // The lock name is written under "lss" only when it is non-empty. A node saved without
            // a lock has no such attribute at all.
            if (! string.IsNullOrEmpty(SchemaLock.StoryStreamLockName)) {
                // If schema is locked, additionally store the
                // "lss" (lock story stream) information.
                targetNode.SetAttributeValue("lss", SchemaLock.StoryStreamLockName);
            }

            // The schema version is recorded on metaData before any child element is written, so
            // it is already set when metaData is saved further down under "n8".
            metaData.LoadedSchemaVersion = schema.SchemaVersion;

            // Only version 15 has a layout; any other version reaches the default case and throws.
            switch (version) {
                case 15: {
                    // Save the Project Kind
                    targetNode.SetAttributeValue("a0", projectKind);

                    // Save the subject tables
                    targetNode.Add(tableColor.Save(schema, new YElement("t1")));
                    // Each table saves itself into a new child element with a fixed tag. Reading
                    // must use the same tags, so renaming one breaks loading of existing files.
                    // Children appear in call order, which is why "t1" comes before "t0" in the
                    // output.
                    targetNode.Add(tableCarriageSpeed.Save(schema, new YElement("t0")));
                    targetNode.Add(tableCycle.Save(schema, new YElement("t3")));
                    targetNode.Add(tableRackingCorrection.Save(schema, new YElement("t4")));
                    targetNode.Add(tableReclaiming.Save(schema, new YElement("t5")));
                    targetNode.Add(tableStitchLength.Save(schema, new YElement("t6")));
                    targetNode.Add(tableStitchLengthSecond.Save(schema, new YElement("t7")));
                    targetNode.Add(tableTakeDownAuxiliary.Save(schema, new YElement("t8")));
                    targetNode.Add(tableTakeDownMain.Save(schema, new YElement("t9")));
                    targetNode.Add(tableYci.Save(schema, new YElement("u0")));
                    targetNode.Add(tableYdi.Save(schema, new YElement("u1")));
                    targetNode.Add(tableYpi.Save(schema, new YElement("u2")));
                    // The color parameter table is written after the yarn-index tables even though
                    // its tag is "t2". Order and tag are independent, so the tag alone identifies
                    // each table.
                    targetNode.Add(tableColorParameter.Save(schema, new YElement("t2")));
                    targetNode.Add(tableMultiSystemColor.Save(schema, new YElement("u3")));
                    targetNode.Add(tablePlatingColor.Save(schema, new YElement("u4")));
                    targetNode.Add(tableSintralPrint.Save(schema, new YElement("u6")));
                    targetNode.Add(tableRowSintralFunctionCall.Save(schema, new YElement("u7")));
                    targetNode.Add(tableGlobalSintralFunctionCall.Save(schema, new YElement("u8")));
                    targetNode.Add(tableYarn.Save(schema, new YElement("u9")));
                    targetNode.Add(tableYarnToColorAssignment.Save(schema, new YElement("k0")));
                    targetNode.Add(tableJacquard.Save(schema, new YElement("k1")));
                    targetNode.Add(tableStitchLengthGroup.Save(schema, new YElement("k3")));
                    targetNode.Add(tablePresserFootCorrection.Save(schema, new YElement("k5")));
                    targetNode.Add(tableSinglePatternGroup.Save(schema, new YElement("k6")));
                    targetNode.Add(tableColorSchema.Save(schema, new YElement("k7")));
                    targetNode.Add(tableSfo.Save(schema, new YElement("k8")));
                    targetNode.Add(tableSfoInit.Save(schema, new YElement("k9")));
                    targetNode.Add(tableYarnMeasureWheel.Save(schema, new YElement("q1")));
                    targetNode.Add(tableYarnMeasureNp.Save(schema, new YElement("q2")));
                    targetNode.Add(tableFournisseurIndex.Save(schema, new YElement("q3")));
                    targetNode.Add(tableNeedleBedDistance.Save(schema, new YElement("q4")));
                    // This table is reached through the TableYcli property rather than a field
                    // like the others, so whatever that property's getter does runs during the
                    // save.
                    targetNode.Add(TableYcli.Save(schema, new YElement("q5")));
                    targetNode.Add(tableColumnCycle.Save(schema, new YElement("q6")));

                    // Save the subject knitting elements
                    targetNode.Add(moduleArrangementCollection.Save(schema, new YElement("n1")));
                    targetNode.Add(colorArrangementCollection.Save(schema, new YElement("n3")));
                    targetNode.Add(moduleCollection.Save(schema, new YElement("n6")));
                    targetNode.Add(patternElementCollection.Save(schema, new YElement("n7")));
                    // The shape and pattern collections may be null. The null-conditional call
                    // then passes null to Add instead of a saved element.
                    targetNode.Add(shapeCollection?.Save(schema, new YElement("n9")));
                    targetNode.Add(patternCollection?.Save(schema, new YElement("n5")));
                    targetNode.Add(metaData.Save(schema, new YElement("n8")));

                    // And all Collections with ... shared data
                    targetNode.Add(colorArrangeElementCollectionInEditMode.Save(schema, new YElement("n4")));
                    targetNode.Add(moduleCollectionInEditMode.Save(schema, new YElement("s0")));
                    targetNode.Add(moduleArrangementCollectionInEditMode.Save(schema, new YElement("n2")));
                    targetNode.Add(patternElementCollectionInEditMode.Save(schema, new YElement("s1")));
                    targetNode.Add(moduleCollectionForLargeBackup.Save(schema, new YElement("s2")));
                    targetNode.Add(yarnElementCollection.Save(schema, new YElement("s3")));
                    break;
                }
                default:
                    // The message combines the full type name and the unsupported version, for
                    // example a schema asking for version 16 of this dataset.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // The same node that was passed in is returned, now filled with attributes and
            // children.
            return targetNode;
        }

        bool IDataContract.Load(YElement node) {
            // The shared IoStatus flag is raised before loading so other code can tell that a load
            // or clone is in progress while the collections are being filled.
            IoStatus.IsLoadingOrCloningActive = true;

            try {
                // This calls the class's own Load method with the same node; its boolean result is
                // passed through unchanged.
                bool returnValue = Load(node);

                return returnValue;
            } finally {
                // The finally block sets the flag to false whether Load returns normally or
                // throws.
                IoStatus.IsLoadingOrCloningActive = false;
            }
        }

        #endregion Methods
    }
}
