/*
 * Holds three optional settings for a table item's color parameter, where null means "not set
 * here". The public setters record an undo/redo data task, flag the owner as modified, mark every
 * pattern's technic state and knit program as out of date, and then raise Changed. The Get methods
 * resolve the effective value in a fixed order: this item's own value, then the main item's value
 * if this is a sub item, then the table default, and finally the type's default. Process replays
 * recorded tasks through those same setters, while Save and Load persist the non-null values as
 * attributes t0, t1 and t2 along with a version attribute v.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class AdditionalParameterRef : IAdditionalParameterRef
    {
        /// <summary>
        /// Owning parameter, used for the bare check, SetModified, the main-item fallback, and the
        /// table that gives both the default and the project to invalidate.
        /// </summary>
        [NotNull]
        private readonly TableItemRefColorParameter tableItemColorParameter;

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// These fields stay null until set. The Get methods treat null as "inherit", and IsEmpty
        /// is true only while all three are null.
        /// </summary>
        private YcBorderPosInstruction? ycBorderPosInstruction;
        private short? ycBorderPosNeedleOffset;
        private YcInSystem? ycInSystem;

        public AdditionalParameterRef([NotNull] TableItemRefColorParameter tableItemColorParameter)
        {
            this.tableItemColorParameter = tableItemColorParameter;
        }

        /// <inheritdoc />
        public void CopyTo(IAdditionalParameterRef target)
        {
            target.YcBorderPosInstruction = ycBorderPosInstruction;
            target.YcBorderPosNeedleOffset = ycBorderPosNeedleOffset;
            target.YcInSystem = ycInSystem;
        }

        public event EventHandler<EventArgs<AdditionalParameterRefProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public YcBorderPosInstruction? YcBorderPosInstruction
        {
            get => ycBorderPosInstruction;
            set
            {
                // An unchanged value returns here, so it records no task, sets no modified flag
                // and fires no event. Two nulls compare equal.
                if (ycBorderPosInstruction == value)
                {
                    return;
                }

                // The task is recorded before the field changes, so the old value it captures is
                // still the current one.
                AddTransactionTask(ycBorderPosInstruction, value, AdditionalParameterRefProperties.YcBorderPosInstruction);

                ycBorderPosInstruction = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(AdditionalParameterRefProperties.YcBorderPosInstruction);
            }
        }

        /// <summary>
        /// Example: own value null, this is a sub item, and the main item has a value set, so that
        /// value is returned. If neither is set, the table default is used; with no table at all,
        /// the enum's default (its zero value) is returned.
        /// </summary>
        public YcBorderPosInstruction GetYcBorderPosInstruction()
        {
            if (ycBorderPosInstruction != null)
            {
                return (YcBorderPosInstruction)ycBorderPosInstruction;
            }

            // If MainItem is null, the null-conditional yields null, the test fails and lookup
            // falls through to the table default.
            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.Additional.YcBorderPosInstruction != null)
            {
                return (YcBorderPosInstruction)tableItemColorParameter.MainItem.Additional.YcBorderPosInstruction;
            }

            return tableItemColorParameter.Table?.Default.Additional.YcBorderPosInstruction ?? default(YcBorderPosInstruction);
        }

        public short? YcBorderPosNeedleOffset
        {
            get => ycBorderPosNeedleOffset;
            set
            {
                if (ycBorderPosNeedleOffset == value)
                {
                    return;
                }

                AddTransactionTask(ycBorderPosNeedleOffset, value, AdditionalParameterRefProperties.YcBorderPosNeedleOffset);

                ycBorderPosNeedleOffset = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(AdditionalParameterRefProperties.YcBorderPosNeedleOffset);
            }
        }

        /// <summary>
        /// Same fallback order as GetYcBorderPosInstruction. The last resort is 0 when there is no
        /// table or the table default is also unset.
        /// </summary>
        public short GetYcBorderPosNeedleOffset()
        {
            if (ycBorderPosNeedleOffset != null)
            {
                return (short)ycBorderPosNeedleOffset;
            }

            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.Additional.YcBorderPosNeedleOffset != null)
            {
                return (short)tableItemColorParameter.MainItem.Additional.YcBorderPosNeedleOffset;
            }

            return tableItemColorParameter.Table?.Default.Additional.YcBorderPosNeedleOffset ?? 0;
        }

        public YcInSystem? YcInSystem
        {
            get => ycInSystem;
            set
            {
                if (ycInSystem == value)
                {
                    return;
                }

                AddTransactionTask(ycInSystem, value, AdditionalParameterRefProperties.YcInSystem);

                ycInSystem = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(AdditionalParameterRefProperties.YcInSystem);
            }
        }

        /// <summary>
        /// True when nothing is set locally, meaning every Get method resolves through the main
        /// item or the table default.
        /// </summary>
        internal bool IsEmpty
        {
            get => ycBorderPosInstruction == null && ycBorderPosNeedleOffset == null && ycInSystem == null;
        }

        /// <summary>
        /// Same fallback order: own value, then the main item's value for a sub item, then the
        /// table default, then default(YcInSystem).
        /// </summary>
        public YcInSystem GetYcInSystem()
        {
            if (ycInSystem != null)
            {
                return (YcInSystem)ycInSystem;
            }

            if (tableItemColorParameter.IsSubItem && tableItemColorParameter.MainItem?.Additional.YcInSystem != null)
            {
                return (YcInSystem)tableItemColorParameter.MainItem.Additional.YcInSystem;
            }

            return tableItemColorParameter.Table?.Default.Additional.YcInSystem ?? default(YcInSystem);
        }

        private void FireChangedEvent(AdditionalParameterRefProperties property)
        {
            // With no table there are no patterns to invalidate, but the event below still fires.
            if (tableItemColorParameter.Table != null)
            {
                // Any change marks every single pattern in every order of the project as stale,
                // not just the patterns that use this color.
                foreach (OrderData order in tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
                {
                    foreach (SinglePatternData piece in order.SinglePatterns)
                    {
                        if (piece.TechnicState != null)
                        {
                            piece.TechnicState.IsOutOfDate = true;
                        }

                        piece.KnitProgram.IsKnitProgramOutOfDate = true;
                    }
                }
            }

            // Raised after the invalidation, so handlers already see the out-of-date flags.
            changedEvent.FireEvent(this, new EventArgs<AdditionalParameterRefProperties>(property));
        }

        /// <summary>
        /// T is inferred from the nullable field, for example short?. Process casts to IDataTaskRef
        /// with these same nullable types, so the two must stay in sync.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // don't store data tasks if this is a bare item
            if (tableItemColorParameter.IsBare)
            {
                return;
            }

            // With no transaction manager instance, no task is recorded and the change cannot be
            // undone.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <inheritdoc cref="IDataContractRef.Process" />
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Replays a task by assigning through the setters, so undo and redo also set the
            // modified flag, invalidate patterns, fire Changed, and may record a new task if a
            // transaction is open.
            Enum property = dataTaskRef.Property;

            // Tasks for other property enums are ignored silently. An unlisted member of this enum
            // throws instead.
            if (property is AdditionalParameterRefProperties additionalParameterProperty)
            {
                switch (additionalParameterProperty)
                {
                    case AdditionalParameterRefProperties.YcBorderPosInstruction:
                        YcBorderPosInstruction = processType == ProcessType.Undo ? ((IDataTaskRef<YcBorderPosInstruction?>)dataTaskRef).OldValue : ((IDataTaskRef<YcBorderPosInstruction?>)dataTaskRef).NewValue;
                        break;
                    case AdditionalParameterRefProperties.YcBorderPosNeedleOffset:
                        YcBorderPosNeedleOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        break;
                    case AdditionalParameterRefProperties.YcInSystem:
                        YcInSystem = processType == ProcessType.Undo ? ((IDataTaskRef<YcInSystem?>)dataTaskRef).OldValue : ((IDataTaskRef<YcInSystem?>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <inheritdoc cref="IDataContractRef.Save(IStorageSchema,YElement)" />
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema supplies the storage version for this dataset. -1 means it is not stored,
            // so null is returned without touching the node.
            int version = schema[StorageDataIdentifier.dataset247];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                {
                    // Only values that are set are written. The names t0, t1 and t2 must match the
                    // XmlKind cases in Load.
                    if (ycBorderPosInstruction != null) { targetNode.SetAttributeValue("t0", ycBorderPosInstruction); }
                    if (ycBorderPosNeedleOffset != null) { targetNode.SetAttributeValue("t1", ycBorderPosNeedleOffset); }
                    if (ycInSystem != null) { targetNode.SetAttributeValue("t2", ycInSystem); }

                    // The version attribute is added only when something was written. So a node
                    // that arrives without attributes stays empty and null is returned below.
                    if (targetNode.HasAttributes)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    break;
                }
                default:
                    // A version this class does not know cannot be written and throws.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        /// <inheritdoc cref="IDataContractRef.Load" />
        public bool Load(YElement node)
        {
            // eval version
            int version = node.VersionAttribute();
            // Load writes the fields directly instead of using the setters, so loading records no
            // tasks, sets no modified flag and fires no events.
            switch (version)
            {
                case -1:
                    // A node without a version is reported as the wrong node and returns false.
                    // This is the only failure result.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                {
                    // Walks the attributes one at a time. Each recognised kind sets its field, so
                    // for a repeated attribute the last valid value wins.
                    for (XmlKind iter = node.AttribIteratorXmlKindFirst(); iter != XmlKind.Empty; iter = node.AttribIteratorXmlKindNext())
                    {
                        switch (iter)
                        {
                            case XmlKind.v:
                                // The version attribute was already read above.
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out string ycBorderPosInstructionTemp) || !Enum.TryParse(ycBorderPosInstructionTemp, out YcBorderPosInstruction ycBorderPosInstructionOut))
                                {
                                    // A value that cannot be read or parsed is reported and
                                    // skipped, leaving the field as it was.
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                ycBorderPosInstruction = ycBorderPosInstructionOut;
                                break;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out short ycBorderPosNeedleOffsetOut))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                ycBorderPosNeedleOffset = ycBorderPosNeedleOffsetOut;
                                break;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out string ycInSystemTemp) || !Enum.TryParse(ycInSystemTemp, out YcInSystem ycInSystemOut))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                ycInSystem = ycInSystemOut;
                                break;
                            default:
                                // Unknown attributes are not fatal: each one produces a warning
                                // and is ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, iter, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                }
                default:
                    // An unsupported version is reported, but the method still returns true with
                    // nothing loaded.
                    FileReportWriter.AddError(node.Name.LocalName, nameof(XmlKind.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }
    }
}
