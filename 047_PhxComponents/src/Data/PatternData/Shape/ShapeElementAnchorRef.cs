/*
 * Keeps one anchor reference of a shape element: two positions, plus a horizontal and a vertical
 * pair of grading point keys, each with a stitch offset. Every property setter follows the same
 * path when the value really changes: it records the old/new pair through AddTransactionTask,
 * stores the value, marks the parent element modified and raises Changed. Process replays a
 * recorded task by routing its old or new value back through the same setters. Save and Load move
 * the fields to and from a YElement by short attribute names. Load writes the fields directly, so
 * it records no transaction, marks nothing modified and raises no event.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml.Linq;


namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Each instance belongs to at most one ShapeElementData, fixed at construction, and all state
/// lives in the private fields below. Changes are reported through Changed and the transaction
/// manager, never through the parent directly except for SetModified.
/// </summary>
internal class ShapeElementAnchorRef : IShapeElementAnchorRef
{
    /// <summary>
    /// Holds the Changed subscribers. The event's add and remove accessors and FireChangedEvent all
    /// share this one instance.
    /// </summary>
    readonly WeakEvent changedEvent = new();

    /// <summary>
    /// May be null; every use goes through ?. so an anchor without a parent still works, it just
    /// has no element to mark modified.
    /// </summary>
    readonly ShapeElementData parentShapeElement;

    /// <summary>
    /// Both positions count as unset when equal to their type's Empty value, and Save omits them
    /// then.
    /// </summary>
    Position<double> positionElement;
    Position<int> positionElementAbsolutStitches;

    /// <summary>
    /// A key whose Key is 0 counts as unset for Save; setters compare keys by Key alone.
    /// </summary>
    Key16 horizontalGradingPointKeyOfBaseElement;
    Key16 horizontalGradingPointKey;
    /// <summary>
    /// Zero means no offset and is not written by Save.
    /// </summary>
    int horizontalOffsetInStitches;

    Key16 verticalGradingPointKeyOfBaseElement;
    Key16 verticalGradingPointKey;
    int verticalOffsetInStitches;

    /// <summary>
    /// Only stores the parent; all other fields start at their default values until set, copied or
    /// loaded.
    /// </summary>
    public ShapeElementAnchorRef(ShapeElementData element)
    {
        parentShapeElement = element;
    }

    /// <summary>
    /// Copies all eight values but not the parent. Each assignment goes through the target's own
    /// setters, so when the target is another ShapeElementAnchorRef every differing value records a
    /// transaction task, marks the target's parent modified and raises the target's Changed event
    /// once per property.
    /// </summary>
    public void CopyTo(IShapeElementAnchorRef target)
    {
        target.PositionElement = positionElement;
        target.PositionElementAbsolutStitches = positionElementAbsolutStitches;

        target.HorizontalGradingPointKey = horizontalGradingPointKey;
        target.HorizontalGradingPointKeyOfBaseElement = horizontalGradingPointKeyOfBaseElement;
        target.HorizontalOffsetInStitches = horizontalOffsetInStitches;


        target.VerticalGradingPointKey = verticalGradingPointKey;
        target.VerticalGradingPointKeyOfBaseElement = verticalGradingPointKeyOfBaseElement;
        target.VerticalOffsetInStitches = verticalOffsetInStitches;
    }

    #region Events
    /// <summary>
    /// Occurs when an <see cref="ShapeElementAnchorRef"/> has changes.
    /// </summary>
    public event EventHandler<EventArgs<ShapeElementAnchorRefProperties>> Changed
    {
        // Subscriptions go to the shared WeakEvent rather than a plain delegate field, so adding
        // and removing handlers only ever touches changedEvent.
        add
        {
            changedEvent.Add(value);
        }
        remove
        {
            changedEvent.Remove(value);
        }
    }
    #endregion

    #region Propertys
    public Position<double> PositionElement
    {
        get
        {
            return positionElement;
        }
        set
        {
            // Equal values stop here, so setting the same position twice records no task and
            // raises no event.
            if (positionElement != value)
            {
                // The task is recorded before the field is overwritten, because it needs the old
                // value for a later undo.
                AddTransactionTask(positionElement, value, ShapeElementAnchorRefProperties.PositionElement);

                positionElement = value;

                // Marking modified comes before the event, so handlers already see the new value
                // and a modified parent.
                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.PositionElement);
            }
        }
    }

    public Position<int> PositionElementAbsolutStitches
    {
        get
        {
            return positionElementAbsolutStitches;
        }
        set
        {
            if (positionElementAbsolutStitches != value)
            {
                AddTransactionTask(positionElementAbsolutStitches, value, ShapeElementAnchorRefProperties.PositionElementAbsolutStitches);

                positionElementAbsolutStitches = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.PositionElementAbsolutStitches);
            }
        }
    }

    public Key16 HorizontalGradingPointKeyOfBaseElement
    {
        get
        {
            return horizontalGradingPointKeyOfBaseElement;
        }
        set
        {
            // Only the Key part is compared: a value with the same Key but other differing parts
            // is ignored entirely and not stored.
            if (horizontalGradingPointKeyOfBaseElement.Key != value.Key)
            {
                AddTransactionTask(horizontalGradingPointKeyOfBaseElement, value, ShapeElementAnchorRefProperties.HorizontalGradingPointKeyOfBaseElement);

                horizontalGradingPointKeyOfBaseElement = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.HorizontalGradingPointKeyOfBaseElement);
            }
        }
    }
    public Key16 HorizontalGradingPointKey
    {
        get
        {
            return horizontalGradingPointKey;
        }
        set
        {
            // Same Key-only comparison as the base element key; a change here records a
            // HorizontalGradingPointKey task.
            if (horizontalGradingPointKey.Key != value.Key)
            {
                AddTransactionTask(horizontalGradingPointKey, value, ShapeElementAnchorRefProperties.HorizontalGradingPointKey);

                horizontalGradingPointKey = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.HorizontalGradingPointKey);
            }
        }
    }
    public int HorizontalOffsetInStitches
    {
        get
        {
            return horizontalOffsetInStitches;
        }
        set
        {
            // Example: current value 3, set to 5, records a task with old 3 and new 5, stores 5,
            // marks the parent modified and raises Changed with HorizontalOffsetInStitches.
            // Setting 5 again does nothing.
            if (horizontalOffsetInStitches != value)
            {
                AddTransactionTask(horizontalOffsetInStitches, value, ShapeElementAnchorRefProperties.HorizontalOffsetInStitches);

                horizontalOffsetInStitches = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.HorizontalOffsetInStitches);
            }
        }
    }

    public Key16 VerticalGradingPointKeyOfBaseElement
    {
        get
        {
            return verticalGradingPointKeyOfBaseElement;
        }
        set
        {
            // Same pattern as the horizontal base key, keyed by the vertical property value.
            if (verticalGradingPointKeyOfBaseElement.Key != value.Key)
            {
                AddTransactionTask(verticalGradingPointKeyOfBaseElement, value, ShapeElementAnchorRefProperties.VerticalGradingPointKeyOfBaseElement);

                verticalGradingPointKeyOfBaseElement = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.VerticalGradingPointKeyOfBaseElement);
            }
        }
    }
    public Key16 VerticalGradingPointKey
    {
        get
        {
            return verticalGradingPointKey;
        }
        set
        {
            // Key-only comparison, so an equal Key is treated as no change.
            if (verticalGradingPointKey.Key != value.Key)
            {
                AddTransactionTask(verticalGradingPointKey, value, ShapeElementAnchorRefProperties.VerticalGradingPointKey);

                verticalGradingPointKey = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.VerticalGradingPointKey);
            }
        }
    }
    public int VerticalOffsetInStitches
    {
        get
        {
            return verticalOffsetInStitches;
        }
        set
        {
            // Integer comparison; any different value, including 0, counts as a change.
            if (verticalOffsetInStitches != value)
            {
                AddTransactionTask(verticalOffsetInStitches, value, ShapeElementAnchorRefProperties.VerticalOffsetInStitches);

                verticalOffsetInStitches = value;

                parentShapeElement?.SetModified();
                FireChangedEvent(ShapeElementAnchorRefProperties.VerticalOffsetInStitches);
            }
        }
    }
    #endregion

    /// <summary>
    /// Passes this anchor as sender and the changed property in the event args, so one handler can
    /// tell which of the eight values moved.
    /// </summary>
    void FireChangedEvent(ShapeElementAnchorRefProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<ShapeElementAnchorRefProperties>(property));
    }

    #region IDataContractRef Members

    /// <summary>
    /// Applies the specified data task.
    /// </summary>
    /// <param name="dataTaskRef">The data task.</param>
    /// <param name="processType">Type of the process.</param>
    /// <exception cref="System.ArgumentOutOfRangeException">Is thrown when an unknown
    /// by the described <see cref="IDataTask"/>'s
    /// <see cref="IDataTask.Property"/>
    /// </exception>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks for other property enums are ignored silently, so this method can be handed any
        // task without checking its type first.
        var property = dataTaskRef.Property;
        if (property is not ShapeElementAnchorRefProperties anchorProperty)
            return;
        switch (anchorProperty)
        {
            case ShapeElementAnchorRefProperties.PositionElement:
                // Undo takes OldValue and any other process type takes NewValue. The explicit cast
                // throws if the task does not carry a Position<double>. Because the assignment
                // goes through the setter, replaying records a new task if a transaction is open
                // and raises Changed. Example: a task with old 3 and new 5 for the horizontal
                // offset sets 3 on Undo and 5 on other process types.
                PositionElement = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>?)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>?)dataTaskRef).NewValue;
                break;
            case ShapeElementAnchorRefProperties.PositionElementAbsolutStitches:
                PositionElementAbsolutStitches = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>?)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>?)dataTaskRef).NewValue;
                break;

            case ShapeElementAnchorRefProperties.HorizontalGradingPointKeyOfBaseElement:
                HorizontalGradingPointKeyOfBaseElement = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>?)dataTaskRef).OldValue : ((IDataTaskRef<Key16>?)dataTaskRef).NewValue;
                break;
            case ShapeElementAnchorRefProperties.HorizontalGradingPointKey:
                HorizontalGradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>?)dataTaskRef).OldValue : ((IDataTaskRef<Key16>?)dataTaskRef).NewValue;
                break;
            case ShapeElementAnchorRefProperties.HorizontalOffsetInStitches:
                HorizontalOffsetInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>?)dataTaskRef).OldValue : ((IDataTaskRef<int>?)dataTaskRef).NewValue;
                break;

            case ShapeElementAnchorRefProperties.VerticalGradingPointKeyOfBaseElement:
                VerticalGradingPointKeyOfBaseElement = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>?)dataTaskRef).OldValue : ((IDataTaskRef<Key16>?)dataTaskRef).NewValue;
                break;
            case ShapeElementAnchorRefProperties.VerticalGradingPointKey:
                VerticalGradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>?)dataTaskRef).OldValue : ((IDataTaskRef<Key16>?)dataTaskRef).NewValue;
                break;
            case ShapeElementAnchorRefProperties.VerticalOffsetInStitches:
                VerticalOffsetInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>?)dataTaskRef).OldValue : ((IDataTaskRef<int>?)dataTaskRef).NewValue;
                break;
            default:
                // Reached only for an anchor property value that has no case above.
                throw new ArgumentOutOfRangeException();
        }
    }
    #endregion

    #region IDataContractRef Members

    /// <summary>
    /// Adds the transaction task.
    /// </summary>
    /// <typeparam name="T">The oldValue / newValue</typeparam>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    /// <param name="property">The property.</param>
    void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // When no transaction manager instance exists the call is skipped and nothing is recorded;
        // otherwise recording is left to the manager.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }
    #endregion

    #region IO
    /// <summary>
    /// Saves the specified node.
    /// </summary>
    /// <param name="schema"></param>
    /// <param name="targetNode">The node.</param>
    /// <returns></returns>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema decides the stored format; only version 2 has a writer here.
        var version = schema[StorageDataIdentifier.dataset019];
        switch (version)
        {
            // Version -1 means this data is not stored at all, so the node is left untouched and
            // null is returned.
            case -1:
                return null;

            case 2:
                {
                    #region PositionElement
                    // Every field is written only when it differs from its unset value, so default
                    // anchors produce few or no attributes.
                    if (positionElement != Position<double>.Empty)
                        targetNode.SetAttributeValue("t4", positionElement);
                    #endregion
                    #region PositionElementAbsolutStitches
                    if (positionElementAbsolutStitches != Position<int>.Empty)
                        targetNode.SetAttributeValue("t5", positionElementAbsolutStitches);
                    #endregion

                    #region HorizontalGradingPointKeyOfBaseElement
                    // Keys are stored as the int value of their Key; a Key of 0 is never written
                    // and so loads back as the default.
                    if (horizontalGradingPointKeyOfBaseElement.Key != 0)
                        targetNode.SetAttributeValue("t6", (int)horizontalGradingPointKeyOfBaseElement.Key);
                    #endregion
                    #region HorizontalGradingPointKey
                    if (horizontalGradingPointKey.Key != 0)
                        targetNode.SetAttributeValue("t7", (int)horizontalGradingPointKey.Key);
                    #endregion
                    #region HorizontalOffset
                    if (horizontalOffsetInStitches != 0)
                        targetNode.SetAttributeValue("t8", horizontalOffsetInStitches);
                    #endregion

                    #region VerticalGradingPointKeyOfBaseElement
                    if (verticalGradingPointKeyOfBaseElement.Key != 0)
                        targetNode.SetAttributeValue("t9", (int)verticalGradingPointKeyOfBaseElement.Key);
                    #endregion
                    #region VerticalGradingPointKey
                    if (verticalGradingPointKey.Key != 0)
                        targetNode.SetAttributeValue("u0", (int)verticalGradingPointKey.Key);
                    #endregion
                    #region VerticalOffset
                    if (verticalOffsetInStitches != 0)
                        targetNode.SetAttributeValue("u1", verticalOffsetInStitches);
                    #endregion

                    #region Version
                    // The version attribute is added only when something is present on the node,
                    // so an all-default anchor does not gain an attribute just for the version.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    #endregion
                }
                break;

            default:
                // Any version other than -1 and 2 is a programming error here and throws with the
                // class name and the number.
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        // Example: only the horizontal offset is 5 and the node starts empty, so the node gets t8
        // and v and is returned. With all fields at their defaults and no elements on the node,
        // nothing is added and null is returned.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Loads the specified node.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns></returns>
    public bool Load(YElement node)
    {
        // Fields are assigned directly through out parameters, bypassing the setters, so loading
        // does not record transaction tasks, mark the parent modified or raise Changed.
        switch (node.VersionAttribute())
        {
            // A node without a usable version is reported as the wrong node and is the only case
            // that returns false.
            case -1:
                #region Warning
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            #endregion

            // Version 1 reads the same attributes as version 2, but also accepts t0 to t3.
            case 1:
                #region Load Level 1

                // Iterate all Attributes
                for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.EndOfAttribs; attribute = node.AttribIteratorXmlKindNext())
                {
                    switch (attribute)
                    {
                        // Go around version X
                        case XmlKind.VersionX:
                            break;
                        // These version 1 attributes are skipped without a warning and without
                        // touching any field.
                        case XmlKind.t0:
                        case XmlKind.t1:
                        case XmlKind.t2:
                        case XmlKind.t3:
                            break;
                        #region PositionElement
                        case XmlKind.t4:
                            {
                                string value;
                                // The raw string is fetched first and then parsed; if either step
                                // fails an invalid value error is reported and loading carries on
                                // with the next attribute.
                                if (node.AttribIteratorValue(out value) && Position<double>.TryParse(value, out positionElement))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region PositionElementAbsolutStitches
                        case XmlKind.t5:
                            {
                                string value;
                                if (node.AttribIteratorValue(out value) && Position<int>.TryParse(value, out positionElementAbsolutStitches))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region HorizontalGradingPointKeyOfBaseElement
                        case XmlKind.t6:
                            {
                                // The key is read straight into the field; on failure an error is
                                // reported and the loop continues.
                                if (node.AttribIteratorValue(out horizontalGradingPointKeyOfBaseElement))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region HorizontalGradingPointKey
                        case XmlKind.t7:
                            {
                                if (node.AttribIteratorValue(out horizontalGradingPointKey))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region HorizontalOffset
                        case XmlKind.t8:
                            {
                                if (node.AttribIteratorValue(out horizontalOffsetInStitches))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region VerticalGradingPointKeyOfBaseElement
                        case XmlKind.t9:
                            {
                                if (node.AttribIteratorValue(out verticalGradingPointKeyOfBaseElement))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region VerticalGradingPointKey
                        case XmlKind.u0:
                            {
                                if (node.AttribIteratorValue(out verticalGradingPointKey))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region VerticalOffset
                        case XmlKind.u1:
                            {
                                if (node.AttribIteratorValue(out verticalOffsetInStitches))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        // Not recognized attributes
                        default:
                            // Unknown attributes are only warned about and skipped, so the
                            // remaining attributes still load.
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                #endregion
                break;
            // Version 2 has no cases for t0 to t3, so those attributes fall to the default branch
            // and produce a warning here.
            case 2:
                #region Load Level 2

                // Iterate all Attributes
                for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.EndOfAttribs; attribute = node.AttribIteratorXmlKindNext())
                {
                    switch (attribute)
                    {
                        // Go around version X
                        case XmlKind.VersionX:
                            break;
                        #region PositionElement
                        case XmlKind.t4:
                            {
                                string value;
                                // Same parse-and-report path as in version 1.
                                if (node.AttribIteratorValue(out value) && Position<double>.TryParse(value, out positionElement))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region PositionElementAbsolutStitches
                        case XmlKind.t5:
                            {
                                string value;
                                if (node.AttribIteratorValue(out value) && Position<int>.TryParse(value, out positionElementAbsolutStitches))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region HorizontalGradingPointKeyOfBaseElement
                        case XmlKind.t6:
                            {
                                if (node.AttribIteratorValue(out horizontalGradingPointKeyOfBaseElement))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region HorizontalGradingPointKey
                        case XmlKind.t7:
                            {
                                if (node.AttribIteratorValue(out horizontalGradingPointKey))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region HorizontalOffset
                        case XmlKind.t8:
                            {
                                if (node.AttribIteratorValue(out horizontalOffsetInStitches))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region VerticalGradingPointKeyOfBaseElement
                        case XmlKind.t9:
                            {
                                if (node.AttribIteratorValue(out verticalGradingPointKeyOfBaseElement))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region VerticalGradingPointKey
                        case XmlKind.u0:
                            {
                                if (node.AttribIteratorValue(out verticalGradingPointKey))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        #region VerticalOffset
                        case XmlKind.u1:
                            {
                                if (node.AttribIteratorValue(out verticalOffsetInStitches))
                                    break;
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        #endregion
                        // Not recognized attributes
                        default:
                            // Any attribute not listed above, including t0 to t3, ends up here as
                            // an ignored value.
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                #endregion
                break;
            default:
                // An unsupported version is reported but no field is read, and the method still
                // returns true.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }
        // True is returned even if single attributes failed to parse; those failures appear only
        // in the file report.
        return true;
    }
    #endregion
}
