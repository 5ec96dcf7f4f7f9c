/*
 * Holds five values (a factor, start and end grading-point keys, an offset and a master flag) and
 * keeps them in step with an undo mechanism, an owning table and change listeners. Each property
 * setter acts only on a real change. It records the old and new value as a transaction task, marks
 * the owner modified, then raises Changed. Process replays such a task for undo or redo by
 * assigning through the same setters. Save and Load map the fields to XML attributes t0 to t4 plus
 * a version attribute "v". Load writes the fields directly, so it raises no events and records no
 * tasks.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class ConcreteDimensioningData : IConcreteDimensioningData
    {
        #region Constructor

        /// <summary>
        /// The owner may be null. In that case the setters record no transaction tasks and mark
        /// nothing modified, but they still raise Changed.
        /// </summary>
        public ConcreteDimensioningData(TableRefBase modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        /// <summary>
        /// Copies the five values through the target's property setters, so the target does its own
        /// change detection for each one. The owner reference is not copied.
        /// </summary>
        public void CopyTo(IConcreteDimensioningData target)
        {
            target.Factor = factor;
            target.StartGradingPointKey = startGradingPointKey;
            target.EndGradingPointKey = endGradingPointKey;
            target.Offset = offset;
            target.IsMasterDimension = isMasterDimension;
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Handlers are kept in changedEvent instead of a delegate field, and each raise carries
        /// the enum value of the property that changed.
        /// </summary>
        public event EventHandler<EventArgs<ConcreteDimensioningDataProperties>> Changed
        {
            add
            {
                changedEvent.Add(value);
            }
                
            remove
            {
                changedEvent.Remove(value);
            }
        }
            
        #endregion Events

        #region Interface

        public double Factor
        {
            get
            {
                return factor;
            }
            set
            {
                // double.Equals treats NaN as equal to NaN and 0.0 as equal to -0.0, so assigning
                // NaN over NaN, or -0.0 over 0.0, counts as no change and records nothing.
                if (!factor.Equals(value))
                {
                    // The task is recorded before the field is overwritten because undo needs the
                    // old value.
                    AddTransactionTask(factor, value, ConcreteDimensioningDataProperties.Factor);

                    factor = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(ConcreteDimensioningDataProperties.Factor);
                }
            }
        }

        public Key16 StartGradingPointKey
        {
            get
            {
                return startGradingPointKey;
            }
            set
            {
                // Keys are compared only by their Key number, so a Key16 with the same number is
                // treated as unchanged and is not stored.
                if (startGradingPointKey.Key != value.Key)
                {
                    AddTransactionTask(startGradingPointKey, value, ConcreteDimensioningDataProperties.StartGradingPointKey);

                    startGradingPointKey = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(ConcreteDimensioningDataProperties.StartGradingPointKey);
                }
            }
        }

        public Key16 EndGradingPointKey
        {
            get
            {
                return endGradingPointKey;
            }
            set
            {
                if (endGradingPointKey.Key != value.Key)
                {
                    AddTransactionTask(endGradingPointKey, value, ConcreteDimensioningDataProperties.EndGradingPointKey);

                    endGradingPointKey = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(ConcreteDimensioningDataProperties.EndGradingPointKey);
                }
            }
        }

        public double Offset
        {
            get
            {
                return offset;
            }
            set
            {
                if (!offset.Equals(value))
                {
                    AddTransactionTask(offset, value, ConcreteDimensioningDataProperties.Offset);

                    offset = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(ConcreteDimensioningDataProperties.Offset);
                }
            }
        }

        public bool IsMasterDimension
        {
            get
            {
                return isMasterDimension;
            }
            set
            {
                if (isMasterDimension != value)
                {
                    AddTransactionTask(isMasterDimension, value, ConcreteDimensioningDataProperties.IsMasterDimension);

                    isMasterDimension = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(ConcreteDimensioningDataProperties.IsMasterDimension);
                }
            }
        }

        #endregion Interface

        #region Internal Methods

        /// <summary>
        /// Moves this record under another owner. Later changes are marked and recorded against the
        /// new owner, and passing null turns off both marking and recording.
        /// </summary>
        internal void Relocate(TableRefBase modifyEnqueue)
        {
            modifyParent = modifyEnqueue;
        }

        #endregion Internal Methods

        #region Private Methods

        private void FireChangedEvent(ConcreteDimensioningDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<ConcreteDimensioningDataProperties>(property));
        }

        /// <summary>
        /// T is inferred from the field's type (double, Key16 or bool) and must match the cast
        /// Process uses for that property. No task is recorded without an owner, and none is
        /// recorded when there is no transaction manager instance.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (modifyParent != null)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        #endregion Private Methods

        #region Task mechanism

        /// <summary>
        /// Undo applies the task's OldValue, and any other ProcessType applies its NewValue.
        /// Because it assigns through the setters, the replay marks the owner, raises Changed, and
        /// may record a task if a transaction is open. A task whose Property belongs to another
        /// enum is ignored, while an unlisted value of this enum throws.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is ConcreteDimensioningDataProperties specificDataProperty)
            {
                switch (specificDataProperty)
                {
                    case ConcreteDimensioningDataProperties.Factor:
                        Factor = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case ConcreteDimensioningDataProperties.StartGradingPointKey:
                        StartGradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case ConcreteDimensioningDataProperties.EndGradingPointKey:
                        EndGradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case ConcreteDimensioningDataProperties.Offset:
                        Offset = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case ConcreteDimensioningDataProperties.IsMasterDimension:
                        IsMasterDimension = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion Task mechanism

        #region Loading

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema supplies the format version for this kind of record. A value of -1 means
            // the record is not stored, so nothing is written and null is returned.
            int elementVersion = schema[StorageDataIdentifier.dataset220];
            if (elementVersion == -1)
            {
                return null;
            }

            switch (elementVersion)
            {
                // NewVersion:
                case 1:
                    // Only values that differ from their defaults are written. For example, factor
                    // 1.5 with everything else at zero or false yields t0 and v, while an
                    // all-default record writes no attribute at all.
                    if (!factor.Equals(0.0d)) { targetNode.SetAttributeValue("t0", factor); }
                    if (startGradingPointKey.Key != 0) { targetNode.SetAttributeValue("t1", startGradingPointKey.Key); }
                    if (endGradingPointKey.Key != 0) { targetNode.SetAttributeValue("t2", endGradingPointKey.Key); }
                    if (!offset.Equals(0.0d)) { targetNode.SetAttributeValue("t3", offset); }
                    if (isMasterDimension) { targetNode.SetAttributeValue("t4", isMasterDimension); }
                
                    // The version is added only when there is content, so a record with nothing to
                    // write leaves the node without a "v" attribute.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", elementVersion);
                    }

                    break;

                default:
                    // Any schema version other than 1 is a format this class cannot write, so it
                    // throws.
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + elementVersion.ToString());
            }
            // Null tells the caller the node holds nothing, as with an all-default record. A node
            // that already had child elements gets "v" and is returned.
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {   
            // A version other than 1 is reported and rejected before any attribute is read.
            if (node.VersionAttribute() == 1)
            {
                // Attributes are visited one by one through the node's iterator. An attribute that
                // is absent leaves its field at the value it already had, not at a default.
                for (XmlKind attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
                {
                    switch(attribKind)
                    {
                        case XmlKind.Version:
                            break;
                        case XmlKind.t0:
                        {
                            // Values go straight into the fields, bypassing the setters, so
                            // loading raises no Changed, records no task and does not mark the
                            // owner modified. A value that fails to parse is reported and the loop
                            // goes on, so Load still returns true.
                            if (!node.AttribIteratorValue(out factor))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        break;

                        case XmlKind.t1:
                        {
                            if (!node.AttribIteratorValue(out startGradingPointKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        break;

                        case XmlKind.t2:
                        {
                            if (!node.AttribIteratorValue(out endGradingPointKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                            break;

                        case XmlKind.t3:
                        {
                            if (!node.AttribIteratorValue(out offset))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                            break;

                        case XmlKind.t4:
                        {
                            if (!node.AttribIteratorValue(out isMasterDimension))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                            break;

                        default:
                            // Unknown attributes are reported as ignored but do not fail the load.
                            FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }

            return true;
        }

        #endregion Loading
        #region Private Fields

        /// <summary>
        /// The owner told about changes. When it is null, this record neither records transaction
        /// tasks nor marks anything modified.
        /// </summary>
        private TableRefBase modifyParent;
        private double factor;
        private Key16 startGradingPointKey;
        private Key16 endGradingPointKey;
        private double offset;
        private bool isMasterDimension;
        private readonly WeakEvent changedEvent = new WeakEvent();

        #endregion Private Fields
    }
}
