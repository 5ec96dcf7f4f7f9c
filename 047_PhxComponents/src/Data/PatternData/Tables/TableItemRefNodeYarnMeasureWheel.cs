/*
 * Holds one entry of a yarn measure wheel table reference: a description, a correction value, a
 * yarn carrier key and a YCU number, linked to a single pattern by key and to an owning
 * TableItemRefYarnMeasureWheel. Each property setter does four things in order: it records an
 * undo/redo task with the transaction manager, assigns the field, marks the owner modified and
 * raises NodeChanged. Process replays such a task by assigning through those same setters. Save
 * and Load move the values to and from attributes on a YElement. Load, InitDefaults and Relocate
 * write fields directly, so they record no task and raise no event.
 */
#region

using System;
using System.Data;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System.Xml.Linq;


#endregion

namespace Phx.Components.Data.PatternData.Tables {
    internal class TableItemRefNodeYarnMeasureWheel : ITableItemRefNodeYarnMeasureWheel, ITableItemRefNodeBase, IDataContractRef, IDataContract {
        /// <summary>
        /// The owner and the pattern key are stored as given. The other fields keep their default
        /// values, with a null description, until InitDefaults or Load sets them.
        /// </summary>
        public TableItemRefNodeYarnMeasureWheel(
            TableItemRefYarnMeasureWheel tableItemYarnMeasureWheel, Key16 singlePatternKey)
        {
            this.tableItemYarnMeasureWheel = tableItemYarnMeasureWheel;
            this.singlePatternKey = singlePatternKey;
        }

        /// <summary>
        /// Handlers are kept in the WeakEvent field. FireChangedEvent raises the event and passes
        /// the enum value of the property that changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeYarnMeasureWheelProperties>> NodeChanged {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// The owner may be null. The setters and FindSinglePattern reach it only through
        /// null-conditional access, so a null owner gives no error.
        /// </summary>
        [CanBeNull]
        internal TableItemRefYarnMeasureWheel TableItemYarnMeasureWheel => tableItemYarnMeasureWheel;


        /// <summary>
        /// Assigns fields directly, with no transaction task, no event and no SetModified call.
        /// singlePatternKey is left as it is.
        /// </summary>
        internal void InitDefaults() {

            description = String.Empty;
            correction = 0;

            ycuNumber = 0;
            yYarnCarrierKey = Key16.Empty;
        }

        // from IDataContractRef
        public Key16 SinglePatternKey => singlePatternKey;

        /// <summary>
        /// return the single pattern that is owning the TableYarnMeasureWheellEntry
        /// </summary>
        public ISinglePatternData FindSinglePattern() {
            // If the owner or its Table is null, the chain yields null and the method returns
            // null.
            PatternProject.PatternProjectData dataPatternProject = tableItemYarnMeasureWheel?.Table?.PatternProject;
            if (dataPatternProject == null)
                return null;

            PatternCollection patternCollection = dataPatternProject.PatternCollection;
            if (patternCollection == null)
                return null;

            // Searches single patterns across all orders and compares only the raw Key values. It
            // returns the first match, or null if no pattern matches.
            return patternCollection.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData =>
                singlePatternData.Key.Key == singlePatternKey.Key);
        }


        #region ITableYarnMeasureWheellEntry

        /// <summary>
        /// Writes through the target's public setters. If the target is this class, each value that
        /// differs records a transaction task and raises the target's event. singlePatternKey is
        /// not copied.
        /// </summary>
        public void CopyTo(ITableItemRefNodeYarnMeasureWheel target) {
            target.Description = description;
            target.Correction = correction;
            target.YYarnCarrierKey = yYarnCarrierKey;
            target.YCUNumber = ycuNumber;
        }

        public string Description {
            get => description;
            set {
                // The old value is recorded before assignment so an undo can restore it. Assigning
                // an equal string, compared by ordinal equality, does nothing at all.
                if (description != value) {
                    AddTransactionTask(description, value, TableItemRefNodeYarnMeasureWheelProperties.Description);
                    description = value;
                    tableItemYarnMeasureWheel?.SetModified();
                    FireChangedEvent(TableItemRefNodeYarnMeasureWheelProperties.Description);
                }
            }
        }

