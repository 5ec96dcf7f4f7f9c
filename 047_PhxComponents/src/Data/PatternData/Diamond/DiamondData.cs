/*
 * Holds the diamond pattern settings of one pattern element. These cover repeat size and count,
 * spacing, contour, stepping and fancy-stitch options. For each of the left-up, left-down,
 * right-up, right-down and center regions they also hold color keys, module references and needle
 * actions, alongside two single-diamond lists. Each setter skips equal values, records an
 * undo/redo task, updates the owner's usage tracking for keys and modules, marks the owner
 * modified and raises Changed. Process replays recorded tasks through those same setters. Save
 * writes short-named attributes and two child elements, and Load reads versions 1 and 2 directly
 * into the fields.
 */
namespace Phx.Components.Data.PatternData.Diamond {
    using Infrastructure;
    using Tables;
    using State;
    using Yarn;
    using JetBrains.Annotations;
    using KnittingElements;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// One instance belongs to the single PatternElementData handed to the constructor. Marking
    /// modified and all usage tracking are delegated to that owner, and this class keeps no usage
    /// counts or dirty flag of its own. The public Update...Used methods and SetModified forward to
    /// the owner. Process, Save and Load handle undo/redo replay and persistence, and
    /// ResetToDefault and CopyTo bulk-assign through the same property setters that outside callers
    /// use.
    /// </summary>
    internal sealed class DiamondData : IDiamondData, IDataContractRef, IDataContract, IModifyEnqueue {
        // from Element
        [NotNull]
        private readonly PatternElementData patternElement;

        // from DiamondData
        private DiamondColorKind colorValue;

        /// <summary>
        /// Width of one repeat in stitches. ResetToDefault sets 43 and Save writes it as a0 on
        /// every call. As a ushort it holds 0 to 65535, and the setter accepts any of those, 0
        /// included.
        /// </summary>
        private ushort repeatWidthInStitches;
        /// <summary>
        /// The same repeat width expressed in inches, defaulting to 8.6. Setting it does not touch
        /// repeatWidthInStitches, nor the reverse. Both are stored, copied and saved (a0, a1)
        /// independently, so a caller that changes one must keep the other in step itself.
        /// </summary>
        private double repeatWidthInInch;
        /// <summary>
        /// Repeat counts across and up, both defaulting to 1 and always written on Save as a2 and
        /// a3. No lower bound is enforced here, so 0 is stored as given.
        /// </summary>
        private ushort repeatCountHorizontal;
        private ushort repeatCountVertical;
        /// <summary>
        /// Signed spacing between repeats; the short type allows negative values. ResetToDefault
        /// sets horizontal to -1 and vertical to 0, and Save writes both (a4, a5) even when they
        /// are zero or negative.
        /// </summary>
        private short distanceHorizontal;
        private short distanceVertical;

        /// <summary>
        /// Contour choice, default DiamondType1, saved as a6. Load reads it back as text through
        /// Enum.TryParse.
        /// </summary>
        private DiamondContourKind contourValue;

        /// <summary>
        /// Stepping mode, default Kind1_2, saved as a7. The two user-defined step values below are
        /// stored and saved whatever mode is chosen, so they survive switching modes.
        /// </summary>
        private DiamondSteppingKind steppingValue;

        /// <summary>
        /// Horizontal user-defined step, default 1, always saved as a8.
        /// </summary>
        private ushort userDefinedSteppingHorizontal;

        /// <summary>
        /// Vertical user-defined step, default 2, always saved as a9.
        /// </summary>
        private ushort userDefinedSteppingVertical;

        /// <summary>
        /// Fancy-stitch switch, default true, always saved as b0. The fancy-stitch colors, modules
        /// and needle actions are kept, copied and saved regardless of this flag.
        /// </summary>
        private bool useFancyStitch;
        /// <summary>
        /// Defaults to false. Save writes it as p1 on every call, even when false, unlike the
        /// optional attributes around it.
        /// </summary>
        private bool useRightSideFancyStitchesColor;
        /// <summary>
        /// Signed fancy-stitch offsets, default 0. Save leaves out b1 and b2 while a value is zero,
        /// and Load leaves a field at its earlier value when its attribute is absent.
        /// </summary>
        private short offsetFancyStitchHorizontal;
        private short offsetFancyStitchVertical;

        /// <summary>
        /// Color table keys for the five filling regions. Their setters compare only the Key member
        /// and report every change to the owner's Color table usage. Save writes just the Key
        /// number and omits a key whose Key is 0.
        /// </summary>
        private Key16 leftUpFillingColorKey;
        private Key16 leftDownFillingColorKey;
        private Key16 rightUpFillingColorKey;
        private Key16 rightDownFillingColorKey;
        private Key16 centerFillingColorKey;

        /// <summary>
        /// Module references for the five filling regions. A change is reported through
        /// UpdateModuleUsed, and Save omits a value whose IsEmpty is true.
        /// </summary>
        private UnionKeKeyOrId leftUpFillingElementKeyOrId;
        private UnionKeKeyOrId leftDownFillingElementKeyOrId;
        private UnionKeKeyOrId rightUpFillingElementKeyOrId;
        private UnionKeKeyOrId rightDownFillingElementKeyOrId;
        private UnionKeKeyOrId centerFillingElementKeyOrId;

        /// <summary>
        /// Each left-side fancy stitch comes as a first and a second entry, each a color key plus a
        /// module reference. These are handled exactly like the filling ones. The left-side colors
        /// default to Key16(3).
        /// </summary>
        private Key16 leftUpFancyStitchFirstColorKey;
        private UnionKeKeyOrId leftUpFancyStitchFirstElementKeyOrId;
        private Key16 leftUpFancyStitchSecondColorKey;
        private UnionKeKeyOrId leftUpFancyStitchSecondElementKeyOrId;
        private Key16 leftDownFancyStitchFirstColorKey;
        private UnionKeKeyOrId leftDownFancyStitchFirstElementKeyOrId;
        private Key16 leftDownFancyStitchSecondColorKey;
        private UnionKeKeyOrId leftDownFancyStitchSecondElementKeyOrId;

        /// <summary>
        /// Right-side fancy-stitch pairs. ResetToDefault gives all four right-side colors Key16(4),
        /// where the left side gets Key16(3).
        /// </summary>
        private Key16 rightUpFancyStitchFirstColorKey;
        private UnionKeKeyOrId rightUpFancyStitchFirstElementKeyOrId;
        private Key16 rightUpFancyStitchSecondColorKey;
        private UnionKeKeyOrId rightUpFancyStitchSecondElementKeyOrId;
        private Key16 rightDownFancyStitchFirstColorKey;
        private UnionKeKeyOrId rightDownFancyStitchFirstElementKeyOrId;
        private Key16 rightDownFancyStitchSecondColorKey;
        private UnionKeKeyOrId rightDownFancyStitchSecondElementKeyOrId;

        /// <summary>
        /// Center fancy-stitch pair, whose colors default to Key16(4) like the right side. Save
        /// writes it last among the pairs, as d9 to e2.
        /// </summary>
        private Key16 centerFancyStitchFirstColorKey;
        private UnionKeKeyOrId centerFancyStitchFirstElementKeyOrId;
        private Key16 centerFancyStitchSecondColorKey;
        private UnionKeKeyOrId centerFancyStitchSecondElementKeyOrId;

        /// <summary>
        /// A module reference apart from the region pairs. ResetToDefault gives it its own id,
        /// distinct from the one shared by all fifteen region module references, and Save writes it
        /// as e3.
        /// </summary>
        private UnionKeKeyOrId fancyStitchBreakElementKeyOrId;

        // Needle actions
        private NeedleActionIds leftUpNeedleActions;

        /// <summary>
        /// Needle actions for the five filling regions. These are reference objects: setters
        /// compare them by reference, Save stores their ToString text and Load parses them with
        /// NeedleActionIds.TryParse. null is accepted and means the attribute is left out on Save.
        /// </summary>
        private NeedleActionIds leftDownNeedleActions;
        private NeedleActionIds rightUpNeedleActions;
        private NeedleActionIds rightDownNeedleActions;
        private NeedleActionIds centerNeedleActions;

        /// <summary>
        /// Needle actions for the ten fancy stitches. ResetToDefault sets all of them to null, so a
        /// defaulted instance writes none of m0 to m9.
        /// </summary>
        private NeedleActionIds leftUpFancyStitchFirstNeedleActions;
        private NeedleActionIds leftUpFancyStitchSecondNeedleActions;
        private NeedleActionIds leftDownFancyStitchFirstNeedleActions;
        private NeedleActionIds leftDownFancyStitchSecondNeedleActions;
        private NeedleActionIds rightUpFancyStitchFirstNeedleActions;
        private NeedleActionIds rightUpFancyStitchSecondNeedleActions;
        private NeedleActionIds rightDownFancyStitchFirstNeedleActions;
        private NeedleActionIds rightDownFancyStitchSecondNeedleActions;
        private NeedleActionIds centerFancyStitchFirstNeedleActions;
        private NeedleActionIds centerFancyStitchSecondNeedleActions;

        /// <summary>
        /// Guid setting, default Guid.Empty. Save omits p0 when it is empty, and Load parses it
        /// with Guid.TryParse.
        /// </summary>
        private Guid yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid;

        /// <summary>
        /// Single-diamond entries, created in the constructor with this instance as owner and
        /// labelled through Info. They are saved as child element p2, and only a version 2 Load
        /// reads them back.
        /// </summary>
        private SingleDiamondDataList singleDiamondDataList;
        /// <summary>
        /// Second list of the same type, labelled for changed colors and saved as p3. CopyTo copies
        /// this list before the other one.
        /// </summary>
        private SingleDiamondDataList changedColorSingleDiamondDataList;

        /// <summary>
        /// Backing store for Changed. The event's add and remove go straight to it, and
        /// FireChangedEvent raises it with this instance as sender. It is created by the field
        /// initializer, so it already exists when the constructor body runs ResetToDefault.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new();

        #region Constructors

        /// <summary>
        /// Builds an instance for its owner and puts every setting into its default state. The
        /// owner must not be null, because the setters run by ResetToDefault call SetModified and
        /// the usage updates on it.
        /// </summary>
        public DiamondData([NotNull] PatternElementData patternElement) {
            // Assigned before anything else because ResetToDefault reaches this.patternElement
            // through SetModified, UpdateTableUsed and UpdateModuleUsed. Moving it after that call
            // would dereference null.
            this.patternElement = patternElement;

            // Runs through the public setters, so each default that differs from the field's zero
            // value goes through the full setter path. For example, UseFancyStitch changes from
            // false to true and fires, while DistanceVertical stays 0 and fires nothing. No
            // handler can be attached yet at this point.
            ResetToDefault();

            // The lists are created after ResetToDefault, so during that call both list getters
            // still return null. ResetToDefault never touches the lists, so calling it later
            // leaves their contents in place.
            this.singleDiamondDataList = new SingleDiamondDataList(this) { Info = "OriginalList" };
            // Info only labels the instance. Load creates a list without any Info if this field is
            // ever null.
            this.changedColorSingleDiamondDataList = new SingleDiamondDataList(this) { Info = "ChangedColorList" };
        }

        #endregion Constructors

        #region Implementation of IDiamondData

        /// <summary>
        /// Handlers receive the DiamondDataProperties value of the property that changed, or
        /// AnySingleDiamondData from FireSingleDiamondDataChangedEvent. A setter raises it only for
        /// a real change, after the field is assigned and the owner is marked, so a handler reading
        /// properties sees the new value.
        /// </summary>
        public event EventHandler<EventArgs<DiamondDataProperties>> Changed {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        /// <summary>
        /// Returns the field itself through its interface, so callers edit the same list that Save
        /// writes as p2. It is null only while the constructor is still inside ResetToDefault.
        /// </summary>
        public ISingleDiamondDataList SingleDiamondDataList {
            get { return this.singleDiamondDataList; }
        }

        /// <summary>
        /// Same as SingleDiamondDataList but for the list saved as p3. CopyTo copies this list into
        /// the target before the other one.
        /// </summary>
        public ISingleDiamondDataList ChangedColorSingleDiamondDataList {
            get { return this.changedColorSingleDiamondDataList; }
        }

        /// <summary>
        /// Color mode of the diamond, default DifferentColors, always saved as e4. Its setter shows
        /// the sequence every setter in this class follows; the later ones differ only in the
        /// equality test and in whether a usage update is inserted.
        /// </summary>
        public DiamondColorKind DiamondColorValue {
            get {
                return this.colorValue;
            }

            set {
                // The early exit keeps a repeated assignment of the same value from recording an
                // undo task, marking the owner modified or raising Changed. CopyTo and Process
                // therefore stay quiet for values that already match.
                if (this.colorValue != value) {
                    // Recorded before the field changes, so the task holds the value being
                    // replaced as its old value. T is inferred as DiamondColorKind, the type
                    // Process casts the task back to.
                    AddTransactionTask(this.colorValue, value, DiamondDataProperties.DiamondColorValue);
                    this.colorValue = value;
                    // Marks the owning pattern element modified; this class keeps no modified
                    // state of its own.
                    SetModified();
                    // Raised last, so handlers see the new value with the owner already marked.
                    FireChangedEvent(DiamondDataProperties.DiamondColorValue);
                }
            }
        }

        /// <summary>
        /// Default Guid.Empty, which Save treats as not set and leaves out of p0. Process replays
        /// it through an IDataTaskRef&lt;Guid&gt; cast.
        /// </summary>
        public Guid YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid {
            get {
                return this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid;
            }

            set {
                if (this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid != value) {
                    AddTransactionTask(this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid, value, DiamondDataProperties.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid);
                    this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid);
                }
            }
        }

