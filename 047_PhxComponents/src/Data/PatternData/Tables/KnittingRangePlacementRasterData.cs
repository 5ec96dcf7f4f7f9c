/*
 * Holds a placement raster made of three arrays: table item keys, vertical steppings in cm and
 * vertical steppings in stitches. It also holds a vertical position, both in cm and in stitches.
 * Each property setter skips an unchanged value, hands the old and new value to the transaction
 * manager, assigns the field and then raises Changed with the property that moved. Process replays
 * a recorded task by passing its old or new value back through the same setter, so undo and redo
 * also notify listeners. Save writes the non-default fields as short attributes tagged with schema
 * version 1, and Load reads them back, reporting bad or unknown attributes to the file report
 * instead of throwing.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Data = Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables
{
    public class KnittingRangePlacementRasterData : IKnittingRangePlacementRasterData
    {
        /// <summary>
        /// Backing store for the Changed event: the event's add and remove accessors forward to it,
        /// and FireChangedEvent raises through it with this instance as sender.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent("TableItemRefPositionInfo.KnittingRangePlacementRasterData.Changed");

        private Data.Key16[] knittingRangeTableItemKeys = new Data.Key16[0];
        public Data.Key16[] KnittingRangeTableItemKeys
        {
            get
            {
                return knittingRangeTableItemKeys;
            }
            set
            {
                // This is a reference comparison. A different array with the same contents still
                // counts as a change; only reassigning the same instance is skipped.
                if (knittingRangeTableItemKeys == value)
                    return;

                // The task is recorded before the field is overwritten, because the old value must
                // still be readable here for undo to restore it.
                AddTransactionTask(knittingRangeTableItemKeys, value, KnittingRangePlacementRasterDataProperties.KnittingRangeTableItemKeys);

                knittingRangeTableItemKeys = value;
                FireChangedEvent(KnittingRangePlacementRasterDataProperties.KnittingRangeTableItemKeys);
            }
        }

        private double[] ySteppingsInCm = new double[0];
        public double[] YSteppingsInCm
        {
            get
            {
                return ySteppingsInCm;
            }
            set
            {
                if (ySteppingsInCm == value)
                    return;

                AddTransactionTask(ySteppingsInCm, value, KnittingRangePlacementRasterDataProperties.SteppingsInCm);

                ySteppingsInCm = value;
                FireChangedEvent(KnittingRangePlacementRasterDataProperties.SteppingsInCm);
            }
        }

        private int[] ySteppingsInStitches = new int[0];
        public int[] YSteppingsInStitches
        {
            get
            {
                return ySteppingsInStitches;
            }
            set
            {
                if (ySteppingsInStitches == value)
                    return;

                AddTransactionTask(ySteppingsInStitches, value, KnittingRangePlacementRasterDataProperties.SteppingsInStitches);

                ySteppingsInStitches = value;
                FireChangedEvent(KnittingRangePlacementRasterDataProperties.SteppingsInStitches);
            }
        }

        private double yPositionInCm = 0;
        public double YPositionInCm
        {
            get
            {
                return yPositionInCm;
            }
            set
            {
                // Positions within 0.01 of each other count as equal. For example, 5.0 to 5.005 is
                // ignored: no task is recorded and no event fires. The stitch position below uses
                // exact equality instead.
                if (Math.Abs(yPositionInCm - value) < 0.01)
                    return;

                AddTransactionTask(yPositionInCm, value, KnittingRangePlacementRasterDataProperties.YPositionInCm);

                yPositionInCm = value;
                FireChangedEvent(KnittingRangePlacementRasterDataProperties.YPositionInCm);
            }
        }

        private int yPositionInStitches = 0;
        public int YPositionInStitches
        {
            get
            {
                return yPositionInStitches;
            }
            set
            {
                if (yPositionInStitches == value)
                    return;

                AddTransactionTask(yPositionInStitches, value, KnittingRangePlacementRasterDataProperties.YPositionInStitches);

                yPositionInStitches = value;
                FireChangedEvent(KnittingRangePlacementRasterDataProperties.YPositionInStitches);
            }
        }

        public event EventHandler<EventArgs<KnittingRangePlacementRasterDataProperties>> Changed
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

        /// <summary>
        /// Writes the fields directly, so it records no transaction task and raises no Changed
        /// event. The arrays become null rather than empty, so the getters return null afterwards;
        /// Save's null-conditional length checks cope with that.
        /// </summary>
        public void Clear()
        {
            ySteppingsInCm = null;
            ySteppingsInStitches = null;
            knittingRangeTableItemKeys = null;
            yPositionInCm = 0;
            yPositionInStitches = 0;
        }

        private void FireChangedEvent(KnittingRangePlacementRasterDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<KnittingRangePlacementRasterDataProperties>(property));
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When no transaction manager instance exists, nothing is recorded, but the caller
            // still applies the change and fires the event.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property belongs to another enum are ignored without error. A value of
            // this enum with no case here throws.
            if (dataTaskRef.Property is KnittingRangePlacementRasterDataProperties property)
            {
                switch (property)
                {
                    case KnittingRangePlacementRasterDataProperties.KnittingRangeTableItemKeys:
                        // The cast type must match the T used when the setter recorded the task;
                        // for example, YPositionInCm was recorded as double and is read back as
                        // IDataTaskRef<double>. Going through the setter reapplies its equality
                        // check and fires Changed, and it calls AddTransactionTask again.
                        KnittingRangeTableItemKeys = processType == ProcessType.Undo ? ((IDataTaskRef<Data.Key16[]>)dataTaskRef).OldValue : ((IDataTaskRef<Data.Key16[]>)dataTaskRef).NewValue;
                        break;
                    case KnittingRangePlacementRasterDataProperties.SteppingsInCm:
                        YSteppingsInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double[]>)dataTaskRef).OldValue : ((IDataTaskRef<double[]>)dataTaskRef).NewValue;
                        break;
                    case KnittingRangePlacementRasterDataProperties.SteppingsInStitches:
                        YSteppingsInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int[]>)dataTaskRef).OldValue : ((IDataTaskRef<int[]>)dataTaskRef).NewValue;
                        break;
                    case KnittingRangePlacementRasterDataProperties.YPositionInCm:
                        YPositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case KnittingRangePlacementRasterDataProperties.YPositionInStitches:
                        YPositionInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Returns the node only if at least one attribute was written. It returns null when the
        /// schema has no entry for this dataset or when every field holds its default.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int i;
            // The schema lookup yields the version to write; -1 means this dataset is not stored
            // at all.
            if ((i = schema[StorageDataIdentifier.dataset235]) != -1)
            {
                switch (i)
                {
                    case 1:
                        {
                            // Arrays are serialized with ',' as separator, which matches the
                            // TryParse(',', ...) calls in Load. Null or empty arrays are omitted,
                            // so they load back as whatever the field already held.
                            if (knittingRangeTableItemKeys?.Length > 0)
                                targetNode.SetAttributeValue("t0", knittingRangeTableItemKeys.ToString(','));
                            if (ySteppingsInCm?.Length > 0)
                                targetNode.SetAttributeValue("t1", ySteppingsInCm.ToString(','));
                            if (ySteppingsInStitches?.Length > 0)
                                targetNode.SetAttributeValue("t2", ySteppingsInStitches.ToString(','));
                            // This is an exact comparison with zero, unlike the 0.01 tolerance in
                            // the setter, so a position of 0.001 is still written.
                            if (!yPositionInCm.Equals(0d))
                                targetNode.SetAttributeValue("t3", yPositionInCm);
                            if (0 != yPositionInStitches)
                                targetNode.SetAttributeValue("t4", yPositionInStitches);

                            // The version attribute is added only once some data attribute exists;
                            // otherwise the HasAttributes test below yields null.
                            if (targetNode.HasAttributes)
                                targetNode.SetAttributeValue("v", i);
                            break;
                        }
                    default:
                        // Any schema version other than 1 fails loudly rather than writing data in
                        // an unknown layout.
                        throw new VersionNotFoundException(GetType().FullName + ": " + i.ToString());
                }

                return targetNode.HasAttributes ? targetNode : null;
            }
            return null;
        }

        /// <summary>
        /// Fills the fields directly, bypassing the setters, so loading fires no Changed event and
        /// records no transaction. Attributes that are absent leave their fields unchanged. It
        /// returns false only when the node carries no version attribute. An unsupported version is
        /// reported but still returns true, with nothing loaded.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    {
                        // Attributes are visited in node order through the node's own iterator,
                        // each already mapped to an XmlKind. The loop ends at XmlKind.Unused.
                        for (var t = node.AttribIteratorXmlKindFirst(); t != XmlKind.Unused; t = node.AttribIteratorXmlKindNext())
                        {
                            switch (t)
                            {
                                // The version attribute was already consumed by the switch above,
                                // so it is skipped here.
                                case XmlKind.version:
                                    break;
                                case XmlKind.dataset235_t0:
                                    // The parse writes straight into the backing field through
                                    // out, so the stored array is replaced without the reference
                                    // check the setter applies.
                                    if (!node.AttribIteratorValue(out string dataset235_Valuest0) || !dataset235_Valuest0.TryParse(',', out knittingRangeTableItemKeys))
                                        FileReportWriter.AddError(node.Name.LocalName, t, FileReport.ErrorType.InvalidValue);
                                    break;
                                case XmlKind.dataset235_t1:
                                    if (!node.AttribIteratorValue(out string dataset235_Valuest1) || !dataset235_Valuest1.TryParse(',', out ySteppingsInCm))
                                        FileReportWriter.AddError(node.Name.LocalName, t, FileReport.ErrorType.InvalidValue);
                                    break;
                                case XmlKind.dataset235_t2:
                                    if (!node.AttribIteratorValue(out string dataset235_Valuest2) || !dataset235_Valuest2.TryParse(',', out ySteppingsInStitches))
                                        FileReportWriter.AddError(node.Name.LocalName, t, FileReport.ErrorType.InvalidValue);
                                    break;
                                case XmlKind.dataset235_t3:
                                    if (!node.AttribIteratorValue(out yPositionInCm))
                                        FileReportWriter.AddError(node.Name.LocalName, t, FileReport.ErrorType.InvalidValue);
                                    break;
                                case XmlKind.dataset235_t4:
                                    // A stitch position that does not parse is reported as an
                                    // ignored value (a warning), whereas the other fields report
                                    // an invalid-value error.
                                    if (!node.AttribIteratorValue(out yPositionInStitches))
                                        FileReportWriter.AddWarning(node.Name.LocalName, t, FileReport.WarningType.ValueIgnored);
                                    break;
                                default:
                                    // Attribute kinds this dataset does not know are skipped with
                                    // a warning, so extra attributes do not stop the rest of the
                                    // node from loading.
                                    FileReportWriter.AddWarning(node.Name.LocalName, t, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                case -1:
                    // A missing version means this node is not a dataset of this type; the
                    // trailing true is passed to the report along with the error.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }
    }
}
