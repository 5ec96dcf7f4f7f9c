/*
 * Holds editable clones of the project's pattern elements, keyed by the originals' keys, with no
 * locking. CreateCopyOfPatternElement clones an element from the project's
 * PatternElementCollection, or returns the clone already held, links the clone's UsedInformation
 * into the project and raises Added. RemovePatternElement unlinks it and raises Removed.
 * CompareStateInEditMode compares a clone with its original, Save writes only the clones it
 * reports as changed, and Load restores clones from file. Process throws, so these edits are not
 * part of undo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Linq.Extensions;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    [DebuggerDisplay("PatternElementCollectionInEditMode: {patternElements.Count} Strickelemente")]
    internal class PatternElementCollectionInEditMode : IPatternElementCollectionInEditMode
    {
        #region platform

        /// <include file="IDataContractPlatform.cs" path="IDataContractPlatform/IDataContractPlatform_ContentEvents"/>
        public IStateCompareResult CompareStateInEditMode(Key16 key)
        {
            // Looks up the original by the same key the clone is stored under. If either side is
            // missing, an empty StateCompareResult is returned.
            var inPattern = patternProject.PatternElementCollection.GetPatternElement(key)?.StateData;
            var inEditMode = patternElements.TryGetValue(key, out var element) ? element.StateData : null;
            IStateCompareResult result = new StateCompareResult();
            if (inPattern == null || inEditMode == null) return result;

            result = inPattern.CompareTo(inEditMode);
            // Beyond the state comparison, any difference in the border-color table flags
            // needle-action info as changed. A different count flags it at once. For example, 2
            // entries against 3 are flagged. With equal counts, a key missing from the clone or an
            // unequal entry flags it.
            if (inPattern.PatternElement.TableFormBorderColor.Count != inEditMode.PatternElement.TableFormBorderColor.Count)
            {
                result.IsAnyNeedleActionInfoChanged = true;
            }else{
                foreach (var borderColor in inPattern.PatternElement.TableFormBorderColor)
                {
                    if (!inEditMode.PatternElement.TableFormBorderColor.ContainsKey(borderColor.Key) || !inEditMode.PatternElement.TableFormBorderColor[borderColor.Key].IsEqual(borderColor))
                    {
                        result.IsAnyNeedleActionInfoChanged = true;
                    }
                }
            }
            // The form-mark table is checked the same way as the border colors.
            if (inPattern.PatternElement.TableFormMarks.Count != inEditMode.PatternElement.TableFormMarks.Count)
            {
                result.IsAnyNeedleActionInfoChanged = true;
            }else{
                foreach (var formMark in inPattern.PatternElement.TableFormMarks)
                {
                    if (!inEditMode.PatternElement.TableFormMarks.ContainsKey(formMark.Key) || !inEditMode.PatternElement.TableFormMarks[formMark.Key].IsEqual(formMark))
                    {
                        result.IsAnyNeedleActionInfoChanged = true;
                    }
                }
            }
            return result;
        }

        #endregion

        #region internals

        private readonly WeakEvent                         collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// Keys equal the originals' keys, so a key finds both the original and its clone.
        /// </summary>
        private readonly Dictionary<Key16, PatternElementData> patternElements    = new Dictionary<Key16, PatternElementData>();
        private readonly PatternProjectData patternProject;

        public PatternElementCollectionInEditMode([NotNull] PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
        }

        #endregion internals

        #region external

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_CollectionChanged"/>
        public event EventHandler<EventArgs<PatternElementCollectionInEditModeChangeType, IPatternElementData>> CollectionChanged
        {
            add { collectionChangedEvent.Add(value); }
            remove { collectionChangedEvent.Remove(value); }
        }

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_PatternProject"/>
        IPatternProjectData IPatternElementCollectionInEditMode.PatternProject => patternProject;

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_PatternProject"/>
        [NotNull]
        internal PatternProjectData PatternProject => patternProject;

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/CreateCopyOfPatternElement(IPatternElementData)"/>
        public IPatternElementData CreateCopyOfPatternElement(IPatternElementData originalPatternElement)
        {
            return CreateCopyOfPatternElement(originalPatternElement.Key);
        }

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/CreateCopyOfPatternElement(Key16)"/>
        public IPatternElementData CreateCopyOfPatternElement(Key16 originalPatternElementKey)
        {
            // Returns null when the project has no element with this key.
            var original = patternProject.PatternElementCollection.GetPatternElement(originalPatternElementKey);
            if (original == null) return null;

            // An existing clone is returned as it is, and Added is raised again for it.
            if (patternElements.TryGetValue(original.Key, out var element))
            {
                FireCollectionChangedEvent(PatternElementCollectionInEditModeChangeType.Added, element);
                return element;
            }

            // Returns null if the clone is not a PatternElementData.
            element = original.PhxClone() as PatternElementData;
            if (element == null) return null;

            // Used information is refreshed from the state before the clone is linked into the
            // project tree.
            element.StateData.UpdateUsedInformation();
            patternProject.UsedInformation.AddChild(element.UsedInformation);

            patternElements.Add(original.Key, element);
            FireCollectionChangedEvent(PatternElementCollectionInEditModeChangeType.Added, element);

            // IsInEditMode is set only after the Added event, so handlers still see it as false
            // for a new clone.
            element.IsInEditMode = true;
            return element;
        }

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_PatternElementKeys"/>
        public IReadOnlyList<Key16> PatternElementKeys => patternElements.Keys.ToList();

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_PatternElements"/>
        IReadOnlyList<IPatternElementData> IPatternElementCollectionInEditMode.PatternElements => patternElements.Values.ToList();

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_PatternElements"/>
        [NotNull]
        internal IReadOnlyList<PatternElementData> PatternElements => patternElements.Values.ToList();

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/RemovePatternElement(Key16)"/>
        public void RemovePatternElement(Key16 key)
        {
            // An unknown key does nothing. Otherwise the clone is unlinked from the project,
            // removed, and reported.
            if (!patternElements.TryGetValue(key, out var element)) return;
            patternProject.UsedInformation.RemoveChild(element.UsedInformation);
            this.patternElements.Remove(key);
            FireCollectionChangedEvent(PatternElementCollectionInEditModeChangeType.Removed, element);
        }

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/RemovePatternElement(IPatternElementData)"/>
        public void RemovePatternElement(IPatternElementData PatternElement)
        {
            RemovePatternElement(PatternElement.Key);
        }

        /// <include file="IPatternElementCollectionInEditMode.cs" path="IPatternElementCollectionInEditMode/IPatternElementCollectionInEditMode_Process"/>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Always throws NotSupportedException, so no undo or redo record can be replayed here.
            throw new NotSupportedException("Not available for undo");
        }

        private void FireCollectionChangedEvent(PatternElementCollectionInEditModeChangeType changeType, PatternElementData item)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<PatternElementCollectionInEditModeChangeType, IPatternElementData>(changeType, item));
        }

        #endregion external

        #region file

        /// <include file="IDataContractFile.cs" path="IDataContractFile/IDataContractFile_WorkingDirectory"/>
        public string WorkingDirectory => patternProject.WorkingDirectory;

        /// <include file="IDataContractFile.cs" path="IDataContractFile/IDataContractFile_Save"/>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version;
            // A schema result of -1 means this dataset is not stored, and null is returned.
            if ((version = schema[StorageDataIdentifier.dataset285]) != -1)
            {
                switch (version)
                {
                    case 1:
                        foreach (var element in patternElements.Values)
                        {
                            // Only clones that differ from their original are written as k0
                            // children. A clone with no original gets an empty comparison result
                            // and is skipped on the next line whenever that result reports no
                            // change.
                            var result = CompareStateInEditMode(element.Key);
                            if (!result.IsChanged) continue;
                            targetNode.Add(element.Save(schema, new YElement(@"k0")));
                        }

                        // As in the main collection, a node without attributes is returned as
                        // null.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue(@"v", version);
                        break;
                    default:
                        throw new VersionNotFoundException($"{GetType().FullName}: {version}");
                }

                return targetNode.HasAttributes ? targetNode : null;
            }
            return null;
        }

        /// <include file="IDataContractFile.cs" path="IDataContractFile/IDataContractFile_Load"/>
        public bool Load(YElement node)
        {
            int version;
            // A node without a version attribute is reported as WrongNode and the load fails.
            if ((version = node.VersionAttribute()) != -1)
            {
                switch (version)
                {
                    case 1:
                        foreach (var item in node.ElementIterator())
                        {
                            switch (item.XmlKind)
                            {
                                case XmlKind.k0:
                                {
                                    var element = new PatternElementData(patternProject);
                                    // Any element that fails to load aborts with false and keeps
                                    // the clones loaded so far.
                                    if (!element.Load(item)) return false;

                                    // Each loaded clone has its used information refreshed and
                                    // linked. IsInEditMode is not set on this path.
                                    element.StateData.UpdateUsedInformation();
                                    patternProject.UsedInformation.AddChild(element.UsedInformation);
                            
                                    // A repeated key overwrites the earlier clone without
                                    // unlinking that clone's UsedInformation.
                                    patternElements[element.Key] = element;
                                    break;
                                }
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, item.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        break;
                    default:
                        // An unsupported version is reported, but Load still returns true with
                        // nothing read.
                        FileReportWriter.AddError(node.Name.LocalName, @"VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            return true;
        }

        #endregion file
    }
}
