/*
 * Holds the intarsia binding settings of one colour table item, each as a nullable value. A setter
 * ignores a value equal to the current one. Otherwise it records an undo task (unless the item is
 * bare), stores the value and marks the owning item modified. It then flags every single pattern's
 * technic state and knit program out of date and raises Changed. The Get methods resolve the value
 * that takes effect in order: this entry's own value, then the main item's value when this is a
 * sub-item, then the table default, then a type default. Process replays undo and redo tasks
 * through the same setters, while Save and Load write and read only the values that are set, as
 * attributes t0 to t5.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Intarsia bind-off settings of one colour entry in a pattern table; every value is nullable,
    /// and null means it is inherited from the main item or the table default.
    /// </summary>
    internal class IntarsiaBindingParameterRef : IIntarsiaBindingParameterRef
    {
        /// <summary>
        /// The owning colour parameter. Every setter, every Get method and the undo recording go
        /// through it.
        /// </summary>
        [NotNull]
        private readonly TableItemRefColorParameter tableItemColorParameter;

        /// <summary>
        /// Null means "not set on this entry", and the Get methods then fall back to the main item
        /// or the table. IsEmpty is true exactly when all six fields are null.
        /// </summary>
        private BindingType? leftBindingType;
        private BindingType? rightBindingType;
        private BindingDirection? leftBindingDirection;
        private BindingDirection? rightBindingDirection;
        /// <summary>
        /// Besides the inherit rule, the knitting element fields feed the owner's module usage
        /// bookkeeping through UpdateModuleUsed in their setters.
        /// </summary>
        private UnionKeKeyOrId? leftBindingKnittingElement;
        private UnionKeKeyOrId? rightBindingKnittingElement;

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        public IntarsiaBindingParameterRef(TableItemRefColorParameter tableItemColorParameter)
        {
            this.tableItemColorParameter = tableItemColorParameter;
        }

        public event EventHandler<EventArgs<IntarsiaBindingParameterRefProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        /// <summary>
        /// True when no value is set on this entry.
        /// </summary>
        internal bool IsEmpty => leftBindingType == null && rightBindingType == null && leftBindingDirection == null && rightBindingDirection == null && leftBindingKnittingElement == null && rightBindingKnittingElement == null;

        /// <summary>
        /// Copies the raw, possibly null values through the target's setters.
        /// </summary>
        public void CopyTo(IIntarsiaBindingParameterRef target)
        {
            // Each target setter does its own equality check, records its own undo task and raises
            // its own event, so only values that differ from the target's produce a change.
            // Knitting elements also pass through the target's same-element check.
            target.LeftBindingType = leftBindingType;
            target.RightBindingType = rightBindingType;
            target.LeftBindingDirection = leftBindingDirection;
            target.RightBindingDirection = rightBindingDirection;
            target.LeftBindingKnittingElement = leftBindingKnittingElement;
            target.RightBindingKnittingElement = rightBindingKnittingElement;
        }

        public BindingType? LeftBindingType
        {
            get { return leftBindingType; }
            set
            {
                // Nullable equality treats null == null as true, so setting null on a value that
                // is not set is a no-op. No undo task is recorded, the owner is not marked
                // modified and no event is raised.
                if (leftBindingType == value)
                    return;
                // Both the old and the new value are recorded before the field changes, so Process
                // can restore either side later.
                AddTransactionTask(leftBindingType, value, IntarsiaBindingParameterRefProperties.LeftBindingType);
                leftBindingType = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(IntarsiaBindingParameterRefProperties.LeftBindingType);
            }
        }

        /// <summary>
        /// The value is resolved in steps. Suppose the own value is null and this is a sub-item
        /// whose main item has LeftBindingType set: the main item's value is returned. If the main
        /// item's value is null too, the table default is used. If there is no table, or its
        /// default is null, default(BindingType) is returned.
        /// </summary>
        public BindingType GetLeftBindingType()
        {
            if (leftBindingType != null)
                return (BindingType)leftBindingType;
            // The type pattern fails on null, so a main item without a value falls through to the
            // table default. Items that are not sub-items never look at a main item.
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.IntarsiaBinding.LeftBindingType is BindingType main)
                return main;
            return tableItemColorParameter.Table?.Default.IntarsiaBinding.LeftBindingType ?? default;
        }

        public BindingType? RightBindingType
        {
            get { return rightBindingType; }
            set
            {
                if (rightBindingType == value)
                    return;
                AddTransactionTask(rightBindingType, value, IntarsiaBindingParameterRefProperties.RightBindingType);
                rightBindingType = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(IntarsiaBindingParameterRefProperties.RightBindingType);
            }
        }

        public BindingType GetRightBindingType()
        {
            if (rightBindingType != null)
                return (BindingType)rightBindingType;
            // The same fallback order as for the left side: own value, then the main item for a
            // sub-item, then the table default, then default(BindingType).
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.IntarsiaBinding.RightBindingType is BindingType main)
                return main;
            return tableItemColorParameter.Table?.Default.IntarsiaBinding.RightBindingType ?? default;
        }

        public BindingDirection? LeftBindingDirection
        {
            get { return leftBindingDirection; }
            set
            {
                if (leftBindingDirection == value)
                    return;
                AddTransactionTask(leftBindingDirection, value, IntarsiaBindingParameterRefProperties.LeftBindingDirection);
                leftBindingDirection = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(IntarsiaBindingParameterRefProperties.LeftBindingDirection);
            }
        }

        public BindingDirection GetLeftBindingDirection()
        {
            if (leftBindingDirection != null)
                return (BindingDirection)leftBindingDirection;
            // The main item is consulted only for a sub-item, and the pattern match skips it when
            // its direction is null.
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.IntarsiaBinding.LeftBindingDirection is BindingDirection main)
                return main;
            return tableItemColorParameter.Table?.Default.IntarsiaBinding.LeftBindingDirection ?? default;
        }

        public BindingDirection? RightBindingDirection
        {
            get { return rightBindingDirection; }
            set
            {
                if (rightBindingDirection == value)
                    return;
                AddTransactionTask(rightBindingDirection, value, IntarsiaBindingParameterRefProperties.RightBindingDirection);
                rightBindingDirection = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(IntarsiaBindingParameterRefProperties.RightBindingDirection);
            }
        }

        public BindingDirection GetRightBindingDirection()
        {
            if (rightBindingDirection != null)
                return (BindingDirection)rightBindingDirection;
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.IntarsiaBinding.RightBindingDirection is BindingDirection main)
                return main;
            // With no table, or a null table default, this falls to default(BindingDirection).
            return tableItemColorParameter.Table?.Default.IntarsiaBinding.RightBindingDirection ?? default;
        }

        public UnionKeKeyOrId? LeftBindingKnittingElement
        {
            get { return leftBindingKnittingElement; }
            set
            {
                // Going from null to a value, or from a value to null, always passes this check.
                // The same-element test below runs only when both the old and the new value are
                // set.
                if (leftBindingKnittingElement == value)
                    return;
                // Like the border processing elements: a replacement between two elements that
                // stand for the same knitting element is dropped.
                if (leftBindingKnittingElement != null && value != null && !tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(leftBindingKnittingElement.Value, (UnionKeKeyOrId)value))
                    return;
                AddTransactionTask(leftBindingKnittingElement, value, IntarsiaBindingParameterRefProperties.LeftBindingKnittingElement);
                // UpdateModuleUsed receives the old element and the new one, with null mapped to
                // KeKey16.Empty. It reads the field as the old value, so it has to run before the
                // assignment on the next line.
                tableItemColorParameter.UpdateModuleUsed(leftBindingKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);
                leftBindingKnittingElement = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(IntarsiaBindingParameterRefProperties.LeftBindingKnittingElement);
            }
        }

        public UnionKeKeyOrId GetLeftBindingKnittingElement()
        {
            if (leftBindingKnittingElement != null)
                return (UnionKeKeyOrId)leftBindingKnittingElement;
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.IntarsiaBinding.LeftBindingKnittingElement is UnionKeKeyOrId main)
                return main;
            // The final fallback here is KeKey16.Empty and not the type default, so an entry that
            // is unset everywhere resolves to the empty key.
            return tableItemColorParameter.Table?.Default.IntarsiaBinding.LeftBindingKnittingElement ?? KeKey16.Empty;
        }

        public UnionKeKeyOrId? RightBindingKnittingElement
        {
            get { return rightBindingKnittingElement; }
            set
            {
                if (rightBindingKnittingElement == value)
                    return;
                // The same rule as on the left side: replacing one set value with another that
                // stands for the same knitting element leaves the field unchanged and records
                // nothing.
                if (rightBindingKnittingElement != null && value != null && !tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(rightBindingKnittingElement.Value, (UnionKeKeyOrId)value))
                    return;
                AddTransactionTask(rightBindingKnittingElement, value, IntarsiaBindingParameterRefProperties.RightBindingKnittingElement);
                // As on the left side, usage is updated from the old value before it is
                // overwritten.
                tableItemColorParameter.UpdateModuleUsed(rightBindingKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);
                rightBindingKnittingElement = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(IntarsiaBindingParameterRefProperties.RightBindingKnittingElement);
            }
        }

        public UnionKeKeyOrId GetRightBindingKnittingElement()
        {
            if (rightBindingKnittingElement != null)
                return (UnionKeKeyOrId)rightBindingKnittingElement;
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.IntarsiaBinding.RightBindingKnittingElement is UnionKeKeyOrId main)
                return main;
            // The right side falls back to KeKey16.Empty as well when neither the main item nor
            // the table has a value.
            return tableItemColorParameter.Table?.Default.IntarsiaBinding.RightBindingKnittingElement ?? KeKey16.Empty;
        }

        /// <summary>
        /// A binding change makes the technic state and knit program of every single pattern out
        /// of date, as the other colour parameters do.
        /// </summary>
        private void FireChangedEvent(IntarsiaBindingParameterRefProperties property)
        {
            // Without a table, the null-conditional skips the flagging but the event below is
            // still raised. When a collection exists, every single pattern in every order is
            // flagged, not only the ones that use this table.
            if (tableItemColorParameter.Table?.PatternProject.PatternCollection != null)
            {
                foreach (OrderData orderData in tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
                {
                    foreach (SinglePatternData singlePatternData in orderData.SinglePatterns)
                    {
                        // A pattern may have no technic state yet, so that flag is set only when
                        // one exists; the knit program flag is set without such a check.
                        if (singlePatternData.TechnicState != null)
                            singlePatternData.TechnicState.IsOutOfDate = true;
                        singlePatternData.KnitProgram.IsKnitProgramOutOfDate = true;
                    }
                }
            }
            changedEvent.FireEvent(this, new EventArgs<IntarsiaBindingParameterRefProperties>(property));
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // A bare item records no undo tasks. Nothing is recorded either when
            // TransactionManagerAccess.Instance is null.
            if (!tableItemColorParameter.IsBare)
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property is not an IntarsiaBindingParameterRefProperties value are
            // ignored. Replay goes through the public setters, so the owner is marked modified,
            // Changed is raised and a new task may be recorded, just as for a user edit.
            if (!(dataTaskRef.Property is IntarsiaBindingParameterRefProperties property))
                return;
            switch (property)
            {
                case IntarsiaBindingParameterRefProperties.LeftBindingType:
                    // Undo restores OldValue, and every other process type applies NewValue. The
                    // cast to IDataTaskRef<BindingType?> matches the nullable type that the setter
                    // passed to AddTransactionTask.
                    LeftBindingType = processType == ProcessType.Undo ? ((IDataTaskRef<BindingType?>)dataTaskRef).OldValue : ((IDataTaskRef<BindingType?>)dataTaskRef).NewValue;
                    break;
                case IntarsiaBindingParameterRefProperties.RightBindingType:
                    RightBindingType = processType == ProcessType.Undo ? ((IDataTaskRef<BindingType?>)dataTaskRef).OldValue : ((IDataTaskRef<BindingType?>)dataTaskRef).NewValue;
                    break;
                case IntarsiaBindingParameterRefProperties.LeftBindingDirection:
                    LeftBindingDirection = processType == ProcessType.Undo ? ((IDataTaskRef<BindingDirection?>)dataTaskRef).OldValue : ((IDataTaskRef<BindingDirection?>)dataTaskRef).NewValue;
                    break;
                case IntarsiaBindingParameterRefProperties.RightBindingDirection:
                    RightBindingDirection = processType == ProcessType.Undo ? ((IDataTaskRef<BindingDirection?>)dataTaskRef).OldValue : ((IDataTaskRef<BindingDirection?>)dataTaskRef).NewValue;
                    break;
                case IntarsiaBindingParameterRefProperties.LeftBindingKnittingElement:
                    // Replaying a knitting element goes through the setter's same-element check,
                    // so a step between two values that stand for the same element changes
                    // nothing.
                    LeftBindingKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                    break;
                case IntarsiaBindingParameterRefProperties.RightBindingKnittingElement:
                    RightBindingKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                    break;
                default:
                    // Every property member is handled above, so reaching this branch means an
                    // enum value that has no case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only set values are written (t0..t5 in the order of the properties); an entry without
        /// values saves as null.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The version comes from the schema's dataset251 entry. With -1, nothing is written
            // and null is returned; only 1 has a layout.
            int version = schema[StorageDataIdentifier.dataset251];
            switch (version)
            {
                case 1:
                    if (leftBindingType != null)
                        targetNode.SetAttributeValue("t0", leftBindingType);
                    if (rightBindingType != null)
                        targetNode.SetAttributeValue("t1", rightBindingType);
                    if (leftBindingDirection != null)
                        targetNode.SetAttributeValue("t2", leftBindingDirection);
                    if (rightBindingDirection != null)
                        targetNode.SetAttributeValue("t3", rightBindingDirection);
                    if (leftBindingKnittingElement != null)
                        targetNode.SetAttributeValue("t4", leftBindingKnittingElement);
                    if (rightBindingKnittingElement != null)
                        targetNode.SetAttributeValue("t5", rightBindingKnittingElement);
                    // "v" is added only after at least one value has been written. An entry with
                    // no values therefore stays without attributes and saves as null below.
                    if (targetNode.HasAttributes)
                        targetNode.SetAttributeValue("v", version);
                    break;
                case -1:
                    return null;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Fills the fields directly (no undo step, no event); an unreadable value is reported and
        /// its field stays unset.
        /// </summary>
        public bool Load(YElement node)
        {
            // -1 is a fatal wrong-node error and returns false. Any other unknown version is
            // reported as unsupported and returns true, with every field left as it was.
            switch (node.VersionAttribute())
            {
                case 1:
                    for (var n = node.AttribIteratorXmlKindFirst(); n != XmlKind.Invalid; n = node.AttribIteratorXmlKindNext())
                    {
                        switch (n)
                        {
                            // The version attribute was already evaluated by the outer switch.
                            case XmlKind.Version:
                                break;
                            case XmlKind.t0:
                                // The attribute text goes through Enum.TryParse, which accepts a
                                // member name or numeric text. A read or parse failure is reported
                                // as a non-fatal error, and the field keeps its value.
                                if (node.AttribIteratorValue(out string t0) && Enum.TryParse(t0, out BindingType leftType))
                                    leftBindingType = leftType;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.t1:
                                if (node.AttribIteratorValue(out string t1) && Enum.TryParse(t1, out BindingType rightType))
                                    rightBindingType = rightType;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.t2:
                                if (node.AttribIteratorValue(out string t2) && Enum.TryParse(t2, out BindingDirection leftDirection))
                                    leftBindingDirection = leftDirection;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.t3:
                                if (node.AttribIteratorValue(out string t3) && Enum.TryParse(t3, out BindingDirection rightDirection))
                                    rightBindingDirection = rightDirection;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.t4:
                                // Knitting elements are parsed with UnionKeKeyOrId.TryParse.
                                // Because the field is set directly, the setter's same-element
                                // check and UpdateModuleUsed are not run during loading.
                                if (node.AttribIteratorValue(out string t4) && UnionKeKeyOrId.TryParse(t4, out UnionKeKeyOrId leftElement))
                                    leftBindingKnittingElement = leftElement;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.t5:
                                if (node.AttribIteratorValue(out string t5) && UnionKeKeyOrId.TryParse(t5, out UnionKeKeyOrId rightElement))
                                    rightBindingKnittingElement = rightElement;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, n, FileReport.ErrorType.InvalidValue, false);
                                break;
                            default:
                                // Unknown attributes produce only a warning, and loading goes on.
                                FileReportWriter.AddWarning(node.Name.LocalName, n, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }
    }
}
