/*
 * Holds the fill and border settings of one shape element and keeps its owner, the undo system and
 * listeners in step with each change. Each property setter follows the same sequence: it skips an
 * unchanged value, records the old and new value as a transaction task, and hands any reference
 * change to the owning ShapeElementData for usage tracking. It then stores the value, marks the
 * owner modified and raises Changed with the property's identifier. Process replays recorded tasks
 * through those same setters for undo. Save writes values as short attributes, and Load reads them
 * straight into the fields, then registers the loaded references with the owner in a single pass.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Shape
{
    #region Type definition: ShapeElementFillOptionsRef
    /// <summary>
    /// Every instance is bound to the ShapeElementData given to its constructor, which receives all
    /// modification and usage notifications from the setters and from Load.
    /// </summary>
    internal class ShapeElementFillOptionsRef : IShapeElementFillOptionsRef
    {
        /// <summary>
        /// Listener list behind the Changed event; handlers are added and removed through the event
        /// accessors and invoked by FireChangedEvent with this object as sender.
        /// </summary>
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Owner told about every change through SetModified and, for color, module and pattern
        /// references, through its Update...Used methods; the constructor stores it without a
        /// check.
        /// </summary>
        [NotNull] private readonly ShapeElementData shapeElement;
        /// <summary>
        /// Starts as BorderOutside, the same value Save leaves out; Load overrides it with
        /// BorderInside for version 1 nodes before reading attributes.
        /// </summary>
        private BorderBehaviour borderBehaviour = BorderBehaviour.BorderOutside;
        /// <summary>
        /// Color table reference; a Key of 0 counts as no color for Save and for the after-load
        /// usage registration.
        /// </summary>
        private Key16 borderColorKey;
        private UnionKeKeyOrId borderElement;
        private short borderHeightBottom;
        private short borderHeightTop;
        private short borderWidthLeft;
        private short borderWidthRight;
        /// <summary>
        /// Starts as Exact, the value Save leaves out; Load overrides it with Free for version 1
        /// and 2 nodes before reading attributes.
        /// </summary>
        private EdgingType fillEdgingType = EdgingType.Exact;
        private Key16 fillColorKey;
        private short fillDistanceStitchesX;
        private short fillDistanceStitchesY;
        private UnionKeKeyOrId fillElement;
        private FillKind fillKind;
        private ShapeElementReferencePosition fillReferenceStartPosition;
        private UnionKeyOrId fillPatternElement;
        private bool isJacquardForYarnCalculation;

        #region Constructors

        /// <summary>
        /// Only the owner is set; every other field keeps its initializer or the type's default
        /// until a setter or Load changes it.
        /// </summary>
        internal ShapeElementFillOptionsRef([NotNull] ShapeElementData shapeElement) { this.shapeElement = shapeElement; }

        #endregion Constructors

        /// <see cref="IShapeElementFillOptionsRef.BorderBehaviour"/>
        public BorderBehaviour BorderBehaviour
        {
            get { return borderBehaviour; }
            set
            {
                // Equal values stop here, so assigning the current value records no undo task,
                // leaves the owner unmodified and raises no event; every setter below has the same
                // guard.
                if (borderBehaviour != value)
                {
                    // The task carries the old value, the new value and the property identifier,
                    // which Process later uses to pick the property to restore.
                    AddTransactionTask(borderBehaviour, value, ShapeElementFillOptionsRefProperties.BorderBehaviour);
                    borderBehaviour = value;
                    // The owner is marked modified only after the field holds the new value, and
                    // listeners are notified last, so handlers read the new value.
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderBehaviour);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.BorderColorKey"/>
        public Key16 BorderColorKey
        {
            get { return borderColorKey; }
            set
            {
                // Equality is decided by Key alone, not by the whole Key16 value.
                if (borderColorKey.Key != value.Key)
                {
                    AddTransactionTask(borderColorKey, value, ShapeElementFillOptionsRefProperties.BorderColorKey);
                    // Runs before the field is overwritten and passes both the outgoing and the
                    // incoming key, tagged as a color-table reference with this object as the
                    // user.
                    shapeElement.UpdateTableUsed(borderColorKey, value, Tables.TableKind.Color, this);
                    borderColorKey = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderColorKey);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.BorderElement"/>
        public UnionKeKeyOrId BorderElement
        {
            get { return borderElement; }
            set
            {
                // Compared with != on the whole UnionKeKeyOrId, unlike the color keys, which
                // compare only their Key.
                if (borderElement != value)
                {
                    AddTransactionTask(borderElement, value, ShapeElementFillOptionsRefProperties.BorderElement);
                    // Module usage is reported with both the old and the new reference before the
                    // field changes, in the same position as the color-key setters' table update.
                    shapeElement.UpdateModuleUsed(borderElement, value, this);
                    borderElement = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderElement);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.BorderHeightBottom"/>
        public short BorderHeightBottom
        {
            get { return borderHeightBottom; }
            set
            {
                // Plain numeric setting: no usage tracking, only the undo task, the modified flag
                // and the event.
                if (borderHeightBottom != value)
                {
                    AddTransactionTask(borderHeightBottom, value, ShapeElementFillOptionsRefProperties.BorderHeightBottom);
                    borderHeightBottom = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderHeightBottom);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.BorderHeightTop"/>
        public short BorderHeightTop
        {
            get { return borderHeightTop; }
            set
            {
                if (borderHeightTop != value)
                {
                    AddTransactionTask(borderHeightTop, value, ShapeElementFillOptionsRefProperties.BorderHeightTop);
                    borderHeightTop = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderHeightTop);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.BorderWidthLeft"/>
        public short BorderWidthLeft
        {
            get { return borderWidthLeft; }
            set
            {
                if (borderWidthLeft != value)
                {
                    AddTransactionTask(borderWidthLeft, value, ShapeElementFillOptionsRefProperties.BorderWidthLeft);
                    borderWidthLeft = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderWidthLeft);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.BorderWidthRight"/>
        public short BorderWidthRight
        {
            get { return borderWidthRight; }
            set
            {
                if (borderWidthRight != value)
                {
                    AddTransactionTask(borderWidthRight, value, ShapeElementFillOptionsRefProperties.BorderWidthRight);
                    borderWidthRight = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.BorderWidthRight);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillColorKey"/>
        public Key16 FillColorKey
        {
            get { return fillColorKey; }
            set
            {
                // Same rules as BorderColorKey: equality by Key alone, and the owner's color usage
                // is updated before the assignment.
                if (fillColorKey.Key != value.Key)
                {
                    AddTransactionTask(fillColorKey, value, ShapeElementFillOptionsRefProperties.FillColorKey);
                    shapeElement.UpdateTableUsed(fillColorKey, value, Tables.TableKind.Color, this);
                    fillColorKey = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillColorKey);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillDistanceStitchesX"/>
        public short FillDistanceStitchesX
        {
            get { return fillDistanceStitchesX; }
            set
            {
                if (fillDistanceStitchesX != value)
                {
                    AddTransactionTask(fillDistanceStitchesX, value, ShapeElementFillOptionsRefProperties.FillDistanceStitchesX);
                    fillDistanceStitchesX = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillDistanceStitchesX);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillDistanceStitchesY"/>
        public short FillDistanceStitchesY
        {
            get { return fillDistanceStitchesY; }
            set
            {
                if (fillDistanceStitchesY != value)
                {
                    AddTransactionTask(fillDistanceStitchesY, value, ShapeElementFillOptionsRefProperties.FillDistanceStitchesY);
                    fillDistanceStitchesY = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillDistanceStitchesY);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillPatternElement"/>
        public UnionKeyOrId FillPatternElement
        {
            get { return fillPatternElement; }
            set
            {
                if (fillPatternElement != value)
                {
                    AddTransactionTask(fillPatternElement, value, ShapeElementFillOptionsRefProperties.FillPatternElement);
                    // Only the Key parts are handed to the owner here, while the transaction task
                    // stores the whole UnionKeyOrId values.
                    shapeElement.UpdatePatternElementUsed(fillPatternElement.Key, value.Key, this);
                    fillPatternElement = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillPatternElement);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillEdgingType"/>
        public EdgingType FillEdgingType
        {
            get { return fillEdgingType; }
            set
            {
                if (fillEdgingType != value)
                {
                    AddTransactionTask(fillEdgingType, value, ShapeElementFillOptionsRefProperties.FillEdgingType);
                    fillEdgingType = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillEdgingType);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillElement"/>
        public UnionKeKeyOrId FillElement
        {
            get { return fillElement; }
            set
            {
                if (fillElement != value)
                {
                    AddTransactionTask(fillElement, value, ShapeElementFillOptionsRefProperties.FillElement);
                    // Same handling as BorderElement: module usage moves from the old fill element
                    // to the new one before the field is set.
                    shapeElement.UpdateModuleUsed(fillElement, value, this);
                    fillElement = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillElement);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillKind"/>
        public FillKind FillKind
        {
            get { return fillKind; }
            set
            {
                // No usage tracking for this enum; only the undo task, the modified flag and the
                // event.
                if (fillKind != value)
                {
                    AddTransactionTask(fillKind, value, ShapeElementFillOptionsRefProperties.FillKind);
                    fillKind = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillKind);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.FillReferenceStartPosition"/>
        public ShapeElementReferencePosition FillReferenceStartPosition
        {
            get { return fillReferenceStartPosition; }
            set
            {
                if (fillReferenceStartPosition != value)
                {
                    AddTransactionTask(fillReferenceStartPosition, value, ShapeElementFillOptionsRefProperties.FillReferenceStartPosition);
                    fillReferenceStartPosition = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.FillReferenceStartPosition);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.IsJacquardForYarnCalculation"/>
        public bool IsJacquardForYarnCalculation
        {
            get { return isJacquardForYarnCalculation; }
            set
            {
                if (isJacquardForYarnCalculation != value)
                {
                    AddTransactionTask(isJacquardForYarnCalculation, value, ShapeElementFillOptionsRefProperties.IsJacquardForYarnCalculation);
                    isJacquardForYarnCalculation = value;
                    shapeElement.SetModified();
                    FireChangedEvent(ShapeElementFillOptionsRefProperties.IsJacquardForYarnCalculation);
                }
            }
        }

        /// <see cref="IShapeElementFillOptionsRef.CopyTo"/>
        public void CopyTo(IShapeElementFillOptionsRef target)
        {
            // Copies through the target's public properties rather than its fields. When the
            // target is this class, each differing value runs its setter, which records a
            // transaction task, updates the target owner's usage, marks that owner modified and
            // raises one Changed event per property, in the order listed. Values already equal on
            // the target are skipped by those setters. A null target throws NullReferenceException
            // on the first assignment.
            target.BorderBehaviour = borderBehaviour;
            target.BorderColorKey = borderColorKey;
            target.BorderElement = borderElement;
            target.BorderHeightBottom = borderHeightBottom;
            target.BorderHeightTop = borderHeightTop;
            target.BorderWidthLeft = borderWidthLeft;
            target.BorderWidthRight = borderWidthRight;
            target.FillColorKey = fillColorKey;
            target.FillDistanceStitchesX = fillDistanceStitchesX;
            target.FillDistanceStitchesY = fillDistanceStitchesY;
            target.FillEdgingType = fillEdgingType;
            target.FillElement = fillElement;
            target.FillKind = fillKind;
            target.FillReferenceStartPosition = fillReferenceStartPosition;
            target.FillPatternElement = fillPatternElement;
            target.IsJacquardForYarnCalculation = isJacquardForYarnCalculation;
        }

        /// <summary>
        /// Load assigns fields directly and bypasses the setters, so the owner has not been told
        /// about the references just read; this method registers each one as a change from empty.
        /// Color keys count when their Key is non-zero, and element references count only when
        /// IsKey is true, so an element held as an id is not registered. Example: a loaded
        /// borderColorKey with Key 7 produces UpdateTableUsed(Key16.Empty, that key, Color, this),
        /// while a fillColorKey with Key 0 produces no call.
        /// </summary>
        private void UpdateUsedInformationAfterLoad()
        {
            if (borderColorKey.Key != 0) { shapeElement.UpdateTableUsed(Key16.Empty, borderColorKey, Tables.TableKind.Color, this); }
            if (borderElement.IsKey) { shapeElement.UpdateModuleUsed(KeKey16.Empty, borderElement, this); }
            if (fillColorKey.Key != 0) { shapeElement.UpdateTableUsed(Key16.Empty, fillColorKey, Tables.TableKind.Color, this); }
            if (fillElement.IsKey) { shapeElement.UpdateModuleUsed(KeKey16.Empty, fillElement, this); }
            if (fillPatternElement.IsKey) { shapeElement.UpdatePatternElementUsed(Key16.Empty, fillPatternElement, this); }
        }

        #region Implementation of IDataContract
        /// <summary>
        /// Replays a task recorded by AddTransactionTask. On Undo it applies the task's OldValue,
        /// and for any other process type its NewValue, through the public property, so the
        /// setter's usage tracking, modified flag and Changed event all run again. Example: a
        /// BorderWidthLeft task with old value 2 and new value 5 sets the width to 2 on Undo and to
        /// 5 otherwise; if the width already has that value, the setter does nothing.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The as-cast to a nullable enum yields null when the task's property is another enum
            // type or not an enum at all, and the method then returns without doing anything.
            var dataTaskIdentifierVal = dataTaskRef.Property as ShapeElementFillOptionsRefProperties?;
            if (dataTaskIdentifierVal.HasValue) { switch (dataTaskIdentifierVal.Value)
            {
                // Each case casts the task to IDataTaskRef of that property's value type; a task
                // carrying a different value type throws InvalidCastException here.
                case ShapeElementFillOptionsRefProperties.BorderBehaviour: BorderBehaviour = (processType == ProcessType.Undo) ? ((IDataTaskRef<BorderBehaviour>)dataTaskRef).OldValue : ((IDataTaskRef<BorderBehaviour>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.BorderColorKey: BorderColorKey = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.BorderElement: BorderElement = (processType == ProcessType.Undo) ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.BorderHeightBottom: BorderHeightBottom = (processType == ProcessType.Undo) ? ((IDataTaskRef<Int16>)dataTaskRef).OldValue : ((IDataTaskRef<Int16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.BorderHeightTop: BorderHeightTop = (processType == ProcessType.Undo) ? ((IDataTaskRef<Int16>)dataTaskRef).OldValue : ((IDataTaskRef<Int16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.BorderWidthLeft: BorderWidthLeft = (processType == ProcessType.Undo) ? ((IDataTaskRef<Int16>)dataTaskRef).OldValue : ((IDataTaskRef<Int16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.BorderWidthRight: BorderWidthRight = (processType == ProcessType.Undo) ? ((IDataTaskRef<Int16>)dataTaskRef).OldValue : ((IDataTaskRef<Int16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillColorKey: FillColorKey = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillDistanceStitchesX: FillDistanceStitchesX = (processType == ProcessType.Undo) ? ((IDataTaskRef<Int16>)dataTaskRef).OldValue : ((IDataTaskRef<Int16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillDistanceStitchesY: FillDistanceStitchesY = (processType == ProcessType.Undo) ? ((IDataTaskRef<Int16>)dataTaskRef).OldValue : ((IDataTaskRef<Int16>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillPatternElement: FillPatternElement = (processType == ProcessType.Undo) ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillEdgingType: FillEdgingType = (processType == ProcessType.Undo) ? ((IDataTaskRef<EdgingType>)dataTaskRef).OldValue : ((IDataTaskRef<EdgingType>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillElement: FillElement = (processType == ProcessType.Undo) ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillKind: FillKind = (processType == ProcessType.Undo) ? ((IDataTaskRef<FillKind>)dataTaskRef).OldValue : ((IDataTaskRef<FillKind>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.FillReferenceStartPosition: FillReferenceStartPosition = (processType == ProcessType.Undo) ? ((IDataTaskRef<ShapeElementReferencePosition>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeElementReferencePosition>)dataTaskRef).NewValue; break;
                case ShapeElementFillOptionsRefProperties.IsJacquardForYarnCalculation: IsJacquardForYarnCalculation = (processType == ProcessType.Undo) ? ((IDataTaskRef<Boolean>)dataTaskRef).OldValue : ((IDataTaskRef<Boolean>)dataTaskRef).NewValue; break;
                // A value of this enum that has no case here throws, so a property added to the
                // enum needs a matching case in this switch.
                default: throw new ArgumentOutOfRangeException();
            } }
        }

        /// <summary>
        /// The null-conditional call skips recording when no TransactionManagerAccess instance
        /// exists, while the calling setter still stores the value and raises Changed.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
            => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        #endregion Implementation of IDataContract

        #region Implementation of IShapeElementFillOptionsRef
        /// <summary>Notification that something has changed.</summary>
        public event EventHandler<EventArgs<ShapeElementFillOptionsRefProperties>> Changed
        {
            // Handlers are held by the WeakEvent field; what adding twice or removing an unknown
            // handler does is left to that class.
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }
        #endregion Implementation of IShapeElementFillOptionsRef

        /// <summary>
        /// Raised by every setter after the value is stored and the owner is marked modified; the
        /// arguments carry only which property changed, not the old or new value.
        /// </summary>
        private void FireChangedEvent(ShapeElementFillOptionsRefProperties property) => changedEvent.FireEvent(this, new EventArgs<ShapeElementFillOptionsRefProperties>(property));
        #region Storage
        /// <summary>
        /// The schema decides the dataset version: -1 writes nothing and returns null, 3 writes the
        /// attributes, and any other value throws.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Looked up under the identifier dataset173 as it stands.
            var dataset = schema[StorageDataIdentifier.dataset173];
            switch (dataset)
            {
                case -1:
                    return null;
                case 3:
            {
                        // Most attributes are written only when the field differs from its initial
                        // value (BorderOutside, Exact, zero, empty or false), so a value that Load
                        // does not find keeps what the object already holds.
                        if (borderBehaviour != BorderBehaviour.BorderOutside) targetNode.SetAttributeValue("t0", borderBehaviour);
                        // Only the numeric Key of the color reference is stored, not the whole
                        // Key16.
                        if (borderColorKey.Key != 0) targetNode.SetAttributeValue("t1", borderColorKey.Key);
                        if (!borderElement.IsEmpty) targetNode.SetAttributeValue("t2", borderElement);
                        if (borderHeightBottom != 0) targetNode.SetAttributeValue("t3", borderHeightBottom);
                        if (borderHeightTop != 0) targetNode.SetAttributeValue("t4", borderHeightTop);
                        if (borderWidthLeft != 0) targetNode.SetAttributeValue("t5", borderWidthLeft);
                        if (borderWidthRight != 0) targetNode.SetAttributeValue("t6", borderWidthRight);
                        if (fillColorKey.Key != 0) targetNode.SetAttributeValue("t7", fillColorKey.Key);
                        if (fillDistanceStitchesX != 0) targetNode.SetAttributeValue("t8", fillDistanceStitchesX);
                        if (fillDistanceStitchesY != 0) targetNode.SetAttributeValue("t9", fillDistanceStitchesY);
                        if (fillEdgingType != EdgingType.Exact) targetNode.SetAttributeValue("u0", fillEdgingType);
                        if (!fillElement.IsEmpty) targetNode.SetAttributeValue("u1", fillElement);
                        if (true /* fillKind != FillKind.None: other version, no such member here */) targetNode.SetAttributeValue("u2", fillKind);
                        if (true /* fillReferenceStartPosition != ShapeElementReferencePosition.None: other version, no such member here */) targetNode.SetAttributeValue("u3", fillReferenceStartPosition);
                        if (!fillPatternElement.IsEmpty) targetNode.SetAttributeValue("u5", fillPatternElement);
                        if (isJacquardForYarnCalculation) targetNode.SetAttributeValue("u6", isJacquardForYarnCalculation);
                        // The version attribute is added only after something else has been
                        // written, and the method returns the node only if it ends up with
                        // attributes.
                        if (targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", dataset);
                        break;
                    }
                default:
                    // The message names the concrete type and the unsupported dataset number.
                    throw new VersionNotFoundException(GetType().FullName + ": " + dataset);
            }
            return (targetNode.HasAttributes) ? targetNode : null;
        }

        /// <summary>Reads a set of elements</summary>
        public bool Load(YElement node)
        {
            // Fields are written directly here: no Changed events are raised, no transaction tasks
            // are recorded and the owner is not marked modified, and usage is registered in one
            // step at the end.
            var version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    // A missing version is reported as a wrong node, and the method returns false
                    // without reading attributes or registering usage.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Older versions fall through to newer cases: version 1 sets BorderInside, then
                // versions 1 and 2 set Free, then all three read the attributes. Example: a
                // version 1 node with neither the border-behaviour nor the edging attribute ends
                // with BorderInside and Free, while a version 3 node without them leaves both
                // fields as they were.
                case 1:
                    borderBehaviour = BorderBehaviour.BorderInside;
                    goto case 2;
                case 2:
                    fillEdgingType = EdgingType.Free;
                    goto case 3;
                case 3:
                    // Walks the node's attributes by kind until AttributeNone; a setting with no
                    // attribute on the node keeps its current field value, because Load does not
                    // reset fields first.
                    for (var attrKind = node.AttribIteratorXmlKindFirst(); attrKind != XmlKind.AttributeNone; attrKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrKind)
                        {
                            // These kinds are accepted and skipped with no error or warning.
                            case (XmlKind)0x44AE:
                            case (XmlKind)0x27C0D1:
                            case (XmlKind)0x27C290:
                            case (XmlKind)0x27C325:
                                break;
                            case (XmlKind)0x2767C4:
                            {
                                // Enum.TryParse also accepts numeric text, including numbers that
                                // no BorderBehaviour member names, and on failure it sets the
                                // field to the enum's zero value before the error is reported.
                                if (node.AttribIteratorValue(out string nameValue) && Enum.TryParse(nameValue, out borderBehaviour)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276859:
                            {
                                // A failed read is reported as an invalid value and the loop
                                // continues with the next attribute; every case below follows this
                                // pattern.
                                if (node.AttribIteratorValue(out borderColorKey)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x2768EE:
                            {
                                // A failure of either the read or the UnionKeKeyOrId parse
                                // produces the same invalid-value error.
                                if (node.AttribIteratorValue(out string borderElementValue) && UnionKeKeyOrId.TryParse(borderElementValue, out borderElement)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276983:
                            {
                                if (node.AttribIteratorValue(out borderHeightBottom)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276A18:
                            {
                                if (node.AttribIteratorValue(out borderHeightTop)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276AAD:
                            {
                                if (node.AttribIteratorValue(out borderWidthLeft)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276B42:
                            {
                                if (node.AttribIteratorValue(out borderWidthRight)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276BD7:
                            {
                                if (node.AttribIteratorValue(out fillColorKey)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276C6C:
                            {
                                if (node.AttribIteratorValue(out fillDistanceStitchesX)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x276D01:
                            {
                                if (node.AttribIteratorValue(out fillDistanceStitchesY)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x27BE7D:
                            {
                                // As with border behaviour, numeric text is accepted, and a failed
                                // parse leaves the enum's zero value in the field.
                                if (node.AttribIteratorValue(out string attributeValue) && Enum.TryParse(attributeValue, out fillEdgingType)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x27BF12:
                            {
                                if (node.AttribIteratorValue(out string fillElementValue) && UnionKeKeyOrId.TryParse(fillElementValue, out fillElement)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x27BFA7:
                            {
                                // Same Enum.TryParse rules as above: numeric text is accepted, and
                                // a failure resets fillKind to its zero value and reports an
                                // error.
                                if (node.AttribIteratorValue(out string stringValue) && Enum.TryParse(stringValue, out fillKind)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x27C03C:
                            {
                                // Same Enum.TryParse rules as above, applied to the reference
                                // start position.
                                if (node.AttribIteratorValue(out string positionValue) && Enum.TryParse(positionValue, out fillReferenceStartPosition)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x27C166:
                            {
                                // The pattern element is parsed as UnionKeyOrId, not as
                                // UnionKeKeyOrId like the border and fill elements.
                                if (node.AttribIteratorValue(out string patternElement) && UnionKeyOrId.TryParse(patternElement, out fillPatternElement)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case (XmlKind)0x27C1FB:
                            {
                                // The boolean is read in place; a failed read is reported and
                                // loading continues.
                                if (node.AttribIteratorValue(out isJacquardForYarnCalculation)) break;
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            default:
                            {
                                // Any other attribute kind gets a value-ignored warning, and
                                // loading carries on with the next attribute.
                                FileReportWriter.AddWarning(node.Name.LocalName, attrKind, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }
                    break;
                default:
                    // An unsupported version is reported and no attributes are read, but control
                    // still reaches the usage registration and the method returns true.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // Registers the references held in the fields with the owner; for an unsupported
            // version these are whatever the fields held before Load.
            UpdateUsedInformationAfterLoad();
            return true;
        }
        #endregion
    }
    #endregion Type definition: ShapeElementFillOptionsRef
}