        public Key16 YYarnCarrierKey {
            get => yYarnCarrierKey;
            set {
                // Only the Key members are compared. A Key16 whose Key equals the current one
                // counts as no change and is not stored.
                if (yYarnCarrierKey.Key != value.Key) {
                    AddTransactionTask(yYarnCarrierKey, value, TableItemRefNodeYarnMeasureWheelProperties.YYarnCarrierKey);
                    yYarnCarrierKey = value;
                    tableItemYarnMeasureWheel?.SetModified();
                    FireChangedEvent(TableItemRefNodeYarnMeasureWheelProperties.YYarnCarrierKey);
                }
            }
        }


        public byte YCUNumber {
            get => ycuNumber;
            set {
                if (ycuNumber != value) {
                    AddTransactionTask(ycuNumber, value, TableItemRefNodeYarnMeasureWheelProperties.YCUNumber);

                    ycuNumber = value;
                    tableItemYarnMeasureWheel?.SetModified();
                    FireChangedEvent(TableItemRefNodeYarnMeasureWheelProperties.YCUNumber);
                }
            }
        }


        public short Correction {
            get => correction;
            set {
                if (correction != value) {
                    AddTransactionTask(correction, value, TableItemRefNodeYarnMeasureWheelProperties.Correction);

                    correction = value;
                    tableItemYarnMeasureWheel?.SetModified();
                    FireChangedEvent(TableItemRefNodeYarnMeasureWheelProperties.Correction);
                }
            }
        }

