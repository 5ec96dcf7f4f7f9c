/*
 * Holds one gauge's pair of optional stitch-length values, Np and Mm, and keeps them in step with
 * the owning table node, the undo system and XML storage. Setting either value records an undo
 * task when an owner node is attached, marks the owner's stitch-length table item modified, fires
 * Changed and, if IoStatus asks for it, publishes a modification message. Process replays recorded
 * tasks for undo and redo through those same setters. Save and Load write and read the gauge id
 * and both values as attributes for storage version 1. Load assigns the fields directly, so
 * loading records no undo tasks and raises no events.
 */
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Diagnostics;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    [DebuggerDisplay("ID{GaugeId}={NpValue}/{MmValue}")]
    internal class StitchLengthGaugeNpMmValue : IStitchLengthGaugeNpMmValue, IDataContractRef, IDataContract
    {
        #region Event Fields
        
        
        /// <summary>
        /// Backs the Changed event; subscribers are added and removed only through the event
        /// accessors below.
        /// </summary>
        private readonly WeakEvent changedEvent = new();

        #endregion


        #region Fields

        /// <summary>
        /// Starts at 1250 while mmValue starts null, so a freshly built instance saves an Np
        /// attribute but no Mm attribute.
        /// </summary>
        private ushort? npValue = 1250;

        /// <summary>
        /// Null after the parameterless constructor; while it is null, setters record no undo tasks
        /// and mark no table item modified.
        /// </summary>
        private TableItemRefNodeStitchLength? tableItemRefNodeStitchLength;

        private ushort? mmValue;

        #endregion


        #region Constructors

     
        /// <summary>
        /// Leaves GaugeId at 0 and no owner node; Load can set GaugeId later and Relocate can
        /// attach an owner.
        /// </summary>
        public StitchLengthGaugeNpMmValue()
        {
        }


        public StitchLengthGaugeNpMmValue(TableItemRefNodeStitchLength tableItemRefNodeStitchLength, byte gaugeId)
        {
            this.tableItemRefNodeStitchLength = tableItemRefNodeStitchLength;
            GaugeId = gaugeId;
        }


        #endregion


        #region Event Handling
        public event EventHandler<EventArgs<StitchLengthGaugeNpMmValueProperties>>? Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        #endregion


        #region Methods
        /// <summary>
        /// Assigns through the target's own setters, so the target applies its own undo, modified
        /// and event handling, Mm first and then Np. GaugeId is not copied.
        /// </summary>
        public void CopyTo(IStitchLengthGaugeNpMmValue target)
        {
            target.MmValue = mmValue;

            target.NpValue = npValue;
        }


        /// <summary>
        /// Compares only the two values and ignores GaugeId; two nulls count as equal under
        /// nullable comparison.
        /// </summary>
        public bool IsEqual(IStitchLengthGaugeNpMmValue? other)
        {
            return other is not null
                && other.NpValue == NpValue
                && other.MmValue == MmValue;
        }

        #endregion


        #region IStitchLengthGaugeNpMmValue

        public byte GaugeId { get; private set; }


        public ushort? NpValue 
        {
            get
            {
                return npValue;
            }

            set
            {
                // Assigning the current value does nothing: no undo task, no modified flag and no
                // event.
                if (npValue != value)
                {
                    // Runs before the field changes so the task still captures the old value that
                    // undo restores.
                    AddTransactionTask(npValue, value, StitchLengthGaugeNpMmValueProperties.NpValue);

                    npValue = value;

                    tableItemRefNodeStitchLength?.TableItemStitchLength?.SetModified();

                    FireChangedEvent(StitchLengthGaugeNpMmValueProperties.NpValue);
                    // The owner node may be null here, and the message is built with it anyway.
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemRefNodeStitchLength));
                    }
                }
            }
        }


        public ushort? MmValue
        {
            get
            {
                return mmValue;
            }

            set
            {
                if (mmValue != value)
                {
                    // Same sequence as NpValue: record the task, store the value, mark the owner
                    // modified, notify, then optionally publish.
                    AddTransactionTask(mmValue, value, StitchLengthGaugeNpMmValueProperties.MmValue);

                    mmValue = value;

                    tableItemRefNodeStitchLength?.TableItemStitchLength?.SetModified();

                    FireChangedEvent(StitchLengthGaugeNpMmValueProperties.MmValue);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemRefNodeStitchLength));
                    }
                }
            }
        }
        #endregion

        #region Relocation

        /// <summary>
        /// Swaps the owner node without recording a task or firing an event, so it is not undoable.
        /// </summary>
        internal void Relocate(TableItemRefNodeStitchLength modifyEnqueue)
        {
            tableItemRefNodeStitchLength = modifyEnqueue;
        }

        #endregion

        #region Transaction
        
        private void FireChangedEvent(StitchLengthGaugeNpMmValueProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<StitchLengthGaugeNpMmValueProperties>(property));
        }


        /// <summary>
        /// T is inferred as ushort? from both setters, which matches the cast Process applies when
        /// replaying the task.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (tableItemRefNodeStitchLength is not null)
            {
                // Instance may be null, in which case nothing is recorded; whether a task is added
                // depends on an open transaction.
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }
        #endregion

        #region IDataContractRef

        /// <summary>
        /// Undo applies OldValue and any other process type applies NewValue. The replay goes
        /// through the setter, so it fires Changed and marks the owner modified again. Tasks whose
        /// property is some other enum type are ignored silently.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is StitchLengthGaugeNpMmValueProperties property)
            {
                switch (property)
                {
                    case StitchLengthGaugeNpMmValueProperties.MmValue:
                        MmValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    case StitchLengthGaugeNpMmValueProperties.NpValue:
                        NpValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Reached only for a StitchLengthGaugeNpMmValueProperties member other
                        // than the two handled here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion
        #region IDataContract

        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema chooses the storage version: -1 skips this object, 1 writes it, and any
            // other value throws.
            switch (schema[StorageDataIdentifier.dataset229])
            {
                case -1:
                    return null;
                case 1:
                    targetNode.SetAttributeValue(XmlKind.StitchLengthGaugeNpMmValuesDef0x002767C4_GaugeId, (int)GaugeId);

                    // Null values are left out rather than written, so Load leaves that field
                    // unchanged when the attribute is absent.
                    if (mmValue.HasValue)
                    {
                        targetNode.SetAttributeValue(XmlKind.StitchLengthGaugeNpMmValuesDef0x00276859_MmValue, mmValue);
                    }
                    if (npValue.HasValue)
                    {
                        targetNode.SetAttributeValue(XmlKind.StitchLengthGaugeNpMmValuesDef0x002768EE_NpValue, npValue);
                    }

                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        // The version stamp is added only when something was written.
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset229]);
                    }
                    break;
                default:
                    throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset229]}");
            }
            // A null return means nothing was written for this object.
            return targetNode.HasAttributes ? targetNode : null;
        }


        /// <summary>
        /// Returns false only for an unsupported version. Invalid or unknown attributes are
        /// reported, but loading continues and still returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            if (node.VersionAttribute() == 1)
            {
                for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Undefined; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        // The version attribute shows up in the iteration; skipping it keeps it
                        // from being reported as an ignored value.
                        case XmlKind.StitchLengthGaugeNpMmValuesDef0x000044AE_V: // Reserved
                            break;
                        case XmlKind.StitchLengthGaugeNpMmValuesDef0x002767C4_GaugeId:
                        {
                            // On a parse failure the previous value stays, so for example npValue
                            // remains 1250 on a fresh instance.
                            if (!node.AttribIteratorValue(out byte elemValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                GaugeId = elemValue;
                            }

                            break;
                        }
                        case XmlKind.StitchLengthGaugeNpMmValuesDef0x00276859_MmValue:
                        {
                            if (!node.AttribIteratorValue(out ushort elemValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                mmValue = elemValue;
                            }
                            break;
                        }
                        case XmlKind.StitchLengthGaugeNpMmValuesDef0x002768EE_NpValue:
                        {
                            if (!node.AttribIteratorValue(out ushort elemValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                npValue = elemValue;
                            }
                            break;
                        }
                        default:
                            // Unrecognised attributes are reported as warnings, not errors, and do
                            // not stop loading.
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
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

        #endregion
    }
}
