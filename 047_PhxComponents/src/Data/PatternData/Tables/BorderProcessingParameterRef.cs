/*
 * Stores six optional border-processing overrides for one TableItemRefColorParameter: three byte
 * steps and three knitting-element references. Each Get method resolves a value in order: this
 * object, then the main item when the owner is a sub item, then the owning table's default, then a
 * fixed fallback. Every setter runs the same sequence. It ignores equal values, records a
 * transaction task unless the owner is bare, stores the value, marks the owner modified and fires
 * Changed, which also flags every single pattern's technic state and knit program as out of date.
 * Process replays recorded tasks through the same setters, and Save and Load write the set fields
 * to XML attributes and read them back.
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
    /// A null field means "not set here". Only the Get methods apply the inheritance chain, while
    /// the plain properties, CopyTo and Save expose the raw nullable values.
    /// </summary>
    internal class BorderProcessingParameterRef : IBorderProcessingParameterRef
    {
        /// <summary>
        /// Owning parameter. It supplies the bare flag, the modified flag, the main item, the table
        /// default, and access to the pattern project's module and pattern collections.
        /// </summary>
        [NotNull]
        private readonly TableItemRefColorParameter tableItemColorParameter;

        #region Konstruktor

        /// <summary>
        /// All six fields start null, so a new instance is IsEmpty and Save returns null for it
        /// until a value is set or loaded.
        /// </summary>
        public BorderProcessingParameterRef(TableItemRefColorParameter tableItemColorParameter)
        {
            this.tableItemColorParameter = tableItemColorParameter;
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Copies the raw nullable fields, not the resolved Get results, so an unset value stays
        /// unset on the target and keeps inheriting there. The assignments go through the target's
        /// setters, so the target applies its own change handling.
        /// </summary>
        public void CopyTo(IBorderProcessingParameterRef target)
        {
            target.StepLeft = stepLeft;
            target.StepRight = stepRight;
            target.StepMultiGauge = stepMultiGauge;
            target.LeftCorrectingKnittingElement = leftCorrectingKnittingElement;
            target.RightCorrectingKnittingElement = rightCorrectingKnittingElement;
            target.MultiGaugeKnittingElement = multiGaugeKnittingElement;
        }

        #endregion

        #region Event

        /// <summary>
        /// Backing store for Changed; the add and remove accessors below forward every handler to
        /// it.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        public event EventHandler<EventArgs<BorderProcessingParameterRefProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only when all six fields are null. In that case Save writes no attributes, not even
        /// the version, and returns null.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                return stepLeft == null
                    && stepRight == null
                    && stepMultiGauge == null
                    && leftCorrectingKnittingElement == null
                    && rightCorrectingKnittingElement == null
                    && multiGaugeKnittingElement == null;
            }
        }

        #endregion

        #region Eigenschaft StepLeft

        private byte? stepLeft;

        public byte? StepLeft
        {
            get { return stepLeft; }
            set
            {
                // Stops a no-op assignment before it creates a transaction entry, marks the owner
                // modified, or flags patterns out of date.
                if (stepLeft == value)
                    return;

                // The task must be recorded before the field is overwritten, because the old value
                // is needed and is lost after the assignment.
                AddTransactionTask(stepLeft, value, BorderProcessingParameterRefProperties.StepLeft);
                stepLeft = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(BorderProcessingParameterRefProperties.StepLeft, false);
            }
        }

        /// <summary>
        /// Resolution chain: returns the own value if set. Otherwise, for a sub item with a main
        /// item, it returns the main item's raw StepLeft if that is set. Otherwise it returns the
        /// table default, or 0. Example: own null, sub item, main StepLeft 3 gives 3. Own null, not
        /// a sub item, no table gives 0.
        /// </summary>
        public byte GetStepLeft()
        {
            if (stepLeft != null)
                return (byte)stepLeft;

            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null)
                {
                    // Reads the main item's raw property, not its GetStepLeft, so an unset value
                    // on the main item skips straight to the table default.
                    if (mainItem.BorderProcessing.StepLeft != null)
                        return (byte)mainItem.BorderProcessing.StepLeft;
                }
            }

            // A missing table yields 0. When a table exists, its Default and
            // Default.BorderProcessing are dereferenced without a null check.
            return tableItemColorParameter.Table?.Default.BorderProcessing.StepLeft ?? 0;
        }

        #endregion

        #region Eigenschaft StepRight

        private byte? stepRight;

        public byte? StepRight
        {
            get { return stepRight; }
            set
            {
                if (stepRight == value)
                    return;

                AddTransactionTask(stepRight, value, BorderProcessingParameterRefProperties.StepRight);
                stepRight = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(BorderProcessingParameterRefProperties.StepRight, false);
            }
        }

        /// <summary>
        /// Same chain as GetStepLeft: own value, then main item's raw StepRight, then table
        /// default, then 0.
        /// </summary>
        public byte GetStepRight()
        {
            if (stepRight != null)
                return (byte)stepRight;

            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null)
                {
                    if (mainItem.BorderProcessing.StepRight != null)
                        return (byte)mainItem.BorderProcessing.StepRight;
                }
            }

            return tableItemColorParameter.Table?.Default.BorderProcessing.StepRight ?? 0;
        }

        #endregion

        #region Eigenschaft StepMultiGauge

        private byte? stepMultiGauge;

        public byte? StepMultiGauge
        {
            get { return stepMultiGauge; }
            set
            {
                if (stepMultiGauge == value)
                    return;

                AddTransactionTask(stepMultiGauge, value, BorderProcessingParameterRefProperties.StepMultiGauge);
                stepMultiGauge = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(BorderProcessingParameterRefProperties.StepMultiGauge, false);
            }
        }

        /// <summary>
        /// Same chain as GetStepLeft, applied to StepMultiGauge, with 0 as the last fallback.
        /// </summary>
        public byte GetStepMultiGauge()
        {
            if (stepMultiGauge != null)
                return (byte)stepMultiGauge;

            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null)
                {
                    if (mainItem.BorderProcessing.StepMultiGauge != null)
                        return (byte)mainItem.BorderProcessing.StepMultiGauge;
                }
            }

            return tableItemColorParameter.Table?.Default.BorderProcessing.StepMultiGauge ?? 0;
        }

        #endregion

        #region Eigenschaft LeftCorrectingKnittingElement

        private UnionKeKeyOrId? leftCorrectingKnittingElement;

        public UnionKeKeyOrId? LeftCorrectingKnittingElement
        {
            get { return leftCorrectingKnittingElement; }
            set
            {
                if (leftCorrectingKnittingElement == value)
                    return;

                // When both the old and new values are set, the assignment goes ahead only if
                // ModuleCollection.IsOtherKnittingElement reports them as different. Otherwise it
                // is dropped silently, with no transaction, module update or event.
                if (leftCorrectingKnittingElement != null && value != null)
                {
                    if (!tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(leftCorrectingKnittingElement.Value, (UnionKeKeyOrId)value))
                        return;
                }

                AddTransactionTask(leftCorrectingKnittingElement, value, BorderProcessingParameterRefProperties.LeftCorrectingKnittingElement);
                // Tells the owner which module reference is replaced by which. A null on either
                // side is passed as KeKey16.Empty.
                tableItemColorParameter.UpdateModuleUsed(leftCorrectingKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);

                // isOnlyIdToKey becomes true when the old value is an Id and the new value is a
                // Key whose module region host has that same Id, so the same element is only
                // re-expressed. FireChangedEvent then raises Changed without marking patterns out
                // of date.
                bool isOnlyIdToKey = false;
                if (leftCorrectingKnittingElement != null)
                {
                    if (leftCorrectingKnittingElement.Value.IsId && value != null && value.Value.IsKey)
                    {
                        ModuleRegionHost edk = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);

                        if (edk != null && edk.Id == leftCorrectingKnittingElement.Value.Id)
                            isOnlyIdToKey = true;
                    }
                }

                leftCorrectingKnittingElement = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(BorderProcessingParameterRefProperties.LeftCorrectingKnittingElement, isOnlyIdToKey);
            }
        }

        /// <summary>
        /// Same chain as GetStepLeft. When nothing resolves, it returns KeKey16.Empty as a
        /// UnionKeKeyOrId instead of 0.
        /// </summary>
        public UnionKeKeyOrId GetLeftCorrectingKnittingElement()
        {
            if (leftCorrectingKnittingElement != null)
                return (UnionKeKeyOrId)leftCorrectingKnittingElement;

            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null)
                {
                    if (mainItem.BorderProcessing.LeftCorrectingKnittingElement != null)
                        return (UnionKeKeyOrId)mainItem.BorderProcessing.LeftCorrectingKnittingElement;
                }
            }

            // A missing table yields KeKey16.Empty here.
            return tableItemColorParameter.Table?.Default.BorderProcessing.LeftCorrectingKnittingElement ?? KeKey16.Empty;
        }

        #endregion

        #region Eigenschaft RightCorrectingKnittingElement

        private UnionKeKeyOrId? rightCorrectingKnittingElement;

        public UnionKeKeyOrId? RightCorrectingKnittingElement
        {
            get { return rightCorrectingKnittingElement; }
            set
            {
                if (rightCorrectingKnittingElement == value)
                    return;

                // Same rule as the left setter: when both values are set, the module collection
                // decides whether the change counts or is dropped silently.
                if (rightCorrectingKnittingElement != null && value != null)
                {
                    if (!tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(rightCorrectingKnittingElement.Value, (UnionKeKeyOrId)value))
                        return;
                }

                AddTransactionTask(rightCorrectingKnittingElement, value, BorderProcessingParameterRefProperties.RightCorrectingKnittingElement);
                tableItemColorParameter.UpdateModuleUsed(rightCorrectingKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);

                // True only for the Id-to-matching-Key rewrite described for the left element,
                // which spares the patterns from being marked out of date.
                bool isOnlyIdToKey = false;
                if (rightCorrectingKnittingElement != null)
                {
                    if (rightCorrectingKnittingElement.Value.IsId && value != null && value.Value.IsKey)
                    {
                        ModuleRegionHost edk = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);

                        if (edk != null && edk.Id == rightCorrectingKnittingElement.Value.Id)
                            isOnlyIdToKey = true;
                    }
                }

                rightCorrectingKnittingElement = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(BorderProcessingParameterRefProperties.RightCorrectingKnittingElement, isOnlyIdToKey);
            }
        }

        /// <summary>
        /// Same resolution chain as GetLeftCorrectingKnittingElement, using the main item's and
        /// table default's RightCorrectingKnittingElement.
        /// </summary>
        public UnionKeKeyOrId GetRightCorrectingKnittingElement()
        {
            if (rightCorrectingKnittingElement != null)
                return (UnionKeKeyOrId)rightCorrectingKnittingElement;

            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null)
                {
                    if (mainItem.BorderProcessing.RightCorrectingKnittingElement != null)
                        return (UnionKeKeyOrId)mainItem.BorderProcessing.RightCorrectingKnittingElement;
                }
            }

            return tableItemColorParameter.Table?.Default.BorderProcessing.RightCorrectingKnittingElement ?? KeKey16.Empty;
        }

        #endregion

        #region Eigenschaft MultiGaugeKnittingElement

        private UnionKeKeyOrId? multiGaugeKnittingElement;

        public UnionKeKeyOrId? MultiGaugeKnittingElement
        {
            get { return multiGaugeKnittingElement; }
            set
            {
                if (multiGaugeKnittingElement == value)
                    return;

                // Same guard as the other knitting-element setters: when both values are set and
                // are not reported as other elements, the assignment is ignored.
                if (multiGaugeKnittingElement != null && value != null)
                {
                    if (!tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(multiGaugeKnittingElement.Value, (UnionKeKeyOrId)value))
                        return;
                }

                AddTransactionTask(multiGaugeKnittingElement, value, BorderProcessingParameterRefProperties.MultiGaugeKnittingElement);
                tableItemColorParameter.UpdateModuleUsed(multiGaugeKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);

                // Same Id-to-Key detection as the left and right setters, checked against the
                // module region host of the new key.
                bool isOnlyIdToKey = false;
                if (multiGaugeKnittingElement != null)
                {
                    if (multiGaugeKnittingElement.Value.IsId && value != null && value.Value.IsKey)
                    {
                        ModuleRegionHost edk = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);
                        if (edk != null && edk.Id == multiGaugeKnittingElement.Value.Id)
                            isOnlyIdToKey = true;
                    }
                }

                multiGaugeKnittingElement = value;
                tableItemColorParameter.SetModified();
                FireChangedEvent(BorderProcessingParameterRefProperties.MultiGaugeKnittingElement, isOnlyIdToKey);
            }
        }

        /// <summary>
        /// Same resolution chain, ending in KeKey16.Empty when no level supplies a
        /// MultiGaugeKnittingElement.
        /// </summary>
        public UnionKeKeyOrId GetMultiGaugeKnittingElement()
        {
            if (multiGaugeKnittingElement != null)
                return (UnionKeKeyOrId)multiGaugeKnittingElement;

            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;

                if (mainItem != null)
                {
                    if (mainItem.BorderProcessing.MultiGaugeKnittingElement != null)
                        return (UnionKeKeyOrId)mainItem.BorderProcessing.MultiGaugeKnittingElement;
                }
            }

            return tableItemColorParameter.Table?.Default.BorderProcessing.MultiGaugeKnittingElement ?? KeKey16.Empty;
        }

        #endregion

        /// <summary>
        /// Unless the pattern collection is unreachable or the change is only an Id-to-Key rewrite,
        /// every single pattern in every order gets its knit program, and its technic state if
        /// present, flagged out of date. Changed is raised in all cases, with the property that
        /// changed.
        /// </summary>
        private void FireChangedEvent(BorderProcessingParameterRefProperties property, bool isOnlyIdToKey)
        {
            if (tableItemColorParameter.Table?.PatternProject.PatternCollection != null && !isOnlyIdToKey)
            {
                foreach (OrderData orderData in tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
                {
                    foreach (SinglePatternData singlePatternData in orderData.SinglePatterns)
                    {
                        // TechnicState can be null, so it is checked. KnitProgram is dereferenced
                        // without a check.
                        if (singlePatternData.TechnicState != null)
                            singlePatternData.TechnicState.IsOutOfDate = true;

                        singlePatternData.KnitProgram.IsKnitProgramOutOfDate = true;
                    }
                }
            }

            changedEvent.FireEvent(this, new EventArgs<BorderProcessingParameterRefProperties>(property));
        }

        /// <summary>
        /// Bare owners record nothing, and the call is also skipped when
        /// TransactionManagerAccess.Instance is null. The generic T fixes the task's value type
        /// (byte? or UnionKeKeyOrId?), which Process later casts back to.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (!tableItemColorParameter.IsBare)
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Replays one recorded task. A processType of zero assigns the task's OldValue, and any
        /// other value assigns its NewValue. Tasks for other property enums are ignored. Because
        /// the public setters are used, replay goes through the equality check, the
        /// knitting-element guard, transaction recording, module updates and Changed.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = dataTaskRef.Property;
            if (!(property is BorderProcessingParameterRefProperties))
                return;

           switch ((BorderProcessingParameterRefProperties)property)
           {
               case BorderProcessingParameterRefProperties.LeftCorrectingKnittingElement:
                   // The cast must match the type used when AddTransactionTask recorded this
                   // property, which is UnionKeKeyOrId? for the three knitting elements and byte?
                   // for the three steps.
                   LeftCorrectingKnittingElement = processType == 0 ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                   break;
               case BorderProcessingParameterRefProperties.RightCorrectingKnittingElement:
                   RightCorrectingKnittingElement = processType == 0 ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                   break;
               case BorderProcessingParameterRefProperties.MultiGaugeKnittingElement:
                   MultiGaugeKnittingElement = processType == 0 ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                   break;
               case BorderProcessingParameterRefProperties.StepLeft:
                   StepLeft = processType == 0 ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                   break;
               case BorderProcessingParameterRefProperties.StepRight:
                   StepRight = processType == 0 ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                   break;
               case BorderProcessingParameterRefProperties.StepMultiGauge:
                   StepMultiGauge = processType == 0 ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                   break;
               default:
                   // Reached only for a BorderProcessingParameterRefProperties value outside the
                   // six handled here.
                   throw new ArgumentOutOfRangeException();
           }
        }

        /// <summary>
        /// The format version comes from the schema entry dataset248. Version 1 writes each set
        /// field as its own attribute, t0 through t5, and skips null fields. Version -1 writes
        /// nothing and returns null, and any other version throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset248];
            switch (version)
            {
                case 1:
                    if (stepLeft != null)
                        targetNode.SetAttributeValue("t0", stepLeft);
                    if (stepRight != null)
                        targetNode.SetAttributeValue("t1", stepRight);
                    if (leftCorrectingKnittingElement != null)
                        targetNode.SetAttributeValue("t2", leftCorrectingKnittingElement);
                    if (rightCorrectingKnittingElement != null)
                        targetNode.SetAttributeValue("t3", rightCorrectingKnittingElement);
                    if (stepMultiGauge != null)
                        targetNode.SetAttributeValue("t4", stepMultiGauge);
                    if (multiGaugeKnittingElement != null)
                        targetNode.SetAttributeValue("t5", multiGaugeKnittingElement);
                    // The version attribute is added only when at least one value was written, so
                    // an all-unset instance leaves the node without attributes.
                    if (targetNode.HasAttributes)
                        targetNode.SetAttributeValue("v", version);
                    break;
                case -1:
                    return null;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // Returns null when the node has no attributes, which lets the caller leave an empty
            // node out.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Assigns the fields directly rather than through the setters, so loading records no
        /// transaction and calls neither SetModified, UpdateModuleUsed nor Changed. Fields are not
        /// reset first, so a value missing from the node keeps whatever the field held before.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    // Walks the node's attributes one at a time, identified by XmlKind, until the
                    // iterator returns XmlKind.Null. The version attribute is already handled by
                    // the outer switch and is skipped.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Null; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch(xmlKind)
                        {
                            case XmlKind.Version:
                                break;
                            case XmlKind.StepLeft:
                                // This local shadows the field, so the assignment below needs
                                // this.stepLeft. A value that cannot be read as a byte is reported
                                // and leaves the field unchanged.
                                byte stepLeft;
                                if (!node.AttribIteratorValue(out stepLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                else
                                    this.stepLeft = stepLeft;
                                break;
                            case XmlKind.StepRight:
                                byte stepRight;
                                if (!node.AttribIteratorValue(out stepRight))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                else
                                    this.stepRight = stepRight;
                                break;
                            case XmlKind.LeftCorrectingKnittingElement:
                                // Two checks: the attribute must read as a string, and the string
                                // must parse as a UnionKeKeyOrId. Either failure produces the same
                                // InvalidValue error and keeps the previous field value.
                                if (!node.AttribIteratorValue(out string leftCorrectingKnittingElement) || !UnionKeKeyOrId.TryParse(leftCorrectingKnittingElement, out UnionKeKeyOrId t1ID))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                else
                                    this.leftCorrectingKnittingElement = t1ID;
                                break;
                            case XmlKind.RightCorrectingKnittingElement:
                                if (!node.AttribIteratorValue(out string rightCorrectingKnittingElement) || !UnionKeKeyOrId.TryParse(rightCorrectingKnittingElement, out UnionKeKeyOrId t2ID))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                else
                                    this.rightCorrectingKnittingElement = t2ID;
                                break;
                            case XmlKind.StepMultiGauge:
                                // Read into t3 and stored in stepMultiGauge, the field with no
                                // shadowing local here.
                                byte t3;
                                if (!node.AttribIteratorValue(out t3))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                else
                                    stepMultiGauge = t3;
                                break;
                            case XmlKind.MultiGaugeKnittingElement:
                                if (!node.AttribIteratorValue(out string multiGaugeKnittingElement) || !UnionKeKeyOrId.TryParse(multiGaugeKnittingElement, out UnionKeKeyOrId t4ID))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                else
                                    this.multiGaugeKnittingElement = t4ID;
                                break;
                            default:
                                // Unrecognised attributes only produce a warning and are skipped,
                                // so the remaining attributes still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                case -1:
                    // Version -1 is reported as a wrong node and is the only path that returns
                    // false.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    // An unsupported version is reported, but nothing is loaded and the method
                    // still returns true.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }
    }
}
