/*
 * Holds one row of a knitting range table. The row has references into other tables (yarn colors,
 * stitch density, stitch lengths, height formula and measurement, fill module and pattern
 * element), a few scalar settings, and a dictionary of control data keyed by kind. Each property
 * setter runs the same sequence: record an undo task with the old and new value, update usage
 * bookkeeping for any referenced key, store the value, mark the parent table modified and raise
 * TableItemChanged. Process replays recorded tasks for undo and redo by sending the old or new
 * value back through those setters. Save and Load map each field to a short XML attribute and the
 * control data to children of an n0 element, and Load writes the fields directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Knitting range table
    /// </summary>
    internal class TableItemRefKnittingRange : TableItemRefBase, ITableItemRefKnittingRange
    {
        /// <summary>
        /// This event fires every time a property changes. The first parameter is always the sender, the second the
        /// <see cref="TableItemRefKnittingRangeProperties"/>.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// Fires when an item of ControlDataCollection changes.
        /// </summary>
        private readonly WeakEvent controlDataChangedEvent = new WeakEvent();

        /// <summary>
        /// Yarn color key.
        /// </summary>
        private Key16 yarnColorKey;

        /// <summary>
        /// Color arrangement key or color id for fill.
        /// </summary>
        private UnionKeKeyOrId fillId;

        /// <summary>
        /// Pattern element key or pattern element id for fill.
        /// </summary>
        private UnionKeyOrId fillPatternElementKeyOrId;

        /// <summary>
        /// Is table row round?
        /// </summary>
        private bool isRoundedOnTours;

        /// <summary>
        /// Reference key to the density table.
        /// </summary>
        private Key16 stitchDensityKey;

        /// <summary>
        /// Reference key to the stitch length front table.
        /// </summary>
        private Key16 stitchLengthFrontKey;

        /// <summary>
        /// Reference key to the stitch length rear table.
        /// </summary>
        private Key16 stitchLengthRearKey;

        /// <summary>
        /// Kind of knitting range end.
        /// </summary>
        private KnittingRangeEnd? knittingRangeEnd;

        /// <summary>
        /// Dictionary with the attached control function data of the knitting range.
        /// </summary>
        private readonly Dictionary<ControlDataKind, ControlDataBase> controlData = new Dictionary<ControlDataKind, ControlDataBase>();

        /// <summary>
        /// Optionally a second yarn color can be selected (additional yarn) which needs to be taken into account
        /// for yarn consumption calculations.
        /// </summary>
        private Key16 additionalYarnColor1Key;

        /// <summary>
        /// Optionally a third yarn color can be selected (additional yarn) which needs to be taken into account
        /// for yarn consumption calculations.
        /// </summary>
        private Key16 additionalYarnColor2Key;

        /// <summary>
        /// Optionally a fourth yarn color can be selected (additional yarn) which needs to be taken into account
        /// for yarn consumption calculations.
        /// </summary>
        private Key16 additionalYarnColor3Key;

        /// <summary>
        /// Index factor.
        /// </summary>
        private int factor = 2;

        /// <summary>
        /// Item color.
        /// </summary>
        private DataColor itemColor = DataColor.Empty;

        /// <summary>
        /// Height of knitting area in stitches.
        /// </summary>
        private int? heightInStitches;

        /// <summary>
        /// Linear height [cm], used to calculate the number of stitches etc.
        /// </summary>
        private double? linearHeightInCm;

        /// <summary>
        /// Reference key to the height by measurement table.
        /// </summary>
        private Key16? heightByMeasurementKey;

        /// <summary>
        /// Reference key to the height by formula table.
        /// </summary>
        private Key16? heightByFormulaKey;

        /// <summary>
        /// Index. This index will be used for the sorting of the combo boxes.
        /// </summary>
        private int index;

        /// <summary>
        /// Internal description for the knitting range.
        /// </summary>
        private string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefKnittingRange"/> class.
        /// </summary>
        /// <param name="modifyParent">
        /// Parent container.
        /// </param>
        public TableItemRefKnittingRange(TableRefBase modifyParent)
            : base(modifyParent)
        {
        }

        /// <summary>
        /// Return a new instance with the same data.
        /// </summary>
        /// <returns>
        /// New item with the copied data.
        /// </returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The constructor gets null, so modifyParent is null in the clone and every
            // modifyParent?.SetModified() call that CopyTo triggers on it does nothing.
            var item = new TableItemRefKnittingRange(null);
            // Passing true asks the base CopyTo to carry the key over as well. MainIndex, SubIndex
            // and IsSubItem of the clone are all read from that key.
            CopyTo(item, true);
            return item;
        }

        /// <summary>
        /// Return a new instance with the same data.
        /// </summary>
        /// <returns>
        /// New item with the copied data.
        /// </returns>
        public ITableItemRefKnittingRange PhxClone()
        {
            // The cast holds for the object built by PhxCloneIntern in this class, which
            // implements ITableItemRefKnittingRange.
            return (ITableItemRefKnittingRange)PhxCloneIntern();
        }

        /// <summary>
        /// Gets parent container.
        /// </summary>
        ITableRefKnittingRange ITableItemRefKnittingRange.Table => (ITableRefKnittingRange)modifyParent;

        /// <summary>
        /// Gets parent container.
        /// </summary>
        internal TableRefKnittingRange Table => (TableRefKnittingRange)modifyParent;

        /// <summary>
        /// This event fires every time a property changes. The first parameter is always the sender, the second the
        /// <see cref="TableItemRefKnittingRangeProperties"/>.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefKnittingRangeProperties>> TableItemChanged
        {
            // Handlers are stored in the WeakEvent field instead of a delegate field. Each
            // property setter raises this event through FireTableItemChangedEvent after it has
            // stored its new value.
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }

        /// <summary>
        /// Fires when an item of ControlDataCollection changes.
        /// </summary>
        public event EventHandler<EventArgs<ControlDataChangeType, IControlDataBase>> ControlDataCollectionChanged
        {
            // Raised by AddControlDataValue and RemoveControlDataValue after the dictionary has
            // changed. It carries Added or Removed and the value passed to those methods.
            add => controlDataChangedEvent.Add(value);
            remove => controlDataChangedEvent.Remove(value);
        }

        /// <summary>
        /// Kind of the table row.
        /// </summary>
        public override TableKind Kind => TableKind.KnittingRangeType;

        /// <summary>
        /// Gets main index.
        /// </summary>
        public ushort MainIndex => Key.GetKnittingRangeTypeMainNumber();

        /// <summary>
        /// Gets sub index.
        /// </summary>
        public ushort SubIndex
        {
            get
            {
                // Only the sub number is needed here, so the main number from the same call is
                // discarded. MainIndex reads the main number through a separate extension on the
                // same key.
                Key.GetKnittingRangeTypeMainAndSubNumber(out _, out var sub);
                return sub;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a sub item.
        /// </summary>
        public virtual bool IsSubItem
        {
            get
            {
                // An item counts as a sub item whenever its key carries a sub number above zero.
                // For example, a sub number of 0 makes it a main item and 3 makes it a sub item.
                // IsEqual uses this split to decide whether to compare the sub items listed under
                // a main index.
                if (SubIndex > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets item color.
        /// </summary>
        public DataColor ItemColor
        {
            get => itemColor;
            set
            {
                // Assigning the current color again adds no undo task, no modified flag and no
                // event. CopyTo and Process also assign through this setter, so an unchanged value
                // costs nothing there.
                if (itemColor != value)
                {
                    // The task is recorded before the field changes, so it still holds the old
                    // color. Process later reads OldValue for undo and NewValue for redo under the
                    // ItemColor property.
                    this.AddTransactionTask(itemColor, value, TableItemRefKnittingRangeProperties.ItemColor);
                    itemColor = value;
                    // The parent may be null, as for an item built by PhxCloneIntern; then only
                    // the event below fires.
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.ItemColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets optional description of the knitting range.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // Strings are compared by value, so null and the empty string count as different
                // descriptions, and switching between them records a task.
                if (description != value)
                {
                    this.AddTransactionTask(description, value, TableItemRefKnittingRangeProperties.Description);
                    description = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.Description);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the yarn color.
        /// </summary>
        public Key16 YarnColorKey
        {
            get => yarnColorKey;

            set
            {
                // The comparison looks at the Key number alone, not at the whole Key16 value.
                if (yarnColorKey.Key != value.Key)
                {
                    this.AddTransactionTask(yarnColorKey, value, TableItemRefKnittingRangeProperties.YarnColorKey);
                    // This call reads yarnColorKey before the next line overwrites it, so it must
                    // stay ahead of the assignment. It updates which Color table entries count as
                    // used, passing the old key and the new one.
                    UpdateTableUsed(yarnColorKey, value, TableKind.Color, this);
                    yarnColorKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.YarnColorKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the kind of the knitting range end.
        /// </summary>
        public KnittingRangeEnd? KnittingRangeEnd
        {
            get => knittingRangeEnd;

            set
            {
                // The comparison is on nullable values. Null to a value, a value to null and two
                // different values all count as a change; null to null does not.
                if (knittingRangeEnd != value)
                {
                    this.AddTransactionTask(knittingRangeEnd, value, TableItemRefKnittingRangeProperties.KnittingRangeEnd);
                    knittingRangeEnd = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.KnittingRangeEnd);
                }
            }
        }

        /// <summary>
        /// Gets or sets pattern element key and id for fill operator.
        /// </summary>
        public UnionKeyOrId FillPatternElementKeyOrId
        {
            get => fillPatternElementKeyOrId;
            set
            {
                // The type's own != operator decides whether the pattern element reference
                // changed; assigning the same value again is ignored.
                if (fillPatternElementKeyOrId != value)
                {
                    this.AddTransactionTask(fillPatternElementKeyOrId, value, TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId);
                    // Pattern element usage receives the old and the new fill reference, so this
                    // call must run while the field still holds the old one.
                    UpdatePatternElementUsed(fillPatternElementKeyOrId, value, this);
                    fillPatternElementKeyOrId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Gets or sets color arrangement key and color id for fill operator.
        /// </summary>
        public UnionKeKeyOrId FillId
        {
            get => fillId;
            set
            {
                if (fillId != value)
                {
                    this.AddTransactionTask(fillId, value, TableItemRefKnittingRangeProperties.FillId);
                    // UpdateModuleUsed gets the previous and the new fill, so it runs while fillId
                    // still holds the previous one.
                    UpdateModuleUsed(fillId, value, this);
                    fillId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.FillId);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is rounded on tours.
        /// </summary>
        public bool IsRoundedOnTours
        {
            get => isRoundedOnTours;
            set
            {
                if (isRoundedOnTours != value)
                {
                    this.AddTransactionTask(isRoundedOnTours, value, TableItemRefKnittingRangeProperties.IsRoundedOnTours);
                    // Save writes this flag as t2 only when it is true. An item loaded without t2
                    // therefore keeps the value it already had.
                    isRoundedOnTours = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.IsRoundedOnTours);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index value. This index will be used for the sorting of the combo boxes.
        /// </summary>
        public int Index
        {
            get => index;
            set
            {
                // Index only orders entries in combo boxes. Save writes it as m8 when it is
                // nonzero, and it plays no part in usage bookkeeping.
                if (index != value)
                {
                    this.AddTransactionTask(index, value, TableItemRefKnittingRangeProperties.Index);
                    index = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.Index);
                }
            }
        }

        /// <summary>
        /// Gets or sets the factor (multiplier).
        /// </summary>
        public int Factor
        {
            get => factor;
            set
            {
                // The field starts at 2 for a new item, and the setter accepts whatever int it is
                // given.
                if (factor != value)
                {
                    this.AddTransactionTask(factor, value, TableItemRefKnittingRangeProperties.Factor);
                    factor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.Factor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of knitting area in stitches.
        /// </summary>
        public int? HeightInStitches
        {
            get => heightInStitches;
            set
            {
                // Comparing int? values treats null and 0 as different, so clearing the stitch
                // height from 0 to null records a task.
                if (heightInStitches != value)
                {
                    this.AddTransactionTask(heightInStitches, value, TableItemRefKnittingRangeProperties.HeightInStitches);
                    heightInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.HeightInStitches);
                }
            }
        }

        /// <summary>
        /// Gets or sets the linear height in cm.
        /// </summary>
        public double? LinearHeightInCm
        {
            get => linearHeightInCm;

            set
            {
                // The three cases spell out nullable inequality: one side null and the other not,
                // or both set with different values. Set values are compared with double.Equals,
                // which, unlike ==, treats NaN as equal to NaN. So 12.5 to 12.5 or NaN to NaN
                // records nothing, while null to 12.5 or 12.5 to 12.75 does.
                if ((linearHeightInCm.HasValue && !value.HasValue) ||
                    (!linearHeightInCm.HasValue && value.HasValue) ||
                    (linearHeightInCm.HasValue && value.HasValue && !linearHeightInCm.Value.Equals(value.Value)))
                {
                    this.AddTransactionTask(linearHeightInCm, value, TableItemRefKnittingRangeProperties.LinearHeightInCm);
                    linearHeightInCm = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.LinearHeightInCm);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the height by measurement function.
        /// </summary>
        public Key16? HeightByMeasurementKey
        {
            get => heightByMeasurementKey;

            set
            {
                // The same three cases as for the linear height apply, but two set keys are
                // compared by their Key number only. For example, null to a key with number 7 is a
                // change, and 7 to 7 is not.
                if ((heightByMeasurementKey.HasValue && !value.HasValue) ||
                    (!heightByMeasurementKey.HasValue && value.HasValue) ||
                    (heightByMeasurementKey.HasValue && value.HasValue && heightByMeasurementKey.Value.Key != value.Value.Key))
                {
                    this.AddTransactionTask(heightByMeasurementKey, value, TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                    // UpdateTableUsed takes non-nullable keys, so a missing key on either side is
                    // passed as Key16.Empty, against the Measurement2 table.
                    UpdateTableUsed(heightByMeasurementKey ?? Key16.Empty, value ?? Key16.Empty, TableKind.Measurement2, this);
                    heightByMeasurementKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the height by formula function.
        /// </summary>
        public Key16? HeightByFormulaKey
        {
            get => heightByFormulaKey;
            set
            {
                if ((heightByFormulaKey.HasValue && !value.HasValue) ||
                    (!heightByFormulaKey.HasValue && value.HasValue) ||
                    (heightByFormulaKey.HasValue && value.HasValue && heightByFormulaKey.Value.Key != value.Value.Key))
                {
                    this.AddTransactionTask(heightByFormulaKey, value, TableItemRefKnittingRangeProperties.HeightByFormulaKey);
                    // A missing key on either side is mapped to Key16.Empty in the same way as for
                    // the measurement key, here against the Formula table.
                    UpdateTableUsed(heightByFormulaKey ?? Key16.Empty, value ?? Key16.Empty, TableKind.Formula, this);
                    heightByFormulaKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.HeightByFormulaKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the density table.
        /// </summary>
        public Key16 StitchDensityKey
        {
            get => stitchDensityKey;

            set
            {
                // Stitch density, front stitch length and rear stitch length keys follow the yarn
                // color pattern: compare by Key number, update table usage with the old and new
                // key, then assign.
                if (stitchDensityKey.Key != value.Key)
                {
                    this.AddTransactionTask(stitchDensityKey, value, TableItemRefKnittingRangeProperties.StitchDensityKey);
                    UpdateTableUsed(stitchDensityKey, value, TableKind.StitchDensity, this);
                    stitchDensityKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.StitchDensityKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the stitch length front table.
        /// </summary>
        public Key16 StitchLengthFrontKey
        {
            get => stitchLengthFrontKey;

            set
            {
                if (stitchLengthFrontKey.Key != value.Key)
                {
                    this.AddTransactionTask(stitchLengthFrontKey, value, TableItemRefKnittingRangeProperties.StitchLengthFrontKey);
                    // The front and rear stitch length keys both point into the StitchLength
                    // table. Each setter updates usage in that table on its own, so the two keys
                    // may name the same entry.
                    UpdateTableUsed(stitchLengthFrontKey, value, TableKind.StitchLength, this);
                    stitchLengthFrontKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.StitchLengthFrontKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the stitch length rear table.
        /// </summary>
        public Key16 StitchLengthRearKey
        {
            get => stitchLengthRearKey;

            set
            {
                if (stitchLengthRearKey.Key != value.Key)
                {
                    this.AddTransactionTask(stitchLengthRearKey, value, TableItemRefKnittingRangeProperties.StitchLengthRearKey);
                    // Usage in the StitchLength table is updated for the rear key, independently
                    // of the front key above.
                    UpdateTableUsed(stitchLengthRearKey, value, TableKind.StitchLength, this);
                    stitchLengthRearKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.StitchLengthRearKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the additional Yarn Color 1.
        /// </summary>
        public Key16 AdditionalYarnColor1Key
        {
            get => additionalYarnColor1Key;

            set
            {
                if (additionalYarnColor1Key.Key != value.Key)
                {
                    this.AddTransactionTask(additionalYarnColor1Key, value, TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key);
                    // The three additional yarn colors and YarnColorKey all count usage in the
                    // Color table, each through its own setter.
                    UpdateTableUsed(additionalYarnColor1Key, value, TableKind.Color, this);
                    additionalYarnColor1Key = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the additional Yarn Color 2.
        /// </summary>
        public Key16 AdditionalYarnColor2Key
        {
            get => additionalYarnColor2Key;

            set
            {
                if (additionalYarnColor2Key.Key != value.Key)
                {
                    this.AddTransactionTask(additionalYarnColor2Key, value, TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key);
                    // Usage for the second additional yarn color is updated in the Color table
                    // before the field changes.
                    UpdateTableUsed(additionalYarnColor2Key, value, TableKind.Color, this);
                    additionalYarnColor2Key = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference key to the additional Yarn Color 3.
        /// </summary>
        public Key16 AdditionalYarnColor3Key
        {
            get => additionalYarnColor3Key;

            set
            {
                if (additionalYarnColor3Key.Key != value.Key)
                {
                    this.AddTransactionTask(additionalYarnColor3Key, value, TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key);
                    // Usage for the third additional yarn color is updated in the Color table
                    // before the field changes.
                    UpdateTableUsed(additionalYarnColor3Key, value, TableKind.Color, this);
                    additionalYarnColor3Key = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key);
                }
            }
        }

        /// <summary>
        /// Gets the control function values.
        /// </summary>
        public IReadOnlyCollection<IControlDataBase> ControlDataValues => controlData.Values;

        /// <summary>
        /// Add the control function value.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public void AddControlDataValue(IControlDataBase value)
        {
            // Only one entry per ControlDataKind is kept. A value whose kind is already present is
            // ignored entirely, with no task, no usage change and no event, so replacing an entry
            // means removing the old one first.
            if (!controlData.ContainsKey(value.Kind))
            {
                // The undo task stores null as the old value and the added value as the new one.
                // For an Added task, Process removes NewValue on undo and adds it again on redo.
                this.AddTransactionTask(null, value, ControlDataChangeType.Added);

                // Kinds that reference other tables register their reference as used, with
                // Key16.Empty passed as the old key. Kinds not listed here change no usage.
                switch (value.Kind)
                {
                    case ControlDataKind.CarriageSpeed:
                        var speedC = (IControlDataCarriageSpeed)value;
                        // A carriage speed with no key passes Key16.Empty as the new key as well.
                        UpdateTableUsed(Key16.Empty, speedC.Key ?? Key16.Empty, TableKind.CarriageSpeed, this);
                        break;

                    case ControlDataKind.CA:
                        var ca = (IControlDataCA)value;
                        // A CA entry is recorded twice. It counts as module usage, with its key
                        // wrapped into a KeKey16 with the RegionStandardLeft region, and as color
                        // arrangement usage with the plain key. RemoveControlDataValue reverses
                        // both with the same region.
                        UpdateModuleUsed(KeKey16.Empty, ca.Key != null ? new KeKey16(ca.Key.Value, KnittingElements.ModuleRegionKind.RegionStandardLeft) : KeKey16.Empty, this);
                        UpdateColorArrangementUsed(Key16.Empty, ca.Key ?? Key16.Empty, this);
                        break;

                    case ControlDataKind.TakeDownMain:
                        var takeDown = (IControlDataTakeDownMain)value;
                        // Take down main and auxiliary entries each count usage in their own
                        // table.
                        UpdateTableUsed(Key16.Empty, takeDown.Key ?? Key16.Empty, TableKind.TakeDownMain, this);
                        break;

                    case ControlDataKind.TakeDownAuxiliary:
                        var takeDownA = (IControlDataTakeDownAuxiliary)value;
                        UpdateTableUsed(Key16.Empty, takeDownA.Key ?? Key16.Empty, TableKind.TakeDownAuxiliary, this);
                        break;

                    // case ControlDataKind.Marker: (other version: ControlDataKind holds no Marker)
                        // // no used info
                        // break;
                }

                // The dictionary holds ControlDataBase, so the value must derive from it for this
                // cast to succeed.
                controlData[value.Kind] = (ControlDataBase)value;
                modifyParent?.SetModified();
                // The event fires last, after the dictionary and the parent are updated, so
                // handlers already see the new entry in ControlDataValues.
                FireControlDataCollectionChangedEvent(ControlDataChangeType.Added, value);
            }
        }

        /// <summary>
        /// Remove the control function value.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public void RemoveControlDataValue(IControlDataBase value)
        {
            // Removal works by kind. Any value whose Kind matches an existing entry removes that
            // entry, and nothing happens if the kind is absent.
            if (controlData.ContainsKey(value.Kind))
            {
                // The value passed in, not the stored entry, becomes the OldValue of the task;
                // Process adds it back on undo.
                this.AddTransactionTask(value, null, ControlDataChangeType.Removed);

                switch (value.Kind)
                {
                    case ControlDataKind.CarriageSpeed:
                        // The stored entry supplies the old key. Usage is therefore reversed for
                        // the key that AddControlDataValue registered, even if the argument
                        // carries another one.
                        var speedC = (IControlDataCarriageSpeed)controlData[value.Kind];
                        UpdateTableUsed(speedC.Key ?? Key16.Empty, Key16.Empty, TableKind.CarriageSpeed, this);
                        break;

                    case ControlDataKind.CA:
                        var ca = (IControlDataCA)controlData[value.Kind];
                        // This mirrors the CA case of AddControlDataValue with old and new
                        // swapped. It builds the same RegionStandardLeft KeKey16, so module usage
                        // and color arrangement usage are both reversed.
                        UpdateModuleUsed(ca.Key != null ? new KeKey16(ca.Key.Value, KnittingElements.ModuleRegionKind.RegionStandardLeft) : KeKey16.Empty, KeKey16.Empty, this);
                        UpdateColorArrangementUsed(ca.Key ?? Key16.Empty, Key16.Empty, this);
                        break;

                    case ControlDataKind.TakeDownMain:
                        var takeDown = (IControlDataTakeDownMain)controlData[value.Kind];
                        // The take down keys come from the stored entries as well, with
                        // Key16.Empty as the new key.
                        UpdateTableUsed(takeDown.Key ?? Key16.Empty, Key16.Empty, TableKind.TakeDownMain, this);
                        break;

                    case ControlDataKind.TakeDownAuxiliary:
                        var takeDownA = (IControlDataTakeDownAuxiliary)controlData[value.Kind];
                        UpdateTableUsed(takeDownA.Key ?? Key16.Empty, Key16.Empty, TableKind.TakeDownAuxiliary, this);
                        break;

                    // case ControlDataKind.Marker: (other version: ControlDataKind holds no Marker)
                        // // no used info
                        // break;
                }

                // The entry is taken out only after the switch above has read its keys.
                controlData.Remove(value.Kind);
                modifyParent?.SetModified();
                // The event reports the argument value, which may be a different instance from the
                // entry just removed.
                FireControlDataCollectionChangedEvent(ControlDataChangeType.Removed, value);
            }
        }

        /// <summary>
        /// Removes all controls data entries from this knitting range.
        /// </summary>
        public void ClearAllControlData()
            => controlData.ToList().ForEach(_cd => RemoveControlDataValue(_cd.Value));

        /// <summary>
        /// Copy from other.
        /// </summary>
        /// <param name="item">
        /// Item to copy from.
        /// </param>
        /// <param name="withKey">
        /// Flag to copy with key.
        /// </param>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws InvalidCastException when item is another table item type, so
            // copying works only between knitting range items.
            CopyTo((TableItemRefKnittingRange)item, withKey);
        }

        /// <summary>
        /// Copy from other.
        /// </summary>
        /// <param name="item">
        /// Item to copy from.
        /// </param>
        /// <param name="withKey">
        /// Flag to copy with key.
        /// </param>
        public void CopyTo(TableItemRefKnittingRange item, bool withKey = false)
        {
            // The base class part is copied first, with the same withKey flag.
            base.CopyTo(item, withKey);
            // Every field is assigned through the target's public setter, not its field. The
            // target therefore records undo tasks, updates table usage, marks its parent modified
            // and raises events, but only for values that differ from its own.
            item.ItemColor = itemColor;
            item.YarnColorKey = yarnColorKey;
            item.FillId = fillId;
            item.FillPatternElementKeyOrId = fillPatternElementKeyOrId;
            item.IsRoundedOnTours = isRoundedOnTours;
            item.Factor = factor;
            item.Index = index;
            item.Description = description;
            item.HeightInStitches = heightInStitches;
            item.LinearHeightInCm = linearHeightInCm;
            item.HeightByMeasurementKey = heightByMeasurementKey;
            item.HeightByFormulaKey = heightByFormulaKey;
            item.StitchDensityKey = stitchDensityKey;
            item.StitchLengthFrontKey = stitchLengthFrontKey;
            item.StitchLengthRearKey = stitchLengthRearKey;
            item.KnittingRangeEnd = knittingRangeEnd;
            item.AdditionalYarnColor1Key = additionalYarnColor1Key;
            item.AdditionalYarnColor2Key = additionalYarnColor2Key;
            item.AdditionalYarnColor3Key = additionalYarnColor3Key;
            // The target's own control data is removed first, through RemoveControlDataValue so
            // that its usage is reversed. Without this step AddControlDataValue would ignore every
            // kind the target already holds and keep the target's old entries.
            item.ClearAllControlData();
            foreach (var rangeData in controlData.Values)
            {
                // Each entry is passed through PhxClone and AsControlDataBase before
                // AddControlDataValue, which also registers its table usage on the target.
                item.AddControlDataValue(rangeData.PhxClone().AsControlDataBase());
            }
        }

        /// <summary>
        /// Check if other item data is equal.
        /// </summary>
        /// <param name="other">
        /// The other item which should be checked.
        /// </param>
        /// <returns>
        /// True if other item is equal, otherwise false.
        /// </returns>
        public override bool IsEqual(ITableItemRefBase other)
        {
            // type check
            if (!(other is TableItemRefKnittingRange item) || item.IsSubItem != IsSubItem)
            {
                // Another type, or one item being a sub item while the other is a main item, makes
                // the two unequal at once.
                return false;
            }

            // Only main items compare their sub items; a sub item is compared by its own fields
            // alone.
            if (!IsSubItem)
            {
                // check sub items
                var subItem = Table.GetSubItems(MainIndex);
                // Each side asks its own parent table for the sub items under its main index, so
                // both items need a parent table on this path.
                var otherSubItem = item.Table.GetSubItems(item.MainIndex);

                if (subItem.Length != otherSubItem.Length)
                {
                    return false;
                }

                // Sub items are compared pairwise by position, so the same sub items in a
                // different order make the main items unequal.
                for (var i = 0; i < subItem.Length; i++)
                {
                    if (!subItem[i].IsEqual(otherSubItem[i]))
                    {
                        return false;
                    }
                }
            }

            // Non-nullable keys are compared by Key number, the nullable height keys by Nullable
            // Equals, and the other fields with their == and != operators.
            if (item.yarnColorKey.Key != yarnColorKey.Key ||
                item.isRoundedOnTours != isRoundedOnTours ||
                item.factor != factor ||
                item.fillId != fillId ||
                item.fillPatternElementKeyOrId != fillPatternElementKeyOrId ||
                item.additionalYarnColor1Key.Key != additionalYarnColor1Key.Key ||
                item.additionalYarnColor2Key.Key != additionalYarnColor2Key.Key ||
                item.additionalYarnColor3Key.Key != additionalYarnColor3Key.Key ||
                item.stitchDensityKey.Key != stitchDensityKey.Key ||
                item.knittingRangeEnd != knittingRangeEnd ||
                !item.heightByFormulaKey.Equals(heightByFormulaKey) ||
                !item.heightByMeasurementKey.Equals(heightByMeasurementKey) ||
                item.stitchLengthFrontKey.Key != stitchLengthFrontKey.Key ||
                item.stitchLengthRearKey.Key != stitchLengthRearKey.Key ||
                item.HeightInStitches != HeightInStitches)
            {
                return false;
            }

            // A count mismatch ends the check before the per-kind search below.
            if (item.controlData.Count != controlData.Count)
            {
                return false;
            }

            foreach (var itemControlData in item.controlData.Values.OfType<IControlDataBaseRw>())
            {
                // Entries are paired by kind with a linear search over this item's values, then
                // compared with the entry's Equals. A kind present only in the other item makes
                // the items unequal.
                var src = controlData.Values.FirstOrDefault(value => value.Kind == itemControlData.Kind);
                if (src == null || !src.Equals(itemControlData))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Initializes the item color.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            // Only an empty color is replaced by one derived from the key, so a color set or
            // loaded earlier survives this call.
            if (itemColor == DataColor.Empty)
            {
                // The field is written directly, so no undo task, modified flag or
                // TableItemChanged event follows.
                itemColor = Key.ToColor();
            }
        }

        /// <summary>
        /// Fires the TableItemChanged event.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // The base enum value is mapped to the knitting range enum by its name. A base name
            // with no member of the same name in TableItemRefKnittingRangeProperties makes
            // Enum.Parse throw ArgumentException.
            FireTableItemChangedEvent((TableItemRefKnittingRangeProperties)Enum.Parse(typeof(TableItemRefKnittingRangeProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the TableItemChanged event.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        private void FireTableItemChangedEvent(TableItemRefKnittingRangeProperties property)
        {
            // All property notifications pass through here, with this item as the sender.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefKnittingRangeProperties>(property));
        }

        /// <summary>
        /// Fires the ControlDataCollectionChanged event.
        /// </summary>
        /// <param name="type">
        /// Added or removed.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        private void FireControlDataCollectionChangedEvent(ControlDataChangeType type, IControlDataBase data)
        {
            controlDataChangedEvent.FireEvent(this, new EventArgs<ControlDataChangeType, IControlDataBase>(type, data));
        }

        /// <summary>
        /// Process task.
        /// </summary>
        /// <param name="dataTaskRef">Task reference.</param>
        /// <param name="processType">Process type.</param>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own part of the task first. This override then acts only
            // when the task's property is a TableItemRefKnittingRangeProperties value or a
            // ControlDataChangeType.
            base.Process(dataTaskRef, processType);

            // Each case casts the task to the value type of its property. It assigns OldValue on
            // undo and NewValue otherwise through the public setter, so usage bookkeeping, the
            // modified flag and the event follow as for an edit.
            if (dataTaskRef.Property is TableItemRefKnittingRangeProperties knittingRangeProperty)
            {
                switch (knittingRangeProperty)
                {
                    case TableItemRefKnittingRangeProperties.ItemColor:
                        // Undo restores the color that was current before the change, and any
                        // other process type reapplies the new one.
                        ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.YarnColorKey:
                        YarnColorKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.FillId:
                        FillId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId:
                        FillPatternElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.Index:
                        Index = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.Description:
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.IsRoundedOnTours:
                        IsRoundedOnTours = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.Factor:
                        Factor = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.HeightInStitches:
                        // The cast type must match the nullable type the setter passed to
                        // AddTransactionTask, here int?, or the cast fails.
                        HeightInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<int?>)dataTaskRef).OldValue : ((IDataTaskRef<int?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.LinearHeightInCm:
                        LinearHeightInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double?>)dataTaskRef).OldValue : ((IDataTaskRef<double?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.HeightByMeasurementKey:
                        // For nullable keys, a null OldValue on undo clears the reference again
                        // through the setter, which passes Key16.Empty to usage bookkeeping.
                        HeightByMeasurementKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.HeightByFormulaKey:
                        HeightByFormulaKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.StitchDensityKey:
                        StitchDensityKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.StitchLengthFrontKey:
                        StitchLengthFrontKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.StitchLengthRearKey:
                        StitchLengthRearKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.KnittingRangeEnd:
                        KnittingRangeEnd = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingRangeEnd?>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingRangeEnd?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key:
                        AdditionalYarnColor1Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key:
                        AdditionalYarnColor2Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key:
                        AdditionalYarnColor3Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    default:
                        // A property of this enum with no case here throws. A new property
                        // therefore needs a case once its setter starts recording tasks.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is ControlDataChangeType changeType)
            {
                // Control data tasks are inverted by type. Undoing an add removes NewValue and
                // redoing it adds NewValue again; undoing a removal adds OldValue back and redoing
                // it removes OldValue.
                switch (changeType)
                {
                    case ControlDataChangeType.Added:
                        // A task with no value is skipped without error.
                        if (((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // RemoveControlDataValue matches by kind, so this removes whatever
                                // entry of that kind is present now.
                                RemoveControlDataValue(((IDataTaskRef<IControlDataBase>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                AddControlDataValue(((IDataTaskRef<IControlDataBase>)dataTaskRef).NewValue);
                            }
                        }
                        break;

                    case ControlDataChangeType.Removed:
                        if (((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // AddControlDataValue ignores the value if an entry of the same
                                // kind has been added since, and this undo then has no effect.
                                AddControlDataValue(((IDataTaskRef<IControlDataBase>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                RemoveControlDataValue(((IDataTaskRef<IControlDataBase>)dataTaskRef).OldValue);
                            }
                        }
                        break;

                    default:
                        // A change type other than Added or Removed throws, matching the property
                        // switch above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The dataset025 entry of the schema selects the format. The value -1 writes nothing
            // and returns null, 2 writes the format below, and any other number throws
            // VersionNotFoundException naming this type and the number.
            switch (schema[StorageDataIdentifier.dataset025])
            {
                case -1:
                    return null;

                case 2:
                    // Each field becomes one attribute and is left out when it holds its default:
                    // key numbers of 0, empty fill references, false, zero ints, an empty color,
                    // and a null or empty description. Nullable fields are written whenever they
                    // have a value, so a height of 0 stitches is still stored as t4.
                    if (yarnColorKey.Key != 0)
                    {
                        // Key numbers are written as int. For example, a yarn color key with
                        // number 5 gives t0 with the value 5.
                        targetNode.SetAttributeValue("t0", (int)yarnColorKey.Key);
                    }
                    if (fillId.IsEmpty == false)
                    {
                        targetNode.SetAttributeValue("t1", fillId);
                    }
                    if (fillPatternElementKeyOrId.IsEmpty == false)
                    {
                        targetNode.SetAttributeValue("n1", fillPatternElementKeyOrId);
                    }
                    if (isRoundedOnTours)
                    {
                        targetNode.SetAttributeValue("t2", isRoundedOnTours);
                    }
                    // Zero is left out; the starting factor of 2 is written as t3 with the value
                    // 2.
                    if (factor != 0)
                    {
                        targetNode.SetAttributeValue("t3", factor);
                    }
                    if (heightInStitches.HasValue)
                    {
                        targetNode.SetAttributeValue("t4", heightInStitches);
                    }
                    if (linearHeightInCm.HasValue)
                    {
                        targetNode.SetAttributeValue("t5", linearHeightInCm.Value);
                    }
                    if (heightByMeasurementKey.HasValue)
                    {
                        // Only the key number of the measurement reference is stored; Load reads
                        // t6 back into a Key16.
                        targetNode.SetAttributeValue("t6", (int)heightByMeasurementKey.Value.Key);
                    }
                    if (stitchDensityKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t7", (int)stitchDensityKey.Key);
                    }
                    if (stitchLengthFrontKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t8", (int)stitchLengthFrontKey.Key);
                    }
                    if (stitchLengthRearKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t9", (int)stitchLengthRearKey.Key);
                    }
                    if (knittingRangeEnd.HasValue)
                    {
                        // Load reads m2 back with Enum.TryParse, which accepts either a member
                        // name or its number as text.
                        targetNode.SetAttributeValue("m2", knittingRangeEnd.Value);
                    }
                    if (additionalYarnColor1Key.Key != 0)
                    {
                        targetNode.SetAttributeValue("m3", (int)additionalYarnColor1Key.Key);
                    }
                    if (additionalYarnColor2Key.Key != 0)
                    {
                        targetNode.SetAttributeValue("m4", (int)additionalYarnColor2Key.Key);
                    }
                    if (additionalYarnColor3Key.Key != 0)
                    {
                        targetNode.SetAttributeValue("m5", (int)additionalYarnColor3Key.Key);
                    }
                    if (heightByFormulaKey.HasValue)
                    {
                        targetNode.SetAttributeValue("m6", (int)heightByFormulaKey.Value.Key);
                    }
                    if (itemColor != DataColor.Empty)
                    {
                        // The color is written as its hex text, which Load passes back to the
                        // DataColor constructor.
                        targetNode.SetAttributeValue("m7", itemColor.ToHex());
                    }

                    if (index != 0)
                    {
                        targetNode.SetAttributeValue("m8", index);
                    }

                    // Null and empty descriptions are both left out, so either one loads back as
                    // no m9 attribute.
                    if (!string.IsNullOrEmpty(description))
                    {
                        targetNode.SetAttributeValue("m9", description);
                    }

                    // The n0 element holds one child per control data entry, named after its
                    // ControlDataKind. It is added even when the dictionary is empty.
                    var controlDataXElement = new YElement("n0");
                    foreach (var controlPair in controlData)
                    {
                        // Each entry writes itself into a new element named after its kind, using
                        // the same schema.
                        controlDataXElement.Add(controlPair.Value.Save(schema, new YElement(controlPair.Key.ToString())));
                    }

                    targetNode.Add(controlDataXElement);

                    // The base class data goes into a child element pb, which Load passes back to
                    // the base Load.
                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute v is set to the schema number once the node has any
                    // content. Load reads it through VersionAttribute to choose the format.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset025]);
                    }

                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset025]);
            }

            // The node is returned only if it ended up with attributes; otherwise the caller gets
            // null.
            return targetNode.HasAttributes ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // The v attribute decides the format. The value -1 reports a wrong node error and
            // fails, 2 is read below, and any other version is reported as unsupported but still
            // returns true with nothing read.
            var version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 2:
                    {
                        // Attributes are read one by one through the node's iterator, and each
                        // known name fills its field directly, not through the setters. Loading
                        // therefore records no undo tasks, updates no table usage, does not mark
                        // the parent modified and raises no events.
                        for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Eof; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case XmlKind.v:
                                    // v has already been read through VersionAttribute above.
                                    continue;

                                case XmlKind.t0:
                                    // A key attribute that fails to parse is reported as an
                                    // InvalidValue error, and loading goes on with the next
                                    // attribute.
                                    if (node.AttribIteratorValue(out yarnColorKey) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.t1:
                                    // The fill reference is parsed from the attribute text. If
                                    // reading or parsing fails, a ValueIgnored warning is reported
                                    // instead of an error.
                                    if (node.AttribIteratorValue(out var t1Value) && UnionKeKeyOrId.TryParse(t1Value, out fillId) == true)
                                    {
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.n1:
                                    // The pattern element reference is handled like t1, with its
                                    // own UnionKeyOrId parser.
                                    if (node.AttribIteratorValue(out var n1Value) && UnionKeyOrId.TryParse(n1Value, out fillPatternElementKeyOrId) == true)
                                    {
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.t2:
                                    // A non-key setting that fails to read raises only a
                                    // ValueIgnored warning, not an error.
                                    if (node.AttribIteratorValue(out isRoundedOnTours))
                                    {
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.t3:
                                    if (node.AttribIteratorValue(out factor))
                                    {
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.t4:
                                    // The value is read into a local and assigned only on success,
                                    // so a bad t4 leaves heightInStitches as it was.
                                    if (node.AttribIteratorValue(out int heightInStitchesValue))
                                    {
                                        heightInStitches = heightInStitchesValue;
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.t5:
                                    // The linear height also goes through a local, so a bad t5
                                    // leaves the field unchanged.
                                    if (node.AttribIteratorValue(out double linearHeightInCmValue))
                                    {
                                        linearHeightInCm = linearHeightInCmValue;
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.t6:
                                    // t6 is read through a local as well, so a bad value leaves
                                    // the measurement key unchanged, but it is reported as an
                                    // error, like the other keys.
                                    if (node.AttribIteratorValue(out Key16 heightByMeasurementKeyValue))
                                    {
                                        heightByMeasurementKey = heightByMeasurementKeyValue;
                                        continue;
                                    }
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    continue;

                                case XmlKind.t7:
                                    // The density and stitch length keys are read straight into
                                    // their fields, as for t0.
                                    if (node.AttribIteratorValue(out stitchDensityKey) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.t8:
                                    if (node.AttribIteratorValue(out stitchLengthFrontKey) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.t9:
                                    if (node.AttribIteratorValue(out stitchLengthRearKey) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.m2:
                                    {
                                        // type is an enum
                                        if (node.AttribIteratorValue(out var kindValue) && Enum.TryParse(kindValue, out KnittingRangeEnd kindType))
                                        {
                                            // Enum.TryParse accepts either the member name or its
                                            // number as text; text that matches neither is ignored
                                            // with a warning.
                                            knittingRangeEnd = kindType;
                                            continue;
                                        }
                                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                        continue;
                                    }

                                case XmlKind.m3:
                                    // The additional yarn color keys m3 to m5 are read straight
                                    // into their fields and reported as errors on failure.
                                    if (node.AttribIteratorValue(out additionalYarnColor1Key) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.m4:
                                    if (node.AttribIteratorValue(out additionalYarnColor2Key) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.m5:
                                    if (node.AttribIteratorValue(out additionalYarnColor3Key) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                case XmlKind.m6:
                                    {
                                        if (node.AttribIteratorValue(out Key16 heightByFormulaKeyValue))
                                        {
                                            heightByFormulaKey = heightByFormulaKeyValue;
                                            continue;
                                        }
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                        continue;
                                    }

                                case XmlKind.m7:
                                    if (node.AttribIteratorValue(out string usedColor))
                                    {
                                        try
                                        {
                                            // Any exception from the DataColor constructor is
                                            // caught and reported as an invalid value. The
                                            // previous color is kept and the loop goes on.
                                            itemColor = new DataColor(usedColor);
                                        }
                                        catch (Exception)
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                        }
                                        continue;
                                    }
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    continue;

                                case XmlKind.m8:
                                    // A bad m8 leaves a warning rather than an error.
                                    if (node.AttribIteratorValue(out index))
                                    {
                                        continue;
                                    }
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    continue;

                                case XmlKind.m9:
                                    if (node.AttribIteratorValue(out description) == true)
                                    {
                                        continue;
                                    }
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    continue;

                                default:
                                    // Attributes not listed above are reported as ignored. The
                                    // break leaves the switch and the loop moves on, the same as
                                    // continue in the other cases.
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // Child elements are handled after all attributes.
                        for (var elementKind = node.ElementIteratorXmlKindFirst(out var element); elementKind != XmlKind.Eof; elementKind = node.ElementIteratorXmlKindNext(element))
                        {
                            switch (elementKind)
                            {
                                case XmlKind.n0:
                                    // Control data entries are built from defaults: for each
                                    // child, the default for its kind is cloned and then
                                    // overwritten by that child's own Load.
                                    var defaultDataOfState = new DefaultControlDataOfState();

                                    for (var controlDataKindXml = element.ElementIteratorXmlKindFirst(out var controlDataType); controlDataKindXml != XmlKind.Eof; controlDataKindXml = element.ElementIteratorXmlKindNext(controlDataType))
                                    {
                                        ControlDataBase controlDataItem;

                                        // A child name that parses as a ControlDataKind is used
                                        // directly, which is the form Save writes.
                                        if (Enum.TryParse(controlDataType.Name.LocalName, out ControlDataKind controlDataKind))
                                        {
                                            controlDataItem = (ControlDataBase)defaultDataOfState.Get(controlDataKind).PhxClone();
                                        }
                                        else if (Enum.TryParse(controlDataType.Name.LocalName.Substring(11), out controlDataKind))
                                        {
                                            // Otherwise the kind is parsed from the name without
                                            // its first 11 characters.
                                            controlDataItem = (ControlDataBase)defaultDataOfState.Get(controlDataKind).PhxClone();
                                        }
                                        else
                                        {
                                            // A name that fits neither form is reported as not
                                            // implemented and skipped.
                                            FileReportWriter.AddError(node.Name.LocalName, controlDataType.Name.LocalName, FileReport.ErrorType.NotImplemented, false);
                                            continue;
                                        }

                                        // A control data entry that fails to load aborts the whole
                                        // Load with false. Attributes and earlier entries already
                                        // read stay in this item.
                                        if (!controlDataItem.Load(controlDataType))
                                        {
                                            return false;
                                        }

                                        // Entries are stored by kind directly in the dictionary,
                                        // bypassing AddControlDataValue. A later child of the same
                                        // kind overwrites an earlier one, and entries already
                                        // present for other kinds are kept.
                                        controlData[controlDataItem.Kind] = controlDataItem;
                                    }
                                    break;
                                case XmlKind.pb:
                                    // A failed base Load makes this Load fail as well.
                                    if (base.Load(element) == false) { return false; }
                                    break;
                                default:
                                    // Unknown child elements are reported as ignored, and reading
                                    // continues.
                                    FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                default:
                    // An unknown version is only reported; the method still returns true with no
                    // field read.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            // Reached for version 2 when no control data entry or base part failed, and for
            // unsupported versions.
            return true;
        }
    }
}
