/*
 * Holds one set of default shape-line settings for a grading properties object: fade-out,
 * narrowing, widening, multi-step, bind-off, rib, stitch-length border and stepping values. Each
 * public setter skips values equal to the current one. On a real change it records an undo task,
 * moves any used-information reference from the old key to the new one, marks the owning grading
 * properties modified and raises Changed. Process replays recorded tasks back through those same
 * setters. Save writes only the values that differ from the InitDefaults baseline. Load resets to
 * that baseline first and then reads attribute sets of versions 4 to 7.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;


namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Zählzeilenvorgabe - Werte
    /// </summary>
    internal class DefaultShapeLineValueData : IDefaultShapeLineValueData, IUsedInformationPresenter, IModifyEnqueue
    {
        /// <summary>
        /// Holds the handlers attached through the Changed event. FireChangedEvent raises it once
        /// per effective property change, and the event arguments name the property that changed.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// The owning grading properties, set once by the constructor. Init reads the fabric type
        /// through it, and every setter and SetModified call its SetModified, so any change here
        /// marks the owner as modified.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        private readonly GradingPropertiesData gradingProperties;
        /// <summary>
        /// A new instance starts with 8, but InitDefaults, and therefore every Load, resets the
        /// width to 0. Save writes n4 only when the value is non-zero. Example: a fresh instance
        /// saved at once writes n4="8", while a loaded node without that attribute yields 0.
        /// </summary>
        ushort fadeOutWidth = 8;
        /// <summary>
        /// Registry of the keys this instance refers to. The Update*Used helpers add and remove
        /// references in it, passing this instance as the source. It is created in the constructor
        /// only after Init has run.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        private readonly UsedInformation usedInformation;

        /// <summary>
        /// Bind-off element chosen by Init according to fabric type. The setter and the version 5
        /// to 7 loaders register it as a module reference whenever its Key.Key is non-zero.
        /// </summary>
        private UnionKeKeyOrId bindOffKnittingElement;
        private UnionKeKeyOrId fadeOutFillingKnittingElementKeyOrId;
        /// <summary>
        /// Unlike the neighbouring knitting-element fields this is a UnionKeyOrId. It is tracked
        /// through UpdatePatternElementUsed, which registers it only while the value is in key
        /// form.
        /// </summary>
        private UnionKeyOrId fadeOutFillingPatternElementKeyOrId;
        private UnionKeKeyOrId fadeOutJacquardFillingKnittingElementKeyOrId;
        /// <summary>
        /// Starts at 2, the same value InitDefaults restores and the value Save treats as the
        /// baseline. A fresh instance saved unchanged therefore writes no m6 attribute.
        /// </summary>
        private ushort fadeOutJacquardWidth = 2;
        private ShapeNarrowingLook narrowingShapeNarrowingLook;
        /// <summary>
        /// A new instance starts with 6; InitDefaults sets 0, and Save writes n5 only for a
        /// non-zero value.
        /// </summary>
        private ushort narrowingWidth = 6;
        private int narrowingIncrease;
        private UnionKeKeyOrId narrowingFillingUnionKeKeyOrId;
        private ShapeOverlapWidthWidening wideningShapeOverlapWidthWidening;
        /// <summary>
        /// A new instance starts with 1; InitDefaults sets 0, and Save writes n0 only for a
        /// non-zero value.
        /// </summary>
        private ushort wideningWidth = 1;
        private int wideningIncrease;
        private UnionKeKeyOrId wideningFillingUnionKeKeyOrId;
        /// <summary>
        /// Starts at One, which is also the InitDefaults value and the value Save omits. A fresh
        /// instance therefore writes no m3 attribute unless this is changed.
        /// </summary>
        private ShapeOverlapWidthNarrowing multiStepNarrowingShapeOverlapWidthNarrowing = ShapeOverlapWidthNarrowing.One;
        /// <summary>
        /// A new instance starts with 4; InitDefaults sets 0, and Save writes n7 only when the
        /// value is non-zero.
        /// </summary>
        private ushort bindingOffFromStepWidth = 4;
        private UnionKeKeyOrId multiStepNarrowingFillingUnionKeKeyOrId;
        private ShapeNarrowingLook multiStepNarrowingShapeNarrowingLook;
        private UnionKeKeyOrId multiStepWideningFillingUnionKeKeyOrId;
        /// <summary>
        /// Holds the enum default until it is set. InitDefaults sets RibNone, and Save writes n2
        /// only for other values.
        /// </summary>
        private RibType ribType;
        /// <summary>
        /// The front and rear border widths are plain numbers with no reference tracking. Save
        /// writes them as q7 and q6 when non-zero.
        /// </summary>
        private ushort stitchLengthBorderWidthFront;
        private ushort stitchLengthBorderWidthRear;
        /// <summary>
        /// The front and rear border keys point into the stitch-length table. Changing either key
        /// through its setter moves a TableKind.StitchLength reference from the old key to the new
        /// one.
        /// </summary>
        private Key16 stitchLengthBorderKeyFront;
        private Key16 stitchLengthBorderKeyRear;
        /// <summary>
        /// Both stepping widths are signed shorts, so they can hold negative values. Save writes
        /// them as m0 and m1 whenever they are non-zero, negatives included.
        /// </summary>
        private short steppingWidthNarrowing;
        private short steppingWidthWidening;

        /// <summary>
        /// Picks the starting filling and bind-off elements from the project's fabric type. It
        /// assigns the fields directly, so it records no undo task, fires no Changed event and
        /// registers no used-information references for these defaults.
        /// </summary>
        private void Init()
        {
            // When the owner has no grading, neither branch runs. The seven element fields then
            // keep their default struct values, while the numeric fields keep their initializers.
            if (this.gradingProperties.Grading != null)
            {
                // A FullyFashion project gets a ConstantId default for all seven element fields,
                // including the doubling and inverse-doubling ids for the multi-step fillings.
                if (this.gradingProperties.Grading.PatternProject.FabricType == FabricType.FullyFashion)
                {
                    this.bindOffKnittingElement = new UnionKeKeyOrId(ConstantId.DefaultBindOffKnittingElementId);
                    this.fadeOutFillingKnittingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultFadeOutFillingId);
                    this.fadeOutJacquardFillingKnittingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultFadeOutJacquardFillingId);
                    this.narrowingFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultNarrowingFillingId);
                    this.multiStepNarrowingFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultDoublingId);
                    this.wideningFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultWideningFillingId);
                    this.multiStepWideningFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultInverseDoublingId);
                }
                else
                {
                    // Every other fabric type leaves bind-off, jacquard fade-out filling and
                    // multi-step widening empty. The remaining four fields take the Kw-variant
                    // ConstantId defaults.
                    this.bindOffKnittingElement = KeKey16.Empty;
                    this.fadeOutFillingKnittingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultKwFadeOutFillingId);
                    this.fadeOutJacquardFillingKnittingElementKeyOrId = KeKey16.Empty;
                    this.narrowingFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultKwNarrowingFillingId);
                    this.multiStepNarrowingFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultDoublingKwId);
                    this.wideningFillingUnionKeKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultKwWideningFillingId);
                    this.multiStepWideningFillingUnionKeKeyOrId = KeKey16.Empty;
                }
            }
        }

        #region construction, destruction
        /// <summary>
        /// The annotation marks gradingProperties as required, but the constructor does not check
        /// it. A null owner fails later, when Init or a setter dereferences it.
        /// </summary>
        public DefaultShapeLineValueData([JetBrains.Annotations.NotNull] GradingPropertiesData gradingProperties)
        {
            this.gradingProperties = gradingProperties;
            // Init must run before usedInformation exists and therefore writes fields directly. If
            // it went through the setters instead, UpdateModuleUsed would dereference the
            // still-null usedInformation for any non-zero key.
            this.Init();
            // The registry is created with this instance as its owner. From here on the
            // Update*Used helpers can record references.
            this.usedInformation = new UsedInformation(this);
        }
        #endregion

        #region IGradingPropertiesDataRef Members

        /// <summary>
        /// Gets the grading properties.
        /// </summary>
        /// <value>The grading properties.</value>
        IGradingPropertiesData IDefaultShapeLineValueData.GradingProperties
        {
            // Interface view of the same owner object that the internal GradingProperties property
            // returns.
            get { return this.gradingProperties; }
        }
        [JetBrains.Annotations.NotNull]
        internal GradingPropertiesData GradingProperties
        {
            // Returns the owner typed as GradingPropertiesData for code inside the assembly. The
            // object is the same one the explicit interface property exposes.
            get { return this.gradingProperties; }
        }
        #endregion
        #region IUsedInformationPresenter Members

        /// <summary>
        /// Returnes the used information.
        /// </summary>
        /// <value>The used information.</value>
        IUsedInformation IUsedInformationPresenter.UsedInformation
        {
            // Interface view of the same registry that the internal UsedInformation property
            // returns.
            get { return this.usedInformation; }
        }

        [JetBrains.Annotations.NotNull]
        internal UsedInformation UsedInformation
        {
            // Returns the registry typed as UsedInformation for in-assembly callers. The object is
            // the same one the explicit interface property exposes.
            get { return this.usedInformation; }
        }

        #endregion

        /// <summary>
        /// Pushes all 26 values into target through its public setters. If target is another
        /// DefaultShapeLineValueData, each assignment runs that instance's own equality check, undo
        /// recording, reference update, SetModified and Changed event. Values the target already
        /// holds are skipped by its setters. The grading owner itself is not copied. A null target
        /// throws on the first assignment.
        /// </summary>
        public void CopyTo(IDefaultShapeLineValueData target)
        {
            // The value is copied as is. If the target is this class, its setter moves the
            // target's module reference from its old bind-off key to this one.
            target.BindOffKnittingElement = this.bindOffKnittingElement;
            target.FadeOutWidth = this.fadeOutWidth;
            target.FadeOutFillingKnittingElementKeyOrId = this.fadeOutFillingKnittingElementKeyOrId;
            target.FadeOutJacquardFillingKnittingElementKeyOrId = this.fadeOutJacquardFillingKnittingElementKeyOrId;
            target.FadeOutJacquardWidth = this.fadeOutJacquardWidth;
            target.FadeOutFillingPatternElementKeyOrId = this.fadeOutFillingPatternElementKeyOrId;
            target.NarrowingShapeNarrowingLook = this.narrowingShapeNarrowingLook;
            target.NarrowingWidth = this.narrowingWidth;
            target.NarrowingIncrease = this.narrowingIncrease;
            // The target property is named NarrowingFillingUnionKeyOrId, while the source field
            // carries the longer KeKey spelling; both denote the same setting.
            target.NarrowingFillingUnionKeyOrId = this.narrowingFillingUnionKeKeyOrId;
            target.WideningShapeOverlapWidthWidening = this.wideningShapeOverlapWidthWidening;
            target.WideningWidth = this.wideningWidth;
            target.WideningIncrease = this.wideningIncrease;
            target.WideningFillingUnionKeyOrId = this.wideningFillingUnionKeKeyOrId;
            target.MultiStepNarrowingFillingUnionKeyOrId = this.multiStepNarrowingFillingUnionKeKeyOrId;
            target.MultiStepNarrowingShapeNarrowingLook = this.multiStepNarrowingShapeNarrowingLook;
            target.MultiStepNarrowingShapeOverlapWidthNarrowing = this.multiStepNarrowingShapeOverlapWidthNarrowing;
            target.MultiStepWideningFillingUnionKeyOrId = this.multiStepWideningFillingUnionKeKeyOrId;
            target.BindingOffFromStepWidth = this.bindingOffFromStepWidth;
            target.RibType = this.ribType;
            // Each key assignment on a DefaultShapeLineValueData target registers its own
            // StitchLength table reference through the target's setter, independently of the other
            // key.
            target.StitchLengthBorderKeyRear = this.stitchLengthBorderKeyRear;
            target.StitchLengthBorderKeyFront = this.stitchLengthBorderKeyFront;
            target.StitchLengthBorderWidthRear = this.stitchLengthBorderWidthRear;
            target.StitchLengthBorderWidthFront = this.stitchLengthBorderWidthFront;
            // Stepping widths are signed shorts; negative values pass through unchanged.
            target.SteppingWidthNarrowing = this.steppingWidthNarrowing;
            target.SteppingWidthWidening = this.steppingWidthWidening;
        }

        /// <summary>
        /// Resets every field to the baseline that Save and Load agree on. Save omits exactly these
        /// values, and each Load branch calls this first, so attributes missing from a node come
        /// back as these values. Fields are written directly: no undo task, no Changed event, no
        /// SetModified and no used-information change. Several values differ from the field
        /// initializers and Init, for example fadeOutWidth 8→0, narrowingWidth 6→0, wideningWidth
        /// 1→0 and bindingOffFromStepWidth 4→0.
        /// </summary>
        public void InitDefaults()
        {
            // Empty here instead of the fabric-dependent id that Init chooses, so a loaded node
            // without a bind-off attribute ends up with no bind-off element.
            this.bindOffKnittingElement = KeKey16.Empty;
            this.fadeOutWidth = 0;
            this.fadeOutFillingKnittingElementKeyOrId = KeKey16.Empty;
            // This is the only element field the baseline sets to a concrete id instead of Empty.
            // The version 7 loader overwrites it with Empty right afterwards, while the version 4
            // to 6 loaders leave this id in place when the node carries no jacquard filling.
            this.fadeOutJacquardFillingKnittingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultFadeOutJacquardFillingId);
            // Empty pattern-element value; Save writes m4 only when the field is not empty.
            this.fadeOutFillingPatternElementKeyOrId = Key16.Empty;
            // 2 is the jacquard width baseline. It matches the field initializer and the value
            // Save skips for m6.
            this.fadeOutJacquardWidth = 2;
            // Underlying is the narrowing-look baseline; Save writes q9 only for any other look.
            this.narrowingShapeNarrowingLook = ShapeNarrowingLook.Underlying;
            this.narrowingWidth = 0;
            this.narrowingIncrease = 0;
            this.narrowingFillingUnionKeKeyOrId = KeKey16.Empty;
            // Automatic is the widening-overlap baseline; Save writes n3 only for any other value.
            this.wideningShapeOverlapWidthWidening = ShapeOverlapWidthWidening.Automatic;
            this.wideningWidth = 0;
            this.wideningIncrease = 0;
            this.wideningFillingUnionKeKeyOrId = KeKey16.Empty;
            this.multiStepNarrowingFillingUnionKeKeyOrId = KeKey16.Empty;
            // One matches the field initializer and the value Save leaves out of m3.
            this.multiStepNarrowingShapeOverlapWidthNarrowing = ShapeOverlapWidthNarrowing.One;
            // Underlying is also the multi-step narrowing-look baseline, the value Save skips for
            // m2.
            this.multiStepNarrowingShapeNarrowingLook = ShapeNarrowingLook.Underlying;
            this.multiStepWideningFillingUnionKeKeyOrId = KeKey16.Empty;
            this.bindingOffFromStepWidth = 0;
            // RibNone is the rib baseline; Save writes n2 only for any other rib type.
            this.ribType = RibType.RibNone;
            this.stitchLengthBorderWidthFront = 0;
            this.stitchLengthBorderWidthRear = 0;
            // Both border keys start empty. Save tests only the numeric Key, writing q5 and n8
            // when it is non-zero.
            this.stitchLengthBorderKeyFront = Key16.Empty;
            this.stitchLengthBorderKeyRear = Key16.Empty;
            this.steppingWidthNarrowing = 0;
            this.steppingWidthWidening = 0;
        }


        /// <summary>
        /// Occurs when this instance is changed.
        /// </summary>
        public event EventHandler<EventArgs<DefaultShapeLineValueProperties>> Changed
        {
            // Subscribing stores the handler in changedEvent and unsubscribing removes it. The
            // handler receives this instance and the changed property's enum value.
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        /// <summary>
        /// Gets or sets the bind off knitting element.
        /// </summary>
        /// <value>The Schlussreihe item.</value>
        public UnionKeKeyOrId BindOffKnittingElement
        {
            // Returns the stored union value without any lookup.
            get { return this.bindOffKnittingElement; }
            set
            {
                // The setter follows the same sequence as every setter here. Equal values return
                // at once with no undo task, no event and no modified flag, so assigning the
                // current value is harmless. The struct comparison relies on the union type's !=
                // operator.
                if (this.bindOffKnittingElement != value)
                {
                    // Recording happens before the field changes, so the task captures the real
                    // old value. T is inferred as UnionKeKeyOrId and must match the type Process
                    // casts to for this property.
                    AddTransactionTask(this.bindOffKnittingElement, value, DefaultShapeLineValueProperties.BindOffKnittingElement);
                    // Runs while the field still holds the old key, so the old reference can be
                    // released before the new one is added. Example: moving from a key whose
                    // Key.Key is 12 to one whose Key.Key is 0 only removes 12.
                    this.UpdateModuleUsed(this.bindOffKnittingElement, value, this);

                    // The sequence is assign, then mark the owner modified, then raise Changed.
                    // Handlers therefore read the new value through the getter.
                    this.bindOffKnittingElement = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.BindOffKnittingElement);
                }
            }
        }


        /// <summary>
        /// Gets or sets the fade out width.
        /// </summary>
        /// <value>The fade out width.</value>
        public ushort FadeOutWidth
        {
            // Plain numeric value; the getter needs no conversion.
            get { return this.fadeOutWidth; }
            set
            {
                // Only a real change continues. FadeOutWidth refers to no other element, so no
                // used-information update is needed.
                if (this.fadeOutWidth != value)
                {
                    // T is ushort, which matches the IDataTaskRef<ushort> cast in the FadeOutWidth
                    // case of Process.
                    AddTransactionTask(this.fadeOutWidth, value, DefaultShapeLineValueProperties.FadeOutWidth);
                    this.fadeOutWidth = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.FadeOutWidth);
                }
            }

        }

        /// <summary>
        /// Gets or sets the fade out filling knitting element.
        /// </summary>
        /// <value>The fade out filling.</value>
        public UnionKeKeyOrId FadeOutFillingKnittingElementKeyOrId
        {
            get { return this.fadeOutFillingKnittingElementKeyOrId; }
            set
            {
                // A new value moves a module reference, the same as bind-off: the guard first,
                // then record, re-register, assign, mark and notify.
                if (this.fadeOutFillingKnittingElementKeyOrId != value)
                {
                    AddTransactionTask(this.fadeOutFillingKnittingElementKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.FadeOutFillingKnittingElementKeyOrId);
                    // Releases the module reference held by the old fade-out filling and registers
                    // the new one. Sides whose Key.Key is 0 are skipped.
                    this.UpdateModuleUsed(this.fadeOutFillingKnittingElementKeyOrId, value, this);

                    this.fadeOutFillingKnittingElementKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.FadeOutFillingKnittingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fade out filling pattern element.
        /// </summary>
        /// <value>The fade out filling pattern element.</value>
        public UnionKeyOrId FadeOutFillingPatternElementKeyOrId
        {
            get { return this.fadeOutFillingPatternElementKeyOrId; }
            set
            {
                // The comparison uses UnionKeyOrId, the pattern-element union, not the
                // knitting-element union of the neighbouring fields.
                if (this.fadeOutFillingPatternElementKeyOrId != value)
                {
                    // T is UnionKeyOrId here; the FadeOutFillingPatternElementKeyOrId case in
                    // Process casts to the same type.
                    AddTransactionTask(this.fadeOutFillingPatternElementKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.FadeOutFillingPatternElementKeyOrId);
                    // Goes through UpdatePatternElementUsed, which tracks only values in key form.
                    // Switching between two id-form values therefore changes no reference at all.
                    this.UpdatePatternElementUsed(this.fadeOutFillingPatternElementKeyOrId, value, this);

                    this.fadeOutFillingPatternElementKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.FadeOutFillingPatternElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fade out jacquard width.
        /// </summary>
        /// <value>The fade out jacquard width.</value>
        public ushort FadeOutJacquardWidth
        {
            get { return this.fadeOutJacquardWidth; }
            set
            {
                // The numeric jacquard width: a real change is recorded, stored, flagged and
                // announced, with no reference work.
                if (this.fadeOutJacquardWidth != value)
                {
                    // T is ushort, matching the ushort cast in the FadeOutJacquardWidth case of
                    // Process.
                    AddTransactionTask(this.fadeOutJacquardWidth, value, DefaultShapeLineValueProperties.FadeOutJacquardWidth);
                    this.fadeOutJacquardWidth = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.FadeOutJacquardWidth);
                }
            }

        }

        /// <summary>
        /// Gets or sets the fade out jacquard filling knitting element.
        /// </summary>
        /// <value>The fade out jacquard filling element index.</value>
        public UnionKeKeyOrId FadeOutJacquardFillingKnittingElementKeyOrId
        {
            get { return this.fadeOutJacquardFillingKnittingElementKeyOrId; }
            set
            {
                // The jacquard fade-out filling is tracked like the other knitting-element
                // fillings, as a module reference.
                if (this.fadeOutJacquardFillingKnittingElementKeyOrId != value)
                {
                    AddTransactionTask(this.fadeOutJacquardFillingKnittingElementKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.FadeOutJacquardFillingKnittingElementKeyOrId);
                    // Moves the module reference from the old jacquard filling to the new one.
                    // This is the only point where a setter-driven change of this field touches
                    // usedInformation.
                    this.UpdateModuleUsed(this.fadeOutJacquardFillingKnittingElementKeyOrId, value, this);

                    this.fadeOutJacquardFillingKnittingElementKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.FadeOutJacquardFillingKnittingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Gets or sets the narrowing shape narrowing look.
        /// </summary>
        /// <value>The narrowing shape narrowing look.</value>
        public ShapeNarrowingLook NarrowingShapeNarrowingLook
        {
            get { return this.narrowingShapeNarrowingLook; }
            set
            {
                // Enum-valued look setting; it refers to no element, so only the undo, modified
                // and Changed steps apply.
                if (this.narrowingShapeNarrowingLook != value)
                {
                    // T is ShapeNarrowingLook and must match the cast in the
                    // NarrowingShapeNarrowingLook case of Process.
                    AddTransactionTask(this.narrowingShapeNarrowingLook,
                                       value,
                                       DefaultShapeLineValueProperties.NarrowingShapeNarrowingLook);

                    this.narrowingShapeNarrowingLook = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.NarrowingShapeNarrowingLook);
                }
            }

        }

        /// <summary>
        /// Gets or sets the width of the narrowing.
        /// </summary>
        /// <value>The width of the narrowing element.</value>
        public ushort NarrowingWidth
        {
            get { return this.narrowingWidth; }
            set
            {
                // The narrowing width is a ushort; a value of 0 is the baseline Save leaves out.
                if (this.narrowingWidth != value)
                {
                    // T is ushort; the NarrowingWidth case in Process reads it back with the same
                    // type.
                    AddTransactionTask(this.narrowingWidth, value, DefaultShapeLineValueProperties.NarrowingWidth);
                    this.narrowingWidth = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.NarrowingWidth);
                }
            }

        }

        /// <summary>
        /// Gets or sets the narrowing increase.
        /// </summary>
        /// <value>The narrowing increase element.</value>
        public int NarrowingIncrease
        {
            get { return this.narrowingIncrease; }
            set
            {
                // The narrowing increase is a signed int, so negative values are stored and saved
                // as n6 like any other non-zero value.
                if (this.narrowingIncrease != value)
                {
                    // T is int, matching the IDataTaskRef<int> cast in the NarrowingIncrease case
                    // of Process.
                    AddTransactionTask(this.narrowingIncrease, value, DefaultShapeLineValueProperties.NarrowingIncrease);
                    this.narrowingIncrease = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.NarrowingIncrease);
                }
            }

        }

        /// <summary>
        /// Gets or sets the narrowing filling union ke key or id.
        /// </summary>
        /// <value>The narrowing filling index.</value>
        public UnionKeKeyOrId NarrowingFillingUnionKeyOrId
        {
            get { return this.narrowingFillingUnionKeKeyOrId; }
            set
            {
                // The narrowing filling is a knitting-element union whose changes move a module
                // reference.
                if (this.narrowingFillingUnionKeKeyOrId != value)
                {
                    AddTransactionTask(this.narrowingFillingUnionKeKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.NarrowingFillingUnionKeyOrId);
                    // Releases the old narrowing filling's module reference and registers the new
                    // one, skipping any side whose Key.Key is 0.
                    this.UpdateModuleUsed(this.narrowingFillingUnionKeKeyOrId, value, this);

                    this.narrowingFillingUnionKeKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.NarrowingFillingUnionKeyOrId);
                }
            }
        }

        /// <summary>
        /// Gets or sets the widening shape overlap width widening.
        /// </summary>
        /// <value>The widening shape overlap width widening.</value>
        public ShapeOverlapWidthWidening WideningShapeOverlapWidthWidening
        {
            get { return this.wideningShapeOverlapWidthWidening; }
            set
            {
                // Enum setting compared by value; Automatic is the baseline Save omits.
                if (this.wideningShapeOverlapWidthWidening != value)
                {
                    // T is ShapeOverlapWidthWidening, matching the Process case for this property.
                    AddTransactionTask(this.wideningShapeOverlapWidthWidening,
                                       value,
                                       DefaultShapeLineValueProperties.WideningShapeOverlapWidthWidening);

                    this.wideningShapeOverlapWidthWidening = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.WideningShapeOverlapWidthWidening);
                }
            }

        }

        /// <summary>
        /// Gets or sets the width of the widening.
        /// </summary>
        /// <value>The width of the widening element.</value>
        public ushort WideningWidth
        {
            get { return this.wideningWidth; }
            set
            {
                // The widening width follows the same ushort pattern as the narrowing width.
                if (this.wideningWidth != value)
                {
                    // T is ushort, matching the WideningWidth case in Process.
                    AddTransactionTask(this.wideningWidth, value, DefaultShapeLineValueProperties.WideningWidth);
                    this.wideningWidth = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.WideningWidth);
                }
            }

        }

        /// <summary>
        /// Gets or sets the widening increase.
        /// </summary>
        /// <value>The widening increase element.</value>
        public int WideningIncrease
        {
            get { return this.wideningIncrease; }
            set
            {
                // The widening increase is a signed int. Any non-zero value, including a negative
                // one, is saved as n1.
                if (this.wideningIncrease != value)
                {
                    // T is int, matching the WideningIncrease case in Process.
                    AddTransactionTask(this.wideningIncrease, value, DefaultShapeLineValueProperties.WideningIncrease);
                    this.wideningIncrease = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.WideningIncrease);
                }
            }

        }

        /// <summary>
        /// Gets or sets the widening filling union ke key or id.
        /// </summary>
        /// <value>The widening filling index.</value>
        public UnionKeKeyOrId WideningFillingUnionKeyOrId
        {
            get { return this.wideningFillingUnionKeKeyOrId; }
            set
            {
                // The widening filling moves a module reference on change, like the other filling
                // fields.
                if (this.wideningFillingUnionKeKeyOrId != value)
                {
                    AddTransactionTask(this.wideningFillingUnionKeKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.WideningFillingUnionKeyOrId);
                    // Swaps the module reference from the previous widening filling to the new
                    // one. A Key.Key of 0 on either side adds or removes nothing for that side.
                    this.UpdateModuleUsed(this.wideningFillingUnionKeKeyOrId, value, this);

                    this.wideningFillingUnionKeKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.WideningFillingUnionKeyOrId);
                }
            }
        }

        /// <summary>
        /// The multi-step narrowing filling starts as a doubling id when Init runs, and is empty
        /// after InitDefaults. Its changes move a module reference.
        /// </summary>
        public UnionKeKeyOrId MultiStepNarrowingFillingUnionKeyOrId
        {
            get { return this.multiStepNarrowingFillingUnionKeKeyOrId; }
            set
            {
                // Equal values are ignored, so undo replays that set the same value again do
                // nothing.
                if (this.multiStepNarrowingFillingUnionKeKeyOrId != value)
                {
                    AddTransactionTask(this.multiStepNarrowingFillingUnionKeKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.MultiStepNarrowingFillingUnionKeyOrId);
                    // Moves the module reference for the multi-step narrowing filling from the old
                    // key to the new one.
                    this.UpdateModuleUsed(this.multiStepNarrowingFillingUnionKeKeyOrId, value, this);

                    this.multiStepNarrowingFillingUnionKeKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.MultiStepNarrowingFillingUnionKeyOrId);
                }
            }
        }

        /// <summary>
        /// The multi-step narrowing look is an enum with Underlying as its save baseline (attribute
        /// m2).
        /// </summary>
        public ShapeNarrowingLook MultiStepNarrowingShapeNarrowingLook
        {
            get { return this.multiStepNarrowingShapeNarrowingLook; }
            set
            {
                if (this.multiStepNarrowingShapeNarrowingLook != value)
                {
                    // T is ShapeNarrowingLook, matching the MultiStepNarrowingShapeNarrowingLook
                    // case in Process.
                    AddTransactionTask(this.multiStepNarrowingShapeNarrowingLook,
                                       value,
                                       DefaultShapeLineValueProperties.MultiStepNarrowingShapeNarrowingLook);

                    this.multiStepNarrowingShapeNarrowingLook = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.MultiStepNarrowingShapeNarrowingLook);
                }
            }
        }

        /// <summary>
        /// The multi-step overlap starts at One both from the field initializer and from
        /// InitDefaults; Save writes m3 for anything else.
        /// </summary>
        public ShapeOverlapWidthNarrowing MultiStepNarrowingShapeOverlapWidthNarrowing
        {
            get { return this.multiStepNarrowingShapeOverlapWidthNarrowing; }
            set
            {
                if (this.multiStepNarrowingShapeOverlapWidthNarrowing != value)
                {
                    // T is ShapeOverlapWidthNarrowing, matching the cast in the Process case for
                    // this property.
                    AddTransactionTask(this.multiStepNarrowingShapeOverlapWidthNarrowing,
                                       value,
                                       DefaultShapeLineValueProperties.MultiStepNarrowingShapeOverlapWidthNarrowing);

                    this.multiStepNarrowingShapeOverlapWidthNarrowing = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.MultiStepNarrowingShapeOverlapWidthNarrowing);
                }
            }
        }

        /// <summary>
        /// The multi-step widening filling is empty for fabric types other than FullyFashion after
        /// Init. Its changes move a module reference.
        /// </summary>
        public UnionKeKeyOrId MultiStepWideningFillingUnionKeyOrId
        {
            get { return this.multiStepWideningFillingUnionKeKeyOrId; }
            set
            {
                if (this.multiStepWideningFillingUnionKeKeyOrId != value)
                {
                    AddTransactionTask(this.multiStepWideningFillingUnionKeKeyOrId,
                                       value,
                                       DefaultShapeLineValueProperties.MultiStepWideningFillingUnionKeyOrId);
                    // Releases the previous multi-step widening filling's module reference and
                    // registers the new one.
                    this.UpdateModuleUsed(this.multiStepWideningFillingUnionKeKeyOrId, value, this);

                    this.multiStepWideningFillingUnionKeKeyOrId = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.MultiStepWideningFillingUnionKeyOrId);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the binding off from step.
        /// </summary>
        /// <value>The width of the binding off from step.</value>
        public ushort BindingOffFromStepWidth
        {
            get { return this.bindingOffFromStepWidth; }
            set
            {
                // A ushort width with a starting value of 4 and a baseline of 0; Save writes it as
                // n7 when non-zero.
                if (this.bindingOffFromStepWidth != value)
                {
                    // T is ushort, matching the BindingOffFromStepWidth case in Process.
                    AddTransactionTask(this.bindingOffFromStepWidth,
                                       value,
                                       DefaultShapeLineValueProperties.BindingOffFromStepWidth);
                    this.bindingOffFromStepWidth = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.BindingOffFromStepWidth);
                }
            }

        }

        /// <summary>
        /// Gets or sets the type of the rib.
        /// </summary>
        /// <value>The type of the rib.</value>
        public RibType RibType
        {
            get { return this.ribType; }
            set
            {
                // The rib type is compared as an enum; RibNone is the baseline Save omits.
                if (this.ribType != value)
                {
                    // T is RibType, matching the RibType case in Process.
                    AddTransactionTask(this.ribType, value, DefaultShapeLineValueProperties.RibType);
                    this.ribType = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.RibType);
                }
            }

        }

        /// <summary>
        /// Gets or sets the width of the stitch length border.
        /// </summary>
        /// <value>The width of the stitch length border.</value>
        public ushort StitchLengthBorderWidthFront
        {
            get { return this.stitchLengthBorderWidthFront; }
            set
            {
                // The front border width is numeric only and needs no reference tracking.
                if (this.stitchLengthBorderWidthFront != value)
                {
                    // T is ushort, matching the StitchLengthBorderWidthFront case in Process.
                    AddTransactionTask(this.stitchLengthBorderWidthFront,
                                       value,
                                       DefaultShapeLineValueProperties.StitchLengthBorderWidthFront);
                    this.stitchLengthBorderWidthFront = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.StitchLengthBorderWidthFront);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the stitch length border.
        /// </summary>
        /// <value>The width of the stitch length border.</value>
        public ushort StitchLengthBorderWidthRear
        {
            get { return this.stitchLengthBorderWidthRear; }
            set
            {
                // The rear border width follows the same pattern as the front width.
                if (this.stitchLengthBorderWidthRear != value)
                {
                    // T is ushort, matching the StitchLengthBorderWidthRear case in Process.
                    AddTransactionTask(this.stitchLengthBorderWidthRear,
                                       value,
                                       DefaultShapeLineValueProperties.StitchLengthBorderWidthRear);
                    this.stitchLengthBorderWidthRear = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.StitchLengthBorderWidthRear);
                }
            }
        }

        /// <summary>
        /// Gets or sets the key of the stitch length border.
        /// </summary>
        /// <value>The key of the stitch length border.</value>
        public Key16 StitchLengthBorderKeyFront
        {
            get { return this.stitchLengthBorderKeyFront; }
            set
            {
                // Only the numeric Key is compared, so two Key16 values with the same Key count as
                // equal and the assignment is skipped.
                if (this.stitchLengthBorderKeyFront.Key != value.Key)
                {
                    // T is Key16, matching the IDataTaskRef<Key16> cast in the
                    // StitchLengthBorderKeyFront case of Process.
                    AddTransactionTask(this.stitchLengthBorderKeyFront,
                                       value,
                                       DefaultShapeLineValueProperties.StitchLengthBorderKeyFront);
                    // The front and rear borders both register against
                    // TableKind.StitchLength with this instance as the source. Removal is
                    // keyed by the old key, so each setter releases only its own former reference.
                    UpdateTableUsed(this.stitchLengthBorderKeyFront,
                                    value,
                                    TableKind.StitchLength,
                                    this);

                    // The field is overwritten only after UpdateTableUsed has used the old key for
                    // removal.
                    this.stitchLengthBorderKeyFront = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.StitchLengthBorderKeyFront);
                }
            }
        }

        /// <summary>
        /// Gets or sets the key of the stitch length border.
        /// </summary>
        /// <value>The key of the stitch length border.</value>
        public Key16 StitchLengthBorderKeyRear
        {
            get { return this.stitchLengthBorderKeyRear; }
            set
            {
                // As with the front key, the comparison looks only at the numeric Key.
                if (this.stitchLengthBorderKeyRear.Key != value.Key)
                {
                    // T is Key16, matching the StitchLengthBorderKeyRear case in Process.
                    AddTransactionTask(this.stitchLengthBorderKeyRear,
                                       value,
                                       DefaultShapeLineValueProperties.StitchLengthBorderKeyRear);
                    // Releases the StitchLength table reference held by the old rear key and adds
                    // one for the new key. A Key of 0 on either side is skipped.
                    UpdateTableUsed(this.stitchLengthBorderKeyRear,
                                    value,
                                    TableKind.StitchLength,
                                    this);

                    this.stitchLengthBorderKeyRear = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.StitchLengthBorderKeyRear);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the stepping.
        /// </summary>
        /// <value>The width of the narrowing element.</value>
        public short SteppingWidthNarrowing
        {
            get { return this.steppingWidthNarrowing; }
            set
            {
                // The stepping width is a signed short, so a change from 0 to −1 is recorded and
                // saved like any other.
                if (this.steppingWidthNarrowing != value)
                {
                    // T is short, matching the IDataTaskRef<short> cast in the
                    // SteppingWidthNarrowing case of Process.
                    AddTransactionTask(this.steppingWidthNarrowing, value, DefaultShapeLineValueProperties.SteppingWidthNarrowing);
                    this.steppingWidthNarrowing = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.SteppingWidthNarrowing);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the stepping.
        /// </summary>
        /// <value>The width of the widening element.</value>
        public short SteppingWidthWidening
        {
            get { return this.steppingWidthWidening; }
            set
            {
                // Same signed-short handling as the narrowing stepping width.
                if (this.steppingWidthWidening != value)
                {
                    // T is short, matching the SteppingWidthWidening case in Process.
                    AddTransactionTask(this.steppingWidthWidening, value, DefaultShapeLineValueProperties.SteppingWidthWidening);
                    this.steppingWidthWidening = value;
                    this.gradingProperties.SetModified();
                    this.FireChangedEvent(DefaultShapeLineValueProperties.SteppingWidthWidening);
                }
            }
        }

        #region IDataContractRef Members

        /// <summary>
        /// Sets the dirty flag = the instance is modified.
        /// </summary>
        public void SetModified()
        {
            // Delegates to the owner; this instance keeps no modified flag of its own.
            this.gradingProperties.SetModified();
        }
        #endregion
        /// <summary>
        /// Moves a module reference from one knitting-element union to another for the given
        /// source. A Key.Key of 0 on either side means no reference, so that side is skipped.
        /// Example: old 0 and new 12 only adds 12; old 12 and new 0 only removes 12; old 12 and new
        /// 15 removes 12 and then adds 15.
        /// </summary>
        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            // Removal comes before the add, so on a key change the old reference is released
            // first.
            if (oldValue.Key.Key != 0) { this.usedInformation.RemoveModuleReference(oldValue.Key, source); }
            if (newValue.Key.Key != 0) { this.usedInformation.AddModuleReference(newValue.Key, source); }
        }

        /// <summary>
        /// The same remove-then-add pattern for colour-arrangement references, working on the
        /// UnionKeyOrId form without an IsKey check.
        /// </summary>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            if (oldValue.Key.Key != 0) { this.usedInformation.RemoveColorArrangementReference(oldValue.Key, source); }
            if (newValue.Key.Key != 0) { this.usedInformation.AddColorArrangementReference(newValue.Key, source); }
        }

        /// <summary>
        /// The same pattern for module-arrangement references, again keyed only by a non-zero
        /// Key.Key.
        /// </summary>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            if (oldValue.Key.Key != 0) { this.usedInformation.RemoveModuleArrangementReference(oldValue.Key, source); }
            if (newValue.Key.Key != 0) { this.usedInformation.AddModuleArrangementReference(newValue.Key, source); }
        }

        /// <summary>
        /// Pattern-element references are tracked only for values in key form. An id-form value on
        /// either side is skipped entirely, whatever its Key holds.
        /// </summary>
        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            // The old value releases a reference only if it was a non-zero key.
            if (oldValue.IsKey)
            {
                if (oldValue.Key.Key != 0) { this.usedInformation.RemovePatternElementReference(oldValue.Key, source); }
            }

            // The new value registers a reference only if it is a non-zero key.
            if (newValue.IsKey)
            {
                if (newValue.Key.Key != 0) { this.usedInformation.AddPatternElementReference(newValue.Key, source); }
            }
        }

        /// <summary>
        /// Yarn references pass the whole YarnKey to the registry, not just its inner key. The
        /// non-zero test still looks at Key.Key.
        /// </summary>
        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        {
            if (oldValue.Key.Key != 0) { this.usedInformation.RemoveYarnElementReference(oldValue, source); }
            if (newValue.Key.Key != 0) { this.usedInformation.AddYarnElementReference(newValue, source); }
        }

        /// <summary>
        /// Table references are grouped by targetTableKind. Removal uses the old key and the add
        /// uses the new key, each only when non-zero. Example: front border key 3 → 7 removes
        /// (StitchLength, 3) and adds (StitchLength, 7).
        /// </summary>
        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            if (oldKey.Key != 0)
            {
                this.usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
            }
            if (newKey.Key != 0)
            {
                this.usedInformation.AddTableReference(targetTableKind, newKey, source);
            }
        }

        /// <summary>
        /// Wraps the property identifier in event arguments and raises changedEvent with this
        /// instance as sender.
        /// </summary>
        private void FireChangedEvent(DefaultShapeLineValueProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<DefaultShapeLineValueProperties>(property));
        }

        #region IDataTaskPresenter Members

        /// <summary>
        /// Applies one recorded task. Undo writes the old value and any other processType writes
        /// the new value. Both go through the public setter, so references, the modified flag and
        /// Changed behave exactly as for a direct edit. Whether the setter's own AddTransactionTask
        /// records again is left to the transaction manager.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // A task whose Property belongs to another enum is ignored, so the cast on the next
            // line cannot fail for tasks aimed at other objects.
            if (!(dataTaskRef.Property is DefaultShapeLineValueProperties))
            {
                return;
            }

            switch ((DefaultShapeLineValueProperties)dataTaskRef.Property)
            {
                case DefaultShapeLineValueProperties.BindOffKnittingElement:
                    // The cast type has to equal the T the setter passed to AddTransactionTask.
                    // Otherwise the cast throws InvalidCastException.
                    this.BindOffKnittingElement =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.FadeOutWidth:
                    // FadeOutWidth tasks carry ushort values, matching what the setter recorded.
                    this.FadeOutWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.FadeOutJacquardWidth:
                    // FadeOutJacquardWidth is replayed as ushort too.
                    this.FadeOutJacquardWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.FadeOutFillingKnittingElementKeyOrId:
                    this.FadeOutFillingKnittingElementKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.FadeOutJacquardFillingKnittingElementKeyOrId:
                    this.FadeOutJacquardFillingKnittingElementKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.FadeOutFillingPatternElementKeyOrId:
                    // The pattern-element task uses UnionKeyOrId, unlike the knitting-element
                    // cases around it.
                    this.FadeOutFillingPatternElementKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.NarrowingShapeNarrowingLook:
                    // Enum-valued tasks are cast to their own enum type, here ShapeNarrowingLook.
                    this.NarrowingShapeNarrowingLook =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.NarrowingWidth:
                    this.NarrowingWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.NarrowingIncrease:
                    // Increase tasks carry int values.
                    this.NarrowingIncrease = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.NarrowingFillingUnionKeyOrId:
                    this.NarrowingFillingUnionKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.WideningShapeOverlapWidthWidening:
                    this.WideningShapeOverlapWidthWidening =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<ShapeOverlapWidthWidening>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ShapeOverlapWidthWidening>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.WideningWidth:
                    this.WideningWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.WideningIncrease:
                    this.WideningIncrease = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.WideningFillingUnionKeyOrId:
                    this.WideningFillingUnionKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.MultiStepNarrowingShapeNarrowingLook:
                    this.MultiStepNarrowingShapeNarrowingLook =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.MultiStepNarrowingShapeOverlapWidthNarrowing:
                    this.MultiStepNarrowingShapeOverlapWidthNarrowing =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<ShapeOverlapWidthNarrowing>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ShapeOverlapWidthNarrowing>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.MultiStepNarrowingFillingUnionKeyOrId:
                    this.MultiStepNarrowingFillingUnionKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.MultiStepWideningFillingUnionKeyOrId:
                    this.MultiStepWideningFillingUnionKeyOrId =
                        processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.BindingOffFromStepWidth:
                    this.BindingOffFromStepWidth =
                        processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.RibType:
                    // The RibType task is replayed with its enum type.
                    this.RibType = processType == ProcessType.Undo ? ((IDataTaskRef<RibType>)dataTaskRef).OldValue : ((IDataTaskRef<RibType>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.StitchLengthBorderKeyRear:
                    // Border-key tasks carry Key16. Replaying through the setter moves the
                    // StitchLength table reference back or forward.
                    this.StitchLengthBorderKeyRear = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.StitchLengthBorderKeyFront:
                    this.StitchLengthBorderKeyFront = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.StitchLengthBorderWidthRear:
                    this.StitchLengthBorderWidthRear =
                        processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.StitchLengthBorderWidthFront:
                    this.StitchLengthBorderWidthFront =
                        processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.SteppingWidthNarrowing:
                    // Stepping-width tasks carry short values.
                    this.SteppingWidthNarrowing =
                        processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                    break;
                case DefaultShapeLineValueProperties.SteppingWidthWidening:
                    this.SteppingWidthWidening =
                        processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                    break;
                default:
                    // An enum value without a case here throws. Any new property added to
                    // DefaultShapeLineValueProperties needs its own case in this switch.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Hands the change to the global transaction manager together with this instance as the
        /// presenter, so the manager can later call Process. The property is passed boxed as Enum,
        /// and T is inferred from the arguments. When no manager exists the change is still applied
        /// by the caller, just without an undo entry.
        /// </summary>
        void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Instance can be null, for example when no transaction manager has been set up; the
            // null check below handles that case.
            var transactionManager = TransactionManagerAccess.Instance;
            if (transactionManager != null)
            {
                // The manager receives both values and the property id. Whether a task is kept
                // depends on the manager's own transaction state.
                transactionManager.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }
        #endregion

        #region load, save
        /// <summary>
        /// Writes the non-default values as attributes of targetNode and returns it. It returns
        /// null when the schema excludes this dataset or nothing was written.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema maps the dataset identifier to the version to write; -1 means the dataset
            // is not part of this schema.
            int resultVersion = schema[StorageDataIdentifier.dataset196];
            // An excluded dataset writes nothing and returns null without touching targetNode.
            if (resultVersion == -1) { return null; }

            // Version 7 is the only layout Save can produce; any other number falls to the
            // throwing default.
            switch (resultVersion)
            {
                case 7:
                    {
                        // Each block below writes one attribute only when the field differs from
                        // its InitDefaults baseline. Load therefore restores omitted values by
                        // calling InitDefaults first.
                        if (!this.bindOffKnittingElement.IsEmpty)
                        {
                            targetNode.SetAttributeValue("q0", this.bindOffKnittingElement);
                        }
                        if (this.fadeOutWidth != 0)
                        {
                            // The ushort width is handed over as int.
                            targetNode.SetAttributeValue("n4", (int)this.fadeOutWidth);
                        }
                        if (!this.fadeOutFillingKnittingElementKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("q2", this.fadeOutFillingKnittingElementKeyOrId);
                        }
                        // Underlying is the baseline look, so only other looks are written.
                        if (this.narrowingShapeNarrowingLook != ShapeNarrowingLook.Underlying)
                        {
                            targetNode.SetAttributeValue("q9", this.narrowingShapeNarrowingLook);
                        }
                        if (this.ribType != RibType.RibNone)
                        {
                            targetNode.SetAttributeValue("n2", this.ribType);
                        }
                        if (this.narrowingWidth != 0)
                        {
                            targetNode.SetAttributeValue("n5", (int)this.narrowingWidth);
                        }
                        if (this.narrowingIncrease != 0)
                        {
                            targetNode.SetAttributeValue("n6", this.narrowingIncrease);
                        }
                        if (!this.narrowingFillingUnionKeKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("q1", this.narrowingFillingUnionKeKeyOrId);
                        }
                        if (this.wideningShapeOverlapWidthWidening != ShapeOverlapWidthWidening.Automatic)
                        {
                            targetNode.SetAttributeValue("n3", this.wideningShapeOverlapWidthWidening);
                        }
                        if (this.wideningWidth != 0)
                        {
                            // Written as n0 when non-zero; the version 4 loader reads the widening
                            // width from the same name.
                            targetNode.SetAttributeValue("n0", (int)this.wideningWidth);

                        }
                        if (this.wideningIncrease != 0)
                        {
                            targetNode.SetAttributeValue("n1", this.wideningIncrease);
                        }
                        if (!this.wideningFillingUnionKeKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("q3", this.wideningFillingUnionKeKeyOrId);
                        }
                        if (!this.multiStepNarrowingFillingUnionKeKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("q4", this.multiStepNarrowingFillingUnionKeKeyOrId);
                        }
                        if (!this.multiStepWideningFillingUnionKeKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("q8", this.multiStepWideningFillingUnionKeKeyOrId);
                        }
                        if (this.bindingOffFromStepWidth != 0)
                        {
                            targetNode.SetAttributeValue("n7", (int)this.bindingOffFromStepWidth);
                        }
                        // Only the numeric Key of the rear border key is written, as int under n8.
                        if (this.stitchLengthBorderKeyRear.Key != 0)
                        {
                            targetNode.SetAttributeValue("n8", (int)this.stitchLengthBorderKeyRear.Key);
                        }
                        if (this.stitchLengthBorderKeyFront.Key != 0)
                        {
                            // The front border key is written the same way, under q5.
                            targetNode.SetAttributeValue("q5", (int)this.stitchLengthBorderKeyFront.Key);
                        }
                        if (this.stitchLengthBorderWidthRear != 0)
                        {
                            targetNode.SetAttributeValue("q6", (int)this.stitchLengthBorderWidthRear);
                        }
                        if (this.stitchLengthBorderWidthFront != 0)
                        {
                            targetNode.SetAttributeValue("q7", (int)this.stitchLengthBorderWidthFront);
                        }
                        if (this.steppingWidthNarrowing != 0)
                        {
                            // A negative stepping width is also non-zero and is written as its int
                            // value.
                            targetNode.SetAttributeValue("m0", (int)this.steppingWidthNarrowing);
                        }
                        if (this.steppingWidthWidening != 0)
                        {
                            targetNode.SetAttributeValue("m1", (int)this.steppingWidthWidening);
                        }
                        if (this.multiStepNarrowingShapeNarrowingLook != ShapeNarrowingLook.Underlying)
                        {
                            targetNode.SetAttributeValue("m2", this.multiStepNarrowingShapeNarrowingLook);
                        }
                        if (this.multiStepNarrowingShapeOverlapWidthNarrowing != ShapeOverlapWidthNarrowing.One)
                        {
                            targetNode.SetAttributeValue("m3", this.multiStepNarrowingShapeOverlapWidthNarrowing);
                        }
                        // The pattern-element union is written whenever it is not empty, in key or
                        // id form alike.
                        if (!this.fadeOutFillingPatternElementKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("m4", this.fadeOutFillingPatternElementKeyOrId);
                        }
                        if (!this.fadeOutJacquardFillingKnittingElementKeyOrId.IsEmpty)
                        {
                            targetNode.SetAttributeValue("m5", this.fadeOutJacquardFillingKnittingElementKeyOrId);
                        }
                        // 2 is the baseline jacquard width, matching InitDefaults, so only other
                        // widths produce m6.
                        if (this.fadeOutJacquardWidth != 2)
                        {
                            targetNode.SetAttributeValue("m6", (int)this.fadeOutJacquardWidth);
                        }

                        // The version attribute is added only when the node already carries
                        // attributes or child elements. Example: a node where only fadeOutWidth is
                        // 8 ends as n4="8" v="7".
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", resultVersion);
                        }

                        // With all fields at their baselines and no child elements, no attribute
                        // exists. The method then returns null instead of an empty node.
                        if (!targetNode.HasAttributes)
                        {
                            return null;
                        }
                        break;

                    }
                default:
                    {
                        // Any version other than 7 throws, with the type's full name and the
                        // requested version in the message, for example "…: 8".
                        throw new VersionNotFoundException(this.GetType().FullName + ": " + resultVersion.ToString());
                    }
            }
            // Reached only for version 7 with at least one attribute written.
            return targetNode;
        }

        /// <summary>
        /// Restores the fields from a saved node. It returns false for a missing or unsupported
        /// version and true otherwise. A true result still allows individual attributes to have
        /// failed parsing: those go to the file report as InvalidValue errors, and the remaining
        /// attributes continue to load.
        /// </summary>
        public bool Load(YElement node)
        {
            // The version read from the node selects which attribute layout is parsed; -1 stands
            // for a node without a usable version.
            int version = node.VersionAttribute();

            switch (version)
            {
                // A node without a version is reported as WrongNode and rejected before any field
                // is touched.
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName,
                                                  node.Name.ToString(),
                                                  FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                // The oldest layout identifies attributes by literal names instead of XmlKind
                // values. It reads fifteen names, and unknown names fall through the switch
                // silently, without a warning.
                case 4:
                    {
                        // Resets every field first, so any attribute absent from the node keeps
                        // its baseline value.
                        this.InitDefaults();
                        // The iterator walks the node's attributes; AttribIteratorFirst and
                        // AttribIteratorNext return false once no attribute is left.
                        for (bool isFirst = node.AttribIteratorFirst(); isFirst; isFirst = node.AttribIteratorNext())
                        {
                            switch (node.AttribIteratorName)
                            {
                                case "q0":
                                    {
                                        string value;
                                        // The || short-circuits: when the raw value cannot be
                                        // read, TryParse is not called. Either failure is reported
                                        // the same way. In this branch the parsed keys are stored
                                        // without adding used-information references.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.bindOffKnittingElement))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "n4":
                                    {
                                        // Reads straight into the ushort field through the out
                                        // parameter, with no intermediate variable.
                                        if (!node.AttribIteratorValue(out this.fadeOutWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "q2":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.fadeOutFillingKnittingElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // The narrowing look is read from r4 in this layout. Enum.TryParse
                                // infers the type from the field and, on failure, leaves the
                                // enum's default value in it.
                                case "r4":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.narrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // In this layout the rib type comes from l1.
                                case "l1":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.ribType))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // In this layout the narrowing width and increase come from r7 and
                                // r8.
                                case "r7":
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "r8":
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // In this layout the binding-off-from-step width comes from l0.
                                case "l0":
                                    {
                                        if (!node.AttribIteratorValue(out this.bindingOffFromStepWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "q1":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.narrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // Enum.TryParse also accepts a numeric string, so a number is
                                // stored even if it names no enum member.
                                case "n3":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.wideningShapeOverlapWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "n0":
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "n1":
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "q3":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.wideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "q4":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepNarrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case "q8":
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepWideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // From version 5 on, attributes are identified by XmlKind, and the loop ends when
                // the iterator returns XmlKind.None. Unlike version 4, a successful parse of a
                // key-bearing value also registers its reference.
                case 5:
                    {
                        // Baseline reset as in every branch, so missing attributes fall back to
                        // InitDefaults values.
                        this.InitDefaults();
                        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                // continue skips straight to the next attribute of the for loop,
                                // so a description produces neither an error nor a warning.
                                case XmlKind.Description:
                                    {
                                        continue;
                                    }
                                case XmlKind.DefaultBindOffKnittingElement:
                                    {
                                        string value;
                                        // On success, the else branch registers the loaded
                                        // bind-off element as a module reference, passing Empty as
                                        // the old value.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.bindOffKnittingElement))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.bindOffKnittingElement, this); }
                                        break;
                                    }
                                case XmlKind.NarrowingFilling:
                                    {
                                        string value;
                                        // A successful parse of the narrowing filling adds its
                                        // module reference; a failed one adds an error and no
                                        // reference.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.narrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.narrowingFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.FadeOutFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.fadeOutFillingKnittingElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.fadeOutFillingKnittingElementKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.WideningFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.wideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.wideningFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepNarrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.multiStepNarrowingFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderKeyFront:
                                    {
                                        string value;
                                        // Key16.TryParse reads the front border key. Only a
                                        // successful parse leads to the StitchLength table
                                        // registration below.
                                        if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.stitchLengthBorderKeyFront))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            // Registers the loaded front key in this instance's
                                            // registry. UpdateTableUsed skips the Empty old side's
                                            // removal when its Key is 0, and skips the add when
                                            // the loaded Key is 0.
                                            this.UpdateTableUsed(Key16.Empty, this.stitchLengthBorderKeyFront, TableKind.StitchLength, this);
                                        }
                                        break;
                                    }
                                // The kind names ending in R are used exactly as declared in
                                // XmlKind.
                                case XmlKind.StitchLengthBorderWidthRearR:
                                    {
                                        if (!node.AttribIteratorValue(out this.stitchLengthBorderWidthRear))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderWidthFrontR:
                                    {
                                        if (!node.AttribIteratorValue(out this.stitchLengthBorderWidthFront))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepWideningFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepWideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.multiStepWideningFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                // The narrowing look is parsed with Enum.TryParse and registers
                                // nothing, since it refers to no element.
                                case XmlKind.NarrowingShapeNarrowingLook:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.narrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningIncrease:
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.RibType:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.ribType))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningShapeOverlapWidthWidening:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.wideningShapeOverlapWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.FadeOutWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.fadeOutWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.NarrowingWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.NarrowingIncrease:
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.BindingOffFromStepWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.bindingOffFromStepWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderKeyRear:
                                    {
                                        string value;
                                        // The rear border key uses the same Key16 parsing as the
                                        // front key.
                                        if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.stitchLengthBorderKeyRear))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            // Registration for the rear key goes through the
                                            // grading properties object's UpdateTableUsed, with
                                            // this instance as the source.
                                            this.gradingProperties.UpdateTableUsed(Key16.Empty,
                                                                                   this.stitchLengthBorderKeyRear,
                                                                                   TableKind.StitchLength, this);
                                        }
                                        break;
                                    }
                                // The stepping width is read straight into the signed short field.
                                case XmlKind.SteppingWidtNarrowingSSW:
                                    {
                                        if (!node.AttribIteratorValue(out this.steppingWidthNarrowing))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.SteppingWidtWideningSSW:
                                    {
                                        if (!node.AttribIteratorValue(out this.steppingWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // The kind name with the 196 suffix is used exactly as declared in
                                // XmlKind.
                                case XmlKind.MultiStepNarrowingShapeNarrowingLook196:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.multiStepNarrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingShapeOverlapWidthNarrowing:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.multiStepNarrowingShapeOverlapWidthNarrowing))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // Any other kind is reported as ignored instead of failing the
                                // load. In version 5 this also covers kinds that only later
                                // branches accept, such as FadeOutJacquardFilling and
                                // FadeOutJacquardWidth.
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                                                                    FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // The version 6 layout repeats the version 5 handling and adds the fade-out
                // pattern-element and jacquard-filling kinds. FadeOutJacquardWidth is still
                // reported as ignored, so the width stays at its baseline of 2.
                case 6:
                    {
                        // After this reset the jacquard filling holds the
                        // DefaultFadeOutJacquardFillingId from InitDefaults. That value stays if
                        // the node has no FadeOutJacquardFilling attribute.
                        this.InitDefaults();
                        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                // Description attributes are skipped without a warning, as in
                                // version 5.
                                case XmlKind.Description:
                                    {
                                        continue;
                                    }
                                case XmlKind.DefaultBindOffKnittingElement:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.bindOffKnittingElement))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.bindOffKnittingElement, this); }
                                        break;
                                    }
                                case XmlKind.NarrowingFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.narrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.narrowingFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.FadeOutFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.fadeOutFillingKnittingElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.fadeOutFillingKnittingElementKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.WideningFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.wideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.wideningFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepNarrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.multiStepNarrowingFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderKeyFront:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.stitchLengthBorderKeyFront))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.UpdateTableUsed(Key16.Empty, this.stitchLengthBorderKeyFront, TableKind.StitchLength, this);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderWidthRearR:
                                    {
                                        if (!node.AttribIteratorValue(out this.stitchLengthBorderWidthRear))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderWidthFrontR:
                                    {
                                        if (!node.AttribIteratorValue(out this.stitchLengthBorderWidthFront))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepWideningFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepWideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.multiStepWideningFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.NarrowingShapeNarrowingLook:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.narrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningIncrease:
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.RibType:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.ribType))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningShapeOverlapWidthWidening:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.wideningShapeOverlapWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.FadeOutWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.fadeOutWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.NarrowingWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.NarrowingIncrease:
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.BindingOffFromStepWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.bindingOffFromStepWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderKeyRear:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.stitchLengthBorderKeyRear))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.gradingProperties.UpdateTableUsed(Key16.Empty,
                                                                                   this.stitchLengthBorderKeyRear,
                                                                                   TableKind.StitchLength, this);
                                        }
                                        break;
                                    }
                                case XmlKind.SteppingWidtNarrowingSSW:
                                    {
                                        if (!node.AttribIteratorValue(out this.steppingWidthNarrowing))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.SteppingWidtWideningSSW:
                                    {
                                        if (!node.AttribIteratorValue(out this.steppingWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingShapeNarrowingLook196:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.multiStepNarrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingShapeOverlapWidthNarrowing:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.multiStepNarrowingShapeOverlapWidthNarrowing))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.FadeOutFillingPatternElementIndex:
                                    {
                                        string value;
                                        // UnionKeyOrId.TryParse reads the pattern-element value.
                                        // On success UpdatePatternElementUsed registers it only
                                        // when it is in key form.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeyOrId.TryParse(value, out this.fadeOutFillingPatternElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdatePatternElementUsed(Key16.Empty, this.fadeOutFillingPatternElementKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.FadeOutJacquardFilling:
                                    {
                                        string value;
                                        // The jacquard filling is a knitting-element union; once
                                        // parsed it is registered as a module reference.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.fadeOutJacquardFillingKnittingElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.fadeOutJacquardFillingKnittingElementKeyOrId, this); }
                                        break;
                                    }
                                // Kinds not listed for version 6 produce a ValueIgnored warning
                                // and loading continues.
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                                                                    FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // The current layout, the one Save writes. It accepts every field, including
                // FadeOutJacquardWidth.
                case 7:
                    {
                        // Baseline reset, followed right away by the jacquard-filling override
                        // below.
                        this.InitDefaults();
                        // Save omits an empty jacquard fade-out filling, so an absent attribute means empty here.
                        this.fadeOutJacquardFillingKnittingElementKeyOrId = KeKey16.Empty;
                        // Iterates by XmlKind until None, as in versions 5 and 6.
                        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case XmlKind.Description:
                                    {
                                        continue;
                                    }
                                case XmlKind.DefaultBindOffKnittingElement:
                                    {
                                        string value;
                                        // A failed parse is reported and skips registration. The
                                        // field keeps whatever TryParse left in it.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.bindOffKnittingElement))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.bindOffKnittingElement, this); }
                                        break;
                                    }
                                case XmlKind.NarrowingFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.narrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.narrowingFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.FadeOutFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.fadeOutFillingKnittingElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.fadeOutFillingKnittingElementKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.WideningFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.wideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.wideningFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepNarrowingFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.multiStepNarrowingFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderKeyFront:
                                    {
                                        string value;
                                        // The front border key loaded here is registered through
                                        // this instance's UpdateTableUsed.
                                        if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.stitchLengthBorderKeyFront))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.UpdateTableUsed(Key16.Empty, this.stitchLengthBorderKeyFront, TableKind.StitchLength, this);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderWidthRearR:
                                    {
                                        if (!node.AttribIteratorValue(out this.stitchLengthBorderWidthRear))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderWidthFrontR:
                                    {
                                        if (!node.AttribIteratorValue(out this.stitchLengthBorderWidthFront))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepWideningFilling:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.multiStepWideningFillingUnionKeKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.multiStepWideningFillingUnionKeKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.NarrowingShapeNarrowingLook:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.narrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningIncrease:
                                    {
                                        if (!node.AttribIteratorValue(out this.wideningIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.RibType:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.ribType))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.WideningShapeOverlapWidthWidening:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.wideningShapeOverlapWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.FadeOutWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.fadeOutWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.NarrowingWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.NarrowingIncrease:
                                    {
                                        if (!node.AttribIteratorValue(out this.narrowingIncrease))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.BindingOffFromStepWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.bindingOffFromStepWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.StitchLengthBorderKeyRear:
                                    {
                                        string value;
                                        // Parses the rear border key; registration goes through
                                        // the owner's UpdateTableUsed, as in the earlier branches.
                                        if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.stitchLengthBorderKeyRear))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.gradingProperties.UpdateTableUsed(Key16.Empty,
                                                                                   this.stitchLengthBorderKeyRear,
                                                                                   TableKind.StitchLength, this);
                                        }
                                        break;
                                    }
                                case XmlKind.SteppingWidtNarrowingSSW:
                                    {
                                        if (!node.AttribIteratorValue(out this.steppingWidthNarrowing))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.SteppingWidtWideningSSW:
                                    {
                                        if (!node.AttribIteratorValue(out this.steppingWidthWidening))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingShapeNarrowingLook196:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.multiStepNarrowingShapeNarrowingLook))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.MultiStepNarrowingShapeOverlapWidthNarrowing:
                                    {
                                        string value;
                                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out this.multiStepNarrowingShapeOverlapWidthNarrowing))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                case XmlKind.FadeOutFillingPatternElementIndex:
                                    {
                                        string value;
                                        // A pattern element saved in id form loads without a
                                        // reference, because UpdatePatternElementUsed ignores
                                        // values that are not in key form.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeyOrId.TryParse(value, out this.fadeOutFillingPatternElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdatePatternElementUsed(Key16.Empty, this.fadeOutFillingPatternElementKeyOrId, this); }
                                        break;
                                    }
                                case XmlKind.FadeOutJacquardFilling:
                                    {
                                        string value;
                                        // Reads the jacquard fade-out filling if present. Without
                                        // it the field stays Empty from the override above.
                                        if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out this.fadeOutJacquardFillingKnittingElementKeyOrId))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        { this.UpdateModuleUsed(KeKey16.Empty, this.fadeOutJacquardFillingKnittingElementKeyOrId, this); }
                                        break;
                                    }
                                // Only this layout reads the jacquard width. A node without
                                // m6-style data leaves the baseline of 2, matching what Save
                                // omits.
                                case XmlKind.FadeOutJacquardWidth:
                                    {
                                        if (!node.AttribIteratorValue(out this.fadeOutJacquardWidth))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                                                      FileReport.ErrorType.InvalidValue);
                                        }
                                        break;
                                    }
                                // Unknown kinds are reported as ignored without stopping the load.
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                                                                    FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Versions other than -1 and 4 to 7 are reported as unsupported, and the fields
                // are left untouched.
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                                                  FileReport.ErrorType.VersionUnsupported, false);
                        return false;
                    }
            }
            // A supported version returns true even if some attributes produced InvalidValue
            // errors or ValueIgnored warnings along the way.
            return true;
        }
        #endregion
    }
}
