/*
 * Holds six optional clamp settings for one color table item, each unset until given a value. Each
 * setter ignores unchanged values, records an undo entry unless the owner is bare, marks the owner
 * modified, flags every single pattern in the project out of date and then raises Changed. The Get
 * methods resolve the value in effect: this item's own value, else the main item's stored value
 * for a sub-item, else the table default, else the type's zero value. Process replays recorded
 * entries through the setters, while Save and Load move only the set values to and from the
 * attributes t0 to t5.
 */
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Clamp parameters of a color table item.
    /// </summary>
    internal class ClampParameterRef : IClampParameterRef
    {
        /// <summary>
        /// Reference to the table item.
        /// </summary>
        [NotNull]
        private readonly TableItemRefColorParameter tableItemColorParameter;

        /// <summary>
        /// A reference to the kinds.
        /// </summary>
        private ClampKind? kind;

        /// <summary>
        /// A reference to the offsets.
        /// </summary>
        private ushort? offset;

        /// <summary>
        /// A reference to the kinds.
        /// </summary>
        private ClampRowKind? rowKind;

        /// <summary>
        /// A reference to the offsets.
        /// </summary>
        private ushort? rowOffset;

        /// <summary>
        /// A reference to the opening mode.
        /// </summary>
        private ClampOpen? open;

        /// <summary>
        /// A reference to the opening row offset.
        /// </summary>
        private ushort? openRowOffset;

        /// <summary>
        /// The event to use.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// The owner is stored as given; every setter and Get method dereferences it, so it must
        /// not be null.
        /// </summary>
        public ClampParameterRef(TableItemRefColorParameter tableItemColorParameter)
        {
            this.tableItemColorParameter = tableItemColorParameter;
        }

        /// <summary>
        /// Copies the raw stored values, not the resolved Get results, so an unset field here is
        /// also unset in the target and falls back there in the same way. Each value goes through
        /// the target's setter, so that implementation decides whether the copy is recorded or
        /// raises events.
        /// </summary>
        public void CopyTo(IClampParameterRef target)
        {
            target.Kind = this.kind;
            target.Offset = this.offset;
            target.RowKind = this.rowKind;
            target.RowOffset = this.rowOffset;
            target.Open = this.open;
            target.OpenRowOffset = this.openRowOffset;
        }

        /// <summary>
        /// Occurs after a property has changed.
        /// </summary>
        public event EventHandler<EventArgs<ClampParameterRefProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        /// <summary>
        /// True when no field is set; every Get method then resolves from the main item or the
        /// table default.
        /// </summary>
        internal bool IsEmpty => this.kind == null && this.offset == null && this.rowKind == null && this.rowOffset == null && this.open == null && this.openRowOffset == null;

        public ClampKind? Kind
        {
            get { return this.kind; }
            set
            {
                // Nullable equality: assigning the current value, including null to null, returns
                // here with no undo entry, no SetModified call and no event.
                if (this.kind == value)
                    return;

                // Records the old value before it is overwritten, so that undo can restore it
                // later.
                AddTransactionTask(this.kind, value, ClampParameterRefProperties.Kind);
                this.kind = value;

                this.tableItemColorParameter.SetModified();

                // Runs after the field is assigned, so Changed handlers read the new value.
                FireChangedEvent(ClampParameterRefProperties.Kind);
            }
        }

        /// <summary>
        /// Resolves the kind in effect; for example, with kind null on a sub-item whose main item
        /// has Kind set, that Kind is returned without reading the table default.
        /// </summary>
        public ClampKind GetKind()
        {
            if (this.kind != null)
            {
                return (ClampKind)this.kind;
            }
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter? mainItem = tableItemColorParameter.MainItem;

                // Reads the main item's stored Kind, not its resolved value, so a main item with
                // no value of its own falls straight through to the table default.
                if (mainItem != null && mainItem.Clamp.Kind != null)
                {
                    return (ClampKind)mainItem.Clamp.Kind;
                }
            }
            // With no table, or with no default kind in it, the result is default(ClampKind), the
            // enum's zero value.
            return tableItemColorParameter.Table?.Default.Clamp.Kind ?? default;
        }

        public ushort? Offset
        {
            get { return this.offset; }
            set
            {
                if (this.offset == value)
                    return;

                AddTransactionTask(this.offset, value, ClampParameterRefProperties.Offset);
                this.offset = value;

                this.tableItemColorParameter.SetModified();

                FireChangedEvent(ClampParameterRefProperties.Offset);
            }
        }

        /// <summary>
        /// Same resolution as GetKind; for example, offset null on a sub-item whose main item
        /// stores 5 gives 5, while a plain item whose table default is unset gives 0.
        /// </summary>
        public ushort GetOffset()
        {
            if (this.offset != null)
            {
                return (ushort)this.offset;
            }
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter? mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null && mainItem.Clamp.Offset != null)
                {
                    return (ushort)mainItem.Clamp.Offset;
                }
            }
            // A null table or an unset default yields 0.
            return tableItemColorParameter.Table?.Default.Clamp.Offset ?? 0;
        }

        public ClampRowKind? RowKind
        {
            get { return this.rowKind; }
            set
            {
                if (this.rowKind == value)
                    return;

                AddTransactionTask(this.rowKind, value, ClampParameterRefProperties.RowKind);
                this.rowKind = value;

                this.tableItemColorParameter.SetModified();

                FireChangedEvent(ClampParameterRefProperties.RowKind);
            }
        }

        /// <summary>
        /// Same resolution chain as GetKind, applied to the row kind.
        /// </summary>
        public ClampRowKind GetRowKind()
        {
            if (this.rowKind != null)
            {
                return (ClampRowKind)this.rowKind;
            }
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter? mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null && mainItem.Clamp.RowKind != null)
                {
                    return (ClampRowKind)mainItem.Clamp.RowKind;
                }
            }
            // Falls back to default(ClampRowKind) when no table or table default supplies a value.
            return tableItemColorParameter.Table?.Default.Clamp.RowKind ?? default;
        }

        public ushort? RowOffset
        {
            get { return this.rowOffset; }
            set
            {
                if (this.rowOffset == value)
                    return;

                AddTransactionTask(this.rowOffset, value, ClampParameterRefProperties.RowOffset);
                this.rowOffset = value;

                this.tableItemColorParameter.SetModified();

                FireChangedEvent(ClampParameterRefProperties.RowOffset);
            }
        }

        /// <summary>
        /// Same resolution chain as GetOffset, applied to the row offset.
        /// </summary>
        public ushort GetRowOffset()
        {
            if (this.rowOffset != null)
            {
                return (ushort)this.rowOffset;
            }
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter? mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null && mainItem.Clamp.RowOffset != null)
                {
                    return (ushort)mainItem.Clamp.RowOffset;
                }
            }
            return tableItemColorParameter.Table?.Default.Clamp.RowOffset ?? 0;
        }

        public ClampOpen? Open
        {
            get { return this.open; }
            set
            {
                if (this.open == value)
                    return;

                AddTransactionTask(this.open, value, ClampParameterRefProperties.Open);
                this.open = value;

                this.tableItemColorParameter.SetModified();

                FireChangedEvent(ClampParameterRefProperties.Open);
            }
        }

        /// <summary>
        /// Same resolution chain as GetKind, applied to the open mode.
        /// </summary>
        public ClampOpen GetOpen()
        {
            if (this.open != null)
            {
                return (ClampOpen)this.open;
            }
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter? mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null && mainItem.Clamp.Open != null)
                {
                    return (ClampOpen)mainItem.Clamp.Open;
                }
            }
            // Falls back to default(ClampOpen) when neither the table nor its default supplies a
            // value.
            return tableItemColorParameter.Table?.Default.Clamp.Open ?? default;
        }

        public ushort? OpenRowOffset
        {
            get { return this.openRowOffset; }
            set
            {
                if (this.openRowOffset == value)
                    return;

                AddTransactionTask(this.openRowOffset, value, ClampParameterRefProperties.OpenRowOffset);
                this.openRowOffset = value;

                this.tableItemColorParameter.SetModified();

                FireChangedEvent(ClampParameterRefProperties.OpenRowOffset);
            }
        }

        /// <summary>
        /// Same resolution chain as GetOffset, applied to the opening row offset.
        /// </summary>
        public ushort GetOpenRowOffset()
        {
            if (this.openRowOffset != null)
            {
                return (ushort)this.openRowOffset;
            }
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter? mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null && mainItem.Clamp.OpenRowOffset != null)
                {
                    return (ushort)mainItem.Clamp.OpenRowOffset;
                }
            }
            return tableItemColorParameter.Table?.Default.Clamp.OpenRowOffset ?? 0;
        }

        /// <summary>
        /// Marks derived data stale before raising Changed, so handlers already see the invalidated
        /// state. Without a table, only the event is raised.
        /// </summary>
        private void FireChangedEvent(ClampParameterRefProperties property)
        {
            if (tableItemColorParameter.Table != null)
            {
                // Walks every single pattern of every order in the project, not only the patterns
                // that use this table item.
                foreach (OrderData o in tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
                {
                    foreach (SinglePatternData spp in o.SinglePatterns)
                    {
                        // TechnicState may be absent and is skipped then; KnitProgram is
                        // dereferenced without a check.
                        if (spp.TechnicState != null)
                        {
                            spp.TechnicState.IsOutOfDate = true;
                        }
                        spp.KnitProgram.IsKnitProgramOutOfDate = true;
                    }
                }
            }
            // Raised once per setter call that actually changed a value, and carries which
            // property changed.
            changedEvent.FireEvent(this, new EventArgs<ClampParameterRefProperties>(property));
        }

        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Local")]
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Changes on a bare owner are never recorded for undo.
            if (this.tableItemColorParameter.IsBare)
                return;

            // Nothing is recorded when no transaction manager instance exists; the method name
            // implies the manager also skips recording when no transaction is open.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Processes alle elements of the data task.
        /// </summary>
        /// <param name="dataTaskRef">Information about all changes.</param>
        /// <param name="processType">What to do: process the new or old value.</param>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is ClampParameterRefProperties property)
            {
                switch (property)
                {
                    case ClampParameterRefProperties.Kind:
                        // The cast type must match the T recorded by AddTransactionTask, here
                        // ClampKind?; a different type would make the cast throw.
                        Kind = (processType == ProcessType.Undo) ? ((IDataTaskRef<ClampKind?>)dataTaskRef).OldValue : ((IDataTaskRef<ClampKind?>)dataTaskRef).NewValue;
                        break;

                    case ClampParameterRefProperties.Offset:
                        Offset = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    case ClampParameterRefProperties.Open:
                        Open = (processType == ProcessType.Undo) ? ((IDataTaskRef<ClampOpen?>)dataTaskRef).OldValue : ((IDataTaskRef<ClampOpen?>)dataTaskRef).NewValue;
                        break;

                    case ClampParameterRefProperties.OpenRowOffset:
                        OpenRowOffset = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    case ClampParameterRefProperties.RowKind:
                        RowKind = (processType == ProcessType.Undo) ? ((IDataTaskRef<ClampRowKind?>)dataTaskRef).OldValue : ((IDataTaskRef<ClampRowKind?>)dataTaskRef).NewValue;
                        break;

                    case ClampParameterRefProperties.RowOffset:
                        RowOffset = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    default:
                        // Reached only for a ClampParameterRefProperties value that has no case
                        // above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Save the element in the storage.
        /// </summary>
        /// <param name="schema">The schema of all dataset lengths and their sequence.</param>
        /// <param name="targetNode">Node to save the element in.</param>
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema gives the format version for this data: 2 writes attributes, -1 writes
            // nothing, and any other value throws.
            switch (schema[StorageDataIdentifier.dataset252])
            {
                case 2:
                    // Only set fields are written, so unset values stay unset after a round trip
                    // and keep falling back on load.
                    if (this.kind != null)
                    {
                        targetNode.SetAttributeValue("t0", this.kind);
                    }
                    if (this.offset != null)
                    {
                        targetNode.SetAttributeValue("t1", this.offset);
                    }
                    if (this.rowKind != null)
                    {
                        targetNode.SetAttributeValue("t2", this.rowKind);
                    }
                    if (this.rowOffset != null)
                    {
                        targetNode.SetAttributeValue("t3", this.rowOffset);
                    }
                    if (this.open != null)
                    {
                        targetNode.SetAttributeValue("t4", this.open);
                    }
                    if (this.openRowOffset != null)
                    {
                        targetNode.SetAttributeValue("t5", this.openRowOffset);
                    }

                    // The version attribute "v" is added only when at least one attribute exists,
                    // so a clamp with nothing set adds nothing to the node.
                    if (targetNode.HasAttributes)
                    {
                        targetNode.SetAttributeValue("v", 2);
                    }
                    break;

                case -1:
                    // no save
                    return null;

                default:
                    // The message carries the class name and the schema version that has no case.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset252].ToString());
            }

            // Returns null when the node has no attributes, which the caller can take as "nothing
            // to store".
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Load the element from the storage.
        /// </summary>
        /// <param name="node">Node to load the element from.</param>
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public bool Load(YElement node)
        {
            // Dispatches on the node's version attribute; -1 is treated as a wrong node and any
            // other value except 2 as unsupported.
            switch (node.VersionAttribute())
            {
                case 2:
                    // Iterates over the node's attributes as XmlKind values until Invalid ends the
                    // loop.
                    for (var n = node.AttribIteratorXmlKindFirst(); n != XmlKind.Invalid; n = node.AttribIteratorXmlKindNext())
                    {
                        switch (n)
                        {
                            // The version attribute was already read by the switch above.
                            case XmlKind.Version:
                                break;

                            case XmlKind.t0:
                                // Enum.TryParse accepts member names and numeric strings; a failed
                                // read or parse reports an error and leaves the field unchanged.
                                if (!node.AttribIteratorValue(out string valueClampKind) || !Enum.TryParse(valueClampKind, out ClampKind valueClampKind0))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                // Assigns the field directly, bypassing the setter, so loading
                                // records no undo entry, calls no SetModified and raises no event.
                                this.kind = valueClampKind0;
                                break;

                            case XmlKind.t1:
                                // A missing or non-ushort value is reported as invalid and leaves
                                // the offset unchanged.
                                if (!node.AttribIteratorValue(out ushort valueClampOffset))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                this.offset = valueClampOffset;
                                break;

                            case XmlKind.t2:
                                // Parsed like t0, but into ClampRowKind.
                                if (!node.AttribIteratorValue(out string valueClampRowKind) || !Enum.TryParse(valueClampRowKind, out ClampRowKind valueClampRowKind0))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                this.rowKind = valueClampRowKind0;
                                break;

                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out ushort valueClampRowOffset))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                this.rowOffset = valueClampRowOffset;
                                break;

                            case XmlKind.t4:
                                // Parsed like t0, but into ClampOpen.
                                if (!node.AttribIteratorValue(out string valueClampOpen) || !Enum.TryParse(valueClampOpen, out ClampOpen valueClampOpen0))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }

                                this.open = valueClampOpen0;
                                break;

                            case XmlKind.t5:
                                // Read like t1; the value becomes the opening row offset.
                                if (!node.AttribIteratorValue(out ushort valueOpenClampRowOffset))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                this.openRowOffset = valueOpenClampRowOffset;
                                break;

                            default:
                                // An unknown attribute only produces a warning, so loading
                                // continues.
                                FileReportWriter.AddWarning(node.Name.LocalName, n, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;

                case -1:
                    // The only path that returns false, signalling a wrong node to the caller.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                default:
                    // An unsupported version is reported but still returns true, leaving every
                    // field as it was before the call.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            // Attributes that are absent do not reset their fields, so any values set before Load
            // are kept.
            return true;
        }
    }
}