        #endregion

        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase) {
            // The direct cast throws InvalidCastException for any other node type. IsEqual checks
            // the type before it calls this method.
            TableItemRefNodeYarnMeasureWheel mainYarnMeasureWheel = (TableItemRefNodeYarnMeasureWheel) mainNodeBase;

            // The description check runs only when this node's description is non-null. For
            // example, with a null description here and "A" on the main node, the check is skipped
            // and the description is not reported as a difference.
            if (description != null && String.CompareOrdinal(description, mainYarnMeasureWheel.description) != 0)
                return true;
            if (correction != mainYarnMeasureWheel.correction)
                return true;
            if (yYarnCarrierKey.Key != mainYarnMeasureWheel.yYarnCarrierKey.Key)
                return true;
            if (ycuNumber != mainYarnMeasureWheel.ycuNumber)
                return true;

            return false;
        }


        public bool IsEqual(ITableItemRefNodeBase other) {
            // A null argument or another node type fails the type pattern, so the result is false.
            // Otherwise the nodes are equal exactly when IsDifferentToMainNode finds no
            // difference.
            if (!(other is TableItemRefNodeYarnMeasureWheel typedOther))
                return false;
            if (IsDifferentToMainNode(typedOther))
                return false;
            return true;
        }


        /// <summary>
        /// Swaps the owner with no transaction task or event. Later setter calls mark the new owner
        /// modified.
        /// </summary>
        internal void Relocate(TableItemRefYarnMeasureWheel modifyEnqueue) {
            tableItemYarnMeasureWheel = modifyEnqueue;
        }

        private void FireChangedEvent(TableItemRefNodeYarnMeasureWheelProperties property) {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeYarnMeasureWheelProperties>(property));
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) {
            // If the manager instance is null, nothing is recorded. The type argument T fixed here
            // must match the IDataTaskRef<T> cast that Process uses for the same property.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        // from IDataContractRef
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType) {
            // An Undo applies OldValue; any other ProcessType applies NewValue. Because the values
            // go through the setters, a replay also marks the owner modified and raises
            // NodeChanged.
            Enum property = dataTaskRef.Property;

            // A property from another enum type is ignored without error. An unlisted value of
            // this enum throws.
            if (property is TableItemRefNodeYarnMeasureWheelProperties yarnMeasureWheelProperties) {
                switch (yarnMeasureWheelProperties) {
                    case TableItemRefNodeYarnMeasureWheelProperties.Description:
                        // Each cast must match the type that was recorded for that property:
                        // string, short, Key16 or byte.
                        Description = processType == ProcessType.Undo
                            ? ((IDataTaskRef<string>) dataTaskRef).OldValue
                            : ((IDataTaskRef<string>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeYarnMeasureWheelProperties.Correction:
                        Correction = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>) dataTaskRef).OldValue
                            : ((IDataTaskRef<short>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeYarnMeasureWheelProperties.YYarnCarrierKey:
                        YYarnCarrierKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>) dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeYarnMeasureWheelProperties.YCUNumber:
                        YCUNumber = processType == ProcessType.Undo
                            ? ((IDataTaskRef<byte>) dataTaskRef).OldValue
                            : ((IDataTaskRef<byte>) dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        // IStorageNodeItf
        public YElement Save(IStorageSchema schema, YElement targetNode) {
            // The schema's value for dataset333 selects the format. -1 writes nothing and returns
            // null, 2 writes attributes, and any other value throws VersionNotFoundException.
            switch (schema[StorageDataIdentifier.dataset333]) {
                case -1:
                    return null; // Daten nicht schreiben

                case 2: {
                    // Default values are left out: zero keys, a null or empty description, and
                    // zero numbers. For example, a node whose only non-default value is a
                    // correction of -5 gets t4="-5" and v="2".
                    if (singlePatternKey.Key != 0) {
                        targetNode.SetAttributeValue("t0", (int) singlePatternKey.Key);
                    }
                    if (!string.IsNullOrEmpty(description)) {
                        targetNode.SetAttributeValue("t1", description);
                    }
                    if (yYarnCarrierKey.Key != 0) {
                        targetNode.SetAttributeValue("t2", (int) yYarnCarrierKey.Key);
                    }
                    if (ycuNumber != 0) {
                        targetNode.SetAttributeValue("t3", (int) ycuNumber);
                    }
                    if (correction != 0) {
                        targetNode.SetAttributeValue("t4", (int) correction);
                    }
                    // The version attribute is added only if targetNode has any attribute at this
                    // point.
                    if (targetNode.HasAttributes) {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset333]);
                    }
                    break;
                }
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset333].ToString());
            }
            // Datenelement schreiben
            if (targetNode.HasAttributes) {
                return targetNode;
            }
            return null;
        }

        public bool Load(YElement node) {
            // A version of -1 logs a WrongNode error and returns false. Versions 1 and 2 are
            // parsed, and any other version logs VersionUnsupported and returns false. The out
            // arguments write the fields directly, so loading records no task and raises no event.
            switch (node.VersionAttribute()) {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // In version 1 the YCU attribute is skipped, so ycuNumber keeps whatever value it
                // had before Load.
                case 1:
                    // dataset: 333
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext()) {
                        switch (xmlKind) {
                            case XmlKind.Version:
                                break;
                            case XmlKind.YCU:
                                break;
                            case XmlKind.SinglePattern:
                                // A value that fails to parse is logged as InvalidValue and the
                                // loop moves on to the next attribute. Load still returns true.
                                if (!node.AttribIteratorValue(out singlePatternKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.Description:
                                if (!node.AttribIteratorValue(out description))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.YarnCarrier:
                                if (!node.AttribIteratorValue(out yYarnCarrierKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.Correction:
                                if (!node.AttribIteratorValue(out correction))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            // An attribute with an unrecognised kind adds a ValueIgnored warning
                            // and does not make Load fail.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                // Version 2 matches version 1 except that the YCU attribute is read into
                // ycuNumber.
                case 2:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext()) {
                        switch (xmlKind) {
                            case XmlKind.Version:
                                break;
                            case XmlKind.SinglePattern:
                                if (!node.AttribIteratorValue(out singlePatternKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.Description:
                                if (!node.AttribIteratorValue(out description))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.YarnCarrier:
                                if (!node.AttribIteratorValue(out yYarnCarrierKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.YCU:
                                if (!node.AttribIteratorValue(out ycuNumber))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.Correction:
                                if (!node.AttribIteratorValue(out correction))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    return false;
            }
            return true;
        }




        #region private members

        /// <summary>
        /// Set by the constructor and replaced by Load. FindSinglePattern uses it for lookup, and
        /// Save writes it as t0 when its Key is nonzero.
        /// </summary>
        private Key16 singlePatternKey;

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        private TableItemRefYarnMeasureWheel tableItemYarnMeasureWheel;
        /// <summary>
        /// Null until InitDefaults or Load assigns it. Save and IsDifferentToMainNode both handle
        /// the null case.
        /// </summary>
        private String description;
        private Int16 correction;


        private Byte ycuNumber;
        private Key16 yYarnCarrierKey;

        #endregion
    }
}
