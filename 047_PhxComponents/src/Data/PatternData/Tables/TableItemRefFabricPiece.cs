/*
 * Holds the editable settings of one fabric piece row in a pattern table and keeps them in step
 * with undo processing, change notification, usage tracking and file storage. Every public setter
 * follows one path: return early if the value is unchanged, record a transaction holding the old
 * and new value, update the usage bookkeeping where the value points at another table row or
 * element, store the value, mark the owning table modified and raise the change event. Process
 * replays recorded transactions back through those same setters, so a replayed change has the same
 * side effects as a user edit. Save writes storage version 8 as short attributes plus three child
 * nodes. Load reads versions 3, 5, 6, 7 and 8 straight into the fields, bypassing the setters, and
 * the version 5 to 8 branches then rebuild the usage references in a separate pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Represents an fabric piece item in a table.
    /// </summary>
    internal class TableItemRefFabricPiece : TableItemRefBase, ITableItemRefFabricPiece
    {
        /// <summary>
        /// Created once in the constructor and bound to this item. CopyTo and Load fill this
        /// existing instance rather than replacing it, which the readonly modifier enforces, so
        /// references to it held elsewhere stay valid for the item's whole life.
        /// </summary>
        private readonly StartData startData;
        /// <summary>
        /// Bound to this item like startData. Besides its own data, its two knitting element or
        /// needle action values are registered against this item's usedInformation by
        /// UpdateUsedFlagsAfterLoad, so after a load their usage shows up with this fabric piece as
        /// the source.
        /// </summary>
        private readonly ProtectionRowsRef protectionRowsRef;
        /// <summary>
        /// Collects the references this item makes to modules, pattern elements and rows of other
        /// tables. The setters for the fill values and the stitch keys keep it current, and
        /// UpdateUsedFlagsAfterLoad rebuilds it after loading. Both the explicit interface property
        /// and the internal property return this same instance.
        /// </summary>
        private readonly UsedInformation usedInformation;

        /// <summary>
        /// Stores the handlers added and removed through the TableItemChanged accessors. Only the
        /// private FireTableItemChangedEvent overload raises it, and it does so before the
        /// aggregator message is published, so local subscribers hear about a change first.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// Starts as DataColor.Empty. InitItemColorPerKey replaces an empty colour with one derived
        /// from the key, and Save writes the u8 attribute only when the colour is not empty, so an
        /// item whose colour was never set or derived saves no colour at all.
        /// </summary>
        private DataColor itemColor = DataColor.Empty;
        private string name = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// The initial value matters for storage: Save omits t0 while the value is Torso. When a
        /// node without t0 is loaded into a fresh instance, this initializer is what restores
        /// Torso, because Load only assigns attributes that are present.
        /// </summary>
        private SingleShapeKind shapeKind = SingleShapeKind.Torso;
        private SingleShapePositionAtBody positionAtBody;

        /// <summary>
        /// The module reference used to fill the piece. Only its key part is tracked in
        /// usedInformation, and only the setter and UpdateUsedFlagsAfterLoad keep that tracking
        /// current. Assigning the field directly elsewhere would leave the earlier module
        /// registered.
        /// </summary>
        private UnionKeKeyOrId fillKnittingElementOrNeedleAction;
        /// <summary>
        /// Key of a row in the project's colour table, resolved on demand by PatternColorItem.
        /// Unlike the stitch keys, it is never recorded in usedInformation by any code in this
        /// class.
        /// </summary>
        private Key16 patternColorKey;
        /// <summary>
        /// Both stitch density keys point into the stitch density table and are registered under
        /// TableKind.StitchDensity. Each key registers its own reference, so the pattern key and
        /// the start key are tracked independently even when they hold the same key.
        /// </summary>
        private Key16 stitchDensityPatternKey;
        private Key16 stitchDensityStartKey;
        /// <summary>
        /// Guid.Empty is the initial value, and Save writes t5 only when the id differs from
        /// Guid.Empty. Loading a t5 value that Guid.TryParse cannot read also leaves Guid.Empty
        /// here, because TryParse assigns Guid.Empty to its out argument on failure.
        /// </summary>
        private Guid shapeTypeControlId = Guid.Empty;
        /// <summary>
        /// Compared by Key in its setter and written as t6 when not empty, but it is not passed to
        /// UpdateTableUsed. A grading point referenced only here therefore does not appear in this
        /// item's usedInformation.
        /// </summary>
        private Key16 verticalReferenceGradingPointKey;

        private KnittingTechnology knittingTechnology;
        private byte gaugeId;
        /// <summary>
        /// Starts at 1, and Save omits t9 exactly when the count is 1. For example, a piece knitted
        /// twice saves t9="2", while a single piece saves nothing and comes back as 1 from this
        /// initializer.
        /// </summary>
        private ushort countOfPiecesToKnit = 1;
        private bool isShapeWithSeparation;
        private ushort distanceOfShapePartsInNeedles;
        /// <summary>
        /// Both flags start as true, and Save writes u2 and u3 only when they are false. A saved
        /// false is read back explicitly, while a missing attribute relies on these initializers to
        /// restore true.
        /// </summary>
        private bool isShowAndUseShape = true;
        private bool isPrintShape = true;

        /// <summary>
        /// The three uneven-width flags entered storage at different times: u4 or
        /// IsUnevenNumberedWidth is read by every supported version, IsUnevenWidthAvailable only
        /// from version 6 and IsUnevenFor1x1 only from version 7. Older files leave the later two
        /// at false.
        /// </summary>
        private bool isUnevenNumberedWidth;
        private bool isUnevenWidthAvailable;
        private bool isUnevenFor1x1;

        /// <summary>
        /// Points into the stitch length table, so its setter and UpdateUsedFlagsAfterLoad register
        /// it under TableKind.StitchLength, not under TableKind.StitchDensity like the other two
        /// stitch keys.
        /// </summary>
        private Key16 linkingRowStitchLengthKey;
        private LinkingRowPositionKind linkingRowPosition;

        /// <summary>
        /// Stored as a plain int with no range check in the setter or in Load. Save writes u7 only
        /// when the angle is not zero, so a zero angle is restored from the field's default.
        /// </summary>
        private int rotationAngle;

        /// <summary>
        /// Either a key or an id. Only the key form, with a non-zero key, is recorded in
        /// usedInformation; a value in id form is stored and saved as q2 but produces no usage
        /// entry.
        /// </summary>
        private UnionKeyOrId fillPatternElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefFabricPiece"/> class.
        /// </summary>
        /// <param name="modifyParent">The parent modify.</param>
        public TableItemRefFabricPiece(TableRefBase modifyParent)
            : base(modifyParent)
        {
            // The helpers receive this item as their owner, so each item has its own start data,
            // protection rows and usage record; CopyTo relies on the target having created its own
            // set here.
            startData = new StartData(this);
            protectionRowsRef = new ProtectionRowsRef(this);
            usedInformation = new UsedInformation(this);
        }

        #region Clone

        /// <summary>
        /// Clones this instance. ("Clone" should be inline with the ICloneable interface defined in .NET)
        /// </summary>
        /// <returns>A item copy for this item.</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The copy is built without a parent table. The setters called from CopyTo therefore
            // skip SetModified through the null-conditional call and leave every real table
            // unmarked, and the copy's Table property returns null, so reading PatternColorItem on
            // the copy would dereference that null.
            var result = new TableItemRefFabricPiece(null);   // must be null!
            // withKey is true here, so the base copy also carries this item's primary key into the
            // clone; the remaining values then arrive through the clone's own setters.
            CopyTo(result, true);
            return result;
        }

        /// <summary>
        /// Clones this instance. ("Clone" should be inline with the ICloneable interface defined in .NET)
        /// </summary>
        /// <returns>A item copy for this item.</returns>
        public ITableItemRefFabricPiece PhxClone()
        {
            // PhxCloneIntern always constructs a TableItemRefFabricPiece, so this cast cannot
            // fail; it only narrows the return type for callers of the interface method.
            return (TableItemRefFabricPiece)PhxCloneIntern();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs if a property was set in the fabric piece class instance of a primary key instance.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefFabricPieceProperties>> TableItemChanged
        {
            // Adding and removing handlers is handed to tableItemChangedEvent rather than to an
            // event field, so subscription is managed entirely by that WeakEvent object.
            add
            {
                tableItemChangedEvent.Add(value);
            }
            remove
            {
                tableItemChangedEvent.Remove(value);
            }
        }

        #endregion

        #region ITableItemRef

        /// <inheritdoc />
        public override TableKind Kind
        {
            // Fixed for this class, so a table can tell fabric piece items apart from items of
            // other kinds without a type test.
            get { return TableKind.FabricPiece; }
        }

        #endregion

        #region ITableItemRefFabricPiece

        /// <inheritdoc />
        ITableRefFabricPiece ITableItemRefFabricPiece.Table
        {
            // Explicit interface member that casts the parent passed to the constructor. For a
            // clone made by PhxCloneIntern the parent is null and the result is null; a parent of
            // any other table type makes the cast throw InvalidCastException.
            get { return (TableRefFabricPiece)modifyParent; }
        }

        /// <summary>
        /// Gets the table reference instance.
        /// </summary>
        internal TableRefFabricPiece Table
        {
            // Same cast as the interface member, returned with the concrete type so
            // PatternColorItem can reach GradingData without a further cast.
            get { return (TableRefFabricPiece)modifyParent; }
        }

        #endregion

        #region IUsedInformationPresenter

        /// <summary>
        /// Explicit interface member returning the same instance as the internal UsedInformation
        /// property, so interface callers and internal callers see one shared usage record.
        /// </summary>
        IUsedInformation IUsedInformationPresenter.UsedInformation
        {
            get { return usedInformation; }
        }

        /// <summary>
        /// Gets the used information instance.
        /// </summary>
        [NotNull]
        internal UsedInformation UsedInformation
        {
            get { return usedInformation; }
        }

        #endregion

        /// <inheritdoc />
        public DataColor ItemColor
        {
            get { return itemColor; }
            set
            {
                // Equal values return early, so assigning the current colour creates no
                // transaction and no event. Otherwise the transaction is recorded while the field
                // still holds the old colour, which is why AddTransactionTask must come before the
                // assignment.
                if (itemColor != value)
                {
                    AddTransactionTask(itemColor, value, TableItemRefFabricPieceProperties.ItemColor);
                    itemColor = value;
                    // The null-conditional call lets an item without a parent, such as a clone, be
                    // edited without touching any table.
                    modifyParent?.SetModified();
                    // Raised only after the field is stored, so handlers that read ItemColor
                    // already see the new colour. The same call also publishes a
                    // TableItemModifyMessage unless IoStatus reports loading or cloning.
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.ItemColor);
                }
            }
        }

        /// <inheritdoc />
        public string Name
        {
            get { return name; }
            set
            {
                // null becomes an empty string before the comparison. Setting null on an empty
                // name is therefore a no-op with no transaction or event, and Save, which skips
                // empty names, writes no u9 attribute for it.
                value = value ?? string.Empty;

                if (name != value)
                {
                    AddTransactionTask(name, value, TableItemRefFabricPieceProperties.Name);
                    name = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.Name);
                }
            }
        }

        /// <inheritdoc />
        public string Description
        {
            get { return description; }
            set
            {
                // Same null handling as Name. An empty description is not written as q1, so an
                // item whose description was cleared saves no description attribute at all.
                value = value ?? string.Empty;

                if (description != value)
                {
                    AddTransactionTask(description, value, TableItemRefFabricPieceProperties.Description);
                    description = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.Description);
                }
            }
        }

        /// <inheritdoc />
        public SingleShapeKind ShapeKind
        {
            get { return shapeKind; }
            set
            {
                // Save writes t0 only for values other than Torso, so changing the kind to Torso
                // removes the attribute from the next save instead of writing it.
                if (shapeKind != value)
                {
                    AddTransactionTask(shapeKind, value, TableItemRefFabricPieceProperties.ShapeKind);
                    shapeKind = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.ShapeKind);
                }
            }
        }

        /// <inheritdoc />
        public SingleShapePositionAtBody PositionAtBody
        {
            get { return positionAtBody; }
            set
            {
                // Compared with the enum's own equality. Save writes q5 only when the value
                // differs from default(SingleShapePositionAtBody), and only version 8 files carry
                // it.
                if (positionAtBody != value)
                {
                    AddTransactionTask(positionAtBody, value, TableItemRefFabricPieceProperties.PositionAtBody);
                    positionAtBody = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.PositionAtBody);
                }
            }
        }

        /// <inheritdoc />
        public UnionKeKeyOrId FillKnittingElementOrNeedleAction
        {
            get { return fillKnittingElementOrNeedleAction; }
            set
            {
                if (fillKnittingElementOrNeedleAction != value)
                {
                    AddTransactionTask(fillKnittingElementOrNeedleAction, value, TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction);
                    // Moves the module reference in usedInformation from the old value to the new
                    // one before the field changes; both values are needed, which is why this runs
                    // while the field still holds the old one. For example, going from key 5 to
                    // key 9 removes 5 and then adds 9.
                    UpdateModuleUsed(fillKnittingElementOrNeedleAction, value, this);
                    fillKnittingElementOrNeedleAction = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction);
                }
            }
        }

        /// <inheritdoc />
        public UnionKeyOrId FillPatternElement
        {
            get { return fillPatternElement; }
            set
            {
                if (fillPatternElement != value)
                {
                    AddTransactionTask(fillPatternElement, value, TableItemRefFabricPieceProperties.FillPatternElement);

                    // Same bookkeeping for the pattern element, but UpdatePatternElementUsed
                    // ignores values in id form. Changing from key 4 to an id therefore only
                    // removes key 4 and registers nothing new.
                    UpdatePatternElementUsed(fillPatternElement, value, this);
                    fillPatternElement = value;

                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.FillPatternElement);
                }
            }
        }

        /// <inheritdoc />
        public Key16 PatternColorKey
        {
            get { return patternColorKey; }
            set
            {
                // Key16 values are compared by their Key alone, so a new value with the same Key
                // is neither stored nor announced, and no transaction is recorded for it.
                if (patternColorKey.Key != value.Key)
                {
                    AddTransactionTask(patternColorKey, value, TableItemRefFabricPieceProperties.PatternColorKey);
                    patternColorKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.PatternColorKey);
                }
            }
        }

        /// <inheritdoc />
        public TableItemRefColor PatternColorItem
        {
            // Looked up on every read through the parent table's grading data and the project's
            // colour table, so it follows the current row for patternColorKey. The cast assumes
            // that row is a TableItemRefColor, and an item without a parent fails on the null
            // Table.
            get { return (TableItemRefColor)Table.GradingData.PatternProject.TableColor[patternColorKey]; }
        }

        /// <inheritdoc />
        public Key16 StitchDensityPatternKey
        {
            get { return stitchDensityPatternKey; }
            set
            {
                if (stitchDensityPatternKey.Key != value.Key)
                {
                    AddTransactionTask(stitchDensityPatternKey, value, TableItemRefFabricPieceProperties.StitchDensityPatternKey);
                    // Registered under TableKind.StitchDensity. StitchDensityStartKey uses the
                    // same kind, so both keys count as uses of the same stitch density table, each
                    // with this item as the source.
                    UpdateTableUsed(stitchDensityPatternKey, value, TableKind.StitchDensity, this);
                    stitchDensityPatternKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.StitchDensityPatternKey);
                }
            }
        }

        /// <inheritdoc />
        IStartData ITableItemRefFabricPiece.StartData
        {
            // Explicit interface member returning the same StartData instance as the internal
            // property.
            get { return startData; }
        }

        /// <summary>
        /// Gets the start data class instance.
        /// </summary>
        [NotNull]
        internal StartData StartData
        {
            get { return startData; }
        }

        /// <inheritdoc />
        public IProtectionRowsRef ProtectionRowsRef => protectionRowsRef;

        /// <inheritdoc />
        public Key16 StitchDensityStartKey
        {
            get { return stitchDensityStartKey; }
            set
            {
                if (stitchDensityStartKey.Key != value.Key)
                {
                    AddTransactionTask(stitchDensityStartKey, value, TableItemRefFabricPieceProperties.StitchDensityStartKey);
                    // Same bookkeeping as StitchDensityPatternKey. Because the removal uses the
                    // old start key only, the reference held by the pattern key stays registered
                    // even when both keys share a value.
                    UpdateTableUsed(stitchDensityStartKey, value, TableKind.StitchDensity, this);
                    stitchDensityStartKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.StitchDensityStartKey);
                }
            }
        }

        /// <inheritdoc />
        public Guid ShapeTypeControlId
        {
            get { return shapeTypeControlId; }
            set
            {
                if (shapeTypeControlId != value)
                {
                    // Guids are compared by value. Setting Guid.Empty is a real change here and is
                    // recorded, and afterwards Save stops writing t5.
                    AddTransactionTask(shapeTypeControlId, value, TableItemRefFabricPieceProperties.ShapeTypeControlId);
                    shapeTypeControlId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.ShapeTypeControlId);
                }
            }
        }

        /// <inheritdoc />
        public KnittingTechnology KnittingTechnology
        {
            get { return knittingTechnology; }
            set
            {
                if (knittingTechnology != value)
                {
                    AddTransactionTask(knittingTechnology, value, TableItemRefFabricPieceProperties.KnittingTechnology);
                    knittingTechnology = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.KnittingTechnology);
                }
            }
        }

        /// <inheritdoc />
        public byte GaugeId
        {
            get { return gaugeId; }
            set
            {
                // Any byte is accepted, but Save writes t8 only when gaugeId is above zero, so a
                // gauge id of zero is restored from the field's default rather than from the file.
                if (gaugeId != value)
                {
                    AddTransactionTask(gaugeId, value, TableItemRefFabricPieceProperties.GaugeId);
                    gaugeId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.GaugeId);
                }
            }
        }

        /// <inheritdoc />
        public ushort CountOfPiecesToKnit
        {
            get { return countOfPiecesToKnit; }
            set
            {
                // Zero is accepted without a check. Only the value 1 is left out of the file;
                // every other count, including 0, is saved as t9.
                if (countOfPiecesToKnit != value)
                {
                    AddTransactionTask(countOfPiecesToKnit, value, TableItemRefFabricPieceProperties.CountOfPiecesToKnit);
                    countOfPiecesToKnit = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.CountOfPiecesToKnit);
                }
            }
        }

        /// <inheritdoc />
        public bool IsShapeWithSeparation
        {
            get { return isShapeWithSeparation; }
            set
            {
                if (isShapeWithSeparation != value)
                {
                    // Save writes u0 only when the flag is true, so a false value is not stored
                    // and comes back from the field default.
                    AddTransactionTask(isShapeWithSeparation, value, TableItemRefFabricPieceProperties.IsShapeWithSeparation);
                    isShapeWithSeparation = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.IsShapeWithSeparation);
                }
            }
        }

        /// <inheritdoc />
        public bool IsUnevenNumberedWidth
        {
            get { return isUnevenNumberedWidth; }
            set
            {
                // Save writes u4 only when true. Version 3 files store this as a number and Load
                // turns any value above zero into true, while later versions read it as a boolean.
                if (isUnevenNumberedWidth != value)
                {
                    AddTransactionTask(isUnevenNumberedWidth, value, TableItemRefFabricPieceProperties.IsUnevenNumberedWidth);
                    isUnevenNumberedWidth = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.IsUnevenNumberedWidth);
                }
            }
        }

        /// <inheritdoc />
        public bool IsUnevenWidthAvailable
        {
            get { return isUnevenWidthAvailable; }
            set
            {
                // Written as q3 only when true. Load accepts it only from version 6 onward; a
                // version 5 node containing it falls into that branch's default case and logs a
                // warning.
                if (isUnevenWidthAvailable != value)
                {
                    AddTransactionTask(isUnevenWidthAvailable, value, TableItemRefFabricPieceProperties.IsUnevenWidthAvailable);
                    isUnevenWidthAvailable = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.IsUnevenWidthAvailable);
                }
            }
        }

        /// <inheritdoc />
        public bool IsUnevenFor1x1
        {
            get { return isUnevenFor1x1; }
            set
            {
                // Written as q4 only when true and read only by versions 7 and 8; older branches
                // treat the attribute as unknown.
                if (isUnevenFor1x1 != value)
                {
                    AddTransactionTask(isUnevenFor1x1, value, TableItemRefFabricPieceProperties.IsUnevenFor1x1);
                    isUnevenFor1x1 = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.IsUnevenFor1x1);
                }
            }
        }

        /// <inheritdoc />
        public ushort DistanceOfShapePartsInNeedles
        {
            get { return distanceOfShapePartsInNeedles; }
            set
            {
                // The distance is saved as u1 only when above zero. The value is not checked
                // against isShapeWithSeparation; the two are stored and loaded independently.
                if (distanceOfShapePartsInNeedles != value)
                {
                    AddTransactionTask(distanceOfShapePartsInNeedles, value, TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles);
                    distanceOfShapePartsInNeedles = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles);
                }
            }
        }

        /// <inheritdoc />
        public bool IsShowAndUseShape
        {
            get { return isShowAndUseShape; }
            set
            {
                // The stored attribute u2 is the inverse case: it exists only when the flag is
                // false, because true is the initial value.
                if (isShowAndUseShape != value)
                {
                    AddTransactionTask(isShowAndUseShape, value, TableItemRefFabricPieceProperties.IsShowAndUseShape);
                    isShowAndUseShape = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.IsShowAndUseShape);
                }
            }
        }

        /// <inheritdoc />
        public bool IsPrintShape
        {
            get { return isPrintShape; }
            set
            {
                // Same inverse storage as IsShowAndUseShape, using u3 and written only for false.
                if (isPrintShape != value)
                {
                    AddTransactionTask(isPrintShape, value, TableItemRefFabricPieceProperties.IsPrintShape);
                    isPrintShape = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.IsPrintShape);
                }
            }
        }

        /// <inheritdoc />
        public Key16 VerticalReferenceGradingPointKey
        {
            get { return verticalReferenceGradingPointKey; }
            set
            {
                // Compared by Key like the other Key16 properties, but no usage update follows,
                // unlike the stitch density and stitch length keys.
                if (verticalReferenceGradingPointKey.Key != value.Key)
                {
                    AddTransactionTask(verticalReferenceGradingPointKey, value, TableItemRefFabricPieceProperties.VerticalReferenceGradingPointKey);
                    verticalReferenceGradingPointKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.VerticalReferenceGradingPointKey);
                }
            }
        }

        /// <inheritdoc />
        public Key16 LinkingRowStitchLengthKey
        {
            get { return linkingRowStitchLengthKey; }
            set
            {
                if (linkingRowStitchLengthKey.Key != value.Key)
                {
                    AddTransactionTask(linkingRowStitchLengthKey, value, TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey);
                    // Uses TableKind.StitchLength, so this key is tracked against a different
                    // table than the two stitch density keys even though all three share the Key16
                    // type.
                    UpdateTableUsed(linkingRowStitchLengthKey, value, TableKind.StitchLength, this);
                    linkingRowStitchLengthKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey);
                }
            }
        }

        /// <inheritdoc />
        public LinkingRowPositionKind LinkingRowPosition
        {
            get { return linkingRowPosition; }
            set
            {
                // Save writes u6 for every value of linkingRowPosition, so changing it back to the
                // enum default still leaves the attribute in the file.
                if (linkingRowPosition != value)
                {
                    AddTransactionTask(linkingRowPosition, value, TableItemRefFabricPieceProperties.LinkingRowPosition);
                    linkingRowPosition = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.LinkingRowPosition);
                }
            }
        }

        /// <inheritdoc />
        public int RotationAngle
        {
            get { return rotationAngle; }
            set
            {
                // Negative and large angles are accepted unchanged; only zero is left out of the
                // saved node.
                if (rotationAngle != value)
                {
                    AddTransactionTask(rotationAngle, value, TableItemRefFabricPieceProperties.RotationAngle);
                    rotationAngle = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFabricPieceProperties.RotationAngle);
                }
            }
        }

        /// <inheritdoc />
        public override void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            // Only the key part of each value is looked at, and a zero key on either side is
            // skipped. Removal runs before addition: from zero to key 9 only adds 9, from 9 to
            // zero only removes 9, and from 5 to 9 does both.
            if (oldValue.Key.Key != 0)
            {
                usedInformation.RemoveModuleReference(oldValue.Key, source);
            }
            if (newValue.Key.Key != 0)
            {
                usedInformation.AddModuleReference(newValue.Key, source);
            }
        }

        /// <inheritdoc />
        public override void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            // Both IsKey and a non-zero key are required on each side, so id-form values never
            // reach usedInformation. Replacing key 4 with key 7 removes 4 and adds 7, while
            // replacing an id with key 7 only adds 7.
            if (oldValue.IsKey && oldValue.Key.Key != 0)
            {
                usedInformation.RemovePatternElementReference(oldValue.Key, source);
            }
            if (newValue.IsKey && newValue.Key.Key != 0)
            {
                usedInformation.AddPatternElementReference(newValue.Key, source);
            }
        }

        /// <inheritdoc />
        public override void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            // Empty keys are detected by comparing with Key16.Empty's key rather than with zero.
            // The target table kind is passed through, so the same method serves both the stitch
            // density and the stitch length references.
            if (oldKey.Key != Key16.Empty.Key)
            {
                usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
            }
            if (newKey.Key != Key16.Empty.Key)
            {
                usedInformation.AddTableReference(targetTableKind, newKey, source);
            }
        }

        /// <inheritdoc />
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Narrows the argument to this class; passing an item of any other kind throws
            // InvalidCastException from the cast.
            CopyTo((TableItemRefFabricPiece)item, withKey);
        }

        /// <summary>
        /// Copies the content of this property instance to an other property instance.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="withKey">if set to <c>true</c> copy the primary key instance too.</param>
        public void CopyTo(TableItemRefFabricPiece item, bool withKey = false)
        {
            // The base part is copied first, including the key when withKey is true. The values
            // below then go through the target's setters, so the target records transactions,
            // updates its own usedInformation and fires its own change events for every value that
            // differs from what it already holds.
            base.CopyTo(item, withKey);
            // Assigning through the setter means a target that already has the same colour gets no
            // transaction and no event; only differing values produce side effects on the target.
            item.ItemColor = itemColor;
            item.Name = name;
            item.Description = description;
            item.ShapeKind = shapeKind;
            item.PositionAtBody = positionAtBody;

            // These two fill values also move the target's usage references: the target's old
            // references are removed and the new ones added in its own usedInformation, not in
            // this item's.
            item.FillKnittingElementOrNeedleAction = fillKnittingElementOrNeedleAction;
            item.FillPatternElement = fillPatternElement;
            item.PatternColorKey = patternColorKey;
            item.StitchDensityPatternKey = stitchDensityPatternKey;
            item.StitchDensityStartKey = stitchDensityStartKey;
            item.ShapeTypeControlId = shapeTypeControlId;
            item.KnittingTechnology = knittingTechnology;
            item.GaugeId = gaugeId;
            item.CountOfPiecesToKnit = countOfPiecesToKnit;
            item.IsShapeWithSeparation = isShapeWithSeparation;
            item.DistanceOfShapePartsInNeedles = distanceOfShapePartsInNeedles;
            item.IsShowAndUseShape = isShowAndUseShape;
            item.IsPrintShape = isPrintShape;
            item.IsUnevenNumberedWidth = isUnevenNumberedWidth;
            item.IsUnevenWidthAvailable = isUnevenWidthAvailable;
            item.IsUnevenFor1x1 = isUnevenFor1x1;
            // The copy order mirrors the fields, not the save order; each assignment is
            // independent, so reordering these lines changes only the order of the events the
            // target raises.
            item.LinkingRowStitchLengthKey = linkingRowStitchLengthKey;
            item.LinkingRowPosition = linkingRowPosition;
            item.RotationAngle = rotationAngle;
            item.VerticalReferenceGradingPointKey = verticalReferenceGradingPointKey;

            // The helper objects are copied into the target's own instances created in its
            // constructor, so source and target never share start data or protection rows.
            startData.CopyTo(item.startData);
            protectionRowsRef.CopyTo(item.protectionRowsRef);
        }

        /// <summary>
        /// Initializes the item color if it's empty.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            // Only an empty colour is replaced, so a colour set through the setter or loaded from
            // u8 survives. The field is assigned directly, so the derived colour produces no
            // transaction, no modified mark and no change event.
            if (itemColor == DataColor.Empty)
            {
                itemColor = Key.ToColor();
            }
        }

        /// <summary>
        /// Fires the table item changed event.
        /// </summary>
        /// <param name="property">The property that was changed.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Translates a base-class property into this class's enum by name through Enum.Parse.
            // For example, a base property named Key becomes the member named Key here, and a name
            // missing from TableItemRefFabricPieceProperties makes Enum.Parse throw
            // ArgumentException.
            FireTableItemChangedEvent((TableItemRefFabricPieceProperties)Enum.Parse(typeof(TableItemRefFabricPieceProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the table item changed event.
        /// </summary>
        /// <param name="property">The property that was changed.</param>
        private void FireTableItemChangedEvent(TableItemRefFabricPieceProperties property)
        {
            // Local subscribers are notified first with the specific property that changed, before
            // the wider aggregator message is sent.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefFabricPieceProperties>(property));

            // While IoStatus reports loading or cloning, only this item's own subscribers are
            // told; the aggregator message, which carries the item but not the property, is
            // skipped.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }

        /// <inheritdoc />
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own properties first. If Property holds anything other
            // than a boxed TableItemRefFabricPieceProperties, the as-cast yields null and only
            // that base step runs.
            base.Process(dataTaskRef, processType);
            var enumType = dataTaskRef.Property as TableItemRefFabricPieceProperties?;
            if (enumType != null)
            {
                // Undo restores OldValue and any other ProcessType applies NewValue. Each cast
                // must match the type the setter used when it recorded the transaction; for
                // example, GaugeId expects IDataTaskRef<byte> and a mismatch throws
                // InvalidCastException.
                switch (enumType.Value)
                {
                    case TableItemRefFabricPieceProperties.ItemColor:
                        // Assigning through the public setter reruns its whole path: the
                        // comparison, a new transaction, the modified mark and the change event
                        // all happen again for the replayed value.
                        ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.Name:
                        Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.Description:
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.ShapeKind:
                        ShapeKind = processType == ProcessType.Undo ? ((IDataTaskRef<SingleShapeKind>)dataTaskRef).OldValue : ((IDataTaskRef<SingleShapeKind>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.PositionAtBody:
                        PositionAtBody = processType == ProcessType.Undo ? ((IDataTaskRef<SingleShapePositionAtBody>)dataTaskRef).OldValue : ((IDataTaskRef<SingleShapePositionAtBody>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction:
                        // For the fill and key properties, replaying through the setter also moves
                        // the usage references, so undoing a module change removes the newer
                        // module's reference and restores the older one.
                        FillKnittingElementOrNeedleAction = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.FillPatternElement:
                        FillPatternElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.PatternColorKey:
                        PatternColorKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.StitchDensityPatternKey:
                        StitchDensityPatternKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.StitchDensityStartKey:
                        StitchDensityStartKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.ShapeTypeControlId:
                        ShapeTypeControlId = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.KnittingTechnology:
                        KnittingTechnology = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingTechnology>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingTechnology>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.GaugeId:
                        GaugeId = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue : ((IDataTaskRef<byte>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.CountOfPiecesToKnit:
                        CountOfPiecesToKnit = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.IsShapeWithSeparation:
                        IsShapeWithSeparation = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles:
                        DistanceOfShapePartsInNeedles = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.IsPrintShape:
                        IsPrintShape = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.IsShowAndUseShape:
                        IsShowAndUseShape = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.IsUnevenNumberedWidth:
                        IsUnevenNumberedWidth = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.IsUnevenWidthAvailable:
                        IsUnevenWidthAvailable = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.IsUnevenFor1x1:
                        IsUnevenFor1x1 = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.VerticalReferenceGradingPointKey:
                        VerticalReferenceGradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey:
                        LinkingRowStitchLengthKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.LinkingRowPosition:
                        LinkingRowPosition = processType == ProcessType.Undo ? ((IDataTaskRef<LinkingRowPositionKind>)dataTaskRef).OldValue : ((IDataTaskRef<LinkingRowPositionKind>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefFabricPieceProperties.RotationAngle:
                        RotationAngle = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                }
            }
        }

        /// <inheritdoc />
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The version to write comes from the schema entry for this dataset, not from the
            // object itself. A value of -1 means this item is not written at all, and the method
            // returns null without touching targetNode.
            var storageVersion = schema[StorageDataIdentifier.dataset026];
            switch (storageVersion)
            {
                case -1:
                    return null;
                case 8:
                    // Only version 8 can be written. Each attribute is written only when it
                    // differs from the field's initial value, so a default item produces a node
                    // holding little more than t7, u6 and the child nodes.
                    if (shapeKind != SingleShapeKind.Torso)
                    {
                        targetNode.SetAttributeValue("t0", shapeKind);
                    }
                    // The fill value is written as the whole union value when it is not empty,
                    // whether it holds a key or an id.
                    if (!fillKnittingElementOrNeedleAction.IsEmpty)
                    {
                        targetNode.SetAttributeValue("t1", fillKnittingElementOrNeedleAction);
                    }
                    // Keys are saved as the int value of their Key. Load reads them back through
                    // AttribIteratorValue into Key16 fields, so only the Key part of each value
                    // takes part in storage.
                    if (patternColorKey.Key != Key16.Empty.Key)
                    {
                        targetNode.SetAttributeValue("t2", (int)patternColorKey.Key);
                    }
                    if (stitchDensityPatternKey.Key != Key16.Empty.Key)
                    {
                        targetNode.SetAttributeValue("t3", (int)stitchDensityPatternKey.Key);
                    }
                    if (stitchDensityStartKey.Key != Key16.Empty.Key)
                    {
                        targetNode.SetAttributeValue("t4", (int)stitchDensityStartKey.Key);
                    }
                    if (shapeTypeControlId != Guid.Empty)
                    {
                        targetNode.SetAttributeValue("t5", shapeTypeControlId);
                    }
                    if (verticalReferenceGradingPointKey.Key != Key16.Empty.Key)
                    {
                        targetNode.SetAttributeValue("t6", (int)verticalReferenceGradingPointKey.Key);
                    }
                    // Written for every value of knittingTechnology. A saved node therefore has at
                    // least this attribute, which in turn makes the version attribute below appear
                    // and the final return non-null.
                    if (true /* knittingTechnology != KnittingTechnology.FullFashioning: other version, no such member here */)
                    {
                        targetNode.SetAttributeValue("t7", knittingTechnology);
                    }
                    // Zero is treated as not set: a gauge id of 0 is not written and loads back as
                    // the field default.
                    if (gaugeId > 0)
                    {
                        targetNode.SetAttributeValue("t8", (int)gaugeId);
                    }
                    // Written for every count except 1, matching the field's initial value; a
                    // count of 0 is saved as t9="0".
                    if (countOfPiecesToKnit != 1)
                    {
                        targetNode.SetAttributeValue("t9", (int)countOfPiecesToKnit);
                    }
                    // Boolean flags whose initial value is false are written only when true, so
                    // their presence alone means true.
                    if (isShapeWithSeparation)
                    {
                        targetNode.SetAttributeValue("u0", isShapeWithSeparation);
                    }
                    if (distanceOfShapePartsInNeedles > 0)
                    {
                        targetNode.SetAttributeValue("u1", (int)distanceOfShapePartsInNeedles);
                    }
                    // The inverse case: this flag starts as true, so only a false value is worth
                    // writing.
                    if (!isShowAndUseShape)
                    {
                        targetNode.SetAttributeValue("u2", isShowAndUseShape);
                    }
                    if (!isPrintShape)
                    {
                        targetNode.SetAttributeValue("u3", isPrintShape);
                    }
                    if (isUnevenNumberedWidth)
                    {
                        targetNode.SetAttributeValue("u4", isUnevenNumberedWidth);
                    }
                    if (linkingRowStitchLengthKey.Key != Key16.Empty.Key)
                    {
                        targetNode.SetAttributeValue("u5", (int)linkingRowStitchLengthKey.Key);
                    }
                    // Like t7, written for every value, so the file always states the linking row
                    // position even when it is the enum default.
                    if (true /* linkingRowPosition != LinkingRowPositionKind.Default: other version, no such member here */)
                    {
                        targetNode.SetAttributeValue("u6", linkingRowPosition);
                    }
                    if (rotationAngle != 0)
                    {
                        targetNode.SetAttributeValue("u7", rotationAngle);
                    }
                    // The colour is stored as hex text; Load reads it back through the DataColor
                    // string constructor and reports an error when that constructor throws.
                    if (itemColor != DataColor.Empty)
                    {
                        targetNode.SetAttributeValue("u8", itemColor.ToHex());
                    }
                    // Empty strings are not written. Since the setters turn null into an empty
                    // string, a missing u9 or q1 reloads as the field's empty initial value.
                    if (!string.IsNullOrEmpty(name))
                    {
                        targetNode.SetAttributeValue("u9", name);
                    }
                    if (!string.IsNullOrEmpty(description))
                    {
                        targetNode.SetAttributeValue("q1", description);
                    }
                    // Written only when the union value is not empty; an id-form value is saved
                    // too, even though it is never registered as a usage.
                    if (!fillPatternElement.IsEmpty)
                    {
                        targetNode.SetAttributeValue("q2", fillPatternElement);
                    }
                    if (isUnevenWidthAvailable)
                    {
                        targetNode.SetAttributeValue("q3", isUnevenWidthAvailable);
                    }
                    if (isUnevenFor1x1)
                    {
                        targetNode.SetAttributeValue("q4", isUnevenFor1x1);
                    }
                    // Compared with the enum default rather than a named member, so whichever
                    // member has the value zero is the one that is left out.
                    if (positionAtBody != default(SingleShapePositionAtBody))
                    {
                        targetNode.SetAttributeValue("q5", positionAtBody);
                    }

                    // Child nodes follow the attributes: n0 for start data, n1 for protection rows
                    // and pb for the base class part, each filled from a fresh element so the
                    // helpers cannot write into one another's nodes.
                    targetNode.Add(startData.Save(schema, new YElement("n0")));
                    targetNode.Add(protectionRowsRef.Save(schema, new YElement("n1")));

                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute is added only when something was written, so Load can
                    // later read the version from the same node.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", storageVersion);
                    }
                    break;
                default:
                    // Any other schema version throws, with the full type name followed by the
                    // version number, for example the type name then ": 9".
                    throw new VersionNotFoundException(GetType().FullName + ": " + storageVersion);
            }

            // The result depends on attributes only; a node that gained child elements but no
            // attributes would be returned as null.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <inheritdoc />
        public override bool Load(YElement node)
        {
            // The version is read from the node itself. Every branch assigns fields directly
            // instead of using the setters, so loading records no transactions, raises no events
            // and does not mark the table modified.
            var storageVersion = node.VersionAttribute();
            switch (storageVersion)
            {
                // A node without a readable version is reported as the wrong node. This and a
                // failing child load are the only ways Load returns false.
                case -1:
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                }
                // Version 3 identifies attributes by their literal short names and children by the
                // literal names n0, n1 and pb, unlike later versions, which iterate by XmlKind.
                case 3:
                {
                    // Set when the q0 attribute holds false. Its effect on the start data is
                    // applied only after every child node has been read.
                    var fromCollarAndBlendNodeButWrongFileVersion = false;

                    for (bool result = node.AttribIteratorFirst(); result; result = node.AttribIteratorNext())
                    {
                        switch (node.AttribIteratorName)
                        {
                            // The version attribute was already read by VersionAttribute, so it is
                            // skipped here rather than reported as unknown.
                            case "v":
                                break;
                            // Version 3 maps the stored text by hand: Body becomes Torso, None and
                            // Sleeve keep their names, and any other text logs a warning and keeps
                            // the current shapeKind. An unreadable value breaks out silently with
                            // no warning.
                            case "t0":
                            {
                                string value;
                                if (node.AttribIteratorValue(out value) == false)
                                {
                                    break;
                                }
                                switch (value)
                                {
                                    case "None":
                                        shapeKind = SingleShapeKind.None;
                                        break;
                                    case "Body":
                                        shapeKind = SingleShapeKind.Torso;
                                        break;
                                    case "Sleeve":
                                        shapeKind = SingleShapeKind.Sleeve;
                                        break;
                                    // case "CollarAndBlend": (other version: SingleShapeKind holds no CollarAndBlend)
                                        // shapeKind = SingleShapeKind.CollarAndBlend;
                                        // break;
                                    default:
                                        {
                                            FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                            break;
                                        }
                                }

                                break;
                            }
                            case "t1":
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out fillKnittingElementOrNeedleAction))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                    break;
                                }
                                // Version 3 registers the module reference right here, passing
                                // KeKey16.Empty as the old value, because this branch never calls
                                // UpdateUsedFlagsAfterLoad. The stitch and pattern keys read in
                                // this branch are not registered anywhere.
                                UpdateModuleUsed(KeKey16.Empty, fillKnittingElementOrNeedleAction, this);
                                break;
                            }
                            case "t2":
                            {
                                if (!node.AttribIteratorValue(out patternColorKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "t3":
                            {
                                if (!node.AttribIteratorValue(out stitchDensityPatternKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "t4":
                            {
                                if (!node.AttribIteratorValue(out stitchDensityStartKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "t5":
                            {
                                string value;
                                // A t5 value that Guid.TryParse cannot read is reported as an
                                // error rather than a warning, and TryParse leaves
                                // shapeTypeControlId at Guid.Empty instead of its previous value.
                                if (!node.AttribIteratorValue(out value) || !Guid.TryParse(value, out shapeTypeControlId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case "t6":
                            {
                                if (!node.AttribIteratorValue(out verticalReferenceGradingPointKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "t7":
                            {
                                string value;
                                // When Enum.TryParse fails it sets its out argument to the enum
                                // default, so a bad t7 value resets knittingTechnology instead of
                                // keeping what the field held before.
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse<KnittingTechnology>(value, out knittingTechnology))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "t8":
                            {
                                if (!node.AttribIteratorValue(out gaugeId))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "t9":
                            {
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u0":
                            {
                                if (!node.AttribIteratorValue(out isShapeWithSeparation))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u1":
                            {
                                if (!node.AttribIteratorValue(out distanceOfShapePartsInNeedles))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u2":
                            {
                                if (!node.AttribIteratorValue(out isShowAndUseShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u3":
                            {
                                if (!node.AttribIteratorValue(out isPrintShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u4":
                            {
                                short isUnevenNumberedWidthAsShort;
                                // Version 3 stores this flag as a number: values above zero become
                                // true. For example, "1" gives true, while "0" and "-1" give
                                // false.
                                if (!node.AttribIteratorValue(out isUnevenNumberedWidthAsShort))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                    break;
                                }
                                isUnevenNumberedWidth = isUnevenNumberedWidthAsShort > 0;
                                break;
                            }
                            case "u5":
                            {
                                if (!node.AttribIteratorValue(out linkingRowStitchLengthKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u6":
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out linkingRowPosition))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u7":
                            {
                                if (!node.AttribIteratorValue(out rotationAngle))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case "u8":
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                try
                                {
                                    // The DataColor string constructor validates the text; any
                                    // exception it throws is turned into an InvalidValue error and
                                    // the previous colour is kept.
                                    itemColor = new DataColor(value);
                                }
                                catch (Exception)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }
                            case "u9":
                            {
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            // q0 exists only in version 3 files and is not written by Save. A
                            // readable false sets the flag; true or an unreadable value leaves it
                            // unset.
                            case "q0":
                            {
                                bool value;
                                if (!node.AttribIteratorValue(out value))
                                {
                                    break;
                                }
                                if (value == false)
                                {
                                    fromCollarAndBlendNodeButWrongFileVersion = true;
                                }
                                break;
                            }
                            case "q1":
                            {
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    // Children are matched by their literal names. A failing child load returns
                    // false at once, leaving fields already read in place.
                    foreach (YElement childNode in node.Elements())
                    {
                        switch (childNode.Name.LocalName)
                        {
                            case "n0":
                                if (!startData.Load(childNode))
                                {
                                    return false;
                                }
                                // Right after the start data is read, its inverse doubling element
                                // is cleared, so any value a version 3 file stores for it is
                                // dropped.
                                startData.InverseDoublingElementKeyOrId = KeKey16.Empty;
                                break;
                            case "n1":
                                if (!protectionRowsRef.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case "pb":
                                // The pb child carries the base class part, the same node name
                                // Save writes for base.Save.
                                if (!base.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Runs after every child has been read, so a later n0 node loading start data
                    // cannot put back the start element that q0=false clears here.
                    if (fromCollarAndBlendNodeButWrongFileVersion)
                    {
                        startData.StartElementKeyOrId = KeKey16.Empty;
                    }
                    break;
                }
                // Version 5 iterates attributes by XmlKind. IsUnevenWidthAvailable, IsUnevenFor1x1
                // and PositionAtBody are not listed here and fall into the default case with a
                // warning.
                case 5:
                {
                    for (var currentAttributeName = node.AttribIteratorXmlKindFirst(); currentAttributeName != XmlKind.None;
                        currentAttributeName = node.AttribIteratorXmlKindNext())
                    {
                        switch (currentAttributeName)
                        {
                            case XmlKind.VersionAttribute:
                                break;
                            // The same hand mapping as version 3: Body becomes Torso, and any
                            // other text warns and keeps the current value.
                            case XmlKind.ShapeKindAttribute:
                            {
                                string value;
                                if (node.AttribIteratorValue(out value) == false)
                                {
                                    break;
                                }
                                switch (value)
                                {
                                    case "None":
                                        shapeKind = SingleShapeKind.None;
                                        break;
                                    case "Body":
                                        shapeKind = SingleShapeKind.Torso;
                                        break;
                                    case "Sleeve":
                                        shapeKind = SingleShapeKind.Sleeve;
                                        break;
                                    // case "CollarAndBlend": (other version: SingleShapeKind holds no CollarAndBlend)
                                        // shapeKind = SingleShapeKind.CollarAndBlend;
                                        // break;
                                    default:
                                        {
                                            FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                            break;
                                        }
                                }

                                break;
                            }
                            case XmlKind.FillKnittingElementOrNeedleActionAttribute:
                            {
                                string value;
                                // Unlike version 3, no usage is registered as the value is read;
                                // UpdateUsedFlagsAfterLoad registers it once the whole node has
                                // been loaded.
                                if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out fillKnittingElementOrNeedleAction))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.PatternColorKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out patternColorKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityPatternKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityPatternKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityStartKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityStartKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ShapeTypeControlIdAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Guid.TryParse(value, out shapeTypeControlId))
                                {
                                    // As in version 3, a bad id is reported as an error and
                                    // Guid.TryParse leaves Guid.Empty in the field.
                                    FileReportWriter.AddError(node.Name.LocalName, currentAttributeName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.VerticalReferenceGradingPointKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out verticalReferenceGradingPointKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.KnittingTechnologyAttribute:
                            {
                                string value;
                                // A failed Enum.TryParse resets knittingTechnology to the enum
                                // default while the warning is logged.
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse<KnittingTechnology>(value, out knittingTechnology))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.GaugeIdAttribute:
                            {
                                if (!node.AttribIteratorValue(out gaugeId))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.CountOfPiecesToKnitAttribute:
                            {
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShapeWithSeparationAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShapeWithSeparation))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.DistanceOfShapePartsInNeedlesAttribute:
                            {
                                if (!node.AttribIteratorValue(out distanceOfShapePartsInNeedles))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShowAndUseShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShowAndUseShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsPrintShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isPrintShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenNumberedWidthAttribute:
                            {
                                // From version 5 the flag is read directly as a boolean instead of
                                // through the short used in version 3.
                                if (!node.AttribIteratorValue(out isUnevenNumberedWidth))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowStitchLengthKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out linkingRowStitchLengthKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowPositionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out linkingRowPosition))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.RotationAngleAttribute:
                            {
                                if (!node.AttribIteratorValue(out rotationAngle))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ItemColorAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                try
                                {
                                    itemColor = new DataColor(value);
                                }
                                catch (Exception)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }
                            case XmlKind.NameAttribute:
                            {
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.DescriptionAttribute:
                            {
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.FillPatternElementAttribute:
                            {
                                string value;
                                UnionKeyOrId unionKeyOrId;
                                // Parsed into a local first, so a failed parse keeps the previous
                                // fillPatternElement, unlike the enum and Guid attributes, which
                                // are parsed straight into their fields.
                                if (node.AttribIteratorValue(out value) && UnionKeyOrId.TryParse(value, out unionKeyOrId))
                                {
                                    fillPatternElement = unionKeyOrId;
                                }
                                else
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    XmlKind childKind;
                    YElement childNode;
                    // Children are identified by XmlKind. A failing StartData, ProtectionRows or
                    // TableItems load aborts with false before UpdateUsedFlagsAfterLoad runs, so
                    // no usage is registered for that item.
                    for (childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.None; childKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (childKind)
                        {
                            case XmlKind.StartData:
                                if (!startData.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.ProtectionRows:
                                if (!protectionRowsRef.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.TableItems:
                                if (!base.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Registers usage for every key that the attribute and child loops filled
                    // directly, including the protection rows' two knitting element values.
                    UpdateUsedFlagsAfterLoad();
                    break;
                }
                // Version 6 is version 5 plus the IsUnevenWidthAvailable attribute; every other
                // attribute and child is handled the same way.
                case 6:
                {
                    for (var currentAttributeName = node.AttribIteratorXmlKindFirst(); currentAttributeName != XmlKind.None;
                        currentAttributeName = node.AttribIteratorXmlKindNext())
                    {
                        switch (currentAttributeName)
                        {
                            case XmlKind.VersionAttribute:
                                break;
                            case XmlKind.ShapeKindAttribute:
                            {
                                string value;
                                if (node.AttribIteratorValue(out value) == false)
                                {
                                    break;
                                }
                                switch (value)
                                {
                                    case "None":
                                        shapeKind = SingleShapeKind.None;
                                        break;
                                    case "Body":
                                        shapeKind = SingleShapeKind.Torso;
                                        break;
                                    case "Sleeve":
                                        shapeKind = SingleShapeKind.Sleeve;
                                        break;
                                    // case "CollarAndBlend": (other version: SingleShapeKind holds no CollarAndBlend)
                                        // shapeKind = SingleShapeKind.CollarAndBlend;
                                        // break;
                                    default:
                                        {
                                            FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                            break;
                                        }
                                }

                                break;
                            }
                            case XmlKind.FillKnittingElementOrNeedleActionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out fillKnittingElementOrNeedleAction))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.PatternColorKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out patternColorKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityPatternKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityPatternKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityStartKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityStartKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ShapeTypeControlIdAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Guid.TryParse(value, out shapeTypeControlId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, currentAttributeName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.VerticalReferenceGradingPointKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out verticalReferenceGradingPointKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.KnittingTechnologyAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse<KnittingTechnology>(value, out knittingTechnology))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.GaugeIdAttribute:
                            {
                                if (!node.AttribIteratorValue(out gaugeId))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.CountOfPiecesToKnitAttribute:
                            {
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShapeWithSeparationAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShapeWithSeparation))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.DistanceOfShapePartsInNeedlesAttribute:
                            {
                                if (!node.AttribIteratorValue(out distanceOfShapePartsInNeedles))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShowAndUseShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShowAndUseShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsPrintShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isPrintShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenNumberedWidthAttribute:
                            {
                                if (!node.AttribIteratorValue(out isUnevenNumberedWidth))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowStitchLengthKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out linkingRowStitchLengthKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowPositionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out linkingRowPosition))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.RotationAngleAttribute:
                            {
                                if (!node.AttribIteratorValue(out rotationAngle))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ItemColorAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                try
                                {
                                    itemColor = new DataColor(value);
                                }
                                catch (Exception)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }
                            case XmlKind.NameAttribute:
                            {
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.DescriptionAttribute:
                            {
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.FillPatternElementAttribute:
                            {
                                string value;
                                UnionKeyOrId unionKeyOrId;
                                if (node.AttribIteratorValue(out value) && UnionKeyOrId.TryParse(value, out unionKeyOrId))
                                {
                                    fillPatternElement = unionKeyOrId;
                                }
                                else
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            // The first version whose files can carry this flag; in older versions
                            // it keeps its false initial value.
                            case XmlKind.IsUnevenWidthAvailableAttribute:
                            {
                                if (!node.AttribIteratorValue(out isUnevenWidthAvailable))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    XmlKind childKind;
                    YElement childNode;
                    for (childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.None; childKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (childKind)
                        {
                            case XmlKind.StartData:
                                if (!startData.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.ProtectionRows:
                                if (!protectionRowsRef.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.TableItems:
                                if (!base.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // As in version 5, usage is rebuilt only after all children loaded
                    // successfully.
                    UpdateUsedFlagsAfterLoad();
                    break;
                }
                // Version 7 adds IsUnevenFor1x1 to the attributes handled by version 6.
                case 7:
                {
                    // Version 7 because of isUnevenFor1x1 was added

                    for (var currentAttributeName = node.AttribIteratorXmlKindFirst(); currentAttributeName != XmlKind.None;
                        currentAttributeName = node.AttribIteratorXmlKindNext())
                    {
                        switch (currentAttributeName)
                        {
                            case XmlKind.VersionAttribute:
                                break;
                            case XmlKind.ShapeKindAttribute:
                            {
                                string value;
                                if (node.AttribIteratorValue(out value) == false)
                                {
                                    break;
                                }
                                switch (value)
                                {
                                    case "None":
                                        shapeKind = SingleShapeKind.None;
                                        break;
                                    case "Body":
                                        shapeKind = SingleShapeKind.Torso;
                                        break;
                                    case "Sleeve":
                                        shapeKind = SingleShapeKind.Sleeve;
                                        break;
                                    // case "CollarAndBlend": (other version: SingleShapeKind holds no CollarAndBlend)
                                        // shapeKind = SingleShapeKind.CollarAndBlend;
                                        // break;
                                    default:
                                        {
                                            FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                            break;
                                        }
                                }

                                break;
                            }
                            case XmlKind.FillKnittingElementOrNeedleActionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out fillKnittingElementOrNeedleAction))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.PatternColorKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out patternColorKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityPatternKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityPatternKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityStartKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityStartKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ShapeTypeControlIdAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Guid.TryParse(value, out shapeTypeControlId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, currentAttributeName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.VerticalReferenceGradingPointKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out verticalReferenceGradingPointKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.KnittingTechnologyAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse<KnittingTechnology>(value, out knittingTechnology))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.GaugeIdAttribute:
                            {
                                if (!node.AttribIteratorValue(out gaugeId))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.CountOfPiecesToKnitAttribute:
                            {
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShapeWithSeparationAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShapeWithSeparation))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.DistanceOfShapePartsInNeedlesAttribute:
                            {
                                if (!node.AttribIteratorValue(out distanceOfShapePartsInNeedles))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShowAndUseShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShowAndUseShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsPrintShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isPrintShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenNumberedWidthAttribute:
                            {
                                if (!node.AttribIteratorValue(out isUnevenNumberedWidth))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowStitchLengthKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out linkingRowStitchLengthKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowPositionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out linkingRowPosition))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.RotationAngleAttribute:
                            {
                                if (!node.AttribIteratorValue(out rotationAngle))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ItemColorAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                try
                                {
                                    itemColor = new DataColor(value);
                                }
                                catch (Exception)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }
                            case XmlKind.NameAttribute:
                            {
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.DescriptionAttribute:
                            {
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.FillPatternElementAttribute:
                            {
                                string value;
                                UnionKeyOrId unionKeyOrId;
                                if (node.AttribIteratorValue(out value) && UnionKeyOrId.TryParse(value, out unionKeyOrId))
                                {
                                    fillPatternElement = unionKeyOrId;
                                }
                                else
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenWidthAvailableAttribute:
                            {
                                if (!node.AttribIteratorValue(out isUnevenWidthAvailable))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            // Read only from version 7 onward; older files leave the flag at its
                            // false initial value.
                            case XmlKind.IsUnevenFor1x1Attribute:
                                {
                                    if (!node.AttribIteratorValue(out isUnevenFor1x1))
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                    }
                                    break;
                                }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    XmlKind childKind;
                    YElement childNode;
                    for (childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.None; childKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (childKind)
                        {
                            case XmlKind.StartData:
                                if (!startData.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.ProtectionRows:
                                if (!protectionRowsRef.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.TableItems:
                                if (!base.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Same final usage pass as versions 5 and 6.
                    UpdateUsedFlagsAfterLoad();
                    break;
                }
                // Version 8 is the version Save writes. It adds PositionAtBody and reads the shape
                // kind through Enum.TryParse instead of the hand mapping.
                case 8:
                {
                    // Version 8 because of positionAtBody was added

                    for (var currentAttributeName = node.AttribIteratorXmlKindFirst(); currentAttributeName != XmlKind.None;
                        currentAttributeName = node.AttribIteratorXmlKindNext())
                    {
                        switch (currentAttributeName)
                        {
                            case XmlKind.VersionAttribute:
                                break;
                            case XmlKind.ShapeKindAttribute:
                            {
                                string value;
                                // Enum.TryParse accepts any member name or number of
                                // SingleShapeKind. On failure it also resets shapeKind to the enum
                                // default before the warning is logged.
                                if (node.AttribIteratorValue(out value) && Enum.TryParse(value, out shapeKind))
                                {
                                    break;
                                }
                                FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                            case XmlKind.FillKnittingElementOrNeedleActionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out fillKnittingElementOrNeedleAction))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.PatternColorKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out patternColorKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityPatternKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityPatternKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.StitchDensityStartKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out stitchDensityStartKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ShapeTypeControlIdAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Guid.TryParse(value, out shapeTypeControlId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, currentAttributeName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.VerticalReferenceGradingPointKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out verticalReferenceGradingPointKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.KnittingTechnologyAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse<KnittingTechnology>(value, out knittingTechnology))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.GaugeIdAttribute:
                            {
                                if (!node.AttribIteratorValue(out gaugeId))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.CountOfPiecesToKnitAttribute:
                            {
                                if (!node.AttribIteratorValue(out countOfPiecesToKnit))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShapeWithSeparationAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShapeWithSeparation))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.DistanceOfShapePartsInNeedlesAttribute:
                            {
                                if (!node.AttribIteratorValue(out distanceOfShapePartsInNeedles))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsShowAndUseShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isShowAndUseShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsPrintShapeAttribute:
                            {
                                if (!node.AttribIteratorValue(out isPrintShape))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenNumberedWidthAttribute:
                            {
                                if (!node.AttribIteratorValue(out isUnevenNumberedWidth))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowStitchLengthKeyAttribute:
                            {
                                if (!node.AttribIteratorValue(out linkingRowStitchLengthKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.LinkingRowPositionAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out linkingRowPosition))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.RotationAngleAttribute:
                            {
                                if (!node.AttribIteratorValue(out rotationAngle))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.ItemColorAttribute:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                try
                                {
                                    itemColor = new DataColor(value);
                                }
                                catch (Exception)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }
                            case XmlKind.NameAttribute:
                            {
                                if (!node.AttribIteratorValue(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.DescriptionAttribute:
                            {
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.FillPatternElementAttribute:
                            {
                                string value;
                                UnionKeyOrId unionKeyOrId;
                                if (node.AttribIteratorValue(out value) && UnionKeyOrId.TryParse(value, out unionKeyOrId))
                                {
                                    fillPatternElement = unionKeyOrId;
                                }
                                else
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenWidthAvailableAttribute:
                            {
                                if (!node.AttribIteratorValue(out isUnevenWidthAvailable))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                            }
                            case XmlKind.IsUnevenFor1x1Attribute:
                                {
                                    if (!node.AttribIteratorValue(out isUnevenFor1x1))
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                    }
                                    break;
                                }
                            case XmlKind.PositionAtBodyAttribute:
                            {
                                string value;
                                // As with the shape kind, a failed parse resets positionAtBody to
                                // the enum default and logs a warning.
                                if (node.AttribIteratorValue(out value) && Enum.TryParse(value, out positionAtBody))
                                {
                                    break;
                                }
                                FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, currentAttributeName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    XmlKind childKind;
                    YElement childNode;
                    for (childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.None; childKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (childKind)
                        {
                            case XmlKind.StartData:
                                if (!startData.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.ProtectionRows:
                                if (!protectionRowsRef.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            case XmlKind.TableItems:
                                if (!base.Load(childNode))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Same final usage pass as versions 5 to 7, now also covering a fill pattern
                    // element read from q2.
                    UpdateUsedFlagsAfterLoad();
                    break;
                }
                // An unsupported version logs an error and leaves every field unchanged, yet
                // execution continues to the final return true.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Reached by every branch except the -1 case and a failing child load, including the
            // unsupported-version case.
            return true;
        }

        /// <summary>
        /// Updates the used flags after load. Should be used with storage version 5 or greater to make it faster.
        /// </summary>
        private void UpdateUsedFlagsAfterLoad()
        {
            // Fields filled by Load bypassed the setters, so this pass only adds references. The
            // key is checked against Key16.Empty's key here, while UpdateModuleUsed also requires
            // a non-zero key, so both checks must pass before a module reference is added.
            if (fillKnittingElementOrNeedleAction.Key.Key != Key16.Empty.Key)
            {
                UpdateModuleUsed(KeKey16.Empty, fillKnittingElementOrNeedleAction, this);
            }
            // Calls AddPatternElementReference directly, with the same IsKey and non-zero
            // conditions that UpdatePatternElementUsed applies to its new value.
            if (fillPatternElement.IsKey && fillPatternElement.Key.Key != 0)
            {
                usedInformation.AddPatternElementReference(fillPatternElement.Key, this);
            }
            // Each stitch key is added separately with Key16.Empty as the old key, so nothing is
            // removed. The linking row key goes to the stitch length table, not the stitch density
            // table.
            if (stitchDensityPatternKey.Key != Key16.Empty.Key)
            {
                UpdateTableUsed(Key16.Empty, stitchDensityPatternKey, TableKind.StitchDensity, this);
            }
            if (stitchDensityStartKey.Key != Key16.Empty.Key)
            {
                UpdateTableUsed(Key16.Empty, stitchDensityStartKey, TableKind.StitchDensity, this);
            }
            if (linkingRowStitchLengthKey.Key != Key16.Empty.Key)
            {
                UpdateTableUsed(Key16.Empty, linkingRowStitchLengthKey, TableKind.StitchLength, this);
            }

            // The protection rows' two knitting element or needle action values are registered
            // with this item as the source, so their usage is recorded in the fabric piece's
            // usedInformation rather than on the protection rows object.
            if (protectionRowsRef.WithCombKnittingElementOrNeedleAction.Key.Key != Key16.Empty.Key)
            {
                UpdateModuleUsed(KeKey16.Empty, protectionRowsRef.WithCombKnittingElementOrNeedleAction, this);
            }
            if (protectionRowsRef.WithoutCombKnittingElementOrNeedleAction.Key.Key != Key16.Empty.Key)
            {
                UpdateModuleUsed(KeKey16.Empty, protectionRowsRef.WithoutCombKnittingElementOrNeedleAction, this);
            }
        }
    }
}