        /// <summary>
        /// Stitch width of one repeat, default 43, saved as a0. The ushort field passed to
        /// AddTransactionTask makes the task an IDataTaskRef&lt;ushort&gt;, which is what Process
        /// expects for this property.
        /// </summary>
        public ushort RepeatWidthInStitches {
            get {
                return this.repeatWidthInStitches;
            }

            set {
                if (this.repeatWidthInStitches != value) {
                    AddTransactionTask(this.repeatWidthInStitches, value, DiamondDataProperties.RepeatWidthInStitches);
                    this.repeatWidthInStitches = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RepeatWidthInStitches);
                }
            }
        }

        /// <summary>
        /// Inch width of one repeat, default 8.6, always saved as a1.
        /// </summary>
        public double RepeatWidthInInch {
            get {
                return this.repeatWidthInInch;
            }

            set {
                // Uses double.Equals instead of !=. Assigning NaN over NaN therefore counts as
                // unchanged, where NaN != NaN would be true and record a task every time. 0.0 and
                // -0.0 also compare equal, so switching between them fires nothing.
                if (!this.repeatWidthInInch.Equals(value)) {
                    AddTransactionTask(this.repeatWidthInInch, value, DiamondDataProperties.RepeatWidthInInch);
                    this.repeatWidthInInch = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RepeatWidthInInch);
                }
            }
        }

        /// <summary>
        /// Horizontal repeat count, default 1, saved as a2 whatever its value.
        /// </summary>
        public ushort RepeatCountHorizontal {
            get {
                return this.repeatCountHorizontal;
            }

            set {
                if (this.repeatCountHorizontal != value) {
                    AddTransactionTask(this.repeatCountHorizontal, value, DiamondDataProperties.RepeatCountHorizontal);
                    this.repeatCountHorizontal = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RepeatCountHorizontal);
                }
            }
        }

        /// <summary>
        /// Vertical repeat count, default 1, saved as a3. No lower bound is checked, so 0 is stored
        /// and saved like any other value.
        /// </summary>
        public ushort RepeatCountVertical {
            get {
                return this.repeatCountVertical;
            }

            set {
                if (this.repeatCountVertical != value) {
                    AddTransactionTask(this.repeatCountVertical, value, DiamondDataProperties.RepeatCountVertical);
                    this.repeatCountVertical = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RepeatCountVertical);
                }
            }
        }

        /// <summary>
        /// Horizontal distance, signed. Its default of -1 is the only negative value ResetToDefault
        /// assigns, and Save writes it as a4 even when negative.
        /// </summary>
        public short DistanceHorizontal {
            get {
                return this.distanceHorizontal;
            }

            set {
                if (this.distanceHorizontal != value) {
                    AddTransactionTask(this.distanceHorizontal, value, DiamondDataProperties.DistanceHorizontal);
                    this.distanceHorizontal = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.DistanceHorizontal);
                }
            }
        }

        /// <summary>
        /// Vertical distance, default 0. Because the field already starts at 0, the constructor's
        /// ResetToDefault call neither records a task nor fires Changed for it.
        /// </summary>
        public short DistanceVertical {
            get {
                return this.distanceVertical;
            }

            set {
                if (this.distanceVertical != value) {
                    AddTransactionTask(this.distanceVertical, value, DiamondDataProperties.DistanceVertical);
                    this.distanceVertical = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.DistanceVertical);
                }
            }
        }

        /// <summary>
        /// Contour kind, default DiamondType1, saved as a6. Process replays it through an
        /// IDataTaskRef&lt;DiamondContourKind&gt; cast.
        /// </summary>
        public DiamondContourKind DiamondContourValue {
            get {
                return this.contourValue;
            }

            set {
                if (this.contourValue != value) {
                    AddTransactionTask(this.contourValue, value, DiamondDataProperties.DiamondContourValue);
                    this.contourValue = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.DiamondContourValue);
                }
            }
        }

        /// <summary>
        /// Stepping kind, default Kind1_2, saved as a7. It is stored independently of the two
        /// user-defined step values.
        /// </summary>
        public DiamondSteppingKind DiamondSteppingValue {
            get {
                return this.steppingValue;
            }

            set {
                if (this.steppingValue != value) {
                    AddTransactionTask(this.steppingValue, value, DiamondDataProperties.DiamondSteppingValue);
                    this.steppingValue = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.DiamondSteppingValue);
                }
            }
        }

        /// <summary>
        /// Horizontal user-defined step, default 1, saved as a8 whatever the stepping kind.
        /// </summary>
        public ushort UserDefinedSteppingHorizontal {
            get {
                return this.userDefinedSteppingHorizontal;
            }

            set {
                if (this.userDefinedSteppingHorizontal != value) {
                    AddTransactionTask(this.userDefinedSteppingHorizontal, value, DiamondDataProperties.UserDefinedSteppingHorizontal);
                    this.userDefinedSteppingHorizontal = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.UserDefinedSteppingHorizontal);
                }
            }
        }

        /// <summary>
        /// Vertical user-defined step, default 2, saved as a9.
        /// </summary>
        public ushort UserDefinedSteppingVertical {
            get {
                return this.userDefinedSteppingVertical;
            }

            set {
                if (this.userDefinedSteppingVertical != value) {
                    AddTransactionTask(this.userDefinedSteppingVertical, value, DiamondDataProperties.UserDefinedSteppingVertical);
                    this.userDefinedSteppingVertical = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.UserDefinedSteppingVertical);
                }
            }
        }

        /// <summary>
        /// Fancy-stitch switch, default true, saved as b0 on every Save. Turning it off keeps all
        /// fancy-stitch colors, modules and needle actions as they are.
        /// </summary>
        public bool UseFancyStitch {
            get {
                return this.useFancyStitch;
            }

            set {
                if (this.useFancyStitch != value) {
                    AddTransactionTask(this.useFancyStitch, value, DiamondDataProperties.UseFancyStitch);
                    this.useFancyStitch = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.UseFancyStitch);
                }
            }
        }

        /// <summary>
        /// Default false. It is saved as p1 on every Save and read in both Load versions.
        /// </summary>
        public bool UseRightSideFancyStitchesColor {
            get {
                return this.useRightSideFancyStitchesColor;
            }

            set {
                if (this.useRightSideFancyStitchesColor != value) {
                    AddTransactionTask(this.useRightSideFancyStitchesColor, value, DiamondDataProperties.UseRightSideFancyStitchesColor);
                    this.useRightSideFancyStitchesColor = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.UseRightSideFancyStitchesColor);
                }
            }
        }

        /// <summary>
        /// Horizontal fancy-stitch offset, default 0. Save writes b1 only for a non-zero value, so
        /// both negative and positive offsets are written.
        /// </summary>
        public short OffsetFancyStitchHorizontal {
            get {
                return this.offsetFancyStitchHorizontal;
            }

            set {
                if (this.offsetFancyStitchHorizontal != value) {
                    AddTransactionTask(this.offsetFancyStitchHorizontal, value, DiamondDataProperties.OffsetFancyStitchHorizontal);
                    this.offsetFancyStitchHorizontal = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.OffsetFancyStitchHorizontal);
                }
            }
        }

        /// <summary>
        /// Vertical fancy-stitch offset, default 0, written as b2 only when non-zero.
        /// </summary>
        public short OffsetFancyStitchVertical {
            get {
                return this.offsetFancyStitchVertical;
            }

            set {
                if (this.offsetFancyStitchVertical != value) {
                    AddTransactionTask(this.offsetFancyStitchVertical, value, DiamondDataProperties.OffsetFancyStitchVertical);
                    this.offsetFancyStitchVertical = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.OffsetFancyStitchVertical);
                }
            }
        }

        /// <summary>
        /// Left-up filling color key, default Key16(1), saved as b3 when its Key is non-zero. Key16
        /// setters differ from the plain setters in the comparison and in an added usage step.
        /// </summary>
        public Key16 LeftUpFillingColorKey {
            get {
                return this.leftUpFillingColorKey;
            }

            set {
                // Only the Key member is compared, so assigning another Key16 with the same Key is
                // treated as no change and the stored value is kept.
                if (this.leftUpFillingColorKey.Key != value.Key) {
                    AddTransactionTask(this.leftUpFillingColorKey, value, DiamondDataProperties.LeftUpFillingColorKey);
                    // Runs after the task is recorded and while the field still holds the old key,
                    // so the owner receives both the old and the new key for its Color table
                    // usage.
                    UpdateTableUsed(this.leftUpFillingColorKey, value, TableKind.Color, this.patternElement);
                    this.leftUpFillingColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFillingColorKey);
                }
            }
        }

        /// <summary>
        /// Left-down filling color, default Key16(1) like left-up, saved as b4 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 LeftDownFillingColorKey {
            get {
                return this.leftDownFillingColorKey;
            }

            set {
                if (this.leftDownFillingColorKey.Key != value.Key) {
                    AddTransactionTask(this.leftDownFillingColorKey, value, DiamondDataProperties.LeftDownFillingColorKey);
                    UpdateTableUsed(this.leftDownFillingColorKey, value, TableKind.Color, this.patternElement);
                    this.leftDownFillingColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFillingColorKey);
                }
            }
        }

        /// <summary>
        /// Right-up filling color, default Key16(5), saved as b5 when its Key is non-zero.
        /// </summary>
        public Key16 RightUpFillingColorKey {
            get {
                return this.rightUpFillingColorKey;
            }

            set {
                if (this.rightUpFillingColorKey.Key != value.Key) {
                    AddTransactionTask(this.rightUpFillingColorKey, value, DiamondDataProperties.RightUpFillingColorKey);
                    UpdateTableUsed(this.rightUpFillingColorKey, value, TableKind.Color, this.patternElement);
                    this.rightUpFillingColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFillingColorKey);
                }
            }
        }

        /// <summary>
        /// Right-down filling color, default Key16(5), saved as b6 when its Key is non-zero.
        /// </summary>
        public Key16 RightDownFillingColorKey {
            get {
                return this.rightDownFillingColorKey;
            }

            set {
                if (this.rightDownFillingColorKey.Key != value.Key) {
                    AddTransactionTask(this.rightDownFillingColorKey, value, DiamondDataProperties.RightDownFillingColorKey);
                    UpdateTableUsed(this.rightDownFillingColorKey, value, TableKind.Color, this.patternElement);
                    this.rightDownFillingColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFillingColorKey);
                }
            }
        }

        /// <summary>
        /// Center filling color, default Key16(2), saved as b7 when its Key is non-zero.
        /// </summary>
        public Key16 CenterFillingColorKey {
            get {
                return this.centerFillingColorKey;
            }

            set {
                if (this.centerFillingColorKey.Key != value.Key) {
                    AddTransactionTask(this.centerFillingColorKey, value, DiamondDataProperties.CenterFillingColorKey);
                    UpdateTableUsed(this.centerFillingColorKey, value, TableKind.Color, this.patternElement);
                    this.centerFillingColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFillingColorKey);
                }
            }
        }

        /// <summary>
        /// Left-up filling module reference, saved as b8 unless IsEmpty. Its setter inserts a
        /// module usage update between recording the task and assigning the field.
        /// </summary>
        public UnionKeKeyOrId LeftUpFillingElementKeyOrId {
            get {
                return this.leftUpFillingElementKeyOrId;
            }

            set {
                // Uses the type's own != operator, so reassigning an equal value records nothing.
                if (this.leftUpFillingElementKeyOrId != value) {
                    AddTransactionTask(this.leftUpFillingElementKeyOrId, value, DiamondDataProperties.LeftUpFillingElementKeyOrId);
                    // Goes through this class's UpdateModuleUsed, which forwards to the owner only
                    // when the owner does not already list the new key as used.
                    UpdateModuleUsed(this.leftUpFillingElementKeyOrId, value, this.patternElement);
                    this.leftUpFillingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFillingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Left-up filling needle actions, saved as e5 from ToString when not null. No usage
        /// tracking runs for needle actions, in the setter or in Load.
        /// </summary>
        public NeedleActionIds LeftUpNeedleActions {
            get {
                return this.leftUpNeedleActions;
            }

            set {
                // Compared by reference, so a new NeedleActionIds with identical contents still
                // counts as a change, while null over null does not. At construction, the null
                // assignments to the fancy-stitch actions therefore fire nothing.
                if (!object.ReferenceEquals(this.leftUpNeedleActions, value)) {
                    AddTransactionTask(this.leftUpNeedleActions, value, DiamondDataProperties.LeftUpNeedleActions);
                    this.leftUpNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpNeedleActions);
                }
            }
        }

        /// <summary>
        /// Left-down filling module reference, saved as b9 unless IsEmpty, with the same module
        /// usage step as left-up.
        /// </summary>
        public UnionKeKeyOrId LeftDownFillingElementKeyOrId {
            get {
                return this.leftDownFillingElementKeyOrId;
            }

            set {
                if (this.leftDownFillingElementKeyOrId != value) {
                    AddTransactionTask(this.leftDownFillingElementKeyOrId, value, DiamondDataProperties.LeftDownFillingElementKeyOrId);
                    UpdateModuleUsed(this.leftDownFillingElementKeyOrId, value, this.patternElement);
                    this.leftDownFillingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFillingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Left-down filling needle actions, saved as e6 when not null; ResetToDefault gives them
        /// the same instance as the other filling regions.
        /// </summary>
        public NeedleActionIds LeftDownNeedleActions {
            get {
                return this.leftDownNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.leftDownNeedleActions, value)) {
                    AddTransactionTask(this.leftDownNeedleActions, value, DiamondDataProperties.LeftDownNeedleActions);
                    this.leftDownNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownNeedleActions);
                }
            }
        }

        /// <summary>
        /// Right-up filling module reference, saved as c0 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId RightUpFillingElementKeyOrId {
            get {
                return this.rightUpFillingElementKeyOrId;
            }

            set {
                if (this.rightUpFillingElementKeyOrId != value) {
                    AddTransactionTask(this.rightUpFillingElementKeyOrId, value, DiamondDataProperties.RightUpFillingElementKeyOrId);
                    UpdateModuleUsed(this.rightUpFillingElementKeyOrId, value, this.patternElement);
                    this.rightUpFillingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFillingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Right-up filling needle actions, saved as e7 when not null.
        /// </summary>
        public NeedleActionIds RightUpNeedleActions {
            get {
                return this.rightUpNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.rightUpNeedleActions, value)) {
                    AddTransactionTask(this.rightUpNeedleActions, value, DiamondDataProperties.RightUpNeedleActions);
                    this.rightUpNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpNeedleActions);
                }
            }
        }

        /// <summary>
        /// Right-down filling module reference, saved as c1 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId RightDownFillingElementKeyOrId {
            get {
                return this.rightDownFillingElementKeyOrId;
            }

            set {
                if (this.rightDownFillingElementKeyOrId != value) {
                    AddTransactionTask(this.rightDownFillingElementKeyOrId, value, DiamondDataProperties.RightDownFillingElementKeyOrId);
                    UpdateModuleUsed(this.rightDownFillingElementKeyOrId, value, this.patternElement);
                    this.rightDownFillingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFillingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Right-down filling needle actions, saved as e8 when not null.
        /// </summary>
        public NeedleActionIds RightDownNeedleActions {
            get {
                return this.rightDownNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.rightDownNeedleActions, value)) {
                    AddTransactionTask(this.rightDownNeedleActions, value, DiamondDataProperties.RightDownNeedleActions);
                    this.rightDownNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownNeedleActions);
                }
            }
        }

        /// <summary>
        /// Center filling module reference, saved as c2 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId CenterFillingElementKeyOrId {
            get {
                return this.centerFillingElementKeyOrId;
            }

            set {
                if (this.centerFillingElementKeyOrId != value) {
                    AddTransactionTask(this.centerFillingElementKeyOrId, value, DiamondDataProperties.CenterFillingElementKeyOrId);
                    UpdateModuleUsed(this.centerFillingElementKeyOrId, value, this.patternElement);
                    this.centerFillingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFillingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Center filling needle actions, saved as e9 when not null. ResetToDefault assigns the
        /// same instance here as to the four other filling regions.
        /// </summary>
        public NeedleActionIds CenterNeedleActions {
            get {
                return this.centerNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.centerNeedleActions, value)) {
                    AddTransactionTask(this.centerNeedleActions, value, DiamondDataProperties.CenterNeedleActions);
                    this.centerNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterNeedleActions);
                }
            }
        }

        /// <summary>
        /// First left-up fancy-stitch color, default Key16(3), written as c3 when its Key is
        /// non-zero. Like the filling colors, it passes old and new keys to the owner's Color table
        /// usage before assignment.
        /// </summary>
        public Key16 LeftUpFancyStitchFirstColorKey {
            get {
                return this.leftUpFancyStitchFirstColorKey;
            }

            set {
                if (this.leftUpFancyStitchFirstColorKey.Key != value.Key) {
                    AddTransactionTask(this.leftUpFancyStitchFirstColorKey, value, DiamondDataProperties.LeftUpFancyStitchFirstColorKey);
                    UpdateTableUsed(this.leftUpFancyStitchFirstColorKey, value, TableKind.Color, this.patternElement);
                    this.leftUpFancyStitchFirstColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFancyStitchFirstColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the first left-up fancy stitch, saved as c4 unless IsEmpty, with a usage
        /// update through UpdateModuleUsed.
        /// </summary>
        public UnionKeKeyOrId LeftUpFancyStitchFirstElementKeyOrId {
            get {
                return this.leftUpFancyStitchFirstElementKeyOrId;
            }

            set {
                if (this.leftUpFancyStitchFirstElementKeyOrId != value) {
                    AddTransactionTask(this.leftUpFancyStitchFirstElementKeyOrId, value, DiamondDataProperties.LeftUpFancyStitchFirstElementKeyOrId);
                    UpdateModuleUsed(this.leftUpFancyStitchFirstElementKeyOrId, value, this.patternElement);
                    this.leftUpFancyStitchFirstElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFancyStitchFirstElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the first left-up fancy stitch, default null, saved as m0 when set.
        /// </summary>
        public NeedleActionIds LeftUpFancyStitchFirstNeedleActions {
            get {
                return this.leftUpFancyStitchFirstNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.leftUpFancyStitchFirstNeedleActions, value)) {
                    AddTransactionTask(this.leftUpFancyStitchFirstNeedleActions, value, DiamondDataProperties.LeftUpFancyStitchFirstNeedleActions);
                    this.leftUpFancyStitchFirstNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFancyStitchFirstNeedleActions);
                }
            }
        }

        /// <summary>
        /// Second left-up fancy-stitch color, default Key16(3), written as c5 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 LeftUpFancyStitchSecondColorKey {
            get {
                return this.leftUpFancyStitchSecondColorKey;
            }

            set {
                if (this.leftUpFancyStitchSecondColorKey.Key != value.Key) {
                    AddTransactionTask(this.leftUpFancyStitchSecondColorKey, value, DiamondDataProperties.LeftUpFancyStitchSecondColorKey);
                    UpdateTableUsed(this.leftUpFancyStitchSecondColorKey, value, TableKind.Color, this.patternElement);
                    this.leftUpFancyStitchSecondColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFancyStitchSecondColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the second left-up fancy stitch, saved as c6 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId LeftUpFancyStitchSecondElementKeyOrId {
            get {
                return this.leftUpFancyStitchSecondElementKeyOrId;
            }

            set {
                if (this.leftUpFancyStitchSecondElementKeyOrId != value) {
                    AddTransactionTask(this.leftUpFancyStitchSecondElementKeyOrId, value, DiamondDataProperties.LeftUpFancyStitchSecondElementKeyOrId);
                    UpdateModuleUsed(this.leftUpFancyStitchSecondElementKeyOrId, value, this.patternElement);
                    this.leftUpFancyStitchSecondElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFancyStitchSecondElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the second left-up fancy stitch, default null, saved as m1 when set.
        /// </summary>
        public NeedleActionIds LeftUpFancyStitchSecondNeedleActions {
            get {
                return this.leftUpFancyStitchSecondNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.leftUpFancyStitchSecondNeedleActions, value)) {
                    AddTransactionTask(this.leftUpFancyStitchSecondNeedleActions, value, DiamondDataProperties.LeftUpFancyStitchSecondNeedleActions);
                    this.leftUpFancyStitchSecondNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftUpFancyStitchSecondNeedleActions);
                }
            }
        }

        /// <summary>
        /// First left-down fancy-stitch color, default Key16(3), written as c7 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 LeftDownFancyStitchFirstColorKey {
            get {
                return this.leftDownFancyStitchFirstColorKey;
            }

            set {
                if (this.leftDownFancyStitchFirstColorKey.Key != value.Key) {
                    AddTransactionTask(this.leftDownFancyStitchFirstColorKey, value, DiamondDataProperties.LeftDownFancyStitchFirstColorKey);
                    UpdateTableUsed(this.leftDownFancyStitchFirstColorKey, value, TableKind.Color, this.patternElement);
                    this.leftDownFancyStitchFirstColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFancyStitchFirstColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the first left-down fancy stitch, saved as c8 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId LeftDownFancyStitchFirstElementKeyOrId {
            get {
                return this.leftDownFancyStitchFirstElementKeyOrId;
            }

            set {
                if (this.leftDownFancyStitchFirstElementKeyOrId != value) {
                    AddTransactionTask(this.leftDownFancyStitchFirstElementKeyOrId, value, DiamondDataProperties.LeftDownFancyStitchFirstElementKeyOrId);
                    UpdateModuleUsed(this.leftDownFancyStitchFirstElementKeyOrId, value, this.patternElement);
                    this.leftDownFancyStitchFirstElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFancyStitchFirstElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the first left-down fancy stitch, default null, saved as m2 when set.
        /// </summary>
        public NeedleActionIds LeftDownFancyStitchFirstNeedleActions {
            get {
                return this.leftDownFancyStitchFirstNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.leftDownFancyStitchFirstNeedleActions, value)) {
                    AddTransactionTask(this.leftDownFancyStitchFirstNeedleActions, value, DiamondDataProperties.LeftDownFancyStitchFirstNeedleActions);
                    this.leftDownFancyStitchFirstNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFancyStitchFirstNeedleActions);
                }
            }
        }

        /// <summary>
        /// Second left-down fancy-stitch color, default Key16(3), written as c9 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 LeftDownFancyStitchSecondColorKey {
            get {
                return this.leftDownFancyStitchSecondColorKey;
            }

            set {
                if (this.leftDownFancyStitchSecondColorKey.Key != value.Key) {
                    AddTransactionTask(this.leftDownFancyStitchSecondColorKey, value, DiamondDataProperties.LeftDownFancyStitchSecondColorKey);
                    UpdateTableUsed(this.leftDownFancyStitchSecondColorKey, value, TableKind.Color, this.patternElement);
                    this.leftDownFancyStitchSecondColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFancyStitchSecondColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the second left-down fancy stitch, saved as d0 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId LeftDownFancyStitchSecondElementKeyOrId {
            get {
                return this.leftDownFancyStitchSecondElementKeyOrId;
            }

            set {
                if (this.leftDownFancyStitchSecondElementKeyOrId != value) {
                    AddTransactionTask(this.leftDownFancyStitchSecondElementKeyOrId, value, DiamondDataProperties.LeftDownFancyStitchSecondElementKeyOrId);
                    UpdateModuleUsed(this.leftDownFancyStitchSecondElementKeyOrId, value, this.patternElement);
                    this.leftDownFancyStitchSecondElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFancyStitchSecondElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the second left-down fancy stitch, default null, saved as m3 when
        /// set.
        /// </summary>
        public NeedleActionIds LeftDownFancyStitchSecondNeedleActions {
            get {
                return this.leftDownFancyStitchSecondNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.leftDownFancyStitchSecondNeedleActions, value)) {
                    AddTransactionTask(this.leftDownFancyStitchSecondNeedleActions, value, DiamondDataProperties.LeftDownFancyStitchSecondNeedleActions);
                    this.leftDownFancyStitchSecondNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.LeftDownFancyStitchSecondNeedleActions);
                }
            }
        }

        /// <summary>
        /// First right-up fancy-stitch color, default Key16(4), written as d1 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 RightUpFancyStitchFirstColorKey {
            get {
                return this.rightUpFancyStitchFirstColorKey;
            }

            set {
                if (this.rightUpFancyStitchFirstColorKey.Key != value.Key) {
                    AddTransactionTask(this.rightUpFancyStitchFirstColorKey, value, DiamondDataProperties.RightUpFancyStitchFirstColorKey);
                    UpdateTableUsed(this.rightUpFancyStitchFirstColorKey, value, TableKind.Color, this.patternElement);
                    this.rightUpFancyStitchFirstColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFancyStitchFirstColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the first right-up fancy stitch, saved as d2 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId RightUpFancyStitchFirstElementKeyOrId {
            get {
                return this.rightUpFancyStitchFirstElementKeyOrId;
            }

            set {
                if (this.rightUpFancyStitchFirstElementKeyOrId != value) {
                    AddTransactionTask(this.rightUpFancyStitchFirstElementKeyOrId, value, DiamondDataProperties.RightUpFancyStitchFirstElementKeyOrId);
                    UpdateModuleUsed(this.rightUpFancyStitchFirstElementKeyOrId, value, this.patternElement);
                    this.rightUpFancyStitchFirstElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFancyStitchFirstElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the first right-up fancy stitch, default null, saved as m4 when set.
        /// </summary>
        public NeedleActionIds RightUpFancyStitchFirstNeedleActions {
            get {
                return this.rightUpFancyStitchFirstNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.rightUpFancyStitchFirstNeedleActions, value)) {
                    AddTransactionTask(this.rightUpFancyStitchFirstNeedleActions, value, DiamondDataProperties.RightUpFancyStitchFirstNeedleActions);
                    this.rightUpFancyStitchFirstNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFancyStitchFirstNeedleActions);
                }
            }
        }

        /// <summary>
        /// Second right-up fancy-stitch color, default Key16(4), written as d3 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 RightUpFancyStitchSecondColorKey {
            get {
                return this.rightUpFancyStitchSecondColorKey;
            }

            set {
                if (this.rightUpFancyStitchSecondColorKey.Key != value.Key) {
                    AddTransactionTask(this.rightUpFancyStitchSecondColorKey, value, DiamondDataProperties.RightUpFancyStitchSecondColorKey);
                    UpdateTableUsed(this.rightUpFancyStitchSecondColorKey, value, TableKind.Color, this.patternElement);
                    this.rightUpFancyStitchSecondColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFancyStitchSecondColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the second right-up fancy stitch, saved as d4 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId RightUpFancyStitchSecondElementKeyOrId {
            get {
                return this.rightUpFancyStitchSecondElementKeyOrId;
            }

            set {
                if (this.rightUpFancyStitchSecondElementKeyOrId != value) {
                    AddTransactionTask(this.rightUpFancyStitchSecondElementKeyOrId, value, DiamondDataProperties.RightUpFancyStitchSecondElementKeyOrId);
                    UpdateModuleUsed(this.rightUpFancyStitchSecondElementKeyOrId, value, this.patternElement);
                    this.rightUpFancyStitchSecondElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFancyStitchSecondElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the second right-up fancy stitch, default null, saved as m5 when set.
        /// </summary>
        public NeedleActionIds RightUpFancyStitchSecondNeedleActions {
            get {
                return this.rightUpFancyStitchSecondNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.rightUpFancyStitchSecondNeedleActions, value)) {
                    AddTransactionTask(this.rightUpFancyStitchSecondNeedleActions, value, DiamondDataProperties.RightUpFancyStitchSecondNeedleActions);
                    this.rightUpFancyStitchSecondNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightUpFancyStitchSecondNeedleActions);
                }
            }
        }

        /// <summary>
        /// First right-down fancy-stitch color, default Key16(4), written as d5 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 RightDownFancyStitchFirstColorKey {
            get {
                return this.rightDownFancyStitchFirstColorKey;
            }

            set {
                if (this.rightDownFancyStitchFirstColorKey.Key != value.Key) {
                    AddTransactionTask(this.rightDownFancyStitchFirstColorKey, value, DiamondDataProperties.RightDownFancyStitchFirstColorKey);
                    UpdateTableUsed(this.rightDownFancyStitchFirstColorKey, value, TableKind.Color, this.patternElement);
                    this.rightDownFancyStitchFirstColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFancyStitchFirstColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the first right-down fancy stitch, saved as d6 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId RightDownFancyStitchFirstElementKeyOrId {
            get {
                return this.rightDownFancyStitchFirstElementKeyOrId;
            }

            set {
                if (this.rightDownFancyStitchFirstElementKeyOrId != value) {
                    AddTransactionTask(this.rightDownFancyStitchFirstElementKeyOrId, value, DiamondDataProperties.RightDownFancyStitchFirstElementKeyOrId);
                    UpdateModuleUsed(this.rightDownFancyStitchFirstElementKeyOrId, value, this.patternElement);
                    this.rightDownFancyStitchFirstElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFancyStitchFirstElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the first right-down fancy stitch, default null, saved as m6 when
        /// set.
        /// </summary>
        public NeedleActionIds RightDownFancyStitchFirstNeedleActions {
            get {
                return this.rightDownFancyStitchFirstNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.rightDownFancyStitchFirstNeedleActions, value)) {
                    AddTransactionTask(this.rightDownFancyStitchFirstNeedleActions, value, DiamondDataProperties.RightDownFancyStitchFirstNeedleActions);
                    this.rightDownFancyStitchFirstNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFancyStitchFirstNeedleActions);
                }
            }
        }

        /// <summary>
        /// Second right-down fancy-stitch color, default Key16(4), written as d7 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 RightDownFancyStitchSecondColorKey {
            get {
                return this.rightDownFancyStitchSecondColorKey;
            }

            set {
                if (this.rightDownFancyStitchSecondColorKey.Key != value.Key) {
                    AddTransactionTask(this.rightDownFancyStitchSecondColorKey, value, DiamondDataProperties.RightDownFancyStitchSecondColorKey);
                    UpdateTableUsed(this.rightDownFancyStitchSecondColorKey, value, TableKind.Color, this.patternElement);
                    this.rightDownFancyStitchSecondColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFancyStitchSecondColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the second right-down fancy stitch, saved as d8 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId RightDownFancyStitchSecondElementKeyOrId {
            get {
                return this.rightDownFancyStitchSecondElementKeyOrId;
            }

            set {
                if (this.rightDownFancyStitchSecondElementKeyOrId != value) {
                    AddTransactionTask(this.rightDownFancyStitchSecondElementKeyOrId, value, DiamondDataProperties.RightDownFancyStitchSecondElementKeyOrId);
                    UpdateModuleUsed(this.rightDownFancyStitchSecondElementKeyOrId, value, this.patternElement);
                    this.rightDownFancyStitchSecondElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFancyStitchSecondElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the second right-down fancy stitch, default null, saved as m7 when
        /// set.
        /// </summary>
        public NeedleActionIds RightDownFancyStitchSecondNeedleActions {
            get {
                return this.rightDownFancyStitchSecondNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.rightDownFancyStitchSecondNeedleActions, value)) {
                    AddTransactionTask(this.rightDownFancyStitchSecondNeedleActions, value, DiamondDataProperties.RightDownFancyStitchSecondNeedleActions);
                    this.rightDownFancyStitchSecondNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.RightDownFancyStitchSecondNeedleActions);
                }
            }
        }

        /// <summary>
        /// First center fancy-stitch color, default Key16(4), written as d9 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 CenterFancyStitchFirstColorKey {
            get {
                return this.centerFancyStitchFirstColorKey;
            }

            set {
                if (this.centerFancyStitchFirstColorKey.Key != value.Key) {
                    AddTransactionTask(this.centerFancyStitchFirstColorKey, value, DiamondDataProperties.CenterFancyStitchFirstColorKey);
                    UpdateTableUsed(this.centerFancyStitchFirstColorKey, value, TableKind.Color, this.patternElement);
                    this.centerFancyStitchFirstColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFancyStitchFirstColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the first center fancy stitch, saved as e0 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId CenterFancyStitchFirstElementKeyOrId {
            get {
                return this.centerFancyStitchFirstElementKeyOrId;
            }

            set {
                if (this.centerFancyStitchFirstElementKeyOrId != value) {
                    AddTransactionTask(this.centerFancyStitchFirstElementKeyOrId, value, DiamondDataProperties.CenterFancyStitchFirstElementKeyOrId);
                    UpdateModuleUsed(this.centerFancyStitchFirstElementKeyOrId, value, this.patternElement);
                    this.centerFancyStitchFirstElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFancyStitchFirstElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the first center fancy stitch, default null, saved as m8 when set.
        /// </summary>
        public NeedleActionIds CenterFancyStitchFirstNeedleActions {
            get {
                return this.centerFancyStitchFirstNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.centerFancyStitchFirstNeedleActions, value)) {
                    AddTransactionTask(this.centerFancyStitchFirstNeedleActions, value, DiamondDataProperties.CenterFancyStitchFirstNeedleActions);
                    this.centerFancyStitchFirstNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFancyStitchFirstNeedleActions);
                }
            }
        }

        /// <summary>
        /// Second center fancy-stitch color, default Key16(4), written as e1 when its Key is
        /// non-zero.
        /// </summary>
        public Key16 CenterFancyStitchSecondColorKey {
            get {
                return this.centerFancyStitchSecondColorKey;
            }

            set {
                if (this.centerFancyStitchSecondColorKey.Key != value.Key) {
                    AddTransactionTask(this.centerFancyStitchSecondColorKey, value, DiamondDataProperties.CenterFancyStitchSecondColorKey);
                    UpdateTableUsed(this.centerFancyStitchSecondColorKey, value, TableKind.Color, this.patternElement);
                    this.centerFancyStitchSecondColorKey = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFancyStitchSecondColorKey);
                }
            }
        }

        /// <summary>
        /// Module for the second center fancy stitch, saved as e2 unless IsEmpty.
        /// </summary>
        public UnionKeKeyOrId CenterFancyStitchSecondElementKeyOrId {
            get {
                return this.centerFancyStitchSecondElementKeyOrId;
            }

            set {
                if (this.centerFancyStitchSecondElementKeyOrId != value) {
                    AddTransactionTask(this.centerFancyStitchSecondElementKeyOrId, value, DiamondDataProperties.CenterFancyStitchSecondElementKeyOrId);
                    UpdateModuleUsed(this.centerFancyStitchSecondElementKeyOrId, value, this.patternElement);
                    this.centerFancyStitchSecondElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFancyStitchSecondElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Needle actions for the second center fancy stitch, default null, saved as m9 when set.
        /// </summary>
        public NeedleActionIds CenterFancyStitchSecondNeedleActions {
            get {
                return this.centerFancyStitchSecondNeedleActions;
            }

            set {
                if (!object.ReferenceEquals(this.centerFancyStitchSecondNeedleActions, value)) {
                    AddTransactionTask(this.centerFancyStitchSecondNeedleActions, value, DiamondDataProperties.CenterFancyStitchSecondNeedleActions);
                    this.centerFancyStitchSecondNeedleActions = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.CenterFancyStitchSecondNeedleActions);
                }
            }
        }

        /// <summary>
        /// Module reference that belongs to no region pair, saved as e3 unless IsEmpty. Its default
        /// id differs from the one shared by every region module, and its changes go through the
        /// same UpdateModuleUsed check.
        /// </summary>
        public UnionKeKeyOrId FancyStitchBreakElementKeyOrId {
            get {
                return this.fancyStitchBreakElementKeyOrId;
            }

            set {
                if (this.fancyStitchBreakElementKeyOrId != value) {
                    AddTransactionTask(this.fancyStitchBreakElementKeyOrId, value, DiamondDataProperties.FancyStitchBreakElementKeyOrId);
                    UpdateModuleUsed(this.fancyStitchBreakElementKeyOrId, value, this.patternElement);
                    this.fancyStitchBreakElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(DiamondDataProperties.FancyStitchBreakElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Restores every scalar, key, module reference and needle-action setting to a fixed
        /// default by assigning through the public setters. On an existing instance, each differing
        /// value records a task, updates usage, marks the owner modified and raises Changed, one
        /// property at a time. The two single-diamond lists are not cleared.
        /// </summary>
        public void ResetToDefault() {
            // The assignments run in this order, and Changed fires in the same order. A handler
            // can therefore observe a state where some properties are already defaulted while
            // others still hold earlier values.
            DiamondColorValue = DiamondColorKind.DifferentColors;
            YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid = Guid.Empty;
            RepeatWidthInStitches = 43;
            RepeatWidthInInch = 8.6;
            RepeatCountHorizontal = 1;
            RepeatCountVertical = 1;
            DistanceHorizontal = -1;
            DistanceVertical = 0;
            DiamondContourValue = DiamondContourKind.DiamondType1;
            DiamondSteppingValue = DiamondSteppingKind.Kind1_2;
            UserDefinedSteppingHorizontal = 1;
            UserDefinedSteppingVertical = 2;
            // Fancy stitching is switched on by default, while the right-side color flag below
            // stays off.
            UseFancyStitch = true;
            UseRightSideFancyStitchesColor = false;
            OffsetFancyStitchHorizontal = 0;
            OffsetFancyStitchVertical = 0;
            // Filling colors default to key 1 for both left regions, key 5 for both right regions
            // and key 2 for the center. Each assignment passes the previous and the new key to the
            // owner's UpdateTableUsed.
            LeftUpFillingColorKey = new Key16(1);
            LeftDownFillingColorKey = new Key16(1);
            RightUpFillingColorKey = new Key16(5);
            RightDownFillingColorKey = new Key16(5);
            CenterFillingColorKey = new Key16(2);
            // All fifteen region module references get one shared id. If the owner reports that
            // key as used once the first is registered, UpdateModuleUsed forwards nothing for the
            // later ones.
            LeftUpFillingElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            LeftDownFillingElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            RightUpFillingElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            RightDownFillingElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            CenterFillingElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            // Left fancy-stitch colors default to key 3; the right and center ones further down
            // default to key 4.
            LeftUpFancyStitchFirstColorKey = new Key16(3);
            LeftUpFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            LeftUpFancyStitchSecondColorKey = new Key16(3);
            LeftUpFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            LeftDownFancyStitchFirstColorKey = new Key16(3);
            LeftDownFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            LeftDownFancyStitchSecondColorKey = new Key16(3);
            LeftDownFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            RightUpFancyStitchFirstColorKey = new Key16(4);
            RightUpFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            RightUpFancyStitchSecondColorKey = new Key16(4);
            RightUpFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            RightDownFancyStitchFirstColorKey = new Key16(4);
            RightDownFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            RightDownFancyStitchSecondColorKey = new Key16(4);
            RightDownFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            CenterFancyStitchFirstColorKey = new Key16(4);
            CenterFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            CenterFancyStitchSecondColorKey = new Key16(4);
            CenterFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(new Guid("1f61b38d-2cc2-4f4e-aea5-78928b9d9c26"));
            // The only module reference here with a different default id.
            FancyStitchBreakElementKeyOrId = new UnionKeKeyOrId(new Guid("1D53F172-00CB-49BD-BDEF-F3E76F883D50"));

            // A single NeedleActionIds instance is built here and shared by reference across all
            // five filling regions. A later setter call that replaces one region's value leaves
            // the others still holding this instance.
            NeedleActionIds needleActions = new NeedleActionIds((NeedleActionId)132, (NeedleActionId)131);
            // Each call to ResetToDefault builds a new instance, so under reference comparison
            // every filling region records a change on a repeat call, even when its previous
            // actions had the same contents.
            LeftUpNeedleActions = needleActions;
            LeftDownNeedleActions = needleActions;
            RightUpNeedleActions = needleActions;
            RightDownNeedleActions = needleActions;
            CenterNeedleActions = needleActions;

            // Fancy-stitch needle actions default to null, which Save treats as absent and leaves
            // out of m0 to m9.
            LeftUpFancyStitchFirstNeedleActions = null;
            LeftUpFancyStitchSecondNeedleActions = null;
            LeftDownFancyStitchFirstNeedleActions = null;
            LeftDownFancyStitchSecondNeedleActions = null;
            RightUpFancyStitchFirstNeedleActions = null;
            RightUpFancyStitchSecondNeedleActions = null;
            RightDownFancyStitchFirstNeedleActions = null;
            RightDownFancyStitchSecondNeedleActions = null;
            CenterFancyStitchFirstNeedleActions = null;
            CenterFancyStitchSecondNeedleActions = null;
        }

        /// <summary>
        /// Copies every setting into target through its setters, then copies both lists through
        /// their own CopyTo. Because setters skip equal values, only properties that differ on
        /// target record tasks and raise Changed there. target must not be null, and copying onto
        /// this same instance changes nothing.
        /// </summary>
        public void CopyTo(IDiamondData target) {
            // Reads this instance's fields directly; the getters would return the same values.
            target.DiamondColorValue = this.colorValue;
            target.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid = this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid;
            target.RepeatWidthInStitches = this.repeatWidthInStitches;
            target.RepeatWidthInInch = this.repeatWidthInInch;
            target.RepeatCountHorizontal = this.repeatCountHorizontal;
            target.RepeatCountVertical = this.repeatCountVertical;
            target.DistanceHorizontal = this.distanceHorizontal;
            target.DistanceVertical = this.distanceVertical;
            target.DiamondContourValue = this.contourValue;
            target.DiamondSteppingValue = this.steppingValue;
            target.UserDefinedSteppingHorizontal = this.userDefinedSteppingHorizontal;
            target.UserDefinedSteppingVertical = this.userDefinedSteppingVertical;

            target.UseFancyStitch = this.useFancyStitch;
            target.UseRightSideFancyStitchesColor = this.useRightSideFancyStitchesColor;
            target.OffsetFancyStitchHorizontal = this.offsetFancyStitchHorizontal;
            target.OffsetFancyStitchVertical = this.offsetFancyStitchVertical;

            // When target is a DiamondData, Key16 equality there is by Key only. A source key
            // whose Key matches the target's leaves the target's stored value untouched.
            target.LeftUpFillingColorKey = this.leftUpFillingColorKey;
            target.LeftDownFillingColorKey = this.leftDownFillingColorKey;
            target.RightUpFillingColorKey = this.rightUpFillingColorKey;
            target.RightDownFillingColorKey = this.rightDownFillingColorKey;
            target.CenterFillingColorKey = this.centerFillingColorKey;

            // When target is a DiamondData, its module setters report usage to the target's owner,
            // not to this instance's owner.
            target.LeftUpFillingElementKeyOrId = this.leftUpFillingElementKeyOrId;
            target.LeftDownFillingElementKeyOrId = this.leftDownFillingElementKeyOrId;
            target.RightUpFillingElementKeyOrId = this.rightUpFillingElementKeyOrId;
            target.RightDownFillingElementKeyOrId = this.rightDownFillingElementKeyOrId;
            target.CenterFillingElementKeyOrId = this.centerFillingElementKeyOrId;

            target.LeftUpFancyStitchFirstColorKey = this.leftUpFancyStitchFirstColorKey;
            target.LeftUpFancyStitchFirstElementKeyOrId = this.leftUpFancyStitchFirstElementKeyOrId;

            target.LeftUpFancyStitchSecondColorKey = this.leftUpFancyStitchSecondColorKey;
            target.LeftUpFancyStitchSecondElementKeyOrId = this.leftUpFancyStitchSecondElementKeyOrId;

            target.LeftDownFancyStitchFirstColorKey = this.leftDownFancyStitchFirstColorKey;
            target.LeftDownFancyStitchFirstElementKeyOrId = this.leftDownFancyStitchFirstElementKeyOrId;

            target.LeftDownFancyStitchSecondColorKey = this.leftDownFancyStitchSecondColorKey;
            target.LeftDownFancyStitchSecondElementKeyOrId = this.leftDownFancyStitchSecondElementKeyOrId;

            target.RightUpFancyStitchFirstColorKey = this.rightUpFancyStitchFirstColorKey;
            target.RightUpFancyStitchFirstElementKeyOrId = this.rightUpFancyStitchFirstElementKeyOrId;

            target.RightUpFancyStitchSecondColorKey = this.rightUpFancyStitchSecondColorKey;
            target.RightUpFancyStitchSecondElementKeyOrId = this.rightUpFancyStitchSecondElementKeyOrId;

            target.RightDownFancyStitchFirstColorKey = this.rightDownFancyStitchFirstColorKey;
            target.RightDownFancyStitchFirstElementKeyOrId = this.rightDownFancyStitchFirstElementKeyOrId;

            target.RightDownFancyStitchSecondColorKey = this.rightDownFancyStitchSecondColorKey;
            target.RightDownFancyStitchSecondElementKeyOrId = this.rightDownFancyStitchSecondElementKeyOrId;

            target.CenterFancyStitchFirstColorKey = this.centerFancyStitchFirstColorKey;
            target.CenterFancyStitchFirstElementKeyOrId = this.centerFancyStitchFirstElementKeyOrId;

            target.CenterFancyStitchSecondColorKey = this.centerFancyStitchSecondColorKey;
            target.CenterFancyStitchSecondElementKeyOrId = this.centerFancyStitchSecondElementKeyOrId;

            target.FancyStitchBreakElementKeyOrId = this.fancyStitchBreakElementKeyOrId;

            // Needle actions are handed over as the references this instance holds. A second
            // CopyTo onto a DiamondData target then sees the same references and records nothing
            // for them.
            target.LeftUpNeedleActions = this.leftUpNeedleActions;
            target.LeftDownNeedleActions = this.leftDownNeedleActions;
            target.RightUpNeedleActions = this.rightUpNeedleActions;
            target.RightDownNeedleActions = this.rightDownNeedleActions;
            target.CenterNeedleActions = this.centerNeedleActions;

            target.LeftUpFancyStitchFirstNeedleActions = this.leftUpFancyStitchFirstNeedleActions;
            target.LeftUpFancyStitchSecondNeedleActions = this.leftUpFancyStitchSecondNeedleActions;
            target.LeftDownFancyStitchFirstNeedleActions = this.leftDownFancyStitchFirstNeedleActions;
            target.LeftDownFancyStitchSecondNeedleActions = this.leftDownFancyStitchSecondNeedleActions;
            target.RightUpFancyStitchFirstNeedleActions = this.rightUpFancyStitchFirstNeedleActions;
            target.RightUpFancyStitchSecondNeedleActions = this.rightUpFancyStitchSecondNeedleActions;
            target.RightDownFancyStitchFirstNeedleActions = this.rightDownFancyStitchFirstNeedleActions;
            target.RightDownFancyStitchSecondNeedleActions = this.rightDownFancyStitchSecondNeedleActions;
            target.CenterFancyStitchFirstNeedleActions = this.centerFancyStitchFirstNeedleActions;
            target.CenterFancyStitchSecondNeedleActions = this.centerFancyStitchSecondNeedleActions;

            // The changed-color list is copied before the main list, both through the interface
            // getters, which are null only while this instance is being constructed.
            this.ChangedColorSingleDiamondDataList.CopyTo(target.ChangedColorSingleDiamondDataList);
            this.SingleDiamondDataList.CopyTo(target.SingleDiamondDataList);
        }

        /// <summary>
        /// Raises Changed with AnySingleDiamondData, a value that no setter here uses and that no
        /// task records. It only notifies: the owner is not marked modified and nothing is recorded
        /// for undo.
        /// </summary>
        public void FireSingleDiamondDataChangedEvent() {
            FireChangedEvent(DiamondDataProperties.AnySingleDiamondData);
        }

        /// <summary>
        /// Single raise point for every setter; each call allocates a new EventArgs carrying the
        /// property identifier.
        /// </summary>
        private void FireChangedEvent(DiamondDataProperties property) {
            this.changedEvent.FireEvent(this, new EventArgs<DiamondDataProperties>(property));
        }

        /// <summary>
        /// Forwards to the owner. Every setter calls it right after assigning the field, and Load
        /// does not call it.
        /// </summary>
        public void SetModified() {
            this.patternElement.SetModified();
        }

        /// <summary>
        /// Forwards a module reference change to the owner only when the owner's UsedInformation
        /// does not list newValue's key. When it is listed, nothing is forwarded, so the owner
        /// hears nothing about oldValue either. Load calls it with an empty old value to register
        /// each module it reads.
        /// </summary>
        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source) {
            // The check uses only newValue.Key; oldValue plays no part in the decision.
            if (!this.patternElement.UsedInformation.IsModuleUsed(newValue.Key)) {
                this.patternElement.UpdateModuleUsed(oldValue, newValue, source);
            }
        }

        /// <summary>
        /// Forwarded to the owner unchanged, without the already-used check that UpdateModuleUsed
        /// applies.
        /// </summary>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) {
            this.patternElement.UpdateColorArrangementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Forwarded to the owner unchanged, with no filtering.
        /// </summary>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) {
            this.patternElement.UpdateModuleArrangementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Forwarded to the owner unchanged, with no filtering.
        /// </summary>
        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) {
            this.patternElement.UpdatePatternElementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Forwarded to the owner unchanged; no YarnKey is stored in this class.
        /// </summary>
        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source) {
            this.patternElement.UpdateYarnElementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Forwards Color table usage changes to the owner unfiltered. Key16 setters call it before
        /// assigning, and Load calls it with Key16.Empty as the old key, so a loaded key is only
        /// added and nothing is released.
        /// </summary>
        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source) {
            this.patternElement.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
        }
        #endregion Implementation of IDiamondData

        #region Implementation of IDataContractRef

        #region IDataContract

        /// <summary>
        /// Replays one recorded task by assigning through the property setters. A replay therefore
        /// also updates usage tracking, marks the owner modified and raises Changed, and it records
        /// a new task if a transaction is open at that moment.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType) {
            // The property identifier stored by AddTransactionTask selects both the property to
            // set and the generic type the task is cast to.
            Enum property = dataTaskRef.Property;

            // setting the values from the CaCoDataTaskRef<T> using direct generics
            // avoids a lot of boxing actions and executes a lot faster!
            if (property is DiamondDataProperties) {
                // Tasks whose Property belongs to another enum type fall through with no effect.
                switch ((DiamondDataProperties)property) {
                    // Each case casts to IDataTaskRef<T>, where T is the field type the setter
                    // passed to AddTransactionTask. A mismatch would throw InvalidCastException at
                    // replay time, so a new property needs matching types in the setter, here and
                    // in DiamondDataProperties.
                    case DiamondDataProperties.DiamondColorValue:
                        // Only Undo takes OldValue; Redo and any other ProcessType take NewValue.
                        this.DiamondColorValue = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DiamondColorKind>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DiamondColorKind>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid:
                        // Undoing a Guid change can restore Guid.Empty, which Save then leaves out
                        // again.
                        this.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RepeatWidthInStitches:
                        // Example: after RepeatWidthInStitches changed from 43 to 50, Undo sets 43
                        // and Redo sets 50. Each direction passes the setter's inequality check,
                        // and replaying onto a value that already matches does nothing.
                        this.RepeatWidthInStitches = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RepeatWidthInInch:
                        // A double replay is compared with Equals, so restoring a value equal to
                        // the current one fires nothing.
                        this.RepeatWidthInInch = processType == ProcessType.Undo
                            ? ((IDataTaskRef<double>)dataTaskRef).OldValue
                            : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RepeatCountHorizontal:
                        this.RepeatCountHorizontal = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RepeatCountVertical:
                        this.RepeatCountVertical = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.DistanceHorizontal:
                        this.DistanceHorizontal = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.DistanceVertical:
                        this.DistanceVertical = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.DiamondContourValue:
                        this.DiamondContourValue = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DiamondContourKind>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DiamondContourKind>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.DiamondSteppingValue:
                        this.DiamondSteppingValue = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DiamondSteppingKind>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DiamondSteppingKind>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.UserDefinedSteppingHorizontal:
                        this.UserDefinedSteppingHorizontal = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.UserDefinedSteppingVertical:
                        this.UserDefinedSteppingVertical = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    // bool tasks are cast to IDataTaskRef<bool>, and the setter's plain != test
                    // decides whether anything happens.
                    case DiamondDataProperties.UseFancyStitch:
                        this.UseFancyStitch = processType == ProcessType.Undo
                            ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                            : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.UseRightSideFancyStitchesColor:
                        this.UseRightSideFancyStitchesColor = processType == ProcessType.Undo
                            ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                            : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.OffsetFancyStitchHorizontal:
                        this.OffsetFancyStitchHorizontal = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.OffsetFancyStitchVertical:
                        this.OffsetFancyStitchVertical = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;

                    // Key16 replays go through the Key16 setter, so undoing a color change also
                    // calls UpdateTableUsed with the current and restored keys.
                    case DiamondDataProperties.LeftUpFillingColorKey:
                        this.LeftUpFillingColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFillingColorKey:
                        this.LeftDownFillingColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFillingColorKey:
                        this.RightUpFillingColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFillingColorKey:
                        this.RightDownFillingColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFillingColorKey:
                        this.CenterFillingColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    // Module reference replays pass through the setter's UpdateModuleUsed call,
                    // including its already-used check.
                    case DiamondDataProperties.LeftUpFillingElementKeyOrId:
                        this.LeftUpFillingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFillingElementKeyOrId:
                        this.LeftDownFillingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFillingElementKeyOrId:
                        this.RightUpFillingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFillingElementKeyOrId:
                        this.RightDownFillingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFillingElementKeyOrId:
                        this.CenterFillingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftUpFancyStitchFirstColorKey:
                        this.LeftUpFancyStitchFirstColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftUpFancyStitchSecondColorKey:
                        this.LeftUpFancyStitchSecondColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFancyStitchFirstColorKey:
                        this.LeftDownFancyStitchFirstColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFancyStitchSecondColorKey:
                        this.LeftDownFancyStitchSecondColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFancyStitchFirstColorKey:
                        this.RightUpFancyStitchFirstColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFancyStitchSecondColorKey:
                        this.RightUpFancyStitchSecondColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFancyStitchFirstColorKey:
                        this.RightDownFancyStitchFirstColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFancyStitchSecondColorKey:
                        this.RightDownFancyStitchSecondColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFancyStitchFirstColorKey:
                        this.CenterFancyStitchFirstColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFancyStitchSecondColorKey:
                        this.CenterFancyStitchSecondColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    // Fancy-stitch module cases are listed after all color cases, although their
                    // setters sit in pairs; the order of cases has no effect on dispatch.
                    case DiamondDataProperties.LeftUpFancyStitchFirstElementKeyOrId:
                        this.LeftUpFancyStitchFirstElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftUpFancyStitchSecondElementKeyOrId:
                        this.LeftUpFancyStitchSecondElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFancyStitchFirstElementKeyOrId:
                        this.LeftDownFancyStitchFirstElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFancyStitchSecondElementKeyOrId:
                        this.LeftDownFancyStitchSecondElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFancyStitchFirstElementKeyOrId:
                        this.RightUpFancyStitchFirstElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFancyStitchSecondElementKeyOrId:
                        this.RightUpFancyStitchSecondElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFancyStitchFirstElementKeyOrId:
                        this.RightDownFancyStitchFirstElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFancyStitchSecondElementKeyOrId:
                        this.RightDownFancyStitchSecondElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFancyStitchFirstElementKeyOrId:
                        this.CenterFancyStitchFirstElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFancyStitchSecondElementKeyOrId:
                        this.CenterFancyStitchSecondElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    // The break module is replayed like the region modules, including the usage
                    // update.
                    case DiamondDataProperties.FancyStitchBreakElementKeyOrId:
                        this.FancyStitchBreakElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    // A NeedleActionIds replay restores the exact instance that was recorded, so
                    // reference comparison sees a change whenever a different instance is current.
                    case DiamondDataProperties.LeftUpNeedleActions:
                        this.LeftUpNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownNeedleActions:
                        this.LeftDownNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpNeedleActions:
                        this.RightUpNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownNeedleActions:
                        this.RightDownNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterNeedleActions:
                        this.CenterNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    // Fancy-stitch needle actions can be recorded as null, and undoing back to
                    // null clears the field again.
                    case DiamondDataProperties.LeftUpFancyStitchFirstNeedleActions:
                        this.LeftUpFancyStitchFirstNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftUpFancyStitchSecondNeedleActions:
                        this.LeftUpFancyStitchSecondNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFancyStitchFirstNeedleActions:
                        this.LeftDownFancyStitchFirstNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.LeftDownFancyStitchSecondNeedleActions:
                        this.LeftDownFancyStitchSecondNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFancyStitchFirstNeedleActions:
                        this.RightUpFancyStitchFirstNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightUpFancyStitchSecondNeedleActions:
                        this.RightUpFancyStitchSecondNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFancyStitchFirstNeedleActions:
                        this.RightDownFancyStitchFirstNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.RightDownFancyStitchSecondNeedleActions:
                        this.RightDownFancyStitchSecondNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFancyStitchFirstNeedleActions:
                        this.CenterFancyStitchFirstNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    case DiamondDataProperties.CenterFancyStitchSecondNeedleActions:
                        this.CenterFancyStitchSecondNeedleActions = processType == ProcessType.Undo
                            ? ((IDataTaskRef<NeedleActionIds>)dataTaskRef).OldValue
                            : ((IDataTaskRef<NeedleActionIds>)dataTaskRef).NewValue;
                        break;

                    // Reached by a DiamondDataProperties value without a case, such as
                    // AnySingleDiamondData, which no task in this class records.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion IDataContract

        #region Helper Methods

        /// <summary>
        /// T comes from the caller's field type and fixes the IDataTaskRef&lt;T&gt; type that
        /// Process later casts to. When TransactionManagerAccess.Instance is null, the call is
        /// skipped entirely.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) {
            // add the task to trigger a task for an undo/redo action only if a transaction is open, nothing to do here otherwise
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Serializes the settings into targetNode as attributes, with the two lists as child
        /// elements, in the format version the schema assigns to this data set. It returns null
        /// when the schema gives -1; otherwise it returns targetNode whenever that node has
        /// attributes.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode) {
            // The schema decides the version to write. Only 2 is written here, although Load also
            // reads 1.
            int version = schema[StorageDataIdentifier.dataset374];
            // With -1, nothing is written to targetNode and the caller gets null.
            if (version is -1) {
                return null;
            }

            // Any other version throws VersionNotFoundException, whose message is this type's full
            // name followed by the version, for example
            // "Phx.Components.Data.PatternData.Diamond.DiamondData: 3".
            switch (version) {
                case 2:
                    // save the data
                    targetNode.SetAttributeValue("a0", this.repeatWidthInStitches);
                    // a0 to a9 and b0 are written on every Save whatever their values; only later
                    // attributes are skipped when at their empty value.
                    targetNode.SetAttributeValue("a1", this.repeatWidthInInch);
                    targetNode.SetAttributeValue("a2", this.repeatCountHorizontal);
                    targetNode.SetAttributeValue("a3", this.repeatCountVertical);
                    targetNode.SetAttributeValue("a4", this.distanceHorizontal);
                    targetNode.SetAttributeValue("a5", this.distanceVertical);
                    // Enum fields are passed as values to SetAttributeValue, and Load reads them
                    // back as strings through Enum.TryParse.
                    targetNode.SetAttributeValue("a6", this.contourValue);
                    targetNode.SetAttributeValue("a7", this.steppingValue);
                    targetNode.SetAttributeValue("a8", this.userDefinedSteppingHorizontal);
                    targetNode.SetAttributeValue("a9", this.userDefinedSteppingVertical);
                    targetNode.SetAttributeValue("b0", this.useFancyStitch);
                    // The short offset is compared with a ushort zero. Both sides widen to int, so
                    // this is a plain non-zero test, and a negative offset such as -2 is written.
                    if (this.offsetFancyStitchHorizontal != (ushort)0)
                        targetNode.SetAttributeValue("b1", this.offsetFancyStitchHorizontal);
                    if (this.offsetFancyStitchVertical != (ushort)0)
                        targetNode.SetAttributeValue("b2", this.offsetFancyStitchVertical);
                    // Color keys are written as their Key number only, and a Key of 0 is left out.
                    // When an attribute is absent, Load leaves the field at the value it had
                    // before loading, such as a ResetToDefault default.
                    if (this.leftUpFillingColorKey.Key != 0)
                        targetNode.SetAttributeValue("b3", this.leftUpFillingColorKey.Key);
                    if (this.leftDownFillingColorKey.Key != 0)
                        targetNode.SetAttributeValue("b4", this.leftDownFillingColorKey.Key);
                    if (this.rightUpFillingColorKey.Key != 0)
                        targetNode.SetAttributeValue("b5", this.rightUpFillingColorKey.Key);
                    if (this.rightDownFillingColorKey.Key != 0)
                        targetNode.SetAttributeValue("b6", this.rightDownFillingColorKey.Key);
                    if (this.centerFillingColorKey.Key != 0)
                        targetNode.SetAttributeValue("b7", this.centerFillingColorKey.Key);
                    // A module reference is written as the value itself when not IsEmpty, and Load
                    // turns the text back into a UnionKeKeyOrId with TryParse.
                    if (!this.leftUpFillingElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("b8", this.leftUpFillingElementKeyOrId);
                    if (!this.leftDownFillingElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("b9", this.leftDownFillingElementKeyOrId);
                    if (!this.rightUpFillingElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("c0", this.rightUpFillingElementKeyOrId);
                    if (!this.rightDownFillingElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("c1", this.rightDownFillingElementKeyOrId);
                    if (!this.centerFillingElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("c2", this.centerFillingElementKeyOrId);
                    // Fancy-stitch attributes alternate between color and module for each stitch.
                    // They run from c3 to e2 in region order left-up, left-down, right-up,
                    // right-down, center, with first before second.
                    if (this.leftUpFancyStitchFirstColorKey.Key != 0)
                        targetNode.SetAttributeValue("c3", this.leftUpFancyStitchFirstColorKey.Key);
                    if (!this.leftUpFancyStitchFirstElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("c4", this.leftUpFancyStitchFirstElementKeyOrId);
                    if (this.leftUpFancyStitchSecondColorKey.Key != 0)
                        targetNode.SetAttributeValue("c5", this.leftUpFancyStitchSecondColorKey.Key);
                    if (!this.leftUpFancyStitchSecondElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("c6", this.leftUpFancyStitchSecondElementKeyOrId);
                    if (this.leftDownFancyStitchFirstColorKey.Key != 0)
                        targetNode.SetAttributeValue("c7", this.leftDownFancyStitchFirstColorKey.Key);
                    if (!this.leftDownFancyStitchFirstElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("c8", this.leftDownFancyStitchFirstElementKeyOrId);
                    if (this.leftDownFancyStitchSecondColorKey.Key != 0)
                        targetNode.SetAttributeValue("c9", this.leftDownFancyStitchSecondColorKey.Key);
                    if (!this.leftDownFancyStitchSecondElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("d0", this.leftDownFancyStitchSecondElementKeyOrId);
                    if (this.rightUpFancyStitchFirstColorKey.Key != 0)
                        targetNode.SetAttributeValue("d1", this.rightUpFancyStitchFirstColorKey.Key);
                    if (!this.rightUpFancyStitchFirstElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("d2", this.rightUpFancyStitchFirstElementKeyOrId);
                    if (this.rightUpFancyStitchSecondColorKey.Key != 0)
                        targetNode.SetAttributeValue("d3", this.rightUpFancyStitchSecondColorKey.Key);
                    if (!this.rightUpFancyStitchSecondElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("d4", this.rightUpFancyStitchSecondElementKeyOrId);
                    if (this.rightDownFancyStitchFirstColorKey.Key != 0)
                        targetNode.SetAttributeValue("d5", this.rightDownFancyStitchFirstColorKey.Key);
                    if (!this.rightDownFancyStitchFirstElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("d6", this.rightDownFancyStitchFirstElementKeyOrId);
                    if (this.rightDownFancyStitchSecondColorKey.Key != 0)
                        targetNode.SetAttributeValue("d7", this.rightDownFancyStitchSecondColorKey.Key);
                    if (!this.rightDownFancyStitchSecondElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("d8", this.rightDownFancyStitchSecondElementKeyOrId);
                    if (this.centerFancyStitchFirstColorKey.Key != 0)
                        targetNode.SetAttributeValue("d9", this.centerFancyStitchFirstColorKey.Key);
                    if (!this.centerFancyStitchFirstElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("e0", this.centerFancyStitchFirstElementKeyOrId);
                    if (this.centerFancyStitchSecondColorKey.Key != 0)
                        targetNode.SetAttributeValue("e1", this.centerFancyStitchSecondColorKey.Key);
                    if (!this.centerFancyStitchSecondElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("e2", this.centerFancyStitchSecondElementKeyOrId);
                    // The break module follows all region pairs as e3.
                    if (!this.fancyStitchBreakElementKeyOrId.IsEmpty)
                        targetNode.SetAttributeValue("e3", this.fancyStitchBreakElementKeyOrId);
                    // The color mode is always written, even though it sits among the conditional
                    // attributes.
                    targetNode.SetAttributeValue("e4", this.colorValue);
                    // hint: needle action selection can be empty
                    if (this.leftUpNeedleActions != null)
                        targetNode.SetAttributeValue("e5", this.leftUpNeedleActions.ToString());
                    // Each region's needle actions are written as the text of
                    // NeedleActionIds.ToString, which Load hands to NeedleActionIds.TryParse. A
                    // null region is simply left out.
                    if (this.leftDownNeedleActions != null)
                        targetNode.SetAttributeValue("e6", this.leftDownNeedleActions.ToString());
                    if (this.rightUpNeedleActions != null)
                        targetNode.SetAttributeValue("e7", this.rightUpNeedleActions.ToString());
                    if (this.rightDownNeedleActions != null)
                        targetNode.SetAttributeValue("e8", this.rightDownNeedleActions.ToString());
                    if (this.centerNeedleActions != null)
                        targetNode.SetAttributeValue("e9", this.centerNeedleActions.ToString());
                    // hint: needle action selection can be empty
                    if (this.leftUpFancyStitchFirstNeedleActions != null)
                        targetNode.SetAttributeValue("m0", this.leftUpFancyStitchFirstNeedleActions.ToString());
                    // Fancy-stitch needle actions fill m0 to m9 in the same region order as the
                    // colors, first before second.
                    if (this.leftUpFancyStitchSecondNeedleActions != null)
                        targetNode.SetAttributeValue("m1", this.leftUpFancyStitchSecondNeedleActions.ToString());
                    if (this.leftDownFancyStitchFirstNeedleActions != null)
                        targetNode.SetAttributeValue("m2", this.leftDownFancyStitchFirstNeedleActions.ToString());
                    if (this.leftDownFancyStitchSecondNeedleActions != null)
                        targetNode.SetAttributeValue("m3", this.leftDownFancyStitchSecondNeedleActions.ToString());
                    if (this.rightUpFancyStitchFirstNeedleActions != null)
                        targetNode.SetAttributeValue("m4", this.rightUpFancyStitchFirstNeedleActions.ToString());
                    if (this.rightUpFancyStitchSecondNeedleActions != null)
                        targetNode.SetAttributeValue("m5", this.rightUpFancyStitchSecondNeedleActions.ToString());
                    if (this.rightDownFancyStitchFirstNeedleActions != null)
                        targetNode.SetAttributeValue("m6", this.rightDownFancyStitchFirstNeedleActions.ToString());
                    if (this.rightDownFancyStitchSecondNeedleActions != null)
                        targetNode.SetAttributeValue("m7", this.rightDownFancyStitchSecondNeedleActions.ToString());
                    if (this.centerFancyStitchFirstNeedleActions != null)
                        targetNode.SetAttributeValue("m8", this.centerFancyStitchFirstNeedleActions.ToString());
                    if (this.centerFancyStitchSecondNeedleActions != null)
                        targetNode.SetAttributeValue("m9", this.centerFancyStitchSecondNeedleActions.ToString());
                    // Guid.Empty is treated as not set and omitted.
                    if (this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid != Guid.Empty)
                        targetNode.SetAttributeValue("p0", this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid);
                    // Always written, including when false.
                    targetNode.SetAttributeValue("p1", this.useRightSideFancyStitchesColor);
                    // The list writes into a fresh element named p2 and receives the same schema,
                    // so it can apply its own version. Whatever node it returns is added as a
                    // child.
                    if (this.singleDiamondDataList != null) {
                        YElement saveNodeSingleDiamondDataList = this.singleDiamondDataList.Save(schema, new YElement("p2"));
                        targetNode.Add(saveNodeSingleDiamondDataList);
                    }
                    // Same for the changed-color list, written into a fresh element named p3.
                    if (this.changedColorSingleDiamondDataList != null) {
                        YElement saveNodeChangedColorSingleDiamondDataList = this.changedColorSingleDiamondDataList.Save(schema, new YElement("p3"));
                        targetNode.Add(saveNodeChangedColorSingleDiamondDataList);
                    }
                    // v is stamped only on a node that received content. In version 2 the
                    // always-written attributes guarantee that, so every version 2 node carries v
                    // with the value 2.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    break;

                default:
                    // Reached for every version except -1 and 2; nothing is written before the
                    // throw.
                    throw new global::System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // A node with attributes is returned, otherwise null. With version 2 the first branch
            // is always taken, because a0 and the other unconditional attributes are present.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads settings from node by iterating its attributes and then its child elements,
        /// dispatching on XmlKind. Values go straight into the fields, bypassing the setters, so no
        /// task is recorded, SetModified is not called and Changed is not raised. Color and module
        /// usage is still registered with the owner. Bad values are reported to FileReportWriter
        /// and loading continues.
        /// </summary>
        public bool Load(YElement node) {
            // Versions 1 and 2 handle attributes identically; only version 2 reads the child
            // lists.
            int version = node.VersionAttribute();
            switch (version) {
                // Reported as a wrong node under the node's name, and false tells the caller
                // nothing was loaded.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // Version 1 reads the same attributes as version 2 but has no list support, so
                // every child element is warned about and skipped.
                case 1:
                    // load the data
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.empty; xmlKind = node.AttribIteratorXmlKindNext()) {
                        switch (xmlKind) {
                            // Accepted and ignored without any warning.
                            case XmlKind.ncBlockHeaderChanged:
                                break;

                            // Reads directly into the field through an out argument. On failure,
                            // an InvalidValue error is logged for this XmlKind and the loop moves
                            // on to the next attribute.
                            case XmlKind.repeatWidthInStitches:
                                if (!node.AttribIteratorValue(out this.repeatWidthInStitches))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // The inch width is read as a double with no range check.
                            case XmlKind.repeatWidthInInch:
                                if (!node.AttribIteratorValue(out this.repeatWidthInInch))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.repeatCountHorizontal:
                                if (!node.AttribIteratorValue(out this.repeatCountHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.repeatCountVertical:
                                if (!node.AttribIteratorValue(out this.repeatCountVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.distanceHorizontal:
                                if (!node.AttribIteratorValue(out this.distanceHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.distanceVertical:
                                if (!node.AttribIteratorValue(out this.distanceVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // The text is read first and only then parsed. If the read fails, the
                            // parse is skipped. If Enum.TryParse fails, it sets the field to the
                            // enum's default value, so a bad contour ends up at
                            // default(DiamondContourKind) rather than its earlier value.
                            case XmlKind.contour:
                                if (!node.AttribIteratorValue(out string contourValueInternal) || !Enum.TryParse<DiamondContourKind>(contourValueInternal, out this.contourValue))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // Enum.TryParse also accepts numeric strings, so a number with no
                            // matching member still loads into the field.
                            case XmlKind.stepping:
                                if (!node.AttribIteratorValue(out string steppingValueInternal) || !Enum.TryParse<DiamondSteppingKind>(steppingValueInternal, out this.steppingValue))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.userDefinedSteppingHorizontal:
                                if (!node.AttribIteratorValue(out this.userDefinedSteppingHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.userDefinedSteppingVertical:
                                if (!node.AttribIteratorValue(out this.userDefinedSteppingVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.useFancyStitch:
                                if (!node.AttribIteratorValue(out this.useFancyStitch))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.offsetFancyStitchHorizontal:
                                if (!node.AttribIteratorValue(out this.offsetFancyStitchHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.offsetFancyStitchVertical:
                                if (!node.AttribIteratorValue(out this.offsetFancyStitchVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // After a successful read, the key is registered with the owner's
                            // Color table usage with Key16.Empty as the old key, which adds usage
                            // without releasing any. On failure, nothing is registered.
                            case XmlKind.leftUpFillingColorKey:
                                if (!node.AttribIteratorValue(out this.leftUpFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftUpFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftDownFillingColorKey:
                                if (!node.AttribIteratorValue(out this.leftDownFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftDownFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightUpFillingColorKey:
                                if (!node.AttribIteratorValue(out this.rightUpFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightUpFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightDownFillingColorKey:
                                if (!node.AttribIteratorValue(out this.rightDownFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightDownFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.centerFillingColorKey:
                                if (!node.AttribIteratorValue(out this.centerFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.centerFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            // Module references are read as text and parsed with
                            // UnionKeKeyOrId.TryParse. On success they are registered through this
                            // class's UpdateModuleUsed with an empty KeKey16 as the old value,
                            // which still skips the owner when it already lists the key.
                            case XmlKind.leftUpFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftUpFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftUpFillingElementKeyOrIdInternal, out this.leftUpFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftUpFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftDownFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftDownFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftDownFillingElementKeyOrIdInternal, out this.leftDownFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftDownFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightUpFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightUpFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightUpFillingElementKeyOrIdInternal, out this.rightUpFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightUpFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightDownFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightDownFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightDownFillingElementKeyOrIdInternal, out this.rightDownFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightDownFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.centerFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string centerFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(centerFillingElementKeyOrIdInternal, out this.centerFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.centerFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.leftUpFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftUpFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftUpFancyStitchFirstElementKeyOrIdInternal, out this.leftUpFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftUpFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.leftUpFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftUpFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftUpFancyStitchSecondElementKeyOrIdInternal, out this.leftUpFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftUpFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.leftDownFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftDownFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftDownFancyStitchFirstElementKeyOrIdInternal, out this.leftDownFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftDownFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.leftDownFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftDownFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftDownFancyStitchSecondElementKeyOrIdInternal, out this.leftDownFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftDownFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.rightUpFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightUpFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightUpFancyStitchFirstElementKeyOrIdInternal, out this.rightUpFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightUpFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.rightUpFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightUpFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightUpFancyStitchSecondElementKeyOrIdInternal, out this.rightUpFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightUpFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.rightDownFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightDownFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightDownFancyStitchFirstElementKeyOrIdInternal, out this.rightDownFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightDownFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.rightDownFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightDownFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightDownFancyStitchSecondElementKeyOrIdInternal, out this.rightDownFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightDownFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.centerFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.centerFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string centerFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(centerFancyStitchFirstElementKeyOrIdInternal, out this.centerFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.centerFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.centerFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.centerFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string centerFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(centerFancyStitchSecondElementKeyOrIdInternal, out this.centerFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.centerFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.fancyStitchBreakElementKeyOrId:
                                if (!node.AttribIteratorValue(out string fancyStitchBreakElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(fancyStitchBreakElementKeyOrIdInternal, out this.fancyStitchBreakElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.fancyStitchBreakElementKeyOrId, this.patternElement);
                                break;

                            // The enum type is inferred from the field as DiamondColorKind; a
                            // failed parse leaves that enum's default value in the field.
                            case XmlKind.color:
                                if (!node.AttribIteratorValue(out string colorValueInternal) || !Enum.TryParse(colorValueInternal, out this.colorValue))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // Needle actions are parsed from text and, as in their setters,
                            // register no usage.
                            case XmlKind.leftUpNeedleActions:
                                if (!node.AttribIteratorValue(out string leftUpNeedleActionsString) || !NeedleActionIds.TryParse(leftUpNeedleActionsString, out this.leftUpNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftDownNeedleActions:
                                if (!node.AttribIteratorValue(out string leftDownNeedleActionsString) || !NeedleActionIds.TryParse(leftDownNeedleActionsString, out this.leftDownNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightUpNeedleActions:
                                if (!node.AttribIteratorValue(out string rightUpNeedleActionsString) || !NeedleActionIds.TryParse(rightUpNeedleActionsString, out this.rightUpNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightDownNeedleActions:
                                if (!node.AttribIteratorValue(out string rightDownNeedleActionsString) || !NeedleActionIds.TryParse(rightDownNeedleActionsString, out this.rightDownNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.centerNeedleActions:
                                if (!node.AttribIteratorValue(out string centerNeedleActionsString) || !NeedleActionIds.TryParse(centerNeedleActionsString, out this.centerNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftUpFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(leftUpFancyStitchFirstNeedleActionsString, out this.leftUpFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftUpFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(leftUpFancyStitchSecondNeedleActionsString, out this.leftUpFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftDownFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(leftDownFancyStitchFirstNeedleActionsString, out this.leftDownFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftDownFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(leftDownFancyStitchSecondNeedleActionsString, out this.leftDownFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightUpFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(rightUpFancyStitchFirstNeedleActionsString, out this.rightUpFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightUpFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(rightUpFancyStitchSecondNeedleActionsString, out this.rightUpFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightDownFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(rightDownFancyStitchFirstNeedleActionsString, out this.rightDownFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightDownFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(rightDownFancyStitchSecondNeedleActionsString, out this.rightDownFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.centerFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string centerFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(centerFancyStitchFirstNeedleActionsString, out this.centerFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.centerFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string centerFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(centerFancyStitchSecondNeedleActionsString, out this.centerFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // Guid.TryParse sets the field to Guid.Empty when the text does not
                            // parse.
                            case XmlKind.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid:
                                if (!node.AttribIteratorValue(out string yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuidString) || !Guid.TryParse(yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuidString, out this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.useRightSideFancyStitchesColor:
                                if (!node.AttribIteratorValue(out this.useRightSideFancyStitchesColor))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // Any other XmlKind is reported as an ignored value, and loading
                            // continues.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // warn about the elements that are in there but are not expected
                    for (
                        var xmlKind = node.ElementIteratorXmlKindFirst(out var elementNode);
                        xmlKind != XmlKind.empty;
                        xmlKind = node.ElementIteratorXmlKindNext(elementNode)) {
                        // Version 1 has no child content, so each child element, including any
                        // list, is reported as ignored by its element name.
                        FileReportWriter.AddWarning(node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                    }

                    break;

                // Version 2 repeats the version 1 attribute handling case for case, so a change to
                // one attribute must be made in both blocks. After the attributes, it also reads
                // the two lists.
                case 2:
                    // load the data
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.empty; xmlKind = node.AttribIteratorXmlKindNext()) {
                        switch (xmlKind) {
                            case XmlKind.ncBlockHeaderChanged:
                                break;

                            case XmlKind.repeatWidthInStitches:
                                if (!node.AttribIteratorValue(out this.repeatWidthInStitches))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.repeatWidthInInch:
                                // As in version 1, the double is taken as read with no range
                                // check.
                                if (!node.AttribIteratorValue(out this.repeatWidthInInch))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.repeatCountHorizontal:
                                if (!node.AttribIteratorValue(out this.repeatCountHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.repeatCountVertical:
                                if (!node.AttribIteratorValue(out this.repeatCountVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.distanceHorizontal:
                                // distanceHorizontal is a short, so negative values that Save
                                // writes, such as the default -1, read back here.
                                if (!node.AttribIteratorValue(out this.distanceHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.distanceVertical:
                                if (!node.AttribIteratorValue(out this.distanceVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.contour:
                                if (!node.AttribIteratorValue(out string contourValueInternal) || !Enum.TryParse<DiamondContourKind>(contourValueInternal, out this.contourValue))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.stepping:
                                if (!node.AttribIteratorValue(out string steppingValueInternal) || !Enum.TryParse<DiamondSteppingKind>(steppingValueInternal, out this.steppingValue))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.userDefinedSteppingHorizontal:
                                if (!node.AttribIteratorValue(out this.userDefinedSteppingHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.userDefinedSteppingVertical:
                                if (!node.AttribIteratorValue(out this.userDefinedSteppingVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.useFancyStitch:
                                if (!node.AttribIteratorValue(out this.useFancyStitch))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.offsetFancyStitchHorizontal:
                                // Save omits the offsets while they are zero. When an offset
                                // attribute is absent, the field keeps its value from before Load.
                                if (!node.AttribIteratorValue(out this.offsetFancyStitchHorizontal))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.offsetFancyStitchVertical:
                                if (!node.AttribIteratorValue(out this.offsetFancyStitchVertical))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // Each key read here is registered with the owner's Color table usage,
                            // so the owner's usage reflects the loaded keys even though no setter
                            // ran.
                            case XmlKind.leftUpFillingColorKey:
                                if (!node.AttribIteratorValue(out this.leftUpFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftUpFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftDownFillingColorKey:
                                if (!node.AttribIteratorValue(out this.leftDownFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftDownFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightUpFillingColorKey:
                                if (!node.AttribIteratorValue(out this.rightUpFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightUpFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightDownFillingColorKey:
                                if (!node.AttribIteratorValue(out this.rightDownFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightDownFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.centerFillingColorKey:
                                if (!node.AttribIteratorValue(out this.centerFillingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.centerFillingColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftUpFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftUpFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftUpFillingElementKeyOrIdInternal, out this.leftUpFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftUpFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftDownFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftDownFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftDownFillingElementKeyOrIdInternal, out this.leftDownFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftDownFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightUpFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightUpFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightUpFillingElementKeyOrIdInternal, out this.rightUpFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightUpFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightDownFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightDownFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightDownFillingElementKeyOrIdInternal, out this.rightDownFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightDownFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.centerFillingElementKeyOrId:
                                if (!node.AttribIteratorValue(out string centerFillingElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(centerFillingElementKeyOrIdInternal, out this.centerFillingElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.centerFillingElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.leftUpFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftUpFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            // Fancy-stitch modules use the same empty-old-value registration as
                            // filling modules.
                            case XmlKind.leftUpFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftUpFancyStitchFirstElementKeyOrIdInternal, out this.leftUpFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftUpFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.leftUpFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftUpFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftUpFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftUpFancyStitchSecondElementKeyOrIdInternal, out this.leftUpFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftUpFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.leftDownFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftDownFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftDownFancyStitchFirstElementKeyOrIdInternal, out this.leftDownFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftDownFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.leftDownFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.leftDownFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.leftDownFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(leftDownFancyStitchSecondElementKeyOrIdInternal, out this.leftDownFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.leftDownFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.rightUpFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightUpFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightUpFancyStitchFirstElementKeyOrIdInternal, out this.rightUpFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightUpFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.rightUpFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightUpFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightUpFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightUpFancyStitchSecondElementKeyOrIdInternal, out this.rightUpFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightUpFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.rightDownFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightDownFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightDownFancyStitchFirstElementKeyOrIdInternal, out this.rightDownFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightDownFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.rightDownFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.rightDownFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.rightDownFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(rightDownFancyStitchSecondElementKeyOrIdInternal, out this.rightDownFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.rightDownFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchFirstColorKey:
                                if (!node.AttribIteratorValue(out this.centerFancyStitchFirstColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.centerFancyStitchFirstColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchFirstElementKeyOrId:
                                if (!node.AttribIteratorValue(out string centerFancyStitchFirstElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(centerFancyStitchFirstElementKeyOrIdInternal, out this.centerFancyStitchFirstElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.centerFancyStitchFirstElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchSecondColorKey:
                                if (!node.AttribIteratorValue(out this.centerFancyStitchSecondColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateTableUsed(Key16.Empty, this.centerFancyStitchSecondColorKey, TableKind.Color, this.patternElement);
                                break;

                            case XmlKind.centerFancyStitchSecondElementKeyOrId:
                                if (!node.AttribIteratorValue(out string centerFancyStitchSecondElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(centerFancyStitchSecondElementKeyOrIdInternal, out this.centerFancyStitchSecondElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.centerFancyStitchSecondElementKeyOrId, this.patternElement);
                                break;

                            // The break module is registered the same way as the region modules.
                            case XmlKind.fancyStitchBreakElementKeyOrId:
                                if (!node.AttribIteratorValue(out string fancyStitchBreakElementKeyOrIdInternal) || !UnionKeKeyOrId.TryParse(fancyStitchBreakElementKeyOrIdInternal, out this.fancyStitchBreakElementKeyOrId))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                else
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.fancyStitchBreakElementKeyOrId, this.patternElement);
                                break;

                            case XmlKind.color:
                                if (!node.AttribIteratorValue(out string colorValueInternal) || !Enum.TryParse(colorValueInternal, out this.colorValue))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftUpNeedleActions:
                                if (!node.AttribIteratorValue(out string leftUpNeedleActionsString) || !NeedleActionIds.TryParse(leftUpNeedleActionsString, out this.leftUpNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftDownNeedleActions:
                                if (!node.AttribIteratorValue(out string leftDownNeedleActionsString) || !NeedleActionIds.TryParse(leftDownNeedleActionsString, out this.leftDownNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightUpNeedleActions:
                                if (!node.AttribIteratorValue(out string rightUpNeedleActionsString) || !NeedleActionIds.TryParse(rightUpNeedleActionsString, out this.rightUpNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightDownNeedleActions:
                                if (!node.AttribIteratorValue(out string rightDownNeedleActionsString) || !NeedleActionIds.TryParse(rightDownNeedleActionsString, out this.rightDownNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.centerNeedleActions:
                                if (!node.AttribIteratorValue(out string centerNeedleActionsString) || !NeedleActionIds.TryParse(centerNeedleActionsString, out this.centerNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // When a fancy-stitch needle-action attribute is absent, the field
                            // keeps its earlier value, which for a fresh instance is null from
                            // ResetToDefault.
                            case XmlKind.leftUpFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(leftUpFancyStitchFirstNeedleActionsString, out this.leftUpFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftUpFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string leftUpFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(leftUpFancyStitchSecondNeedleActionsString, out this.leftUpFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftDownFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(leftDownFancyStitchFirstNeedleActionsString, out this.leftDownFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.leftDownFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string leftDownFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(leftDownFancyStitchSecondNeedleActionsString, out this.leftDownFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightUpFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(rightUpFancyStitchFirstNeedleActionsString, out this.rightUpFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightUpFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string rightUpFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(rightUpFancyStitchSecondNeedleActionsString, out this.rightUpFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightDownFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(rightDownFancyStitchFirstNeedleActionsString, out this.rightDownFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.rightDownFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string rightDownFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(rightDownFancyStitchSecondNeedleActionsString, out this.rightDownFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.centerFancyStitchFirstNeedleActions:
                                if (!node.AttribIteratorValue(out string centerFancyStitchFirstNeedleActionsString) || !NeedleActionIds.TryParse(centerFancyStitchFirstNeedleActionsString, out this.centerFancyStitchFirstNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.centerFancyStitchSecondNeedleActions:
                                if (!node.AttribIteratorValue(out string centerFancyStitchSecondNeedleActionsString) || !NeedleActionIds.TryParse(centerFancyStitchSecondNeedleActionsString, out this.centerFancyStitchSecondNeedleActions))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid:
                                if (!node.AttribIteratorValue(out string yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuidString) || !Guid.TryParse(yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuidString, out this.yarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case XmlKind.useRightSideFancyStitchesColor:
                                if (!node.AttribIteratorValue(out this.useRightSideFancyStitchesColor))
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Child elements are read only after all attributes, so the lists load after
                    // every field above is set.
                    for (
                        var xmlKind = node.ElementIteratorXmlKindFirst(out var elementNode);
                        xmlKind != XmlKind.empty;
                        xmlKind = node.ElementIteratorXmlKindNext(elementNode)) {
                        switch (xmlKind) {
                            // The list Save writes as p2.
                            case XmlKind.singleDiamondDataList:
                                // Created, without Info, only if the field is null. Normally the
                                // constructor has already made it, and Load is then called on that
                                // existing instance.
                                if (this.singleDiamondDataList == null)
                                    this.singleDiamondDataList = new SingleDiamondDataList(this);
                                // A failing list load stops the whole Load with false. Attributes
                                // and any list read before it stay assigned.
                                if (!this.singleDiamondDataList.Load(elementNode)) {
                                    return false;
                                }
                                break;

                            // The list Save writes as p3.
                            case XmlKind.changedColorSingleDiamondDataList:
                                if (this.changedColorSingleDiamondDataList == null)
                                    this.changedColorSingleDiamondDataList = new SingleDiamondDataList(this);
                                // Same early return as for the first list; if this fails, the p2
                                // list may already have loaded.
                                if (!this.changedColorSingleDiamondDataList.Load(elementNode)) {
                                    return false;
                                }
                                break;

                            // Unexpected children are warned about by element name and skipped.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;

                // An unsupported version is logged, but the method still returns true and leaves
                // every field as it was before Load.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Reached after any handled version, including when individual values failed. Those
            // failures appear only in the file report.
            return true;
        }

        #endregion Helper Methods

        #endregion Implementation of IDataContractRef
    }
}
