/*
 * Holds start settings for the parent SingleShapeData: the nullable Rs1 value and a stitch offset
 * for the start in the grading view. It saves and loads them as YElement attributes. Setters
 * record a data task with the old and new value, update the field, mark the parent modified and
 * raise Changed. Process replays those tasks for undo and redo through the same setters, while
 * Load writes fields directly and so creates no tasks or events.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Shape
{
    internal class SingleShapeStartData : ISingleShapeStartData, IDataContractRef
    {
        #region Add event handling boilerplate code here

        public event EventHandler<EventArgs<SingleShapeStartDataProperties>> Changed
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

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        #endregion Add event handling boilerplate code here

        /// <summary>
        /// The parent must not be null, because SetModified calls it without a check.
        /// </summary>
        public SingleShapeStartData([NotNull] SingleShapeData parent)
        {
            singleShape = parent;
        }

        private readonly SingleShapeData singleShape;


        private ushort? rs1;
        public ushort? Rs1
        {
            get => rs1;
            set
            {
                // This is a nullable comparison: going from null to 0 is a change and records a
                // task, while assigning 5 over 5 does nothing.
                if (rs1 != value)
                {
                    // T is inferred as ushort? here and as int for the offset, and Process relies
                    // on these types when it casts the task.
                    AddTransactionTask(rs1, value, SingleShapeStartDataProperties.Rs1);
                    rs1 = value;
                    SetModified();
                    FireChangedEvent(SingleShapeStartDataProperties.Rs1);
                }
            }
        }

        private int offsetStitchesForStartInGradingView;
        public int OffsetStitchesForStartInGradingView
        {
            get => offsetStitchesForStartInGradingView;
            set
            {
                if (offsetStitchesForStartInGradingView != value)
                {
                    AddTransactionTask(offsetStitchesForStartInGradingView, value, SingleShapeStartDataProperties.OffsetStitchesForStartInGradingView);
                    offsetStitchesForStartInGradingView = value;
                    SetModified();
                    FireChangedEvent(SingleShapeStartDataProperties.OffsetStitchesForStartInGradingView);
                }
            }
        }

        /// <summary>
        /// Copies Rs1 through the target's setter, so the target records a task and raises Changed
        /// if the value differs.
        /// </summary>
        public void CopyTo(ISingleShapeStartData target)
        {
            target.Rs1 = rs1;
        }

        private void FireChangedEvent(SingleShapeStartDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<SingleShapeStartDataProperties>(property));
        }

        public void SetModified()
        {
            singleShape.SetModified();
        }
        #region IDataProcessor, IDataProcessorRef member

        /// <summary>
        /// Undo applies the task's OldValue, and other process types apply NewValue. Tasks for
        /// other property enums return early, and a SingleShapeStartDataProperties value without a
        /// case is ignored.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = dataTaskRef.Property;
            if (!(property is SingleShapeStartDataProperties)) return;
            switch ((SingleShapeStartDataProperties)property)
            {
                case SingleShapeStartDataProperties.Rs1: 
                    Rs1 = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                    break;
                case SingleShapeStartDataProperties.OffsetStitchesForStartInGradingView: 
                    OffsetStitchesForStartInGradingView = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;
            }
        }

        #endregion IDataProcessor, IDataProcessorRef member

        #region Transaction, DataTask Management for Undo/Redo

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion Transaction, DataTask Management for Undo/Redo

        #region Storage

        /// <summary>
        /// A schema value of -1 returns null, and any value but 1 throws. For example, with rs1
        /// null and offset 0 nothing is written, v is not set and null is returned. With rs1 = 3
        /// the node gets s0 = 3 and v = 1 and is returned.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            StorageDataIdentifier identifier = StorageDataIdentifier.dataset305;
            int key = schema[identifier];
            if (key != -1)
            {
                switch (key)
                {
                    case 1:
                        if (rs1.HasValue) targetNode.SetAttributeValue("s0", rs1);
                        if (offsetStitchesForStartInGradingView != 0) targetNode.SetAttributeValue("s1", offsetStitchesForStartInGradingView);
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue("v", key);
                        break;
                    default: throw new VersionNotFoundException(this.GetType().FullName + ": " + key);
                }

                if (!targetNode.HasAttributes) return null;
                return targetNode;
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the version attribute is missing. A version other than 1 is
        /// reported as VersionUnsupported and returns true with the fields unchanged.
        /// </summary>
        public bool Load(YElement node)
        {
            int lReturn;
            ushort parseUshort;

            lReturn = node.VersionAttribute();
            if (lReturn == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }
            else if (lReturn != 1)
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return true;
            }

            System.Xml.Linq.XmlKind iter;
            for (iter = node.AttribIteratorXmlKindFirst();
                iter != System.Xml.Linq.XmlKind.None;
                iter = node.AttribIteratorXmlKindNext())
            {
                switch (iter)
                {
                    case System.Xml.Linq.XmlKind.v:
                        continue;
                    case System.Xml.Linq.XmlKind.s0:
                        // The value is parsed into a local ushort, so rs1 is set only when parsing
                        // succeeds. A missing s0 leaves rs1 as it was, so a null stays null.
                        if (!node.AttribIteratorValue(out parseUshort))
                            FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                        else
                            rs1 = parseUshort;
                        continue;
                    case System.Xml.Linq.XmlKind.s1:
                        // Reads straight into the field. A missing s1 leaves the offset unchanged,
                        // and Save leaves s1 out when the offset is zero.
                        if (!node.AttribIteratorValue(out offsetStitchesForStartInGradingView))
                            FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                        continue;
                }
                // Any attribute kind other than v, s0 and s1 gets a ValueIgnored warning.
                FileReportWriter.AddWarning(node.Name.LocalName, iter, FileReport.WarningType.ValueIgnored);
            }
            return true;
        }
        #endregion Storage
    }
}
