/*
 * Base for position-info table items that add an origin kind for all sizes and a
 * jacquard-for-yarn-calculation flag to the position data handled by TableItemRefPositionInfoBase.
 * Both properties follow the same change path: the setter acts only on a real change, records the
 * old and new value as a transaction task, marks the modifying parent as changed and raises the
 * subclass's changed event. Process replays such tasks for undo and redo through the same setters,
 * and CopyTo pushes both values onto another item. Save and Load map the values to attributes m0
 * and m1 and place the base data in a child element pi.
 */
#nullable enable

using System;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    #region TableItemRefPositionInfoMarkBase

    /// <summary>
    /// Basisklasse für {TableItemRefBase} die nur aus {TableItemRefPositionInfo}
    /// und enums bestehen. ({TableItemRefShapeDimension},{TableItemRefLongMarking},{TableItemRefPoint})
    /// </summary>
    internal abstract class TableItemRefPositionInfoMarkBase : TableItemRefPositionInfoBase, ITableItemRefPositionInfoMarkBase
    {
        #region Constructors

        protected TableItemRefPositionInfoMarkBase(TableRefBase modifyParent)
            : base(modifyParent)
        {
        }

        #endregion Constructors

        #region TableItemRefPositionInfoMarkBase Properties

        /// <summary>
        /// Stored as attribute m0 in version 2; Load writes this field directly, so loading
        /// bypasses the setter's transaction task, modified flag and event.
        /// </summary>
        private OriginKind originPointAllSizes;
        public OriginKind OriginPointAllSizes
        {
            get => this.originPointAllSizes;

            set
            {
                // Assigning the current value does nothing. The task is recorded before the field
                // is overwritten because its first argument must still read the old value.
                if (this.originPointAllSizes != value)
                {
                    this.AddTransactionTask(this.originPointAllSizes, value, TableItemRefPositionInfoMarkBaseProperties.OriginPointAllSizes);
                    this.originPointAllSizes = value;
                    // modifyParent may be null, in which case only the transaction task and the
                    // event are produced.
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPositionInfoMarkBaseProperties.OriginPointAllSizes);
                }
            }
        }

        /// <summary>
        /// Saved as m1 only when true, so a node without m1 leaves the field as it was, which is
        /// false for a fresh instance.
        /// </summary>
        private bool isPatternElementJacquardForYarnCalculation;
        public bool IsPatternElementJacquardForYarnCalculation
        {
            get => this.isPatternElementJacquardForYarnCalculation;

            set
            {
                if (this.isPatternElementJacquardForYarnCalculation != value)
                {
                    this.AddTransactionTask(this.isPatternElementJacquardForYarnCalculation, value, TableItemRefPositionInfoMarkBaseProperties.IsPatternElementJacquardForYarnCalculation);
                    this.isPatternElementJacquardForYarnCalculation = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPositionInfoMarkBaseProperties.IsPatternElementJacquardForYarnCalculation);
                }
            }
        }

        #endregion TableItemRefPositionInfoMarkBase Properties

        #region TableItemRefPositionInfoMarkBase Methods

        /// <summary>
        /// Fires the changed event of the table item.
        /// </summary>
        protected abstract void FireTableItemChangedEvent(TableItemRefPositionInfoMarkBaseProperties property);

        /// <summary>
        /// Copies the base data first, then sets both values on item through its setters, so the
        /// target records its own transaction tasks, is marked modified and raises change events.
        /// An item of another type receives only the base data.
        /// </summary>
        public override void CopyTo(TableItemRefBase item, bool withKey)
        {
            base.CopyTo(item, withKey);

            if (item is TableItemRefPositionInfoMarkBase source)
            {
                source.OriginPointAllSizes = this.originPointAllSizes;
                source.IsPatternElementJacquardForYarnCalculation = this.isPatternElementJacquardForYarnCalculation;
            }
        }

        #endregion TableItemRefPositionInfoMarkBase Methods

        #region IDataContractRef Methods

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base handles its own properties first; a task whose property belongs to another
            // enum type passes through this method untouched.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefPositionInfoMarkBaseProperties wideningProperty)
            {
                switch (wideningProperty)
                {
                    case TableItemRefPositionInfoMarkBaseProperties.OriginPointAllSizes:
                        // Undo restores OldValue and every other process type applies NewValue;
                        // the task must be an IDataTaskRef<OriginKind>, or the cast throws
                        // InvalidCastException. Example: a change from kind A to kind B is undone
                        // by setting A again.
                        this.OriginPointAllSizes = processType == ProcessType.Undo ? ((IDataTaskRef<OriginKind>)dataTaskRef).OldValue : ((IDataTaskRef<OriginKind>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPositionInfoMarkBaseProperties.IsPatternElementJacquardForYarnCalculation:
                        this.IsPatternElementJacquardForYarnCalculation = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Any member of this enum without a case here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

        }

        #endregion IDataContractRef Methods

        #region IDataContract Methods

        /// <inheritdoc />
        public override System.Xml.Linq.YElement? Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
        {
            // -1 means the schema does not store this item; Save then returns null and leaves
            // targetNode as it was given.
            var version = schema[StorageDataIdentifier.dataset188];
            if (version != -1)
            {
                switch (version)
                {
                    case 2:
                        if (true /* this.originPointAllSizes != OriginKind.OriginPoint: other version, no such member here */)
                        {
                            // In version 2, m0 is written for every origin kind.
                            targetNode.SetAttributeValue("m0", this.originPointAllSizes);
                        }

                        if (this.isPatternElementJacquardForYarnCalculation)
                        {
                            targetNode.SetAttributeValue("m1", this.isPatternElementJacquardForYarnCalculation);
                        }

                        // The position data of the base class is nested in child element pi, which
                        // Load later hands back to the base Load.
                        targetNode.Add(base.Save(schema, new System.Xml.Linq.YElement("pi")));

                        // The version attribute is added only when the node has content; because
                        // m0 is always set in version 2, a saved node carries v.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", version);
                        }

                        break;
                    default:
                        throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                }

                return targetNode;
            }

            return null;
        }

        /// <inheritdoc />
        public override bool Load(System.Xml.Linq.YElement node)
        {
            // -1 stops loading with false. Versions 1 and 2 are read; any other version is
            // reported as unsupported, and Load still returns true with the fields unchanged.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                }
                case 1:
#pragma warning disable CS0618 // Type or member is obsolete
                {
                    // The attribute walk starts with First, advances with Next until it returns
                    // None, and AttribIteratorValue reads the attribute the walk currently stands
                    // on.
                    System.Xml.Linq.XmlKind key;
                    for (key = node.AttribIteratorXmlKindFirst(); key is not System.Xml.Linq.XmlKind.None; key = node.AttribIteratorXmlKindNext())
                    {
                        // Version 1 attributes other than m0, m1 and m2, including v, fall through
                        // this switch without a warning.
                        switch (key)
                        {
                            case System.Xml.Linq.XmlKind.m0:
                            {
                                if (node.AttribIteratorValue<bool>(out bool value))
                                {
                                    // this.originPointAllSizes = value ? OriginKind.StitchCenter : OriginKind.OriginPoint; (other version: OriginKind holds no StitchCenter, OriginPoint)
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;
                            }
                            case System.Xml.Linq.XmlKind.m1:
                            {
                                // m1 is read straight into the field, without a transaction task,
                                // a modified flag or an event.
                                if (!node.AttribIteratorValue(out this.isPatternElementJacquardForYarnCalculation))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;
                            }
                            case System.Xml.Linq.XmlKind.m2:
                            {
                                // m2 holds the absolute position in stitches as text. The position
                                // is applied only when reading the text and Position<int>.TryParse
                                // both succeed; otherwise an error is reported and the position
                                // stays as it was.
                                if (node.AttribIteratorValue(out string value) && Position<int>.TryParse(value, out Position<int> position))
                                {
                                    this.AbsolutePositionInStitches = position;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;
                            }
                        }
                    }

                    System.Xml.Linq.YElement xmlPoint;
                    for (key = node.ElementIteratorXmlKindFirst(out xmlPoint); key != System.Xml.Linq.XmlKind.None; key = node.ElementIteratorXmlKindNext(xmlPoint))
                    {
                        switch (key)
                        {
                            // A failing base Load of the pi element aborts the whole load with
                            // false; other child elements are only reported as ignored.
                            case System.Xml.Linq.XmlKind.pi: // inner points
                                if (!base.Load(xmlPoint))
                                {
                                    return false;
                                }
                                
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlPoint.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                }
#pragma warning restore CS0618 // Type or member is obsolete
                case 2:
                {
                    System.Xml.Linq.XmlKind key;
                    for (key = node.AttribIteratorXmlKindFirst(); key != System.Xml.Linq.XmlKind.None; key = node.AttribIteratorXmlKindNext())
                    {
                        switch (key)
                        {
                            // The version was already read through VersionAttribute, so the
                            // attribute is skipped here.
                            case System.Xml.Linq.XmlKind.v:
                                break;
                            case System.Xml.Linq.XmlKind.m0:
                            {
                                // Enum.TryParse accepts a member name or a numeric string and
                                // writes straight into the field. On failure it sets the field to
                                // the default OriginKind, so an invalid m0 both resets the origin
                                // and reports an error.
                                if (node.AttribIteratorValue(out string value) && Enum.TryParse<OriginKind>(value, out this.originPointAllSizes))
                                {
                                    
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;
                            }
                            case System.Xml.Linq.XmlKind.m1:
                            {
                                if (node.AttribIteratorValue(out this.isPatternElementJacquardForYarnCalculation))
                                {
                                    
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;
                            }
                            // Unlike in version 1, unknown attributes are reported as ignored
                            // here.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, key, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    System.Xml.Linq.XmlKind xmlPointKey;
                    System.Xml.Linq.YElement xmlPoint;
                    // Child elements are handled as in version 1: pi is loaded by the base class,
                    // and any other element is reported.
                    for (xmlPointKey = node.ElementIteratorXmlKindFirst(out xmlPoint); xmlPointKey != System.Xml.Linq.XmlKind.None; xmlPointKey = node.ElementIteratorXmlKindNext(xmlPoint))
                    {
                        switch (xmlPointKey)
                        {
                            case System.Xml.Linq.XmlKind.pi: // inner points
                                if (!base.Load(xmlPoint))
                                {
                                    return false;
                                }
                                
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlPoint.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                }
                default:
                    // Reported without failing: Load goes on to return true for an unsupported
                    // version.
                    FileReportWriter.AddError(this.GetType().Name, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }

        #endregion IDataContract Methods
    }

    #endregion TableItemRefPositionInfoMarkBase
}
