/*
 * Keeps a set of Key16 values for each TableKind and makes every change to those sets undoable.
 * Clear, the indexer setter and Add each pass the old and new state to the transaction manager
 * through AddTransactionTask, then mark the owning table modified. Process later replays such a
 * recorded task forwards or backwards by calling those same members. In recorded tasks, a
 * KeyValuePair whose Key is 0 stands for "no entry". Save and Load map the dictionary to one n0
 * child per kind, and Load fills the dictionary directly without recording anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class SintralUsedTableKeysData : ISintralUsedTableKeysData
    {
        #region private attributes

        /// <summary>
        /// Owning table. While it is null, AddTransactionTask passes nothing on and no SetModified
        /// call is made. Relocate replaces it.
        /// </summary>
        private TableRefBase modifyParent;

        /// <summary>
        /// One set per kind, so a key occurs at most once within a kind. A kind exists only after
        /// Add, the indexer setter or Load created its entry, and Clear removes the entry entirely
        /// instead of emptying it.
        /// </summary>
        private readonly Dictionary<TableKind, HashSet<Key16>> values =
            new Dictionary<TableKind, HashSet<Key16>>();

        #endregion

        #region constructor & destructor

        public SintralUsedTableKeysData(TableRefBase modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        #endregion

        /// <summary>
        /// Re-points the owner without recording a task or marking any table modified. Changes made
        /// afterwards are reported to the new owner only.
        /// </summary>
        public void Relocate(TableRefBase tableRefBase)
        {
            modifyParent = tableRefBase;
        }

        #region public functions

        /// <summary>
        /// Does nothing for a kind that has no entry. The current set object itself, not a copy, is
        /// recorded as the old value with a default pair as the new value, and it is detached from
        /// the dictionary right after. This is what lets undo of a Removed task restore it.
        /// </summary>
        public void Clear(TableKind kind)
        {
            if (values.ContainsKey(kind))
            {
                AddTransactionTask(new KeyValuePair<TableKind, HashSet<Key16>>(kind, values[kind]), default(KeyValuePair<TableKind, HashSet<Key16>>), SintralUsedTableKeysDataChangeType.Removed);
                values.Remove(kind);
                modifyParent?.SetModified();
            }
        }

        public bool ContainsKey(TableKind kind)
        {
            return values.ContainsKey(kind);
        }

        /// <summary>
        /// Each yielded array is a fresh copy of a set, so callers cannot change stored keys
        /// through it. The key order follows HashSet enumeration and is unspecified.
        /// </summary>
        public IEnumerator<KeyValuePair<TableKind, Key16[]>> GetEnumerator()
        {
            foreach (var keyValuePair in values)
            {
                yield return new KeyValuePair<TableKind, Key16[]>(keyValuePair.Key, keyValuePair.Value.ToArray());
            }
        }

        #endregion

        #region indexer

        public Key16[] this[TableKind kind]
        {
            // Returns a new array on every call, or null rather than an empty array when the kind
            // has no entry.
            get
            {
                if (values.ContainsKey(kind))
                {
                    return values[kind].ToArray();
                }

                return null;
            }
            set
            {
                // A null assignment is ignored and does not clear the kind; Clear does that.
                if (value != null)
                {
                    // The old side is the existing set, or the pair (0, null) when the kind had no
                    // entry. Process treats (0, null) as "had no entry" and undoes it with Clear.
                    // For example, setting kind A on an empty dictionary records old (0, null) and
                    // new (A, {…}).
                    AddTransactionTask(
                        values.ContainsKey(kind) ? new KeyValuePair<TableKind, HashSet<Key16>>(kind, values[kind]) : new KeyValuePair<TableKind, HashSet<Key16>>(0, null),
                        new KeyValuePair<TableKind, HashSet<Key16>>(kind, new HashSet<Key16>(value)),
                        SintralUsedTableKeysDataChangeType.Changed);
                    // The array is copied into a new set, so duplicates collapse: assigning [5, 5,
                    // 7] stores {5, 7}. Later edits to the caller's array do not reach the stored
                    // keys, and this set is a different object from the one recorded above.
                    values[kind] = new HashSet<Key16>(value);
                    modifyParent?.SetModified();
                }
            }
        }

        #endregion

        /// <summary>
        /// An unknown kind gets an empty set without any task being recorded. Only a key that was
        /// really added records an Added task and marks the owner modified, so adding an existing
        /// key changes nothing and reports nothing.
        /// </summary>
        public void Add(TableKind kind, Key16 key)
        {
            if (!values.ContainsKey(kind))
            {
                values[kind] = [];
            }

            if (values[kind].Add(key))
            {
                AddTransactionTask(default(KeyValuePair<TableKind, Key16>), new KeyValuePair<TableKind, Key16>(kind, key), SintralUsedTableKeysDataChangeType.Added);
                modifyParent?.SetModified();
            }
        }

        /// <summary>
        /// Nothing reaches the transaction manager while no owner is set. The call is also skipped
        /// when TransactionManagerAccess.Instance is null.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (modifyParent != null)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        #region interface IDataContractRef

        /// <summary>
        /// Undo applies a task's old state and redo its new state. The replay goes through Add, the
        /// indexer and Clear, so the dictionary and the owner's modified flag change just as for a
        /// direct edit.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // A Property of any other type makes the as-cast yield null, and such tasks are
            // ignored here.
            switch (dataTaskRef.Property as SintralUsedTableKeysDataChangeType?)
            {
                case null:
                    break;
                case SintralUsedTableKeysDataChangeType.Added:
                    {
                        KeyValuePair<TableKind, Key16> tableKeyPair = ((IDataTaskRef<KeyValuePair<TableKind, Key16>>)dataTaskRef).NewValue;

                        // Undo removes only the added key and leaves the kind's set in place, even
                        // when it becomes empty.
                        if (processType == ProcessType.Undo)
                        {
                            if (tableKeyPair.Key != 0)
                            {
                                values[tableKeyPair.Key].Remove(tableKeyPair.Value);
                            }
                        }
                        else
                        {
                            if (tableKeyPair.Key != 0)
                            {
                                Add(tableKeyPair.Key, tableKeyPair.Value);
                            }
                        }

                        break;
                    }
                case SintralUsedTableKeysDataChangeType.Changed:
                    {
                        KeyValuePair<TableKind, HashSet<Key16>> tableKeyPairOld = ((IDataTaskRef<KeyValuePair<TableKind, HashSet<Key16>>>)dataTaskRef).OldValue;
                        KeyValuePair<TableKind, HashSet<Key16>> tableKeyPairNew = ((IDataTaskRef<KeyValuePair<TableKind, HashSet<Key16>>>)dataTaskRef).NewValue;

                        // When both keys are 0, neither side had an entry and nothing is replayed.
                        if (tableKeyPairOld.Key != 0 || tableKeyPairNew.Key != 0)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // An old key of 0 means the kind had no entry before the change,
                                // so undo removes the entry with Clear instead of restoring a set.
                                // Example: setting a new kind B recorded (0, null) → (B, {1}), and
                                // undoing it calls Clear(B).
                                if (tableKeyPairOld.Key != 0)
                                {
                                    // The recorded set is passed as an array, and the indexer
                                    // copies it into a new set, so the task's own set stays
                                    // unchanged for a later redo.
                                    this[tableKeyPairOld.Key] = tableKeyPairOld.Value.ToArray();
                                }
                                else if (tableKeyPairNew.Key != 0)
                                {
                                    Clear(tableKeyPairNew.Key);
                                }
                            }
                            else
                            {
                                // Redo reapplies the recorded new set through the indexer.
                                if (tableKeyPairNew.Key != 0)
                                {
                                    this[tableKeyPairNew.Key] = tableKeyPairNew.Value.ToArray();
                                }
                                else if (tableKeyPairOld.Key != 0)
                                {
                                    Clear(tableKeyPairOld.Key);
                                }
                            }
                        }

                        break;
                    }
                case SintralUsedTableKeysDataChangeType.Removed:
                    {
                        // Removed tasks carry the dropped set on the old side. Undo puts it back
                        // through the indexer, and redo clears the kind again.
                        KeyValuePair<TableKind, HashSet<Key16>> tableKeyPair = ((IDataTaskRef<KeyValuePair<TableKind, HashSet<Key16>>>)dataTaskRef).OldValue;

                        if (tableKeyPair.Key != 0)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this[tableKeyPair.Key] = tableKeyPair.Value.ToArray();
                            }
                            else
                            {
                                Clear(tableKeyPair.Key);
                            }
                        }

                        break;
                    }
                default:
                    // Any other value of this enum is not handled and throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The schema's dataset230 entry selects the format. Missing returns null without touching
        /// targetNode, 1 writes the current format, and any other number throws
        /// VersionNotFoundException naming this type and the number.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            const int version = 1; // StorageDataVersion.version1Int1 (other version's holder)

            if ((schema[StorageDataIdentifier.dataset230] == (int)DataVersionState.Missing /* StorageDataVersion.versionNotSaved */))
            {
                return null;
            }
            else if (schema[(StorageDataIdentifier.dataset230)] == version)
            {
                // One n0 child per kind: t0 holds the TableKind, and t1 holds the keys written
                // with ToString(','), the same separator Load parses with.
                foreach (var table in values)
                {
                    YElement node = new YElement("n0");
                    node.SetAttributeValue((object)"t0", (object)table.Key);
                    node.SetAttributeValue("t1", table.Value.ToArray().ToString(','));
                    targetNode.Add(node);
                }

                // The version attribute is written only when at least one kind was saved, so an
                // empty dictionary adds nothing to targetNode.
                if (targetNode.HasElements)
                {
                    targetNode.SetAttributeValue((object)"v", (int)version);
                }
            }
            else
            {
                int storageDataVersion = schema[(StorageDataIdentifier.dataset230)];
                throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + storageDataVersion.ToString());
            }

            // With no kinds saved and no attributes already on targetNode, the result is null.
            if (!targetNode.HasAttributes)
            {
                return null;
            }
            return targetNode;
        }

        /// <summary>
        /// Fills the dictionary directly, bypassing Add and the indexer, so loading records no
        /// tasks and does not mark the owner modified. A version of -1 is reported as a wrong node
        /// and returns false. Any other unknown version is reported but still returns true, with
        /// nothing read.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                case 1: // StorageDataVersion.version1Int1 (other version's holder)
                    {
                        for (XmlKind firstElementKind = node.ElementIteratorXmlKindFirst(out YElement elementRef), elementKind = firstElementKind; elementKind != XmlKind.Unknown; elementKind = node.ElementIteratorXmlKindNext(elementRef))
                        {
                            if (elementKind == XmlKind.Node_n0)
                            {
                                // Reset for each n0 element. A value of 0 means "no valid kind
                                // yet", so a t1 met before a valid t0 is skipped silently. A
                                // failed Enum.TryParse also leaves 0, because TryParse sets its
                                // out value to default on failure.
                                TableKind tableKind = 0;
                                for (XmlKind attribKind = elementRef.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Unknown; attribKind = elementRef.AttribIteratorXmlKindNext())
                                {
                                    switch (attribKind)
                                    {
                                        case XmlKind.Attrib_t0:
                                            if (!elementRef.AttribIteratorValue(out string tableKindText) || !Enum.TryParse<TableKind>(tableKindText, out tableKind))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                            }
                                            break;
                                        case XmlKind.Attrib_t1:
                                            if (tableKind != 0)
                                            {
                                                Key16[] keys;
                                                if (elementRef.AttribIteratorValue(out string keysText) && ArrayExtension.TryParse<Key16>(keysText, ',', out keys))
                                                {
                                                    // A later n0 with the same kind replaces the earlier
                                                    // keys, and duplicate keys within t1 collapse in the
                                                    // set.
                                                    values[tableKind] = new HashSet<Key16>(keys);
                                                }
                                                else
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                                }
                                            }
                                            break;
                                        default:
                                            FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, elementRef.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            }
                        }

                        break;
                    }
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                        break;
                    }
            }

            return true;
        }

        #endregion
    }
}
