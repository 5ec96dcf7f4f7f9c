/*
 * Tracks editable copies of a project's color arrangements, keyed by the original's key, and
 * reports how each copy differs from its original. CreateCopyOfColorArrangement clones an
 * arrangement from the project, links the clone's used-information to the project's, stores it and
 * raises CollectionChanged; RemoveColorArrangement undoes the link and removal the same way.
 * CompareStateInEditMode pairs a copy with its original by key and compares sizes, comments and
 * per-row data. Save writes only the copies that this comparison reports as changed, and Load
 * rebuilds copies from saved elements, attaching their used-information the way a fresh copy does.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    [DebuggerDisplay("ColorArrangementCollectionInEditMode: {colorArrangements.Count} CAs")]
    internal class ColorArrangementCollectionInEditMode : IColorArrangementCollectionInEditMode, IDataContractRef, IDataContract
    {
        private readonly PatternProjectData patternProject;

        /// <summary>
        /// Looks up the original in the project and the copy in this collection under the same key,
        /// then fills a StateCompareResult flag by flag.
        /// </summary>
        public IStateCompareResult CompareStateInEditMode(Key16 key)
        {
            // Fetches one control-data kind from each row and compares the two objects with
            // Equals.
            bool CompareControlData(IRowData firstRow, IRowData secondRow, ControlDataKind kind)
            {
                var first = firstRow.GetOrDefault<IControlDataBase>(kind);
                var second = secondRow.GetOrDefault<IControlDataBase>(kind);

                if (!first.Equals(second)) return false;

                return true;
            }

            var inOriginalPlatine = this.patternProject.ColorArrangementCollection.GetColorArrangement(key);
            var originalStateData = inOriginalPlatine?.StateData;
            var inEditingPlatine = this.colorArrangements.ContainsKey(key) ? this.colorArrangements[key] : null;
            var editingStateData = inEditingPlatine?.StateData;

            var res = new StateCompareResult();
            // If the key has no original in the project or no copy here, a fresh result is
            // returned with no flag set.
            if (originalStateData == null || editingStateData == null)
                return res;

            if (originalStateData.NrOfNeedles != editingStateData.NrOfNeedles)
                res.IsWidthChanged = true;
            if (originalStateData.NrOfRows != editingStateData.NrOfRows)
                res.IsHeightChanged = true;
            // If IsSizeChanged reports a change, the result returns without comparing comments or
            // rows. The row loop below indexes both states with the original's row count, so it
            // relies on both sizes being equal.
            if (res.IsSizeChanged)
                return res;

            if(!originalStateData.Comments.SequenceEqual(editingStateData.Comments))
                res.IsCommentChanged = true;

            // Rows are paired by index, so row i of the original is compared only with row i of
            // the copy.
            for (var i = 0; i < originalStateData.NrOfRows; i++)
            {
                var originalRow = originalStateData.GetRowByIndex(i);
                var editingRow = editingStateData.GetRowByIndex(i);

                if(!res.IsAnyColorIndexChanged)
                {
                    if(false /* !gdv<Key16>(originalRow, editingRow, NeedleDataKind.ColorIndex): other version */ || false /* !gdv<Key16>(originalRow, editingRow, NeedleDataKind.ExtendedColorIndex): other version */)
                        res.IsAnyColorIndexChanged = true;
                }

                // Each flag is tested only while it is still unset, so once one row sets it, later
                // rows skip that comparison.
                if (!res.IsAnyNeedleActionInfoChanged)
                {
                    if (!gdv<SymbolId>(originalRow, editingRow, NeedleDataKind.SymbolId) || false /* !gdv<NeedleActionId>(originalRow, editingRow, NeedleDataKind.NeedleActionPhase1): other version */ || false /* !gdv<NeedleActionId>(originalRow, editingRow, NeedleDataKind.NeedleActionPhase2): other version */)
                        res.IsAnyNeedleActionInfoChanged = true;
                }

                if (!res.IsAnyNeedleRangeChanged)
                {
                    if (!gdv<NeedleRangeMark>(originalRow, editingRow, NeedleDataKind.NeedleRangeMarks))
                        res.IsAnyNeedleRangeChanged = true;
                }

                if (!res.IsAnyShapeInfoChanged)
                {
                    if (false /* !gdv<KeKey16>(originalRow, editingRow, NeedleDataKind.FormKeyFlagKey): other version */ || !gdv<FormFlags>(originalRow, editingRow, NeedleDataKind.FormFlags))
                        res.IsAnyShapeInfoChanged = true;
                }

                if (!res.IsAnyNPJChanged)
                {
                    if (false /* !gdv<Key16>(originalRow, editingRow, NeedleDataKind.PatternNeedlePositionJournalKey): other version */ ||
                        false /* !gdv<Key16>(originalRow, editingRow, NeedleDataKind.ExtendedPatternNeedlePositionJournalKey): other version */)
                        res.IsAnyNPJChanged = true;
                }

                if (!res.IsAnySystemModificationChanged)
                {
                    if (false /* !gdv<SystemModificationKind>(originalRow, editingRow, NeedleDataKind.ModificationPhase1): other version */ ||
                        false /* !gdv<SystemModificationKind>(originalRow, editingRow, NeedleDataKind.ModificationPhase2): other version */)
                        res.IsAnySystemModificationChanged = true;
                }

                if (!res.IsAnyControlDataChanged)
                {
                    // Walks every ControlDataKind value and sets the flag if any kind differs
                    // between the two rows.
                    foreach (ControlDataKind kind in Enum.GetValues(typeof(ControlDataKind)))
                    {
                        if (false /* kind == ControlDataKind.Integrity: other version, no such member here */)
                            continue;

                        if (!CompareControlData(originalRow, editingRow, kind))
                            res.IsAnyControlDataChanged = true;
                    }
                }

                // A differing visual row number or design-row flag also counts as a control-data
                // change, and these two checks run for every row whether or not the flag is
                // already set.
                if (originalRow.VisualRowNumber != editingRow.VisualRowNumber)
                    res.IsAnyControlDataChanged = true;

                if (originalRow.IsDesignRow != editingRow.IsDesignRow)
                    res.IsAnyControlDataChanged = true;
            }

            return res;
        }

        /// <summary>
        /// Reads the internal buffer of needle data of kind T from each row and compares them
        /// element by element over the first buffer's length, returning false at the first
        /// difference. For example, [1,2,3] against [1,2,4] returns false at index 2, and equal
        /// buffers return true.
        /// </summary>
        internal static bool gdv<T>(IRowData firstRow, IRowData secondRow, NeedleDataKind kind) where T : struct
        {
            firstRow.GetOrDefault<INeedleDataBase<T>>(kind).TryGetInternalBuffer(out T[] firstBuff);
            secondRow.GetOrDefault<INeedleDataBase<T>>(kind).TryGetInternalBuffer(out T[] secondBuff);

            for (var i = 0; i < firstBuff.Length; i++)
            {
                if (!firstBuff[i].Equals(secondBuff[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Holds the handlers added through CollectionChanged; FireCollectionChangedEvent invokes
        /// them.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent =
            new();

        /// <summary>
        /// Maps an original arrangement's key to its edit copy, so CompareStateInEditMode can find
        /// both under one key.
        /// </summary>
        private readonly Dictionary<Key16, ColorArrangementData> colorArrangements =
            new();

        public ColorArrangementCollectionInEditMode([NotNull] PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
        }

        public event EventHandler<EventArgs<ColorArrangementCollectionInEditModeChangeType, IColorArrangementData>>
            CollectionChanged
        {
            add => this.collectionChangedEvent.Add(value);
            remove => this.collectionChangedEvent.Remove(value);
        }

        IPatternProjectData IColorArrangementCollectionInEditMode.PatternProject => this.patternProject;

        [NotNull]
        internal PatternProjectData PatternProject => this.patternProject;

        public IColorArrangementData CreateCopyOfColorArrangement(IColorArrangementData originalColorArrangement)
        {
            return this.CreateCopyOfColorArrangement(originalColorArrangement.Key);
        }

        /// <summary>
        /// Returns null if the project has no arrangement with this key. If a copy already exists,
        /// that same copy is returned and Added is raised again without cloning.
        /// </summary>
        public IColorArrangementData CreateCopyOfColorArrangement(Key16 originalColorArrangementKey)
        {
            var originalColorArrangement = this.patternProject.ColorArrangementCollection.GetColorArrangement(originalColorArrangementKey);
            if (originalColorArrangement == null)
                return null;

            if (this.colorArrangements.TryGetValue(originalColorArrangement.Key, out var value))
            {
                this.FireCollectionChangedEvent(ColorArrangementCollectionInEditModeChangeType.Added, value);
                return value;
            }

            // If the clone is not a ColorArrangementData, null is returned and nothing is
            // registered or raised.
            var copy = originalColorArrangement.PhxClone() as ColorArrangementData;
            if (copy == null)
                return null;

            // The copy's used-information is refreshed from its state data and then added as a
            // child of the project's used-information; RemoveColorArrangement removes that child
            // again.
            copy.StateData.UpdateUsedInformation();
            this.patternProject.UsedInformation.AddChild(copy.UsedInformation);

            this.colorArrangements.Add(originalColorArrangement.Key, copy);
            this.FireCollectionChangedEvent(ColorArrangementCollectionInEditModeChangeType.Added, copy);

            // The flag is set after Added has been raised, so handlers see the copy before it is
            // marked as in edit mode.
            copy.IsInEditMode = true;

            return copy;
        }

        /// <summary>
        /// ToList builds a new list on every call, so later adds or removes do not change a list
        /// already returned.
        /// </summary>
        public IReadOnlyList<Key16> ColorArrangementKeys => this.colorArrangements.Keys.ToList();

        IReadOnlyList<IColorArrangementData> IColorArrangementCollectionInEditMode.ColorArrangements =>
            this.colorArrangements.Values.ToList();
        [NotNull]
        internal IReadOnlyList<ColorArrangementData> ColorArrangements =>
            this.colorArrangements.Values.ToList();

        /// <summary>
        /// Remove a color arrangement
        /// </summary>
        /// <param name="key">The key of the color arrangement to remove</param>
        public void RemoveColorArrangement(Key16 key)
        {
            // An unknown key does nothing. Otherwise the used-information link is removed first,
            // then the entry, and Removed is raised last with the removed copy.
            if (this.colorArrangements.TryGetValue(key, out var value))
            {
                this.patternProject.UsedInformation.RemoveChild(value.UsedInformation);
                this.colorArrangements.Remove(key);
                this.FireCollectionChangedEvent(ColorArrangementCollectionInEditModeChangeType.Removed, value);
            }
        }

        public void RemoveColorArrangement(IColorArrangementData ca)
        {
            this.RemoveColorArrangement(ca.Key);
        }

        /// <summary>
        /// Undo processing always throws for this collection.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            throw new NotSupportedException("Not available for undo");
        }

        private void FireCollectionChangedEvent(ColorArrangementCollectionInEditModeChangeType changeType, ColorArrangementData item)
        {
            this.collectionChangedEvent.FireEvent(this,
                new EventArgs<ColorArrangementCollectionInEditModeChangeType, IColorArrangementData>(changeType, item));
        }

        #region IDataContract

        public string WorkingDirectory => patternProject.WorkingDirectory;

        /// <summary>
        /// The schema's entry for this dataset gives the version to write, and -1 means nothing is
        /// stored, so null is returned.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var nodeVersion = schema[StorageDataIdentifier.dataset318];
            if (nodeVersion != -1)
            {
                switch (nodeVersion)
                {
                    case var v when v == 1:
                        // Only copies whose comparison reports IsChanged are written, each as a
                        // "k0" child element.
                        foreach (var ca in this.colorArrangements.Values)
                        {
                            var res = CompareStateInEditMode(ca.Key);

                            if (res.IsChanged)
                                targetNode.Add(ca.Save(schema, new YElement($"k0")));
                        }

                        // The "v" attribute is written only when the node already has attributes
                        // or elements, so an empty node with no changed copies stays without it.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue("v", nodeVersion);
                        break;
                    default:
                        // Any schema version other than 1 throws.
                        throw new VersionNotFoundException(this.GetType().FullName + ": " + nodeVersion.ToString());
                }

                // For example, when no copy has changed and the node started empty, no "v"
                // attribute was set and null is returned.
                if (targetNode.HasAttributes == false)
                    return null;

                return targetNode;
            }
            else
                return null;
        }

        /// <summary>
        /// A node without a version attribute is reported as a wrong node and fails. Version 1
        /// loads the children, and an unsupported version is reported as an error while Load still
        /// returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            var attributeVersion = node.VersionAttribute();
            switch (attributeVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case var v when v == 1:
                    {

                        XmlKind xmlKind;
                        YElement temp;
                        // Steps through the child elements by their XmlKind until the iterator
                        // yields XmlKind.Invalid.
                        for (xmlKind = node.ElementIteratorXmlKindFirst(out temp); xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(temp))
                        {
                            switch (xmlKind)
                            {
                                case var xk when xk == XmlKind.ColorArrangementData:
                                    var colorArrangement = new ColorArrangementData(this.patternProject);
                                    // A failing child stops the load with false, and arrangements
                                    // loaded before it stay in the collection.
                                    if (colorArrangement.Load(temp) == false)
                                        return false;

                                    colorArrangement.StateData.UpdateUsedInformation();
                                    this.patternProject.UsedInformation.AddChild(colorArrangement.UsedInformation);
                                    // The indexer replaces any entry that has the same key, so
                                    // duplicate keys in the file keep the last one read.
                                    this.colorArrangements[colorArrangement.Key] = colorArrangement;
                                    break;
                                default:
                                    // Children of any other kind are skipped with a warning.
                                    FileReportWriter.AddWarning(node.Name.LocalName, temp.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        return true;
                    }
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }

        #endregion IDataContract
    }
}
