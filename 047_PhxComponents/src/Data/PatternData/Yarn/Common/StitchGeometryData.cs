/*
 * Holds the geometry settings of a stitch: six flank, head and transition values, one more float,
 * a uniform flag and a geometry model, with undo support, change notification and XML persistence.
 * Each public setter that receives a different value records an undo task with the transaction
 * manager, marks the owning yarn element modified, raises Changed and invalidates its thumbnail,
 * in that order. Process replays recorded tasks through the same setters for undo and redo. Save
 * writes every field as a versioned attribute set, and Load reads them back straight into the
 * backing fields, bypassing the setters, and reports bad or unknown content to the file report.
 */
using System;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary>
    /// The parent, if any, is fixed at construction and only receives modified and thumbnail
    /// notifications; instances built without one still record undo tasks and raise Changed.
    /// </summary>
    public class StitchGeometryData : IStitchGeometryData, IDataContractRef
    {
        /// <summary>
        /// Subscribers are held through WeakEvent, so handlers added through Changed go to it
        /// rather than to a plain delegate field.
        /// </summary>
        private readonly WeakEvent changedEvent = new();
        /// <summary>
        /// All six geometry floats and M1Like_Overall start at 1, and uniform starts true, for both
        /// constructors.
        /// </summary>
        private float stitchFlankCenterOutside = 1f;
        private float stitchFlankCenterInside = 1f;
        private float stitchHeadCenterOutside = 1f;
        private float stitchHeadCenterInside = 1f;
        private float stitchTransitionFlankToHeadOutside = 1f;
        private float stitchTransitionFlankToHeadInside = 1f;
        private float m1Like_Overall = 1f;
        private bool uniform = true;

        /// <summary>
        /// Each raise carries one StitchGeometryDataProperties value naming the single property
        /// that changed, so a handler can react to just that field.
        /// </summary>
        public event EventHandler<EventArgs<StitchGeometryDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// Every setter below follows the same pattern, so a change to one should be mirrored in
        /// all of them and in the Process switch.
        /// </summary>
        public float StitchFlankCenterOutside
        {
            get => stitchFlankCenterOutside;
            set
            {
                // float.Equals treats two NaN values as equal, so assigning NaN over NaN is a
                // no-op, whereas a != comparison would report a change and fire events.
                if (!stitchFlankCenterOutside.Equals(value))
                {
                    // The task is recorded before the field is overwritten so the current value
                    // can be passed as the old value for undo; moving this line below the
                    // assignment would record the new value twice.
                    this.AddTransactionTask(stitchFlankCenterOutside, value, StitchGeometryDataProperties.StitchFlankCenterOutside);
                    stitchFlankCenterOutside = value;
                    // Modified and thumbnail notices go to the parent only, so on a parentless
                    // instance these two calls do nothing, while the Changed event still fires.
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchFlankCenterOutside);
                    InvalidThumbnail();
                }
            }
        }

        public float StitchFlankCenterInside
        {
            get => stitchFlankCenterInside;
            set
            {
                if (!stitchFlankCenterInside.Equals(value))
                {
                    this.AddTransactionTask(stitchFlankCenterInside, value, StitchGeometryDataProperties.StitchFlankCenterInside);
                    stitchFlankCenterInside = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchFlankCenterInside);
                    InvalidThumbnail();
                }
            }
        }

        public float StitchHeadCenterOutside
        {
            get => stitchHeadCenterOutside;
            set
            {
                if (!stitchHeadCenterOutside.Equals(value))
                {
                    this.AddTransactionTask(stitchHeadCenterOutside, value, StitchGeometryDataProperties.StitchHeadCenterOutside);
                    stitchHeadCenterOutside = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchHeadCenterOutside);
                    InvalidThumbnail();
                }
            }
        }

        public float StitchHeadCenterInside
        {
            get => stitchHeadCenterInside;
            set
            {
                if (!stitchHeadCenterInside.Equals(value))
                {
                    this.AddTransactionTask(stitchHeadCenterInside, value, StitchGeometryDataProperties.StitchHeadCenterInside);
                    stitchHeadCenterInside = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchHeadCenterInside);
                    InvalidThumbnail();
                }
            }
        }

        public float StitchTransitionFlankToHeadOutside
        {
            get => stitchTransitionFlankToHeadOutside;
            set
            {
                if (!stitchTransitionFlankToHeadOutside.Equals(value))
                {
                    this.AddTransactionTask(stitchTransitionFlankToHeadOutside, value, StitchGeometryDataProperties.StitchTransitionFlankToHeadOutside);
                    stitchTransitionFlankToHeadOutside = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchTransitionFlankToHeadOutside);
                    InvalidThumbnail();
                }
            }
        }

        public float StitchTransitionFlankToHeadInside
        {
            get => stitchTransitionFlankToHeadInside;
            set
            {
                if (!stitchTransitionFlankToHeadInside.Equals(value))
                {
                    this.AddTransactionTask(stitchTransitionFlankToHeadInside, value, StitchGeometryDataProperties.StitchTransitionFlankToHeadInside);
                    stitchTransitionFlankToHeadInside = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchTransitionFlankToHeadInside);
                    InvalidThumbnail();
                }
            }
        }

        public float M1Like_Overall
        {
            get => m1Like_Overall;
            set
            {
                if (!m1Like_Overall.Equals(value))
                {
                    this.AddTransactionTask(m1Like_Overall, value, StitchGeometryDataProperties.M1Like_Overall);
                    m1Like_Overall = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.M1Like_Overall);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Compared with != rather than Equals since bool has no NaN case; otherwise the same
        /// record, modify, notify and invalidate sequence as the float setters.
        /// </summary>
        public bool Uniform
        {
            get => uniform;
            set
            {
                if (uniform != value)
                {
                    this.AddTransactionTask(uniform, value, StitchGeometryDataProperties.Uniform);
                    uniform = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.Uniform);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// Never set by the field initializer, so a fresh instance holds the enum's zero value
        /// until InitDefaults, a setter or Load assigns one.
        /// </summary>
        private StitchGeometryType stitchGeometryModel;
        public StitchGeometryType StitchGeometryModel
        {
            get => stitchGeometryModel;
            set
            {
                if (stitchGeometryModel != value)
                {
                    this.AddTransactionTask(stitchGeometryModel, value, StitchGeometryDataProperties.StitchGeometryModel);
                    stitchGeometryModel = value;
                    SetModified();
                    FireChangedEvent(StitchGeometryDataProperties.StitchGeometryModel);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when the target is another IStitchGeometryData
        /// implementation, because only this class is supported as a copy target.
        /// </summary>
        void IStitchGeometryData.CopyTo(IStitchGeometryData target) => CopyTo((StitchGeometryData) target);

        /// <summary>
        /// Copies through the target's public setters, so each value that differs on the target
        /// records an undo task there and fires its Changed event and parent notifications; values
        /// that already match are skipped silently.
        /// </summary>
        internal void CopyTo(StitchGeometryData target)
        {
            target.StitchFlankCenterOutside = stitchFlankCenterOutside;
            target.StitchFlankCenterInside = stitchFlankCenterInside;
            target.StitchHeadCenterOutside = stitchHeadCenterOutside;
            target.StitchHeadCenterInside = stitchHeadCenterInside;
            target.StitchTransitionFlankToHeadOutside = stitchTransitionFlankToHeadOutside;
            target.StitchTransitionFlankToHeadInside = stitchTransitionFlankToHeadInside;
            target.M1Like_Overall = m1Like_Overall;
            target.Uniform = uniform;
            target.StitchGeometryModel = stitchGeometryModel;
        }

        /// <summary>
        /// The clone comes from the parameterless constructor and therefore has no parent; it
        /// starts from the default field values, and CopyTo then brings each differing field over.
        /// </summary>
        IStitchGeometryData IPhxCloneable<IStitchGeometryData>.PhxClone()
        {
            StitchGeometryData clone = new();
            CopyTo(clone);

            return clone;
        }

        /// <summary>
        /// Strongly typed counterpart of the interface clone, with the same parentless result.
        /// </summary>
        public StitchGeometryData PhxClone()
        {
            StitchGeometryData clone = new();
            CopyTo(clone);

            return clone;
        }

        /// <summary>
        /// Passes this instance as the sender so handlers can tell which geometry object raised the
        /// event.
        /// </summary>
        private void FireChangedEvent(StitchGeometryDataProperties property) => changedEvent.FireEvent(this, new EventArgs<StitchGeometryDataProperties>(property));

        /// <summary>
        /// Applies a recorded task to this object: Undo restores the task's old value, and any
        /// other process type applies its new value.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property is not a StitchGeometryDataProperties value are ignored instead
            // of raising an error, so tasks of other types reaching here are harmless.
            if (dataTaskRef.Property is not StitchGeometryDataProperties property)
                return;

            switch (property)
            {
                case StitchGeometryDataProperties.StitchFlankCenterOutside:
                    {
                        // Assigning through the property rather than the field means the restore
                        // fires Changed, marks the parent modified and refreshes the thumbnail
                        // just like an ordinary edit.
                        StitchFlankCenterOutside = processType == ProcessType.Undo ? ((IDataTaskRef<float>) dataTaskRef).OldValue : ((IDataTaskRef<float>) dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.StitchFlankCenterInside:
                    {
                        StitchFlankCenterInside = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.StitchHeadCenterOutside:
                    {
                        StitchHeadCenterOutside = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.StitchHeadCenterInside:
                    {
                        StitchHeadCenterInside = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.StitchTransitionFlankToHeadOutside:
                    {
                        StitchTransitionFlankToHeadOutside = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.StitchTransitionFlankToHeadInside:
                    {
                        StitchTransitionFlankToHeadInside = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.M1Like_Overall:
                    {
                        M1Like_Overall = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.Uniform:
                    {
                        // The cast must match the type used when the task was recorded, bool here
                        // and float above, or the cast throws InvalidCastException.
                        Uniform = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    }
                case StitchGeometryDataProperties.StitchGeometryModel:
                    {
                        StitchGeometryModel = processType == ProcessType.Undo ? ((IDataTaskRef<StitchGeometryType>)dataTaskRef).OldValue : ((IDataTaskRef<StitchGeometryType>)dataTaskRef).NewValue;
                        break;
                    }
                default:
                    // Reached for an enum member with no case here, for example a new property
                    // added to the enum without a matching branch in this switch.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// When no transaction manager instance exists the null-conditional call skips recording
        /// entirely, so the edit is applied without an undo entry.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

        /// <summary>
        /// Returns the node it filled, or null when the schema asks for the dataset to be omitted
        /// or nothing was written.
        /// </summary>
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the format version; 1 writes attributes, -1 means omit, and
            // anything else is unsupported.
            var version = schema[StorageDataIdentifier.dataset351];
            switch (version)
            {
                case 1:
                    {
                        // Attribute keys come from ds351Attributes: a0 to a5 hold the six geometry
                        // floats in declaration order, a6 M1Like_Overall, a7 uniform and a8 the
                        // geometry model; Load must read the same keys.
                        targetNode.SetAttributeValue(ds351Attributes.a0.ToString(), stitchFlankCenterOutside);
                        targetNode.SetAttributeValue(ds351Attributes.a1.ToString(), stitchFlankCenterInside);
                        targetNode.SetAttributeValue(ds351Attributes.a2.ToString(), stitchHeadCenterOutside);
                        targetNode.SetAttributeValue(ds351Attributes.a3.ToString(), stitchHeadCenterInside);
                        targetNode.SetAttributeValue(ds351Attributes.a4.ToString(), stitchTransitionFlankToHeadOutside);
                        targetNode.SetAttributeValue(ds351Attributes.a5.ToString(), stitchTransitionFlankToHeadInside);
                        targetNode.SetAttributeValue(ds351Attributes.a6.ToString(), m1Like_Overall);
                        targetNode.SetAttributeValue(ds351Attributes.a7.ToString(), uniform);
                        targetNode.SetAttributeValue(ds351Attributes.a8.ToString(), stitchGeometryModel);

                        // The version attribute is added only when the node has content, which
                        // after the nine writes above it always has for version 1.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue(ds351Attributes.v.ToString(), version);
                        break;
                    }
                // Returning before touching targetNode leaves it unchanged for the caller.
                case -1: return null;
                default:
                    // Message is the class's full type name followed by the requested version
                    // number.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // Final guard so an attribute-free node is reported as null instead of being returned
            // empty.
            if (!targetNode.HasAttributes)
                return null;

            return targetNode;
        }

        /// <summary>
        /// Returns false only when the node is reported as the wrong node; an unsupported version
        /// is logged as an error but still returns true with every field left as it was.
        /// </summary>
        public bool Load(YElement node)
        {
            // The version is read from the node itself rather than from a schema, so files written
            // with any supported version can be read back.
            switch (node.VersionAttribute())
            {
                case 1:
                    // Walks the attributes by their XmlKind until the iterator yields
                    // XmlKind.Error, which marks the end of the list.
                    for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.Error; attribute = node.AttribIteratorXmlKindNext())
                        switch (attribute)
                        {
                            // The version attribute was already consumed by the switch above, so
                            // it is skipped without a warning.
                            case XmlKind.v:
                                continue;

                            // Start attribute checkers:

                            case XmlKind.ds351_a0:
                                // Parses straight into the backing field, so loading records no
                                // undo task, fires no Changed event and does not mark the parent
                                // modified; invariant culture with sign, point and exponent
                                // accepts a value such as "-1.5E2" but not thousands separators.
                                // If parsing fails, TryParse leaves the field at 0 and an
                                // InvalidValue error is reported.
                                if (!node.AttribIteratorValue(out string? data0) ||
                                    !float.TryParse(data0, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchFlankCenterOutside))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a1:
                                if (!node.AttribIteratorValue(out string? data1) ||
                                    !float.TryParse(data1, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchFlankCenterInside))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a2:
                                if (!node.AttribIteratorValue(out string? data2) ||
                                    !float.TryParse(data2, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchHeadCenterOutside))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a3:
                                if (!node.AttribIteratorValue(out string? data3) ||
                                    !float.TryParse(data3, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchHeadCenterInside))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a4:
                                if (!node.AttribIteratorValue(out string? data4) ||
                                    !float.TryParse(data4, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchTransitionFlankToHeadOutside))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a5:
                                if (!node.AttribIteratorValue(out string? data5) ||
                                    !float.TryParse(data5, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out stitchTransitionFlankToHeadInside))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a6:
                                if (!node.AttribIteratorValue(out string? data6) ||
                                    !float.TryParse(data6, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out m1Like_Overall))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a7:
                                // bool.TryParse accepts "True" or "False" in any letter case; any
                                // other text leaves uniform false and reports an error.
                                if (!node.AttribIteratorValue(out string? data7) ||
                                    !bool.TryParse(data7, out uniform))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.ds351_a8:
                                // Enum.TryParse accepts a member name or a number,
                                // case-sensitively; a failed parse leaves the model at the enum's
                                // zero value.
                                if (!node.AttribIteratorValue(out string? data8) ||
                                    !Enum.TryParse(data8, out stitchGeometryModel))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                continue;

                            // End attribute checkers.

                            default:
                                // Unrecognised attributes are kept out of the data and only noted
                                // as warnings, and the loop then continues with the next
                                // attribute.
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    // Start element checker:

                    var iteratorAny = node.ElementIteratorXmlKindFirst(out var subNode);
                    while (iteratorAny != XmlKind.Error)
                    {
                        switch (iteratorAny)
                        {
                            // An element recognised as v is accepted silently; every other child
                            // produces a ValueIgnored warning.
                            case XmlKind.v:
                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, iteratorAny, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        // The current subnode is passed back so the iterator can advance from it
                        // and fetch the next one.
                        iteratorAny = node.ElementIteratorXmlKindNext(subNode);
                    }

                    // End element checker.

                    break;
                // The trailing true argument goes along with the WrongNode error, and this is the
                // only path where Load returns false.
                case -1: FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    // An unknown version is reported, but none of the fields are read, so they
                    // keep their previous values.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        /// <summary>
        /// The parent receives the modified and thumbnail notices sent by the setters.
        /// </summary>
        public StitchGeometryData(YarnBaseElementData parent) => this.parent = parent;

        /// <summary>
        /// Builds a parentless instance, used by both clone methods; its changes notify only
        /// Changed subscribers and the transaction manager.
        /// </summary>
        public StitchGeometryData()
        {
        }

        /// <summary>
        /// Readonly and nullable; the notification helpers below skip the call when it is null.
        /// </summary>
        private readonly YarnBaseElementData? parent;

        /// <summary>
        /// Writes the field directly, so applying the default model records no undo task, fires no
        /// event and does not mark the parent modified.
        /// </summary>
        public void InitDefaults()
        {
            stitchGeometryModel = StitchGeometryType.Standard;
        }

        /// <summary>
        /// Called after every accepted setter change, never from Load or InitDefaults.
        /// </summary>
        private void SetModified() => parent?.SetModified();

        /// <summary>
        /// Paired with SetModified in every setter so the parent's thumbnail is refreshed whenever
        /// a geometry value changes.
        /// </summary>
        private void InvalidThumbnail() => parent?.InvalidThumbnail();
    }
}
