/*
 * Holds pre-calculation data for yarn consumption: a share per yarn key, a weight with a flag for
 * whether the user set it, and a stitch count. Each edit records its old and new value with the
 * transaction manager when one exists, tells the injected parent it was modified, then raises
 * Changed. Yarn edits are recorded as key/value pairs, and Process chooses between add and remove
 * by which pair carries a non-empty key. Save writes only non-default values under version 1 and
 * returns null when the node ends up without attributes; Load reads them back into the fields
 * directly.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Linq;
using System.Data;
using Key16 = Phx.Components.Data.Key16;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Each edit passes this instance to the transaction manager; Process applies a recorded task's
    /// old value on undo and its new value otherwise.
    /// </summary>
    internal class YarnConsumptionPreCalculationData : IYarnConsumptionPreCalculationData, IDataContract
    {
        #region Constructor

        /// <summary>
        /// [NotNull] is an analysis annotation only: nothing here checks modifyParent at run time,
        /// and every edit calls SetModified on it.
        /// </summary>
        public YarnConsumptionPreCalculationData([NotNull] IModifyEnqueue modifyParent)
        {
            this.modifyParent = modifyParent;
        }
        #endregion

        #region Changed Event

        /// <summary>
        /// Gets fired whenever a property of this instance has changed
        /// </summary>
        public event EventHandler<EventArgs<YarnConsumptionPreCalculationProperties>> Changed
        {
            // Handlers are stored in the WeakEvent instance and raised through FireChangedEvent.
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        #endregion

        #region Fields

        /// <summary>
        /// The parent that is notified about modifications in the <see cref="YarnConsumptionPreCalculationData"/> 
        /// that lead to (implicit) modifications in the parent (e.g. <see cref="ShapeCollection"/>)
        /// </summary>
        [NotNull] private readonly IModifyEnqueue modifyParent;

        /// <summary>
        /// Contains the registered properties and associated observers.
        /// </summary>
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Percent of yarn
        /// </summary>
        [NotNull] private readonly Dictionary<Key16, double> percentOfYarns = new Dictionary<Key16, double>();

        #endregion

        #region Properties

        /// <summary>
        /// All yarn keys that are in this instance
        /// </summary>
        public IReadOnlyCollection<Key16> YarnNumbers
        {
            get
            {
                // This returns the dictionary's live key collection, so it reflects later adds and
                // removes, and enumerating it while the map changes throws
                // InvalidOperationException.
                return this.percentOfYarns.Keys;
            }
        }

        /// <summary>
        /// Percentage of this yarn
        /// </summary>
        public double this[Key16 yarnKey]
        {
            get
            {
                // A yarn that has no entry reads as 0 rather than throwing.
                if (this.percentOfYarns.ContainsKey(yarnKey))
                {
                    return this.percentOfYarns[yarnKey];
                }

                return 0;
            }

            set
            {
                // There is no equality check, so assigning the current value still records a task,
                // marks the parent modified and raises Changed. The old pair is found by comparing
                // Key members, not through the dictionary's own key lookup.
                this.AddTransactionTask(
                    this.percentOfYarns.FirstOrDefault(a => a.Key.Key == yarnKey.Key),
                    new KeyValuePair<Key16, double>(yarnKey, value),
                    YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);

                this.percentOfYarns[yarnKey] = value;

                this.modifyParent.SetModified();

                this.FireChangedEvent(YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);
            }
        }

        /// <summary>
        /// Adds a new yarn key to the shape element
        /// </summary>
        /// <param name="yarnKey">The yarn key to add</param>
        /// <param name="percentValue">The value to add</param>
        public void Add(Key16 yarnKey, double percentValue)
        {
            // The old value is the existing pair, or the default pair when the yarn is absent, so
            // undo restores an overwritten share and otherwise takes the removal path in Process.
            this.AddTransactionTask(
                this.percentOfYarns.FirstOrDefault(a => a.Key.Key == yarnKey.Key),
                new KeyValuePair<Key16, double>(yarnKey, percentValue),
                YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);

            // Indexer assignment is used rather than Dictionary.Add, so a key already present is
            // overwritten instead of throwing.
            this.percentOfYarns[yarnKey] = percentValue;

            this.modifyParent.SetModified();

            this.FireChangedEvent(YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);
        }

        /// <summary>
        /// Removes the specified yarn key
        /// </summary>
        /// <param name="key">The key that will be removed</param>
        public void Remove(Key16 key)
        {
            // Removing a yarn that is not present does nothing: no task, no modified flag and no
            // event.
            if (this.percentOfYarns.ContainsKey(key))
            {
                // The removed pair becomes the old value and the default pair the new value, so
                // undo re-adds the yarn with its previous share through Add.
                this.AddTransactionTask(
                    new KeyValuePair<Key16, double>(key, this.percentOfYarns[key]),
                    default(KeyValuePair<Key16, double>),
                    YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);

                this.percentOfYarns.Remove(key);

                this.modifyParent.SetModified();

                this.FireChangedEvent(YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);
            }
        }

        /// <summary>
        /// Gets all yarn values with their associated yarn keys
        /// </summary>
        public IReadOnlyCollection<KeyValuePair<Key16, double>> YarnNumbersAndValues
        {
            get
            {
                // This exposes the dictionary itself, so enumeration sees the current contents.
                return this.percentOfYarns;
            }
        }

        /// <summary>
        /// Gets or sets the weight
        /// </summary>
        public double Weight
        {
            get => this.weight;

            set
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN over NaN
                // counts as no change.
                if (!this.weight.Equals(value))
                {
                    this.AddTransactionTask(this.weight, value, YarnConsumptionPreCalculationProperties.Weight);

                    this.weight = value;

                    this.modifyParent.SetModified();

                    this.FireChangedEvent(YarnConsumptionPreCalculationProperties.Weight);
                }
            }
        }

        /// <summary>
        /// Save leaves the weight out only when it is exactly 0.0.
        /// </summary>
        private double weight;

        /// <summary>
        /// Gets or sets weight set by user
        /// </summary>
        public bool IsWeightSetByUser
        {
            get => this.isWeightSetByUser;

            set
            {
                if (this.isWeightSetByUser != value)
                {
                    this.AddTransactionTask(this.isWeightSetByUser, value, YarnConsumptionPreCalculationProperties.IsWeightSetByUser);

                    this.isWeightSetByUser = value;

                    this.modifyParent.SetModified();

                    this.FireChangedEvent(YarnConsumptionPreCalculationProperties.IsWeightSetByUser);
                }
            }
        }

        private bool isWeightSetByUser;

        /// <summary>
        /// Gets or sets the stitch count
        /// </summary>
        public int StitchCount
        {
            get => this.stitchCount;

            set
            {
                if (!this.stitchCount.Equals(value))
                {
                    this.AddTransactionTask(this.stitchCount, value, YarnConsumptionPreCalculationProperties.StitchCount);

                    this.stitchCount = value;

                    this.modifyParent.SetModified();

                    this.FireChangedEvent(YarnConsumptionPreCalculationProperties.StitchCount);
                }
            }
        }

        /// <summary>
        /// Save leaves the stitch count out when it is 0, and Load then keeps the field's current
        /// value.
        /// </summary>
        private int stitchCount;

        #endregion

        #region IYarnConsumptionPreCalculationData Implementation

        /// <summary>
        /// Copies the data to the target passed
        /// </summary>
        /// <param name="target">Target to copy the data to</param>
        public void CopyTo(IYarnConsumptionPreCalculationData target)
        {
            // The scalar values go through the target's setters, so each one that differs records
            // a task, marks the target's parent modified and raises its Changed event. This runs
            // before the cast below, so a target of another type receives these values before
            // InvalidCastException is thrown.
            target.Weight = this.weight;
            target.IsWeightSetByUser = this.isWeightSetByUser;
            target.StitchCount = this.stitchCount;

            // copy yarn keys and values
            var castedTarget = (YarnConsumptionPreCalculationData)target;
            // The yarn map is replaced by writing the target's dictionary directly. Clearing it
            // first leaves the target with exactly this instance's yarns. This part records no
            // transaction task, makes no SetModified call, and is reported only by the single
            // Changed event that follows.
            castedTarget.percentOfYarns.Clear();

            this.percentOfYarns.ForEach(a =>
            {
                castedTarget.percentOfYarns.Add(a.Key, a.Value);
            });

            // fire Changed Event
            castedTarget.FireChangedEvent(YarnConsumptionPreCalculationProperties.YarnNumbersAndValues);
        }

        #endregion

        #region FireChangedEvent

        private void FireChangedEvent(YarnConsumptionPreCalculationProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<YarnConsumptionPreCalculationProperties>(property));
        }

        #endregion

        #region IDataContract Methods

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // A task carrying another enum type is ignored.
            if (!(dataTaskRef.Property is YarnConsumptionPreCalculationProperties modifyingEnum))
            {
                return;
            }

            switch (modifyingEnum)
            {
                case YarnConsumptionPreCalculationProperties.YarnNumbersAndValues:
                    // Yarn tasks hold a KeyValuePair on each side, and whichever side has a key
                    // other than Key16.Empty's key decides between Add and Remove.
                    var yarnTaskRef = (IDataTaskRef<KeyValuePair<Key16, double>>)dataTaskRef;
                    var oldValue1 = yarnTaskRef.OldValue;
                    var newValue1 = yarnTaskRef.NewValue;
                    // Undo prefers the old pair. After the indexer changed yarn K from 30 to 45
                    // (old (K,30), new (K,45)), undo calls Add(K,30); after Remove(K) with share
                    // 30 (old (K,30)), undo also calls Add(K,30). Only when the old key is empty
                    // does undo remove the new pair's yarn.
                    if (processType == ProcessType.Undo)
                    {
                        if (oldValue1.Key.Key != Key16.Empty.Key)
                        {
                            this.Add(oldValue1.Key, oldValue1.Value);
                            return;
                        }

                        if (newValue1.Key.Key != Key16.Empty.Key)
                        {
                            this.Remove(newValue1.Key);
                            return;
                        }
                    }
                    else
                    {
                        // Redo prefers the new pair, so the indexer example re-applies Add(K,45).
                        // When the new key matches Key16.Empty's key, redo falls through to
                        // removing the old pair's yarn.
                        if (newValue1.Key.Key != Key16.Empty.Key)
                        {
                            this.Add(newValue1.Key, newValue1.Value);
                            return;
                        }

                        if (oldValue1.Key.Key != Key16.Empty.Key)
                        {
                            this.Remove(oldValue1.Key);
                            return;
                        }
                    }

                    // This is reached when neither pair has a usable key, and nothing changes.
                    break;

                case YarnConsumptionPreCalculationProperties.Weight:
                    var weightTaskRef = (IDataTaskRef<double>)dataTaskRef;
                    // The replay runs through the public setter, so it also marks the parent
                    // modified and raises Changed.
                    this.Weight = processType == ProcessType.Undo ? weightTaskRef.OldValue : weightTaskRef.NewValue;
                    return;

                case YarnConsumptionPreCalculationProperties.IsWeightSetByUser:
                    var isWeightSetByUserTaskRef = (IDataTaskRef<bool>)dataTaskRef;
                    this.IsWeightSetByUser = processType == ProcessType.Undo ? isWeightSetByUserTaskRef.OldValue : isWeightSetByUserTaskRef.NewValue;
                    return;

                case YarnConsumptionPreCalculationProperties.StitchCount:
                    var stitchCountTaskRef = (IDataTaskRef<int>)dataTaskRef;
                    this.StitchCount = processType == ProcessType.Undo ? stitchCountTaskRef.OldValue : stitchCountTaskRef.NewValue;
                    return;

                default:
                    // Any enum value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Adds the data task element if the transaction manager is currently open
        /// </summary>
        /// <typeparam name="T">Type of the task element</typeparam>
        /// <param name="oldValue">Old value of the data task</param>
        /// <param name="newValue">New value of the data task</param>
        /// <param name="property">The property to change</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no transaction manager instance, the edit is not recorded.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Save itself into a yarn element as child of the passed target node
        /// </summary>
        /// <param name="schema">
        /// The storage schema that is to be used for the storage
        /// </param>
        /// <param name="targetNode">
        /// Target node in which the new yarn node will be written to
        /// </param>
        /// <returns>
        /// Returns the new yarn node
        /// </returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 writes nothing and returns null, version 1 writes the layout below, and
            // any other version throws VersionNotFoundException.
            var version = schema[StorageDataIdentifier.dataset185];

            if (version == -1)
            {
                return null;
            }
            else if (version == 1)
            {
                // The comparison with 0.0 is exact, so only a weight of exactly zero is left out.
                if (!this.weight.Equals(0.0))
                {
                    targetNode.SetAttributeValue("s0", this.weight);
                }

                // The flag is written only when true and the stitch count only when non-zero, so
                // on a fresh instance a missing attribute means its default.
                if (isWeightSetByUser)
                {
                    targetNode.SetAttributeValue("s1", this.isWeightSetByUser);
                }

                if (this.stitchCount != 0)
                {
                    targetNode.SetAttributeValue("n1", this.stitchCount);
                }

                foreach (var item in this.percentOfYarns)
                {
                    var currentParentNode = new YElement("n0");
                    // Each yarn becomes its own n0 child, with the key's numeric value in s2 and
                    // its share in s3; Load rebuilds the key from s2.
                    currentParentNode.SetAttributeValue("s2", (int)item.Key.Key);
                    currentParentNode.SetAttributeValue("s3", item.Value);
                    targetNode.Add(currentParentNode);
                }

                // The version attribute is added only when something was written, so an instance
                // with all defaults and no yarns leaves targetNode unchanged.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }
            }
            else
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // The caller gets null when the node has no attributes. A targetNode that already had
            // attributes before the call is returned even if nothing was written here.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Load the yarn consumption data from a xml node
        /// </summary>
        /// <param name="node">
        /// The node from which the data will be loaded
        /// </param>
        /// <returns>
        /// True if loaded successfully, false otherwise
        /// </returns>
        public bool Load(YElement node)
        {
            // Fields are set directly, so loading records no tasks, does not call SetModified and
            // raises no Changed. Yarns are merged into the existing map rather than replacing it.
            var version = node.VersionAttribute();

            switch (version)
            {
                // A node without a readable version is reported as the wrong node and loading
                // fails.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1:
                    {
                        for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribute)
                            {
                                // The version attribute is skipped so that it raises no warning.
                                case XmlKind.v:
                                    continue;
                                case XmlKind.s0:
                                    if (!node.AttribIteratorValue(out this.weight))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                    }

                                    break;
                                case XmlKind.s1:
                                    if (!node.AttribIteratorValue(out this.isWeightSetByUser))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                    }

                                    break;
                                case XmlKind.n1:
                                    if (!node.AttribIteratorValue(out this.stitchCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        for (var element = node.ElementIteratorXmlKindFirst(out var childNode); element != XmlKind.None; element = node.ElementIteratorXmlKindNext(childNode))
                        {
                            if (element == XmlKind.n0)
                            {
                                // Each n0 child starts from an empty key and a zero share, so a
                                // missing s3 stores 0.0 for the yarn.
                                var yarnKey = Key16.Empty;
                                var consumption = 0.0;

                                for (var item = childNode.AttribIteratorXmlKindFirst(); item != XmlKind.None; item = childNode.AttribIteratorXmlKindNext())
                                {
                                    switch (item)
                                    {
                                        case XmlKind.s2:
                                            if (!childNode.AttribIteratorValue(out yarnKey))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, item, FileReport.ErrorType.InvalidValue);
                                            }

                                            break;
                                        case XmlKind.s3:
                                            if (!childNode.AttribIteratorValue(out consumption))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, item, FileReport.ErrorType.InvalidValue);
                                            }

                                            break;
                                    }
                                }

                                // Entries whose key reads as 0 are dropped, and a repeated key
                                // overwrites the earlier share because assignment is used.
                                if (yarnKey.Key != 0)
                                {
                                    this.percentOfYarns[yarnKey] = consumption;
                                }
                            }
                            else
                            {
                                // Any other child element is reported as ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            }
                        }

                        break;
                    }
                default:
                    // An unsupported version is reported, yet the method falls through to return
                    // true with nothing read.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        #endregion

    }
}
