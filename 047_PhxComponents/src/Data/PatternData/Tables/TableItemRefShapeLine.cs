/*
 * Holds one row of a shape-line table. The row has scalar line settings, lazily created
 * sub-objects for curve, gore, fade-out, narrowing, widening, stepping preset and multi-step data,
 * and a list of shape-mark keys. Most setters follow one path: skip the change if the value is
 * equal, record an undo task with the old and new value, assign the field, mark the parent table
 * modified, and raise TableItemChanged. Raising that event also publishes a modify message unless
 * loading or cloning is active. Process replays recorded tasks back through the same setters for
 * undo and redo. Save writes attribute layout version 7 and mostly leaves out default values. Load
 * accepts layouts 5, 6 and 7 and assigns fields directly.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using Phx.Components.PatternEngine.Checking;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Translation;

    /// <summary>
    /// The ref shape line.
    /// </summary>
   internal class TableItemRefShapeLine : TableItemRefPositionInfoLineBase, ITableItemRefShapeLine
    {
        /// <summary>
        /// The tag names for XMage xml storage.
        /// </summary>
        private enum XTagNames
        {
            /// <summary>The m 0.</summary>
            m0,

            /// <summary>The m 1.</summary>
            m1,

            /// <summary>The m 2.</summary>
            m2,

            /// <summary>The m 3.</summary>
            m3,

            /// <summary>The m 4.</summary>
            m4,

            /// <summary>The m 5.</summary>
            m5,

            /// <summary>The m 7.</summary>
            m7,

            /// <summary>The m 9.</summary>
            m9,

            /// <summary>The n 0.</summary>
            n0,

            /// <summary>The n 1.</summary>
            n1,

            /// <summary>The n 3.</summary>
            n3,

            /// <summary>The n 4.</summary>
            n4,

            /// <summary>The n 5.</summary>
            n5,

            /// <summary>The n 6.</summary>
            n6,

            /// <summary>The n 8.</summary>
            n8,

            /// <summary>The n 9.</summary>
            n9,

            /// <summary>The p 2.</summary>
            p2,

            /// <summary>The p 3.</summary>
            p3,

            /// <summary>The q 0.</summary>
            q0,

            /// <summary>The q 1.</summary>
            q1,

            /// <summary>The q 2.</summary>
            q2,

            /// <summary>The q 3.</summary>
            q3,

            /// <summary>The q 4.</summary>
            q4,

            /// <summary>The q 8.</summary>
            q8,

            /// <summary>The r 0.</summary>
            r0,

            /// <summary>The r 1.</summary>
            r1,

            /// <summary>The r 2.</summary>
            r2,

            /// <summary>The r 3.</summary>
            r3,

            /// <summary>The r 4.</summary>
            r4,

            /// <summary>The r 7.</summary>
            r7,

            /// <summary>The r 8.</summary>
            r8,

            /// <summary>The r 9.</summary>
            r9,

            /// <summary>The s0 0.</summary>
            s0,

            /// <summary>The s0 1.</summary>
            s1,

            /// <summary>The s0 2.</summary>
            s2,

            /// <summary>The s0 3.</summary>
            s3,

            /// <summary>The s0 4.</summary>
            s4,

            /// <summary>The s0 5.</summary>
            s5,

            /// <summary>The s0 6.</summary>
            s6,

            /// <summary>The s0 7.</summary>
            s7,

            /// <summary>The s0 8.</summary>
            s8,

            /// <summary>The s0 9.</summary>
            s9,

            /// <summary>The s10.</summary>
            s10,

            /// <summary>The t0 0.</summary>
            t0,

            /// <summary>The t0 1.</summary>
            t1,

            /// <summary>The t0 2.</summary>
            t2,

            /// <summary>The t0 3.</summary>
            t3,

            /// <summary>The t5.</summary>
            t5,

            /// <summary>The t6.</summary>
            t6,

            /// <summary>The t7.</summary>
            t7,

            /// <summary>The t8.</summary>
            t8,

            /// <summary>The t9.</summary>
            t9,

            /// <summary>The u0.</summary>
            u0,

            /// <summary>The u1.</summary>
            u1,

            /// <summary>The u2.</summary>
            u2,

            /// <summary>The u3.</summary>
            u3,

            /// <summary>The u4.</summary>
            u4,

            /// <summary>The u5.</summary>
            u5,

            /// <summary>The u6.</summary>
            u6,

            /// <summary>The u7.</summary>
            u7,

            /// <summary>The u8.</summary>
            u8,

            /// <summary>The u9.</summary>
            u9,

            /// <summary>The u10.</summary>
            u10,

            /// <summary>The y0.</summary>
            y0,

            /// <summary>The y1.</summary>
            y1,

            /// <summary>The y2.</summary>
            y2,

            /// <summary>The y3.</summary>
            y3,

            /// <summary>The y4.</summary>
            y4,

            /// <summary>The m.</summary>
            m,

            /// <summary>The w.</summary>
            w,

            /// <summary>The e.</summary>
            e,

            /// <summary>The curve parameter for main line.</summary>
            c,

            /// <summary>The gore data for main line.</summary>
            g,

            /// <summary>The fade out.</summary>
            f,

            /// <summary>The narrowing.</summary>
            n,

            /// <summary>The widening.</summary>
            i,

            /// <summary>The shape steppings steppingPreset.</summary>
            s,

            /// <summary>The shape steppings remaining.</summary>
            r,

            /// <summary>The multi step narrowing.</summary>
            nm,

            /// <summary>The multi step widening.</summary>
            wm,

            /// <summary>The shape item.</summary>
            pil,

            /// <summary>The b.</summary>
            b,

            /// <summary>The version.</summary>
            v,
        }

        /// <summary>
        /// The table item changed event.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent(nameof(TableItemRefShapeLine) + ".TableItemChanged");

        /// <summary>The _curve parameter for main line.</summary>
        private CurveParameterRef curveParameterForMainLine;

        /// <summary>The _gore data for main line.</summary>
        private GoreDataRef goreDataForMainLine;

        /// <summary>The _ fade out.</summary>
        private FadeOutRef fadeOut;

        /// <summary>The _narrowing.</summary>
        private NarrowingRef narrowing;

        /// <summary>The _widening.</summary>
        private WideningRef widening;

        /// <summary>The _stepping preset.</summary>
        private SteppingPresetRef steppingPreset;

        /// <summary>
        /// The _ multi step narrowing.
        /// </summary>
        private MultiStepNarrowingRef multiStepNarrowing;

        /// <summary>
        /// The _ multi widening.
        /// </summary>
        private MultiStepWideningRef multiStepWidening;

        /// <summary>
        /// The _ multi step narrowing for calculation.
        /// </summary>
        private MultiStepNarrowingRef multiStepNarrowingForCalculation;

        /// <summary>
        /// The _ multi step widening for calculation.
        /// </summary>
        private MultiStepWideningRef multiStepWideningForCalculation;

        /// <summary>
        /// The rasterize information.
        /// </summary>
        private RasterizeInformation rasterizeInformation;

        /// <summary>
        /// The bind off knitting element.
        /// </summary>
        private UnionKeKeyOrId? bindOffKnittingElement;

        /// <summary>
        /// The line hand knitting x in stitches.
        /// </summary>
        private double lineHandKnittingXInStitches;

        /// <summary>
        /// The line hand knitting y in courses.
        /// </summary>
        private double lineHandKnittingYInCourses;

        /// <summary>
        /// The line size x in cm.
        /// </summary>
        private double lineSizeXInCm;

        /// <summary>
        /// The line size y in cm.
        /// </summary>
        private double lineSizeYInCm;

        /// <summary>
        /// The line stepping x in stitches.
        /// </summary>
        private int lineSteppingXInStitches;

        /// <summary>
        /// The line stepping y in stitches.
        /// </summary>
        private int lineSteppingYInStitches;

        /// <summary>
        /// The line size x in stitches.
        /// </summary>
        private int lineSizeXInStitches;

        /// <summary>
        /// The line size y in stitches.
        /// </summary>
        private int lineSizeYInStitches;

        /// <summary>
        /// The shapeCurveTypeForMainLine.
        /// </summary>
        private ShapeCurveType shapeCurveTypeForMainLine;

        /// <summary>
        /// The stepping factor.
        /// </summary>
        private ushort steppingFactor = 1;

        /// <summary>
        /// The is stepping factor fixed for sub line.
        /// </summary>
        private bool isSteppingFactorFixedForSubLine;

        /// <summary>
        /// The stepping factor hand knitting.
        /// </summary>
        private ushort steppingFactorHandKnitting = 1;

        /// <summary>
        /// The group factor.
        /// </summary>
        private ushort groupFactor = 1;

        /// <summary>
        /// The group factor id.
        /// </summary>
        private ushort groupFactorId;

        /// <summary>
        /// The is gore knitting.
        /// </summary>
        private bool isGoreKnitting;

        /// <summary>
        /// The is end row compensation row.
        /// </summary>
        private bool isEndRowCompensationRow;

        /// <summary>
        /// The is hand knitting suppress first y for sub line.
        /// </summary>
        private bool isHandKnittingSuppressFirstYForSubLine;

        /// <summary>
        /// The is hand knitting substitution row for sub line.
        /// </summary>
        private bool isHandKnittingSubstitutionRowForSubLine;

        /// <summary>
        /// The is horizontal always to origin for main line.
        /// </summary>
        private bool isHorizontalAlwaysToOriginForMainLine;

        /// <summary>
        /// The is imitated neck processing only GKS 2.1.
        /// </summary>
        private bool isImitatedNeckProcessingOnlyGKS2_1;

        /// <summary>
        /// The is inserted by bind off for sub line.
        /// </summary>
        private bool isInsertedByBindOffForSubLine;

        /// <summary>
        /// The is dynamic line function.
        /// </summary>
        private bool isDynamicLineFunction;

        /// <summary>
        /// The is start for main line.
        /// </summary>
        private bool isStartForMainLine;

        /// <summary>
        /// The is stitch density transition for sub line.
        /// </summary>
        private bool isStitchDensityTransitionForSubLine;

        /// <summary>
        /// The is row for odd numbered width for main line.
        /// </summary>
        private bool isRowForOddNumberedWidthForMainLine;

        /// <summary>
        /// The is vertical always to origin for main line.
        /// </summary>
        private bool isVerticalAlwaysToOriginForMainLine;

        /// <summary>
        /// The lineLocationForMainLine.
        /// </summary>
        private LineLocation lineLocationForMainLine;

        /// <summary>
        /// The shape line function type.
        /// </summary>
        private ShapeLineFunctionType shapeLineFunctionType;

        /// <summary>
        /// The line stepping remaining x in stitches.
        /// </summary>
        private int lineSteppingRemainingXInStitches;

        /// <summary>
        /// The line stepping remaining target y in stitches.
        /// </summary>
        private int lineSteppingRemainingYInStitches;

        /// <summary>
        /// The shape line mirrored key.
        /// </summary>
        private Key16 shapeLineMirroredKey;

        /// <summary>
        /// The stitch length_border width front.
        /// </summary>
        private ushort? stitchLengthBorderWidthFront;

        /// <summary>
        /// The stitch length_border width rear.
        /// </summary>
        private ushort? stitchLengthBorderWidthRear;

        /// <summary>
        /// The stitch length_border key front.
        /// </summary>
        private Key16? stitchLengthBorderKeyFront;

        /// <summary>
        /// The stitch length_border key rear.
        /// </summary>
        private Key16? stitchLengthBorderKeyRear;

        /// <summary>
        /// The stitch density key.
        /// </summary>
        private Key16 stitchDensityKey;

        /// <summary>
        /// The shape mark keys.
        /// </summary>
        private List<Key16> shapeMarkKeys = new List<Key16>();

        /// <summary>
        /// The is multi step.
        /// </summary>
        private bool isMultiStep;

        /// <summary>The item color.</summary>
        private DataColor itemColor = DataColor.Empty;

        /// <summary>
        /// The is completion line.
        /// </summary>
        private bool isCompletionLine = false;

       /// <summary>
       /// The description.
       /// </summary>
       private string description = string.Empty;
        

        /// <summary>
        /// The is message sent for imitied neck.
        /// </summary>
        private static bool isMessageSentForImitiatedNeck;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefShapeLine" /> class.
        /// <param name="tableShapeLine">The table parent.</param>
        /// </summary>
        public TableItemRefShapeLine(TableRefShapeLine tableShapeLine)
            : base(tableShapeLine)
        {
        }

        #region ITableItemRefShapeLine

        /// <summary>
        /// Gets the parent table line shape.
        /// </summary>
        ITableRefShapeLine ITableItemRefShapeLine.Table => (TableRefShapeLine)modifyParent;
        
        #endregion ITableItemRefShapeLine

        /// <summary>Gets the table (parent).</summary>
        internal TableRefShapeLine Table => (TableRefShapeLine)modifyParent;
        
        /// <summary>
        /// The PhxCloneIntern.
        /// </summary>
        /// <returns>The <see cref="ITableItemRefBase"/>.</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone is created with null as its parent table argument. CopyTo is called with
            // withKey set to true, so the clone gets this row's key as well. Callers of the public
            // CopyTo overloads get keyless copies unless they ask for the key. Every field is
            // copied through the clone's own setters, so the clone runs the same change path as an
            // edited item.
            var target = new TableItemRefShapeLine(null);
            CopyTo(target, true);
            return target;
        }
        
        /// <summary>
        /// The PhxClone.
        /// </summary>
        /// <returns>The <see cref="ITableItemRefShapeLine"/>.</returns>
        public new ITableItemRefShapeLine PhxClone()
        {
            // Narrows the base clone result to the shape-line interface. The cast holds because
            // the override above builds a TableItemRefShapeLine. Callers that only need the base
            // interface can call PhxCloneIntern directly and skip the cast.
            return (ITableItemRefShapeLine)PhxCloneIntern();
        }

        /// <summary>
        /// Occurs when a property of the table item changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefShapeLineProperties>> TableItemChanged
        {
            // Handlers are kept in the tableItemChangedEvent field rather than in a plain
            // delegate. The private FireTableItemChangedEvent raises them and passes the changed
            // TableItemRefShapeLineProperties value. One handler can therefore tell apart every
            // property of this line, and also the lazily created sub-objects.
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }

        /// <summary>
        /// Gets the kind of data-table.
        /// </summary>
        public override TableKind Kind => TableKind.ShapeLine;

        #region Access to one or more parameters from the Dalranix.Cps.PatternAndMovementData

        /// <summary>
        /// Gets the shape line key for the Main index (line stack number )//!ShapeLine.
        /// The sequence in the row has to be ascending (1, 2 ...maxvalue).
        /// The sequence of the rows themselves must also be increasing (2, 5, 9...)
        /// </summary>
        public ushort MainIndex
        {
            // MainIndex and SubIndex are not stored in fields of their own. Both are unpacked from
            // the row Key on every read, so assigning a new Key changes both at once. No event is
            // raised for them separately.
            get
            {
                // The sub number is discarded here. SubIndex makes the same call and discards the
                // main number instead, so both properties always agree with the same key.
                ShapeLineTableKeyExtension.GetShapeLineMainAndSubNumber(Key, out var mainIndex, out var _);
                return mainIndex;
            }
        }

        /// <summary>
        /// Gets the shape line key for the sub index (line stack number )//!ShapeLine.
        /// The sequence in the row has to be ascending (1, 2 ...maxvalue).
        /// The sequence of the rows themselves must also be increasing (2, 5, 9...)
        /// </summary>
        public ushort SubIndex
        {
            get
            {
                // A SubIndex of 0 marks a main line and any larger value marks a sub line.
                // IsSubItem is exactly that test, and IsCurveStart builds on it to decide whether
                // a main line opens a group of sub lines.
                ShapeLineTableKeyExtension.GetShapeLineMainAndSubNumber(Key, out var _, out var subIndex);
                return subIndex;
            }
        }

        /// <summary>
        /// Gets a value indicating whether it is subItem.
        /// </summary>
        public bool IsSubItem => SubIndex > 0;

        /// <summary>
        /// Gets or sets a value indicating whether completion line.
        /// </summary>
        public bool IsCompletionLine
        {
            // The completion flag is a plain boolean with no side effects beyond the common change
            // path. Save writes it as y2 only when true, and every layout version of Load reads y2
            // back into the field.
            get => isCompletionLine;
            set
            {
                // The inequality guard makes assigning the current value a no-op: no undo task, no
                // modified flag and no event. Most setters below repeat this guard. Code that
                // copies equal values between items, such as CopyTo into an identical target,
                // therefore stays silent.
                if (isCompletionLine != value)
                {
                    // The task is added before the field changes, so it still carries the old
                    // value. Process later takes OldValue for undo and NewValue for redo under the
                    // same property tag, and casts the task with the same value type used here.
                    AddTransactionTask(isCompletionLine, value, TableItemRefShapeLineProperties.IsCompletionLine);

                    isCompletionLine = value;
                    // The null-conditional call lets items without a parent table accept changes,
                    // for example a clone created with a null parent. The event on the next line
                    // still fires in that case, so subscribers learn of the change even when no
                    // table is marked modified.
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsCompletionLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets the item color.
        /// </summary>
        public DataColor ItemColor
        {
            // The color starts as DataColor.Empty. The Key setter and InitItemColorPerKey derive a
            // color from the key only while it is still Empty. A color set through this property
            // therefore survives later key changes.
            get => itemColor;
            set
            {
                // DataColor equality decides whether anything happens, so assigning an equal color
                // records nothing. CopyTo passes a cloned color, which counts as unchanged when
                // the target already holds an equal one.
                if (itemColor != value)
                {
                    // Undo through Process restores the previous DataColor value. Save writes the
                    // color as hex text under y1 only when it is not Empty. A line whose color is
                    // still Empty is stored without y1 and gets its color from the key again after
                    // loading.
                    AddTransactionTask(itemColor, value, TableItemRefShapeLineProperties.ItemColor);

                    itemColor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.ItemColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the description of the line.
        /// </summary>
        public string Description
        {
            // Description never returns null. The field starts as an empty string and the setter
            // turns null into an empty string before storing it.
            get => description;
            set
            {
                // Normalising before the comparison makes setting null on an empty description no
                // change at all: no task and no event. Example: description is empty, value null
                // becomes empty, and the guard below finds them equal.
                value = value ?? string.Empty;

                if (description != value)
                {
                    // Recorded as a string task, matching the IDataTaskRef<string> cast in
                    // Process. Only layout version 7 stores the description, as attribute y4, and
                    // only when it is non-empty. Versions 5 and 6 of Load do not read y4.
                    AddTransactionTask(description, value, TableItemRefShapeLineProperties.Description);

                    description = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.Description);
                }
            }
        }

        /// <summary>
        /// Gets or sets the bind off knitting element.
        /// </summary>
        public UnionKeKeyOrId? BindOffKnittingElement
        {
            // Null means no bind-off element is attached. Save writes q0 only when a value is
            // present, and Load assigns it only when UnionKeKeyOrId.TryParse succeeds, so a bad q0
            // leaves the field as it was.
            get => bindOffKnittingElement;

            set
            {
                // Nullable equality is used. Null to null is unchanged, while null to a value or a
                // value to null counts as a change and takes the full path below.
                if (bindOffKnittingElement != value)
                {
                    AddTransactionTask(bindOffKnittingElement, value, TableItemRefShapeLineProperties.BindOffKnittingElement);
                    // This call runs before the field is overwritten, so module usage bookkeeping
                    // receives both the old and the new reference. A null on either side is passed
                    // as KeKey16.Empty. Attaching reports Empty to new, detaching reports old to
                    // Empty, and replacing reports old to new.
                    UpdateModuleUsed(bindOffKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, this);
                    bindOffKnittingElement = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.BindOffKnittingElement);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line hand knitting x in stitches.
        /// </summary>
        public double LineHandKnittingXInStitches
        {
            // Hand-knitting X and Y are saved together as one Position<double> attribute s7, and
            // Load restores them as a pair. CopyTo, CopySteppingsTo and CopyCoordinatesTo all
            // transfer both values.
            get => lineHandKnittingXInStitches;

            set
            {
                // double.Equals is used instead of ==, so NaN counts as equal to NaN and
                // re-setting NaN is a no-op. 0.0 and -0.0 also compare equal here, so switching
                // between them records nothing.
                if (!lineHandKnittingXInStitches.Equals(value))
                {
                    AddTransactionTask(lineHandKnittingXInStitches, value, TableItemRefShapeLineProperties.LineHandKnittingXInStitches);

                    lineHandKnittingXInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineHandKnittingXInStitches);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the line hand knitting y in courses.
        /// </summary>
        public double LineHandKnittingYInCourses
        {
            // Paired with LineHandKnittingXInStitches in attribute s7. The X part is counted in
            // stitches and this Y part in courses, yet both are doubles and share one Position
            // value in the file.
            get => lineHandKnittingYInCourses;

            set
            {
                // The same double.Equals guard as for the X value applies. Undo through Process
                // casts the task to IDataTaskRef<double>, which matches the double recorded here.
                if (!lineHandKnittingYInCourses.Equals(value))
                {
                    AddTransactionTask(lineHandKnittingYInCourses, value, TableItemRefShapeLineProperties.LineHandKnittingYInCourses);

                    lineHandKnittingYInCourses = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineHandKnittingYInCourses);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the line size x in cm.
        /// </summary>
        public double LineSizeXInCm
        {
            // The size in centimetres is saved together with its Y part as attribute s6 and
            // skipped when the pair equals Position<double>.Empty. CopySteppingsTo and
            // CopyCoordinatesTo both transfer it.
            get => lineSizeXInCm;

            set
            {
                if (!lineSizeXInCm.Equals(value))
                {
                    AddTransactionTask(lineSizeXInCm, value, TableItemRefShapeLineProperties.LineSizeXInCm);

                    lineSizeXInCm = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSizeXInCm);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line size y in cm.
        /// </summary>
        public double LineSizeYInCm
        {
            // The Y part of the centimetre size shares attribute s6 with the X part, so Load
            // always restores both together from one parsed Position<double>.
            get => lineSizeYInCm;

            set
            {
                if (!lineSizeYInCm.Equals(value))
                {
                    AddTransactionTask(lineSizeYInCm, value, TableItemRefShapeLineProperties.LineSizeYInCm);

                    lineSizeYInCm = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSizeYInCm);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line stepping X in stitches.
        /// </summary>
        public int LineSteppingXInStitches
        {
            // Stepping X and Y are written together as a Position<int> under s2. They are omitted
            // when the pair equals Position<int>.Empty. Load parses the pair into a local first,
            // so a malformed s2 leaves both fields untouched.
            get => lineSteppingXInStitches;
            set
            {
                if (lineSteppingXInStitches != value)
                {
                    AddTransactionTask(lineSteppingXInStitches, value, TableItemRefShapeLineProperties.LineSteppingXInStitches);
                    lineSteppingXInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSteppingXInStitches);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line stepping Y in stitches.
        /// </summary>
        public int LineSteppingYInStitches
        {
            // The Y stepping shares attribute s2 with the X stepping. CopySteppingsTo and
            // CopyCoordinatesTo copy both values in the same order, X before Y, each through its
            // own guarded setter.
            get => lineSteppingYInStitches;
            set
            {
                if (lineSteppingYInStitches != value)
                {
                    AddTransactionTask(lineSteppingYInStitches, value, TableItemRefShapeLineProperties.LineSteppingYInStitches);

                    lineSteppingYInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSteppingYInStitches);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line size x in stitches.
        /// </summary>
        public int LineSizeXInStitches
        {
            // The size in stitches is a pair separate from the stepping values. It is stored as
            // s5, while the stepping pair uses s2 and the remaining stepping pair uses s4.
            get => lineSizeXInStitches;
            set
            {
                if (lineSizeXInStitches != value)
                {
                    AddTransactionTask(lineSizeXInStitches, value, TableItemRefShapeLineProperties.LineSizeXInStitches);

                    lineSizeXInStitches = value;

                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSizeXInStitches);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line size y in stitches.
        /// </summary>
        public int LineSizeYInStitches
        {
            // The Y size in stitches is restored together with X from attribute s5. A malformed s5
            // is reported as invalid and changes neither field.
            get => lineSizeYInStitches;
            set
            {
                if (lineSizeYInStitches != value)
                {
                    AddTransactionTask(lineSizeYInStitches, value, TableItemRefShapeLineProperties.LineSizeYInStitches);

                    lineSizeYInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSizeYInStitches);
                }
            }
        }

        /// <summary>
        /// Gets the curve parameter for main line.
        /// </summary>
        public ICurveParameterRef CurveParameterForMainLine
        {
            // Created on first read rather than in the constructor, so items that never touch
            // curve data save no c element. Creation raises TableItemChanged but records no undo
            // task and does not mark the table modified.
            get
            {
                if (curveParameterForMainLine == null)
                {
                    curveParameterForMainLine = new CurveParameterRef(this);
                    // Because of this call, a plain read can reach subscribers. Outside loading or
                    // cloning it can also publish a modify message for the fabric piece.
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.CurveParameterForMainLine);
                }

                return curveParameterForMainLine;
            }
        }

        /// <summary>
        /// Gets  the ref FadeOutRef.
        /// </summary>
        public IFadeOutRef FadeOut
        {
            // Same lazy pattern as the curve parameter. Load, CopyTo and CopyAttributesTo read
            // this property on the target, which creates the target's fade-out object when the
            // source has one to copy.
            get
            {
                if (fadeOut == null)
                {
                    fadeOut = new FadeOutRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.FadeOut);
                }

                return fadeOut;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is multi step.
        /// Used for multiStep Narrowing/Widening
        /// </summary>
        public bool IsMultiStep
        {
            // The flag follows from the function type. The ShapeLineFunctionType setter sets it,
            // while CopyTo, Process and Load can write it directly. Save stores it as y0 only when
            // true.
            get => isMultiStep;

            // The setter is private, so outside code can only change the flag through
            // ShapeLineFunctionType or a copy. It still records its own undo task, separate from
            // the function type's task.
            private set
            {
                if (isMultiStep != value)
                {
                    AddTransactionTask(isMultiStep, value, TableItemRefShapeLineProperties.IsMultiStep);

                    isMultiStep = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsMultiStep);
                }
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override Key16 Key
        {
            // Key is overridden only to give a new item a color. Reading and storing the key
            // itself are left to the base implementation.
            get => base.Key;
            set
            {
                // The base assignment runs first so the key exists before a color is derived from
                // it.
                base.Key = value;
                // The color goes straight into the field, with no undo task or event. Example: a
                // new item with an Empty color and key K gets K.ToColor(). A later change to
                // another key leaves that color as it is, because it is no longer Empty.
                if (itemColor == DataColor.Empty)
                {
                    // Set color only if not set yet
                    itemColor = value.ToColor();
                }
            }
        }

        /// <summary>
        /// Gets the ref Narrowing.
        /// </summary>
        public INarrowingRef Narrowing
        {
            // Narrowing is created on first read like the other sub-objects. Save writes it as
            // child element n when it exists, and CopySteppingsTo reads it on both sides to
            // transfer the narrowing look.
            get
            {
                if (narrowing == null)
                {
                    narrowing = new NarrowingRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.Narrowing);
                }

                return narrowing;
            }
        }

        /// <summary>
        /// Gets the multi step narrowing.
        /// </summary>
        public IMultiStepNarrowingRef MultiStepNarrowing
        {
            // The persisted multi-step narrowing is saved as child element nm. CopySteppingsTo
            // passes on only its curve parameters, and CopyAttributesTo only its attribute subset.
            get
            {
                if (multiStepNarrowing == null)
                {
                    multiStepNarrowing = new MultiStepNarrowingRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.MultiStepNarrowing);
                }

                return multiStepNarrowing;
            }
        }

        /// <summary>
        /// Gets the multi step narrowing for calculation.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IMultiStepNarrowingRef MultiStepNarrowingForCalculation
        {
            // The calculation copy is a second, separate MultiStepNarrowingRef. It is excluded
            // from XML serialization and Save never writes it, so it exists only in memory until
            // ApplyMultiStepNarrowingFromCalculation folds it into the persisted object.
            get
            {
                if (multiStepNarrowingForCalculation == null)
                {
                    multiStepNarrowingForCalculation = new MultiStepNarrowingRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.MultiStepNarrowingForCalculation);
                }

                return multiStepNarrowingForCalculation;
            }
        }

        /// <summary>
        /// The apply multi step narrowing from calculation.
        /// </summary>
        public void ApplyMultiStepNarrowingFromCalculation()
        {
            // Nothing happens unless a calculation copy was created. The target is the field, not
            // the lazy property, so the persisted multi-step narrowing must already exist. It can
            // exist from an earlier read of MultiStepNarrowing or from loading an nm element.
            if (multiStepNarrowingForCalculation != null)
            {
                // take over values calculated in TableItemRefShapeLine.MultiStepNarrowingCalculation
                multiStepNarrowing.TakeOver(multiStepNarrowingForCalculation);
                // These two properties are assigned explicitly after TakeOver. They end up equal
                // to the calculation copy's values whatever TakeOver itself transfers.
                multiStepNarrowing.ShapeOverlapWidthNarrowing = multiStepNarrowingForCalculation.ShapeOverlapWidthNarrowing;
                multiStepNarrowing.ShapeNarrowingLook = multiStepNarrowingForCalculation.ShapeNarrowingLook;
            }
        }

        /// <summary>
        /// Gets the ref Widening.
        /// </summary>
        public IWideningRef Widening
        {
            // Widening follows the lazy pattern and is saved as child element i. CopyTo and
            // CopyAttributesTo copy it whole when this item has one.
            get
            {
                if (widening == null)
                {
                    widening = new WideningRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.Widening);
                }

                return widening;
            }
        }

        /// <summary>
        /// Gets the multi step widening.
        /// </summary>
        public IMultiStepWideningRef MultiStepWidening
        {
            // The persisted multi-step widening is saved as wm.
            // ApplyMultiStepWideningFromCalculation writes into its field directly, so it has to
            // exist before that method runs.
            get
            {
                if (multiStepWidening == null)
                {
                    multiStepWidening = new MultiStepWideningRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.MultiStepWidening);
                }

                return multiStepWidening;
            }
        }

        /// <summary>
        /// Gets the multi step widening for calculation. Is only temporary.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IMultiStepWideningRef MultiStepWideningForCalculation
        {
            // This is the widening counterpart of the calculation copy. It is also excluded from
            // XML and from Save. ApplyMultiStepWideningFromCalculation hands it to TakeOver on the
            // persisted MultiStepWidening.
            get
            {
                if (multiStepWideningForCalculation == null)
                {
                    multiStepWideningForCalculation = new MultiStepWideningRef(this);
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.MultiStepWideningForCalculation);
                }

                return multiStepWideningForCalculation;
            }
        }

        /// <summary>
        /// The apply multi step widening from calculation.
        /// </summary>
        public void ApplyMultiStepWideningFromCalculation()
        {
            // take over values calculated in TableItemRefShapeLine.MultiStepWideningCalculation
            multiStepWidening.TakeOver(multiStepWideningForCalculation);
        }

        /// <summary>
        /// Gets the ref SteppingPresetRef.
        /// </summary>
        public ISteppingPresetRef SteppingPreset
        {
            // The stepping preset is saved as child element s and read back through this property.
            // CopySteppingsTo copies it whole, while CopyAttributesTo leaves it out.
            get
            {
                if (steppingPreset == null)
                {
                    // Unlike the other sub-objects, the preset receives the parent table rather
                    // than this item. It is bound to whatever the parent reference holds at its
                    // first read.
                    steppingPreset = new SteppingPresetRef(modifyParent);
                    // Events for SteppingPreset reach subscribers. FireTableItemChangedEvent skips
                    // the modify message for this one property only.
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.SteppingPreset);
                }

                return steppingPreset;
            }
        }

        /// <summary>
        /// Gets or sets the shape curve type for main line.
        /// </summary>
        public ShapeCurveType ShapeCurveTypeForMainLine
        {
            // Saved as s0 unless the value is Undefined. CopyTo, CopySteppingsTo and
            // CopyAttributesTo all transfer the curve type.
            get => shapeCurveTypeForMainLine;
            set
            {
                if (shapeCurveTypeForMainLine != value)
                {
                    AddTransactionTask(shapeCurveTypeForMainLine, value, TableItemRefShapeLineProperties.ShapeCurveTypeForMainLine);

                    shapeCurveTypeForMainLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.ShapeCurveTypeForMainLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stepping factor.
        /// </summary>
        public ushort SteppingFactor
        {
            // Defaults to 1 from the field initializer. Save omits s3 when the value is 1, and
            // Load keeps the initializer when s3 is absent. Example: a factor of 3 is written as
            // s3 with the number 3, and a factor of 1 writes nothing.
            get => steppingFactor;
            set
            {
                if (steppingFactor != value)
                {
                    // Recorded as a ushort task, matching the IDataTaskRef<ushort> cast in
                    // Process. Save converts the value to int only for the attribute text.
                    AddTransactionTask(steppingFactor, value, TableItemRefShapeLineProperties.SteppingFactor);

                    steppingFactor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.SteppingFactor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the is stepping factor fixed for sub line.
        /// </summary>
        public bool IsSteppingFactorFixedForSubLine
        {
            // Saved as m2 only when true. CopySteppingsTo transfers it next to the remaining
            // stepping pair.
            get
            {
                return isSteppingFactorFixedForSubLine;
            }

            set
            {
                if (isSteppingFactorFixedForSubLine != value)
                {
                    AddTransactionTask(isSteppingFactorFixedForSubLine, value, TableItemRefShapeLineProperties.IsSteppingFactorFixedForSubLine);

                    isSteppingFactorFixedForSubLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsSteppingFactorFixedForSubLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stepping factor hand knitting.
        /// </summary>
        public ushort SteppingFactorHandKnitting
        {
            // Also defaults to 1. Save writes s8 only when the value differs from 1, so a file
            // without s8 loads as 1.
            get => steppingFactorHandKnitting;
            set
            {
                if (steppingFactorHandKnitting != value)
                {
                    AddTransactionTask(steppingFactorHandKnitting, value, TableItemRefShapeLineProperties.SteppingFactorHandKnitting);

                    steppingFactorHandKnitting = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.SteppingFactorHandKnitting);
                }
            }
        }

        /// <summary>
        /// Gets or sets the group factor (number of appearances)
        /// </summary>
        public ushort GroupFactor
        {
            // The group factor defaults to 1 and is written as r0 only when it is not 1.
            // CopySteppingsTo transfers it together with GroupFactorId and IsGoreKnitting.
            get => groupFactor;
            set
            {
                if (groupFactor != value)
                {
                    AddTransactionTask(groupFactor, value, TableItemRefShapeLineProperties.GroupFactor);

                    groupFactor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.GroupFactor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the group factor id (starting number or number of lines remaining to group).
        /// </summary>
        public ushort GroupFactorId
        {
            // Defaults to 0 and is written as r1 only when non-zero. A missing r1 keeps 0 on load.
            get => groupFactorId;
            set
            {
                if (groupFactorId != value)
                {
                    AddTransactionTask(groupFactorId, value, TableItemRefShapeLineProperties.GroupFactorId);

                    groupFactorId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.GroupFactorId);
                }
            }
        }

        /// <summary>
        /// Gets the ref GoreDataRef.
        /// </summary>
        public IGoreDataRef GoreDataForMainLine =>
                    goreDataForMainLine ?? (goreDataForMainLine = new GoreDataRef(this));

        /// <summary>
        /// Gets or sets a value indicating whether is gore knitting.
        /// </summary>
        public bool IsGoreKnitting
        {
            // Saved as m0 when true. CopyAttributesTo and CopySteppingsTo both carry this flag.
            get => isGoreKnitting;
            set
            {
                if (isGoreKnitting != value)
                {
                    AddTransactionTask(isGoreKnitting, value, TableItemRefShapeLineProperties.IsGoreKnitting);

                    isGoreKnitting = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsGoreKnitting);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is end row compensation row.
        /// </summary>
        public bool IsEndRowCompensationRow
        {
            // Stored as p2 only when true. Like the other booleans, a malformed p2 value is
            // reported and bool.TryParse leaves the field false.
            get
            {
                return isEndRowCompensationRow;
            }

            set
            {
                if (isEndRowCompensationRow != value)
                {
                    AddTransactionTask(isEndRowCompensationRow, value, TableItemRefShapeLineProperties.IsEndRowCompensationRow);

                    isEndRowCompensationRow = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsEndRowCompensationRow);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is hand knitting suppress first Y for sub line.
        /// </summary>
        public bool IsHandKnittingSuppressFirstYForSubLine
        {
            // Stored as s9 only when true. CopySteppingsTo transfers it together with the
            // hand-knitting stepping factor.
            get
            {
                return isHandKnittingSuppressFirstYForSubLine;
            }

            set
            {
                if (isHandKnittingSuppressFirstYForSubLine != value)
                {
                    AddTransactionTask(isHandKnittingSuppressFirstYForSubLine, value, TableItemRefShapeLineProperties.IsHandKnittingSuppressFirstYForSubLine);

                    isHandKnittingSuppressFirstYForSubLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsHandKnittingSuppressFirstYForSubLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is hand knitting substitution row for sub line.
        /// </summary>
        public bool IsHandKnittingSubstitutionRowForSubLine
        {
            // Stored as s10 only when true. It is read back in every supported layout version.
            get
            {
                return isHandKnittingSubstitutionRowForSubLine;
            }

            set
            {
                if (isHandKnittingSubstitutionRowForSubLine != value)
                {
                    AddTransactionTask(isHandKnittingSubstitutionRowForSubLine, value, TableItemRefShapeLineProperties.IsHandKnittingSubstitutionRowForSubLine);

                    isHandKnittingSubstitutionRowForSubLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsHandKnittingSubstitutionRowForSubLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is horizontal always to origin for main line.
        /// </summary>
        public bool IsHorizontalAlwaysToOriginForMainLine
        {
            // Written as u9 when true. It is one of the three flags that IsBehaviourDefined tests,
            // and CopyBehaviourTo transfers it.
            get
            {
                return isHorizontalAlwaysToOriginForMainLine;
            }

            set
            {
                if (isHorizontalAlwaysToOriginForMainLine != value)
                {
                    AddTransactionTask(isHorizontalAlwaysToOriginForMainLine, value, TableItemRefShapeLineProperties.IsHorizontalAlwaysToOriginForMainLine);

                    isHorizontalAlwaysToOriginForMainLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsHorizontalAlwaysToOriginForMainLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is imitated neck processing only GKS 2.1.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsImitatedNeckProcessingOnlyGKS2_1
        {
            // Excluded from XML serialization and never written by Save, yet Load reads m1 in
            // every supported layout version.
            get
            {
                return isImitatedNeckProcessingOnlyGKS2_1;
            }

            // Unlike the other flags, this setter adds no undo task and raises no event. Process
            // has no case for it, and only the parent's modified flag shows the change.
            set
            {
                if (isImitatedNeckProcessingOnlyGKS2_1 != value)
                {
                    isImitatedNeckProcessingOnlyGKS2_1 = value;
                    modifyParent?.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is inserted by bind off for sub line.
        /// </summary>
        public bool IsInsertedByBindOffForSubLine
        {
            // Stored as m9 only when true. CopySteppingsTo transfers it with the other sub-line
            // flags.
            get
            {
                return isInsertedByBindOffForSubLine;
            }

            set
            {
                if (isInsertedByBindOffForSubLine != value)
                {
                    AddTransactionTask(isInsertedByBindOffForSubLine, value, TableItemRefShapeLineProperties.IsInsertedByBindOffForSubLine);

                    isInsertedByBindOffForSubLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsInsertedByBindOffForSubLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is dynamic line function.
        /// </summary>
        public bool IsDynamicLineFunction
        {
            // Saved as y3 when true. Layout 5 does not read y3 and derives the flag from the
            // function type after the attributes are read. Layouts 6 and 7 read y3 directly.
            get
            {
                return isDynamicLineFunction;
            }

            set
            {
                if (isDynamicLineFunction != value)
                {
                    AddTransactionTask(isDynamicLineFunction, value, TableItemRefShapeLineProperties.IsDynamicLineFunction);

                    isDynamicLineFunction = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsDynamicLineFunction);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is start for main line.
        /// </summary>
        public bool IsStartForMainLine
        {
            // Stored as u5 when true. It is one of the three flags that IsBehaviourDefined tests.
            get
            {
                return isStartForMainLine;
            }

            set
            {
                if (isStartForMainLine != value)
                {
                    AddTransactionTask(isStartForMainLine, value, TableItemRefShapeLineProperties.IsStartForMainLine);

                    isStartForMainLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsStartForMainLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is stitch density transition for sub line.
        /// </summary>
        public bool IsStitchDensityTransitionForSubLine
        {
            // Stored as u4 when true. CopySteppingsTo copies it after IsEndRowCompensationRow.
            get
            {
                return isStitchDensityTransitionForSubLine;
            }

            set
            {
                if (isStitchDensityTransitionForSubLine != value)
                {
                    AddTransactionTask(isStitchDensityTransitionForSubLine, value, TableItemRefShapeLineProperties.IsStitchDensityTransitionForSubLine);

                    isStitchDensityTransitionForSubLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsStitchDensityTransitionForSubLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is row for odd numbered width for main line.
        /// </summary>
        public bool IsRowForOddNumberedWidthForMainLine
        {
            // Read from u10 only by layouts 6 and 7. Layout 5 lists u10 among the ignored tags, so
            // the flag keeps its default there and a warning is reported.
            get => isRowForOddNumberedWidthForMainLine;
            set
            {
                if (isRowForOddNumberedWidthForMainLine != value)
                {
                    AddTransactionTask(isRowForOddNumberedWidthForMainLine, value, TableItemRefShapeLineProperties.IsRowForOddNumberedWidthForMainLine);
                    isRowForOddNumberedWidthForMainLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsRowForOddNumberedWidthForMainLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is vertical always to origin for main line.
        /// </summary>
        public bool IsVerticalAlwaysToOriginForMainLine
        {
            // Stored as u8 when true. CopyBehaviourTo and IsBehaviourDefined include it.
            get
            {
                return isVerticalAlwaysToOriginForMainLine;
            }

            set
            {
                if (isVerticalAlwaysToOriginForMainLine != value)
                {
                    AddTransactionTask(isVerticalAlwaysToOriginForMainLine, value, TableItemRefShapeLineProperties.IsVerticalAlwaysToOriginForMainLine);

                    isVerticalAlwaysToOriginForMainLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.IsVerticalAlwaysToOriginForMainLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line location for main line.
        /// </summary>
        public LineLocation LineLocationForMainLine
        {
            // Save writes this as s1 whatever its value, unlike most other settings, which are
            // skipped at their defaults.
            get => lineLocationForMainLine;
            set
            {
                if (lineLocationForMainLine != value)
                {
                    AddTransactionTask(lineLocationForMainLine, value, TableItemRefShapeLineProperties.LineLocationForMainLine);

                    lineLocationForMainLine = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineLocationForMainLine);
                }
            }
        }

        /// <summary>
        /// Gets or sets the shape line function type.
        /// </summary>
        public ShapeLineFunctionType ShapeLineFunctionType
        {
            // The function type drives IsMultiStep. Save writes r2 unless the type is
            // WithoutFunction.
            get => shapeLineFunctionType;
            set
            {
                if (shapeLineFunctionType != value)
                {
                    // Example: changing WithoutFunction to MultiStepWidening adds this task and
                    // then a second task for IsMultiStep, false to true. One assignment thus
                    // leaves two entries.
                    AddTransactionTask(shapeLineFunctionType, value, TableItemRefShapeLineProperties.ShapeLineFunctionType);

                    shapeLineFunctionType = value;
                    modifyParent?.SetModified();
                    // The event for the function type fires before IsMultiStep is updated. A
                    // handler reacting to it still sees the previous multi-step flag.
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.ShapeLineFunctionType);

                    // Set dependent properties
                    IsMultiStep = value == ShapeLineFunctionType.MultiStepNarrowing || value == ShapeLineFunctionType.MultiStepWidening;
                }
            }
        }

        /// <summary>
        /// Gets or sets the line steppings remaining x in stitches.
        /// </summary>
        public int LineSteppingRemainingXInStitches
        {
            // The remaining stepping pair is saved as s4, separate from the stepping pair s2. It
            // is skipped when both values equal Position<int>.Empty.
            get => lineSteppingRemainingXInStitches;
            set
            {
                if (lineSteppingRemainingXInStitches != value)
                {
                    AddTransactionTask(lineSteppingRemainingXInStitches, value, TableItemRefShapeLineProperties.LineSteppingRemainingXInStitches);

                    lineSteppingRemainingXInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSteppingRemainingXInStitches);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line steppings remaining y in stitches.
        /// </summary>
        public int LineSteppingRemainingYInStitches
        {
            // The Y part is restored with the X part from s4. CopySteppingsTo transfers both right
            // after IsSteppingFactorFixedForSubLine.
            get => lineSteppingRemainingYInStitches;
            set
            {
                if (lineSteppingRemainingYInStitches != value)
                {
                    AddTransactionTask(lineSteppingRemainingYInStitches, value, TableItemRefShapeLineProperties.LineSteppingRemainingYInStitches);

                    lineSteppingRemainingYInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.LineSteppingRemainingYInStitches);
                }
            }
        }

        /// <summary>
        /// Gets or sets the shape line mirrored key.
        /// </summary>
        public Key16 ShapeLineMirroredKey
        {
            // Save writes the mirrored key's numeric Key as int under u3 only when it is non-zero.
            // Load parses u3 straight into the field.
            get => shapeLineMirroredKey;
            set
            {
                // Only the Key member is compared, so two Key16 values with equal Key count as
                // unchanged here.
                if (shapeLineMirroredKey.Key != value.Key)
                {
                    AddTransactionTask(shapeLineMirroredKey, value, TableItemRefShapeLineProperties.ShapeLineMirroredKey);

                    shapeLineMirroredKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.ShapeLineMirroredKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch density key.
        /// </summary>
        public Key16 StitchDensityKey
        {
            // Save stores this key as u6 when its numeric Key is non-zero. CopyTo transfers it,
            // while CopyAttributesTo does not.
            get => stitchDensityKey;
            set
            {
                // As with the mirrored key, equality looks at the Key member alone.
                if (stitchDensityKey.Key != value.Key)
                {
                    AddTransactionTask(stitchDensityKey, value, TableItemRefShapeLineProperties.StitchDensityKey);

                    stitchDensityKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.StitchDensityKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch length_border width front.
        /// </summary>
        public ushort? StitchLengthBorderWidthFront
        {
            // A null width means no value. Save writes t0 only when the width is set. Load version
            // 5 may fill a missing front width from the rear one when a front key exists.
            get => stitchLengthBorderWidthFront;
            set
            {
                // Both sides are lifted to int? so that null and a number differ while two nulls
                // are equal. Example: null to 0 is a change and records a task, and 5 to 5 is not.
                if ((int?)stitchLengthBorderWidthFront != (int?)value)
                {
                    AddTransactionTask(stitchLengthBorderWidthFront, value, TableItemRefShapeLineProperties.StitchLengthBorderWidthFront);

                    stitchLengthBorderWidthFront = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.StitchLengthBorderWidthFront);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch length_border width rear.
        /// </summary>
        public ushort? StitchLengthBorderWidthRear
        {
            // The rear width is stored as t1 when set. The same nullable guard applies as for the
            // front width.
            get => stitchLengthBorderWidthRear;
            set
            {
                if ((int?)stitchLengthBorderWidthRear != (int?)value)
                {
                    AddTransactionTask(stitchLengthBorderWidthRear, value, TableItemRefShapeLineProperties.StitchLengthBorderWidthRear);

                    stitchLengthBorderWidthRear = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.StitchLengthBorderWidthRear);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch length_border key front.
        /// </summary>
        public Key16? StitchLengthBorderKeyFront
        {
            // A null front key means no stitch length border key. Save writes t2 only when a key
            // is set.
            get => stitchLengthBorderKeyFront;
            set
            {
                // Null to null returns at once. Otherwise a null on one side, or differing Key
                // members, counts as a change. Example: null to K5 and K5 to null both record a
                // task, and K5 to K5 does not.
                if ((stitchLengthBorderKeyFront == null) && (value == null))
                {
                    return;
                }

                if ((stitchLengthBorderKeyFront == null) || (value == null) || (stitchLengthBorderKeyFront.Value.Key != value.Value.Key))
                {
                    AddTransactionTask(stitchLengthBorderKeyFront, value, TableItemRefShapeLineProperties.StitchLengthBorderKeyFront);
                    // Usage is reported under TableKind.StitchDensity, with null mapped to
                    // Key16.Empty. The call comes before the field changes, so the old and new
                    // keys are both still known.
                    UpdateTableUsed(stitchLengthBorderKeyFront ?? Key16.Empty, value ?? Key16.Empty, TableKind.StitchDensity, this);

                    stitchLengthBorderKeyFront = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.StitchLengthBorderKeyFront);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch length_border key rear.
        /// </summary>
        public Key16? StitchLengthBorderKeyRear
        {
            // The rear key mirrors the front key logic and is stored as t3.
            get => stitchLengthBorderKeyRear;
            set
            {
                if ((stitchLengthBorderKeyRear == null) && (value == null))
                {
                    return;
                }

                if ((stitchLengthBorderKeyRear == null) || (value == null) || (stitchLengthBorderKeyRear.Value.Key != value.Value.Key))
                {
                    AddTransactionTask(stitchLengthBorderKeyRear, value, TableItemRefShapeLineProperties.StitchLengthBorderKeyRear);
                    // Rear counterpart of the usage update. Like the front one, it is skipped by
                    // Load, which assigns the field directly.
                    UpdateTableUsed(stitchLengthBorderKeyRear ?? Key16.Empty, value ?? Key16.Empty, TableKind.StitchDensity, this);

                    stitchLengthBorderKeyRear = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefShapeLineProperties.StitchLengthBorderKeyRear);
                }
            }
        }

        /// <summary>Gets the is curve start.</summary>
        public bool IsCurveStart
        {
            get
            {
                // Without a parent table this line cannot be a curve start.
                var shapeLines = Table;

                if (shapeLines == null)
                {
                    return false;
                }

                var shapeLineDatasets = shapeLines;
                // A curve start is a main line, with SubIndex 0, whose table holds sub items under
                // the same key. A sub item is never a curve start, whatever the table contains.
                var isCurveStart = !IsSubItem && shapeLineDatasets.HasSubItems(Key);
                return isCurveStart;
            }
        }

        /// <summary>
        /// The SetDefaultValues sets first all not-value-type elements to default values
        /// for not having null reference exceptions in the following.
        /// </summary>
        public void SetDefaultValues()
        {
            // Without a parent table nothing is reset, because the defaults come from a fresh item
            // made by that table.
            if (Table != null)
            {
                // The template is a new item from the table's own factory, so its value fields
                // hold the defaults set by this class's initializers.
                var tabledata = (TableItemRefShapeLine)Table.CreateItem();

                // create only not value types
                tabledata.fadeOut = new FadeOutRef(this);
                // The template's sub-objects are created bound to this item so that CopyTo below
                // finds them. A null sub-object in the template would be skipped, and this item
                // would keep its old values.
                tabledata.curveParameterForMainLine = new CurveParameterRef(this);
                tabledata.goreDataForMainLine = new GoreDataRef(this);
                tabledata.narrowing = new NarrowingRef(this);
                tabledata.widening = new WideningRef(this);

                // take over the other values
                var itemColorToReset = ItemColor;
                // CopyTo without the key runs every value through this item's setters. Each
                // differing field therefore records a task and raises an event, while the key
                // stays unchanged. CopyTo also overwrites ItemColor with the template's color,
                // which is why the color was captured first.
                tabledata.CopyTo(this);
                // Restoring goes through the setter. If the template color differed, the reset and
                // the restore leave two color tasks behind and the final color equals the one
                // captured before.
                ItemColor = itemColorToReset;
            }
        }

        /// <summary>
        /// The rasterize information.
        /// </summary>
        public IRasterizeInformation RasterizeInformation =>
            rasterizeInformation ?? (rasterizeInformation = new RasterizeInformation());

        /// <summary>
        /// The copy to.
        /// </summary>
        /// <param name="item">
        /// The target item.
        /// </param>
        /// <param name="withKey">
        /// The with key. Default is <c>false</c>.
        /// </param>
        public override void CopyTo(ITableItemRefBase item, bool withKey = false)
        {
            // Casts to this class, so passing another ITableItemRefBase implementation throws
            // InvalidCastException.
            CopyTo((TableItemRefShapeLine)item, withKey);
        }

        /// <summary>
        /// The copy to.
        /// </summary>
        /// <param name="targetItem">
        /// The target item.
        /// </param>
        /// <param name="withKey">
        /// The with key. Default is <c>false</c>.
        /// </param>
        public void CopyTo(TableItemRefShapeLine targetItem, bool withKey = false)
        {
            // Base fields are copied first, including the key when withKey is true. This class's
            // fields then go through the target's public setters. The target records undo tasks,
            // updates usage tables and raises events as if it had been edited by hand.
            base.CopyTo(targetItem, withKey);

            // Going through the setter reports module usage for the target when the element
            // differs.
            targetItem.BindOffKnittingElement = bindOffKnittingElement;
            targetItem.LineHandKnittingXInStitches = lineHandKnittingXInStitches;
            targetItem.LineHandKnittingYInCourses = lineHandKnittingYInCourses;
            targetItem.LineSteppingXInStitches = lineSteppingXInStitches;
            targetItem.LineSteppingYInStitches = lineSteppingYInStitches;
            targetItem.LineSizeXInCm = lineSizeXInCm;
            targetItem.LineSizeYInCm = lineSizeYInCm;
            targetItem.LineSizeXInStitches = lineSizeXInStitches;
            targetItem.LineSizeYInStitches = lineSizeYInStitches;
            targetItem.ShapeCurveTypeForMainLine = shapeCurveTypeForMainLine;
            targetItem.SteppingFactor = steppingFactor;
            targetItem.IsSteppingFactorFixedForSubLine = isSteppingFactorFixedForSubLine;
            targetItem.SteppingFactorHandKnitting = steppingFactorHandKnitting;
            targetItem.GroupFactor = groupFactor;
            targetItem.GroupFactorId = groupFactorId;
            targetItem.IsGoreKnitting = isGoreKnitting;
            targetItem.IsEndRowCompensationRow = isEndRowCompensationRow;
            targetItem.IsHandKnittingSuppressFirstYForSubLine = isHandKnittingSuppressFirstYForSubLine;
            targetItem.IsHandKnittingSubstitutionRowForSubLine = isHandKnittingSubstitutionRowForSubLine;
            targetItem.IsHorizontalAlwaysToOriginForMainLine = isHorizontalAlwaysToOriginForMainLine;
            targetItem.IsInsertedByBindOffForSubLine = isInsertedByBindOffForSubLine;
            targetItem.IsDynamicLineFunction = isDynamicLineFunction;
            targetItem.IsStartForMainLine = isStartForMainLine;
            targetItem.IsStitchDensityTransitionForSubLine = isStitchDensityTransitionForSubLine;
            targetItem.IsRowForOddNumberedWidthForMainLine = isRowForOddNumberedWidthForMainLine;
            targetItem.IsVerticalAlwaysToOriginForMainLine = isVerticalAlwaysToOriginForMainLine;
            targetItem.LineLocationForMainLine = lineLocationForMainLine;
            // The target's function-type setter derives IsMultiStep. The explicit IsMultiStep
            // assignment further down then overwrites it with this item's flag, so the copy
            // matches the source even where the flag and the type disagree.
            targetItem.ShapeLineFunctionType = shapeLineFunctionType;
            targetItem.LineSteppingRemainingXInStitches = lineSteppingRemainingXInStitches;
            targetItem.LineSteppingRemainingYInStitches = lineSteppingRemainingYInStitches;
            targetItem.ShapeLineMirroredKey = shapeLineMirroredKey;
            // ToArray gives the target its own array, and the setter wraps it in a new list, so
            // source and target never share the list. The setter has no equality check, so this
            // line records a task on every copy.
            targetItem.ShapeMarkKeys = shapeMarkKeys.ToArray();
            targetItem.StitchDensityKey = stitchDensityKey;
            targetItem.StitchLengthBorderWidthFront = stitchLengthBorderWidthFront;
            targetItem.StitchLengthBorderWidthRear = stitchLengthBorderWidthRear;
            targetItem.StitchLengthBorderKeyFront = stitchLengthBorderKeyFront;
            targetItem.StitchLengthBorderKeyRear = stitchLengthBorderKeyRear;
            targetItem.IsMultiStep = isMultiStep;
            // The color is cloned rather than shared, so later changes to the source color do not
            // reach the target.
            targetItem.ItemColor = itemColor.PhxClone();
            targetItem.IsCompletionLine = isCompletionLine;
            // This flag goes through its silent setter, so only the target table's modified flag
            // reflects it.
            targetItem.IsImitatedNeckProcessingOnlyGKS2_1 = isImitatedNeckProcessingOnlyGKS2_1;
            targetItem.Description = description;

            /*Behaviours, targetItem.Description*/
            curveParameterForMainLine?.CopyTo(targetItem.CurveParameterForMainLine);
            // Each sub-object is copied only when it exists here. Reading the target's property
            // creates a target object when needed. Target sub-objects with no counterpart here
            // keep their values.
            goreDataForMainLine?.CopyTo(targetItem.GoreDataForMainLine);
            fadeOut?.CopyTo(targetItem.FadeOut);

            /*Stepping*/
            narrowing?.CopyTo(targetItem.Narrowing);
            // The stepping sub-objects follow the same rule, and the stepping preset is included.
            widening?.CopyTo(targetItem.Widening);
            steppingPreset?.CopyTo(targetItem.SteppingPreset);
            multiStepNarrowing?.CopyTo(targetItem.MultiStepNarrowing);
            multiStepWidening?.CopyTo(targetItem.MultiStepWidening);
            // The in-memory calculation copies travel with the copy too, although Save never
            // writes them.
            multiStepNarrowingForCalculation?.CopyTo(targetItem.MultiStepNarrowingForCalculation);
            multiStepWideningForCalculation?.CopyTo(targetItem.MultiStepWideningForCalculation);

            /*targetItem.RasterizeInformation ... not used*/
        }

        /// <summary>
        /// The CopyBehaviourTo.
        /// </summary>
        /// <param name="targetItem">The target item.</param>
        public void CopyBehaviourTo(ITableItemRefShapeLine targetItem)
        {
            /*Behaviours*/
            targetItem.IsCompletionLine = isCompletionLine;
            // Four flags are copied, the completion flag among them, while IsBehaviourDefined
            // tests only the start, vertical and horizontal flags.
            targetItem.IsStartForMainLine = isStartForMainLine;
            targetItem.IsVerticalAlwaysToOriginForMainLine = isVerticalAlwaysToOriginForMainLine;
            targetItem.IsHorizontalAlwaysToOriginForMainLine = isHorizontalAlwaysToOriginForMainLine;
        }

        /// <summary>
        /// Gets a value indicating whether is behaviour defined.
        /// </summary>
        public bool IsBehaviourDefined => isStartForMainLine || isVerticalAlwaysToOriginForMainLine || isHorizontalAlwaysToOriginForMainLine;

        /// <summary>
        /// The CopySteppingsTo.
        /// </summary>
        /// <param name="targetItem">The target item.</param>
        public void CopySteppingsTo(ITableItemRefShapeLine targetItem)
        {
            // IsMultiStep is not copied here. The target derives it from the function type in its
            // setter, so it follows the copied type.
            targetItem.ShapeCurveTypeForMainLine = shapeCurveTypeForMainLine;
            targetItem.ShapeLineFunctionType = shapeLineFunctionType;
            targetItem.IsDynamicLineFunction = isDynamicLineFunction;

            // Only the narrowing look is transferred. Both Narrowing reads create their objects
            // lazily if they do not exist yet.
            targetItem.Narrowing.ShapeNarrowingLook = Narrowing.ShapeNarrowingLook;

            targetItem.LineSteppingXInStitches = lineSteppingXInStitches;
            targetItem.LineSteppingYInStitches = lineSteppingYInStitches;

            // The stepping factor is copied before the fixed-for-sub-line flag and the remaining
            // pair, but each setter is independent, so the order has no effect on the values.
            targetItem.SteppingFactor = steppingFactor;

            targetItem.IsSteppingFactorFixedForSubLine = isSteppingFactorFixedForSubLine;
            targetItem.LineSteppingRemainingXInStitches = lineSteppingRemainingXInStitches;
            targetItem.LineSteppingRemainingYInStitches = lineSteppingRemainingYInStitches;

            // Sizes and hand-knitting values are copied as in CopyCoordinatesTo, which makes this
            // method cover a superset of the coordinate copy.
            targetItem.LineSizeXInStitches = lineSizeXInStitches;
            targetItem.LineSizeYInStitches = lineSizeYInStitches;
            targetItem.LineSizeXInCm = lineSizeXInCm;
            targetItem.LineSizeYInCm = lineSizeYInCm;
            targetItem.LineHandKnittingXInStitches = lineHandKnittingXInStitches;
            targetItem.LineHandKnittingYInCourses = lineHandKnittingYInCourses;

            // The hand-knitting stepping factor and both hand-knitting sub-line flags are copied
            // together.
            targetItem.SteppingFactorHandKnitting = steppingFactorHandKnitting;
            targetItem.IsHandKnittingSuppressFirstYForSubLine = isHandKnittingSuppressFirstYForSubLine;
            targetItem.IsHandKnittingSubstitutionRowForSubLine = isHandKnittingSubstitutionRowForSubLine;

            // Grouping and gore settings go along with the stepping.
            targetItem.GroupFactor = groupFactor;
            targetItem.GroupFactorId = groupFactorId;
            targetItem.IsGoreKnitting = isGoreKnitting;

            // The remaining sub-line and row flags are copied, the odd-width row flag of the main
            // line included.
            targetItem.IsInsertedByBindOffForSubLine = isInsertedByBindOffForSubLine;
            targetItem.IsEndRowCompensationRow = isEndRowCompensationRow;
            targetItem.IsStitchDensityTransitionForSubLine = isStitchDensityTransitionForSubLine;
            targetItem.IsRowForOddNumberedWidthForMainLine = isRowForOddNumberedWidthForMainLine;

            // Of the multi-step narrowing only its curve parameters are passed on, and only when
            // this item has one.
            multiStepNarrowing?.CopyCurveParameterTo(targetItem.MultiStepNarrowing);

            curveParameterForMainLine?.CopyTo(targetItem.CurveParameterForMainLine);
            // The stepping preset is copied whole, unlike in CopyAttributesTo, which leaves it
            // out.
            steppingPreset?.CopyTo(targetItem.SteppingPreset);
        }

        /// <summary>
        /// The CopyCoordinatesTo.
        /// </summary>
        /// <param name="targetItem">The target item.</param>
        public void CopyCoordinatesTo(ITableItemRefShapeLine targetItem)
        {
            // Copies only the stepping, size and hand-knitting pairs. The remaining stepping, the
            // factors and the flags are left to CopySteppingsTo.
            targetItem.LineSteppingXInStitches = lineSteppingXInStitches;
            targetItem.LineSteppingYInStitches = lineSteppingYInStitches;
            targetItem.LineSizeXInStitches = lineSizeXInStitches;
            targetItem.LineSizeYInStitches = lineSizeYInStitches;
            targetItem.LineSizeXInCm = lineSizeXInCm;
            targetItem.LineSizeYInCm = lineSizeYInCm;
            targetItem.LineHandKnittingXInStitches = lineHandKnittingXInStitches;
            targetItem.LineHandKnittingYInCourses = lineHandKnittingYInCourses;
        }

        /// <summary>
        /// The CopyAttributesTo.
        /// </summary>
        /// <param name="targetItem">The target item.</param>
        public void CopyAttributesTo(ITableItemRefShapeLine targetItem)
        {
            // Copies flags, types, the bind-off element, the sub-objects of narrowing, widening
            // and fade-out, and the stitch length border data. Sizes, steppings and the stepping
            // preset are not copied.
            targetItem.IsCompletionLine = isCompletionLine;
            targetItem.IsGoreKnitting = isGoreKnitting;
            targetItem.ShapeCurveTypeForMainLine = shapeCurveTypeForMainLine;
            targetItem.ShapeLineFunctionType = shapeLineFunctionType;
            // Reports module usage for the target as in CopyTo.
            targetItem.BindOffKnittingElement = bindOffKnittingElement;
            narrowing?.CopyTo(targetItem.Narrowing);
            widening?.CopyTo(targetItem.Widening);
            fadeOut?.CopyTo(targetItem.FadeOut);
            // The multi-step parts use their own CopyAttributesTo, so only their attribute subset
            // moves. Narrowing, widening and fade-out above are copied whole.
            multiStepNarrowing?.CopyAttributesTo(targetItem.MultiStepNarrowing);
            multiStepWidening?.CopyAttributesTo(targetItem.MultiStepWidening);
            targetItem.StitchLengthBorderWidthFront = stitchLengthBorderWidthFront;
            targetItem.StitchLengthBorderWidthRear = stitchLengthBorderWidthRear;
            // The target's key setters report stitch density table usage for the front and rear
            // keys.
            targetItem.StitchLengthBorderKeyFront = stitchLengthBorderKeyFront;
            targetItem.StitchLengthBorderKeyRear = stitchLengthBorderKeyRear;
            targetItem.IsDynamicLineFunction = isDynamicLineFunction;
        }

        #endregion

        #region Hook methods for notifying about change

        /// <summary>
        /// The init item color per key.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            // Same rule as the Key setter: a key-derived color only fills an Empty color and never
            // replaces one.
            if (itemColor == DataColor.Empty)
            {
                itemColor = Key.ToColor();
            }
        }

        /// <summary>
        /// The fire table item changed event.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Base-class property tags are translated by member name.
            // TableItemRefShapeLineProperties must contain a member with the same name, or
            // Enum.Parse throws ArgumentException.
            FireTableItemChangedEvent((TableItemRefShapeLineProperties)Enum.Parse(typeof(TableItemRefShapeLineProperties), property.ToString()));
        }

        /// <summary>
        /// The fire table item changed event.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        protected override void FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties property)
        {
            // Tags from the position-info base class take the same name-based translation into the
            // shape-line enum.
            FireTableItemChangedEvent((TableItemRefShapeLineProperties)Enum.Parse(typeof(TableItemRefShapeLineProperties), property.ToString()));
        }

        /// <summary>
        /// The fire table item changed event.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        protected override void FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties property)
        {
            // Tags from the line base class are mapped the same way, so every change, wherever it
            // is declared, reaches subscribers as a shape-line property.
            FireTableItemChangedEvent((TableItemRefShapeLineProperties)Enum.Parse(typeof(TableItemRefShapeLineProperties), property.ToString()));
        }

        /// <summary>
        /// The fire table item changed event.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        private void FireTableItemChangedEvent(TableItemRefShapeLineProperties property)
        {
            // Subscribers are notified first. After that, a modify message for the fabric piece is
            // published unless a load or clone is active.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefShapeLineProperties>(property));

            // publish data model modified message
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                // SteppingPreset changes do not publish the modify message.
                if (property != TableItemRefShapeLineProperties.SteppingPreset)
                {
                    // With no parent table the message carries null as the fabric piece.
                    EventAggregator.MultiPublish(
                        new TableItemModifyMessage(Table?.SingleShape.TableItemFabricPiece));
                }
            }
        }

        #endregion

        #region IDataContractRef

        /// <summary>
        /// Process the Transaction data.
        /// </summary>
        /// <param name="dataTaskRef">
        /// The data task ref.
        /// </param>
        /// <param name="processType">
        /// The process type.
        /// </param>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own tasks first, with the same task object.
            base.Process(dataTaskRef, processType);

            // process all items for this row
            var property = dataTaskRef.Property;
            // Tasks tagged with other enum types are left to the base call above.
            if (property is TableItemRefShapeLineProperties)
            {
                // Each case casts the task to IDataTaskRef<T>, using the T that was used when the
                // task was added. Undo takes OldValue and anything else takes NewValue, and the
                // value goes back through the public setter.
                switch ((TableItemRefShapeLineProperties)property)
                {
                    // The grading point and position properties are not declared in this class but
                    // are restored through their setters here under shape-line tags.
                    case TableItemRefShapeLineProperties.GradingPointKey:
                        GradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.AbsolutePositionInCm:
                        AbsolutePositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.Description:
                        // The string setter turns a null value back into an empty string, so undo
                        // cannot put null into the description.
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.AbsolutePositionInternalInCm:
                        AbsolutePositionInternalInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LastAbsolutePositionInCm:
                        LastAbsolutePositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.TargetPositionInCm:
                        TargetPositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsAbsolutePositionXFixedAllSizes:
                        IsAbsolutePositionXFixedAllSizes = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsAbsolutePositionYFixedAllSizes:
                        IsAbsolutePositionYFixedAllSizes = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsAbsolutePositionXMovedInternal:
                        IsAbsolutePositionXMovedInternal = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsAbsolutePositionYMovedInternal:
                        IsAbsolutePositionYMovedInternal = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.ItemColor:
                        // Restoring the color through the setter records and raises as usual. The
                        // Key setter's color rule is not involved here.
                        ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsCompletionLine:
                        IsCompletionLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.BindOffKnittingElement:
                        // The nullable cast matters: a task recorded for UnionKeKeyOrId? cannot be
                        // read as the non-nullable type. The setter also updates module usage on
                        // undo.
                        BindOffKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineHandKnittingXInStitches:
                        LineHandKnittingXInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineHandKnittingYInCourses:
                        LineHandKnittingYInCourses = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSizeXInCm:
                        LineSizeXInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSizeYInCm:
                        LineSizeYInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSteppingXInStitches:
                        LineSteppingXInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSteppingYInStitches:
                        LineSteppingYInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSizeXInStitches:
                        LineSizeXInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSizeYInStitches:
                        LineSizeYInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.ShapeCurveTypeForMainLine:
                        ShapeCurveTypeForMainLine = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeCurveType>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeCurveType>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.SteppingFactor:
                        SteppingFactor = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.SteppingFactorHandKnitting:
                        SteppingFactorHandKnitting = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.GroupFactor:
                        GroupFactor = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.GroupFactorId:
                        GroupFactorId = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsSteppingFactorFixedForSubLine:
                        IsSteppingFactorFixedForSubLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsGoreKnitting:
                        IsGoreKnitting = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsEndRowCompensationRow:
                        IsEndRowCompensationRow = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsHandKnittingSuppressFirstYForSubLine:
                        IsHandKnittingSuppressFirstYForSubLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsHandKnittingSubstitutionRowForSubLine:
                        IsHandKnittingSubstitutionRowForSubLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsHorizontalAlwaysToOriginForMainLine:
                        IsHorizontalAlwaysToOriginForMainLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsInsertedByBindOffForSubLine:
                        IsInsertedByBindOffForSubLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsDynamicLineFunction:
                        IsDynamicLineFunction = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsStartForMainLine:
                        IsStartForMainLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsStitchDensityTransitionForSubLine:
                        IsStitchDensityTransitionForSubLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsRowForOddNumberedWidthForMainLine:
                        IsRowForOddNumberedWidthForMainLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsVerticalAlwaysToOriginForMainLine:
                        IsVerticalAlwaysToOriginForMainLine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineLocationForMainLine:
                        LineLocationForMainLine = processType == ProcessType.Undo ? ((IDataTaskRef<LineLocation>)dataTaskRef).OldValue : ((IDataTaskRef<LineLocation>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.ShapeLineFunctionType:
                        // Undo or redo of the function type runs the setter, which sets
                        // IsMultiStep again. The separate IsMultiStep task may then find the flag
                        // already at its target value and do nothing.
                        ShapeLineFunctionType = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeLineFunctionType>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeLineFunctionType>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSteppingRemainingXInStitches:
                        LineSteppingRemainingXInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.LineSteppingRemainingYInStitches:
                        LineSteppingRemainingYInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.ShapeLineMirroredKey:
                        ShapeLineMirroredKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.ShapeMarkKeys:
                        // Mark keys were recorded as Key16 arrays, and the setter rebuilds the
                        // list from the restored array.
                        ShapeMarkKeys = processType == ProcessType.Undo ? ((IDataTaskRef<Key16[]>)dataTaskRef).OldValue : ((IDataTaskRef<Key16[]>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.StitchDensityKey:
                        StitchDensityKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.StitchLengthBorderWidthFront:
                        StitchLengthBorderWidthFront = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.StitchLengthBorderWidthRear:
                        StitchLengthBorderWidthRear = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.StitchLengthBorderKeyFront:
                        // Restoring a border key through its setter also updates stitch density
                        // usage in the matching direction.
                        StitchLengthBorderKeyFront = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.StitchLengthBorderKeyRear:
                        StitchLengthBorderKeyRear = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefShapeLineProperties.IsMultiStep:
                        // The private IsMultiStep setter is reachable here, so a multi-step task
                        // is restored independently of the function type.
                        IsMultiStep = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    default:
                        // A shape-line tag without a case throws ArgumentOutOfRangeException. Tags
                        // used only for events, such as Narrowing, are not recorded as tasks by
                        // this class.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region Reading and writing (XMage v6)

        /// <summary>
        /// Saves data in PIC and other formats.
        /// </summary>
        /// <param name="schema">
        /// Used for saving version specific element names and attributes.
        /// </param>
        /// <param name="targetNode">
        /// The target node to save the item.
        /// </param>
        /// <returns>
        /// Returns the saved item node.
        /// </returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema yields the layout version for this dataset. -1 means the dataset is not
            // part of the target format, and the method then returns null without touching the
            // node.
            var version = schema[(Enum)StorageDataIdentifier.dataset013];
            if (version != -1)
            {
                // The version is written first as attribute v, so Load can pick the matching
                // branch.
                targetNode.SetAttributeValue(XTagNames.v, version);

                switch (version)
                {
                    // Only layout 7 is writable. Every other version throws
                    // VersionNotFoundException naming this type.
                    case 7:
                        // isImitatedNeckProcessingOnlyGKS2_1 was never stored.
                        if (bindOffKnittingElement.HasValue)
                        {
                            // q0 is written only when an element is attached, so null is stored as
                            // an absent attribute.
                            targetNode.SetAttributeValue(XTagNames.q0, bindOffKnittingElement);
                        }

                        // X and Y are packed into one Position attribute. The pair is skipped only
                        // when the whole pair equals Position<double>.Empty, so one non-empty axis
                        // writes both values.
                        var lineHandKnitting = new Position<double>(lineHandKnittingXInStitches, lineHandKnittingYInCourses);
                        if (lineHandKnitting != Position<double>.Empty)
                        {
                            targetNode.SetAttributeValue(XTagNames.s7, lineHandKnitting);
                        }

                        // The centimetre size pair follows the same rule under s6.
                        var lineSizeInCm = new Position<double>(lineSizeXInCm, lineSizeYInCm);
                        if (lineSizeInCm != Position<double>.Empty)
                        {
                            targetNode.SetAttributeValue(XTagNames.s6, lineSizeInCm);
                        }

                        // The stepping pair goes to s2 under the same packing rule, using the
                        // integer Position type.
                        var lineStepping = new Position<int>(lineSteppingXInStitches, lineSteppingYInStitches);
                        if (lineStepping != Position<int>.Empty)
                        {
                            targetNode.SetAttributeValue(XTagNames.s2, lineStepping);
                        }

                        // The size in stitches is written to s5.
                        var lineSize = new Position<int>(lineSizeXInStitches, lineSizeYInStitches);
                        if (lineSize != Position<int>.Empty)
                        {
                            targetNode.SetAttributeValue(XTagNames.s5, lineSize);
                        }

                        // The remaining stepping pair is written to s4. Load splits it back into
                        // the two remaining fields.
                        var lineSteppingRemaining = new Position<int>(lineSteppingRemainingXInStitches, lineSteppingRemainingYInStitches);
                        if (lineSteppingRemaining != Position<int>.Empty)
                        {
                            targetNode.SetAttributeValue(XTagNames.s4, lineSteppingRemaining);
                        }

                        // An Undefined curve type is left out, and Load then keeps the field's
                        // current value.
                        if (shapeCurveTypeForMainLine != ShapeCurveType.Undefined)
                        {
                            targetNode.SetAttributeValue(XTagNames.s0, shapeCurveTypeForMainLine);
                        }

                        if (steppingFactor != 1)
                        {
                            // Stored as an int, so the attribute holds the plain number that
                            // ushort.TryParse reads back.
                            targetNode.SetAttributeValue(XTagNames.s3, (int)steppingFactor);
                        }

                        if (isSteppingFactorFixedForSubLine)
                        {
                            // Each boolean from here on is written only when true, so a missing
                            // attribute loads as the field default false.
                            targetNode.SetAttributeValue(XTagNames.m2, isSteppingFactorFixedForSubLine);
                        }

                        if (steppingFactorHandKnitting != 1)
                        {
                            // Hand-knitting stepping factor 1 is the initializer and is skipped.
                            targetNode.SetAttributeValue(XTagNames.s8, (int)steppingFactorHandKnitting);
                        }

                        if (groupFactor != 1)
                        {
                            // Group factor 1 is skipped, matching the initializer.
                            targetNode.SetAttributeValue(XTagNames.r0, (int)groupFactor);
                        }

                        if (groupFactorId != 0)
                        {
                            // Group factor id 0 is skipped, matching the default of the field.
                            targetNode.SetAttributeValue(XTagNames.r1, (int)groupFactorId);
                        }

                        if (isGoreKnitting)
                        {
                            targetNode.SetAttributeValue(XTagNames.m0, isGoreKnitting);
                        }

                        if (isEndRowCompensationRow)
                        {
                            targetNode.SetAttributeValue(XTagNames.p2, isEndRowCompensationRow);
                        }

                        if (isHandKnittingSuppressFirstYForSubLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.s9, isHandKnittingSuppressFirstYForSubLine);
                        }

                        if (isHandKnittingSubstitutionRowForSubLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.s10, isHandKnittingSubstitutionRowForSubLine);
                        }

                        if (isHorizontalAlwaysToOriginForMainLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.u9, isHorizontalAlwaysToOriginForMainLine);
                        }

                        if (isInsertedByBindOffForSubLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.m9, isInsertedByBindOffForSubLine);
                        }

                        if (isStartForMainLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.u5, isStartForMainLine);
                        }

                        if (isStitchDensityTransitionForSubLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.u4, isStitchDensityTransitionForSubLine);
                        }

                        if (isVerticalAlwaysToOriginForMainLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.u8, isVerticalAlwaysToOriginForMainLine);
                        }

                        if (isRowForOddNumberedWidthForMainLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.u10, isRowForOddNumberedWidthForMainLine);
                        }

                        // The location is written whatever its value.
                        if (true /* lineLocationForMainLine != LineLocation.UnknownShapeLineLocation: other version */)
                        {
                            targetNode.SetAttributeValue(XTagNames.s1, lineLocationForMainLine);
                        }

                        if (shapeLineFunctionType != ShapeLineFunctionType.WithoutFunction)
                        {
                            // WithoutFunction is skipped. Layout 5 treats an absent r2 as no
                            // stored behavior and sets the dynamic flag.
                            targetNode.SetAttributeValue(XTagNames.r2, shapeLineFunctionType);
                        }

                        if (shapeLineMirroredKey.Key != 0)
                        {
                            // Keys whose numeric Key is 0 are treated as unset and skipped. The
                            // numeric Key is written as int.
                            targetNode.SetAttributeValue(XTagNames.u3, (int)shapeLineMirroredKey.Key);
                        }

                        if (shapeMarkKeys.Count > 0)
                        {
                            // Mark keys are joined with commas. Load splits them on ',' with
                            // ArrayExtension.TryParse and rebuilds the list.
                            targetNode.SetAttributeValue(XTagNames.p3, shapeMarkKeys.ToArray().ToString(','));
                        }

                        if (stitchDensityKey.Key != 0)
                        {
                            // A zero stitch density key is skipped like the mirrored key.
                            targetNode.SetAttributeValue(XTagNames.u6, (int)stitchDensityKey.Key);
                        }

                        if (stitchLengthBorderWidthFront != null)
                        {
                            // Nullable widths and keys are written only when set, and Load treats
                            // an absent attribute as null.
                            targetNode.SetAttributeValue(XTagNames.t0, stitchLengthBorderWidthFront);
                        }

                        if (stitchLengthBorderWidthRear != null)
                        {
                            targetNode.SetAttributeValue(XTagNames.t1, stitchLengthBorderWidthRear);
                        }

                        if (stitchLengthBorderKeyFront != null)
                        {
                            targetNode.SetAttributeValue(XTagNames.t2, stitchLengthBorderKeyFront);
                        }

                        if (stitchLengthBorderKeyRear != null)
                        {
                            targetNode.SetAttributeValue(XTagNames.t3, stitchLengthBorderKeyRear);
                        }

                        if (isMultiStep)
                        {
                            // The multi-step flag is stored, not recomputed from r2 on load.
                            targetNode.SetAttributeValue(XTagNames.y0, isMultiStep);
                        }

                        if (itemColor != DataColor.Empty)
                        {
                            // Stored as hex text. Load rebuilds it with the DataColor string
                            // constructor.
                            targetNode.SetAttributeValue(XTagNames.y1, itemColor.ToHex());
                        }

                        if (isCompletionLine)
                        {
                            targetNode.SetAttributeValue(XTagNames.y2, isCompletionLine);
                        }

                        if (isDynamicLineFunction)
                        {
                            targetNode.SetAttributeValue(XTagNames.y3, isDynamicLineFunction);
                        }

                        if (!string.IsNullOrEmpty(description))
                        {
                            // Null and empty descriptions are both skipped.
                            targetNode.SetAttributeValue(XTagNames.y4, description);
                        }

                        /*Behaviours (and description)*/
                        if (curveParameterForMainLine != null)
                        {
                            // Each existing sub-object writes itself into its own child element
                            // named by its tag. Objects that were never created write nothing.
                            targetNode.Add(
                                curveParameterForMainLine.Save(
                                    schema,
                                    new YElement(XTagNames.c.ToString())));
                        }

                        if (goreDataForMainLine != null)
                        {
                            targetNode.Add(
                                goreDataForMainLine.Save(
                                    schema,
                                    new YElement(XTagNames.g.ToString())));
                        }

                        if (fadeOut != null)
                        {
                            targetNode.Add(
                                fadeOut.Save(
                                    schema,
                                    new YElement(XTagNames.f.ToString())));
                        }

                        /*Shape steppings*/
                        if (narrowing != null)
                        {
                            // Stepping sub-objects follow the same rule.
                            targetNode.Add(
                                narrowing.Save(
                                    schema,
                                    new YElement(XTagNames.n.ToString())));
                        }

                        if (widening != null)
                        {
                            targetNode.Add(
                                widening.Save(
                                    schema,
                                    new YElement(XTagNames.i.ToString())));
                        }

                        if (steppingPreset != null)
                        {
                            targetNode.Add(
                                steppingPreset.Save(
                                    schema,
                                    new YElement(XTagNames.s.ToString())));
                        }

                        // Only the persisted multi-step objects are saved. The calculation copies
                        // and RasterizeInformation are not written.
                        if (multiStepNarrowing != null)
                        {
                            targetNode.Add(
                                multiStepNarrowing.Save(
                                    schema,
                                    new YElement(XTagNames.nm.ToString())));
                        }

                        if (multiStepWidening != null)
                        {
                            targetNode.Add(
                                multiStepWidening.Save(
                                    schema,
                                    new YElement(XTagNames.wm.ToString())));
                        }

                        break;
                    default:
                        // The message carries the type name and the requested version for
                        // diagnosis.
                        throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
                }

                // base classes
                targetNode.Add(base.Save(schema, new YElement(XTagNames.pil.ToString())));

                // The base-class data has already been appended as a pil child, which Load hands
                // to base.Load.
                return targetNode;
            }

            // Null tells the caller nothing was written for this item.
            return null;
        }

        /// <summary>
        /// Loads data from PIC and other formats.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <returns>
        /// The load data, otherwise <c>false</c>/.
        /// </returns>
        public override bool Load(YElement node)
        {
            // Fields are assigned directly instead of through setters, so loading records no undo
            // tasks and raises no property events. It also skips the usage updates that the
            // BindOffKnittingElement and stitch length key setters perform. Sub-objects are
            // reached through their lazy properties.
            var version = node.VersionAttribute();
            XTagNames tagName;
            bool hasSpecialBehaviorStored;

            // Layouts 5, 6 and 7 each have their own branch. Any other value reports
            // VersionUnsupported and returns false.
            switch (version)
            {
                case 5:

                    #region Version 5

                    // Records whether an r2 value was accepted, which decides below how
                    // isDynamicLineFunction is derived.
                    hasSpecialBehaviorStored = false;
                    foreach (var attribute in node.Attributes())
                    {
                        // Attribute names match the tag enum case-insensitively. In this branch,
                        // names outside the enum are skipped without any report.
                        if (Enum.TryParse(attribute.Name.LocalName, true, out tagName))
                        {
                            switch (tagName)
                            {
                                case XTagNames.v: //// Version
                                case XTagNames.m3: ////  shapeLineGradingPointKey
                                case XTagNames.n8: ////  narrowingNumberOfNarrowingsDivider
                                case XTagNames.n9: ////  narrowingApplyToEveryWidthAndSubSection
                                    // The version, grading point key and two narrowing tags are
                                    // skipped without a warning.
                                    continue;

                                case XTagNames.s0: ////   shapeCurveTypeForMainLine
                                    // On failure Enum.TryParse sets the field to its type default,
                                    // not to its previous value.
                                    if (!Enum.TryParse(attribute.Value, out shapeCurveTypeForMainLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.s1:
                                    // lineLocationForMainLine
                                    if (!Enum.TryParse(attribute.Value, out lineLocationForMainLine))
                                    {
                                        // The error text adds the rejected value and the expected
                                        // enum type.
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue, attribute.Value + " <> " + typeof(LineLocation));
                                    }

                                    continue;
                                case XTagNames.s2:
                                    // Parsed into a local first, so a malformed pair leaves both
                                    // fields untouched.
                                    Position<int> lineSteppingInStitches;

                                    // lineStepping
                                    if (!Position<int>.TryParse(attribute.Value, out lineSteppingInStitches))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    lineSteppingXInStitches = lineSteppingInStitches.X;
                                    lineSteppingYInStitches = lineSteppingInStitches.Y;
                                    continue;
                                case XTagNames.s3:
                                    // steppingFactor
                                    if (!ushort.TryParse(attribute.Value, out steppingFactor))
                                    {
                                        // ushort.TryParse sets the out field to 0 on failure. A
                                        // malformed s3 therefore leaves steppingFactor at 0 rather
                                        // than the initializer 1, while an error is reported.
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;

                                case XTagNames.s4:
                                    // The remaining stepping pair is also parsed into a local, so
                                    // a bad value keeps both fields.
                                    Position<int> lineSteppingRemainingInStitches;
                                    // lineSteppingRemaining
                                    if (!Position<int>.TryParse(attribute.Value, out lineSteppingRemainingInStitches))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    lineSteppingRemainingXInStitches = lineSteppingRemainingInStitches.X;
                                    lineSteppingRemainingYInStitches = lineSteppingRemainingInStitches.Y;
                                    continue;

                                case XTagNames.s5:
                                    Position<int> lineSizeInStitches;
                                    if (!Position<int>.TryParse(attribute.Value, out lineSizeInStitches))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    lineSizeXInStitches = lineSizeInStitches.X;
                                    lineSizeYInStitches = lineSizeInStitches.Y;
                                    continue;
                                case XTagNames.s6:
                                    Position<double> lineSizeInCm;
                                    if (!Position<double>.TryParse(attribute.Value, out lineSizeInCm))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    lineSizeXInCm = lineSizeInCm.X;
                                    lineSizeYInCm = lineSizeInCm.Y;
                                    continue;
                                case XTagNames.s7:
                                    Position<double> lineHandKnitting;
                                    if (!Position<double>.TryParse(attribute.Value, out lineHandKnitting))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    lineHandKnittingXInStitches = lineHandKnitting.X;
                                    lineHandKnittingYInCourses = lineHandKnitting.Y;
                                    continue;
                                case XTagNames.s8:
                                    // steppingFactorHandKnitting
                                    if (!ushort.TryParse(attribute.Value, out steppingFactorHandKnitting))
                                    {
                                        // As with s3, a malformed s8 sets the hand-knitting factor
                                        // to 0.
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.s9:
                                    // isHandKnittingSuppressFirstYForSubLine
                                    if (!bool.TryParse(attribute.Value, out isHandKnittingSuppressFirstYForSubLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.s10:
                                    // isHandKnittingSubstitutionRowForSubLine
                                    if (!bool.TryParse(attribute.Value, out isHandKnittingSubstitutionRowForSubLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.r0:
                                    // groupFactor
                                    if (!ushort.TryParse(attribute.Value, out groupFactor))
                                    {
                                        // A malformed r0 sets the group factor to 0, below its
                                        // initializer 1.
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.r1:
                                    // groupFactorId
                                    if (!ushort.TryParse(attribute.Value, out groupFactorId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.r2:
                                    // shapeLineFunction
                                    if (Enum.TryParse(attribute.Value, out shapeLineFunctionType))
                                    {
                                        // A parsed function type counts as stored behavior.
                                        hasSpecialBehaviorStored = true;
                                        continue;
                                    }

                                    // The literal Undefined maps to WithoutFunction with the
                                    // dynamic flag set. It also marks behavior as stored, and the
                                    // derivation after the loop then sets the flag to false for
                                    // WithoutFunction.
                                    if (attribute.Value == "Undefined")
                                    {
                                        shapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                        isDynamicLineFunction = true;
                                        hasSpecialBehaviorStored = true;
                                        continue;
                                    }

                                    // Any other unknown value reports an error. Enum.TryParse has
                                    // already set the field to its default.
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);

                                    continue;
                                case XTagNames.q0:
                                    // bindOffKnittingElement
                                    UnionKeKeyOrId bindOffKnittingElementOrKey;
                                    // Parsed into a local, so the nullable field stays as it was
                                    // on failure.
                                    if (!UnionKeKeyOrId.TryParse(attribute.Value, out bindOffKnittingElementOrKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    bindOffKnittingElement = bindOffKnittingElementOrKey;
                                    continue;
                                case XTagNames.t0:
                                    // stitchLengthBorderWidthFront
                                    ushort stitchLengthBorderWidthFrontValue;
                                    // The width is parsed into a local and only then assigned, so
                                    // a bad value leaves the nullable width null.
                                    if (!ushort.TryParse(attribute.Value, out stitchLengthBorderWidthFrontValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    stitchLengthBorderWidthFront = stitchLengthBorderWidthFrontValue;
                                    continue;
                                case XTagNames.t1:
                                    // stitchLengthBorderWidthRear
                                    ushort stitchLengthBorderWidthRearValue;
                                    if (!ushort.TryParse(attribute.Value, out stitchLengthBorderWidthRearValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    stitchLengthBorderWidthRear = stitchLengthBorderWidthRearValue;
                                    continue;
                                case XTagNames.t2:
                                    // stitchLengthBorderKeyFront
                                    Key16 stitchLengthBorderKeyFrontValue;
                                    // The key is parsed into a local, and the nullable field gets
                                    // a value only on success.
                                    if (!Key16.TryParse(attribute.Value, out stitchLengthBorderKeyFrontValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    stitchLengthBorderKeyFront = stitchLengthBorderKeyFrontValue;
                                    continue;
                                case XTagNames.t3:
                                    // stitchLengthBorderKeyRear
                                    Key16 stitchLengthBorderKeyRearValue;
                                    if (!Key16.TryParse(attribute.Value, out stitchLengthBorderKeyRearValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    stitchLengthBorderKeyRear = stitchLengthBorderKeyRearValue;
                                    continue;
                                case XTagNames.u3:
                                    // shapeLineMirroredKey
                                    if (!Key16.TryParse(attribute.Value, out shapeLineMirroredKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.u4:
                                    // isStitchDensityTransitionForSubLine
                                    if (!bool.TryParse(attribute.Value, out isStitchDensityTransitionForSubLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.u5:
                                    // isStartForMainLine
                                    if (!bool.TryParse(attribute.Value, out isStartForMainLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.u6:
                                    // stitchDensityKey
                                    if (!Key16.TryParse(attribute.Value, out stitchDensityKey))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.u8:
                                    // isVerticalAlwaysToOriginForMainLine
                                    if (!bool.TryParse(attribute.Value, out isVerticalAlwaysToOriginForMainLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.u9:
                                    // isHorizontalAlwaysToOriginForMainLine
                                    if (!bool.TryParse(attribute.Value, out isHorizontalAlwaysToOriginForMainLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.m0:
                                    // isGoreKnitting
                                    if (!bool.TryParse(attribute.Value, out isGoreKnitting))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.m1:
                                    // isImitatedNeckProcessingOnlyGKS2_1
                                    if (!bool.TryParse(attribute.Value, out isImitatedNeckProcessingOnlyGKS2_1))
                                    {
                                        // An unparsable m1 is reported, and no notice is
                                        // considered.
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }
                                    else
                                    {
                                        // The notice flag is static, shared by every instance, and
                                        // nothing in this class clears it. The notice is raised
                                        // only for a true value.
                                        if (!isMessageSentForImitiatedNeck && isImitatedNeckProcessingOnlyGKS2_1)
                                        {
                                            var translation = TranslationManager.Translation["MsgBox_GKS21Import_ImitatedNeckMessage"];
                                            var evidenceMessage = new EvidenceMessageOutput(translation.ToString(), false);
                                            // Without a table chain to a pattern project the
                                            // notice is dropped. The static flag is still set on
                                            // the next line, so no later load tries again.
                                            Table?.SingleShape?.PatternProject?.AddOutputMessage(evidenceMessage);

                                            isMessageSentForImitiatedNeck = true;
                                        }
                                    }

                                    continue;
                                case XTagNames.m2:
                                    // isSteppingFactorFixedForSubLine
                                    if (!bool.TryParse(attribute.Value, out isSteppingFactorFixedForSubLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.m9:
                                    // isInsertedByBindOffForSubLine
                                    if (!bool.TryParse(attribute.Value, out isInsertedByBindOffForSubLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.p2:
                                    // isEndRowCompensationRow
                                    if (!bool.TryParse(attribute.Value, out isEndRowCompensationRow))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.p3:
                                    // ShapeMarkKeys[]
                                    Key16[] shapeMarkKeyValueArray;
                                    // Only a successful parse replaces the list. A malformed value
                                    // keeps the previous keys.
                                    if (!ArrayExtension.TryParse<Key16>(attribute.Value, ',', out shapeMarkKeyValueArray))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }
                                    else
                                    {
                                        shapeMarkKeys = new List<Key16>(shapeMarkKeyValueArray);
                                    }

                                    continue;
                                case XTagNames.y0:
                                    // isMultiStep
                                    if (!bool.TryParse(attribute.Value, out isMultiStep))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.y1:
                                    // itemColor
                                    try
                                    {
                                        // Any exception from the DataColor constructor is caught
                                        // and reported as an invalid value, and the previous color
                                        // is kept.
                                        itemColor = new DataColor(attribute.Value);
                                    }
                                    catch
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                case XTagNames.y2:
                                    // isCompletionLine
                                    if (!bool.TryParse(attribute.Value, out isCompletionLine))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                                // Tags of settings not kept by this item fall out of the switch
                                // and are reported as ignored, u10 included in this layout. Tags
                                // with no case at all, such as y3 and y4, take the same path.
                                case XTagNames.m4: ////  isLineFunctionWithAutomaticAdjusting
                                case XTagNames.m5: ////  lineFunctionMultipleCount
                                case XTagNames.m7: ////  isLineFunctionIgnoreMinAdjusting
                                case XTagNames.n0: ////  narrowingSteppingVersion
                                case XTagNames.n1: ////  narrowingStitches
                                case XTagNames.n3: ////  narrowingRowsPerSection
                                case XTagNames.n4: ////  narrowingCourses
                                case XTagNames.n5: ////  narrowingIntermediateCourses
                                case XTagNames.n6: ////  narrowingBorderWidth
                                case XTagNames.q1: ////  bindOffOption
                                case XTagNames.q2: ////  bindOffWidth
                                case XTagNames.q3: ////  bindOffFactor
                                case XTagNames.q4: ////  bindOffDecreaseFactor
                                case XTagNames.q8: ////  bindOffIntermediateDecreaseFactor
                                case XTagNames.r3: ////  widthLimitForIncreaseOrReduceIndividual
                                case XTagNames.r4: ////  stitchesLimitForIncreaseOrReduceIndividual
                                case XTagNames.r7: ////  countChangeCalculationPreset
                                case XTagNames.r8: ////  countSectionsCalculationPreset
                                case XTagNames.r9: ////  markDistanceCalculationPreset
                                case XTagNames.t5: ////  fontPatternIncreaseOrReduceIndividual
                                case XTagNames.t6: ////  fontSizeIncreaseOrReduceIndividual
                                case XTagNames.t7: ////  fontUnderlinedIncreaseOrReduceIndividual
                                case XTagNames.t8: ////  fontColorIncreaseOrReduceIndividual
                                case XTagNames.t9: ////  fontMarksHorizontalIncreaseOrReduceIndividual
                                case XTagNames.u0: ////  fontVerticalIncreaseOrReduceIndividual
                                case XTagNames.u1: ////  fillPatternIncreaseOrReduceIndividual
                                case XTagNames.u2: ////  fillColorIncreaseOrReduceIndividual
                                case XTagNames.u7: ////  stitchDensityKeyIncreaseOrReduceIndividual
                                case XTagNames.u10: //// isRowForOddNumberedWidthForMainLine
                                    break;
                            }

                            // Reached only by cases that break, or by tags the switch does not
                            // list.
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                        }
                    }

                    // Example: no r2 and type WithoutFunction gives dynamic true. r2 set to Gore
                    // gives false. r2 set to any other type, such as MultiStepNarrowing, gives
                    // true.
                    if (!hasSpecialBehaviorStored && ShapeLineFunctionType.WithoutFunction == shapeLineFunctionType)
                    {
                        // migrate lines in cases R and ZFX before V6, cause function has been undefined
                        isDynamicLineFunction = true;
                    }
                    else
                    {
                        switch (shapeLineFunctionType)
                        {
                            case ShapeLineFunctionType.WithoutFunction:
                            case ShapeLineFunctionType.Gore:
                                isDynamicLineFunction = false;
                                break;
                            default:
                                isDynamicLineFunction = true;
                                break;
                        }
                    }

                    // A border key without its own width borrows the other side's width. Example:
                    // t2 present, t0 absent and t1 set to 4 gives a front width of 4. The rear
                    // check then sees both widths set and does nothing.
                    if ((stitchLengthBorderKeyFront != null) && (stitchLengthBorderWidthFront == null) && (stitchLengthBorderWidthRear != null))
                    {
                        stitchLengthBorderWidthFront = stitchLengthBorderWidthRear;
                    }

                    if ((stitchLengthBorderKeyRear != null) && (stitchLengthBorderWidthRear == null) && (stitchLengthBorderWidthFront != null))
                    {
                        stitchLengthBorderWidthRear = stitchLengthBorderWidthFront;
                    }

                    // found items
                    foreach (var element in node.Elements())
                    {
                        // Child element names are matched case-sensitively, unlike attribute
                        // names.
                        XTagNames tagName2;
                        if (!Enum.TryParse(element.Name.LocalName, out tagName2))
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            continue;
                        }

                        // Each child is loaded through its lazy property, which creates the object
                        // on demand. The first failing child returns false and leaves earlier
                        // parts already loaded.
                        switch (tagName2)
                        {
                            case XTagNames.pil:
                                // pil carries the base-class data written by Save.
                                if (!base.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.c:
                                if (!CurveParameterForMainLine.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.g:
                                if (!GoreDataForMainLine.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.f:
                                if (!FadeOut.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.n:
                                if (!Narrowing.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.nm:
                                if (!MultiStepNarrowing.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.wm:
                                if (!MultiStepWidening.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.i:
                                if (!Widening.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.s:
                                if (!SteppingPreset.Load(element))
                                {
                                    return false;
                                }

                                break;
                            default:
                                // Known tags that are not child elements here, r included, are
                                // reported as ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, tagName2.ToString(), FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    #endregion

                    break;
                case 6:
                    // v6: All parameters and items are new: so everything has to be stored at least once.

                    #region Version 6

                    foreach (var attribute in node.Attributes())
                    {
                        // Unlike layout 5, unknown attribute names are not reported. This branch
                        // also reads u10 and y3 and takes isDynamicLineFunction as stored instead
                        // of deriving it afterwards. y4 has no case here and is reported as
                        // ignored.
                        if (!Enum.TryParse(attribute.Name.LocalName, true, out tagName))
                        {
                            continue;
                        }

                        switch (tagName)
                        {
                            case XTagNames.v: //// Version
                            case XTagNames.m3: ////  shapeLineGradingPointKey
                            case XTagNames.n8: ////  narrowingNumberOfNarrowingsDivider
                            case XTagNames.n9: ////  narrowingApplyToEveryWidthAndSubSection
                                continue;

                            case XTagNames.s0: ////   shapeCurveTypeForMainLine
                                // The parsing rules match layout 5: scalar fields parsed in place
                                // take their type default on failure.
                                if (!Enum.TryParse(attribute.Value, out shapeCurveTypeForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.s1:
                                if (!Enum.TryParse(attribute.Value, out lineLocationForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue, attribute.Value + " <> " + typeof(LineLocation));
                                }

                                continue;
                            case XTagNames.s2:
                                Position<int> lineSteppingInStitches;

                                // lineStepping
                                if (!Position<int>.TryParse(attribute.Value, out lineSteppingInStitches))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSteppingXInStitches = lineSteppingInStitches.X;
                                lineSteppingYInStitches = lineSteppingInStitches.Y;
                                continue;
                            case XTagNames.s3:
                                // steppingFactor
                                if (!ushort.TryParse(attribute.Value, out steppingFactor))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;

                            case XTagNames.s4:
                                Position<int> lineSteppingRemainingInStitches;
                                // lineSteppingRemaining
                                if (!Position<int>.TryParse(attribute.Value, out lineSteppingRemainingInStitches))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSteppingRemainingXInStitches = lineSteppingRemainingInStitches.X;
                                lineSteppingRemainingYInStitches = lineSteppingRemainingInStitches.Y;
                                continue;

                            case XTagNames.s5:
                                Position<int> lineSizeInStitches;

                                if (!Position<int>.TryParse(attribute.Value, out lineSizeInStitches))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSizeXInStitches = lineSizeInStitches.X;
                                lineSizeYInStitches = lineSizeInStitches.Y;
                                continue;
                            case XTagNames.s6:
                                Position<double> lineSizeInCm;

                                // lineSteppingSizeInCm (v.5 and before: LineSize)
                                if (!Position<double>.TryParse(attribute.Value, out lineSizeInCm))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSizeXInCm = lineSizeInCm.X;
                                lineSizeYInCm = lineSizeInCm.Y;
                                continue;
                            case XTagNames.s7:
                                Position<double> lineHandKnitting;

                                if (!Position<double>.TryParse(attribute.Value, out lineHandKnitting))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineHandKnittingXInStitches = lineHandKnitting.X;
                                lineHandKnittingYInCourses = lineHandKnitting.Y;
                                continue;
                            case XTagNames.s8:
                                // steppingFactorHandKnitting
                                if (!ushort.TryParse(attribute.Value, out steppingFactorHandKnitting))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.s9:
                                // isHandKnittingSuppressFirstYForSubLine
                                if (!bool.TryParse(attribute.Value, out isHandKnittingSuppressFirstYForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.s10:
                                // isHandKnittingSubstitutionRowForSubLine
                                if (!bool.TryParse(attribute.Value, out isHandKnittingSubstitutionRowForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;

                            case XTagNames.r0:
                                // groupFactor
                                if (!ushort.TryParse(attribute.Value, out groupFactor))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.r1:
                                // groupFactorId
                                if (!ushort.TryParse(attribute.Value, out groupFactorId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.r2:
                                // shapeLineFunction
                                if (Enum.TryParse(attribute.Value, out shapeLineFunctionType))
                                {
                                    // No stored-behavior bookkeeping is kept in this layout.
                                    continue;
                                }

                                // v5 and before: was stored as 'Undefined'
                                if (attribute.Value == "Undefined")
                                {
                                    // The Undefined mapping sets the dynamic flag, but a y3
                                    // attribute later in the node overwrites it, so attribute
                                    // order decides the outcome.
                                    shapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    isDynamicLineFunction = true;
                                    continue;
                                }

                                FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                continue;

                            case XTagNames.q0:
                                // bindOffKnittingElement
                                UnionKeKeyOrId bindOffKnittingElementOrKey;
                                if (!UnionKeKeyOrId.TryParse(attribute.Value, out bindOffKnittingElementOrKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                bindOffKnittingElement = bindOffKnittingElementOrKey;
                                continue;
                            case XTagNames.t0:
                                // stitchLengthBorderWidthFront
                                ushort stitchLengthBorderWidthFrontValue;
                                if (!ushort.TryParse(attribute.Value, out stitchLengthBorderWidthFrontValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderWidthFront = stitchLengthBorderWidthFrontValue;
                                continue;
                            case XTagNames.t1:
                                // stitchLengthBorderWidthRear
                                ushort stitchLengthBorderWidthRearValue;
                                if (!ushort.TryParse(attribute.Value, out stitchLengthBorderWidthRearValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderWidthRear = stitchLengthBorderWidthRearValue;
                                continue;
                            case XTagNames.t2:
                                // stitchLengthBorderKeyFront
                                Key16 stitchLengthBorderKeyFrontValue;
                                if (!Key16.TryParse(attribute.Value, out stitchLengthBorderKeyFrontValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderKeyFront = stitchLengthBorderKeyFrontValue;
                                continue;
                            case XTagNames.t3:
                                // stitchLengthBorderKeyRear
                                Key16 stitchLengthBorderKeyRearValue;
                                if (!Key16.TryParse(attribute.Value, out stitchLengthBorderKeyRearValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderKeyRear = stitchLengthBorderKeyRearValue;
                                continue;
                            case XTagNames.u3:
                                // shapeLineMirroredKey
                                if (!Key16.TryParse(attribute.Value, out shapeLineMirroredKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u4:
                                // isStitchDensityTransitionForSubLine
                                if (!bool.TryParse(attribute.Value, out isStitchDensityTransitionForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u5:
                                // isStartForMainLine
                                if (!bool.TryParse(attribute.Value, out isStartForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u6:
                                // stitchDensityKey
                                if (!Key16.TryParse(attribute.Value, out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u8:
                                // isVerticalAlwaysToOriginForMainLine
                                if (!bool.TryParse(attribute.Value, out isVerticalAlwaysToOriginForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u9:
                                // isHorizontalAlwaysToOriginForMainLine
                                if (!bool.TryParse(attribute.Value, out isHorizontalAlwaysToOriginForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m0:
                                // isGoreKnitting
                                if (!bool.TryParse(attribute.Value, out isGoreKnitting))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            // Layouts 6 and 7 read the odd-width row flag, which layout 5 ignores.
                            case XTagNames.u10:
                                // isRowForOddNumberedWidthForMainLine:
                                if (!bool.TryParse(attribute.Value, out isRowForOddNumberedWidthForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m1:
                                // isImitatedNeckProcessingOnlyGKS2_1
                                if (!bool.TryParse(attribute.Value, out isImitatedNeckProcessingOnlyGKS2_1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // The notice follows the same static once-only rule as in
                                    // layout 5.
                                    if (!isMessageSentForImitiatedNeck && isImitatedNeckProcessingOnlyGKS2_1)
                                    {
                                        var translation1 = TranslationManager.Translation["MsgBox_GKS21Import_ImitatedNeckMessage"];
                                        var evidenceMessage1 = new EvidenceMessageOutput(translation1.ToString(), false);
                                        Table?.SingleShape?.PatternProject?.AddOutputMessage(evidenceMessage1);
                                        isMessageSentForImitiatedNeck = true;
                                    }
                                }

                                continue;
                            case XTagNames.m2:
                                // isSteppingFactorFixedForSubLine
                                if (!bool.TryParse(attribute.Value, out isSteppingFactorFixedForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m9:
                                // isInsertedByBindOffForSubLine
                                if (!bool.TryParse(attribute.Value, out isInsertedByBindOffForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.p2:
                                // isEndRowCompensationRow
                                if (!bool.TryParse(attribute.Value, out isEndRowCompensationRow))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.p3:
                                // ShapeMarkKeys[]
                                Key16[] shapeMarkKeyArray;
                                // The element type is inferred from the out array, with the same
                                // comma split as in layout 5.
                                if (!ArrayExtension.TryParse(attribute.Value, ',', out shapeMarkKeyArray))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    shapeMarkKeys = new List<Key16>(shapeMarkKeyArray);
                                }

                                continue;
                            case XTagNames.y0:
                                // isMultiStep
                                if (!bool.TryParse(attribute.Value, out isMultiStep))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.y1:
                                // itemColor
                                try
                                {
                                    itemColor = new DataColor(attribute.Value);
                                }
                                catch
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.y2:
                                // isCompletionLine
                                if (!bool.TryParse(attribute.Value, out isCompletionLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            // The stored flag wins over any value set earlier by the Undefined
                            // mapping.
                            case XTagNames.y3:
                                // isDynamicLineFunction
                                if (!bool.TryParse(attribute.Value, out isDynamicLineFunction))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m4: ////  isLineFunctionWithAutomaticAdjusting
                            case XTagNames.m5: ////  lineFunctionMultipleCount
                            case XTagNames.m7: ////  isLineFunctionIgnoreMinAdjusting
                            case XTagNames.n0: ////  narrowingSteppingVersion
                            case XTagNames.n1: ////  narrowingStitches
                            case XTagNames.n3: ////  narrowingRowsPerSection
                            case XTagNames.n4: ////  narrowingCourses
                            case XTagNames.n5: ////  narrowingIntermediateCourses
                            case XTagNames.n6: ////  narrowingBorderWidth
                            case XTagNames.q1: ////  bindOffOption
                            case XTagNames.q2: ////  bindOffWidth
                            case XTagNames.q3: ////  bindOffFactor
                            case XTagNames.q4: ////  bindOffDecreaseFactor
                            case XTagNames.q8: ////  bindOffIntermediateDecreaseFactor
                            case XTagNames.r3: ////  widthLimitForIncreaseOrReduceIndividual
                            case XTagNames.r4: ////  stitchesLimitForIncreaseOrReduceIndividual
                            case XTagNames.r7: ////  countChangeCalculationPreset
                            case XTagNames.r8: ////  countSectionsCalculationPreset
                            case XTagNames.r9: ////  markDistanceCalculationPreset
                            case XTagNames.t5: ////  fontPatternIncreaseOrReduceIndividual
                            case XTagNames.t6: ////  fontSizeIncreaseOrReduceIndividual
                            case XTagNames.t7: ////  fontUnderlinedIncreaseOrReduceIndividual
                            case XTagNames.t8: ////  fontColorIncreaseOrReduceIndividual
                            case XTagNames.t9: ////  fontMarksHorizontalIncreaseOrReduceIndividual
                            case XTagNames.u0: ////  fontVerticalIncreaseOrReduceIndividual
                            case XTagNames.u1: ////  fillPatternIncreaseOrReduceIndividual
                            case XTagNames.u2: ////  fillColorIncreaseOrReduceIndividual
                            case XTagNames.u7: ////  stitchDensityKeyIncreaseOrReduceIndividual
                                // v5 and before:
                                break;
                        }

                        // Only tags that fall through the switch reach this warning.
                        FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                    }

                    foreach (var element in node.Elements())
                    {
                        XTagNames tagName2;
                        if (!Enum.TryParse(element.Name.LocalName, out tagName2))
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            continue;
                        }

                        switch (tagName2)
                        {
                            // r children are skipped without a report in this layout, while layout
                            // 5 reports them through its default branch.
                            case XTagNames.r:
                                // v6 and before: readGKSintegrationData
                                continue;
                            case XTagNames.pil:
                                if (!base.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.c:
                                if (!CurveParameterForMainLine.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.g:
                                if (!GoreDataForMainLine.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.f:
                                if (!FadeOut.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.n:
                                if (!Narrowing.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.nm:
                                if (!MultiStepNarrowing.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.wm:
                                if (!MultiStepWidening.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.i:
                                if (!Widening.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.s:
                                if (!SteppingPreset.Load(element))
                                {
                                    return false;
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, tagName2.ToString(), FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    #endregion

                    break;
                // Same as layout 6 plus the description y4. This is the layout Save writes.
                case 7:

                    #region Version 7

                    foreach (var attribute in node.Attributes())
                    {
                        if (!Enum.TryParse(attribute.Name.LocalName, true, out tagName))
                        {
                            continue;
                        }

                        switch (tagName)
                        {
                            case XTagNames.v: ////  Version
                            case XTagNames.m3: ////  shapeLineGradingPointKey
                            case XTagNames.n8: ////  narrowingNumberOfNarrowingsDivider
                            case XTagNames.n9: ////  narrowingApplyToEveryWidthAndSubSection
                                continue;

                            case XTagNames.s0: ////   shapeCurveTypeForMainLine
                                if (!Enum.TryParse(attribute.Value, out shapeCurveTypeForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.s1:
                                if (!Enum.TryParse(attribute.Value, out lineLocationForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue, attribute.Value + " <> " + typeof(LineLocation));
                                }

                                continue;
                            case XTagNames.s2:
                                Position<int> lineSteppingInStitches;

                                // lineStepping
                                if (!Position<int>.TryParse(attribute.Value, out lineSteppingInStitches))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSteppingXInStitches = lineSteppingInStitches.X;
                                lineSteppingYInStitches = lineSteppingInStitches.Y;
                                continue;
                            case XTagNames.s3:
                                // steppingFactor
                                if (!ushort.TryParse(attribute.Value, out steppingFactor))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;

                            case XTagNames.s4:
                                Position<int> lineSteppingRemainingInStitches;
                                // lineSteppingRemaining
                                if (!Position<int>.TryParse(attribute.Value, out lineSteppingRemainingInStitches))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSteppingRemainingXInStitches = lineSteppingRemainingInStitches.X;
                                lineSteppingRemainingYInStitches = lineSteppingRemainingInStitches.Y;
                                continue;

                            case XTagNames.s5:
                                Position<int> lineSizeInStitches;

                                if (!Position<int>.TryParse(attribute.Value, out lineSizeInStitches))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSizeXInStitches = lineSizeInStitches.X;
                                lineSizeYInStitches = lineSizeInStitches.Y;
                                continue;
                            case XTagNames.s6:
                                Position<double> lineSizeInCm;

                                // lineSteppingSizeInCm (v.5 and before: LineSize)
                                if (!Position<double>.TryParse(attribute.Value, out lineSizeInCm))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineSizeXInCm = lineSizeInCm.X;
                                lineSizeYInCm = lineSizeInCm.Y;
                                continue;
                            case XTagNames.s7:
                                Position<double> lineHandKnitting;
                                if (!Position<double>.TryParse(attribute.Value, out lineHandKnitting))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                lineHandKnittingXInStitches = lineHandKnitting.X;
                                lineHandKnittingYInCourses = lineHandKnitting.Y;
                                continue;
                            case XTagNames.s8:
                                // steppingFactorHandKnitting
                                if (!ushort.TryParse(attribute.Value, out steppingFactorHandKnitting))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.s9:
                                // isHandKnittingSuppressFirstYForSubLine
                                if (!bool.TryParse(attribute.Value, out isHandKnittingSuppressFirstYForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.s10:
                                // isHandKnittingSubstitutionRowForSubLine
                                if (!bool.TryParse(attribute.Value, out isHandKnittingSubstitutionRowForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;

                            case XTagNames.r0:
                                // groupFactor
                                if (!ushort.TryParse(attribute.Value, out groupFactor))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.r1:
                                // groupFactorId
                                if (!ushort.TryParse(attribute.Value, out groupFactorId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.r2:
                                // shapeLineFunction
                                if (Enum.TryParse(attribute.Value, out shapeLineFunctionType))
                                {
                                    continue;
                                }

                                // v5 and before: was stored as 'Undefined'
                                if (attribute.Value == "Undefined")
                                {
                                    shapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    isDynamicLineFunction = true;
                                    continue;
                                }

                                FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                continue;

                            case XTagNames.q0:
                                // bindOffKnittingElement
                                UnionKeKeyOrId bindOffKnittingElementOrKey;
                                if (!UnionKeKeyOrId.TryParse(attribute.Value, out bindOffKnittingElementOrKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                bindOffKnittingElement = bindOffKnittingElementOrKey;
                                continue;
                            case XTagNames.t0:
                                // stitchLengthBorderWidthFront
                                ushort stitchLengthBorderWidthFrontValue;
                                if (!ushort.TryParse(attribute.Value, out stitchLengthBorderWidthFrontValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderWidthFront = stitchLengthBorderWidthFrontValue;
                                continue;
                            case XTagNames.t1:
                                // stitchLengthBorderWidthRear
                                ushort stitchLengthBorderWidthRearValue;
                                if (!ushort.TryParse(attribute.Value, out stitchLengthBorderWidthRearValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderWidthRear = stitchLengthBorderWidthRearValue;
                                continue;
                            case XTagNames.t2:
                                // stitchLengthBorderKeyFront
                                Key16 stitchLengthBorderKeyFrontValue;
                                if (!Key16.TryParse(attribute.Value, out stitchLengthBorderKeyFrontValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderKeyFront = stitchLengthBorderKeyFrontValue;
                                continue;
                            case XTagNames.t3:
                                // stitchLengthBorderKeyRear
                                Key16 stitchLengthBorderKeyRearValue;
                                if (!Key16.TryParse(attribute.Value, out stitchLengthBorderKeyRearValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                stitchLengthBorderKeyRear = stitchLengthBorderKeyRearValue;
                                continue;
                            case XTagNames.u3:
                                // shapeLineMirroredKey
                                if (!Key16.TryParse(attribute.Value, out shapeLineMirroredKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u4:
                                // isStitchDensityTransitionForSubLine
                                if (!bool.TryParse(attribute.Value, out isStitchDensityTransitionForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u5:
                                // isStartForMainLine
                                if (!bool.TryParse(attribute.Value, out isStartForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u6:
                                // stitchDensityKey
                                if (!Key16.TryParse(attribute.Value, out stitchDensityKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u8:
                                // isVerticalAlwaysToOriginForMainLine
                                if (!bool.TryParse(attribute.Value, out isVerticalAlwaysToOriginForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u9:
                                // isHorizontalAlwaysToOriginForMainLine
                                if (!bool.TryParse(attribute.Value, out isHorizontalAlwaysToOriginForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m0:
                                // isGoreKnitting
                                if (!bool.TryParse(attribute.Value, out isGoreKnitting))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.u10:
                                // isRowForOddNumberedWidthForMainLine:
                                if (!bool.TryParse(attribute.Value, out isRowForOddNumberedWidthForMainLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m1:
                                // isImitatedNeckProcessingOnlyGKS2_1
                                if (!bool.TryParse(attribute.Value, out isImitatedNeckProcessingOnlyGKS2_1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    if (!isMessageSentForImitiatedNeck && isImitatedNeckProcessingOnlyGKS2_1)
                                    {
                                        var translation2 = TranslationManager.Translation["MsgBox_GKS21Import_ImitatedNeckMessage"];
                                        var evidenceMessage2 = new EvidenceMessageOutput(translation2.ToString(), false);
                                        Table?.SingleShape?.PatternProject?.AddOutputMessage(evidenceMessage2);
                                        isMessageSentForImitiatedNeck = true;
                                    }
                                }

                                continue;
                            case XTagNames.m2:
                                // isSteppingFactorFixedForSubLine
                                if (!bool.TryParse(attribute.Value, out isSteppingFactorFixedForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.m9:
                                // isInsertedByBindOffForSubLine
                                if (!bool.TryParse(attribute.Value, out isInsertedByBindOffForSubLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.p2:
                                // isEndRowCompensationRow
                                if (!bool.TryParse(attribute.Value, out isEndRowCompensationRow))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.p3:
                                // ShapeMarkKeys[]
                                Key16[] shapeMarkKeyArray;
                                if (!ArrayExtension.TryParse(attribute.Value, ',', out shapeMarkKeyArray))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    shapeMarkKeys = new List<Key16>(shapeMarkKeyArray);
                                }

                                continue;
                            case XTagNames.y0:
                                // isMultiStep
                                if (!bool.TryParse(attribute.Value, out isMultiStep))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.y1:
                                // itemColor
                                try
                                {
                                    itemColor = new DataColor(attribute.Value);
                                }
                                catch
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.y2:
                                // isCompletionLine
                                if (!bool.TryParse(attribute.Value, out isCompletionLine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XTagNames.y3:
                                // isDynamicLineFunction
                                if (!bool.TryParse(attribute.Value, out isDynamicLineFunction))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute.Name, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            // The raw attribute text is taken without checks. An attribute value
                            // is never null, so the description stays non-null.
                            case XTagNames.y4:
                                // description
                                description = attribute.Value;
                                continue;

                            case XTagNames.m4: ////  isLineFunctionWithAutomaticAdjusting
                            case XTagNames.m5: ////  lineFunctionMultipleCount
                            case XTagNames.m7: ////  isLineFunctionIgnoreMinAdjusting
                            case XTagNames.n0: ////  narrowingSteppingVersion
                            case XTagNames.n1: ////  narrowingStitches
                            case XTagNames.n3: ////  narrowingRowsPerSection
                            case XTagNames.n4: ////  narrowingCourses
                            case XTagNames.n5: ////  narrowingIntermediateCourses
                            case XTagNames.n6: ////  narrowingBorderWidth
                            case XTagNames.q1: ////  bindOffOption
                            case XTagNames.q2: ////  bindOffWidth
                            case XTagNames.q3: ////  bindOffFactor
                            case XTagNames.q4: ////  bindOffDecreaseFactor
                            case XTagNames.q8: ////  bindOffIntermediateDecreaseFactor
                            case XTagNames.r3: ////  widthLimitForIncreaseOrReduceIndividual
                            case XTagNames.r4: ////  stitchesLimitForIncreaseOrReduceIndividual
                            case XTagNames.r7: ////  countChangeCalculationPreset
                            case XTagNames.r8: ////  countSectionsCalculationPreset
                            case XTagNames.r9: ////  markDistanceCalculationPreset
                            case XTagNames.t5: ////  fontPatternIncreaseOrReduceIndividual
                            case XTagNames.t6: ////  fontSizeIncreaseOrReduceIndividual
                            case XTagNames.t7: ////  fontUnderlinedIncreaseOrReduceIndividual
                            case XTagNames.t8: ////  fontColorIncreaseOrReduceIndividual
                            case XTagNames.t9: ////  fontMarksHorizontalIncreaseOrReduceIndividual
                            case XTagNames.u0: ////  fontVerticalIncreaseOrReduceIndividual
                            case XTagNames.u1: ////  fillPatternIncreaseOrReduceIndividual
                            case XTagNames.u2: ////  fillColorIncreaseOrReduceIndividual
                            case XTagNames.u7: ////  stitchDensityKeyIncreaseOrReduceIndividual
                                // v5 and before:
                                break;
                        }

                        FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                    }

                    foreach (var element in node.Elements())
                    {
                        XTagNames tagName2;
                        if (!Enum.TryParse(element.Name.LocalName, out tagName2))
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            continue;
                        }

                        switch (tagName2)
                        {
                            // As in layout 6, r children are passed over without a warning.
                            case XTagNames.r:
                                // v7 and before: readGKSintegrationData
                                continue;
                            case XTagNames.pil:
                                if (!base.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.c:
                                if (!CurveParameterForMainLine.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.g:
                                if (!GoreDataForMainLine.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.f:
                                if (!FadeOut.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.n:
                                if (!Narrowing.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.nm:
                                if (!MultiStepNarrowing.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.wm:
                                if (!MultiStepWidening.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.i:
                                if (!Widening.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XTagNames.s:
                                if (!SteppingPreset.Load(element))
                                {
                                    return false;
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, tagName2.ToString(), FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    #endregion

                    break;
                default:
                    // Unsupported versions leave the item untouched, because no attribute has been
                    // read yet.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            // Reached after any supported branch. Invalid attribute values are reported but do not
            // make the load fail; only a failing child element does.
            return true;
        }

        #endregion

        /// <summary>
        /// The ShapeMarkKeys  are sorted by the location on the line (first start, last end)
        /// </summary>
        public Key16[] ShapeMarkKeys
        {
            // Returns a copy, so editing the array does not change this line. Changes must go
            // through the setter.
            get => shapeMarkKeys.ToArray();
            set
            {
                // No equality check: every assignment records a task and raises an event, even
                // with identical keys. The old keys are captured as an array before the list is
                // replaced.
                AddTransactionTask(shapeMarkKeys.ToArray(), value, TableItemRefShapeLineProperties.ShapeMarkKeys);

                // The list is rebuilt from the array, so the caller's array is not kept. A null
                // value throws ArgumentNullException here.
                shapeMarkKeys = new List<Key16>(value);
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefShapeLineProperties.ShapeMarkKeys);
            }
        }

        /// <summary>
        /// The CreatedShapeMark.
        /// </summary>
        /// <returns>The<see cref="ITableItemRefShapeMark"/>Shape mark.</returns>
        public ITableItemRefShapeMark CreateShapeMark()
        {
            // The cast requires a parent table. The mark is created in the shape's mark table, not
            // in this line table.
            ITableRefShapeMark items = ((TableRefShapeLine)modifyParent).SingleShape.TableShapeMark;
            var shapeMark = (ITableItemRefShapeMark)items.CreateItem();
            // The key is assigned before the mark is added, so the table receives the mark with
            // its final key.
            shapeMark.Key = items.GetNextFreeKey();
            // Marks created here are tagged as belonging to a line.
            shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            items.Add(shapeMark);
            // Registering goes through AddShapeMarkKey, which appends the key at the end of the
            // list. No reordering by position happens here.
            AddShapeMarkKey(shapeMark.Key);
            return shapeMark;
        }

        /// <summary>
        /// The AddShapeMarkKey.
        /// </summary>
        /// <param name="key">The key.</param>
        public void AddShapeMarkKey(Key16 key)
        {
            // Duplicates are ignored, so adding a key twice leaves the list and the undo history
            // unchanged.
            if (!shapeMarkKeys.Contains(key))
            {
                // A new list is built and assigned through ShapeMarkKeys, so the change gets an
                // undo task and an event.
                List<Key16> markKeys = new List<Key16>(shapeMarkKeys) { key };
                ShapeMarkKeys = markKeys.ToArray();
            }
        }

        /// <summary>
        /// The RemoveShapeMark.
        /// </summary>
        /// <param name="markKey">The mark key.</param>
        /// <returns>The<see cref="bool"/>.</returns>
        public bool RemoveShapeMark(Key16 markKey)
        {
            // A key that is not on this line returns false without touching the mark table.
            if (shapeMarkKeys.Contains(markKey))
            {
                List<Key16> markKeys = new List<Key16>(shapeMarkKeys);
                // List.Remove drops only the first occurrence of the key.
                markKeys.Remove(markKey);
                // The list is updated through the setter first, and then the mark is deleted from
                // the shape's mark table.
                ShapeMarkKeys = markKeys.ToArray();
                ((TableRefShapeLine)modifyParent).SingleShape.TableShapeMark.Remove(markKey);
                // True means the key was on this line and the removal steps ran.
                return true;
            }

            return false;
        }
    }
}
