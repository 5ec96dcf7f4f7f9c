/*
 * Holds a per-size correction, made of a shape size id and a correction in centimetres and in
 * stitches, and keeps it in step with an undo mechanism, an owning table and change listeners.
 * Each setter acts only on a real change. It records the old and new value when there is an owner,
 * marks that owner modified and raises Changed. Process replays recorded tasks through the same
 * setters. Save and Load map the three values to XML attributes t0 to t2 with a version attribute
 * "v", and Load fills the fields directly without events.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class SizeSpecificDimensioningData : ISizeSpecificDimensioningData
    {
        #region Constructor

        /// <summary>
        /// With a null owner the setters still raise Changed, but they record no transaction task
        /// and mark nothing modified.
        /// </summary>
        public SizeSpecificDimensioningData(TableRefBase modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        /// <summary>
        /// Copies the three values through the target's setters, so each one goes through the
        /// target's change detection. The owner reference is not copied.
        /// </summary>
        public void CopyTo(ISizeSpecificDimensioningData target)
        {
            target.ShapeSizeId = shapeSizeId;
            target.CorrectionInCm = correctionInCm;
            target.CorrectionInStitches = correctionInStitches;
        }

        #endregion Constructor

        #region Events

        public event EventHandler<EventArgs<SizeSpecificDimensioningDataProperties>> Changed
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

        public Guid ShapeSizeId
        {
            get
            {
                return shapeSizeId;
            }
            set
            {
                // Guid compares by value, so assigning the same id again is not a change and
                // raises nothing.
                if (shapeSizeId != value)
                {
                    AddTransactionTask(shapeSizeId, value, SizeSpecificDimensioningDataProperties.ShapeSizeId);

                    shapeSizeId = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(SizeSpecificDimensioningDataProperties.ShapeSizeId);
                }
            }
        }

        public double CorrectionInCm
        {
            get
            {
                return correctionInCm;
            }
            set
            {
                // double.Equals counts NaN as equal to NaN and 0.0 as equal to -0.0, so neither
                // assignment is recorded or raised.
                if (!correctionInCm.Equals(value))
                {
                    AddTransactionTask(correctionInCm, value, SizeSpecificDimensioningDataProperties.CorrectionInCm);

                    correctionInCm = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(SizeSpecificDimensioningDataProperties.CorrectionInCm);
                }
            }
        }

        public short CorrectionInStitches
        {
            get
            {
                return correctionInStitches;
            }
            set
            {
                if (correctionInStitches != value)
                {
                    AddTransactionTask(correctionInStitches, value, SizeSpecificDimensioningDataProperties.CorrectionInStitches);

                    correctionInStitches = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(SizeSpecificDimensioningDataProperties.CorrectionInStitches);
                }
            }
        }

        #endregion Interface

        #region Private Methods

        private void FireChangedEvent(SizeSpecificDimensioningDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<SizeSpecificDimensioningDataProperties>(property));
        }

        /// <summary>
        /// T comes from the field type (Guid, double or short) and must match the cast Process
        /// applies for that property. Nothing is recorded without an owner or without a transaction
        /// manager instance.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (modifyParent != null)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        #endregion Private Methods

        #region Internal Methods

        /// <summary>
        /// Switches the owner that later changes are marked and recorded against. Passing null
        /// turns both off.
        /// </summary>
        internal void Relocate(TableRefBase modifyEnqueue)
        {
            modifyParent = modifyEnqueue;
        }

        #endregion Internal Methods

        #region Task mechanism

        /// <summary>
        /// Undo takes OldValue, and any other ProcessType takes NewValue. The replay goes through
        /// the setters, so it raises Changed and marks the owner just like a direct edit. Tasks for
        /// another property enum are ignored, and an unlisted value of this enum throws.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is SizeSpecificDimensioningDataProperties specificDataProperty)
            {
                switch (specificDataProperty)
                {
                    case SizeSpecificDimensioningDataProperties.ShapeSizeId:
                        ShapeSizeId = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    case SizeSpecificDimensioningDataProperties.CorrectionInCm:
                        CorrectionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case SizeSpecificDimensioningDataProperties.CorrectionInStitches:
                        CorrectionInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion Task mechanism

        #region File Operation

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A value of -1 from the schema means this record is not stored, so null is returned
            // without touching the node.
            int elementVersion = schema[StorageDataIdentifier.dataset221];
            if (elementVersion == -1)
            {
                return null;
            }

            switch (elementVersion)
            {
                // NewVersion:
                case 1:
                    // Default values (an empty Guid or a zero correction) are left out. For
                    // example, a record with only 2 stitches writes t2 and then v.
                    if (shapeSizeId != Guid.Empty) { targetNode.SetAttributeValue("t0", shapeSizeId); }
                    if (!correctionInCm.Equals(0.0d)) { targetNode.SetAttributeValue("t1", correctionInCm); }
                    if (correctionInStitches != 0) { targetNode.SetAttributeValue("t2", correctionInStitches); }

                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", elementVersion);
                    }

                    break;

                default:
                    // Any version other than 1 cannot be written and throws.
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + elementVersion.ToString());
            }
            // Null tells the caller the node is empty. The "v" attribute is added only when an
            // attribute or child element already exists.
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {   
            if (node.VersionAttribute() == 1)
            {
                for (XmlKind attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
                {
                    switch(attribKind)
                    {
                        case XmlKind.Version:
                            break;
                        // t3 is accepted without reading it and without the warning that other
                        // unknown attributes get.
                        case XmlKind.t3:
                            break;
                        case XmlKind.t0:
                        {
                            // The id is read as a string and then parsed. If reading fails,
                            // TryParse is skipped and shapeSizeId keeps its value; if parsing
                            // fails, TryParse sets it to Guid.Empty. Either failure is reported.
                            if (!node.AttribIteratorValue(out string tempString) || !Guid.TryParse(tempString, out shapeSizeId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                        break;

                        case XmlKind.t1:
                        {
                            // Like t0, this value goes straight into its field, so loading raises
                            // no Changed and records no task. A bad value is reported and Load
                            // still returns true.
                            if (!node.AttribIteratorValue(out correctionInCm))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                            break;

                        case XmlKind.t2:
                        {
                            if (!node.AttribIteratorValue(out correctionInStitches))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                            }
                        }
                            break;

                        default:
                            // Any other attribute is reported as ignored without failing the load.
                            FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
            }
            else
            {
                // An unsupported version is reported and no attribute is read.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }

            return true;
        }

        #endregion File Operation

        #region Private Fields

        /// <summary>
        /// When this owner is null, changes are neither recorded for undo nor marked on a table.
        /// </summary>
        private TableRefBase modifyParent;
        private Guid shapeSizeId;
        private double correctionInCm;
        private short correctionInStitches;
        private readonly WeakEvent changedEvent = new WeakEvent();

        #endregion Private Fields
    }
}
