/*
 * Keeps edit-mode copies of a pattern project's module arrangements, keyed by the key of the
 * committed arrangement each was copied from. CreateCopyOfModuleArrangement clones a committed
 * arrangement, links the clone's used information into the project and raises CollectionChanged.
 * RemoveModuleArrangement undoes those steps. CompareStateInEditMode checks each copy against its
 * committed original and sets one flag per kind of difference, and Save writes only copies that
 * report a change. Load rebuilds copies from stored nodes and links each one into the project's
 * used information in the same way as a copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    [DebuggerDisplay("ModuleArrangementCollectionInEditMode: {moduleArrangements.Count} MAs")]
    internal class ModuleArrangementCollectionInEditMode : IModuleArrangementCollectionInEditMode, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Backs the CollectionChanged event; its add and remove accessors forward to this object.
        /// </summary>
        private readonly WeakEvent                                       collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// Maps the committed arrangement's key to its edit-mode copy, so each original has at most
        /// one copy here.
        /// </summary>
        private readonly Dictionary<Key16, ModuleArrangementData>        moduleArrangements = new Dictionary<Key16, ModuleArrangementData>();

        private readonly PatternProjectData                              patternProject;

        public ModuleArrangementCollectionInEditMode([NotNull] PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
        }

        /// <summary>
        /// Raised with Added when a copy is created or an existing copy is requested again, and
        /// with Removed when a copy is dropped.
        /// </summary>
        public event EventHandler<EventArgs<ModuleArrangementCollectionInEditModeChangeType, IModuleArrangementData>> CollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        IPatternProjectData IModuleArrangementCollectionInEditMode.PatternProject => patternProject;

        [NotNull]
        internal PatternProjectData PatternProject => patternProject;

        /// <inheritdoc/>
        public IStateCompareResult CompareStateInEditMode([NotNull] Key16 key)
        {
            // Compares one kind of control data between two rows with Equals on the first row's
            // value; any mismatch makes the caller set IsAnyControlDataChanged.
            bool CompareControlData(
                IRowData firstRow,
                IRowData secondRow,
                ControlDataKind kind)
            {
                var controlData1 = firstRow.GetOrDefault<IControlDataBase>(kind);
                var controlData2 = secondRow.GetOrDefault<IControlDataBase>(kind);

                if (!controlData1.Equals(controlData2))
                {
                    return false;
                }

                return true;
            }

            // The committed state comes from the project's main collection and the edit-mode state
            // from this collection; a missing entry on either side gives null.
            IModuleArrangementStateData msData = patternProject.ModuleArrangementCollection.GetModuleArrangement(key)?.StateData;
            IModuleArrangementStateData msDataInEditMode = moduleArrangements.ContainsKey(key) ? moduleArrangements[key].StateData : null;
            StateCompareResult result = new StateCompareResult();

            // With nothing to compare against, an empty result is returned, with no flag set.
            if (msData == null || msDataInEditMode == null)
            {
                // msDataInEditMode == null  --> is just created in edit mode
                // msData == null            --> new pattern train vs existing pattern
                return result;
            }

            if (msData.NrOfNeedles != msDataInEditMode.NrOfNeedles)
            {
                result.IsWidthChanged = true;
            }

            if (msData.NrOfRows != msDataInEditMode.NrOfRows)
            {
                result.IsHeightChanged = true;
            }

            // Row-by-row comparison needs both sides to have the same number of needles and rows;
            // for example, 200 needles against 210 sets IsWidthChanged and returns here, so later
            // per-needle buffers are never indexed past their length.
            if (result.IsSizeChanged)
            {
                return result; // Cannot compare further
            }

            // Comments are compared in order, so the same comments in a different order count as a
            // change.
            if (!msData.Comments.SequenceEqual(msDataInEditMode.Comments))
            {
                result.IsCommentChanged = true;
            }

            // Compare rows
            for (int rowIndex = 0; rowIndex < msData.NrOfRows; rowIndex++)
            {
                IRowData row1 = (IRowData)msData.GetRowByIndex(rowIndex);
                IRowData row2 = (IRowData)msDataInEditMode.GetRowByIndex(rowIndex);

                // Each category is compared only until its flag is set, which skips further work
                // for that category on the remaining rows.
                if (!result.IsAnyColorIndexChanged)
                {
                    if (!gdx<Key16>(row1, row2, NeedleDataKind.ColorIndexFront)
                     || false /* !gdx<Key16>(row1, row2, NeedleDataKind.ColorIndexFrontFeeder): other version */)
                    {
                        result.IsAnyColorIndexChanged = true;
                    }
                }

                if (!result.IsAnyNeedleActionInfoChanged)
                {
                    if (!gdx<SymbolId>(row1, row2, NeedleDataKind.SymbolId)
                     || !gdx<NeedleActionId>(row1, row2, NeedleDataKind.NeedleActionFront)
                     || !gdx<NeedleActionId>(row1, row2, NeedleDataKind.NeedleActionRear))
                    {
                        result.IsAnyNeedleActionInfoChanged = true;
                    }
                }

                if (!result.IsAnyKeKeyInfoChanged)
                {
                    if (!gdx<KeKey16>(row1, row2, NeedleDataKind.KeKey))
                    {
                        result.IsAnyKeKeyInfoChanged = true;
                    }
                }

                if (!result.IsAnyShapeInfoChanged)
                {
                    if (false /* !gdx<KeKey16>(row1, row2, NeedleDataKind.KeBack): other version */
                     || !gdx<FormFlags>(row1, row2, NeedleDataKind.FormFlags))
                    {
                        result.IsAnyShapeInfoChanged = true;
                    }
                }

                if (!result.IsAnyNPJChanged)
                {
                    if (false /* !gdx<Key16>(row1, row2, NeedleDataKind.KePatternFront): other version */
                     || false /* !gdx<Key16>(row1, row2, NeedleDataKind.KePatternBack): other version */)
                    {
                        result.IsAnyNPJChanged = true;
                    }
                }

                if (!result.IsAnySystemModificationChanged)
                {
                    if (!gdx<SystemModificationKind>(row1, row2, NeedleDataKind.SystemModificationFront)
                     || !gdx<SystemModificationKind>(row1, row2, NeedleDataKind.SystemModificationRear))
                    {
                        result.IsAnySystemModificationChanged = true;
                    }
                }

                // Compare control data
                if (!result.IsAnyControlDataChanged)
                {
                    // Every ControlDataKind value is compared, and the loop does not stop at the
                    // first difference.
                    foreach (ControlDataKind kind in Enum.GetValues(typeof(ControlDataKind)))
                    {
                        // Skip carrier control data as it is stored dynamically and not in the state
                        if (false /* kind == ControlDataKind.Carrier: other version, no such member here */)
                        {
                            continue;
                        }

                        if (!CompareControlData(row1, row2, kind))
                        {
                            result.IsAnyControlDataChanged = true;
                        }
                    }
                }
                // A change in the visual row number or design-row marking is reported as a control
                // data change.
                if (!result.IsAnyControlDataChanged)
                {
                    if (row1.VisualRowNumber != row2.VisualRowNumber)
                    {
                        result.IsAnyControlDataChanged = true;
                    }
                    if (row1.IsDesignRow != row2.IsDesignRow)
                    {
                        result.IsAnyControlDataChanged = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates by key, so passing a copy instead of an original finds the same entry.
        /// </summary>
        public IModuleArrangementData CreateCopyOfModuleArrangement(IModuleArrangementData originalModuleArrangement)
        {
            return CreateCopyOfModuleArrangement(originalModuleArrangement.Key);
        }

        /// <summary>
        /// Returns null when the key is not in the project's main collection.
        /// </summary>
        public IModuleArrangementData CreateCopyOfModuleArrangement(Key16 originalModuleArrangementKey)
        {
            ModuleArrangementData originalModuleArrangement = patternProject.ModuleArrangementCollection.GetModuleArrangement(originalModuleArrangementKey);

            if (originalModuleArrangement == null)
            {
                return null;
            }

            // An existing copy is returned as it is, so edits already made are kept, but Added is
            // raised again for it.
            if (moduleArrangements.TryGetValue(originalModuleArrangement.Key, out ModuleArrangementData result))
            {
                FireCollectionChangedEvent(ModuleArrangementCollectionInEditModeChangeType.Added, result);
                return result;
            }

            // The clone is kept only if it is a ModuleArrangementData; otherwise null is returned
            // and nothing is stored.
            result = originalModuleArrangement.PhxClone() as ModuleArrangementData;

            if (result != null)
            {
                // Used information is refreshed from the clone's state before it is linked into
                // the project, so the project sees the copy's current usage.
                result.StateData.UpdateUsedInformation();
                patternProject.UsedInformation.AddChild(result.UsedInformation);
                moduleArrangements.Add(originalModuleArrangement.Key, result);
                FireCollectionChangedEvent(ModuleArrangementCollectionInEditModeChangeType.Added, result);
                result.IsInEditMode = true;
            }

            return result;
        }

        /// <summary>
        /// ToList returns a snapshot, so callers can remove entries while they iterate over the
        /// keys.
        /// </summary>
        public IReadOnlyList<Key16> ModuleArrangementKeys => moduleArrangements.Keys.ToList();

        IReadOnlyList<IModuleArrangementData> IModuleArrangementCollectionInEditMode.ModuleArrangements => moduleArrangements.Values.ToList();

        [NotNull]
        internal IReadOnlyList<ModuleArrangementData> ModuleArrangements => moduleArrangements.Values.ToList();

        /// <summary>
        /// Reverses CreateCopyOfModuleArrangement: unlinks used information, drops the entry and
        /// raises Removed; an unknown key does nothing.
        /// </summary>
        public void RemoveModuleArrangement(Key16 key)
        {
            if (moduleArrangements.TryGetValue(key, out ModuleArrangementData moduleArrangementData))
            {
                patternProject.UsedInformation.RemoveChild(moduleArrangementData.UsedInformation);
                moduleArrangements.Remove(key);
                FireCollectionChangedEvent(ModuleArrangementCollectionInEditModeChangeType.Removed, moduleArrangementData);
            }
        }

        public void RemoveModuleArrangement(IModuleArrangementData ma)
        {
            RemoveModuleArrangement(ma.Key);
        }

        /// <summary>
        /// This collection does not take part in undo processing; any call throws.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            throw new NotSupportedException("Not available for undo");
        }

        private void FireCollectionChangedEvent(ModuleArrangementCollectionInEditModeChangeType changeType, ModuleArrangementData item)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<ModuleArrangementCollectionInEditModeChangeType, IModuleArrangementData>(changeType, item));
        }

        public string WorkingDirectory => patternProject.WorkingDirectory;

        /// <summary>
        /// Writes changed copies as "k0" children of targetNode and returns the node, or null when
        /// there is nothing to store.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version                                         = schema[StorageDataIdentifier.dataset323];

            // A schema value of -1 means this dataset is not written at all.
            if (version != -1)
            {
                if (version == 1)
                {
                    foreach (ModuleArrangementData maData in moduleArrangements.Values)
                    {
                            // Copies with no difference from their committed original are skipped,
                            // so unchanged edit sessions add nothing to the file.
                            if (CompareStateInEditMode(maData.Key).IsChanged)
                                targetNode.Add(maData.Save(schema, new YElement("k0")));
                    }

                    // The version attribute is set only when the node has content. For example,
                    // with two copies and neither changed, an empty targetNode gets no "v"
                    // attribute.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                }
                else
                {
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version);
                }
                // That empty node then has no attributes, so null is returned in place of it.
                return !targetNode.HasAttributes ? null : targetNode;
            }

            return null;
        }

        /// <summary>
        /// Reads stored copies back into the collection; it returns false only for a missing
        /// version or a child that fails to load.
        /// </summary>
        public bool Load(YElement node)
        {
            var version = node.VersionAttribute();

            switch (version)
            {
            // A missing version attribute is reported as an error and stops loading.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            case 1:
            {
                XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement childNode);

                while (kind != XmlKind.None)
                {
                    if (kind == XmlKind.k0)
                    {
                        // Each "k0" child becomes a new arrangement tied to this project and goes
                        // through the same used-information linking as a created copy.
                        ModuleArrangementData maData = new ModuleArrangementData(patternProject);

                        if (!maData.Load(childNode))
                        {
                            return false;
                        }

                        maData.StateData.UpdateUsedInformation();
                        patternProject.UsedInformation.AddChild(maData.UsedInformation);
                        // The indexer stores the loaded arrangement under its own key, so a later
                        // child with the same key replaces the earlier one.
                        moduleArrangements[maData.Key] = maData;
                    }
                    else
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                    }

                    kind = node.ElementIteratorXmlKindNext(childNode);
                }
            }
                break;

            // An unsupported version is recorded in the file report, nothing is read, and the
            // method still returns true.
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
            }

            return true;
        }

        /// <summary>
        /// Fetches the raw needle buffers of one needle data kind from both rows and compares them
        /// element by element with Equals, returning false at the first difference.
        /// </summary>
        internal static bool gdx<T>(IRowData firstRow, IRowData secondRow, NeedleDataKind kind) where T : struct
        {
            T[] firstArray;
            firstRow.GetOrDefault<INeedleDataBase<T>>(kind).TryGetInternalBuffer(out firstArray);

            T[] secondArray;
            secondRow.GetOrDefault<INeedleDataBase<T>>(kind).TryGetInternalBuffer(out secondArray);

            // Only the first buffer's length bounds the loop, so the second buffer must be at
            // least as long; CompareStateInEditMode ensures this by returning early when the
            // needle counts differ.
            for (int index = 0; index < firstArray.Length; index++)
            {
                if (!firstArray[index].Equals(secondArray[index]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
