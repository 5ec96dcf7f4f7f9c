/*
 * Holds the grading-wide settings of one grading: input unit, stitch density, hand-knitting flag,
 * deviation limits and their unit, stepping logic and size type, plus one nested set of default
 * shape line values. Each property setter follows the same sequence. It ignores unchanged values
 * and records an undo task holding the old and new value. It then stores the value, may publish an
 * aggregator message, marks the parent grading modified and raises Changed. Process replays those
 * recorded tasks through the same setters for undo and redo. Save writes the version-4 attribute
 * layout, and Load reads versions 2, 3 and 4 straight into the fields.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Grading
{
    /// <summary>
    /// Represents an internal implementation of the <see cref="IGradingPropertiesData"/> interface.
    /// </summary>
    internal class GradingPropertiesData : IGradingPropertiesData
    {
        #region Fields

        /// <summary>
        /// Created in both constructors with this object as its owner. It is saved as child element
        /// n0, loaded from n0 and copied along in CopyTo, so it stays in step with these
        /// properties.
        /// </summary>
        [NotNull] private readonly DefaultShapeLineValueData defaultShapeLineValues;

        /// <summary>
        /// Backing store for the Changed event. Subscriptions are added and removed here, and
        /// FireChangedEvent raises it after every effective property change.
        /// </summary>
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Stays null when the parameterless constructor is used, which turns SetModified and every
        /// Update*Used forwarder into a no-op and makes both Grading properties return null.
        /// </summary>
        [CanBeNull] private readonly GradingData grading;

        /// <summary>
        /// No initializer, so it starts at the enum's default value. Unlike the other fields, Save
        /// writes it on every version-4 save, even at that default.
        /// </summary>
        private ShapeInputUnit userInputUnit;
        /// <summary>
        /// Save skips attribute s1 when the value equals 10. A file without s1 therefore leaves
        /// this initial value in place when loaded into a fresh instance.
        /// </summary>
        private double stitchDensityTo = 10; // Untere Maschendichte - Untere Maschendichte nach Oben Normafall
        private bool isHandKnittingMethod;
        private DeviationMeasuringUnitMonitoring deviationMeasuringUnitMonitoring;
        /// <summary>
        /// Save omits s4 when this is exactly 1.0, and likewise omits s5 for the width field below.
        /// A fresh instance's initial values therefore stand in for missing attributes.
        /// </summary>
        private double maximumDeviationLength = 1.0; // Einheiten:  Masche, Kette - Längenabweichung
        private double maximumDeviationWidth = 1.0; // Einheiten:  Masche, Kette - Breitenabweichung
        /// <summary>
        /// Save omits s7 when the value is International. Only the version-4 Load branch reads s7,
        /// so versions 2 and 3 keep this initial value.
        /// </summary>
        private ShapeSizeType sizeType = ShapeSizeType.International;
        /// <summary>
        /// Save omits s6 while the value is Vertical. Load reads it as t1 in version 2 and as s6 in
        /// versions 3 and 4.
        /// </summary>
        private FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic = FirstWideningAfterStartSteppingLogic.Vertical;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="GradingPropertiesData"/>.
        /// </summary>
        public GradingPropertiesData()
        {
            // Field initializers have already run at this point, so the line-value object is
            // handed an owner whose defaults (density 10, deviations 1.0, etc.) are already set.
            this.defaultShapeLineValues = new DefaultShapeLineValueData(this);
        }

        /// <summary>
        /// Creates a new <see cref="GradingPropertiesData"/> with the given <paramref name="grading"/> as parent.
        /// </summary>
        /// <param name="grading">The parent grading.</param>
        public GradingPropertiesData([NotNull] GradingData grading)
        {
            // The parameter must not be null: the next two lines dereference it through
            // ShapeCollection.
            this.grading = grading;
            this.defaultShapeLineValues = new DefaultShapeLineValueData(this);
            // Links the line values' usage information under the parent shape collection's usage
            // information. The parameterless constructor skips this because it has no parent to
            // attach to.
            this.grading.ShapeCollection.UsedInformation.AddChild(this.defaultShapeLineValues.UsedInformation);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Explicit interface implementation that exposes the same, possibly null, parent as the
        /// internal property below.
        /// </summary>
        IGradingData IGradingPropertiesData.Grading { get { return this.grading; } }

        /// <summary>
        /// Gets the parent grading.
        /// </summary>
        [CanBeNull]
        internal GradingData Grading { get { return this.grading; } }

        #endregion

        #region Interface IGradingPropertiesData

        /// <summary>
        /// Occurs when a property of the parameters has been changed.
        /// </summary>
        public event EventHandler<EventArgs<GradingPropertiesDataProperties>> Changed
        {
            // Handlers are stored in the WeakEvent rather than a plain delegate field, and
            // FireChangedEvent is the only place that raises them.
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        /// <summary>
        /// Gets or sets display unit of the shape.
        /// </summary>
        public ShapeInputUnit UserInputUnit
        {
            get { return this.userInputUnit; }
            set
            {
                // The equality guard means assigning the current value records no undo task, does
                // not mark the parent modified and raises no event.
                if (this.userInputUnit == value)
                {
                    return;
                }

                // Recorded before the field is overwritten, because the task needs the old value.
                // Process later casts the task to IDataTaskRef<ShapeInputUnit>, so the generic
                // type used here must match.
                this.AddTransactionTask(this.userInputUnit, value, GradingPropertiesDataProperties.UserInputUnit);

                // The field is set before the message, the modified flag and the event, so every
                // listener reads the new value through the getter.
                this.userInputUnit = value;

                // The aggregator message is published only when the application setting allows it.
                // The Changed event below fires either way. Among these setters, only this one,
                // IsHandKnittingMethod and FirstWideningAfterStartSteppingLogic publish a message.
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new GradingPropertiesChangedMessage(this, GradingPropertiesChangedMessage.ChangeKind.UserInputUnitChanged, value), false, nameof(this.UserInputUnit));
                }

                // Null-conditional call: without a parent grading, nothing is marked modified but
                // the event still fires.
                this.grading?.SetModified();

                // Raised last, so handlers see both the new value and the parent already flagged
                // as modified.
                this.FireChangedEvent(GradingPropertiesDataProperties.UserInputUnit);
            }
        }

        /// <summary>
        /// Gets or sets szier stitch density.
        /// </summary>
        public double StitchDensityTo
        {
            get { return this.stitchDensityTo; }
            set
            {
                // Uses double.Equals rather than ==. Assigning NaN when the field already holds
                // NaN therefore counts as no change, and so does assigning -0.0 when it holds 0.0.
                if (this.stitchDensityTo.Equals(value))
                {
                    return;
                }

                // Recorded as a double, which matches the IDataTaskRef<double> cast in Process. If
                // the transaction manager is absent, nothing is recorded and the assignment still
                // proceeds.
                this.AddTransactionTask(this.stitchDensityTo, value, GradingPropertiesDataProperties.StitchDensityTo);

                this.stitchDensityTo = value;

                // This setter publishes no aggregator message; it only marks the parent modified
                // and raises Changed.
                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.StitchDensityTo);
            }
        }

        /// <summary>
        /// Gets or sets is hand knitting method on or off.
        /// </summary>
        public bool IsHandKnittingMethod
        {
            get { return this.isHandKnittingMethod; }
            set
            {
                if (this.isHandKnittingMethod == value)
                {
                    return;
                }

                // Recorded as bool, matching the IDataTaskRef<bool> cast in Process for undo and
                // redo.
                this.AddTransactionTask(this.isHandKnittingMethod, value, GradingPropertiesDataProperties.IsHandKnittingMethod);

                this.isHandKnittingMethod = value;

                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new GradingPropertiesChangedMessage(this, GradingPropertiesChangedMessage.ChangeKind.HandKnittingMethodChanged, value), false, nameof(this.IsHandKnittingMethod));
                }

                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.IsHandKnittingMethod);
            }
        }

        /// <summary>
        /// Gets or sets Logic for vertical or horizontal calculation.
        /// </summary>
        public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
        {
            get { return this.firstWideningAfterStartSteppingLogic; }
            set
            {
                // Changing between Vertical and any other value affects Save: only non-Vertical
                // values are written as s6.
                if (this.firstWideningAfterStartSteppingLogic == value)
                {
                    return;
                }

                this.AddTransactionTask(this.firstWideningAfterStartSteppingLogic, value, GradingPropertiesDataProperties.FirstWideningAfterStartSteppingLogic);

                this.firstWideningAfterStartSteppingLogic = value;

                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new GradingPropertiesChangedMessage(this, GradingPropertiesChangedMessage.ChangeKind.SteppingLogicChanged, value), false, nameof(this.FirstWideningAfterStartSteppingLogic));
                }

                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.FirstWideningAfterStartSteppingLogic);
            }
        }

        /// <summary>
        /// Gets or sets measuring the unit monitoring as stitches or rows.
        /// </summary>
        public DeviationMeasuringUnitMonitoring DeviationMeasuringUnitMonitoring
        {
            get { return this.deviationMeasuringUnitMonitoring; }
            set
            {
                // This setter, like the remaining ones below, publishes no aggregator message.
                if (this.deviationMeasuringUnitMonitoring == value)
                {
                    return;
                }

                this.AddTransactionTask(this.deviationMeasuringUnitMonitoring, value, GradingPropertiesDataProperties.DeviationMeasuringUnitMonitoring);

                this.deviationMeasuringUnitMonitoring = value;
                // No blank line separates this from the assignment, but the order is the same as
                // in the other setters: store, mark modified, then raise Changed.
                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.DeviationMeasuringUnitMonitoring);
            }
        }

        /// <summary>
        /// Gets or sets the maximum  length measurement unit.
        /// </summary>
        public double MaximumDeviationLength
        {
            get { return this.maximumDeviationLength; }
            set
            {
                // The double.Equals comparison behaves as in StitchDensityTo. For example, setting
                // 1.0 twice records only one undo task.
                if (this.maximumDeviationLength.Equals(value))
                {
                    return;
                }

                this.AddTransactionTask(this.maximumDeviationLength, value, GradingPropertiesDataProperties.MaximumDeviationLength);

                this.maximumDeviationLength = value;

                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.MaximumDeviationLength);
            }
        }

        /// <summary>
        /// Gets or sets maximum width measure.
        /// </summary>
        public double MaximumDeviationWidth
        {
            get { return this.maximumDeviationWidth; }
            set
            {
                // Same guard as the length limit. Save writes s5 only when the stored value is not
                // exactly 1.0.
                if (this.maximumDeviationWidth.Equals(value))
                {
                    return;
                }

                this.AddTransactionTask(this.maximumDeviationWidth, value, GradingPropertiesDataProperties.MaximumDeviationWidth);

                this.maximumDeviationWidth = value;

                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.MaximumDeviationWidth);
            }
        }

        /// <summary>
        /// Gets or sets the size type.
        /// </summary>
        public ShapeSizeType SizeType
        {
            get { return this.sizeType; }
            set
            {
                // Same store, mark modified and raise Changed sequence as the other setters,
                // without an aggregator message.
                if (this.sizeType == value)
                {
                    return;
                }

                this.AddTransactionTask(this.sizeType, value, GradingPropertiesDataProperties.SizeType);

                this.sizeType = value;

                this.grading?.SetModified();

                this.FireChangedEvent(GradingPropertiesDataProperties.SizeType);
            }
        }

        /// <summary>
        /// Sets the modified flag in the parent grading.
        /// </summary>
        public void SetModified()
        {
            // Lets the line values and other children mark the parent grading dirty. Without a
            // parent this does nothing.
            this.grading?.SetModified();
        }

        /// <summary>
        /// Updates the module used.
        /// </summary>
        /// <param name="oldValue">The old module key.</param>
        /// <param name="newValue">The new module key.</param>
        /// <param name="source">The effected source.</param>
        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            // The remaining Update*Used methods all forward unchanged to the parent grading. When
            // there is no parent, each call is silently dropped and this object keeps no usage
            // bookkeeping of its own.
            this.grading?.UpdateModuleUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Updates the color arrangement used.
        /// </summary>
        /// <param name="oldValue">The old color arrangement key.</param>
        /// <param name="newValue">The new color arrangement key.</param>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            this.grading?.UpdateColorArrangementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Updates the module arrangement used.
        /// </summary>
        /// <param name="oldValue">The old module arrangement key.</param>
        /// <param name="newValue">The new module arrangement key.</param>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            this.grading?.UpdateModuleArrangementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Updates the pattern element.
        /// </summary>
        /// <param name="oldValue">The old <see cref="UnionKeyOrId"/>.</param>
        /// <param name="newValue">The new <see cref="UnionKeyOrId"/>.</param>
        /// <param name="source">The effected source.</param>
        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            this.grading?.UpdatePatternElementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Updates the yarn element.
        /// </summary>
        /// <param name="oldValue">The old <see cref="UnionKeyOrId"/>.</param>
        /// <param name="newValue">The new <see cref="UnionKeyOrId"/>.</param>
        /// <param name="source">The effected source.</param>
        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        {
            this.grading?.UpdateYarnElementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Called when a table is changed.
        /// </summary>
        /// <param name="oldKey">The old table key.</param>
        /// <param name="newKey">The new table key.</param>
        /// <param name="targetTableKind">The target table kind.</param>
        /// <param name="source">The effected source.</param>
        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            // Forwards the table kind along with both keys so the parent can update its table
            // usage for that kind.
            this.grading?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
        }

        /// <summary>
        /// Gets the line value.
        /// </summary>
        IDefaultShapeLineValueData IGradingPropertiesData.DefaultShapeLineValues { get { return this.defaultShapeLineValues; } }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the principal line value.
        /// </summary>
        [NotNull]
        internal DefaultShapeLineValueData DefaultShapeLineValues { get { return this.defaultShapeLineValues; } }

        #endregion

        #region Methodes

        /// <summary>
        /// Copies the settings to the specified target.
        /// </summary>
        /// <param name="targetGradingProperties">The target to copy to.</param>
        public void CopyTo(IGradingPropertiesData targetGradingProperties)
        {
            // Copies through the target's public setters rather than its fields. The target
            // therefore records its own undo tasks, marks its parent modified and raises Changed
            // for each property that actually differs, in this listed order.
            targetGradingProperties.UserInputUnit = this.userInputUnit;
            targetGradingProperties.StitchDensityTo = this.stitchDensityTo;
            targetGradingProperties.IsHandKnittingMethod = this.isHandKnittingMethod;
            targetGradingProperties.DeviationMeasuringUnitMonitoring = this.deviationMeasuringUnitMonitoring;
            targetGradingProperties.MaximumDeviationLength = this.maximumDeviationLength;
            targetGradingProperties.MaximumDeviationWidth = this.maximumDeviationWidth;
            targetGradingProperties.FirstWideningAfterStartSteppingLogic = this.firstWideningAfterStartSteppingLogic;
            targetGradingProperties.SizeType = this.sizeType;

            // The nested line values are copied last, through their own CopyTo, into the target's
            // interface-typed line-value object.
            this.DefaultShapeLineValues.CopyTo(targetGradingProperties.DefaultShapeLineValues);
        }

        private void FireChangedEvent(GradingPropertiesDataProperties property)
        {
            // A new argument object carrying the changed property's enum member is built for every
            // raise. The sender is always this instance.
            this.changedEvent.FireEvent(this, new EventArgs<GradingPropertiesDataProperties>(property));
        }

        #endregion

        #region Interface IDataContract

        /// <inheritdoc />
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The task's Property is typed as the base Enum, so the next check filters out tasks
            // recorded for other property enums.
            Enum property = dataTaskRef.Property;

            // Tasks whose property belongs to a different enum type fall through without any
            // effect and without an exception.
            if (property is GradingPropertiesDataProperties)
            {
                switch ((GradingPropertiesDataProperties)property)
                {
                    case GradingPropertiesDataProperties.UserInputUnit:
                        // An Undo applies OldValue and every other process type applies NewValue.
                        // The value goes through the public setter, so replaying records a new
                        // task if a transaction is open, marks the parent modified and raises
                        // Changed. The cast type must equal the type that setter passed to
                        // AddTransactionTask.
                        this.UserInputUnit = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeInputUnit>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeInputUnit>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.StitchDensityTo:
                        this.StitchDensityTo = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.IsHandKnittingMethod:
                        this.IsHandKnittingMethod = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.FirstWideningAfterStartSteppingLogic:
                        this.FirstWideningAfterStartSteppingLogic = processType == ProcessType.Undo ? ((IDataTaskRef<FirstWideningAfterStartSteppingLogic>)dataTaskRef).OldValue : ((IDataTaskRef<FirstWideningAfterStartSteppingLogic>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.DeviationMeasuringUnitMonitoring:
                        this.DeviationMeasuringUnitMonitoring = processType == ProcessType.Undo ? ((IDataTaskRef<DeviationMeasuringUnitMonitoring>)dataTaskRef).OldValue : ((IDataTaskRef<DeviationMeasuringUnitMonitoring>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.MaximumDeviationLength:
                        this.MaximumDeviationLength = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.MaximumDeviationWidth:
                        this.MaximumDeviationWidth = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case GradingPropertiesDataProperties.SizeType:
                        this.SizeType = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeSizeType>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeSizeType>)dataTaskRef).NewValue;
                        break;

                    // Reached only for a GradingPropertiesDataProperties member that has no case
                    // above.
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When no transaction manager instance exists, the null-conditional call is skipped
            // and the change is not undoable.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion

        #region IStorageLoading

        /// <inheritdoc />
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema maps this data set to the layout version to write. A value of -1 means
            // the data set is not stored at all, and the method then returns null.
            int schemaValue = schema[StorageDataIdentifier.dataset063];

            // Only version 4 can be written. Any other value besides -1 throws below.
            if (schemaValue != -1)
            {
                if (schemaValue == 4)
                {
                    if (true /* this.userInputUnit != ShapeInputUnit.DefaultUnit: other version, no such member here */)
                    {
                        // Attribute s0 is written on every version-4 save, including the default
                        // unit. Each attribute below is written only when its field differs from
                        // its initial value.
                        targetNode.SetAttributeValue("s0", this.userInputUnit);
                    }

                    // Example: a density of 12 writes s1, while 10 writes nothing, and loading
                    // into a fresh instance restores 10.
                    if (!this.stitchDensityTo.Equals(10))
                    {
                        targetNode.SetAttributeValue("s1", this.stitchDensityTo);
                    }

                    // The flag is written only when true. A missing s2 therefore loads as the
                    // field's initial false.
                    if (this.isHandKnittingMethod)
                    {
                        targetNode.SetAttributeValue("s2", this.isHandKnittingMethod);
                    }

                    // Stitches counts as the default here and is left out of the file. Load also
                    // falls back to Stitches when s3 cannot be parsed.
                    if (this.deviationMeasuringUnitMonitoring != DeviationMeasuringUnitMonitoring.Stitches)
                    {
                        targetNode.SetAttributeValue("s3", this.deviationMeasuringUnitMonitoring);
                    }

                    if (!this.maximumDeviationLength.Equals(1.0))
                    {
                        targetNode.SetAttributeValue("s4", this.maximumDeviationLength);
                    }

                    if (!this.maximumDeviationWidth.Equals(1.0))
                    {
                        targetNode.SetAttributeValue("s5", this.maximumDeviationWidth);
                    }

                    if (this.firstWideningAfterStartSteppingLogic != FirstWideningAfterStartSteppingLogic.Vertical)
                    {
                        targetNode.SetAttributeValue("s6", this.firstWideningAfterStartSteppingLogic);
                    }

                    if (this.sizeType != ShapeSizeType.International)
                    {
                        targetNode.SetAttributeValue("s7", this.sizeType);
                    }

                    // The line values are saved by their own Save into a new n0 element using the
                    // same schema, and the result is appended as a child of this node.
                    targetNode.Add(this.defaultShapeLineValues.Save(schema, new YElement("n0")));

                    // The version attribute v is stamped only when something was written, so the
                    // version number travels with the node's content.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schemaValue);
                    }
                }
                else
                {
                    // Reached for any schema value other than -1 and 4, naming this type and the
                    // requested version in the message.
                    throw new VersionNotFoundException(GetType().FullName + ": " + schemaValue);
                }

                // The node is returned only if it carries attributes. A node with child elements
                // but no attributes yields null.
                return !targetNode.HasAttributes ? null : targetNode;
            }

            // Reached only when the schema value is -1.
            return null;
        }

        /// <inheritdoc />
        public bool Load(YElement node)
        {
            // A -1 result leads to a wrong-node error and a false return. Versions 2, 3 and 4 each
            // have their own reading branch. Any other number matches no case, reads nothing and
            // still returns true.
            int version = node.VersionAttribute();

            switch (version)
            {
                // Along with a failed n0 child, this is one of the only paths that return false.
                // Bad attribute values are reported but do not stop loading.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 2:
                    // Version 2 uses short letter names (U, S, H, M, L, W, t1). Names not listed
                    // match no case and are skipped without a warning, and size type is not read
                    // in this branch.
                    for (bool result = node.AttribIteratorFirst(); result; result = node.AttribIteratorNext())
                    {
                        switch (node.AttribIteratorName)
                        {
                            case "U":
                                // Load writes directly into the fields instead of using the
                                // setters. Loading therefore records no undo tasks, marks nothing
                                // modified and raises no events. If the string is read but
                                // Enum.TryParse fails, the field is left at the enum's default
                                // value.
                                if (!(node.AttribIteratorValue(out string value) && Enum.TryParse(value, out this.userInputUnit)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case "S":
                                // The field is passed as an out argument, so it holds whatever the
                                // call assigned even when the call reports failure. Only the error
                                // report tells the two cases apart.
                                if (!node.AttribIteratorValue(out this.stitchDensityTo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case "H":
                                if (!node.AttribIteratorValue(out this.isHandKnittingMethod))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case "M":
                                if (!(node.AttribIteratorValue(out string monitoring) && Enum.TryParse(monitoring, out this.deviationMeasuringUnitMonitoring)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    // This is the one enum attribute that is explicitly reset
                                    // after a failure, to Stitches, the same value Save treats as
                                    // its default.
                                    this.deviationMeasuringUnitMonitoring = DeviationMeasuringUnitMonitoring.Stitches;
                                }

                                break;
                            case "L":
                                if (!node.AttribIteratorValue(out this.maximumDeviationLength))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case "W":
                                if (!node.AttribIteratorValue(out this.maximumDeviationWidth))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case "t1":
                                if (!(node.AttribIteratorValue(out string firstWidening) && Enum.TryParse(firstWidening, out this.firstWideningAfterStartSteppingLogic)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                        }
                    }

                    // Only children named n0 are loaded; others are ignored silently. Attribute
                    // values read above stay applied even if n0 then fails and the method returns
                    // false.
                    foreach (YElement element in node.Elements())
                    {
                        if (element.Name.LocalName == "n0")
                        {
                            // A failure in the nested line values aborts the whole load with
                            // false, after the error has been reported.
                            if (!this.defaultShapeLineValues.Load(element))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                return false;
                            }
                        }
                    }

                    break;
                case 3:
                    // Version 3 uses XmlKind-classified attribute names s0 to s6 plus the version
                    // attribute v. Unlike version 2, unrecognized attributes produce a
                    // value-ignored warning, and s7 falls into that warning case here.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Empty; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind) // Value type - XmlKind
                        {
                            // The version attribute was already consumed by VersionAttribute, so
                            // it is skipped here without a warning.
                            case XmlKind.WorVersionAttribute: // v - Version identifier
                                break;
                            // Same parsing rules as in version 2: the field is overwritten in
                            // place, and a failed enum parse leaves the enum's default value.
                            case XmlKind.GpdUserInputUnit: // s0 - Display unit of the shape
                                if (!(node.AttribIteratorValue(out string value) && Enum.TryParse(value, out this.userInputUnit)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdStitchDensityTo: // s1 - Szier stitch density
                                if (!node.AttribIteratorValue(out this.stitchDensityTo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdIsHandKnittingMethod: // s2 - Is hand knitting method on or off
                                if (!node.AttribIteratorValue(out this.isHandKnittingMethod))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdDeviationMeasuringUnitMonitoring: // s3 - Measuring the unit monitoring as stitches or rows
                                if (!(node.AttribIteratorValue(out string monitoring) && Enum.TryParse(monitoring, out this.deviationMeasuringUnitMonitoring)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    this.deviationMeasuringUnitMonitoring = DeviationMeasuringUnitMonitoring.Stitches;
                                }

                                break;
                            case XmlKind.GpdMaximumDeviationLength: // s4 - The maximum length measurement unit
                                if (!node.AttribIteratorValue(out this.maximumDeviationLength))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdMaximumDeviationWidth: // s5 - Maximum width measure
                                if (!node.AttribIteratorValue(out this.maximumDeviationWidth))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdFirstWideningAfterStartSteppingLogic: // s6 - Logic for vertical or horizontal calculation
                                if (!(node.AttribIteratorValue(out string firstWidening) && Enum.TryParse(firstWidening, out this.firstWideningAfterStartSteppingLogic)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            // Unknown attributes only raise a warning, so a version-3 file with
                            // extra attributes still loads successfully.
                            default: // Ignored all others
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Child elements are walked by classification. The current element is passed
                    // back into the Next call, which advances the walk until it reports Empty.
                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.Empty; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind) // Value type - XmlKind
                        {
                            case XmlKind.GpdDefaultShapeLineValues: // n0 - Default shape line values
                                if (!this.defaultShapeLineValues.Load(element))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    return false;
                                }

                                break;
                            default: // Ignored all others
                                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                // Version 4 is the layout Save writes. It matches version 3 and adds the s7 size
                // type attribute.
                case 4:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Empty; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind) // Value type - XmlKind
                        {
                            case XmlKind.WorVersionAttribute: // v - Version identifier
                                break;
                            case XmlKind.GpdUserInputUnit: // s0 - Display unit of the shape
                                if (!(node.AttribIteratorValue(out string value) && Enum.TryParse(value, out this.userInputUnit)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdStitchDensityTo: // s1 - Szier stitch density
                                if (!node.AttribIteratorValue(out this.stitchDensityTo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdIsHandKnittingMethod: // s2 - Is hand knitting method on or off
                                if (!node.AttribIteratorValue(out this.isHandKnittingMethod))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdDeviationMeasuringUnitMonitoring: // s3 - Measuring the unit monitoring as stitches or rows
                                if (!(node.AttribIteratorValue(out string monitoring) && Enum.TryParse(monitoring, out this.deviationMeasuringUnitMonitoring)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    this.deviationMeasuringUnitMonitoring = DeviationMeasuringUnitMonitoring.Stitches;
                                }

                                break;
                            case XmlKind.GpdMaximumDeviationLength: // s4 - The maximum length measurement unit
                                if (!node.AttribIteratorValue(out this.maximumDeviationLength))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdMaximumDeviationWidth: // s5 - Maximum width measure
                                if (!node.AttribIteratorValue(out this.maximumDeviationWidth))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdFirstWideningAfterStartSteppingLogic: // s6 - Logic for vertical or horizontal calculation
                                if (!(node.AttribIteratorValue(out string firstWidening) && Enum.TryParse(firstWidening, out this.firstWideningAfterStartSteppingLogic)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.GpdSizeType: // s7 - The size type
                                // A failed parse here is reported but not corrected. Enum.TryParse
                                // leaves the enum's default value in sizeType rather than
                                // International, unlike the explicit Stitches fallback used for
                                // s3.
                                if (!(node.AttribIteratorValue(out string sizeType) && Enum.TryParse(sizeType, out this.sizeType)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            default: // Ignored all others
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.Empty; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind) // Value type - XmlKind
                        {
                            case XmlKind.GpdDefaultShapeLineValues: // n0 - Default shape line values
                                if (!this.defaultShapeLineValues.Load(element))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    return false;
                                }

                                break;
                            default: // Ignored all others
                                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
            }

            // Reached after any branch that did not return early, including an unrecognized
            // version number, where nothing was read.
            return true;
        }

        #endregion
    }
}
