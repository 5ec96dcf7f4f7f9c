/*
 * Holds the optional widening settings of one shape line: an overlap width mode, a width, an
 * increase and a filling key or id, each null while unset. Every setter follows one path: it skips
 * unchanged values, records the old and new value as a transaction task unless the shape line is
 * bare, marks the owning shape line modified and raises Changed. Process replays those tasks for
 * undo and redo through the setters. Save writes the values that are set as attributes t0 to t3,
 * and Load reads them back directly into the fields, outside that change path.
 */
using System;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class WideningRef : IWideningRef
    {
        /// <summary>
        /// The owning shape line: every change marks it modified, its IsBare decides whether
        /// transaction tasks are recorded, and it is told when the filling key changes.
        /// </summary>
        private readonly TableItemRefShapeLine tableItemShapeLine;

        public WideningRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
        {
            this.tableItemShapeLine = tableItemShapeLine;
        }

        #region IWideningRef

        ITableItemRefShapeLine IWideningRef.TableItemShapeLine => this.tableItemShapeLine;

        #endregion

        #region Internal Properties

        [NotNull]
        internal TableItemRefShapeLine TableItemShapeLine => this.tableItemShapeLine;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Copies all four values onto target through its setters, so the target records its own
        /// transaction tasks and events; the owning shape line is not copied.
        /// </summary>
        public void CopyTo(IWideningRef target)
        {
            target.ShapeOverlapWidthWidening = this.shapeOverlapWidthWidening;
            target.Width = this.width;
            target.Increase = this.increase;
            target.FillingUnionKeyOrId = this.fillingUnionKeyOrId;
        }

        #endregion

        #region IWideningRef Methods

        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Handlers are kept in changedEvent and raised through FireChangedEvent with the property
        /// that changed.
        /// </summary>
        public event EventHandler<EventArgs<WideningRefProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        #endregion

        #region IWideningRef Properties

        private ShapeOverlapWidthWidening? shapeOverlapWidthWidening;
        public ShapeOverlapWidthWidening? ShapeOverlapWidthWidening
        {
            get
            {
                return this.shapeOverlapWidthWidening;
            }

            set
            {
                // Lifted nullable comparison: null to a value, a value to null, and one value to
                // another all count as changes, but null to null does not.
                if (this.shapeOverlapWidthWidening != value)
                {
                    this.AddTransactionTask(this.shapeOverlapWidthWidening, value, WideningRefProperties.ShapeOverlapWidthWidening);
                    this.shapeOverlapWidthWidening = value;
                    this.tableItemShapeLine.SetModified();
                    this.FireChangedEvent(WideningRefProperties.ShapeOverlapWidthWidening);
                }
            }
        }

        private ushort? width;
        public ushort? Width
        {
            get
            {
                return this.width;
            }

            set
            {
                if (this.width != value)
                {
                    this.AddTransactionTask(this.width, value, WideningRefProperties.Width);
                    this.width = value;
                    this.tableItemShapeLine.SetModified();
                    this.FireChangedEvent(WideningRefProperties.Width);
                }
            }
        }

        private int? increase;
        public int? Increase
        {
            get
            {
                return this.increase;
            }

            set
            {
                if (this.increase != value)
                {
                    this.AddTransactionTask(this.increase, value, WideningRefProperties.Increase);
                    this.increase = value;
                    this.tableItemShapeLine.SetModified();
                    this.FireChangedEvent(WideningRefProperties.Increase);
                }
            }
        }

        private UnionKeKeyOrId? fillingUnionKeyOrId;
        public UnionKeKeyOrId? FillingUnionKeyOrId
        {
            get
            {
                return this.fillingUnionKeyOrId;
            }

            set
            {
                if (this.fillingUnionKeyOrId != value)
                {
                    // The filling key is the only setting whose change also updates the shape
                    // line's module usage. The call gets the previous and the new key with each
                    // null replaced by KeKey16.Empty; for example, going from null to key K passes
                    // KeKey16.Empty and K.
                    this.AddTransactionTask(this.fillingUnionKeyOrId, value, WideningRefProperties.FillingUnionKeyOrId);

                    this.tableItemShapeLine.UpdateModuleUsed(this.fillingUnionKeyOrId ?? KeKey16.Empty, value ?? KeKey16.Empty, this.tableItemShapeLine);
                    this.fillingUnionKeyOrId = value;
                    this.tableItemShapeLine.SetModified();
                    this.FireChangedEvent(WideningRefProperties.FillingUnionKeyOrId);
                }
            }
        }

        #endregion

        private void FireChangedEvent(WideningRefProperties property)
        {
            this.changedEvent.FireEvent(
                this,
                new EventArgs<WideningRefProperties>(property));
        }

        /// <summary>
        /// No task is recorded when the shape line is bare or when
        /// TransactionManagerAccess.Instance is null; otherwise the manager receives this object,
        /// both values and the property, which Process later replays.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (!this.tableItemShapeLine.IsBare)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        /// <summary>
        /// Tasks whose property is not a WideningRefProperties value are ignored. Undo applies
        /// OldValue and every other process type applies NewValue, both through the setters, so a
        /// replay also marks the line modified, fires Changed and, for the filling key, updates
        /// module usage. Each cast expects the task to carry the property's nullable type, such as
        /// IDataTaskRef&lt;ushort?&gt; for Width.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is WideningRefProperties wideningProperty)
            {
                switch (wideningProperty)
                {
                    case WideningRefProperties.ShapeOverlapWidthWidening:
                        this.ShapeOverlapWidthWidening = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeOverlapWidthWidening?>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeOverlapWidthWidening?>)dataTaskRef).NewValue;
                        break;
                    case WideningRefProperties.Width:
                        this.Width = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    case WideningRefProperties.Increase:
                        this.Increase = processType == ProcessType.Undo ? ((IDataTaskRef<int?>)dataTaskRef).OldValue : ((IDataTaskRef<int?>)dataTaskRef).NewValue;
                        break;
                    case WideningRefProperties.FillingUnionKeyOrId:
                        this.FillingUnionKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Any member of the enum without a case here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public System.Xml.Linq.YElement Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
        {
            // A schema version of -1 means widenings are not stored, and Save returns null.
            int version = schema[StorageDataIdentifier.dataset192];
            if (version != -1)
            {
                switch (version)
                {
                    case 1:
                        // Only values that are set are written, so an unset value is absent from
                        // the node and Load leaves its field unchanged.
                        if (this.shapeOverlapWidthWidening.HasValue)
                        {
                            targetNode.SetAttributeValue("t0", this.shapeOverlapWidthWidening);
                        }

                        if (this.width.HasValue)
                        {
                            targetNode.SetAttributeValue("t1", this.width);
                        }

                        if (this.increase.HasValue)
                        {
                            targetNode.SetAttributeValue("t2", this.increase);
                        }

                        if (this.fillingUnionKeyOrId.HasValue)
                        {
                            targetNode.SetAttributeValue("t3", this.fillingUnionKeyOrId);
                        }

                        // Example: Width 12 with everything else null yields t1 and v, while all
                        // four null yields no attributes, and the node is then not returned.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", version);
                        }

                        break;

                    default:
                        // Only version 1 can be written; any other schema version throws.
                        throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        public bool Load(System.Xml.Linq.YElement node)
        {
            // Only version 1 is read; any other version, including -1, reports VersionUnsupported
            // and returns false.
            switch (node.VersionAttribute())
            {
                case 1:
                    for (var xKind = node.AttribIteratorXmlKindFirst(); xKind != System.Xml.Linq.XmlKind.None; xKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xKind)
                        {
                            case System.Xml.Linq.XmlKind.v:
                                continue;
                            // t4 is accepted and skipped without a warning; Save never writes it.
                            case System.Xml.Linq.XmlKind.t4:
                                continue;
                            case System.Xml.Linq.XmlKind.t0:
                                // The enum is parsed into a local variable, so an invalid t0
                                // leaves the field unchanged and only reports an error.
                                if (node.AttribIteratorValue(out string valueT0) && System.Enum.TryParse(valueT0, out ShapeOverlapWidthWidening t0))
                                {
                                    this.shapeOverlapWidthWidening = t0;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xKind, FileReport.ErrorType.InvalidValue, false);
                                }

                                continue;
                            case System.Xml.Linq.XmlKind.t1:
                                if (node.AttribIteratorValue(out ushort t1))
                                {
                                    // Values go directly into the fields, so loading records no
                                    // transaction task, does not mark the shape line modified,
                                    // raises no Changed event and leaves module usage of the
                                    // filling key untouched.
                                    this.width = t1;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xKind, FileReport.ErrorType.InvalidValue, false);
                                }

                                continue;
                            case System.Xml.Linq.XmlKind.t2:
                                if (node.AttribIteratorValue(out int t2))
                                {
                                    this.increase = t2;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xKind, FileReport.ErrorType.InvalidValue, false);
                                }

                                continue;
                            case System.Xml.Linq.XmlKind.t3:
                                if (node.AttribIteratorValue(out string valueT3) && UnionKeKeyOrId.TryParse(valueT3, out UnionKeKeyOrId t3))
                                {
                                    this.fillingUnionKeyOrId = t3;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xKind, FileReport.ErrorType.InvalidValue, false);
                                }

                                // Every handled case ends with continue, so only attribute kinds
                                // without a case reach the warning below.
                                continue;
                        }

                        FileReportWriter.AddWarning(node.Name.LocalName, xKind, FileReport.WarningType.ValueIgnored);
                    }

                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    return false;
            }

            return true;
        }
    }
}
